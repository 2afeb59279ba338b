/*
 * Builds the centre-verification reply: the request type is fixed text, and a DataSet of records
 * follows only when data is a DataTable with at least one row.
 */
using SysaniaCommon;
using SysaniaCommon.Text;
using NormeTec;
using System.Data;
using MidaNo.XinChen;
using System.Text;
using ZenteRia.Model.Message;

namespace MidaNo.Message
{
    public class OutputCenterConfirmMessage : OutPutMessageBase
    {
        public override void fillData(object data)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(Header);
            sb.AppendLine(string.Format("{0}中心验证{1}", RequestTypeStart, RequestTypeEnd));
            // Any other data, or an empty table, gives a reply with just the tags and the request
            // type.
            if (data is DataTable)
            {
                var resultData = data as DataTable;
                if (resultData != null && resultData.Rows.Count > 0)
                {
                    sb.AppendLine("<DataSet>");
                    sb.Append(getDataFromDataTable(resultData));
                    sb.AppendLine("</DataSet>");
                }
            }
            sb.AppendLine(Footer);
            this.Message = sb.ToString();
        }
    }
}
