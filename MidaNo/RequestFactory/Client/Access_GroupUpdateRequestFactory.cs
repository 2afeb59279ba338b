/*
 * Queues the updated device and sends it its multi-card group settings. Only FourGAccessDevice
 * targets get a request.
 */
using System.Collections.Generic;
using MidaNo.Message;
using MidaNo.Request;
namespace MidaNo.RequestFactory.Client
{
    public class Access_GroupUpdateRequestFactory : UpdateRequestFactoryBase
    {
        public Access_GroupUpdateRequestFactory(InputSqlNoInqueryMessage message) : base(message) { }
        public override string FactoryName
        {
            get { return "更新新版控制器多卡通道设置"; }
        }
        /// <summary>
        /// Adds the device id without checking it, so 0 or a negative id is queued too.
        /// </summary>
        protected override void handleUpdate()
        {
            int devID = this.getDeviceID();
            requestIDList.Add(devID);
        }
        /// <summary>
        /// Other device kinds get an empty list, not null.
        /// </summary>
        public override List<ControllerRequestBase> getRequest(DeviceBase device)
        {
            List<ControllerRequestBase> requestList = new List<ControllerRequestBase>();
            if (device is FourGAccessDevice)
            {
                requestList.Add(new SendAccessGroupRequest(device));
            }
            return requestList;
        }
    }
}
