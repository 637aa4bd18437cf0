/*
 * Provides static helpers for converting values to and from database form. They format values for
 * insertion, parse decimals and ints, and fall back to 0 when parsing fails. Other helpers test
 * strings, tables and data sets for emptiness, hash with MD5, and read the first cell of a query
 * result. Most conversion helpers swallow exceptions and return a default.
 */
using System;
using System.Data;
using System.Web.Security;

namespace LgcsFAI
{
    /// <summary>
    /// 工具
    /// </summary>
    public class Util
    {
        /// <summary>
        /// 用于数据入库时格式化处理
        /// </summary>
        /// <param name="item">单个值</param>
        /// <returns></returns>
        public static String FormatDBdata(object item)
        {
            try
            {
                string col;
                // A null item throws NullReferenceException at GetType, which the catch rethrows;
                // the decimal and default branches both use Convert.ToString under the current
                // culture.
                if (item.GetType() == typeof(decimal))
                {
                    return Convert.ToString(item);
                }
                else if (item.GetType() == typeof(DateTime))
                {
                    col = String.Format("{0:yyyy-MM-dd HH:mm:ss}", item);
                    return col;
                }
                else
                {
                    return Convert.ToString(item);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        
        /// <summary>
        /// 将object转为Decimal
        /// 保留小数点9位
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static Decimal ToDecimal(object obj)
        {
            // Null and empty string both concatenate to "", so either returns 0 without attempting
            // conversion.
            if (obj + "" != "")
            {
                try
                {
                    decimal r = Convert.ToDecimal(obj);
                    // The format rounds to at most nine decimals and drops trailing zeros, e.g.
                    // 1.23456789012 becomes "1.23456789"; zero formats as "", hence the "0"
                    // fallback below.
                    string ss = r.ToString("#.#########");
                    if (ss == "")
                    {
                        ss = "0";
                    }
                    return decimal.Parse(ss);
                }
                catch { return 0.0M; }
            }
            else
                return 0.0M;
        }

        /// <summary>
        /// 将object转为Decimal
        /// 保留指定小数点位
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static decimal ToDecimal(object obj, int digit)
        {
            if (obj + "" != "")
            {
                try
                {
                    decimal r = Convert.ToDecimal(obj);
                    string ss = r.ToString("#.#########");
                    if (ss == "")
                    {
                        ss = "0";
                    }                    
                    decimal rr = decimal.Parse(ss);
                    // For example, 2.345 with digit 2 rounds away from zero to 2.35; a digit
                    // outside 0 to 28 throws, and the catch turns that into 0.
                    return decimal.Round(rr, digit, MidpointRounding.AwayFromZero);
                }
                catch { return 0.0M; }
            }
            else
                return 0.0M;
        }

        /// <summary>
        /// 将object转为Int
        /// </summary>
        /// <param name="var"></param>
        /// <returns></returns>
        public static int ToInt(object var)
        {
            try
            {
                // Fractional values round to the nearest even number, so 2.5 gives 2 and 3.5 gives
                // 4; null gives 0, and unparsable or out-of-range input is caught and returns 0.
                return Convert.ToInt32(var);
            }
            catch { return 0; }
        }

        /// <summary>
        /// 字符串是否为空
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool isNull(string str)
        {
            if (string.IsNullOrWhiteSpace(str))
                return true;
            else
                return false;
        }
        /// <summary>
        /// DataTable列表是否（null||0行值）
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static bool isNull(DataTable dt)
        {
            if (dt == null || dt.Rows.Count <= 0)
                return true;
            else
                return false;
        }
        /// <summary>
        /// DataSet列表是否（null||无表||0行值）
        /// </summary>
        /// <param name="ds"></param>
        /// <returns></returns>
        public static bool isNull(DataSet ds)
        {
            // Only the first table is checked; a data set whose first table has no rows counts as
            // empty even if later tables have rows.
            if (ds == null || ds.Tables == null || ds.Tables.Count <= 0 || isNull(ds.Tables[0]))
                return true;
            else
                return false;
        }
        /// <summary>
        /// 格式化运行时间
        /// </summary>
        public static string timeFormate()
        {
            string r = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            return r;
        }
        /// <summary>
        /// MD5加密算法 32位
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string ToMD5(string str)
        {
            // Returns the MD5 digest as a 32-character hexadecimal string.
            return FormsAuthentication.HashPasswordForStoringInConfigFile(str, "MD5");
        }
        /// <summary>
        /// 获取表格第一列第一行值
        /// </summary>
        /// <param name="ds"></param>
        /// <returns></returns>
        public static string GetCol0Row0(DataSet ds)
        {
            try
            {
                return GetCol0Row0(ds.Tables[0]);
            }
            catch { return null; }
        }
        /// <summary>
        /// 获取表格第一列第一行值
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static string GetCol0Row0(DataTable dt)
        {
            try
            {
                // A null table or one with no rows throws and the catch returns null, while a
                // DBNull cell converts to an empty string; callers therefore see null for a
                // missing cell and "" for a database null.
                return Convert.ToString(dt.Rows[0][0]);
            }
            catch { return null; }
        }
    }
}
