/*
 * Adds request ID, request type and source to outgoing responses. The no-table variant turns its
 * argument into the Result element.
 */
using System.Text;

namespace ZenteRia.Model.Message
{
    public abstract class OutPutResponseMessage : OutPutMessageBase
    {
        protected string RequestIDStart = @"<RequestID>";
        protected string RequestIDEnd = @"</RequestID>";
        public int Ri { get; set; }

        public string SourceName = @"<Source>";
        public string SourceNameEnd = @"</Source>";

        public string requestType { get; set; }
    }

    public abstract class OutPutResponseNoDataTableMessage : OutPutResponseMessage
    {
        public override void fillData(object data)
        {
            // data.ToString() becomes Result, so a bool true gives True, and a null argument
            // throws.
            this.Result = data.ToString();
            StringBuilder sb = new StringBuilder();
            // The line order is header, RequestID, RequestType, Source, Result, footer. For
            // example, Ri 5 gives <RequestID>5</RequestID>, and values go in unescaped.
            sb.AppendLine(Header);
            sb.AppendLine(string.Format("{0}{1}{2}", RequestIDStart, Ri, RequestIDEnd));
            sb.AppendLine(string.Format("{0}{1}{2}", RequestTypeStart, requestType, RequestTypeEnd));
            sb.AppendLine(string.Format("{0}{1}{2}", SourceName, SourceData, SourceNameEnd));
            sb.AppendLine(string.Format("{0}{1}{2}", ResultStart, Result, ResultEnd));
            sb.AppendLine(Footer);
            this.Message = sb.ToString();
        }
        protected string ResultStart = "<Result>";
        protected string ResultEnd = "</Result>";
    }
}
