/*
 * Runs each database operation on its own Firebird connection. Every public override creates a
 * connection from the inherited ConnectionString, opens it through OpenConnection and passes it to
 * the matching protected DbHelper method. The using block disposes the connection, even on an
 * early return. The connection string turns pooling off, so each call opens and closes a real
 * connection. If opening fails, the bool methods return false and the table methods return an
 * empty DataTable, so callers cannot tell an open failure from a failed statement or an empty
 * result.
 */
#region

using System.Collections.Generic;
using System.Data;
using FirebirdSql.Data.FirebirdClient;

#endregion

namespace NormeTec {
    /// <summary>
    ///     每次访问数据库，打开连接后操作，操作完成关闭连接
    /// </summary>
    public class DbConnectionHelper : DbHelper {
        /// <summary>
        ///     创建一个数据库连接
        /// </summary>
        /// <returns></returns>
        private FbConnection createConnection() {
            // Returns a new, unopened connection on each call; the calling method owns it and
            // disposes it.
            return new FbConnection(ConnectionString);
        }

        /// <summary>
        ///     执行多条SQL语句，实现数据库事务。
        /// </summary>
        /// <param name="cmdList">SQL语句列表</param>
        /// <returns></returns>
        public override bool ExecuteBatch(List<string> cmdList) {
            // The whole list runs in one transaction on this connection; a null or empty list
            // still opens the connection but executes nothing and reports true.
            using (var connection = createConnection()) {
                if (OpenConnection(connection))
                    return ExecuteBatch(connection, cmdList);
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
            // A statement error is logged by the base method and returned as false, the same
            // result as a failure to open.
            using (var connection = createConnection()) {
                if (OpenConnection(connection))
                    return ExecuteNonQuery(connection, commandstr, parameters);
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
            using (var connection = createConnection()) {
                if (OpenConnection(connection))
                    return ExecuteProcedure(connection, procedureName, parameters);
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
            // Exceptions from parameter discovery or from filling the table are caught neither
            // here nor in the base method. They reach the caller after the connection has been
            // disposed.
            using (var connection = createConnection()) {
                if (OpenConnection(connection))
                    return ExecuteProcedureWithReceipt(connection, procedureName, parameters);
            }
            return new DataTable();
        }

        /// <summary>
        ///     加载SQL脚本:一般是创建表、存储过程等
        /// </summary>
        /// <param name="scriptName">文件名</param>
        /// <returns></returns>
        public override bool LoadScript(string scriptName) {
            // The argument is passed on as script text and split into statements by the base
            // LoadScript.
            using (var connection = createConnection()) {
                if (OpenConnection(connection))
                    return LoadScript(connection, scriptName);
            }
            return false;
        }

        /// <summary>
        ///     得到指定类型的数据
        /// </summary>
        /// <returns></returns>
        public override DataTable SendWithReceipt(string cmdText, IDictionary<string, object> parameters) {
            using (var connection = createConnection()) {
                if (OpenConnection(connection))
                    return SendWithReceipt(connection, cmdText, parameters);
            }
            return new DataTable();
        }
    }
}
