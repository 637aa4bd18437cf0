/*
 * Static helpers for report and language code. They load report XML, track the UI language and
 * each module's data-language choice, and detect a web host to pick a base folder. They also
 * convert between DbType, CLR types, SQL type names, report type names, MIME types and condition
 * labels, and encrypt strings with DES. The language state lives in static fields. The
 * SystemLanguage setter switches the thread's UI culture and empties the per-module choices.
 * InitLanInfo fills the language-code map and sets AllowDataLan. GetLanCode reads both through
 * GetUserDataLan. Only web detection takes a lock.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using LanguageResource.Enums;
using LanguageResource.IBLL;

namespace LanguageResource.Common
{
    public class Global
    {
        #region Public const

        public const string SPLITSYMBOL = "@";
        public const string TABLEHOLDER = "[*]";
        public const string COLUMNSYMBOL = "_";

        #endregion

        #region Load Report XDocument

        /// <summary>
        /// Loads the report named by _currentReportPath. While that field still holds its initial
        /// string.Empty, the overload below returns an empty XDocument without touching any file.
        /// </summary>
        public static XDocument GetReportXDocument()
        {

            return GetReportXDocument(_currentReportPath);
        }

        /// <summary>
        /// A null or empty name yields a new XDocument with no root. Any other name is read by
        /// whichever IFileReadWrite strategy the factory returns, so path rules and I/O errors come
        /// from that strategy.
        /// </summary>
        public static XDocument GetReportXDocument(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return new XDocument();
            }
            IFileReadWrite fileReadWriteStrategy = FileReadWriteStrategyFactory.GetFileReadWriteStrategy();
            return fileReadWriteStrategy.ReadXmlToXDocument(fileName);
        }

        /// <summary>
        /// Parses report XML held in a string rather than a file. Null or empty input yields an
        /// empty XDocument, and malformed XML throws from XDocument.Load.
        /// </summary>
        public static XDocument CreateReportXDocument(string xmlData)
        {
            if (string.IsNullOrEmpty(xmlData))
            {
                return new XDocument();
            }
            StringReader stringReader = new StringReader(xmlData);
            XmlReader xmlReader = XmlReader.Create(stringReader);
            // PreserveWhitespace keeps whitespace text nodes, so a document written back out keeps
            // its original layout.
            XDocument document = XDocument.Load(xmlReader, LoadOptions.PreserveWhitespace);
            return document;
        }

        #endregion

        #region

        /// <summary>
        /// Stores the language code, then sets the current thread's UI culture to match, so
        /// resource lookups on this thread follow it. Only the calling thread changes; other
        /// threads keep their culture.
        /// </summary>
        public static string SystemLanguage
        {
            get
            {
                return systemLanguage;
            }
            set
            {
                systemLanguage = value;

                // Codes are matched case-sensitively, so "cn" or any unlisted code lands in the
                // default branch and gets zh-CN.
                switch (systemLanguage)
                {
                    case "CN":
                        Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture("zh-CN");
                        break;
                    case "TW":
                        Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture("zh-TW");
                        break;
                    case "EN":
                        Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture("en-US");
                        break;
                    case "JP":
                        Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture("zh-CN");
                        break;
                    case "KR":
                        Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture("vi-VN");
                        break;
                    default:
                        Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture("zh-CN");
                        break;
                }

                // A language change discards every module's stored data-language number, so
                // GetUserDataLan returns DefaultUserDataLan until SetUserDataLan is called again.
                ClearUserDataLan();
            }
        }

        /// <summary>
        /// This initial value is assigned to the field directly, not through the setter, so the
        /// thread culture stays unchanged until SystemLanguage is assigned.
        /// </summary>
        private static string systemLanguage = "CN";

        /// <summary>
        /// Creates the module map on first use, or empties it. Keys compare case-insensitively,
        /// matching SetUserDataLan.
        /// </summary>
        public static void ClearUserDataLan()
        {
            if (userDataLanDic == null)
            {
                userDataLanDic = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            }
            else
            {
                userDataLanDic.Clear();
            }
        }

        /// <summary>
        /// Fallback data-language number that GetUserDataLan returns whenever no module-specific
        /// value applies.
        /// </summary>
        private static int defaultUserDataLan = 0;
        public static int DefaultUserDataLan
        {
            get { return defaultUserDataLan; }
            set { defaultUserDataLan = value; }
        }

        /// <summary>
        /// Master switch for per-module data languages. InitLanInfo overwrites it whenever it
        /// receives a non-empty table, so a value set through the property earlier may not survive
        /// initialization.
        /// </summary>
        private static bool allowDataLan = false;
        public static bool AllowDataLan
        {
            get
            {
                return allowDataLan;
            }
            set
            {
                allowDataLan = value;
            }
        }

        /// <summary>
        /// Same lazy create-or-clear pattern as ClearUserDataLan, for the map from Lan text to
        /// language code.
        /// </summary>
        private static void ClearLanInfo()
        {
            if (lanInfoDic == null)
            {
                lanInfoDic = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            }
            else
            {
                lanInfoDic.Clear();
            }
        }

        /// <summary>
        /// Rebuilds the language map from rows whose AllowDataLan column is 1, keyed by trimmed Lan
        /// and mapping to trimmed LanCode. For example, flagged rows (1,"CN") and (2,"EN") give
        /// {"1":"CN","2":"EN"} and AllowDataLan true. Data languages are enabled only when at least
        /// two rows qualify. With a single qualifying row, the map stays empty and the flag becomes
        /// false. A null or empty table only clears the map and leaves AllowDataLan as it was.
        /// </summary>
        public static void InitLanInfo(DataTable dtLanInfo)
        {
            ClearLanInfo();
            if (dtLanInfo != null && dtLanInfo.Rows.Count > 0)
            {
                // A DataTable.Select filter. isnull turns a DBNull flag into 0, so rows without a
                // value are excluded.
                string str = string.Format("isnull({0},0) = 1 ", "AllowDataLan");
                DataRow[] drs = dtLanInfo.Select(str);
                if (drs != null && drs.Length > 1)
                {
                    foreach (var dr in drs)
                    {
                        // Dictionary.Add throws on a Lan value that repeats, ignoring case. The
                        // map then keeps only the rows added before the repeat, and the flag is
                        // not updated.
                        lanInfoDic.Add(dr["Lan"].ToString().Trim(), dr["LanCode"].ToString().Trim());
                    }
                    allowDataLan = true;
                }
                else
                {
                    allowDataLan = false;
                }
            }
        }

        /// <summary>
        /// Resolves the language code for a module's data. The module's number, or the default, is
        /// turned into text and looked up in the map built by InitLanInfo. If data languages are
        /// off or there is no entry, SystemLanguage is returned. Example: module set to 2 with map
        /// {"2":"EN"} gives "EN", while module set to 3 gives the system code, such as "CN".
        /// </summary>
        public static string GetLanCode(string formModuleCode)
        {
            // The map is keyed by strings, so this int-to-text form must match how the Lan column
            // was written, e.g. 2 becomes "2".
            string lanStr = GetUserDataLan(formModuleCode).ToString().Trim();
            string language = SystemLanguage;

            if (AllowDataLan)
            {
                // Guards the case where AllowDataLan was switched on through its property before
                // InitLanInfo ever ran.
                if (lanInfoDic == null)
                {
                    lanInfoDic = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                }
                if (lanInfoDic.ContainsKey(lanStr))
                {
                    language = lanInfoDic[lanStr];
                }
            }
            return language;
        }


        /// <summary>
        /// Returns the module's stored number. It returns DefaultUserDataLan instead when the code
        /// is null or empty, data languages are off, or nothing was stored. Stored values are kept
        /// while AllowDataLan is false and reappear once it is turned back on.
        /// </summary>
        public static int GetUserDataLan(string formModuleCode)
        {
            if (string.IsNullOrEmpty(formModuleCode) || !AllowDataLan)
            {
                return defaultUserDataLan;
            }
            if (userDataLanDic != null && userDataLanDic.ContainsKey(formModuleCode))
            {
                return userDataLanDic[formModuleCode];
            }
            return defaultUserDataLan;
        }


        /// <summary>
        /// Stores or replaces a module's number. Keys ignore case, so "ModA" and "moda" share one
        /// entry, and null or empty codes are ignored. An entry lasts until SystemLanguage is set
        /// or ClearUserDataLan runs.
        /// </summary>
        public static void SetUserDataLan(string formModuleCode, int lan)
        {
            if (string.IsNullOrEmpty(formModuleCode))
            {
                return;
            }
            if (userDataLanDic == null)
            {
                userDataLanDic = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            }
            if (userDataLanDic.ContainsKey(formModuleCode))
            {
                userDataLanDic[formModuleCode] = lan;
            }
            else
            {
                userDataLanDic.Add(formModuleCode, lan);
            }
        }
        /// <summary>
        /// Module code to data-language number. Created lazily, with case-insensitive keys.
        /// </summary>
        private static Dictionary<string, int> userDataLanDic;
        /// <summary>
        /// Lan text to language code, filled only by InitLanInfo.
        /// </summary>
        private static Dictionary<string, string> lanInfoDic;

        #endregion

        #region Get other information

        /// <summary>
        /// Lock object and tri-state cache for web detection. Null means not yet probed. The first
        /// probe's answer is kept for the life of the process, whatever path later callers pass.
        /// </summary>
        static object objGetPath = new object();
        static bool? isWeb = null;

        /// <summary>
        /// Starts empty, which makes the parameterless GetReportXDocument return an empty document.
        /// </summary>
        private static string _currentReportPath = string.Empty;

        private const string W3SVC_Const = "W3SVC";
        private const string Bin_Const = "Bin";

        /// <summary>
        /// Probes once whether the process runs under a web host. The answer is true if the
        /// AppDomain's friendly name contains W3SVC in any case. Otherwise it is true if the given
        /// directory has a subfolder named Bin in any case. The probe runs inside the lock, so a
        /// second concurrent caller waits and then sees the cached value.
        /// </summary>
        private static void GetIsWeb(string webParentPath)
        {
            try
            {
                lock (objGetPath)
                {
                    if (!isWeb.HasValue)
                    {
                        // Set before the probes, so if reading the directory throws, the cached
                        // answer stays false and the probe is not repeated.
                        isWeb = false;
                        string str2 = Thread.GetDomain().FriendlyName;
                        if (str2.IndexOf(W3SVC_Const, StringComparison.OrdinalIgnoreCase) > -1)
                        {
                            isWeb = true;
                        }
                        if (!isWeb.HasValue || (!isWeb.Value))
                        {
                            DirectoryInfo di = new DirectoryInfo(webParentPath);
                            if (di.Exists)
                            {
                                DirectoryInfo[] dis = di.GetDirectories();
                                if (dis != null && dis.Length > 0)
                                {
                                    foreach (DirectoryInfo subdir in dis)
                                    {
                                        // The true argument makes the comparison ignore case, so
                                        // "bin" and "BIN" also count.
                                        if (string.Compare(subdir.Name, Bin_Const, true) == 0)
                                        {
                                            isWeb = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// Returns the folder that report files are resolved against. Under a web host this is the
        /// base directory plus "Bin" and a trailing separator. Otherwise it is the base directory
        /// itself. Example: base C:\site\ containing a Bin folder gives C:\site\Bin\.
        /// </summary>
        public static string GetParentPath(string currentFloderName)
        {
            string reportPath = string.Empty;
            string webParentPath = AppDomain.CurrentDomain.BaseDirectory;
             GetIsWeb(webParentPath);
            if (isWeb.HasValue && isWeb.Value)
            {
                // Combining "Bin" with the separator appended leaves a trailing separator on the
                // result, so a file name can be concatenated directly.
                reportPath = Path.Combine(webParentPath, string.Format("{0}{1}", Bin_Const, Path.DirectorySeparatorChar));
            }
            else
            {
                reportPath = AppDomain.CurrentDomain.BaseDirectory;
            }
            return reportPath;
        }

        #endregion

        #region DbType

        /// <summary>
        /// True for signed and unsigned 16, 32 and 64-bit integers, float, double and decimal.
        /// Types are compared exactly, so byte, sbyte and nullable types such as int? return false.
        /// </summary>
        public static bool IsNumericType(Type type)
        {
            if (type == typeof(Int32) ||
                type == typeof(Int32) ||
                type == typeof(Int16) ||
                type == typeof(Int64) ||
                type == typeof(float) ||
                type == typeof(decimal) ||
                type == typeof(Decimal) ||
                type == typeof(double) ||
                type == typeof(Double) ||
                type == typeof(UInt32) ||
                type == typeof(UInt16) ||
                type == typeof(UInt32) ||
                type == typeof(UInt64) ||
                type == typeof(Int64) ||
                type == typeof(Int16))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps a DbType to a report type name. Every date and time kind becomes "DateTime",
        /// Currency joins the floating types as "Float", and all integer widths become "Interge".
        /// Any unlisted kind, such as Guid or Byte, becomes "String". The string overload below
        /// maps back but not losslessly: Int32 returns as Int64 and Currency as Double.
        /// </summary>
        public static string ConvertDbType(DbType dbType)
        {
            switch (dbType)
            {
                case DbType.Boolean:
                    return "Boolean";
                case DbType.Date:
                case DbType.DateTime:
                case DbType.Time:
                case DbType.DateTime2:
                case DbType.DateTimeOffset:
                    return "DateTime";
                case DbType.Currency:
                case DbType.Double:
                case DbType.Single:
                    return "Float";
                case DbType.Int16:
                case DbType.Int32:
                case DbType.Int64:
                case DbType.UInt16:
                case DbType.UInt32:
                case DbType.UInt64:
                    return "Interge";
                case DbType.Decimal:
                    return "Decimal";
                case DbType.Binary:
                    return "Binary";
                default: return "String";
            }
        }


        /// <summary>
        /// Case-insensitive inverse of the names above. Integers always come back as Int64 and
        /// "Float" as Double, and a null name throws from ToLower.
        /// </summary>
        public static DbType ConvertDbType(string dbType)
        {
            switch (dbType.ToLower())
            {
                case "boolean":
                    return DbType.Boolean;
                case "datetime":
                    return DbType.DateTime;
                case "float":
                    return DbType.Double;
                case "interge":
                    return DbType.Int64;
                case "decimal":
                    return DbType.Decimal;
                case "binary":
                    return DbType.Binary;
                default: return DbType.String;
            }
        }

        /// <summary>
        /// Maps CLR types with the same widening: the listed signed integers become Int64, and
        /// float and double become Double. Unsigned types, Guid, byte[] and nullable types all fall
        /// through to String.
        /// </summary>
        public static DbType ConvertDbType(Type type)
        {
            if (type == typeof(bool))
            {
                return DbType.Boolean;
            }
            else if (type == typeof(DateTime))
            {
                return DbType.DateTime;
            }
            else if (type == typeof(float) ||
                     type == typeof(double))
            {
                return DbType.Double;
            }
            else if (type == typeof(int) ||
                     type == typeof(Int16) ||
                     type == typeof(Int32) ||
                     type == typeof(Int64))
            {
                return DbType.Int64;
            }
            else if (type == typeof(decimal))
            {
                return DbType.Decimal;
            }
            else
            {
                return DbType.String;
            }

        }

        /// <summary>
        /// Parses text into the CLR value for a report type name, using the current culture.
        /// Unparseable dates give null. Unparseable float, "Interge" (read as long) and decimal
        /// give zero of that type. Any other name returns the text unchanged. A null type name or
        /// value throws.
        /// </summary>
        public static object ConvertValue(string dbType, string value)
        {
            int intValue;
            switch (dbType.ToLower())
            {
                // Accepts "true" or "false" in any case, or an integer where nonzero means true.
                // So "2" gives true, "0" gives false, and "yes" gives false.
                case "boolean":
                    if (value.ToLower().Equals("true"))
                    {
                        return true;
                    }

                    if (value.ToLower().Equals("false"))
                    {
                        return false;
                    }
                    else
                    {
                        if (int.TryParse(value, out intValue))
                        {
                            return intValue != 0;
                        }
                        return false;
                    }
                case "datetime":
                    DateTime dateVlaue;
                    if (!DateTime.TryParse(value, out dateVlaue))
                    {
                        return null;
                    }
                    return dateVlaue;
                case "float":
                    float fvalue;
                    if (!float.TryParse(value, out fvalue))
                    {
                        return (float)0;
                    }
                    return fvalue;
                case "interge":
                    long lvalue;
                    if (!long.TryParse(value, out lvalue))
                    {
                        return (long)0;
                    }
                    return lvalue;
                case "decimal":
                    decimal dvalue;
                    if (!Decimal.TryParse(value, out dvalue))
                    {
                        return new decimal(0);
                    }
                    return dvalue;
                default:
                    {
                        return value;
                    }
            }
        }

        /// <summary>
        /// Converts an arbitrary object for a DbType. A value already of the target CLR type is
        /// returned as is. Otherwise its ToString() text is parsed, falling back to false, null or
        /// zero. A null value throws on ToString in every branch except the default, which returns
        /// it unchanged.
        /// </summary>
        public static object ConvertValue(DbType dbType, object value)
        {
            int intValue;
            switch (dbType)
            {
                case DbType.Boolean:
                    if (value is bool)
                    {
                        return value;
                    }
                    if (value.ToString().ToLower().Equals("true"))
                    {
                        return true;
                    }
                    if (value.ToString().ToLower().Equals("false"))
                    {
                        return false;
                    }
                    if (int.TryParse(value.ToString(), out intValue))
                    {
                        return intValue != 0;
                    }
                    return false;
                case DbType.Date:
                case DbType.DateTime:
                case DbType.Time:
                case DbType.DateTime2:
                case DbType.DateTimeOffset:
                    if (value is DateTime)
                    {
                        return value;
                    }
                    DateTime dateVlaue;
                    if (DateTime.TryParse(value.ToString(), out dateVlaue))
                    {
                        return dateVlaue;
                    }
                    return null;
                case DbType.Decimal:
                    if (value is Decimal)
                    {
                        return value;
                    }
                    decimal dvalue;
                    if (Decimal.TryParse(value.ToString(), out dvalue))
                    {
                        return dvalue;
                    }
                    return new decimal(0);
                case DbType.Double:
                    if (value is double)
                    {
                        return value;
                    }
                    double doublevalue;
                    if (double.TryParse(value.ToString(), out doublevalue))
                    {
                        return doublevalue;
                    }
                    return (double)0;
                case DbType.Guid:
                    // Unlike the other branches there is no fallback: text that is not a Guid
                    // makes the constructor throw FormatException.
                    return new Guid(value.ToString());
                case DbType.Int16:
                    if (value is Int16)
                    {
                        return value;
                    }
                    short shortValue;
                    if (short.TryParse(value.ToString(), out shortValue))
                    {
                        // The parsed short is returned boxed as an int, not a short, so callers
                        // testing "is short" on the result get false.
                        return (int)shortValue;
                    }
                    return 0;
                case DbType.Int32:
                    if (value is Int32)
                    {
                        return value;
                    }
                    if (int.TryParse(value.ToString(), out intValue))
                    {
                        return intValue;
                    }
                    return 0;
                case DbType.Int64:
                    if (value is Int64)
                    {
                        return value;
                    }
                    long longVlaue;
                    if (long.TryParse(value.ToString(), out longVlaue))
                    {
                        return longVlaue;
                    }
                    return (long)0;
                case DbType.Single:
                    if (value is float)
                    {
                        return value;
                    }
                    float floatValue;
                    if (float.TryParse(value.ToString(), out floatValue))
                    {
                        return floatValue;
                    }
                    return (float)0;
                default: return value;

            }
        }

        /// <summary>
        /// Maps SQL Server column type names, in any case, to report type names. The money types
        /// become "Float", timestamp is grouped with the binary types, and unlisted names such as
        /// varchar or uniqueidentifier become "String".
        /// </summary>
        public static string ConvertSqlDbType(string dbType)
        {
            switch (dbType.ToLower())
            {
                case "smallint":
                case "bigint":
                case "int":
                    return "Interge";
                case "bit":
                    return "Boolean";
                case "datetime":
                case "smalldatetime":
                    return "DateTime";
                case "decimal":
                case "numeric":
                    return "Decimal";
                case "float":
                case "real":
                case "smallmoney":
                case "money":
                    return "Float";
                case "binary":
                case "image":
                case "timestamp":
                case "varbinary":
                    return "Binary";
                default: return "String";
            }
        }

        /// <summary>
        /// Maps the same SQL names to CLR types. Unlike ConvertSqlDbType it keeps integer widths
        /// (smallint to Int16, int to Int32, bigint to Int64), while float, real and both money
        /// types all become float.
        /// </summary>
        public static Type ConvertDbTypeToType(string dbType)
        {
            switch (dbType.ToLower())
            {
                case "smallint":
                    return typeof(Int16);
                case "bigint":
                    return typeof(Int64);
                case "int":
                    return typeof(Int32);
                case "bit":
                    return typeof(bool);
                case "datetime":
                case "smalldatetime":
                    return typeof(DateTime);
                case "decimal":
                case "numeric":
                    return typeof(Decimal);
                case "float":
                case "real":
                case "smallmoney":
                case "money":
                    return typeof(float);
                case "binary":
                case "image":
                case "timestamp":
                case "varbinary":
                    return typeof(byte[]);
                default: return typeof(string);
            }
        }

        /// <summary>
        /// For known SQL names it returns the same report type name as ConvertSqlDbType. For any
        /// other name it returns a fresh copy of value instead of "String", so a null value throws
        /// only in that branch.
        /// </summary>
        public static object GetValueType(string typeName, string value)
        {
            switch (typeName.ToLower())
            {
                case "smallint":
                case "bigint":
                case "int":
                    return "Interge";
                case "bit":
                    return "Boolean";
                case "datetime":
                case "smalldatetime":
                    return "DateTime";
                case "decimal":
                case "numeric":
                    return "Decimal";
                case "float":
                case "real":
                case "smallmoney":
                case "money":
                    return "Float";
                case "binary":
                case "image":
                case "timestamp":
                case "varbinary":
                    return "Binary";
                default:
                    {
                        char[] charValues = value.ToCharArray();
                        return new string(charValues);
                    }
            }
        }

        #endregion

        #region Picture

        /// <summary>
        /// Enum to MIME string. None and any unlisted member return null, so callers must handle a
        /// missing type.
        /// </summary>
        public static string ConvertMIMEType(MIMETypeEnum mimeType)
        {
            switch (mimeType)
            {
                case MIMETypeEnum.Bmp:
                    return "image/bmp";
                case MIMETypeEnum.Gif:
                    return "image/gif";
                case MIMETypeEnum.Jpg:
                    return "image/jpeg";
                case MIMETypeEnum.Png:
                    return "image/png";
                case MIMETypeEnum.X_Png:
                    return "image/x-png";
                case MIMETypeEnum.None:
                default:
                    return null;
            }
        }
        /// <summary>
        /// Case-insensitive MIME string to enum, where both "image/jpeg" and "image/jpge" give Jpg.
        /// Empty or unknown strings give None, and null throws from ToLower.
        /// </summary>
        public static MIMETypeEnum ConvertMIMEType(string mimeType)
        {
            switch (mimeType.ToLower())
            {
                case "image/bmp":
                    return MIMETypeEnum.Bmp;
                case "image/gif":
                    return MIMETypeEnum.Gif;
                case "image/jpeg":
                case "image/jpge":
                    return MIMETypeEnum.Jpg;
                case "image/png":
                    return MIMETypeEnum.Png;
                case "image/x-png":
                    return MIMETypeEnum.X_Png;
                case "":
                default:
                    return MIMETypeEnum.None;
            }
        }

        /// <summary>
        /// Expects the extension with its leading dot, in any case. Four spellings map to Jpg. No
        /// extension yields X_Png, and an extension without the dot gives None.
        /// </summary>
        public static MIMETypeEnum GetMIMETypeByExtension(string fileExtension)
        {
            switch (fileExtension.ToLower())
            {
                case ".bmp":
                    return MIMETypeEnum.Bmp;
                case ".gif":
                    return MIMETypeEnum.Gif;
                case ".jpg":
                case ".jpeg":
                case ".jpge":
                case ".jpe":
                    return MIMETypeEnum.Jpg;
                case ".png":
                    return MIMETypeEnum.Png;
                case "":
                default:
                    return MIMETypeEnum.None;
            }
        }

        #endregion

        #region ReportExpression

        /// <summary>
        /// Extracts the first quoted name from an expression containing GetParameter("name"),
        /// ignoring case. Trace: 'A+GetParameter("Qty")' is cut to 'GetParameter("Qty")', then
        /// before '")' to 'GetParameter("Qty', and splitting on quotes gives ['GetParameter(',
        /// 'Qty'], so "Qty" is returned. No match, or GetParameter(""), returns null. A null
        /// expression throws.
        /// </summary>
        public static string GetReportParameterName(string expression)
        {
            string sqlParameterName = null;
            int startIndex = expression.IndexOf("GetParameter(\"", StringComparison.OrdinalIgnoreCase);
            if (startIndex >= 0)
            {
                expression = expression.Substring(startIndex);
                startIndex = expression.IndexOf("\")", StringComparison.OrdinalIgnoreCase);
                if (startIndex >= 0)
                {
                    expression = expression.Substring(0, startIndex);
                    if (!string.IsNullOrEmpty(expression))
                    {
                        string[] strValues = expression.Split(new char[] { '"' }, StringSplitOptions.RemoveEmptyEntries);
                        // Index 0 is the text before the first quote, so a name exists only when a
                        // second piece survives the empty-entry removal.
                        if (strValues.Length > 1)
                        {
                            sqlParameterName = strValues[1];
                        }
                    }
                }

            }

            return sqlParameterName;
        }

        #endregion

        #region Grid Formatting

        /// <summary>
        /// Converts a condition name to its Chinese display label. GetCondition below is its exact
        /// inverse, so both switches must change together. Matching is case-sensitive, and unknown
        /// names get the label for None.
        /// </summary>
        public static string GetConditionString(string styleFormatConditionString)
        {
            switch (styleFormatConditionString)
            {
                case "None":
                    return "<无>";
                case "Equal":
                    return "等于";
                case "NotEqual":
                    return "不等于";
                case "Between":
                    return "包含两者之间";
                case "NotBetween":
                    return "不包含两者之间";
                case "Less":
                    return "小于";
                case "Greater":
                    return "大于";
                case "GreaterOrEqual":
                    return "大于等于";
                case "LessOrEqual":
                    return "小于等于";
                default:
                    return "<无>";
            }
        }

        /// <summary>
        /// Any unrecognized label, including null (a null string switch falls to default), returns
        /// "None".
        /// </summary>
        public static string GetCondition(string conditionString)
        {
            switch (conditionString)
            {
                case "<无>":
                    return "None";
                case "等于":
                    return "Equal";
                case "不等于":
                    return "NotEqual";
                case "包含两者之间":
                    return "Between";
                case "不包含两者之间":
                    return "NotBetween";
                case "小于":
                    return "Less";
                case "大于":
                    return "Greater";
                case "大于等于":
                    return "GreaterOrEqual";
                case "小于等于":
                    return "LessOrEqual";
                default:
                    return "None";
            }
        }
        #endregion

        #region Style and format

        /// <summary>
        /// Returns typeof(Decimal) when the value's text parses as a decimal under the current
        /// culture, otherwise the value's own runtime type. For example, the string "12.5" reports
        /// Decimal and "abc" reports String. A null value throws.
        /// </summary>
        public static Type GetNumberType(object value)
        {
            decimal intValue = new decimal(0);
            if (decimal.TryParse(value.ToString(), out intValue))
            {
                return typeof(Decimal);
            }
            return value.GetType();
        }

        #endregion

        #region DES Encrypt

        /// <summary>
        /// Default IV and key text for the one-argument overloads. Both are UTF-8 encoded, and DES
        /// needs each to come out as exactly 8 bytes.
        /// </summary>
        private const string CONST_IV = "PLACEHIV";
        private const string CONST_KEY = "PLACEKEY";

        /// <summary>
        /// 数据Des加密
        /// </summary>
        public static string DESEncrypt(string data)
        {
            // Uses the class's fixed IV and key, so this output can be read back by
            // DESDecrypt(string) or by the three-argument overload given the same pair.
            return DESEncrypt(data, CONST_IV, CONST_KEY);
        }

        /// <summary>
        /// DES加密字符串
        /// </summary>
        /// <param name="data">待加密的数据</param>
        /// <param name="IV">加密类型的初始化向量值,密钥大小是64位</param>
        /// <param name="KEY">加密类型的机密密钥</param>
        /// <returns>加密后的数据</returns>
        public static string DESEncrypt(string data, string IV, string KEY)
        {
            // Null or empty input returns null, not an empty cipher text. Otherwise the data, IV
            // and key are UTF-8 encoded and run through DES with the provider's defaults (CBC
            // mode, PKCS7 padding), and the result is returned as Base64. Failures inside the try,
            // such as a key or IV that is not 8 bytes, return null instead of throwing.
            if (string.IsNullOrEmpty(data))
            {
                return null;
            }
            byte[] bytes_iv = System.Text.Encoding.UTF8.GetBytes(IV);
            byte[] bytes_key = System.Text.Encoding.UTF8.GetBytes(KEY);
            byte[] inputByteArray = System.Text.Encoding.UTF8.GetBytes(data);
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            string encrypt = null;
            try
            {
                using (MemoryStream mStream = new MemoryStream())
                {
                    using (CryptoStream cStream = new CryptoStream(mStream, des.CreateEncryptor(bytes_key, bytes_iv), CryptoStreamMode.Write))
                    {
                        cStream.Write(inputByteArray, 0, inputByteArray.Length);
                        // FlushFinalBlock writes the padded last block. Reading mStream before it
                        // would drop the tail, which is why ToArray can run while the CryptoStream
                        // is still open.
                        cStream.FlushFinalBlock();
                        encrypt = Convert.ToBase64String(mStream.ToArray());
                    }
                }
            }
            catch
            {
                des.Clear();
                encrypt = null;
            }


            des.Clear();
            return encrypt;
        }
        #endregion

        #region DES Decrypt

        /// <summary>
        /// 数据Des解密
        /// </summary>
        public static string DESDecrypt(string encrypt)
        {
            return DESDecrypt(encrypt, CONST_IV, CONST_KEY);
        }

        /// <summary>
        /// DES解密字符串
        /// </summary>
        /// <param name="encrypt">待解密得数据</param>
        /// <param name="IV">解密类型得初始化向量值,密钥大小是64位</param>
        /// <param name="KEY">解密类型得机密密钥</param>
        /// <returns>解密后得数据</returns>
        public static string DESDecrypt(string encrypt, string IV, string KEY)
        {
            // Mirrors DESEncrypt: Base64 text is decoded, decrypted with the same UTF-8 key and
            // IV, and the plain bytes are read as UTF-8. Null or empty input returns null.
            if (string.IsNullOrEmpty(encrypt))
            {
                return null;
            }
            byte[] bytes_iv = System.Text.Encoding.UTF8.GetBytes(IV);
            byte[] bytes_key = System.Text.Encoding.UTF8.GetBytes(KEY);
            // Decoding happens before the try, so invalid Base64 throws FormatException to the
            // caller. A wrong key, IV or padding is caught below and returns null.
            byte[] inputByteArray = Convert.FromBase64String(encrypt);
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            string decrypt = null;
            try
            {
                using (MemoryStream mStream = new MemoryStream())
                {
                    using (CryptoStream cStream = new CryptoStream(mStream, des.CreateDecryptor(bytes_key, bytes_iv), CryptoStreamMode.Write))
                    {
                        cStream.Write(inputByteArray, 0, inputByteArray.Length);
                        cStream.FlushFinalBlock();
                        decrypt = System.Text.Encoding.UTF8.GetString(mStream.ToArray());
                    }
                }
            }
            catch
            {
                des.Clear();
                decrypt = null;
            }
            des.Clear();
            return decrypt;
        }

        #endregion

        #region FileReadWriteStrategy

        /// <summary>
        /// Reads the FileReadWriteStrategy app setting on every access, with no caching. Returns
        /// null when the key is absent from configuration.
        /// </summary>
        public static string FileReadWriteStrategy
        {
            get
            {
                return ConfigurationManager.AppSettings["FileReadWriteStrategy"];
            }
        }
        #endregion


        #region serialize / Deserialize
        /// <summary>
        /// Deserializes XML text into an instance of the given type with XmlSerializer, and the
        /// caller casts the result. A null string throws from StringReader, and XML that does not
        /// match the type throws InvalidOperationException.
        /// </summary>
        public static object Deserialize(string serialize, Type type)
        {
            using (StringReader sr = new StringReader(serialize))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(type);
                object returnValue = xmlSerializer.Deserialize(sr);
                return returnValue;
            }
        }
        #endregion            

    }
}
