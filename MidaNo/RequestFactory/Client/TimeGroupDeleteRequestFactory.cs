/*
 * Handles the deletion of a time group, which always targets every controller. When the ti
 * condition parses to 1 through 255, a single DeleteTimeGroupRequest is sent. Otherwise each
 * controller gets a full DownLoadTimeGroupRequest.
 */
using System.Collections.Generic;
using MidaNo.Request;

namespace MidaNo.RequestFactory.Client
{
    public class TimeGroupDeleteRequestFactory:DeleteRequestFactoryBase
    {
        private byte ti;
        TimeGroupHelper Helper = new TimeGroupHelper();
        public TimeGroupDeleteRequestFactory(Message.InputSqlNoInqueryMessage message)
            : base(message) 
        { }

        public override string FactoryName
        {
            get { return "删除时段"; }
        }

        public override List<Request.ControllerRequestBase> getRequest(DeviceBase device)
        {
            List<ControllerRequestBase> requestList = new List<ControllerRequestBase>();
            if (ti > 0)
            {
                requestList.Add(new DeleteTimeGroupRequest(device, ti));
            }
            else
            {
                requestList.Add(new DownLoadTimeGroupRequest(device));
            }
            return requestList;
        }

        protected override void handleDelete()
        {
            // A ti that is missing, blank or above 255 parses to 0. For example, ti=300 gives 0
            // and falls back to the full download.
            ti = Helper.getTi(getConditionValue("ti"));
            bAllController = true;
        }
    }
}
