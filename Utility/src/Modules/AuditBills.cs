/*
 * Bundles a data table of bills awaiting audit with a version-check result string and a row count,
 * in a serializable form for passing between layers.
 */
using System;
using System.Data;

namespace Utility.Modules
{
    /// <summary>
    /// 待审核单据
    /// </summary>
    [Serializable]
    public class AuditBills
    {
        public AuditBills()
        {

        }

        /// <summary>
        /// Stores the table reference as given; RowCount is kept separately and is not derived from
        /// the table, so the two may differ, for example as a total across pages.
        /// </summary>
        public AuditBills(string checkVersionNoResults, DataTable dtAuditBill, int rowCount)
        {
            this.checkVersionNoResults = checkVersionNoResults;
            this.dtAuditBill = dtAuditBill;
            this.rowCount = rowCount;
        }
        string checkVersionNoResults;

        public string CheckVersionNoResults
        {
            get { return checkVersionNoResults; }
            set { checkVersionNoResults = value; }
        }

        DataTable dtAuditBill;

        public System.Data.DataTable DTAuditBill
        {
            get { return dtAuditBill; }
            set { dtAuditBill = value; }
        }

        int rowCount;

        public int RowCount
        {
            get { return rowCount; }
            set { rowCount = value; }
        }

    }
}
