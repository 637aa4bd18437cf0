/*
 * Runs the bill and single-table logic classes directly against the test database. Each test
 * inserts its own rows with DataAccess and builds by hand the info tables the logic reads, named
 * after the data table with an A suffix. It then calls the operation and counts or reads rows
 * afterwards. Operations that succeed return "0", and refusals return their message text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DBACCESS;
using LgcPUB;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 006 LgcPUB's bill and single-table operations against the SQL Server stand-in (made-up
    /// rows, company TC1).
    /// </summary>
    public class LgcPubTests
    {
        private static int Count(string sql)
        {
            return DataAccess.ExecuteScalar<int>(TestDb.ConnString, sql);
        }

        /// <summary>Info rows of a bill's tables, as the metadata tables give them.</summary>
        private static DataTable Info(string table, string billKeyList)
        {
            // BillKeyList gives the key columns separated by semicolons, and ModuleCode
            // TestOutTran matches the audit-flow rows inserted by the test.
            DataTable info = new DataTable(table + "A");
            foreach (string c in new[] { "TableName", "DeleteTableName", "ModuleCode", "BillKeyList" })
                info.Columns.Add(c);
            info.Rows.Add(table, "", "TestOutTran", billKeyList);
            return info;
        }

        [Fact]
        public void DeletingABillRemovesItsTablesRowsAndAuditFlow()
        {
            // Bill TLOG1 has two detail rows and TLOG2 has one, and each bill has an audit-flow
            // row, so the asserts can show that only the given bill's rows go.
            DataAccess.ExecuteNonQuery(TestDb.ConnString, new List<string>
            {
                "INSERT INTO Wms_MaterialOutTranMaster (CompanyID, LogID, WaveBillNo) VALUES ('TC1', 'TLOG1', 'W1'), ('TC1', 'TLOG2', 'W2')",
                "INSERT INTO Wms_MaterialOutTranDetail (CompanyID, LogID, BoxID) VALUES ('TC1', 'TLOG1', 'B1'), ('TC1', 'TLOG1', 'B2'), ('TC1', 'TLOG2', 'B3')",
                "INSERT INTO Sys_AF_AuditFlow (CompanyID, BillKey1, BillKey2, ModuleCode, AuditResult) VALUES ('TC1', 'TC1', 'TLOG1', 'TestOutTran', '7'), ('TC1', 'TC1', 'TLOG2', 'TestOutTran', '7')"
            });
            DataSet info = new DataSet();
            info.Tables.Add(Info("Wms_MaterialOutTranMaster", "CompanyID;LogID"));
            info.Tables.Add(Info("Wms_MaterialOutTranDetail", "CompanyID;LogID"));
            DataTable master = new DataTable("Wms_MaterialOutTranMaster");
            master.Columns.Add("CompanyID");
            master.Columns.Add("LogID");
            DataRow row = master.Rows.Add("TC1", "TLOG1");

            // Given only the master row with keys TC1 and TLOG1, DelBill removes that bill's
            // master row, both of its detail rows and its audit-flow step, and leaves every row of
            // TLOG2 in place.
            Assert.Equal("0", new Lgc_Bill_Base { ModuleCode = "TestOutTran" }.DelBill(TestDb.ConnString, "CN", info, row));

            Assert.Equal(0, Count("SELECT COUNT(*) FROM Wms_MaterialOutTranMaster WHERE LogID = 'TLOG1'"));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM Wms_MaterialOutTranDetail WHERE LogID = 'TLOG1'"));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM Sys_AF_AuditFlow WHERE BillKey2 = 'TLOG1'"));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM Wms_MaterialOutTranDetail WHERE LogID = 'TLOG2'"));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM Sys_AF_AuditFlow WHERE BillKey2 = 'TLOG2'"));
        }
    
        [Fact]
        public void SingleTableRowsAreSavedSelectedAndDeleted()
        {
            DataSet meta = SqlBuildTests.Metadata("Sys_State", "a", "0",
                new[] { "StateFixFlag", "nvarchar", "1" }, new[] { "StateType", "nvarchar", "1" }, new[] { "CNStateName", "nvarchar", "0" });
            DataTable data = new DataTable("Sys_State");
            data.Columns.Add("StateFixFlag");
            data.Columns.Add("StateType");
            data.Columns.Add("CNStateName");
            data.Rows.Add("TestSingle", "1", "一");
            data.Rows.Add("TestSingle", "2", "二");
            DataSet source = new DataSet();
            source.Tables.Add(data);
            // The same condition is used to read back and to delete, and it limits both to the
            // TestSingle rows.
            IList<string> where = new List<string> { "StateFixFlag = 'TestSingle'" };

            // Save/Select read the data languages and language fields first (If Exists batches),
            // then hand on to BasicOperation.
            Lgc_Basic_SubBase single = new Lgc_Basic_SubBase { ConnString = TestDb.ConnString, ModuleCode = "TestSingle" };
            Assert.Equal("0", single.Save(TestDb.ConnString, meta, source));
            DataTable rows = single.Select(TestDb.ConnString, "CN", meta, where);
            Assert.Equal(new[] { "一", "二" }, new[] { rows.Rows[0]["CNStateName"], rows.Rows[1]["CNStateName"] });

            // Only the first row is passed, yet both TestSingle rows are gone afterwards because
            // the where list covers them both.
            Assert.Equal("0", single.Delete(TestDb.ConnString, meta, source, data.Rows[0], where));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM Sys_State WHERE StateFixFlag = 'TestSingle'"));
        }

        private static DataTable Table(string name, params string[] columns)
        {
            DataTable table = new DataTable(name);
            foreach (string c in columns)
                table.Columns.Add(c);
            return table;
        }

        [Theory]
        [InlineData("0", "TestKeyFree", "0")]
        [InlineData("0", "TestKeyTaken", "1")]
        [InlineData("1", "TestKeyTaken", "0")]
        [InlineData("1", "TestKeyFree", "1")]
        public void KeysAreCheckedByTheirProcedures(string checkType, string value, string result)
        {
            // Type 0: "1" when the key is already in a table of ReferenceTableList; type 1: "1" when no
            // row of TableName (within FixWhere) has the foreign value
            DataAccess.ExecuteNonQuery(TestDb.ConnString, "DELETE FROM Sys_State WHERE StateFixFlag = 'TestKey'; INSERT INTO Sys_State (StateFixFlag, StateType) VALUES ('TestKey', 'TestKeyTaken')");
            // Each case starts from one TestKey row whose StateType is TestKeyTaken. Sys_State
            // serves as both the reference and the foreign table, and FixWhere narrows it to the
            // TestKey rows. Type 0 with TestKeyTaken finds the key in use and gives 1. Type 1 with
            // TestKeyFree finds no matching row and also gives 1.
            DataTable info = Table("Sys_StateA", "ReferenceTableList", "KeyFieldName", "TableName", "ForeignCodeField", "FixWhere", "ForeignCodeMode");
            info.Rows.Add("Sys_State", "StateType", "Sys_State", "StateType", "StateFixFlag = 'TestKey'", "0");
            DataSet infoSet = new DataSet();
            infoSet.Tables.Add(info);
            // The data row carries only StateType, the column that KeyFieldName and
            // ForeignCodeField name.
            DataRow row = Table("Sys_State", "StateType").Rows.Add(value);

            Assert.Equal(result, BasicOperation.CheckData(TestDb.ConnString, "TC1", infoSet, row, "A", checkType));
        }

        [Fact]
        public void BillNumbersCodesAndParametersComeFromTheirProcedures()
        {
            // A number is the prefix, the date and the fourth argument, then a dash and a 4-digit
            // sequence. The sequence runs per date, so 261201 gives 0001 and then 0002, while
            // 261202 starts again at 0001.
            Assert.Equal("TB261201u-0001", LgcCommon.GetMaxBillNo(TestDb.ConnString, "TestBill", "TB", "u", "261201", 4));
            Assert.Equal("TB261201u-0002", LgcCommon.GetMaxBillNo(TestDb.ConnString, "TestBill", "TB", "u", "261201", 4));
            Assert.Equal("TB261202u-0001", LgcCommon.GetMaxBillNo(TestDb.ConnString, "TestBill", "TB", "u", "261202", 4));

            // The next ID is kept only when asked to
            Assert.Equal("00001", LgcCommon.GetMaxCode(TestDb.ConnString, "TC1", "TestObj", 1, 5));
            // With 1 the first call kept 00001, so this call sees 00002. Passing 0 does not keep
            // it, so the next call with 1 still gets 2, unpadded because the length is 0.
            Assert.Equal("00002", LgcCommon.GetMaxCode(TestDb.ConnString, "TC1", "TestObj", 0, 5));
            Assert.Equal("2", LgcCommon.GetMaxCode(TestDb.ConnString, "TC1", "TestObj", 1, 0));

            DataAccess.ExecuteNonQuery(TestDb.ConnString, "INSERT INTO Sys_ParameterDetail (CompanyID, SysParaCode, SysParaValue) VALUES ('TC1', 'TP01', '7')");
            Assert.Equal("7", LgcCommon.GetParameter(TestDb.ConnString, "TC1", "TP01"));
            // A code with no parameter row gives an empty string.
            Assert.Equal("", LgcCommon.GetParameter(TestDb.ConnString, "TC1", "TP02"));
        }

        [Fact]
        public void ProductsAndFinancialMonthsAreListed()
        {
            DataAccess.ExecuteNonQuery(TestDb.ConnString, new List<string>
            {
                "INSERT INTO SD_Mat_Season (SeasonID, SeasonCode, SeasonName) VALUES ('TSS1', 'S1', '春'), ('TSS2', 'S2', '秋')",
                "INSERT INTO SD_Mat_Material (MaterialID, MaterialCode, MaterialName, YearNo, SeasonID) VALUES ('TMA1', 'T26-01', '风衣', 2026, 'TSS1'), ('TMA2', 'T26-02', '毛衣', 2026, 'TSS2'), ('TMA3', 'T25-01', '夹克', 2025, 'TSS1')",
                "INSERT INTO Sys_FinancialMonth (CompanyID, YearMonth, BeginDate, EndDate) VALUES ('TC1', '202610', '2026-10-01', '2026-10-31'), ('TC1', '202611', '2026-11-01', '2026-11-30'), ('TC1', '202612', '2026-12-01', '2026-12-31')",
                "INSERT INTO Sys_SubSystemCarry (CompanyID, SubSystemID, LastCarryMonth) VALUES ('TC1', 'SD', '202610'), ('TC1', 'FI', '202611'), ('TC1', 'HR', '202612')"
            });
            // Of the two 2026 products only TMA1 has season 春, and an empty season name returns
            // both 2026 products but not the 2025 one.
            DataTable products = LgcCommon.GetProductInfo(TestDb.ConnString, "TC1", 2026, "春").Tables[0];
            Assert.Equal("TMA1", Assert.Single(products.Rows.Cast<DataRow>())["MaterialID"]);
            Assert.Equal(2, LgcCommon.GetProductInfo(TestDb.ConnString, "TC1", 2026, "").Tables[0].Rows.Count);

            // The months still open after each subsystem's last carry-forward; all of them for a query
            LgcBase_Query query = new LgcBase_Query { ConnString = TestDb.ConnString };
            // SD last carried 202610, which leaves 202611 and 202612 open, and FI carried 202611,
            // which leaves 202612. HR is not asked for, and the expected order is subsystem first,
            // then month.
            Assert.Equal(new[] { "FI 202612", "SD 202611", "SD 202612" }, query.GetMonthOfLastCarry("TC1", "SD|FI", "", 1).Rows.Cast<DataRow>().Select(r => r["SubSystemID"] + " " + r["YearMonth"]));
            // With mode 2, HR gets all three months even though it carried 202612.
            Assert.Equal(3, query.GetMonthOfLastCarry("TC1", "HR", "", 2).Rows.Count);
        }

        [Theory]
        [InlineData("TBA1", "0", "3")]
        [InlineData("TBA2", "单据已生成下游单据或已下发仓库，不能反审核！", "4")]
        public void ReverseAuditResetsTheBillStatusUnlessALaterBillRestsOnIt(string billNo, string answer, string status)
        {
            // A transfer bill was made from TBA2 (spSD_BackAuditCheckBill refuses); TBA1 passes it and
            // spSD_AuditBill_WF: its status goes back to 3 (Success = "0") and the step is logged
            DataAccess.ExecuteNonQuery(TestDb.ConnString, "INSERT INTO FIFA_CHK_CardCheck_M (CompanyID, BillNo, PlanBillNo, BillStatus) VALUES ('TC1', '" + billNo + "', 'TP1', '4')");
            // Both cases insert a transfer bill whose source is TBA2, so a later bill rests only
            // on TBA2.
            DataAccess.ExecuteNonQuery(TestDb.ConnString, "INSERT INTO SD_Inv_MoveMaster (CompanyID, BillNo, BillTypeID, SourceBillNo) VALUES ('TC1', 'TMV-" + billNo + "', 'Inv_MovOut', 'TBA2')");
            DataTable info = Table("FIFA_CHK_CardCheck_MA", "TableName", "BillNoFieldName", "BillCheckerField", "BillType", "BillKeyConfigFields", "BillStatusField");
            info.Rows.Add("FIFA_CHK_CardCheck_M", "BillNo", "", "TestCheck", "", "BillStatus");
            DataRow master = Table("FIFA_CHK_CardCheck_M", "CompanyID", "BillNo", "BillTypeID").Rows.Add("TC1", billNo, "TestCheck");
            DataTable audit = Table("Sys_AF_AuditFlow", "CompanyID", "BillKey1", "BillKey2", "BillKey3", "BillKey4", "BillKey5", "ModuleCode", "LevelID", "Sequence",
                "AuditResult", "AuditTime", "AuditPostil", "AuditUserID", "AuditUserName", "AuditType", "TurnAuditFlag", "SendUserID", "SendUserName", "ModifyDTM");
            // This step row has AuditResult 3, the value counted at the end, which is only present
            // when the reverse audit went through.
            DataRow step = audit.Rows.Add("TC1", "TC1", billNo, "", "", "", "TestCheck", "1", "1", "3", "2026-12-01 10:00:00", "", "TU1", "审核员", "1", "0", "", "", "2026-12-01 10:00:00");

            Assert.Equal(answer, new Lgc_Bill_Base { ModuleCode = "TestCheck" }.BackAuditBill(TestDb.ConnString, "CN", master, info, step));
            Assert.Equal(status, DataAccess.ExecuteScalar<string>(TestDb.ConnString, "SELECT BillStatus FROM FIFA_CHK_CardCheck_M WHERE BillNo = '" + billNo + "'"));
            Assert.Equal(status == "3" ? 1 : 0, Count("SELECT COUNT(*) FROM Sys_AF_AuditFlow WHERE BillKey2 = '" + billNo + "' AND AuditResult = '3'"));
        }

        [Fact]
        public void OperationLogIsWritten()
        {
            // The log type is stored by its enum name, ModifyData, ahead of the key and content.
            OperateLogHelper.WriteOperateLog(TestDb.ConnString, OperateWriteLogTypeEnum.ModifyData, "TestLogModule", "TK1", "改了", "");
            Assert.Equal("ModifyData,TK1,改了", DataAccess.ExecuteScalar<string>(TestDb.ConnString, "SELECT OperateState + ',' + LogKeyContent + ',' + LogContent FROM Sys_OperateLog WHERE ModuleCode = 'TestLogModule'"));
        }
    }
}
