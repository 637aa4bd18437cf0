/*
 * Drives the warehouse web API end to end against a database seeded from wms.sql, and checks both
 * the JSON replies and the rows the calls leave behind, which it reads back with direct SQL. The
 * static Wms helper loads the seed data once, logs in, builds session-bound request bodies, posts
 * them and unpacks gzip-compressed replies. WmsTests logs in once in its static constructor, so
 * every test shares one session key under its own APIKey. Tests of login and logout use other
 * APIKeys, because a new login under a key ends that key's earlier session. Label calls send a
 * label name and a positional string list, and table replies put the column names in the first row
 * of each list.
 */
using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using DBACCESS;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// api/WMS 与 api/RFID 测试共用: 测试数据 tests/data/wms.sql (公司 W1, 仓库 WK1, 用户 wuser/wpass) 和登录
    /// </summary>
    internal static class Wms
    {
        /// <summary>
        /// Lazy runs TestDb.Load at most once per process, even when the WMS and RFID classes both
        /// call Load, and the default Lazy mode is thread-safe. The bool exists only to give the
        /// factory a result. If loading throws, Lazy caches the exception and rethrows it on every
        /// later access.
        /// </summary>
        private static readonly Lazy<bool> data = new Lazy<bool>(() => { TestDb.Load("wms.sql"); return true; });

        /// <summary>
        /// Reading data.Value is what triggers the one-time load. The local is discarded.
        /// </summary>
        public static void Load()
        {
            bool loaded = data.Value;
        }

        /// <summary>
        /// The body goes through JObject.FromObject, so it can be an anonymous object or an already
        /// built JObject. The operation is the route part, such as "WMS/UserLogin". The reply must
        /// be a JSON object, or JObject.Parse throws.
        /// </summary>
        public static JObject Post(string operation, object body)
        {
            return JObject.Parse(Site.PostJson(operation, JObject.FromObject(body).ToString()));
        }

        /// <summary>
        /// 用户登录(每个注册码一个会话), 返回应答
        /// </summary>
        public static JObject Login(string apiKey, string password = "wpass")
        {
            // Logs in with company W1 and user wuser under the given APIKey. The reply carries
            // SessionKey, which is JSON null when the login is refused.
            return Post("WMS/UserLogin", new { CompanyID = "W1", UserCode = "wuser", UserPassword = password, APIKey = apiKey });
        }

        /// <summary>
        /// 已登录的请求: 公共字段加上 extra 的字段
        /// </summary>
        public static JObject Request(string apiKey, string sessionKey, object extra)
        {
            // Every logged-in call carries these four fields. The site checks that the SessionKey
            // is still current for the APIKey and belongs to the UserID, as LoginRules shows.
            JObject request = JObject.FromObject(new { CompanyID = "W1", UserID = "WU1", APIKey = apiKey, SessionKey = sessionKey });
            // Merge adds extra's fields to the common ones, and a field named in both takes
            // extra's value. This is how LoginRules could also set UserID by hand after building
            // the request.
            request.Merge(JObject.FromObject(extra));
            return request;
        }

        public static DataTable Query(string sql)
        {
            // Reads straight from the test database, bypassing the site, so a test can see what a
            // call actually wrote.
            return DataAccess.ExecDataTableQuery(TestDb.ConnString, sql);
        }

        /// <summary>
        /// 应答的 CompressData: base64 的 gzip 压缩的 JSON
        /// </summary>
        public static JObject Unzip(JObject reply)
        {
            // Decoding runs base64 to bytes, then gzip-decompress, then UTF-8 text, then JSON. A
            // reply without CompressData gives a null string, and Convert.FromBase64String throws
            // on it. Disposing the reader also disposes the GZipStream and its MemoryStream.
            using (GZipStream zip = new GZipStream(new MemoryStream(Convert.FromBase64String((string)reply["CompressData"])), CompressionMode.Decompress))
            using (StreamReader reader = new StreamReader(zip, Encoding.UTF8))
            {
                return JObject.Parse(reader.ReadToEnd());
            }
        }
    }

    /// <summary>
    /// api/WMS 的作业, 经 IIS 替身上的站点(SQL Server 替身): 登录、标签调用、任务检查和任务列表
    /// </summary>
    public class WmsTests
    {
        /// <summary>
        /// The APIKey of the shared session. Any other test that logged in under this key would
        /// expire sessionKey for every test in the class.
        /// </summary>
        private const string ApiKey = "wms-tests";
        /// <summary>
        /// Set once in the static constructor and read by every call.
        /// </summary>
        private static readonly string sessionKey;

        /// <summary>
        /// Runs before the first test of the class touches a static member. The data must be loaded
        /// before the login, because the login user comes from wms.sql. If this throws, every test
        /// in the class fails with a TypeInitializationException.
        /// </summary>
        static WmsTests()
        {
            Wms.Load();
            sessionKey = (string)Wms.Login(ApiKey)["SessionKey"];
        }

        private static JObject Call(string operation, object extra)
        {
            // Prefixes the route with "WMS/" and wraps extra in the session fields of the shared
            // login.
            return Wms.Post("WMS/" + operation, Wms.Request(ApiKey, sessionKey, extra));
        }

        private static JObject Label(string operation, string label, params string[] list)
        {
            // The lower-case property names label and list are the names the label operations
            // read. With no list arguments, list is sent as an empty array.
            return Call(operation, new { label, list });
        }

        /// <summary>
        /// GetTableByLabel 的一列
        /// </summary>
        private static string[] Column(string label, string column, params string[] list)
        {
            // The reply's rows are compressed, so they are unzipped first. Row 0 holds the column
            // names and the following rows hold values in the same order.
            JToken rows = Wms.Unzip(Label("GetTableByLabel", label, list))["list"];
            // This is the position of the wanted column in the header row. For example, with
            // header [StockID, StockName] and column "StockName", at is 1. A column missing from
            // the header gives -1, and row[-1] then throws.
            int at = rows[0].Values<string>().ToList().IndexOf(column);
            // Skips the header row and returns one cell per data row, so a table with only a
            // header gives an empty array.
            return rows.Skip(1).Select(row => (string)row[at]).ToArray();
        }

        [Fact]
        public void UserLoginGivesASessionKeyThatOpensTheLabelCalls()
        {
            // Uses its own APIKey so that this login does not expire the class's shared session.
            JObject login = Wms.Login("wms-login");
            Assert.True((bool)login["IsOK"]);
            Assert.Equal("WP1", (string)login["PersonnelID"]);
            string key = (string)login["SessionKey"];
            Assert.False(string.IsNullOrEmpty(key));

            // Only the warehouses in use are listed.
            JObject stocks = Wms.Unzip(Wms.Post("WMS/GetTableByLabel", Wms.Request("wms-login", key, new { label = "WOS_StockNameCache" })));
            Assert.True((bool)stocks["IsOK"]);
            // SelectMany flattens the header and both rows into one sequence, so a single
            // assertion fixes the column names, the two warehouses and their order.
            Assert.Equal(new[] { "StockID", "StockName", "WK1", "一号仓", "WK3", "门店仓" }, stocks["list"].SelectMany(row => row.Values<string>()));

            // A wrong password under the same APIKey is refused. The assertions that follow show
            // it opens no session.
            JObject refused = Wms.Login("wms-login", "wrong");
            Assert.False((bool)refused["IsOK"]);
            Assert.Equal("登录失败", (string)refused["Msg"]);
            // SessionKey must be present with a JSON null value. If the property were missing,
            // refused["SessionKey"] would be null and .Type would throw.
            Assert.Equal(JTokenType.Null, refused["SessionKey"].Type);
        }

        [Fact]
        public void LoginRules()
        {
            // Two logins in a row under one APIKey: the second login replaces the first session.
            string first = (string)Wms.Login("wms-relogin")["SessionKey"];
            string second = (string)Wms.Login("wms-relogin")["SessionKey"];

            // A newer login with the same APIKey ends the earlier session, with its own message.
            JObject replaced = Wms.Post("WMS/GetTableByLabel", Wms.Request("wms-relogin", first, new { label = "WOS_StockNameCache" }));
            // ErrCode 5010 together with this message marks a session ended by a newer login, as
            // distinct from an ordinary expiry.
            Assert.Equal("5010", (string)replaced["ErrCode"]);
            Assert.Equal("当前注册码已经重新登录,回话过期!", (string)replaced["Msg"]);
            Assert.True((bool)Wms.Post("WMS/GetTableByLabel", Wms.Request("wms-relogin", second, new { label = "WOS_StockNameCache" }))["IsOK"]);

            // The key is bound to its user.
            JObject request = Wms.Request("wms-relogin", second, new { label = "WOS_StockNameCache" });
            // A valid key sent with another UserID is treated as an expired session and gets the
            // generic message, not the re-login one.
            request["UserID"] = "WU2";
            Assert.Equal("会话已过期,请重新登录!", (string)Wms.Post("WMS/GetTableByLabel", request)["Msg"]);

            // Without a company the login lists the user's companies and the newest version of
            // the client, and opens no session.
            JObject companies = Wms.Post("WMS/UserLogin", new { UserCode = "wuser", UserPassword = "wpass", APIKey = "wms-relogin", OSType = "W-PDA" });
            Assert.True((bool)companies["IsOK"]);
            Assert.Equal("W1", (string)companies["ListCompany"][0]["CompanyID"]);
            // Index 1 is the second entry of ListVersionInfo. Values<string>() on a row object
            // yields its property values in the order the reply gives them.
            Assert.Equal(new[] { "W-PDA", "1.1", "http://127.0.0.1/w11.apk", "新版", "2026-03-01 09:30:15" }, companies["ListVersionInfo"][1].Values<string>());
            Assert.Equal(JTokenType.Null, companies["SessionKey"].Type);
        }

        [Fact]
        public void LoggingOutEndsTheSession()
        {
            // A separate APIKey keeps this logout from touching the shared session.
            string key = (string)Wms.Login("wms-logout")["SessionKey"];

            // Logout is itself a label call, so it needs the session it ends.
            JObject reply = Wms.Post("WMS/ExcuteByLabel", Wms.Request("wms-logout", key, new { label = "InvalidateSessionKey" }));

            Assert.True((bool)reply["IsOK"]);
            // After logout the session row stays in SDI_Session with State 0, rather than being
            // deleted.
            Assert.Equal("0", Wms.Query("SELECT State FROM SDI_Session WHERE SessionKey = '" + key + "'").Rows[0][0].ToString());
            // Base_CurrentTime serves only as some label to call. The refusal comes from the
            // session check, with the same ErrCode 5010 but the generic message.
            JObject refused = Wms.Post("WMS/ExcuteByLabel", Wms.Request("wms-logout", key, new { label = "Base_CurrentTime" }));
            Assert.Equal("5010", (string)refused["ErrCode"]);
            Assert.Equal("会话已过期,请重新登录!", (string)refused["Msg"]);
        }

        [Fact]
        public void ExcuteByLabelChecksALocationAndRecordsANewBarcode()
        {
            // Put-up location check: the location's ID comes back in Msg.
            JObject storer = Label("ExcuteByLabel", "WMS_StoreUp_CheckStoreCodeGetStoreID", "W1", "WP1", "WK1", "A-01");
            // For this label, IsOK with Msg is the whole answer, and the location ID comes back in
            // Msg.
            Assert.True((bool)storer["IsOK"]);
            Assert.Equal("WS1", (string)storer["Msg"]);

            // Receiving: a replacement barcode for a material size of the wave.
            JObject barcode = Label("ExcuteByLabel", "WMS_Receipt_NewBarcode", "W1", "WP1", "WU1", "WV-IN1", "W690009", "WMAT1", "WM1", "WZ1", "L", "W690001", "1");
            // Judging by the row checked below, the list carries the wave WV-IN1, the new barcode
            // W690009 and the old barcode W690001. Its last entry "1" makes the call ask before
            // replacing an existing barcode, as ABarcodeReplacedAgainIsAskedForThenReplaced shows.
            Assert.True((bool)barcode["IsOK"]);
            DataTable rows = Wms.Query("SELECT BarCode, NewBarCode, Operator FROM Wms_MaterialSizeBarDetail WHERE CompanyID = 'W1' AND WaveBillNo = 'WV-IN1'");
            // Comparing ItemArray against an object array checks all three columns in one
            // assertion, element by element.
            Assert.Equal(new object[] { "W690001", "W690009", "WU1" }, rows.Rows[0].ItemArray);
        }

        [Theory]
        [InlineData("F-01", false, "储位[F-01]已冻结!")]
        [InlineData("Z-99", false, "储位[Z-99]不存在!")]
        [InlineData("P-01", false, "当前储位不能做储位调整")]
        public void LocationChecksRefuseWhatCannotBeUsed(string storerCode, bool ok, string message)
        {
            // Each case is one reason a location is refused. IsOK and Msg carry the reason.
            JObject reply = Label("ExcuteByLabel", "WMS_StoreUp_CheckStoreCodeGetStoreID", "W1", "WP1", "WK1", storerCode);
            Assert.Equal(ok, (bool)reply["IsOK"]);
            // The frozen and missing cases name the location code in the message, while the P-01
            // case does not.
            Assert.Equal(message, (string)reply["Msg"]);
        }

        [Fact]
        public void ABarcodeReplacedAgainIsAskedForThenReplaced()
        {
            // Uses its own wave WV-IN9 so that its rows do not mix with the WV-IN1 barcode of the
            // other test. Its new barcode W690020 follows W690019, which the next call records
            // first.
            string[] second = { "W1", "WP1", "WU1", "WV-IN9", "W690020", "WMAT1", "WM1", "WZ1", "L", "W690001", "1" };
            // The first replacement's reply is not checked. It only sets W690019 so that the
            // second call finds an existing barcode.
            Label("ExcuteByLabel", "WMS_Receipt_NewBarcode", "W1", "WP1", "WU1", "WV-IN9", "W690019", "WMAT1", "WM1", "WZ1", "L", "W690001", "1");

            // With the last entry "1", an existing barcode makes the call return IsOK false and
            // IsAsk true with a question in Msg, and write nothing.
            JObject ask = Label("ExcuteByLabel", "WMS_Receipt_NewBarcode", second);
            Assert.False((bool)ask["IsOK"]);
            Assert.True((bool)ask["IsAsk"]);
            Assert.Equal("货品[WMAT1]尺码[L]已有条码[W690019],是否改为[W690020]?", (string)ask["Msg"]);

            // Index 10 is the ask flag. Setting it to "0" is the answer "yes" and lets the same
            // list replace the barcode.
            second[10] = "0";
            Assert.True((bool)Label("ExcuteByLabel", "WMS_Receipt_NewBarcode", second)["IsOK"]);
            DataTable rows = Wms.Query("SELECT NewBarCode FROM Wms_MaterialSizeBarDetail WHERE CompanyID = 'W1' AND WaveBillNo = 'WV-IN9'");
            // The replacement updates the existing row rather than adding a second one for the
            // wave.
            Assert.Single(rows.Rows);
            Assert.Equal("W690020", rows.Rows[0][0]);
        }

        [Fact]
        public void GetTableByLabelSendsItsRowsCompressed()
        {
            // Looks up location P-01, which is WS2 and lies on A-01.
            JObject reply = Label("GetTableByLabel", "StorerQueryByCode", "W1", "WU1", "WK1", "P-01");
            // A GetTableByLabel reply carries list as null. The rows travel only in CompressData.
            Assert.Equal(JTokenType.Null, reply["list"].Type);
            JObject storer = Wms.Unzip(reply);
            Assert.True((bool)storer["IsOK"]);
            // Cells are found through the header row, so the assertions hold whatever the column
            // order.
            string[] header = storer["list"][0].Values<string>().ToArray();
            string[] row = storer["list"][1].Values<string>().ToArray();
            Assert.Equal("WS2", row[Array.IndexOf(header, "StorerID")]);
            Assert.Equal("A-01", row[Array.IndexOf(header, "ParentStorerCode")]);

            // Outbound handover: the box's detail, and its wave and source bill in MsgList.
            JObject box = Wms.Unzip(Label("GetTableByLabel", "OutTran_GetBoxDetial4BoxOutTran", "W1", "WK1", "WBOX2"));
            // MsgList gives the box ID, wave, source bill and bill type apart from the rows.
            Assert.Equal(new[] { "WB2", "WV-OUT1", "WSO2", "Sal_Ship" }, box["MsgList"].Values<string>());
            // Row 1 is the first data row after the header. The quantity comes back as text with
            // two decimals, "2.00".
            Assert.Equal(new[] { "WB2", "WBOX2", "WV-OUT1", "WSO2", "Sal_Ship", "WMAT1", "L", "W690001", "2.00" }, box["list"][1].Values<string>());
        }

        [Fact]
        public void LargeTablesAreCutToTheCellLimit()
        {
            // Base_QueryMat3 gives three columns; 1001 rows are over the 3000 cells a reply holds.
            for (int start = 0; start < 1001; start += 500)
            {
                // Each batch holds at most 500 rows, which stays within SQL Server's limit of 1000
                // rows in one VALUES list. The batches start at 0, 500 and 1000 and hold 500, 500
                // and 1 rows, for 1001 in all. {0:0000} gives codes WBIG0000 to WBIG1000, each
                // used as both ID and code under card WCBIG.
                string values = string.Join(", ", Enumerable.Range(start, Math.Min(500, 1001 - start)).Select(i => string.Format("('WBIG{0:0000}', 'WBIG{0:0000}', 'WCBIG')", i)));
                // The rows are inserted directly and never removed, so later queries over card
                // WCBIG or codes starting with WBIG see them too.
                DataAccess.ExecuteNonQuery(TestDb.ConnString, "INSERT INTO SD_Mat_Material (MaterialID, MaterialCode, CardID) VALUES " + values);
            }

            // Queries by card WCBIG and the code WBIG, which match the 1001 inserted rows.
            JObject reply = Wms.Unzip(Label("GetTableByLabel", "Base_QueryMat3", "WCBIG", "WBIG"));

            // The reply keeps at most 3000 cells. With three columns that is 1000 data rows, so
            // 1001 rows are cut and IsCut is set.
            Assert.True((bool)reply["IsCut"]);
            // When the table is cut, Msg holds the full row count rather than the number sent.
            Assert.Equal("1001", (string)reply["Msg"]);
            // The list holds the header plus the 1000 rows that fit, so 1 of the 1001 rows is left
            // out.
            Assert.Equal(1 + 1000, reply["list"].Count());
        }

        [Fact]
        public void GetDataSetByLabelSendsTheWeighingsOfAConsignee()
        {
            // A second weighing of bill WW1 (ExcuteByLabel), then the bill, its weighings and their totals.
            Assert.True((bool)Label("ExcuteByLabel", "Weight_PostWeight", "W1", "WK1", "WU1", "WV-OUT1", "WCU1", "1", "2", "WW1", "7.25", "1", "WCT2")["IsOK"]);

            // GetDataSetByLabel returns several tables, named list0, list1 and so on, each with
            // its header in row 0.
            JObject reply = Label("GetDataSetByLabel", "Weight_GetWeightList", "W1", "WK1", "WV-OUT1", "WCU1", "1");

            // As with single tables, the plain reply's list0 is null and the tables come only in
            // CompressData.
            Assert.Equal(JTokenType.Null, reply["list0"].Type);
            JObject tables = Wms.Unzip(reply);
            Assert.True((bool)tables["IsOK"]);
            Assert.Equal("WW1", (string)tables["list0"][1][1]);
            // Row 2 of list1 is the second weighing, the one just posted, with weight 7.25.
            Assert.Equal(new[] { "2", "WW1", "2", "7.25", "1" }, tables["list1"][2].Values<string>());
            // The totals row counts two weighings. 19.75 is 7.25 plus the 12.5 of the seeded first
            // weighing.
            Assert.Equal(new[] { "2", "19.75", "2" }, tables["list2"][1].Values<string>());
            // Only three tables come back, so list3 is null.
            Assert.Equal(JTokenType.Null, tables["list3"].Type);

            // The wave's consignees with their boxes; the carts, the last used first.
            Assert.Equal(new[] { "WCU1", "客户一", "1", "2" }, Wms.Unzip(Label("GetTableByLabel", "Weight_GetConsignee", "W1", "WV-OUT1"))["list"][1].Values<string>());
            // WCT2 comes first because the weighing posted above used that cart most recently.
            Assert.Equal(new[] { "WCT2", "WCT1" }, Column("Weight_GetCartList", "CartID", "W1", "WK1", "WV-OUT1", "WCU1", "1"));

            // The people and tasks of a wave.
            JObject persons = Wms.Unzip(Label("GetDataSetByLabel", "WMS_GetMgPersTaskListTable", "W1", "WV-PK1"));
            // Take(6) compares only the leading columns of the first data row. Any later columns
            // are not checked.
            Assert.Equal(new[] { "1", "2", "WSO1", "Sal_Ship", "WP1", "张三" }, persons["list0"][1].Values<string>().Take(6));
            // Two entries means the header plus one person's row.
            Assert.Equal(2, persons["list0"].Count());
        }

        [Fact]
        public void SubmitTableByLabelRegistersTheReceivedBox()
        {
            // A typed box code with a receiving prefix is registered, and the box's lines are
            // received: a box in the wave and the quantity on the wave's receiving line.
            string[] line = { "W1", "WV-IN1", "WM1", "WMAT1", "衬衫", "WZ1", "W690001", "L", "PCS", "2", "1", "", "WR0002", "0", "", "WPO1", "Pur_Receipt", "0", "WK1", "WP1", "WU1", "false", "5" };
            // SubmitTableByLabel takes list as an array of rows, here a single row of 23
            // positional values.
            JObject reply = Call("SubmitTableByLabel", new { label = "WMS_Receipt_Save", list = new[] { line } });

            Assert.True((bool)reply["IsOK"]);
            // The box code typed into the line, WR0002, ends up registered in Wms_Bas_BoxDetail
            // with Operator AUTO.
            Assert.Equal("AUTO", Wms.Query("SELECT Operator FROM Wms_Bas_BoxDetail WHERE CompanyID = 'W1' AND BoxCode = 'WR0002'").Rows[0][0]);
            // The join checks that the new box and its detail line are tied to the wave and
            // barcode of the submitted line.
            Assert.Equal(new object[] { "WR0002", "WV-IN1", "W690001" }, Wms.Query("SELECT a.BoxCode, b.WaveBillNo, b.BarCode FROM Wms_MaterialBoxMaster a INNER JOIN Wms_MaterialBoxDetail b ON a.CompanyID = b.CompanyID AND a.BoxID = b.BoxID WHERE a.CompanyID = 'W1' AND a.BoxCode = 'WR0002'").Rows[0].ItemArray);
            // Sequence 1 is the wave's receiving line. Its InQty shows the 2 received, formatted
            // as 2.00.
            Assert.Equal("2.00", Wms.Query("SELECT InQty FROM Wms_PickTaskReceiptDetail WHERE CompanyID = 'W1' AND BillNo = 'WV-IN1' AND Sequence = 1").Rows[0][0].ToString());

            // A code of no receiving prefix is refused before anything is written.
            line[12] = "XX0002";
            // Index 12 is the box code. Without a receiving prefix the call fails with this
            // message, and no box is recorded.
            Assert.Equal("箱号[XX0002]不存在!", (string)Call("SubmitTableByLabel", new { label = "WMS_Receipt_Save", list = new[] { line } })["Msg"]);

            // Moving stock between locations: WS1 holds none of the material to take down.
            string[] move = { "W1", "WK1", "WP1", "WU1", "0", "WS1", "WM1", "WMAT1", "衬衫", "WZ1", "1", "WS2" };
            // The stock move takes from WS1 and puts on WS2, and is refused because WS1 holds none
            // of the material.
            JObject moved = Call("SubmitTableByLabel", new { label = "WMS_UpdateStorerMove", list = new[] { move } });
            Assert.False((bool)moved["IsOK"]);
            // The message names the material code and size.
            Assert.Equal("货品[WMAT1]尺码[L]的储位库存不足!", (string)moved["Msg"]);
        }

        [Fact]
        public void SubmitTablesByLabelHandsABoxOverOnce()
        {
            // The header row carries company, stock, person, user, wave, source bill and bill
            // type.
            string[] header = { "W1", "WK1", "WP1", "WU1", "WV-OUT1", "WSO2", "Sal_Ship" };
            // Each box row is a box ID and box code. Both submissions below reuse the same arrays.
            string[][] boxes = { new[] { "WB1", "WBOX1" } };

            // SubmitTablesByLabel sends two tables: list0 with the header and list1 with the
            // boxes.
            JObject reply = Call("SubmitTablesByLabel", new { label = "OutTran_Submit4BoxOutTran", list0 = new[] { header }, list1 = boxes });
            Assert.True((bool)reply["IsOK"]);
            DataTable handed = Wms.Query("SELECT LogID, BoxCode FROM Wms_MaterialOutTranDetail WHERE CompanyID = 'W1' AND BoxID = 'WB1'");
            // The box joins the handover WLOG1 that already exists for this source bill.
            Assert.Equal(new object[] { "WLOG1", "WBOX1" }, handed.Rows[0].ItemArray);

            // Resubmitting the same box is refused by name, so a box is handed over at most once.
            JObject again = Call("SubmitTablesByLabel", new { label = "OutTran_Submit4BoxOutTran", list0 = new[] { header }, list1 = boxes });
            Assert.False((bool)again["IsOK"]);
            Assert.Equal("箱号[WBOX1]已出库交接!", (string)again["Msg"]);

            // A box of a source bill with no handover yet opens one, numbered by spCRM_GetMaxNum.
            JObject opened = Call("SubmitTablesByLabel", new { label = "OutTran_Submit4BoxOutTran", list0 = new[] { new[] { "W1", "WK1", "WP1", "WU1", "WV-OUT3", "WSO7", "Sal_Ship" } }, list1 = new[] { new[] { "WB7", "WBOX7" } } });
            Assert.True((bool)opened["IsOK"]);
            // A new handover number is W1 followed by ten digits. The pattern fixes only its
            // shape, not its value.
            Assert.Matches("^W1[0-9]{10}$", (string)Wms.Query("SELECT LogID FROM Wms_MaterialOutTranMaster WHERE CompanyID = 'W1' AND WaveBillNo = 'WV-OUT3'").Rows[0][0]);

            // Handing over boxes that may go to another stock refuses a box of prefix WT.
            string[] transfer = { "W1", "WK1", "WP1", "WU1", "WV-OUT5", "WSO21", "Sal_Ship" };
            // The check label reports the refusal in the Msg of its compressed reply.
            Assert.Equal("箱号[WTB01]不可转仓！", (string)Wms.Unzip(Label("GetTableByLabel", "WMS_CheckBoxIsTransfer", "W1", "WK1", "WTB01"))["Msg"]);
            // A box that may move comes back as a row with its box ID, WB9.
            Assert.Equal(new[] { "WB9" }, Column("WMS_CheckBoxIsTransfer", "BoxID", "W1", "WK1", "WBOX9"));
            // Submitting the refused box gives the same message as the check.
            Assert.Equal("箱号[WTB01]不可转仓！", (string)Call("SubmitTablesByLabel", new { label = "WMS_SubmitBoxIsTransfer", list0 = new[] { transfer }, list1 = new[] { new[] { "WB8", "WTB01" } } })["Msg"]);
            // The box that passed the check is accepted by the submit as well.
            Assert.True((bool)Call("SubmitTablesByLabel", new { label = "WMS_SubmitBoxIsTransfer", list0 = new[] { transfer }, list1 = new[] { new[] { "WB9", "WBOX9" } } })["IsOK"]);
        }

        [Fact]
        public void SubmitBoxDetailReceivesABoxIntoANewWaveOfItsArrivalBill()
        {
            // The header carries company, arrival bill WPO7, person and box code WR0007. The line
            // carries barcode and quantity. The same object is sent twice below.
            object box = new { label = "WMS_SubmitBoxDetail", list0 = new[] { new[] { "W1", "WPO7", "WP1", "WR0007" } }, list1 = new[] { new[] { "W690001", "2" } } };

            // There is no wave for WPO7 yet, so the call creates one.
            JObject reply = Call("SubmitTablesByLabel", box);

            Assert.True((bool)reply["IsOK"]);
            // The new wave is found through its source bill, because its number is generated.
            DataTable wave = Wms.Query("SELECT a.BillNo, b.Qty, b.InQty FROM Wms_PickTaskContainBillList a INNER JOIN Wms_PickTaskReceiptDetail b ON a.CompanyID = b.CompanyID AND a.BillNo = b.BillNo WHERE a.CompanyID = 'W1' AND a.SourceBillNo = 'WPO7'");
            // Only the WI prefix of the generated wave number is fixed.
            Assert.StartsWith("WI", (string)wave.Rows[0][0]);
            // Qty and InQty are both 2, which means the whole bill arrived in this one box.
            Assert.Equal(new[] { "2.00", "2.00" }, new[] { wave.Rows[0][1].ToString(), wave.Rows[0][2].ToString() });
            // All of the bill is received: the receiving task of the person, new on the wave, is finished.
            Assert.Equal("2", Wms.Query("SELECT TaskStatus FROM Wms_PickTaskPerson WHERE CompanyID = 'W1' AND BillNo = '" + wave.Rows[0][0] + "' AND PersonnelID = 'WP1'").Rows[0][0]);

            // The second submit of the same box is refused, and the wave found above is not
            // received into again.
            JObject again = Call("SubmitTablesByLabel", box);
            Assert.False((bool)again["IsOK"]);
            Assert.Equal("箱号[WR0007]已经提交过了,不能再提交!", (string)again["Msg"]);
        }

        [Fact]
        public void GetWhenNotLoginedInTakesAdviceAndClientErrors()
        {
            // The client fields put in front of each message's text.
            string[] client = { "IMEI-W", "127.0.0.1", "Android", "2.1" };

            // No SessionKey is sent, and GetWhenNotLoginedIn accepts the call anyway. Concat
            // appends the advice text as the last list entry.
            JObject advice = Wms.Post("WMS/GetWhenNotLoginedIn", new { CompanyID = "W1", UserID = "WU1", APIKey = "wms-advice", label = "SDI_AdviceSubmit", list = client.Concat(new[] { "扫描太慢" }) });
            Assert.True((bool)advice["IsOK"]);
            // Advice rows are found through the APIKey they were sent with.
            Assert.Equal("扫描太慢", Wms.Query("SELECT AdviceContent FROM SDI_AdviceSubmit WHERE APIKey = 'wms-advice'").Rows[0][0]);

            JObject error = Wms.Post("WMS/GetWhenNotLoginedIn", new { CompanyID = "W1", UserID = "WU1", APIKey = "wms-advice", label = "SDI_ClientError", list = client.Concat(new[] { "W-NullReference" }) });
            Assert.True((bool)error["IsOK"]);
            // The logged line puts the caller's fields before the error text and shows SessionKey
            // as ***. The % lets any other client fields fall between the IMEI and the error text.
            Assert.Single(Wms.Query("SELECT 1 FROM SDI_Logs WHERE Message LIKE '客户端错误: CompanyID:W1,UserID:WU1,APIKey:wms-advice,SessionKey:***,IMEI:IMEI-W%W-NullReference'").Rows);

            // An unknown label is refused with its name in Msg, even with no APIKey or UserID.
            JObject unknown = Wms.Post("WMS/GetWhenNotLoginedIn", new { CompanyID = "W1", label = "NoSuchLabel" });
            Assert.False((bool)unknown["IsOK"]);
            Assert.Equal("GetByLabelNotLoginedIn:标签不存在:NoSuchLabel", (string)unknown["Msg"]);
        }

        [Fact]
        public void GetDataSetByDataSetCalculatesWhereToPutAway()
        {
            // The rows reach the put-away calculation as #MatSizeQty; each comes back with a location
            // of the warehouse to put it on.
            JObject reply = Call("GetDataSetByDataSet", new { label = "StroerMv_Calculate_Putshelf", list = new[] { "W1", "WK1", "", "" }, table0 = new[] { new[] { "WM1", "WZ1", "2" } } });
            // This label replies uncompressed, so list0 is read directly without Unzip.
            Assert.True((bool)reply["IsOK"]);
            string[] header = reply["list0"][0].Values<string>().ToArray();
            string[] row = reply["list0"][1].Values<string>().ToArray();
            // Columns are looked up by header name, then material, code and quantity are compared
            // together.
            Assert.Equal(new[] { "WM1", "WMAT1", "2" }, new[] { row[Array.IndexOf(header, "MaterialID")], row[Array.IndexOf(header, "MaterialCode")], row[Array.IndexOf(header, "Qty")] });
            // Only that some location was chosen is checked, not which one.
            Assert.NotEqual("", row[Array.IndexOf(header, "StorerCode")]);
        }

        [Fact]
        public void GetMatSizeBarcodeCacheListsTheCompanysBarcodes()
        {
            // With no extra fields, the call carries only the session fields. The company comes
            // from the common CompanyID.
            JObject reply = Call("GetMatSizeBarcodeCache", new { });
            Assert.True((bool)reply["IsOK"]);
            Assert.Equal(new[] { "MaterialID", "MaterialCode", "MaterialName", "CardID", "CardName", "SizeID", "SizeName", "Barcode" }, reply["list"][0].Values<string>());
            // Contains with a predicate passes if any row matches, so rows added by other tests do
            // not break it.
            Assert.Contains(reply["list"], row => row.Values<string>().SequenceEqual(new[] { "WM1", "WMAT1", "衬衫", "WC1", "上衣", "WZ1", "L", "W690001" }));
            // totalCount is read as a number and checked only to be at least 1.
            Assert.True((int)reply["totalCount"] >= 1);
        }

        [Fact]
        public void ProjectTaskChecksPassAReceivingAndAskBeforeFinishingAPickOrAnAdjustment()
        {
            // TaskType 0 is receiving. The call succeeds without asking anything.
            JObject call = Call("CheckCallProjectTask", new { PersonnelID = "WP1", StockID = "WK1", TaskType = "0", ProjectBillNo = "WV-IN1", calltype = "0", sourcebillparamtype = "0" });
            Assert.True((bool)call["IsOK"]);
            Assert.False((bool)call["IsAsk"]);

            // Nothing of the pick is picked yet: finishing it asks first.
            JObject finish = Call("CheckFinishProjectTask", new { PersonnelID = "WP1", StockID = "WK1", TaskType = "2", ProjectBillNo = "WV-PK1", SourceBillNo = "WSO1", SourceBillTypeID = "Sal_Ship", sourcebillparamtype = "0" });
            // IsOK true with IsAsk true means the finish needs confirmation, not that it failed.
            Assert.True((bool)finish["IsOK"]);
            Assert.True((bool)finish["IsAsk"]);
            Assert.Equal("有挂起的任务,是否继续?", (string)finish["Msg"]);

            // A sowing wave whose vendor's lines are not all picked is not finished.
            finish = Call("CheckFinishProjectTask", new { PersonnelID = "WP1", StockID = "WK1", TaskType = "2", ProjectBillNo = "WV-SW1", SourceBillNo = "WCU9", SourceBillTypeID = "WSW1", sourcebillparamtype = "1" });
            // For the sowing case, sourcebillparamtype "1" sends the customer as SourceBillNo and
            // the sowing location as SourceBillTypeID. A refusal here has IsOK false.
            Assert.False((bool)finish["IsOK"]);
            Assert.Equal("该波次下的厂商拣货任务未完成!", (string)finish["Msg"]);

            // A cross-stock adjustment is called; half adjusted, finishing it asks first.
            object adjust = new { PersonnelID = "WP1", StockID = "WK1", TaskType = "13", ProjectBillNo = "WV-CR1", SourceBillNo = "WSO50", SourceBillTypeID = "Sal_Ship", calltype = "0", sourcebillparamtype = "0" };
            // The same object first calls the adjustment task, then checks finishing it.
            Assert.True((bool)Call("CheckCallProjectTask", adjust)["IsOK"]);
            // Half adjusted, the finish is not refused but asks for confirmation with this
            // message.
            Assert.Equal("跨仓调整任务没有调整完成,是否确认完成?", (string)Call("CheckFinishProjectTask", adjust)["Msg"]);
        }

        [Theory]
        [InlineData("WV-XX", "WK1", "WP1", "波次[WV-XX]不存在!")]
        [InlineData("WV-IN1", "WK2", "WP1", "仓库[旧仓]中不存在波次[WV-IN1]!")]
        [InlineData("WV-IN1", "WK1", "WP9", "扫描的波次[WV-IN1]没有当前登录的操作人员[]!")]
        [InlineData("WV-IN2", "WK1", "WP1", "波次[WV-IN2]已经收货完成!")]
        public void ReceivingTaskCheckRefusesWhatTheWaveDoesNotAllow(string wave, string stock, string personnel, string message)
        {
            // Each case breaks one condition: a missing wave, the wrong stock, a person not on the
            // wave, or a wave already fully received.
            JObject refused = Call("CheckCallProjectTask", new { PersonnelID = personnel, StockID = stock, TaskType = "0", ProjectBillNo = wave, calltype = "0" });
            Assert.False((bool)refused["IsOK"]);
            Assert.Equal(message, (string)refused["Msg"]);

            // The next check that passes carries no message of this one.
            JObject passed = Call("CheckCallProjectTask", new { PersonnelID = "WP1", StockID = "WK1", TaskType = "0", ProjectBillNo = "WV-IN1", calltype = "0" });
            // Each call is answered afresh, so Msg comes back as an empty string, not the previous
            // refusal.
            Assert.True((bool)passed["IsOK"]);
            Assert.Equal("", (string)passed["Msg"]);
        }

        [Fact]
        public void TaskListStartsFinishesAndSetsTasksFinished()
        {
            // The same nine values serve the start and both finish calls below.
            string[] task = { "W1", "WV-TK1", "WP1", "WU1", "WSO9", "2", "Sal_Ship", "", "WK1" };

            // The start is written, then the person's task list is read.
            Assert.Equal("0", (string)Call("TaskListStartTask", new { list = task })["result"]);
            // TaskStatus goes to "1" once the task is started.
            Assert.Equal("1", Wms.Query("SELECT TaskStatus FROM Wms_PickTaskPerson WHERE CompanyID = 'W1' AND BillNo = 'WV-TK1'").Rows[0][0]);
            // In the background the bills of the person's tasks take their WMS state (WSO19 goes out), then the task is marked synchronised.
            Assert.True(SpinWait.SpinUntil(() => Wms.Query("SELECT SyncStatus FROM Wms_PickTaskPerson WHERE CompanyID = 'W1' AND BillNo = 'WV-TK1'").Rows[0][0].ToString() == "1", 10000));
            // WmsStatus "2" on WSO19 shows that the background update reached the bills before the
            // task was marked synchronised.
            Assert.Equal("2", Wms.Query("SELECT WmsStatus FROM SD_Sal_ShipMaster WHERE CompanyID = 'W1' AND BillNo = 'WSO19'").Rows[0][0].ToString());

            // These task list operations report "0" in result on success, not IsOK.
            Assert.Equal("0", (string)Call("TaskListFinishTask", new { list = task })["result"]);
            // A finished task has TaskStatus "2".
            Assert.Equal("2", Wms.Query("SELECT TaskStatus FROM Wms_PickTaskPerson WHERE CompanyID = 'W1' AND BillNo = 'WV-TK1'").Rows[0][0]);
            // Finishing again fails, and the reason is in result.
            Assert.Equal("任务没有开始或已经完成!", (string)Call("TaskListFinishTask", new { list = task })["result"]);

            // Setting the task finished keeps it finished; a person with no task on the wave is refused.
            string[] line = { "W1", "WV-TK1", "WSO9", "Sal_Ship", "WP1", "2", "", "", "WU1", "WK1", "0" };
            // The task is already finished from the steps above. Setting it finished again
            // succeeds and leaves TaskStatus at "2".
            Assert.True((bool)Call("SetFinishedTask", new { list = line })["IsOK"]);
            Assert.Equal("2", Wms.Query("SELECT TaskStatus FROM Wms_PickTaskPerson WHERE CompanyID = 'W1' AND BillNo = 'WV-TK1'").Rows[0][0]);
            // Index 4 is the person. WP9 has no task on WV-TK1.
            line[4] = "WP9";
            // Unlike the task list calls, SetFinishedTask reports its refusal in Msg.
            Assert.Equal("波次[WV-TK1]没有当前人员的任务!", (string)Call("SetFinishedTask", new { list = line })["Msg"]);
        }

        [Fact]
        public void TaskAndWaveQueriesListWhatThePersonHas()
        {
            // The person's open tasks of the waves named like WV-PK1, one by one, grouped, and watched.
            Assert.Equal(new[] { "WV-PK1" }, Wms.Unzip(Label("GetTableByLabel", "WMS_GetTaskListInfo", "W1", "WP1", "WV-PK1", "WK1"))["list"].Skip(1).Select(row => (string)row[0]));
            // The stock goes in with its own quotes, "'WK1'", unlike the bare WK1 passed to the
            // previous call.
            JObject group = Wms.Unzip(Label("GetTableByLabel", "WMS_GetTaskListInfoNoMsg", "W1", "WP1", "WV-PK1", "'WK1'"));
            // The first six columns of the grouped row are compared.
            Assert.Equal(new[] { "WV-PK1", "WK1", "2", "2", "1", "1" }, group["list"][1].Values<string>().Take(6));
            JObject monitor = Wms.Unzip(Label("GetTableByLabel", "WMS_GetTaskMonitorInfo", "W1", "WK1", "WV-PK1"));
            // The monitor row names the wave, stock, source bill and person.
            Assert.Equal(new[] { "WV-PK1", "WK1", "2", "WSO1", "WP1", "张三", "1" }, monitor["list"][1].Values<string>().Take(7));

            // The waves the person picks, the source bills of one, and its pick lines by operation.
            JObject waves = Wms.Unzip(Label("GetTableByLabel", "WMS_GetProjectData", "W1", "WMS_MaterialPick", "WP1", "WK1"));
            // Column 0 of each data row is the wave number.
            string[] waveNos = waves["list"].Skip(1).Select(row => (string)row[0]).ToArray();
            Assert.Contains("WV-CU1", waveNos);
            Assert.Contains("WV-PK1", waveNos);
            // WV-CK1 has no pick task for the person in WK1, so it must not be listed.
            Assert.DoesNotContain("WV-CK1", waveNos);
            JObject bills = Wms.Unzip(Label("GetTableByLabel", "WMS_GetSourceBillNo", "W1", "WV-CU1", "WMS_MaterialPick", "WP1", "WK1"));
            // The source bills of WV-CU1 are compared in the order the reply gives them.
            Assert.Equal(new[] { "WSO11", "WSO12" }, bills["list"].Skip(1).Select(row => (string)row[0]));
            // Eight positional values: company, wave, operation, source bill, bill type, person,
            // user and stock.
            JObject lines = Wms.Unzip(Label("GetDataSetByLabel", "WMS_GetScanTaskSearchData", "W1", "WV-PK1", "WMS_MaterialPick", "WSO1", "Sal_Ship", "WP1", "WU1", "WK1"));
            string[] header = lines["list0"][0].Values<string>().ToArray();
            // Both cells are found through list0's header row.
            Assert.Equal("A-01", (string)lines["list0"][1][Array.IndexOf(header, "StorerCode")]);
            Assert.Equal("W690001", (string)lines["list0"][1][Array.IndexOf(header, "BarCode")]);
        }

        [Theory]
        [InlineData("WV-PK2", "WSO6", false)]
        [InlineData("WV-PK1", "WSO1", true)]
        public void BoxUpCheckAsksWhenNothingPickedIsLeftToPack(string wave, string sourceBill, bool ask)
        {
            // WR0090 is the box code being checked. The rest names the wave, operation, source
            // bill and person.
            JObject reply = Label("ExcuteByLabel", "WMS_checkBoxUp1", "W1", wave, "WMS_MaterialPick", sourceBill, "Sal_Ship", "WR0090", "WP1");
            Assert.True((bool)reply["IsOK"]);
            // Both cases pass, and only IsAsk differs, so the ask is a question, not a refusal.
            Assert.Equal(ask, (bool)reply["IsAsk"]);
        }

        [Theory]
        [InlineData("WCU1", "WSW1", true, "")]
        [InlineData("WCU2", "WS1", false, "该波次下的厂商拣货任务未完成!")]
        [InlineData("", "", false, "资源客户不能为空!")]
        public void PickingByCustomerIsCheckedForTheCustomer(string customer, string sowingStorer, bool ok, string message)
        {
            // With sourcebillparamtype "1", the customer goes in SourceBillNo and the sowing
            // location in SourceBillTypeID.
            JObject reply = Call("CheckCallProjectTask", new { PersonnelID = "WP1", StockID = "WK1", TaskType = "2", ProjectBillNo = "WV-CU1", SourceBillNo = customer, SourceBillTypeID = sowingStorer, calltype = "0", sourcebillparamtype = "1" });
            Assert.Equal(ok, (bool)reply["IsOK"]);
            // A passing check returns an empty Msg. An empty customer fails before any other
            // check.
            Assert.Equal(message, (string)reply["Msg"]);
        }

        [Fact]
        public void PickLocationsGoToOnePerson()
        {
            // One row gives location WS1 of wave WV-PK3 to person WP1.
            JObject given = Call("SubmitTableByLabel", new { label = "WMS_PickStorerSumbit", list = new[] { new[] { "W1", "WV-PK3", "WP1", "WS1" } } });
            Assert.True((bool)given["IsOK"]);
            // The allotted list shows the location's ID and code, an empty third column and "0".
            Assert.Equal(new[] { "WS1", "A-01", "", "0" }, Wms.Unzip(Label("GetTableByLabel", "GetAllotedStorerList", "W1", "WV-PK3", "WP1"))["list"][1].Values<string>());
            Assert.Single(Wms.Unzip(Label("GetTableByLabel", "GetPickStorerListByBillNo", "W1", "WV-PK3"))["list"]);
            // Allotting a location also creates the person's task row of type 11 for source bill
            // WCK8.
            Assert.Single(Wms.Query("SELECT 1 FROM Wms_PickTaskPerson WHERE CompanyID = 'W1' AND BillNo = 'WV-PK3' AND PersonnelID = 'WP1' AND TaskType = '11' AND SourceBillNo = 'WCK8'").Rows);

            // The same location offered to another person is refused.
            JObject taken = Call("SubmitTableByLabel", new { label = "WMS_PickStorerSumbit", list = new[] { new[] { "W1", "WV-PK3", "WP9", "WS1" } } });
            Assert.False((bool)taken["IsOK"]);
            // The refusal names the location by its code, A-01, although WS1 was sent.
            Assert.Equal("储位[A-01]已经被分配过!", (string)taken["Msg"]);
        }

        [Fact]
        public void PickAndPackIsFinishedWhenThePickBoxIsPacked()
        {
            // The finish check of wave WV-PP1, sowing position SW-01 and pick box WPP01, run
            // before and after packing.
            string[] finish = { "W1", "WV-PP1", "SW-01", "WPP01", "WP1" };
            // Before packing, picking is reported done but a box is still waiting.
            Assert.Equal("已完成拣货,尚有箱号没装箱", (string)Label("ExcuteByLabel", "WMS_FinishBoxUp", finish)["Msg"]);

            // The box is packed: its pack-log flag is set, its label goes to printer WPP1.
            string[] box = { "W1", "WV-PP1", "SW-01", "WPP01", "S", "1.5", "WMS_MaterialPick", "WSO30", "Sal_Ship", "2", "WK1", "WP1", "WU1", "SW-01", "WPP1", "0" };
            // Only list0 is sent. Its one row carries the box details and the printer WPP1 at
            // index 14.
            JObject packed = Call("SubmitTablesByLabel", new { label = "WMS_PackPick_MaterialBoxUp", list0 = new[] { box } });
            // The reply's Msg is shown if the call fails.
            Assert.True((bool)packed["IsOK"], (string)packed["Msg"]);
            Assert.Equal("1", Wms.Query("SELECT IsFlag FROM Wms_LogPackPickBox WHERE CompanyID = 'W1' AND BillNo = 'WV-PP1'").Rows[0][0]);
            // The print order is found through its PrintData, the pick box code.
            Assert.Equal("WPP1", Wms.Query("SELECT PrintPointID FROM Wms_Print_Order WHERE PrintData = 'WPP01'").Rows[0][0]);
            // Once the box is packed, the same finish check reports the review as done.
            Assert.Equal("复核完成", (string)Label("ExcuteByLabel", "WMS_FinishBoxUp", finish)["Msg"]);
        }

        [Theory]
        [InlineData("WBOX5", true, "")]
        [InlineData("WBOXX", false, "箱号不存在!")]
        [InlineData("WBOX2", false, "箱号[WBOX2]没有出库交接,不能装车!")]
        [InlineData("WBOX6", false, "箱号[WBOX6]已经装车交接!")]
        public void LoadingTakesHandedOverBoxesOnce(string boxCode, bool ok, string message)
        {
            JObject reply = Wms.Unzip(Label("GetTableByLabel", "WMS_GetLoadCarDetail", "W1", boxCode));
            Assert.Equal(ok, (bool)reply["IsOK"]);
            // A passing reply may carry Msg as null. ?? "" makes it match the empty expected
            // message.
            Assert.Equal(message, (string)reply["Msg"] ?? "");
            if (ok)
            {
                // Only the first seven columns of the box row are compared.
                Assert.Equal(new[] { "W1", "WB5", "WBOX5", "WV-OUT2", "WSO5", "Sal_Ship", "客户一" }, reply["list"][1].Values<string>().Take(7));
            }
        }

        [Fact]
        public void PackingWithoutBoxesKeepsOneBoxPerSowingPosition()
        {
            // Index 3 is the box code for sowing position SW-01 of wave WV-CK1.
            string[] box = { "W1", "WK1", "2", "WR0050", "WV-CK1", "SW-01", "WP1" };
            // The first call records WR0050 for the position.
            Assert.True((bool)Label("ExcuteByLabel", "WMS_CheckBoxPrefix", box)["IsOK"]);
            // Sending the same code again is refused, because it matches the box before the
            // change.
            Assert.Equal("箱号与换箱前的箱号一样！", (string)Label("ExcuteByLabel", "WMS_CheckBoxPrefix", box)["Msg"]);

            box[3] = "WR0051";
            // A different code is accepted and replaces the position's box.
            Assert.True((bool)Label("ExcuteByLabel", "WMS_CheckBoxPrefix", box)["IsOK"]);
            // The position still has one box, now WR0051, with IsFlag reset to 0.
            Assert.Equal(new object[] { "WR0051", "0" }, Wms.Query("SELECT BoxCode, IsFlag FROM Wms_LogPackPickBox WHERE CompanyID = 'W1' AND BillNo = 'WV-CK1' AND SowingNo = 'SW-01'").Rows[0].ItemArray);

        }

        [Theory]
        [InlineData("WV-IN1", false, "波次[WV-IN1]的收货任务没有全部完成!")]
        [InlineData("WV-IN2", false, "波次[WV-IN2]已经拣货出库完成!")]
        [InlineData("WV-IN3", true, null)]
        public void HandoverNeedsTheWaveAllReceived(string wave, bool ok, string message)
        {
            // The last entry, "OutTran", selects the handover check.
            JObject reply = Label("ExcuteByLabel", "WMS_CheckProjectBillIsExists", "W1", "WP1", "WK1", wave, "OutTran");
            Assert.Equal(ok, (bool)reply["IsOK"]);
            // Msg is compared only for refusals. On success the expected message is null and is
            // not checked.
            if (!ok)
            {
                Assert.Equal(message, (string)reply["Msg"]);
            }
        }

        [Fact]
        public void MakingATaskOffersTheAreasZonesAndLocationsOfTheWarehouse()
        {
            // This label takes no list values. Column sends an empty list.
            Assert.Equal(new[] { "0", "1", "4" }, Column("CreateTask_GetArea", "StateId"));
            Assert.Equal(new[] { "WA1", "WA2" }, Column("CreateTask_GetZone", "SubAreaID", "W1", "WK1"));
            Assert.Equal(new[] { "A", "B" }, Column("WMS_GetSubAreaList", "SubAreaCode", "WK1"));
            // Both sub-areas belong to WK1, so each row carries the same stock name.
            Assert.Equal(new[] { "一号仓", "一号仓" }, Column("WMS_GetUpSubArea", "StockName", "WK1"));
            Assert.Equal(new[] { "P1" }, Column("WMS_GetPassWayList", "PasswayCode", "WK1"));

            // A location is found by its code (P-01, which lies on A-01).
            JObject storer = Label("ExcuteByLabel", "CreateTask_GetStorer", "W1", "WK1", "P-01");
            // As with the put-up check, the location ID comes back in Msg.
            Assert.True((bool)storer["IsOK"]);
            // P-01 resolves to WS2.
            Assert.Equal("WS2", (string)storer["Msg"]);
        }

        [Fact]
        public void TheHandheldListsTheStocksPrintersAndStatesOfTheCompany()
        {
            Assert.Equal(new[] { "WK1" }, Column("WMS_GetStockList", "StockID"));
            Assert.Equal(new[] { "PRN-1" }, Column("WMS_GetPrinterList", "PrintPointCode", "W1", "WK1"));
            Assert.Equal(new[] { "顺丰" }, Column("WMS_GetExpressList", "VendCustName"));
            // Sorting the names makes the assertion independent of the order the rows come back
            // in.
            Assert.Equal(new[] { "下架上架", "拣货", "生产" }, Column("WMS_SysState", "CNStateName").OrderBy(name => name));

            // The stocks whose goods WK1 keeps, those in use not kept by location, the box prefix stocks not kept by location.
            Assert.Equal(new[] { "WK1", "WK3" }, Column("Bas_GetWMSSDStock", "StockID", "W1", "WK1"));
            // The last entry is a text fragment that the label takes as given. Here it keeps only
            // stocks with IsStorer 0.
            Assert.Equal(new[] { "WK3" }, Column("Bas_GetWMSSDStock1", "StockID", "W1", "WK1", "and b.IsStorer = 0"));
            // The two empty entries are passed as empty strings.
            Assert.Equal(new[] { "WK3" }, Column("Bas_GetOtherSDStock", "StockID", "W1", "", ""));
        }

        [Fact]
        public void PickingBySkuListsWhatIsLeftWhereAndRecordsThePick()
        {
            // Three pieces are left to pick on WV-SKU1 for WP1 before this test's pick.
            Assert.Equal(new[] { "3" }, Column("StorerPickBySku", "PickQty", "W1", "WV-SKU1", "", "WP1", ""));
            Assert.Equal(new[] { "A-01" }, Column("GetStorerListByMatInfo", "ExpStorerCode", "W1", "WV-SKU1", "", "", "WP1", "WM1", ""));

            // The last entry, "2", is the quantity picked from location WS1.
            string[] pick = { "", "W1", "WV-SKU1", "", "", "WP1", "WS1", "WM1", "WZ1", "2" };
            Assert.True((bool)Call("SubmitTableByLabel", new { label = "CommitStroerQty_PickBySKU", list = new[] { pick } })["IsOK"]);
            // After picking 2 of the 3, one piece is left.
            Assert.Equal(new[] { "1" }, Column("StorerPickBySku", "PickQty", "W1", "WV-SKU1", "", "WP1", ""));
        }

        [Fact]
        public void TheRemoteBillServiceChecksAPickTaskAsInProcess()
        {
            // Customer WCU2 of wave WV-CU1 has all picked: the same refusal on both paths.
            string[] check = { "W1", "WV-CU1", "WMS_MaterialPick_Cust", "WCU2", "WS1", "3", "2", "WK1", "WP1", "WU1" };
            // Calls the operation in process, with no web request or session.
            DataTable local = BrivoVio.Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_CheckPickTask", check).Tables[0];
            // The same operation goes through the bill service client, which returns a byte array
            // that is turned back into a DataSet.
            DataTable remote = BrivoVio.Util.ByteToDataSet(new BrivoVio.WmsService.ZenvivelI_BillClient().ExecEspecialOperate4("DB-W1", "CN", "LgcWMS", "Wms_ScanPublic", "WMS_CheckPickTask", check)).Tables[0];
            Assert.Equal("拣货任务已经完成!", remote.Rows[0]["ErrorMsg"]);
            // Both paths must give the same row, cell for cell.
            Assert.Equal(local.Rows[0].ItemArray, remote.Rows[0].ItemArray);
        }
    }
}
