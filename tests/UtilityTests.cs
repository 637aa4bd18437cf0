/*
 * xUnit tests for the Utility helpers: a non-ASCII string survives EncodeStr and DecodeStr, a
 * custom key of the wrong length is refused, and an exception log records the inner exception as
 * well as the outer one.
 */
using System;
using System.IO;
using Utility;
using Xunit;

namespace Tests
{
    public class UtilityTests
    {
        [Fact]
        public void PasswordEncodingRoundTrips()
        {
            string encoded = EncryptAndUnEncrypt.EncodeStr("密码abc123");
            Assert.NotEqual("密码abc123", encoded);
            Assert.Equal("密码abc123", EncryptAndUnEncrypt.DecodeStr(encoded));
        }

        [Fact]
        public void CustomKeyOfWrongLengthIsRefused()
        {
            string result;
            // A five-character key gets an empty string back, with the reason in the out parameter
            // naming the required length 32.
            Assert.Equal(string.Empty, EncryptAndUnEncrypt.EncodeStr("abc", "short", "123456789012", out result));
            Assert.Contains("32", result);
        }

        [Fact]
        public void ErrorLogHoldsTheWholeExceptionChain()
        {
            // A fresh GUID folder keeps other runs' logs out of this file.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "error.txt");
            Exception ex = new InvalidOperationException("保存失败", new ArgumentException("条码为空"));
            LogHelper.WriteExceptionLog(file, ex);
            LogHelper.WriteLog(file, "");

            string log = ReadWriteDataHelper.ReadData(file);
            Assert.Contains("异常信息：保存失败", log);
            Assert.Contains("内部异常如下:", log);
            Assert.Contains("异常信息：条码为空", log);
            // After the exception entry plus an empty WriteLog call, the file must hold exactly
            // one line starting with "=====".
            Assert.Single(log.Split('\n'), line => line.StartsWith("====="));
        }
    }
}
