/*
 * Supplies the helpers the WMS logic classes share: string input parameters, positional mapping of
 * argument arrays to stored-procedure parameter names, a scalar query inside a transaction, and
 * one-row DataSets that carry errors. RunProcWithTempTables opens one connection and transaction
 * and creates and fills each # table through FillTempTable. It then runs the procedure on that
 * same transaction, so the procedure can read those tables before the commit. Every parameter
 * built here goes through InParam, so all of them are typed as strings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using DBACCESS;

namespace LgcWMS
{
    /// <summary>
    /// WMS逻辑层基类: 存储过程调用、临时表参数和错误返回的公用方法
    /// </summary>
    public class LgcWms_Base : LgcPUB.LgcBase
    {
        #region 错误返回
        /// <summary>
        /// 返回错误代码和错误信息(一行: ErrorCode, ErrorMsg)
        /// </summary>
        /// <param name="errorCode">错误代码</param>
        /// <param name="errorMsg">错误信息</param>
        /// <returns></returns>
        public static DataSet ReturnErrorCodeAndMessage(string errorCode, string errorMsg)
        {
            // Both columns are strings, so codes are compared as text; CreateWaveBillOut uses "-1"
            // for its own failures.
            DataTable dt = new DataTable("Error");
            dt.Columns.Add("ErrorCode", typeof(string));
            dt.Columns.Add("ErrorMsg", typeof(string));
            dt.Rows.Add(errorCode, errorMsg);
            DataSet ds = new DataSet();
            ds.Tables.Add(dt);
            return ds;
        }

        /// <summary>
        /// 返回错误信息(一行一列: ErrorMsg), 调用者读第一格作为提示
        /// </summary>
        /// <param name="errorMsg">错误信息</param>
        /// <returns></returns>
        protected static DataSet ReturnErrorMessage(string errorMsg)
        {
            // The single cell is what GetFirst returns for this DataSet, and callers of the
            // submission operations treat any returned row as a failure.
            DataTable dt = new DataTable("Error");
            dt.Columns.Add("ErrorMsg", typeof(string));
            dt.Rows.Add(errorMsg);
            DataSet ds = new DataSet();
            ds.Tables.Add(dt);
            return ds;
        }

        /// <summary>
        /// 未知的操作类型
        /// </summary>
        /// <param name="optionType">操作类型</param>
        /// <returns></returns>
        protected Exception UnknownOption(string optionType)
        {
            // GetType gives the runtime class, so the message names the subclass that received the
            // option, such as LgcWms_ScanPublic.
            return new Exception(GetType().Name + ":操作类型不存在:" + optionType);
        }
        #endregion

        #region 参数
        /// <summary>
        /// 创建字符串输入参数(null 传 DBNull)
        /// </summary>
        /// <param name="paramName">参数名</param>
        /// <param name="value">参数值</param>
        /// <returns></returns>
        protected static IDbDataParameter InParam(string paramName, object value)
        {
            // DBNull.Value is how ADO.NET parameters carry SQL NULL, which a plain null does not
            // do. Every parameter made here is a string, so numbers and dates travel as text.
            return DataAccess.CreateInParam<object>(paramName, DbType.String, 0, value ?? DBNull.Value);
        }

        /// <summary>
        /// 按位置把调用者的参数值对应到存储过程参数名, 最后加上 @FormLang
        /// </summary>
        /// <param name="sysLang">系统语言(null 时不加 @FormLang)</param>
        /// <param name="paramNames">存储过程参数名</param>
        /// <param name="arParameter">参数值</param>
        /// <returns></returns>
        protected static IDbDataParameter[] CreateProcParams(string sysLang, string[] paramNames, string[] arParameter)
        {
            // Example: names {@A, @B, @C} with values {x, y} and sysLang "en" give @A=x, @B=y,
            // @FormLang=en.
            List<IDbDataParameter> parms = new List<IDbDataParameter>();
            // Values beyond the list are not sent, and a shorter array leaves the procedure's own
            // defaults for the remaining parameters.
            for (int i = 0; i < paramNames.Length && i < arParameter.Length; i++)
            {
                parms.Add(InParam(paramNames[i], arParameter[i]));
            }
            // Callers pass null to leave @FormLang out entirely.
            if (sysLang != null)
            {
                parms.Add(InParam("@FormLang", sysLang));
            }
            return parms.ToArray();
        }

        /// <summary>
        /// 执行存储过程, 参数按位置取自数组
        /// </summary>
        /// <param name="connString">数据库连接</param>
        /// <param name="sysLang">系统语言</param>
        /// <param name="procName">存储过程名</param>
        /// <param name="paramNames">存储过程参数名</param>
        /// <param name="arParameter">参数值</param>
        /// <returns></returns>
        protected static DataSet RunProc(string connString, string sysLang, string procName, string[] paramNames, string[] arParameter)
        {
            return DataAccess.RunProc(connString, CreateProcParams(sysLang, paramNames, arParameter), procName);
        }


        /// <summary>
        /// 事务中执行带参数的查询, 返回第一行第一列(没有行时为 null)
        /// </summary>
        /// <param name="tran">事务</param>
        /// <param name="sql">Sql语句</param>
        /// <param name="parms">参数</param>
        /// <returns></returns>
        protected static object TranExecuteScalar(IDbTransaction tran, string sql, IDbDataParameter[] parms)
        {
            // The command is created on the transaction's own connection and enlisted in the
            // transaction, so it sees rows written earlier in that transaction.
            using (IDbCommand cmd = tran.Connection.CreateCommand())
            {
                cmd.Transaction = tran;
                cmd.CommandText = sql;
                // The given objects are added as they are, so each array should serve one command
                // only.
                foreach (IDbDataParameter parm in parms)
                {
                    cmd.Parameters.Add(parm);
                }
                // No row gives null, while a NULL first cell gives DBNull.Value; StartTask depends
                // on the null case.
                return cmd.ExecuteScalar();
            }
        }
        #endregion

        #region 临时表参数
        /// <summary>
        /// 在同一个连接和事务中把数据表写入临时表, 再执行存储过程(存储过程读临时表); 出错回滚
        /// </summary>
        /// <param name="connString">数据库连接</param>
        /// <param name="procName">存储过程名</param>
        /// <param name="parms">存储过程参数</param>
        /// <param name="tempTableNames">临时表名(#开头), 与数据表一一对应</param>
        /// <param name="tables">数据表</param>
        /// <returns></returns>
        protected static DataSet RunProcWithTempTables(string connString, string procName, IDbDataParameter[] parms, string[] tempTableNames, params DataTable[] tables)
        {
            // # tables exist only on the connection that created them, so filling them and running
            // the procedure must share this connection and transaction.
            IDbConnection conn = DataAccess.GetConn(connString);
            IDbTransaction tran = DataAccess.OpenTrans(conn);
            try
            {
                // Names and tables pair by index; if there are fewer names than tables, the index
                // error is caught below and everything rolls back.
                for (int i = 0; i < tables.Length; i++)
                {
                    FillTempTable(tran, tempTableNames[i], tables[i]);
                }
                DataSet ds = DataAccess.TranRunProc(procName, parms, tran);
                // The commit comes only after the procedure returns, so the temporary rows and the
                // procedure's own writes succeed or fail together.
                tran.Commit();
                return ds;
            }
            catch
            {
                // Unlike StartTask, errors are rethrown after the rollback; the DataSet overload
                // of ExecEspecialOperate2 in the scan class turns them into a message.
                tran.Rollback();
                throw;
            }
            finally
            {
                DataAccess.Close(conn);
            }
        }

        /// <summary>
        /// 按数据表的列建临时表并逐行插入(值用参数)
        /// </summary>
        /// <param name="tran">事务</param>
        /// <param name="tempTableName">临时表名</param>
        /// <param name="dtData">数据表</param>
        protected static void FillTempTable(IDbTransaction tran, string tempTableName, DataTable dtData)
        {
            // Every column becomes nvarchar(500) NULL whatever its .NET type, and the column list
            // and placeholders are built in the same order. Example: columns MaterialID and Qty
            // give ([MaterialID] nvarchar(500) NULL, [Qty] nvarchar(500) NULL) and VALUES (@p0,
            // @p1).
            StringBuilder create = new StringBuilder();
            StringBuilder columns = new StringBuilder();
            StringBuilder values = new StringBuilder();
            for (int i = 0; i < dtData.Columns.Count; i++)
            {
                string sep = i == 0 ? "" : ", ";
                create.Append(sep + "[" + dtData.Columns[i].ColumnName + "] nvarchar(500) NULL");
                columns.Append(sep + "[" + dtData.Columns[i].ColumnName + "]");
                values.Append(sep + "@p" + i);
            }
            // CREATE TABLE fails if a table of this name already exists on the connection, so each
            // name should appear only once per call.
            DataAccess.TranExecuteNonQuery(tran, "CREATE TABLE " + tempTableName + " (" + create + ")");

            string insertSql = "INSERT INTO " + tempTableName + " (" + columns + ") VALUES (" + values + ")";
            foreach (DataRow dr in dtData.Rows)
            {
                // Fields of a deleted DataRow can't be read, so such rows are skipped rather than
                // sent.
                if (dr.RowState == DataRowState.Deleted)
                {
                    continue;
                }
                IDbDataParameter[] parms = new IDbDataParameter[dtData.Columns.Count];
                for (int i = 0; i < parms.Length; i++)
                {
                    // Each row gets new parameter objects; null cells go as DBNull and others as
                    // their ToString text.
                    parms[i] = InParam("@p" + i, dr.IsNull(i) ? null : dr[i].ToString());
                }
                DataAccess.TranExecuteNonQuery(tran, insertSql, parms);
            }
        }

        /// <summary>
        /// 第一张表第一行第一格(没有时返回空串)
        /// </summary>
        /// <param name="ds">数据集</param>
        /// <returns></returns>
        protected static string GetFirst(DataSet ds)
        {
            // Each test guards the next index, so a null DataSet, no table, no row or no column
            // all give an empty string instead of an exception.
            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0 || ds.Tables[0].Columns.Count == 0)
            {
                return string.Empty;
            }
            // A DBNull first cell also yields an empty string, since DBNull.ToString returns one.
            return ds.Tables[0].Rows[0][0].ToString();
        }
        #endregion
    }
}
