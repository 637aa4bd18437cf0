/*
 * Checks DBACCESS.DataAccess against a live SQL Server database built from the db scripts:
 * parameterised queries, procedure errors, and statements run inside and outside transactions. The
 * tests share the Sys_State table and keep their rows apart by StateFixFlag, with each flag used
 * by one test only. CountStates reads a flag's row count through the connection string. It is
 * called only after a transaction has been rolled back or committed, so it shows what that
 * transaction left behind.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using DBACCESS;
using Xunit;

namespace Tests
{
    /// <summary>
    /// DBACCESS.DataAccess 对 SQL Server 替身（CI 启动，库由 db/*.sql 建立）
    /// </summary>
    public class DataAccessTests
    {
        private static int CountStates(string flag)
        {
            return DataAccess.ExecuteScalar<int>(TestDb.ConnString, "SELECT COUNT(*) FROM Sys_State WHERE StateFixFlag = '" + flag + "'");
        }

        [Fact]
        public void SettingsRowsComeBackByParameter()
        {
            // The query LgcBase.GetSDIConfigWithSys runs for the WMS service.
            DataSet ds = DataAccess.ExecDataSetQuery(TestDb.ConnString, "SELECT CKey,CValue FROM SDI_Config WHERE SysTpye=@SysTpye AND CompanyID='' ",
                new[] { DataAccess.CreateInParam<string>("@SysTpye", DbType.String, 0, "WOS") });

            // Single fails the test if WMSCallType is missing for WOS or appears more than once.
            DataRow row = ds.Tables[0].Rows.Cast<DataRow>().Single(r => (string)r["CKey"] == "WMSCallType");
            Assert.Equal("ado", row["CValue"]);
        }

        [Fact]
        public void ProcedureNotInTheDatabaseReportsSqlServersError()
        {
            IDbDataParameter[] parameters =
            {
                DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 50, "C01"),
                DataAccess.CreateOutParam<string>("@ReturnMsg", DbType.String, 0)
            };

            // RunProc is told which output parameter to read back, but the missing procedure fails
            // first; SQL Server's own error text reaches the caller in the exception message.
            Exception ex = Assert.ThrowsAny<Exception>(() => DataAccess.RunProc(TestDb.ConnString, "spTest_NotInTheDatabase", parameters, "@ReturnMsg"));
            Assert.Contains("Could not find stored procedure 'spTest_NotInTheDatabase'", ex.Message);
        }

        [Fact]
        public void RolledBackTransactionLeavesNothingAfterAFailedProcedure()
        {
            // Connection and transaction are opened by hand so the insert can be counted inside
            // the transaction (inside = 1) before it is rolled back.
            IDbConnection conn = DataAccess.GetConn(TestDb.ConnString);
            IDbTransaction tran = DataAccess.OpenTrans(conn);
            int added = DataAccess.TranExecuteNonQuery(tran, "INSERT INTO Sys_State (StateFixFlag, StateType, CNStateName) VALUES (@Flag, @Type, @Name)", new[]
            {
                DataAccess.CreateInParam<string>("@Flag", DbType.String, 50, "TestRollback"),
                DataAccess.CreateInParam<string>("@Type", DbType.String, 20, "1"),
                DataAccess.CreateInParam<string>("@Name", DbType.String, 100, "回滚")
            });
            int inside = DataAccess.TranExecuteScalar<int>(tran, "SELECT COUNT(*) FROM Sys_State WHERE StateFixFlag = 'TestRollback'");
            // A procedure failing inside the transaction reaches the caller as the SqlException
            // itself, and the caller rolls back.
            object[] outputs;
            // TranRunProc returns the named outputs through outputs; here the call throws before
            // any are set.
            SqlException failed = Assert.Throws<SqlException>(() => DataAccess.TranRunProc("spTest_NotInTheDatabase",
                new[] { DataAccess.CreateOutParam<int>("@RowCount", DbType.Int32, 0) }, tran, new[] { "@RowCount" }, out outputs));
            // The caller rolls back after the exception; the insert is undone, so CountStates
            // later finds 0.
            tran.Rollback();
            DataAccess.Close(conn);

            Assert.Equal(1, added);
            Assert.Equal(1, inside);
            // 2812 is SQL Server's error number for a stored procedure that cannot be found.
            Assert.Equal(2812, failed.Number);
            Assert.Equal(0, CountStates("TestRollback"));
        }

        [Fact]
        public void StatementListRunsInBatchesOfThirtyAsOneTransaction()
        {
            // Clears rows from earlier runs, so the counts of 31 and 0 still hold when the test is
            // repeated.
            DataAccess.ExecuteNonQuery(TestDb.ConnString, "DELETE FROM Sys_State WHERE StateFixFlag IN ('TestBatchOk', 'TestBatchFail')");
            // Builds 31 inserts for one flag, with StateType 1 to 31.
            Func<string, List<string>> inserts = flag => Enumerable.Range(1, 31)
                .Select(i => string.Format("INSERT INTO Sys_State (StateFixFlag, StateType) VALUES ('{0}', '{1}')", flag, i)).ToList();

            // 31 statements go as two batches (30 and 1); the rows of both are counted.
            Assert.Equal(31, DataAccess.ExecuteNonQuery(TestDb.ConnString, inserts("TestBatchOk")));

            // The second batch fails (NULL into a NOT NULL column): the first batch is rolled back too.
            List<string> failing = inserts("TestBatchFail");
            // Index 30 is the 31st statement, the only one in the second batch.
            failing[30] = "INSERT INTO Sys_State (StateFixFlag, StateType) VALUES ('TestBatchFail', NULL)";
            Assert.ThrowsAny<Exception>(() => DataAccess.ExecuteNonQuery(TestDb.ConnString, failing));
            // Still 31 after the failure: the earlier rows are untouched, and none of the failing
            // list's first 30 rows stayed.
            Assert.Equal(31, CountStates("TestBatchOk"));
            Assert.Equal(0, CountStates("TestBatchFail"));

            // In the caller's transaction a statement that ends in a name is kept apart from the next one.
            using (IDbConnection conn = DataAccess.GetConn(TestDb.ConnString))
            {
                IDbTransaction tran = DataAccess.OpenTrans(conn);
                // The DELETE ends in the column name StateType and removes all 31 TestBatchOk
                // rows, since StateType = StateType holds for each non-null value; the INSERT then
                // adds one row.
                DataAccess.TranExecuteNonQuery(tran, new List<string> { "DELETE FROM Sys_State WHERE StateFixFlag = 'TestBatchOk' AND StateType = StateType", "INSERT INTO Sys_State (StateFixFlag, StateType) VALUES ('TestBatchOk', '1')" });
                tran.Commit();
            }
            // 31 rows deleted and one inserted leave a count of 1.
            Assert.Equal(1, CountStates("TestBatchOk"));
        }
    }
}
