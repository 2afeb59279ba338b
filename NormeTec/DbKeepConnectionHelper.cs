/*
 * Runs every database operation on one long-lived Firebird connection to the main file. The
 * Connection property creates and opens it on first use. Each public override holds lockDataBase
 * while it reopens the connection if needed and calls the matching protected DbHelper method.
 * Close drops the connection so that the next access creates a new one. The lock stops two threads
 * from using the single connection at the same time.
 */
using System.Collections.Generic;
using System.Data;
using ZenteRia.NewAccess.Model;
using FirebirdSql.Data.FirebirdClient;

namespace NormeTec {
    public class DbKeepConnectionHelper : DbHelper {
        private FbConnection _connection;
        private readonly object lockDataBase = new object();

        /// <summary>
        ///     关闭数据库连接
        /// </summary>
        public override void Close() {
            // After closing, the field is cleared so that Connection builds a fresh connection on
            // the next access.
            if (_connection != null) {
                _connection.Close();
                _connection = null;
            }
        }

        public FbConnection Connection {
            get {
                // If the first open fails, the unopened connection is still cached; the
                // OpenConnection call inside each operation then tries to open it again on later
                // requests.
                if (_connection == null) {
                    _connection = new FbConnection(ConnectionString);
                    OpenConnection(_connection);
                }
                return _connection;
            }
        }

        /// <summary>
        ///     执行多条SQL语句，实现数据库事务。
        /// </summary>
        /// <param name="cmdList">SQL语句列表</param>
        /// <returns></returns>
        public override bool ExecuteBatch(List<string> cmdList) {
            lock (lockDataBase) {
                // Reading Connection ensures _connection is set, so the field passed next is the
                // same object that was just opened.
                if (OpenConnection(Connection))
                    return ExecuteBatch(_connection, cmdList);
            }
            return false;
        }

        /// <summary>
        ///     执行不带回执的SQL 语句。
        /// </summary>
        /// <param name="commandstr"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public override bool ExecuteNonQuery(string commandstr,
            IDictionary<string, object> parameters = null) {
            // Because one connection is shared, holding the lock keeps this statement from running
            // alongside a batch or query from another thread.
            lock (lockDataBase) {
                if (OpenConnection(Connection))
                    return ExecuteNonQuery(_connection, commandstr, parameters);
            }
            return false;
        }

        /// <summary>
        ///     执行存储过程。
        /// </summary>
        /// <param name="procedureName"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public override bool ExecuteProcedure(string procedureName,
            IDictionary<string, object> parameters = null) {
            lock (lockDataBase) {
                if (OpenConnection(Connection))
                    return ExecuteProcedure(_connection, procedureName, parameters);
            }
            return false;
        }

        /// <summary>
        ///     执行存储过程带有返回值。
        /// </summary>
        /// <param name="procedureName"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public override DataTable ExecuteProcedureWithReceipt(string procedureName,
            IDictionary<string, object> parameters = null) {
            lock (lockDataBase) {
                if (OpenConnection(Connection))
                    return ExecuteProcedureWithReceipt(_connection, procedureName, parameters);
            }
            // Reached only when opening fails; an exception from the procedure call itself is not
            // caught and passes to the caller, releasing the lock on the way out.
            return new DataTable();
        }

        /// <summary>
        ///     加载SQL脚本:一般是创建表、存储过程等
        /// </summary>
        /// <param name="scriptName">文件名</param>
        /// <returns></returns>
        public override bool LoadScript(string scriptName) {
            lock (lockDataBase) {
                if (OpenConnection(Connection))
                    return LoadScript(_connection, scriptName);
            }
            return false;
        }

        /// <summary>
        ///     得到指定类型的数据
        /// </summary>
        /// <returns></returns>
        public override DataTable SendWithReceipt(string cmdText, IDictionary<string, object> parameters) {
            lock (lockDataBase) {
                // When opening fails, an empty DataTable is returned; query errors are logged by
                // the base method, which also returns an empty table.
                if (OpenConnection(Connection))
                    return SendWithReceipt(_connection, cmdText, parameters);
            }
            return new DataTable();
        }
    }
}
