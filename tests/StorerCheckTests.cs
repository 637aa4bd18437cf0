/*
 * Drives the running site's WMS label operations for location stock checks, covering both the
 * normal flow and the ByBig flow. The static constructor loads the test data and logs in once, and
 * every test reuses that one session key through Call. Each test asserts the reply's IsOK and Msg,
 * then queries the database to check the rows the operation wrote. Array arguments are positional,
 * so their order is part of each call's contract.
 */
using System;
using System.Data;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 储位盘点(api/WMS): 加储位、按条码提交清点、盘点储位列表; 普通盘点和大件盘点(ByBig), 数据 tests/data/lgcwms.sql
    /// </summary>
    public class StorerCheckTests
    {
        /// <summary>
        /// The same key is used to log in and to sign every request.
        /// </summary>
        private const string ApiKey = "storercheck-tests";
        private static readonly string sessionKey;

        static StorerCheckTests()
        {
            // Running in the static constructor makes data loading and login happen once for the
            // class, before its first test.
            LgcData.Load();
            sessionKey = (string)Wms.Login(ApiKey)["SessionKey"];
        }

        /// <summary>
        /// Call adds the "WMS/" prefix and wraps the payload together with the key and the shared
        /// session.
        /// </summary>
        private static JObject Call(string operation, object extra)
        {
            return Wms.Post("WMS/" + operation, Wms.Request(ApiKey, sessionKey, extra));
        }

        /// <summary>
        /// The first element of list holds the column names, and the rest are data rows. From each
        /// row Storers picks StorerCode, Flag and Qty, in that order, skipping any not in the
        /// header. A list without Qty gives pairs, such as {"L-01","1"}, and a ByBig list gives
        /// triples.
        /// </summary>
        private static string[][] Storers(JToken list)
        {
            string[] header = list[0].Values<string>().ToArray();
            return list.Skip(1).Select(r => new[] { "StorerCode", "Flag", "Qty" }.Where(header.Contains)
                .Select(c => r[Array.IndexOf(header, c)].Value<string>()).ToArray()).ToArray();
        }

        [Fact]
        public void ALocationIsAddedCountedAndListed()
        {
            // L-02 is a storage location no one counts yet; LMAT1 meets a condition on its code.
            Assert.Equal("LS2", (string)Call("ExcuteByLabel", new { label = "WMS_CheckWmsStorer", list = new[] { "W1", "WK1", "L-02", "LV-CK2", "LCK1" } })["Msg"]);
            // The same condition check passes for LMAT1 and fails for an unknown code.
            Assert.True((bool)Call("ExcuteByLabel", new { label = "WMS_StoreCheck_CheckCheckMaterialCondition", list = new[] { "W1", "LM1", "And MaterialCode = 'LMAT1'" } })["IsOK"]);
            Assert.False((bool)Call("ExcuteByLabel", new { label = "WMS_StoreCheck_CheckCheckMaterialCondition", list = new[] { "W1", "LM1", "And MaterialCode = 'X'" } })["IsOK"]);
            // Adding L-02 under LS2 to wave LV-CK2 creates a detail row whose Sequence is then
            // read back as 00002.
            Assert.True((bool)Call("ExcuteByLabel", new { label = "Wms_addStorerForCheck", list = new[] { "W1", "LV-CK2", "", "LS2", "L-02", "LP1" } })["IsOK"]);
            Assert.Equal("00002", LgcData.Cell("SELECT Sequence FROM Wms_PickTaskCheckDetail WHERE CompanyID = 'W1' AND BillNo = 'LV-CK2' AND StorerID = 'LS2'"));

            string[] master = { "W1", "WK1", "LV-CK2", "WU1", "LP1", "LS1", "L-01" };
            // list0 carries one master row (company, warehouse, wave, user, LP1, location ID and
            // code), and list1 carries barcode and quantity pairs.
            JObject counted = Call("SubmitTablesByLabel", new { label = "StorerCheck_Submit", list0 = new[] { master }, list1 = new[] { new[] { "L690001", "2" } } });
            Assert.True((bool)counted["IsOK"], (string)counted["Msg"]);
            DataTable log = Wms.Query("SELECT LogID, MaterialCode, Qty FROM Wms_MaterialCheckLog WHERE CompanyID = 'W1' AND WaveBillNo = 'LV-CK2'");
            // The log ID is the company ID followed by ten digits.
            Assert.Matches("^W1[0-9]{10}$", (string)log.Rows[0]["LogID"]);
            Assert.Equal("LMAT1", log.Rows[0]["MaterialCode"]);
            // The person's InQty equals the quantity of 2 just submitted.
            Assert.Equal(2.0, Convert.ToDouble(LgcData.Cell("SELECT InQty FROM Wms_PickTaskPerson WHERE CompanyID = 'W1' AND BillNo = 'LV-CK2'")));

            // An unknown barcode is rejected with a message that names it.
            JObject unknown = Call("SubmitTablesByLabel", new { label = "StorerCheck_Submit", list0 = new[] { master }, list1 = new[] { new[] { "L699999", "1" } } });
            Assert.Equal("条码[L699999]不存在!", (string)unknown["Msg"]);

            JObject storers = Wms.Unzip(Call("GetTableByLabel", new { label = "WMS_StoreCheck_GetProjectCheckStorer", list = new[] { "W1", "LV-CK2", "", "0", "LP1", "LCK1" } }));
            Assert.Equal(new[] { "1", "BarCode" }, storers["MsgList"].Values<string>());
            // L-01 has Flag 1 after its count, while L-02 was only added and has Flag 0.
            Assert.Equal(new[] { new[] { "L-01", "1" }, new[] { "L-02", "0" } }, Storers(storers["list"]));
        }

        [Fact]
        public void ACountByMaterialReplacesThePersonsCountAtTheLocation()
        {
            // By position, 4 is the material ID, 8 the size ID, 9 the barcode, 10 the quantity and
            // 15 the location ID. Position 2 names a log table, yet the log stores Inv_Check as
            // the source type.
            string[] mat = { "W1", "", "WMS_StoreCheckLog", "WK1", "LM1", "LMAT1", "夹克", "PCS", "LZ1", "L690001", "4", "0", "LCK1", "", "LP1", "LS3", "L-03", "LV-CK2", "WU1" };

            Assert.True((bool)Call("SubmitTableByLabel", new { label = "StorerCheck_Submit4Mat", list = new[] { mat } })["IsOK"]);
            // Without material and size: those of the barcode.
            mat[10] = "6";
            // With material and size blanked, the second submit must take both from barcode
            // L690001.
            mat[4] = mat[8] = "";
            Assert.True((bool)Call("SubmitTableByLabel", new { label = "StorerCheck_Submit4Mat", list = new[] { mat } })["IsOK"]);

            DataTable log = Wms.Query("SELECT Qty, SourceBillTypeID, MaterialID, SizeID FROM Wms_MaterialCheckLog WHERE CompanyID = 'W1' AND WaveBillNo = 'LV-CK2' AND StorerID = 'LS3'");
            // There is one row with Qty 6, not 10, so the second count replaced the first count of
            // 4.
            Assert.Single(log.Rows);
            Assert.Equal(6.0, Convert.ToDouble(log.Rows[0]["Qty"]));
            // Skip(1) drops Qty so the remaining three columns are compared.
            Assert.Equal(new object[] { "Inv_Check", "LM1", "LZ1" }, log.Rows[0].ItemArray.Skip(1));
        }

        [Fact]
        public void ALargeGoodsLocationIsAddedCountedAndListed()
        {
            Assert.True((bool)Call("ExcuteByLabel", new { label = "Wms_addStorerForCheckByBig", list = new[] { "W1", "LV-CK1", "LCK1", "LS2", "L-02", "LP1" } })["IsOK"]);

            string[] master = { "W1", "WK1", "LV-CK1", "WU1", "LP1", "LS1", "L-01" };
            Assert.True((bool)Call("SubmitTablesByLabel", new { label = "StorerCheckByBig_Submit", list0 = new[] { master }, list1 = new[] { new[] { "L690001", "3" } } })["IsOK"]);
            string[] mat = { "W1", "", "Inv_Check", "WK1", "LM1", "LMAT1", "夹克", "PCS", "LZ1", "L690001", "2", "0", "LCK1", "", "LP1", "LS2", "L-02", "LV-CK1", "WU1" };
            Assert.True((bool)Call("SubmitTableByLabel", new { label = "StorerCheck_Submit4MatByBig", list = new[] { mat } })["IsOK"]);
            DataTable log = Wms.Query("SELECT Sequence, StorerCode, Qty FROM Wms_PickTaskStockCheckLog WHERE CompanyID = 'W1' AND WaveBillNo = 'LV-CK1' ORDER BY Sequence");
            // Log sequences are W1 followed by eight digits, numbered in submit order: the barcode
            // count first, then the material count.
            Assert.Equal(new[] { "W100000001", "W100000002" }, log.Rows.Cast<DataRow>().Select(r => (string)r["Sequence"]));
            // InQty is 3 from the barcode count plus 2 from the material count.
            Assert.Equal(5.0, Convert.ToDouble(LgcData.Cell("SELECT InQty FROM Wms_PickTaskPerson WHERE CompanyID = 'W1' AND BillNo = 'LV-CK1'")));

            JObject storers = Wms.Unzip(Call("GetTableByLabel", new { label = "WMS_StoreCheck_GetProjectCheckStorerByBig", list = new[] { "W1", "LV-CK1", "", "0", "LP1", "LCK1" } }));
            // Both locations come back with Flag 1 and their own counted Qty, with L-02 first.
            Assert.Equal(new[] { new[] { "L-02", "1", "2" }, new[] { "L-01", "1", "3" } }, Storers(storers["list"]));
        }

        [Theory]
        [InlineData("StorerCheckByBig_Submit")]
        [InlineData("StorerCheck_Submit4MatByBig")]
        public void AConfirmedCheckTakesNoMoreCounts(string label)
        {
            // Wave LV-CK3 is already confirmed in the data, so both ByBig submit paths must be
            // refused.
            string[] master = { "W1", "WK1", "LV-CK3", "WU1", "LP1", "LS1", "L-01" };
            string[] mat = { "W1", "", "Inv_Check", "WK1", "LM1", "LMAT1", "夹克", "PCS", "LZ1", "L690001", "2", "0", "LCK1", "", "LP1", "LS1", "L-01", "LV-CK3", "WU1" };

            // The barcode label takes a master table plus a barcode list, while the material label
            // takes a single table.
            JObject reply = label == "StorerCheckByBig_Submit"
                ? Call("SubmitTablesByLabel", new { label, list0 = new[] { master }, list1 = new[] { new[] { "L690001", "1" } } })
                : Call("SubmitTableByLabel", new { label, list = new[] { mat } });

            Assert.False((bool)reply["IsOK"]);
            Assert.Equal("盘点波次已经确认,不能再提交盘点数据!", (string)reply["Msg"]);
        }
    }
}
