/*
 * Runs SQL against a local SQL Server through one SqlConnection, which each public method opens
 * before its work and closes in a finally block, so no connection stays open between calls. Query
 * methods fill a new DataTable; non-query methods report whether any row was affected.
 */
using System;
using System.Data;
using System.Data.SqlClient;
namespace NormeTec
{
    //数据库语句执行类型
    public class SQLSqlServer:IDisposable
    {
        System.Data.SqlClient.SqlConnection connect;
        /// <summary>
        /// Fixed connection string to a local server with a 3-second connect timeout.
        /// </summary>
        private string ConnectionString = string.Format("Data Source=127.0.0.1,1433;Initial Catalog=alanddata;Connection Timeout=3;Persist Security Info = false;Uid=sa;PWD=");

        /// <summary>
        /// Replaced on each query; the last adapter is kept until Dispose.
        /// </summary>
        System.Data.SqlClient.SqlDataAdapter dataAdapter;
        public SQLSqlServer()
        {                          
            connect = new System.Data.SqlClient.SqlConnection(ConnectionString);
        }
        /// <summary>
        /// 连接数据
        /// </summary>
        private void openConnection()
        {
            // Any failure to open is reported as a generic Exception without the original as an
            // inner exception, and the connection is closed before that exception leaves.
            bool b=false;
            try
            {
                connect.Open();
            }
            catch
            {
                b=true;
                throw new Exception("连接数据库出错");
            }
            finally
            {
                if(b&&connect!=null)
                    connect.Close();
            }
        }
        /// <summary>
        /// 用于返回带有接受值的操作
        /// </summary>
        /// <param name="cmdText">sql语句</param>
        /// <returns>返回数据结果集</returns>
        public DataTable SendWithReceipt(string cmdText)
        {
            // A new table is filled on each call; an SqlException from Fill is rethrown after the
            // finally block closes the connection.
            DataTable dt = new DataTable();

            openConnection();
            
            try
            {
                dataAdapter = new SqlDataAdapter(cmdText, connect);
                dataAdapter.Fill(dt);
            }
            catch (SqlException err)
            {
                throw err;
            }
            finally
            {
                if (connect!=null)
                {
                    connect.Close();
                }
            }
            return dt;
        }

        public DataTable SendWithReceipt(SqlCommand mycomm)
        {
            DataTable dt = new DataTable();
            openConnection();
            
            try
            {
                // The caller's command is bound to this connection, replacing any connection it
                // had.
                mycomm.Connection = connect;
                dataAdapter = new SqlDataAdapter(mycomm);
                dataAdapter.Fill(dt);
            }
            catch (SqlException err)
            {
                throw err;
            }
            finally
            {
                if (connect != null)
                {
                    connect.Close();
                }
            }
            return dt;
        }
        /// <summary>
        /// 用于没有返回值的操作
        /// </summary>
        /// <param name="mycom"></param>
        /// <returns>执行结果，成功"true",失败"false"</returns>
        public bool SendWithNoReceipt(SqlCommand mycom)
        {
            // True only when ExecuteNonQuery reports more than zero rows, so an UPDATE or DELETE
            // that matches nothing gives false, as does any statement for which SQL Server reports
            // -1.
            openConnection();
            bool tf = false;
            
            try
            {
                mycom.Connection = connect;
                if (mycom.ExecuteNonQuery() > 0)
                {
                    tf = true;
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                if (connect != null)
                {
                    connect.Close();
                }
            }
            return tf;
        }

        /// <summary>
        /// Works like the SqlCommand overload but builds the command from raw text, so the caller
        /// must format any values into it.
        /// </summary>
        public bool SendWithNoReceipt(string cmdText)
        {
            openConnection();
            bool tf = false;
            
            try
            {
                SqlCommand cmd = new SqlCommand(cmdText, connect);
                if (cmd.ExecuteNonQuery() > 0)
                {
                    tf = true;
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                if (connect != null)
                {
                    connect.Close();
                }
            }
            return tf;
        }

        /// <summary>
        /// Disposes the connection and the most recently created adapter, if any.
        /// </summary>
        public void Dispose()
        {
            if (connect != null)
                connect.Dispose();
            if (dataAdapter != null)
                dataAdapter.Dispose();
        }
    }
}
