/*
 * Picks the next pending cabin request, meaning a row with ack=255, and queues its device. It then
 * marks that device's pending rows as taken. getRequest sends an upload followed by a
 * finished-notice request.
 */
using MidaNo.Request;
using NormeTec;
using System.Collections.Generic;
using System.Data;

namespace MidaNo.RequestFactory.PackageRequestFactory
{
    public class BurningUnhandleRequestFactory : PackageRequestFactoryBase
    {
        public BurningUnhandleRequestFactory() { }
        public override string FactoryName { get { return "查找下一个烧写请求"; } }
        /// <summary>
        /// Only the first returned row is used per call. Any other pending rows wait for later
        /// calls.
        /// </summary>
        public override void handleFactory()
        {
            DataTable table = DataBaseRequestHandleCenter.Instance.localRequestDataTable("select * from cabin_request where ack=255", null);
            if (table != null && table.Rows.Count > 0)
            {
                // int.Parse throws if di is empty or not numeric. No exception is caught here.
                int di = int.Parse(table.Rows[0]["di"].ToString());
                requestIDList.Add(di);
                // Sets ack=254 on every pending row of that device, not only the row that was
                // read.
                DataBaseRequestHandleCenter.Instance.localRequestOk(string.Format("update cabin_request set ack=254 where ack=255 and di={0}", di), null);
            }
        }
        /// <summary>
        /// Upload comes before the finished notice in the returned order.
        /// </summary>
        public override List<ControllerRequestBase> getRequest(DeviceBase device)
        {
            return new List<ControllerRequestBase>
            {
                new UploadDataRequest(device),
                new CabinRequestFinishedRequest(device)
            };
        }
    }
}
