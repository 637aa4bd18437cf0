/*
 * Runs api/WMS label operations that end in shared stored procedures: each test posts as a
 * logged-in client, then checks the JSON reply and the rows the procedure left in the database.
 * The static constructor runs once for the class. It loads the warehouse and common data, then
 * logs in under a fixed API key, so every Label call reuses that one session key. Value reads a
 * single string back through DataAccess, which lets a test check what a procedure wrote as well as
 * what it answered.
 */
using System.Linq;
using DBACCESS;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// api/WMS 的作业经公共存储过程: 模块权限、称重单号、物流签收单号、系统参数(tests/data/wms.sql 的 wuser,
    /// 以及 tests/data/common.sql)
    /// </summary>
    public class CommonProcTests
    {
        /// <summary>
        /// The API key this class logs in with; Label sends it alongside the session key so the
        /// site can match each request to that session.
        /// </summary>
        private const string ApiKey = "common-proc-tests";
        private static readonly string sessionKey;

        /// <summary>
        /// The data is loaded before the login, so the login finds its user in the loaded rows; the
        /// key it returns is then shared by every test of the class.
        /// </summary>
        static CommonProcTests()
        {
            Wms.Load();
            TestDb.Load("common.sql");
            sessionKey = (string)Wms.Login(ApiKey)["SessionKey"];
        }

        /// <summary>
        /// Wraps a label and its string parameters into an authenticated request for
        /// WMS/&lt;operation&gt;; the anonymous object supplies the JSON property names label and
        /// list.
        /// </summary>
        private static JObject Label(string operation, string label, params string[] list)
        {
            return Wms.Post("WMS/" + operation, Wms.Request(ApiKey, sessionKey, new { label, list }));
        }

        private static string Value(string sql)
        {
            return DataAccess.ExecuteScalar<string>(TestDb.ConnString, sql);
        }

        [Fact]
        public void ModuleRightsAreThoseOfTheUsersRolesOnTheHandheldsModules()
        {
            // 001 sends its modules as a quoted list; a right on a module outside it stays out
            JObject reply = Label("ExcuteByLabel", "WMS_GetModuleRight", "W1", "WU1");
            Assert.True((bool)reply["IsOK"]);
            // MsgList carries two comma-joined module lists, and both are compared in order.
            Assert.Equal(new[] { "Wms_Bas_Stock,WMS_StorerUp", "Wms_Bas_Stock" }, reply["MsgList"].Values<string>());

            // 007 sends one code: a code it only begins is no match
            Assert.Equal(new[] { "SD_INV_SalOut", "SD_INV_SalOut" }, FenbeRel.LgcUser.GetModuleRight("CQ1", "CU1").MsgList);
        }

        [Fact]
        public void WeighingsOfANewConsigneeOpenTheNextWeightBill()
        {
            // Two weighings on wave CWV-1, one for each consignee the wave has not weighed yet, so
            // each one opens its own weight bill.
            Assert.True((bool)Label("ExcuteByLabel", "Weight_PostWeight", "W1", "WK1", "WU1", "CWV-1", "CCU1", "1", "3", "", "5.5", "1", "")["IsOK"]);
            Assert.True((bool)Label("ExcuteByLabel", "Weight_PostWeight", "W1", "WK1", "WU1", "CWV-1", "CCU2", "1", "2", "", "4", "1", "")["IsOK"]);

            string first = Value("SELECT BillNo FROM Wms_MaterialWeightMaster WHERE WaveBillNo = 'CWV-1' AND ConsigneeID = 'CCU1'");
            string second = Value("SELECT BillNo FROM Wms_MaterialWeightMaster WHERE WaveBillNo = 'CWV-1' AND ConsigneeID = 'CCU2'");
            // The bill number is W, six digits, the user ID, a dash and a four-digit sequence; the
            // second bill's sequence is one above the first, e.g. ...-0007 then ...-0008.
            Assert.Matches(@"^W\d{6}WU1-\d{4}$", first);
            Assert.Equal(int.Parse(first.Substring(first.Length - 4)) + 1, int.Parse(second.Substring(second.Length - 4)));
            // The weight is cast to text so it compares as the string sent: 5.5 was the weight
            // posted for CCU1.
            Assert.Equal("5.5", Value("SELECT CAST(Weight AS varchar(20)) FROM Wms_MaterialWeightDetail WHERE BillNo = '" + first + "'"));
        }

        [Fact]
        public void SigningALogisticsBillNumbersItOnce()
        {
            // Warehouse WK2 lists what the logistics bill brings from WK1.
            JToken lines = Wms.Unzip(Label("GetTableByLabel", "GetSignBillDetail", "W1", "WK2", "CFL-1"))["list"];
            // lines[0] is the header row, so each wanted column is found by name and read from the
            // first data row; the check does not depend on column order.
            Assert.Equal(new[] { "3", "WMAT1", "3" }, new[] { "BoxQty", "MaterialCode", "Qty" }.Select(c => (string)lines[1][lines[0].Values<string>().ToList().IndexOf(c)]));

            // Signing puts follow bill CFL-1 in FollowState 5 and writes the new logistics number,
            // box count 3 and that state onto move bill CMV-1.
            JObject reply = Label("ExcuteByLabel", "CreateSpringlogistics", "W1", "CFL-1", "CMV-1", "WU1", "3", "");
            Assert.True((bool)reply["IsOK"]);
            Assert.Equal("已完成签收操作！", (string)reply["Msg"]);
            string billNo = Value("SELECT BillNo FROM SD_Inv_FollowMoveReqMaster WHERE CompanyID = 'W1' AND FollowBillNo = 'CFL-1' AND FollowState = 5");
            Assert.Matches(@"^WL\d{6}wuser-001$", billNo);
            Assert.Equal(billNo + ",3,5", Value("SELECT LogisticsBillNo + ',' + CAST(BoxQty AS varchar(10)) + ',' + CAST(FollowState AS varchar(10)) FROM SD_Inv_MoveMaster WHERE CompanyID = 'W1' AND BillNo = 'CMV-1'"));

            // The same signing again is refused with the already-signed message.
            JObject again = Label("ExcuteByLabel", "CreateSpringlogistics", "W1", "CFL-1", "CMV-1", "WU1", "3", "");
            Assert.False((bool)again["IsOK"]);
            Assert.Equal("已签收，不能重复签收", (string)again["Msg"]);
        }

        /// <summary>
        /// Only CW2 with Pur_Receipt answers 1; another bill type, a company whose parameter does
        /// not allow it, or a company with no parameter all answer 0.
        /// </summary>
        [Theory]
        [InlineData("CW2", "Pur_Receipt", "1")]
        [InlineData("CW2", "Sal_Ship", "0")]
        [InlineData("CW3", "Pur_Receipt", "0")]
        [InlineData("CW9", "Pur_Receipt", "0")]
        public void RepeatedReceivingFollowsTheCompanysParameter(string companyID, string sourceBillTypeID, string answer)
        {
            // Parameter WM0002 of the company (none for CW9) allows it, for the bill types that may be received again
            JObject reply = Wms.Unzip(Label("GetTableByLabel", "WMS_ReceiptTaskDetail", companyID, "", "", sourceBillTypeID));
            // The answer comes in Msg of the unzipped table reply, not in its rows.
            Assert.Equal(answer, (string)reply["Msg"]);
        }
    }
}
