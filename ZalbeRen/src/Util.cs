/*
 * Static helpers that turn loosely typed database values and input into strings, decimals and
 * ints, test common containers for emptiness, and read the first cell of a result. The numeric
 * converters swallow errors and fall back to zero, whereas FormatDBdata lets its exceptions
 * escape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Security;
using System.Data;

namespace ZalbeRen
{
    public class Util
    {
        /// <summary>
        /// 格式化数据，常用于转换DataRow值
        /// </summary>
        public static String FormatDBdata(object item)
        {
            try
            {
                // A null item throws here because GetType is called on it; DBNull falls to the
                // last branch and becomes an empty string.
                if (item.GetType() == typeof(Decimal))
                {
                    return Convert.ToString(item);
                }
                else if (item.GetType() == typeof(DateTime))
                {
                    // Dates use the same yyyy-MM-dd HH:mm:ss layout as TimeNow.
                    return string.Format("{0:yyyy-MM-dd HH:mm:ss}", item);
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
        /// 安全转换数字 限制小数位数
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static decimal ToDecimal(object obj)
        {
            // Null and empty strings both concatenate to "", so they return zero without
            // attempting a conversion.
            if (obj + "" == "")
            {
                return 0.0m;
            }
            else
            {
                try
                {
                    decimal d = Convert.ToDecimal(obj);
                    // The format keeps at most nine decimal places, rounding any beyond, and drops
                    // trailing zeros, so 1.50m gives "1.5". Zero formats as an empty string, which
                    // is why it is replaced with "0" before parsing.
                    string str = d.ToString("#.#########");
                    if (str == "")
                    {
                        str = "0";
                    }
                    return decimal.Parse(str);
                }
                catch
                {
                    // Any unconvertible input, such as non-numeric text, yields zero instead of an
                    // exception.
                    return 0.0m;
                }
            }
        }

        public static decimal ToDecimal(object obj, int digit)
        {
            // Midpoints round away from zero, so 2.345 with digit 2 gives 2.35.
            return decimal.Round(Util.ToDecimal(obj), digit, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// 安全转换为字符
        /// </summary>
        /// <param name="var"></param>
        /// <returns></returns>
        public static String ToIntStr(object var)
        {
            try
            {
                string str = var.ToString().Trim();
                // Floor rounds toward negative infinity: "3.9" gives "3" but "-2.5" gives "-3". A
                // null argument or non-numeric text lands in the catch and returns "0".
                return Math.Floor(Double.Parse(str)).ToString();
            }
            catch
            {
                return "0";
            }
        }

        public static int ToInt(object var)
        {
            try
            {
                // Values beyond the int range, or ones whose string came out in exponent form,
                // fail here and return 0.
                return Convert.ToInt32(ToIntStr(var));
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// 判断为空
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static Boolean isNull(String str)
        {
            // Whitespace-only strings count as empty.
            if (String.IsNullOrWhiteSpace(str))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 判断为空
        /// </summary>
        /// <param name="arr"></param>
        /// <returns></returns>
        public static Boolean isNull(String[] arr)
        {
            if (arr == null || arr.Length <= 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 为空
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static Boolean isNull(List<object> list)
        {
            if (list == null || list.Count <= 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 表格为空
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static Boolean isNull(DataTable dt)
        {
            if (dt == null || dt.Rows.Count <= 0)
            {
                return true;
            }
            return false;
        }
        public static Boolean isNull(DataSet ds)
        {
            // Only the first table is checked for rows; later tables are ignored.
            if (ds == null || ds.Tables == null || ds.Tables.Count <= 0 || isNull(ds.Tables[0]))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 返回时间
        /// </summary>
        /// <returns></returns>
        public static String TimeNow()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }
        /// <summary>
        /// 字符串变MD5
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static String ToMD5(String str)
        {
            return FormsAuthentication.HashPasswordForStoringInConfigFile(str, "MD5");
        }
        public static String GetFirst(DataTable dt)
        {
            if (isNull(dt))
            {
                return null;
            }
            // isNull guarantees at least one row here; a DBNull cell becomes an empty string, so a
            // null result means only that there were no rows.
            return dt.Rows[0][0] + "";
        }
        public static String GetFirst(DataSet ds)
        {
            if (isNull(ds))
            {
                return null;
            }
            return ds.Tables[0].Rows[0][0] + "";
        }
    }
}
