/*
 * Keeps the single SERVERINFO row in memory as a process-wide singleton, and names the dated event
 * and exception tables from its TABLETIME. loadServerInfo must run first: it fills the fields,
 * creates and saves a registration code if none is stored, and sets both table names. The update
 * methods write to the database first and change the field only if the write succeeds. Each UPDATE
 * written here has no WHERE clause, so it relies on the table holding one row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using NormeTec;
using SysaniaCommon;

namespace ZenteRia.Model
{
    /// <summary>
    /// 服务器信息：SERVERINFO 表唯一的一行（端口、授权、厂商代码、代码版本），
    /// 以及当前的事件表（H+日期）和异常表（EX+日期），日期取自 TABLETIME
    /// </summary>
    public class ServerInfo
    {
        public static readonly ServerInfo Instance = new ServerInfo();

        private ServerInfo()
        {
        }

        private long tableTime;

        public string registerCode { get; private set; }

        public string authorization { get; private set; }

        public bool hasBeenRegisted
        {
            get { return !string.IsNullOrEmpty(authorization); }
        }

        public int TcpPort { get; set; }

        public int UdpPort { get; set; }

        /// <summary>
        /// 重要事件自动终止（AUTOCONFIRM）
        /// </summary>
        public bool importEventAutoTerminate { get; set; }

        /// <summary>
        /// 厂商代码，0 为未设置
        /// </summary>
        public int code { get; private set; }

        public string EventTableName { get; private set; }

        public string ExceptionTableName { get; private set; }

        /// <summary>
        /// 本机的 IPv4 地址，写入设备的服务器地址
        /// </summary>
        public string serverIp
        {
            get
            {
                // Resolves the host's addresses on every read and takes the first IPv4 address
                // that is not loopback; if there is none, the result is 127.0.0.1.
                var address = Dns.GetHostAddresses(Dns.GetHostName())
                    .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a));
                return (address ?? IPAddress.Loopback).ToString();
            }
        }

        public bool loadServerInfo()
        {
            DataTable dt = DataBaseRequestHandleCenter.Instance.localRequestDataTable("select * from SERVERINFO");
            // A missing or empty table fails the load and leaves every field unchanged.
            if (dt == null || dt.Rows.Count < 1)
                return false;
            DataRow row = dt.Rows[0];
            registerCode = row["REGISTERCODE"].ToString();
            authorization = row["AUTHORIZATION"].ToString();
            // The numeric columns must be non-null, because Convert throws on DBNull; the text
            // columns above turn NULL into "".
            tableTime = Convert.ToInt64(row["TABLETIME"]);
            TcpPort = Convert.ToInt32(row["TCPPORT"]);
            UdpPort = Convert.ToInt32(row["UDPPORT"]);
            importEventAutoTerminate = Convert.ToInt32(row["AUTOCONFIRM"]) != 0;
            code = Convert.ToInt32(row["CODE"]);
            // 新库的注册码为空：生成一次并保存，授权码按它发放
            if (string.IsNullOrEmpty(registerCode))
            {
                // Format "N" gives 32 hex digits with no hyphens. If the save fails, the whole
                // load fails before the table names are set.
                string newCode = Guid.NewGuid().ToString("N").ToUpper();
                if (!update("REGISTERCODE", newCode))
                    return false;
                registerCode = newCode;
            }
            EventTableName = "H" + tableDate;
            UpdateExecptionTableName();
            return true;
        }

        /// <summary>
        /// value 为授权码解出的有效期 yyyyMMdd
        /// </summary>
        public bool IsExpired(int value)
        {
            // yyyyMMdd integers sort in date order, so a value equal to today is not expired yet;
            // only earlier days are.
            return value < int.Parse(DateTime.Now.ToString("yyyyMMdd"));
        }

        public bool updateAuthorization(string value)
        {
            if (!update("AUTHORIZATION", value))
                return false;
            authorization = value;
            return true;
        }

        public bool updateServerPortAndAutoTerminate()
        {
            // Writes the current property values, so callers set the ports and the flag first. The
            // flag is stored as 1 or 0 to match the != 0 read in loadServerInfo.
            return DataBaseRequestHandleCenter.Instance.localRequestOk(
                "update SERVERINFO set TCPPORT=@tcpPort, UDPPORT=@udpPort, AUTOCONFIRM=@autoConfirm",
                new Dictionary<string, object> { { "tcpPort", TcpPort }, { "udpPort", UdpPort }, { "autoConfirm", importEventAutoTerminate ? 1 : 0 } });
        }

        public bool updateServerCodeVersion(string codeVersion)
        {
            return DbManagement.Instance.updateServerCodeVersion(codeVersion);
        }

        public bool updaeCode(int value)
        {
            if (!update("CODE", value))
                return false;
            code = value;
            return true;
        }

        private bool update(string column, object value)
        {
            // Only the value is a parameter. The column name is formatted into the SQL and is one
            // of the fixed names used in this class.
            return DataBaseRequestHandleCenter.Instance.localRequestOk(
                string.Format("update SERVERINFO set {0}=@value", column), new Dictionary<string, object> { { "value", value } });
        }

        private string tableDate
        {
            // Takes the first eight digits of TABLETIME; a value with fewer digits makes Substring
            // throw.
            get { return tableTime.ToString().Substring(0, 8); }
        }

        /// <summary>
        /// 事件表换成当天的：TABLETIME 记为现在
        /// </summary>
        public void UpdateEventTableName()
        {
            long now = CommonHandler.DateTimeTolong(DateTime.Now);
            // ExceptionTableName does not change here. Callers run UpdateExecptionTableName
            // afterwards to keep the two names on the same day.
            if (update("TABLETIME", now))
            {
                tableTime = now;
                EventTableName = "H" + tableDate;
            }
        }

        /// <summary>
        /// 建 TABLETIME 当天的事件表和异常表（已有则不建）
        /// </summary>
        public void createEventTable()
        {
            DataBaseRequestHandleCenter.Instance.localRequestOk("EXECUTE PROCEDURE PRO$CREATEEVENTTABLE");
        }

        public void UpdateExecptionTableName()
        {
            ExceptionTableName = "EX" + tableDate;
        }

        public void createExcptionTable()
        {
            createEventTable();
        }

        /// <summary>
        /// 异常表主键：next 为 true 时取下一个值，否则取当前值
        /// </summary>
        public long getCurrentExTablePrimaryValue(bool next)
        {
            // gen_id with increment 1 advances the generator and returns the new value; with 0 it
            // returns the current value unchanged. RDB$DATABASE has one row, so Rows[0][0] is the
            // result.
            DataTable dt = DataBaseRequestHandleCenter.Instance.localRequestDataTable(
                string.Format("select gen_id(GEN_EXCEPTION, {0}) from RDB$DATABASE", next ? 1 : 0));
            return Convert.ToInt64(dt.Rows[0][0]);
        }
    }
}
