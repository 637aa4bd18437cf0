using System;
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
            Assert.Equal("库存不足", manager.ProcessExeception("", new Exception("库存不足"), "", "LgcLayer", "U1", true));
            Assert.Equal("", manager.ProcessExeception("", new Exception("x"), "", "NoSuchLayer", "U1", true));
        }

        [Fact]
        public void ReturnModesGiveCodeOrMessageWithLocation()
        {
            Exception ex;
            try { throw new InvalidOperationException("坏数据"); } catch (Exception e) { ex = e; }

            Assert.Equal("E01", Handler(ExReturnMode.ErrorCode).ProcessExeception("", ex, null, "U1", "E01", true));
            string text = Handler(ExReturnMode.ErrorString).ProcessExeception("", ex, null, "U1", "E01", true);
            Assert.StartsWith("坏数据\r\n异常位置: ", text);
            Assert.Contains("ReturnModesGiveCodeOrMessageWithLocation", text);
            Assert.Same(ex, Assert.Throws<InvalidOperationException>(() => Handler(ExReturnMode.Exception).ProcessExeception("", ex, null, "U1", "", true)));
        }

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
