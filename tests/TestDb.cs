using System;
using System.IO;
using System.Xml;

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
    }
}
