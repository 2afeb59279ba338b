/*
 * Handles an insert into timegroup. The base class pairs the thirteen columns with their values,
 * and handleInsert takes ti from them and targets every controller. getRequest then sends one
 * UpdateTimeGroupRequest for that ti, or a full DownLoadTimeGroupRequest when ti is 0.
 */
using System.Collections.Generic;
using MidaNo.Request;

namespace MidaNo.RequestFactory.Client
{
    public class TimeGroupInsertRequestFactory:InsertRequestFactoryBase
    {
        private byte ti;
        TimeGroupHelper Helper = new TimeGroupHelper();
        public TimeGroupInsertRequestFactory(Message.InputSqlNoInqueryMessage message) : base(message)
        { }

        public override string FactoryName
        {
            get { return "插入时段"; }
        }

        protected override void handleInsert()
        {
            // Every controller is targeted regardless of di, so no device id is read here.
            bAllController = true;
            // ti comes from the parsed values, and 0 (missing, non-numeric or above 255) switches
            // getRequest to the full download.
            ti = Helper.getTi(getParmsValue( "ti"));
        }

        public override List<Request.ControllerRequestBase> getRequest(DeviceBase device)
        {
            List<ControllerRequestBase> requestList = new List<ControllerRequestBase>();
            if (ti > 0)
            {
                requestList.Add(new UpdateTimeGroupRequest(device, ti));
            }
            else
            {
                requestList.Add(new DownLoadTimeGroupRequest(device));
            }
            return requestList;
        }

        protected override string tableName
        {
            get { return "timegroup"; }
        }

        /// <summary>
        /// Default order when the insert names no columns: ti, then six start/end pairs, thirteen
        /// values in all.
        /// </summary>
        protected override void addTableItems()
        {
            tableItems.Add("ti");
            tableItems.Add("start1");
            tableItems.Add("end1");
            tableItems.Add("start2");
            tableItems.Add("end2");
            tableItems.Add("start3");
            tableItems.Add("end3");
            tableItems.Add("start4");
            tableItems.Add("end4");
            tableItems.Add("start5");
            tableItems.Add("end5");
            tableItems.Add("start6");
            tableItems.Add("end6");
        }
    }
}
