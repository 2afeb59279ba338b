/*
 * Base class for the Firebird access helpers. It builds embedded-server connection strings for a
 * main and a temporary database file in ApplicationFilePath.DataPath, and holds the protected
 * operations that work on an FbConnection the caller has already created. Subclasses decide how
 * connections are created and kept. Their public overrides open a connection with OpenConnection
 * and pass it to the protected overloads. Statement failures are logged and turned into false or
 * an empty DataTable instead of being thrown, except in ExecuteProcedureWithReceipt. A
 * TypeInitializationException during execution counts as a fatal error: it updates the error
 * statistics and calls restartAction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using SysaniaCommon;
using FirebirdSql.Data.FirebirdClient;

namespace NormeTec {
    public abstract class DbHelper {
        /// <summary>
        /// Callback invoked by fatalError; it may stay null, in which case fatal errors are only
        /// counted.
        /// </summary>
        public Action restartAction;
        private string _connectioString;
        private string _fileName;
        private string _tempConnectioString;
        private string _tempFileName;

        #region 严重错误统计

        /// <summary>
        /// Incremented only by fatalError and never reset in this class.
        /// </summary>
        public int fatalErrorCount { get; private set; }

        public DateTime lastErrorTime { get; private set; }

        #endregion

        #region 读写数据库文件名

        private string getFileName() {
            return Path.Combine(ApplicationFilePath.DataPath, "sysaniaData.adf");
        }

        private string getTempFileName() {
            return Path.Combine(ApplicationFilePath.DataPath, "sysaniaData.tmp");
        }

        /// <summary>
        /// This property and the three below compute their value on first read and cache it; a null
        /// or whitespace cached value is computed again on the next read.
        /// </summary>
        public string FileName {
            get {
                if (string.IsNullOrWhiteSpace(_fileName))
                    _fileName = getFileName();
                return _fileName;
            }
        }

        public string TempFileName {
            get {
                if (string.IsNullOrWhiteSpace(_tempFileName))
                    _tempFileName = getTempFileName();
                return _tempFileName;
            }
        }

        public string ConnectionString {
            get {
                if (string.IsNullOrWhiteSpace(_connectioString))
                    _connectioString = GetConnectionString();
                return _connectioString;
            }
        }


        public string TempConnectionString {
            get {
                if (string.IsNullOrWhiteSpace(_tempConnectioString))
                    _tempConnectioString = GetTempConnectionString();
                return _tempConnectioString;
            }
        }

        /// <summary>
        /// Same settings as GetConnectionString, except that the database is the temporary file.
        /// </summary>
        private string GetTempConnectionString() {
            var fb = new FbConnectionStringBuilder {
                Database = TempFileName,
                UserID = "SYSDBA",
                Password = "masterkey",
                Charset = "UTF8",
                ServerType = FbServerType.Embedded,
                Pooling = false,
                DataSource = "127.0.0.1",
                Port = 3050,
                Dialect = 3
            };
            return fb.ToString();
        }

        private string GetConnectionString() {
            var fb = new FbConnectionStringBuilder {
                Database = FileName,
                UserID = "SYSDBA",
                Password = "masterkey",
                Charset = "UTF8",
                ServerType = FbServerType.Embedded,
                Pooling = false,
                DataSource = "127.0.0.1",
                Port = 3050,
                Dialect = 3
            };
            return fb.ToString();
        }

        #endregion

        #region 数据库操作

        #region 关闭数据库连接

        /// <summary>
        ///     关闭数据库连接
        /// </summary>
        public virtual void Close() {
        }

        #endregion

        #region 严重错误处理

        /// <summary>
        ///     记录严重错误并触发重启
        /// </summary>
        protected void fatalError() {
            // The count and time are recorded before the callback runs, so a restart handler
            // already sees the updated values.
            fatalErrorCount++;
            lastErrorTime = DateTime.Now;
            restartAction?.Invoke();
        }

        #endregion

        #region 是否打开

        /// <summary>
        ///     是否打开
        /// </summary>
        protected bool IsOpen(FbConnection connection) {
            // Only the Open state counts; Closed, Connecting, Executing, Fetching and Broken all
            // return false.
            if (connection.State == ConnectionState.Open)
                return true;
            return false;
        }

        #endregion

        #region 打开数据库连接

        /// <summary>
        ///     打开数据库连接
        /// </summary>
        protected bool OpenConnection(FbConnection connection) {
            // Open is skipped when the connection is already open, so calling this again on the
            // same connection just returns true. Any exception from Open is logged and reported as
            // false instead of being thrown.
            try {
                if (connection.State != ConnectionState.Open)
                    connection.Open();
            } catch (Exception e) {
                Logger.Exception("打开数据库连接出错", e);
                return false;
            }

            return true;
        }

        #endregion

        #region 自动探索参数

        /// <summary>
        ///     自动探索存储过程的参数
        /// </summary>
        /// <param name="discoveryCommand"></param>
        protected void DeriveParameters(FbCommand discoveryCommand) {
            // Text commands are left unchanged; for a stored procedure the provider asks the
            // database for the procedure's parameters and fills the command's parameter
            // collection.
            if (discoveryCommand.CommandType != CommandType.StoredProcedure)
                return;

            FbCommandBuilder.DeriveParameters(discoveryCommand);
        }

        #endregion

        #region 命令参数赋值

        /// <summary>
        /// Dictionary keys become parameter names exactly as given; a null dictionary adds nothing.
        /// </summary>
        protected void AssignParameters(FbCommand command, IDictionary<string, object> parameters) {
            if (parameters != null)
                foreach (var kvpair in parameters)
                    command.Parameters.Add(kvpair.Key, kvpair.Value);
        }

        #endregion

        #region 执行多条SQL语句，实现数据库事务。执行批处理语句

        /// <summary>
        ///     执行批处理语句
        /// </summary>
        protected bool ExecuteBatch(FbConnection connection, List<string> cmdList) {
            // Starts as true, so a null or empty list, or a list of only empty strings, reports
            // success without running anything. Example: ["A", "", "B"] runs A, skips the empty
            // entry, then runs B, and commits only if both succeed. If A fails, B never runs and
            // no commit is made.
            var bresult = true;
            if (cmdList != null && cmdList.Count > 0) {
                using (var trans = connection.BeginTransaction()) {
                    foreach (var key in cmdList) {
                        if (!string.IsNullOrEmpty(key)) {
                            using (var cmd = new FbCommand(key, connection, trans)) {
                                bresult = ExecuteNonQuery(cmd);
                            }
                        }
                        if (!bresult)
                            break;
                    }
                    //提交事务
                    try {
                        // Commit is tried only when every executed statement succeeded; a commit
                        // exception is logged, the transaction is rolled back and false is
                        // returned.
                        if (bresult)
                            trans.Commit();
                    } catch (Exception e) {
                        Logger.Exception(e);
                        bresult = false;
                        trans.Rollback();
                    }
                }
            }
            return bresult;
        }

        #endregion

        #region 执行不带回执的SQL 语句

        /// <summary>
        ///     执行不带回执的SQL 语句
        /// </summary>
        protected bool ExecuteNonQuery(FbConnection connection, string commandstr,
            IDictionary<string, object> parameters) {
            using (var cmd = connection.CreateCommand()) {
                cmd.CommandText = commandstr;
                AssignParameters(cmd, parameters);
                // Every error is handled by the private overload below, which logs it and returns
                // false.
                return ExecuteNonQuery(cmd);
            }
        }

        /// <summary>
        /// A null command returns false. Every exception is logged with the command text and
        /// swallowed; a TypeInitializationException also goes through fatalError.
        /// </summary>
        private bool ExecuteNonQuery(FbCommand command) {
            var result = false;
            if (command != null) {
                try {
                    command.ExecuteNonQuery();
                    result = true;
                } catch (Exception e) {
                    Logger.Exception($"命令:{command.CommandText}", e);
                    if (e is TypeInitializationException)
                        fatalError();
                }
            }
            return result;
        }

        #endregion

        #region 执行存储过程

        /// <summary>
        ///     执行存储过程
        /// </summary>
        protected bool ExecuteProcedure(FbConnection connection, string procedureName,
            IDictionary<string, object> parameters) {
            using (var cmd = connection.CreateCommand()) {
                cmd.CommandText = procedureName;
                cmd.CommandType = CommandType.StoredProcedure;
                AssignParameters(cmd, parameters);
                // Public callers have normally opened the connection already, so this check
                // usually just returns true.
                if (OpenConnection(connection))
                    return ExecuteNonQuery(cmd);
                return false;
            }
        }

        #endregion

        #region 执行带回执的SQL

        /// <summary>
        ///     执行存储过程带有返回值
        /// </summary>
        public DataTable ExecuteProcedureWithReceipt(FbConnection connection, string procedureName,
            IDictionary<string, object> parameters) {
            // Exceptions from discovery or Fill are not caught here and reach the caller.
            var data = new DataTable();

            using (var cmd = connection.CreateCommand()) {
                cmd.CommandText = procedureName;
                cmd.CommandType = CommandType.StoredProcedure;
                // Parameters are discovered before any values are applied. A supplied key that
                // matches a discovered parameter overwrites that parameter's value, and any other
                // key is added as an extra parameter.
                DeriveParameters(cmd);

                if (parameters != null)
                    foreach (var kvpair in parameters)
                        if (cmd.Parameters.Contains(kvpair.Key))
                            cmd.Parameters[kvpair.Key].Value = kvpair.Value;
                        else
                            cmd.Parameters.Add(kvpair.Key, kvpair.Value);

                var da = new FbDataAdapter(cmd);
                da.Fill(data);
                return data;
            }
        }

        #endregion

        #region 执行SQL脚本

        /// <summary>
        ///     加载SQL脚本:一般是创建表、存储过程等
        /// </summary>
        protected bool LoadScript(FbConnection connection, string scriptName) {
            var bresult = true;

            // The argument is script text, not a path. It is split on '^' into statements, and
            // line breaks inside each piece become spaces before trimming. Example: "CREATE TABLE
            // T (A INT)^\r\n" gives one statement and one blank piece that is skipped. A null
            // argument throws before the transaction starts.
            var commands = scriptName.Split('^');
            using (var trans = connection.BeginTransaction()) {
                foreach (var text in commands) {
                    var cmdstr = "";
                    cmdstr = text.Replace('\r', ' ').Replace('\n', ' ').Trim();
                    if (!string.IsNullOrEmpty(cmdstr)) {
                        using (var cmd = new FbCommand(cmdstr, connection, trans)) {
                            bresult = ExecuteNonQuery(cmd);
                        }
                    }
                    if (!bresult)
                        break;
                }
                //提交事务
                try {
                    // Unlike ExecuteBatch, a failed statement leads to an explicit Rollback here;
                    // an exception from Commit or Rollback is logged and reported as false.
                    if (bresult)
                        trans.Commit();
                    else
                        trans.Rollback();
                } catch (Exception e) {
                    Logger.Exception("更新数据库", e);
                    bresult = false;
                }
            }

            return bresult;
        }

        #endregion
        #region 查询数据库

        /// <summary>
        ///     执行带回执的SQL 语句
        /// </summary>
        protected DataTable SendWithReceipt(FbConnection connection, string cmdText,
            IDictionary<string, object> parameters) {
            // Never returns null: on any error, the table created here is returned.
            var data = new DataTable();
            try {
                using (var cmd = connection.CreateCommand()) {
                    cmd.CommandText = cmdText;
                    AssignParameters(cmd, parameters);
                    var da = new FbDataAdapter(cmd);
                    da.Fill(data);
                }
            } catch (Exception e) {
                // Firebird errors whose message starts with this unknown-table text are not
                // logged; all other exceptions are logged with the command text.
                if (!(e is FbException &&
                      e.Message.StartsWith("Dynamic SQL Error\r\nSQL error code = -204\r\nTable unknown\r\nH")))
                    Logger.Exception(string.Format("命令:{0}", cmdText), e);

                if (e is TypeInitializationException)
                    fatalError();
            }

            return data;
        }

        #endregion

        #endregion

        #region 临时数据库存储
        #region 临时数据库操作

        /// <summary>
        ///     创建一个新的临时数据库连接
        /// </summary>
        private FbConnection CreateTempConnection() {
            // Builds the connection string again on every call instead of reading the cached
            // TempConnectionString.
            return new FbConnection(GetTempConnectionString());
        }

        /// <summary>
        /// Loads a script like LoadScript does, but on a fresh connection to the temporary file
        /// that is disposed afterwards; a failure to open returns false.
        /// </summary>
        public bool LoadTempScript(string scriptName) {
            var bresult = true;
            using (var connection = CreateTempConnection()) {
                if (!OpenConnection(connection))
                    return false;
                bresult = LoadScript(connection, scriptName);
            }
            return bresult;
        }

        /// <summary>
        /// Runs one statement against the temporary database on its own connection; errors are
        /// logged by the shared ExecuteNonQuery and returned as false.
        /// </summary>
        public bool ExecuteTempNonQuery(string cmd, Dictionary<string, object> parms = null) {
            var bresult = true;
            using (var connection = CreateTempConnection()) {
                if (!OpenConnection(connection))
                    return false;
                bresult = ExecuteNonQuery(connection, cmd, parms);
            }
            return bresult;
        }

        #endregion
        #endregion
        #region 抽象方法
        /// <summary>
        /// 加载SQL脚本：一般是创建表、存储过程等
        /// </summary>
        /// <param name="scriptName"></param>
        /// <returns></returns>
        public abstract bool LoadScript(string scriptName);

        /// <summary>
        /// 执行带回执的SQL语句
        /// </summary>
        /// <param name="cmdText"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public abstract DataTable SendWithReceipt(string cmdText, IDictionary<string, object> parameters = null);

        /// <summary>
        /// 执行不带回执的SQL语句
        /// </summary>
        /// <param name="cmdText"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public abstract bool ExecuteNonQuery(string cmdText, IDictionary<string, object> parameters = null);

        /// <summary>
        /// 执行批处理语句，实现数据库事务
        /// </summary>
        /// <param name="cmdList"></param>
        /// <returns></returns>
        public abstract bool ExecuteBatch(List<string> cmdList);

        /// <summary>
        /// 执行存储过程带有返回值
        /// </summary>
        /// <param name="procedureName"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public abstract DataTable ExecuteProcedureWithReceipt(string procedureName,
            IDictionary<string, object> parameters);

        /// <summary>
        /// 执行存储过程
        /// </summary>
        /// <param name="procedureName"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public abstract bool ExecuteProcedure(string procedureName, IDictionary<string, object> parameters);
        #endregion
    }
}
