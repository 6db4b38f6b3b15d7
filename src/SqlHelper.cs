/*
 * Reads the "ConnectionString" entry from appSettings and runs plain-text SQL through AdoBase,
 * opening a new SqlConnection on every call. The count, scalar and DataTable helpers dispose their
 * connection when they return, so their results must already be complete by then. ExecuteReader
 * cannot dispose its connection, because the reader still needs it after the method returns.
 */
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

namespace Book
{
    /// <summary>
    /// 数据访问帮助类：读取配置，经AdoBase执行T-Sql语句
    /// </summary>
    public class SqlHelper
    {
        /// <summary>
        /// 读取appSettings中的配置
        /// </summary>
        public static string GetConfigString(string key)
        {
            // A key that is missing from appSettings gives null, not an exception.
            return ConfigurationManager.AppSettings[key];
        }

        /// <summary>
        /// 执行增、删、改，返回受影响的行数
        /// </summary>
        public static int ExecuteNonQuery(string sql)
        {
            using (SqlConnection conn = Connection())
            {
                return AdoBase.ExecuteNoneQuery(sql, CommandType.Text, null, conn, null);
            }
        }

        /// <summary>
        /// 返回结果集的第一行的第一列
        /// </summary>
        public static object ExecuteScalar(string sql)
        {
            using (SqlConnection conn = Connection())
            {
                return AdoBase.ExecuteScalar(sql, CommandType.Text, null, conn, null);
            }
        }

        /// <summary>
        /// 返回一个数据表
        /// </summary>
        public static DataTable ExecuteDataTable(string sql)
        {
            using (SqlConnection conn = Connection())
            {
                return AdoBase.ExecuteDataTable(sql, CommandType.Text, null, conn, null);
            }
        }

        /// <summary>
        /// 返回DataReader，关闭它时连接随之关闭
        /// </summary>
        public static DbDataReader ExecuteReader(string sql)
        {
            // There is no using block here, because the reader is still open after this method
            // returns; the caller must close the reader to release the connection.
            return AdoBase.ExecuteReader(sql, CommandType.Text, null, Connection(), null, true);
        }

        private static SqlConnection Connection()
        {
            // Each call builds a fresh connection from the configured string, so nothing is shared
            // between calls.
            return new SqlConnection(GetConfigString("ConnectionString"));
        }
    }
}
