/*
 * Sends a special-operation record to one device. The record id comes from the "id" condition of
 * the update.
 */
using System.Collections.Generic;
using MidaNo.Message;
using MidaNo.Request;
namespace MidaNo.RequestFactory.Client
{
    public class Access_SepcialUpdateRequestFactory : UpdateRequestFactoryBase
    {
        /// <summary>
        /// Set in handleUpdate and passed to SendSepcialReques. It stays 0 if the condition is
        /// missing or not numeric.
        /// </summary>
        private int id;
        public Access_SepcialUpdateRequestFactory(InputSqlNoInqueryMessage message) : base(message) { }
        public override string FactoryName
        {
            get { return "更新验证通过特殊操作"; }
        }
        public override List<ControllerRequestBase> getRequest(DeviceBase device)
        {
            return new List<ControllerRequestBase>() {
                new SendSepcialReques(device,id)
            };
        }
        protected override void handleUpdate()
        {
            int devID = this.getDeviceID();
            if (devID > 0)
            {
                // The device is queued only when both the device id and the parsed id are
                // positive.
                int.TryParse(this.getConditionValue("id"), out id);
                if (id > 0)
                {
                    requestIDList.Add(devID);
                }
            }
        }
    }
}
