/*
 * Builds the server-event reply: a fixed request type plus data's string form as Result. Null data
 * throws, and the Result tag and the closing Message tag share one line.
 */
using SysaniaCommon;
using SysaniaCommon.Text;
using NormeTec;
using MidaNo.XinChen;
using System.Text;
using ZenteRia.Model.Message;

namespace MidaNo.Message
{
    public class OutputServerBusyMessage : OutPutMessageBase
    {
        public OutputServerBusyMessage()
        {
            SourceData = "服务器事件";
        }
        public override void fillData(object data)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(Header);
            sb.AppendLine(string.Format("{0}{1}{2}", RequestTypeStart, SourceData, RequestTypeEnd));
            sb.Append(string.Format("<Result>{0}</Result>", data.ToString()));
            sb.AppendLine(Footer);
            this.Message = sb.ToString();
        }
    }
}
