/*
 * Static facade over one shared SqlHelper; each member forwards its arguments to it. Where the
 * caller gives no timeout, DefaultCommandTimeout is added, and only the last TranRunProc overload
 * accepts a caller-chosen timeout. The connection-string overloads leave the connection to the
 * helper. IDbConnection overloads take isCloseConn, and transaction overloads run on a transaction
 * from OpenTrans(GetConn(...)) whose commit, rollback and Close belong to the caller.
 */
using System.Collections.Generic;
using System.Data;

namespace DBACCESS
{
    /// <summary>
    /// 数据访问静态入口：SqlHelper 的静态外观，不带命令超时参数
    /// </summary>
    public static class DataAccess
    {
        /// <summary>
        /// 未指定命令超时时间时使用的秒数
        /// </summary>
        public const int DefaultCommandTimeout = 30;

        /// <summary>
        /// A static readonly field, created once when the type initializes and shared by every
        /// caller and thread.
        /// </summary>
        private static readonly SqlHelper sqlHelper = new SqlHelper();

        #region 连接和事务
        /// <summary>
        /// The returned connection belongs to the caller, who must hand it to Close when done,
        /// usually in a finally block after Commit or Rollback.
        /// </summary>
        public static IDbConnection GetConn(string connectionString)
        {
            return sqlHelper.GetConn(connectionString);
        }

        /// <summary>
        /// The connection string is passed through unchanged; the dictionary's keys come from
        /// SqlHelper.
        /// </summary>
        public static Dictionary<string, string> GetDataSource(string connectionString)
        {
            return sqlHelper.GetDataSource(connectionString);
        }

        public static void Close(IDbConnection conn)
        {
            sqlHelper.Close(conn);
        }

        /// <summary>
        /// The transaction belongs to conn. Commit and Rollback are called on the returned object,
        /// since no member of this class ends a transaction.
        /// </summary>
        public static IDbTransaction OpenTrans(IDbConnection conn)
        {
            return sqlHelper.OpenTrans(conn);
        }
        #endregion

        #region 参数
        /// <summary>
        /// Name, DbType, size and value go to SqlHelper unchanged; T only fixes the static type of
        /// the value.
        /// </summary>
        public static IDbDataParameter CreateInParam<T>(string paramName, DbType dbType, int size, T value)
        {
            return sqlHelper.CreateInParam<T>(paramName, dbType, size, value);
        }

        public static IDbDataParameter CreateOutParam<T>(string paramName, DbType dbType, int size)
        {
            return sqlHelper.CreateOutParam<T>(paramName, dbType, size);
        }

        public static IDbDataParameter CreateInOutParam<T>(string paramName, DbType dbType, int size, T value)
        {
            return sqlHelper.CreateInOutParam<T>(paramName, dbType, size, value);
        }

        /// <summary>
        /// 创建返回值参数（存储过程的返回值是整数）
        /// </summary>
        public static IDbDataParameter CreateReturnParam(string paramName, DbType dbType, int size)
        {
            // The type argument is fixed to int because a stored procedure's return value is an
            // integer; dbType and size still come from the caller.
            return sqlHelper.CreateReturnParam<int>(paramName, dbType, size);
        }
        #endregion

        #region 执行sql语句
        /// <summary>
        /// The overloads come in pairs: this one takes a connection string, and the IDbConnection
        /// form adds isCloseConn to say whether the caller's connection is closed afterwards.
        /// </summary>
        public static DataTable ExecDataTableQuery(string connString, string commandText)
        {
            return sqlHelper.ExecDataTableQuery(connString, commandText, DefaultCommandTimeout);
        }

        public static DataTable ExecDataTableQuery(IDbConnection conn, string commandText, bool isCloseConn)
        {
            return sqlHelper.ExecDataTableQuery(conn, commandText, isCloseConn, DefaultCommandTimeout);
        }

        public static DataSet ExecDataSetQuery(string connString, string commandText)
        {
            return sqlHelper.ExecDataSetQuery(connString, commandText, DefaultCommandTimeout);
        }

        public static DataSet ExecDataSetQuery(string connString, string commandText, IDbDataParameter[] parameters)
        {
            return sqlHelper.ExecDataSetQuery(connString, commandText, parameters, DefaultCommandTimeout);
        }

        public static DataSet ExecDataSetQuery(IDbConnection conn, string commandText, bool isCloseConn)
        {
            return sqlHelper.ExecDataSetQuery(conn, commandText, isCloseConn, DefaultCommandTimeout);
        }

        public static int ExecuteNonQuery(string connString, string commandText)
        {
            return sqlHelper.ExecuteNonQuery(connString, commandText, DefaultCommandTimeout);
        }

        /// <summary>
        /// Several statements go in one call; the returned count is whatever SqlHelper totals for
        /// the list.
        /// </summary>
        public static int ExecuteNonQuery(string connString, IList<string> commandTextList)
        {
            return sqlHelper.ExecuteNonQuery(connString, commandTextList, DefaultCommandTimeout);
        }

        public static int ExecuteNonQuery(string connString, string commandText, IDbDataParameter[] parameters)
        {
            return sqlHelper.ExecuteNonQuery(connString, commandText, parameters, DefaultCommandTimeout);
        }

        public static int ExecuteNonQuery(IDbConnection conn, string commandText, bool isCloseConn)
        {
            return sqlHelper.ExecuteNonQuery(conn, commandText, isCloseConn, DefaultCommandTimeout);
        }

        public static int ExecuteNonQuery(IDbConnection conn, IList<string> commandTextList, bool isCloseConn)
        {
            return sqlHelper.ExecuteNonQuery(conn, commandTextList, isCloseConn, DefaultCommandTimeout);
        }

        /// <summary>
        /// T is chosen by the caller, and the conversion of the scalar into T happens in SqlHelper.
        /// </summary>
        public static T ExecuteScalar<T>(string connString, string commandText)
        {
            return sqlHelper.ExecuteScalar<T>(connString, commandText, DefaultCommandTimeout);
        }

        public static T ExecuteScalar<T>(string connString, string commandText, IDbDataParameter[] parameters)
        {
            return sqlHelper.ExecuteScalar<T>(connString, commandText, parameters, DefaultCommandTimeout);
        }

        public static T ExecuteScalar<T>(IDbConnection conn, string commandText, bool isCloseConn)
        {
            return sqlHelper.ExecuteScalar<T>(conn, commandText, isCloseConn, DefaultCommandTimeout);
        }

        /// <summary>
        /// The timeout is appended after SelectPara, and ExecuteRows is filled by the helper's out
        /// parameter.
        /// </summary>
        public static DataSet PostImportDataBit(string connString, DataTable[] InsertDataDs, string DeclareTableSql, string ExecuteSql, IDbDataParameter[] ExecutePara, out int ExecuteRows, string SelectSql, IDbDataParameter[] SelectPara)
        {
            return sqlHelper.PostImportDataBit(connString, InsertDataDs, DeclareTableSql, ExecuteSql, ExecutePara, out ExecuteRows, SelectSql, SelectPara, DefaultCommandTimeout);
        }
        #endregion

        #region 执行存储过程
        /// <summary>
        /// The RunProc overloads differ in argument order: here parameters come before procName, in
        /// the string-returning forms after it. A swapped order picks a different overload or fails
        /// to compile.
        /// </summary>
        public static DataSet RunProc(string connString, IDbDataParameter[] parameters, string procName)
        {
            return sqlHelper.RunProc(connString, parameters, procName, DefaultCommandTimeout);
        }

        public static DataSet RunProc(IDbConnection conn, IDbDataParameter[] parameters, string procName, bool isCloseConn)
        {
            return sqlHelper.RunProc(conn, parameters, procName, isCloseConn, DefaultCommandTimeout);
        }

        /// <summary>
        /// Only the value of the one named return parameter comes back, as a string.
        /// </summary>
        public static string RunProc(string connString, string procName, IDbDataParameter[] parameters, string returnParamName)
        {
            return sqlHelper.RunProc(connString, procName, parameters, returnParamName, DefaultCommandTimeout);
        }

        public static string[] RunProc(string connString, string procName, IDbDataParameter[] parameters, string[] returnParamNames)
        {
            return sqlHelper.RunProc(connString, procName, parameters, returnParamNames, DefaultCommandTimeout);
        }

        /// <summary>
        /// 带多个返回参数的存储过程，返回参数值以 object 交回
        /// </summary>
        public static DataSet RunProc(string connString, string procName, IDbDataParameter[] parameters, string[] returnParamNames, out object[] returnParamValues)
        {
            string[] values;
            // The helper hands back the parameter values as string[].
            DataSet ds = sqlHelper.RunProc(connString, procName, parameters, returnParamNames, DefaultCommandTimeout, out values);
            // Array covariance lets string[] be assigned to object[]. The runtime type stays
            // string[], so storing a non-string into returnParamValues throws
            // ArrayTypeMismatchException.
            returnParamValues = values;
            return ds;
        }
        #endregion

        #region 事务中执行
        /// <summary>
        /// The Tran overloads run on idbTrans's connection and never commit; the caller finishes
        /// the transaction.
        /// </summary>
        public static int TranExecuteNonQuery(IDbTransaction idbTrans, string commandText)
        {
            return sqlHelper.TranExecuteNonQuery(idbTrans, commandText, DefaultCommandTimeout);
        }

        public static int TranExecuteNonQuery(IDbTransaction idbTrans, string commandText, IDbDataParameter[] parameters)
        {
            return sqlHelper.TranExecuteNonQuery(idbTrans, commandText, parameters, DefaultCommandTimeout);
        }

        public static int TranExecuteNonQuery(IDbTransaction idbTrans, IList<string> commandTextList)
        {
            return sqlHelper.TranExecuteNonQuery(idbTrans, commandTextList, DefaultCommandTimeout);
        }

        public static T TranExecuteScalar<T>(IDbTransaction idbTrans, string commandText)
        {
            return sqlHelper.TranExecuteScalar<T>(idbTrans, commandText, DefaultCommandTimeout);
        }

        public static DataTable TranExecDataTableQuery(IDbTransaction idbTrans, string commandText)
        {
            return sqlHelper.TranExecDataTableQuery(idbTrans, commandText, DefaultCommandTimeout);
        }

        public static DataSet TranExecDataSetQuery(IDbTransaction idbTrans, string commandText)
        {
            return sqlHelper.TranExecDataSetQuery(idbTrans, commandText, DefaultCommandTimeout);
        }

        /// <summary>
        /// The void form runs the procedure and discards any result set; the DataSet form below
        /// takes parameters before idbTrans.
        /// </summary>
        public static void TranRunProc(string procName, IDbTransaction idbTrans, IDbDataParameter[] parameters)
        {
            sqlHelper.TranRunProc(procName, idbTrans, parameters, DefaultCommandTimeout);
        }

        public static DataSet TranRunProc(string procName, IDbDataParameter[] parameters, IDbTransaction idbTrans)
        {
            return sqlHelper.TranRunProc(procName, parameters, idbTrans, DefaultCommandTimeout);
        }

        /// <summary>
        /// Returns the value of the single named return parameter as a string.
        /// </summary>
        public static string TranRunProc(string procName, IDbTransaction idbTrans, IDbDataParameter[] parameters, string returnParamName)
        {
            return sqlHelper.TranRunProc(procName, idbTrans, parameters, returnParamName, DefaultCommandTimeout);
        }

        public static DataSet TranRunProc(string procName, IDbDataParameter[] parameters, IDbTransaction idbTrans, string[] returnParamNames, out string[] returnParamValues)
        {
            return sqlHelper.TranRunProc(procName, parameters, idbTrans, returnParamNames, DefaultCommandTimeout, out returnParamValues);
        }

        /// <summary>
        /// 事务中执行带多个返回参数的存储过程，返回参数值以 object 交回
        /// </summary>
        public static DataSet TranRunProc(string procName, IDbDataParameter[] parameters, IDbTransaction idbTrans, string[] returnParamNames, out object[] returnParamValues)
        {
            string[] values;
            // As in the non-transaction overload, the string[] values are exposed as object[] by
            // array covariance.
            DataSet ds = sqlHelper.TranRunProc(procName, parameters, idbTrans, returnParamNames, DefaultCommandTimeout, out values);
            returnParamValues = values;
            return ds;
        }

        /// <summary>
        /// The only forwarding member that passes the caller's own commandTimeout instead of the
        /// default 30 seconds.
        /// </summary>
        public static DataSet TranRunProc(string procName, IDbDataParameter[] parameters, IDbTransaction idbTrans, string[] returnParamNames, int commandTimeout, out string[] returnParamValues)
        {
            return sqlHelper.TranRunProc(procName, parameters, idbTrans, returnParamNames, commandTimeout, out returnParamValues);
        }
        #endregion
    }
}
