/*
 * Response to a query request: it wraps the rows of a DataTable result in a <DataSet> after the
 * usual request ID, type and source lines.
 */
using System.Data;
using System.Text;
using SysaniaCommon;

namespace ZenteRia.Model.Message
{
    public class OutputSqlInqueryMessage : OutPutResponseMessage
    {
        public OutputSqlInqueryMessage()
        {
            requestType = EnumToString.GetName(InputMessageType.SqlInquery);
        }

        public override void fillData(object data)
        {
            // Result is stored on the object but is not written into this message.
            this.Result = data.ToString();
            // 组装字符串
            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.AppendLine(this.Header);
            stringBuilder.AppendLine(string.Format("{0}{1}{2}", this.RequestIDStart, this.Ri, this.RequestIDEnd));
            stringBuilder.AppendLine(string.Format("{0}{1}{2}", this.RequestTypeStart, this.requestType, this.RequestTypeEnd));
            stringBuilder.AppendLine(string.Format("{0}{1}{2}", this.SourceName, this.SourceData, this.SourceNameEnd));
            stringBuilder.AppendLine(string.Format("<DataSet>"));
            // data must be a DataTable. Rows use the default <Record> tags unless RecordName was
            // changed on this instance.
            stringBuilder.Append(getDataFromDataTable(data as DataTable));
            stringBuilder.AppendLine(string.Format("</DataSet>"));
            stringBuilder.AppendLine(this.Footer);

            this.Message = stringBuilder.ToString();
        }
    }
}
