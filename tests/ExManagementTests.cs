/*
 * Checks exception handling two ways. ExManager uses the embedded configuration, which defines a
 * handler named "LgcLayer". DefaultExHandler instances are built in code by Handler, each with a
 * chosen return mode and the default log handler. Calls flagged as web return text without any
 * lookup or log. Non-web calls look up codes in Sys_ErrorInfo and write to Sys_ExLogInfo, and the
 * tests read both tables through DataAccess.
 */
using System;
using System.Data;
using DBACCESS;
using ExManagement;
using Xunit;

namespace Tests
{
    /// <summary>
    /// ExManagement: the embedded settings (handler "LgcLayer") and DefaultExHandler's return modes.
    /// </summary>
    public class ExManagementTests
    {
        [Fact]
        public void LgcLayerReturnsTheMessageOfAWebException()
        {
            // webFlag: no error-code lookup and no log; ReturnMode ExceptionString, AlertType None.
            ExManager manager = new ExManager();
            // ExManager takes the layer name as its fourth argument; a layer not in the
            // configuration gives an empty string rather than an exception.
            Assert.Equal("库存不足", manager.ProcessExeception("", new Exception("库存不足"), "", "LgcLayer", "U1", true));
            Assert.Equal("", manager.ProcessExeception("", new Exception("x"), "", "NoSuchLayer", "U1", true));
        }

        [Fact]
        public void ReturnModesGiveCodeOrMessageWithLocation()
        {
            Exception ex;
            // Thrown and caught so the exception carries a stack trace; ErrorString appends the
            // location taken from it, which names this test method.
            try { throw new InvalidOperationException("坏数据"); } catch (Exception e) { ex = e; }

            // With the web flag set, a null ErrorInfo is accepted, and ErrorCode mode returns the
            // code argument as passed.
            Assert.Equal("E01", Handler(ExReturnMode.ErrorCode).ProcessExeception("", ex, null, "U1", "E01", true));
            string text = Handler(ExReturnMode.ErrorString).ProcessExeception("", ex, null, "U1", "E01", true);
            Assert.StartsWith("坏数据\r\n异常位置: ", text);
            Assert.Contains("ReturnModesGiveCodeOrMessageWithLocation", text);
            // Exception mode rethrows the same instance, not a wrapper.
            Assert.Same(ex, Assert.Throws<InvalidOperationException>(() => Handler(ExReturnMode.Exception).ProcessExeception("", ex, null, "U1", "", true)));
        }

        [Fact]
        public void LgcLayerLogsTheExceptionWithoutRaisingIt()
        {
            // The form LgcPUB's BasicOperation calls: non-web, so the exception is logged.
            EM.ProcessExeception(TestDb.ConnString, new InvalidOperationException("日志测试'A'"), "", "LgcLayer");

            // The single quotes of the message are found as double quotes in the log row, and the
            // Sequence written with it is ten digits.
            DataTable log = DataAccess.ExecDataTableQuery(TestDb.ConnString, "SELECT Sequence, LayerName, ExType, ExMessage FROM Sys_ExLogInfo WHERE ExMessage = '日志测试\"A\"'");
            Assert.Single(log.Rows);
            Assert.Matches("^[0-9]{10}$", (string)log.Rows[0]["Sequence"]);
            Assert.Equal("LgcLayer", log.Rows[0]["LayerName"]);
            Assert.Equal("System.InvalidOperationException", log.Rows[0]["ExType"]);
        }

        [Fact]
        public void ExceptionModeRaisesTheTextOfTheErrorCodeOrBetweenTildes()
        {
            DataAccess.ExecuteNonQuery(TestDb.ConnString, "INSERT INTO Sys_ErrorInfo (ExCode, ExString) VALUES ('TE01', N'库位已冻结')");
            ErrorInfo errorInfo = new ErrorInfo(new ExManagerConfig());
            DefaultExHandler handler = Handler(ExReturnMode.Exception);

            // Non-web Exception mode raises CommEx whose message is the text stored for the code,
            // with the original exception as InnerException.
            CommEx coded = Assert.Throws<CommEx>(() => handler.ProcessExeception(TestDb.ConnString, new Exception("x"), errorInfo, "U1", "TE01", false));
            Assert.Equal("库位已冻结", coded.Message);
            Assert.Equal("x", coded.InnerException.Message);
            // With no code, the text between the first pair of tildes becomes the message:
            // "写入~磁盘满~失败" gives "磁盘满".
            Assert.Equal("磁盘满", Assert.Throws<CommEx>(() => handler.ProcessExeception(TestDb.ConnString, new Exception("写入~磁盘满~失败"), errorInfo, "U1", "", false)).Message);
            // A code not in Sys_ErrorInfo falls back to the fixed text Resource9.
            Assert.Equal(Resource9, Assert.Throws<CommEx>(() => handler.ProcessExeception(TestDb.ConnString, new Exception("y"), errorInfo, "U1", "NOSUCH", false)).Message);
        }

        private const string Resource9 = "本程序执行期间出现异常~~详细信息请与管理员联系";

        /// <summary>
        /// Builds a handler named TestLayer without the configuration file; LoadLogHandler hands it
        /// the log handler type named in config.
        /// </summary>
        internal static DefaultExHandler Handler(ExReturnMode mode)
        {
            ExManagerConfig.ExHandlerConfig config = new ExManagerConfig.ExHandlerConfig();
            config.Name = "TestLayer";
            config.ReturnMode = mode;
            config.LogConfigColletion = new ExManagerConfig.LogHandlerConfigCollection();
            config.LogConfigColletion.Add(new ExManagerConfig.LogHandlerConfig { Type = "ExManagement.LogHandler.DefaultLogHandler" });
            DefaultExHandler handler = new DefaultExHandler();
            handler.LoadLogHandler(config);
            return handler;
        }
    }
}
