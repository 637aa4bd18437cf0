/*
 * Exercises api/RFID over the site: clearing a wave's open handovers by label, receiving boxes
 * into inbound bills and checking boxes out of waves. Each call posts a JSON object whose request
 * or boxDetial member carries the payload, and reads the member named after the method plus
 * Result. Only the label call needs the session; the box calls name company and personnel inside
 * the box. After each call, tests read the written rows through Wms.Query.
 */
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
            // The session key is used only by the ExecuteByLabel call.
            sessionKey = (string)Wms.Login(ApiKey)["SessionKey"];
        }

        private static JObject CheckBox(string boxCode, string barcode, string wave = "WV-CK1", string sowingNo = "SW-01")
        {
            // Fixed box size, weight, WP1 and isNeetSowing 1, with one barcode line of quantity 2.
            // Wave and sowing number default to WV-CK1 and SW-01 and are overridden by the sowing
            // tests.
            return (JObject)Wms.Post("RFID/SaveCheckBoxInfo", new
            {
                boxDetial = new
                {
                    CompanyID = "W1", WaveBillNo = wave, SowingNo = sowingNo, BoxCode = boxCode, BoxSize = "S", BoxWeight = "1.5", PersonnelID = "WP1",
                    isNeetSowing = 1, ListBoxDetail = new[] { new { Barcode = barcode, Qty = 2 } }
                }
            })["SaveCheckBoxInfoResult"];
        }

        [Fact]
        public void ExecuteByLabelClearsTheOpenHandoversOfAWave()
        {
            // The label's list is company and wave; the envelope goes inside the request member.
            JObject reply = Wms.Post("RFID/ExecuteByLabel", new { request = Wms.Request(ApiKey, sessionKey, new { label = "OutBoxConfrim_Result_FinishFailed", list = new[] { "W1", "WV-OUT2" } }) });

            Assert.True((bool)reply["ExecuteByLabelResult"]["IsOK"]);
            // The confirmed handover stays.
            DataTable left = Wms.Query("SELECT a.LogID FROM Wms_MaterialOutTranMaster a INNER JOIN Wms_MaterialOutTranDetail b ON a.CompanyID = b.CompanyID AND a.LogID = b.LogID WHERE a.CompanyID = 'W1' AND a.WaveBillNo = 'WV-OUT2'");
            // Of the wave's handovers with details, only WLOG3 remains afterward.
            Assert.Single(left.Rows);
            Assert.Equal("WLOG3", left.Rows[0][0]);
        }

        private static JObject SaveBox(string billNo, string boxCode, string receiptType = "01", string person = "WP1")
        {
            // One line of W690001, quantity 1. Receipt type defaults to 01, and the scan-rule test
            // passes an empty one.
            return (JObject)Wms.Post("RFID/SaveBoxDetail2InBill", new
            {
                boxDetial = new { CompanyID = "W1", BillNo = billNo, ReceiptType = receiptType, PersonnelID = person, BoxCode = boxCode, InRule = "", ListBoxDetail = new[] { new { Barcode = "W690001", Qty = 1 } } }
            })["SaveBoxDetail2InBillResult"];
        }

        [Fact]
        public void SaveBoxDetail2InBillReceivesByTheSuppliersDeliveryNumber()
        {
            // Empty BillNo and ReceiptType and no ListBoxDetail are refused before anything else,
            // with the fixed 004 message.
            JObject refused = (JObject)Wms.Post("RFID/SaveBoxDetail2InBill", new { boxDetial = new { CompanyID = "W1", BillNo = "", ReceiptType = "", PersonnelID = "WP1", BoxCode = "WR0011", InRule = "" } })["SaveBoxDetail2InBillResult"];
            Assert.False((bool)refused["IsOK"]);
            Assert.Equal("必填参数不能为空004", (string)refused["Msg"]);
            // An unknown personnel ID is refused, with the ID appended to the message.
            Assert.Equal("任务职员不存在!WPX", (string)SaveBox("DLV-8", "WR0014", "01", "WPX")["Msg"]);

            // DLV-8 is the supplier's number of arrival bill WPO8: a wave is made for it and the box received.
            Assert.True((bool)SaveBox("DLV-8", "WR0011")["IsOK"]);
            // The start log stores the submitted bill number in StockID and the box code in
            // ErrorCode.
            Assert.Single(Wms.Query("SELECT 1 FROM Wms_Log WHERE CompanyID = 'W1' AND StockID = 'DLV-8' AND LogFlag = 'URRFID_START' AND ErrorCode = 'WR0011'").Rows);
            // The wave is found through its contained-bill list by the arrival bill WPO8.
            DataTable line = Wms.Query("SELECT b.InQty, p.TaskStatus FROM Wms_PickTaskContainBillList a INNER JOIN Wms_PickTaskReceiptDetail b ON a.CompanyID = b.CompanyID AND a.BillNo = b.BillNo INNER JOIN Wms_PickTaskPerson p ON a.CompanyID = p.CompanyID AND a.BillNo = p.BillNo WHERE a.CompanyID = 'W1' AND a.SourceBillNo = 'WPO8'");
            // One of five received: the receiving task stays open.
            Assert.Equal(new[] { "1.00", "1" }, new[] { line.Rows[0][0].ToString(), line.Rows[0][1].ToString() });

            // An unknown delivery number is refused, with the number appended.
            Assert.Equal("没有找到对应的到货单:DLV-X", (string)SaveBox("DLV-X", "WR0012")["Msg"]);
        }

        [Fact]
        public void SaveCheckBoxInfoChecksTheBoxThenPacksIt()
        {
            // The wave packs without sowing (production wave, picking apart): the box takes the picked goods.
            JObject reply = CheckBox("WCB01", "W690001");
            Assert.True((bool)reply["IsOK"]);
            Assert.Single(Wms.Query("SELECT 1 FROM Wms_Log WHERE CompanyID = 'W1' AND StockID = 'WV-CK1' AND LogFlag = 'SaveCheckBoxInfo_START' AND ErrorCode = 'WCB01'").Rows);
            DataTable packed = Wms.Query("SELECT b.SourceBillNo, b.Qty FROM Wms_MaterialBoxMaster a INNER JOIN Wms_MaterialBoxDetail b ON a.CompanyID = b.CompanyID AND a.BoxID = b.BoxID WHERE a.CompanyID = 'W1' AND a.BoxCode = 'WCB01' AND b.BoxType = '3'");
            // The packed detail is the BoxType 3 row, sourced from WSO3 with quantity 2; the
            // comparison depends on the column's scale giving 2.00.
            Assert.Equal(new[] { "WSO3", "2.00" }, new[] { packed.Rows[0][0].ToString(), packed.Rows[0][1].ToString() });

            // Nothing picked is left for a second box.
            Assert.Equal("复核装箱数量有问题", (string)CheckBox("WCB03", "W690001")["Msg"]);
        }

        [Theory]
        [InlineData("WBOX1", "W690001", true, "已经存在复核的箱号[WBOX1]")]
        [InlineData("WCB02", "W69NONE", false, "条码[W69NONE]不存在")]
        public void SaveCheckBoxInfoRefusesAPackedBoxAndAnUnknownBarcode(string boxCode, string barcode, bool ask, string message)
        {
            JObject reply = CheckBox(boxCode, barcode);
            Assert.False((bool)reply["IsOK"]);
            // IsAsk is true for the already-checked box WBOX1 and false for the unknown barcode.
            Assert.Equal(ask, (bool)reply["IsAsk"]);
            Assert.Equal(message, (string)reply["Msg"]);
        }

        [Fact]
        public void ReceivingByScanPutsTheGoodsIntoTheCrate()
        {
            // Without a receipt type the scan rule holds (InRule 5): the box code must be a crate.
            Assert.Equal("胶框不存在!WRX01", (string)SaveBox("WPO9", "WRX01", "")["Msg"]);
            Assert.True((bool)SaveBox("WPO9", "WRC01", "")["IsOK"]);
            // The received unit lands in crate WSC1 as stock of WM1, size WZ1.
            Assert.Equal("1.00", Wms.Query("SELECT StorerQty FROM Wms_Inv_MaterialStorer WHERE CompanyID = 'W1' AND StorerID = 'WSC1' AND MaterialID = 'WM1' AND SizeID = 'WZ1'").Rows[0][0].ToString());
        }

        [Fact]
        public void ABoxIsReceivedIntoAByGoodsWaveOnce()
        {
            Assert.True((bool)SaveBox("WPO10", "WR0013")["IsOK"]);
            Assert.Equal("1.00", Wms.Query("SELECT InQty FROM Wms_PickTaskReceiptDetail WHERE CompanyID = 'W1' AND BillNo = 'WV-IN4' AND Sequence = 1").Rows[0][0].ToString());

            JObject again = SaveBox("WPO10", "WR0013");
            // A resubmitted box is answered with IsAsk set instead of a plain refusal.
            Assert.True((bool)again["IsAsk"]);
            Assert.Equal("箱号[WR0013]已经提交过了,不能再提交!", (string)again["Msg"]);
        }

        [Fact]
        public void SaveCheckBoxInfoSowsThenPacksByCustomer()
        {
            Assert.True((bool)CheckBox("WCB20", "W690001", "WV-CK2", "SW-02")["IsOK"]);
            Assert.Equal("2.00", Wms.Query("SELECT SowingQty FROM Wms_PickTaskPickDetail WHERE CompanyID = 'W1' AND BillNo = 'WV-CK2'").Rows[0][0].ToString());
            // With sowing on, SowingQty is recorded on the pick detail and the box row takes
            // customer WCU3.
            Assert.Equal("WCU3", Wms.Query("SELECT b.VendCustID FROM Wms_MaterialBoxMaster a INNER JOIN Wms_MaterialBoxDetail b ON a.CompanyID = b.CompanyID AND a.BoxID = b.BoxID WHERE a.CompanyID = 'W1' AND a.BoxCode = 'WCB20' AND b.BoxType = '3'").Rows[0][0]);

            // A quality check wave sows from QC and counts the sowing on the pick box of the same code.
            Assert.True((bool)CheckBox("WCB30", "W690001", "WV-CK3", "SW-03")["IsOK"]);
            // The QC wave records the sowing on BoxType 5 row WPB3, with quantity 2 and sowing
            // location WSW3.
            Assert.Equal("2.00,WSW3", string.Join(",", Wms.Query("SELECT SowingQty, SowingStorerID FROM Wms_MaterialBoxDetail WHERE CompanyID = 'W1' AND BoxID = 'WPB3' AND BoxType = '5'").Rows[0].ItemArray));
        }
    }
}
