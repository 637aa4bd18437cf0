/*
 * Drives the QUAVABEX label service over HTTP and checks both its JSON replies and the rows it
 * leaves in the test database. QuavabexData loads quavabex.sql and logs in once; every test in the
 * class then shares its SessionKey and the data, and several tests write to it. Requests are built
 * by Request, sent through Call or Submit to Post, which wraps them and unwraps the
 * "<operation>Result" object. Table replies come gzipped and are opened by Unzip, then flattened
 * by Rows or Cells. Row reads the database directly to see what a call changed. The last two tests
 * skip HTTP and call the FenbeRel logic classes in-process.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using DBACCESS;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// QUAVABEX 的测试数据(tests/data/quavabex.sql), 每个测试类载入一次; 并以 qshop 登录公司 Q1(注册码 QK1)
    /// </summary>
    public class QuavabexData
    {
        /// <summary>
        /// Last entry of the fixture login's MsgList. Call and Submit put it into every request
        /// they build.
        /// </summary>
        public readonly string SessionKey;

        /// <summary>
        /// xUnit builds this fixture once for the test class through IClassFixture. The data script
        /// has to be loaded before the login, because the login is checked against the users and
        /// companies that the script inserts.
        /// </summary>
        public QuavabexData()
        {
            TestDb.Load("quavabex.sql");
            // Arguments after the label are user, password, company, API key, device, IP,
            // application and version. The API key QK1 here is the one Request hardcodes, so later
            // calls match this session.
            JObject login = QuavabexTests.Login("User_UserLoginWithCompanyID", "qshop", "q123", "Q1", "QK1", "IMEI-Q", "127.0.0.1", "QUAVABEX", "2.0");
            // The session key is the final MsgList item. The items before it describe the user and
            // the shop, as the login test shows.
            SessionKey = (string)login["MsgList"].Last;
        }
    }

    /// <summary>
    /// api/QUAVABEX (logic 007 FenbeRel) over HTTP against the started site: login, the label
    /// operations and the rules they rest on.
    /// </summary>
    public class QuavabexTests : IClassFixture<QuavabexData>
    {
        /// <summary>
        /// Shared fixture. It holds the session that the Call overloads use.
        /// </summary>
        private readonly QuavabexData data;

        public QuavabexTests(QuavabexData data)
        {
            this.data = data;
        }

        /// <summary>
        /// DateParseHandling.None keeps date-looking strings as the text the service sent. A
        /// (string) cast therefore gives back the original value, not a DateTime re-formatted by
        /// the current culture.
        /// </summary>
        private static JObject Parse(string json)
        {
            return JsonConvert.DeserializeObject<JObject>(json, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
        }

        /// <summary>
        /// Sends {"request": ...} to QUAVABEX/&lt;operation&gt; and returns the property named
        /// after the operation plus "Result". For example, "GetTableByLabel" reads
        /// "GetTableByLabelResult".
        /// </summary>
        private static JObject Post(string operation, JObject request)
        {
            string answer = Site.PostJson("QUAVABEX/" + operation, new JObject(new JProperty("request", request)).ToString());
            return (JObject)Parse(answer)[operation + "Result"];
        }

        /// <summary>
        /// Static and internal so the fixture can log in before any test instance exists. It uses
        /// GetWhenNotLoginedIn, which takes no session.
        /// </summary>
        internal static JObject Login(string label, params string[] list)
        {
            return Post("GetWhenNotLoginedIn", new JObject { ["label"] = label, ["list"] = new JArray(list) });
        }

        /// <summary>
        /// Builds the envelope used by logged-in calls: company Q1, user QU1 and API key QK1, with
        /// the label and list. Tests that log in under another API key overwrite "APIKey"
        /// afterwards, or the session check would not match.
        /// </summary>
        private static JObject Request(string sessionKey, string label, params string[] list)
        {
            return new JObject { ["CompanyID"] = "Q1", ["UserID"] = "QU1", ["APIKey"] = "QK1", ["SessionKey"] = sessionKey, ["label"] = label, ["list"] = new JArray(list) };
        }

        /// <summary>
        /// Calls an operation with the fixture's session.
        /// </summary>
        private JObject Call(string operation, string label, params string[] list)
        {
            // The list becomes a JSON array of strings in the order given.
            return Post(operation, Request(data.SessionKey, label, list));
        }

        /// <summary>
        /// Completes a request the caller has partly built. It adds only the envelope properties
        /// that are missing, so a caller's own label, list, table, listDetail or APIKey is kept.
        /// </summary>
        private JObject Call(string operation, JObject request)
        {
            // Request(data.SessionKey, null) produces every envelope name. A property is copied
            // only when the caller's request has no value under that name.
            foreach (JProperty p in Request(data.SessionKey, null).Properties().Where(p => request[p.Name] == null))
            {
                request.Add(p.Name, p.Value);
            }
            return Post(operation, request);
        }

        /// <summary>
        /// The rows of a table reply: the service sends them gzipped in CompressData.
        /// </summary>
        private static JObject Unzip(JObject result)
        {
            // CompressData is Base64 text of a gzip stream. It is decoded, decompressed and read
            // as UTF-8 JSON. The result holds "list" for one table, or "list0", "list1" and so on
            // for several. Each list starts with a header row of column names.
            using (GZipStream zip = new GZipStream(new MemoryStream(Convert.FromBase64String((string)result["CompressData"])), CompressionMode.Decompress))
            using (StreamReader reader = new StreamReader(zip, Encoding.UTF8))
            {
                return Parse(reader.ReadToEnd());
            }
        }

        /// <summary>
        /// Skips the header row and joins each data row's values with commas and the rows with
        /// semicolons. For example, [[A,B],[1,2],[3,4]] gives "1,2;3,4". A header-only list gives
        /// "".
        /// </summary>
        private static string Rows(JToken list)
        {
            return string.Join(";", list.Skip(1).Select(row => string.Join(",", row.Select(v => (string)v))));
        }

        /// <summary>
        /// The named columns of a table reply's rows: values comma-separated, rows semicolon-separated.
        /// </summary>
        private static string Cells(JToken list, params string[] columns)
        {
            // Column positions come from the header row. An unknown column name gets index -1, and
            // the lookup then fails rather than returning a value.
            var names = list[0].Select(v => (string)v).ToList();
            // With header [BillNo, Qty], row [QSS2, 4] and columns ("BillNo", "Qty"), the result
            // is "QSS2,4". The columns appear in the order asked for, not the order of the table.
            return string.Join(";", list.Skip(1).Select(row => string.Join(",", columns.Select(c => (string)row[names.IndexOf(c)]))));
        }

        /// <summary>
        /// The first row of a query as comma-separated values; null when there is none.
        /// </summary>
        private static string Row(string sql)
        {
            // Reads straight from the database, outside the service, so it sees only what the
            // service has committed.
            System.Data.DataTable table = DataAccess.ExecDataTableQuery(TestDb.ConnString, sql);
            // Returning null when no row exists lets tests assert that nothing was written.
            // Convert.ToString turns DBNull into "", and numbers appear in the text the provider
            // returns, such as "199.00".
            return table.Rows.Count == 0 ? null : string.Join(",", table.Rows[0].ItemArray.Select(Convert.ToString));
        }

        /// <summary>
        /// A login without a company lists the user's companies. A login with a company then opens
        /// a session that is stored under its API key and accepted by a query.
        /// </summary>
        [Fact]
        public void LoginListsTheCompaniesThenGivesASessionKey()
        {
            // The company slot is empty, which is what lets this label answer with the company
            // list instead of a session.
            JObject companies = Login("User_UserLoginNoCompanyID", "qshop", "q123", "", "QK-L", "IMEI-Q", "127.0.0.1", "QUAVABEX", "2.0");
            Assert.True((bool)companies["IsOK"]);
            // Sorted so the check does not depend on the order in which the service returns the
            // companies.
            Assert.Equal(new[] { "Q1", "Q2" }, companies["list0"].Skip(1).Select(row => (string)row[0]).OrderBy(id => id));
            // First two values of the first data row of list5.
            Assert.Equal("QUAVABEX,2.1", string.Join(",", companies["list5"][1].Take(2)));

            JObject login = Login("User_UserLoginWithCompanyID", "qshop", "q123", "Q1", "QK-L", "IMEI-Q", "127.0.0.1", "QUAVABEX", "2.0");
            Assert.True((bool)login["IsOK"]);
            // UserID, UserName, PersonnelID, PersonnelName, ShopID, ShopCode, ShopName, the shop's stock ID, code, name ...
            Assert.Equal(new[] { "QU1", "店长", "QP1", "王店长", "QSH1", "SH1", "一号店", "QST1" }, login["MsgList"].Take(8).Select(v => (string)v));
            string key = (string)login["MsgList"].Last;
            // The session row is bound to API key QK-L and stored with State "1".
            Assert.Equal("1", Row("SELECT State FROM SDI_Session WHERE SessionKey = '" + key + "' AND APIKey = 'QK-L'"));

            JObject request = Request(key, "QueryStockInv", "Q1", "QST1", "Q690001", "Inv_Query");
            // The session belongs to QK-L, so the QK1 set by Request is replaced.
            request["APIKey"] = "QK-L";
            Assert.True((bool)Post("GetTableByLabel", request)["IsOK"]);
        }

        /// <summary>
        /// Signing a bill off changes its sign status from "0" to "1" and records the first save's
        /// box count, operator and remark. A second save answers OK and leaves one record.
        /// </summary>
        [Fact]
        public void ExcuteByLabelSignsOffABillOnce()
        {
            // The sign status comes back in Msg as text: "0" before any sign-off.
            Assert.Equal("0", (string)Call("ExcuteByLabel", "BillSign_QuerySignStatus", "Q1", "QMO1", "Inv_MovOut")["Msg"]);

            // CompanyID, BillNo, BillTypeID, ShopID, StockID, BoxCount, Operator, PersonnelID, Remark
            JObject signed = Call("ExcuteByLabel", "BillSign_Save", "Q1", "QMO1", "Inv_MovOut", "QSH1", "QST1", "3", "QU1", "QP1", "到货");
            Assert.True((bool)signed["IsOK"]);
            Assert.Equal("1", (string)Call("ExcuteByLabel", "BillSign_QuerySignStatus", "Q1", "QMO1", "Inv_MovOut")["Msg"]);
            // Box count 3, operator and remark come from this first save.
            Assert.Equal("3,QU1,到货", Row("SELECT BoxCount, Operator, Remark FROM SD_Inv_BillSign WHERE CompanyID = 'Q1' AND BillNo = 'QMO1'"));

            // A repeated sign-off answers OK and adds nothing
            Assert.True((bool)Call("ExcuteByLabel", "BillSign_Save", "Q1", "QMO1", "Inv_MovOut", "QSH1", "QST1", "5", "QU1", "QP1", "")["IsOK"]);
            // The repeat save sent a box count of 5 but added no row, so one record remains.
            Assert.Equal("1", Row("SELECT COUNT(*) FROM SD_Inv_BillSign WHERE CompanyID = 'Q1' AND BillNo = 'QMO1'"));

            // The code of a box finds the bills that went out in it (CompanyID, box or bill, StockID, Operator)
            Assert.Equal("0,QMO7,Inv_MovOut", string.Join(",", Call("ExcuteByLabel", "BillSign_MovOut", "Q1", "QBOX1", "QST4", "QU1")["MsgList"]));
        }

        /// <summary>
        /// The code "QA1" matches styles by the start of their code. The result's rows come only in
        /// CompressData.
        /// </summary>
        [Fact]
        public void GetTableByLabelQueriesTheStockOfAStyle()
        {
            JObject result = Call("GetTableByLabel", "QueryStockInv", "Q1", "QST1", "QA1", "Inv_Query");
            Assert.True((bool)result["IsOK"]);
            // The plain result carries list as JSON null. The rows travel compressed.
            Assert.Equal(JTokenType.Null, result["list"].Type);
            // QA100 by the start of its code, both sizes; QA120 also starts so but its price is disabled
            Assert.Equal("QM1,QS1,Q690001,QA100,衬衫,QC1,白,M,7,199.00;QM1,QS2,Q690002,QA100,衬衫,QC1,白,L,4,199.00",
                Rows(Unzip(result)["list"]));
        }

        /// <summary>
        /// list0 is the receipt's material lines and list1 is the size grid. The grid lists every
        /// size of the material, including a size the receipt does not ask for (quantity 0).
        /// </summary>
        [Fact]
        public void GetTablesByLabelReadsAReceiptWithItsSizeGrid()
        {
            JObject result = Call("GetTablesByLabel", "Pur_GetBillDetail", "Q1", "QPR1");
            Assert.True((bool)result["IsOK"]);
            JObject tables = Unzip(result);
            Assert.Equal("QM1,QA100,衬衫,6,1", Rows(tables["list0"]));
            // Every size of the material; ReqQty is what the receipt asks for
            Assert.Equal("QM1,1,QS1,Q690001,0,0,QA100,衬衫,M,M;QM1,1,QS2,Q690002,6,0,QA100,衬衫,L,L", Rows(tables["list1"]));
        }

        /// <summary>
        /// SubmitTableByLabel with the label's values and its table rows.
        /// </summary>
        private JObject Submit(string label, string[] list, params string[][] rows)
        {
            // The header list goes into "list" and the rows into "table" as arrays of strings. The
            // Call overload then fills in the rest of the envelope.
            JObject request = Request(data.SessionKey, label, list);
            request["table"] = JArray.FromObject(rows);
            return Call("SubmitTableByLabel", request);
        }

        /// <summary>
        /// One call signs a bill off box by box, and its box count is the number of boxes sent: two
        /// boxes give 2. A batch containing any box already signed is refused as a whole.
        /// </summary>
        [Fact]
        public void SubmitTableByLabelSignsOffEachBoxOnce()
        {
            // ShopID, StockID, Operator, PersonnelID, Remark; rows: CompanyID, BillNo, BillTypeID, BoxCode
            string[] list = { "QSH1", "QST1", "QU1", "QP1", "" };
            JObject signed = Submit("BillSign_SaveByBoxCode", list, new[] { "Q1", "QMO5", "Inv_MovOut", "B1" }, new[] { "Q1", "QMO5", "Inv_MovOut", "B2" });
            Assert.True((bool)signed["IsOK"]);
            Assert.Equal("签收成功!", (string)signed["Msg"]);
            Assert.Equal("2,QU1", Row("SELECT BoxCount, Operator FROM SD_Inv_BillSign WHERE CompanyID = 'Q1' AND BillNo = 'QMO5'"));

            // A box signed before refuses the whole batch
            JObject again = Submit("BillSign_SaveByBoxCode", list, new[] { "Q1", "QMO5", "Inv_MovOut", "B3" }, new[] { "Q1", "QMO5", "Inv_MovOut", "B2" });
            Assert.False((bool)again["IsOK"]);
            Assert.Equal("单号[QMO5]里的箱号[B2]已经签收过!", (string)again["Msg"]);
            // B3 was new and came first in the refused batch, yet it was not stored, so nothing of
            // that batch is kept.
            Assert.Null(Row("SELECT BoxCode FROM SD_Inv_BillSignDetail WHERE BoxCode = 'B3'"));
        }

        [Fact]
        public void SubmitTablesByLabelAnswersItsLabel()
        {
            // Label "aaa" with an empty list still answers OK with an empty Msg.
            JObject result = Call("SubmitTablesByLabel", "aaa");
            Assert.True((bool)result["IsOK"]);
            Assert.Equal("", (string)result["Msg"]);
        }

        /// <summary>
        /// Each refused login returns its own message, and no session row is stored for its API
        /// key.
        /// </summary>
        [Theory]
        [InlineData("User_UserLoginNoCompanyID", "qshop", "bad", "", "密码错误")]
        [InlineData("User_UserLoginNoCompanyID", "qoff", "q123", "", "本用户已停止使用")]
        [InlineData("User_UserLoginNoCompanyID", "nobody", "q123", "", "用户名不存在")]
        [InlineData("User_UserLoginNoCompanyID", "", "q123", "", "用户名和密码不能为空")]
        [InlineData("User_UserLoginWithCompanyID", "qshop", "bad", "Q1", "只允许当前公司的用户登录!")]
        [InlineData("User_UserLoginWithCompanyID", "qshop", "q123", "Q2", "只允许当前公司的用户登录!")]
        [InlineData("User_UserLogin", "qshop", "q123", "Q1", "GetByLabelNotLoginedIn:标签不存在:User_UserLogin")]
        public void LoginIsRefusedWithoutASession(string label, string user, string password, string company, string message)
        {
            // The API key is built from the case's inputs so every case has its own key. For
            // example, "QK-User_UserLoginNoCompanyIDqshopbad" is the key for the first case, and
            // the SDI_Session check sees only that case.
            string apiKey = "QK-" + label + user + password + company;
            JObject result = Login(label, user, password, company, apiKey, "IMEI-Q", "127.0.0.1", "QUAVABEX", "2.0");
            Assert.False((bool)result["IsOK"]);
            // A wrong password with a company, and a right password for another company, both get
            // the company message, not the password message.
            Assert.Equal(message, (string)result["Msg"]);
            Assert.Null(Row("SELECT SessionKey FROM SDI_Session WHERE APIKey = '" + apiKey + "'"));
        }

        [Fact]
        public void LoginWithoutADeviceIsRefused()
        {
            // The device slot (the sixth argument) is empty. The login is refused with the
            // authorization failure message.
            JObject result = Login("User_UserLoginNoCompanyID", "qshop", "q123", "", "QK-D", "", "127.0.0.1", "QUAVABEX", "2.0");
            Assert.False((bool)result["IsOK"]);
            Assert.Equal("授权验证失败:", (string)result["Msg"]);
        }

        /// <summary>
        /// A new login under the same API key ends the previous session. InvalidateSessionKey ends
        /// the current one, and later calls get ErrCode "5010".
        /// </summary>
        [Fact]
        public void SessionEndsAtANewLoginOfTheDeviceAndAtLogout()
        {
            // Every invocation is a fresh login with API key QK-S and the same device.
            Func<string> login = () => (string)Login("User_UserLoginWithCompanyID", "qshop", "q123", "Q1", "QK-S", "IMEI-Q", "127.0.0.1", "QUAVABEX", "2.0")["MsgList"].Last;
            Func<string, JObject> query = key =>
            {
                JObject request = Request(key, "QueryStockInv", "Q1", "QST1", "Q690001", "Inv_Query");
                request["APIKey"] = "QK-S";
                return Post("GetTableByLabel", request);
            };
            // The order matters: the second login is what makes the first key expire.
            string first = login();
            string second = login();
            Assert.Equal("当前注册码已经重新登录,回话过期!", (string)query(first)["Msg"]);
            Assert.True((bool)query(second)["IsOK"]);

            // Logout is the label InvalidateSessionKey with an empty list, sent under the
            // session's own API key.
            JObject logout = Request(second, "InvalidateSessionKey");
            logout["APIKey"] = "QK-S";
            Assert.True((bool)Post("ExcuteByLabel", logout)["IsOK"]);
            JObject refused = query(second);
            Assert.False((bool)refused["IsOK"]);
            Assert.Equal("5010", (string)refused["ErrCode"]);
            Assert.Equal("会话已过期,请重新登录!", (string)refused["Msg"]);
        }

        /// <summary>
        /// An unknown label is refused by every label operation. The message has the form
        /// "&lt;operation&gt;:标签不存在:&lt;label&gt;", for example "ExcuteByLabel:标签不存在:NoSuchLabel".
        /// </summary>
        [Theory]
        [InlineData("ExcuteByLabel")]
        [InlineData("GetTableByLabel")]
        [InlineData("GetTablesByLabel")]
        [InlineData("SubmitTableByLabel")]
        [InlineData("SubmitTablesByLabel")]
        public void UnknownLabelIsRefusedByEachOperation(string operation)
        {
            JObject result = Call(operation, "NoSuchLabel");
            Assert.False((bool)result["IsOK"]);
            Assert.Equal(operation + ":标签不存在:NoSuchLabel", (string)result["Msg"]);
        }

        [Fact]
        public void OnlyBillsSentOutAndNotSignedWaitForSignOff()
        {
            // The arguments are company, stock and the from and to bounds. The bill number is the
            // first column.
            JObject result = Call("GetTableByLabel", "BillSign_QueryBill4Sign", "Q1", "QST1", "2024-05-01", "2024-06-01");
            string[] bills = Unzip(result)["list"].Skip(1).Select(row => (string)row[0]).ToArray();
            Assert.Contains("QMO2", bills);
            Assert.DoesNotContain("QMO3", bills);   // not sent out yet
            Assert.DoesNotContain("QMO4", bills);   // signed already
            // Stock QST9 has no bill waiting in the range, so no data rows come back.
            Assert.Empty(Unzip(Call("GetTableByLabel", "BillSign_QueryBill4Sign", "Q1", "QST9", "2024-05-01", "2024-06-01"))["list"].Skip(1));
        }

        /// <summary>
        /// The barcode, query type and stock decide the outcome. A known barcode with no stock
        /// gives OK and a header-only list. Printe_Query gives a print row. A missing stock or an
        /// unknown type is refused with a list of null.
        /// </summary>
        [Theory]
        [InlineData("Q690003", "Inv_Query", "QST1", true, "", "")]
        [InlineData("Q690002", "Printe_Query", "QST1", true, "", "QM1,QS2,Q690002,QA100,衬衫,L,白,199.00")]
        [InlineData("Q690002", "Inv_Query", "", false, "必填参数不能为空", null)]
        [InlineData("Q690002", "Other", "QST1", false, "未知类型null", null)]
        public void StockQueryRules(string barcode, string type, string stock, bool ok, string message, string rows)
        {
            JObject result = Call("GetTableByLabel", "QueryStockInv", "Q1", stock, barcode, type);
            Assert.Equal(ok, (bool)result["IsOK"]);
            Assert.Equal(message, (string)result["Msg"]);
            JToken list = Unzip(result)["list"];
            // A null list maps to null, so the refused cases compare with null. A header-only list
            // maps to "".
            Assert.Equal(rows, list.Type == JTokenType.Null ? null : Rows(list));
        }

        /// <summary>
        /// Reads a check bill's lines and size grid and refuses an unknown bill. It also checks
        /// which regions are already counted and which barcodes fall under the check plan.
        /// </summary>
        [Fact]
        public void CheckBillDetailAndRegions()
        {
            JObject tables = Unzip(Call("GetTablesByLabel", "FirstCheckBillDetail", "Q1", "QCK1"));
            Assert.Equal("1,QM1,QA100,衬衫,5", Rows(tables["list0"]));
            Assert.Equal("QM1,1,QS1,Q690001,2,3,QA100,衬衫,M,M;QM1,1,QS2,Q690002,1,2,QA100,衬衫,L,L", Rows(tables["list1"]));
            JObject none = Call("GetTablesByLabel", "FirstCheckBillDetail", "Q1", "QCK9");
            Assert.False((bool)none["IsOK"]);
            Assert.Equal("没有查询到单据明细!", (string)none["Msg"]);

            // A region already counted answers its ID, a new one nothing
            Assert.Equal("R1", (string)Call("ExcuteByLabel", "Check_CheckRegionID", "Q1", "QCK1", "R1", "1")["Msg"]);
            // The same region in round "2" has no rows, and Msg is null.
            Assert.Null((string)Call("ExcuteByLabel", "Check_CheckRegionID", "Q1", "QCK1", "R1", "2")["Msg"]);
            // An empty region ID is refused with the required-parameter message.
            Assert.Equal("必填参数不能为空!", (string)Call("ExcuteByLabel", "Check_CheckRegionID", "Q1", "QCK1", "", "1")["Msg"]);

            // A barcode belongs to the check when its material meets the check plan's condition (brand QCD1)
            Assert.Equal("QM1,QS1,Q690001", string.Join(",", Unzip(Call("GetTableByLabel", "Check_CheckMatInCheckBill", "Q1", "QCK1", "Q690001"))["list"][1].Take(3)));
            // Q690003 does not meet the check plan's condition, so no data rows come back.
            Assert.Empty(Unzip(Call("GetTableByLabel", "Check_CheckMatInCheckBill", "Q1", "QCK1", "Q690003"))["list"].Skip(1));
        }

        /// <summary>
        /// Before a count is sent, its regions are checked. A region with data asks for
        /// confirmation (IsAsk). A frozen region, or a round other than 1 on this bill, refuses the
        /// call.
        /// </summary>
        [Theory]
        [InlineData("1", "R1,R3", true, true, "分区[ R1 ]已存在数据, 继续提交将覆盖, 确认提交吗!")]
        [InlineData("1", "R3", true, false, "")]
        [InlineData("1", "R3,R2", false, false, "分区[ R2 ]已冻结, 不能修改!")]
        [InlineData("3", "R3", false, false, "盘点单不是[未送审]状态,不能修改盘点结果!")]
        public void RegionsAreCheckedBeforeTheirCountIsSent(string firstOrSecond, string regions, bool ok, bool ask, string message)
        {
            // The list is company, bill and round. The regions go in a separate "listDetail"
            // array, which the Call overload keeps because it adds only missing envelope
            // properties.
            JObject request = Request(data.SessionKey, "Check_SubmitCheckRegionDetailCheck", "Q1", "QCK1", firstOrSecond);
            // "R1,R3" becomes ["R1","R3"]. R1 alone already has data, which is enough to raise the
            // question.
            request["listDetail"] = new JArray(regions.Split(','));
            JObject result = Call("ExcuteByLabel", request);
            Assert.Equal(ok, (bool)result["IsOK"]);
            Assert.Equal(ask, (bool)result["IsAsk"]);
            Assert.Equal(message, (string)result["Msg"]);
        }

        [Theory]
        [InlineData("QCK2", "R1", "盘点单不是[已生效]状态,不能进行提交!")]
        [InlineData("QCK1", "R2", "分区[R2]存在冻结的货品资料,不能修改盘点结果!")]
        [InlineData("QCK1", "R1", " 以下条码不存在:\r\n[X1]")]
        public void RegionCountIsRefusedForABillNotInEffectOrAFrozenRegion(string bill, string region, string message)
        {
            // Rows: header, then barcode, sequence, quantity; the last case counts a barcode that does not exist.
            string barcode = message.Contains("X1") ? "X1" : "Q690001";
            JObject request = Request(data.SessionKey, "Check_SubmitCheckRegionDetail", "Q1", bill, region, "1", "QU1");
            request["table"] = JArray.FromObject(new[] { new[] { "BarCode", "Sequence", "Qty" }, new[] { barcode, "1", "3" } });
            JObject result = Call("SubmitTableByLabel", request);
            Assert.False((bool)result["IsOK"]);
            Assert.Equal(message, (string)result["Msg"]);
            // R1's stored row stays at Q690001 with quantity 2 after each refusal, so a refused
            // count writes nothing to it.
            Assert.Equal("Q690001,2", Row("SELECT BarCode, Qty FROM SD_Inv_CheckFirstRegionSize WHERE CompanyID = 'Q1' AND BillNo = 'QCK1' AND RegionID = 'R1'"));
        }

        /// <summary>
        /// Submitting a region's count writes its rows in place of what the region held.
        /// </summary>
        [Fact]
        public void RegionCountReplacesTheRowsOfTheRegion()
        {
            JObject request = Request(data.SessionKey, "Check_SubmitCheckRegionDetail", "Q1", "QCK1", "R5", "1", "QU1");
            request["table"] = JArray.FromObject(new[] { new[] { "BarCode", "Sequence", "Qty" }, new[] { "Q690001", "1", "3" }, new[] { "Q690002", "2", "1" } });
            Assert.True((bool)Call("SubmitTableByLabel", request)["IsOK"]);
            // Two rows with quantities 3 and 1 give COUNT 2, SUM 4 and operator QU1.
            Assert.Equal("2,4,QU1", Row("SELECT COUNT(*), SUM(Qty), MAX(Operator) FROM SD_Inv_CheckFirstRegionSize WHERE CompanyID = 'Q1' AND BillNo = 'QCK1' AND RegionID = 'R5'"));
        }

        /// <summary>
        /// MsgList[0] carries the total row count while list holds one page. For example,
        /// Base_MatSize with page 2 and size 3 over 4 rows gives total "4" and one row, QM3.
        /// </summary>
        [Theory]
        [InlineData("Base_MatSize", "2", "3", "", "4", 1, "QM3")]
        [InlineData("Base_MatInfo", "1", "10", "", "2", 1, "QM1;QM3")]
        [InlineData("Base_BillSign", "1", "10", "CompanyID = 'Q1' AND BillNo = 'QMO4'", "1", 3, "QMO4")]
        [InlineData("Base_BillCheckMaster", "1", "1", "CompanyID = 'Q1'", "2", 2, "QCK1")]
        [InlineData("Base_BillCheckCondition", "1", "10", "CompanyID = 'Q1' AND BillNo = 'QCK1'", "1", 2, "Q690001;Q690002")]
        [InlineData("Base_BillSize", "1", "10", "CompanyID = 'Q1' AND BillNo = 'QMO7'", "1", 6, "Q690005")]
        [InlineData("Base_StockInfo", "1", "10", "CompanyID = 'Q2'", "1", 3, "ST1")]
        [InlineData("Base_CardInfo", "1", "10", "CardCode LIKE 'QCD%'", "1", 3, "青禾")]
        [InlineData("Base_BillMaster", "1", "10", "InStockID = 'QST4'", "2", 0, "")]
        public void BaseDataComesPageByPageWithItsTotal(string label, string page, string size, string filter, string total, int column, string values)
        {
            // Base_MatSize/MatInfo: page, size, company, stocks, modified from/to; the others: page, size, WHERE text
            JObject result = label.StartsWith("Base_Mat")
                ? Call("GetTableByLabel", label, page, size, "Q1", "QST9;QST1", "", "")
                : Call("GetTableByLabel", label, page, size, filter);
            // The Base_Mat labels are given page, size, company Q1 and the stocks as one
            // semicolon-separated text, "QST9;QST1". The filter column of the case is not sent for
            // them.
            Assert.True((bool)result["IsOK"]);
            Assert.Equal(total, (string)result["MsgList"][0]);
            JToken rows = Unzip(result)["list"];
            // A list of null maps to "". That is how Base_BillMaster can report a total of "2"
            // with no values to compare.
            Assert.Equal(values, rows.Type == JTokenType.Null ? "" : string.Join(";", rows.Skip(1).Select(row => (string)row[column])));
        }

        [Fact]
        public void BillsComingToAStockWithTheirSizes()
        {
            // Here Base_BillMaster goes through GetTablesByLabel with a different list (page,
            // size, company, stock and bounds) and returns four tables.
            JObject tables = Unzip(Call("GetTablesByLabel", "Base_BillMaster", "1", "10", "Q1", "QST5", "2024-04-01", ""));
            Assert.Equal("QMO6", (string)tables["list0"][1][2]);
            // Skip(1) drops the row's first value, and the index filter then drops what was its
            // third. Only the bill, material, size, barcode and quantity are compared.
            Assert.Equal("QMO6,QM3,QS1,Q690004,3", string.Join(",", tables["list1"][1].Skip(1).Where((v, i) => i != 1).Select(v => (string)v)));
            Assert.Equal("1", (string)tables["list2"][1][0]);
            Assert.Equal("QB300", (string)tables["list3"][1][4]);
        }

        /// <summary>
        /// Receiving transfer-out bill QMO6 turns it into an Inv_MovIn bill with status 4 and InQty
        /// 3. It raises stock QST5 by the received 3, and a second receipt is refused.
        /// </summary>
        [Fact]
        public void ReceivingATransferOutBillPutsItInStockOnce()
        {
            string[] list = { "Q1", "QMO6", "Inv_MovOut", "QU1" };
            JObject result = Submit("CreateInBill", list, new[] { "QM3", "QS1", "3" });
            Assert.True((bool)result["IsOK"]);
            // On success, Msg carries the source bill number itself.
            Assert.Equal("QMO6", (string)result["Msg"]);
            Assert.Equal("Inv_MovIn,4,3", Row("SELECT BillTypeID, InBillStatus, InQty FROM SD_Inv_MoveMaster WHERE CompanyID = 'Q1' AND BillNo = 'QMO6'"));
            Assert.Equal("3", Row("SELECT ActualQty FROM SD_Inv_MaterialDetailSize WHERE CompanyID = 'Q1' AND StockID = 'QST5' AND MaterialID = 'QM3' AND SizeID = 'QS1'"));
            Assert.Equal("生成失败: 已经产生下游单据!", (string)Submit("CreateInBill", list, new[] { "QM3", "QS1", "3" })["Msg"]);
        }

        /// <summary>
        /// A purchase receipt that is due can be received once. This makes an Inv_TransIn bill,
        /// adds its quantity to the receipt's stock and drops the receipt from the due list.
        /// </summary>
        [Fact]
        public void ReceivingAPurchaseReceiptMakesAnInBillOnce()
        {
            Assert.Equal("QV2,青禾制衣厂;QV4,青禾快递", Cells(Unzip(Call("GetTableByLabel", "Receipt_GetVendorList", "Q1"))["list"], "VendCustID", "VendCustName"));
            // Receipts due in: CompanyID, BillNo, VendCustID, StockID, from, to, BusinessStatus (0 not yet in stock)
            string[] due = { "Q1", "QPR", "QV2", "", "2024-05-01", "2024-05-31", "0" };
            // The receipts listed are those not yet in stock ("0") for vendor QV2 in the range.
            Assert.Equal("QPR2,二号仓,制衣厂", Cells(Unzip(Call("GetTableByLabel", "Receipt_GetReceiptBill", due))["list"], "BillNo", "StockName", "VendcustName"));

            string[] list = { "Q1", "QPR2", "Pur_Receipt", "QU1" };
            JObject result = Submit("CreateInBill", list, new[] { "QM3", "QS2", "2" });
            Assert.True((bool)result["IsOK"]);
            // Here Msg is the new in bill's number, and it is used to find the bill's row. The
            // stock is QST2, taken from the receipt, not from the request.
            Assert.Equal("Inv_TransIn,QST2,QPR2,2", Row("SELECT BillTypeID, StockID, SourceBillNo, Qty FROM SD_Inv_TransMaster WHERE BillNo = '" + result["Msg"] + "'"));
            Assert.Equal("2", Row("SELECT ActualQty FROM SD_Inv_MaterialDetailSize WHERE CompanyID = 'Q1' AND StockID = 'QST2' AND SizeID = 'QS2'"));
            // After the in bill, the receipt no longer appears among those due.
            Assert.Empty(Unzip(Call("GetTableByLabel", "Receipt_GetReceiptBill", due))["list"].Skip(1));
            Assert.Equal("生成失败: 已经产生下游单据!", (string)Submit("CreateInBill", list, new[] { "QM3", "QS2", "2" })["Msg"]);
        }

        [Fact]
        public void PurchaseReturnsDueToGoOutAreListedWithTheirLines()
        {
            // CompanyID, BillNo, VendCustID, StockID, from, to, "0" = no out bill made from it yet
            JToken due = Unzip(Call("GetTableByLabel", "TranMaster_GetBillMaster", "Q1", "", "QV2", "", "2024-05-01", "2024-05-31", "0"))["list"];
            // Only returns with no out bill yet ("0") are listed. Cells picks the columns by name.
            Assert.Equal("QRJ1,总仓,制衣厂,1", Cells(due, "BillNo", "StockName", "VendcustName", "Qty"));
            JObject tables = Unzip(Call("GetTablesByLabel", "TranMaster_GetBillDetail", "Q1", "QRJ1"));
            Assert.Equal("QM3,QB300,外套,1,1", Rows(tables["list0"]));
            Assert.Equal("QM3,1,QS1,Q690004,0,0,QB300,外套,M,M;QM3,1,QS2,Q690005,1,0,QB300,外套,L,L", Rows(tables["list1"]));
        }

        /// <summary>
        /// Shipping a bill that is in effect makes an Inv_TransOut bill, takes its lines from stock
        /// and refuses a second try. A source bill not in effect, or a zero quantity, is refused.
        /// </summary>
        [Theory]
        [InlineData("QSS1", "QS2", "1", true, "TO")]
        [InlineData("QSS2", "QS2", "1", false, "生成失败: 来源单据未生效!")]
        [InlineData("QSS1", "QS1", "0", false, "没有出库数量!")]
        public void ShippingABillTakesItsLinesFromStock(string bill, string size, string qty, bool ok, string message)
        {
            // CompanyID, SourceBillNo, SourceBillTypeID, Operator, ManualBillNo; rows: MaterialID, SizeID, quantity
            Func<JObject> submit = () => Submit("CreateOutBill", new[] { "Q1", bill, "Sal_Ship", "QU1", "M9" }, new[] { "QM3", size, qty });
            // A Func is used so the successful case can resend the identical submission.
            JObject result = submit();
            Assert.Equal(ok, (bool)result["IsOK"]);
            // StartsWith because a success answers with the new bill number, checked only by its
            // start, "TO".
            Assert.StartsWith(message, (string)result["Msg"]);
            if (ok)
            {
                Assert.Equal("Inv_TransOut,QSS1,1,M9", Row("SELECT BillTypeID, SourceBillNo, Qty, ManualBillNo FROM SD_Inv_TransMaster WHERE BillNo = '" + result["Msg"] + "'"));
                // The shipped 1 leaves 2 of size QS2 in stock QST6.
                Assert.Equal("2", Row("SELECT ActualQty FROM SD_Inv_MaterialDetailSize WHERE CompanyID = 'Q1' AND StockID = 'QST6' AND SizeID = 'QS2'"));
                // Shipped: out of the bills due to ship, and refused a second time
                Assert.Empty(Unzip(Call("GetTableByLabel", "SalShip_GetBillMaster", "Q1", "2024-05-01", "2024-05-31", "QSS1", "", "", "QST6", "0"))["list"].Skip(1));
                Assert.Equal("生成失败: 已经产生下游单据!", (string)submit()["Msg"]);
            }
        }

        /// <summary>
        /// Q1's shop order becomes an audited Inv_MovOut bill, and resending with the same APPID
        /// returns the same bill number. Q2 instead creates an Inv_MovReq request with status 0.
        /// </summary>
        [Fact]
        public void AShopOrderBecomesAnAuditedTransferOnceOrARequestWhereRequestsAreUsed()
        {
            // CompanyID, APPID, ManualBillNo, UserID, OutStockID, InStockID; rows: barcode, quantity. Q1 audits (HA078).
            string[] list = { "Q1", "app1", "M5", "QU1", "QST9", "QST7" };
            JObject result = Submit("CreateMoveOutBill", list, new[] { "Q690005", "2" });
            Assert.True((bool)result["IsOK"]);
            string bill = (string)result["Msg"];
            Assert.Equal("Inv_MovOut,4,2,M5", Row("SELECT BillTypeID, OutBillStatus, OutQty, ManualBillNo FROM SD_Inv_MoveMaster WHERE CompanyID = 'Q1' AND BillNo = '" + bill + "'"));
            // The repeat sends the same list, including APPID app1, and gets back the first bill's
            // number rather than a new bill.
            Assert.Equal(bill, (string)Submit("CreateMoveOutBill", list, new[] { "Q690005", "2" })["Msg"]);
            // An unknown barcode refuses the order with a message naming it.
            Assert.Equal("条码[X1]不存在!", (string)Submit("CreateMoveOutBill", new[] { "Q1", "app9", "", "QU1", "QST9", "QST7" }, new[] { "X1", "1" })["Msg"]);

            // Q2 makes a move request (H0001)
            string request = (string)Submit("CreateMoveOutBill", new[] { "Q2", "app2", "M6", "QU1", "Q2ST", "QST1" }, new[] { "Q690004", "2" })["Msg"];
            Assert.Equal("Inv_MovReq,0,2", Row("SELECT BillTypeID, BillStatus, Qty FROM SD_Inv_MoveReqMaster WHERE CompanyID = 'Q2' AND BillNo = '" + request + "'"));
        }

        /// <summary>
        /// One call sends and receives a move request. It makes an Inv_MovIn bill audited on both
        /// sides, adds the stock, marks the request with status 6 and its OutQty, and drops it from
        /// the due list.
        /// </summary>
        [Fact]
        public void AMoveRequestIsSentAndReceivedInOneGo()
        {
            // Requests due: CompanyID, from, to, BillNo, BillStatus, InStockID, OutStockID, BusinessStatus, CreateType 2 (effective ones)
            string[] due = { "Q1", "2024-05-01", "2024-05-31", "QMR1", "", "QST8", "QST9", "0", "2" };
            // The last value "2" limits the list to effective requests, per the filter comment
            // above.
            Assert.Equal("QMR1,八号店仓,总仓,配送", Cells(Unzip(Call("GetTableByLabel", "MoveReq_GetMoveReqBill", due))["list"], "BillNo", "InStockName", "OutStockName", "MoveModeName"));
            // CompanyID, SourceBillNo, SourceBillTypeID, operator, IsAudit, "0" = audit out and in
            JObject result = Submit("CreateOutInBill4LJ", new[] { "Q1", "QMR1", "Inv_MovReq", "QU1", "1", "0" }, new[] { "QM3", "QS1", "2" });
            Assert.True((bool)result["IsOK"]);
            Assert.Equal("Inv_MovIn,4,4,QMR1", Row("SELECT BillTypeID, OutBillStatus, InBillStatus, SourceBillNo FROM SD_Inv_MoveMaster WHERE CompanyID = 'Q1' AND BillNo = '" + result["Msg"] + "'"));
            Assert.Equal("2", Row("SELECT ActualQty FROM SD_Inv_MaterialDetailSize WHERE CompanyID = 'Q1' AND StockID = 'QST8' AND SizeID = 'QS1'"));
            // Joins the request's header to its QS1 size line. BillStatus 6 and OutQty 2 match the
            // quantity just sent.
            Assert.Equal("6,2", Row("SELECT m.BillStatus, s.OutQty FROM SD_Inv_MoveReqMaster m INNER JOIN SD_Inv_MoveReqSize s ON s.CompanyID = m.CompanyID AND s.BillNo = m.BillNo AND s.SizeID = 'QS1' WHERE m.CompanyID = 'Q1' AND m.BillNo = 'QMR1'"));
            Assert.Empty(Unzip(Call("GetTableByLabel", "MoveReq_GetMoveReqBill", due))["list"].Skip(1));
        }

        [Fact]
        public void ShippingARequestIsRefusedWhenTheStockIsShort()
        {
            // Q2 checks the stock before shipping (H0002, H0031 0): one M in stock, five asked
            JObject result = Submit("CreateBillNo", new[] { "Q2", "QMR9", "Inv_MovReq", "QU1" }, new[] { "Q690004", "5" });
            Assert.False((bool)result["IsOK"]);
            // The shortage message lists each short material and size on its own line ending in
            // "\r\n".
            Assert.Equal("以下货品库存不足:\r\n货品ID[QM3]尺码[M]\r\n", (string)result["Msg"]);
            // After the refusal, no Sys_CalcProjectData rows exist for Q2.
            Assert.Equal("0", Row("SELECT COUNT(*) FROM Sys_CalcProjectData WHERE CompanyID = 'Q2'"));
        }

        /// <summary>
        /// A spot sale answers OK even when refused, with the reason in Msg. A successful sale's
        /// bill number starts with "SS" and is returned again for a resubmission with the same
        /// AppNo.
        /// </summary>
        [Theory]
        [InlineData("Q690004", "app7", "SS")]
        [InlineData("Q690005", "app8", "条码[Q690005]库存不足!")]
        [InlineData("X1", "app9", "条码[X1]不存在!")]
        public void SpotSalesShipFromTheStockOncePerSubmission(string barcode, string app, string message)
        {
            // CompanyID, PersonnelID, VendCustID, StockID, ManualBillNo, Operator, AppNo; rows after the header: barcode, quantity
            string[] list = { "Q1", "QP1", "QV1", "QST3", "M7", "QU1", app };
            // The table's first row is the header "BarCode","Qty", and one data row follows.
            JObject result = Submit("SumitSpotsData", list, new[] { "BarCode", "Qty" }, new[] { barcode, "1" });
            Assert.True((bool)result["IsOK"]);
            Assert.StartsWith(message, (string)result["Msg"]);
            // Only the success case expects "SS". The others carry error text.
            if (message == "SS")
            {
                // Same list and same AppNo give the same Msg, that is, the same bill.
                Assert.Equal(result["Msg"], Submit("SumitSpotsData", list, new[] { "BarCode", "Qty" }, new[] { barcode, "1" })["Msg"]);
                // Stock QST3 size QS1 shows one unit taken, although two submissions were made.
                Assert.Equal("1", Row("SELECT ActualQty FROM SD_Inv_MaterialDetailSize WHERE CompanyID = 'Q1' AND StockID = 'QST3' AND SizeID = 'QS1'"));
                // The shipment is stored as Sal_Ship with status 4, quantity 1 and retail price
                // 399.00.
                Assert.Equal("Sal_Ship,4,1,1,399.00", Row("SELECT m.BillTypeID, m.BillStatus, m.BusinessStatus, m.Qty, d.RetailPrice FROM SD_Sal_ShipMaster m INNER JOIN SD_Sal_ShipDetail d ON d.CompanyID = m.CompanyID AND d.BillNo = m.BillNo WHERE m.BillNo = '" + result["Msg"] + "'"));
            }
        }

        [Fact]
        public void TheCashierSellsAtTheShopAndFindsTheTicket()
        {
            // Lists the user's shops. The shop ID is the first column.
            Assert.Equal("QSH1", (string)Unzip(Call("GetTableByLabel", "GetShopList", "Q1", "QU1"))["list"][1][0]);
            // The seventh column of the shop's parameters.
            Assert.Equal("CP1", (string)Unzip(Call("GetTableByLabel", "GetSysShopParam", "Q1", "QU1", "QSH1"))["list"][1][6]);
            // The shifts of the shop's class project, read in a transaction while the parameters are read on another connection.
            Assert.Equal("C1,早班", string.Join(",", Unzip(Call("GetTableByLabel", "GetClassList", "Q1", "QU1", "QSH1"))["list"][1].Skip(2)));
            // Label "aa" looks up a barcode for the shop. The first eight columns give barcode,
            // size, color, material and style.
            Assert.Equal("Q690004,QS1,M,M,白,QM3,QB300,外套", string.Join(",", Unzip(Call("GetTableByLabel", "aa", "Q1", "Q690004", "1", "", "", "QSH1"))["list"][1].Take(8)));
            // First and fourth columns of the member row.
            Assert.Equal("1,张三", string.Join(",", Unzip(Call("GetTableByLabel", "GetVIPInfo", "Q1", "QSH1", "VIP001"))["list"][1].Where((v, i) => i == 0 || i == 3)));
            // An unknown member code answers with a row whose first value is "-1".
            Assert.Equal("-1", (string)Unzip(Call("GetTableByLabel", "GetVIPInfo", "Q1", "QSH1", "VIP009"))["list"][1][0]);
            // The company's cashiers, the shop's assistants and counters (with today's date), a cashier's duty in a shift, voucher pay styles
            Assert.Equal("QP1,王店长", Cells(Unzip(Call("GetTableByLabel", "GetCashierList", "Q1"))["list"], "PersonnelID", "PersonnelName"));
            Assert.Equal("QP1", Cells(Unzip(Call("GetTableByLabel", "GetAssistantList", "Q1", "QSH1"))["list"], "PersonnelID"));
            JObject counter = Call("GetTableByLabel", "GetCheckoutCounter", "Q1", "QSH1");
            Assert.Equal("QCC1,一号店,青禾广场,王店长,早班", Cells(Unzip(counter)["list"], "CheckCounterID", "ShopName", "SportCityName", "CurCasherName", "CurClassName"));
            // MsgList[0] is the current date as yyMMdd.
            Assert.Equal(DateTime.Now.ToString("yyMMdd"), (string)counter["MsgList"][0]);
            Assert.Equal("QCC1,一号收银台", Rows(Unzip(Call("GetTableByLabel", "GetCheckCounter", "Q1", "QSH1"))["list"]));
            Assert.Equal("D1", Cells(Unzip(Call("GetTableByLabel", "GetOnDutyNo", "Q1", "QSH1", "C1", "QU1"))["list"], "OnDutyNo"));
            Assert.Equal("QRT1,购物券", Cells(Unzip(Call("GetTableByLabel", "GetPayStyleList", "Q1", "2"))["list"], "ReceiptTypeID", "ReceiptTypeName"));

            string bill = (string)Call("GetTableByLabel", "GetBillNo", "Q1", "QU1")["Msg"];
            // The number is "MP", the date as yyMMdd, the login name and a 4-digit sequence. For
            // example, the first of the day ends in "qshop0001".
            Assert.Equal("MP" + DateTime.Now.ToString("yyMMdd") + "qshop0001", bill);
            // company, bill, shop, cashier, personnel, amount, ticket, duty, remark, pay method, VIP, user, VIP code, receipt type;
            // rows: quantity, discount, barcode, price, settled price
            string[] master = { "Q1", bill, "QSH1", "QU1", "QP1", "399", "T1", "D1", "", "CASH", "VIP001", "QU1", "VIP001", "1" };
            // A sale with a barcode that is no product is refused whole.
            Assert.Equal("条码[X1]不存在!", (string)Submit("Cashier", master, new[] { "1", "1", "Q690004", "399", "399" }, new[] { "1", "1", "X1", "10", "10" })["Msg"]);
            // The same master without the unknown barcode line is accepted.
            JObject sold = Submit("Cashier", master, new[] { "1", "1", "Q690004", "399", "399" });
            Assert.True((bool)sold["IsOK"]);
            // MsgList without its third and seventh entries, which are not compared: bill, ticket,
            // shop name, user name and "1".
            Assert.Equal(new[] { bill, "T1", "一号店", "店长", "1" }, sold["MsgList"].Where((v, i) => i != 2 && i != 6).Select(v => (string)v));
            // The sale of one leaves 4 of QM3 in the shop's stock QST1.
            Assert.Equal("4", Row("SELECT ActualQty FROM SD_Inv_MaterialDetailSize WHERE CompanyID = 'Q1' AND StockID = 'QST1' AND MaterialID = 'QM3'"));

            // The ticket is found by ticket number T1. list0 is its header and list1 its lines.
            JObject tickets = Unzip(Call("GetTablesByLabel", "GetSmallTicket", "Q1", "T1", "", ""));
            Assert.Equal(bill, (string)tickets["list0"][1][0]);
            Assert.Equal("Q690004", (string)tickets["list1"][1][2]);
            // After one number was taken and used by the sale, the next one ends in 0002.
            Assert.Equal("MP" + DateTime.Now.ToString("yyMMdd") + "qshop0002", (string)Call("GetTableByLabel", "GetBillNo", "Q1", "QU1")["Msg"]);
        }

        /// <summary>
        /// Each net order label is checked only by the first value of its first data row, with the
        /// label's list passed through.
        /// </summary>
        [Theory]
        [InlineData("GrabOrder", "HKO1", "2024-05-01", "2024-05-31", "HK", "", "")]
        [InlineData("GetSurBill", "HKO1", "2024-05-01", "2024-05-31", "HK", "", "", "HKST")]
        [InlineData("GrabOrder", "HKO1", "2024-05-10", "2024-05-10", "HK", "QV1", "")]
        [InlineData("GetBillMsg", "HKO1", "HK", "2024-05-01", "2024-05-31")]
        [InlineData("GetBillMsg", "", "Q1", "2024-05-01", "2024-05-31")]
        [InlineData("GetPostCompany", "QV4", "Q1", "", "")]
        public void NetOrdersReadyToShipAreListed(string label, string first, params string[] list)
        {
            JObject result = Call("GetTableByLabel", label, list);
            Assert.True((bool)result["IsOK"]);
            // A header-only list gives "", and splitting it yields [""]. An empty expected value
            // therefore also matches no rows.
            Assert.Equal(first, Rows(Unzip(result)["list"]).Split(',')[0]);
        }

        /// <summary>
        /// A transfer bill found by a box code is audited out once, and a repeat audit answers that
        /// it is already audited. MovOutInAuditBill audits both sides at once, updates its request
        /// and adds stock to the receiving side.
        /// </summary>
        [Fact]
        public void TransferBillsAreAuditedOutThenIn()
        {
            // By the code of a box it went out in: CompanyID, from, to, bill or box, BillStatus, InStockID, OutStockID, BusinessStatus, CreateType
            JToken bills = Unzip(Call("GetTableByLabel", "MoveOut_GetBillList", "Q1", "2024-04-01", "2024-04-30", "QBOX1", "", "QST4", "", "0", ""))["list"];
            Assert.Equal("QMO7,四号店仓,总仓,配送", Cells(bills, "BillNo", "InStock", "StockName", "MoveModeName"));
            Assert.True((bool)Call("ExcuteByLabel", "AuditBill", "Q1", "QMO7", "Inv_MovOut", "QU1")["IsOK"]);
            // The out side becomes status 4, with the auditing user as OutChecker.
            Assert.Equal("4,QU1", Row("SELECT OutBillStatus, OutChecker FROM SD_Inv_MoveMaster WHERE CompanyID = 'Q1' AND BillNo = 'QMO7'"));
            Assert.StartsWith("调拨单[QMO7]已审核!", (string)Call("ExcuteByLabel", "AuditBill", "Q1", "QMO7", "Inv_MovOut", "QU1")["Msg"]);

            JObject both = Call("ExcuteByLabel", "MovOutInAuditBill", "Q1", "QMO8", "Inv_MovOut", "QU1");
            Assert.True((bool)both["IsOK"]);
            Assert.Equal("Inv_MovIn,4,1", Row("SELECT BillTypeID, InBillStatus, InQty FROM SD_Inv_MoveMaster WHERE CompanyID = 'Q1' AND BillNo = 'QMO8'"));
            // The request behind QMO8 moves to status 6 once the bill is received.
            Assert.Equal("6", Row("SELECT BillStatus FROM SD_Inv_MoveReqMaster WHERE CompanyID = 'Q1' AND BillNo = 'QMR2'"));
            Assert.Equal("1", Row("SELECT ActualQty FROM SD_Inv_MaterialDetailSize WHERE CompanyID = 'Q1' AND StockID = 'QST4' AND SizeID = 'QS1'"));
        }

        [Fact]
        public void ShipBillsAreListedTotalledAndReadWithTheirLines()
        {
            // CompanyID, from, to, BillNo, BillStatus, VendCustID, StockID, BusinessStatus
            JObject result = Call("GetTableByLabel", "SalShip_GetBillMaster", "Q1", "2024-05-01", "2024-05-31", "QSS2", "", "", "QST6", "0");
            // Shipping bills not yet shipped ("0") for QSS2 at stock QST6. Quantity 4.
            Assert.Equal("QSS2,4", Cells(Unzip(result)["list"], "BillNo", "Qty"));

            // A bill's lines with their account and size grid; the accounts, customers and stocks a bill names
            JObject detail = Unzip(Call("GetTablesByLabel", "SalShip_GetBillDetail", "Q1", "QSS2"));
            // Cells picks the named columns from the bill's lines, including the account name.
            Assert.Equal("QB300,青禾,白,4,现金账户", Cells(detail["list0"], "MaterialCode", "CardName", "ColorName", "Qty", "AccountName"));
            Assert.Equal("QM3,1,QS1,Q690004,0,4,QB300,外套,M,M;QM3,1,QS2,Q690005,0,0,QB300,外套,L,L", Rows(detail["list1"]));
            Assert.Equal("QAC1,现金账户", Rows(Unzip(Call("GetTableByLabel", "SalOrder_GetAccountType", "Q1"))["list"]));
            Assert.Equal("QV1,青禾批发", Cells(Unzip(Call("GetTableByLabel", "SalShip_GetCustomerList", "Q1"))["list"], "VendCustID", "VendCustName"));
            // The customer lookup takes company, a code fragment "V1" and a name fragment.
            Assert.Equal("QV1", Cells(Unzip(Call("GetTableByLabel", "spotsSaleGetCustomer", "Q1", "V1", "批发"))["list"], "VendCustID"));
            string stocks = Rows(Unzip(Call("GetTableByLabel", "SalShip_GetStockList", "Q1"))["list"]);
            Assert.Contains("QST6,ST6,发货仓", stocks);
            // Stock QST2 is left out of the shipping stock list.
            Assert.DoesNotContain("QST2", stocks);   // goods do not ship from it
        }

        /// <summary>
        /// A box's quantities add to the pick-up bill's scanned quantities. A box that would exceed
        /// the bill's lines is refused and not stored.
        /// </summary>
        [Fact]
        public void BoxesOfAPickUpBillCountAgainstItsLines()
        {
            // CompanyID, BillNo, PackageNo, UserID, PackageID, PickUserID; rows: MaterialID, SizeID, quantity
            Assert.True((bool)Submit("PickUp_SubmitPickUpBoxDetail", new[] { "Q1", "QPU1", "P1", "QU1", "PK1", "QP1" }, new[] { "QM3", "QS1", "2" })["IsOK"]);
            // Joins size, master and line. After boxing 2 of QS1, the size and the master both
            // show ScanQty 2.
            Assert.Equal("2,2,798.00", Row("SELECT s.ScanQty, m.ScanQty, d.RetailAmount FROM SD_Inv_PickUpSize s INNER JOIN SD_Inv_PickUpMaster m ON m.CompanyID = s.CompanyID AND m.BillNo = s.BillNo INNER JOIN SD_Inv_PickUpDetail d ON d.CompanyID = s.CompanyID AND d.BillNo = s.BillNo WHERE s.CompanyID = 'Q1' AND s.BillNo = 'QPU1' AND s.SizeID = 'QS1'"));
            JObject over = Submit("PickUp_SubmitPickUpBoxDetail", new[] { "Q1", "QPU1", "P2", "QU1", "PK1", "QP1" }, new[] { "QM3", "QS2", "5" });
            Assert.Equal("装箱数量超出来源单数量!", (string)over["Msg"]);
            // The refused box P2 leaves no SD_Inv_PickUpBoxUp row.
            Assert.Null(Row("SELECT PackageNo FROM SD_Inv_PickUpBoxUp WHERE CompanyID = 'Q1' AND PackageNo = 'P2'"));

            // A box's sizes beside what the bill still asks for; the boxes with their package and picker; the packages
            Assert.Equal("QM3,QS1,Q690004,1,1,2,QB300,外套,M,M", Rows(Unzip(Call("GetTableByLabel", "PickUp_GetBoxDetail", "Q1", "QPU2", "P0"))["list"]));
            Assert.Equal("P0,PK1,纸箱,王店长", Cells(Unzip(Call("GetTableByLabel", "PickUp_GetBoxList", "Q1", "QPU2"))["list"], "PackageNo", "PackageCode", "PackageName", "PersonnelName"));
            Assert.Equal("QPG1,PK1,纸箱", Rows(Unzip(Call("GetTableByLabel", "Base_GetPackageList", "Q1"))["list"]));
        }

        [Fact]
        public void PackingBillsAreQueriedAndABoxIsPrinted()
        {
            // CompanyID, from, to, start of the bill number, StockID
            Assert.Equal("QPK1,总仓", Cells(Unzip(Call("GetTableByLabel", "QueryBoxWork", "Q1", "2024-05-01", "2024-05-31", "QPK", "QST9"))["list"], "BillNo", "StockName"));
            // The lines of box PB1 (by number or code), each with its barcode's total over the bill
            Assert.Equal("PB1,Q690004,白,M,2,3;PB1,Q690005,白,L,1,1",
                Cells(Unzip(Call("GetTableByLabel", "QueryBoxWorkDetail", "Q1", "QPK1", "PB1"))["list"], "PackBoxNo", "BarCode", "ColorName", "SizeName", "Qty", "AllQty"));
            // Print lines come as single-column rows that embed "\r". Here the box is named by its
            // code PBC1 rather than its number.
            Assert.Equal("箱号:PB1   数量:3\r;货号:QM3 颜色:白\r数量:3\r;SH1  (一号店)  M/2\r;SH3  (三号店)  L/1\r",
                Rows(Unzip(Call("GetTableByLabel", "PrintBoxWorkDetail", "Q1", "QPK1", "PBC1"))["list"]));
        }

        /// <summary>
        /// Calls logic that has no HTTP route. A sales order is created through reflection, stock
        /// is moved between locations, and a size adjustment is refused when the location is short.
        /// </summary>
        [Fact]
        public void PartsWithoutARouteMakeSalesOrdersAndMoveStockBetweenLocations()
        {
            // LgcSalOrder (internal): header row ManualBillNo, StockID, VendCustID, AmtCalcModeID, PersonnelID, AccountID, YearNo, SeasonID
            System.Reflection.MethodInfo create = typeof(FenbeRel.LgcComm).Assembly.GetType("FenbeRel.LgcSalOrder").GetMethod("CreateSalOrderBill");
            // The first row is the order header in the order given by the comment above. The rows
            // after it are material, size and quantity.
            var table = new System.Collections.Generic.List<string[]> { new[] { "SO-M1", "QST1", "QV1", "", "QP1", "", "2024", "" }, new[] { "QM3", "QS1", "2" } };
            // CreateSalOrderBill is static, so Invoke gets a null target. The result is cast to
            // TableModel to read IsOK.
            Assert.True(((FenbeRel.Model.TableModel)create.Invoke(null, new object[] { "Q1", "Sal_Spec", "QU1", table })).IsOK);
            Assert.Equal("Sal_Spec,QST1,2", Row("SELECT BillTypeID, StockID, Qty FROM SD_Sal_OrderMaster WHERE CompanyID = 'Q1' AND ManualBillNo = 'SO-M1'"));

            // Old location ID and code, new location ID and code, MaterialID, SizeID, quantity (IDs found by code)
            var move = new System.Collections.Generic.List<string[]> { new[] { "", "A-01", "", "A-02", "QM3", "QS1", "2" } };
            // The location IDs are empty and only the codes A-01 and A-02 are given, so the move
            // has to look them up by code.
            Assert.True(FenbeRel.LgcComm.SubmitStorerAdjust("Q1", "QST9", "1", "QP1", "QU1", "", move).IsOK);
            var sizes = new System.Collections.Generic.List<string[]> { new[] { "QM3", "QS2", "1" } };
            Assert.True(FenbeRel.LgcComm.SubmitSizeAdjust("Q1", "QST9", "S1", "S2", "1", "QP1", "QU1", "", sizes).IsOK);
            // The CAST to int makes quantities read "3" rather than a decimal text.
            Assert.Equal("S1,QS1,3;S1,QS2,1;S2,QS1,2;S2,QS2,1", string.Join(";", DataAccess.ExecDataTableQuery(TestDb.ConnString,
                "SELECT StorerID, SizeID, CAST(StorerQty AS int) FROM Wms_Inv_MaterialStorer WHERE CompanyID = 'Q1' ORDER BY StorerID, SizeID").Rows
                .Cast<System.Data.DataRow>().Select(r => string.Join(",", r.ItemArray))));
            var tooMany = new System.Collections.Generic.List<string[]> { new[] { "QM3", "QS1", "9" } };
            // Nine units of QS1 exceed what location S1 holds, so the adjustment is refused with a
            // message starting "储位库存不足!".
            Assert.StartsWith("储位库存不足!", FenbeRel.LgcComm.SubmitSizeAdjust("Q1", "QST9", "S1", "S2", "1", "QP1", "QU1", "", tooMany).Msg);
        }

        [Fact]
        public void CompanyCodesCountUpPerObject()
        {
            // No route: the company's next code of an object, padded to 4 digits (SP_GETNEXTID keeps the counter)
            string first = FenbeRel.LgcBase.GetMaxCodeByCompany("Q1", "QCODE", 1, 4);
            // The code is the company ID followed by the counter padded to 4 digits, such as
            // Q10007.
            Assert.Matches("^Q1[0-9]{4}$", first);
            // Parses the digits after "Q1", adds 1 and pads them again. For example, Q10007 is
            // followed by Q10008.
            Assert.Equal("Q1" + (int.Parse(first.Substring(2)) + 1).ToString("0000"), FenbeRel.LgcBase.GetMaxCodeByCompany("Q1", "QCODE", 1, 4));
            // isUpdate 0 only reads the next code.
            string next = FenbeRel.LgcBase.GetMaxCodeByCompany("Q1", "QCODE", 0, 4);
            // The read with isUpdate 0 did not move the counter, so the next updating call returns
            // the same code.
            Assert.Equal(next, FenbeRel.LgcBase.GetMaxCodeByCompany("Q1", "QCODE", 1, 4));
        }
    }
}
