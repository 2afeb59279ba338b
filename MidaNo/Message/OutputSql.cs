/*
 * Builds response messages for SQL requests: OutputSqlInqueryMessage lays out header, request ID,
 * request type, source and the table rows inside DataSet tags before the footer, while
 * OutputSqlMessage only sets its request type and leaves the body to its base class.
 */
using System.Data;
using System.Linq;
using System.Text;
using SysaniaCommon;

namespace MidaNo.Message
{
    public class OutputSqlInqueryMessage : OutPutResponseMessage
    {
        public OutputSqlInqueryMessage()
        {
            this.requestType = EnumToString.GetName(InputMessageType.SqlInquery);
        }
        /// <summary>
        /// Sql查询通用类型，data为DataTable类型
        /// </summary>
        /// <param name="data"></param>
        public override void fillData(object data)
        {
            // Result holds the argument's ToString text; a non-DataTable argument still sets it,
            // while the cast below passes null for the rows.
            this.Result = data.ToString();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(this.Header);
            sb.AppendLine(string.Format("{0}{1}{2}", this.RequestIDStart, this.Ri, this.RequestIDEnd));
            sb.AppendLine(string.Format("{0}{1}{2}", this.RequestTypeStart, this.requestType, this.RequestTypeEnd));
            sb.AppendLine(string.Format("{0}{1}{2}", this.SourceName, this.SourceData, this.SourceNameEnd));
            sb.AppendLine("<DataSet>");
            //填充内容
            sb.Append(this.getDataFromDataTable(data as DataTable));

            sb.AppendLine("</DataSet>");
            sb.AppendLine(this.Footer);

            this.Message = sb.ToString();

        }


    }

    public class OutputSqlMessage : OutPutResponseNoDataTableMessage
    {
        public OutputSqlMessage()
        {
            this.requestType = EnumToString.GetName(InputMessageType.Sql);
        }
    }
}
