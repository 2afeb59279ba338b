/*
 * Handles deletion of a multi-card group. The group id comes from the "gid" condition, and the
 * device gets a SendNGroupRequest flagged as deleted.
 */
using MidaNo.Request;
using System.Collections.Generic;
using MidaNo.Message;
namespace MidaNo.RequestFactory.Client
{
    public class NGroupDeleteRequestFactory : DeleteRequestFactoryBase
    {
        private byte id;
        private int devID;
        private FingerDataHelper helper = new FingerDataHelper();
        public NGroupDeleteRequestFactory(InputSqlNoInqueryMessage message) : base(message) { }
        public override string FactoryName
        {
            get { return "删除任意多卡组:" + id; }
        }
        public override List<ControllerRequestBase> getRequest(DeviceBase device)
        {
            List<ControllerRequestBase> requestList = new List<ControllerRequestBase>();
            if (id > 0)
            {
                requestList.Add(new SendNGroupRequest(device, id) { deleted = true });
            }
            return requestList;
        }
        /// <summary>
        /// Queues the device only if both the device id and the parsed gid are positive.
        /// </summary>
        protected override void handleDelete()
        {
            devID = this.getDeviceID();
            if (devID > 0)
            {
                string tmid = this.getConditionValue("gid");
                if (!string.IsNullOrWhiteSpace(tmid))
                {
                    // gid is parsed as a byte. For example, "3" gives 3, and "256" leaves 0, which
                    // sends nothing.
                    byte.TryParse(tmid, out id);
                }
                if (id > 0)
                {
                    requestIDList.Add(devID);
                }
            }
        }
    }
}
