using System;
using System.Collections.Generic;
using System.Data;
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
            DataTable info = new DataTable(table + "A");
            foreach (string c in new[] { "TableName", "DeleteTableName", "ModuleCode", "BillKeyList" })
                info.Columns.Add(c);
            info.Rows.Add(table, "", "TestOutTran", billKeyList);
            return info;
        }

        [Fact]
        public void DeletingABillRemovesItsTablesRowsAndAuditFlow()
        {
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
            IList<string> where = new List<string> { "StateFixFlag = 'TestSingle'" };

            // Lgc_Basic_SubBase.Save/Select hand on to these after reading the data-language
            // tables (an If Exists batch the stand-in does not run).
            BasicOperation.Save(TestDb.ConnString, meta, source);
            DataTable rows = BasicOperation.Select(TestDb.ConnString, "CN", meta, where);
            Assert.Equal(new[] { "一", "二" }, new[] { rows.Rows[0]["CNStateName"], rows.Rows[1]["CNStateName"] });

            Lgc_Basic_SubBase single = new Lgc_Basic_SubBase { ConnString = TestDb.ConnString, ModuleCode = "TestSingle" };
            Assert.Equal("0", single.Delete(TestDb.ConnString, meta, source, data.Rows[0], where));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM Sys_State WHERE StateFixFlag = 'TestSingle'"));
        }
    }
}
