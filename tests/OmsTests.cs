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
    /// (company O1, user OU1 with session O-SESSION-1, meeting OE1 batch 1 in progress).
    /// </summary>
    public class OmsTests
    {
        static OmsTests()
        {
            TestDb.Load("oms.sql");
        }

        /// <summary>
        /// Public fields of session O-SESSION-1; Remark1/Remark2 = meeting and batch
        /// </summary>
        private const string Session = "\"CompanyID\":\"O1\",\"UserID\":\"OU1\",\"APIKey\":\"O-APIKEY-1\",\"SessionKey\":\"O-SESSION-1\",\"Remark1\":\"OE1\",\"Remark2\":\"1\",";

        private static string Call(string operation, string request, out HttpStatusCode status)
        {
            HttpWebResponse response;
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
            Assert.Equal(HttpStatusCode.OK, status);
            return JObject.Parse(answer)[operation + "Result"];
        }

        /// <summary>
        /// The rows of a returned list (the first entry is the column titles), cells joined by "|", sorted
        /// </summary>
        private static string[] Rows(JToken list)
        {
            return list.Skip(1).Select(row => string.Join("|", row.Select(cell => (string)cell))).OrderBy(row => row).ToArray();
        }

        /// <summary>
        /// A reply of the service's error handler: 500 with the database's message
        /// </summary>
        private static void AssertServiceError(string operation, string request, string message)
        {
            HttpStatusCode status;
            string answer = Call(operation, request, out status);
            Assert.Equal(HttpStatusCode.InternalServerError, status);
            Assert.StartsWith("\"服务错误:", answer);
            Assert.Contains(message, answer);
        }

        [Fact]
        public void LoginRecordsTheClientAndReachesTheLoginProcedure()
        {
            // The login checks the user in stored procedure spOMS_Bas_UserLogin (not in this repository):
            // the SQL Server stand-in answers 2812, and the service answers through its own error handler
            AssertServiceError("GetWhenNotLoginedIn",
                "\"CompanyID\":\"O1\",\"Remark1\":\"OE1\",\"label\":\"User_UserLogin\",\"list\":[\"ou1\",\"pw\",\"O-APIKEY-LOGIN\",\"imei\",\"127.0.0.1\",\"OMS\",\"1.0\"]",
                "Could not find stored procedure 'spOMS_Bas_UserLogin'");
            DataTable action = DataAccess.ExecDataTableQuery(TestDb.ConnString, "SELECT CompanyID, Flag, ClientType FROM SDI_LoginAction WHERE APIKey = 'O-APIKEY-LOGIN'");
            Assert.Single(action.Rows);
            Assert.Equal("O1|LoginSession_OMS|OMS", string.Join("|", action.Rows[0].ItemArray));
        }

        [Fact]
        public void LoginIsRefusedWhenTheMeetingHasNoBatchInProgress()
        {
            JToken result = Result("GetWhenNotLoginedIn",
                "\"CompanyID\":\"O1\",\"Remark1\":\"OE0\",\"label\":\"User_UserLogin\",\"list\":[\"ou1\",\"pw\",\"O-APIKEY-OLD\",\"imei\",\"127.0.0.1\",\"OMS\",\"1.0\"]");
            Assert.False((bool)result["IsOK"]);
            Assert.Equal("当前订货会没有进行中批次(OM-003)!", (string)result["Msg"]);
        }

        [Fact]
        public void AdviceIsStoredWithoutLogin()
        {
            JToken result = Result("GetWhenNotLoginedIn",
                "\"CompanyID\":\"O1\",\"UserID\":\"OU1\",\"APIKey\":\"O-APIKEY-ADVICE\",\"label\":\"SDI_AdviceSubmit\",\"list\":[\"imei\",\"127.0.0.1\",\"OMS\",\"1.0\",\"款式图片太小\"]");
            Assert.True((bool)result["IsOK"]);
            Assert.Equal("款式图片太小", DataAccess.ExecuteScalar<string>(TestDb.ConnString, "SELECT AdviceContent FROM SDI_AdviceSubmit WHERE APIKey = 'O-APIKEY-ADVICE'"));
        }

        [Fact]
        public void ExcuteByLabelReachesTheBillProcedure()
        {
            // Every label of ZalbeRen's ExcuteByLabel ends in a stored procedure or a T-SQL batch:
            // spOMS_Bill_GetUserOrderCount is not in this repository (2812 from the stand-in)
            AssertServiceError("ExcuteByLabel", Session + "\"label\":\"Bill_GetUserBillCount\",\"list\":[\"OB1\"]",
                "Could not find stored procedure 'spOMS_Bill_GetUserOrderCount'");
        }

        [Fact]
        public void GetTableByLabelListsTheKindsOfTheMeetingsStyles()
        {
            JToken result = Result("GetTableByLabel", Session + "\"label\":\"Style_GetKind\",\"list\":[]");
            Assert.True((bool)result["IsOK"]);
            Assert.Equal(new[] { "Value", "Name", "Code" }, result["list"][0].Select(t => (string)t));
            Assert.Equal(new[] { "OK1|T恤|K1", "OK2|长裤|K2" }, Rows(result["list"]));
        }

        [Fact]
        public void GetTablesByLabelGivesEveryStyleFilter()
        {
            JToken result = Result("GetTablesByLabel", Session + "\"label\":\"Style_GetBasicData4Filter\",\"list\":[]");
            Assert.True((bool)result["IsOK"]);
            Assert.Equal(new[] { "OC1|主牌|C1" }, Rows(result["list0"]));
            Assert.Equal(new[] { "OK1|T恤|K1", "OK2|长裤|K2" }, Rows(result["list3"]));
            Assert.Equal(new[] { "OI1|上衣|I1" }, Rows(result["list7"]));
            Assert.Equal(new[] { "2027/03/01|2027/03/01|2027/03/01" }, Rows(result["list8"]));
        }

        [Fact]
        public void SubmitTableByLabelReachesTheAddStyleProcedure()
        {
            // Bill_Submit fills its temp tables with the colour and size quantities in a transaction, then
            // calls spOMS_Bill_AddStyle (not in this repository; 2812 from the stand-in) and rolls back
            AssertServiceError("SubmitTableByLabel", Session + "\"label\":\"Bill_Submit\",\"list\":[\"OB1\",\"OST1\",\"1\",\"99\",\"80\",\"99\",\"\"]," +
                "\"table\":[[\"\",\"\",\"\",\"\",\"\",\"\",\"SZM\",\"SZL\"],[\"C1\",\"2\",\"1\",\"3\",\"\",\"\",\"1\",\"2\"]]",
                "Could not find stored procedure 'spOMS_Bill_AddStyle'");
        }

        [Fact]
        public void SubmitTablesByLabelRunsItsLabel()
        {
            JToken result = Result("SubmitTablesByLabel", Session + "\"label\":\"aaa\",\"list\":[]");
            Assert.True((bool)result["IsOK"]);
            Assert.Equal("", (string)result["Msg"]);
        }

        [Fact]
        public void NoticesAreThoseOfTheBatchForEveryoneOrTheReceiverAfterTheLastSeen()
        {
            // {last NotifyID seen, receiver type, receiver}
            JToken result = Result("GetTableByLabel", Session + "\"label\":\"Other_GetNotify\",\"list\":[\"900\",\"1\",\"OU1\"]");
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
            JToken result = Result(operation, Session + "\"label\":\"x\",\"list\":[]");
            Assert.False((bool)result["IsOK"]);
            Assert.Equal(message, (string)result["Msg"]);
        }

        [Fact]
        public void LogoutEndsTheSession()
        {
            string session = "\"CompanyID\":\"O1\",\"UserID\":\"OU1\",\"APIKey\":\"O-APIKEY-3\",\"SessionKey\":\"O-SESSION-2\",\"Remark1\":\"OE1\",\"Remark2\":\"1\",";
            Assert.True((bool)Result("GetTableByLabel", session + "\"label\":\"Style_GetKind\",\"list\":[]")["IsOK"]);
            Assert.True((bool)Result("ExcuteByLabel", session + "\"label\":\"InvalidateSessionKey\",\"list\":[]")["IsOK"]);
            JToken result = Result("GetTableByLabel", session + "\"label\":\"Style_GetKind\",\"list\":[]");
            Assert.False((bool)result["IsOK"]);
            Assert.Equal("会话已过期,请重新登录!", (string)result["Msg"]);
        }
    }
}
