/*
 * Runs SQL Server work for callers of IDataAccess: it opens connections from connection strings,
 * builds SqlCommand objects for SQL text or stored procedures, runs them, and returns row counts,
 * scalars, DataTables, DataSets, readers or output-parameter values. The methods come in three
 * layers. The connection-string overloads open a connection through GetConn and pass it on with
 * isCloseConn set to true. The connection overloads close it afterwards only when that flag is
 * set. The Tran-prefixed overloads run on an IDbTransaction's connection and never close it, so
 * the caller commits or rolls back and then closes. Command building all goes through the private
 * GetCommand and CreateCommand helpers. Failures are usually rethrown as a new Exception whose
 * message joins resource texts, the command text and the inner message. Lists of statements run in
 * batches of 30, and a bulk-import path stages DataTables with SqlBulkCopy inside one transaction.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;

namespace DBACCESS
{
    /// <summary>
    /// SqlServer数据访问基础类
    /// </summary>
    public class SqlHelper : IDataAccess
    {
        /// <summary>
        /// The class holds no fields, so calls share no state and each method works only on its
        /// arguments and the connection or transaction passed in.
        /// </summary>
        public SqlHelper()
        {
        }
        #region 获取连接字符串
        /// <summary>
        /// 获取连接
        /// </summary>
        /// <returns></returns>
        public IDbConnection GetConn(string connectionString)
        {
            // A null or empty string fails before any connection object is created, with the
            // DbInfo5 resource text as the message.
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new Exception(ResourceInfo.GetInfo("DbInfo5"));
            }
            try
            {
                SqlConnection conn = null;
                // If the first open throws, a second SqlConnection is built from the same string
                // and opened once more. Only a failure of that second attempt reaches the outer
                // catch, and the first exception is discarded.
                try
                {
                    conn = new SqlConnection(connectionString);
                    conn.Open();
                }
                catch
                {
                    conn = new SqlConnection(connectionString);
                    conn.Open();
                }
                // The connection is returned open and the caller owns it. Every connection-string
                // overload below passes it on with isCloseConn true so that it is closed after one
                // operation.
                return conn;
            }
            catch (Exception er)
            {
                // The original exception is not kept as InnerException; only its Message survives,
                // appended to the DbInfo2 text.
                throw new Exception(ResourceInfo.GetInfo("DbInfo2") + er.Message);
            }
        }
        #endregion

        #region 获取数据库连接源
        /// <summary>获取数据库连接源
        /// 获取数据库连接源
        /// </summary>
        /// <param name="connectionString">连接源参数源</param>
        /// <returns></returns>
        public Dictionary<string, string> GetDataSource(string connectionString)
        {
            // Keys are compared with OrdinalIgnoreCase, so a lookup of "datasource" finds the
            // "DataSource" entry. The capacity is 2 because exactly two entries are added.
            Dictionary<string, string> dicDataSource = new Dictionary<string, string>(2, StringComparer.OrdinalIgnoreCase);
            // A real connection is opened here, so an unreachable server or bad credentials
            // surface as the wrapped exception from GetConn rather than as an empty dictionary.
            SqlConnection conn = GetConn(connectionString) as SqlConnection;
            if (conn != null)
            {
                // The connection is needed only to read its properties, so it is closed before
                // they are read and is not handed to the caller.
                if (conn.State != ConnectionState.Closed)
                {
                    conn.Close();
                }
                // Add throws on a duplicate key, but the dictionary is new and receives just these
                // two keys, so that case does not arise.
                dicDataSource.Add("DataSource", conn.DataSource);
                dicDataSource.Add("DataBase", conn.Database);
            }
            return dicDataSource;
        }
        #endregion

        #region 获取连接并不打开
        /// <summary>
        /// 获取连接
        /// </summary>
        /// <returns></returns>
        public IDbConnection GetConnAndNotOpenCon(string connectionString)
        {
            // Applies the same empty-string rule as GetConn, but the connection returned is left
            // closed and the caller must open it.
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new Exception(ResourceInfo.GetInfo("DbInfo5"));
            }
            try
            {
                SqlConnection conn = null;
                // The SqlConnection constructor parses the connection string, so an unknown
                // keyword or malformed value throws here and is wrapped below even though nothing
                // touches the network.
                conn = new SqlConnection(connectionString);
                return conn;
            }
            catch (Exception er)
            {
                throw new Exception(ResourceInfo.GetInfo("DbInfo2") + er.Message);
            }
        }
        #endregion

        #region 关闭一个数据库连接
        /// <summary>
        /// 关闭不会马上断开的连接
        /// </summary>
        /// <param name="conn"></param>
        public void Close(IDbConnection conn)
        {
            // Closes only an Open connection, so repeated calls, a null argument or an already
            // closed connection do nothing. The object is closed, not disposed, and can be
            // reopened.
            if (conn != null && conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        /// <summary>
        /// 关闭不会马上断开的连接
        /// </summary>
        /// <param name="idbTrans"></param>
        public void Close(IDbTransaction idbTrans)
        {
            // A committed or rolled-back transaction reports a null Connection, so after Commit or
            // Rollback this overload does nothing and the connection must be closed through the
            // other overload.
            if (idbTrans != null && (idbTrans.Connection != null && idbTrans.Connection.State == ConnectionState.Open))
            {
                idbTrans.Connection.Close();
            }
        }
        #endregion

        #region 执行不需要返回值的数据库操作（存储过程）
        /// <summary>
        /// 执行不需要返回值的数据库操作（存储过程）
        /// </summary>
        /// <param name="conn">存储过程所在的数据库连接</param>
        /// <param name="procName">存储过程的名字</param>
        /// <param name="isCloseConn">是否释放连接资源</param>
        /// <param name="commandTimeout">执行命令超时时间</param>						
        public void RunProc(IDbConnection conn, string procName, bool isCloseConn, int commandTimeout)
        {
            IDbCommand ocmd = null;
            try
            {
                // Passing null as the third argument selects the stored-procedure GetCommand
                // overload with no parameters, because the second argument is the string procName.
                ocmd = GetCommand(conn, procName, null, commandTimeout);
                ocmd.ExecuteNonQuery();

            }
            catch (Exception er)
            {
                throw new Exception(ResourceInfo.GetInfo("DbInfo3") + ocmd.CommandText + ResourceInfo.GetInfo("DbInfo4") + er.Message);
            }
            finally
            {
                if (ocmd != null)
                {
                    ocmd.Dispose();
                }
                // The command is disposed first and the connection is closed afterwards, on
                // success and failure alike, but only when the caller asked for it.
                if (isCloseConn)
                {
                    Close(conn);
                }
            }
        }
        #endregion

        #region 获取DataReader
        /// <summary>
        /// 获取DataReader
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="procName"></param>
        /// <param name="commandTimeout"></param>
        /// <param name="dataReader"></param>
        public void RunProc(IDbConnection conn, string procName, int commandTimeout, out IDataReader dataReader)
        {
            SqlCommand ocmd = null;
            try
            {
                // CreateCommand with only a name, a null parameter array and a timeout defaults to
                // CommandType.StoredProcedure, so procName must be a procedure name, not SQL text.
                ocmd = CreateCommand(procName, null as SqlParameter[],commandTimeout) as SqlCommand;
                ocmd.Connection = conn as SqlConnection;
                // With CommandBehavior.CloseConnection, closing or disposing the returned reader
                // also closes conn, so the caller releases the connection by closing the reader.
                dataReader = ocmd.ExecuteReader(CommandBehavior.CloseConnection);//CommandBehavior.CloseConnection自动关闭数据库
            }
            catch (Exception er)
            {
                // On failure no reader exists to close the connection later, so it is closed here
                // before the wrapped exception is thrown.
                Close(conn);
                throw new Exception(ResourceInfo.GetInfo("DbInfo3") + ocmd.CommandText +ResourceInfo.GetInfo("DbInfo4")+ er.Message);
            }
            finally
            {
                if (ocmd != null)
                {
                    ocmd.Dispose();
                }
            }
        }
        #endregion

        #region 执行需要返回值的数据库操作（存储过程）
        /// <summary>
        /// 执行需要返回值的数据库操作（存储过程）
        /// </summary>
        /// <param name="conn">存储过程所在的数据库连接</param>
        /// <param name="procName">存储过程的名字</param>
        /// <param name="parameters">存储过程的参数数组</param>
        /// <param name="isCloseConn">是否释放连接资源</param>
        /// <param name="commandTimeout">执行命令超时时间</param>						
        public void RunProc(IDbConnection conn, string procName, IDbDataParameter[] parameters, bool isCloseConn, int commandTimeout)
        {
            IDbCommand ocmd = null;
            try
            {
                // The caller's parameter objects are added to this command as they are, so Output
                // and InputOutput values are written back into those same objects after execution.
                ocmd = GetCommand(conn, procName, parameters, commandTimeout);
                ocmd.ExecuteNonQuery();

            }
            catch (Exception er)
            {
                throw new Exception(ResourceInfo.GetInfo("DbInfo3") + ocmd.CommandText + ResourceInfo.GetInfo("DbInfo4") + er.Message);
            }
            finally
            {
                if (ocmd != null)
                {
                    ocmd.Dispose();
                }
                if (isCloseConn)
                {
                    Close(conn);
                }
            }
        }
        #endregion

        #region 执行需要返回值的数据库操作（存储过程）
        /// <summary>
        /// 执行需要返回值的数据库操作（存储过程）
        /// </summary>
        /// <param name="conn">存储过程所在的数据库连接</param>
        /// <param name="procName">存储过程的名字</param>
        /// <param name="parameters">存储过程的参数数组</param>
        /// <param name="isCloseConn">是否释放连接资源</param>
        /// <param name="commandTimeout">执行命令超时时间</param>						
        public DataSet RunProc(IDbConnection conn, IDbDataParameter[] parameters, string procName, bool isCloseConn, int commandTimeout)
        {
            SqlCommand ocmd = null;
            try
            {
                // isCloseConn applies after the DataSet is filled; the adapter works on the
                // connection it is given, whether that connection is open or closed.
                ocmd = GetCommand(conn, procName, parameters, commandTimeout) as SqlCommand;

                DataSet ds = new DataSet();
                SqlDataAdapter sda = new SqlDataAdapter(ocmd);
                // Fill creates one DataTable per result set the procedure returns, named Table,
                // Table1 and so on.
                sda.Fill(ds);
                return ds;
            }
            catch (Exception er)
            {
                throw new Exception(ResourceInfo.GetInfo("DbInfo3") + ocmd.CommandText + ResourceInfo.GetInfo("DbInfo4") + er.Message);
            }
            finally
            {
                if (ocmd != null)
                {
                    ocmd.Dispose();
                }
                if (isCloseConn)
                {
                    Close(conn);
                }
            }
        }
        #endregion

        #region 执行需要返回值的数据库操作（存储过程）
        /// <summary>
        /// 执行需要返回值的数据库操作（存储过程）
        /// </summary>
        /// <param name="conn">存储过程所在的数据库连接</param>
        /// <param name="procName">存储过程的名字</param>
        /// <param name="parameters">存储过程的参数数组</param>
        /// <param name="returnParamName">返回参数的名</param>
        /// <param name="isCloseConn">是否释放连接资源</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        public string RunProc(IDbConnection conn, string procName, IDbDataParameter[] parameters, string returnParamName, bool isCloseConn, int commandTimeout)
        {
            SqlCommand ocmd = null;
            try
            {
                ocmd = GetCommand(conn, procName, parameters, commandTimeout) as SqlCommand;
                ocmd.ExecuteNonQuery();
                // returnParamName must match the ParameterName of one of the passed parameters,
                // including any @ prefix. A DBNull output becomes an empty string, and unlike the
                // array overloads this value is not trimmed.
                string strInfo = ocmd.Parameters[returnParamName].Value.ToString();

                return strInfo;
            }
            catch (Exception er)
            {
                throw new Exception(ResourceInfo.GetInfo("DbInfo3") + ocmd.CommandText + ResourceInfo.GetInfo("DbInfo4") + er.Message);
            }
            finally
            {
                if (ocmd != null)
                {
                    ocmd.Dispose();
                }
                if (isCloseConn)
                {
                    Close(conn);
                }
            }
        }
        #endregion

        #region 执行需要返回值的数据库操作（存储过程）
        /// <summary>
        /// 执行需要返回值的数据库操作（存储过程）
        /// </summary>
        /// <param name="conn">存储过程所在的数据库连接</param>
        /// <param name="procName">存储过程的名字</param>
        /// <param name="parameters">存储过程的参数数组</param>
        /// <param name="returnParamNames">返回参数的集合</param>
        /// <param name="isCloseConn">是否释放连接资源</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        public string[] RunProc(IDbConnection conn, string procName, IDbDataParameter[] parameters, string[] returnParamNames, bool isCloseConn, int commandTimeout)
        {
            SqlCommand ocmd = null;
            try
            {
                ocmd = GetCommand(conn, procName, parameters, commandTimeout) as SqlCommand;
                ocmd.ExecuteNonQuery();

                // The result array has one slot per requested name, in the same order, so
                // returnParamNames[i] maps to strReturnParaValues[i].
                string[] strReturnParaValues = new string[returnParamNames.Length];
                for (int i = 0; i < strReturnParaValues.Length; i++)
                {
                    // Trim strips padding, for example from a fixed-length char output where "OK"
                    // comes back as "OK" followed by spaces.
                    strReturnParaValues[i] = ocmd.Parameters[returnParamNames[i]].Value.ToString().Trim();
                }

                return strReturnParaValues;
            }
            catch (Exception er)
            {
                throw new Exception(ResourceInfo.GetInfo("DbInfo3") + ocmd.CommandText + ResourceInfo.GetInfo("DbInfo4") + er.Message);
            }
            finally
            {
                if (ocmd != null)
                {
                    ocmd.Dispose();
                }
                if (isCloseConn)
                {
                    Close(conn);
                }
            }
        }


        /// <summary>
        /// 执行需要返回值的数据库操作（存储过程）
        /// </summary>
        /// <param name="conn">存储过程所在的数据库连接</param>
        /// <param name="procName">存储过程的名字</param>
        /// <param name="parameters">存储过程的参数数组</param>
        /// <param name="returnParamNames">返回参数的集合</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        /// <param name="returnParamValues">返回参数值</param>
        /// <param name="isCloseConn">是否释放连接资源</param>
        /// <returns>结果集</returns>
        public DataSet RunProc(IDbConnection conn, string procName, IDbDataParameter[] parameters, string[] returnParamNames, int commandTimeout, out string[] returnParamValues, bool isCloseConn)
        {
            SqlCommand ocmd = null;
            try
            {
                // Parameters come from the caller's array, so outputs can be read from the command
                // after the fill.
                ocmd = GetCommand(conn, procName, parameters, commandTimeout) as SqlCommand;

                DataSet ds = new DataSet();
                SqlDataAdapter sda = new SqlDataAdapter(ocmd);
                // Output parameters are filled in only after every result set has been read. Fill
                // reads them all, which is why the values are collected after this line and not
                // before.
                sda.Fill(ds);

                // An empty returnParamNames gives an empty array. A name that matches no parameter
                // makes the collection indexer throw, and that exception is rethrown without the
                // resource text.
                returnParamValues = new string[returnParamNames.Length];
                for (int i = 0; i < returnParamValues.Length; i++)
                {
                    returnParamValues[i] = ocmd.Parameters[returnParamNames[i]].Value.ToString().Trim();
                }
                return ds;
            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                if (ocmd != null)
                {
                    ocmd.Dispose();
                }
                if (isCloseConn)
                {
                    Close(conn);
                }
            }
        }
        #endregion

        #region 获取DataReader

        /// <summary>
        /// 执行需要返回值的数据库操作（存储过程）,并返回dataReader数据集，注意：数据库连接会一起被返回，所以不能使用using关键字，必须在用完数据集后自己关闭连接
        /// </summary>
        /// <param name="conn">存储过程所在的数据库连接</param>
        /// <param name="procName">存储过程的名字</param>
        /// <param name="parameters">存储过程的参数数组</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        /// <param name="dataReader">结果集</param>
        public void RunProc(IDbConnection conn, string procName, IDbDataParameter[] parameters, int commandTimeout, out IDataReader dataReader)
        {
            IDbCommand ocmd = null;
            try
            {
                // The proc-name overload of GetCommand places the parameters on a StoredProcedure
                // command bound to conn, and conn must already be open for ExecuteReader.
                ocmd = GetCommand(conn, procName, parameters, commandTimeout);
                dataReader = ocmd.ExecuteReader(CommandBehavior.CloseConnection);//CommandBehavior.CloseConnection自动关闭数据库
            }
            catch (Exception er)
            {
                // Closing here mirrors the success path, where the reader would close the
                // connection; the caller receives no reader to clean up.
                Close(conn);
                throw new Exception(ResourceInfo.GetInfo("DbInfo3") + ocmd.CommandText + ResourceInfo.GetInfo("DbInfo4") + er.Message);
            }
            finally
            {
                if (ocmd != null)
                {
                    ocmd.Dispose();
                }
            }
        }
        #endregion

        #region 执行需要返回值的数据库操作（Select查询）
        /// <summary>
        /// 执行查询，返回DataReader
        /// </summary>
        /// <param name="conn">数据库连接</param>
        /// <param name="commandText">CommandText</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        /// <param name="dataReader">结果集</param>
        public void ExecuteReader(IDbConnection conn, string commandText, int commandTimeout, out IDataReader dataReader)
        {
            IDbCommand dbCommand = null;

            try
            {
                // A null second argument with the string third picks the text-command overload of
                // GetCommand, so commandText runs as SQL text with no parameters.
                dbCommand = GetCommand(conn, null, commandText, commandTimeout);
                // Unlike the procedure readers, this one is opened without
                // CommandBehavior.CloseConnection, so closing the reader leaves conn open and the
                // caller must close the connection separately.
                dataReader = dbCommand.ExecuteReader();
            }
            catch (Exception er)
            {
                throw new Exception(ResourceInfo.GetInfo("DbInfo3") + dbCommand.CommandText + ResourceInfo.GetInfo("DbInfo4") + er.Message);
            }
            finally
            {
                if (dbCommand != null)
                {
                    dbCommand.Dispose();
                }
            }
        }
        /// <summary>
        /// 返回查询结果集（数据表集合）
        /// </summary>
        /// <param name="conn">数据库连接</param>
        /// <param name="commandText">CommandText</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        /// <param name="isCloseConn">是否释放连接资源</param>
        public DataTable ExecDataTableQuery(IDbConnection conn, string commandText, bool isCloseConn, int commandTimeout)
        {
            SqlCommand ocmd = null;
            try
            {
                // Text command with no parameters; the caller's SQL is sent as it is, so any
                // values must already be part of commandText.
                ocmd = GetCommand(conn, null, commandText, commandTimeout) as SqlCommand;

                DataTable dt = new DataTable();
                SqlDataAdapter sda = new SqlDataAdapter(ocmd);
                // Filling a single DataTable keeps only the first result set; later result sets
                // from a multi-statement commandText are not returned.
                sda.Fill(dt);
                return dt;
            }
            catch (Exception er)
            {
                throw new Exception(ResourceInfo.GetInfo("DbInfo3") + ocmd.CommandText + ResourceInfo.GetInfo("DbInfo4") + er.Message);
            }
            finally
            {
                if (ocmd != null)
                {
                    ocmd.Dispose();
                }
                if (isCloseConn)
                {
                    Close(conn);
                }
            }
        }

        /// <summary>
        /// 返回查询结果集（数据表集合）
        /// </summary>
        /// <param name="conn">数据库连接</param>
        /// <param name="commandText">CommandText</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        /// <param name="isCloseConn">是否释放连接资源</param>
        public DataSet ExecDataSetQuery(IDbConnection conn, string commandText, bool isCloseConn, int commandTimeout)
        {
            SqlCommand ocmd = null;
            try
            {
                // Same text-command path as ExecDataTableQuery, but the DataSet below keeps every
                // result set as its own table.
                ocmd = GetCommand(conn, null, commandText, commandTimeout) as SqlCommand;

                DataSet ds = new DataSet();
                SqlDataAdapter sda = new SqlDataAdapter(ocmd);
                sda.Fill(ds);
                return ds;
            }
            catch (Exception er)
            {
                throw new Exception(ResourceInfo.GetInfo("DbInfo3") + ocmd.CommandText + ResourceInfo.GetInfo("DbInfo4") + er.Message);
            }
            finally
            {
                if (ocmd != null)
                {
                    ocmd.Dispose();
                }
                if (isCloseConn)
                {
                    Close(conn);
                }
            }
        }

        #endregion

        #region 执行需要返回值的数据库操作（Select查询）
        /// <summary>
        /// 返回查询结果集（数据表集合）
        /// </summary>
        /// <param name="conn">数据库连接</param>
        /// <param name="commandText">CommandText</param>
        /// <param name="parameters">参数</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        /// <param name="isCloseConn">是否释放连接资源</param>
        public DataSet ExecDataSetQuery(IDbConnection conn, string commandText, IDbDataParameter[] parameters, bool isCloseConn, int commandTimeout)
        {
            SqlCommand ocmd = null;
            try
            {
                // The parameters are attached to a Text command, so commandText refers to them by
                // name, for example @id in a WHERE clause.
                ocmd = GetCommand(conn, parameters, commandText, commandTimeout) as SqlCommand;

                DataSet ds = new DataSet();
                SqlDataAdapter sda = new SqlDataAdapter(ocmd);
                sda.Fill(ds);
                return ds;
            }
            catch (Exception er)
            {
                throw new Exception(ResourceInfo.GetInfo("DbInfo3") + ocmd.CommandText + ResourceInfo.GetInfo("DbInfo4") + er.Message);
            }
            finally
            {
                if (ocmd != null)
                {
                    ocmd.Dispose();
                }
                if (isCloseConn)
                {
                    Close(conn);
                }
            }
        }

        /// <summary>
        /// 执行需要返回值的数据库操作（Select查询）
        /// </summary>
        /// <param name="conn">数据库连接</param>
        /// <param name="commandText">CommandText</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        /// <param name="isCloseConn">是否释放连接资源</param>
        public T ExecuteScalar<T>(IDbConnection conn, string commandText, bool isCloseConn, int commandTimeout)
        {
            IDbCommand ocmd = null;
            try
            {
                ocmd = GetCommand(conn, null, commandText, commandTimeout);
                // ExecuteScalar returns the first column of the first row and ignores the rest.
                // When there are no rows it returns null, and a row holding SQL NULL returns
                // DBNull.
                object objResult = ocmd.ExecuteScalar();

                // Starting from default(T) means that an empty result gives 0 for numeric T, false
                // for bool and null for reference types.
                T outT = default(T);

                if (null != objResult)
                {
                    // GetValue converts the raw object. For example, SELECT COUNT(*) yields a
                    // boxed int, and with T as long Convert.ChangeType returns that count as a
                    // long.
                    outT = GetValue<T>(objResult);
                }

                return outT;
            }
            catch (Exception er)
            {
                throw new Exception(ResourceInfo.GetInfo("DbInfo3") + ocmd.CommandText + ResourceInfo.GetInfo("DbInfo4") + er.Message);
            }
            finally
            {
                if (ocmd != null)
                {
                    ocmd.Dispose();
                }
                if (isCloseConn)
                {
                    Close(conn);
                }
            }
        }

        /// <summary>
        /// 执行需要返回值的数据库操作（Select查询）
        /// </summary>
        /// <param name="conn">数据库连接</param>
        /// <param name="commandText">CommandText</param>
        /// <param name="parameters">参数</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        /// <param name="isCloseConn">是否释放连接资源</param>
        public T ExecuteScalar<T>(IDbConnection conn, string commandText, IDbDataParameter[] parameters, bool isCloseConn, int commandTimeout)
        {
            IDbCommand dbCommand = null;

            try
            {
                // Parameterized text command; the parameter objects come from the caller and stay
                // attached until the command is disposed in finally.
                dbCommand = GetCommand(conn, parameters, commandText, commandTimeout);
                object objResult = dbCommand.ExecuteScalar();

                T outT = default(T);
                if (null != objResult)
                {
                    outT = GetValue<T>(objResult);
                }
                return outT;
            }
            catch (Exception er)
            {
                throw new Exception(ResourceInfo.GetInfo("DbInfo3") + dbCommand.CommandText + ResourceInfo.GetInfo("DbInfo4") + er.Message);
            }
            finally
            {
                if (dbCommand != null)
                {
                    dbCommand.Dispose();
                }
                if (isCloseConn)
                {
                    Close(conn);
                }
            }
        }
        #endregion

        #region 执行不需要返回值的数据库操作（Insert,Update,Delete）
        /// <summary>
        /// 执行不需要返回值的数据库操作（Insert,Update,Delete）
        /// </summary>
        /// <param name="commandText">CommandText</param>
        /// <param name="conn">数据库连接</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        public int ExecuteNonQuery(IDbConnection conn, string commandText, bool isCloseConn, int commandTimeout)
        {
            IDbCommand dbCommand = null;
            try
            {
                dbCommand = GetCommand(conn, null, commandText, commandTimeout);
                // The result is SqlClient's affected-row count for the whole commandText, which is
                // -1 for statements that change no rows or when the SQL turns NOCOUNT on.
                int result = dbCommand.ExecuteNonQuery();

                return result;
            }
            catch (Exception er)
            {
                throw new Exception(ResourceInfo.GetInfo("DbInfo3") + dbCommand.CommandText + ResourceInfo.GetInfo("DbInfo4") + er.Message);
            }
            finally
            {
                if (dbCommand != null)
                {
                    dbCommand.Dispose();
                }
                if (isCloseConn)
                {
                    Close(conn);
                }
            }
        }

        /// <summary>
        /// 执行不需要返回值的数据库操作（Insert,Update,Delete）
        /// </summary>
        /// <param name="conn">数据库连接</param>
        /// <param name="commandTextList">执行命令集合</param>
        /// <param name="isCloseConn">是否释放连接资源</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        public int ExecuteNonQuery(IDbConnection conn, IList<string> commandTextList, bool isCloseConn, int commandTimeout)
        {
            // Runs every statement inside one new local transaction, so either every batch commits
            // or the work is undone. conn must already be open, because BeginTransaction on a
            // closed connection throws.
            SqlTransaction sqlTrans = null;
            StringBuilder sqlTansSqlCommand = new StringBuilder();
            SqlCommand sqlcommand = null;

            int rowAffected = 0;
            try
            {
                // The using variable and sqlcommand refer to the same SqlCommand; sqlcommand stays
                // reachable in catch and finally for the error text and for disposal.
                using (SqlCommand dbCommand = sqlcommand = CreateCommand(CommandType.Text, commandTimeout) as SqlCommand)
                {
                    sqlcommand.Connection = conn as SqlConnection;
                    // The transaction begins on the command's connection, which is conn cast to
                    // SqlConnection, so a non-SqlConnection argument makes this step fail.
                    sqlTrans = (SqlTransaction)sqlcommand.Connection.BeginTransaction();
                    // A command on a connection with a pending local transaction must carry that
                    // transaction in its Transaction property, or SqlClient refuses to execute it.
                    sqlcommand.Transaction = sqlTrans;
                    // A copy is taken because the loop removes finished statements from the front,
                    // and the caller's list must not be changed.
                    List<string> commandTextLt = commandTextList.ToList();
                    // The number of 30-statement batches is rounded up: 30 statements give 1
                    // batch, 31 give 2 (30 and 1), and an empty list gives 0, which commits an
                    // empty transaction and returns 0.
                    int finshedCount = Convert.ToInt32(Math.Ceiling(Convert.ToDecimal(commandTextLt.Count) / 30));
                    for (int i = 1; i <= finshedCount; i++)
                    {
                        // Take(30) always reads from the front of the shrinking copy, so each pass
                        // picks up the next unexecuted statements; the last pass may hold fewer
                        // than 30.
                        List<string> subTextLt = commandTextLt.Take(30).ToList();
                        foreach (var singelSqlText in subTextLt)
                        {
                            // Statements are joined with a single space into one batch, so each
                            // statement must be complete on its own, and the batch is sent in one
                            // ExecuteNonQuery call.
                            sqlTansSqlCommand.AppendFormat("{0} ", singelSqlText);
                        }
                        sqlcommand.CommandText = sqlTansSqlCommand.ToString();
                        // The count for each batch is added to the running total; batches that
                        // report -1 reduce the sum by one each.
                        rowAffected = rowAffected + sqlcommand.ExecuteNonQuery();
                        // Removing exactly subTextLt.Count entries moves the front of the list
                        // past the batch just run, ready for the next Take.
                        commandTextLt.RemoveRange(0, subTextLt.Count);
                        subTextLt.Clear();
                        // The builder is emptied so that the next batch does not resend the
                        // statements already executed.
                        sqlTansSqlCommand.Remove(0, sqlTansSqlCommand.Length);
                    }
                    // Commit happens only after every batch succeeded; any exception before this
                    // line skips it.
                    sqlTrans.Commit();
                    // The command is disposed and then set to null, so the finally block sees null
                    // and does not dispose it again.
                    sqlcommand.Dispose();
                    sqlcommand = null;
                }
                return rowAffected;
            }
            catch (Exception er)
            {
                // Disposing a SqlTransaction that was not committed rolls it back, so a failing
                // batch leaves no changes from the earlier batches.
                sqlTrans.Dispose();
                throw new Exception(ResourceInfo.GetInfo("DbInfo3") + sqlcommand.CommandText + ResourceInfo.GetInfo("DbInfo4") + er.Message);
            }
            finally
            {
                if (sqlcommand != null)
                {
                    sqlcommand.Dispose();
                }
                if (isCloseConn)
                {
                    Close(conn);
                }
                // The builder is cleared on every exit path, though it is local and goes out of
                // scope right after.
                sqlTansSqlCommand.Remove(0, sqlTansSqlCommand.Length);
            }
        }
        /// <summary>
        /// 执行不需要返回值的数据库操作（Insert,Update,Delete）
        /// </summary>
        /// <param name="conn">数据库连接</param>
        /// <param name="commandText">CommandText</param>
        /// <param name="parameters">参数</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        /// <param name="isCloseConn">是否释放连接资源</param>
        public int ExecuteNonQuery(IDbConnection conn, string commandText, IDbDataParameter[] parameters, bool isCloseConn, int commandTimeout)
        {
            IDbCommand dbCommand = null;
            try
            {
                // Uses the text-command overload of GetCommand with the caller's parameters, bound
                // to conn and not enlisted in any transaction.
                dbCommand = GetCommand(conn, parameters, commandText, commandTimeout);
                int result = dbCommand.ExecuteNonQuery();

                return result;
            }
            catch (Exception er)
            {
                throw new Exception(ResourceInfo.GetInfo("DbInfo3") + dbCommand.CommandText + ResourceInfo.GetInfo("DbInfo4") + er.Message);
            }
            finally
            {
                if (dbCommand != null)
                {
                    dbCommand.Dispose();
                }
                if (isCloseConn)
                {
                    Close(conn);
                }
            }
        }
        #endregion

        #region 执行不需要返回值的数据库操作（存储过程）
        /// <summary>
        /// 执行不需要返回值的数据库操作（存储过程）
        /// </summary>
        /// <param name="connString">数据库连接字符串</param>
        /// <param name="procName">存储过程的名字</param>
        /// <param name="commandTimeout">执行命令超时时间</param>						
        public void RunProc(string connString, string procName, int commandTimeout)
        {
            // The connection opened here is closed by the delegated call because isCloseConn is
            // true. If GetConn itself throws, no connection exists to close.
            IDbConnection conn = GetConn(connString);
            RunProc(conn, procName, true, commandTimeout);
        }
        #endregion

        #region 执行不需要返回值的数据库操作（存储过程）
        /// <summary>
        /// 执行不需要返回值的数据库操作（存储过程）
        /// </summary>
        /// <param name="connString">数据库连接字符串</param>
        /// <param name="procName">存储过程的名字</param>
        /// <param name="parameters">存储过程的参数数组</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        public void RunProc(string connString, string procName, IDbDataParameter[] parameters, int commandTimeout)
        {
            // Opens a fresh connection per call and closes it after the procedure runs, so no
            // connection state carries over between calls.
            IDbConnection conn = GetConn(connString);
            RunProc(conn, procName, parameters, true, commandTimeout);
        }
        #endregion

        #region 执行需要返回值的数据库操作（存储过程）
        /// <summary>
        /// 执行需要返回值的数据库操作（存储过程）
        /// </summary>
        /// <param name="connString">数据库连接字符串</param>
        /// <param name="procName">存储过程的名字</param>
        /// <param name="parameters">存储过程的参数数组</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        public DataSet RunProc(string connString, IDbDataParameter[] parameters, string procName, int commandTimeout)
        {
            // Note the argument order: parameters come before procName in this DataSet overload,
            // which is how it is told apart from the void overload with the same types.
            IDbConnection conn = GetConn(connString);
            return RunProc(conn, parameters, procName, true, commandTimeout);
        }
        #endregion

        #region 执行需要返回值的数据库操作（存储过程）
        /// <summary>
        /// 执行需要返回值的数据库操作（存储过程）
        /// </summary>
        /// <param name="connString">数据库连接字符串</param>
        /// <param name="procName">存储过程的名字</param>
        /// <param name="parameters">存储过程的参数数组</param>
        /// <param name="returnParamName">返回参数的名</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        public string RunProc(string connString, string procName, IDbDataParameter[] parameters, string returnParamName, int commandTimeout)
        {
            IDbConnection conn = GetConn(connString);
            // The named output value is read before the connection is closed, because the
            // delegated method reads it inside its try block and closes only in finally.
            return RunProc(conn, procName, parameters, returnParamName, true, commandTimeout);
        }
        #endregion

        #region 执行需要返回值的数据库操作（存储过程）
        /// <summary>
        /// 执行需要返回值的数据库操作（存储过程）
        /// </summary>
        /// <param name="connString">数据库连接字符串</param>
        /// <param name="procName">存储过程的名字</param>
        /// <param name="parameters">存储过程的参数数组</param>
        /// <param name="returnParamNames">返回参数的集合</param>
        /// <param name="commandTimeout">执行命令超时时间</param>						
        public string[] RunProc(string connString, string procName, IDbDataParameter[] parameters, string[] returnParamNames, int commandTimeout)
        {
            IDbConnection conn = GetConn(connString);
            return RunProc(conn, procName, parameters, returnParamNames, true, commandTimeout);
        }

        #endregion

        #region 执行需要返回值的数据库操作（存储过程）
        /// <summary>
        /// 执行需要返回值的数据库操作（存储过程）
        /// </summary>
        /// <param name="connString">数据库连接字符串</param>
        /// <param name="procName">存储过程的名字</param>
        /// <param name="parameters">存储过程的参数数组</param>
        /// <param name="returnParamNames">返回参数的集合</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        /// <param name="returnParamValues">返回参数值</param>
        /// <returns>结果集</returns>
        public DataSet RunProc(string connString, string procName, IDbDataParameter[] parameters, string[] returnParamNames, int commandTimeout, out string[] returnParamValues)
        {
            IDbConnection conn = GetConn(connString);
            // isCloseConn is passed last, in the position this DataSet overload expects after the
            // out array.
            return RunProc(conn, procName, parameters, returnParamNames, commandTimeout, out returnParamValues, true);
        }
        #endregion

        #region 执行需要返回值的数据库操作（Select查询）
        /// <summary>
        /// 执行需要返回值的数据库操作（Select查询）
        /// </summary>
        /// <param name="connString">数据库连接字符串</param>
        /// <param name="commandText">CommandText</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        public T ExecuteScalar<T>(string connString, string commandText, int commandTimeout)
        {
            IDbConnection conn = GetConn(connString);
            // The scalar is converted to T before the connection closes; the returned value holds
            // no link to the connection.
            return ExecuteScalar<T>(conn, commandText, true, commandTimeout);
        }
        #endregion

        #region 执行需要返回值的数据库操作（Select查询）
        /// <summary>
        /// 执行需要返回值的数据库操作（Select查询）
        /// </summary>
        /// <param name="connString">数据库连接字符串</param>
        /// <param name="commandText">CommandText</param>
        /// <param name="parameters">参数</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        public T ExecuteScalar<T>(string connString, string commandText, IDbDataParameter[] parameters, int commandTimeout)
        {
            IDbConnection conn = GetConn(connString);
            return ExecuteScalar<T>(conn, commandText, parameters, true, commandTimeout);
        }
        #endregion

        #region 执行需要返回值的数据库操作（Select查询）
        /// <summary>
        /// 返回查询结果集（数据表集合）
        /// </summary>
        /// <param name="connString">数据库连接字符串</param>
        /// <param name="commandText">CommandText</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        public DataTable ExecDataTableQuery(string connString, string commandText, int commandTimeout)
        {
            IDbConnection conn = GetConn(connString);
            // Fills one DataTable from the first result set and closes the new connection
            // afterwards.
            return ExecDataTableQuery(conn, commandText, true, commandTimeout);
        }

        /// <summary>
        /// 返回查询结果集（数据表集合）
        /// </summary>
        /// <param name="connString">数据库连接字符串</param>
        /// <param name="commandText">CommandText</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        public DataSet ExecDataSetQuery(string connString, string commandText, int commandTimeout)
        {
            IDbConnection conn = GetConn(connString);
            return ExecDataSetQuery(conn, commandText, true, commandTimeout);
        }
        /// <summary>
        /// 返回查询结果集（数据表集合）
        /// </summary>
        /// <param name="connString">数据库连接字符串</param>
        /// <param name="commandText">CommandText</param>
        /// <param name="parameters">参数</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        public DataSet ExecDataSetQuery(string connString, string commandText, IDbDataParameter[] parameters, int commandTimeout)
        {
            IDbConnection conn = GetConn(connString);
            return ExecDataSetQuery(conn, commandText, parameters, true, commandTimeout);
        }
        #endregion

        #region 执行不需要返回值的数据库操作（Insert,Update,Delete）
        /// <summary>
        /// 执行不需要返回值的数据库操作（Insert,Update,Delete）
        /// </summary>
        /// <param name="commandText">CommandText</param>
        /// <param name="connString">数据库连接字符串</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        public int ExecuteNonQuery(string connString, string commandText, int commandTimeout)
        {
            IDbConnection conn = GetConn(connString);
            // Runs a single statement on its own connection with no transaction.
            return ExecuteNonQuery(conn, commandText, true, commandTimeout);
        }

        /// <summary>
        /// 执行不需要返回值的数据库操作（Insert,Update,Delete）
        /// </summary>
        /// <param name="connString">数据库连接字符串</param>
        /// <param name="commandTextList">执行命令集合</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        public int ExecuteNonQuery(string connString, IList<string> commandTextList, int commandTimeout)
        {
            IDbConnection conn = GetConn(connString);
            // Opens a connection, which the batching overload needs because it begins a
            // transaction immediately, then closes it after commit or failure.
            return ExecuteNonQuery(conn, commandTextList, true, commandTimeout);
        }

        #endregion

        #region 执行不需要返回值的数据库操作（Insert,Update,Delete）
        /// <summary>
        /// 执行不需要返回值的数据库操作（Insert,Update,Delete）
        /// </summary>
        /// <param name="commandText">CommandText</param>
        /// <param name="connString">数据库连接字符串</param>
        /// <param name="parameters">参数</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        public int ExecuteNonQuery(string connString, string commandText, IDbDataParameter[] parameters, int commandTimeout)
        {
            IDbConnection conn = GetConn(connString);
            // Parameterized statement on a new connection that is closed after execution.
            return ExecuteNonQuery(conn, commandText, parameters, true, commandTimeout);
        }
        #endregion

        #region 执行事物开启
        /// <summary>
        /// 开启事物
        /// </summary>
        /// <param name="conn">数据库连接</param>
        /// <returns></returns>
        public IDbTransaction OpenTrans(IDbConnection conn)
        {
            SqlTransaction sqlTrans = null;
            try
            {
                // A connection that is not Open gets no transaction and null is returned, so
                // callers must open the connection first or check the result for null.
                if (conn.State == ConnectionState.Open)
                {
                    // The cast yields null for a non-SqlConnection connection, and calling
                    // BeginTransaction on it then throws.
                    sqlTrans = (conn as SqlConnection).BeginTransaction();
                }
            }
            catch (Exception er)
            {
                throw er;
            }
            return sqlTrans;
        }
        #endregion

        #region 执行事物存储过程（存储过程）
        /// <summary>
        /// 执行需要返回值的数据库操作（存储过程）
        /// </summary>
        /// <param name="procName">存储过程的名字</param>
        /// <param name="idbTrans">存储过程所在的事物</param>
        /// <param name="parameters">存储过程的参数数组</param>
        /// <param name="commandTimeout">执行命令超时时间</param>						
        public void TranRunProc(string procName, IDbTransaction idbTrans, IDbDataParameter[] parameters, int commandTimeout)
        {
            SqlCommand ocmd = null;
            try
            {
                // The transaction-aware GetCommand defaults to CommandType.StoredProcedure and
                // sets both the transaction's Connection and the Transaction property on the
                // command.
                ocmd = GetCommand(procName, idbTrans, parameters, commandTimeout) as SqlCommand;
                ocmd.ExecuteNonQuery();

            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                if (ocmd != null)
                {
                    ocmd.Dispose();
                }
            }
        }

        /// <summary>
        /// 执行需要返回值的数据库操作（存储过程）
        /// </summary>
        /// <param name="procName">存储过程的名字</param>
        /// <param name="idbTrans">存储过程所在的事物</param>
        /// <param name="preCommondText">之前执行的sql</param>
        /// <param name="afterCommondText">之后执行的sql</param>
        /// <param name="parameters">存储过程的参数数组</param>
        /// <param name="commandTimeout">执行命令超时时间</param>						
        public void TranRunProc<T1, T2>(string procName, IDbTransaction idbTrans, T1 preCommondText, T2 afterCommondText, IDbDataParameter[] parameters, int commandTimeout)
        {
            try
            {
                // Runs up to three steps on the same transaction: the optional statements before,
                // the procedure, and the optional statements after. Any failure leaves the
                // transaction for the caller to roll back.
                IDbConnection tranConn = idbTrans.Connection;
                // The emptiness test uses ToString. A string that is empty or only whitespace
                // skips this step, while a List<string> returns its type name, so a list argument
                // always proceeds and an empty list then runs no batches.
                if (preCommondText.ToString().Trim() != string.Empty)
                {
                    // The branch follows the static type argument T1, not the runtime object. Only
                    // T1 exactly equal to List<string> goes to the batched list overload; every
                    // other T1 is cast with as string.
                    if (typeof(T1) == typeof(List<string>))
                    {
                        TranExecuteNonQuery(idbTrans, (preCommondText as List<string>), commandTimeout);
                    }
                    else
                    {
                        TranExecuteNonQuery(idbTrans, (preCommondText as string), commandTimeout);
                    }

                }
                // The procedure runs between the two optional statement groups, so statements
                // before it can prepare data and statements after it can act on what it wrote, all
                // inside one transaction.
                TranRunProc(procName, idbTrans, parameters, commandTimeout);
                // Same ToString-based test as for the statements before the procedure, applied to
                // T2 and afterCommondText.
                if (afterCommondText.ToString().Trim() != string.Empty)
                {
                    if (typeof(T2) == typeof(List<string>))
                    {
                        TranExecuteNonQuery(idbTrans, (afterCommondText as List<string>), commandTimeout);
                    }
                    else
                    {
                        TranExecuteNonQuery(idbTrans, (afterCommondText as string), commandTimeout);
                    }

                }
            }
            catch (Exception er)
            {
                throw er;
            }
        }
        #endregion

        #region 执行事物存储过程（存储过程）
        /// <summary>
        /// 执行需要返回值的数据库操作（存储过程）
        /// </summary>
        /// <param name="procName">存储过程的名字</param>
        /// <param name="idbTrans">存储过程所在的事物</param>
        /// <param name="parameters">存储过程的参数数组</param>
        /// <param name="returnParamName">返回参数的名</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        public string TranRunProc(string procName, IDbTransaction idbTrans, IDbDataParameter[] parameters, string returnParamName, int commandTimeout)
        {
            SqlCommand ocmd = null;
            try
            {
                // The transaction supplies the connection, so the caller does not pass one; the
                // connection stays open after this call.
                ocmd = GetCommand(procName, idbTrans, parameters, commandTimeout) as SqlCommand;
                ocmd.ExecuteNonQuery();
                // Read after ExecuteNonQuery, when SQL Server has written the output; the value is
                // converted with ToString and, unlike the array overload, is not trimmed.
                string strInfo = ocmd.Parameters[returnParamName].Value.ToString();

                return strInfo;
            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                if (ocmd != null)
                {
                    ocmd.Dispose();
                }
            }
        }
        #endregion

        #region 执行事物存储过程（存储过程）
        /// <summary>
        /// 执行需要返回值的数据库操作（存储过程）
        /// </summary>
        /// <param name="procName">存储过程的名字</param>
        /// <param name="idbTrans">存储过程所在的事物</param>
        /// <param name="parameters">存储过程的参数数组</param>
        /// <param name="returnParamNames">返回参数的集合</param>
        /// <param name="commandTimeout">执行命令超时时间</param>				
        public string[] TranRunProc(string procName, IDbTransaction idbTrans, IDbDataParameter[] parameters, string[] returnParamNames, int commandTimeout)
        {
            SqlCommand ocmd = null;
            try
            {
                // Same procedure command as the other transaction overloads; the caller's
                // parameter objects receive the output values.
                ocmd = GetCommand(procName, idbTrans, parameters, commandTimeout) as SqlCommand;
                ocmd.ExecuteNonQuery();
                string[] strReturnParaValues = new string[returnParamNames.Length];
                for (int i = 0; i < strReturnParaValues.Length; i++)
                {
                    // Each requested name is looked up by ParameterName and the value is trimmed,
                    // so results line up with returnParamNames by index.
                    strReturnParaValues[i] = ocmd.Parameters[returnParamNames[i]].Value.ToString().Trim();
                }

                return strReturnParaValues;
            }
            catch (SqlException er)
            {
                throw er;
            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                if (ocmd != null)
                {
                    ocmd.Dispose();
                }
            }
        }
        #endregion

        #region 执行事物存储过程（存储过程）
        /// <summary>
        /// 执行事物需要返回结果集的数据库操作（存储过程）
        /// </summary>
        /// <param name="procName">存储过程的名字</param>
        /// <param name="parameters">存储过程的参数数组</param>
        /// <param name="idbTrans">存储过程所在的事物</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        /// <returns>结果集</returns>
        public DataSet TranRunProc(string procName, IDbDataParameter[] parameters, IDbTransaction idbTrans, int commandTimeout)
        {
            SqlCommand ocmd = null;
            try
            {
                // Runs the procedure under the caller's transaction and returns every result set;
                // the connection and transaction remain with the caller.
                ocmd = GetCommand(procName, idbTrans, parameters, commandTimeout) as SqlCommand;

                DataSet ds = new DataSet();
                SqlDataAdapter sda = new SqlDataAdapter(ocmd);
                // Fill reads all result sets, and this overload returns no output values; the
                // overload below collects them after the fill.
                sda.Fill(ds);
                return ds;
            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                if (ocmd != null)
                {
                    ocmd.Dispose();
                }
            }
        }

        /// <summary>
        /// 执行需要返回值的数据库操作（存储过程）
        /// </summary>
        /// <param name="procName">存储过程的名字</param>
        /// <param name="parameters">存储过程的参数数组</param>
        /// <param name="idbTrans">存储过程所在的事物</param>
        /// <param name="returnParamNames">返回参数的集合</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        /// <param name="returnParamValues">返回参数值</param>
        /// <returns>结果集</returns>
        public DataSet TranRunProc(string procName, IDbDataParameter[] parameters, IDbTransaction idbTrans, string[] returnParamNames, int commandTimeout, out string[] returnParamValues)
        {
            SqlCommand ocmd = null;
            try
            {
                // Output parameters stay on the caller's parameter objects and on this command
                // until it is disposed in finally, so they are read before returning.
                ocmd = GetCommand(procName, idbTrans, parameters, commandTimeout) as SqlCommand;

                DataSet ds = new DataSet();
                SqlDataAdapter sda = new SqlDataAdapter(ocmd);
                sda.Fill(ds);

                // Collected after Fill because output values exist only once all results are
                // consumed; index i of the result matches returnParamNames[i].
                returnParamValues = new string[returnParamNames.Length];
                for (int i = 0; i < returnParamValues.Length; i++)
                {
                    returnParamValues[i] = ocmd.Parameters[returnParamNames[i]].Value.ToString().Trim();
                }

                return ds;
            }
            catch (SqlException er)
            {
                throw er;
            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                if (ocmd != null)
                {
                    ocmd.Dispose();
                }
            }
        }
        #endregion

        #region 获取TranDataReader

        /// <summary>
        /// 执行事物需要返回值的数据库操作（存储过程）
        /// </summary>
        /// <param name="procName">存储过程的名字</param>
        /// <param name="idbTrans">存储过程所在的事物</param>
        /// <param name="parameters">存储过程的参数数组</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        /// <param name="dataReader">结果集</param>	
        public void TranRunProc(string procName, IDbTransaction idbTrans, IDbDataParameter[] parameters, int commandTimeout, out IDataReader dataReader)
        {
            IDbCommand ocmd = null;
            try
            {
                // Reader over a procedure run under the transaction. The connection is shared with
                // the transaction, so it must remain open while the reader is in use.
                ocmd = GetCommand(procName, idbTrans, parameters, commandTimeout);
                // Opened without CloseConnection, so closing the reader leaves the transaction's
                // connection open. The reader must be closed before another command runs on that
                // connection.
                dataReader = ocmd.ExecuteReader();
            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                if (ocmd != null)
                {
                    ocmd.Dispose();
                }
            }
        }
        #endregion

        #region 执行事物需要返回值的数据库操作（Select查询）
        /// <summary>
        /// 执行事物需要返回值的数据库操作（Select查询）
        /// </summary>
        /// <param name="idbTrans">数据库事物</param>
        /// <param name="commandText">CommandText</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        public T TranExecuteScalar<T>(IDbTransaction idbTrans, string commandText, int commandTimeout)
        {
            SqlCommand ocmd = null;
            try
            {

                // The three-argument GetCommand makes a Text command bound to the transaction's
                // connection and transaction, then sets commandText.
                ocmd = GetCommand(commandText, idbTrans, commandTimeout) as SqlCommand;
                object objResult = ocmd.ExecuteScalar();

                T outT = default(T);

                if (null != objResult)
                {
                    // Converts the raw scalar as ExecuteScalar does above; a null from an empty
                    // result leaves default(T).
                    outT = GetValue<T>(objResult);
                }

                return outT;
            }
            catch (Exception er)
            {
                throw new Exception(ResourceInfo.GetInfo("DbInfo3") + ocmd.CommandText + ResourceInfo.GetInfo("DbInfo4") + er.Message);
            }
            finally
            {
                if (ocmd != null)
                {
                    ocmd.Dispose();
                }
            }
        }
        #endregion

        #region 执行事物不需要返回值的数据库操作（Insert,Update,Delete）
        /// <summary>
        /// 执行事物不需要返回值的数据库操作（Insert,Update,Delete）
        /// </summary>
        /// <param name="idbTrans">数据库事物</param>
        /// <param name="commandText">CommandText</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        public int TranExecuteNonQuery(IDbTransaction idbTrans, string commandText, int commandTimeout)
        {
            SqlCommand ocmd = null;
            try
            {
                // Text command under the transaction with no parameters; the result is SqlClient's
                // affected-row count.
                ocmd = GetCommand(commandText, idbTrans, commandTimeout) as SqlCommand;
                int result = ocmd.ExecuteNonQuery();

                return result;
            }
            catch (Exception er)
            {
                throw new Exception(ResourceInfo.GetInfo("DbInfo3") + ocmd.CommandText + ResourceInfo.GetInfo("DbInfo4") + er.Message);
            }
            finally
            {
                if (ocmd != null)
                {
                    ocmd.Dispose();
                }
            }
        }

        /// <summary>
        /// 执行不需要返回值的数据库操作（Insert,Update,Delete）
        /// </summary>
        /// <param name="idbTrans">数据库事物</param>
        /// <param name="commandText">CommandText</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        /// <param name="parameters">存储过程的参数数组</param>
        public int TranExecuteNonQuery(IDbTransaction idbTrans, string commandText, IDbDataParameter[] parameters, int commandTimeout)
        {
            SqlCommand ocmd = null;
            try
            {
                // Built with the connection overload, which does not set a transaction, so the
                // next line enlists the command before it runs.
                ocmd = GetCommand(idbTrans.Connection, parameters, commandText, commandTimeout) as SqlCommand;
                // Without this assignment SqlClient rejects a command on a connection that has a
                // pending local transaction.
                ocmd.Transaction = idbTrans as SqlTransaction;
                int result = ocmd.ExecuteNonQuery();

                return result;
            }
            catch (Exception er)
            {
                throw new Exception(ResourceInfo.GetInfo("DbInfo3") + ocmd.CommandText + ResourceInfo.GetInfo("DbInfo4") + er.Message);
            }
            finally
            {
                if (ocmd != null)
                {
                    ocmd.Dispose();
                }
            }
        }

        /// <summary>
        /// 执行不需要返回值的数据库操作（Insert,Update,Delete）
        /// </summary>
        /// <param name="idbTrans">数据库事物</param>
        /// <param name="commandTextList">CommandText集合</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        public int TranExecuteNonQuery(IDbTransaction idbTrans, IList<string> commandTextList, int commandTimeout)
        {
            StringBuilder sqlTansSqlCommand = new StringBuilder();
            SqlCommand sqlcommand = null;

            try
            {
                // One command is reused for every batch; it carries the caller's transaction, so
                // the batches commit or roll back with the caller's other work.
                sqlcommand = GetCommand(idbTrans, commandTimeout) as SqlCommand;
                // The batch count is rounded up: 65 statements give 65 / 30 = 2.1667, so 3 batches
                // of 30, 30 and 5 run; an empty list gives 0 and the method returns 0 without
                // executing anything.
                int finshedCount = Convert.ToInt32(Math.Ceiling(Convert.ToDecimal(commandTextList.Count) / 30));
                List<string> subTextLt;
                // Working on a copy leaves the caller's list unchanged while finished statements
                // are dropped from the front.
                List<string> commandTextLt = commandTextList.ToList();
                int iCount = 0;
                for (int i = 1; i <= finshedCount; i++)
                {
                    // Each pass takes the next group of up to 30 unexecuted statements from the
                    // front of the copy.
                    subTextLt = commandTextLt.Take(30).ToList();
                    foreach (var singelSqlText in subTextLt)
                    {
                        // Each statement is followed by one space, which keeps it apart from the
                        // next one in the batch.
                        sqlTansSqlCommand.AppendFormat("{0} ", singelSqlText);
                    }
                    sqlcommand.CommandText = sqlTansSqlCommand.ToString();
                    // Adds the count SqlClient reports for each batch; nothing is committed here,
                    // because the transaction belongs to the caller.
                    iCount = iCount + sqlcommand.ExecuteNonQuery();
                    // Drops the statements just sent so that the next Take starts at the first
                    // unexecuted one.
                    commandTextLt.RemoveRange(0, subTextLt.Count);
                    subTextLt.Clear();
                    sqlTansSqlCommand.Remove(0, sqlTansSqlCommand.Length);
                }
                // A failure stops at the failing batch, and earlier batches stay pending in the
                // caller's transaction until it is committed or rolled back.
                return iCount;
            }
            catch (Exception er)
            {
                throw new Exception(ResourceInfo.GetInfo("DbInfo3") + sqlcommand.CommandText + ResourceInfo.GetInfo("DbInfo4") + er.Message);
            }
            finally
            {
                if (sqlcommand != null)
                {
                    sqlcommand.Dispose();
                }
                sqlTansSqlCommand.Remove(0, sqlTansSqlCommand.Length);
            }
        }
        #endregion

        #region 执行事物需要返回值的数据库操作（Select查询）
        /// <summary>
        /// 执行事物需要返回值的数据库操作（Select查询）
        /// </summary>
        /// <param name="idbTrans">数据库事物</param>
        /// <param name="commandText">CommandText</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        public DataTable TranExecDataTableQuery(IDbTransaction idbTrans, string commandText, int commandTimeout)
        {
            SqlCommand ocmd = null;
            try
            {
                // Text query under the transaction; only the first result set fills the table
                // below.
                ocmd = GetCommand(commandText, idbTrans, commandTimeout) as SqlCommand;

                DataTable dt = new DataTable();
                SqlDataAdapter sda = new SqlDataAdapter(ocmd);
                sda.Fill(dt);
                return dt;
            }
            catch (Exception er)
            {
                throw new Exception(ResourceInfo.GetInfo("DbInfo3") + ocmd.CommandText + ResourceInfo.GetInfo("DbInfo4") + er.Message);
            }
            finally
            {
                if (ocmd != null)
                {
                    ocmd.Dispose();
                }
            }
        }

        /// <summary>
        /// 执行事物需要返回值的数据库操作（Select查询）
        /// </summary>
        /// <param name="idbTrans">数据库事物</param>
        /// <param name="commandText">CommandText</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        public DataSet TranExecDataSetQuery(IDbTransaction idbTrans, string commandText, int commandTimeout)
        {
            SqlCommand ocmd = null;
            try
            {
                // Text query under the transaction whose result sets become separate tables in the
                // DataSet.
                ocmd = GetCommand(commandText, idbTrans, commandTimeout) as SqlCommand;

                DataSet ds = new DataSet();
                SqlDataAdapter sda = new SqlDataAdapter(ocmd);
                sda.Fill(ds);
                return ds;
            }
            catch (Exception er)
            {
                throw new Exception(ResourceInfo.GetInfo("DbInfo3") + ocmd.CommandText + ResourceInfo.GetInfo("DbInfo4") + er.Message);
            }
            finally
            {
                if (ocmd != null)
                {
                    ocmd.Dispose();
                }
            }
        }

        /// <summary>
        /// 执行事物需要返回值的数据库操作（Select查询）
        /// </summary>
        /// <param name="idbTrans">数据库事物</param>
        /// <param name="commandText">CommandText</param>
        /// <param name="parameters">参数</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        public DataSet TranExecDataSetQuery(IDbTransaction idbTrans, string commandText, IDbDataParameter[] parameters, int commandTimeout)
        {
            SqlCommand ocmd = null;
            try
            {
                // CommandType.Text is passed explicitly because this GetCommand overload otherwise
                // defaults to StoredProcedure.
                ocmd = GetCommand(commandText, idbTrans, parameters, commandTimeout, CommandType.Text) as SqlCommand;

                DataSet ds = new DataSet();
                SqlDataAdapter sda = new SqlDataAdapter(ocmd);
                sda.Fill(ds);
                return ds;
            }
            catch (Exception er)
            {
                throw new Exception(ResourceInfo.GetInfo("DbInfo3") + ocmd.CommandText + ResourceInfo.GetInfo("DbInfo4") + er.Message);
            }
            finally
            {
                if (ocmd != null)
                {
                    ocmd.Dispose();
                }
            }
        }
        #endregion

        #region 创建参数
        /// <summary>
        /// 创建输入参数
        /// </summary>
        /// <param name="paramName">参数名</param>
        /// <param name="dbType">参数类型</param>
        /// <param name="Size">参数大小</param>
        /// <param name="value">参数值</param>
        /// <returns></returns>
        public IDbDataParameter CreateInParam<T>(string paramName, DbType dbType, int Size, T value)
        {
            // An Input parameter with a null value gets DBNull.Value, so SQL Server receives NULL.
            // Size is applied only when above 0.
            return CreateParam<T>(paramName, dbType, Size, ParameterDirection.Input, value);
        }

        /// <summary>
        /// 创建输出参数
        /// </summary>
        /// <param name="paramName">参数名</param>
        /// <param name="dbType">参数类型</param>
        /// <param name="size">参数大小</param>
        /// <returns></returns>
        public IDbDataParameter CreateOutParam<T>(string paramName, DbType dbType, int size)
        {
            // For a value-type T, default(T) is not null, so CreateOutParam<int> stores 0 as the
            // Value; for a reference type the Value stays unset. A size of 0 becomes 4000 in
            // CreateParam.
            return CreateParam<T>(paramName, dbType, size, ParameterDirection.Output, default(T));
        }

        /// <summary>
        /// 创建输入输出参数
        /// </summary>
        /// <param name="paramName">参数名</param>
        /// <param name="dbType">参数类型</param>
        /// <param name="size">参数大小</param>
        /// <param name="value">参数值</param>
        /// <returns></returns>
        public IDbDataParameter CreateInOutParam<T>(string paramName, DbType dbType, int size, T value)
        {
            // InputOutput with a size of 0 leaves Size unset; the 4000 fallback in CreateParam
            // applies only to Output.
            return CreateParam<T>(paramName, dbType, size, ParameterDirection.InputOutput, value);
        }

        /// <summary>
        /// 创建返回值参数
        /// </summary>
        /// <param name="paramName">参数名</param>
        /// <param name="dbType">参数类型</param>
        /// <param name="size">参数大小</param>
        /// <returns></returns>
        public IDbDataParameter CreateReturnParam<T>(string paramName, DbType dbType, int size)
        {
            // ReturnValue with a reference-type T gets DBNull.Value, because only Output
            // parameters skip setting Value. The procedure's RETURN value is read from it after
            // execution.
            return CreateParam<T>(paramName, dbType, size, ParameterDirection.ReturnValue, default(T));
        }
        #endregion

        #region 基础方法
        /// <summary>
        /// 生成Command（Sql语句）
        /// </summary>
        /// <param name="conn">数据库连接</param>
        /// <param name="parameters">参数</param>
        /// <param name="commandText">CommandText</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        /// <returns></returns>
        private IDbCommand GetCommand(IDbConnection conn, IDbDataParameter[] parameters, string commandText, int commandTimeout)
        {
            // The command has no connection until the following lines run, and the timeout is in
            // seconds, where 0 means no limit in SqlClient.
            IDbCommand dbCommand = CreateCommand(CommandType.Text, commandTimeout);
            dbCommand.CommandText = commandText;
            // The cast yields null for a non-SqlConnection argument, so such a command has no
            // connection and fails when executed.
            dbCommand.Connection = conn as SqlConnection;
            if (parameters != null)
            {
                // Each parameter object is added as it is; a parameter that already belongs to
                // another command's collection cannot be added again and throws here.
                foreach (IDbDataParameter parameter in parameters)
                {
                    dbCommand.Parameters.Add(parameter);
                }
            }
            return dbCommand;
        }

        /// <summary>
        /// 生成事物中的Command
        /// </summary>
        /// <param name="idbTrans">数据库事物</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        /// <returns></returns>
        private IDbCommand GetCommand(IDbTransaction idbTrans, int commandTimeout)
        {
            // The connection is taken from the transaction, so callers pass only the transaction;
            // a completed transaction has a null Connection.
            IDbConnection conn = idbTrans.Connection;
            IDbCommand dbCommand = CreateCommand(CommandType.Text, commandTimeout);
            dbCommand.Connection = conn;
            // Setting Transaction is what enlists the command; commands built here run inside the
            // caller's transaction.
            dbCommand.Transaction = idbTrans as SqlTransaction;
            return dbCommand;
        }

        /// <summary>
        /// 生成事物中的Command（Sql语句）
        /// </summary>
        /// <param name="commandText">CommandText</param>
        /// <param name="idbTrans">数据库事物</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        /// <returns></returns>
        private IDbCommand GetCommand(string commandText, IDbTransaction idbTrans, int commandTimeout)
        {
            // Adds the SQL text to a transaction-bound Text command from the overload above.
            IDbCommand dbCommand = GetCommand(idbTrans, commandTimeout);
            dbCommand.CommandText = commandText;
            return dbCommand;
        }

        /// <summary>
        /// 生成Command（存储过程）
        /// </summary>
        /// <param name="conn">数据库连接</param>
        /// <param name="procName">存储过程的名字</param>
        /// <param name="parameters">存储过程的参数数组</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        /// <returns></returns>
        private IDbCommand GetCommand(IDbConnection conn, string procName, IDbDataParameter[] parameters, int commandTimeout)
        {
            // Always StoredProcedure: procName is sent as the procedure name and parameters bind
            // by name.
            IDbCommand dbCommand = CreateCommand(procName, parameters, commandTimeout, CommandType.StoredProcedure);
            dbCommand.Connection = conn;
            return dbCommand;
        }

        /// <summary>
        /// 生成事物中的Command
        /// </summary>
        /// <param name="procNameOrText">存储过程的名字或Sql语句</param>
        /// <param name="idbTrans">数据库事物</param>
        /// <param name="parameters">参数</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        /// <param name="commandType">命令类型</param>
        /// <returns></returns>
        private IDbCommand GetCommand(string procNameOrText, IDbTransaction idbTrans, IDbDataParameter[] parameters, int commandTimeout, CommandType commandType = CommandType.StoredProcedure)
        {
            // Serves both procedures and, through the optional commandType, parameterized text
            // under a transaction.
            IDbConnection conn = idbTrans.Connection;
            IDbCommand dbCommand = CreateCommand(procNameOrText, parameters, commandTimeout, commandType);
            dbCommand.Connection = conn;
            dbCommand.Transaction = idbTrans as SqlTransaction;
            return dbCommand;
        }

        /// <summary>
        /// 创建Command
        /// </summary>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        /// <returns></returns>
        private IDbCommand CreateCommand(CommandType commandType, int commandTimeout)
        {
            // Creates a bare SqlCommand with no text, connection or parameters; the callers fill
            // these in.
            IDbCommand dbCommand = new SqlCommand();
            dbCommand.CommandType = commandType;
            dbCommand.CommandTimeout = commandTimeout;
            return dbCommand;
        }

        /// <summary>
        /// 创建Command
        /// </summary>
        /// <param name="procNameOrText">存储过程的名字或Sql语句</param>
        /// <param name="parameters">参数</param>
        /// <param name="commandTimeout">执行命令超时时间</param>
        /// <param name="commandType">命令类型</param>
        /// <returns></returns>
        private IDbCommand CreateCommand(string procNameOrText, IDbDataParameter[] parameters, int commandTimeout, CommandType commandType = CommandType.StoredProcedure)
        {
            // The SqlCommand(string) constructor sets CommandText, so procNameOrText is
            // interpreted according to commandType, which defaults to StoredProcedure.
            IDbCommand dbCommand = new SqlCommand(procNameOrText);
            dbCommand.CommandType = commandType;
            dbCommand.CommandTimeout = commandTimeout;
            if (parameters != null)
            {
                foreach (IDbDataParameter parameter in parameters)
                {
                    dbCommand.Parameters.Add(parameter);
                }
            }
            return dbCommand;
        }

        /// <summary>
        /// 创建参数
        /// </summary>
        /// <param name="paramName">参数名</param>
        /// <param name="dbType">参数类型</param>
        /// <param name="size">参数大小</param>
        /// <param name="direction">参数方向</param>
        /// <param name="value">参数值</param>
        /// <returns></returns>
        private IDbDataParameter CreateParam<T>(string paramName, DbType dbType, int size, ParameterDirection direction, T value)
        {
            IDbDataParameter param = new SqlParameter();
            param.ParameterName = paramName;
            param.DbType = dbType;
            // A positive size is always used. A size of 0 or less is replaced only for Output
            // parameters, so CreateOutParam<string>("@msg", DbType.String, 0) gets Size 4000 and a
            // variable-length output can hold up to 4000 characters.
            if (size > 0)
            {
                param.Size = size;
            }
            else if (direction == ParameterDirection.Output)
            {
                param.Size = 4000;
            }
            param.Direction = direction;
            // Value is left unset only for an Output parameter with a null value. For other
            // directions a null value is stored as DBNull.Value, so SqlClient sends NULL.
            if (direction != ParameterDirection.Output || value != null)
            {
                param.Value = (object)value ?? DBNull.Value;
            }
            return param;
        }

        /// <summary>
        /// 返回参数
        /// </summary>
        /// <typeparam name="V"></typeparam>
        /// <param name="objItem"></param>
        /// <returns></returns>
        protected V GetValue<V>(object objItem)
        {
            // Convert.ChangeType converts only between IConvertible types. A DBNull result with a
            // value-type target gives default(V). Any other value with a Nullable<T> target or an
            // incompatible type throws here, and the caller wraps the exception.
            if (objItem is DBNull && typeof(V).IsValueType)
            {
                return default(V);
            }
            return (V)Convert.ChangeType(objItem, typeof(V));
        }
        #region SqlBulkCopy插入数据库
        /// <summary>
        /// SqlBulkCopy插入数据库
        /// </summary>
        /// <param name="dataTable"></param>
        /// <param name="con"></param>
        /// <param name="tran"></param>
        /// <param name="batchSize"></param>
        /// <param name="CommandTimeout"></param>
        void InsertForBit(DataTable dataTable, IDbConnection con, IDbTransaction tran, int batchSize = 10000, int CommandTimeout = 300)
        {
            try
            {
                // The DataTable's TableName is used as the destination table, so each table must
                // be named after an existing table, or after a temporary table that the same
                // connection has created.
                string tableName = dataTable.TableName;
                // Passing the transaction makes the copied rows part of it, so a later rollback
                // removes them as well. BatchSize sends rows to the server in groups of that many.
                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(con as SqlConnection, SqlBulkCopyOptions.Default, tran as SqlTransaction) { DestinationTableName = tableName, BatchSize = batchSize })
                {
                    // BulkCopyTimeout is in seconds; the default of 300 allows five minutes for
                    // the whole copy.
                    bulkCopy.BulkCopyTimeout = CommandTimeout;
                    // Every source column maps to a destination column of the same name, so column
                    // order may differ but each name must exist in the destination.
                    foreach (DataColumn v in dataTable.Columns)
                    {
                        bulkCopy.ColumnMappings.Add(v.ColumnName, v.ColumnName);
                    }
                    // All rows of dataTable are sent here in batches of batchSize rows; 25000 rows
                    // with the default 10000 go as 10000, 10000 and 5000.
                    bulkCopy.WriteToServer(dataTable);//当入大量数据此步耗时，数据量多的请用批量处理方式
                    bulkCopy.Close();
                }
            }
            catch (Exception er) { throw er; }
        }

        /// <summary>
        /// 重新复制参数信息
        /// </summary>
        /// <param name="para"></param>
        /// <returns></returns>
        private IDbDataParameter[] CopyParam(IDbDataParameter[] para)
        {
            // A null or empty array gives an empty array, which adds no parameters to the command.
            if (para == null || para.Length == 0)
            {
                return new IDbDataParameter[0];
            }
            // Each parameter is rebuilt as a new InputOutput SqlParameter with the same name,
            // type, size and value. The caller's objects therefore never join this command's
            // collection and receive no output values back.
            var parasN = para.Select(c => (IDbDataParameter)CreateInOutParam(c.ParameterName, c.DbType, c.Size, c.Value));
            return parasN.ToArray();
        }
        #endregion
        /// <summary>
        /// 特殊表处理数据
        /// </summary>
        /// <param name="connString">连接字符串</param>
        /// <param name="InsertDataDs">插入数据集</param>
        /// <param name="DeclareTableSql">临时表创建sql</param>
        /// <param name="ExecuteSql">第一步执行脚本</param>
        /// <param name="ExecutePara">第一步执行参数</param>
        /// <param name="ExecuteRows">影响行数</param>
        /// <param name="SelectSql">第二步执行脚本</param>
        /// <param name="SelectPara">第二部执行参数</param>
        /// <param name="commandTimeout">超时时间</param>
        /// <returns>结果集</returns>
        public DataSet PostImportDataBit(string connString, DataTable[] InsertDataDs, string DeclareTableSql, string ExecuteSql, IDbDataParameter[] ExecutePara, out int ExecuteRows, string SelectSql, IDbDataParameter[] SelectPara, int commandTimeout)
        {
            // Rows go to the server in groups of 10000 in each bulk copy below.
            int batchSize = 10000;
            ExecuteRows = 0;
            DataSet ds = new DataSet();
            // GetConn returns an open connection, so OpenTrans below gets a non-null transaction.
            // The using block disposes the connection on every exit.
            using (IDbConnection con = GetConn(connString))
            {
                // Every step below runs in this one transaction, so staged rows, statement effects
                // and the final query commit or roll back together.
                IDbTransaction tran = OpenTrans(con);
                try
                {
                    // The table-creation step runs first on the same connection, so the bulk
                    // copies and later statements can target the tables it creates.
                    if (!string.IsNullOrWhiteSpace(DeclareTableSql))
                    {
                        var ocmd = GetCommand(DeclareTableSql, tran, commandTimeout);
                        ocmd.ExecuteNonQuery();
                    }
                    if (InsertDataDs != null)
                    {
                        foreach (var item in InsertDataDs)
                        {
                            // Empty tables are skipped, so no bulk copy is opened for a table with
                            // no rows.
                            if (item.Rows.Count == 0)
                            {
                                continue;
                            }
                            InsertForBit(item, con, tran, batchSize, commandTimeout);
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(ExecuteSql))
                    {
                        // Copies of ExecutePara are used so that the caller's parameter objects
                        // can be passed again, or reused in another call, without already
                        // belonging to this command.
                        var ocmd = GetCommand(ExecuteSql, tran, CopyParam(ExecutePara), commandTimeout, CommandType.Text);
                        // The affected-row count of the main statement is reported through the out
                        // parameter; it stays 0 when ExecuteSql is blank.
                        ExecuteRows = ocmd.ExecuteNonQuery();
                    }
                    if (!string.IsNullOrWhiteSpace(SelectSql))
                    {
                        // The final query runs after all the earlier steps in the same
                        // transaction, so it sees their uncommitted changes.
                        var ocmd = GetCommand(SelectSql, tran, CopyParam(SelectPara), commandTimeout, CommandType.Text) as SqlCommand;
                        SqlDataAdapter sda = new SqlDataAdapter();
                        sda.SelectCommand = ocmd;
                        // Each result set of SelectSql becomes a table in ds; a blank SelectSql
                        // leaves ds empty.
                        sda.Fill(ds);
                    }
                    // Commit happens only after every step succeeded; an exception in any step
                    // skips it.
                    tran.Commit();
                }
                catch (Exception er)
                {
                    // The null check skips Rollback when the transaction already has no
                    // connection, as it does after it completes.
                    if (tran.Connection != null)
                        tran.Rollback();
                    // Close checks for an Open state, so this call and the one in finally,
                    // together with the Dispose from using, do not conflict.
                    Close(con);
                    throw er;
                }
                finally
                {
                    Close(con);
                }
            }
            // Returned after the connection is disposed; the DataSet is filled in memory and holds
            // no link to the connection.
            return ds;
        }
        #endregion
    }
}
