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
            Assert.Equal(string.Empty, EncryptAndUnEncrypt.EncodeStr("abc", "short", "123456789012", out result));
            Assert.Contains("32", result);
        }
    }
}
