/*
 * Reads the test connection string from the first add element of Other.config in the output
 * folder, and runs tests/data scripts batch by batch. The assembly attribute turns off parallel
 * runs because every test class loads into the same database.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using DBACCESS;

// 各测试类把数据载入同一个库: 一次只跑一个测试类
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// 测试用的连接字符串：与逻辑类一样取输出目录下 Other.config 的第一个 add（CI 启动的 SQL Server 替身）
    /// </summary>
    internal static class TestDb
    {
        public static readonly string ConnString = Load();

        private static string Load()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Other.config"));
            return ((XmlElement)doc.GetElementsByTagName("add")[0]).GetAttribute("connectionString");
        }

        /// <summary>
        /// 执行 tests/data 下的测试数据文件（语句之间以单独一行的 GO 分隔）
        /// </summary>
        public static void Load(string dataFile)
        {
            string text = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", dataFile));
            // Multiline makes ^ and $ match each line, so only a line holding nothing but GO, in
            // any case, splits the text. Blank batches are skipped.
            foreach (string batch in Regex.Split(text, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                if (batch.Trim().Length > 0)
                {
                    DataAccess.ExecuteNonQuery(ConnString, batch);
                }
            }
        }
    }
}
