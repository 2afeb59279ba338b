/*
 * Serializes a list of reported events into a text message: fillData wraps the records from
 * parseEventInfo between the inherited header, a request-type element carrying the source label,
 * DataSet tags and the footer, and stores the result in Message. Each record takes its fields from
 * the event's device, raw event data and attached SysaniaEvent.
 */
using System.Collections.Generic;
using System.Text;
using ZenteRia.Model.Event;
using System.Windows.Forms;
using SysaniaCommon;
using System;
using System.Data;
using System.Linq;
using ZenteRia.Model.Message;


namespace MidaNo.Message
{
    /// <summary>
    /// 用于以String类型发送的事件数据格式
    /// </summary>
    public class OutputEventMessage : OutPutMessageBase
    {
        public OutputEventMessage()
        {
            this.SourceData = "事件";
        }

        public override void fillData(object data)
        {
            // Any other argument type, or null, leaves Message unchanged rather than throwing.
            List<ReportEventInfo> eventList = data as List<ReportEventInfo>;
            if (eventList!=null)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(Header);
                sb.AppendLine(string.Format("{0}{1}{2}", RequestTypeStart, this.SourceData, RequestTypeEnd));
                sb.AppendLine("<DataSet>");
                // An empty list adds nothing, so the DataSet element is sent with no records.
                sb.Append(parseEventInfo(eventList));
                sb.AppendLine("</DataSet>");
                sb.AppendLine(Footer);

                this.Message = sb.ToString();
            }
        }

        /// <summary>
        /// Each event becomes one record on a single line ended by a newline; the name and detail
        /// are escaped, so markup characters in them stay text.
        /// </summary>
        protected string parseEventInfo(List<ReportEventInfo> eventList)
        {
            StringBuilder data = new StringBuilder();
            foreach (ReportEventInfo Event in eventList)
            {
                data.Append(RecordName);

                data.Append(string.Format("<vi>{0}</vi>", Event.vi));
                data.Append(string.Format("<di>{0}</di>", Event.device.di));
                // string.Format uses the current culture, so a date or number written here is
                // formatted according to it.
                data.Append(string.Format("<etm>{0}</etm>", Event.evt.EventTime));
                data.Append(string.Format("<et>{0}</et>", Event.evtType));
                data.Append(string.Format("<ed>{0}</ed>", System.Security.SecurityElement.Escape(Event.sysaniaEvent.eventName)));
                data.Append(string.Format("<ee>{0}</ee>", System.Security.SecurityElement.Escape(Event.sysaniaEvent.eventDeatil)));
                // The level goes out as its numeric enum value, not the name given by levelString.
                data.Append(string.Format("<ek>{0}</ek>", (int)Event.sysaniaEvent.level));
                // Fixed values: every record carries updConfrim False and terminate 1 regardless
                // of the event.
                data.Append(string.Format("<updConfrim>{0}</updConfrim>", false));
                data.Append(string.Format("<terminate>{0}</terminate>", 1));
                // bConfirmed is written as a number, e.g. 0 from the confirm base constructor or 1
                // when an import event is auto-confirmed.
                data.Append(string.Format("<confirm>{0}</confirm>", Event.sysaniaEvent.bConfirmed));
                // A bool formats through string.Format as True or False, not 1 or 0.
                data.Append(string.Format("<reportCamera>{0}</reportCamera>", Event.sysaniaEvent.reportCamera));
                data.Append(string.Format("<CameraTunnel>{0}</CameraTunnel>", (int)Event.sysaniaEvent.CameraTunnel));//摄像头通道
                data.Append(string.Format("<er>{0}</er>", Event.evt.Owner));
                data.Append(string.Format("<sa>{0}</sa>", Event.evt.LockA));
                data.Append(string.Format("<sb>{0}</sb>", Event.evt.LockB));
                data.Append(string.Format("<sc>{0}</sc>", Event.evt.LockC));
                data.Append(string.Format("<sd>{0}</sd>", Event.evt.LockD));
                data.Append(string.Format("<sr>{0}</sr>", Event.evt.LockS));
                data.Append(string.Format("<ei>{0}</ei>", Event.evt.DInput));
                data.Append(string.Format("<eo>{0}</eo>", Event.evt.DOutput));
                data.Append(string.Format("<ec>{0}</ec>", Event.evt.CardNum));

                data.Append(RecordNameEnd + Environment.NewLine);
            }
            return data.ToString();
        }
    }
}
