/*
 * Checks the exact SQL text that MakeSql and SQLBase_AF_AuditFlow produce. Metadata builds the
 * two-table description (info, then fields) that MakeSql reads beside the data. The save test sets
 * each row's DataRowState through AcceptChanges and later edits, and MakeSql turns each state into
 * an Update, Delete or Insert. The other tests compare a generated Select or audit-flow statement
 * against one fixed string.
 */
using System.Collections.Generic;
using System.Data;
using SQLAF;
using SQLPUB;
using Xunit;

namespace Tests
{
    /// <summary>
    /// SQL text built by SQLPUB.MakeSql from the table metadata (info table + field table) and by
    /// SQLAF's audit-flow builder.
    /// </summary>
    public class SqlBuildTests
    {
        /// <summary>Metadata of one table: info row, then one row per field (name, type, OtherKeyFlag, join).</summary>
        internal static DataSet Metadata(string table, string alias, string postMode, params string[][] fields)
        {
            // The one info row fills these columns in order. DeleteTableName is always empty here.
            DataTable info = new DataTable("Info");
            foreach (string c in new[] { "TableName", "DeleteTableName", "ModuleCode", "PostMode", "TableAlias" })
                info.Columns.Add(c);
            info.Rows.Add(table, "", "TestModule", postMode, alias);
            DataTable field = new DataTable("Field");
            foreach (string c in new[] { "FieldName", "FieldType", "defaultValue", "OtherKeyFlag", "OtherKeyField", "OtherTableName", "OtherTableAlias" })
                field.Columns.Add(c);
            // Each field array holds name, type and OtherKeyFlag, then an optional join key,
            // lookup table and lookup alias. Missing trailing entries become empty strings, so a
            // plain field needs only three entries. defaultValue is always empty.
            foreach (string[] f in fields)
                field.Rows.Add(f[0], f[1], "", f[2], f.Length > 3 ? f[3] : "", f.Length > 4 ? f[4] : "", f.Length > 5 ? f[5] : "");
            DataSet ds = new DataSet();
            ds.Tables.Add(info);
            ds.Tables.Add(field);
            return ds;
        }

        /// <summary>
        /// Code (flag 1) is the key used in every Where clause below. In the expected Select,
        /// UnitCode (flag 3) is read from the main table and is the join key, while UnitName (flag
        /// 4) is read from Bas_Unit through alias u.
        /// </summary>
        private static readonly string[][] ItemFields =
        {
            new[] { "Code", "nvarchar", "1" },
            new[] { "Name", "nvarchar", "0" },
            new[] { "Qty", "int", "0" },
            new[] { "UnitCode", "varchar", "3", "UnitCode", "Bas_Unit", "u" },
            new[] { "UnitName", "nvarchar", "4", "UnitName", "Bas_Unit", "u" },
        };

        [Fact]
        public void SaveSqlInsertsAddedUpdatesChangedAndDeletesRemovedRows()
        {
            DataTable data = new DataTable("Bas_Item");
            data.Columns.Add("Code");
            data.Columns.Add("Name");
            data.Columns.Add("Qty", typeof(int));
            data.Columns.Add("UnitCode");
            data.Rows.Add("A02", "旧", 1, "PCS");
            data.Rows.Add("A03", "删", 2, "PCS");
            // AcceptChanges marks the first two rows Unchanged, so the edits below leave one
            // Modified, one Deleted and one Added row. Without it, all three would be Added and
            // produce Inserts.
            data.AcceptChanges();
            data.Rows.Add("A01", "O'Brien", 3, "BOX");
            // Only Name changes, so the expected Update sets just Name and keys the row on Code.
            data.Rows[0]["Name"] = "新";
            data.Rows[1].Delete();
            DataSet source = new DataSet();
            source.Tables.Add(data);

            IList<string> sql = new MakeSql().CreateSaveSql(Metadata("Bas_Item", "a", "0", ItemFields), source);

            // The statements come out as update, delete, insert, not in row order. nvarchar values
            // get an N prefix, varchar values get plain quotes, and the int has no quotes. The
            // apostrophe is doubled.
            Assert.Equal(new[]
            {
                "Update Bas_Item Set Name = N'新' Where Code = N'A02' ",
                "DELETE FROM Bas_Item Where Code = N'A03'",
                "Insert Into Bas_Item(Code, Name, Qty, UnitCode) Values (N'A01', N'O''Brien', 3, 'BOX')",
            }, sql);

            // A decimal field that is cleared is saved as NULL.
            DataTable price = new DataTable("Bas_Item");
            price.Columns.Add("Code");
            price.Columns.Add("Price", typeof(decimal));
            price.Rows.Add("A02", 5m);
            price.AcceptChanges();
            // Clearing a decimal with DBNull must produce NULL, not an empty quoted value.
            price.Rows[0]["Price"] = System.DBNull.Value;
            source = new DataSet();
            source.Tables.Add(price);
            Assert.Equal(new[] { "Update Bas_Item Set Price = NULL Where Code = N'A02' " },
                new MakeSql().CreateSaveSql(Metadata("Bas_Item", "a", "0", new[] { "Code", "nvarchar", "1" }, new[] { "Price", "decimal", "0" }), source));
        }

        [Fact]
        public void SelectSqlJoinsTheLookupTableAndWrapsTheCondition()
        {
            // The leading "And" of the condition is dropped, and the condition is applied to an
            // outer Select that reuses alias a over the joined inner query.
            string sql = new MakeSql().CreateSelectSql("CN", Metadata("Bas_Item", "a", "0", ItemFields), new List<string> { "And a.Qty > 0" });

            Assert.Equal("Select * From (Select a.Code, a.Name, a.Qty, a.UnitCode, u.UnitName as UnitName From Bas_Item a  Left Join Bas_Unit as u On a.UnitCode = u.UnitCode ) a Where a.Qty > 0 ", sql);
        }

        [Fact]
        public void AuditFlowSqlEscapesQuotesAndDropsTheLeadingAnd()
        {
            SQLBase_AF_AuditFlow flow = new SQLBase_AF_AuditFlow();
            // When conditions are joined, only the leading and of the first one is removed, even
            // with surrounding spaces. Quotes that are already doubled pass through unchanged.
            Assert.Equal("Delete From Sys_AF_AuditFlow Where CompanyID='C1' and BillKey1 = 'B''1' ",
                flow.Delete(new List<string> { " and CompanyID='C1'", "and BillKey1 = 'B''1'" }));
            // A leading "And" written straight against a parenthesis, with no space, is also
            // removed.
            Assert.Equal("Delete From Sys_AF_AuditFlow Where (BillKey1 = 'B1') ", flow.Delete(new List<string> { "And(BillKey1 = 'B1')" }));

            DataTable audit = new DataTable();
            foreach (string c in new[] { "CompanyID", "BillKey1", "BillKey2", "BillKey3", "BillKey4", "BillKey5", "ModuleCode", "LevelID", "Sequence", "AuditResult",
                "AuditTime", "AuditPostil", "AuditUserID", "AuditUserName", "AuditType", "TurnAuditFlag", "SendUserID", "SendUserName", "ModifyDTM" })
                audit.Columns.Add(c);
            // Values go in column order. The expected text shows the apostrophe doubled and an N
            // prefix only on the two user-name columns.
            DataRow row = audit.Rows.Add("C1", "B1", "", "", "", "", "M1", "1", "1", "7", "2024-01-02", "it's ok", "U1", "张三", "1", "0", "U2", "李四", "2024-01-02");
            string insert = flow.Insert(row);
            Assert.StartsWith("Insert Into Sys_AF_AuditFlow(CompanyID, BillKey1,", insert);
            Assert.Contains("Values('C1', 'B1', '', '', '', '', 'M1', '1', '1', '7', '2024-01-02', 'it''s ok', 'U1', N'张三', '1', '0', 'U2', N'李四', '2024-01-02')", insert);
        }
    }
}
