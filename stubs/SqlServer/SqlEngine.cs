// SQL Server stand-in (stubs/SqlServer): runs one client session's T-SQL in SQLite. Each statement
// of a batch is rewritten by SqlRewriter and run on its own, so that each gets its own result set
// or row count as SQL Server sends them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>
    /// SQL Server 的错误（号、级别、内容），以 ERROR 令牌发给客户端
    /// </summary>
    public class SqlError : Exception
    {
        public int Number { get; private set; }
        public byte Class { get; private set; }
        public byte State { get; private set; }

        public SqlError(int number, string message, byte state = 1, byte severity = 16) : base(message)
        {
            Number = number;
            State = state;
            Class = severity;
        }
    }

    /// <summary>
    /// 结果列的类型（按 SQL Server 类型发送）
    /// </summary>
    public enum ColType { TinyInt, SmallInt, Int, BigInt, Bit, Float, Decimal, DateTime, NVarChar, VarBinary }

    /// <summary>
    /// 结果列
    /// </summary>
    public class Column
    {
        public string Name;
        public ColType Type;
        public byte Precision = 38;
        public byte Scale;
        public bool Long;
    }

    /// <summary>
    /// 一条语句的结果：结果集或影响行数
    /// </summary>
    public class StatementResult
    {
        public List<Column> Columns;
        public List<object[]> Rows;
        public long RowCount = -1;
    }

    /// <summary>
    /// 一个会话的执行器：一个 SQLite 连接，事务开始、提交、回滚
    /// </summary>
    public partial class SqlEngine : IDisposable
    {
        private readonly SqliteConnection conn;
        public int TranCount { get; private set; }
        private bool begun;
        private readonly object sync = new object();
        private static volatile SqlEngine writer;
        private readonly List<KeyValuePair<Statement, IDictionary<string, object>>> foreign = new List<KeyValuePair<Statement, IDictionary<string, object>>>();

        public SqlEngine(string dbFile)
        {
            conn = new SqliteConnection("Data Source=" + dbFile + ";Version=3;Default Timeout=30");
            conn.Open();
            Run("PRAGMA busy_timeout = 30000");
            // SQL Server's catalog views that the code asks (the ids are OBJECT_ID's).
            Run("CREATE TEMP VIEW sysobjects AS SELECT rowid AS id, name, CASE type WHEN 'view' THEN 'V' ELSE 'U' END AS xtype, CASE type WHEN 'view' THEN 'V' ELSE 'U' END AS type FROM sqlite_master WHERE type IN ('table', 'view')");
            // The sysobjects view above and this sys_objects view list only tables and views,
            // typed 'U' or 'V', with SQLite rowids as ids. SQL Server's versions also list
            // procedures, constraints and other objects.
            Run("CREATE TEMP VIEW sys_objects AS SELECT id AS object_id, name, type FROM sysobjects");
            // DATA_TYPE here is the column type as declared in the SQLite table, which can include
            // a length such as "(50)". SQL Server's INFORMATION_SCHEMA.COLUMNS gives only the base
            // type name.
            Run("CREATE TEMP VIEW information_schema_columns AS SELECT m.name AS TABLE_NAME, c.name AS COLUMN_NAME, c.type AS DATA_TYPE FROM sqlite_master m, pragma_table_info(m.name) c WHERE m.type IN ('table', 'view')");
        }

        /// <summary>
        /// 启动时设一次（保存在库文件中）：读不等待写
        /// </summary>
        public void UseWriteAheadLog()
        {
            Run("PRAGMA journal_mode = WAL");
        }

        public bool HasTables()
        {
            using (SqliteCommand cmd = new SqliteCommand("SELECT COUNT(*) FROM sqlite_master WHERE type = 'table'", conn))
            {
                return System.Convert.ToInt64(cmd.ExecuteScalar()) > 0;
            }
        }

        private void Run(string sql)
        {
            lock (sync)
            using (SqliteCommand cmd = new SqliteCommand(sql, conn))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// BEGIN TRAN：计数加一。SQLite 的事务到第一条语句才开始，像 SQL Server 到第一次加锁：
        /// 开了事务又等着另一连接的会话（先读参数再查）不互相等待
        /// </summary>
        public void Begin()
        {
            lock (sync)
            {
                TranCount++;
            }
        }

        private void EnsureBegun()
        {
            if (TranCount > 0 && !begun)
            {
                // BEGIN IMMEDIATE takes SQLite's single write lock for the whole database file.
                // Another session's transaction therefore waits, for up to the 30-second busy
                // timeout, before it can write. SQL Server would lock only the rows touched.
                Run("BEGIN IMMEDIATE");
                Run("SAVEPOINT tran");
                begun = true;
                writer = this;
            }
        }

        /// <summary>
        /// COMMIT：计数减一，到零才提交（过程自己的 COMMIT 不提交调用方的事务）
        /// </summary>
        public void Commit()
        {
            lock (sync)
            {
                if (TranCount == 1 && begun)
                {
                    Run("COMMIT");
                    End();
                }
                // A COMMIT with no open transaction leaves the count at zero here without any
                // error. SQL Server raises error 3902 for it.
                TranCount = Math.Max(0, TranCount - 1);
            }
        }

        /// <summary>
        /// ROLLBACK：回滚整个事务；其间别的会话借用本事务写入的语句在同一写锁下重新执行后提交，
        /// 别的会话既看不到它们消失，也插不进来
        /// </summary>
        public void Rollback()
        {
            lock (sync)
            {
                // A ROLLBACK with no open transaction does nothing here. SQL Server raises error
                // 3903 for it.
                TranCount = 0;
                if (begun)
                {
                    Run("ROLLBACK TO tran");
                    foreach (KeyValuePair<Statement, IDictionary<string, object>> f in foreign)
                    {
                        try { RunLocal(f.Key, f.Value); }
                        catch (SqlError) { }
                    }
                    Run("COMMIT");
                    End();
                }
            }
        }

        private void End()
        {
            begun = false;
            if (writer == this) writer = null;
            foreign.Clear();
        }

        /// <summary>
        /// 连接池重用连接时：结束未完成的事务，删除临时表
        /// </summary>
        public void Reset()
        {
            Rollback();
            DropTempTables(new HashSet<string>());
        }

        private HashSet<string> TempTables()
        {
            HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            using (SqliteCommand cmd = new SqliteCommand("SELECT name FROM sqlite_temp_master WHERE type = 'table'", conn))
            using (SqliteDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read()) names.Add(reader.GetString(0));
            }
            return names;
        }

        /// <summary>
        /// 删除 keep 以外的临时表
        /// </summary>
        private void DropTempTables(HashSet<string> keep)
        {
            foreach (string name in TempTables().Where(x => !keep.Contains(x)))
            {
                Run("DROP TABLE temp.\"" + name.Replace("\"", "\"\"") + "\"");
            }
        }

        private StatementResult RunStatement(Statement stmt, IDictionary<string, object> parameters)
        {
            SqlEngine owner = Route(stmt.Sql, stmt.Kind == StatementKind.Dml);
            if (owner != this)
            {
                lock (owner.sync)
                {
                    if (owner.begun)
                    {
                        StatementResult r = owner.RunLocal(stmt, parameters);
                        if (stmt.Kind == StatementKind.Dml) owner.foreign.Add(new KeyValuePair<Statement, IDictionary<string, object>>(stmt, parameters));
                        return r;
                    }
                }
            }
            lock (sync)
            {
                EnsureBegun();
                return RunLocal(stmt, parameters);
            }
        }

        /// <summary>
        /// SQLite has one writer. A write outside a transaction while another session's transaction is
        /// open (a log row, which SQL Server's row locks let through) runs in that transaction and is run
        /// again if it rolls back; until that transaction ends, sessions without a transaction read there
        /// too (and so do sessions whose transaction has not written yet), so that such writes are seen.
        /// Statements on temp tables stay on the session's connection.
        /// </summary>
        private SqlEngine Route(string sql, bool write)
        {
            SqlEngine owner = writer;
            if (begun || owner == null || owner == this || sql.IndexOf("\"#", StringComparison.Ordinal) >= 0) return this;
            return (write && TranCount == 0) || (!write && owner.foreign.Count > 0) ? owner : this;
        }

        private StatementResult RunLocal(Statement stmt, IDictionary<string, object> parameters)
        {
            try
            {
                using (SqliteCommand cmd = new SqliteCommand(stmt.Sql, conn))
                {
                    if (parameters != null)
                    {
                        foreach (KeyValuePair<string, object> p in parameters)
                        {
                            if (stmt.Sql.IndexOf(p.Key, StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                cmd.Parameters.Add(new SqliteParameter(p.Key, ToSqlite(p.Value)));
                            }
                        }
                    }
                    using (SqliteDataReader reader = cmd.ExecuteReader())
                    {
                        StatementResult result = new StatementResult();
                        if (stmt.Kind == StatementKind.Query)
                        {
                            ReadRows(reader, result);
                        }
                        else if (stmt.Kind == StatementKind.Dml)
                        {
                            result.RowCount = reader.RecordsAffected;
                        }
                        return result;
                    }
                }
            }
            catch (SqliteException e)
            {
                throw Translate(e, stmt.Sql);
            }
        }

        /// <summary>
        /// SQLite 的错误换成 SQL Server 对同一情况给的错误号
        /// </summary>
        internal static SqlError Translate(SqliteException e, string sql)
        {
            string msg = e.Message;
            int nl = msg.IndexOf('\n');
            string detail = nl >= 0 ? msg.Substring(nl + 1).Trim() : msg;
            if (detail.StartsWith("no such table: "))
                return new SqlError(208, string.Format("Invalid object name '{0}'.", detail.Substring(15)));
            if (detail.StartsWith("no such column: "))
                return new SqlError(207, string.Format("Invalid column name '{0}'.", detail.Substring(16)));
            // A duplicate in a unique index and a duplicate in a primary key both come out as 2627
            // with this fixed text. SQL Server reports a unique index as 2601, and its message
            // names the constraint, the table and the duplicate value.
            if (detail.StartsWith("UNIQUE constraint failed") || detail.StartsWith("PRIMARY KEY"))
                return new SqlError(2627, "Violation of PRIMARY KEY constraint. Cannot insert duplicate key. (" + detail + ")", 1, 14);
            if (detail.StartsWith("NOT NULL constraint failed: "))
                return new SqlError(515, string.Format("Cannot insert the value NULL into column '{0}'.", detail.Substring(28)));
            if (detail.Contains("syntax error"))
                return new SqlError(102, "Incorrect syntax (" + detail + ") in: " + sql);
            return new SqlError(50000, detail + " in: " + sql);
        }

        /// <summary>
        /// 参数值换成 SQLite 存储的形式（日期存为文本 yyyy-MM-dd HH:mm:ss.fff）
        /// </summary>
        public static object ToSqlite(object value)
        {
            if (value == null || value is DBNull) return DBNull.Value;
            // Dates are stored as text with whole milliseconds. SQL Server's datetime rounds to
            // steps of .000, .003 and .007 seconds.
            if (value is DateTime) return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            // Decimal parameters are stored as double, so digits beyond a double's precision are
            // rounded. SQL Server keeps decimal values exact.
            if (value is decimal) return (double)(decimal)value;
            if (value is bool) return (bool)value ? 1L : 0L;
            // A Guid is stored as text and read back as nvarchar, because ColType has no
            // uniqueidentifier. SQL Server returns a uniqueidentifier.
            if (value is Guid) return value.ToString();
            return value;
        }

        private static object[] ReadRow(SqliteDataReader reader)
        {
            object[] row = new object[reader.FieldCount];
            for (int i = 0; i < row.Length; i++)
            {
                try
                {
                    row[i] = reader.GetValue(i);
                }
                catch (FormatException)
                {
                    row[i] = reader.GetString(i);
                }
            }
            return row;
        }

        private static void ReadRows(SqliteDataReader reader, StatementResult result)
        {
            int n = reader.FieldCount;
            result.Rows = new List<object[]>();
            while (reader.Read())
            {
                result.Rows.Add(ReadRow(reader));
            }
            result.RowCount = result.Rows.Count;
            result.Columns = new List<Column>();
            for (int i = 0; i < n; i++)
            {
                result.Columns.Add(MakeColumn(reader.GetName(i), reader.GetDataTypeName(i), result.Rows, i));
            }
        }

        /// <summary>
        /// 列类型：有声明类型按声明类型，否则按值；值与类型不符时改为文本列
        /// </summary>
        private static Column MakeColumn(string name, string decl, List<object[]> rows, int index)
        {
            Column col = new Column { Name = name };
            string baseType = (decl ?? "").ToLowerInvariant();
            int paren = baseType.IndexOf('(');
            int[] args = new int[0];
            if (paren >= 0)
            {
                args = baseType.Substring(paren + 1).TrimEnd(')').Split(',')
                    .Select(a => { int v; return int.TryParse(a.Trim(), out v) ? v : 0; }).ToArray();
                baseType = baseType.Substring(0, paren).Trim();
            }
            IEnumerable<object> values = rows.Select(r => r[index]).Where(v => !(v is DBNull));
            switch (baseType)
            {
                case "int": case "integer": col.Type = ColType.Int; break;
                case "bigint": col.Type = ColType.BigInt; break;
                case "smallint": col.Type = ColType.SmallInt; break;
                case "tinyint": col.Type = ColType.TinyInt; break;
                case "bit": col.Type = ColType.Bit; break;
                case "float": case "real": col.Type = ColType.Float; break;
                case "decimal": case "numeric": case "money": case "smallmoney":
                    col.Type = ColType.Decimal;
                    col.Precision = (byte)(args.Length > 0 && args[0] > 0 ? args[0] : 18);
                    col.Scale = (byte)(args.Length > 1 ? args[1] : baseType.EndsWith("money") ? 4 : 0);
                    break;
                // The date, datetime2 and smalldatetime types are all sent as datetime here. SQL
                // Server sends each of them as its own type, with its own range and precision.
                case "datetime": case "smalldatetime": case "date": case "datetime2": col.Type = ColType.DateTime; break;
                case "varbinary": case "binary": case "image": case "blob": col.Type = ColType.VarBinary; break;
                case "": case "num": col.Type = InferType(values); break;
                default: col.Type = ColType.NVarChar; break;
            }
            if (col.Type == ColType.Decimal && decl.Length == 0)
            {
                col.Scale = (byte)Math.Min(10, values.Select(v => (decimal.GetBits((decimal)v)[3] >> 16) & 0xFF).DefaultIfEmpty(0).Max());
            }
            if (!values.All(v => Fits(col.Type, v)))
            {
                col.Type = values.All(v => v is byte[]) ? ColType.VarBinary : ColType.NVarChar;
            }
            for (int r = 0; r < rows.Count; r++)
            {
                rows[r][index] = ConvertTo(col.Type, rows[r][index]);
            }
            col.Long = rows.Any(r => r[index] is string && ((string)r[index]).Length > 4000 || r[index] is byte[] && ((byte[])r[index]).Length > 8000);
            return col;
        }

        private static ColType InferType(IEnumerable<object> values)
        {
            // Text in the stored date form (GETDATE(), a date parameter) goes out as datetime.
            if (values.Any() && values.All(v => v is string && System.Text.RegularExpressions.Regex.IsMatch((string)v, @"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}$"))) return ColType.DateTime;
            if (!values.Any() || values.Any(v => v is string)) return ColType.NVarChar;
            if (values.All(v => v is long)) return values.All(v => (long)v >= int.MinValue && (long)v <= int.MaxValue) ? ColType.Int : ColType.BigInt;
            if (values.All(v => v is long || v is double)) return ColType.Float;
            if (values.All(v => v is decimal)) return ColType.Decimal;
            if (values.All(v => v is byte[])) return ColType.VarBinary;
            return ColType.NVarChar;
        }

        private static bool Fits(ColType type, object v)
        {
            switch (type)
            {
                case ColType.NVarChar: return true;
                case ColType.VarBinary: return v is byte[];
                case ColType.DateTime: return v is DateTime || v is string && ParseDate((string)v) != null;
                default: return !(v is string || v is byte[] || v is DateTime);
            }
        }

        internal static object ConvertTo(ColType type, object v)
        {
            if (v is DBNull) return v;
            switch (type)
            {
                case ColType.TinyInt: return System.Convert.ToByte(v);
                case ColType.SmallInt: return System.Convert.ToInt16(v);
                case ColType.Int: return System.Convert.ToInt32(v);
                case ColType.BigInt: return System.Convert.ToInt64(v);
                case ColType.Bit: return System.Convert.ToBoolean(v);
                case ColType.Float: return System.Convert.ToDouble(v);
                case ColType.Decimal: return System.Convert.ToDecimal(v);
                case ColType.DateTime: return v is DateTime ? v : ParseDate((string)v).Value;
                case ColType.VarBinary: return v;
                default:
                    if (v is DateTime) return ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                    if (v is byte[]) return System.Text.Encoding.UTF8.GetString((byte[])v);
                    return System.Convert.ToString(v, CultureInfo.InvariantCulture);
            }
        }

        private static readonly string[] DateFormats = { "yyyy-MM-dd HH:mm:ss.fff", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd", "yyyyMMdd", "yyyy/MM/dd HH:mm:ss", "yyyy/MM/dd", "yyyy-MM-ddTHH:mm:ss.fff", "yyyy-MM-ddTHH:mm:ss" };

        /// <summary>
        /// 解析文本形式的日期，不能解析时为 null
        /// </summary>
        public static DateTime? ParseDate(string s)
        {
            DateTime d;
            if (s != null && (DateTime.TryParseExact(s.Trim(), DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)
                || s.Trim().Length >= 8 && DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)))
            {
                return d;
            }
            return null;
        }

        public void Dispose()
        {
            // A connection closed in a transaction rolls it back (and runs again the writes it carried).
            try { Rollback(); }
            catch (SqliteException) { }
            conn.Dispose();
        }
    }
}
