using System.Collections.Generic;
using System.Data;
using NormeTec;
using MidaNo.Request;

namespace MidaNo.RequestFactory
{
    /// <summary>
    /// Queues finger jobs as t_fingerrequest rows (ack 255) and gives one FingerRequest per row;
    /// FingerRequest.SendRequest takes the oldest pending row of its device and finger tunnel.
    /// Finger tunnel t (1-5) is door channel t+5 of an access device.
    /// </summary>
    public class FingerDataHelper
    {
        /// <summary>
        /// A request for every pending job of the device (the database queues the client's
        /// fingerrequest rows as jobs).
        /// </summary>
        public void getFingerRequest(List<ControllerRequestBase> list, DeviceBase device)
        {
            if (!(device is AccessDevice)) { return; }
            DataTable dt = DataBaseRequestHandleCenter.Instance.localRequestDataTable("select ti from t_fingerrequest where di=@di and ack=255 and ti between 1 and 5 order by ri",
                new Dictionary<string, object> { { "di", device.di } });
            if (dt != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new FingerRequest(device, int.Parse(row["ti"].ToString())));
                }
            }
        }

        /// <summary>
        /// Every finger of wi is deleted from the device (the employee was removed).
        /// </summary>
        public void getFingerRequest(List<ControllerRequestBase> list, DeviceBase device, int wi)
        {
            DataTable dt = DataBaseRequestHandleCenter.Instance.localRequestDataTable("select distinct fi from fingerdata where wi=@wi", new Dictionary<string, object> { { "wi", wi } });
            if (dt != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    addJobs(list, device, FingerControlType.DeleteFingerData, wi, byte.Parse(row["fi"].ToString()));
                }
            }
        }

        /// <summary>
        /// Finger fi of wi goes to the device when fingerdata holds it, and is deleted there when
        /// it does not (the row was deleted).
        /// </summary>
        public void getFingerRequest(List<ControllerRequestBase> list, DeviceBase device, int wi, byte fi)
        {
            DataTable dt = DataBaseRequestHandleCenter.Instance.localRequestDataTable("select count(*) from fingerdata where wi=@wi and fi=@fi", new Dictionary<string, object> { { "wi", wi }, { "fi", fi } });
            bool have = dt != null && dt.Rows.Count > 0 && int.Parse(dt.Rows[0][0].ToString()) > 0;
            addJobs(list, device, have ? FingerControlType.DownloadFinger : FingerControlType.DeleteFingerData, wi, fi);
        }

        /// <summary>
        /// The devices where wi holds a finger privilege (id = FingerID + wi) are added to idList.
        /// </summary>
        public void getFingerRequestdevID(List<int> idList, int wi, byte fi)
        {
            DataTable dt = DataBaseRequestHandleCenter.Instance.localRequestDataTable("select distinct di from accesspri where id=@id", new Dictionary<string, object> { { "id", SysaniaServerInfo.FingerID + wi } });
            if (dt != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    int di = int.Parse(row["di"].ToString());
                    if (!idList.Contains(di))
                    {
                        idList.Add(di);
                    }
                }
            }
        }

        private void addJobs(List<ControllerRequestBase> list, DeviceBase device, FingerControlType type, int wi, byte fi)
        {
            AccessDevice accessDev = device as AccessDevice;
            if (accessDev == null) { return; }
            for (int ti = 1; ti <= 5; ti++)
            {
                if (accessDev.getDoorNum(ti + 5) > 0)
                {
                    DataBaseRequestHandleCenter.Instance.localRequestOk("insert into t_fingerrequest (di, ti, ci, wi, fi, ack) values (@di, @ti, @ci, @wi, @fi, 255)",
                        new Dictionary<string, object> { { "di", device.di }, { "ti", ti }, { "ci", (byte)type }, { "wi", wi }, { "fi", fi } });
                    list.Add(new FingerRequest(device, ti));
                }
            }
        }
    }
}
