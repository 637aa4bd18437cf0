using System.Linq;
using DBACCESS;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// api/WMS 的分页标签（spPub_Pagination2、spQUAVABEX_GetMatSizeInfo）: 测试数据 tests/data/wms.sql 与 tests/data/paging.sql
    /// </summary>
    public class PagingTests
    {
        private const string ApiKey = "paging-tests";
        private static readonly string sessionKey;

        static PagingTests()
        {
            Wms.Load();
            TestDb.Load("paging.sql");
            sessionKey = (string)Wms.Login(ApiKey)["SessionKey"];
        }

        [Theory]
        [InlineData("Base_SizeInfo", "1", "1", "SizeCode LIKE 'PG-%'", "2", 2, "PG-M")]
        [InlineData("Base_PickTaskSourceBill", "2", "1", "BillNo = 'WV-PG1'", "2", 3, "WSRC2")]
        [InlineData("Base_PickTaskBillNo", "1", "1", "BillNo = 'WV-PK1'", "1", 1, "WV-PK1")]
        [InlineData("Base_PackageBarCodeInfo", "1", "2", "PackageID = 'PKG1'", "2", 2, "PB0001;PB0002")]
        [InlineData("Base_MatSize", "1", "10", "W1", "1", 9, "W690001")]
        public void PagedLabelsGiveOnePageAndTheTotal(string label, string page, string size, string filter, string total, int column, string values)
        {
            // page, size, WHERE text; Base_MatSize: page, size, company, stocks, modified from/to
            string[] list = label == "Base_MatSize" ? new[] { page, size, filter, "", "", "" } : new[] { page, size, filter };
            JObject reply = Wms.Unzip(Wms.Post("WMS/GetTableByLabel", Wms.Request(ApiKey, sessionKey, new { label, list })));
            Assert.True((bool)reply["IsOK"]);
            Assert.Equal(total, (string)reply["MsgList"][0]);
            Assert.Equal(values, string.Join(";", reply["list"].Skip(1).Select(row => (string)row[column])));

            // The package query numbers its rows in a transaction of its own: it ends with the call, and writers go on.
            Assert.Equal(1, DataAccess.ExecuteNonQuery(TestDb.ConnString, "UPDATE Wms_Bas_Package SET Remark = 'seen' WHERE CompanyID = 'W1' AND PackageBarCode = 'PB0003'"));
        }
    }
}
