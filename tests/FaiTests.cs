/*
 * Drives the FAI API over HTTP against the running site: each call posts JSON, reads the
 * "<operation>Result" object from the reply, and checks that reply and the database rows. FaiData
 * is an xUnit class fixture that loads fai.sql and logs in once. Every test that builds its
 * request with Request sends that session's key with company F1, user FU1 and API key FK1. Tests
 * that need a session of their own log in under another API key and put it and its key into the
 * request. Ending such a session leaves the shared one open for the other tests.
 */
using System;
using System.Linq;
using DBACCESS;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// FAI 的测试数据(tests/data/fai.sql), 每个测试类载入一次; 并以 fcheck 登录公司 F1(注册码 FK1)
    /// </summary>
    public class FaiData
    {
        /// <summary>
        /// Session key of the fixture login, taken from the last entry of the login reply's
        /// MsgList.
        /// </summary>
        public readonly string SessionKey;

        /// <summary>
        /// xUnit creates this once for FaiTests and passes the same instance to the constructor of
        /// every test.
        /// </summary>
        public FaiData()
        {
            TestDb.Load("fai.sql");
            SessionKey = (string)FaiTests.Login("fcheck", "f123", "F1", "FK1", "IMEI-F", "127.0.0.1", "FAI", "3.0")["MsgList"].Last;
        }
    }

    /// <summary>
    /// api/FAI (logic 008 LgcsFAI) over HTTP against the started site: login, the label operations
    /// and the rules they rest on.
    /// </summary>
    public class FaiTests : IClassFixture<FaiData>
    {
        private readonly FaiData data;

        public FaiTests(FaiData data)
        {
            this.data = data;
        }

        /// <summary>
        /// Wraps the request in {"request": ...}. DateParseHandling.None keeps date strings as the
        /// server sent them, so Rows compares them as text rather than as reformatted DateTime
        /// values.
        /// </summary>
        private static JObject Post(string operation, JObject request)
        {
            string answer = Site.PostJson("FAI/" + operation, new JObject(new JProperty("request", request)).ToString());
            return (JObject)JsonConvert.DeserializeObject<JObject>(answer, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None })[operation + "Result"];
        }

        /// <summary>
        /// User_UserLogin: with two values (user, password) it lists the companies; with all eight
        /// (user, password, company, APIKey, IMEI, IP, client type and version) it opens a session.
        /// </summary>
        internal static JObject Login(params string[] list)
        {
            return Post("GetWhenNotLoginedIn", new JObject { ["label"] = "User_UserLogin", ["list"] = new JArray(list) });
        }

        /// <summary>
        /// The caller's identity fields travel in the same JSON object as label and list;
        /// data.SessionKey ties the request to the fixture's login.
        /// </summary>
        private JObject Request(string label, params string[] list)
        {
            return new JObject { ["CompanyID"] = "F1", ["UserID"] = "FU1", ["APIKey"] = "FK1", ["SessionKey"] = data.SessionKey, ["label"] = label, ["list"] = new JArray(list) };
        }

        private JObject Call(string operation, string label, params string[] list)
        {
            return Post(operation, Request(label, list));
        }

        /// <summary>
        /// Drops the header row and joins each row's values with commas, and the rows with
        /// semicolons: [[h],[a,b],[c,d]] gives "a,b;c,d". A list with only its header gives "".
        /// </summary>
        private static string Rows(JToken list)
        {
            return string.Join(";", list.Skip(1).Select(row => string.Join(",", row.Select(v => (string)v))));
        }

        [Fact]
        public void LoginListsTheCompaniesThenGivesASessionKey()
        {
            // With only user and password, the reply lists the companies in list0 and opens no
            // session.
            JObject companies = Login("fcheck", "f123");
            Assert.True((bool)companies["IsOK"]);
            Assert.Equal("F1,F1,丰源资产,,,True", Rows(companies["list0"]));

            // A separate API key, FK-L, keeps this session apart from the fixture's.
            JObject login = Login("fcheck", "f123", "F1", "FK-L", "IMEI-F", "127.0.0.1", "FAI", "3.0");
            Assert.True((bool)login["IsOK"]);
            // The first four MsgList entries come from the user's records; the session key is the
            // last entry.
            Assert.Equal(new[] { "FU1", "盘点员", "FP1", "赵盘点" }, login["MsgList"].Take(4).Select(v => (string)v));
            // The newest version of the FAI client, not of another client
            Assert.Equal("FAI,F3.0", string.Join(",", login["list5"][1].Take(2)));

            JObject request = Request("DataSyn_GetPlanList", "F1");
            // The new session key is sent with the API key it was opened under.
            request["APIKey"] = "FK-L";
            request["SessionKey"] = login["MsgList"].Last;
            Assert.True((bool)Post("GetTableByLabel", request)["IsOK"]);
        }

        [Fact]
        public void ExcuteByLabelAnswersTheModulesTheUserMayBrowseAndAdd()
        {
            // The rights of the user's roles on the two modules of the card check (spWMS_GetModuleRight)
            JObject result = Call("ExcuteByLabel", "User_GetModuleRight", "F1", "FU1");
            Assert.True((bool)result["IsOK"]);
            // Two comma-joined module lists, compared in order.
            Assert.Equal(new[] { "CardCheck,CardCheckScheme", "CardCheck" }, result["MsgList"].Values<string>());
        }

        [Fact]
        public void GetTableByLabelSyncsTheCheckPlansInEffect()
        {
            JObject result = Call("GetTableByLabel", "DataSyn_GetPlanList", "F1");
            Assert.True((bool)result["IsOK"]);
            // Only plan FCS1 is returned; FCS2, which is not in effect, stays out.
            Assert.Equal("FCS1,CS1,年中盘点", Rows(result["list"]));
        }

        [Fact]
        public void GetTablesByLabelSyncsAPlanWithItsCards()
        {
            JObject result = Call("GetTablesByLabel", "DataSyn_GetPlanDetail", "F1", "FCS1");
            Assert.True((bool)result["IsOK"]);
            // list0 holds the plan header and list1 its cards, numbered by sequence.
            Assert.Equal("FCS1,2024-05-01 00:00:00,CS1,年中盘点,2024-05-01 00:00:00", Rows(result["list0"]));
            Assert.Equal("FCS1,1,FC1,A001,笔记本电脑;FCS1,2,FC2,A002,办公桌", Rows(result["list1"]));
        }

        [Theory]
        [InlineData("FCS1", true)]
        [InlineData("FCS2", false)]
        public void SubmitTableByLabelCreatesTheCheckBillOfAPlanInEffect(string plan, bool ok)
        {
            // The counted cards (after the header row) reach spFAI_CreateCardCheckBill as #FAI_CHK_Detail: the
            // bill lists every card of the plan, FC2 not counted; a plan not in effect (FCS2) gives no bill
            JObject request = Request("Bill_CreateCardCheckBill", "F1", "FU1", plan);
            // The first row names the columns; the rows after it are the counted cards.
            request["table"] = JArray.FromObject(new[] { new[] { "CardID", "Qty", "BookQty", "State" }, new[] { "FC1", "1", "1", "FAS1" } });
            JObject result = Post("SubmitTableByLabel", request);
            Assert.Equal(ok, (bool)result["IsOK"]);
            if (!ok)
            {
                Assert.Equal("保存盘点单失败!", (string)result["Msg"]);
                return;
            }
            string billNo = (string)result["Msg"];
            Assert.Matches(@"^PD\d{6}FU1-\d{4}$", billNo);
            Assert.Equal("FCS1", DataAccess.ExecuteScalar<string>(TestDb.ConnString, "SELECT PlanBillNo FROM FIFA_CHK_CardCheck_M WHERE BillNo = '" + billNo + "'"));
            // FC2 was not counted but still gets a line, with CheckQty 0 and no state; both lines
            // carry department FD1.
            Assert.Equal("FC1,1,FAS1,FD1;FC2,0,,FD1", string.Join(";", DataAccess.ExecDataTableQuery(TestDb.ConnString,
                "SELECT AssetCardID, CAST(CheckQty AS int), AssetStateID, UseDept FROM FIFA_CHK_CardCheck_D WHERE BillNo = '" + billNo + "' ORDER BY Sequence").Rows
                .Cast<System.Data.DataRow>().Select(r => string.Join(",", r.ItemArray))));
        }

        [Fact]
        public void SubmitTablesByLabelAnswersItsLabel()
        {
            // For this operation "aaa" is answered OK with an empty Msg rather than refused as an
            // unknown label.
            JObject result = Call("SubmitTablesByLabel", "aaa");
            Assert.True((bool)result["IsOK"]);
            Assert.Equal("", (string)result["Msg"]);
        }

        [Theory]
        [InlineData("fcheck", "bad", null, "密码错误")]
        [InlineData("nobody", "f123", null, "用户名不存在")]
        [InlineData("fcheck", "", null, "用户名和密码不能为空")]
        [InlineData("fcheck", "bad", "F1", "登录失败")]
        [InlineData("fcheck", "f123", "", "用户名,密码和公司为必填项")]
        public void LoginIsRefusedWithoutASession(string user, string password, string company, string message)
        {
            // The API key is different for each case, so a count of 0 under it shows that the
            // refused login opened no session.
            string apiKey = "FK-" + user + password + company;
            // A null company sends the two-value listing form; "" sends all eight values with an
            // empty company.
            JObject result = company == null ? Login(user, password) : Login(user, password, company, apiKey, "IMEI-F", "127.0.0.1", "FAI", "3.0");
            Assert.False((bool)result["IsOK"]);
            Assert.Equal(message, (string)result["Msg"]);
            Assert.Equal(0, DataAccess.ExecuteScalar<int>(TestDb.ConnString, "SELECT COUNT(*) FROM SDI_Session WHERE APIKey = '" + apiKey + "'"));
        }

        [Fact]
        public void UnknownLoginLabelIsRefused()
        {
            // Only User_UserLogin is accepted before login; the message names
            // GetByLabelNotLoginedIn, not the posted operation.
            JObject result = Post("GetWhenNotLoginedIn", new JObject { ["label"] = "User_UserLoginNoCompanyID", ["list"] = new JArray("fcheck", "f123") });
            Assert.False((bool)result["IsOK"]);
            Assert.Equal("GetByLabelNotLoginedIn:标签不存在:User_UserLoginNoCompanyID", (string)result["Msg"]);
        }

        [Fact]
        public void SessionEndsAtLogout()
        {
            // Its own API key, FK-S, means the logout below ends only this session.
            string key = (string)Login("fcheck", "f123", "F1", "FK-S", "IMEI-F", "127.0.0.1", "FAI", "3.0")["MsgList"].Last;
            Func<JObject> query = () =>
            {
                JObject request = Request("DataSyn_GetPlanList", "F1");
                request["APIKey"] = "FK-S";
                request["SessionKey"] = key;
                return Post("GetTableByLabel", request);
            };
            Assert.True((bool)query()["IsOK"]);

            JObject logout = Request("InvalidateSessionKey");
            logout["APIKey"] = "FK-S";
            logout["SessionKey"] = key;
            Assert.True((bool)Post("ExcuteByLabel", logout)["IsOK"]);
            JObject refused = query();
            Assert.False((bool)refused["IsOK"]);
            // After logout the same request is refused with error code 5010 and the
            // expired-session message.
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
            // The message starts with the name of the operation that refused the label.
            Assert.Equal(operation + ":标签不存在:NoSuchLabel", (string)result["Msg"]);
        }

        [Theory]
        [InlineData("DataSyn_GetBaseData_Personnel", "", "FP1,P01,赵盘点;FP2,P02,钱保管")]
        [InlineData("DataSyn_GetBaseData_Personnel", "2024-03-01", "FP2,P02,钱保管")]
        [InlineData("DataSyn_GetBaseData_AssetCard", "", "FAT1,FC1,A001,笔记本电脑,FD1,FD1,X1,财务部,钱保管,三楼;FAT2,FC2,A002,办公桌,FD1,FD1,,财务部,钱保管,三楼")]
        [InlineData("DataSyn_GetBaseData_AssetCard", "2024-03-01", "FAT2,FC2,A002,办公桌,FD1,FD1,,财务部,钱保管,三楼")]
        public void BaseDataSyncsInTheSystemLanguageSinceTheLastSync(string label, string since, string rows)
        {
            // SysLang CN is Lan 0 in Sys_LanInfo: the traditional Chinese rows (Lan 1) stay out; a
            // last-sync time of more than four characters keeps only what changed after it
            JObject result = Call("GetTableByLabel", label, "F1", since);
            Assert.True((bool)result["IsOK"]);
            Assert.Equal(rows, Rows(result["list"]));
            // Msg: the database time, the client's next last-sync time
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d$", (string)result["Msg"]);
        }

        [Theory]
        [InlineData("", "FAS1,S1,在用", "FAT1,T1,电脑;FAT2,T2,家具", "FD1,D1,财务部", "FUS1,U1,正常")]
        [InlineData("2024-03-01", "", "FAT2,T2,家具", "", "")]
        public void StatesTypesDepartmentsAndUseStatesSyncTogether(string since, string states, string types, string departments, string useStates)
        {
            // With a last-sync time only changed rows come back; an expected "" means that list
            // holds only its header row.
            JObject result = Call("GetTablesByLabel", "DataSyn_GetBaseData1", "F1", since);
            Assert.True((bool)result["IsOK"]);
            Assert.Equal(new[] { states, types, departments, useStates }, new[] { "list0", "list1", "list2", "list3" }.Select(list => Rows(result[list])));
        }
    }
}
