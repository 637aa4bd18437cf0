using System.Data;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// api/RFID 的作业(请求包在 "request" / "boxDetial" 里), 经 IIS 替身上的站点; 数据同 api/WMS (tests/data/wms.sql)
    /// </summary>
    public class RfidTests
    {
        private const string ApiKey = "rfid-tests";
        private static readonly string sessionKey;

        static RfidTests()
        {
            Wms.Load();
            sessionKey = (string)Wms.Login(ApiKey)["SessionKey"];
        }

        private static JObject CheckBox(string boxCode, string barcode)
        {
            return (JObject)Wms.Post("RFID/SaveCheckBoxInfo", new
            {
                boxDetial = new
                {
                    CompanyID = "W1", WaveBillNo = "WV-CK1", SowingNo = "SW-01", BoxCode = boxCode, BoxSize = "S", BoxWeight = "1.5", PersonnelID = "WP1",
                    isNeetSowing = 1, ListBoxDetail = new[] { new { Barcode = barcode, Qty = 2 } }
                }
            })["SaveCheckBoxInfoResult"];
        }

        [Fact]
        public void ExecuteByLabelClearsTheOpenHandoversOfAWave()
        {
            JObject reply = Wms.Post("RFID/ExecuteByLabel", new { request = Wms.Request(ApiKey, sessionKey, new { label = "OutBoxConfrim_Result_FinishFailed", list = new[] { "W1", "WV-OUT2" } }) });

            Assert.True((bool)reply["ExecuteByLabelResult"]["IsOK"]);
            // The confirmed handover stays.
            DataTable left = Wms.Query("SELECT a.LogID FROM Wms_MaterialOutTranMaster a INNER JOIN Wms_MaterialOutTranDetail b ON a.CompanyID = b.CompanyID AND a.LogID = b.LogID WHERE a.CompanyID = 'W1' AND a.WaveBillNo = 'WV-OUT2'");
            Assert.Single(left.Rows);
            Assert.Equal("WLOG3", left.Rows[0][0]);
        }

        [Fact]
        public void SaveBoxDetail2InBillNeedsItsFieldsAndEndsAtTheTaskQuery()
        {
            JObject refused = (JObject)Wms.Post("RFID/SaveBoxDetail2InBill", new { boxDetial = new { CompanyID = "W1", BillNo = "", ReceiptType = "", PersonnelID = "WP1", BoxCode = "WR0011", InRule = "" } })["SaveBoxDetail2InBillResult"];
            Assert.False((bool)refused["IsOK"]);
            Assert.Equal("必填参数不能为空004", (string)refused["Msg"]);

            // The task query of a received box is a T-SQL batch (variables, IF): the stand-in
            // refuses it with error 102, after the scan's start is logged.
            string error = Site.PostJson("RFID/SaveBoxDetail2InBill", JObject.FromObject(new
            {
                boxDetial = new { CompanyID = "W1", BillNo = "WPO8", ReceiptType = "01", PersonnelID = "WP1", BoxCode = "WR0011", InRule = "", ListBoxDetail = new[] { new { Barcode = "W690001", Qty = 1 } } }
            }).ToString());
            Assert.StartsWith("\"服务错误:", error);
            Assert.Contains("Incorrect syntax near 'DECLARE'", error);
            Assert.Single(Wms.Query("SELECT 1 FROM Wms_Log WHERE CompanyID = 'W1' AND StockID = 'WPO8' AND LogFlag = 'URRFID_START' AND ErrorCode = 'WR0011'").Rows);
        }

        [Fact]
        public void SaveCheckBoxInfoChecksTheBoxThenPacksIt()
        {
            // The wave packs without sowing (production wave, picking apart); every check passes
            // and the packing reaches spWMS_GetBoxUpParam (not in this repository).
            JObject reply = CheckBox("WCB01", "W690001");
            Assert.False((bool)reply["IsOK"]);
            Assert.Contains("Could not find stored procedure 'spWMS_GetBoxUpParam'", (string)reply["Msg"]);
            Assert.Single(Wms.Query("SELECT 1 FROM Wms_Log WHERE CompanyID = 'W1' AND StockID = 'WV-CK1' AND LogFlag = 'SaveCheckBoxInfo_START' AND ErrorCode = 'WCB01'").Rows);
        }

        [Theory]
        [InlineData("WBOX1", "W690001", true, "已经存在复核的箱号[WBOX1]")]
        [InlineData("WCB02", "W69NONE", false, "条码[W69NONE]不存在")]
        public void SaveCheckBoxInfoRefusesAPackedBoxAndAnUnknownBarcode(string boxCode, string barcode, bool ask, string message)
        {
            JObject reply = CheckBox(boxCode, barcode);
            Assert.False((bool)reply["IsOK"]);
            Assert.Equal(ask, (bool)reply["IsAsk"]);
            Assert.Equal(message, (string)reply["Msg"]);
        }
    }
}
