/*
 * Shared helpers for the time-group factories: one parses a time-group index into a byte, and one
 * loads every access_dev device id into a caller's list.
 */
using System.Collections.Generic;
using System.Data;
using NormeTec;

namespace MidaNo.RequestFactory.Client
{
    public class TimeGroupHelper
    {
        public byte getTi(string str)
        {
            byte ti = 0;
            // TryParse leaves 0 on failure, so null, blank, non-numeric and values above 255 all
            // read as 0.
            byte.TryParse(str, out ti);
            return ti;
        }

        /// <summary>
        /// 获取联网控制的控制器，时段命令需发送到所有联网控制
        /// </summary>
        /// <param name="idList"></param>
        public void getAccessDeviceList(List<int> idList)
        {
            // The list is cleared first, so earlier ids are dropped even when the query returns
            // nothing. An unparsable di is added as 0.
            idList.Clear();
            DataTable dt = DataBaseRequestHandleCenter.Instance.localRequestDataTable(@"select di from access_dev", null);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    int id=0;
                    int.TryParse(row["di"].ToString(),out id);
                    idList.Add(id);
                }
            }
        }
    }
}
