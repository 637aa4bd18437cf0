/*
 * Base for the logic layer: it loads the connection string from the first add element of
 * Other.config and reads settings from the application configuration. Each value is cached in a
 * static field on first use. Every query and procedure call goes to DataAccess with that
 * connection string. SysLang chains these steps: it takes the code from SysLangCode and queries
 * Sys_LanInfo through ExecuteQuery, which itself reads ConnString. The isNull overloads define
 * what counts as empty, and GetFirst builds on them.
 */
using DBACCESS;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Xml;
using Utility;

namespace LgcsFAI
{
    /// <summary>
    /// 逻辑层基类
    /// </summary>
    public class LgcBase
    {
        /// <summary>
        /// -1 marks the language as not yet loaded, and any negative value makes SysLang run its
        /// query again.
        /// </summary>
        static int sysLang = -1;

        /// <summary>
        /// 获取连接字符串
        /// </summary>
        private static string connString;

        /// <summary>
        /// 连接字符串
        /// </summary>
        public static string ConnString
        {
            get
            {
                // A blank or whitespace-only value counts as unset, so an empty connectionString
                // attribute makes every access reload the file.
                if (isNull(connString))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(AppDomain.CurrentDomain.BaseDirectory + "/Other.config");
                    XmlElement root = xmlDoc.DocumentElement;
                    // Only the first add element anywhere under the root is used. With none,
                    // node[0] is null, the cast keeps null, and GetAttribute throws
                    // NullReferenceException.
                    XmlNodeList node = root.GetElementsByTagName("add");
                    XmlElement el = (XmlElement)node[0];
                    // A missing connectionString attribute gives an empty string, which is cached
                    // as blank and read again next time.
                    connString = el.GetAttribute("connectionString");
                }

                return connString;
            }
        }

        private static string sysLangCode;
        /// <summary>
        /// 系统语言代码
        /// </summary>
        public static string SysLangCode
        {
            get
            {
                // A missing or blank SysLang setting is looked up again on every access, because
                // only a non-blank value stays cached.
                if (isNull(sysLangCode))
                {
                    sysLangCode = ConfigurationManager.AppSettings["SysLang"];
                }
                return sysLangCode;
            }
        }
        /// <summary>
        /// 系统语言
        /// </summary>
        public static int SysLang
        {
            get
            {
                if (sysLang < 0)//未初始化
                {
                    string sql = "Select * From Sys_LanInfo where LanCode = @LanCode";
                    // Appending "" turns a null language code into an empty string, so the
                    // parameter never carries null.
                    IDbDataParameter[] dbParameters = { GetDBParamString("@LanCode", 0, SysLangCode + "") };
                    DataTable dt = ExecuteQuery(sql, dbParameters);
                    // GetFirst takes the first column of Select *, so the number depends on the
                    // column order of Sys_LanInfo. When no row matches, GetFirst returns null.
                    sysLang = Util.ToInt(GetFirst(dt));
                }
                return sysLang;
            }
        }

        private static int _DecimalPlaces = -1;
        /// <summary>
        /// 小数位数
        /// </summary>
        public static int DecimalPlaces
        {
            get
            {
                if (_DecimalPlaces < 0)//未初始化
                {
                    // A negative stored value leaves the field looking unloaded, so the setting is
                    // read again on the next access.
                    _DecimalPlaces = Util.ToInt(ConfigurationManager.AppSettings["DecimalPlaces"]);
                }
                return _DecimalPlaces;
            }
        }





        /// <summary>
        /// 获取web.config中配置的app值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetAppSetting(string key)
        {
            // AppSettings gives null for a key that is not configured.
            return ConfigurationManager.AppSettings[key];
        }

        /// <summary>
        /// 执行补数据执行语句
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <returns></returns>
        public static int ExecuteNonQuery(string sql)
        {
            return DataAccess.ExecuteNonQuery(ConnString, sql);
        }
        /// <summary>
        /// 执行补数据执行语句
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <param name="dbParameters">参数</param>
        /// <returns></returns>
        public static int ExecuteNonQuery(string sql, IDbDataParameter[] dbParameters)
        {
            return DataAccess.ExecuteNonQuery(ConnString, sql, dbParameters);
        }


        /// <summary>
        /// 执行查询语句
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <returns></returns>
        public static DataTable ExecuteQuery(string sql)
        {
            return DataAccess.ExecDataTableQuery(ConnString, sql);
        }

        /// <summary>
        /// 执行查询语句
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <param name="dbParameters">参数</param>
        /// <returns></returns>
        public static DataTable ExecuteQuery(string sql, IDbDataParameter[] dbParameters)
        {
            DataSet ds = DataAccess.ExecDataSetQuery(ConnString, sql, dbParameters);
            // Null comes back only when there is no result set; an empty first table is returned
            // as it is.
            if (ds != null && ds.Tables.Count > 0)
            {
                return ds.Tables[0];
            }
            return null;
        }

        /// <summary>
        /// 执行查询语句返回DataSet
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <param name="dbParameters">参数</param>
        /// <returns></returns>
        public static DataSet ExecDataSetQuery(string sql, IDbDataParameter[] dbParameters)
        {
            return DataAccess.ExecDataSetQuery(ConnString, sql, dbParameters);
        }

        /// <summary>
        /// 执行Procedure返回DataSet
        /// </summary>
        /// <param name="procName">存储过程名称</param>
        /// <param name="dbParameters">参数</param>
        /// <returns></returns>
        public static DataSet RunProc(string procName, IDbDataParameter[] dbParameters)
        {
            return DataAccess.RunProc(ConnString, dbParameters, procName);
        }
        /// <summary>
        /// 执行Procedure返回DataTable
        /// </summary>
        /// <param name="procName">存储过程名称</param>
        /// <param name="dbParameters">参数</param>
        /// <returns></returns>
        public static DataTable RunProcTable(string procName, IDbDataParameter[] dbParameters)
        {
            DataSet ds = DataAccess.RunProc(ConnString, dbParameters, procName);
            // Only a null DataSet gives null; a DataSet with no tables makes Tables[0] throw
            // IndexOutOfRangeException.
            if (null != ds)
            {
                return ds.Tables[0];
            }
            return null;
        }


        /// <summary>
        /// 获取系统时间
        /// </summary>
        /// <returns></returns>
        public static string GetDBTime()
        {
            // Style 120 formats the database server clock as yyyy-mm-dd hh:mi:ss in 24-hour time.
            string sql = "Select CONVERT(varchar(100), GETDATE(), 120)";
            return DataAccess.ExecuteScalar<string>(ConnString, sql);
        }
        /// <summary>
        /// 按公司获取编号
        /// </summary>
        /// <param name="companyID">公司Id</param>
        /// <param name="isUpdate">是否更新</param>
        /// <param name="digits">位数</param>
        /// <returns></returns>
        public static string GetMaxCodeByCompany(string companyID, string objID, int isUpdate, int digits)
        {
            string sql = "declare @p5 int;";
            // Single quotes in the IDs are doubled because they are embedded as string literals,
            // while isUpdate goes in as a bare number. The procedure's output parameter is then
            // selected so ExecuteScalar can read it.
            sql += " exec SP_GETNEXTID @COMCODE='" + (companyID + "").Replace("'", "''") + "',@OBJID='" + (objID + "").Replace("'", "''") + "', @ISUPDATE=" + isUpdate + ", @ID=@p5 output;";
            sql += " select @p5;";
            string code = DataAccess.ExecuteScalar<string>(ConnString, sql.ToString());
            // For example, companyID "C1", code "42" and digits 6 give "C1000042". PadLeft never
            // shortens a code that is already longer than digits.
            return companyID + code.PadLeft(digits, '0');
        }


        /// <summary>
        /// 获取String参数
        /// </summary>
        /// <param name="paramName">参数名</param>
        /// <param name="size">大小</param>
        /// <param name="value">值</param>
        /// <returns></returns>
        public static IDbDataParameter GetDBParamString(string paramName, int size, string value)
        {
            if (null == value)
            {
                // A null value always gets size 0, which skips the length check below.
                return DataAccess.CreateInParam(paramName, DbType.String, 0, value); ;
            }
            int psize = 0;
            // The size is applied only when the value is strictly shorter. With size 10, "abc"
            // gets 10, while a ten- or eleven-character value gets 0.
            if (size > 0 && value.Length < size)
            {
                psize = size;
            }
            return DataAccess.CreateInParam(paramName, DbType.String, psize, value);
        }


        /// <summary>
        /// 获取Int参数
        /// </summary>
        /// <param name="paramName">参数名</param>
        /// <param name="value">值</param>
        /// <returns></returns>
        public static IDbDataParameter GetDBParamInt(string paramName, int value)
        {
            return DataAccess.CreateInParam(paramName, DbType.Int32, 0, value);
        }


        /// <summary>
        /// 判断字符串是否为NULL
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool isNull(string str)
        {
            // Whitespace-only strings count as null here, and every cached string property relies
            // on this.
            if (string.IsNullOrWhiteSpace(str))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 判断数组是否为NULL
        /// </summary>
        /// <param name="arr"></param>
        /// <returns></returns>
        public static bool isNull(string[] arr)
        {
            // An empty array counts the same as a null one.
            if (!(arr != null && arr.Length > 0))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// 判断数组是否为NULL
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static bool isNull(List<object> list)
        {
            if (!(list != null && list.Count > 0))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 判断数据表是否为NULL
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static bool isNull(DataTable dt)
        {
            if (!(dt != null && dt.Rows.Count > 0))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 判断数据集是否为NULL
        /// </summary>
        /// <param name="ds"></param>
        /// <returns></returns>
        public static bool isNull(DataSet ds)
        {
            // Only the first table decides; a DataSet whose first table has no rows counts as
            // empty even if later tables hold data.
            if (!(ds != null && ds.Tables.Count > 0 && !isNull(ds.Tables[0])))
            {
                return true;
            }
            return false;
        }



        /// <summary>
        /// 获取数据第一个值并转成字符串
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static string GetFirst(DataTable dt)
        {
            if (isNull(dt))
            {
                return null;
            }
            // Appending "" turns a DBNull cell into an empty string instead of throwing.
            return dt.Rows[0][0] + "";
        }
        /// <summary>
        /// 获取数据集中的第一个值并转成字符串
        /// </summary>
        /// <param name="ds"></param>
        /// <returns></returns>
        public static string GetFirst(DataSet ds)
        {
            if (isNull(ds))
            {
                return null;
            }
            return ds.Tables[0].Rows[0][0] + "";
        }
        /// <summary>
        /// 检查数组长度是否大于等于minLength
        /// </summary>
        /// <param name="arr"></param>
        /// <param name="minLength"></param>
        /// <returns></returns>
        public static bool CheckArrStrLength(string[] arr, int minLength)
        {
            // This compares the number of elements, not the length of any string; a null array
            // always fails.
            if (!(arr != null && arr.Length >= minLength))
            {
                return false;
            }
            return true;
        }


        public static string GetInfo(string str1)
        {
            return "";
        }
    }
}
