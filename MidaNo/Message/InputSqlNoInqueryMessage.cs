/*
 * Non-query command: after the base parsing it prepares a SQL reply, and its result is the boolean
 * from localRequestOk, or false when the application is not running.
 */
using SysaniaCommon;
using SysaniaCommon.Text;
using NormeTec;
using ZenteRia.Model.Message;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace MidaNo.Message
{

    public class InputSqlNoInqueryMessage : InputMessageBase
    {
        public InputSqlNoInqueryMessage(string msg)
            : base(msg)
        {
        }
        protected override void doValidateData()
        {
            base.doValidateData();
            responseMessage = new OutputSqlMessage();
            initResponseMessage();
        }
        /// <summary>
        /// 命令时间：插入语句 etm 列的值（字面值或参数），设备回复时按它找回 TUNNEL_CMD 的行
        /// </summary>
        public long getEmt()
        {
            // Group 1 holds the column list and group 2 the values, where quoted text may contain
            // ')'. For "insert into t(a,etm) values('x',@p1)" the columns are a and etm, and the
            // values are 'x' and @p1.
            Match m = Regex.Match(SourceData ?? "", @"\(([^)]*)\)\s*values\s*\(((?:'[^']*'|[^')])*)\)", RegexOptions.IgnoreCase);
            string[] columns = m.Groups[1].Value.Split(',');
            string[] values = m.Groups[2].Value.Split(',');
            for (int i = 0; i < columns.Length && i < values.Length; i++)
            {
                if (columns[i].Trim().Equals("etm", StringComparison.OrdinalIgnoreCase))
                {
                    string value = values[i].Trim().Trim('\'');
                    // A value that names a parameter, such as @p1 with the Parms key p1, is
                    // replaced by that parameter's value. Otherwise the literal itself is parsed,
                    // and a non-number makes long.Parse throw.
                    string key = Parms.Keys.FirstOrDefault(k => ("@" + k).Equals(value, StringComparison.OrdinalIgnoreCase));
                    return long.Parse(key != null ? Parms[key].ToString() : value);
                }
            }
            // Returns 0 when the text has no column/values pair or no etm column.
            return 0;
        }
        protected override object doGetResult()
        {
            if (ApplicationInfo.RunApplication)
                return DataBaseRequestHandleCenter.Instance.localRequestOk(this.SourceData, Parms);
            return false;
        }
    }
}
