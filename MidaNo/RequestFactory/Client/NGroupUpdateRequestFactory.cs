/*
 * Handles an update of a multi-card group. The gid comes from the update condition. The device is
 * queued and sent a SendNGroupRequest when both ids are positive.
 */
using MidaNo.Request;
using System.Collections.Generic;
using MidaNo.Message;
namespace MidaNo.RequestFactory.Client
{
    public class NGroupUpdateRequestFactory : UpdateRequestFactoryBase
    {
        private int devID;
        private byte id;
        private FingerDataHelper helper = new FingerDataHelper();
        public NGroupUpdateRequestFactory(InputSqlNoInqueryMessage message) : base(message) { }
        public override string FactoryName
        {
            get { return "更新任意多卡组权限:" + id; }
        }
        public override List<ControllerRequestBase> getRequest(DeviceBase device)
        {
            List<ControllerRequestBase> requestList = new List<ControllerRequestBase>();
            if (id > 0)
            {
                requestList.Add(new SendNGroupRequest(device, id));
            }
            return requestList;
        }
        /// <summary>
        /// Unlike the delete and insert versions, gid is parsed even when the device id is not
        /// positive. Both are checked together afterwards.
        /// </summary>
        protected override void handleUpdate()
        {
            devID = this.getDeviceID();
            string set_gid = this.getConditionValue("gid");
            if (!string.IsNullOrWhiteSpace(set_gid))
            {
                byte.TryParse(set_gid, out id);
            }
            // For example, devID 4 with gid "7" queues device 4. devID 4 with gid "0" queues
            // nothing.
            if (devID > 0 && id > 0)
            {
                requestIDList.Add(devID);
            }
        }
    }
}
