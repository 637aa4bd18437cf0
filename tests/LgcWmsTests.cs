/*
 * Tests the LgcWMS warehouse calls against the test database at TestDb.ConnString. Each test seeds
 * rows with plain SQL through Exec, or calls LgcData.Load() when it needs the W1 rows. It then
 * calls an LgcWMS entry point and reads the tables back through Query to check what was written,
 * refused or returned. Most tests use their own company ID (T1–T5), so their rows stay apart. The
 * last test runs the same operations in process and through ZenvivelI_BillClient and compares the
 * replies.
 */
using System;
using System.Data;
using System.Linq;
using System.ServiceModel;
using BrivoVio;
using BrivoVio.WmsService;
using DBACCESS;
using LgcWMS;
using Xunit;

namespace Tests
{
    /// <summary>
    /// LgcWMS 的规则(对 SQL Server 替身, 每个测试用自己的单号/储位)
    /// </summary>
    public class LgcWmsTests
    {
        /// <summary>
        /// Runs a statement without reading a result; used to seed rows before the call under test.
        /// </summary>
        private static void Exec(string sql)
        {
            DataAccess.ExecuteNonQuery(TestDb.ConnString, sql);
        }

        /// <summary>
        /// Returns the whole result set as a DataTable, so assertions can read cells by column name
        /// or index.
        /// </summary>
        private static DataTable Query(string sql)
        {
            return DataAccess.ExecDataTableQuery(TestDb.ConnString, sql);
        }

        [Fact]
        public void PersonTaskStartsOnceFinishesOnceAndStaysFinished()
        {
            LgcWMS_TaskList taskList = new LgcWMS_TaskList();
            // {CompanyID, BillNo, PersonnelID, UserID, SourceBillNo, TaskType, SourceBillTypeID, BillCon, StockID}
            string[] task = { "T1", "WV-TASK", "P01", "U01", "SO-1", "1", "Sal_Ship", "", "K1" };

            // No Wms_PickTaskPerson row exists yet, so finishing before starting gets the "not
            // started or already finished" message instead of "0".
            Assert.Equal("任务没有开始或已经完成!", taskList.ExecEspecialOperate(TestDb.ConnString, "CN", "FinishTask", task));
            // "0" is the success reply; the start creates one row keyed by task[0] and task[1]
            // (T1, WV-TASK) with TaskStatus "1" and a BegDate.
            Assert.Equal("0", taskList.ExecEspecialOperate(TestDb.ConnString, "CN", "StartTask", task));
            DataTable started = Query("SELECT Sequence, TaskStatus, BegDate FROM Wms_PickTaskPerson WHERE CompanyID = 'T1' AND BillNo = 'WV-TASK'");
            Assert.Single(started.Rows);
            Assert.Equal("1", started.Rows[0]["TaskStatus"]);
            Assert.NotEqual(DBNull.Value, started.Rows[0]["BegDate"]);

            // Finishing moves the same row to TaskStatus "2". After that, a second finish gets the
            // same message as the early one, and a start reports the task as already finished, so
            // status 2 is final.
            Assert.Equal("0", taskList.ExecEspecialOperate(TestDb.ConnString, "CN", "FinishTask", task));
            Assert.Equal("任务没有开始或已经完成!", taskList.ExecEspecialOperate(TestDb.ConnString, "CN", "FinishTask", task));
            Assert.Equal("任务已经完成!", taskList.ExecEspecialOperate(TestDb.ConnString, "CN", "StartTask", task));
            DataTable finished = Query("SELECT TaskStatus, EndDate FROM Wms_PickTaskPerson WHERE CompanyID = 'T1' AND BillNo = 'WV-TASK'");
            // Still one row: the refused calls and the finish add no rows.
            Assert.Single(finished.Rows);
            Assert.Equal("2", finished.Rows[0]["TaskStatus"]);
            Assert.NotEqual(DBNull.Value, finished.Rows[0]["EndDate"]);
        }

        [Fact]
        public void RemovableStorersGoUpTogetherOrNotAtAll()
        {
            // Company T2 gets three storers in stock K1: UP-A is used as the parent, UP-P1 and
            // UP-P2 as the children.
            Exec("INSERT INTO Wms_Bas_Storer (CompanyID, StorerID, StockID, StorerCode) VALUES ('T2', 'UP-A', 'K1', 'A'), ('T2', 'UP-P1', 'K1', 'P1'), ('T2', 'UP-P2', 'K1', 'P2')");

            // UP-NONE has no row, so the call throws with that ID in its message. The next check
            // shows UP-P1 was not attached either: no T2 storer has a ParentStorerID.
            Exception ex = Assert.ThrowsAny<Exception>(() => LgcWMS_StorerMove.StorerUp(TestDb.ConnString, "T2", "U01", "P01", "K1", "UP-A", "UP-P1,UP-NONE"));
            Assert.Contains("UP-NONE", ex.Message);
            Assert.Equal(0, Query("SELECT 1 FROM Wms_Bas_Storer WHERE CompanyID = 'T2' AND ParentStorerID IS NOT NULL").Rows.Count);

            // Here the children are given quoted and comma-separated, and the reply "2" matches
            // the two storers attached to UP-A.
            Assert.Equal("2", LgcWMS_StorerMove.StorerUp(TestDb.ConnString, "T2", "U01", "P01", "K1", "UP-A", "'UP-P1','UP-P2'"));
            // Detaching UP-P1 replies "1" and leaves UP-P2 under UP-A, as the query below checks.
            Assert.Equal("1", LgcWMS_StorerMove.StorerDown(TestDb.ConnString, "T2", "U01", "P01", "K1", "UP-P1"));
            DataTable rows = Query("SELECT StorerID FROM Wms_Bas_Storer WHERE CompanyID = 'T2' AND ParentStorerID = 'UP-A'");
            Assert.Single(rows.Rows);
            Assert.Equal("UP-P2", rows.Rows[0]["StorerID"]);
        }

        [Fact]
        public void PickRowsOfOneLocationAreSummedAgainstItsStock()
        {
            // Location INV-S holds 5 of M1 and 9 of M2, both in size Z1.
            Exec("INSERT INTO Wms_Inv_MaterialStorer (CompanyID, StockID, StorerID, MaterialID, SizeID, StorerQty) VALUES ('T3', 'K1', 'INV-S', 'M1', 'Z1', 5), ('T3', 'K1', 'INV-S', 'M2', 'Z1', 9)");
            DataTable pick = new DataTable();
            foreach (string column in new[] { "StockID", "ExpStorerID", "ExpStorerCode", "MaterialID", "MaterialCode", "SizeID", "SizeName" })
            {
                pick.Columns.Add(column, typeof(string));
            }
            pick.Columns.Add("ConfirmQty", typeof(int));
            // The two M1 rows ask 3 each at the same location: summed to 6, they exceed the 5
            // held. M2's single row of 9 equals its stock and is not reported.
            pick.Rows.Add("K1", "INV-S", "A-01", "M1", "MC1", "Z1", "XL", 3);
            pick.Rows.Add("K1", "INV-S", "A-01", "M1", "MC1", "Z1", "XL", 3);
            pick.Rows.Add("K1", "INV-S", "A-01", "M2", "MC2", "Z1", "XL", 9);
            DataSet ds = new DataSet();
            ds.Tables.Add(pick);

            // Company T3 is the first element of the parameter array; the reply's first table
            // lists only the shortfalls.
            DataTable shortRows = LgcWms_ScanPublic.Comm_CheckStorerInv(TestDb.ConnString, "CN", new[] { "T3", "" }, ds).Tables[0];

            // One shortfall row: Qty is the summed request (3 + 3 = 6) and StorerQty the stock
            // (5), both returned as decimals.
            Assert.Single(shortRows.Rows);
            Assert.Equal("A-01", shortRows.Rows[0]["StorerCode"]);
            Assert.Equal("MC1", shortRows.Rows[0]["MaterialCode"]);
            Assert.Equal(6m, shortRows.Rows[0]["Qty"]);
            Assert.Equal(5m, shortRows.Rows[0]["StorerQty"]);
        }

        [Fact]
        public void SubmitThatTheDatabaseRefusesComesBackAsAMessage()
        {
            // Callers take an empty reply as success; a failed submit must return its message.
            DataTable rows = new DataTable();
            rows.Columns.Add("CompanyID", typeof(string));
            rows.Rows.Add("T4");
            DataSet ds = new DataSet();
            ds.Tables.Add(rows);

            // The only column is CompanyID, and the database refuses the sow-task submit. The
            // reply must hold one row whose first cell is the non-empty message.
            DataSet reply = new LgcWms_ScanPublic().ExecEspecialOperate2(TestDb.ConnString, "CN", "WMS_MaterialSowTask", ds);

            Assert.Single(reply.Tables[0].Rows);
            Assert.False(string.IsNullOrEmpty(reply.Tables[0].Rows[0][0].ToString()));
        }

        [Fact]
        public void SourceBillsTakeTheirTaskStateAndThePersonsTasksAreMarkedSynchronised()
        {
            // The W1 rows read below (ship bill LSH2, person task LV-CK1) are not inserted by this
            // test; LgcData.Load() is called first.
            LgcData.Load();
            // The third array element is an INSERT into the temporary table #BillListTable. After
            // the sync, LSH2's WmsStatus is "2", the TaskType given in that row.
            string sql = "Insert Into #BillListTable (CompanyID,SourceBillNo,BillTypeID,TaskType) Values ('W1','LSH2','Sal_Ship','2')";

            LgcWMS_TaskList.SyncBillWmsStatus(TestDb.ConnString, "CN", new[] { "W1", "CN", sql });
            Assert.Equal("2", Query("SELECT WmsStatus FROM SD_Sal_ShipMaster WHERE CompanyID = 'W1' AND BillNo = 'LSH2'").Rows[0][0].ToString());

            // The fourth element is itself a quoted, comma-separated list. The call replies "0"
            // and sets SyncStatus to "1" on the LV-CK1 row.
            Assert.Equal("0", new LgcWMS_TaskList().ExecEspecialOperate(TestDb.ConnString, "CN", "UpdatePerTaskStatus", new[] { "W1", "LV-CK1", "LP1", "'','Inv_Check'", "" }));
            Assert.Equal("1", Query("SELECT SyncStatus FROM Wms_PickTaskPerson WHERE CompanyID = 'W1' AND BillNo = 'LV-CK1'").Rows[0][0]);
        }

        [Fact]
        public void ThePickedSourceBillsAreTheOnesToCheck()
        {
            LgcData.Load();
            // Every row returned for LP1 in stock WK1 must have a positive PickQty, and one row
            // must pair LV-BX1 with its source bill LSO2.
            DataTable bills = Lgc_WMS_Comm.GetPickTaskCheckData(new[] { "W1", "WMS_MaterialCheck", "LP1", "WK1" });
            Assert.Contains(bills.Rows.Cast<DataRow>(), r => (string)r["BillNo"] == "LV-BX1" && (string)r["SourceBillNo"] == "LSO2");
            Assert.All(bills.Rows.Cast<DataRow>(), r => Assert.True(Convert.ToDouble(r["PickQty"]) > 0));

            // The first row starts with the source bill LSO3 and its bill type Sal_Ship.
            DataTable sources = Lgc_WMS_Comm.GetCheckSourceBillNo(new[] { "W1", "LV-SW1", "WMS_MaterialCheck", "LP1", "WK1" });
            Assert.Equal(new object[] { "LSO3", "Sal_Ship" }, sources.Rows[0].ItemArray.Take(2));
        }

        [Fact]
        public void ReceivingByStyleReceivesTheBoxAsTheReceiptDoes()
        {
            LgcData.Load();
            DataTable box = new DataTable();
            foreach (string column in new[] { "CompanyID", "BillNo", "MaterialID", "MaterialCode", "MaterialShortName", "SizeID", "BarCode", "SizeName", "UnitID", "Qty", "PageQty", "BoxID",
                "BoxCode", "Materialtype", "VendCustID", "SourceBillNo", "SourceBillTypeID", "ReceiptType", "StockID", "PersonnelID", "Operator", "IsSysBoxCode", "InRule" })
            {
                box.Columns.Add(column, typeof(string));
            }
            // One scanned row of 3 pieces for receipt LV-IN2 with an empty BoxID. The check below
            // expects InQty 3 in Wms_PickTaskReceiptDetail and a BoxID column in the reply.
            box.Rows.Add("W1", "LV-IN2", "LM1", "LMAT1", "夹克", "LZ1", "L690001", "M", "PCS", "3", "1", "", "LR0002", "0", "", "LPO2", "Pur_Receipt", "0", "WK1", "LP1", "WU1", "true", "0");
            DataSet ds = new DataSet();
            ds.Tables.Add(box);

            DataSet reply = new LgcWms_ScanPublic().ExecEspecialOperate2(TestDb.ConnString, "CN", "spWMS_UpdateStyleRecDetail", ds);

            Assert.True(reply.Tables[0].Columns.Contains("BoxID"));
            Assert.Equal(3.0, Convert.ToDouble(Query("SELECT InQty FROM Wms_PickTaskReceiptDetail WHERE CompanyID = 'W1' AND BillNo = 'LV-IN2'").Rows[0][0]));
        }

        [Fact]
        public void RemoteBillServiceDoesTheSameWorkAsInProcess()
        {
            // WMSCallType other than "ado": 001 sends the work through WmsService.ZenvivelI_BillClient
            // with the database's DBID; the bill service stand-in (started by .ci/run) runs it.
            Exec("INSERT INTO Wms_UseStock (CompanyID, StockID, DBID) VALUES ('T5', 'K1', 'DB-T5')");
            // Box RB1 (code RBOX) in stock K1 holds one BoxType '3' line of wave WV-R. The
            // Wms_UseStock row above maps T5/K1 to DBID DB-T5, which the client sends.
            Exec("INSERT INTO Wms_MaterialBoxMaster (CompanyID, BoxID, BoxCode, StockID) VALUES ('T5', 'RB1', 'RBOX', 'K1')");
            Exec("INSERT INTO Wms_MaterialBoxDetail (CompanyID, BoxID, Sequence, WaveBillNo, BoxType, MaterialID, SizeID, BarCode, Qty) VALUES ('T5', 'RB1', 1, 'WV-R', '3', 'M1', 'Z1', '6901', 4)");
            // Company, stock and box code, passed unchanged on both paths.
            string[] box = { "T5", "K1", "RBOX" };
            ZenvivelI_BillClient client = new ZenvivelI_BillClient();

            DataTable local = Lgc_WMS_ScanPublic.ExecEspecialOperate2("MaterialTransferStock_GetBoxDetialIsTransfer", box).Tables[0];
            // The remote call names the database DB-T5, the names "LgcWMS" and "Wms_ScanPublic",
            // and the operation. Its byte reply goes through Util.ByteToDataSet, and it must equal
            // the in-process row cell for cell.
            DataTable remote = Util.ByteToDataSet(client.ExecEspecialOperate4("DB-T5", "CN", "LgcWMS", "Wms_ScanPublic", "MaterialTransferStock_GetBoxDetialIsTransfer", box)).Tables[0];
            Assert.Single(remote.Rows);
            Assert.Equal(local.Rows[0].ItemArray, remote.Rows[0].ItemArray);
            Assert.Equal("WV-R", remote.Rows[0]["WaveBillNo"]);

            // A submit the database refuses (the box was not handed over) comes back with the same message on both paths.
            DataTable master = new DataTable("Master");
            master.Columns.Add("CompanyID", typeof(string));
            master.Columns.Add("WaveBillNo", typeof(string));
            master.Rows.Add("T5", "WV-R");
            DataTable detail = new DataTable("Detail");
            detail.Columns.Add("BoxID", typeof(string));
            detail.Columns.Add("BoxCode", typeof(string));
            detail.Rows.Add("RB1", "RBOX");
            DataSet outBill = new DataSet();
            outBill.Tables.Add(master);
            outBill.Tables.Add(detail);
            // Each path gets its own Copy() of the master/detail set; the remote one goes through
            // ExecEspecialOperate3, which takes a DataSet rather than a string array.
            DataSet localError = Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_MaterialOutConfirmWCF", outBill.Copy());
            DataSet remoteError = Util.ByteToDataSet(client.ExecEspecialOperate3("DB-T5", "CN", "LgcWMS", "Wms_ScanPublic", "WMS_MaterialOutConfirmWCF", outBill.Copy()));
            Assert.Equal("箱号[RBOX]没有出库交接!", remoteError.Tables[0].Rows[0][0]);
            // The refusal names the box code RBOX and must read the same on both paths. The last
            // call sends DB-NONE, which has no Wms_UseStock row.
            Assert.Equal(localError.Tables[0].Rows[0][0], remoteError.Tables[0].Rows[0][0]);

            // A database the service does not serve is refused.
            Assert.ThrowsAny<FaultException>(() => client.ExecEspecialOperate4("DB-NONE", "CN", "LgcWMS", "Wms_ScanPublic", "MaterialTransferStock_GetBoxDetialIsTransfer", box));
        }
    }
}
