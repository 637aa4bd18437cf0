// SQL Server stand-in (stubs/SqlServer): not part of the product. No SQL Server can be had on this
// machine, so this small program listens for TDS (the SQL Server wire protocol, as Mono's
// System.Data.SqlClient speaks it) on 127.0.0.1 and runs each statement in SQLite
// (Mono.Data.Sqlite) after rewriting the T-SQL idioms the project's SQL uses.
// T-SQL variables, control flow and the stored procedures of db/*.sql are run by TsqlInterpreter;
// what it cannot run is answered with the error SQL Server gives for it.
// Start: mono SqlServer.exe <port> <database file> [<schema folder>]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>
    /// SQL Server 替身：启动监听，空库时按 db/*.sql 建库，每次启动登记 db/*.sql 中的过程
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: mono SqlServer.exe <port> <database file> [<schema folder>]");
                return 2;
            }
            int port = int.Parse(args[0]);
            string dbFile = Path.GetFullPath(args[1]);
            string schemaDir = args.Length > 2 ? args[2] : FindSchemaDir();
            SqlFunctions.Register();
            try
            {
                CreateDatabase(dbFile, schemaDir, ProcedureCatalog.Load(schemaDir));
            }
            catch (SqlError e)
            {
                Console.Error.WriteLine("schema failed: " + e.Message);
                return 1;
            }
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in on 127.0.0.1:{0}, database {1}", port, dbFile);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Thread thread = new Thread(() => new TdsSession(client, dbFile).Run());
                thread.IsBackground = true;
                thread.Start();
            }
        }

        /// <summary>
        /// 从程序所在目录向上找 db 目录
        /// </summary>
        private static string FindSchemaDir()
        {
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "db")))
            {
                dir = dir.Parent;
            }
            return dir == null ? null : Path.Combine(dir.FullName, "db");
        }

        /// <summary>
        /// 数据库文件不存在或没有表时，执行 db/*.sql 中过程以外的批（ProcedureCatalog.Load 按文件名顺序读出）
        /// </summary>
        private static void CreateDatabase(string dbFile, string schemaDir, List<KeyValuePair<string, List<SqlRewriter.Tok>>> schema)
        {
            using (SqlEngine engine = new SqlEngine(dbFile))
            {
                engine.UseWriteAheadLog();
                if (engine.HasTables() || schemaDir == null)
                {
                    return;
                }
                foreach (KeyValuePair<string, List<SqlRewriter.Tok>> batch in schema)
                {
                    try
                    {
                        engine.Execute(batch.Value, null);
                    }
                    catch (SqlError e)
                    {
                        throw new SqlError(e.Number, batch.Key + ": " + e.Message);
                    }
                }
                Console.WriteLine("database created from " + schemaDir);
            }
        }
    }
}
