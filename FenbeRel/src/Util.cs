/*
 * Static helpers that turn values into strings, decimals and ints, with 0 as the fallback on bad
 * input. They treat blank strings, empty tables and empty DataSets as null, build time strings,
 * hash text with MD5 and read the first cell of a result.
 */
using System;
using System.Data;
using FenbeRel.Model;
using DBACCESS;

namespace FenbeRel
{
    /// <summary>
    /// 一些工具类方法
    /// </summary>
    public class Util
    {
        /// <summary>
        /// 格式化数据,为插入数据里数据
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static string FormatDBdata(object item)
        {
            try
            {
                // A null item throws NullReferenceException at GetType, which is rethrown.
                // Decimals and other values use Convert.ToString, and DateTime uses yyyy-MM-dd
                // HH:mm:ss.
                if (item.GetType() == typeof(decimal))
                {
                    return Convert.ToString(item);
                }
                else if (item.GetType() == typeof(DateTime))
                {
                    var data = String.Format("{0:yyyy-MM-dd HH:mm:ss}", item);
                    return data;
                }
                else
                    return Convert.ToString(item);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static decimal ToDecimal(Object obj)
        {
            // Null and "" both concatenate to "" and give 0. The "#.#########" format drops
            // trailing zeros and keeps at most nine decimals, so 1.500 gives "1.5". Zero formats
            // as "", hence the "0" substitution. Any conversion failure also returns 0.
            if (obj + "" != "")
            {
                try
                {
                    decimal a = Convert.ToDecimal(obj);
                    string strPoint = a.ToString("#.#########");
                    if (strPoint == "") { strPoint = "0"; }
                    a = decimal.Parse(strPoint);
                    return a;
                }
                catch
                {
                    return decimal.Parse("0.0");
                }
            }
            else
                return decimal.Parse("0.0");

        }

        public static decimal ToDecimal(Object obj, int digit)
        {
            if (obj + "" != "")
            {
                try
                {
                    decimal a = Convert.ToDecimal(obj);
                    string strPoint = a.ToString("#.#########");
                    if (strPoint == "") { strPoint = "0"; }
                    a = decimal.Parse(strPoint);
                    // After trimming, the value is rounded half away from zero, so 2.345 with
                    // digit 2 gives 2.35.
                    return decimal.Round(a, digit, MidpointRounding.AwayFromZero);
                }
                catch
                {
                    return decimal.Parse("0.0");
                }
            }
            else
                return decimal.Parse("0.0");

        }

        public static int ToInt(Object var)
        {
            try
            {
                // Null converts to 0, and text that is not an integer, such as "12.5", throws and
                // gives 0. A double is rounded to even, so 2.5 gives 2.
                return Convert.ToInt32(var);

            }
            catch
            {
                return 0;
            }
        }

        public static bool isNull(string str)
        {

            // Whitespace-only text counts as null.
            if (string.IsNullOrWhiteSpace(str))
            {
                return true;
            }
            return false;
        }

        public static bool isNull(DataTable dt)
        {
            // A table with zero rows counts as null.
            if (dt == null || dt.Rows.Count <= 0)
            {
                return true;
            }
            return false;
        }


        public static bool isNull(DataSet ds)
        {
            // Only the first table is examined, so a DataSet whose first table is empty counts as
            // null even if later tables have rows.
            if (ds == null || ds.Tables == null || ds.Tables.Count <= 0 || isNull(ds.Tables[0]))
            {
                return true;
            }
            return false;
        }

        public static string timeFormat()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }



        public static string timeFormat4Unique()
        {
            // Millisecond stamp; two calls within the same millisecond return the same string.
            return DateTime.Now.ToString("yyyyMMddHHmmssfff");
        }

        public static string timeFormatBegin()
        {
            // The date of today with the time fixed to the start or, below, the end of the day,
            // for inclusive range filters.
            return DateTime.Now.ToString("yyyy-MM-dd 00:00:00");
        }

        public static string timeFormatEnd()
        {
            return DateTime.Now.ToString("yyyy-MM-dd 23:59:59");
        }
        public static string timeFormat(DateTime time)
        {
            return time.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public static string ToMD5(String str)
        {
            // FormsAuthentication.HashPasswordForStoringInConfigFile returns the MD5 digest as
            // uppercase hex.
            return System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(str, "MD5");
        }

        public static String GetCol0Row0(DataSet ds)
        {
            try
            {
                // Any failure, such as a null DataSet or no tables, returns null.
                return GetCol0Row0(ds.Tables[0]);
            }
            catch
            {
                return null;
            }
        }

        public static String GetCol0Row0(DataTable dt)
        {
            try
            {
                // A DBNull cell becomes "" through concatenation, while an empty table throws and
                // returns null, so null and "" mean different things.
                return dt.Rows[0][0] + "";
            }
            catch
            {
                return null;
            }
        }

        public static String GetRow0ByColName(DataTable dt, string ColName)
        {
            try
            {
                // An unknown column name or an empty table returns null.
                return dt.Rows[0][ColName] + "";
            }
            catch
            {
                return null;
            }
        }
    }
}
