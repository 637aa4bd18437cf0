/*
 * Static base class for the label dispatch classes; LgcLabel derives from it. It finds the
 * connection string in config files next to the application and caches it. It also caches the
 * database id and the system-wide SDI_Config key/value pairs, and wraps DataAccess calls so
 * callers pass only SQL text and parameters. Every query helper reads ConnString, so the first
 * query made through any of them triggers the config-file read. The other members are small
 * helpers for blank checks, doubling quotes in SQL literals, numbering through stored procedures,
 * building parameters, formatting cell values and logging.
 */
using DBACCESS;
using BrivoVio.Model;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;

namespace BrivoVio
{
    public class LgcBase
    {
        /// <summary>
        /// Class-wide NLog logger. GetDBID writes its error here, while Print2Log writes to a
        /// separate logger named "error".
        /// </summary>
        public static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();


        /// <summary>
        /// 系统类型标识-WOS
        /// </summary>
        public const string sysTpye = "WOS";

        /// <summary>
        /// 当前系统语言 - 中文
        /// </summary>
        public static string sysLang = "CN";

        /// <summary>
        /// Cached connection string. ConnString fills it on first read and keeps it for the life of
        /// the process once it is non-blank.
        /// </summary>
        static private string connString;
        /// <summary>
        /// Cached result of GetDBID. While it is blank, each call queries the database again.
        /// </summary>
        static private string DBID;

        /// <summary>
        /// Backing dictionary for SDIConfig. InitConfig fills it from SDI_Config rows whose SysTpye
        /// equals sysTpye.
        /// </summary>
        static private Dictionary<string, string> _SDIConfig;
        /// <summary>
        /// Resolves the connection string lazily. A cached non-blank value is returned directly. A
        /// null or whitespace value sends the getter back to the config files on every read until
        /// one of them yields a non-blank string.
        /// </summary>
        public static string ConnString
        {
            get
            {
                if (isNull(connString))
                {
                    #region
                    try
                    {
                        // Takes the connectionString attribute of the first "add" element anywhere
                        // in Other.config. If that attribute is missing, GetAttribute returns an
                        // empty string and no exception is raised, so connString stays blank and
                        // the next read of ConnString repeats the lookup.
                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.Load(AppDomain.CurrentDomain.BaseDirectory + "/Other.config");
                        XmlElement xmlRoot = xmlDoc.DocumentElement;
                        XmlNodeList xmlNodeList = xmlRoot.GetElementsByTagName("add");
                        XmlElement xmlNode = (XmlElement)xmlNodeList[0];
                        connString = xmlNode.GetAttribute("connectionString");
                    }
                    catch (Exception ex)
                    {
                        // Any exception in the first read falls back to Other2.config. Examples
                        // are a missing file, malformed XML, or no "add" element, where the cast
                        // gives null and GetAttribute then throws. The first line of Other2.config
                        // is taken as the whole connection string. An exception in this fallback
                        // propagates out of the getter.
                        FileStream fs = new FileStream(AppDomain.CurrentDomain.BaseDirectory + "/Other2.config", FileMode.Open, FileAccess.Read);
                        StreamReader sw = new StreamReader(fs);
                        connString = sw.ReadLine();
                    }
                    #endregion
                }
                return connString;
            }
        }

        /// <summary>
        /// Returns the database id from the first row returned by Wms_UseStock, caching it after
        /// the first non-blank result.
        /// </summary>
        public static string GetDBID()
        {
            if (DBID == null || string.IsNullOrWhiteSpace(DBID))
            {
                string sql = "Select top 1 DBID From Wms_UseStock";

                DBID = DataAccess.ExecuteScalar<string>(ConnString, sql);
            }
            // A blank DBID is logged as an error but still returned, so callers must handle a null
            // or empty value themselves.
            if (string.IsNullOrEmpty(DBID))
            {
                logger.Error("DBID不能为空值!");
            }
            return DBID;
        }

        public static string GetSysLang()
        {
            // A blank sysLang is reset to "CN" and written back to the field, so later direct
            // reads of sysLang also see the default.
            if (isNull(sysLang))
            {
                sysLang = "CN";
            }

            return sysLang;
        }

        /// <summary>
        /// Reads appSettings from the application's standard .NET configuration file, not from
        /// Other.config. A missing key yields null.
        /// </summary>
        public static string GetAppSetting(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }
        /// <summary>
        /// 本系统配置信息
        /// </summary>
        public static Dictionary<string,string> SDIConfig
        {
            get
            {
                // An empty dictionary counts as not loaded. If SDI_Config has no matching rows,
                // every read of SDIConfig runs the query again.
                if (_SDIConfig == null|| _SDIConfig.Count==0)
                {
                    InitConfig();
                }
                return _SDIConfig;
            }
        }
        /// <summary>
        /// 重新初始化
        /// </summary>
        public static void InitConfig()
        {
            // The dictionary is cleared and refilled in place, so any reference obtained earlier
            // from SDIConfig sees the new contents after a reload.
            if (_SDIConfig == null)
            {
                _SDIConfig = new Dictionary<string, string>();
            }
            _SDIConfig.Clear();
            DataTable dt = GetSDIConfigWithSys(LgcBase.sysTpye);
            // A null table from GetSDIConfigWithSys leaves the dictionary empty, which makes
            // SDIConfig retry on its next read.
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    // Dictionary.Add throws ArgumentException on a repeated CKey. That ends the
                    // loop and leaves only the keys added before the repeat.
                    _SDIConfig.Add(row["CKey"].ToString(),row["CValue"].ToString());
                }
            }
        }
        /// <summary>
        /// 获取配置
        /// </summary>
        /// <param name="Ckey"></param>
        /// <returns></returns>
        public static string GetConfig(string Ckey)
        {
            string value;
            // A missing key makes the indexer throw KeyNotFoundException, and a null key throws as
            // well. Both are caught, logged through Print2Log and turned into an empty string, so
            // callers cannot tell a missing key from a stored empty value.
            try
            {
                value = SDIConfig[Ckey];
            }
            catch
            {
                LgcBase.Print2Log("找不到配置:"+ Ckey);
                value = "";
            }
           
            return value;
        }

        /// <summary>
        /// 取全局系统配置(公司，部门为空的配置)
        /// </summary>
        /// <returns></returns>
        public static DataTable GetSDIConfigWithSys(string SysTpye)
        {
            // Only rows whose CompanyID is the empty string are read, which gives the settings
            // shared by all companies rather than per-company ones.
            string sql = "SELECT CKey,CValue FROM SDI_Config WHERE SysTpye=@SysTpye AND CompanyID='' ";
            var dbParameters = new[]
		    {
		        DataAccess.CreateInParam("@SysTpye",System.Data.DbType.String, 0,SysTpye),
		    };
            var ds = DataAccess.ExecDataSetQuery(ConnString,sql, dbParameters);
            // isNull on a DataSet also treats a first table with zero rows as empty, so nothing
            // matching returns null rather than an empty table.
            if (! LgcBase.isNull(ds))
            {
                return ds.Tables[0];
            }
            return null;
        }




        //执行查询
        public static DataTable ExecutQuery(string sql)
        {
            return DataAccess.ExecDataTableQuery(ConnString, sql);
        }
        //执行查询
        public static DataTable ExecutQuery(IDbConnection conn, string sql)
        {
            // The connection overloads run on the caller's open IDbConnection instead of
            // ConnString.
            return DataAccess.ExecDataTableQuery(conn, sql, false);
        }
        //执行查询
        public static DataTable ExecutQuery(string sql, IDbDataParameter[] dbParameters)
        {
            var ds = DataAccess.ExecDataSetQuery(ConnString, sql, dbParameters);
            // Unlike GetSDIConfigWithSys, an empty first table is returned as it is. Null comes
            // back only when the DataSet is null or holds no tables.
            if (ds != null && ds.Tables.Count > 0)
            {
                return ds.Tables[0];
            }
            return null;
        }
        //执行查询字符串
        public static string ExecuteQueryString(string sql)
        {
            return DataAccess.ExecuteScalar<string>(ConnString, sql);
        }
        //执行查询字符串
        public static string ExecuteQueryString(IDbConnection conn, string sql)
        {
            // Scalar counterpart of the connection overload of ExecutQuery: the caller supplies
            // the connection and the first cell comes back as a string.
            return DataAccess.ExecuteScalar<string>(conn, sql, false);
        }
        //执行查询字符串-带enter参数
        public static string ExecuteQueryString(string sql, IDbDataParameter[] dbParameters)
        {
            return DataAccess.ExecuteScalar<string>(ConnString, sql, dbParameters);
        }
        //执行查询
        public static int ExecuteNonQuery(IDbConnection conn, string sql)
        {
            // Returns the DataAccess result for a statement run on the caller's connection.
            return DataAccess.ExecuteNonQuery(conn, sql, false);
        }

        /// <summary>
        /// 检查字符串是否为空
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static Boolean isNull(string str)
        {
            // Whitespace counts as empty, so "  " gives true, just as null and "" do.
            if (string.IsNullOrWhiteSpace(str))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 检查字符串是否为空
        /// </summary>
        /// <param name="arr"></param>
        /// <returns></returns>
        public static Boolean isNull(string[] arr)
        {
            // Only null or zero length counts as empty. An array holding only blank strings gives
            // false.
            if (arr == null || arr.Length==0)
            {
                return true;
            }
            return false;
        }
        public static Boolean isNull(List<object> list)
        {
            if (list == null || list.Count <= 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static Boolean isNull(DataTable dt)
        {
            if (dt == null || dt.Rows.Count <= 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public static Boolean isNull(DataSet ds)
        {
            // Only the first table is examined. A DataSet whose first table has no rows counts as
            // empty even if later tables have rows.
            if (ds == null || ds.Tables.Count <= 0 || isNull(ds.Tables[0]))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static Boolean isTure(string boolStr)
        {
            // "1" or "true" in any casing gives true. Anything else, such as "yes" or "0", gives
            // false. A null argument fails the first test and then throws NullReferenceException
            // at ToUpper.
            if (boolStr == "1" || boolStr.ToUpper() == "TRUE")
            {
                return true;
            }
            return false;
        }

        #region 判断SQL非空(自动返回第一个选项)
        public static String GetFirst(DataTable dt)
        {
            if (isNull(dt))
            {
                return null;
            }
            else
            {
                // Concatenating with "" turns a DBNull cell into an empty string, so null is
                // returned only for a missing or row-less table.
                return dt.Rows[0][0] + "";
            }
        }
        public static String GetFirst(DataSet ds)
        {
            if (isNull(ds))
            {
                return null;
            }
            else
            {
                return ds.Tables[0].Rows[0][0] + "";
            }
        }
        #endregion


        #region 数组长度
        /// <summary>
        /// 检查数组中的字符串数量是否大于最小长度
        /// </summary>
        /// <param name="arr"></param>
        /// <returns></returns>
        public static Boolean CheckArrStrLength(string[] arr, int minLength)
        {
            // Returns true when the array has at least minLength elements. For example, length 3
            // with minLength 3 gives true, and length 2 gives false.
            if (arr == null || arr.Length < minLength)
            {
                return false;
            }
            return true;
        }
        #endregion

        #region SQL格式化
        public static string SPF(string str)
        {
            return SqlParamFomat(str);
        }
        public static string SqlParamFomat(string str)
        {
            if (str != null)
            {
                // Each single quote is doubled and the result is wrapped in quotes, for direct use
                // as a SQL string literal: it's becomes 'it''s'. A null input becomes the bare
                // keyword null, unquoted.
                string newStr = str.Replace("'", "''");
                return "'" + newStr + "'";
            }
            else
            {
                return "null";
            }
        }

        public static string SF(string str)
        {
            return SqlParamFomatNoWrap(str);
        }
        public static string SqlParamFomatNoWrap(string str)
        {
            if (str != null)
            {
                // The same quote doubling without the surrounding quotes, for text placed inside a
                // literal the caller writes. Null becomes an empty string.
                string newStr = str.Replace("'", "''");
                return newStr;
            }
            else
            {
                return "";
            }
        }
        #endregion



        #region 单号
        // 获取新单号
        public static String GetNewBillNo(string tableName, String billNoField, String billNoPre, String userID, int digits)
        {
            #region
            // The user code for userID is looked up first and handed to spSys_GetBillNo. An
            // unknown userID gives no code, which the ?? below turns into an empty string.
            string tSql = "select UserCode from Sys_User where UserID = @UserID";
            var userParameters = new[]
            {
                GetDBParamString("@UserID", 0, userID ?? ""),
            };
            string erpUserID = DataAccess.ExecuteScalar<string>(ConnString, tSql, userParameters);
            // The batch declares an output variable, lets spSys_GetBillNo fill it, and then
            // selects it, so ExecuteScalar returns the new bill number.
            string result = "Declare @BillNo varchar (40) \r\nExec spSys_GetBillNo @TableName,@BillNoField,@BillNoPre,@UserCode, @Digits , @BillNo Output\r\nSelect @BillNo";
            var dbParameters = new[]
            {
                GetDBParamString("@TableName", 0, tableName ?? ""),
                GetDBParamString("@BillNoField", 0, billNoField ?? ""),
                GetDBParamString("@BillNoPre", 0, billNoPre ?? ""),
                GetDBParamString("@UserCode", 0, erpUserID ?? ""),
                GetDBParamInt("@Digits", digits),
            };
            return DataAccess.ExecuteScalar<string>(ConnString, result, dbParameters);
            #endregion
        }
        /// <summary>
        /// WMS11.0方法 公司id存储过程
        /// </summary>
        /// <returns></returns>
        public static string GetMaxCodeByCompany(string companyID, string objID, int isUpdate, int digits)
        {
            // SP_GETNEXTID writes the next id into @p5, the closing select returns it as the
            // scalar, and isUpdate is passed through to @ISUPDATE.
            string tSql = @"declare @p5 int;";
            tSql = tSql + @" exec SP_GETNEXTID @COMCODE=@CompanyID,@OBJID=@ObjID, @ISUPDATE=@IsUpdate, @ID=@p5 output;";
            tSql += @" select @p5;";
            var dbParameters = new[]
            {
                GetDBParamString("@CompanyID", 0, companyID ?? ""),
                GetDBParamString("@ObjID", 0, objID ?? ""),
                GetDBParamInt("@IsUpdate", isUpdate),
            };

            string result = DataAccess.ExecuteScalar<String>(ConnString, tSql.ToString(), dbParameters);

            // The id is left-padded with zeros to digits characters and prefixed with companyID.
            // For example, companyID "C1", id "42" and digits 5 give "C100042". An id longer than
            // digits is kept whole.
            return companyID + result.PadLeft(digits, '0'); ;
        }

        public static string GetNextIDByCompany(string CompanyID, string objID)
        {
            string tSql = @"declare @p5 int;";
            // Same procedure call as GetMaxCodeByCompany, but with @ISUPDATE fixed at 1. The raw
            // id is returned without padding or a company prefix.
            tSql = tSql + @" exec SP_GETNEXTID @COMCODE=@CompanyID,@OBJID=@ObjID, @ISUPDATE=1, @ID=@p5 output;";
            tSql += @" select @p5;";
            var dbParameters = new[]
            {
                GetDBParamString("@CompanyID", 0, CompanyID ?? ""),
                GetDBParamString("@ObjID", 0, objID ?? ""),
            };

            string result = DataAccess.ExecuteScalar<String>(ConnString, tSql.ToString(), dbParameters);

            return result;
        }

        public static int GetMaxNum(string CompanyID, string objID, int occupyCount)
        {
            // spCRM_GetMaxNum receives occupyCount and reports its result through @MaxNum, which
            // is selected and read back as an int.
            string sql = @"
DECLARE @MaxNum INT;
EXEC spCRM_GetMaxNum @CompanyID, @ObjID, @OccupyCount, @MaxNum OUTPUT
SELECT @MaxNum
";
            var dbParameters = new[]
            {
                GetDBParamString("@CompanyID", 0, CompanyID ?? ""),
                GetDBParamString("@ObjID", 0, objID ?? ""),
                GetDBParamInt("@OccupyCount", occupyCount),
            };

            return DataAccess.ExecuteScalar<int>(ConnString, sql, dbParameters);
        }
        #endregion

        #region 返回错误信息
        /// <summary>
        /// 错误信息
        /// </summary>
        /// <param name="errorMsg"></param>
        /// <returns></returns>
        public static BaseModel ErrorMsg(string errorMsg)
        {
            BaseModel result = new BaseModel();
            result.IsOK = false;
            result.Msg = errorMsg;
            return result;
        }
        #endregion



        #region 本地化  获取语言资源的译文三重复2
        public static string GetInfo(string str1)
        {
            // Falls back to the lookup key itself when FrmWMS_GetRes returns no non-blank text.
            string str2 = FrmWMS_GetRes.GetInfo(str1);
            if (isNull(str2))
            {
                return str1;
            }
            else
            {
                return str2;
            }
        }

        #endregion
        #region 数据调用
        public static IDbDataParameter GetDBParamString(string paramName, int size, string value)
        {
            int newSize = 0;
            // The size is used only when it is positive and larger than the value's length;
            // otherwise 0 is passed. For example, size 10 with "abc" gives 10, and size 2 with
            // "abc" gives 0. With a positive size, a null value throws at value.Length, which is
            // why callers in this class pass value ?? "".
            if (size > 0 && value.Length < size)
            {
                newSize = size;
            }

            return DataAccess.CreateInParam<string>(paramName, DbType.String, newSize, value);
        }

        public static IDbDataParameter GetDBParamInt(string paramName, int value)
        {
            return DataAccess.CreateInParam<int>(paramName, DbType.Int32, 0, value);
        }
        #endregion

        #region 格式化数据

        public static string FormatDBdata(object item)
        {
            // Decimals and all other types go through Convert.ToString, which turns DBNull into an
            // empty string. DateTime uses a fixed year-month-day pattern with a 24-hour clock and
            // seconds. A null item throws at GetType.
            if (item.GetType() == typeof(decimal))
            {
                string dataItem = Convert.ToString(item);
                return dataItem;
            }
            else if (item.GetType() == typeof(DateTime))
            {
                string dataItem = string.Format("{0:yyyy-MM-dd HH:mm:ss}", item);
                return dataItem;
            }
            else
                return Convert.ToString(item);
        }
        #endregion




        #region DataTable

        /// <summary>  
        /// List<string[]>转 dt (仅赋值)
        /// </summary> 
        /// <param name="list">List<string[]></param> 
        /// <returns></returns>
        public static string Convert2TableOnlyValue(DataTable dt, List<string[]> list)
        {
            // Each array in list becomes one row. Its elements are assigned to columns by
            // position, and the DataRow converts each string to the column's type.
            for (int i = 0; i < list.Count; i++)
            {
                DataRow dr = dt.NewRow();
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    try
                    {
                        // Null elements are stored as DBNull so nullable columns accept them.
                        if (list[i][j] == null)
                        {
                            dr[j] = DBNull.Value;
                        }
                        else
                        {
                            dr[j] = list[i][j].ToString();
                        }
                    }
                    catch
                    {
                        // Any failure returns the column name with a message. That includes an
                        // array shorter than the column count, where indexing throws, and a string
                        // the column type rejects. Rows added earlier stay in dt, and the row
                        // being built is never added.
                        return dt.Columns[j].ColumnName + ": 列数据类型错误";
                    }

                }
                dt.Rows.Add(dr);
            }
            // "0" signals that every array became a row.
            return "0";

        }
        #endregion

        #region Log
        public static void Print2Log(string errorMsg)
        {
            // Goes through the logger named "error" at Info level, not the class logger, so these
            // lines follow that logger's routing.
            NLog.Logger logger = NLog.LogManager.GetLogger("error");
            logger.Info(errorMsg);
        }
        #endregion
    }
}
