/*
 * Posts requests to the service routes over HTTP and checks the replies. A body that is malformed
 * or lacks the common fields gets its message inside a 200 reply. An unknown session key is
 * answered with IsOK false, and the EWS route takes its parameters from the query string. A body
 * that makes a service fail comes back as a 500 with a jsonerror header.
 */
using System.Net;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The site as its clients call it: .ci/run starts it under the IIS stand-in (stubs/SiteHost)
    /// on 127.0.0.1:18080, over the SQL Server stand-in.
    /// </summary>
    public class HostTests
    {
        /// <summary>
        /// A JSON null or a null request cannot be parsed, while an empty object or a request with
        /// only a label or only CompanyID fails the common-parameter check; both kinds still answer
        /// 200.
        /// </summary>
        [Theory]
        [InlineData("WMS/GetTableByLabel", "null", "参数解析失败")]
        [InlineData("WMS/ExcuteByLabel", "{}", "公共参数不能为空")]
        [InlineData("OMS/GetTableByLabel", "{\"request\":{\"label\":\"x\"}}", "公共参数不能为空")]
        [InlineData("FAI/GetTableByLabel", "{\"request\":null}", "参数解析失败")]
        [InlineData("QUAVABEX/GetTablesByLabel", "{\"request\":{}}", "公共参数不能为空")]
        [InlineData("RFID/ExecuteByLabel", "{\"request\":{\"CompanyID\":\"1\"}}", "公共参数不能为空")]
        public void EachServiceChecksItsRequest(string operation, string body, string message)
        {
            HttpWebResponse response;
            string answer = Site.Post(operation, "application/json", body, out response);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Contains(message, answer);
        }

        [Theory]
        [InlineData("WMS/GetDataSetByLabel", "{0}")]
        [InlineData("OMS/ExcuteByLabel", "{{\"request\":{0}}}")]
        public void BadSessionKeyIsRefused(string operation, string wrapping)
        {
            string request = "{\"CompanyID\":\"1\",\"UserID\":\"1\",\"APIKey\":\"k\",\"SessionKey\":\"no such key\",\"label\":\"x\"}";
            HttpWebResponse response;
            // The same request goes in bare for WMS and inside a request property for OMS, so both
            // body shapes reach the session check; the doubled braces are string.Format escapes.
            string answer = Site.Post(operation, "application/json", string.Format(wrapping, request), out response);
            Assert.Contains("\"IsOK\":false", answer);
            Assert.Contains("会话已过期,请重新登录!", answer);
        }

        [Fact]
        public void EwsReadsTheQueryAndRefusesAnUnknownCustomer()
        {
            HttpWebResponse response;
            // customerId and app_key travel in the query string, not the XML body, so the
            // well-formed order is still refused.
            string answer = Site.Post("EWS/ExcuteCreateOutBill?method=deliveryorder.create&customerId=nobody&app_key=none", "text/xml",
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><request><deliveryOrder><deliveryOrderCode>D1</deliveryOrderCode></deliveryOrder></request>", out response);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Contains("访问权限受限！", answer);
        }

        [Fact]
        public void ServiceErrorComesBackThroughItsErrorHandler()
        {
            HttpWebResponse response;
            string answer = Site.Post("WMS/ExcuteByLabel", "application/json", "null", out response);
            // The same null body that GetTableByLabel answers with a 200 makes ExcuteByLabel fail,
            // and the reply is a JSON string with status 500.
            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Equal("true", response.Headers["jsonerror"]);
            Assert.StartsWith("\"服务错误:", answer);
        }
    }
}
