/*
 * Handles inserts and deletes on the combination privilege group card table. The handle picks the
 * factory from the SQL type. The delete factory reads the group number mi and the device ID, and
 * queues the device only when both are positive. For each queued device, getRequest resends that
 * whole privilege group.
 */
using MidaNo.RequestFactory;
using MidaNo.Message;
using MidaNo.Request;
using MidaNo.ControllerRequest.AccessDevice.FourG;
using System.Collections.Generic;
using ZenteRia.Model.RequestFactory;


namespace MidaNo.RequestFactory.Client
{
    public class GroupsRequestFactoryHandle : RequestFactoryHandleBase
    {
        public GroupsRequestFactoryHandle(SqlType type)
            : base(type)
        {
        }
        public override RequestFactoryBase getRequestFactory(InputSqlNoInqueryMessage message)
        {
            switch (this.type)
            {
                case SqlType.Insert:
                    return new GroupsInsertRequestFactory(message);

                case SqlType.Delete:
                    return new GroupsDeleteRequestFactory(message);

            }
            // Updates produce no factory and are not sent to devices.
            return null;


        }
    }

    public class  GroupsDeleteRequestFactory : DeleteRequestFactoryBase
    {
        public GroupsDeleteRequestFactory(InputSqlNoInqueryMessage message)
            : base(message)
        {
        }
        /// <summary>
        /// Parsed in handleDelete and used in getRequest; the usable range is 1 to 255, since 0
        /// blocks the request.
        /// </summary>
        private byte mi;
        private GroupsHelper helper = new GroupsHelper();
        public override string FactoryName
        {
            get
            {
                return "删除组合权限卡号";
            }
        }

        public override List<ControllerRequestBase> getRequest(DeviceBase device)
        {
            List<ControllerRequestBase> list = new List<ControllerRequestBase>();
            // Resends the whole privilege group mi instead of removing just one card.
            list.Add(new UpdatePrivilegeGroupRequest(device, mi));
            return list;
        }

        /// <summary>
        /// A mi value that is missing or not a number stays 0 and blocks the request, as does a
        /// device ID of zero or less.
        /// </summary>
        protected override void handleDelete()
        {
            int devID = getDeviceID();
            string infosmi = getConditionValue("mi");
            if (!string.IsNullOrWhiteSpace(infosmi))
            {
                // Values outside the byte range fail to parse. Example: "300" gives 0, so nothing
                // is queued.
                byte.TryParse(infosmi, out mi);
            }
            // Example: devID=12, mi=3 queues device 12 to resend group 3. devID=12, mi=0 sends
            // nothing.
            if (devID > 0 && mi > 0)
            {
                this.requestIDList.Add(devID);
            }
        }
    }
}
