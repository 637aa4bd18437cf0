/*
 * Helpers for the API layer: null-tolerant numeric conversions, emptiness checks on strings,
 * DataTables and DataSets, and builders that turn string arrays into all-string DataTables. Both
 * Convert2TableOnlyValue overloads fill a table made by Convert2TableOnlyColumn and report errors
 * through a return string rather than an exception. Binary serialization helpers can be chained
 * with Compression to give deflate-compressed bytes. For JSON responses,
 * JsonSerializerBySingleData produces a string that GZipCompressString turns into gzip bytes
 * encoded as Base64. Most converters swallow exceptions and return 0, null or an error string.
 */
using BrivoVio;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using System.ServiceModel.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
using System.ServiceModel;
using System.IO;
using BrivoVio.Model;
using System.Data;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;

using System.Runtime.Serialization.Json;
using System.IO.Compression;

namespace ZenleRix.api
{
    public class Util
    {
        /// <summary>
        /// Converts any value to a decimal with at most nine fractional digits and trailing zeros
        /// removed. Null, empty text and values that cannot be converted all yield 0.
        /// </summary>
        public static decimal ToDecimal(object obj)
        {
            // Concatenating with "" turns null into "", so null and empty strings both skip the
            // conversion and return 0.
            if (obj + "" != "")
            {
                try
                {
                    decimal result = Convert.ToDecimal(obj);
                    // The custom format rounds to nine decimals and drops trailing zeros and a
                    // leading zero, so 1.2300 becomes "1.23" and 0.5 becomes ".5". Formatting and
                    // parsing both use the current culture, so the round trip stays consistent.
                    string str = result.ToString("#.#########");
                    // The "#" pattern prints nothing for zero, so without this step decimal.Parse
                    // would throw on "" and the result would be 0 only through the catch.
                    if (str == "")
                    {
                        str = "0";
                    }
                    result = decimal.Parse(str);
                    return result;
                }
                catch
                {
                    // Covers conversion failures such as "abc" or an overflow beyond the decimal
                    // range.
                    return 0.0m;
                }
            }
            return 0.0m;
        }
        /// <summary>
        /// Same normalisation as the one-argument overload, then rounds half away from zero to the
        /// requested number of digits. For example, 2.345 with digit 2 gives 2.35, and -2.345 gives
        /// -2.35.
        /// </summary>
        public static decimal ToDecimal(object obj, int digit)
        {
            if (obj + "" != "")
            {
                try
                {
                    decimal result = Convert.ToDecimal(obj);
                    string str = result.ToString("#.#########");
                    if (str == "")
                    {
                        str = "0";
                    }
                    result = decimal.Parse(str);
                    // A negative digit or one above 28 makes decimal.Round throw, and the catch
                    // then returns 0.
                    return decimal.Round(result, digit, MidpointRounding.AwayFromZero);
                }
                catch
                {
                    return 0.0m;
                }
            }
            return 0.0m;
        }
        /// <summary>
        /// Returns 0 for values Convert.ToInt32 rejects, such as text that is not an integer or
        /// values outside the int range. Convert.ToInt32 returns 0 for null without throwing.
        /// </summary>
        public static int ToInt(object var)
        {
            try
            {
                return Convert.ToInt32(var);
            }
            catch
            {
                return 0;
            }
        }
        public static bool isNull(System.String str)
        {
            // Whitespace-only text counts as empty, the same as null and "".
            if (string.IsNullOrWhiteSpace(str))
                return true;
            return false;
        }
        /// <summary>
        /// A table with columns but no rows counts as empty.
        /// </summary>
        public static bool isNull(DataTable dt)
        {
            if (dt == null || dt.Rows.Count <= 0)
                return true;
            return false;
        }
        public static bool isNull(DataSet ds)
        {
            // Looks only at the first table, so a DataSet whose first table is empty counts as
            // empty even when later tables hold rows.
            if (ds == null || ds.Tables == null || ds.Tables.Count <= 0 || isNull(ds.Tables[0]))
                return true;
            return false;
        }
        /// <summary>
        /// Returns the first cell of the first table as text. Any missing table, row or column
        /// gives null through the catch in either overload.
        /// </summary>
        public static string GetCol0Row0(DataSet ds)
        {
            try
            {
                return GetCol0Row0(ds.Tables[0]);
            }
            catch
            {
                return null;
            }
        }
        public static string GetCol0Row0(DataTable dt)
        {
            try
            {
                // A DBNull cell becomes "" through the concatenation, so "" means an empty cell
                // and null means the cell does not exist.
                return dt.Rows[0][0] + "";
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Builds an empty table whose columns are all of type string, in the given order. A
        /// duplicate name makes Columns.Add throw.
        /// </summary>
        public static DataTable Convert2TableOnlyColumn(String[] ColumnNames)
        {
            DataTable dataTable = new DataTable();
            foreach (string item in ColumnNames)
            {
                dataTable.Columns.Add(item, typeof(string));
            }
            return dataTable;
        }
        /// <summary>
        /// Appends one row per string array, taking cells by position up to the table's column
        /// count. Returns "0" on success, or the failing column's name followed by an error text.
        /// </summary>
        public static string Convert2TableOnlyValue(DataTable dt, System.Collections.Generic.List<string[]> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                DataRow dataRow = dt.NewRow();

                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    try
                    {
                        // A null cell is stored as DBNull so that it stays distinct from an empty
                        // string.
                        if (list[i][j] == null)
                        {
                            dataRow[j] = DBNull.Value;
                        }
                        else
                        {
                            dataRow[j] = list[i][j] + "";
                        }

                    }
                    catch
                    {
                        // An array shorter than the table's column count lands here. The
                        // half-built row is dropped, but rows added in earlier passes stay in the
                        // table.
                        return dt.Columns[j].ColumnName + ": 列数据类型错误";
                    }
                }
                dt.Rows.Add(dataRow);
            }
            return "0";
        }

        /// <summary>
        /// Same contract as the list overload, but rows come from the first dimension of a 2-D
        /// array and cells are read by [row, column].
        /// </summary>
        public static string Convert2TableOnlyValue(DataTable dt, string[,] Arrays)
        {
            for (int i = 0; i < Arrays.GetLength(0); i++)
            {
                DataRow dataRow = dt.NewRow();

                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    try
                    {
                        // A null array element throws in ToString and is reported as a column
                        // error; it is not stored as DBNull.
                        dataRow[j] = Arrays[i, j].ToString();
                    }
                    catch
                    {
                        return dt.Columns[j].ColumnName + ": 列数据类型错误";
                    }
                }
                dt.Rows.Add(dataRow);
            }
            return "0";
        }

        /// <summary>
        /// Builds a string table in one step. It has no catch, so a null cell or an array with
        /// fewer columns than names throws to the caller.
        /// </summary>
        public static DataTable Convert2Table(String[] ColumnNames, string[,] Arrays)
        {
            DataTable dataTable = new DataTable();
            foreach (string item in ColumnNames)
            {
                dataTable.Columns.Add(item, typeof(string));
            }
            for (int i = 0; i < Arrays.GetLength(0); i++)
            {
                DataRow dataRow = dataTable.NewRow();
                for (int j = 0; j < ColumnNames.Length; j++)
                {
                    // Extra array columns beyond ColumnNames.Length are ignored.
                    dataRow[j] = Arrays[i, j].ToString();
                }
                dataTable.Rows.Add(dataRow);
            }

            return dataTable;
        }

        /// <summary>
        /// Column names are generated as col0, col1, and so on from the array's second dimension.
        /// For a 3x2 array this gives three rows under col0 and col1.
        /// </summary>
        public static DataTable Convert2Table(string[,] Arrays)
        {
            DataTable dataTable = new DataTable();
            for (int j = 0; j < Arrays.GetLength(1); j++)
            {
                dataTable.Columns.Add("col" + j.ToString(), typeof(string));
            }

            for (int i = 0; i < Arrays.GetLength(0); i++)
            {
                DataRow dataRow = dataTable.NewRow();
                for (int j = 0; j < Arrays.GetLength(1); j++)
                {
                    dataRow[j] = Arrays[i, j].ToString();
                }
                dataTable.Rows.Add(dataRow);
            }
            return dataTable;
        }


        public static string ToMD5(string str)
        {
            // Hashes the string using the MD5 option of FormsAuthentication's password-hashing
            // helper.
            return FormsAuthentication.HashPasswordForStoringInConfigFile(str, "MD5");
        }
        /// <summary>
        /// 将一个object对象序列化，返回一个byte[]         
        /// </summary>
        /// <param name="obj">能序列化的对象</param>
        /// <returns></returns>
        public static byte[] Obj2ByteAndCompress(object obj)
        {
            // BinaryFormatter requires the object graph to be serializable. ByteCompressed2Object
            // reverses this pipeline.
            IFormatter formatter = new BinaryFormatter();
            MemoryStream ms = new MemoryStream();
            formatter.Serialize(ms, obj);
            byte[] buf = ms.ToArray();
            ms.Close();
            // Returns null when compression fails, because Compression swallows errors.
            byte[] cmp = Compression(buf, CompressionMode.Compress);

            return cmp;
        }


        /// <summary>
        /// 将一个序列化后的byte[]数组还原         
        /// </summary>
        /// <param name="byteCompress"></param>
        /// <returns></returns>
        protected static Object ByteCompressed2Object(Byte[] byteCompress)
        {

            // The input must come from Obj2ByteAndCompress. If decompression fails, byteDeCom is
            // null and the next line throws.
            byte[] byteDeCom = Compression(byteCompress, CompressionMode.Decompress);
            MemoryStream ms = new MemoryStream(byteDeCom, 0, byteDeCom.Length);
            BinaryFormatter formatter = new BinaryFormatter();

            return formatter.Deserialize(ms);
        }


        /// <summary>
        /// 二进制序列化object 将表对象序列化成字节数组
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        protected static byte[] ObjectToByteArray(Object o)
        {
            // Serializes without compression, so the result pairs with ByteArrayToObject and not
            // with ByteCompressed2Object.
            MemoryStream memoryStream = new MemoryStream();//建立一个内存流
            BinaryFormatter formatter = new BinaryFormatter();//建立一个序列化的操作对象
            formatter.Serialize(memoryStream, o);//把对象序列化到内存流
            memoryStream.Close();
            // MemoryStream.ToArray still returns the contents after Close, so calling Close first
            // does not lose data.
            return memoryStream.ToArray();
        }

        /// <summary>
        /// 反序列化成对象
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        protected static Object ByteArrayToObject(Byte[] b)
        {
            // Expects bytes produced by ObjectToByteArray. Compressed bytes will not deserialize
            // here.
            MemoryStream memoryStream = new MemoryStream(b, 0, b.Length);//把字节数组填充到内存流
            BinaryFormatter formatter = new BinaryFormatter();//建立一个序列化的操作对象
            return formatter.Deserialize(memoryStream);//从内存流中返回序列化对象
        }

        /// <summary>
        /// 压缩与解压
        /// </summary>
        /// <param name="data"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        public static byte[] Compression(byte[] data, CompressionMode mode)
        {
            // Held outside the try so that both the catch and the finally can close it. Closing a
            // stream twice has no further effect.
            DeflateStream myStream = null;
            try
            {

                if (mode == CompressionMode.Compress)
                {
                    //　压缩
                    MemoryStream buffer = new MemoryStream();
                    // leaveOpen is true so the underlying buffer survives closing the deflate
                    // stream and can still be read.
                    myStream = new DeflateStream(buffer, mode, true);
                    myStream.Write(data, 0, data.Length);
                    // Closing flushes the final deflate block. Reading the buffer before this line
                    // would give truncated output.
                    myStream.Close();
                    return buffer.ToArray();
                }
                else
                {
                    //　解压
                    MemoryStream memo = new MemoryStream();
                    memo.Write(data, 0, data.Length);
                    memo.Flush();
                    // Rewinds so the deflate stream reads the compressed data from the start
                    // rather than from the end of what was just written.
                    memo.Position = 0;

                    myStream = new DeflateStream(memo, mode, true);

                    MemoryStream buffer = new MemoryStream();
                    int blockSize = 1024;
                    byte[] bytes = new byte[blockSize];
                    int read = 0;
                    do
                    {
                        // Reads decompressed data in 1 KB chunks. When a read returns 0, a second
                        // read is attempted, and the loop ends only when that second read also
                        // returns 0.
                        read = myStream.Read(bytes, 0, blockSize);
                        if (read == 0)
                            read = myStream.Read(bytes, 0, blockSize);
                        buffer.Write(bytes, 0, read);
                    }
                    while (read != 0);
                    myStream.Close();
                    return buffer.ToArray();
                }
            }
            catch
            {
                if (myStream != null)
                    myStream.Close();
                // Any failure, such as data that is not deflate-formatted, returns null instead of
                // throwing.
                return null;
            }
            finally
            {
                if (myStream != null)
                    myStream.Close();
            }
        }

        /// <summary>
        /// 用DataContractJsonSerializer类将对象序列化成json数据
        /// </summary>
        /// <typeparam name="T">类型</typeparam>
        /// <param name="t">序列化对象</param>
        /// <returns>json字符串</returns>
        public static string JsonSerializerBySingleData<T>(T t)
        {
            //序列化单个数据对象 
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
            MemoryStream ms = new MemoryStream();
            // The serializer writes UTF-8, so decoding the buffer with UTF-8 gives back the JSON
            // text.
            serializer.WriteObject(ms, t);
            string jsonString = Encoding.UTF8.GetString(ms.ToArray());
            ms.Close();
            return jsonString;

        }

        public static string GZipCompressString(string rawString)
        {
            // Null or empty input returns "" without running compression.
            if (string.IsNullOrEmpty(rawString) || rawString.Length == 0)
            {
                return "";
            }
            else
            {
                byte[] rawData = System.Text.Encoding.UTF8.GetBytes(rawString.ToString());
                byte[] zippedData = Compress(rawData);
                // The gzip bytes are Base64-encoded so they can travel inside a JSON string field.
                return Convert.ToBase64String(zippedData);

            }

        }

        private static byte[] Compress(byte[] rawData)
        {
            MemoryStream ms = new MemoryStream();
            // leaveOpen keeps ms usable after the gzip stream is closed. Close writes the gzip
            // trailer before ms.ToArray reads the bytes.
            GZipStream compressedzipStream = new GZipStream(ms, CompressionMode.Compress, true);
            compressedzipStream.Write(rawData, 0, rawData.Length);
            compressedzipStream.Close();
            return ms.ToArray();
        }
    }
}
