// SQL Server stand-in (stubs/SqlServer): rewrites the T-SQL idioms the project's SQL uses into
// SQLite's dialect: TOP -> LIMIT, N'..', dbo., WITH (NOLOCK), ISNULL, CONVERT/CAST of dates,
// DATEADD/DATEDIFF date parts, LEFT/RIGHT, text "+" (to the PLUS function, which concatenates text
// and adds numbers as SQL Server does), statements without ";" between them, and the SQL Server
// forms of CREATE TABLE (IDENTITY, CLUSTERED, ON [PRIMARY], nvarchar(max); text columns compare
// case-insensitively as under a _CI_ collation). Parse reads control flow for TsqlInterpreter.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>
    /// 语句种类
    /// </summary>
    public enum StatementKind { Query, Dml, Other, Ignored, Begin, Commit, Rollback, Exec }

    /// <summary>
    /// 改写后的一条语句
    /// </summary>
    public class Statement
    {
        public StatementKind Kind;
        public string Sql;
    }

    /// <summary>
    /// 批或过程体的语句树：简单语句、BEGIN...END、IF...ELSE、WHILE
    /// </summary>
    public class Node
    {
        internal List<SqlRewriter.Tok> Toks;
        internal List<SqlRewriter.Tok> Condition;
        public List<Node> Body;
        public Node Then, Else;
        public bool IsIf, IsWhile;
    }

    /// <summary>
    /// T-SQL 到 SQLite 的改写
    /// </summary>
    public static class SqlRewriter
    {
        internal enum TK { Word, Quoted, String, Number, Param, Op }

        internal class Tok
        {
            public TK Kind;
            public string Text;
            public Tok(TK kind, string text) { Kind = kind; Text = text; }
            public bool Is(string word) { return Kind == TK.Word && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase); }
            public bool IsOp(string op) { return Kind == TK.Op && Text == op; }
            public override string ToString() { return Text; }
        }

        private static readonly HashSet<string> Separators = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "FROM", "WHERE", "AND", "OR", "NOT", "AS", "ON", "JOIN", "INNER", "OUTER", "LEFT", "RIGHT", "FULL",
            "CROSS", "GROUP", "BY", "ORDER", "HAVING", "UNION", "ALL", "DISTINCT", "TOP", "INSERT", "INTO", "VALUES",
            "UPDATE", "SET", "DELETE", "WHEN", "THEN", "ELSE", "END", "IN", "IS", "LIKE", "BETWEEN", "EXISTS", "ASC",
            "DESC", "LIMIT", "WITH", "OVER", "PARTITION", "ESCAPE", "CREATE", "TABLE", "VIEW", "INDEX", "DROP", "ALTER",
            "ADD", "PRIMARY", "KEY", "DEFAULT", "CONSTRAINT", "UNIQUE", "REFERENCES", "FOREIGN", "COLLATE", "CHECK",
            "EXCEPT", "INTERSECT", "CASE"
        };

        private static readonly HashSet<string> ControlFlow = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "IF", "WHILE", "DECLARE", "PRINT", "RETURN", "GOTO", "BREAK", "CONTINUE", "ELSE", "END", "BEGIN", "RAISERROR",
            "THROW", "FETCH", "OPEN", "CLOSE", "DEALLOCATE", "CURSOR", "TRY", "CATCH"
        };

        private static readonly HashSet<string> TextTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "char", "varchar", "nchar", "nvarchar", "text", "ntext", "sysname"
        };

        private static readonly HashSet<string> DateTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "date", "datetime", "smalldatetime", "datetime2"
        };

        /// <summary>
        /// 把一批 T-SQL 读成语句树（IF/WHILE 的条件到下一条语句开头为止，语句体为一条语句或 BEGIN ... END）
        /// </summary>
        public static List<Node> Parse(string tsql)
        {
            return Parse(Common(Tokenize(tsql)));
        }

        internal static List<Node> Parse(List<Tok> tokens)
        {
            List<List<Tok>> segments = Split(tokens);
            List<Node> nodes = new List<Node>();
            int i = 0;
            while (i < segments.Count)
            {
                nodes.Add(ParseStatement(segments, ref i));
            }
            return nodes;
        }

        private static bool IsBlockStart(List<Tok> seg)
        {
            return seg[0].Is("BEGIN") && !(seg.Count > 1 && (seg[1].Is("TRAN") || seg[1].Is("TRANSACTION")));
        }

        private static Node ParseStatement(List<List<Tok>> segs, ref int i)
        {
            List<Tok> seg = segs[i++];
            if (IsBlockStart(seg))
            {
                if (seg.Count > 1) throw Unsupported(seg[1].Text);
                Node block = new Node { Body = new List<Node>() };
                while (true)
                {
                    if (i >= segs.Count) throw Unsupported("BEGIN");
                    if (segs[i][0].Is("END") && segs[i].Count == 1) { i++; return block; }
                    block.Body.Add(ParseStatement(segs, ref i));
                }
            }
            if (seg[0].Is("IF") || seg[0].Is("WHILE"))
            {
                if (seg.Count < 2 || i >= segs.Count) throw Unsupported(seg[0].Text);
                Node node = new Node { IsIf = seg[0].Is("IF"), IsWhile = seg[0].Is("WHILE"), Condition = seg.Skip(1).ToList() };
                node.Then = ParseStatement(segs, ref i);
                if (node.IsIf && i < segs.Count && segs[i][0].Is("ELSE"))
                {
                    if (segs[i].Count > 1) throw Unsupported(segs[i][1].Text);
                    i++;
                    if (i >= segs.Count) throw Unsupported("ELSE");
                    node.Else = ParseStatement(segs, ref i);
                }
                return node;
            }
            if (seg[0].Is("ELSE") || seg[0].Is("END")) throw Unsupported(seg[0].Text);
            return new Node { Toks = seg };
        }

        internal static SqlError Unsupported(string near)
        {
            return new SqlError(102, string.Format("Incorrect syntax near '{0}'.", near), 1, 15);
        }

        #region 词法
        internal static List<Tok> Tokenize(string s)
        {
            List<Tok> list = new List<Tok>();
            int i = 0, n = s.Length;
            while (i < n)
            {
                char c = s[i];
                char d = i + 1 < n ? s[i + 1] : '\0';
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && d == '-')
                {
                    while (i < n && s[i] != '\n') i++;
                    continue;
                }
                if (c == '/' && d == '*')
                {
                    int end = s.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? n : end + 2;
                    continue;
                }
                if ((c == 'N' || c == 'n') && d == '\'')
                {
                    i++;
                    c = '\'';
                }
                int start = i;
                if (c == '\'' || c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : c;
                    i++;
                    while (i < n)
                    {
                        if (s[i] == close)
                        {
                            if (i + 1 < n && s[i + 1] == close) { i += 2; continue; }
                            break;
                        }
                        i++;
                    }
                    i = Math.Min(i + 1, n);
                    list.Add(new Tok(c == '\'' ? TK.String : TK.Quoted, s.Substring(start, i - start)));
                }
                else if (char.IsDigit(c) || c == '.' && char.IsDigit(d))
                {
                    while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '.' || (s[i] == '+' || s[i] == '-') && (s[i - 1] == 'e' || s[i - 1] == 'E') && !s.Substring(start, i - start).StartsWith("0x"))) i++;
                    list.Add(new Tok(TK.Number, s.Substring(start, i - start)));
                }
                else if (c == '@' || char.IsLetter(c) || c == '_' || c == '#')
                {
                    i++;
                    while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '#' || s[i] == '@' || s[i] == '$')) i++;
                    string word = s.Substring(start, i - start);
                    // Both #t and ##t become quoted names that Ddl and Classify turn into a TEMP
                    // table private to the connection; SQL Server shares ## tables across
                    // sessions.
                    list.Add(c == '#' ? new Tok(TK.Quoted, "\"" + word + "\"") : new Tok(c == '@' ? TK.Param : TK.Word, word));
                }
                else
                {
                    string two = s.Substring(i, Math.Min(2, n - i));
                    if (two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "||" || two == "!<" || two == "!>")
                    {
                        list.Add(new Tok(TK.Op, two));
                        i += 2;
                    }
                    else
                    {
                        list.Add(new Tok(TK.Op, c.ToString()));
                        i++;
                    }
                }
            }
            return list;
        }

        internal static int Match(List<Tok> t, int open, int end)
        {
            int depth = 0;
            for (int i = open; i < end; i++)
            {
                if (t[i].IsOp("(")) depth++;
                else if (t[i].IsOp(")") && --depth == 0) return i;
            }
            return end - 1;
        }

        internal static string Join(List<Tok> t)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < t.Count; i++)
            {
                if (i > 0 && !(t[i].IsOp(".") || t[i].IsOp(")") || t[i].IsOp(",") || t[i - 1].IsOp(".") || t[i - 1].IsOp("(")
                    || t[i].IsOp("(") && t[i - 1].Kind == TK.Word && !Separators.Contains(t[i - 1].Text)))
                {
                    sb.Append(' ');
                }
                sb.Append(t[i].Text);
            }
            return sb.ToString();
        }
        #endregion

        #region 全批改写
        /// <summary>
        /// 去掉 dbo.、表提示 WITH (NOLOCK)；改写函数
        /// </summary>
        internal static List<Tok> Common(List<Tok> t)
        {
            List<Tok> o = new List<Tok>();
            for (int i = 0; i < t.Count; i++)
            {
                Tok k = t[i];
                Tok next = i + 1 < t.Count ? t[i + 1] : null;
                if ((k.Is("dbo") || k.Text.Equals("[dbo]", StringComparison.OrdinalIgnoreCase)) && next != null && next.IsOp("."))
                {
                    i++;
                    continue;
                }
                if ((k.Is("WITH") && next != null && next.IsOp("(") || k.IsOp("(") && o.Count > 0 && (o[o.Count - 1].Kind == TK.Word || o[o.Count - 1].Kind == TK.Quoted) && !Separators.Contains(o[o.Count - 1].Text))
                    && IsTableHint(t, k.IsOp("(") ? i : i + 1))
                {
                    i = Match(t, k.IsOp("(") ? i : i + 1, t.Count);
                    continue;
                }
                // IFNULL keeps the type of whichever argument it returns. SQL Server's ISNULL
                // converts the replacement to the first argument's type, for example truncating it
                // to that length.
                if (k.Is("ISNULL") && next != null && next.IsOp("(")) { o.Add(new Tok(TK.Word, "IFNULL")); continue; }
                if ((k.Is("LEFT") || k.Is("RIGHT")) && next != null && next.IsOp("(")) { o.Add(new Tok(TK.Word, "TSQL_" + k.Text.ToUpperInvariant())); continue; }
                if (k.Is("SCOPE_IDENTITY") || k.Text.Equals("@@IDENTITY", StringComparison.OrdinalIgnoreCase))
                {
                    // last_insert_rowid gives 0 rather than NULL when nothing was inserted. It
                    // also reflects inserts into tables without an IDENTITY column, which SQL
                    // Server's SCOPE_IDENTITY and @@IDENTITY do not.
                    o.Add(new Tok(TK.Word, "last_insert_rowid"));
                    if (k.Kind == TK.Param) { o.Add(new Tok(TK.Op, "(")); o.Add(new Tok(TK.Op, ")")); }
                    continue;
                }
                if (k.Kind == TK.Param)
                {
                    // Variables are bound by the interpreter under lower-case names; @@ROWCOUNT and
                    // @@TRANCOUNT are its counters, @@ERROR is 0 (an error ends the batch).
                    string name = k.Text.ToLowerInvariant();
                    if (name == "@@error") o.Add(new Tok(TK.Number, "0"));
                    else o.Add(new Tok(TK.Param, name.StartsWith("@@") ? "@__" + name.Substring(2) : name));
                    continue;
                }
                if ((k.Is("FORMAT") || k.Is("NEWID")) && next != null && next.IsOp("(")) { o.Add(new Tok(TK.Word, "TSQL_" + k.Text.ToUpperInvariant())); continue; }
                if ((k.Is("YEAR") || k.Is("MONTH") || k.Is("DAY")) && next != null && next.IsOp("("))
                {
                    o.AddRange(new[] { new Tok(TK.Word, "TSQL_DATEPART"), next, new Tok(TK.String, "'" + k.Text.ToLowerInvariant() + "'"), new Tok(TK.Op, ",") });
                    i++;
                    continue;
                }
                if ((k.Is("sys") || k.Is("information_schema")) && next != null && next.IsOp(".") && i + 2 < t.Count)
                {
                    // Catalog views: sys.objects, information_schema.columns (SqlEngine makes them).
                    o.Add(new Tok(TK.Word, k.Text + "_" + t[i + 2].Text));
                    i += 2;
                    continue;
                }
                if (k.Is("OBJECT_ID") && next != null && next.IsOp("(") && i + 2 < t.Count && t[i + 2].Kind == TK.String)
                {
                    // OBJECT_ID('tempdb..#t') / OBJECT_ID('t'): the catalog's row id (sysobjects.id), or NULL.
                    string obj = t[i + 2].Text.Trim('\'').Split('.').Last().Trim('[', ']').Replace("'", "''");
                    // Only tables and views are found, matched by the last name part alone. The
                    // database and schema parts go unchecked and a second type argument is
                    // skipped, while SQL Server also finds procedures, functions and other
                    // objects.
                    string master = obj.StartsWith("#") ? "sqlite_temp_master" : "sqlite_master";
                    o.AddRange(Tokenize(string.Format("(SELECT rowid FROM {0} WHERE name = '{1}' COLLATE NOCASE AND type IN ('table', 'view'))", master, obj)));
                    i = Match(t, i + 1, t.Count);
                    continue;
                }
                if ((k.Is("CONVERT") || k.Is("DATEADD") || k.Is("DATEDIFF") || k.Is("DATEPART") || k.Is("DATENAME")) && next != null && next.IsOp("("))
                {
                    // The first argument (a type name or a date part) becomes a text literal.
                    int close = Match(t, i + 1, t.Count);
                    int comma = i + 2;
                    int depth = 0;
                    while (comma < close && !(depth == 0 && t[comma].IsOp(",")))
                    {
                        if (t[comma].IsOp("(")) depth++;
                        if (t[comma].IsOp(")")) depth--;
                        comma++;
                    }
                    string arg = string.Concat(t.Skip(i + 2).Take(comma - i - 2).Select(x => x.Text));
                    o.Add(new Tok(TK.Word, k.Is("CONVERT") ? "TSQL_CONVERT" : "TSQL_" + k.Text.ToUpperInvariant()));
                    o.Add(next);
                    o.Add(new Tok(TK.String, "'" + arg.Replace("'", "''") + "'"));
                    i = comma - 1;
                    continue;
                }
                if (k.Is("CAST") && next != null && next.IsOp("("))
                {
                    // CAST(x AS datetime) would give a number in SQLite.
                    int close = Match(t, i + 1, t.Count);
                    int depth = 0, asAt = -1;
                    for (int j = i + 2; j < close; j++)
                    {
                        if (t[j].IsOp("(")) depth++;
                        if (t[j].IsOp(")")) depth--;
                        if (depth == 0 && t[j].Is("AS")) asAt = j;
                    }
                    if (asAt > 0 && asAt + 1 < close && DateTypes.Contains(t[asAt + 1].Text))
                    {
                        o.Add(new Tok(TK.Word, "TSQL_CONVERT"));
                        o.Add(next);
                        o.Add(new Tok(TK.String, "'" + t[asAt + 1].Text + "'"));
                        o.Add(new Tok(TK.Op, ","));
                        o.AddRange(t.Skip(i + 2).Take(asAt - i - 2));
                        o.Add(t[close]);
                        i = close;
                        continue;
                    }
                }
                o.Add(k);
            }
            return o;
        }

        private static bool IsTableHint(List<Tok> t, int open)
        {
            if (open >= t.Count || !t[open].IsOp("(")) return false;
            int close = Match(t, open, t.Count);
            string[] hints = { "NOLOCK", "ROWLOCK", "UPDLOCK", "READPAST", "HOLDLOCK", "XLOCK", "TABLOCK", "TABLOCKX", "PAGLOCK", "NOWAIT", "READUNCOMMITTED", "READCOMMITTED", "SERIALIZABLE", "REPEATABLEREAD", "INDEX" };
            for (int i = open + 1; i < close; i++)
            {
                if (t[i].IsOp(",")) continue;
                if (t[i].Kind == TK.Word && hints.Contains(t[i].Text.ToUpperInvariant()))
                {
                    if (t[i].Is("INDEX") && i + 1 < close && t[i + 1].IsOp("(")) i = Match(t, i + 1, close + 1);
                    continue;
                }
                return false;
            }
            return close > open + 1;
        }
        #endregion

        #region 拆分语句
        /// <summary>
        /// 按 ; 和语句开头的关键字拆分（T-SQL 允许语句之间不写分号）
        /// </summary>
        internal static List<List<Tok>> Split(List<Tok> t)
        {
            List<List<Tok>> list = new List<List<Tok>>();
            List<Tok> cur = new List<Tok>();
            int depth = 0, caseDepth = 0;
            bool sawSelect = false, sawSet = false;
            foreach (Tok k in t)
            {
                if (k.IsOp("(")) depth++;
                if (k.IsOp(")")) depth--;
                if (k.Is("CASE")) caseDepth++;
                if (k.Is("END") && caseDepth > 0)
                {
                    caseDepth--;
                    cur.Add(k);
                    continue;
                }
                if (depth == 0 && caseDepth == 0)
                {
                    if (k.IsOp(";"))
                    {
                        if (cur.Count > 0) list.Add(cur);
                        cur = new List<Tok>();
                        sawSelect = sawSet = false;
                        continue;
                    }
                    Tok prev = cur.Count > 0 ? cur[cur.Count - 1] : null;
                    Tok first = cur.Count > 0 ? cur[0] : null;
                    bool starts = false;
                    if (k.Kind == TK.Word && prev != null)
                    {
                        string w = k.Text.ToUpperInvariant();
                        switch (w)
                        {
                            case "SELECT":
                                starts = !(prev.IsOp("(") || prev.Is("UNION") || prev.Is("ALL") || prev.Is("EXCEPT") || prev.Is("INTERSECT") || prev.Is("AS")
                                    || (first.Is("INSERT") || first.Is("WITH")) && !sawSelect);
                                break;
                            case "INSERT": case "DELETE": case "UPDATE": case "CREATE": case "DROP": case "ALTER": case "TRUNCATE":
                            case "MERGE": case "EXEC": case "EXECUTE": case "COMMIT": case "ROLLBACK":
                                starts = !(prev.Is("ON") || prev.Is("FOR") || prev.Is("INSTEAD") || prev.Is("AFTER") || prev.IsOp(","));
                                break;
                            case "SET":
                                starts = !(first.Is("UPDATE") && !sawSet);
                                break;
                            default:
                                starts = ControlFlow.Contains(w);
                                break;
                        }
                    }
                    if (starts)
                    {
                        list.Add(cur);
                        cur = new List<Tok>();
                        sawSelect = sawSet = false;
                    }
                    if (k.Is("SELECT") || k.Is("VALUES")) sawSelect = true;
                    if (k.Is("SET")) sawSet = true;
                }
                cur.Add(k);
            }
            if (cur.Count > 0) list.Add(cur);
            return list;
        }
        #endregion

        #region 单条语句
        internal static Statement Classify(List<Tok> t)
        {
            Tok first = t[0];
            string w = first.Kind == TK.Word ? first.Text.ToUpperInvariant() : first.Text;
            Tok second = t.Count > 1 ? t[1] : null;
            switch (w)
            {
                case "BEGIN":
                    if (second != null && (second.Is("TRAN") || second.Is("TRANSACTION"))) return new Statement { Kind = StatementKind.Begin };
                    throw Unsupported(first.Text);
                case "COMMIT":
                    // The Statement carries no transaction or savepoint name, so ROLLBACK TRAN
                    // with a savepoint name cannot roll back to that savepoint as SQL Server does.
                    return new Statement { Kind = StatementKind.Commit };
                case "ROLLBACK":
                    return new Statement { Kind = StatementKind.Rollback };
                case "EXEC": case "EXECUTE":
                    int at = second != null && second.Kind == TK.Param ? 3 : 1;
                    if (t.Count <= at) throw Unsupported(first.Text);
                    return new Statement { Kind = StatementKind.Exec, Sql = t[at].Text.Trim('[', ']') };
                case "SET":
                    if (second != null && second.Kind == TK.Param) throw Unsupported(second.Text);
                    // Every SET option, such as NOCOUNT, DATEFIRST or XACT_ABORT, is dropped here
                    // and changes nothing.
                    return new Statement { Kind = StatementKind.Ignored };
                case "SELECT": case "WITH":
                    for (int i = 1, depth = 0; i < t.Count; i++)
                    {
                        if (t[i].IsOp("(")) depth++;
                        if (t[i].IsOp(")")) depth--;
                        bool assign = t[i].Kind == TK.Param && i + 1 < t.Count && t[i + 1].IsOp("=") && (t[i - 1].Is("SELECT") || t[i - 1].IsOp(","));
                        if (assign) throw Unsupported(t[i].Text);
                        if (depth == 0 && t[i].Is("INTO") && i + 1 < t.Count && first.Is("SELECT"))
                        {
                            // SELECT ... INTO t FROM ... -> CREATE [TEMP] TABLE t AS SELECT ... FROM ...
                            List<Tok> create = new List<Tok> { new Tok(TK.Word, "CREATE") };
                            if (t[i + 1].Text.StartsWith("\"#")) create.Add(new Tok(TK.Word, "TEMP"));
                            create.AddRange(new[] { new Tok(TK.Word, "TABLE"), t[i + 1], new Tok(TK.Word, "AS") });
                            create.AddRange(t.Take(i));
                            create.AddRange(t.Skip(i + 2));
                            return new Statement { Kind = StatementKind.Other, Sql = Rewrite(create) };
                        }
                    }
                    return new Statement { Kind = StatementKind.Query, Sql = Rewrite(t) };
                case "INSERT": case "UPDATE": case "DELETE":
                    return new Statement { Kind = StatementKind.Dml, Sql = Rewrite(Dml(t)) };
                case "TRUNCATE":
                    // Turning TRUNCATE into DELETE leaves an AUTOINCREMENT counter where it was,
                    // while SQL Server's TRUNCATE TABLE resets IDENTITY to its seed.
                    return new Statement { Kind = StatementKind.Dml, Sql = "DELETE FROM " + Join(t.Skip(2).ToList()) };
                case "CREATE": case "ALTER": case "DROP":
                    return new Statement { Kind = StatementKind.Other, Sql = Rewrite(Ddl(t)) };
                default:
                    throw Unsupported(first.Text);
            }
        }

        internal static string Rewrite(List<Tok> t)
        {
            t = OrderBySelected(Top(t));
            for (int i = 1; i + 1 < t.Count; i++)
            {
                // A number selected under an alias gets numeric affinity, so that it equals '1' as in
                // SQL Server (SELECT 1 SourceType ... WHERE SourceType = '1').
                if (t[i].Kind == TK.Number && (t[i - 1].Is("SELECT") || t[i - 1].IsOp(",")) && !t[i].Text.StartsWith("0x")
                    && (t[i + 1].Is("AS") || t[i + 1].Kind == TK.Quoted || t[i + 1].Kind == TK.Word && !Separators.Contains(t[i + 1].Text)))
                {
                    t = new List<Tok>(t);
                    t.InsertRange(i, new[] { new Tok(TK.Word, "CAST"), new Tok(TK.Op, "(") });
                    t.InsertRange(i + 3, new[] { new Tok(TK.Word, "AS"), new Tok(TK.Word, t[i + 2].Text.Contains(".") ? "REAL" : "INTEGER"), new Tok(TK.Op, ")") });
                    i += 5;
                }
            }
            return Join(Arith(t, 0, t.Count));
        }

        /// <summary>
        /// SELECT 的 ORDER BY 裸名是恰好一个选出列的列名或别名时，改为该列的序号（SQL Server 按选出列排序，
        /// SQLite 把它当作表的列，两个表都有时报歧义）
        /// </summary>
        private static List<Tok> OrderBySelected(List<Tok> t)
        {
            int from = -1, order = -1;
            for (int i = 1, depth = 0; i < t.Count && t[0].Is("SELECT"); i++)
            {
                if (t[i].IsOp("(")) depth++;
                if (t[i].IsOp(")")) depth--;
                if (depth != 0) continue;
                if (t[i].Is("UNION") || t[i].Is("EXCEPT") || t[i].Is("INTERSECT") || t[i].Is("INTO")) return t;
                if (from < 0 && t[i].Is("FROM")) from = i;
                if (t[i].Is("ORDER") && i + 1 < t.Count && t[i + 1].Is("BY")) order = i + 2;
            }
            if (from < 0 || order < 0) return t;
            List<string> names = new List<string>();
            foreach (List<Tok> item in SqlEngine.Items(t, t[1].Is("DISTINCT") || t[1].Is("ALL") ? 2 : 1, from))
            {
                Tok last = item[item.Count - 1];
                if (last.IsOp("*")) return t;
                bool named = (last.Kind == TK.Word || last.Kind == TK.Quoted) && !Separators.Contains(last.Text);
                names.Add(named ? last.Text.Trim('[', ']', '"') : null);
            }
            t = new List<Tok>(t);
            int end = order;
            while (end < t.Count && !t[end].Is("LIMIT")) end++;
            foreach (List<Tok> item in SqlEngine.Items(t, order, end))
            {
                if (item.Count > 2 || item.Count == 2 && !(item[1].Is("ASC") || item[1].Is("DESC"))
                    || item[0].Kind != TK.Word && item[0].Kind != TK.Quoted || Separators.Contains(item[0].Text)) continue;
                string name = item[0].Text.Trim('[', ']', '"');
                List<int> at = Enumerable.Range(0, names.Count).Where(n => string.Equals(names[n], name, StringComparison.OrdinalIgnoreCase)).ToList();
                if (at.Count == 1) t[t.IndexOf(item[0], order)] = new Tok(TK.Number, (at[0] + 1).ToString());
            }
            return t;
        }

        /// <summary>
        /// INSERT t / DELETE t 补上 INTO / FROM；UPDATE 的 SET 左边去掉表别名
        /// </summary>
        private static List<Tok> Dml(List<Tok> t)
        {
            t = new List<Tok>(t);
            if (t[0].Is("INSERT") && t.Count > 1 && !t[1].Is("INTO")) t.Insert(1, new Tok(TK.Word, "INTO"));
            if (t[0].Is("DELETE") && t.Count > 1 && !t[1].Is("FROM"))
            {
                int from = TopLevel(t, 2, "FROM");
                if (from < 0)
                {
                    t.Insert(1, new Tok(TK.Word, "FROM"));
                }
                else
                {
                    // DELETE a FROM T a JOIN ... -> DELETE FROM T WHERE rowid IN (SELECT a.rowid FROM T a JOIN ...)
                    List<Tok> d = new List<Tok> { t[0], new Tok(TK.Word, "FROM"), t[from + 1], new Tok(TK.Word, "WHERE"), new Tok(TK.Word, "rowid"),
                        new Tok(TK.Word, "IN"), new Tok(TK.Op, "("), new Tok(TK.Word, "SELECT"), t[1], new Tok(TK.Op, "."), new Tok(TK.Word, "rowid") };
                    d.AddRange(t.Skip(from));
                    d.Add(new Tok(TK.Op, ")"));
                    t = d;
                }
            }
            if (t[0].Is("UPDATE") && TopLevel(t, 1, "FROM") > 0)
            {
                t = UpdateFrom(t);
            }
            if (t[0].Is("UPDATE"))
            {
                int depth = 0;
                bool inSet = false, left = false;
                for (int i = 1; i < t.Count; i++)
                {
                    if (t[i].IsOp("(")) depth++;
                    if (t[i].IsOp(")")) depth--;
                    if (depth != 0) continue;
                    if (t[i].Is("SET")) { inSet = true; left = true; continue; }
                    if (t[i].Is("FROM") || t[i].Is("WHERE")) inSet = false;
                    if (inSet && t[i].IsOp(",")) { left = true; continue; }
                    if (inSet && left && i + 2 < t.Count && t[i + 1].IsOp(".") && t[i + 3 < t.Count ? i + 3 : i].IsOp("="))
                    {
                        t.RemoveRange(i, 2);
                    }
                    if (t[i].IsOp("=")) left = false;
                }
            }
            return t;
        }

        internal static int TopLevel(List<Tok> t, int start, string word)
        {
            for (int i = start, depth = 0; i < t.Count; i++)
            {
                if (t[i].IsOp("(")) depth++;
                if (t[i].IsOp(")")) depth--;
                if (depth == 0 && t[i].Is(word)) return i;
            }
            return -1;
        }

        /// <summary>
        /// UPDATE a SET ... FROM T a INNER JOIN X b ON c WHERE w
        /// 改为 UPDATE T AS a SET ... FROM X b WHERE (c) AND (w)
        /// </summary>
        private static List<Tok> UpdateFrom(List<Tok> t)
        {
            int from = TopLevel(t, 1, "FROM");
            int where = TopLevel(t, from, "WHERE");
            int end = where < 0 ? t.Count : where;
            if (!t[2].Is("SET")) throw Unsupported(t[2].Text);
            // FROM list: items separated by "," or [INNER] JOIN ... ON ...
            List<List<Tok>> items = new List<List<Tok>>();
            List<List<Tok>> conditions = new List<List<Tok>>();
            List<Tok> cur = new List<Tok>();
            bool inOn = false;
            for (int i = from + 1, depth = 0; i < end; i++)
            {
                Tok k = t[i];
                if (k.IsOp("(")) depth++;
                if (k.IsOp(")")) depth--;
                // Outer, cross and APPLY joins in UPDATE ... FROM are rejected here, though SQL
                // Server accepts them. So is a FROM whose first item does not end in the updated
                // alias (checked below).
                if (depth == 0 && (k.Is("LEFT") || k.Is("RIGHT") || k.Is("FULL") || k.Is("OUTER") || k.Is("CROSS") || k.Is("APPLY"))) throw Unsupported(k.Text);
                if (depth == 0 && (k.IsOp(",") || k.Is("INNER") || k.Is("JOIN")))
                {
                    if (cur.Count > 0) (inOn ? conditions : items).Add(cur);
                    cur = new List<Tok>();
                    inOn = false;
                    continue;
                }
                if (depth == 0 && k.Is("ON"))
                {
                    items.Add(cur);
                    cur = new List<Tok>();
                    inOn = true;
                    continue;
                }
                cur.Add(k);
            }
            if (cur.Count > 0) (inOn ? conditions : items).Add(cur);
            List<Tok> first = items[0];
            string alias = first[first.Count - 1].Text;
            if (!string.Equals(alias, t[1].Text, StringComparison.OrdinalIgnoreCase) || first[0].IsOp("(")) throw Unsupported("FROM");
            List<Tok> o = new List<Tok> { t[0], first[0], new Tok(TK.Word, "AS"), t[1] };
            o.AddRange(t.Skip(2).Take(from - 2));
            for (int i = 1; i < items.Count; i++)
            {
                o.Add(i == 1 ? new Tok(TK.Word, "FROM") : new Tok(TK.Op, ","));
                o.AddRange(items[i]);
            }
            if (where >= 0) conditions.Add(t.Skip(where + 1).ToList());
            for (int i = 0; i < conditions.Count; i++)
            {
                o.Add(new Tok(TK.Word, i == 0 ? "WHERE" : "AND"));
                o.Add(new Tok(TK.Op, "("));
                o.AddRange(conditions[i]);
                o.Add(new Tok(TK.Op, ")"));
            }
            return o;
        }

        /// <summary>
        /// SELECT TOP n ... 改为 ... LIMIT n
        /// </summary>
        private static List<Tok> Top(List<Tok> t)
        {
            t = new List<Tok>(t);
            while (true)
            {
                int top = -1;
                for (int i = 1; i < t.Count; i++)
                {
                    if (t[i].Is("TOP") && (t[i - 1].Is("SELECT") || t[i - 1].Is("DISTINCT") || t[i - 1].Is("ALL")))
                    {
                        top = i;
                        break;
                    }
                }
                if (top < 0) return t;
                int countEnd = t[top + 1].IsOp("(") ? Match(t, top + 1, t.Count) : top + 1;
                List<Tok> count = t.Skip(top + 1).Take(countEnd - top).ToList();
                int removeEnd = countEnd + 1;
                bool percent = removeEnd < t.Count && t[removeEnd].Is("PERCENT");
                if (percent) removeEnd++;
                // WITH TIES is dropped, so LIMIT cuts off rows that tie with the last one, which
                // SQL Server would return.
                if (removeEnd + 1 < t.Count && t[removeEnd].Is("WITH") && t[removeEnd + 1].Is("TIES")) removeEnd += 2;
                t.RemoveRange(top, removeEnd - top);
                int end = top, depth = 0;
                for (; end < t.Count; end++)
                {
                    if (t[end].IsOp("(")) depth++;
                    if (t[end].IsOp(")") && depth-- == 0) break;
                    if (depth == 0 && (t[end].Is("UNION") || t[end].Is("EXCEPT") || t[end].Is("INTERSECT"))) break;
                }
                // With PERCENT no LIMIT is added and every row comes back, where SQL Server
                // returns only that share of them.
                if (!percent)
                {
                    t.Insert(end, new Tok(TK.Word, "LIMIT"));
                    t.InsertRange(end + 1, count);
                    int select = t[top - 1].Is("SELECT") ? top - 1 : top - 2;
                    Tok before = select > 0 ? t[select - 1] : null;
                    Tok after = end + 1 + count.Count < t.Count ? t[end + 1 + count.Count] : null;
                    if (before != null && (before.Is("UNION") || before.Is("ALL") || before.Is("EXCEPT") || before.Is("INTERSECT"))
                        || after != null && (after.Is("UNION") || after.Is("EXCEPT") || after.Is("INTERSECT")))
                    {
                        // SQLite takes LIMIT only at the end of a compound SELECT.
                        t.Insert(end + 1 + count.Count, new Tok(TK.Op, ")"));
                        t.InsertRange(select, new[] { new Tok(TK.Word, "SELECT"), new Tok(TK.Op, "*"), new Tok(TK.Word, "FROM"), new Tok(TK.Op, "(") });
                    }
                }
            }
        }

        private class Item
        {
            public char Kind;
            public List<Tok> Toks = new List<Tok>();
        }

        /// <summary>
        /// 加法链中有 + 时改为 PLUS(a, b)：文本相接，数字相加
        /// </summary>
        private static List<Tok> Arith(List<Tok> t, int s, int e)
        {
            List<Item> items = new List<Item>();
            int i = s;
            while (i < e)
            {
                Tok k = t[i];
                Item item = new Item { Kind = 'P' };
                if (k.IsOp("("))
                {
                    int j = Match(t, i, e);
                    item.Toks.Add(k);
                    item.Toks.AddRange(Arith(t, i + 1, j));
                    item.Toks.Add(t[j]);
                    i = j + 1;
                }
                else if (k.Is("CASE"))
                {
                    int j = i + 1, depth = 1;
                    for (; j < e; j++)
                    {
                        if (t[j].Is("CASE")) depth++;
                        if (t[j].Is("END") && --depth == 0) break;
                    }
                    item.Toks.Add(k);
                    item.Toks.AddRange(Arith(t, i + 1, Math.Min(j, e)));
                    if (j < e) item.Toks.Add(t[j]);
                    i = j + 1;
                }
                else if (k.Kind != TK.Op && !(k.Kind == TK.Word && Separators.Contains(k.Text)))
                {
                    item.Toks.Add(k);
                    i++;
                    while (i + 1 < e && t[i].IsOp("."))
                    {
                        item.Toks.Add(t[i]);
                        item.Toks.Add(t[i + 1]);
                        i += 2;
                    }
                    if (i < e && t[i].IsOp("(") && (k.Kind == TK.Word || k.Kind == TK.Quoted))
                    {
                        int j = Match(t, i, e);
                        item.Toks.Add(t[i]);
                        item.Toks.AddRange(Arith(t, i + 1, j));
                        item.Toks.Add(t[j]);
                        i = j + 1;
                        if (i + 1 < e && t[i].Is("OVER") && t[i + 1].IsOp("("))
                        {
                            // A window function keeps its OVER (...) clause.
                            j = Match(t, i + 1, e);
                            item.Toks.AddRange(t.Skip(i).Take(j - i + 1));
                            i = j + 1;
                        }
                    }
                }
                else
                {
                    item.Kind = k.Kind == TK.Op && "+-*/%".Contains(k.Text) ? 'O' : 'S';
                    item.Toks.Add(k);
                    i++;
                }
                items.Add(item);
            }

            List<Tok> o = new List<Tok>();
            int idx = 0;
            while (idx < items.Count)
            {
                if (items[idx].Kind == 'S')
                {
                    o.AddRange(items[idx++].Toks);
                    continue;
                }
                List<List<Tok>> terms = new List<List<Tok>>();
                List<string> ops = new List<string>();
                List<Tok> term = new List<Tok>();
                bool expectOperand = true;
                int j = idx;
                for (; j < items.Count; j++)
                {
                    Item it = items[j];
                    string text = it.Toks[0].Text;
                    if (expectOperand)
                    {
                        if (it.Kind == 'O' && (text == "-" || text == "+")) { term.AddRange(it.Toks); continue; }
                        if (it.Kind != 'P') break;
                        term.AddRange(it.Toks);
                        expectOperand = false;
                    }
                    else
                    {
                        if (it.Kind != 'O') break;
                        if (text == "+" || text == "-")
                        {
                            terms.Add(term);
                            ops.Add(text);
                            term = new List<Tok>();
                        }
                        else
                        {
                            term.AddRange(it.Toks);
                        }
                        expectOperand = true;
                    }
                }
                terms.Add(term);
                if (j == idx)
                {
                    o.AddRange(items[idx++].Toks);
                    continue;
                }
                if (!ops.Contains("+") || expectOperand)
                {
                    for (int m = idx; m < j; m++) o.AddRange(items[m].Toks);
                }
                else
                {
                    List<Tok> acc = terms[0];
                    for (int m = 0; m < ops.Count; m++)
                    {
                        List<Tok> next = new List<Tok>();
                        if (ops[m] == "+")
                        {
                            next.Add(new Tok(TK.Word, "PLUS"));
                            next.Add(new Tok(TK.Op, "("));
                            next.AddRange(acc);
                            next.Add(new Tok(TK.Op, ","));
                            next.AddRange(terms[m + 1]);
                            next.Add(new Tok(TK.Op, ")"));
                        }
                        else
                        {
                            next.AddRange(acc);
                            next.Add(new Tok(TK.Op, "-"));
                            next.AddRange(terms[m + 1]);
                        }
                        acc = next;
                    }
                    o.AddRange(acc);
                }
                idx = j;
            }
            return o;
        }

        /// <summary>
        /// CREATE TABLE / INDEX 的 SQL Server 写法改为 SQLite 写法
        /// </summary>
        private static List<Tok> Ddl(List<Tok> t)
        {
            List<Tok> o = new List<Tok>();
            for (int i = 0; i < t.Count; i++)
            {
                Tok k = t[i];
                if (k.Is("CLUSTERED") || k.Is("NONCLUSTERED")) continue;
                if ((k.Is("ON") || k.Is("TEXTIMAGE_ON")) && i + 1 < t.Count && (t[i + 1].Is("PRIMARY") || t[i + 1].Text.Equals("[PRIMARY]", StringComparison.OrdinalIgnoreCase)) && (i + 2 >= t.Count || !t[i + 2].Is("KEY")))
                {
                    i++;
                    continue;
                }
                if ((k.Is("WITH") || k.Is("INCLUDE")) && i + 1 < t.Count && t[i + 1].IsOp("("))
                {
                    i = Match(t, i + 1, t.Count);
                    continue;
                }
                if (k.Is("max") && o.Count > 0 && o[o.Count - 1].IsOp("(")) { o.Add(new Tok(TK.Number, "-1")); continue; }
                o.Add(k);
            }
            if (!(o.Count > 2 && o[0].Is("CREATE") && o[1].Is("TABLE"))) return o;
            if (o[2].Text.StartsWith("\"#")) o.Insert(1, new Tok(TK.Word, "TEMP"));

            int open = o.FindIndex(x => x.IsOp("("));
            if (open < 0) return o;
            int close = Match(o, open, o.Count);
            List<List<Tok>> defs = new List<List<Tok>>();
            List<Tok> cur = new List<Tok>();
            for (int i = open + 1, depth = 0; i < close; i++)
            {
                if (o[i].IsOp("(")) depth++;
                if (o[i].IsOp(")")) depth--;
                if (depth == 0 && o[i].IsOp(",")) { defs.Add(cur); cur = new List<Tok>(); continue; }
                cur.Add(o[i]);
            }
            defs.Add(cur);
            // When any column has IDENTITY, a separate PRIMARY KEY constraint becomes UNIQUE. In
            // SQLite that lets its columns hold NULLs, several of them, unlike a SQL Server
            // primary key.
            bool identity = defs.Any(d => d.Any(x => x.Is("IDENTITY")));
            List<Tok> body = new List<Tok>();
            foreach (List<Tok> def in defs)
            {
                List<Tok> d = def;
                if (d.Count > 0 && (d[0].Is("CONSTRAINT") || d[0].Is("PRIMARY") || d[0].Is("UNIQUE") || d[0].Is("FOREIGN") || d[0].Is("CHECK")))
                {
                    if (identity)
                    {
                        int pk = d.FindIndex(x => x.Is("PRIMARY"));
                        if (pk >= 0) { d = new List<Tok>(d); d[pk] = new Tok(TK.Word, "UNIQUE"); d.RemoveAt(pk + 1); }
                    }
                }
                else if (d.Count > 1)
                {
                    int typeEnd = d.Count > 2 && d[2].IsOp("(") ? Match(d, 2, d.Count) : 1;
                    List<Tok> rest = d.Skip(typeEnd + 1).ToList();
                    List<Tok> nd = new List<Tok> { d[0] };
                    if (rest.Any(x => x.Is("IDENTITY")))
                    {
                        int at = rest.FindIndex(x => x.Is("IDENTITY"));
                        rest.RemoveRange(at, at + 1 < rest.Count && rest[at + 1].IsOp("(") ? Match(rest, at + 1, rest.Count) - at + 1 : 1);
                        int pk = rest.FindIndex(x => x.Is("PRIMARY"));
                        if (pk >= 0) rest.RemoveRange(pk, 2);
                        // The declared type and any IDENTITY(seed, increment) are dropped, so
                        // numbering starts at 1 and steps by 1, and this column becomes the
                        // table's primary key.
                        nd.AddRange(new[] { new Tok(TK.Word, "INTEGER"), new Tok(TK.Word, "PRIMARY"), new Tok(TK.Word, "KEY"), new Tok(TK.Word, "AUTOINCREMENT") });
                    }
                    else
                    {
                        nd.AddRange(d.Skip(1).Take(typeEnd));
                        if (TextTypes.Contains(d[1].Text.Trim('[', ']')))
                        {
                            int col = rest.FindIndex(x => x.Is("COLLATE"));
                            if (col >= 0) rest.RemoveRange(col, 2);
                            // Any COLLATE given is replaced by NOCASE, so even case-sensitive
                            // collations compare without case. NOCASE folds only ASCII letters,
                            // whereas SQL Server's _CI_ collations fold other letters as well.
                            nd.Add(new Tok(TK.Word, "COLLATE"));
                            nd.Add(new Tok(TK.Word, "NOCASE"));
                        }
                    }
                    for (int i = 0; i < rest.Count; i++)
                    {
                        // DEFAULT getdate() needs parentheses in SQLite.
                        if (rest[i].Is("DEFAULT") && i + 2 < rest.Count && rest[i + 1].Kind == TK.Word && rest[i + 2].IsOp("("))
                        {
                            int end = Match(rest, i + 2, rest.Count);
                            rest.Insert(end + 1, new Tok(TK.Op, ")"));
                            rest.Insert(i + 1, new Tok(TK.Op, "("));
                        }
                    }
                    nd.AddRange(rest);
                    d = nd;
                }
                if (body.Count > 0) body.Add(new Tok(TK.Op, ","));
                body.AddRange(d);
            }
            List<Tok> result = o.Take(open + 1).ToList();
            result.AddRange(body);
            result.AddRange(o.Skip(close));
            return result;
        }
        #endregion
    }
}
