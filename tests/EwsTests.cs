using System.Data;
using System.Net;
using DBACCESS;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// api/EWS: delivery orders of the e-commerce platform (its XML, method/customerId/app_key in the
    /// query), against the started site; data: tests/data/ews.sql (customer E-CUST, warehouse EWH1).
    /// </summary>
    public class EwsTests
    {
        static EwsTests()
        {
            TestDb.Load("ews.sql");
        }

        /// <summary>
        /// A delivery order as the platform sends it: delivery requirements without schedule times,
        /// a line without prices
        /// </summary>
        private const string Order = "<deliveryOrder><deliveryOrderCode>E-ORD-9</deliveryOrderCode><orderType>JYCK</orderType>" +
            "<warehouseCode>EWH1</warehouseCode><createTime>2026-12-01 10:00:00</createTime><placeOrderTime>2026-12-01 09:58:00</placeOrderTime>" +
            "<shopNick>E店</shopNick><totalAmount>198</totalAmount><logisticsCode>SF</logisticsCode>" +
            "<deliveryRequirements><scheduleType>1</scheduleType><deliveryType>PTPS</deliveryType></deliveryRequirements>" +
            "<receiverInfo><name>张三</name><mobile>13800000000</mobile><province>浙江</province><city>杭州</city><detailAddress>文三路1号</detailAddress></receiverInfo>" +
            "</deliveryOrder><orderLines><orderLine><orderLineNo>1</orderLineNo><itemCode>E-M1-SZ1</itemCode><planQty>2</planQty></orderLine></orderLines>";

        private static string Call(string method, string request, out HttpStatusCode status)
        {
            HttpWebResponse response;
            string answer = Site.Post("EWS/ExcuteCreateOutBill?method=" + method + "&customerId=E-CUST&app_key=E-KEY", "text/xml",
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><request>" + request + "</request>", out response);
            status = response.StatusCode;
            return answer;
        }

        /// <summary>
        /// The reply (flag, code, message), which must come with 200
        /// </summary>
        private static JToken Result(string method, string request)
        {
            HttpStatusCode status;
            string answer = Call(method, request, out status);
            Assert.Equal(HttpStatusCode.OK, status);
            return JObject.Parse(answer)["ExcuteCreateOutBillResult"];
        }

        private static string Cancel(string warehouseCode, string orderCode)
        {
            return "<warehouseCode>" + warehouseCode + "</warehouseCode><orderCode>" + orderCode + "</orderCode><orderType>JYCK</orderType>";
        }

        [Fact]
        public void DeliveryOrderCreateReachesTheCreateProcedure()
        {
            // The order is checked and written to its temp tables in a transaction; then stored procedure
            // spEWS_CreateOrder (not in this repository) makes the bill: the SQL Server stand-in answers
            // 2812, the service rolls back and answers through its own error handler
            HttpStatusCode status;
            string answer = Call("taobao.qimen.deliveryorder.create", Order, out status);
            Assert.Equal(HttpStatusCode.InternalServerError, status);
            Assert.StartsWith("\"服务错误:", answer);
            Assert.Contains("Could not find stored procedure 'spEWS_CreateOrder'", answer);
        }

        [Theory]
        [InlineData("<warehouseCode>EWH1</warehouseCode>", "<warehouseCode>EWH9</warehouseCode>", "获取仓库失败，仓库代码错误！")]
        [InlineData("<deliveryOrderCode>E-ORD-9</deliveryOrderCode>", "", "出库单号不能为空！")]
        [InlineData("<createTime>2026-12-01 10:00:00</createTime>", "", "发货单创建时间不能为空！")]
        [InlineData("<placeOrderTime>2026-12-01 09:58:00</placeOrderTime>", "", "下单时间不能为空！")]
        [InlineData("<orderLine><orderLineNo>1</orderLineNo><itemCode>E-M1-SZ1</itemCode><planQty>2</planQty></orderLine>", "", "发货单明细表获取失败！")]
        public void DeliveryOrderWithoutWhatTheBillNeedsIsRefused(string part, string replacement, string message)
        {
            JToken result = Result("taobao.qimen.deliveryorder.create", Order.Replace(part, replacement));
            Assert.Equal("failure", (string)result["flag"]);
            Assert.Equal(message, (string)result["message"]);
        }

        [Fact]
        public void OrderCancelCancelsTheOrderAndItsUnpickedLines()
        {
            JToken result = Result("taobao.qimen.order.cancel", Cancel("EWH1", "E-ORD-1"));
            Assert.Equal("success", (string)result["flag"]);
            Assert.Equal("1", (string)result["code"]);
            Assert.Equal("单据撤销成功", (string)result["message"]);
            Assert.Equal("-2", DataAccess.ExecuteScalar<string>(TestDb.ConnString, "SELECT WmsStatus FROM EWS_Out_OrderMaster WHERE OutBillID = 9101"));
            Assert.Equal("-1", DataAccess.ExecuteScalar<string>(TestDb.ConnString, "SELECT OutStatus FROM EWS_Out_PickBillDetail WHERE OutBillID = 9101"));
            DataTable sizes = DataAccess.ExecDataTableQuery(TestDb.ConnString, "SELECT SizeID, PickStatus FROM EWS_Out_PickBillSize WHERE PickBillNo = 'E-PK1' ORDER BY SizeID");
            Assert.Equal(-1, sizes.Rows[0]["PickStatus"]);
            Assert.Equal(1, sizes.Rows[1]["PickStatus"]);
        }

        [Theory]
        [InlineData("EWH9", "E-ORD-1", "获取仓库失败，仓库代码错误！")]
        [InlineData("EWH1", "E-ORD-404", "发货单号不存在，取消单据失败！")]
        [InlineData("EWH1", "E-ORD-2", "该单已出库，不允许取消！")]
        [InlineData("EWH1", "E-ORD-3", "该单已取消，不能重复取消！")]
        public void OrderCancelIsRefused(string warehouseCode, string orderCode, string message)
        {
            JToken result = Result("taobao.qimen.order.cancel", Cancel(warehouseCode, orderCode));
            Assert.Equal("failure", (string)result["flag"]);
            Assert.Equal(message, (string)result["message"]);
        }
    }
}
