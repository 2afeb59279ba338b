/*
 * Builds a status report for device di: fillData takes the status structure and writes one record
 * holding its time, record count and the other counters, between DataSet tags.
 */
using System;
using SysaniaCommon;
using SysaniaCommon.Text;
using NormeTec;
using System.Data;
using MidaNo.XinChen;
using System.Text;
using ZenteRia.Model.Message;

namespace MidaNo.Message
{
    public class OutPutXinChenStatusMessage : OutPutMessageBase
    {
        int di;
        public OutPutXinChenStatusMessage(int di)
        {
            // This fixed text is written as the RequestType, not as the source; the Source tag
            // carries di instead.
            SourceData = "新辰状态";
            this.di = di;
        }
        public override void fillData(object data)
        {
            // Any data that is not this structure makes the cast throw before anything is written.
            var statusInfo = (ImportXinChenDll.INFO)data;
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(Header);
            sb.AppendLine(string.Format("{0}{1}{2}", RequestTypeStart, SourceData, RequestTypeEnd));
            sb.AppendLine(string.Format("<Source>{0}</Source>", di));
            sb.AppendLine("<DataSet>");
            sb.Append(RecordName);
            sb.Append(string.Format("<date>{0}</date>", statusInfo.DateTime));
            sb.Append(string.Format("<RecordNum>{0}</RecordNum>", statusInfo.RecordNum));
            sb.Append(string.Format("<renNum>{0}</renNum>", statusInfo.i_Ren));
            sb.Append(string.Format("<lock>{0}</lock>", statusInfo.i_Suo));
            sb.Append(string.Format("<Fcalarm>{0}</Fcalarm>", statusInfo.i_Fcalarm));
            sb.Append(string.Format("<Bs>{0}</Bs>", statusInfo.i_Bs));
            sb.Append(RecordNameEnd + Environment.NewLine);
            sb.AppendLine("</DataSet>");
            sb.AppendLine(Footer);
            this.Message = sb.ToString();
        }
    }
}
