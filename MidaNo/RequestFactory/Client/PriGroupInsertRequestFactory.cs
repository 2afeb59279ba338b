/*
 * Handles an insert into prigroup. After the base class pairs the columns with the values,
 * handleInsert queues the device from di only when mi parses to 1 through 255. getRequest then
 * sends one InsertPrivilegeGroupRequest for that mi.
 */
using System.Collections.Generic;
using MidaNo.Request;

namespace MidaNo.RequestFactory.Client
{
    public class PriGroupInsertRequestFactory:InsertRequestFactoryBase
    {
        private byte mi;
        public PriGroupInsertRequestFactory(Message.InputSqlNoInqueryMessage message) : base(message)
        { }

        public override string FactoryName
        {
            get { return "插入组合权限"; }
        }

        public override List<Request.ControllerRequestBase> getRequest(DeviceBase device)
        {
            return new List<Request.ControllerRequestBase>() { new InsertPrivilegeGroupRequest(device, mi) };
        }

        protected override string tableName
        {
            get { return "prigroup"; }
        }

        protected override void handleInsert()
        {
            int id = getDeviceID();
            // A missing di, or an mi that is 0, blank or above 255, queues nothing. Unlike the
            // update and delete factories, no all-controller fallback is set.
            if (id>0)
            {
                string strMi= getParmsValue( "mi");
                if (!string.IsNullOrWhiteSpace(strMi))
                {
                    byte.TryParse(strMi, out mi);
                }
                if (mi > 0)
                {
                    requestIDList.Add(id);
                }
            }
        }

        /// <summary>
        /// Default column order for an insert that names no columns. The values must come in
        /// exactly this order, ten of them, or getParms throws.
        /// </summary>
        protected override void addTableItems()
        {
            tableItems.Add("gi");
            tableItems.Add("di");
            tableItems.Add("mi");
            tableItems.Add("rt1");
            tableItems.Add("rt2");
            tableItems.Add("rt3");
            tableItems.Add("rt4");
            tableItems.Add("rt5");
            tableItems.Add("ti");
            tableItems.Add("bfinger");
        }
    }
}
