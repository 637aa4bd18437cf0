/*
 * Declares the database access contract as one interface with three families of calls. One family
 * takes an IDbConnection plus an isCloseConn flag, one takes only a connection string, and one
 * runs on an IDbTransaction. Each family has overloads for stored procedures, scalar queries,
 * DataTable or DataSet queries and non-queries. Every execution method also takes a command
 * timeout. Parameters for all of them come from the Create*Param factory methods, and the Close
 * overloads accept either a connection or a transaction.
 */
using System.Data;
using System.Collections.Generic;

namespace DBACCESS
{
    public interface IDataAccess
    {
        #region ADO.NET公共方法
        /// <summary>
        /// GetConn and GetConnAndNotOpenCon both build an IDbConnection from a connection string;
        /// the result is what the connection-taking overloads below expect.
        /// </summary>
        IDbConnection GetConn(string connectionString);
        // 获取数据库服务器的所有数据源
        Dictionary<string, string> GetDataSource(string connectionString);
        IDbConnection GetConnAndNotOpenCon(string connectionString);
        /// <summary>
        /// Close has one overload for the connection and one for the transaction, so code that kept
        /// only the IDbTransaction from OpenTrans can pass that instead.
        /// </summary>
        void Close(IDbConnection conn);
        void Close(IDbTransaction idbTrans);
        #endregion

        #region 执行sql语句和存储过程

        #region 输入参数连接不开启事务
        #region 执行存储过程
        /// <summary>
        /// 执行存储过程
        /// </summary>
        /// <param name="conn">连接对象</param>
        /// <param name="procName">存储过程名</param>
        /// <param name="isCloseConn">操作完数据库后是否关闭</param>
        /// <param name="commandTimeout">命令超时时间</param>
        void RunProc(IDbConnection conn, string procName, bool isCloseConn, int commandTimeout);
        /// <summary>
        /// Hands the IDataReader back through an out parameter and takes no isCloseConn flag,
        /// unlike its neighbours; the reader is read after the call has returned.
        /// </summary>
        void RunProc(IDbConnection conn, string procName, int commandTimeout, out IDataReader dataReader);
        /// <summary>
        /// 带参数存储过程
        /// </summary>
        /// <param name="conn">连接对象</param>
        /// <param name="procName">存储过程名</param>
        /// <param name="parameters">参数</param>
        /// <param name="isCloseConn">操作完数据库后是否关闭</param>
        /// <param name="commandTimeout">命令超时时间</param>
        void RunProc(IDbConnection conn, string procName, IDbDataParameter[] parameters, bool isCloseConn, int commandTimeout);
        /// <summary>
        /// Differs from the void overload above only by putting parameters before procName and by
        /// returning a DataSet; with non-null arguments, their order alone selects which one is
        /// called.
        /// </summary>
        DataSet RunProc(IDbConnection conn, IDbDataParameter[] parameters, string procName, bool isCloseConn, int commandTimeout);
        /// <summary>
        /// 带返回参数执行存储过程
        /// </summary>
        /// <param name="procName">存储过程名</param>
        /// <param name="parameters">参数</param>
        /// <param name="returnParamName">返回参数名</param>
        /// <param name="isCloseConn">操作完数据库后是否关闭</param>
        /// <param name="commandTimeout">命令超时时间</param>
        /// <returns>返回的结果值</returns>
        string RunProc(IDbConnection conn, string procName, IDbDataParameter[] parameters, string returnParamName, bool isCloseConn, int commandTimeout);
        /// <summary>
        /// 带多个返回参数的存储过程
        /// </summary>
        /// <param name="procName">存储过程名</param>
        /// <param name="parameters">输入参数</param>
        /// <param name="returnParamNames">返回参数名列表</param>
        /// <param name="isCloseConn">操作完数据库后是否关闭</param>
        /// <param name="commandTimeout">命令超时时间</param>
        /// <returns>返回参数的值列表</returns>
        string[] RunProc(IDbConnection conn, string procName, IDbDataParameter[] parameters, string[] returnParamNames, bool isCloseConn, int commandTimeout);
        /// <summary>
        /// Combines the two shapes above: result sets return as a DataSet and output values through
        /// returnParamValues. Note that isCloseConn moves to the end here, after the out parameter.
        /// </summary>
        DataSet RunProc(IDbConnection conn, string procName, IDbDataParameter[] parameters, string[] returnParamNames, int commandTimeout, out string[] returnParamValues, bool isCloseConn);
        /// <summary>
        /// Parameterised counterpart of the reader overload; as there, no isCloseConn flag is taken
        /// and the reader outlives the call.
        /// </summary>
        void RunProc(IDbConnection conn, string procName, IDbDataParameter[] parameters, int commandTimeout, out IDataReader dataReader);
        #endregion

        #region 执行sql语句
        /// <summary>
        /// 无参sql，执行返回第一列第一行
        /// </summary>
        /// <param name="conn">连接对象</param>
        /// <param name="commandText">sql语句</param>
        /// <param name="isCloseConn">操作完数据库后是否关闭</param>
        /// <param name="commandTimeout">命令超时时间</param>
        /// <returns>返回第一列第一行的值</returns>
        T ExecuteScalar<T>(IDbConnection conn, string commandText, bool isCloseConn, int commandTimeout);
        /// <summary>
        /// T appears only in the return type, so callers must name it explicitly, for example
        /// ExecuteScalar&lt;int&gt;(conn, sql, ps, true, 30); the same holds for every
        /// ExecuteScalar and TranExecuteScalar overload.
        /// </summary>
        T ExecuteScalar<T>(IDbConnection conn, string commandText, IDbDataParameter[] parameters, bool isCloseConn, int commandTimeout);
        /// <summary>
        /// 无参sql
        /// </summary>
        void ExecuteReader(IDbConnection conn, string commandText, int commandTimeout, out IDataReader dataReader);
        /// <summary>
        /// 无参
        /// </summary>
        DataTable ExecDataTableQuery(IDbConnection conn, string commandText, bool isCloseConn, int commandTimeout);
        /// <summary>
        /// 无参
        /// </summary>
        DataSet ExecDataSetQuery(IDbConnection conn, string commandText, bool isCloseConn, int commandTimeout);
        DataSet ExecDataSetQuery(IDbConnection conn, string commandText, IDbDataParameter[] parameters, bool isCloseConn, int commandTimeout);
        /// <summary>
        /// 无参执行单条sql语句
        /// </summary>
        int ExecuteNonQuery(IDbConnection conn, string commandText, bool isCloseConn, int commandTimeout);
        /// <summary>
        /// 无参 执行多条sql语句
        /// </summary>
        int ExecuteNonQuery(IDbConnection conn, IList<string> commandTextList, bool isCloseConn, int commandTimeout);

        /// <summary>
        /// The single-statement, list and parameterised ExecuteNonQuery overloads all return one
        /// int, including the list form that runs several statements.
        /// </summary>
        int ExecuteNonQuery(IDbConnection conn, string commandText, IDbDataParameter[] parameters, bool isCloseConn, int commandTimeout);
        #endregion
        #endregion
        #region 输入连接字符串不开启事务
        #region 执行存储过程
        /// <summary>
        /// The connection-string family mirrors the connection overloads but drops isCloseConn,
        /// since the caller never holds a connection; it also has no IDataReader overloads.
        /// </summary>
        void RunProc(string connString, string procName, int commandTimeout);
        void RunProc(string connString, string procName, IDbDataParameter[] parameters, int commandTimeout);
        /// <summary>
        /// As with the connection family, placing parameters before procName is what picks the
        /// DataSet-returning overload rather than the void one.
        /// </summary>
        DataSet RunProc(string connString, IDbDataParameter[] parameters, string procName, int commandTimeout);
        string RunProc(string connString, string procName, IDbDataParameter[] parameters, string returnParamName, int commandTimeout);
        string[] RunProc(string connString, string procName, IDbDataParameter[] parameters, string[] returnParamNames, int commandTimeout);
        DataSet RunProc(string connString, string procName, IDbDataParameter[] parameters, string[] returnParamNames, int commandTimeout, out string[] returnParamValues);
        #endregion

        #region 执行sql语句
        T ExecuteScalar<T>(string connString, string commandText, int commandTimeout);
        T ExecuteScalar<T>(string connString, string commandText, IDbDataParameter[] parameters, int commandTimeout);
        DataTable ExecDataTableQuery(string connString, string commandText, int commandTimeout);
        DataSet ExecDataSetQuery(string connString, string commandText, int commandTimeout);
        DataSet ExecDataSetQuery(string connString, string commandText, IDbDataParameter[] parameters, int commandTimeout);
        int ExecuteNonQuery(string connString, string commandText, int commandTimeout);
        int ExecuteNonQuery(string connString, IList<string> commandTextList, int commandTimeout);
        int ExecuteNonQuery(string connString, string commandText, IDbDataParameter[] parameters, int commandTimeout);
        #endregion
        #endregion
        #region ADO.Net开启事务操作数据库
        #region 开启事务
        /// <summary>
        /// OpenTrans is the only member here that yields an IDbTransaction, so it comes before any
        /// Tran* call; those take no connection argument at all, only the transaction.
        /// </summary>
        IDbTransaction OpenTrans(IDbConnection conn);
        #endregion
        #region 单条SQL语句
        /// <summary>
        /// 在事务中执行，返回第一列第一行的值
        /// </summary>
        /// <param name="commandText">sql语句</param>
        T TranExecuteScalar<T>(IDbTransaction idbTrans, string commandText, int commandTimeout);
        #endregion

        #region 无参执行单条/多条sql语句
        /// <summary>
        /// 带开启事务的参数
        /// </summary>
        /// <param name="commandText">sql语句</param>
        /// <returns>执行的行数</returns>
        int TranExecuteNonQuery(IDbTransaction idbTrans, string commandText, int commandTimeout);
        /// <summary>
        /// The transactional non-query overloads repeat the single, parameterised and list shapes
        /// of ExecuteNonQuery, each returning one int.
        /// </summary>
        int TranExecuteNonQuery(IDbTransaction idbTrans, string commandText, IDbDataParameter[] parameters, int commandTimeout);
        int TranExecuteNonQuery(IDbTransaction idbTrans, IList<string> commandTextList, int commandTimeout);
        /// <summary>
        /// 数据表对象
        /// </summary>
        DataTable TranExecDataTableQuery(IDbTransaction idbTrans, string commandText, int commandTimeout);
        DataSet TranExecDataSetQuery(IDbTransaction idbTrans, string commandText, int commandTimeout);
        DataSet TranExecDataSetQuery(IDbTransaction idbTrans, string commandText, IDbDataParameter[] parameters, int commandTimeout);

        #endregion
        #region 存储过程
        /// <summary>
        /// In this group the procedure name comes first; the void form here and the DataSet form
        /// further down differ only in whether the transaction or the parameters come second.
        /// </summary>
        void TranRunProc(string procName, IDbTransaction idbTrans, IDbDataParameter[] parameters, int commandTimeout);
        /// <summary>
        /// T1 and T2 are unconstrained and inferred from preCommondText and afterCommondText, so
        /// arguments of any type compile.
        /// </summary>
        void TranRunProc<T1, T2>(string procName, IDbTransaction idbTrans, T1 preCommondText, T2 afterCommondText, IDbDataParameter[] parameters, int commandTimeout);
        string TranRunProc(string procName, IDbTransaction idbTrans, IDbDataParameter[] parameters, string returnParamName, int commandTimeout);
        string[] TranRunProc(string procName, IDbTransaction idbTrans, IDbDataParameter[] parameters, string[] returnParamNames, int commandTimeout);
        DataSet TranRunProc(string procName, IDbDataParameter[] parameters, IDbTransaction idbTrans, int commandTimeout);
        DataSet TranRunProc(string procName, IDbDataParameter[] parameters, IDbTransaction idbTrans, string[] returnParamNames, int commandTimeout, out string[] returnParamValues);
        /// <summary>
        /// Transactional reader overload; the reader comes back through the out parameter and is
        /// read after the call returns.
        /// </summary>
        void TranRunProc(string procName, IDbTransaction idbTrans, IDbDataParameter[] parameters, int commandTimeout, out IDataReader dataReader);
        #endregion
        #endregion

        #endregion

        #region 执行存储过程用到的参数，CreateParam是创建存储过程相应的参数

        #region 创建参数
        IDbDataParameter CreateInParam<T>(string paramName, DbType dbType, int Size, T value);
        IDbDataParameter CreateOutParam<T>(string paramName, DbType dbType, int size);
        IDbDataParameter CreateInOutParam<T>(string paramName, DbType DbType, int Size, T value);
        IDbDataParameter CreateReturnParam<T>(string paramName, DbType dbType, int size);
        #endregion

        /// <summary>
        /// Unlike the other members, takes an array of DataTables together with three separate SQL
        /// texts and two parameter arrays. It reports a row count through ExecuteRows and returns a
        /// DataSet, and since it works from a connection string, no connection or transaction
        /// reaches the caller.
        /// </summary>
        DataSet PostImportDataBit(string connString, DataTable[] InsertDataDs, string DeclareTableSql, string ExecuteSql, IDbDataParameter[] ExecutePara, out int ExecuteRows, string SelectSql, IDbDataParameter[] SelectPara, int commandTimeout);
        #endregion
    }
}
