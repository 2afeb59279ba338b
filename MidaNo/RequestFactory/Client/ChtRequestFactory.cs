/*
 * Turns inserts into the remote control table into device commands. The handle accepts only
 * inserts. handleInsert queues the device when its ID is positive. getRequest then returns a
 * single RemoteControlRequest for each queued device.
 */
using MidaNo.RequestFactory;
using MidaNo.Message;
using MidaNo.Request;
using ZenteRia.Model.RequestFactory;

namespace MidaNo.RequestFactory.Client
{
    public class ChtInsertRequestFactory : InsertRequestFactoryBase
    {
        public ChtInsertRequestFactory(InputSqlNoInqueryMessage message)
            : base(message)
        {
        }
        public override string FactoryName
        {
            get
            {
                return "增加远程控制";
            }
        }

        /// <summary>
        /// Inserted rows go to the "cht" table, with the columns listed below.
        /// </summary>
        protected override string tableName { get { return "cht"; } }

        /// <summary>
        /// 增加表字段，需对照数据库表中的字段
        /// </summary>
        protected override void addTableItems()
        {
            // Each name here is a column of the inserted row; di is among them, alongside the
            // command fields ct and cp1 to cp6.
            tableItems.Add("ci");
            tableItems.Add("di");
            tableItems.Add("etm");
            tableItems.Add("ui");
            tableItems.Add("ct");
            tableItems.Add("cp1");
            tableItems.Add("cp2");
            tableItems.Add("cp3");
            tableItems.Add("cp4");
            tableItems.Add("cp5");
            tableItems.Add("cp6");
            // ack is stored with the row; handleInsert itself does not read it.
            tableItems.Add("ack");


        }

        /// <summary>
        /// Only a positive device ID queues the remote control command; otherwise the row is stored
        /// with no device action.
        /// </summary>
        protected override void handleInsert()
        {
            int devID=getDeviceID();
            if (devID > 0)
                this.requestIDList.Add(devID);
        }

        public override System.Collections.Generic.List<ControllerRequestBase> getRequest(DeviceBase device)
        {
            System.Collections.Generic.List<ControllerRequestBase> list = new System.Collections.Generic.List<ControllerRequestBase>();
            // Only the device is passed in; none of the row's column values are handed to the
            // request here.
            list.Add(new RemoteControlRequest(device));
            return list;
        }
    }

    public class ChtRequestFactoryHandle : RequestFactoryHandleBase
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public ChtRequestFactoryHandle( SqlType type):base(type)
        {
        }
        /// <summary>
        /// 获得解析命令工厂
        /// </summary>
        public override RequestFactoryBase getRequestFactory(InputSqlNoInqueryMessage message)
        {
            switch (this.type)
            {
                case SqlType.Insert:
                    return new ChtInsertRequestFactory(message);
            }
            // Updates and deletes on this table produce no factory.
            return null;
        }
    }
}
