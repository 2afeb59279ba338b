/*
 * Routes SQL from callers to the shared DataAccess.helper, either running it at once or queueing
 * it for a background flush. Immediate requests go through clientRequest, which picks a DataTable
 * query or a non-query by bSelect. Queued statements collect in a locked list, and a timer writes
 * them as one ExecuteBatch transaction.
 */
#region

using System.Collections.Generic;
using System.Data;
using System.Threading;
using SysaniaCommon;

#endregion

namespace NormeTec {
    public class DataBaseRequestHandleCenter {
        public static readonly DataBaseRequestHandleCenter Instance = new DataBaseRequestHandleCenter();
        private readonly object lockObj = new object();
        private readonly List<string> dataBaseCmdList = new List<string>();
        private DbHelper DoNormeTec = DataAccess.helper;
        public Timer timer;

        /// <summary>
        /// A due time of 0 runs the first flush right away, then every 10000 ms on a thread-pool
        /// thread.
        /// </summary>
        private DataBaseRequestHandleCenter() {
            timer = new Timer(timerInsertDataBase,
                null, 0, 10000);
        }

        public DbHelper helper => DoNormeTec;

        /// <summary>
        /// With bSelect true the result is a DataTable, otherwise a bool; an empty or null cmd
        /// yields null or false instead of reaching the database.
        /// </summary>
        public object clientRequest(string cmd,
            IDictionary<string, object> parameters = null, bool bSelect = false) {
            if (bSelect)
                return localRequestDataTable(cmd, parameters);
            return localRequestOk(cmd, parameters);
        }

        public DataTable localRequestDataTable(string cmd,
            IDictionary<string, object> parameters = null) {
            if (!string.IsNullOrEmpty(cmd))
                return DoNormeTec.SendWithReceipt(cmd, parameters);
            return null;
        }

        public bool localRequestOk(string cmd,
            IDictionary<string, object> parameters = null) {
            if (!string.IsNullOrEmpty(cmd))
                return DoNormeTec.ExecuteNonQuery(cmd, parameters);
            return false;
        }

        /// <summary>
        /// Accepts a List&lt;string&gt;, whose items are all appended, or a single string; any
        /// other argument, including null, adds nothing. The flush holds the same lock, so callers
        /// wait while a batch is running.
        /// </summary>
        public void localInsertDataBase(object cmdList) {
            lock (lockObj) {
                var list = cmdList as List<string>;
                if (list != null)
                    dataBaseCmdList.AddRange(list);

                var cmd = cmdList as string;
                if (cmd != null)
                    dataBaseCmdList.Add(cmd);
            }
        }

        public bool ExecuteBatch(List<string> cmds) {
            return DoNormeTec.ExecuteBatch(cmds);
        }

        public void doInsertDataBase() {
            lock (lockObj) {
                var count = dataBaseCmdList.Count;
                if (count > 0)
                {
                    Logger.Debug(string.Format("执行{0} 条SQL", count));
                    if (DoNormeTec.ExecuteBatch(dataBaseCmdList))
                        dataBaseCmdList.Clear();

                    dataBaseCmdList.Clear();

                }

            }
        }

        private void timerInsertDataBase(object obj) {
            // No flush happens while ApplicationInfo.RunApplication is false; queued statements
            // wait for a later tick.
            if (!ApplicationInfo.RunApplication)
                return;
            doInsertDataBase();
        }
    }
}
