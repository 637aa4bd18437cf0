/*
 * Gives the FenbeRel logic classes a shared static base. It holds lazily cached settings and thin
 * wrappers that pass the cached connection string to DataAccess. It also has SQL literal and
 * parameter builders, and emptiness checks used to read first cells out of results. A string
 * setting that comes back null or whitespace is not treated as loaded, so it is read again on the
 * next access. GetMaxCodeByCompany combines these pieces: it builds parameters, runs a batch,
 * reads the first cell and pads it into a code.
 */
using DBACCESS;
using FenbeRel.Model;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace FenbeRel
{
    public class LgcBase
    {
        /// <summary>
        /// Cache for ConnString; isNull treats null, empty and whitespace alike, so a blank value
        /// here makes the next read reload the configuration.
        /// </summary>
        private static string _connString;
        public static string ConnString
        {
            get
            {
                if (isNull(_connString))
                {
                    try
                    {

                        System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
                        // Takes the connectionString attribute of the first add element found
                        // anywhere in Other.config. A missing attribute gives an empty string,
                        // which counts as blank and is retried on the next read.
                        xml.Load(System.AppDomain.CurrentDomain.BaseDirectory + "/Other.config");
                        System.Xml.XmlElement xmlElement = xml.DocumentElement;
                        System.Xml.XmlNodeList nodeList = xmlElement.GetElementsByTagName("add");
                        System.Xml.XmlElement childElement = (System.Xml.XmlElement)nodeList[0];
                        _connString = childElement.GetAttribute("connectionString");
                    }
                    catch (Exception)
                    {
                        // Any exception above, such as a missing or malformed Other.config, falls
                        // back to the first line of Other2.config as the raw connection string; an
                        // exception here reaches the caller.
                        System.IO.FileStream file = new System.IO.FileStream(System.AppDomain.CurrentDomain.BaseDirectory + "/Other2.config", System.IO.FileMode.Open,System.IO.FileAccess.Read);

                        System.IO.StreamReader reader = new System.IO.StreamReader(file);
                        _connString = reader.ReadLine();
                    }
                }
                return _connString;
            }
        }

        private static string _SysLang;
        public static string SysLang
        {
            get
            {
                if (isNull(_SysLang))
                {
                    // A missing key gives null, which isNull treats as blank, so the lookup
                    // repeats on every access until a non-blank value is configured.
                    _SysLang = ConfigurationManager.AppSettings["SysLang"];
                }
                return _SysLang;
            }
        }

        //小数位数定义
        private static int _DecimalPlaces = -1;
        public static int DecimalPlaces
        {
            get
            {
                // -1 means not yet read; after the first read the value is at least 0, so
                // AppSettings is consulted only once.
                if (_DecimalPlaces < 0)
                {
                    _DecimalPlaces = Util.ToInt(ConfigurationManager.AppSettings["DecimalPlaces"]);
                    // A negative result is stored as 0; for example, a setting converting to -2
                    // yields 0 decimal places.
                    if (_DecimalPlaces < 0)
                    {
                        _DecimalPlaces = 0;
                    }
                }

                return _DecimalPlaces;
            }
        }

        /// <summary>
        /// Unlike the properties above, nothing is cached: each call reads AppSettings again, and a
        /// missing key returns null.
        /// </summary>
        public static string GetAppSetting(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }


        public static int ExecuteNonQuery(string sql)
        {
            // Each data wrapper reads ConnString first, so the first query of the process also
            // triggers the configuration load.
            return DataAccess.ExecuteNonQuery(LgcBase.ConnString, sql);
        }



        public static int ExecuteNonQuery(string sql, IDbDataParameter[] dbParameters)
        {
            return DataAccess.ExecuteNonQuery(LgcBase.ConnString, sql, dbParameters);
        }

        public static DataTable ExecuteQuery(string sql)
        {


            return DataAccess.ExecDataTableQuery(LgcBase.ConnString, sql);
        }


        public static DataTable ExecuteQuery(string sql, IDbDataParameter[] dbParameters)
        {

            // Hands back only the first table of the DataSet; a null DataSet, or one with no
            // tables, gives null.
            DataSet ds = DataAccess.ExecDataSetQuery(LgcBase.ConnString, sql, dbParameters);
            if (ds != null && ds.Tables.Count > 0)
            {
                return ds.Tables[0];
            }
            return null;
        }

        public static DataSet ExecDataSetQuery(string sql, IDbDataParameter[] dbParameters)
        {

            return DataAccess.ExecDataSetQuery(LgcBase.ConnString, sql, dbParameters);
        }


        public static DataSet RunProc(string procName, IDbDataParameter[] dbParameters)
        {


            // DataAccess.RunProc takes the parameters before the procedure name, the reverse of
            // this wrapper's order.
            return DataAccess.RunProc(LgcBase.ConnString, dbParameters, procName);
        }

        public static DataTable RunProcTable(string procName, IDbDataParameter[] dbParameters)
        {


            DataSet ds = DataAccess.RunProc(LgcBase.ConnString, dbParameters, procName);
            // Unlike ExecuteQuery, only a null DataSet is turned into null here; otherwise
            // Tables[0] is returned directly.
            if (ds != null)
            {
                return ds.Tables[0];
            }
            else
            {
                return null;
            }
        }

        public static T ExecuteScalar<T>(string commandText)
        {
            return DataAccess.ExecuteScalar<T>(LgcBase.ConnString, commandText);
        }

        public static string GetDBTime()
        {
            // SQL Server CONVERT style 120 gives yyyy-mm-dd hh:mi:ss, and GETDATE reads the
            // database server's clock, not this machine's.
            string dbTimeSql = "Select CONVERT(varchar(100), GETDATE(), 120)";
            return DataAccess.ExecuteScalar<string>(LgcBase.ConnString, dbTimeSql);
        }

        public static string SPF(string str)
        {
            // Builds a quoted T-SQL literal by doubling each single quote, e.g. it's becomes
            // 'it''s'; null becomes the bare keyword null, without quotes.
            if (str != null)
            {
                string str2 = str.Replace("'", "''");
                return "'" + str2 + "'";
            }
            else
            {
                return "null";
            }
        }

        public static string SF(string str)
        {
            // Same quote doubling as SPF but without the surrounding quotes; null becomes an empty
            // string rather than null.
            if (str != null)
            {
                string str2 = str.Replace("'", "''");
                return str2;
            }
            else
            {
                return "";
            }
        }

        public static IDbDataParameter GetDBParamString(string paramName, int size, string value)
        {
            // A null value is passed on with size 0.
            if (value == null)
            {
                return DataAccess.CreateInParam(paramName, System.Data.DbType.String, 0, value);
            }

            int sizeByte = 0;
            // The size is kept only when it is positive and larger than the value's length,
            // otherwise 0 is passed. For example, size 20 with "abc" gives 20, and size 3 with
            // "abcd" gives 0.
            if (size > 0 && value.Length < size) { sizeByte = size; }

            return DataAccess.CreateInParam(paramName, System.Data.DbType.String, sizeByte, value);
        }

        public static IDbDataParameter GetDBParamInt(string paramName, int value)
        {
            return DataAccess.CreateInParam(paramName, System.Data.DbType.Int32, 0, value);
        }

        /// <summary>
        /// 获取公司（仓库）单据的最大编号
        /// </summary>
        /// <param name="digits">单据号后面序号的位数</param>
        public static string GetMaxCodeByCompany(string companyID, string objID, int isUpdate, int digits)
        {
            StringBuilder cmd = new StringBuilder();
            // @p5 receives SP_GETNEXTID's output parameter, and the final select returns it as a
            // one-row, one-column result for GetFirst to read.
            cmd.Append("declare @p5 int;");
            cmd.Append(" exec SP_GETNEXTID @COMCODE=@comCode,@OBJID=@objID, @ISUPDATE=@isUpdate, @ID=@p5 output;");
            cmd.Append(" select @p5;");
            IDbDataParameter[] dbParameters = new IDbDataParameter[]
            {
                GetDBParamString("@comCode", 0, companyID),
                GetDBParamString("@objID", 0, objID),
                GetDBParamInt("@isUpdate", isUpdate)
            };
            // If no row comes back, GetFirst returns null and the PadLeft call below throws
            // NullReferenceException.
            string p5 = GetFirst(LgcBase.ExecuteQuery(cmd.ToString(), dbParameters));
            // Zero-pads the number on the left to digits characters and prefixes companyID; for
            // example, C01, 7 and 4 give C010007. PadLeft never truncates, so a longer number is
            // kept whole.
            return companyID + p5.PadLeft(digits, '0');
        }

        public static BaseModel ErrorMsg(string errorMsg)
        {
            BaseModel model = new BaseModel();
            model.IsOK = false;
            model.Msg = errorMsg;
            return model;
        }

        /// <summary>
        /// 判断是否为null或空字符串
        /// </summary>
        public static bool isNull(string str)
        {
            // Whitespace-only strings count as null too, e.g. " " returns true.
            if (string.IsNullOrWhiteSpace(str))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// 判断数组是否为null
        /// </summary>
        public static bool isNull(string[] arr)
        {
            if (arr == null || arr.Length == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断集合是否为null
        /// </summary>
        public static bool isNull(List<object> list)
        {
            if (list == null || list.Count <= 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断DataTable是否为空
        /// </summary>
        public static bool isNull(DataTable dt)
        {
            if (dt == null || dt.Rows.Count <= 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断DataSet是否为null
        /// </summary>
        public static bool isNull(DataSet ds)
        {
            // Also true when the first table exists but has no rows; tables after the first are
            // not examined.
            if ((ds == null || ds.Tables.Count <= 0) || isNull(ds.Tables[0]))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取DataTable第一行第一列
        /// 转换为字符串返回
        /// </summary>
        public static string GetFirst(System.Data.DataTable dt)
        {
            if (isNull(dt))
            {
                return null;
            }
            // Appending "" turns the cell into a string, and a DBNull cell becomes "", so a null
            // cell ("") differs from an empty result (null).
            return dt.Rows[0][0] + "";
        }

        /// <summary>
        /// 获取DataSet第一张表第一行第一列
        /// 转换为字符串返回
        /// </summary>
        public static string GetFirst(DataSet ds)
        {
            if (isNull(ds))
            {
                return null;
            }
            return ds.Tables[0].Rows[0][0] + "";
        }

        /// <summary>
        /// 判断数组长度是否大于等于指定长度
        /// false-不合格；true-合格
        /// </summary>
        public static bool CheckArrStrLength(string[] arr, int minLength)
        {
            // A null array always counts as too short; a minLength of 0 or less accepts any
            // non-null array.
            if (arr == null || arr.Length < minLength)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 判断数组是否为空
        /// false-数组中有某项为空；true-合格
        /// </summary>
        public static bool CheckArrIsNull(string[] arr)
        {
            // foreach throws on a null array; an empty array returns true, and a whitespace-only
            // entry counts as empty.
            foreach (var str in arr)
            {
                if (isNull(str))
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Ignores str1 and returns an empty string for every input.
        /// </summary>
        public static string GetInfo(string str1)
        {
            //后台不需要这个
            return "";
        }
    }
}
