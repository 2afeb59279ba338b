/*
 * Builds the event report for device di: fillData takes a list of report events and writes the
 * fixed request type, the source di and the parsed events inside DataSet tags.
 */
using SysaniaCommon;
using SysaniaCommon.Text;
using NormeTec;
using System.Data;
using System.Collections.Generic;
using ZenteRia.Model.Event;
using MidaNo.XinChen;
using System.Text;

namespace MidaNo.Message
{
    public class OutputXinChenEventMessage : OutputEventMessage
    {
        int di;
        public OutputXinChenEventMessage(int di)
        {
            SourceData = "新辰事件";
            this.di = di;
        }
        public override void fillData(object data)
        {
            // Data that is not such a list leaves Message as it was.
            List<ReportEventInfo> eventList = data as List<ReportEventInfo>;
            if (eventList != null)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(Header);
                sb.AppendLine(string.Format("{0}{1}{2}", RequestTypeStart, SourceData, RequestTypeEnd));
                sb.AppendLine(string.Format("<Source>{0}</Source>", di));
                sb.AppendLine("<DataSet>");
                sb.Append(parseEventInfo(eventList));
                sb.AppendLine("</DataSet>");
                sb.AppendLine(Footer);
                this.Message = sb.ToString();
            }
        }
    }
}
