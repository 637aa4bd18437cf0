// SQL Server stand-in (stubs/SqlServer): runs T-SQL batches and stored procedures. SqlRewriter.Parse
// reads a batch or a procedure body into statements; variables live in a frame and are bound to each
// statement as SQLite parameters; expressions and conditions are evaluated by SQLite (SELECT expr,
// SELECT CASE WHEN cond THEN 1 ELSE 0 END). Procedures come from CREATE PROCEDURE batches (db/*.sql at
// start, or sent by a client) and are shared by all sessions.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;
using Tok = SqlServerStandIn.SqlRewriter.Tok;
using TK = SqlServerStandIn.SqlRewriter.TK;

namespace SqlServerStandIn
{
    /// <summary>
    /// 过程参数：名称（小写）、类型、默认值、是否 OUTPUT
    /// </summary>
    public class ProcParam
    {
        public string Name;
        public string Type;
        internal List<Tok> Default;
        public bool Output;
    }

    /// <summary>
    /// 存储过程：参数与过程体
    /// </summary>
    public class Procedure
    {
        public string Name;
        public List<ProcParam> Params = new List<ProcParam>();
        public List<Node> Body;
        /// <summary>函数：RETURNS 的类型；内联表值函数为 TABLE，其 SELECT 在 Select 中</summary>
        public string Returns;
        internal List<Tok> Select;
    }

    /// <summary>
    /// 调用实参（RPC 或 EXEC）：名称（按位置时为 null）、值、OUTPUT；调用后 OUTPUT 实参的 Value 为返回值
    /// </summary>
    public class ProcArg
    {
        public string Name;
        public object Value;
        public bool Output;
        public bool IsDefault;
        internal string Target;
    }

    /// <summary>
    /// 过程目录：CREATE / ALTER PROCEDURE 登记，DROP PROCEDURE 删除；所有会话共用
    /// </summary>
    public static class ProcedureCatalog
    {
        private static readonly ConcurrentDictionary<string, Procedure> procs = new ConcurrentDictionary<string, Procedure>(StringComparer.OrdinalIgnoreCase);

        public static string Bare(string name)
        {
            // Schema and server parts of a name are dropped, so dbo.p and any other schema's p are
            // the same procedure here; SQL Server keeps one procedure per schema.
            return name.Split('.').Last().Trim('[', ']', '"');
        }

        public static Procedure Find(string name)
        {
            Procedure p;
            return procs.TryGetValue(Bare(name), out p) ? p : null;
        }

        public static void Drop(string name)
        {
            Procedure p;
            procs.TryRemove(Bare(name), out p);
        }

        /// <summary>
        /// 被调用的过程；没有时为 SQL Server 的错误 2812
        /// </summary>
        public static Procedure Get(string name)
        {
            Procedure p = Find(name);
            if (p == null) throw new SqlError(2812, string.Format("Could not find stored procedure '{0}'.", name.Replace("[", "").Replace("]", "")), 62);
            return p;
        }

        /// <summary>
        /// sp_executesql：语句是过程体，参数声明是参数表
        /// </summary>
        public static Procedure ExecuteSql(string statement, string declaration)
        {
            return new Procedure { Name = "sp_executesql", Body = SqlRewriter.Parse(statement ?? ""), Params = ParseParams(declaration) };
        }

        /// <summary>
        /// 启动时读 db/*.sql（按文件名顺序，以 GO 行分批）：登记其中的过程与函数（读不懂的记日志后跳过），
        /// 其余的批（建表、设置数据）按文件交回，供建库
        /// </summary>
        internal static List<KeyValuePair<string, List<Tok>>> Load(string schemaDir)
        {
            List<KeyValuePair<string, List<Tok>>> schema = new List<KeyValuePair<string, List<Tok>>>();
            if (schemaDir == null) return schema;
            foreach (string file in Directory.GetFiles(schemaDir, "*.sql").OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal))
            {
                foreach (string batch in Regex.Split(File.ReadAllText(file), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                {
                    List<Tok> t = SqlRewriter.Common(SqlRewriter.Tokenize(batch));
                    try
                    {
                        if (t.Count > 0 && !TryDefine(t)) schema.Add(new KeyValuePair<string, List<Tok>>(Path.GetFileName(file), t));
                    }
                    catch (SqlError e)
                    {
                        Console.Error.WriteLine("{0}: procedure not loaded: {1}", Path.GetFileName(file), e.Message);
                    }
                }
            }
            Console.WriteLine("{0} procedures loaded from {1}", procs.Count, schemaDir);
            return schema;
        }

        /// <summary>
        /// CREATE [OR ALTER] / ALTER PROC[EDURE] 或 FUNCTION 批：登记后返回 true；其他批返回 false
        /// </summary>
        internal static bool TryDefine(List<Tok> t)
        {
            int at;
            if (t.Count > 3 && t[0].Is("CREATE") && t[1].Is("OR") && t[2].Is("ALTER")) at = 3;
            else if (t.Count > 2 && (t[0].Is("CREATE") || t[0].Is("ALTER"))) at = 1;
            else return false;
            bool function = t[at].Is("FUNCTION");
            if (!(t[at].Is("PROC") || t[at].Is("PROCEDURE") || function)) return false;
            // CREATE of a name already in the catalog replaces it, and ALTER of a name not there
            // adds it; SQL Server refuses both.
            Procedure p = new Procedure { Name = Bare(t[at + 1].Text) };
            int i = at + 2;
            bool paren = i < t.Count && t[i].IsOp("(");
            if (paren) i++;
            p.Params = ParseParams(t, ref i);
            if (paren && i < t.Count && t[i].IsOp(")")) i++;
            if (function && i + 1 < t.Count && t[i].Is("RETURNS"))
            {
                int start = ++i;
                i = i + 1 < t.Count && t[i + 1].IsOp("(") ? SqlRewriter.Match(t, i + 1, t.Count) + 1 : i + 1;
                p.Returns = SqlRewriter.Join(t.Skip(start).Take(i - start).ToList());
            }
            if (i < t.Count && t[i].Is("WITH"))
            {
                while (i < t.Count && !t[i].Is("AS") && !t[i].Is("RETURN")) i++;
            }
            if (i < t.Count && t[i].Is("AS")) i++;
            else if (!(function && i < t.Count)) throw SqlRewriter.Unsupported(i < t.Count ? t[i].Text : p.Name);
            try
            {
                if (function && p.Returns.Equals("TABLE", StringComparison.OrdinalIgnoreCase))
                {
                    // Inline table-valued function: RETURN [(] SELECT ... [)]
                    if (!t[i].Is("RETURN")) throw SqlRewriter.Unsupported(t[i].Text);
                    p.Select = t.Skip(i + 1).ToList();
                    if (p.Select.Count > 0 && p.Select[0].IsOp("(") && SqlRewriter.Match(p.Select, 0, p.Select.Count) == p.Select.Count - 1)
                        p.Select = p.Select.Skip(1).Take(p.Select.Count - 2).ToList();
                    p.Body = new List<Node>();
                }
                else
                {
                    p.Body = SqlRewriter.Parse(t.Skip(i).ToList());
                }
            }
            finally
            {
                // A body that can't be read answers its error when called.
                procs[p.Name] = p;
            }
            return true;
        }

        /// <summary>
        /// 参数表：@p [AS] type [(n[, s])] [VARYING] [= default] [OUT|OUTPUT] [READONLY], ...
        /// </summary>
        internal static List<ProcParam> ParseParams(List<Tok> t, ref int i)
        {
            List<ProcParam> list = new List<ProcParam>();
            while (i < t.Count && t[i].Kind == TK.Param)
            {
                ProcParam pp = new ProcParam { Name = t[i++].Text };
                if (i < t.Count && t[i].Is("AS")) i++;
                int typeStart = i++;
                if (i < t.Count && t[i].IsOp("(")) i = SqlRewriter.Match(t, i, t.Count) + 1;
                pp.Type = SqlRewriter.Join(t.Skip(typeStart).Take(i - typeStart).ToList());
                if (i < t.Count && t[i].Is("VARYING")) i++;
                if (i < t.Count && t[i].IsOp("="))
                {
                    int start = ++i;
                    while (i < t.Count && !(t[i].IsOp(",") || t[i].IsOp(")") || t[i].Is("AS") || t[i].Is("OUTPUT") || t[i].Is("OUT") || t[i].Is("READONLY") || t[i].Is("WITH"))) i++;
                    pp.Default = t.Skip(start).Take(i - start).ToList();
                }
                while (i < t.Count && (t[i].Is("OUTPUT") || t[i].Is("OUT") || t[i].Is("READONLY")))
                {
                    pp.Output |= !t[i].Is("READONLY");
                    i++;
                }
                list.Add(pp);
                if (i < t.Count && t[i].IsOp(",")) i++;
            }
            return list;
        }

        /// <summary>
        /// sp_executesql 的参数声明文本
        /// </summary>
        public static List<ProcParam> ParseParams(string declaration)
        {
            List<Tok> t = SqlRewriter.Common(SqlRewriter.Tokenize(declaration ?? ""));
            int i = 0;
            return ParseParams(t, ref i);
        }
    }

    /// <summary>
    /// 一个批或一次过程调用的变量
    /// </summary>
    internal class Frame
    {
        public readonly Dictionary<string, string> Types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        public int ReturnValue;
        public object Result = DBNull.Value;
        public bool IsFunction;
    }

    /// <summary>
    /// BREAK / CONTINUE / RETURN
    /// </summary>
    internal class Signal : Exception
    {
        public readonly string Kind;
        public Signal(string kind) { Kind = kind; }
    }

    /// <summary>
    /// T-SQL 解释执行：变量、流程控制、过程调用、动态 SQL
    /// </summary>
    public partial class SqlEngine
    {
        private long rowCount;
        private int nesting;

        /// <summary>
        /// 执行一批 T-SQL；参数即变量。结果逐条放入 results，出错时抛 SqlError（之前的结果保留在 results 中）
        /// </summary>
        public List<StatementResult> Execute(string tsql, IDictionary<string, object> parameters, List<StatementResult> results = null)
        {
            return Execute(SqlRewriter.Common(SqlRewriter.Tokenize(tsql)), parameters, results);
        }

        internal List<StatementResult> Execute(List<Tok> tokens, IDictionary<string, object> parameters, List<StatementResult> results = null)
        {
            results = results ?? new List<StatementResult>();
            if (ProcedureCatalog.TryDefine(tokens)) return results;
            Frame frame = new Frame();
            if (parameters != null)
            {
                foreach (KeyValuePair<string, object> p in parameters)
                {
                    frame.Types[p.Key] = null;
                    frame.Values[p.Key] = ToSqlite(p.Value);
                }
            }
            RunBody(SqlRewriter.Parse(tokens), frame, results);
            return results;
        }

        /// <summary>
        /// 一批或一个过程体的语句，到 RETURN 为止（批的第一条语句可以只写过程名）
        /// </summary>
        private void RunBody(List<Node> nodes, Frame f, List<StatementResult> results)
        {
            try
            {
                for (int i = 0; i < nodes.Count; i++)
                {
                    Run(nodes[i], f, results, i == 0);
                }
            }
            catch (Signal s)
            {
                if (s.Kind != "RETURN") throw new SqlError(135, "Cannot use a " + s.Kind + " statement outside the scope of a WHILE statement.", 1, 15);
            }
        }

        /// <summary>
        /// 调用过程：按名或按位置绑定实参，缺省值，执行过程体；返回 RETURN 值，OUTPUT 实参取回值。
        /// 过程中建的临时表在退出时删除
        /// </summary>
        public int Call(Procedure p, List<ProcArg> args, List<StatementResult> results)
        {
            return Call(p, args, results, new Frame());
        }

        private int Call(Procedure p, List<ProcArg> args, List<StatementResult> results, Frame f)
        {
            if (p.Body == null) throw new SqlError(102, string.Format("Procedure {0} could not be read.", p.Name), 1, 15);
            Dictionary<ProcParam, ProcArg> map = new Dictionary<ProcParam, ProcArg>();
            for (int i = 0; i < args.Count; i++)
            {
                ProcArg a = args[i];
                ProcParam pp;
                if (a.Name == null)
                {
                    if (i >= p.Params.Count) throw new SqlError(8144, string.Format("Procedure or function {0} has too many arguments specified.", p.Name));
                    pp = p.Params[i];
                }
                else
                {
                    pp = p.Params.FirstOrDefault(x => x.Name.Equals(a.Name, StringComparison.OrdinalIgnoreCase));
                    if (pp == null) throw new SqlError(8145, string.Format("{0} is not a parameter for procedure {1}.", a.Name, p.Name));
                }
                // A parameter named twice keeps the later argument, and positional arguments may
                // follow named ones. SQL Server rejects both kinds of call with an error.
                map[pp] = a;
            }
            foreach (ProcParam pp in p.Params)
            {
                f.Types[pp.Name] = pp.Type;
                f.Values[pp.Name] = DBNull.Value;
                ProcArg a;
                if (map.TryGetValue(pp, out a) && !a.IsDefault) Assign(f, pp.Name, a.Value);
                else if (pp.Default != null) Assign(f, pp.Name, Eval(pp.Default, f));
                else throw new SqlError(201, string.Format("Procedure or function '{0}' expects parameter '{1}', which was not supplied.", p.Name, pp.Name));
            }
            if (nesting >= 32) throw new SqlError(217, "Maximum stored procedure, function, trigger, or view nesting level exceeded (limit 32).");
            HashSet<string> temps = TempTables();
            nesting++;
            try
            {
                RunBody(p.Body, f, results);
            }
            finally
            {
                nesting--;
                DropTempTables(temps);
            }
            foreach (KeyValuePair<ProcParam, ProcArg> m in map)
            {
                // An argument marked OUTPUT for a parameter that is not declared OUTPUT is left
                // unchanged without complaint, where SQL Server raises an error.
                if (m.Key.Output && m.Value.Output) m.Value.Value = f.Values[m.Key.Name];
            }
            return f.ReturnValue;
        }

        #region 语句
        private void Run(Node n, Frame f, List<StatementResult> results, bool batchStart)
        {
            if (n.Body != null)
            {
                foreach (Node c in n.Body) Run(c, f, results, false);
            }
            else if (n.IsIf)
            {
                if (Condition(n.Condition, f)) Run(n.Then, f, results, false);
                else if (n.Else != null) Run(n.Else, f, results, false);
            }
            else if (n.IsWhile)
            {
                while (Condition(n.Condition, f))
                {
                    try
                    {
                        Run(n.Then, f, results, false);
                    }
                    catch (Signal s)
                    {
                        if (s.Kind == "BREAK") break;
                        if (s.Kind != "CONTINUE") throw;
                    }
                }
            }
            else
            {
                RunSimple(n.Toks, f, results, batchStart);
            }
        }

        private void RunSimple(List<Tok> t, Frame f, List<StatementResult> results, bool batchStart)
        {
            t = Inline(t, f);
            string w = t[0].Kind == TK.Word ? t[0].Text.ToUpperInvariant() : "";
            switch (w)
            {
                case "DECLARE":
                    Declare(t, f);
                    return;
                case "SET":
                    // SET options such as NOCOUNT do nothing here, so a row count is still sent
                    // after each statement, while SQL Server stops sending them under NOCOUNT ON.
                    if (t.Count > 1 && t[1].Kind == TK.Param) SetVariable(t, f);
                    return;
                case "SELECT":
                    if (IsAssignment(t)) { SelectAssign(t, f); return; }
                    break;
                case "UPDATE":
                    if (UpdateWithVariables(t, f)) return;
                    break;
                case "EXEC": case "EXECUTE":
                    Exec(t, 1, f, results);
                    return;
                case "RETURN":
                    if (t.Count > 1 && f.IsFunction) f.Result = Eval(t.Skip(1).ToList(), f);
                    else if (t.Count > 1) f.ReturnValue = System.Convert.ToInt32(Eval(t.Skip(1).ToList(), f));
                    throw new Signal("RETURN");
                case "BREAK": case "CONTINUE":
                    throw new Signal(w);
                // PRINT sends nothing here; SQL Server returns the text to the client as an
                // informational message.
                case "PRINT":
                    return;
                case "RAISERROR":
                    Raise(t, f);
                    return;
                case "THROW":
                    List<List<Tok>> items = Items(t, 1, t.Count);
                    // THROW with no arguments, the rethrow form that SQL Server allows inside
                    // CATCH, is refused here.
                    if (items.Count < 3) throw SqlRewriter.Unsupported("THROW");
                    throw new SqlError(System.Convert.ToInt32(Eval(items[0], f)), Text(Eval(items[1], f)), (byte)System.Convert.ToInt32(Eval(items[2], f)));
                case "DROP":
                    // Dropping a procedure that does not exist does nothing here, where SQL Server
                    // raises error 3701.
                    if (t.Count > 2 && (t[1].Is("PROC") || t[1].Is("PROCEDURE"))) { ProcedureCatalog.Drop(t[2].Text); return; }
                    break;
                case "BEGIN": case "COMMIT": case "ROLLBACK": case "WITH": case "INSERT": case "DELETE": case "TRUNCATE": case "CREATE": case "ALTER":
                    break;
                default:
                    // The first statement of a batch may name a procedure without EXEC.
                    if (batchStart && (t[0].Kind == TK.Word || t[0].Kind == TK.Quoted)) { Exec(t, 0, f, results); return; }
                    break;
            }
            Statement stmt = SqlRewriter.Classify(t);
            switch (stmt.Kind)
            {
                case StatementKind.Ignored:
                    return;
                case StatementKind.Begin:
                    Begin();
                    rowCount = 0;
                    return;
                case StatementKind.Commit:
                    if (TranCount == 0)
                        throw new SqlError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
                    Commit();
                    rowCount = 0;
                    return;
                case StatementKind.Rollback:
                    if (TranCount == 0)
                        throw new SqlError(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
                    Rollback();
                    rowCount = 0;
                    return;
            }
            StatementResult r = RunStatement(stmt, Bind(t, f));
            results.Add(r);
            rowCount = Math.Max(0, r.RowCount);
        }

        /// <summary>
        /// 语句中用到的变量及其值；未声明的变量为错误 137
        /// </summary>
        private Dictionary<string, object> Bind(List<Tok> t, Frame f)
        {
            Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (Tok k in t.Where(x => x.Kind == TK.Param))
            {
                object v;
                if (k.Text == "@__rowcount") v = rowCount;
                else if (k.Text == "@__trancount") v = (long)TranCount;
                else if (!f.Values.TryGetValue(k.Text, out v)) throw new SqlError(137, string.Format("Must declare the scalar variable \"{0}\".", k.Text), 2, 15);
                values[k.Text] = v;
            }
            return values;
        }

        /// <summary>
        /// 以逗号分开的各项（括号与 CASE ... END 之内的逗号不算）
        /// </summary>
        internal static List<List<Tok>> Items(List<Tok> t, int start, int end)
        {
            List<List<Tok>> items = new List<List<Tok>>();
            List<Tok> cur = new List<Tok>();
            int depth = 0;
            for (int i = start; i < end; i++)
            {
                Tok k = t[i];
                if (k.IsOp("(") || k.Is("CASE")) depth++;
                if (k.IsOp(")") || k.Is("END")) depth--;
                if (depth == 0 && k.IsOp(","))
                {
                    items.Add(cur);
                    cur = new List<Tok>();
                    continue;
                }
                cur.Add(k);
            }
            if (cur.Count > 0) items.Add(cur);
            return items;
        }

        private void Declare(List<Tok> t, Frame f)
        {
            foreach (List<Tok> item in Items(t, 1, t.Count))
            {
                if (item.Count < 2 || item[0].Kind != TK.Param) throw SqlRewriter.Unsupported(item.Count > 0 ? item[0].Text : "DECLARE");
                int i = item[1].Is("AS") ? 2 : 1;
                // Table variables and cursors, which SQL Server supports, are refused here.
                if (i >= item.Count || item[i].Is("TABLE") || item[i].Is("CURSOR")) throw SqlRewriter.Unsupported(i < item.Count ? item[i].Text : item[0].Text);
                int typeEnd = i + 1;
                if (typeEnd < item.Count && item[typeEnd].IsOp("(")) typeEnd = SqlRewriter.Match(item, typeEnd, item.Count) + 1;
                string name = item[0].Text;
                f.Types[name] = SqlRewriter.Join(item.Skip(i).Take(typeEnd - i).ToList());
                f.Values[name] = DBNull.Value;
                if (typeEnd < item.Count)
                {
                    if (!item[typeEnd].IsOp("=")) throw SqlRewriter.Unsupported(item[typeEnd].Text);
                    Assign(f, name, Eval(item.Skip(typeEnd + 1).ToList(), f));
                }
            }
        }

        /// <summary>
        /// SET @v = expr，SET @v += expr 等
        /// </summary>
        private void SetVariable(List<Tok> t, Frame f)
        {
            string name = t[1].Text;
            List<Tok> expr;
            if (t.Count > 3 && t[2].IsOp("="))
            {
                expr = t.Skip(3).ToList();
            }
            else if (t.Count > 4 && t[2].Kind == TK.Op && "+-*/%".Contains(t[2].Text) && t[3].IsOp("="))
            {
                expr = new List<Tok> { t[1], t[2], new Tok(TK.Op, "(") };
                expr.AddRange(t.Skip(4));
                expr.Add(new Tok(TK.Op, ")"));
            }
            else
            {
                throw SqlRewriter.Unsupported(t[1].Text);
            }
            Assign(f, name, Eval(expr, f));
            rowCount = 1;
        }

        private static bool IsAssignment(List<Tok> t)
        {
            int i = 1;
            if (i < t.Count && (t[i].Is("DISTINCT") || t[i].Is("ALL"))) i++;
            if (i < t.Count && t[i].Is("TOP")) i = t[i + 1].IsOp("(") ? SqlRewriter.Match(t, i + 1, t.Count) + 1 : i + 2;
            return i + 1 < t.Count && t[i].Kind == TK.Param && (t[i + 1].IsOp("=") || t[i + 1].Kind == TK.Op && "+-*/".Contains(t[i + 1].Text) && i + 2 < t.Count && t[i + 2].IsOp("="));
        }

        /// <summary>
        /// SELECT @a = x, @b = y [FROM ...]：按最后一行赋值，没有行时保持原值；不产生结果集
        /// </summary>
        private void SelectAssign(List<Tok> t, Frame f)
        {
            int start = 1;
            if (t[start].Is("DISTINCT") || t[start].Is("ALL")) start++;
            if (t[start].Is("TOP")) start = t[start + 1].IsOp("(") ? SqlRewriter.Match(t, start + 1, t.Count) + 1 : start + 2;
            int end = start, depth = 0;
            for (; end < t.Count; end++)
            {
                if (t[end].IsOp("(") || t[end].Is("CASE")) depth++;
                if (t[end].IsOp(")") || t[end].Is("END")) depth--;
                if (depth == 0 && (t[end].Is("FROM") || t[end].Is("WHERE") || t[end].Is("ORDER") || t[end].Is("GROUP") || t[end].Is("UNION"))) break;
            }
            List<string> targets = new List<string>();
            List<Tok> query = t.Take(start).ToList();
            foreach (List<Tok> item in Items(t, start, end))
            {
                if (item.Count < 3 || item[0].Kind != TK.Param) throw new SqlError(141, "A SELECT statement that assigns a value to a variable must not be combined with data-retrieval operations.", 1, 15);
                targets.Add(item[0].Text);
                if (query.Count > start) query.Add(new Tok(TK.Op, ","));
                query.Add(new Tok(TK.Op, "("));
                if (item[1].IsOp("=")) query.AddRange(item.Skip(2));
                else { query.Add(item[0]); query.Add(item[1]); query.Add(new Tok(TK.Op, "(")); query.AddRange(item.Skip(3)); query.Add(new Tok(TK.Op, ")")); }
                query.Add(new Tok(TK.Op, ")"));
            }
            query.AddRange(t.Skip(end));
            List<object[]> rows = Rows(query, f);
            if (rows.Count > 0)
            {
                object[] last = rows[rows.Count - 1];
                for (int i = 0; i < targets.Count; i++) Assign(f, targets[i], last[i]);
            }
            rowCount = rows.Count;
        }

        /// <summary>
        /// UPDATE t SET @v = expr, col = @v, ... [FROM t a] WHERE ...：逐行按从左到右的顺序计算（单表）
        /// </summary>
        private bool UpdateWithVariables(List<Tok> t, Frame f)
        {
            int set = SqlRewriter.TopLevel(t, 1, "SET");
            if (set < 0) return false;
            int from = SqlRewriter.TopLevel(t, set, "FROM");
            int where = SqlRewriter.TopLevel(t, set, "WHERE");
            int itemsEnd = from >= 0 ? from : where >= 0 ? where : t.Count;
            List<List<Tok>> items = Items(t, set + 1, itemsEnd);
            if (!items.Any(x => x.Count > 1 && x[0].Kind == TK.Param && x[1].IsOp("="))) return false;
            List<Tok> source = from >= 0 ? t.Skip(from + 1).Take((where >= 0 ? where : t.Count) - from - 1).ToList() : t.Skip(1).Take(set - 1).ToList();
            // Only one table, with an optional alias, may be named; SQL Server also allows joins
            // in such an UPDATE.
            if (source.Count == 0 || source.Count > 3 || source.Any(x => x.IsOp(",") || x.Is("JOIN"))) throw SqlRewriter.Unsupported("UPDATE");
            Tok table = source[0], alias = source[source.Count - 1];
            List<Tok> rowFilter = new List<Tok> { new Tok(TK.Word, "FROM"), table, alias, new Tok(TK.Word, "WHERE"), alias, new Tok(TK.Op, "."), new Tok(TK.Word, "rowid"), new Tok(TK.Op, "="), new Tok(TK.Param, "@__rid") };
            List<Tok> idQuery = new List<Tok> { new Tok(TK.Word, "SELECT"), alias, new Tok(TK.Op, "."), new Tok(TK.Word, "rowid"), new Tok(TK.Word, "FROM"), table, alias };
            if (where >= 0) idQuery.AddRange(t.Skip(where));
            List<object[]> ids = Rows(idQuery, f);
            try
            {
                foreach (object[] id in ids)
                {
                    f.Values["@__rid"] = id[0];
                    foreach (List<Tok> item in items)
                    {
                        int eq = item.FindIndex(x => x.IsOp("="));
                        List<Tok> expr = item.Skip(eq + 1).ToList();
                        if (item[0].Kind == TK.Param)
                        {
                            List<Tok> q = new List<Tok> { new Tok(TK.Word, "SELECT") };
                            q.AddRange(expr);
                            q.AddRange(rowFilter);
                            List<object[]> v = Rows(q, f);
                            Assign(f, item[0].Text, v.Count > 0 ? v[0][0] : DBNull.Value);
                        }
                        else
                        {
                            List<Tok> u = new List<Tok> { new Tok(TK.Word, "UPDATE"), table, new Tok(TK.Word, "AS"), alias, new Tok(TK.Word, "SET"), item[eq - 1], new Tok(TK.Op, "=") };
                            u.AddRange(expr);
                            u.AddRange(new[] { new Tok(TK.Word, "WHERE"), new Tok(TK.Word, "rowid"), new Tok(TK.Op, "="), new Tok(TK.Param, "@__rid") });
                            RunStatement(new Statement { Kind = StatementKind.Dml, Sql = SqlRewriter.Rewrite(u) }, Bind(u, f));
                        }
                    }
                }
            }
            finally
            {
                f.Values.Remove("@__rid");
            }
            rowCount = ids.Count;
            return true;
        }

        /// <summary>
        /// RAISERROR(msg, severity, state[, args]) ：级别 11 以上为错误（结束批），以下不报
        /// </summary>
        private void Raise(List<Tok> t, Frame f)
        {
            if (t.Count < 2 || !t[1].IsOp("(")) throw SqlRewriter.Unsupported("RAISERROR");
            int close = SqlRewriter.Match(t, 1, t.Count);
            List<List<Tok>> items = Items(t, 2, close);
            if (items.Count < 3) throw SqlRewriter.Unsupported("RAISERROR");
            object[] args = items.Skip(3).Select(x => Eval(x, f)).ToArray();
            int next = 0;
            string msg = Regex.Replace(Text(Eval(items[0], f)), @"%%|%[-+ 0#]*\d*(\.\d+)?(l|h|I64)?[sdiuoxX]", m =>
                m.Value == "%%" ? "%" : next < args.Length ? Text(args[next++]) : "(null)");
            int severity = System.Convert.ToInt32(Eval(items[1], f));
            int state = System.Convert.ToInt32(Eval(items[2], f));
            // Severity 10 or lower is dropped here, while SQL Server sends the text as an
            // informational message. Options after the closing parenthesis, such as WITH NOWAIT or
            // LOG, are not read.
            if (severity > 10) throw new SqlError(50000, msg, (byte)Math.Max(1, state), (byte)Math.Min(severity, 25));
        }
        #endregion

        #region EXEC
        /// <summary>
        /// EXEC [@rc =] name args / EXEC (sql) / EXEC sp_executesql @sql, N'@p type, ...', @p = v
        /// </summary>
        private void Exec(List<Tok> t, int i, Frame f, List<StatementResult> results)
        {
            if (i >= t.Count) throw SqlRewriter.Unsupported(t[0].Text);
            if (t[i].IsOp("("))
            {
                int close = SqlRewriter.Match(t, i, t.Count);
                string sql = Text(Eval(t.Skip(i + 1).Take(close - i - 1).ToList(), f));
                Call(new Procedure { Name = "EXEC", Body = SqlRewriter.Parse(sql) }, new List<ProcArg>(), results);
                return;
            }
            string rcVar = null;
            if (i + 2 < t.Count && t[i].Kind == TK.Param && t[i + 1].IsOp("="))
            {
                rcVar = t[i].Text;
                i += 2;
            }
            string name = t[i++].Text;
            while (i + 1 < t.Count && t[i].IsOp("."))
            {
                name += "." + t[i + 1].Text;
                i += 2;
            }
            List<ProcArg> args = new List<ProcArg>();
            foreach (List<Tok> item in Items(t, i, t.Count))
            {
                ProcArg a = new ProcArg();
                List<Tok> value = item;
                if (item.Count > 2 && item[0].Kind == TK.Param && item[1].IsOp("="))
                {
                    a.Name = item[0].Text;
                    value = item.Skip(2).ToList();
                }
                if (value.Count > 1 && (value[value.Count - 1].Is("OUTPUT") || value[value.Count - 1].Is("OUT")))
                {
                    a.Output = true;
                    value = value.Take(value.Count - 1).ToList();
                    if (value.Count == 1 && value[0].Kind == TK.Param) a.Target = value[0].Text;
                }
                if (value.Count == 1 && value[0].Is("DEFAULT")) a.IsDefault = true;
                else a.Value = Eval(value, f);
                args.Add(a);
            }
            Procedure p;
            if (ProcedureCatalog.Bare(name).Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                if (args.Count == 0) throw new SqlError(201, "Procedure or function 'sp_executesql' expects parameter '@statement', which was not supplied.");
                p = ProcedureCatalog.ExecuteSql(Text(args[0].Value), args.Count > 1 ? Text(args[1].Value) : null);
                args = args.Skip(2).ToList();
            }
            else
            {
                p = ProcedureCatalog.Get(name);
            }
            int rc = Call(p, args, results);
            foreach (ProcArg a in args.Where(x => x.Target != null)) Assign(f, a.Target, a.Value);
            if (rcVar != null) Assign(f, rcVar, (long)rc);
        }
        #endregion

        #region 函数
        private int inlined;

        /// <summary>
        /// 语句中对 db/ 中函数的调用（实参为常量或变量）：标量函数先求值，换成其值；内联表值函数换成
        /// 其 SELECT 子查询，参数换成变量
        /// </summary>
        private List<Tok> Inline(List<Tok> t, Frame f)
        {
            for (int i = 0; i + 1 < t.Count; i++)
            {
                Procedure fn;
                if (!(t[i].Kind == TK.Word || t[i].Kind == TK.Quoted) || !t[i + 1].IsOp("(") || (fn = ProcedureCatalog.Find(t[i].Text)) == null || fn.Returns == null) continue;
                int close = SqlRewriter.Match(t, i + 1, t.Count);
                // Arguments are evaluated once before the statement runs, so arguments that name
                // columns of the query fail here. SQL Server calls the function for each row.
                List<ProcArg> args = Items(t, i + 2, close).Select(x => x.Count == 1 && x[0].Is("DEFAULT") ? new ProcArg { IsDefault = true } : new ProcArg { Value = Eval(x, f) }).ToList();
                List<Tok> replacement = new List<Tok>();
                string prefix = "@__fn" + (++inlined);
                if (fn.Select != null)
                {
                    Frame scope = new Frame();
                    Call(fn, args, new List<StatementResult>(), scope);
                    foreach (KeyValuePair<string, object> v in scope.Values) f.Values[prefix + "_" + v.Key.Substring(1)] = v.Value;
                    replacement.Add(new Tok(TK.Op, "("));
                    replacement.AddRange(fn.Select.Select(x => x.Kind == TK.Param && scope.Values.ContainsKey(x.Text) ? new Tok(TK.Param, prefix + "_" + x.Text.Substring(1)) : x));
                    replacement.Add(new Tok(TK.Op, ")"));
                }
                else
                {
                    Frame scope = new Frame { IsFunction = true };
                    Call(fn, args, new List<StatementResult>(), scope);
                    f.Values[prefix] = Coerce(fn.Returns, scope.Result);
                    replacement.Add(new Tok(TK.Param, prefix));
                }
                t = t.Take(i).Concat(replacement).Concat(t.Skip(close + 1)).ToList();
                i += replacement.Count - 1;
            }
            return t;
        }
        #endregion

        #region 求值
        /// <summary>
        /// 表达式的值：SELECT expr 的第一格，没有行时为 NULL
        /// </summary>
        private object Eval(List<Tok> expr, Frame f)
        {
            if (expr.Count == 0) throw SqlRewriter.Unsupported("=");
            if (expr.Count == 1 && expr[0].Kind == TK.Param && f.Values.ContainsKey(expr[0].Text)) return f.Values[expr[0].Text];
            List<Tok> q = new List<Tok> { new Tok(TK.Word, "SELECT") };
            q.AddRange(expr);
            List<object[]> rows = Rows(q, f);
            return rows.Count > 0 ? rows[0][0] : DBNull.Value;
        }

        private bool Condition(List<Tok> cond, Frame f)
        {
            List<Tok> q = new List<Tok> { new Tok(TK.Word, "CASE"), new Tok(TK.Word, "WHEN") };
            q.AddRange(cond);
            q.AddRange(new[] { new Tok(TK.Word, "THEN"), new Tok(TK.Number, "1"), new Tok(TK.Word, "ELSE"), new Tok(TK.Number, "0"), new Tok(TK.Word, "END") });
            return System.Convert.ToInt64(Eval(q, f)) == 1;
        }

        /// <summary>
        /// 查询的各行（SQLite 存储的值）
        /// </summary>
        private List<object[]> Rows(List<Tok> query, Frame f)
        {
            query = Inline(query, f);
            Statement stmt = SqlRewriter.Classify(query);
            Dictionary<string, object> values = Bind(query, f);
            List<object[]> rows = new List<object[]>();
            try
            {
                SqlEngine e = Route(stmt.Sql, false);
                lock (e.sync)
                using (SqliteCommand cmd = new SqliteCommand(stmt.Sql, e.begun || e == this ? e.conn : conn))
                {
                    if (e == this) EnsureBegun();
                    foreach (KeyValuePair<string, object> p in values) cmd.Parameters.Add(new SqliteParameter(p.Key, ToSqlite(p.Value)));
                    using (SqliteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read()) rows.Add(ReadRow(reader));
                    }
                }
            }
            catch (SqliteException e)
            {
                throw Translate(e, stmt.Sql);
            }
            return rows;
        }

        private static string Text(object v)
        {
            v = ToSqlite(v);
            return v is DBNull ? null : v is double ? ((double)v).ToString("0.##########", CultureInfo.InvariantCulture) : System.Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        private static void Assign(Frame f, string name, object value)
        {
            if (!f.Values.ContainsKey(name)) throw new SqlError(137, string.Format("Must declare the scalar variable \"{0}\".", name), 2, 15);
            string type;
            f.Types.TryGetValue(name, out type);
            f.Values[name] = Coerce(type, value);
        }

        /// <summary>
        /// 值换成变量声明的类型（整数截断，文本按长度截断，日期存为文本）
        /// </summary>
        internal static object Coerce(string type, object value)
        {
            value = ToSqlite(value);
            if (value is DBNull || type == null) return value;
            string t = type.ToLowerInvariant();
            int paren = t.IndexOf('(');
            string baseType = (paren >= 0 ? t.Substring(0, paren) : t).Trim();
            string arg = paren >= 0 ? t.Substring(paren + 1).Split(',', ')')[0].Trim() : null;
            double d;
            switch (baseType)
            {
                // No range check is made, so 300 stays 300 in a tinyint and values beyond the int
                // range are kept in an int, where SQL Server raises an arithmetic overflow error.
                case "int": case "bigint": case "smallint": case "tinyint":
                    if (value is long) return value;
                    if (value is double) return (long)Math.Truncate((double)value);
                    if (double.TryParse(Text(value).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d) && Text(value).IndexOf('.') < 0) return (long)d;
                    throw new SqlError(245, string.Format("Conversion failed when converting the varchar value '{0}' to data type int.", Text(value)));
                case "bit":
                    if (value is string && (((string)value).Equals("true", StringComparison.OrdinalIgnoreCase) || ((string)value).Equals("false", StringComparison.OrdinalIgnoreCase)))
                        return ((string)value).Equals("true", StringComparison.OrdinalIgnoreCase) ? 1L : 0L;
                    return System.Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0 ? 1L : 0L;
                // These exact types are held as a double with no rounding to the declared scale,
                // so 1.005 in a decimal(10,2) stays 1.005 here, while SQL Server stores 1.01.
                case "decimal": case "numeric": case "money": case "smallmoney": case "float": case "real":
                    if (value is long || value is double) return System.Convert.ToDouble(value);
                    if (double.TryParse(Text(value).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return d;
                    throw new SqlError(8114, string.Format("Error converting data type varchar to {0}.", baseType));
                case "date": case "datetime": case "smalldatetime": case "datetime2":
                    DateTime? date = ParseDate(Text(value));
                    if (date == null) throw new SqlError(241, "Conversion failed when converting date and/or time from character string.");
                    return (baseType == "date" ? date.Value.Date : date.Value).ToString(SqlFunctions.DateFormat, CultureInfo.InvariantCulture);
                case "char": case "varchar": case "nchar": case "nvarchar": case "sysname":
                    string s = value is byte[] ? System.Text.Encoding.UTF8.GetString((byte[])value) : Text(value);
                    int n;
                    if (arg == null) n = baseType == "sysname" ? 128 : 1;
                    else if (!int.TryParse(arg, out n)) n = int.MaxValue;
                    // char and nchar are cut to their length but not padded with spaces up to it,
                    // as SQL Server pads them.
                    return s.Length > n ? s.Substring(0, n) : s;
                default:
                    return value;
            }
        }
        #endregion
    }
}
