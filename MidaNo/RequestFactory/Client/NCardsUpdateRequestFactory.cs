/*
 * Handles updates of N+1 card permissions. handleUpdate records the message's device ID when it is
 * positive. For each such device, getRequest produces a single SendNCardsRequest. No condition
 * values are read, so the request carries only the device.
 */
using MidaNo.RequestFactory;
using MidaNo.Message;
using MidaNo.Request;
using MidaNo.ControllerRequest.AccessDevice.FourG;
using System.Collections.Generic;

namespace MidaNo.RequestFactory.Client
{
    public class NCardsUpdateRequestFactory : UpdateRequestFactoryBase
    {
        public NCardsUpdateRequestFactory(InputSqlNoInqueryMessage message) : base(message)
        {
        }

        public override string FactoryName
        {
            get
            {
                return "更新N+1权限";
            }
        }


        public override List<ControllerRequestBase> getRequest(DeviceBase device)
        {
            List<ControllerRequestBase> list = new List<ControllerRequestBase>();
            list.Add(new SendNCardsRequest(device));
            return list;
        }

        protected override void handleUpdate()
        {
            int devID = getDeviceID();
            // IDs of 0 or below are skipped, leaving requestIDList empty for that message.
            if (devID > 0)
                this.requestIDList.Add(devID);

        }
    }
}
