/*
 * Tests the api/OMS operations by posting JSON to the running site through Site.Post. Every
 * request is {"request":{...}}, built by string concatenation, and the reply is read from its
 * "<operation>Result" member. The static constructor loads oms.sql once and logs ou1 into meetings
 * OE1 and OE2. It keeps each session as a JSON fragment that Label puts before the label and list.
 * Tests then check IsOK, Msg, MsgList or the returned lists, whose first row is the column titles.
 * Some also query the database directly to confirm a write.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using DBACCESS;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// api/OMS (订货会) through 009 ZalbeRen, against the started site; data: tests/data/oms.sql
    /// (company O1, user ou1 of meetings OE1 and OE2, whose batch 1 is in progress). The label
    /// operations run in sessions the login gives.
    /// </summary>
    public class OmsTests
    {
        /// <summary>
        /// Public fields of ou1's sessions at OE1 and at OE2 (whose orders the reports read)
        /// </summary>
        private static readonly string Session, ReportSession;

        /// <summary>
        /// The data must be loaded before logging in, since the login reads the user and batch from
        /// it. The two logins use different API keys, so their sessions are separate rows.
        /// </summary>
        static OmsTests()
        {
            TestDb.Load("oms.sql");
            Session = Login("OE1", "O-APIKEY-1");
            ReportSession = Login("OE2", "O-APIKEY-2");
        }

        /// <summary>
        /// The login of a client to the meeting (label User_UserLogin) with the user, password and APIKey given
        /// </summary>
        private static JToken LoginResult(string meeting, string userCode, string password, string apiKey)
        {
            return Result("GetWhenNotLoginedIn", "\"CompanyID\":\"O1\",\"Remark1\":\"" + meeting + "\",\"label\":\"User_UserLogin\",\"list\":[\"" +
                userCode + "\",\"" + password + "\",\"" + apiKey + "\",\"imei\",\"127.0.0.1\",\"OMS\",\"1.0\"]");
        }

        /// <summary>
        /// Logs ou1 in and gives the public fields of its session; Remark1/Remark2 = meeting and batch
        /// </summary>
        private static string Login(string meeting, string apiKey)
        {
            // On failure, Msg is the assertion's message. On success, Msg is itself a JSON string
            // of the user, holding UserID, SessionKey and ExhibitionBatchID.
            JToken result = LoginResult(meeting, "ou1", "pw", apiKey);
            Assert.True((bool)result["IsOK"], (string)result["Msg"]);
            JObject user = JObject.Parse((string)result["Msg"]);
            // The fragment ends in a comma so a label can follow. Example:
            // "CompanyID":"O1","UserID":"OU1","APIKey":"O-APIKEY-1","SessionKey":"…","Remark1":"OE1","Remark2":"1",
            return "\"CompanyID\":\"O1\",\"UserID\":\"" + user["UserID"] + "\",\"APIKey\":\"" + apiKey + "\",\"SessionKey\":\"" + user["SessionKey"] +
                "\",\"Remark1\":\"" + meeting + "\",\"Remark2\":\"" + user["ExhibitionBatchID"] + "\",";
        }

        /// <summary>
        /// A label of the operation in the session, with its list values
        /// </summary>
        private static JToken Label(string operation, string session, string label, params string[] list)
        {
            // Unlike the session fields, list values are escaped, because JArray serialises them
            // in compact form. E.g. list "OB11" with label Bill_GetUserBillCount appends
            // "label":"Bill_GetUserBillCount","list":["OB11"].
            return Result(operation, session + "\"label\":\"" + label + "\",\"list\":" + new JArray(list).ToString(Newtonsoft.Json.Formatting.None));
        }

        private static string Call(string operation, string request, out HttpStatusCode status)
        {
            HttpWebResponse response;
            // The fragment is wrapped in {"request":{…}} and posted as application/json to "OMS/"
            // + operation; the response's status code comes back through the out parameter.
            string answer = Site.Post("OMS/" + operation, "application/json", "{\"request\":{" + request + "}}", out response);
            status = response.StatusCode;
            return answer;
        }

        /// <summary>
        /// The operation's reply (its "{operation}Result" member), which must come with 200
        /// </summary>
        private static JToken Result(string operation, string request)
        {
            HttpStatusCode status;
            string answer = Call(operation, request, out status);
            // Refusals also arrive with 200 and IsOK false inside the body; UnknownLabelIsRefused
            // and LoginIsRefused rely on this.
            Assert.Equal(HttpStatusCode.OK, status);
            // E.g. operation GetTableByLabel reads the member GetTableByLabelResult.
            return JObject.Parse(answer)[operation + "Result"];
        }

        /// <summary>
        /// The rows of a returned list (the first entry is the column titles), cells joined by "|", sorted
        /// </summary>
        private static string[] Rows(JToken list)
        {
            // Skip(1) drops the title row; sorting makes the assertions independent of row order.
            // E.g. rows [OK2,长裤,K2],[OK1,T恤,K1] give {"OK1|T恤|K1","OK2|长裤|K2"}, and a null cell
            // joins as an empty string.
            return list.Skip(1).Select(row => string.Join("|", row.Select(cell => (string)cell))).OrderBy(row => row).ToArray();
        }

        [Fact]
        public void LoginGivesTheUserAndASession()
        {
            // A fresh API key lets the checks below find only this login's session and
            // login-action rows.
            JToken result = LoginResult("OE1", "ou1", "pw", "O-APIKEY-LOGIN");
            Assert.True((bool)result["IsOK"]);
            JObject user = JObject.Parse((string)result["Msg"]);
            Assert.Equal("OU1|1|B1", user["UserID"] + "|" + user["ExhibitionBatchID"] + "|" + user["BatchNo"]);
            // list2 holds one row for the user, ending in an empty cell.
            Assert.Equal(new[] { "1|OU1|ou1|订货员|1|OCU1|" }, Rows(result["list2"]));
            // The stored session belongs to O1 and OU1 with State 1; exactly one login action,
            // flagged LoginSession_OMS, is written for the key.
            Assert.Equal("O1|OU1|1", string.Join("|", DataAccess.ExecDataTableQuery(TestDb.ConnString,
                "SELECT CompanyID, UserID, State FROM SDI_Session WHERE SessionKey = '" + user["SessionKey"] + "' AND APIKey = 'O-APIKEY-LOGIN'").Rows[0].ItemArray));
            DataTable action = DataAccess.ExecDataTableQuery(TestDb.ConnString, "SELECT CompanyID, Flag, ClientType FROM SDI_LoginAction WHERE APIKey = 'O-APIKEY-LOGIN'");
            Assert.Single(action.Rows);
            Assert.Equal("O1|LoginSession_OMS|OMS", string.Join("|", action.Rows[0].ItemArray));
        }

        [Theory]
        [InlineData("OE1", "ou1", "pw9", "密码错误!")]
        [InlineData("OE1", "ou9", "pw", "用户名不存在!")]
        [InlineData("OE1", "ou2", "pw2", "用户不能参加当前批次订货会!")]
        [InlineData("OE0", "ou1", "pw", "当前订货会没有进行中批次(OM-003)!")]
        public void LoginIsRefused(string meeting, string userCode, string password, string message)
        {
            // The cases are a wrong password, an unknown user, ou2 outside the running batch, and
            // meeting OE0 with no batch in progress; each gives IsOK false and that exact Msg.
            JToken result = LoginResult(meeting, userCode, password, "O-APIKEY-OLD");
            Assert.False((bool)result["IsOK"]);
            Assert.Equal(message, (string)result["Msg"]);
        }

        [Theory]
        [InlineData("pw", true, "OU1")]
        [InlineData("pw9", false, "密码错误!")]
        public void LoginLabelChecksTheUserInTheSessionsBatch(string password, bool ok, string message)
        {
            // The label runs inside the OE1 session; a correct password returns the user ID OU1 as
            // Msg.
            JToken result = Label("GetTableByLabel", Session, "UserLogin", "ou1", password);
            Assert.Equal(ok, (bool)result["IsOK"]);
            Assert.Equal(message, (string)result["Msg"]);
        }

        [Fact]
        public void AdviceIsStoredWithoutLogin()
        {
            // No session fields: CompanyID, UserID and APIKey are given directly. The last list
            // value is the advice text, read back below by its API key.
            JToken result = Result("GetWhenNotLoginedIn",
                "\"CompanyID\":\"O1\",\"UserID\":\"OU1\",\"APIKey\":\"O-APIKEY-ADVICE\",\"label\":\"SDI_AdviceSubmit\",\"list\":[\"imei\",\"127.0.0.1\",\"OMS\",\"1.0\",\"款式图片太小\"]");
            Assert.True((bool)result["IsOK"]);
            Assert.Equal("款式图片太小", DataAccess.ExecuteScalar<string>(TestDb.ConnString, "SELECT AdviceContent FROM SDI_AdviceSubmit WHERE APIKey = 'O-APIKEY-ADVICE'"));
        }

        [Fact]
        public void ExcuteByLabelCountsTheOrder()
        {
            // For OB11 the three values are "2", "5" and "340", the same figures as the totals row
            // of Bill_GetMyOrder for OB11.
            JToken result = Label("ExcuteByLabel", Session, "Bill_GetUserBillCount", "OB11");
            Assert.True((bool)result["IsOK"]);
            Assert.Equal(new[] { "2", "5", "340" }, result["MsgList"].Select(t => (string)t));
        }

        [Theory]
        [InlineData("2", "-6 客户类型未知")]
        [InlineData("4", "7 没有此订货会用户")]
        public void UserBillNoIsRefusedForAnotherUserType(string userType, string message)
        {
            // With user type "1" the same call returns a bill number (see
            // SubmitTableByLabelWritesTheStyleIntoTheUsersOrder); types "2" and "4" get the
            // code-prefixed messages.
            JToken result = Label("ExcuteByLabel", Session, "Bill_GetUserBillNo", "OU1", userType, "OCU1", "");
            Assert.False((bool)result["IsOK"]);
            Assert.Equal(message, (string)result["Msg"]);
        }

        [Theory]
        [InlineData("OST2", "1", "1")]
        [InlineData("OMT1", "0", "1")]
        [InlineData("OST1", "1", "0")]
        public void DeleteStyleTakesTheStyleOrMaterialOutOfTheOrder(string styleID, string isStyle, string count)
        {
            // The list is bill, ID, IsStyle, and MsgList[0] is the count removed. OST2 as a style
            // and OMT1 as a material ("0") remove 1 each; OST1 as a style removes 0 and comes with
            // Msg "没有找到!".
            JToken result = Label("ExcuteByLabel", Session, "Bill_DeleteStyle", "OB12", styleID, isStyle);
            Assert.Equal(count, (string)result["MsgList"][0]);
            // A missing Msg is read as "" so the non-zero cases compare equal to "".
            Assert.Equal(count == "0" ? "没有找到!" : "", (string)result["Msg"] ?? "");
            // Either way, no OB12 line is left whose StyleID or MaterialID is the ID given.
            Assert.Equal(0, DataAccess.ExecuteScalar<int>(TestDb.ConnString, "SELECT COUNT(*) FROM SD_Web_OrderDetail WHERE BillNo = 'OB12' AND '" + styleID + "' IN (StyleID, MaterialID)"));
        }

        [Fact]
        public void FavouritesAreToggledListedAndCancelled()
        {
            // OU5's favourites, compared by their fourth column: MT1 and ST1.
            Assert.Equal(new[] { "MT1", "ST1" }, Rows(Label("GetTableByLabel", Session, "Bill_GetCollectionList", "OU5", "1", "")["list"]).Select(row => row.Split('|')[3]).OrderBy(code => code));
            string count = "SELECT COUNT(*) FROM SD_Web_MyCollection WHERE UserID = 'OU1' AND StyleID = 'OST2'";
            // Bill_Add2Collection toggles: this first call adds the one OU1/OST2 row.
            Label("ExcuteByLabel", Session, "Bill_Add2Collection", "OU1", "1", "OST2", "1");
            Assert.Equal(1, DataAccess.ExecuteScalar<int>(TestDb.ConnString, count));
            // The ID is read now because the second identical call deletes the row and returns
            // that ID as Msg.
            string id = DataAccess.ExecuteScalar<string>(TestDb.ConnString, count.Replace("COUNT(*)", "ID"));
            Assert.Equal(id, (string)Label("ExcuteByLabel", Session, "Bill_Add2Collection", "OU1", "1", "OST2", "1")["Msg"]);
            Assert.Equal(0, DataAccess.ExecuteScalar<int>(TestDb.ConnString, count));
            // Cancelling the OMT1 favourite returns "1"; cancelling it again returns "0" with
            // "没有找到!".
            Assert.Equal("1", (string)Label("ExcuteByLabel", Session, "Bill_CancelCollection", "OU1", "1", "OMT1", "0")["MsgList"][0]);
            JToken again = Label("ExcuteByLabel", Session, "Bill_CancelCollection", "OU1", "1", "OMT1", "0");
            Assert.Equal("0|没有找到!", again["MsgList"][0] + "|" + again["Msg"]);
        }

        [Fact]
        public void GetTableByLabelListsTheKindsOfTheMeetingsStyles()
        {
            JToken result = Result("GetTableByLabel", Session + "\"label\":\"Style_GetKind\",\"list\":[]");
            Assert.True((bool)result["IsOK"]);
            // The title row names the columns Value, Name and Code.
            Assert.Equal(new[] { "Value", "Name", "Code" }, result["list"][0].Select(t => (string)t));
            Assert.Equal(new[] { "OK1|T恤|K1", "OK2|长裤|K2" }, Rows(result["list"]));
        }

        [Fact]
        public void GetTablesByLabelGivesEveryStyleFilter()
        {
            // GetTablesByLabel returns numbered members list0, list1, …; only some of them are
            // checked here.
            JToken result = Result("GetTablesByLabel", Session + "\"label\":\"Style_GetBasicData4Filter\",\"list\":[]");
            Assert.True((bool)result["IsOK"]);
            Assert.Equal(new[] { "OC1|主牌|C1" }, Rows(result["list0"]));
            Assert.Equal(new[] { "OK1|T恤|K1", "OK2|长裤|K2" }, Rows(result["list3"]));
            Assert.Equal(new[] { "OI1|上衣|I1" }, Rows(result["list7"]));
            Assert.Equal(new[] { "2027/03/01|2027/03/01|2027/03/01" }, Rows(result["list8"]));
        }

        [Fact]
        public void SubmitTableByLabelWritesTheStyleIntoTheUsersOrder()
        {
            // The bill number starts with "OM", and a second call returns the same number.
            string billNo = (string)Label("ExcuteByLabel", Session, "Bill_GetUserBillNo", "OU1", "1", "OCU1", "")["Msg"];
            Assert.StartsWith("OM", billNo);
            Assert.Equal(billNo, (string)Label("ExcuteByLabel", Session, "Bill_GetUserBillNo", "OU1", "1", "OCU1", "")["Msg"]);
            // {BillNo, StyleID, IsStyle, Price, BalaPrice, RetailPrice, DisCount}; the table: size IDs from
            // column 6, then per colour {colour, SKUs, barcode, quantity, -, remark, size quantities}
            JToken result = Result("SubmitTableByLabel", Session + "\"label\":\"Bill_Submit\",\"list\":[\"" + billNo + "\",\"OST1\",\"1\",\"99\",\"80\",\"99\",\"\"]," +
                "\"table\":[[\"\",\"\",\"\",\"\",\"\",\"\",\"OSZM\",\"OSZL\"],[\"OCR1\",\"2\",\"1\",\"3\",\"\",\"\",\"1\",\"2\"]]");
            // Totals for the new bill: 3 is the sum of the size quantities 1 + 2, and 240 equals 3
            // × the BalaPrice 80.
            Assert.True((bool)result["IsOK"]);
            Assert.Equal(new[] { "1", "3", "240" }, Label("ExcuteByLabel", Session, "Bill_GetUserBillCount", billNo)["MsgList"].Select(t => (string)t));
            // Sorted, "OCR1|OSZL|2" comes before "OCR1|OSZM|1"; Reverse puts M first to match the
            // expected string.
            Assert.Equal("OCR1|OSZM|1,OCR1|OSZL|2", string.Join(",", Rows(Label("GetTablesByLabel", Session, "Bill_GetStyleSizeQtyWithUser", billNo, "OST1", "1")["list0"]).Reverse()));
            result = Result("SubmitTableByLabel", Session + "\"label\":\"Bill_Submit\",\"list\":[\"OB99\",\"OST1\",\"1\",\"99\",\"80\",\"99\",\"\"],\"table\":[[\"\",\"\",\"\",\"\",\"\",\"\",\"OSZM\"],[\"OCR1\",\"1\",\"1\",\"1\",\"\",\"\",\"1\"]]");
            // An unknown bill OB99 is refused, and the message names it.
            Assert.Equal("False|没有查询到客户订单[OB99] 请尝试重新登录!", result["IsOK"] + "|" + result["Msg"]);
        }

        [Fact]
        public void SubmittedStyleReplacesAllItsLines()
        {
            // Colour OCR1 is sent with all-zero quantities, and OCR2 with 2 in OSZL only.
            Result("SubmitTableByLabel", Session + "\"label\":\"Bill_Submit\",\"list\":[\"OB13\",\"OST1\",\"1\",\"99\",\"80\",\"99\",\"\"]," +
                "\"table\":[[\"\",\"\",\"\",\"\",\"\",\"\",\"OSZM\",\"OSZL\"],[\"OCR1\",\"2\",\"1\",\"0\",\"\",\"\",\"0\",\"0\"],[\"OCR2\",\"2\",\"1\",\"2\",\"\",\"\",\"\",\"2\"]]");
            JToken order = Label("GetTablesByLabel", Session, "Bill_GetMyOrder", "OB13", "");
            // Columns 3, 9, 11 and 14 are code, colour, quantity and amount. ST1 keeps only OCR2
            // with 2 at 160.00 (2 × 80), and the zero colour leaves no line. The ST2 line, not
            // named in this submit, stays.
            Assert.Equal(new[] { "ST1|OCR2|2|160.00", "ST2|OCR1|1|150.00" }, order["list0"].Skip(1).Select(row => row[3] + "|" + row[9] + "|" + row[11] + "|" + row[14]));
            Assert.Equal(new[] { "OSZL|2", "OSZM|1" }, order["list1"].Skip(1).Select(row => row[2] + "|" + row[3]).OrderBy(row => row));
        }

        [Theory]
        [InlineData("", "ST1|OCR1|3,MT1|OCR1|2", "2|5|340")]
        [InlineData(" AND IsStyle = 0", "MT1|OCR1|2", "2|5|340")]
        public void MyOrderGivesItsLinesSizesAndTotals(string andSql, string lines, string totals)
        {
            JToken order = Label("GetTablesByLabel", Session, "Bill_GetMyOrder", "OB11", andSql);
            // andSql is appended as an SQL condition: " AND IsStyle = 0" keeps only the material
            // MT1. Descending sort puts ST1 before MT1.
            Assert.Equal(lines, string.Join(",", order["list0"].Skip(1).Select(row => row[3] + "|" + row[9] + "|" + row[11]).OrderByDescending(row => row)));
            Assert.Equal(3, order["list1"].Count() - 1);
            // The totals row is "2|5|340" with or without the condition, and list1 has three size
            // rows below its titles.
            Assert.Equal(totals, string.Join("|", order["list2"][1]));
        }

        [Fact]
        public void StyleSizeQuantitiesAreThoseOfTheOrderWithTheOperatorsFavourite()
        {
            // OMT1 as a material ("0"): OCR1 has 2 in OSZL, and list2's first value is the ID of
            // OU5's favourite row for OMT1.
            JToken result = Label("GetTablesByLabel", Session, "Bill_GetStyleSizeQtyWithUser", "OB11", "OMT1", "0");
            Assert.Equal(new[] { "OCR1|OSZL|2" }, Rows(result["list0"]));
            Assert.Equal(new[] { "|2" }, Rows(result["list1"]));
            Assert.Equal(DataAccess.ExecuteScalar<string>(TestDb.ConnString, "SELECT ID FROM SD_Web_MyCollection WHERE UserID = 'OU5' AND MaterialID = 'OMT1'"), (string)result["list2"][1][0]);
        }

        [Theory]
        [InlineData("Style_GetStyleListPagination", "OCU1", "", "1", "2", "OST1,OST2", "3")]
        [InlineData("Style_GetStyleListPagination", "OCU1", "", "2", "2", "OMT1", "3")]
        [InlineData("Style_GetStyleListPagination", "OCU2", " AND KindID = 'OK1'", "1", "9", "OST3,OST1,OMT1", "3")]
        [InlineData("Style_GetStyleListNoInOrderPagination", "OCU1", "", "1", "9", "OST2", "1")]
        public void StyleListGivesAPageOfTheStylesTheCustomerSees(string label, string customer, string sqlAnd, string page, string size, string styles, string total)
        {
            // {[BillNo,] VendCustID, SortType, SqlAnd, PageIndex, PageSize}
            string[] list = { customer, "", sqlAnd, page, size };
            // The NoInOrder label takes a bill number first, so "OB11" is put before the other
            // values.
            JToken result = Label("GetTablesByLabel", Session, label, label.Contains("NoInOrder") ? new[] { "OB11" }.Concat(list).ToArray() : list);
            // The StyleID column is found by its title rather than a fixed position.
            int column = result["list0"][0].Select(t => (string)t).ToList().IndexOf("StyleID");
            Assert.Equal(styles, string.Join(",", result["list0"].Skip(1).Select(row => (string)row[column])));
            // list1 gives the total, unchanged by the page. E.g. OCU1 with page size 2 gives
            // OST1,OST2 on page 1 and OMT1 on page 2, total 3. Without OB11's ST1 and MT1 lines,
            // only OST2 is left, total 1.
            Assert.Equal(total, (string)result["list1"][1][0]);
        }

        [Fact]
        public void StyleListRunsThePaginationOfTheStylesView()
        {
            // Two empty list values; the order is checked as returned, not sorted.
            JToken list = Label("GetTableByLabel", Session, "Style_GetStyleList", "", "")["list"];
            int column = list[0].Select(t => (string)t).ToList().IndexOf("StyleID");
            Assert.Equal("OST3,OST1,OST2,OMT1", string.Join(",", list.Skip(1).Select(row => (string)row[column])));
        }

        [Theory]
        [InlineData("OST1", "1", "ST1", "OCR1,OCR2", "M,L", "OSZL|2,OSZM|1")]
        [InlineData("OMT1", "0", "MT1", "OCR1", "L", null)]
        public void StyleDetailGivesTheStyleItsColoursSizesAndTheCustomersRatio(string styleID, string isStyle, string code, string colours, string sizes, string ratio)
        {
            // {UserID (the customer), SourceType, StyleID, IsStyle}
            JToken result = Label("GetTablesByLabel", Session, "Style_GetStyleDetailAll", "OCU1", "1", styleID, isStyle);
            // Row 1 of list0 holds the code in column 2; colours come from list1's column 0 and
            // sizes from list2's column 1.
            Assert.Equal(code, (string)result["list0"][1][2]);
            Assert.Equal(colours, string.Join(",", result["list1"].Skip(1).Select(row => (string)row[0])));
            Assert.Equal(sizes, string.Join(",", result["list2"].Skip(1).Select(row => (string)row[1])));
            // For the material OMT1, list3 is JSON null and the expected ratio is null.
            Assert.Equal(ratio, result["list3"].Type == JTokenType.Null ? null : string.Join(",", Rows(result["list3"])));
        }

        [Fact]
        public void QueryStyleFindsTheStyleKeptToTheCustomerByItsCode()
        {
            // {UserID, SourceType, VendCustID, SearchKey}
            Assert.Equal("OST3", (string)Label("GetTablesByLabel", Session, "Style_QueryStyle", "OCU2", "1", "OCU2", "ST3")["list0"][1][0]);
            // OCU1 does not find ST3: list0 comes back as JSON null.
            Assert.Equal(JTokenType.Null, Label("GetTablesByLabel", Session, "Style_QueryStyle", "OCU1", "1", "OCU1", "ST3")["list0"].Type);
            // An open style comes with the customer's size ratio
            Assert.Equal(new[] { "OSZL|2", "OSZM|1" }, Rows(Label("GetTablesByLabel", Session, "Style_QueryStyle", "OCU1", "1", "OCU1", "ST1")["list3"]));
        }

        [Fact]
        public void StyleParamListsTheAttributesOfTheStylesTheCustomerSees()
        {
            // Rows read attribute type|ID|name|code; OCU1 sees nine of them.
            string[] rows = Rows(Label("GetTableByLabel", Session, "Style_GetStyleParam", "OCU1", "")["list"]);
            Assert.Equal(9, rows.Length);
            Assert.Contains("Kind|OK2|长裤|K2", rows);
            Assert.Contains("Season|OQ1|春|Q1", rows);
        }

        [Theory]
        [InlineData("", "", "", "", "OB21|ST1|OCR1|5,OB22|ST1|OCR1|2,OB22|ST1|OCR2|1,OB22|ST2|OCR1|6", "14")]
        [InlineData("OU3", "", "", "", "OB21|ST1|OCR1|5", "5")]
        [InlineData("", "OA9,OA1", "", "", "OB21|ST1|OCR1|5", "5")]
        [InlineData("", "", "OCU2", "0", "OB22|ST1|OCR1|2,OB22|ST2|OCR1|6", "8")]
        [InlineData("", "", "", "1", "OB22|ST1|OCR2|1", "1")]
        public void OrderDetailReportGivesTheLinesOfTheOperatorAreasAndCustomers(string operatorID, string areas, string customers, string isCancel, string lines, string qty)
        {
            // Runs in the OE2 session. Columns 0, 8, 9 and 10 are bill, style code, colour and
            // quantity, and list2 gives the total. Unfiltered, that is 5 + 2 + 1 + 6 = 14;
            // customer OCU2 with isCancel "0" gives 2 + 6 = 8.
            JToken result = Label("GetTablesByLabel", ReportSession, "Report_OrderDetailQuery", operatorID, areas, customers, isCancel);
            Assert.Equal(lines, string.Join(",", result["list0"].Skip(1).Select(row => row[0] + "|" + row[8] + "|" + row[9] + "|" + row[10])));
            Assert.Equal(qty, (string)result["list2"][1][0]);
        }

        [Fact]
        public void OlderOrderDetailReportGivesTheSizesOfTheLinesTheConditionKeeps()
        {
            // Called in process; the fourth argument is an SQL condition. OB21's ST1/OCR1 line
            // splits into OSZL 3 and OSZM 2, which make the 5 that Report_OrderDetailQuery shows
            // for that line.
            DataTable table = ZalbeRen.LgcReport.OrderDetailQuery_OLD("O1", "OE2", "", " AND KindID = 'OK1' AND IsCancel = 0", "", "", "", "1", "");
            Assert.Equal("OB21|ST1|OCR1|OSZL|3,OB21|ST1|OCR1|OSZM|2,OB22|ST1|OCR1|OSZM|2",
                string.Join(",", table.Rows.Cast<DataRow>().Select(row => string.Join("|", row["BillNo"], row["StyleCode"], row["ColorID"], row["SizeID"], row["Qty"]))));
        }

        [Fact]
        public void MaxCodeOfTheCompanyIsTheObjectsNextID()
        {
            // LgcBase.GetMaxCodeByCompany (no caller): SP_GETNEXTID's next ID, padded, after the company
            Assert.Equal("O100001", ZalbeRen.LgcBase.GetMaxCodeByCompany("O1", "OMS_CODE", 1, 5));
            // Each call takes the next ID, so the second call gives 00002. The ID is padded to 5
            // digits after the company O1.
            Assert.Equal("O100002", ZalbeRen.LgcBase.GetMaxCodeByCompany("O1", "OMS_CODE", 1, 5));
        }

        [Fact]
        public void OrderRateIsTheShareOfTheOrdersThatHoldTheStyle()
        {
            // {OperatorID, OperationAreaID, VendCustIDList, CardID, KindID, SearchType}
            JToken list = Label("GetTableByLabel", ReportSession, "Report_OrderMatRate", "", "", "", "", "", "")["list"];
            // Columns 2, 5, 6 and 8 are code, quantity, order count and rate: ST1 is held by 2
            // orders (100), ST2 by 1 (50).
            Assert.Equal(new[] { "ST1|8|2|100", "ST2|6|1|50" }, list.Skip(1).Select(row => row[2] + "|" + row[5] + "|" + row[6] + "|" + row[8]));
        }

        [Theory]
        [InlineData("1", "", "1", "", "1|ST1|8")]
        [InlineData("1", "OST2", "1", "", "1|ST1|8,2|ST2|6")]
        [InlineData("1", "", "5", "OQ2", "1|ST2|6")]
        [InlineData("2", "", "5", "", "1|OCU2|9,2|OU3|5")]
        public void RankingGivesTheFirstRowsAndTheOneAsked(string type, string rankingID, string size, string season, string rows)
        {
            // Type "1" lists styles: asking OST2 adds its row at rank 2 beyond the first 1, and
            // season OQ2 leaves ST2 at rank 1. Type "2" ranks OCU2 (9) over OU3 (5).
            JToken list = Label("GetTableByLabel", ReportSession, "Report_GetRankingInfo", type, rankingID, size, season)["list"];
            Assert.Equal(rows, string.Join(",", list.Skip(1).Select(row => row[0] + "|" + row[2] + "|" + row[3])));
        }

        [Fact]
        public void SubmitTablesByLabelRunsItsLabel()
        {
            // The label "aaa" is accepted with IsOK and an empty Msg.
            JToken result = Result("SubmitTablesByLabel", Session + "\"label\":\"aaa\",\"list\":[]");
            Assert.True((bool)result["IsOK"]);
            Assert.Equal("", (string)result["Msg"]);
        }

        [Fact]
        public void NoticesAreThoseOfTheBatchForEveryoneOrTheReceiverAfterTheLastSeen()
        {
            // {last NotifyID seen, receiver type, receiver}
            JToken result = Result("GetTableByLabel", Session + "\"label\":\"Other_GetNotify\",\"list\":[\"900\",\"1\",\"OU1\"]");
            // Past the last seen ID 900, receiver OU1 gets notices 901, 902 and 905.
            Assert.Equal(new[] { "901", "902", "905" }, Rows(result["list"]).Select(row => row.Split('|')[0]));
        }

        [Theory]
        [InlineData("ExcuteByLabel", "ExcuteByLabel:标签不存在:x")]
        [InlineData("GetTableByLabel", "GetTableByLabel:标签不存在:x")]
        [InlineData("GetTablesByLabel", "GetTablesByLabel:标签不存在:x")]
        [InlineData("SubmitTableByLabel", "SubmitTableByLabel:标签不存在:x")]
        [InlineData("SubmitTablesByLabel", "SubmitTablesByLabel:标签不存在:x")]
        [InlineData("GetWhenNotLoginedIn", "GetByLabelNotLoginedIn:标签不存在:x")]
        public void UnknownLabelIsRefused(string operation, string message)
        {
            // Msg starts with the operation's name, except that GetWhenNotLoginedIn reports as
            // GetByLabelNotLoginedIn.
            JToken result = Result(operation, Session + "\"label\":\"x\",\"list\":[]");
            Assert.False((bool)result["IsOK"]);
            Assert.Equal(message, (string)result["Msg"]);
        }

        [Fact]
        public void LogoutEndsTheSession()
        {
            // Uses its own login and API key, so invalidating it does not end the shared Session
            // the other tests use. Once invalidated, the same fields get the expired-session
            // message.
            string session = Login("OE1", "O-APIKEY-3");
            Assert.True((bool)Result("GetTableByLabel", session + "\"label\":\"Style_GetKind\",\"list\":[]")["IsOK"]);
            Assert.True((bool)Result("ExcuteByLabel", session + "\"label\":\"InvalidateSessionKey\",\"list\":[]")["IsOK"]);
            JToken result = Result("GetTableByLabel", session + "\"label\":\"Style_GetKind\",\"list\":[]");
            Assert.False((bool)result["IsOK"]);
            Assert.Equal("会话已过期,请重新登录!", (string)result["Msg"]);
        }
    }
}
