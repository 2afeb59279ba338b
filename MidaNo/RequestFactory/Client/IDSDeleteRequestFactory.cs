/*
 * Handles a delete of card records by resending access data to every device that has rows in
 * t_accesspri. handleDelete queues each distinct di, and getRequest gives each such device a
 * SendAccessPriRequest followed by a SendPriGroupRequest.
 */
using System.Collections.Generic;
using System.Data;
using MidaNo.Request;
using SysaniaCommon;
using NormeTec;

namespace MidaNo.RequestFactory.Client
{
    public class IDSDeleteRequestFactory:DeleteRequestFactoryBase
    {
        public IDSDeleteRequestFactory(Message.InputSqlNoInqueryMessage message) : base(message)
        { }

        public override string FactoryName
        {
            get { return "删除卡号"; }
        }

        public override List<Request.ControllerRequestBase> getRequest(DeviceBase device)
        {
            return new List<Request.ControllerRequestBase>() { new SendAccessPriRequest(device),new SendPriGroupRequest(device) };
        }

        protected override void handleDelete()
        {
            // The delete condition is not read: every di in t_accesspri is queued once. Blank,
            // non-numeric and non-positive values are skipped.
            DataTable dt= DataBaseRequestHandleCenter.Instance.localRequestDataTable(@"select distinct di from t_accesspri ",null);
            // A null table adds no device ids, and so does an empty one, since the loop then has
            // no rows.
            if (dt != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    string strDevID = row["di"].ToString();
                    if (!string.IsNullOrWhiteSpace(strDevID))
                    {
                        int devID = 0;
                        int.TryParse(strDevID, out devID);
                        if (devID > 0)
                        {
                            requestIDList.Add(devID);
                        }
                    }
                }
            }
        }
    }
}
