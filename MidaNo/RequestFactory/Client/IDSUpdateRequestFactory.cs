/*
 * On a card-number update, every controller is resent its access rights and rights groups,
 * provided the update carries a non-blank "id" parameter.
 */
using MidaNo.Message;
using MidaNo.Request;
using System.Collections.Generic;

namespace MidaNo.RequestFactory.Client
{
    public class IDSUpdateRequestFactory : UpdateRequestFactoryBase
    {
        public IDSUpdateRequestFactory(InputSqlNoInqueryMessage message) : base(message) { }
        public override string FactoryName
        {
            get { return "更换卡号"; }
        }
        public override List<ControllerRequestBase> getRequest(DeviceBase device)
        {
            return new List<ControllerRequestBase>() {
                new SendAccessPriRequest(device),
                new SendPriGroupRequest(device)
            };
        }
        /// <summary>
        /// Leaves requestIDList empty and sets bAllController instead, so the targets are all
        /// controllers.
        /// </summary>
        protected override void handleUpdate()
        {
            if (!string.IsNullOrWhiteSpace(getParmsValue("id")))
            {
                this.bAllController = true;
            }
        }
    }
}
