/*
 * Handles an insert into the groups table. The base class pairs the column names with the values,
 * and handleInsert reads di and mi from them. getRequest then sends one
 * UpdatePrivilegeGroupRequest for that mi.
 */
using System.Collections.Generic;
using MidaNo.Request;
using SysaniaCommon;

namespace MidaNo.RequestFactory.Client
{
    public class GroupsInsertRequestFactory:InsertRequestFactoryBase
    {
        /// <summary>
        /// Stays 0 when mi is missing or outside 1 to 255, which keeps the device from being
        /// queued.
        /// </summary>
        private byte mi;
        public GroupsInsertRequestFactory(Message.InputSqlNoInqueryMessage message) : base(message)
        { }

        public override string FactoryName
        {
            get { return "插入组合权限卡号"; }
        }

        public override List<Request.ControllerRequestBase> getRequest(DeviceBase device)
        {
            return new List<ControllerRequestBase>(){new UpdatePrivilegeGroupRequest(device,mi)};
        }

        protected override string tableName
        {
            get { return "groups"; }
        }

        protected override void handleInsert()
        {
            int devID = getDeviceID();
            string strMi = getParmsValue("mi");
            if (!string.IsNullOrWhiteSpace(strMi))
            {
                byte.TryParse(strMi, out mi);
            }
            if (devID > 0 && mi > 0)
            {
                requestIDList.Add(devID);
            }
        }

        /// <summary>
        /// Used only when the insert names no columns. The values must then be exactly three, in
        /// the order di, mi, id.
        /// </summary>
        protected override void addTableItems()
        {
            tableItems.Add("di");
            tableItems.Add("mi");
            tableItems.Add("id");
        }
    }
}
