/*
 * Static helpers that turn loosely typed values, often database cells, into decimals, integers and
 * strings, returning zero or empty text instead of throwing on bad input. The emptiness checks
 * treat whitespace text, tables with no rows, and data sets whose first table has no rows as
 * empty. A DataSet or DataTable is packed by BinaryFormatter serialization followed by Deflate
 * compression through Compression, and ByteToDataSet undoes these two steps in reverse order. The
 * remaining helpers format the current time, produce an MD5 hash string and read one column from a
 * table's first row.
 */
using System;
using System.Data;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Web.Security;

namespace BrivoVio
{
    public class Util
    {
        #region 判断类型
        public static decimal ToDecimal(object obj)
        {
            // Concatenating with an empty string turns null into "", so null, DBNull and empty
            // text all skip conversion and yield 0.
            if ((obj + "") != "")
            {
                try
                {
                    decimal dec = Convert.ToDecimal(obj);
                    // Formatting with up to nine optional decimals and parsing again rounds to
                    // nine places and drops trailing zeros, e.g. 1.50 becomes "1.5" and then 1.5;
                    // zero formats as an empty string, hence the fallback to "0".
                    string str = dec.ToString("#.#########");
                    if (str == "")
                    {
                        str = "0";
                    }
                    dec = decimal.Parse(str);
                    return dec;
                }
                catch
                {
                    // Any value Convert.ToDecimal rejects, such as non-numeric text, becomes 0.
                    return 0.0M;
                }
            }
            else
            {
                return 0.0M;
            }
        }

        public static decimal ToDecimal(object obj,int digit)
        {
            if ((obj + "") != "")
            {
                try
                {
                    decimal dec = Convert.ToDecimal(obj);
                    string str = dec.ToString("#.#########");
                    if (str == "")
                    {
                        str = "0";
                    }
                    dec = decimal.Parse(str);
                    // Halves round away from zero, so 2.345 with digit 2 gives 2.35 and -2.345
                    // gives -2.35; a digit outside 0 to 28 throws inside the try and so returns 0.
                    return decimal.Round(dec, digit, MidpointRounding.AwayFromZero);
                }
                catch
                {
                    return 0.0M;
                }
            }
            else
            {
                return 0.0M;
            }
        }
        public static string ToIntStr(object var)
        {
            try
            {
                string value = var.ToString().Trim();
                // Flooring rounds toward negative infinity, so "3.9" gives "3" and "-2.5" gives
                // "-3"; null or unparsable input falls into the catch and yields "0".
                double d = Math.Floor(double.Parse(value));

                return d.ToString();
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
                // Goes through the floored string, so a value whose text does not parse as an
                // Int32, such as one beyond its range, returns 0.
                return Convert.ToInt32(ToIntStr(var));
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// 取值的文本(null 与 DBNull 为空串)
        /// </summary>
        public static string ToString(object obj)
        {
            return Convert.ToString(obj);
        }
        #endregion

        #region 判断是否为空
        public static Boolean isNull(string str)
        {
            // Whitespace-only text counts as empty, as do null and "".
            if (string.IsNullOrWhiteSpace(str))
            {
                return true;
            }
            return false;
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
            // Only the first table is inspected; rows in later tables do not make the set
            // non-empty.
            if (ds == null || ds.Tables == null || ds.Tables.Count <= 0 || isNull(ds.Tables[0]))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region 通用
        /// <summary>
        /// 获取时间格式(都使用yyyy-MM-dd HH:mm:ss 2.0版除外) 
        /// </summary>
        /// <returns></returns>
        public static string timeFormate()
        {
            // Uses local time on a 24-hour clock, e.g. 2:05 pm prints as 14:05:00.
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public static string ToMD5(string str)
        {
            // Hashes the text with MD5 through the ASP.NET forms helper and returns the digest as
            // a hexadecimal string.
            return FormsAuthentication.HashPasswordForStoringInConfigFile(str, "MD5");
        }
        #endregion

        #region 序列化输出 压缩及解压
        public static DataSet ByteToDataSet(byte[] buffer)
        {
            DataSet ds = null;
            //解压方法
            byte[] decompressedData = Compression(buffer, System.IO.Compression.CompressionMode.Decompress);
            // If inflating failed, Compression returned null and this constructor throws, so bad
            // input surfaces as an exception rather than a null DataSet.
            MemoryStream tM = new MemoryStream(decompressedData);
            IFormatter f = new BinaryFormatter();

            ds = ((DataSet)(f.Deserialize(tM)));
            tM.Close();
            return ds;
        }

        public static byte[] DataSetToByte(DataSet tempDS)
        {
            IFormatter f = new BinaryFormatter();
            MemoryStream tm = new MemoryStream();
            // Serialization must come before compression, because ByteToDataSet inflates first and
            // then deserializes.
            f.Serialize(tm, tempDS);
            byte[] tB = tm.ToArray();

            tm.Close();
            //压缩方法
            byte[] tb1 = Compression(tB, System.IO.Compression.CompressionMode.Compress);
            return tb1;
        }

        public static byte[] DataTableToByte(DataTable tempTable)
        {
            IFormatter f = new BinaryFormatter();
            MemoryStream tm = new MemoryStream();
            f.Serialize(tm, tempTable);
            byte[] tB = tm.ToArray();
            tm.Close();
            //压缩方法
            byte[] tb1 = Compression(tB, System.IO.Compression.CompressionMode.Compress);
            return tb1;
        }
        /// <summary>
        /// 压缩及解压
        /// </summary>
        /// <param name="data">需处理的转台数据</param>
        /// <param name="mode">压缩还是解压 压缩使用Compress  解压使用Decompress</param>
        /// <returns></returns>
        public static byte[] Compression(byte[] data, System.IO.Compression.CompressionMode mode)
        {
            System.IO.Compression.DeflateStream objDeflateStream = null;
            try
            {
                if (mode == System.IO.Compression.CompressionMode.Compress)
                {
                    //压缩
                    MemoryStream objMemoryStream = new MemoryStream();
                    // leaveOpen is true so that closing the deflate stream writes its final block
                    // while the memory stream stays readable; ToArray has to follow Close, or the
                    // output is incomplete.
                    objDeflateStream = new System.IO.Compression.DeflateStream(objMemoryStream, mode, true);
                    objDeflateStream.Write(data, 0, data.Length);
                    objDeflateStream.Close();
                    return objMemoryStream.ToArray();
                }
                else
                {
                    //解压
                    MemoryStream objMemoryStream = new MemoryStream();
                    objMemoryStream.Write(data, 0, data.Length);
                    objMemoryStream.Flush();
                    // Writing left the position at the end, so without this rewind the deflate
                    // stream would read nothing.
                    objMemoryStream.Position = 0;
                    objDeflateStream = new System.IO.Compression.DeflateStream(objMemoryStream, mode, true);
                    MemoryStream dds = new MemoryStream();
                    int uint_BlockSize = 1024;
                    byte[] gzipData = new byte[uint_BlockSize];
                    int iRes = 0;
                    do
                    {
                        // Reads 1024-byte blocks until Read returns 0; a zero result is retried
                        // once before the loop ends, and each block is appended to dds.
                        iRes = objDeflateStream.Read(gzipData, 0, uint_BlockSize);
                        if (iRes == 0)
                            iRes = objDeflateStream.Read(gzipData, 0, uint_BlockSize);
                        dds.Write(gzipData, 0, iRes);
                    } while (iRes != 0);
                    objDeflateStream.Close();
                    return dds.ToArray();
                }
            }
            catch
            {
                // Any failure, such as corrupt input or a null array, returns null instead of
                // throwing.
                if (objDeflateStream != null)
                    objDeflateStream.Close();
                return null;
            }
            finally
            {
                // Closing again is harmless, since closing an already closed stream has no further
                // effect.
                if (objDeflateStream != null)
                    objDeflateStream.Close();
            }
        }
        #endregion
        #region 获取第一行的列
        /// <summary>
        /// 获取表结果第一行中列名
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="ColName"></param>
        /// <returns></returns>
        public static string GetRow0ByColName(DataTable dt, string ColName)
        {
            try
            {
                // Concatenation turns a DBNull or null cell into "", while a null table, no rows
                // or an unknown column throws and gives null, so callers can tell a missing value
                // from an empty one.
                return dt.Rows[0][ColName] + "";
            }
            catch
            {
                return null;
            }
        }
        #endregion
    }
}
