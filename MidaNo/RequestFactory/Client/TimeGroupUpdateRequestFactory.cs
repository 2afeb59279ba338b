/*
 * Handles a time-group update sent to every controller. ti comes from the where condition.
 * getRequest sends an UpdateTimeGroupRequest for that ti, or a full DownLoadTimeGroupRequest when
 * ti parses to 0.
 */
using System.Collections.Generic;
using MidaNo.Request;

namespace MidaNo.RequestFactory.Client
{
    public class TimeGroupUpdateRequestFactory : UpdateRequestFactoryBase
    {
        private byte ti;
        TimeGroupHelper Helper = new TimeGroupHelper();
        public TimeGroupUpdateRequestFactory(Message.InputSqlNoInqueryMessage message)
            : base(message)
        { }

        public override string FactoryName
        {
            get { return "更新时段"; }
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

        protected override void handleUpdate()
        {
            bAllController = true;
            // Unlike the insert factory, ti is read from the condition. For example, where ti=3
            // gives 3, while ti=0 or a missing condition gives the full download.
            ti = Helper.getTi(getConditionValue("ti"));
        }
    }
}
