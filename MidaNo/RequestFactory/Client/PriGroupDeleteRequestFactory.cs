/*
 * Handles the deletion of a privilege group. With a positive di, the group index is read from the
 * mi condition and only that device is queued. Without one, every controller is targeted.
 * getRequest deletes the one group when an index was parsed and otherwise resends all privilege
 * groups.
 */
using System.Collections.Generic;
using MidaNo.Request;
using SysaniaCommon;

namespace MidaNo.RequestFactory.Client
{
    public class PriGroupDeleteRequestFactory:DeleteRequestFactoryBase
    {
        /// <summary>
        /// Parsed from the mi condition. It stays 0 when mi is missing or out of byte range, or
        /// when di is absent, and 0 selects the full resend.
        /// </summary>
        private byte gi;
        public PriGroupDeleteRequestFactory(Message.InputSqlNoInqueryMessage message)
            : base(message) { }

        public override string FactoryName
        {
            get { return "删除组合权限"; }
        }

        public override List<Request.ControllerRequestBase> getRequest(DeviceBase device)
        {
            List<ControllerRequestBase> requestList = new List<ControllerRequestBase>();
            if (gi > 0)
            {
                requestList.Add(new DeletePrivilegeGroupRequest(device, gi));
            }
            else
            {
                requestList.Add(new SendPriGroupRequest(device));
            }
            return requestList;
        }

        protected override void handleDelete()
        {
            int devID = getDeviceID();
            if (devID > 0)
            {
                string strGi = getConditionValue("mi");
                if (!string.IsNullOrWhiteSpace(strGi))
                {
                    byte.TryParse(strGi, out gi);
                }
                // The device is queued even when no group index was parsed, so it still gets the
                // full resend.
                requestIDList.Add(devID);
            }
            else
            {
                bAllController = true;
            }
        }
    }
}
