/*
 * Writes and edits rows in the access-exception table whose name comes from ServerInfo. Every
 * insert, single or batched, takes a fresh EX_ID from ServerInfo and passes its text through
 * escapeSql before placing it in a quoted SQL literal. updateException builds its SET list only
 * from fields that hold a value, and targets a row by EX_ID or EX_EMT. AccessEmployeeService and
 * addExceptionRecord both end in addException.
 */
using System.Collections.Generic;
using ZenteRia.Model;
using NormeTec;
using ZenteRia.NewAccess.Model;

namespace ZenteRia.NewAccess.Service
{
    /// <summary>
    /// 门禁设备上传异常 操作服务
    /// </summary>
    public class NewAccessExceptionService
    {
        /// <summary>
        /// 静态实例
        /// </summary>
        public static readonly NewAccessExceptionService Instance = new NewAccessExceptionService();

        /// <summary>
        /// 私有构造
        /// </summary>
        private NewAccessExceptionService()
        {
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        internal static string escapeSql(string value)
        {
            // Doubles each single quote so the text can sit inside a quoted SQL literal, turning
            // it's into it''s. Null passes through, and string.Format then writes it as empty
            // text.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 指定表名增加一条异常记录
        /// </summary>
        /// <param name="execInfo"></param>
        /// <param name="excptionTableName"></param>
        /// <returns></returns>
        private bool addException(NewAccessExceptionInfo execInfo, string excptionTableName)
        {
            // EX_ID is fetched from ServerInfo for each insert. exInfo and exStandby are escaped
            // because they go inside quotes.
            string cmd =
                string.Format(
                    "insert into {0}(EX_ID, EX_DEV_SID, EX_TUNNEL_ID, EX_TUNNEL_INDEX, EX_INFO , EX_STATUS, EX_EMT, EX_STANDBY) values({1},{2},{3},{4},'{5}',{6},{7},'{8}') ",
                    excptionTableName, ServerInfo.Instance.getCurrentExTablePrimaryValue(true), execInfo.exDevSid, execInfo.exTunnelId,
                    execInfo.exTunnelIndex, escapeSql(execInfo.exInfo), execInfo.exStatus, execInfo.exEmt, escapeSql(execInfo.exStandby));
            return DataBaseRequestHandleCenter.Instance.localRequestOk(cmd);
        }

        /// <summary>
        /// 执行异常批量增加
        /// </summary>
        /// <param name="execInfoList"></param>
        /// <param name="excptionTableName"></param>
        /// <returns></returns>
        private int addExceptionList(List<NewAccessExceptionInfo> execInfoList, string excptionTableName)
        {
            // Each statement gets its own EX_ID. The result is the number of statements when the
            // batch reports success and 0 when it does not, so a partial count is never returned.
            int count = 0;
           var list = new List<string>();
            foreach (var info in execInfoList)
            {
                string cmd =
                  string.Format(
                      "insert into {0}(EX_ID, EX_DEV_SID, EX_TUNNEL_ID, EX_TUNNEL_INDEX, EX_INFO , EX_STATUS, EX_EMT, EX_STANDBY) values({1},{2},{3},{4},'{5}',{6},{7},'{8}') ",
                      excptionTableName, ServerInfo.Instance.getCurrentExTablePrimaryValue(true), info.exDevSid, info.exTunnelId,
                      info.exTunnelIndex, escapeSql(info.exInfo), info.exStatus, info.exEmt, escapeSql(info.exStandby));
                list.Add(cmd);
            }
            if (DataBaseRequestHandleCenter.Instance.ExecuteBatch(list))
            {
                count = list.Count;
            }
            return count;
        }        

        /// <summary>
        /// 增加一条异常记录
        /// </summary>
        /// <param name="execInfo"></param>
        /// <returns></returns>
        public bool addException(NewAccessExceptionInfo execInfo)
        {
            // Uses the table name that ServerInfo reports at the time of each call.
            return addException(execInfo, ServerInfo.Instance.ExceptionTableName);
        }

        /// <summary>
        /// 增加一批异常记录
        /// </summary>
        /// <param name="execInfoList"></param>
        /// <returns></returns>
        public int addExceptionList(List<NewAccessExceptionInfo> execInfoList)
        {
            return addExceptionList(execInfoList, ServerInfo.Instance.ExceptionTableName);
        }

        /// <summary>
        /// 更新异常表中的记录
        /// </summary>
        /// <param name="execInfo"></param>
        /// <returns></returns>
        public bool updateException(NewAccessExceptionInfo execInfo)
        {
            bool res = false;
            // A row can only be targeted by a positive exId or exEmt, so with neither, nothing is
            // run.
            if (execInfo.exId <= 0 && execInfo.exEmt <= 0)
            {
                return false;
            }
            var cmd = new List<string>() {
                string.Format("update {0} set", ServerInfo.Instance.ExceptionTableName)
            };
            // Only positive numbers and non-blank text are written, so this method cannot set a
            // field back to zero or empty.
            if (execInfo.exDevSid > 0)
            {
                cmd.Add(string.Format("EX_DEV_SID = {0}", execInfo.exDevSid));
            }
            if (execInfo.exTunnelId > 0)
            {
                cmd.Add(string.Format("EX_TUNNEL_ID = {0}", execInfo.exTunnelId));
            }
            if (execInfo.exTunnelIndex > 0)
            {
                cmd.Add(string.Format("EX_TUNNEL_INDEX = {0}", execInfo.exTunnelIndex));
            }
            if (!string.IsNullOrWhiteSpace(execInfo.exInfo))
            {
                cmd.Add(string.Format("EX_INFO = '{0}'", escapeSql(execInfo.exInfo)));
            }
            if (execInfo.exStatus > 0)
            {
                cmd.Add(string.Format("EX_STATUS = {0}", execInfo.exStatus));
            }
            if (!string.IsNullOrWhiteSpace(execInfo.exStandby))
            {
                cmd.Add(string.Format("EX_STANDBY = '{0}'", escapeSql(execInfo.exStandby)));
            }
            // The first entry is the update header, so fewer than two entries means there is no
            // field to set, and false is returned.
            if (cmd.Count >= 2)
            {
                string sql = string.Join(", ", cmd);
                // Joining with ", " gives update T set, EX_STATUS = 2, EX_INFO = 'x'. Replacing
                // "set," then turns it into update T set EX_STATUS = 2, EX_INFO = 'x'.
                sql = sql.Replace("set,", "set").TrimEnd(',');
                //附加where条件
                if (execInfo.exId > 0)
                {
                    // exId is used when it is positive, and exEmt only otherwise.
                    sql += string.Format(" where EX_ID={0}", execInfo.exId);
                }
                else if (execInfo.exEmt > 0)
                {
                    sql += string.Format(" where EX_EMT={0}", execInfo.exEmt);
                }
                else
                {
                    sql = string.Empty;
                }
                if (!string.IsNullOrWhiteSpace(sql))
                {
                    sql = sql.Replace(", where", "where");
                    res = DataBaseRequestHandleCenter.Instance.localRequestOk(sql);
                }
            }
            return res;
        }
        /// <summary>
        /// 增加 异常记录 （门禁出入记录）
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="devName"></param>
        /// <param name="tunnelId"></param>
        /// <param name="tunnelIndex"></param>
        /// <param name="task"></param>
        /// <param name="msg"></param>
        /// <param name="exStandby"></param>
        public void addExceptionRecord(ulong deviceId, string devName,int tunnelId, int tunnelIndex, string task, string msg,string exStandby="")
        {
            var ex = new NewAccessExceptionInfo();
            ex.exDevSid = deviceId;
            ex.exTunnelId = tunnelId;
            ex.exTunnelIndex = tunnelIndex;
            ex.exInfo = string.Format("执行任务:{0} 时发生异常； 设备：{1} 通道索引：{2}。 \n附加消息：{3}", task, devName, tunnelIndex, msg);
            ex.exStandby = exStandby;

            // The result of addException is not passed on, so callers do not learn whether the
            // insert failed.
            Instance.addException(ex);

        }
    }
}
