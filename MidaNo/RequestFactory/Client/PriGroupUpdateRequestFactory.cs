/*
 * Handles a privilege group update. With a positive di, the group index comes from the mi
 * condition and only that device is queued. Otherwise every controller is targeted. getRequest
 * updates the one group when an index was parsed and otherwise resends all privilege groups.
 */
using System.Collections.Generic;
using MidaNo.Request;

namespace MidaNo.RequestFactory.Client
{
    public class PriGroupUpdateRequestFactory : UpdateRequestFactoryBase
    {
        private byte mi;
        public PriGroupUpdateRequestFactory(Message.InputSqlNoInqueryMessage message)
            : base(message)
        { }

        public override string FactoryName
        {
            get { return "更新组合权限"; }
        }

        public override List<Request.ControllerRequestBase> getRequest(DeviceBase device)
        {
            List<ControllerRequestBase> requestList = new List<ControllerRequestBase>();
            if (mi > 0)
            {
                requestList.Add(new UpdatePrivilegeGroupRequest(device, mi));
            }
            else
            {
                requestList.Add(new SendPriGroupRequest(device));
            }
            return requestList;
        }

        protected override void handleUpdate()
        {
            int devID = getDeviceID();
            if (devID > 0)
            {
                // A blank or non-byte mi leaves the field at 0, so getRequest falls back to
                // resending every privilege group.
                string strGi = getConditionValue( "mi");
                if (!string.IsNullOrWhiteSpace(strGi))
                {
                    byte.TryParse(strGi, out mi);
                }
                requestIDList.Add(devID);
            }
            else
            {
                // Without a positive di, mi stays 0 because it is only read in the branch above.
                // Every controller therefore gets the full resend.
                bAllController = true;
            }
        }
    }
}
