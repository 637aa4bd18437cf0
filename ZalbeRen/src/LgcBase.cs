/*
 * Provides the static base that the logic classes inherit: a lazily read connection string, an
 * in-memory key/value parameter table for system type OMS, thin wrappers that hand that connection
 * string to DataAccess, and small emptiness checks and formatting helpers. Every query helper goes
 * through ConnString, so the first database call triggers the config file read. SDIConfig is
 * filled from SDI_Config through GetSDIConfigWithSys on first access, and GetConfig and SysLang
 * read from that dictionary, so the first parameter lookup also runs the first query. All state
 * lives in static fields shared by every caller.
 */
using System;
using System.IO;
using System.Data;
using NLog;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Web;
using DBACCESS;
using System.Xml;

namespace ZalbeRen
{
    /// <summary>
    /// Everything here is static, so subclasses such as LgcUser call these members unqualified and
    /// nothing needs an instance.
    /// </summary>
    public class LgcBase
    {
        /// <summary>
        /// 系统类型
        /// </summary>
        public const string sysTpye = "OMS";

        /// <summary>
        /// 全局私用数据库连接串 
        /// </summary>
        private static string connString;
        /// <summary>
        /// oms 全局的参数集合
        /// </summary>
        private static Dictionary<string, string> _SDIConfig;
        /// <summary>
        /// oms 全局的参数集合
        /// </summary>
        private static DataTable _dtSDIConfig;

        /// <summary>
        /// Cached result of GetConfig("SysLang"); stays null until SysLang is first read.
        /// </summary>
        private static string _SysLang;

        /// <summary>
        /// Resolved on first use and cached in connString; because isNull also treats whitespace as
        /// empty, a blank value is not cached and the source is read again on the next access.
        /// </summary>
        public static string ConnString
        {
            get
            {
                if (isNull(connString))
                {
                    try
                    {
                        // The primary source is the connectionString attribute of the first add
                        // element anywhere under the root of Other.config in the application base
                        // directory; any exception in this block (missing file, malformed XML, no
                        // add element) sends control to the catch, which takes the first line of
                        // Other2.config verbatim instead.
                        XmlDocument doc = new XmlDocument();
                        doc.Load(AppDomain.CurrentDomain.BaseDirectory + "/Other.config");
                        XmlElement ele = doc.DocumentElement;//获取根节点  
                        XmlNodeList list = ele.GetElementsByTagName("add");
                        XmlElement aDocEle = (XmlElement)list[0];
                        connString = aDocEle.GetAttribute("connectionString");
                    }
                    catch (Exception)
                    {
                        //UAT测试版本
                        FileStream fsRead2 = new FileStream(AppDomain.CurrentDomain.BaseDirectory + "/Other2.config", FileMode.Open, FileAccess.Read);
                        StreamReader sr = new StreamReader(fsRead2);
                        connString = sr.ReadLine();
                    }

                }
                return connString;
            }
        }
        /// <summary>
        /// Returns the raw table behind SDIConfig without loading it, so it is null until
        /// InitConfig has run, either directly or through the first SDIConfig read.
        /// </summary>
        public static DataTable DataTableSDIConfig
        {
            get
            {
                return _dtSDIConfig;
            }
        }
        public static Dictionary<string, string> SDIConfig
        {
            get
            {
                // Loads on first access and again whenever the dictionary is empty; once it holds
                // entries it is not refreshed unless InitConfig is called explicitly.
                if (_SDIConfig == null || _SDIConfig.Count == 0)
                {
                    InitConfig();
                }

                return _SDIConfig;

            }
        }



        /// <summary>
        /// 初始化参数
        /// </summary>
        public static void InitConfig()
        {
            if (null == _SDIConfig)
            {
                _SDIConfig = new Dictionary<string, string>();
            }
            // Clearing and refilling the same instance keeps references that callers already hold
            // pointing at the current values; Dictionary.Add throws ArgumentException on a
            // repeated CKey, so keys must be unique among the selected rows.
            _SDIConfig.Clear();
            // The table is kept as well so DataTableSDIConfig can expose it.
            _dtSDIConfig = LgcBase.GetSDIConfigWithSys(sysTpye);
            foreach (DataRow dr in _dtSDIConfig.Rows)
            {
                _SDIConfig.Add(dr["CKey"].ToString(), dr["CValue"].ToString());
            }
        }

        public static string GetConfig(string Ckey)
        {
            try
            {
                // A missing key makes the indexer throw KeyNotFoundException, which is caught,
                // logged and turned into "", so callers cannot tell a missing key from an empty
                // value; an exception while loading SDIConfig is swallowed the same way.
                return SDIConfig[Ckey];
            }
            catch
            {
                Print2Log("找不到配置:" + Ckey);
            }
            return "";
        }

        /// <summary>
        /// 根据系统类型就取参数
        /// </summary>
        /// <param name="SysTpye"></param>
        /// <returns></returns>
        public static DataTable GetSDIConfigWithSys(string SysTpye)
        {
            // Only rows whose CompanyID is the empty string are selected; the system type is bound
            // as a parameter rather than concatenated.
            string sql = "SELECT CKey,CValue FROM SDI_Config WHERE SysTpye=@SysTpye AND CompanyID='' ";

            IDbDataParameter[] dbParameters =
         new IDbDataParameter[1] {      
			DataAccess.CreateInParam<string>("@SysTpye", DbType.String, 0, SysTpye)
		    };

            DataSet ds = DataAccess.ExecDataSetQuery(ConnString, sql, dbParameters);

            // isNull(DataSet) also counts a first table with zero rows as empty, so a query that
            // matches nothing returns null rather than an empty table.
            if (!isNull(ds))
            {
                return ds.Tables[0];
            }
            else return null;

        }




        public static string SysLang
        {
            get
            {
                // Cached once a non-blank value is found; while the key is missing, GetConfig
                // returns "" and logs, so each read looks it up and logs again.
                if (isNull(_SysLang))
                {
                    _SysLang = GetConfig("SysLang");
                }
                return _SysLang;
            }
        }



        #region DataAccessInterface

        /// <summary>
        /// 数据库查询
        /// </summary>
        /// <param name="sql">执行体</param>
        /// <returns></returns>
        public static int ExecuteNonQuery(string sql)
        {
            // These wrappers only supply ConnString; connection handling and the behaviour on a
            // failing statement are left to DataAccess.
            return DataAccess.ExecuteNonQuery(ConnString, sql);
        }

        /// <summary>
        /// 数据库查询
        /// </summary>
        /// <param name="sql">执行体</param>
        /// <returns></returns>
        public static int ExecuteNonQuery(string sql, IDbDataParameter[] dbParameters)
        {
            return DataAccess.ExecuteNonQuery(ConnString, sql, dbParameters);
        }


        /// <summary>
        /// 数据库查询
        /// </summary>
        /// <param name="sql">执行体</param>
        /// <returns>单个数据</returns>
        public static string ExecuteQueryString(string sql)
        {
            return DataAccess.ExecuteScalar<string>(ConnString, sql);
        }

        /// <summary>
        /// 数据库查询
        /// </summary>
        /// <param name="sql">执行体</param>
        /// <returns>单个数据</returns>
        public static string ExecuteQueryString(string sql, IDbDataParameter[] dbParameters)
        {
            return DataAccess.ExecuteScalar<string>(ConnString, sql, dbParameters);
        }




        /// <summary>
        /// 数据库查询
        /// </summary>
        /// <param name="sql">执行体</param>
        /// <returns>datatable</returns>
        public static DataTable ExecuteQuery(string sql)
        {
            return DataAccess.ExecDataTableQuery(ConnString, sql);
        }


        /// <summary>
        /// Returns only the first result set: null when there is no DataSet or no tables, while a
        /// first table with zero rows is still returned.
        /// </summary>
        public static DataTable ExecuteQuery(string sql, IDbDataParameter[] dbParameters)
        {
            DataSet ds = DataAccess.ExecDataSetQuery(ConnString, sql, dbParameters);
            if (ds != null && ds.Tables.Count > 0)
            {
                // 与无参数的重载一样返回独立、无表名的表，调用方可以把它加入自己的DataSet
                DataTable dt = ds.Tables[0];
                // A DataTable can belong to only one DataSet, so it is removed from ds before
                // being handed out; any further result sets stay in ds and are dropped.
                ds.Tables.Remove(dt);
                dt.TableName = "";
                return dt;
            }else
            {
                return null;
            }
        }


        /// <summary>
        /// Returns every result set, for callers that need more than the first.
        /// </summary>
        public static DataSet ExecDataSetQuery(string sql, IDbDataParameter[] dbParameters)
        {
            return DataAccess.ExecDataSetQuery(ConnString, sql, dbParameters);
        }

        /// <summary>
        /// 调用存储过程
        /// </summary>
        /// <param name="procName"></param>
        /// <param name="dbParameters"></param>
        /// <returns>执行结果第一行结果集对应IDBparameters order=0</returns>
        public static DataSet RunProc(string procName, IDbDataParameter[] dbParameters)
        {
            // DataAccess.RunProc takes the parameters before the procedure name, the reverse of
            // this wrapper's order.
            return DataAccess.RunProc(ConnString, dbParameters, procName);
        }

        /// <summary>
        /// 调用存储过程
        /// </summary>
        /// <param name="procName"></param>
        /// <param name="dbParameters"></param>
        /// <returns></returns>
        public static DataTable RunProcTable(string procName, IDbDataParameter[] dbParameters)
        {
            DataSet di = DataAccess.RunProc(ConnString, dbParameters, procName);
            // Returns the first result set even when it has no rows; null only when there is no
            // DataSet or it has no tables.
            if (di != null && di.Tables.Count > 0)
            {
                return di.Tables[0];
            }
            else return null;
        }

        #endregion DataAccessInterface


        #region 结果集判断方法
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool isNull(string str)
        {
            // Null, empty and whitespace-only strings all count as null, e.g. "  " returns true.
            if (String.IsNullOrWhiteSpace(str))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 判断一个string[]集合是否为空
        /// </summary>
        /// <param name="arr"></param>
        /// <returns></returns>
        public static bool isNull(string[] arr)
        {
            if (null == arr || arr.Length <= 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断一个集合是否为空
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static bool isNull(List<object> list)
        {
            if (list == null || list.Count <= 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 判断DATATABLE是否为空
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static bool isNull(DataTable dt)
        {
            if (dt == null || dt.Rows.Count <= 0)
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// 判断DATASET是否为空
        /// </summary>
        /// <param name="ds"></param>
        /// <returns></returns>
        public static bool isNull(DataSet ds)
        {
            // Only the first table is inspected: a DataSet whose first table is empty counts as
            // null even if later tables have rows.
            if (ds == null || ds.Tables.Count <= 0 || isNull(ds.Tables[0]))
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// 取第一个表的第一行 - 单字段返回
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static string GetFirst(DataTable dt)
        {
            if (isNull(dt))
            {
                return null;
            }
            else
            {
                // String.Concat turns a null or DBNull cell into "", so "" means the first cell
                // held no value while null means there were no rows.
                return String.Concat(dt.Rows[0][0]);
            }
        }

        /// <summary>
        /// 取第一个表的第一行 - 单字段返回
        /// </summary>
        /// <param name="ds"></param>
        /// <returns></returns>
        public static string GetFirst(DataSet ds)
        {
            if (isNull(ds))
            {
                return null;
            }
            else
            {
                return String.Concat(ds.Tables[0].Rows[0][0]);
            }
        }
        /// <summary>
        /// 校验数据字符串
        /// </summary>
        /// <param name="arr"></param>
        /// <returns></returns>
        public static bool CheckArrStrLength(string[] arr, int minLength)
        {
            // True when arr has at least minLength elements: 3 elements pass with minLength 3 and
            // fail with minLength 4; a null array fails even for minLength 0.
            if (null == arr || arr.Length < minLength)
            {
                return false;
            }
            return true;
        }
        #endregion

        #region 业务逻辑处理
        #region 注释掉的方法
        public static string GetInfo(string str1)
        {
            return "";
        }

        #endregion
        public static void Print2Log(string errorMsg)
        {

            // Writes through the NLog logger named "error" but at Info level, so the rules
            // configured for that logger name decide where the text goes.
            var logger = NLog.LogManager.GetLogger("error");
            logger.Info(errorMsg);
        }
        #endregion

        #region 公共方法处理
        /// <summary>
        /// DateTime values are rendered with the custom pattern yyyy-MM-dd HH:mm:ss on a 24-hour
        /// clock; decimal and every other type both go through Convert.ToString.
        /// </summary>
        public static String FormatDBdata(Object item)
        {
            if (item.GetType() == typeof(decimal))
            {
                return Convert.ToString(item);
            }
            else if (item.GetType() == typeof(DateTime))
            {
                string str = string.Format("{0:yyyy-MM-dd HH:mm:ss}", item);
                return str;
            }
            else return Convert.ToString(item);


        }
        #endregion

        #region 生成最大值
        /// <param name="companyID"></param>
        /// <param name="objID"></param>
        /// <param name="isUpdate"></param>
        /// <param name="digits"></param>
        /// <returns></returns>
        public static string GetMaxCodeByCompany(string companyID, string objID, int isUpdate, int digits)
        {
            // Runs SP_GETNEXTID in one batch, captures its output parameter in @p5 and selects it
            // so ExecuteQueryString can read it as the scalar; isUpdate is concatenated into the
            // text as an integer while the company and object IDs are bound as parameters.
            string sql = "declare @p5 int;";
            sql += " exec SP_GETNEXTID @COMCODE=@COMCODE,@OBJID=@OBJID, @ISUPDATE=" + isUpdate + ", @ID=@p5 output;";
            sql += " select @p5;";
            IDbDataParameter[] dbParameters = new IDbDataParameter[2] {
                                              GetDBParamString("@COMCODE", 0, companyID),
                                              GetDBParamString("@OBJID", 0, objID)
                                              };
            string result = LgcBase.ExecuteQueryString(sql.ToString(), dbParameters);
            // Zero-pads to digits and prefixes the company ID: companyID "C01", result "7", digits
            // 5 gives "C0100007"; PadLeft never truncates, so a result longer than digits is kept
            // whole.
            return companyID + result.PadLeft(digits, '0');
        }
        #endregion

        public static IDbDataParameter GetDBParamString(string paramName, int size, string value)
        {
            if (null == value)
            {
                return DataAccess.CreateInParam<string>(paramName, DbType.String, 0, value);
            }
            else
            {
                int len = 0;
                // A size is passed only when it is positive and larger than the value's length:
                // size 50 with "abc" gives 50, while a 60-character value or size 0 gives 0, as
                // does a null value.
                if (size > 0 && value.Length < size)
                {
                    len = size;
                }
                return DataAccess.CreateInParam<string>(paramName, DbType.String, len, value);
            }
        }
    }
}
