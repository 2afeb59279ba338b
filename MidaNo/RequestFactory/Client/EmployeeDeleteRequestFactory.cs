/*
 * Handles deletion of an employee. Every device listed in t_accesspri is queued, and each one is
 * resent its access rights and rights groups. The employee id from the "wi" condition adds finger
 * requests through FingerDataHelper when it is positive.
 */
using MidaNo.Message;
using MidaNo.Request;
using NormeTec;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace MidaNo.RequestFactory.Client
{
    public class EmployeeDeleteRequestFactory : DeleteRequestFactoryBase
    {
        private int wi;
        private FingerDataHelper helper = new FingerDataHelper();
        public EmployeeDeleteRequestFactory(InputSqlNoInqueryMessage message) : base(message) { }
        public override string FactoryName
        {
            get { return "删除员工"; }
        }
        /// <summary>
        /// The two rights requests are always sent. Finger requests are added only when wi &gt; 0.
        /// </summary>
        public override List<ControllerRequestBase> getRequest(DeviceBase device)
        {
            List<ControllerRequestBase> requestList = new List<ControllerRequestBase>();
            requestList.Add(new SendAccessPriRequest(device));
            requestList.Add(new SendPriGroupRequest(device));
            if (wi > 0)
            {
                helper.getFingerRequest(requestList, device, wi);
            }
            return requestList;
        }
        /// <summary>
        /// Targets come from the database, not from the deleted statement, so all devices with any
        /// access right are refreshed.
        /// </summary>
        protected override void handleDelete()
        {
            // Uses distinct, so each device id is queued once. Empty or non-positive di values are
            // skipped.
            DataTable di_table = DataBaseRequestHandleCenter.Instance.localRequestDataTable("select distinct di from t_accesspri ", null);
            if (di_table != null)
            {
                foreach (DataRow row in di_table.Rows)
                {
                    string di = row["di"].ToString();
                    if (!string.IsNullOrWhiteSpace(di))
                    {
                        int idi = 0;
                        int.TryParse(di, out idi);
                        if (idi > 0)
                        {
                            requestIDList.Add(idi);
                        }
                    }
                }
                // Read only when the query returned a table. On null, no device is queued and wi
                // stays 0.
                string wi_str = getConditionValue("wi");
                if (!string.IsNullOrWhiteSpace(wi_str))
                {
                    int.TryParse(wi_str, out this.wi);
                }
            }
        }
    }
}
