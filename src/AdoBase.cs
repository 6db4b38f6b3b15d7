/*
 * Wraps ADO.NET command execution for any provider's DbConnection. Each public method creates a
 * command from the caller's connection and passes it to PrepareCommand, which opens the connection
 * if needed and sets the text, type, transaction and parameters. The method then runs the command
 * as a non-query, a reader, a scalar or an adapter fill. Parameters are removed from the command
 * after each run. A connection is closed here only in two cases: through the reader's
 * CloseConnection behaviour, or when ExecuteReader fails. In every other case the caller owns the
 * connection's lifetime.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;

namespace Book
{
    internal sealed class AdoBase
    {
        /// <summary>
        /// 针对执行增、删、改操作，一般为存储过程，使用时候请谨慎
        /// </summary>
        /// <param name="cmdText">要执行的存储过程或T-Sql查询语句</param>
        /// <param name="cmdType">命令类型：存储过程或T-Sql查询语句</param>
        /// <param name="dbParams">参数集</param>
        /// <param name="objDbConn">数据库连接对象</param>
        /// <param name="objDbTran">数据库事务对象</param>
        /// <returns>受影响的行数</returns>
        public static int ExecuteNoneQuery(string cmdText, CommandType cmdType, DbParameter[] dbParams, DbConnection objDbConn, DbTransaction objDbTran)
        {
            // The command is bound to the caller's connection, and PrepareCommand opens that
            // connection if it is not already open.
            DbCommand objSqlCmd = objDbConn.CreateCommand();
            PrepareCommand(cmdText, cmdType, dbParams, objSqlCmd, objDbConn, objDbTran);
            int rows = objSqlCmd.ExecuteNonQuery();
            // Clearing detaches the caller's DbParameter objects from this command, so the same
            // parameter array can be attached to another command later.
            objSqlCmd.Parameters.Clear();
            return rows;
        }

        /// <summary>
        /// 针对查询，使用DataReader
        /// </summary>
        /// <param name="cmdText">要执行的存储过程或T-Sql查询语句</param>
        /// <param name="cmdType">命令类型：存储过程或T-Sql查询语句</param>
        /// <param name="dbParams">参数集</param>
        /// <param name="objDbConn">数据库连接对象</param>
        /// <param name="objDbTran">数据库事务对象</param>
        /// <param name="clearCommand">清空命令参数数组</param>
        /// <returns>DataReader</returns>
        public static DbDataReader ExecuteReader(string cmdText, CommandType cmdType, DbParameter[] dbParams, DbConnection objDbConn, DbTransaction objDbTran, bool clearCommand)
        {
            DbCommand objSqlCmd = objDbConn.CreateCommand();
            try
            {
                PrepareCommand(cmdText, cmdType, dbParams, objSqlCmd, objDbConn, objDbTran);
                // With CloseConnection, closing the returned reader also closes objDbConn, so the
                // caller must close the reader to release the connection.
                DbDataReader res = objSqlCmd.ExecuteReader(CommandBehavior.CloseConnection);
                // When clearCommand is true, all parameters are removed. Otherwise ClearCommand
                // keeps them if any of them is an output, input-output or return-value parameter,
                // so those values can still be read after the reader is closed.
                if (clearCommand)
                {
                    objSqlCmd.Parameters.Clear();
                }
                else
                {
                    ClearCommand(objSqlCmd);
                }

                return res;
            }
            catch
            {
                // On any failure while preparing or executing, no reader exists to close the
                // connection later, so it is closed here before rethrowing.
                objDbConn.Close();
                throw;
            }
        }

        /// <summary>
        /// 执行单一查询，返回结果集的第一行的第一列所对应的值
        /// </summary>
        /// <param name="cmdText">要执行的存储过程或T-Sql查询语句</param>
        /// <param name="cmdType">命令类型：存储过程或T-Sql查询语句</param>
        /// <param name="dbParams">参数集</param>
        /// <param name="objDbConn">数据库连接对象</param>
        /// <param name="objDbTran">数据库事务对象</param>
        /// <returns>结果集的第一行的第一列所对应的值</returns>
        public static object ExecuteScalar(string cmdText, CommandType cmdType, DbParameter[] dbParams, DbConnection objDbConn, DbTransaction objDbTran)
        {
            DbCommand objSqlCmd = objDbConn.CreateCommand();
            PrepareCommand(cmdText, cmdType, dbParams, objSqlCmd, objDbConn, objDbTran);
            // ExecuteScalar gives the first column of the first row. It returns null when there is
            // no row and DBNull.Value when that cell is SQL NULL.
            object res = objSqlCmd.ExecuteScalar();
            objSqlCmd.Parameters.Clear();
            return res;
        }

        /// <summary>
        /// 执行一个查询并返回一个数据集合
        /// </summary>
        /// <param name="cmdText">要执行的存储过程或T-Sql查询语句</param>
        /// <param name="cmdType">命令类型：存储过程或T-Sql查询语句</param>
        /// <param name="dbParams">参数集</param>
        /// <param name="objDbConn">数据库连接对象</param>
        /// <param name="objDbTran">数据库事务对象</param>
        public static DataSet ExecuteDataset(string cmdText, CommandType cmdType, DbParameter[] dbParams, DbConnection objDbConn, DbTransaction objDbTran)
        {
            DbCommand objSqlCmd = objDbConn.CreateCommand();
            PrepareCommand(cmdText, cmdType, dbParams, objSqlCmd, objDbConn, objDbTran);
            // The adapter comes from the provider factory registered under the connection type's
            // namespace; for example, a SqlConnection gives "System.Data.SqlClient". A provider
            // not registered under that name makes GetFactory throw.
            DbDataAdapter adapter = DbProviderFactories.GetFactory(objDbConn.GetType().Namespace).CreateDataAdapter();
            adapter.SelectCommand = objSqlCmd;
            DataSet ds = new DataSet();
            // Filling a DataSet adds one table per result set returned by the command.
            adapter.Fill(ds);
            objSqlCmd.Parameters.Clear();
            return ds;
        }

        /// <summary>
        /// 执行一个查询并返回一个数据表
        /// </summary>
        /// <param name="cmdText">要执行的存储过程或T-Sql查询语句</param>
        /// <param name="cmdType">命令类型：存储过程或T-Sql查询语句</param>
        /// <param name="dbParams">参数集</param>
        /// <param name="objDbConn">数据库连接对象</param>
        /// <param name="objDbTran">数据库事务对象</param>
        public static DataTable ExecuteDataTable(string cmdText, CommandType cmdType, DbParameter[] dbParams, DbConnection objDbConn, DbTransaction objDbTran)
        {
            DbCommand objSqlCmd = objDbConn.CreateCommand();
            PrepareCommand(cmdText, cmdType, dbParams, objSqlCmd, objDbConn, objDbTran);
            DbDataAdapter adapter = DbProviderFactories.GetFactory(objDbConn.GetType().Namespace).CreateDataAdapter();
            adapter.SelectCommand = objSqlCmd;
            DataTable dt = new DataTable();
            // Filling a DataTable loads only the first result set.
            adapter.Fill(dt);
            objSqlCmd.Parameters.Clear();
            return dt;
        }

        /// <summary>
        /// 为执行命令准备参数
        /// </summary>
        /// <param name="cmdText">存储过程名称或T-SQL 语句</param>
        /// <param name="cmdType">命令类型：存储过程或T-Sql语句</param>
        /// <param name="cmdParms">参数</param>
        /// <param name="cmd">执行命令的对象</param>
        /// <param name="connection">数据库连接对象</param>
        /// <param name="trans">事务对象，如果不需要事务处理，值可以为null</param>
        private static void PrepareCommand(string cmdText, CommandType cmdType, DbParameter[] cmdParms, DbCommand cmd, DbConnection connection, DbTransaction trans)
        {
            // ArgumentNullException's single string argument is the parameter name, so these
            // messages end up in ParamName.
            if (connection == null) throw new ArgumentNullException("数据库连接器为空！");
            if (string.IsNullOrEmpty(cmdText)) throw new ArgumentNullException("要执行的存储过程或T-Sql查询语句为空！");

            // A committed or rolled-back transaction reports a null Connection, so it is rejected
            // before the command is touched.
            if (trans != null && trans.Connection == null) throw new ArgumentException("事务已经回滚或提交, 请提供可用的Transaction.", "transaction");

            if (connection.State != ConnectionState.Open)
                connection.Open();

            cmd.CommandText = cmdText;
            cmd.CommandType = cmdType;

            // A null transaction leaves the command's Transaction unset.
            if (trans != null)
                cmd.Transaction = trans;

            // A null array gives a command with no parameters. Otherwise the elements are added in
            // array order.
            if (cmdParms != null)
            {
                foreach (DbParameter parm in cmdParms)
                    cmd.Parameters.Add(parm);

            }
        }

        /// <summary>
        /// 清空命令对象的参数数组
        /// </summary>
        /// <param name="command">命令对象</param>
        private static void ClearCommand(DbCommand command)
        {
            // One parameter that is not Input keeps the whole collection. An empty collection
            // passes the scan and is cleared.
            bool canClear = true;
            foreach (DbParameter commandParameter in command.Parameters)
            {
                if (commandParameter.Direction != ParameterDirection.Input)
                {
                    canClear = false;
                    break;
                }
            }

            if (canClear)
            {
                command.Parameters.Clear();
            }
        }
    }
}
