using System;
using System.Text.RegularExpressions;
using SysaniaCommon;
using SysaniaCommon.Text;
using ZenteRia.NewAccess.Constant;
using MidaNo.Message;

namespace ZenteRia.Model.Message
{
    /// <summary>
    /// A client's command that runs no SQL. Every tag of the command besides RequestType,
    /// RequestID and Sql is a parameter, e.g. &lt;tunnelID&gt;3&lt;/tunnelID&gt; gives
    /// Parms["tunnelID"] = "3"; &lt;PackageType&gt; names the command (name or number) and
    /// &lt;Sql&gt; holds the device command code in hexadecimal, which SendCmd sends.
    /// </summary>
    public class InputNonSqlMessage : InputMessageBase
    {
        public InputNonSqlMessage(string msg)
            : base(msg)
        {
        }

        /// <summary>
        /// 命令时间 (TUNNEL_CMD.ETM): the etm tag, or the time the command was read.
        /// </summary>
        public long emt { get; private set; }

        public long getEmt()
        {
            return emt;
        }

        public PackageType getPackageType()
        {
            return (PackageType)Enum.Parse(typeof(PackageType), Parms["PackageType"].ToString().Trim());
        }

        protected override void doValidateData()
        {
            base.doValidateData();
            foreach (Match m in Regex.Matches(RegexPlus.getRegexData("Command", Message), @"<(\w+)>(.*?)</\1>", RegexOptions.Singleline))
            {
                string key = m.Groups[1].Value;
                if (key != "RequestType" && key != "RequestID" && key != "Sql" && !Parms.ContainsKey(key))
                {
                    Parms.Add(key, m.Groups[2].Value);
                }
            }
            long etm;
            emt = Parms.ContainsKey("etm") && long.TryParse(Parms["etm"].ToString(), out etm) ? etm : CommonHandler.DateTimeTolong(DateTime.Now);
            responseMessage = new OutputSqlMessage();
            responseMessage.requestType = EnumToString.GetName(InputMessageType.NonSqlControlCmd);
            initResponseMessage();
        }

        /// <summary>
        /// Nothing runs here; true lets ClientManagement pass the command on to the devices.
        /// </summary>
        protected override object doGetResult()
        {
            return true;
        }
    }
}
