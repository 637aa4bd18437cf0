/*
 * Result model carrying a query's DataTable or DataSet, plus IsCut and TotalCount.
 */
using System;
using System.Data;

namespace FenbeRel.Model
{
    /// <summary>
    /// 返回datatable类型
    /// </summary>
    public class TableModel : BaseModel
    {
        public DataTable table;

        public DataSet ds;

        public Boolean IsCut = false;

        public int TotalCount = 0;

    }
}
