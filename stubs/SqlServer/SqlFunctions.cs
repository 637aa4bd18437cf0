// SQL Server stand-in (stubs/SqlServer): the T-SQL functions SQLite lacks, registered as SQLite
// functions (GETDATE, LEN, CHARINDEX, LEFT/RIGHT, CONVERT, DATEADD/DATEDIFF/DATEPART, text "+").
// Dates are kept as text "yyyy-MM-dd HH:mm:ss.fff".
using System;
using System.Globalization;
using System.Linq;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>
    /// 注册 T-SQL 函数
    /// </summary>
    public static class SqlFunctions
    {
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";

        public static void Register()
        {
            foreach (Type type in typeof(SqlFunctions).GetNestedTypes())
            {
                SqliteFunction.RegisterFunction(type);
            }
        }

        private static bool IsNull(object v) { return v == null || v is DBNull; }

        private static string Text(object v) { return Convert.ToString(v, CultureInfo.InvariantCulture); }

        private static DateTime? Date(object v)
        {
            return IsNull(v) ? (DateTime?)null : SqlEngine.ParseDate(Text(v));
        }

        /// <summary>文本相接，数字相加（NULL 参与时为 NULL）</summary>
        [SqliteFunction(Name = "PLUS", Arguments = 2, FuncType = FunctionType.Scalar)]
        public class Plus : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                object a = args[0], b = args[1];
                if (IsNull(a) || IsNull(b)) return DBNull.Value;
                double x, y;
                if (a is string && b is string || a is byte[] || b is byte[]
                    || !double.TryParse(Text(a), NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                    || !double.TryParse(Text(b), NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                {
                    // Text that does not read as a number is joined here, so 1 + 'a' gives '1a';
                    // SQL Server instead converts 'a' to the number's type and fails.
                    return Text(a) + Text(b);
                }
                if (a is long && b is long) return (long)a + (long)b;
                if (a is long && b is string && ((string)b).IndexOf('.') < 0) return (long)a + (long)y;
                if (b is long && a is string && ((string)a).IndexOf('.') < 0) return (long)x + (long)b;
                return x + y;
            }
        }

        [SqliteFunction(Name = "GETDATE", Arguments = 0, FuncType = FunctionType.Scalar)]
        public class GetDate : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                return DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>长度，不计尾部空格</summary>
        [SqliteFunction(Name = "LEN", Arguments = 1, FuncType = FunctionType.Scalar)]
        public class Len : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                return IsNull(args[0]) ? (object)DBNull.Value : (long)Text(args[0]).TrimEnd(' ').Length;
            }
        }

        /// <summary>CHARINDEX(找的文本, 文本[, 开始位置])，从 1 起，找不到为 0，不分大小写</summary>
        [SqliteFunction(Name = "CHARINDEX", Arguments = -1, FuncType = FunctionType.Scalar)]
        public class CharIndex : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (IsNull(args[0]) || IsNull(args[1])) return DBNull.Value;
                string s = Text(args[1]);
                int start = args.Length > 2 && !IsNull(args[2]) ? Math.Max(0, Convert.ToInt32(args[2]) - 1) : 0;
                if (start > s.Length) return 0L;
                // Case is always ignored here, while SQL Server follows the collation. An empty
                // search text gives the start position here (1 by default), where SQL Server gives
                // 0.
                return (long)s.IndexOf(Text(args[0]), start, StringComparison.OrdinalIgnoreCase) + 1;
            }
        }

        [SqliteFunction(Name = "TSQL_LEFT", Arguments = 2, FuncType = FunctionType.Scalar)]
        public class Left : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (IsNull(args[0]) || IsNull(args[1])) return DBNull.Value;
                string s = Text(args[0]);
                // A negative length gives an empty string here; SQL Server raises an invalid
                // length error.
                return s.Substring(0, Math.Max(0, Math.Min(s.Length, Convert.ToInt32(args[1]))));
            }
        }

        [SqliteFunction(Name = "TSQL_RIGHT", Arguments = 2, FuncType = FunctionType.Scalar)]
        public class Right : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (IsNull(args[0]) || IsNull(args[1])) return DBNull.Value;
                string s = Text(args[0]);
                // As in Left, a negative count gives an empty string instead of SQL Server's
                // error.
                int n = Math.Max(0, Math.Min(s.Length, Convert.ToInt32(args[1])));
                return s.Substring(s.Length - n);
            }
        }

        [SqliteFunction(Name = "REPLICATE", Arguments = 2, FuncType = FunctionType.Scalar)]
        public class Replicate : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (IsNull(args[0]) || IsNull(args[1])) return DBNull.Value;
                // A negative count gives an empty string here, while SQL Server's REPLICATE gives
                // NULL.
                return new System.Text.StringBuilder().Insert(0, Text(args[0]), Math.Max(0, Convert.ToInt32(args[1]))).ToString();
            }
        }

        /// <summary>CONVERT(类型, 值[, 样式])，类型以文本传入</summary>
        [SqliteFunction(Name = "TSQL_CONVERT", Arguments = -1, FuncType = FunctionType.Scalar)]
        public class ConvertTo : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                object v = args[1];
                if (IsNull(v)) return DBNull.Value;
                string type = Text(args[0]).ToLowerInvariant();
                int len = 0, scale = 0;
                int paren = type.IndexOf('(');
                if (paren >= 0)
                {
                    string[] parts = type.Substring(paren + 1).TrimEnd(')').Split(',');
                    int.TryParse(parts[0], out len);
                    if (parts.Length > 1) int.TryParse(parts[1], out scale);
                    type = type.Substring(0, paren);
                }
                switch (type)
                {
                    case "int": case "bigint": case "smallint": case "tinyint":
                        // Text such as '12.5' is truncated to 12 here, and smallint or tinyint get
                        // no range check; SQL Server fails in both cases.
                        return (long)Math.Truncate(Convert.ToDouble(v, CultureInfo.InvariantCulture));
                    case "decimal": case "numeric": case "money":
                        return Math.Round(Convert.ToDouble(v, CultureInfo.InvariantCulture), scale);
                    case "float": case "real":
                        return Convert.ToDouble(v, CultureInfo.InvariantCulture);
                    case "bit":
                        // Text such as 'true' throws a FormatException here, whereas SQL Server
                        // turns 'TRUE' and 'FALSE' into 1 and 0.
                        return Convert.ToDouble(v, CultureInfo.InvariantCulture) != 0 ? 1L : 0L;
                    case "date": case "datetime": case "smalldatetime": case "datetime2":
                        DateTime? d = Date(v);
                        if (d == null) throw new InvalidOperationException("Conversion failed when converting date and/or time from character string.");
                        return type == "date" ? d.Value.ToString("yyyy-MM-dd") : d.Value.ToString(DateFormat, CultureInfo.InvariantCulture);
                    default:
                        string s = Text(v);
                        // Dates are kept as text, so a style also reformats any text that reads as
                        // a date. SQL Server leaves text converted to text as it is.
                        if (args.Length > 2 && !IsNull(args[2]) && v is string && Date(v) != null)
                        {
                            s = Style(Date(v).Value, Convert.ToInt32(args[2]));
                        }
                        else if (v is double)
                        {
                            s = ((double)v).ToString("0.##########", CultureInfo.InvariantCulture);
                        }
                        if (len <= 0 && paren < 0) len = 30;
                        return len > 0 && s.Length > len ? s.Substring(0, len) : s;
                }
            }

            private static string Style(DateTime d, int style)
            {
                string f;
                switch (style)
                {
                    case 1: f = "MM/dd/yy"; break;
                    case 101: f = "MM/dd/yyyy"; break;
                    case 2: f = "yy.MM.dd"; break;
                    case 102: f = "yyyy.MM.dd"; break;
                    case 3: f = "dd/MM/yy"; break;
                    case 103: f = "dd/MM/yyyy"; break;
                    case 4: f = "dd.MM.yy"; break;
                    case 104: f = "dd.MM.yyyy"; break;
                    case 5: f = "dd-MM-yy"; break;
                    case 105: f = "dd-MM-yyyy"; break;
                    case 8: case 108: f = "HH:mm:ss"; break;
                    case 10: f = "MM-dd-yy"; break;
                    case 110: f = "MM-dd-yyyy"; break;
                    case 11: f = "yy/MM/dd"; break;
                    case 111: f = "yyyy/MM/dd"; break;
                    case 12: f = "yyMMdd"; break;
                    case 112: f = "yyyyMMdd"; break;
                    case 14: case 114: f = "HH:mm:ss:fff"; break;
                    case 20: case 120: f = "yyyy-MM-dd HH:mm:ss"; break;
                    case 21: case 25: case 121: f = DateFormat; break;
                    case 23: f = "yyyy-MM-dd"; break;
                    case 126: f = "yyyy-MM-ddTHH:mm:ss.fff"; break;
                    // Any other style number falls back to this form, where SQL Server rejects a
                    // style it does not define.
                    default: f = "MMM dd yyyy h:mmtt"; break;
                }
                return d.ToString(f, CultureInfo.InvariantCulture);
            }
        }

        private static string Part(object p)
        {
            switch (Text(p).ToLowerInvariant())
            {
                case "year": case "yy": case "yyyy": return "year";
                case "quarter": case "qq": case "q": return "quarter";
                case "month": case "mm": case "m": return "month";
                case "dayofyear": case "dy": case "y": return "dayofyear";
                case "week": case "wk": case "ww": return "week";
                case "weekday": case "dw": return "weekday";
                case "hour": case "hh": return "hour";
                case "minute": case "mi": case "n": return "minute";
                case "second": case "ss": case "s": return "second";
                case "millisecond": case "ms": return "millisecond";
                // An unknown date part, including iso_week or microsecond, counts as day here; SQL
                // Server rejects it as not a recognized datepart.
                default: return "day";
            }
        }

        [SqliteFunction(Name = "TSQL_DATEADD", Arguments = 3, FuncType = FunctionType.Scalar)]
        public class DateAdd : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                DateTime? d = Date(args[2]);
                if (d == null || IsNull(args[1])) return DBNull.Value;
                int n = Convert.ToInt32(args[1]);
                DateTime r;
                switch (Part(args[0]))
                {
                    case "year": r = d.Value.AddYears(n); break;
                    case "quarter": r = d.Value.AddMonths(3 * n); break;
                    case "month": r = d.Value.AddMonths(n); break;
                    case "week": r = d.Value.AddDays(7 * n); break;
                    case "hour": r = d.Value.AddHours(n); break;
                    case "minute": r = d.Value.AddMinutes(n); break;
                    case "second": r = d.Value.AddSeconds(n); break;
                    case "millisecond": r = d.Value.AddMilliseconds(n); break;
                    default: r = d.Value.AddDays(n); break;
                }
                return r.ToString(DateFormat, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>DATEDIFF：两个日期之间跨过的边界数</summary>
        [SqliteFunction(Name = "TSQL_DATEDIFF", Arguments = 3, FuncType = FunctionType.Scalar)]
        public class DateDiff : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                DateTime? a = Date(args[1]), b = Date(args[2]);
                if (a == null || b == null) return DBNull.Value;
                DateTime x = a.Value, y = b.Value;
                switch (Part(args[0]))
                {
                    case "year": return (long)(y.Year - x.Year);
                    case "quarter": return (long)((y.Year - x.Year) * 4 + (y.Month - 1) / 3 - (x.Month - 1) / 3);
                    case "month": return (long)((y.Year - x.Year) * 12 + y.Month - x.Month);
                    case "week": return (long)((y.Date.AddDays(-(int)y.DayOfWeek) - x.Date.AddDays(-(int)x.DayOfWeek)).Days / 7);
                    case "hour": return (long)(Trunc(y, TimeSpan.TicksPerHour) - Trunc(x, TimeSpan.TicksPerHour)) / TimeSpan.TicksPerHour;
                    case "minute": return (long)(Trunc(y, TimeSpan.TicksPerMinute) - Trunc(x, TimeSpan.TicksPerMinute)) / TimeSpan.TicksPerMinute;
                    case "second": return (long)(Trunc(y, TimeSpan.TicksPerSecond) - Trunc(x, TimeSpan.TicksPerSecond)) / TimeSpan.TicksPerSecond;
                    // The result is a long here, whereas SQL Server's DATEDIFF returns int and
                    // overflows past about 24.8 days of milliseconds.
                    case "millisecond": return (long)(y - x).TotalMilliseconds;
                    default: return (long)(y.Date - x.Date).Days;
                }
            }

            private static long Trunc(DateTime d, long unit) { return d.Ticks - d.Ticks % unit; }
        }

        [SqliteFunction(Name = "TSQL_DATEPART", Arguments = 2, FuncType = FunctionType.Scalar)]
        public class DatePart : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                DateTime? v = Date(args[1]);
                if (v == null) return DBNull.Value;
                DateTime d = v.Value;
                switch (Part(args[0]))
                {
                    case "year": return (long)d.Year;
                    case "quarter": return (long)((d.Month - 1) / 3 + 1);
                    case "month": return (long)d.Month;
                    case "dayofyear": return (long)d.DayOfYear;
                    case "week": return (long)CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(d, CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
                    // Sunday is always 1, as under SQL Server's US English default; SET DATEFIRST
                    // has no effect because SqlRewriter.Classify ignores SET statements.
                    case "weekday": return (long)d.DayOfWeek + 1;
                    case "hour": return (long)d.Hour;
                    case "minute": return (long)d.Minute;
                    case "second": return (long)d.Second;
                    case "millisecond": return (long)d.Millisecond;
                    default: return (long)d.Day;
                }
            }
        }

        /// <summary>FORMAT(数字或日期, .NET 格式串)，如 FORMAT(5, 'A00000000') = A00000005</summary>
        [SqliteFunction(Name = "TSQL_FORMAT", Arguments = -1, FuncType = FunctionType.Scalar)]
        public class Format : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                // A third culture argument is accepted but never read, and formatting always uses
                // the invariant culture; SQL Server uses that argument or the session language.
                if (args.Length < 2 || IsNull(args[0]) || IsNull(args[1])) return DBNull.Value;
                string f = Text(args[1]);
                // SQL Server's framework reads a letter with more than two digits ('A00000000') as a
                // custom format, whose letter is copied; Mono reads it as a standard one.
                if (f.Length > 3 && char.IsLetter(f[0]) && f.Skip(1).All(char.IsDigit)) f = "\\" + f;
                object v = args[0];
                if (v is long) return ((long)v).ToString(f, CultureInfo.InvariantCulture);
                if (v is double) return ((double)v).ToString(f, CultureInfo.InvariantCulture);
                decimal m;
                // Text that reads as a number is formatted as one here, while SQL Server's FORMAT
                // rejects text arguments.
                if (decimal.TryParse(Text(v), NumberStyles.Float, CultureInfo.InvariantCulture, out m)) return m.ToString(f, CultureInfo.InvariantCulture);
                DateTime? d = Date(v);
                return d == null ? (object)DBNull.Value : d.Value.ToString(f, CultureInfo.InvariantCulture);
            }
        }

        [SqliteFunction(Name = "TSQL_NEWID", Arguments = 0, FuncType = FunctionType.Scalar)]
        public class NewId : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                return Guid.NewGuid().ToString().ToUpperInvariant();
            }
        }

        /// <summary>DATENAME：月份、星期为英文名称，其余为 DATEPART 的数字文本</summary>
        [SqliteFunction(Name = "TSQL_DATENAME", Arguments = 2, FuncType = FunctionType.Scalar)]
        public class DateName : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                DateTime? d = Date(args[1]);
                if (d == null) return DBNull.Value;
                switch (Part(args[0]))
                {
                    case "month": return d.Value.ToString("MMMM", CultureInfo.InvariantCulture);
                    case "weekday": return d.Value.DayOfWeek.ToString();
                    default: return Text(new DatePart().Invoke(args));
                }
            }
        }
    }
}
