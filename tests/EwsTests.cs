/*
 * Drives the EWS delivery-order and cancel endpoint over HTTP and the e-commerce picking labels of
 * api/WMS, then reads the rows each call leaves straight from the test database. EwsTests wraps an
 * XML fragment in a request element, posts it through Site.Post with the method and the fixed
 * customer and key in the query, and reads flag, code and message from the JSON reply.
 * EwsPickTests logs in once per class and posts label calls with the shared session key. Both
 * classes get their data from EwsData, so the EWS script runs once whichever class starts first.
 * The tests change stock and statuses in shared tables, so their expected values depend on the
 * seeded rows they name.
 */
using System;
using System.Data;
using System.Linq;
using System.Net;
using DBACCESS;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The data of the EWS tests, loaded once: tests/data/ews.sql
    /// </summary>
    internal static class EwsData
    {
        /// <summary>
        /// The Lazy runs TestDb.Load a single time even though both test classes call Load; with
        /// Lazy's default thread-safety mode a concurrent second caller waits until the first load
        /// has finished.
        /// </summary>
        private static readonly Lazy<bool> data = new Lazy<bool>(() => { TestDb.Load("ews.sql"); return true; });

        public static void Load()
        {
            // Reading Value is what triggers the load; the bool carries nothing and is discarded.
            bool loaded = data.Value;
        }
    }

    /// <summary>
    /// api/EWS: delivery orders of the e-commerce platform (its XML, method/customerId/app_key in the
    /// query), against the started site; data: tests/data/ews.sql (customer E-CUST, warehouse EWH1).
    /// </summary>
    public class EwsTests
    {
        static EwsTests()
        {
            // The static constructor runs before the first test of the class, so every test starts
            // with the EWS data in place.
            EwsData.Load();
        }

        /// <summary>
        /// A delivery order as the platform sends it: delivery requirements without schedule times,
        /// a line without prices
        /// </summary>
        private const string Order = "<deliveryOrder><deliveryOrderCode>E-ORD-9</deliveryOrderCode><orderType>JYCK</orderType>" +
            "<warehouseCode>EWH1</warehouseCode><createTime>2026-12-01 10:00:00</createTime><placeOrderTime>2026-12-01 09:58:00</placeOrderTime>" +
            "<shopNick>E店</shopNick><isUrgency>Y</isUrgency><totalAmount>198</totalAmount><logisticsCode>SF</logisticsCode>" +
            "<deliveryRequirements><scheduleType>1</scheduleType><deliveryType>PTPS</deliveryType></deliveryRequirements>" +
            "<receiverInfo><name>张三</name><mobile>13800000000</mobile><province>浙江</province><city>杭州</city><detailAddress>文三路1号</detailAddress></receiverInfo>" +
            "</deliveryOrder><orderLines><orderLine><orderLineNo>1</orderLineNo><itemCode>E-M1-SZ1</itemCode><planQty>2</planQty></orderLine></orderLines>";

        /// <summary>
        /// The request goes out as text/xml inside an XML declaration and a request element, with
        /// customerId and app_key fixed to the test customer E-CUST. Site.Post returns the response
        /// even for an error status, so status can report 4xx or 5xx instead of the call throwing.
        /// </summary>
        private static string Call(string method, string request, out HttpStatusCode status)
        {
            HttpWebResponse response;
            // The method name is appended to the query without escaping, which works for the
            // dotted qimen names the tests pass.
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
            // The status is checked before parsing, so an error page fails with its status code
            // rather than as a JSON parse error.
            Assert.Equal(HttpStatusCode.OK, status);
            // The outcome sits under ExcuteCreateOutBillResult; if that member is missing this
            // yields null and the caller's indexing throws.
            return JObject.Parse(answer)["ExcuteCreateOutBillResult"];
        }

        private static string Cancel(string warehouseCode, string orderCode)
        {
            // The cancel body names warehouse and order code and always uses order type JYCK, the
            // same type the delivery order is created with.
            return "<warehouseCode>" + warehouseCode + "</warehouseCode><orderCode>" + orderCode + "</orderCode><orderType>JYCK</orderType>";
        }

        private static DataTable Query(string sql)
        {
            // Callers build the SQL by pasting literal test values into it.
            return DataAccess.ExecDataTableQuery(TestDb.ConnString, sql);
        }

        [Fact]
        public void DeliveryOrderCreateStoresTheOrderOnce()
        {
            // The order goes through its temp tables to spEWS_CreateOrder, which gives it an OutBillID
            // in the platform's company and warehouse; the request body is logged first
            const string Logged = "SELECT LogID FROM EWS_Log_OrderCreateBody WHERE Flag = 'xml' AND ErrorMsg LIKE '%E-ORD-9%'";
            // The count is taken before the call because other tests also post bodies containing
            // E-ORD-9 and get logged; comparing against logged + 1 stays correct whatever ran
            // earlier.
            int logged = Query(Logged).Rows.Count;
            JToken result = Result("taobao.qimen.deliveryorder.create", Order);
            Assert.Equal("success", (string)result["flag"]);
            Assert.Equal("调用成功！", (string)result["message"]);
            DataTable order = Query("SELECT OutBillID, CompanyID, StockID, ShopNick, IsUrgency, WmsStatus FROM EWS_Out_OrderMaster WHERE OrderBillNo = 'E-ORD-9'");
            // OutBillID is skipped because it is generated. The rest compares in order: company
            // E1, StockID E-OS1 (the order's warehouse code EWH1 arrives as this ID), shop,
            // urgency flag and WmsStatus 0.
            Assert.Equal(new object[] { "E1", "E-OS1", "E店", "Y", 0 }, order.Rows[0].ItemArray.Skip(1));
            // The generated id is the key that ties the line and receiver rows to this order.
            int id = (int)order.Rows[0][0];
            // PlanQty is compared as the int 2, so the column has to come back as an int and not
            // as a decimal.
            Assert.Equal(new object[] { "E-M1-SZ1", 2 }, Query("SELECT ItemCode, PlanQty FROM EWS_Out_OrderLine WHERE OutBillID = " + id).Rows[0].ItemArray);
            // The receiver's name element is stored in the BuyerName column.
            Assert.Equal("张三", Query("SELECT BuyerName FROM EWS_Out_OrderReceiverInfo WHERE OutBillID = " + id).Rows[0][0]);
            // Exactly one body log row is written per create call.
            Assert.Equal(logged + 1, Query(Logged).Rows.Count);

            // The same order again is refused by the procedure, and nothing is added
            result = Result("taobao.qimen.deliveryorder.create", Order);
            Assert.Equal("failure", (string)result["flag"]);
            Assert.Equal("发货单已存在，不能重复创建！", (string)result["message"]);
            // This check relies on no other seeded order line having item E-M1-SZ1; one row means
            // the refused second create stored no line.
            Assert.Single(Query("SELECT 1 FROM EWS_Out_OrderLine WHERE ItemCode = 'E-M1-SZ1'").Rows);
        }

        /// <summary>
        /// Each case applies string.Replace to Order, swapping or removing one fragment. The
        /// fragment must match Order's text exactly, otherwise nothing changes and the order is
        /// sent intact. Example: EWH1 becomes EWH9, and the warehouse lookup fails. Because xUnit
        /// may run these cases after the create test has already stored E-ORD-9, the expected
        /// messages hold only if these checks come before the duplicate check.
        /// </summary>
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
            // Each refusal is logged in EWS_Log_OrderCreate with its message as ErrorMsg; the
            // message is pasted into the SQL, which works because none of them contains a quote.
            Assert.NotEmpty(Query("SELECT 1 FROM EWS_Log_OrderCreate WHERE ErrorMsg = '" + message + "'").Rows);
        }

        [Fact]
        public void OrderCancelCancelsTheOrderAndItsUnpickedLines()
        {
            // E-ORD-1 is seeded as OutBillID 9101 with pick bill E-PK1, and the asserts below look
            // it up by those keys.
            JToken result = Result("taobao.qimen.order.cancel", Cancel("EWH1", "E-ORD-1"));
            Assert.Equal("success", (string)result["flag"]);
            Assert.Equal("1", (string)result["code"]);
            Assert.Equal("单据撤销成功", (string)result["message"]);
            // After the cancel the order's WmsStatus reads -2 and its pick detail's OutStatus
            // reads -1.
            Assert.Equal("-2", DataAccess.ExecuteScalar<string>(TestDb.ConnString, "SELECT WmsStatus FROM EWS_Out_OrderMaster WHERE OutBillID = 9101"));
            Assert.Equal("-1", DataAccess.ExecuteScalar<string>(TestDb.ConnString, "SELECT OutStatus FROM EWS_Out_PickBillDetail WHERE OutBillID = 9101"));
            // Ordering by SizeID fixes which row is which: the first size goes to PickStatus -1
            // and the second keeps 1, so the cancel does not reset every size of the pick bill.
            DataTable sizes = DataAccess.ExecDataTableQuery(TestDb.ConnString, "SELECT SizeID, PickStatus FROM EWS_Out_PickBillSize WHERE PickBillNo = 'E-PK1' ORDER BY SizeID");
            Assert.Equal(-1, sizes.Rows[0]["PickStatus"]);
            Assert.Equal(1, sizes.Rows[1]["PickStatus"]);
        }

        /// <summary>
        /// Cases: an unknown warehouse code, an order code that does not exist, and E-ORD-2 and
        /// E-ORD-3, which are seeded in states that block a cancel.
        /// </summary>
        [Theory]
        [InlineData("EWH9", "E-ORD-1", "获取仓库失败，仓库代码错误！")]
        [InlineData("EWH1", "E-ORD-404", "发货单号不存在，取消单据失败！")]
        [InlineData("EWH1", "E-ORD-2", "该单已出库，不允许取消！")]
        [InlineData("EWH1", "E-ORD-3", "该单已取消，不能重复取消！")]
        public void OrderCancelIsRefused(string warehouseCode, string orderCode, string message)
        {
            JToken result = Result("taobao.qimen.order.cancel", Cancel(warehouseCode, orderCode));
            // Only flag and message are checked here; the code member is not.
            Assert.Equal("failure", (string)result["flag"]);
            Assert.Equal(message, (string)result["message"]);
        }
    }

    /// <summary>
    /// The e-commerce warehouse labels of api/WMS (001 Lgc_EWS_Pick) as wuser of tests/data/wms.sql, on
    /// the orders, locations and replenishment bills of tests/data/ews.sql (company E1, warehouse E-OS1)
    /// </summary>
    public class EwsPickTests
    {
        /// <summary>
        /// Each test class logs in under its own key, so its session belongs to it alone.
        /// </summary>
        private const string ApiKey = "ews-pick-tests";
        private static readonly string sessionKey;

        static EwsPickTests()
        {
            Wms.Load();
            EwsData.Load();
            // Login runs after both data loads, and its one session key is shared by every test of
            // the class.
            sessionKey = (string)Wms.Login(ApiKey)["SessionKey"];
        }

        private static JObject Call(string operation, object body)
        {
            // Wms.Request wraps the body in the envelope carrying the key and the session key; the
            // reply comes back as a JObject.
            return Wms.Post("WMS/" + operation, Wms.Request(ApiKey, sessionKey, body));
        }

        private static JObject Label(string operation, string label, params string[] list)
        {
            // The body is {label, list}. list holds the label's parameters by position, so the
            // order of the strings matters and differs from label to label.
            return Call(operation, new { label, list });
        }

        private static string[][] Rows(JToken list)
        {
            // The first row of a returned list holds the column names (for example,
            // check["list"][0] ends in CheckQty), so it is skipped and each remaining row becomes
            // a string array.
            return list.Skip(1).Select(row => row.Values<string>().ToArray()).ToArray();
        }

        private static decimal Stock(string storerID, string materialID, string sizeID)
        {
            // The sum covers every row of company E1 for the location, material and size; ISNULL
            // makes an emptied or absent location read 0 instead of null.
            return DataAccess.ExecuteScalar<decimal>(TestDb.ConnString, string.Format("SELECT ISNULL(SUM(StorerQty), 0) FROM Wms_Inv_MaterialStorer WHERE CompanyID = 'E1' AND StorerID = '{0}' AND MaterialID = '{1}' AND SizeID = '{2}'", storerID, materialID, sizeID));
        }

        private static string Value(string sql)
        {
            // Convert.ToString turns a null scalar, such as from no matching row, into an empty
            // string.
            return Convert.ToString(DataAccess.ExecuteScalar<object>(TestDb.ConnString, sql));
        }

        [Theory]
        [InlineData("E-OUT-2", "E-SZ1", "E690011", true, "success", "2", 3)]
        [InlineData("E-OUT-3", "E-SZ2", "E690012", false, "拣货失败！", "0", 1)]
        public void PickingAnOrderLineMovesItsStockToTheOutLocation(string orderOutNo, string sizeID, string barcode, bool ok, string message, string pickStatus, decimal left)
        {
            // 9 of size M are asked of location A-01, which holds 1: the stock move refuses, all is rolled back
            JObject reply = Label("ExcuteByLabel", "EWS_UpdatePickBillStatus", "E1", "E-PK2", orderOutNo, "E-A1", barcode, "E-OS1", "WU1", "WP1");
            // Arguments in order: company, pick bill, order out number, location, barcode,
            // warehouse, WU1, WP1. The success case sets PickStatus to 2 and moves 2 from E-A1
            // (leaving 3) to E-EW. The refused case keeps PickStatus 0, E-A1 at 1 and E-EW at 0.
            Assert.Equal(ok, (bool)reply["IsOK"]);
            Assert.Equal(message, (string)reply["Msg"]);
            Assert.Equal(pickStatus, Value("SELECT PickStatus FROM EWS_Out_PickBillSize WHERE PickBillNo = 'E-PK2' AND orderOutNo = '" + orderOutNo + "'"));
            Assert.Equal(left, Stock("E-A1", "E-M1", sizeID));
            Assert.Equal(ok ? 2 : 0, Stock("E-EW", "E-M1", sizeID));
        }

        [Fact]
        public void ABillIsFinishedOnlyWhenEverySizeOfItsOrdersIsPicked()
        {
            // pick and finish take different argument orders; index 4 of pick is the scanned
            // barcode.
            string[] pick = { "E1", "E-PK7", "E-OUT-8", "E-A1", "E690061", "E-OS1", "WU1", "WP1" };
            string[] finish = { "E1", "E-OS1", "E-PK7", "WU1", "WP1" };
            Assert.True((bool)Label("ExcuteByLabel", "EWS_UpdatePickBillStatus", pick)["IsOK"]);
            // After only E690061 is scanned, E-PK7 still has an unpicked size, so finishing is
            // refused.
            Assert.Equal("还有货品未拣货完成，请拣货！", (string)Label("ExcuteByLabel", "EWS_FinishBillNo", finish)["Msg"]);
            pick[4] = "E690062";
            Assert.True((bool)Label("ExcuteByLabel", "EWS_UpdatePickBillStatus", pick)["IsOK"]);
            Assert.True((bool)Label("ExcuteByLabel", "EWS_FinishBillNo", finish)["IsOK"]);
            // With both sizes picked, the bill's PickBillStatus becomes 2.
            Assert.Equal("2", Value("SELECT PickBillStatus FROM EWS_Out_PickBillMaster WHERE PickBillNo = 'E-PK7'"));
        }

        [Fact]
        public void BulkPickTakesTheBarcodeOfEveryOrderOfTheBill()
        {
            // The bulk label takes another order: company, bill, location, warehouse, barcode,
            // WU1, WP1.
            JObject reply = Label("ExcuteByLabel", "EWS_UpdateHotPickBillStatus", "E1", "E-PK4", "E-A1", "E-OS1", "E690031", "WU1", "WP1");
            Assert.True((bool)reply["IsOK"]);
            // One scan sets PickStatus 2 on both order sizes of E-PK4.
            Assert.Equal("2,2", string.Join(",", Wms.Query("SELECT PickStatus FROM EWS_Out_PickBillSize WHERE PickBillNo = 'E-PK4'").Rows.Cast<DataRow>().Select(r => r[0])));
            // E-A1 drops to 1 and E-EW holds 2 of E-M3 size E-SZ1.
            Assert.Equal(new[] { 1m, 2m }, new[] { Stock("E-A1", "E-M3", "E-SZ1"), Stock("E-EW", "E-M3", "E-SZ1") });
            // The move is logged with the pick bill in WaveBillNo and the move type the test
            // expects.
            Assert.Equal("27", Value("SELECT MoveType FROM Wms_Inv_StorerMoveLog WHERE WaveBillNo = 'E-PK4'"));
            // The same barcode scanned again moves nothing more.
            Assert.True((bool)Label("ExcuteByLabel", "EWS_UpdateHotPickBillStatus", "E1", "E-PK4", "E-A1", "E-OS1", "E690031", "WU1", "WP1")["IsOK"]);
            // Totals are unchanged after the repeat scan, so a second scan of an already picked
            // bill moves no stock.
            Assert.Equal(new[] { 1m, 2m }, new[] { Stock("E-A1", "E-M3", "E-SZ1"), Stock("E-EW", "E-M3", "E-SZ1") });
        }

        [Fact]
        public void GoodsOfACancelledOrderGoBackFromTheOutLocation()
        {
            // The location is given by its code A-01, while Stock queries by ID E-A1. The
            // arguments also carry the quantity 2 and a from/to time window.
            JObject reply = Label("ExcuteByLabel", "EWMS_UpExceptionMat", "E1", "E-OS1", "E690041", "A-01", "2", "2026-12-01 00:00:00", "2026-12-02 00:00:00", "WU1", "WP1");
            Assert.True((bool)reply["IsOK"]);
            Assert.Equal("2", Value("SELECT UpQty FROM EWS_Out_PickBillSize WHERE PickBillNo = 'E-PK5'"));
            // All 2 units leave E-EW and land in E-A1, and E-PK5 records UpQty 2.
            Assert.Equal(new[] { 0m, 2m }, new[] { Stock("E-EW", "E-M4", "E-SZ1"), Stock("E-A1", "E-M4", "E-SZ1") });
        }

        [Fact]
        public void ReplenishmentIsTakenDownToPLThenPutUp()
        {
            // The same bill row is used for both takedowns. Its order is company, warehouse, WP1,
            // WU1, bill, while the put-up row adds target location E-A1 in third place.
            string[] bill = { "E1", "E-OS1", "WP1", "WU1", "E-RP3" };
            // Each list0 row is material, size, quantity and source location: 4 taken from E-R1
            // leave it at 2 and put 4 on PL.
            JObject down = Call("SubmitTablesByLabel", new { label = "EWS_SubmitDowndata", list0 = new[] { new[] { "E-M5", "E-SZ1", "4", "E-R1" } }, list1 = new[] { bill } });
            Assert.True((bool)down["IsOK"]);
            Assert.Equal(new[] { 2m, 4m }, new[] { Stock("E-R1", "E-M5", "E-SZ1"), Stock("E-PL", "E-M5", "E-SZ1") });

            // Put-up rows have no source location; the target comes from list1.
            JObject up = Call("SubmitTablesByLabel", new { label = "EWS_SubmitUpdata", list0 = new[] { new[] { "E-M5", "E-SZ1", "4" } }, list1 = new[] { new[] { "E1", "E-OS1", "E-A1", "WP1", "WU1", "E-RP3" } } });
            Assert.True((bool)up["IsOK"]);
            Assert.Equal(new[] { 0m, 4m }, new[] { Stock("E-PL", "E-M5", "E-SZ1"), Stock("E-A1", "E-M5", "E-SZ1") });
            // PickQty and UpQty both read 4 and compare as ints.
            Assert.Equal(new object[] { 4, 4 }, Wms.Query("SELECT PickQty, UpQty FROM EWS_Bill_ReplenishDetail WHERE BillNo = 'E-RP3'").Rows[0].ItemArray);

            // B-01 has 2 left: taking down 3 is refused and changes nothing
            JObject refused = Call("SubmitTablesByLabel", new { label = "EWS_SubmitDowndata", list0 = new[] { new[] { "E-M5", "E-SZ1", "3", "E-R1" } }, list1 = new[] { bill } });
            // Asking for 3 where only 2 are left is refused, and the unchanged stock below shows
            // nothing of the takedown was kept.
            Assert.Equal("下架失败！", (string)refused["Msg"]);
            Assert.Equal(2m, Stock("E-R1", "E-M5", "E-SZ1"));
        }

        [Fact]
        public void ReplenishmentIsPickedFromTheFullestLocationsFirst()
        {
            // 12 of E-M1 S: 10 from B-01, the rest from B-02; A-01, the location replenished, is no source,
            // nor are EW and PL, which alone hold E-M2 S
            JObject reply = Wms.Unzip(Label("GetTableByLabel", "EWS_GetReplenishDetail", "E1", "E-OS1", "", "E-RP1", "Replenish"));
            // Row columns: bill, location ID, location code, material, EM1, size ID, size code,
            // barcode, quantity. 10 and 2 add up to the 12 asked for.
            Assert.Equal(new[] { "E-RP1,E-R1,B-01,E-M1,EM1,E-SZ1,S,E690011,10", "E-RP1,E-R2,B-02,E-M1,EM1,E-SZ1,S,E690011,2" },
                Rows(reply["list"]).Select(row => string.Join(",", row)));

            // Sub area A of W1 takes part in the pick calculation, B does not.
            Assert.True((bool)Label("ExcuteByLabel", "EWS_ChecktorerSubArea", "W1", "WA1")["IsOK"]);
            // WA2 is refused with the message the label returns for a sub area that does not take
            // part.
            Assert.Equal("该储位未启用参与电商仓储拣货计算！", (string)Label("ExcuteByLabel", "EWS_ChecktorerSubArea", "W1", "WA2")["Msg"]);
        }

        [Fact]
        public void PutAwayGoesWhereTheSizeIsElseToAnEmptyLocation()
        {
            // Rows list material, EM code, size ID, size code, barcode, quantity, location ID and
            // code. E-M1 M goes to A-01 and E-M2 S to A-02.
            JObject reply = Wms.Unzip(Label("GetTableByLabel", "EWS_GetReplenishUpDetail", "E1", "E-OS1", "", "E-RP2", "Replenish"));
            Assert.True((bool)reply["IsOK"]);
            Assert.Equal(new[] { "E-M1,EM1,E-SZ2,M,E690012,3,E-A1,A-01", "E-M2,EM2,E-SZ1,S,E690021,2,E-A2,A-02" },
                Rows(reply["list"]).Select(row => string.Join(",", row)));

            JObject unclaimed = Wms.Unzip(Label("GetTableByLabel", "EWS_GetReplenishUpDetail", "E1", "E-OS1", "", "E-RP1", "Replenish"));
            // E-RP1 is still unclaimed, so the put-up list is refused.
            Assert.False((bool)unclaimed["IsOK"]);
            Assert.Equal("该单处于未认领状态，不能上架！", (string)unclaimed["Msg"]);
        }

        [Fact]
        public void APickedOrderIsCheckedOnce()
        {
            // The arguments are company, warehouse and order out number. list0 holds the order
            // header and list1 its lines.
            JObject data = Wms.Unzip(Label("GetDataSetByLabel", "EWS_GetOutCheckData", "E1", "E-OS1", "E-OUT-7"));
            // After the first column come the pick bill, the out number, OutBillID 9107, a flag 1
            // and the platform order code; column 11 holds the receiver.
            Assert.Equal(new[] { "E-PK6", "E-OUT-7", "9107", "1", "E-ORD-7" }, Rows(data["list0"])[0].Skip(1).Take(5));
            Assert.Equal("李四", Rows(data["list0"])[0][11]);
            // The last two values of the line are the quantity 1 and a checked quantity of 0.
            Assert.Equal(new[] { "E-PK6", "E-OUT-7", "E-M1", "EM1", "E-SZ2", "M", "E690012", "1", "0" }, Rows(data["list1"])[0]);
            JObject check = Wms.Unzip(Label("GetTableByLabel", "EWS_CheckOutBill", "E1", "E-OS1", "E-OUT-7"));
            Assert.True((bool)check["IsOK"]);
            Assert.Equal("CheckQty", (string)check["list"][0].Last);
            Assert.Equal(Rows(data["list1"]), Rows(check["list"]));   // the lines to check, not only their columns

            Assert.True((bool)Label("ExcuteByLabel", "EWS_Exec_OutBillCheck", "E1", "E-OS1", "WP1", "E-OUT-7", "WU1")["IsOK"]);
            // A successful check sets OutStatus 2 on the pick detail and WmsStatus 4 on the order.
            Assert.Equal("2,4", Value("SELECT OutStatus FROM EWS_Out_PickBillDetail WHERE orderOutNo = 'E-OUT-7'") + "," + Value("SELECT WmsStatus FROM EWS_Out_OrderMaster WHERE OutBillID = 9107"));

            JObject again = Label("ExcuteByLabel", "EWS_Exec_OutBillCheck", "E1", "E-OS1", "WP1", "E-OUT-7", "WU1");
            Assert.False((bool)again["IsOK"]);
            Assert.Equal("复核失败", (string)again["Msg"]);
            // Once checked, the order is also gone from the check list, so neither the list nor a
            // second check accepts it.
            Assert.False((bool)Wms.Unzip(Label("GetTableByLabel", "EWS_CheckOutBill", "E1", "E-OS1", "E-OUT-7"))["IsOK"]);
        }
    }
}
