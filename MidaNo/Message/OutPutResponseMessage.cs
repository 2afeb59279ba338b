/*
 * Reply types that echo a request: OutPutResponseMessage adds the request id, type and source
 * tags, and OutPutResponseNoDataTableMessage builds a reply whose only data is one Result value.
 */
using SysaniaCommon.Text;
using MidaNo.Event;
using System.Text;

namespace MidaNo.Message
{
    public abstract class OutPutResponseMessage : OutPutMessageBase
    {
        protected string RequestIDStart = "<RequestID>";
        protected string RequestIDEnd = "</RequestID>";
        public int Ri { get; set; }
        public string requestType { get; set; }

        public string SourceName = "<Source>";
        public string SourceNameEnd = "</Source>";
    }

    public abstract class OutPutResponseNoDataTableMessage : OutPutResponseMessage
    {
        public override void fillData(object data)
        {
            // Result takes data's string form, so null data throws. For example, Ri 7 and data
            // true yield <RequestID>7</RequestID> and <Result>True</Result>, each on its own line
            // between the Message tags.
            this.Result = data.ToString();
            StringBuilder sb = new StringBuilder();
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
