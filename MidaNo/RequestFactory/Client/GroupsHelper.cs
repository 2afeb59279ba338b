/*
 * Maps a group index to its device id by reading di from the first prigroup row with that gi in
 * the local database.
 */
using System.Data;
using NormeTec;

namespace MidaNo.RequestFactory.Client
{
    public class GroupsHelper
    {
        public int getDevID(string strGi)
        {
            int devID = 0;
            if (!string.IsNullOrEmpty(strGi))
            {
                byte gi = 0;
                // Non-numeric values and values outside 0 to 255 fail byte parsing and give 0, so
                // the lookup is skipped and 0 is returned.
                byte.TryParse(strGi, out gi);
                if (gi > 0)
                {
                    DataTable dt = DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format("select di from prigroup where gi={0}", gi), null);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // Only the first matching row is used, and an unparsable di there also
                        // leaves 0.
                        int.TryParse(dt.Rows[0]["di"].ToString(), out devID);
                    }
                }
            }
            return devID;
        }
    }
}
