/*
 * Wraps database access for the rest of the program: plain SQL and scalar calls are passed
 * straight to DBACCESS.DataAccess, and numbering queries are first built as SQL text by
 * SQLPUB.SQLGlobal and then run through the same access layer. A few methods call stored
 * procedures directly to get bill numbers, next ids and company parameters. Others turn a
 * DataTable description into IDbDataParameter objects, or turn DataRows into literal Insert,
 * Update and Delete statements. Those statements depend on the row state and on two column
 * ExtendedProperties keys, "ReadOnly" and "PrimaryKey". The class keeps no state of its own, and
 * ExecOPBeforeSelect reads its company id from OperateLogHelper.OperateLog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using ExManagement;

namespace LgcPUB
{
    /// <summary>
    /// Stateless, all-static helper: each call opens its work through DataAccess with the given
    /// connection string or transaction, so methods can be called in any order and from any client
    /// layer.
    /// </summary>
    public class LgcCommon
    {
        #region 基础服务
        /// <summary>
        /// 执行Sql语句返回DataTable
        /// </summary>
        /// <param name="connString">链接字符串</param>
        /// <param name="sql">SQL语句</param>
        /// <returns>返回DataTable</returns>
        public static DataTable ExecutQuery(string connString, string sql)
        {
            // The SQL text is run exactly as given; nothing here escapes or checks it, so callers
            // are responsible for any values embedded in the string.
            return DBACCESS.DataAccess.ExecDataTableQuery(connString, sql);
        }
        /// <summary>
        /// 执行Sql语句返回DataSet
        /// </summary>
        /// <param name="connString">链接字符串</param>
        /// <param name="sql">SQL语句</param>
        /// <returns>返回DataSet</returns>
        public static DataSet ExecutQueryForDS(string connString, string sql)
        {
            // A DataSet keeps every result set of a multi-statement batch, where the DataTable
            // overload exposes only one table.
            return DBACCESS.DataAccess.ExecDataSetQuery(connString, sql);
        }

        /// <summary>
        /// 执行Sql语句
        /// </summary>
        /// <param name="connString">链接字符串</param>
        /// <param name="sql">SQL语句</param>
        /// <returns>成功则返回0</returns>
        public static string ExecutSql(string connString, string sql)
        {
            // Whatever ExecuteNonQuery reports is dropped and a fixed "0" is returned, so the
            // affected row count is lost; if the call fails, the caller only learns of it through
            // the exception it raises.
            DBACCESS.DataAccess.ExecuteNonQuery(connString, sql);
            return "0";
        }

        /// <summary>
        /// 执行Sql语句(多条SQL)
        /// </summary>
        /// <param name="connString">链接字符串</param>
        /// <param name="sqlList">SQL语句列表(每一条Sql必须带;)</param>
        /// <returns></returns>
        public static string ExecutSql(string connString, IList<string> sqlList)
        {
            // Same fixed "0" contract as the single-statement overload; the whole list is handed
            // to DataAccess in one call.
            DBACCESS.DataAccess.ExecuteNonQuery(connString, sqlList);
            return "0";
        }

        /// <summary>
        /// 执行Sql语句
        /// </summary>
        /// <param name="trans">事务</param>
        /// <param name="sql">SQL语句</param>
        /// <returns>成功则返回0</returns>
        public static string ExecutSql(IDbTransaction trans, string sql)
        {
            // Runs on the caller's transaction, so commit or rollback stays with the caller and
            // this statement is only kept if that transaction commits.
            DBACCESS.DataAccess.TranExecuteNonQuery(trans, sql);
            return "0";
        }
       
        /// <summary>
        /// 执行链接语句返回Scalar
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="connString">链接字符串</param>
        /// <param name="sql">SQL语句</param>
        /// <returns></returns>
        public static T ExecuteScalar<T>(string connString, string sql)
        {
            // The first value of the result is converted to T by DataAccess, and this method adds
            // no checks of its own.
            return DBACCESS.DataAccess.ExecuteScalar<T>(connString, sql);
        }

        /// <summary>
        /// 执行链接语句返回Scalar
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="trans">事务</param>
        /// <param name="sql">SQL语句</param>
        /// <returns></returns>
        public static T ExecuteScalar<T>(IDbTransaction trans, string sql)
        {
            // Transaction overload: the query sees the caller's uncommitted changes made in the
            // same transaction.
            return DBACCESS.DataAccess.TranExecuteScalar<T>(trans, sql);
        }
        #endregion


        #region 取最大单据号相关方法
        /// <summary>
        /// 取最大单据号(适用于Winform客户端)
        /// </summary>
        /// <param name="connString">链接字符串</param>
        /// <param name="prefix">单据号前缀</param>
        /// <param name="datestr">单据号日期部分</param>
        /// <param name="userId">用户编号</param>
        /// <param name="tablename">表名称</param>
        /// <param name="fieldname">要进行编码的列名称</param>
        /// <returns>最大单据号</returns>
        public static string GetMaxBillNo(string connString, string prefix, string datestr, string userId, string tablename, string fieldname)
        {
            // SQLGlobal turns the five values into a query and this method runs it as a scalar, so
            // the result is the first column of the first row as a string.
            string sqlMaxID = SQLPUB.SQLGlobal.GetMaxBillNo(prefix, datestr, userId, tablename, fieldname);
            return DBACCESS.DataAccess.ExecuteScalar<string>(connString, sqlMaxID);
        }

        /// <summary>
        /// 取最大单据号(适用于后台服务端)
        /// </summary>
        /// <param name="connString">链接字符串</param>
        /// <param name="tableName">表名称</param>
        /// <param name="prefix">单据号前缀</param>
        /// <param name="userCode">用户编号</param>
        /// <param name="dateStr">日期</param>
        /// <param name="billNoNumLength">单据号中数字位数(例100001,则长度为6)</param>
        /// <returns></returns>
        public static string GetMaxBillNo(string connString, string tableName, string prefix, string userCode, string dateStr, int billNoNumLength)
        {
            // Trimming up front means the procedure parameters and the composed number below use
            // the same values; a null argument throws here, before any database call.
            tableName = tableName.Trim();
            prefix = prefix.Trim();
            userCode = userCode.Trim();
            dateStr = dateStr.Trim();

            // The declared sizes cap each input: 50 for the table name, 5 for the prefix, 1 for
            // the user code and 6 for the date text.
            IDbDataParameter[] paras = new IDbDataParameter[5];
            paras[0] = DBACCESS.DataAccess.CreateInParam<string>("@TableName", DbType.AnsiString, 50, tableName);
            paras[1] = DBACCESS.DataAccess.CreateInParam<string>("@Prefix", DbType.AnsiString, 5, prefix);
            paras[2] = DBACCESS.DataAccess.CreateInParam<string>("@UserCode", DbType.String, 1, userCode);
            paras[3] = DBACCESS.DataAccess.CreateInParam<string>("@DateStr", DbType.AnsiString, 6, dateStr);
            // @NUM is declared as DbType.Int16 even though it is created through the string
            // generic; its value comes back by name through RunProc's last argument.
            paras[4] = DBACCESS.DataAccess.CreateOutParam<string>("@NUM", DbType.Int16, 10);

            // RunProc returns the value of the output parameter named "@NUM" as a string.
            string num = DBACCESS.DataAccess.RunProc(connString, "spSys_GetBillNoNum", paras, "@NUM");
            // When the procedure leaves @NUM null or empty, numbering starts at "1".
            if (string.IsNullOrEmpty(num)) num = "1";
            string tmpStr = string.Format("{0}{1}{2}", prefix.Trim(), dateStr.Trim(), userCode.Trim());
            // Example: prefix "PO", dateStr "X1", userCode "A", num "7", billNoNumLength 4 gives
            // "POX1A-0007"; PadLeft never shortens, so num "12345" with length 4 stays "12345".
            return string.Format("{0}-{1}", tmpStr, num.PadLeft(billNoNumLength, '0'));
        }

        /// <summary>
        /// 取最大单据号(适用于Winform客户端)
        /// </summary>
        /// <param name="trans">事务</param>
        /// <param name="prefix">单据号前缀</param>
        /// <param name="datestr">单据号日期部分</param>
        /// <param name="userId">用户编号</param>
        /// <param name="tablename">表名称</param>
        /// <param name="fieldname">要进行编码的列名称</param>
        /// <returns>最大单据号</returns>
        public static string GetMaxBillNo(IDbTransaction trans, string prefix, string datestr, string userId, string tablename, string fieldname)
        {
            // Same SQL as the connection-string overload, but it runs inside the caller's
            // transaction, so it counts numbers that transaction has already inserted but not
            // committed.
            string sqlMaxID = SQLPUB.SQLGlobal.GetMaxBillNo(prefix, datestr, userId, tablename, fieldname);
            return DBACCESS.DataAccess.TranExecuteScalar<string>(trans, sqlMaxID);
        }

        /// <summary>
        /// 取最大单据号(适用于Web客户端)
        /// </summary>
        /// <param name="connString">链接字符串</param>
        /// <param name="prefix">单据号前缀</param>
        /// <param name="datestr">单据号日期部分</param>
        /// <param name="userId">用户编号</param>
        /// <param name="tablename">表名称</param>
        /// <param name="fieldname">要进行编码的列名称</param>
        /// <returns>[FieldName] 最大单据号</returns>
        public static DataTable GetMaxBillNo_Web(string connString, string prefix, string datestr, string userId, string tablename, string fieldname)
        {
            // Returns the full result table instead of a scalar, for Web callers that consume
            // DataTables.
            string sqlMaxID = SQLPUB.SQLGlobal.GetMaxBillNo(prefix, datestr, userId, tablename, fieldname);
            return DBACCESS.DataAccess.ExecDataTableQuery(connString, sqlMaxID);
        }

        /// <summary>
        /// 取指定公司最大单据号(适用于Winform客户端)
        /// </summary>
        /// <param name="companyID">公司编号</param>
        /// <param name="connString">链接字符串</param>
        /// <param name="prefix">单据号前缀</param>
        /// <param name="datestr">单据号日期部分</param>
        /// <param name="userId">用户编号</param>
        /// <param name="tablename">表名称</param>
        /// <param name="fieldname">要进行编码的列名称</param>
        /// <returns>最大单据号</returns>
        public static string GetMaxBillNoWithCompany(string companyID, string connString, string prefix, string datestr, string userId, string tablename, string fieldname)
        {
            // Same flow as GetMaxBillNo, except that SQLGlobal also gets companyID to scope the
            // query to one company.
            string sqlMaxID = SQLPUB.SQLGlobal.GetMaxBillNoWithCompany(companyID, prefix, datestr, userId, tablename, fieldname);
            return DBACCESS.DataAccess.ExecuteScalar<string>(connString, sqlMaxID);
        }

        /// <summary>
        /// 取指定公司最大单据号(适用于Winform客户端)
        /// </summary>
        /// <param name="companyID">公司编号</param>
        /// <param name="trans">事务</param>
        /// <param name="prefix">单据号前缀</param>
        /// <param name="datestr">单据号日期部分</param>
        /// <param name="userId">用户编号</param>
        /// <param name="tablename">表名称</param>
        /// <param name="fieldname">要进行编码的列名称</param>
        /// <returns>最大单据号</returns>
        public static string GetMaxBillNoWithCompany(string companyID, IDbTransaction trans, string prefix, string datestr, string userId, string tablename, string fieldname)
        {
            // Company-scoped lookup run on the caller's transaction.
            string sqlMaxID = SQLPUB.SQLGlobal.GetMaxBillNoWithCompany(companyID, prefix, datestr, userId, tablename, fieldname);
            return DBACCESS.DataAccess.TranExecuteScalar<string>(trans, sqlMaxID);
        }

        /// <summary>
        /// 取指定公司最大单据号(适用于Web客户端)
        /// </summary>
        /// <param name="companyID">公司编号</param>
        /// <param name="connString">链接字符串</param>
        /// <param name="prefix">单据号前缀</param>
        /// <param name="datestr">单据号日期部分</param>
        /// <param name="userId">用户编号</param>
        /// <param name="tablename">表名称</param>
        /// <param name="fieldname">要进行编码的列名称</param>
        /// <returns></returns>
        public static DataTable GetMaxBillNoWithCompany_Web(string companyID, string connString, string prefix, string datestr, string userId, string tablename, string fieldname)
        {
            // Company-scoped lookup that returns the whole result table for Web callers.
            string sqlMaxID = SQLPUB.SQLGlobal.GetMaxBillNoWithCompany(companyID, prefix, datestr, userId, tablename, fieldname);
            return DBACCESS.DataAccess.ExecDataTableQuery(connString, sqlMaxID);
        }

        /// <summary>
        /// 获取专用最大编码
        /// </summary>
        /// <param name="connString">链接字符串</param>
        /// <param name="tableName">表名</param>
        /// <param name="keyFieldName">要进行编码的列名称</param>
        /// <param name="digits">要求最大编码长度</param>
        /// <returns></returns>
        public static string GetMaxCode(string connString, string tableName, string keyFieldName, int digits)
        {
            // SQLGlobal builds the query from the table, column and digit count, and the first
            // cell of the result is returned as a string.
            string sqlMaxCode = SQLPUB.SQLGlobal.GetMaxCode(tableName, keyFieldName, digits);
            return DBACCESS.DataAccess.ExecuteScalar<string>(connString, sqlMaxCode);
        }

        /// <summary>
        /// 取最大编码
        /// </summary>
        /// <param name="connString">链接字符串</param>
        /// <param name="companyID">公司编号</param>
        /// <param name="objID">对象名</param>
        /// <param name="isUpdate">是否更新</param>
        /// <param name="digits">要求最大编码长度</param>
        /// <returns></returns>
        public static string GetMaxCode(string connString, string companyID, string objID, int isUpdate, int digits)
        {
            // Asks the SP_GETNEXTID procedure for the next id of objID in the given company, then
            // zero-pads it in C# to the requested width.
            IDbDataParameter[] param = new IDbDataParameter[4];
            param[0] = DBACCESS.DataAccess.CreateInParam<string>("@COMCODE", DbType.String, 20, companyID);
            param[1] = DBACCESS.DataAccess.CreateInParam<string>("@OBJID", DbType.String, 40, objID);
            // Any nonzero isUpdate becomes true, and only 0 becomes false.
            param[2] = DBACCESS.DataAccess.CreateInParam<bool>("@ISUPDATE", DbType.Boolean, 1, isUpdate != 0);
            // @ID is input-output: digits is sent as its input value, and the procedure's value is
            // read back from the same parameter.
            param[3] = DBACCESS.DataAccess.CreateInOutParam<int>("@ID", DbType.Int32, 15, digits);

            // RunProc returns the final value of @ID as a string.
            string id = DBACCESS.DataAccess.RunProc(connString, "SP_GETNEXTID", param, "@ID");

            // Convert.ToInt32 turns a null string into 0 and throws FormatException on non-numeric
            // text.
            int maxId = Convert.ToInt32(id);
            // Zero padding works by adding the id to 10^digits and cutting off the leading 1,
            // which yields exactly digits characters while maxId is below 10^digits.
            if (digits != 0)
            {
                // Example: digits 4 and maxId 37 give sum 10000, then 10037, and removing the
                // first character returns "0037".
                long sum = 1;
                for (int i = 0; i < digits; i++)
                {
                    sum = sum * 10;
                }

                sum += maxId;
                return sum.ToString().Remove(0, 1);
            }
            else
            {
                // With digits 0 there is no padding, so id 37 is returned as "37".
                return maxId.ToString();
            }
        }

        /// <summary>
        /// 取最大编码
        /// </summary>
        /// <param name="connString">链接字符串</param>
        /// <param name="tableName">表名</param>
        /// <param name="keyFieldName">要进行编码的列名称</param>
        /// <param name="digits">要求最大编码长度</param>
        /// <param name="whereList">条件语句</param>
        /// <returns></returns>
        public static string GetMaxCode(string connString, string tableName, string keyFieldName, int digits, string whereList)
        {
            // whereList is passed to SQLGlobal as the extra condition for the max-code query; its
            // text is used exactly as the caller supplies it.
            string sqlMaxCode = SQLPUB.SQLGlobal.GetMaxCode(tableName, keyFieldName, digits, whereList);
            return DBACCESS.DataAccess.ExecuteScalar<string>(connString, sqlMaxCode);
        }

        /// <summary>
        /// 取最大编码(适用于Web客户端)
        /// </summary>
        /// <param name="connString">链接字符串</param>
        /// <param name="tableName">表名</param>
        /// <param name="keyFieldName">要进行编码的列名称</param>
        /// <param name="digits">要求最大编码长度</param>
        /// <returns></returns>
        public static DataTable GetMaxCode_Web(string connString, string tableName, string keyFieldName, int digits)
        {
            // Same query as the string overload, but the whole result table is returned for Web
            // callers.
            string sqlMaxCode = SQLPUB.SQLGlobal.GetMaxCode(tableName, keyFieldName, digits);
            return DBACCESS.DataAccess.ExecDataTableQuery(connString, sqlMaxCode);
        }

        /// <summary>
        /// 取最大编码(适用于Web客户端)
        /// </summary>
        /// <param name="connString">链接字符串</param>
        /// <param name="companyID">公司编号</param>
        /// <param name="objID">对象名</param>
        /// <param name="isUpdate">是否更新</param>
        /// <param name="digits">要求最大编码长度</param>
        /// <returns></returns>
        public static DataTable GetMaxCode_Web(string connString, string companyID, string objID, int isUpdate, int digits)
        {
            // Reuses the stored-procedure overload and wraps its string in a one-row table with a
            // single "Code" column, so Web callers get a table shape here too.
            string maxCode = LgcCommon.GetMaxCode(connString, companyID, objID, isUpdate, digits);
            DataTable dt = new DataTable();
            dt.Columns.Add(new DataColumn("Code"));
            DataRow dr = dt.NewRow();
            dr["Code"] = maxCode;
            dt.Rows.Add(dr);
            return dt;
        }

        /// <summary>
        /// 取最大编码(适用于Web客户端)
        /// </summary>
        /// <param name="connString">链接字符串</param>
        /// <param name="tableName">表名</param>
        /// <param name="keyFieldName">要进行编码的列名称</param>
        /// <param name="digits">要求最大编码长度</param>
        /// <param name="whereList">条件语句</param>
        /// <returns></returns>
        public static DataTable GetMaxCode_Web(string connString, string tableName, string keyFieldName, int digits, string whereList)
        {
            // Filtered max-code query returned as a table.
            string sqlMaxCode = SQLPUB.SQLGlobal.GetMaxCode(tableName, keyFieldName, digits, whereList);
            return DBACCESS.DataAccess.ExecDataTableQuery(connString, sqlMaxCode);
        }

        /// <summary>
        /// 获取当前公司指定表的最大编码
        /// </summary>
        /// <param name="connString">链接字符串</param>
        /// <param name="companyID">公司编号</param>
        /// <param name="tableName">表名</param>
        /// <param name="keyFieldName">最大编码列名</param>
        /// <param name="digits">要求最大编码长度</param>
        /// <returns></returns>
        public static string GetMaxCodeByCompany(string connString, string companyID, string tableName, string keyFieldName, int digits)
        {
            // SQLGlobal adds companyID to the max-code query, and the first cell of the result is
            // returned as a string.
            string sqlMaxCode = SQLPUB.SQLGlobal.GetMaxCodeByCompany(companyID, tableName, keyFieldName, digits);
            return DBACCESS.DataAccess.ExecuteScalar<string>(connString, sqlMaxCode);
        }

        /// <summary>
        /// 获取当前公司指定表的最大编码(适用于Web客户端)
        /// </summary>
        /// <param name="connString">链接字符串</param>
        /// <param name="companyID">公司编号</param>
        /// <param name="tableName">表名</param>
        /// <param name="keyFieldName">最大编码列名</param>
        /// <param name="digits">要求最大编码长度</param>
        /// <returns></returns>
        public static DataTable GetMaxCodeByCompany_Web(string connString, string companyID, string tableName, string keyFieldName, int digits)
        {
            // Company-scoped max-code query returned as a table for Web callers.
            string sqlMaxCode = SQLPUB.SQLGlobal.GetMaxCodeByCompany(companyID, tableName, keyFieldName, digits);
            return DBACCESS.DataAccess.ExecDataTableQuery(connString, sqlMaxCode);
        }
        #endregion


        /// <summary>
        /// 获取数据连接服务器列表
        /// </summary>
        /// <param name="connString">链接字符串</param>
        /// <returns>[DisplayText,ServerName]</returns>
        public static Dictionary<String, String> GetDataSource(string connString)
        {
            // Passed straight through to DataAccess; the dictionary's contents come entirely from
            // that call.
            return DBACCESS.DataAccess.GetDataSource(connString);
        }

        /// <summary>
        /// 获取Sql Server服务器时间
        /// </summary>
        /// <param name="connString">链接字符串</param>
        /// <param name="flag">标记0-代表返回日期,1-代表返回时间,2或其他-全部返回</param>
        /// <returns>按指定标记返回时间字符串</returns>
        public static string GetServerDateTime(string connString, string flag)
        {
            // CONVERT with style 20 makes SQL Server return its clock as "yyyy-mm-dd hh:mi:ss"
            // text, which DateTime.Parse can read below; the local clock is used only when that
            // text is null or empty.
            string serTime = DBACCESS.DataAccess.ExecuteScalar<string>(connString, " Select CONVERT(varchar(100), GETDATE(), 20) as date1 ");
            string strSerTime = "";
            switch (flag)
            {
                // Flag "0" gives the date part in the current culture's short date format.
                case "0":
                    strSerTime = DateTime.Now.ToShortDateString();
                    if (!string.IsNullOrEmpty(serTime)) strSerTime = DateTime.Parse(serTime).ToShortDateString();
                    break;
                case "1":
                    // Flag "1" gives a 24-hour "HH:mm:ss" time, which does not depend on culture
                    // settings.
                    strSerTime = DateTime.Now.ToString("HH:mm:ss");
                    if (!string.IsNullOrEmpty(serTime)) strSerTime = DateTime.Parse(serTime).ToString("HH:mm:ss");
                    break;
                // Any flag other than "0" or "1", null included, returns the server text
                // unchanged, while the fallback DateTime.Now.ToString() uses the current culture,
                // so the two formats can differ.
                case "2":
                default:
                    strSerTime = DateTime.Now.ToString();
                    if (!string.IsNullOrEmpty(serTime)) strSerTime = serTime;
                    break;
            }
            return strSerTime;
        }

        /// <summary>
        /// 获取Sql Server服务器时间
        /// </summary>
        /// <param name="trans">事务</param>
        /// <param name="flag">标记0-代表返回日期,1-代表返回时间,2或其他-全部返回</param>
        /// <returns>按指定标记返回时间字符串</returns>
        public static string GetServerDateTime(IDbTransaction trans, string flag)
        {
            // Same server-clock query, run on the caller's transaction.
            string serTime = DBACCESS.DataAccess.TranExecuteScalar<string>(trans, " Select CONVERT(varchar(100), GETDATE(), 20) as date1 ");
            string strSerTime = "";
            switch (flag)
            {
                case "0":
                    strSerTime = DateTime.Now.ToShortDateString();
                    if (!string.IsNullOrEmpty(serTime)) strSerTime = DateTime.Parse(serTime).ToShortDateString();
                    break;
                case "1":
                    // Unlike the connection-string overload, flag "1" here uses ToShortTimeString,
                    // which follows the current culture and may leave out seconds.
                    strSerTime = DateTime.Now.ToShortTimeString();
                    if (!string.IsNullOrEmpty(serTime)) strSerTime = DateTime.Parse(serTime).ToShortTimeString();
                    break;
                case "2":
                default:
                    strSerTime = DateTime.Now.ToString();
                    if (!string.IsNullOrEmpty(serTime)) strSerTime = serTime;
                    break;
            }
            return strSerTime;
        }

        /// <summary>
        /// 判断表中是否存在相关条件的记录,
        /// </summary>
        /// <param name="connString">链接字符串</param>
        /// <param name="tablename">表的名称,</param>
        /// <param name="logicCondition">相关条件</param>
        /// <returns>记录数大于0时返回True否则返回False</returns>
        public static bool LogicCalculate(string connString, string tablename, string logicCondition)
        {
            // The result is true only when the count query from SQLGlobal returns a number greater
            // than 0; zero gives false.
            bool returnValue = false;

            // tablename and logicCondition go to SQLGlobal, which builds the count query;
            // DataAccess converts the scalar result to int.
            int intCount = DBACCESS.DataAccess.ExecuteScalar<int>(connString, SQLPUB.SQLGlobal.LogicCalculate(tablename, logicCondition));
                if (intCount > 0)
                    returnValue = true;
        

            return returnValue;
        }


        #region 公司参数配置相法法
        /// <summary>
        /// 获取公司参数配置
        /// </summary>
        /// <param name="connString">链接字符串</param>
        /// <param name="companyID">公司编号</param>
        /// <param name="sysParaCode">参数编码</param>
        /// <returns>参数编码</returns>
        public static string GetParameter(string connString, string companyID, string sysParaCode)
        {
            // spSys_GetParameter returns two output values for a company parameter code; the input
            // sizes are 0 and each output is declared with room for 60 characters.
            IDbDataParameter[] param = new IDbDataParameter[4];
            param[0] = DBACCESS.DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 0, companyID);
            param[1] = DBACCESS.DataAccess.CreateInParam<string>("@SysParaCode", DbType.String, 0, sysParaCode);
            param[2] = DBACCESS.DataAccess.CreateOutParam<string>("@SysParaValue", DbType.String, 60);
            param[3] = DBACCESS.DataAccess.CreateOutParam<string>("@ShowValue", DbType.String, 60);
            // This RunProc overload takes an array of output names and returns their values in the
            // same order.
            string[] paramOut = DBACCESS.DataAccess.RunProc(connString, "spSys_GetParameter", param, new string[] { "@SysParaValue", "@ShowValue" });

            // Index 0 is @SysParaValue, which is trimmed and returned; @ShowValue is fetched but
            // not returned. A null first value would throw on ToString.
            return paramOut[0].ToString().Trim();
        }
        #endregion


        #region 创建数据参数相法法
        /// <summary>
        /// 创建数据参数表
        /// </summary>
        /// <param name="dtParameter">参数表</param>
        /// <returns>数据参数表</returns>
        public static IDbDataParameter[] CreateParam(DataTable dtParameter)
        {
            // Builds one parameter per row, in row order, from the columns ParameterName,
            // ParameterType, ParameterValue and ParameterDirection; if any of these columns is
            // missing, the row indexer throws.
            string paramName;
            string parameterType;
            string paramValue;
            string parameterDirection;
            IDbDataParameter[] paramsList = new IDbDataParameter[dtParameter.Rows.Count];

            for (int i = 0; i < dtParameter.Rows.Count; i++)
            {
                // All four cells are converted to text and trimmed; type and direction must then
                // match the lowercase words that GetDbType and GetParameterDirection compare
                // against.
                paramName = dtParameter.Rows[i]["ParameterName"].ToString().Trim();
                parameterType = dtParameter.Rows[i]["ParameterType"].ToString().Trim();
                paramValue = dtParameter.Rows[i]["ParameterValue"].ToString().Trim();
                parameterDirection = dtParameter.Rows[i]["ParameterDirection"].ToString().Trim();
                // Example row ("@Qty", "int", "5", "input") becomes an Int32 input parameter with
                // value 5. Size is always 0 here, so output parameters built from a table get no
                // declared size.
                paramsList[i] = LgcCommon.CreateParam(paramName, LgcCommon.GetDbType(parameterType), LgcCommon.GetParameterDirection(parameterDirection), paramValue, 0);
            }
            return paramsList;
        }
        /// <summary>
        /// 创建数据参数
        /// </summary>
        /// <param name="paramName">参数名称</param>
        /// <param name="dbType">数据类型</param>
        /// <param name="direct">参数方向</param>
        /// <param name="value">参数值</param>
        /// <param name="Size"></param>
        /// <returns>数据参数</returns>
        public static IDbDataParameter CreateParam(string paramName, DbType dbType, ParameterDirection direct, object value, int Size)
        {
            // param stays null for any DbType other than the seven handled below, and the caller
            // then receives null.
            IDbDataParameter param = null;

            // Any direction other than Input, including InputOutput and ReturnValue, goes to
            // CreateOutParam, so value is ignored for them.
            if (dbType == DbType.String)
                if (direct == ParameterDirection.Input)
                    param = DBACCESS.DataAccess.CreateInParam<string>(paramName, dbType, 0, value.ToString());
                else
                    param = DBACCESS.DataAccess.CreateOutParam<string>(paramName, dbType, Size);

            // Input values are parsed from value.ToString(), so a null value throws
            // NullReferenceException and unparseable text throws FormatException.
            if (dbType == DbType.Int16)
                if (direct == ParameterDirection.Input)
                    param = DBACCESS.DataAccess.CreateInParam<Int16>(paramName, dbType, 0, Int16.Parse(value.ToString()));
                else
                    param = DBACCESS.DataAccess.CreateOutParam<Int16>(paramName, dbType, Size);

            if (dbType == DbType.Int32)
                if (direct == ParameterDirection.Input)
                    param = DBACCESS.DataAccess.CreateInParam<int>(paramName, dbType, 0, int.Parse(value.ToString()));
                else
                    param = DBACCESS.DataAccess.CreateOutParam<int>(paramName, dbType, Size);

            // double.Parse and decimal.Parse use the current culture, so the decimal separator in
            // the text must match it.
            if (dbType == DbType.Double)
                if (direct == ParameterDirection.Input)
                    param = DBACCESS.DataAccess.CreateInParam<double>(paramName, dbType, 0, double.Parse(value.ToString()));
                else
                    param = DBACCESS.DataAccess.CreateOutParam<double>(paramName, dbType, Size);

            if (dbType == DbType.Decimal)
                if (direct == ParameterDirection.Input)
                    param = DBACCESS.DataAccess.CreateInParam<decimal>(paramName, dbType, 0, decimal.Parse(value.ToString()));
                else
                    param = DBACCESS.DataAccess.CreateOutParam<decimal>(paramName, dbType, Size);

            // bool.Parse only accepts "True" or "False" in any letter case, so a value of "1" or
            // "0" throws FormatException.
            if (dbType == DbType.Boolean)
                if (direct == ParameterDirection.Input)
                    param = DBACCESS.DataAccess.CreateInParam<bool>(paramName, dbType, 0, bool.Parse(value.ToString()));
                else
                    param = DBACCESS.DataAccess.CreateOutParam<bool>(paramName, dbType, Size);

            // DateTime.Parse reads the text in the current culture's date format.
            if (dbType == DbType.DateTime)
                if (direct == ParameterDirection.Input)
                    param = DBACCESS.DataAccess.CreateInParam<DateTime>(paramName, dbType, 0, DateTime.Parse(value.ToString()));
                else
                    param = DBACCESS.DataAccess.CreateOutParam<DateTime>(paramName, dbType, Size);

            return param;
        }
        #endregion


        #region 转换基础数据
        /// <summary>
        /// 获得数据类型
        /// </summary>
        /// <param name="parameterType">数据字符</param>
        /// <returns>数据类型</returns>
        public static DbType GetDbType(string parameterType)
        {
            // Only exact lowercase words match; unknown text, different letter case or null all
            // fall back to DbType.String.
            DbType dbType = DbType.String;
            if (parameterType == "string")
                dbType = DbType.String;
            else if (parameterType == "int16")//short int
                dbType = DbType.Int16;
            else if (parameterType == "int")//int int32
                dbType = DbType.Int32;
            else if (parameterType == "double")
                dbType = DbType.Double;
            else if (parameterType == "decimal")
                dbType = DbType.Decimal;
            else if (parameterType == "bit")
                dbType = DbType.Boolean;
            else if (parameterType == "datetime")
                dbType = DbType.DateTime;

            return dbType;
        }
        /// <summary>
        /// 获得数据方向
        /// </summary>
        /// <param name="parameterDirection">数据方问</param>
        /// <returns>数据方向</returns>
        public static ParameterDirection GetParameterDirection(string parameterDirection)
        {
            // Only exact lowercase words match, and anything else, null included, falls back to
            // Input.
            ParameterDirection direction = ParameterDirection.Input;
            if (parameterDirection == "input")
                direction = ParameterDirection.Input;
            else if (parameterDirection == "output")
                direction = ParameterDirection.Output;
            else if (parameterDirection == "inputoutput")
                direction = ParameterDirection.InputOutput;
            else if (parameterDirection == "returnvalue")
                direction = ParameterDirection.ReturnValue;

            return direction;
        }
        #endregion


        #region 动态构造Sql语句
        /// <summary>
        /// 构造全部Insert语句
        /// </summary>
        /// <param name="tableName">表名称</param>
        /// <param name="dtData">数据表</param>
        /// <returns>Sql语句列表</returns>
        public static List<string> GetAllRowSaveSql(string tableName, DataTable dtData)
        {
            // Every row except Deleted and Detached ones gets an Insert, whether or not it
            // changed, so the list covers the whole table.
            List<string> sqlList = new List<string>();
            foreach (DataRow drData in dtData.Rows)
            {
                switch (drData.RowState)
                {
                    case DataRowState.Modified:
                    case DataRowState.Added:
                    case DataRowState.Unchanged:
                        sqlList.Add(CreateInsertSql(tableName, drData, dtData.Columns));
                        break;
                    default:
                        break;
                }
            }
            return sqlList;
        }

        /// <summary>
        /// 构造全部Delete语句
        /// </summary>
        /// <param name="tableName">表名称</param>
        /// <param name="dtData">数据表</param>
        /// <returns>Sql语句列表</returns>
        public static List<string> GetAllRowDeleteSql(string tableName, DataTable dtData)
        {
            // Each non-deleted row becomes a Delete keyed on its PrimaryKey columns; rows already
            // marked Deleted are skipped.
            List<string> sqlList = new List<string>();
            foreach (DataRow drData in dtData.Rows)
            {
                switch (drData.RowState)
                {
                    case DataRowState.Modified:
                    case DataRowState.Added:
                    case DataRowState.Unchanged:
                        sqlList.Add(CreateDeleteSql(tableName, drData, dtData.Columns));
                        break;
                    default:
                        break;
                }
            }
            return sqlList;
        }

        /// <summary>
        /// 构造全部Update语句
        /// </summary>
        /// <param name="tableName">表名称</param>
        /// <param name="dtData">数据表</param>
        /// <returns>Sql语句列表</returns>
        public static List<string> GetAllRowUpdateSql(string tableName, DataTable dtData)
        {
            // Each non-deleted row becomes an Update. For Added and Unchanged rows every writable
            // column is set, and for Modified rows only the changed columns are set.
            List<string> sqlList = new List<string>();
            foreach (DataRow drData in dtData.Rows)
            {
                switch (drData.RowState)
                {
                    case DataRowState.Modified:
                    case DataRowState.Added:
                    case DataRowState.Unchanged:
                        sqlList.Add(CreateUpdateSql(tableName, drData, dtData.Columns));
                        break;
                    default:
                        break;
                }
            }
            return sqlList;
        }
        /// <summary>
        /// 获得新增或修改语句 仅更新修改的行
        /// </summary>
        /// <param name="tableName">表名称</param>
        /// <param name="dtData">数据表</param>
        /// <returns>Sql语句列表</returns>
        public static List<string> GetSaveSql(string tableName, DataTable dtData)
        {
           // Only rows with pending changes produce SQL, so this has to be called before
           // AcceptChanges, which clears the row states it depends on.
           return CreateSql(tableName, dtData);
        }
        /// <summary>
        /// 构建Sql
        /// </summary>
        /// <param name="tableName">表名称</param>
        /// <param name="dtData">数据表</param>
        /// <returns>Sql语句列表</returns>
        private static List<string> CreateSql(string tableName, DataTable dtData)
        {
            List<string> sqlList = new List<string>();
            // GetChanges returns null when nothing has changed, and an empty list is returned
            // then. Column metadata below is read from dtData.Columns, because the
            // ExtendedProperties flags belong to the original table.
            DataTable dt = dtData.GetChanges();
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    switch (dr.RowState)
                    {
                        case DataRowState.Added:
                            sqlList.Add(CreateInsertSql(tableName, dr, dtData.Columns));
                            break;
                        case DataRowState.Modified:
                            // Modified rows become an Update limited to the columns whose current
                            // value differs from the original.
                            sqlList.Add(CreateUpdateSql(tableName, dr, dtData.Columns));
                            break;
                        case DataRowState.Deleted:
                            // Deleted rows no longer have a current version, so CreateDeleteSql
                            // reads their key values from the original version.
                            sqlList.Add(CreateDeleteSql(tableName, dr, dtData.Columns));
                            break;
                    }
                }
            }
            return sqlList;
        }
        /// <summary>
        /// 创建Update语句
        /// </summary>
        /// <param name="tableName">表名称</param>
        /// <param name="drData">数据行</param>
        /// <param name="dcColumnInfos">字段信息</param>
        /// <returns>Sql语句</returns>
        private static string CreateUpdateSql(string tableName, DataRow drData, DataColumnCollection dcColumnInfos)
        {
            // A column is skipped when it has a "ReadOnly" or "PrimaryKey" ExtendedProperties key,
            // whatever that key's value. For a Modified row the column is also skipped when its
            // original value Equals its current one; for any other state all remaining columns are
            // written.
            StringBuilder sql = new StringBuilder();
            foreach (DataColumn item in dcColumnInfos)
            {
                if (!item.ExtendedProperties.ContainsKey("ReadOnly") && !item.ExtendedProperties.ContainsKey("PrimaryKey"))
                {
                    if(drData.RowState != DataRowState.Modified || !drData[item.ColumnName,DataRowVersion.Original].Equals(drData[item.ColumnName]))
                    {
                        // The first column written starts the " Update table Set" text, and every
                        // later column is appended after a comma.
                        if (sql.Length <= 0)
                        {
                            // A DateTime column whose value prints as empty, which includes
                            // DBNull, is set to NULL. Other types are quoted with apostrophes
                            // doubled, so DBNull there becomes ''.
                            if (item.DataType == typeof(DateTime) && drData[item.ColumnName].ToString().Trim() == string.Empty)
                                sql.Append(" Update " + tableName + " Set " + item.ColumnName + " = NULL ");
                            else
                                sql.Append(" Update " + tableName + " Set " + item.ColumnName + " = '" + drData[item.ColumnName].ToString().Replace("'", "''") + "'");
                        }
                        else
                        {
                            if (item.DataType == typeof(DateTime) && drData[item.ColumnName].ToString().Trim() == string.Empty)
                                sql.Append(" , " + item.ColumnName + " = NULL ");
                            else
                                sql.Append(" , " + item.ColumnName + " = '" + drData[item.ColumnName].ToString().Replace("'", "''") + "'");
                        }
                    }
                }
            }
            // With no columns to set, an empty string is returned, not a statement. "Where 1 = 1"
            // lets each key column join with " And"; if no column is marked PrimaryKey, the
            // condition stays 1 = 1.
            if (sql.Length > 0)
            {
                sql.Append("  Where 1 = 1 ");
                // Key values come from the row's current version and are quoted with apostrophes
                // doubled.
                dcColumnInfos.Cast<DataColumn>().Where(item => item.ExtendedProperties.ContainsKey("PrimaryKey")).
                  ToList().ForEach(item => sql.Append(" And " + item.ColumnName + " = '" + drData[item.ColumnName].ToString().Replace("'", "''") + "'"));
            }
            // Booleans print as 'True' or 'False', and these are rewritten to '1' and '0'
            // throughout the statement; for example Set Active = 'True' becomes Set Active = '1'.
            // Any text value equal to True or False is rewritten the same way.
            return sql.ToString().Replace("'True'", "'1'").Replace("'False'", "'0'");
        }
        /// <summary>
        /// 创建Insert语句
        /// </summary>
        /// <param name="tableName">表名称</param>
        /// <param name="drData">数据行</param>
        /// <param name="dcColumnInfos">字段信息</param>
        /// <returns>Sql语句</returns>
        private static string CreateInsertSql(string tableName, DataRow drData, DataColumnCollection dcColumnInfos)
        {
            // Every column without a "ReadOnly" key is inserted, primary key columns included, and
            // values are taken from the row's current version.
            StringBuilder sql = new StringBuilder();
            sql.Append("Insert Into " + tableName + " (");

            string columnName = string.Empty;
            string column = string.Empty;
            foreach (DataColumn item in dcColumnInfos)
            {
                if (!item.ExtendedProperties.ContainsKey("ReadOnly"))
                {
                    columnName += "," + item.ColumnName;

                    // Only DateTime and double columns turn an empty value, including DBNull, into
                    // NULL; continue skips the quoted value for that column.
                    if (item.DataType == typeof(DateTime) || item.DataType == typeof(double))
                    {
                        if (drData[item.ColumnName].ToString().Trim() == string.Empty)
                        {
                            column += ",NULL";
                            continue;
                        }
                    }
                    // Apostrophes in values are replaced by the character ’ rather than doubled as
                    // in the Update and Delete builders, so the stored text differs from the row's
                    // text.
                    column += ",'" + drData[item.ColumnName].ToString().Replace("'", "’") + "'";
                }
            }
            // Substring(1) drops the leading comma; if every column is ReadOnly both strings are
            // empty and Substring(1) throws ArgumentOutOfRangeException.
            columnName = columnName.Substring(1);
            // The True/False rewrite is applied to the value list only, so column names are left
            // alone.
            column = column.Substring(1).Replace("'True'", "'1'").Replace("'False'", "'0'");

            // Example: columns Id, Name, Active with values 1, O'Neil, true give "Insert Into T
            // (Id,Name,Active ) Values ('1','O’Neil','1')".
            sql.Append(columnName + " ) Values (" + column + ")");
            return sql.ToString();
        }
        /// <summary>
        /// 创建Delete语句
        /// </summary>
        /// <param name="tableName">表名称</param>
        /// <param name="drData">数据行</param>
        /// <param name="dcColumnInfos">字段信息</param>
        /// <returns>Sql语句</returns>
        private static string CreateDeleteSql(string tableName, DataRow drData, DataColumnCollection dcColumnInfos)
        {
            // Builds a Delete whose WHERE clause matches every column marked "PrimaryKey", with
            // apostrophes doubled in the values.
            StringBuilder sql = new StringBuilder();
            sql.Append("Delete From " + tableName);
            string where = string.Empty;
            // The original version is used when the row has one, which Deleted, Modified and
            // Unchanged rows do; Added rows have none, so their current values are used.
            DataRowVersion version = drData.HasVersion(DataRowVersion.Original) ? DataRowVersion.Original : DataRowVersion.Current;
            foreach (DataColumn item in dcColumnInfos)
            {
                if (item.ExtendedProperties.ContainsKey("PrimaryKey"))
                {
                    // The first key column opens the " Where" clause and later ones are joined
                    // with " And".
                    if (where == string.Empty)
                        where = " Where " + item.ColumnName + "='" + drData[item.ColumnName, version].ToString().Replace("'", "''") + "' ";
                    else
                        where += " And " + item.ColumnName + "='" + drData[item.ColumnName, version].ToString().Replace("'", "''") + "' ";
                }
            }
            // If no column is marked PrimaryKey, where stays empty and the statement has no
            // condition.
            sql.Append(where);
            return sql.ToString();
        }
        #endregion


        #region 双流系统校验
        /// <summary>
        /// 校验当前Key是否有效
        /// </summary>
        /// <param name="connString">链接字符串</param>
        /// <param name="companyID">公司编号</param>
        /// <param name="account">账号</param>
        /// <param name="appKey">秘钥</param>
        /// <param name="versoinNo">版本号</param>
        /// <returns></returns>
        public static bool ValidationAppKey(string connString, string companyID, string account, string appKey, string versoinNo)
        {
            // Counts active rows, meaning AllowUsed = 1, that match all four values; the values
            // are bound as parameters instead of being placed in the SQL text.
            string sql = " Select Count(1) From WS_Bas_AppKey Where CompanyID = @CompanyID And Account = @Account And AppKey = @AppKey And VersoinNo = @VersoinNo And AllowUsed = 1 ";
            IDbDataParameter[] param = new IDbDataParameter[4];
            param[0] = DBACCESS.DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 0, companyID);
            param[1] = DBACCESS.DataAccess.CreateInParam<string>("@Account", DbType.String, 0, account);
            param[2] = DBACCESS.DataAccess.CreateInParam<string>("@AppKey", DbType.String, 0, appKey);
            param[3] = DBACCESS.DataAccess.CreateInParam<string>("@VersoinNo", DbType.String, 0, versoinNo);
            // This ExecuteScalar overload takes the parameter array, and the count is returned as
            // an int.
            int count = DBACCESS.DataAccess.ExecuteScalar<int>(connString, sql, param);
            // One or more matching rows means the key is valid; zero means it is not.
            if (count > 0) return true;
            return false;
        }
        #endregion

        /// <summary>
        /// 获取产品和部件数据(Winform)
        /// </summary>
        /// <param name="connString">链接字符串</param>
        /// <param name="companyID">公司编号</param>
        /// <param name="year">年份</param>
        /// <param name="seasonName">季节名称</param>
        /// <param name="lang">语种:CN,EN,JP等</param>
        /// <returns>[0](取产品即部件)</returns>
        public static DataSet GetProductInfo(string connString, string companyID, int year, string seasonName, string lang = "CN")
        {
            // Calls spBas_GetMaterial with a company, year, season and language; @UserID is always
            // the fixed value "TX", and lang defaults to "CN".
            IDbDataParameter[] param = new IDbDataParameter[5];
            param[0] = DBACCESS.DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 0, companyID);
            // year is passed through the int generic but declared as DbType.Int16.
            param[1] = DBACCESS.DataAccess.CreateInParam<int>("@YearNo", DbType.Int16, 0, year);
            param[2] = DBACCESS.DataAccess.CreateInParam<string>("@SeasonName", DbType.String, 0, seasonName);
            param[3] = DBACCESS.DataAccess.CreateInParam<string>("@UserID", DbType.String, 0, "TX");
            param[4] = DBACCESS.DataAccess.CreateInParam<string>("@Lang", DbType.String, 0, lang);
            // This RunProc overload takes the procedure name last and returns the procedure's
            // result sets as a DataSet.
            return DBACCESS.DataAccess.RunProc(connString,param, "spBas_GetMaterial");
        }

        /// <summary>
        /// 执行OPBeforeSelect语句
        /// </summary>
        /// <param name="connString">链接字符串</param>
        /// <param name="companyID">公司编号</param>
        /// <param name="procName">过程名</param>
        /// <param name="sqlList">待达式列表</param>
        public static void ExecOPBeforeSelect(string connString, string companyID, string procName, IList<string> sqlList)
        {
            // The expressions are joined with no separator, so each item must carry its own
            // spacing and connectors; a null list gives an empty @WhereScript.
            StringBuilder sql = new StringBuilder();
            if (sqlList != null)
            {
                foreach (string item in sqlList)
                {
                    sql.Append(item);
                }
            }
            IDbDataParameter[] param = new IDbDataParameter[2];
            // @CompanyID is filled from OperateLogHelper.OperateLog.CompanyID, so that shared
            // value must be set before this method is called.
            param[0] = DBACCESS.DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 20, OperateLogHelper.OperateLog.CompanyID);
            param[1] = DBACCESS.DataAccess.CreateInParam<string>("@WhereScript", DbType.String, 0, sql.ToString());
            // procName is called by name with these two parameters, and any result it returns is
            // discarded.
            DBACCESS.DataAccess.RunProc(connString, param, procName);
        }

        /// <summary>
        /// 设定字段过滤器
        /// </summary>
        /// <returns></returns>
        public static string CustomSetFieldFilter()
        {
            // Builds a filter text from three StringHelper field-name constants, in the form "A =
            // '1' Or B = '1' Or C Is Not Null"; a row passes when either flag is '1' or the third
            // field has a value.
            return string.Format("{0} = '1' Or {1} = '1' Or {2} Is Not Null", StringHelper.ShowFlag_FieldName_Const, StringHelper.AllowUserModify_FieldName_Const, StringHelper.AllowNullOrEmpty_FieldName_Const);
        }
    }
}
