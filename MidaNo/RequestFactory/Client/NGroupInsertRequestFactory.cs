/*
 * Handles insertion of a multi-card group row. handleInsert parses the inserted "gid" into a byte
 * and queues the device when both are positive. getRequest then sends a SendNGroupRequest for that
 * group.
 */
using MidaNo.Request;
using System.Collections.Generic;
using MidaNo.Message;
namespace MidaNo.RequestFactory.Client
{
    public class NGroupInsertRequestFactory : InsertRequestFactoryBase
    {
        private byte id;
        private int devID;
        private FingerDataHelper helper = new FingerDataHelper();
        public NGroupInsertRequestFactory(InputSqlNoInqueryMessage message) : base(message) { }
        public override string FactoryName
        {
            get { return "插入任意多卡组权限：" + id; }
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
        /// Table name that the insert base class matches statements against.
        /// </summary>
        protected override string tableName
        {
            get { return "ngroup"; }
        }
        /// <summary>
        /// Reads the inserted parameter values, not conditions.
        /// </summary>
        protected override void handleInsert()
        {
            devID = this.getDeviceID();
            if (devID > 0)
            {
                string tmid = this.getParmsValue("gid");
                if (!string.IsNullOrWhiteSpace(tmid))
                {
                    // Values outside 0 to 255, or text that is not a number, leave id at 0, so no
                    // device is queued.
                    byte.TryParse(tmid, out id);
                }
                if (id > 0)
                {
                    requestIDList.Add(devID);
                }
            }
        }
        /// <summary>
        /// Registers the group row's columns. They are device, gid, id type, card count, tunnel
        /// enable, work time, and the fifteen card columns c1 to c15.
        /// </summary>
        protected override void addTableItems()
        {
            tableItems.Add("di");
            tableItems.Add("gid");
            tableItems.Add("IDTYPE");
            tableItems.Add("CARDSCOUNT");
            tableItems.Add("TUNNELENABLE");
            tableItems.Add("WORKTIME");
            tableItems.Add("c1");
            tableItems.Add("c2");
            tableItems.Add("c3");
            tableItems.Add("c4");
            tableItems.Add("c5");
            tableItems.Add("c6");
            tableItems.Add("c7");
            tableItems.Add("c8");
            tableItems.Add("c9");
            tableItems.Add("c10");
            tableItems.Add("c11");
            tableItems.Add("c12");
            tableItems.Add("c13");
            tableItems.Add("c14");
            tableItems.Add("c15");
        }
    }
}
