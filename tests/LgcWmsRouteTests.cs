/*
 * Posts WMS warehouse operations through the site and checks their effect on the shared test data.
 * Each test submits positional string rows to a label and then queries the stock, pick, box and
 * wave tables to see what changed. Most tests then repeat or vary the call to see it refused with
 * a specific message. The data is loaded once, and the static constructor then logs in a single
 * time, so every call reuses one session key. List results come back with a header row of column
 * names followed by the data rows.
 */
using System;
using System.Data;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 测试数据 tests/data/lgcwms.sql (在 wms.sql 之后; 人员 LP1, 货品 LM1, 储位 LS1..LS5, 波次 LV-*)
    /// </summary>
    internal static class LgcData
    {
        /// <summary>
        /// Lazy runs both loads once, on the first Load call, with the base WMS data loaded ahead
        /// of this file's data.
        /// </summary>
        private static readonly Lazy<bool> data = new Lazy<bool>(() => { Wms.Load(); TestDb.Load("lgcwms.sql"); return true; });

        public static void Load()
        {
            // Reading Value is what triggers the load.
            bool loaded = data.Value;
        }

        public static object Cell(string sql)
        {
            // Returns the first cell of the first row; a query with no rows throws rather than
            // returning null.
            return Wms.Query(sql).Rows[0][0];
        }
    }

    /// <summary>
    /// api/WMS 中交给 LgcWMS 的作业: 拣货、装箱、播种、储位移动、分组拣货、删箱、生成波次、装车、出库交接、线边库调整
    /// </summary>
    public class LgcWmsRouteTests
    {
        private const string ApiKey = "lgcwms-tests";
        private static readonly string sessionKey;

        /// <summary>
        /// The data is loaded before the login so that the login can find its user, and every test
        /// of the class then shares this session.
        /// </summary>
        static LgcWmsRouteTests()
        {
            LgcData.Load();
            sessionKey = (string)Wms.Login(ApiKey)["SessionKey"];
        }

        private static JObject Call(string operation, object extra)
        {
            return Wms.Post("WMS/" + operation, Wms.Request(ApiKey, sessionKey, extra));
        }

        private static JObject Rows(string operation, string label, params string[][] list)
        {
            return Call(operation, new { label, list });
        }

        private static JObject Table(string label, params string[] list)
        {
            // Unlike Call and Rows, the reply goes through Wms.Unzip before its list is read.
            return Wms.Unzip(Call("GetTableByLabel", new { label, list }));
        }

        /// <summary>
        /// Row 0 of a list holds the column names, so each requested name is looked up there and
        /// its index is read from the given row. For example, with a header of BillNo and
        /// WaveBillNo, asking row 1 for WaveBillNo returns the second cell of the first data row. A
        /// name missing from the header gives index -1, and the read fails.
        /// </summary>
        private static string[] Row(JToken list, int row, params string[] columns)
        {
            string[] header = list[0].Values<string>().ToArray();
            return columns.Select(c => list[row][Array.IndexOf(header, c)].Value<string>()).ToArray();
        }

        [Theory]
        [InlineData("WMS_MaterialPickTask", "LV-PK1")]
        [InlineData("WMS_MaterialPickTask_0", "LV-PK2")]
        [InlineData("WMS_MaterialPickTask2", "LV-PK3")]
        [InlineData("WMS_MaterialPickTask3", "LV-PK4")]
        public void PickRecordsTheQuantityAndTakesItOutOfTheLocation(string label, string wave)
        {
            string[] line = { "W1", "WK1", "LP1", "WU1", wave, "1", "LSO1", "Sal_Ship", "LS1", "LSW1", "LC1", "", "LM1", "LMAT1", "夹克", "PCS", "LZ1", "M", "L690001", "3", "L-01" };
            if (label == "WMS_MaterialPickTask_0" || label == "WMS_MaterialPickTask2")
            {
                // These labels' rows also carry StorerID and Qty.
                line = line.Concat(new[] { "LS1", "3" }).ToArray();
            }
            string stock = "SELECT StorerQty FROM Wms_Inv_MaterialStorer WHERE CompanyID = 'W1' AND StorerID = 'LS1'";
            // LS1 is also picked from by the group test, so only the change in its stock is
            // checked.
            double before = Convert.ToDouble(LgcData.Cell(stock));

            JObject picked = Rows("SubmitTableByLabel", label, line);
            Assert.True((bool)picked["IsOK"], (string)picked["Msg"]);
            Assert.Equal(3.0, Convert.ToDouble(LgcData.Cell("SELECT PickQty FROM Wms_PickTaskPickDetail WHERE CompanyID = 'W1' AND BillNo = '" + wave + "'")));
            Assert.Equal(before - 3, Convert.ToDouble(LgcData.Cell(stock)));

            // Sending the same line again would pick more than the wave asks for, so it is refused
            // with the over-pick message for LMAT1 size M.
            JObject refused = Rows("SubmitTableByLabel", label, line);
            Assert.False((bool)refused["IsOK"]);
            Assert.Equal("货品[LMAT1]尺码[M]超出拣货数量!", (string)refused["Msg"]);
        }

        [Fact]
        public void BoxUpPacksPickedGoodsIntoANewBoxAndNoMore()
        {
            string[] line = { "W1", "WK1", "LP1", "WU1", "LV-BX1", "LM1", "LMAT1", "夹克", "LZ1", "L690001", "M", "PCS", "3", "", "LC1", "LSO2", "Sal_Ship", "", "LSW1", "", "" };

            // Index 12 is the quantity to box, and 3 of the 4 picked go into a new box coded as
            // the wave number with the suffix -001.
            Assert.True((bool)Rows("SubmitTableByLabel", "WMS_MaterialBoxUp", line)["IsOK"]);
            DataTable box = Wms.Query("SELECT a.BoxCode, b.BoxType, b.Qty FROM Wms_MaterialBoxMaster a INNER JOIN Wms_MaterialBoxDetail b ON a.CompanyID = b.CompanyID AND a.BoxID = b.BoxID WHERE a.CompanyID = 'W1' AND a.BillNo = 'LV-BX1'");
            // Numeric cells are compared as doubles whatever their column type, and strings pass
            // through unchanged.
            Assert.Equal(new object[] { "LV-BX1-001", "3", 3.0 }, box.Rows[0].ItemArray.Select(v => v is string ? v : Convert.ToDouble(v)));

            // One of the 4 picked is left to box.
            line[12] = "2";
            // With 1 left, boxing 2 is refused through the _Cust label too, and no second box
            // master appears.
            Assert.False((bool)Rows("SubmitTableByLabel", "WMS_MaterialBoxUp_Cust", line)["IsOK"]);
            Assert.Single(Wms.Query("SELECT 1 FROM Wms_MaterialBoxMaster WHERE CompanyID = 'W1' AND BillNo = 'LV-BX1'").Rows);
        }

        [Fact]
        public void SowingListsTheBoxLinesAndTakesThemAtTheirPosition()
        {
            JObject lines = Table("WMS_GetMaterialSowingData", "W1", "LP1", "LV-SW1", "LBX-S1", "WK1", "0");
            Assert.True((bool)lines["IsOK"]);
            Assert.Equal(new[] { "LSW1", "LSW-01", "0", "1" }, Row(lines["list"], 1, "ExpSowingStorerID", "ExpSowingStorerCode", "ColorType", "BoxSequence"));

            // Index 6 is the position sown to, and LS9 differs from LSW1, the position listed
            // above, so this submit is refused.
            string[] sow = { "W1", "LV-SW1", "0", "1", "LS1", "LSW1", "LS9", "LM1", "LMAT1", "夹克", "PCS", "LZ1", "M", "L690001", "LBS1", "1", "3", "LBX-S1", "WK1", "LP1", "WU1" };
            JObject wrong = Rows("SubmitTableByLabel", "WMS_MaterialSowTask", sow);
            Assert.False((bool)wrong["IsOK"]);
            Assert.Equal("货品[LMAT1]尺码[M]应播到储位[LSW1]!", (string)wrong["Msg"]);

            sow[6] = "LSW1";
            // At the expected position the sow goes through, and the quantity 3 is recorded on
            // both the pick line and box line LBS1.
            Assert.True((bool)Rows("SubmitTableByLabel", "WMS_MaterialSowTask", sow)["IsOK"]);
            Assert.Equal(3.0, Convert.ToDouble(LgcData.Cell("SELECT SowingQty FROM Wms_PickTaskPickDetail WHERE CompanyID = 'W1' AND BillNo = 'LV-SW1'")));
            Assert.Equal(3.0, Convert.ToDouble(LgcData.Cell("SELECT SowingQty FROM Wms_MaterialBoxDetail WHERE CompanyID = 'W1' AND BoxID = 'LBS1'")));
        }

        [Fact]
        public void StockGoesDownFromALocationAndUpOntoAnother()
        {
            // Index 4 sets the direction: 0 takes stock down from the location at index 5, and 1
            // puts it up onto the location at index 11. Index 10 is the quantity.
            string[] down = { "W1", "WK1", "LP1", "WU1", "0", "LS2", "LM1", "LMAT1", "夹克", "LZ1", "2", "" };
            string[] up = { "W1", "WK1", "LP1", "WU1", "1", "", "LM1", "LMAT1", "夹克", "LZ1", "2", "LS3" };

            Assert.True((bool)Rows("SubmitTableByLabel", "WMS_UpdateStorerMove", down)["IsOK"]);
            Assert.True((bool)Rows("SubmitTableByLabel", "WMS_UpdateStorerMove", up)["IsOK"]);
            DataTable stock = Wms.Query("SELECT StorerID, StorerQty FROM Wms_Inv_MaterialStorer WHERE CompanyID = 'W1' AND StorerID IN ('LS2', 'LS3') ORDER BY StorerID");
            // LS2 has 4 left after giving 2, and LS3 holds the 2 put up; ordering by StorerID
            // fixes the order LS2, LS3.
            Assert.Equal(new[] { 4.0, 2.0 }, stock.Rows.Cast<DataRow>().Select(r => Convert.ToDouble(r["StorerQty"])));

            // Nothing taken down is left to put up, and the location has 4.
            Assert.Equal("货品[LMAT1]上架数量超出下架数量!", (string)Rows("SubmitTableByLabel", "WMS_UpdateStorerMove", up)["Msg"]);
            down[10] = "5";
            // Taking 5 from LS2, which now holds 4, is refused for lack of location stock.
            Assert.Equal("货品[LMAT1]尺码[M]的储位库存不足!", (string)Rows("SubmitTableByLabel", "WMS_UpdateStorerMove", down)["Msg"]);

            // The report of the moves: where the goods came from, who moved them.
            Assert.Equal(new[] { "L-02", "wuser", "2" }, Row(Table("GetStorerCodeInfo", "W1", "WK1", "LP1", "", "", "L-02", "", "")["list"], 1, "旧储位", "用户代码", "调整数量"));
        }

        [Fact]
        public void APickingGroupTakesTheLinesItListed()
        {
            JObject lines = Table("WMS_GetPersGroupInfo", "W1", "LV-GP1", "WK1", "LSO4", "Sal_Ship", "LP1", "WU1", "2", "WMS_MaterialPick");
            string[] row = lines["list"][1].Values<string>().ToArray();
            Assert.Equal("5", Row(lines["list"], 1, "DifQty")[0]);

            // The first data line is sent back as read, except that index 12 is set to the full
            // open quantity of 5 shown in DifQty.
            row[12] = "5";
            string stock = "SELECT StorerQty FROM Wms_Inv_MaterialStorer WHERE CompanyID = 'W1' AND StorerID = 'LS1'";
            double before = Convert.ToDouble(LgcData.Cell(stock));
            Assert.True((bool)Rows("SubmitTableByLabel", "WMS_SavePersGroupInfo", row)["IsOK"]);
            Assert.Equal(before - 5, Convert.ToDouble(LgcData.Cell(stock)));
            DataTable line = Wms.Query("SELECT PersonnelID, PickQty FROM Wms_PickTaskPickDetail WHERE CompanyID = 'W1' AND BillNo = 'LV-GP1'");
            Assert.Equal("LP1", line.Rows[0]["PersonnelID"]);
            Assert.Equal(5.0, Convert.ToDouble(line.Rows[0]["PickQty"]));
            // The same line a second time is refused because none of the 5 is still open.
            Assert.False((bool)Rows("SubmitTableByLabel", "WMS_SavePersGroupInfo", row)["IsOK"]);
        }

        [Fact]
        public void AReceivedBoxIsDeletedOnce()
        {
            JObject reply = Call("ExcuteByLabel", new { label = "WMS_Receipt_DeleteBoxResult", list = new[] { "W1", "LV-IN1", "LR0001", "LP1", "WU1" } });

            Assert.True((bool)reply["IsOK"]);
            // Deleting the box takes its quantity back off both the receipt line and the person's
            // task, down to 0, and removes the box's detail rows.
            Assert.Equal(0.0, Convert.ToDouble(LgcData.Cell("SELECT InQty FROM Wms_PickTaskReceiptDetail WHERE CompanyID = 'W1' AND BillNo = 'LV-IN1'")));
            Assert.Equal(0.0, Convert.ToDouble(LgcData.Cell("SELECT InQty FROM Wms_PickTaskPerson WHERE CompanyID = 'W1' AND BillNo = 'LV-IN1'")));
            Assert.Empty(Wms.Query("SELECT 1 FROM Wms_MaterialBoxDetail WHERE CompanyID = 'W1' AND BoxID = 'LBR1'").Rows);
            JObject again = Call("ExcuteByLabel", new { label = "WMS_Receipt_DeleteBoxResult", list = new[] { "W1", "LV-IN1", "LR0001", "LP1", "WU1" } });
            // With the box gone, a second delete is refused for the same wave and box number.
            Assert.Equal("波次[LV-IN1]没有箱号[LR0001]!", (string)again["Msg"]);
        }

        [Fact]
        public void QueriesOfBoxesAndWaves()
        {
            // GetDataSetByLabel returns one list per result table, here list0 for the box and
            // list1 for its goods lines.
            JObject label = Wms.Unzip(Call("GetDataSetByLabel", new { label = "WMS_GetPrintBoxLabelData", list = new[] { "W1", "LV-SW1", "WMS_MaterialSowing", "", "", "LBX-S1", "" } }));
            Assert.Equal(new[] { "LBS1", "LBX-S1" }, Row(label["list0"], 1, "BoxID", "BoxCode"));
            Assert.Equal(new[] { "LMAT1", "M", "L690001" }, Row(label["list1"], 1, "MaterialCode", "SizeName", "BarCode"));

            // LP1's only open pick task (the others are receiving, box-up done, checks).
            JToken waves = Table("WMS_GetProjectBill", "W1", "WMS_MaterialPick", "LP1", "WK1")["list"];
            // The range starts at 1 to skip the header row, so LV-PK1 must be the only data row.
            Assert.Equal(new[] { "LV-PK1" }, Enumerable.Range(1, waves.Count() - 1).Select(i => Row(waves, i, "BillNo")[0]));
            Assert.Equal("LV-SW1", Row(Table("OUT_GetWaveInfoByBoxCode", "W1", "WK1", "LBX-S1")["list"], 1, "WaveBillNo")[0]);
        }

        [Fact]
        public void AnOutboundWaveIsMadeOfAShippingBillOnce()
        {
            // Before any wave exists, the shipping bill's lines and sizes can be read by bill
            // number and type.
            Assert.Equal(new[] { "LMAT1", "LC1" }, Row(Table("CreateTask_GetTaskDetails", "W1", "WK1", "LSH1", "Sal_Ship")["list"], 1, "MaterialCode", "VendCustID"));
            Assert.Equal(new[] { "M", "L690001" }, Row(Table("CreateTask_GetOutBillSize", "W1", "WK1", "LSH1", "Sal_Ship")["list"], 1, "SizeName", "BarCode"));

            string[] bill = { "W1", "WK1", "LP1", "WU1", "LSH1", "Sal_Ship", "LSW1" };
            JObject made = Rows("SubmitTableByLabel", "CreateTask_CreateWaveBillOut", bill);
            Assert.True((bool)made["IsOK"]);
            // On success Msg carries the new wave's bill number rather than a message, and the
            // following queries use it.
            string wave = (string)made["Msg"];
            DataTable pick = Wms.Query("SELECT p.StorerID, p.ExpStorerCode, p.MaterialCode FROM Wms_PickTaskPickDetail p INNER JOIN Wms_PickTaskOutDetail o ON o.CompanyID = p.CompanyID AND o.BillNo = p.BillNo AND o.Sequence = p.Sequence WHERE p.CompanyID = 'W1' AND p.BillNo = '" + wave + "'");
            Assert.Equal(new object[] { "LS1", "L-01", "LMAT1" }, pick.Rows[0].ItemArray);
            // Its maker picks it by SKU.
            Assert.Equal(new[] { "LMAT1" }, Row(Table("StorerPickBySku", "W1", wave, "", "LP1", "")["list"], 1, "MaterialCode"));
            // WmsStatus 1 marks the shipping bill once its wave is made, and the repeat below is
            // refused for that bill.
            Assert.Equal("1", LgcData.Cell("SELECT WmsStatus FROM SD_Sal_ShipMaster WHERE CompanyID = 'W1' AND BillNo = 'LSH1'").ToString());
            Assert.Equal("LSH1", Row(Table("Base_PickTaskSourceBill", "1", "20", "BillNo = '" + wave + "'")["list"], 1, "SourceBillNo")[0]);

            JObject again = Rows("SubmitTableByLabel", "CreateTask_CreateWaveBillOut", bill);
            Assert.False((bool)again["IsOK"]);
            Assert.Equal("单据[LSH1]不存在或已生成波次!", (string)again["Msg"]);
        }

        [Fact]
        public void HandedOverBoxesAreLoadedOnceAndOthersNot()
        {
            string[] car = { "W1", "WK1", "LP1", "WU1", "张师傅", "粤A12345", "李四" };
            string[] box = { "", "LBO1", "LBOX1", "LV-OUT1", "LSO6", "Sal_Ship", "客户一", "1", "销售发货" };

            // SubmitTablesByLabel takes one list per table: list0 holds the header with the driver
            // and plate, and list1 holds the box lines.
            Assert.True((bool)Call("SubmitTablesByLabel", new { label = "WMS_LoadCarTran_Save", list0 = new[] { car }, list1 = new[] { box } })["IsOK"]);
            Assert.Equal("张师傅", LgcData.Cell("SELECT Driver FROM Wms_MaterialLoadCardTranDetail WHERE CompanyID = 'W1' AND BoxID = 'LBO1'"));
            // Loading the same box again is refused, and so is loading LBS1, a box not handed
            // over.
            Assert.False((bool)Call("SubmitTablesByLabel", new { label = "WMS_LoadCarTran_Save", list0 = new[] { car }, list1 = new[] { box } })["IsOK"]);
            box[1] = "LBS1";
            Assert.False((bool)Call("SubmitTablesByLabel", new { label = "WMS_LoadCarTran_Save", list0 = new[] { car }, list1 = new[] { box } })["IsOK"]);
        }

        [Fact]
        public void TheHandoverPutsTheBoxesOntoTheOutLines()
        {
            string[] header = { "W1", "WK1", "LP1", "WU1", "LV-OUT1", "LSO5", "Sal_Ship" };

            JObject reply = Call("SubmitTablesByLabel", new { label = "WMS_OutTran_Save", list0 = new[] { header }, list1 = new[] { new[] { "LBO2", "LBOX2" } } });

            // Saving puts the quantity 3 of box LBO2 onto the wave's out line and sets its
            // OutStatus to 2.
            Assert.True((bool)reply["IsOK"]);
            DataTable line = Wms.Query("SELECT OutQty, OutStatus FROM Wms_PickTaskOutDetail WHERE CompanyID = 'W1' AND BillNo = 'LV-OUT1'");
            Assert.Equal(3.0, Convert.ToDouble(line.Rows[0]["OutQty"]));
            Assert.Equal("2", line.Rows[0]["OutStatus"]);
        }

        [Fact]
        public void LineSideStockMovesBetweenTwoLocations()
        {
            string[] move = { "W1", "WK1", "LS4", "LS5", "LP1", "WU1" };

            // Index 2 is the location moved from and index 3 the location moved to, and table0
            // holds goods lines whose last value is the quantity. Moving 2 leaves 3 on LS4 and 2
            // on LS5.
            JObject moved = Call("GetDataSetByDataSet", new { label = "spWMS_Inv_StorerMove2", list = move, table0 = new[] { new[] { "LM1", "LMAT1", "LZ1", "M", "2" } } });
            Assert.True((bool)moved["IsOK"]);
            DataTable stock = Wms.Query("SELECT StorerID, StorerQty FROM Wms_Inv_MaterialStorer WHERE CompanyID = 'W1' AND StorerID IN ('LS4', 'LS5') ORDER BY StorerID");
            Assert.Equal(new[] { 3.0, 2.0 }, stock.Rows.Cast<DataRow>().Select(r => Convert.ToDouble(r["StorerQty"])));

            JObject refused = Call("GetDataSetByDataSet", new { label = "spWMS_Inv_StorerMove2", list = move, table0 = new[] { new[] { "LM1", "LMAT1", "LZ1", "M", "9" } } });
            // LS4 holds 3 after the first move, so moving 9 is refused for lack of stock.
            Assert.Equal("货品[LMAT1]尺码[M]的储位库存不足!", (string)refused["Msg"]);

            // Onto itself: the stock stays.
            move[2] = "LS5";
            // With both indexes set to LS5 the call succeeds, and LS5 stays at 2.
            Assert.True((bool)Call("GetDataSetByDataSet", new { label = "spWMS_Inv_StorerMove2", list = move, table0 = new[] { new[] { "LM1", "LMAT1", "LZ1", "M", "2" } } })["IsOK"]);
            Assert.Equal(2.0, Convert.ToDouble(LgcData.Cell("SELECT StorerQty FROM Wms_Inv_MaterialStorer WHERE CompanyID = 'W1' AND StorerID = 'LS5'")));
        }

        [Fact]
        public void FinishingPickAndBoxUpClosesBothTasksOfAPackedSourceBill()
        {
            // {CompanyID, wave, source bill, its type, person, task type, MaterialID, SizeID, UserID, StockID, source bill param type}
            string[] finish = { "W1", "LV-FB1", "LSO7", "Sal_Ship", "LP3", "2", "", "", "WU1", "WK1", "0" };

            JObject done = Call("ExcuteByLabel", new { label = "WMS_FinishPickAndBoxUp", list = finish });
            Assert.True((bool)done["IsOK"], (string)done["Msg"]);
            DataTable tasks = Wms.Query("SELECT TaskStatus FROM Wms_PickTaskPerson WHERE CompanyID = 'W1' AND BillNo = 'LV-FB1' AND SourceBillNo = 'LSO7'");
            // Both of LSO7's tasks in the wave end with TaskStatus 2, and the shipping bill's
            // WmsStatus becomes 8.
            Assert.Equal(new[] { "2", "2" }, tasks.Rows.Cast<DataRow>().Select(r => r[0].ToString()));
            Assert.Equal("8", LgcData.Cell("SELECT WmsStatus FROM SD_Sal_ShipMaster WHERE CompanyID = 'W1' AND BillNo = 'LSO7'").ToString());
            // A second finish is refused because the box-up task is already complete.
            Assert.Equal("装箱任务已经完成!", (string)Call("ExcuteByLabel", new { label = "WMS_FinishPickAndBoxUp", list = finish })["Msg"]);

            // LSO8 of the wave is picked but has no box.
            finish[2] = "LSO8";
            Assert.Equal("该来源单没有产生装箱任务,不能确认!", (string)Call("ExcuteByLabel", new { label = "WMS_FinishPickAndBoxUp", list = finish })["Msg"]);
        }

        [Theory]
        [InlineData("WMS_MaterialBoxUp", "LSO7", "Sal_Ship", "1")]
        [InlineData("WMS_MaterialBoxUp", "LSO8", "Sal_Ship", "0")]
        [InlineData("WMS_MaterialBoxUp_Cust", "LC2", "LSW1", "1")]
        public void BoxUpLinesComeWithTheNumberOfBoxesPacked(string operation, string bill, string type, string boxes)
        {
            // The number of boxes comes back in Msg rather than in a list: LSO7 has 1 box and LSO8
            // has none. The _Cust case passes LC2 and LSW1 in the bill and type places.
            JObject reply = Call("GetDataSetByLabel", new { label = "WMS_GetScanTaskSearchData", list = new[] { "W1", "LV-FB1", operation, bill, type, "LP3", "WU1", "WK1" } });
            Assert.True((bool)reply["IsOK"]);
            Assert.Equal(boxes, (string)reply["Msg"]);
        }

        [Theory]
        [InlineData("LSO8", true, "")]
        [InlineData("LSO9", false, "波次[LV-FB1]的来源单[LSO9]不在待出库交接的单据中!")]
        public void ABoxUpTaskIsTakenOnlyForASourceBillNotHandedOver(string bill, bool ok, string message)
        {
            // This route reads named fields instead of a label and list. Msg is empty when the
            // task is taken, and otherwise it names the wave and source bill that is not waiting
            // for handover.
            JObject reply = Call("CheckCallProjectTask", new { PersonnelID = "LP3", StockID = "WK1", TaskType = "5", ProjectBillNo = "LV-FB1", SourceBillNo = bill, SourceBillTypeID = "Sal_Ship", calltype = "1", sourcebillparamtype = "0" });
            Assert.Equal(ok, (bool)reply["IsOK"]);
            Assert.Equal(message, (string)reply["Msg"]);
        }
    }
}
