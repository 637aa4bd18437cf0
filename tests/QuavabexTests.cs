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
        public readonly string SessionKey;

        public QuavabexData()
        {
            TestDb.Load("quavabex.sql");
            JObject login = QuavabexTests.Login("User_UserLoginWithCompanyID", "qshop", "q123", "Q1", "QK1", "IMEI-Q", "127.0.0.1", "QUAVABEX", "2.0");
            SessionKey = (string)login["MsgList"].Last;
        }
    }

    /// <summary>
    /// api/QUAVABEX (logic 007 FenbeRel) over HTTP against the started site: login, the label
    /// operations and the rules they rest on.
    /// </summary>
    public class QuavabexTests : IClassFixture<QuavabexData>
    {
        private readonly QuavabexData data;

        public QuavabexTests(QuavabexData data)
        {
            this.data = data;
        }

        private static JObject Parse(string json)
        {
            return JsonConvert.DeserializeObject<JObject>(json, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
        }

        private static JObject Post(string operation, JObject request)
        {
            string answer = Site.PostJson("QUAVABEX/" + operation, new JObject(new JProperty("request", request)).ToString());
            return (JObject)Parse(answer)[operation + "Result"];
        }

        internal static JObject Login(string label, params string[] list)
        {
            return Post("GetWhenNotLoginedIn", new JObject { ["label"] = label, ["list"] = new JArray(list) });
        }

        private static JObject Request(string sessionKey, string label, params string[] list)
        {
            return new JObject { ["CompanyID"] = "Q1", ["UserID"] = "QU1", ["APIKey"] = "QK1", ["SessionKey"] = sessionKey, ["label"] = label, ["list"] = new JArray(list) };
        }

        /// <summary>
        /// Calls an operation with the fixture's session.
        /// </summary>
        private JObject Call(string operation, string label, params string[] list)
        {
            return Post(operation, Request(data.SessionKey, label, list));
        }

        private JObject Call(string operation, JObject request)
        {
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
            using (GZipStream zip = new GZipStream(new MemoryStream(Convert.FromBase64String((string)result["CompressData"])), CompressionMode.Decompress))
            using (StreamReader reader = new StreamReader(zip, Encoding.UTF8))
            {
                return Parse(reader.ReadToEnd());
            }
        }

        private static string Rows(JToken list)
        {
            return string.Join(";", list.Skip(1).Select(row => string.Join(",", row.Select(v => (string)v))));
        }

        /// <summary>
        /// The first row of a query as comma-separated values; null when there is none.
        /// </summary>
        private static string Row(string sql)
        {
            System.Data.DataTable table = DataAccess.ExecDataTableQuery(TestDb.ConnString, sql);
            return table.Rows.Count == 0 ? null : string.Join(",", table.Rows[0].ItemArray.Select(Convert.ToString));
        }

        [Fact]
        public void LoginListsTheCompaniesThenGivesASessionKey()
        {
            JObject companies = Login("User_UserLoginNoCompanyID", "qshop", "q123", "", "QK-L", "IMEI-Q", "127.0.0.1", "QUAVABEX", "2.0");
            Assert.True((bool)companies["IsOK"]);
            Assert.Equal(new[] { "Q1", "Q2" }, companies["list0"].Skip(1).Select(row => (string)row[0]).OrderBy(id => id));
            Assert.Equal("QUAVABEX,2.1", string.Join(",", companies["list5"][1].Take(2)));

            JObject login = Login("User_UserLoginWithCompanyID", "qshop", "q123", "Q1", "QK-L", "IMEI-Q", "127.0.0.1", "QUAVABEX", "2.0");
            Assert.True((bool)login["IsOK"]);
            // UserID, UserName, PersonnelID, PersonnelName, ShopID, ShopCode, ShopName, the shop's stock ID, code, name ...
            Assert.Equal(new[] { "QU1", "店长", "QP1", "王店长", "QSH1", "SH1", "一号店", "QST1" }, login["MsgList"].Take(8).Select(v => (string)v));
            string key = (string)login["MsgList"].Last;
            Assert.Equal("1", Row("SELECT State FROM SDI_Session WHERE SessionKey = '" + key + "' AND APIKey = 'QK-L'"));

            JObject request = Request(key, "QueryStockInv", "Q1", "QST1", "Q690001", "Inv_Query");
            request["APIKey"] = "QK-L";
            Assert.True((bool)Post("GetTableByLabel", request)["IsOK"]);
        }

        [Fact]
        public void ExcuteByLabelSignsOffABillOnce()
        {
            Assert.Equal("0", (string)Call("ExcuteByLabel", "BillSign_QuerySignStatus", "Q1", "QMO1", "Inv_MovOut")["Msg"]);

            // CompanyID, BillNo, BillTypeID, ShopID, StockID, BoxCount, Operator, PersonnelID, Remark
            JObject signed = Call("ExcuteByLabel", "BillSign_Save", "Q1", "QMO1", "Inv_MovOut", "QSH1", "QST1", "3", "QU1", "QP1", "到货");
            Assert.True((bool)signed["IsOK"]);
            Assert.Equal("1", (string)Call("ExcuteByLabel", "BillSign_QuerySignStatus", "Q1", "QMO1", "Inv_MovOut")["Msg"]);
            Assert.Equal("3,QU1,到货", Row("SELECT BoxCount, Operator, Remark FROM SD_Inv_BillSign WHERE CompanyID = 'Q1' AND BillNo = 'QMO1'"));

            // A repeated sign-off answers OK and adds nothing
            Assert.True((bool)Call("ExcuteByLabel", "BillSign_Save", "Q1", "QMO1", "Inv_MovOut", "QSH1", "QST1", "5", "QU1", "QP1", "")["IsOK"]);
            Assert.Equal("1", Row("SELECT COUNT(*) FROM SD_Inv_BillSign WHERE CompanyID = 'Q1' AND BillNo = 'QMO1'"));
        }

        [Fact]
        public void GetTableByLabelQueriesTheStockOfAStyle()
        {
            JObject result = Call("GetTableByLabel", "QueryStockInv", "Q1", "QST1", "QA1", "Inv_Query");
            Assert.True((bool)result["IsOK"]);
            Assert.Equal(JTokenType.Null, result["list"].Type);
            // QA100 by the start of its code, both sizes; QA120 also starts so but its price is disabled
            Assert.Equal("QM1,QS1,Q690001,QA100,衬衫,QC1,白,M,7,199.00;QM1,QS2,Q690002,QA100,衬衫,QC1,白,L,4,199.00",
                Rows(Unzip(result)["list"]));
        }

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

        [Fact]
        public void SubmitTableByLabelStagesTheBoxesForItsProcedure()
        {
            // CompanyID, BillNo, BillTypeID, BoxCode per row: staged in #billSignMaster for
            // spQUAVABEX_BillSignByBoxCode, a procedure not in this repository; the stand-in answers
            // 2812 and the logic rolls back and reports it.
            JObject request = Request(data.SessionKey, "BillSign_SaveByBoxCode", "QSH1", "QST1", "QU1", "QP1", "");
            request["table"] = JArray.FromObject(new[] { new[] { "Q1", "QMO2", "Inv_MovOut", "B1" }, new[] { "Q1", "QMO2", "Inv_MovOut", "B2" } });
            JObject result = Call("SubmitTableByLabel", request);
            Assert.False((bool)result["IsOK"]);
            Assert.StartsWith("Could not find stored procedure 'spQUAVABEX_BillSignByBoxCode'", (string)result["Msg"]);
            Assert.Null(Row("SELECT BillNo FROM SD_Inv_BillSign WHERE CompanyID = 'Q1' AND BillNo = 'QMO2'"));
        }

        [Fact]
        public void SubmitTablesByLabelAnswersItsLabel()
        {
            JObject result = Call("SubmitTablesByLabel", "aaa");
            Assert.True((bool)result["IsOK"]);
            Assert.Equal("", (string)result["Msg"]);
        }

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
            string apiKey = "QK-" + label + user + password + company;
            JObject result = Login(label, user, password, company, apiKey, "IMEI-Q", "127.0.0.1", "QUAVABEX", "2.0");
            Assert.False((bool)result["IsOK"]);
            Assert.Equal(message, (string)result["Msg"]);
            Assert.Null(Row("SELECT SessionKey FROM SDI_Session WHERE APIKey = '" + apiKey + "'"));
        }

        [Fact]
        public void LoginWithoutADeviceIsRefused()
        {
            JObject result = Login("User_UserLoginNoCompanyID", "qshop", "q123", "", "QK-D", "", "127.0.0.1", "QUAVABEX", "2.0");
            Assert.False((bool)result["IsOK"]);
            Assert.Equal("授权验证失败:", (string)result["Msg"]);
        }

        [Fact]
        public void SessionEndsAtANewLoginOfTheDeviceAndAtLogout()
        {
            Func<string> login = () => (string)Login("User_UserLoginWithCompanyID", "qshop", "q123", "Q1", "QK-S", "IMEI-Q", "127.0.0.1", "QUAVABEX", "2.0")["MsgList"].Last;
            Func<string, JObject> query = key =>
            {
                JObject request = Request(key, "QueryStockInv", "Q1", "QST1", "Q690001", "Inv_Query");
                request["APIKey"] = "QK-S";
                return Post("GetTableByLabel", request);
            };
            string first = login();
            string second = login();
            Assert.Equal("当前注册码已经重新登录,回话过期!", (string)query(first)["Msg"]);
            Assert.True((bool)query(second)["IsOK"]);

            JObject logout = Request(second, "InvalidateSessionKey");
            logout["APIKey"] = "QK-S";
            Assert.True((bool)Post("ExcuteByLabel", logout)["IsOK"]);
            JObject refused = query(second);
            Assert.False((bool)refused["IsOK"]);
            Assert.Equal("5010", (string)refused["ErrCode"]);
            Assert.Equal("会话已过期,请重新登录!", (string)refused["Msg"]);
        }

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
            JObject result = Call("GetTableByLabel", "BillSign_QueryBill4Sign", "Q1", "QST1", "2024-05-01", "2024-06-01");
            string[] bills = Unzip(result)["list"].Skip(1).Select(row => (string)row[0]).ToArray();
            Assert.Contains("QMO2", bills);
            Assert.DoesNotContain("QMO3", bills);   // not sent out yet
            Assert.DoesNotContain("QMO4", bills);   // signed already
            Assert.Empty(Unzip(Call("GetTableByLabel", "BillSign_QueryBill4Sign", "Q1", "QST9", "2024-05-01", "2024-06-01"))["list"].Skip(1));
        }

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
            Assert.Equal(rows, list.Type == JTokenType.Null ? null : Rows(list));
        }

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
            Assert.Null((string)Call("ExcuteByLabel", "Check_CheckRegionID", "Q1", "QCK1", "R1", "2")["Msg"]);
            Assert.Equal("必填参数不能为空!", (string)Call("ExcuteByLabel", "Check_CheckRegionID", "Q1", "QCK1", "", "1")["Msg"]);
        }

        [Theory]
        [InlineData("1", "R1,R3", true, true, "分区[ R1 ]已存在数据, 继续提交将覆盖, 确认提交吗!")]
        [InlineData("1", "R3", true, false, "")]
        [InlineData("1", "R3,R2", false, false, "分区[ R2 ]已冻结, 不能修改!")]
        [InlineData("3", "R3", false, false, "盘点单不是[未送审]状态,不能修改盘点结果!")]
        public void RegionsAreCheckedBeforeTheirCountIsSent(string firstOrSecond, string regions, bool ok, bool ask, string message)
        {
            JObject request = Request(data.SessionKey, "Check_SubmitCheckRegionDetailCheck", "Q1", "QCK1", firstOrSecond);
            request["listDetail"] = new JArray(regions.Split(','));
            JObject result = Call("ExcuteByLabel", request);
            Assert.Equal(ok, (bool)result["IsOK"]);
            Assert.Equal(ask, (bool)result["IsAsk"]);
            Assert.Equal(message, (string)result["Msg"]);
        }

        [Theory]
        [InlineData("QCK2", "R1", "盘点单不是[已生效]状态,不能进行提交!")]
        [InlineData("QCK1", "R2", "分区[R2]存在冻结的货品资料,不能修改盘点结果!")]
        [InlineData("QCK1", "R1", "Incorrect syntax near 'IF'")]
        public void RegionCountIsRefusedForABillNotInEffectOrAFrozenRegion(string bill, string region, string message)
        {
            // The last row passes the checks: the batch that replaces the region's rows uses T-SQL
            // IF/ELSE, which the SQL Server stand-in refuses (error 102); the logic rolls back and reports it.
            JObject request = Request(data.SessionKey, "Check_SubmitCheckRegionDetail", "Q1", bill, region, "1", "QU1");
            request["table"] = JArray.FromObject(new[] { new[] { "BarCode", "Sequence", "Qty" }, new[] { "", "Q690001", "3" } });
            JObject result = Call("SubmitTableByLabel", request);
            Assert.False((bool)result["IsOK"]);
            Assert.Contains(message, (string)result["Msg"]);
            Assert.Equal("Q690001,2", Row("SELECT BarCode, Qty FROM SD_Inv_CheckFirstRegionSize WHERE CompanyID = 'Q1' AND BillNo = 'QCK1' AND RegionID = 'R1'"));
        }
    }
}
