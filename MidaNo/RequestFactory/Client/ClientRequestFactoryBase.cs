using System.Collections.Generic;
using SysaniaCommon.Text;
using MidaNo.Message;
using SysaniaCommon;

namespace ZenteRia.Model.RequestFactory
{
    /// <summary>
    /// Parses a non-query command into setting pairs and where-clause pairs. Each is parsed lazily
    /// on first use.
    /// </summary>
    public abstract class ClientRequestFactoryBase : RequestFactoryBase
    {
        public ClientRequestFactoryBase(InputSqlNoInqueryMessage message)
        {
            this.messgae = message;
            cmd = message.SourceData;
            deleteDevice = false;
        }
        private Dictionary<string, string> _Parms;
        private Dictionary<string, string> _Conditions;

        /// <summary>
        /// 原始字符串
        /// </summary>
        public string cmd { get; private set; }
        /// <summary>
        /// 原始消息
        /// </summary>
        public InputSqlNoInqueryMessage messgae { get; private set; }

        /// <summary>
        /// 参数条件键值对
        /// </summary>
        protected Dictionary<string, string> Parms
        {
            get
            {
                // Parsed once, on first access, then cached for the life of the factory.
                if (_Parms == null)
                {
                    _Parms = new Dictionary<string, string>();
                    // Setting pairs come from the text before where. With no where clause, the
                    // whole command is parsed.
                    cmdParm = RegexPlus.getTextBeforeCondition(cmd, "where");
                    if (string.IsNullOrWhiteSpace(cmdParm))
                    {
                        cmdParm = cmd;
                    }
                    getParms();
                }
                return _Parms;
            }
        }
        /// <summary>
        /// 条件参数键值对
        /// </summary>
        protected Dictionary<string, string> Conditions
        {
            get
            {
                if (_Conditions == null)
                {
                    _Conditions = new Dictionary<string, string>();
                    cmdCondition = RegexPlus.getTextAfterCondition(cmd, "where");
                    getConditions();
                }
                return _Conditions;
            }
        }

        /// <summary>
        /// 参数项
        /// </summary>
        protected string cmdParm { get; private set; }
        /// <summary>
        /// 条件项
        /// </summary>
        protected string cmdCondition { get; private set; }

        /// <summary>
        /// 获取条件参数键值对
        /// </summary>
        protected virtual void getConditions()
        {
            if (!string.IsNullOrWhiteSpace(cmdCondition))
            {
                RegexPlus.getKeyValueFromText(cmdCondition, _Conditions);
            }
        }

        /// <summary>
        /// 获取参数键值对
        /// </summary>
        protected virtual void getParms()
        {
            if (!string.IsNullOrWhiteSpace(cmdParm))
            {
                RegexPlus.getKeyValueFromText(cmdParm, _Parms);
            }
        }

        /// <summary>
        /// 判断是否存在参数项
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected bool haveParm(string item)
        {
            return Parms.ContainsKey(item);
        }

        /// <summary>
        /// 判断是否存在参数中是否存在此条件
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected bool haveConditon(string item)
        {
            return Conditions.ContainsKey(item);
        }

        /// <summary>
        /// 获取设置项的值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        protected string getParmsValue(string key)
        {
            return getValue(key, true);
        }

        /// <summary>
        /// 获取条件项的值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        protected string getConditionValue(string key)
        {
            return getValue(key, false);
        }

        /// <summary>
        /// 获取设备编号
        /// </summary>
        /// <returns></returns>
        protected int getDeviceID()
        {
            // Returns -1 when no device value is given and 0 when it is not a number, so callers
            // test for a value above 0.
            int devID = -1;
            string strDi = getDeviceStr();
            if (!string.IsNullOrWhiteSpace(strDi))
            {
                int.TryParse(strDi, out devID);
            }
            return devID;
        }
        /// <summary>
        /// 获取设备编号的字符串
        /// </summary>
        /// <returns></returns>
        protected virtual string getDeviceStr()
        {
            return getConditionValue("di");
        }

        /// <summary>
        /// 获取请求的字符串值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="parm"></param>
        /// <returns></returns>
        private string getValue(string key, bool parm)
        {
            Dictionary<string, string> getDic;
            if (parm)
            {
                getDic = Parms;
            }
            else
            {
                getDic = Conditions;
            }
            string value = string.Empty;
            try
            {
                getDic.TryGetValue(key, out value);
                // A value containing @ names a bound parameter, and its real value is looked up in
                // the message parameters. For example, di=@di returns the value stored under
                // "di" (the client's <di> tag). A missing entry lands in the catch and yields an
                // empty string.
                if (!string.IsNullOrWhiteSpace(value) && value.Contains("@"))
                {
                    return messgae.Parms[value.Trim().TrimStart('@')].ToString();
                }
            }
            catch { return string.Empty; }

            return value;
        }
    }
}
