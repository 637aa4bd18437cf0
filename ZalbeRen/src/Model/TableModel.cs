/*
 * Extends BaseModel with query data: a table or dataset, a total count and a truncation flag.
 */
using System.Data;

namespace ZalbeRen.Model
{
    public class TableModel : BaseModel
    {
        public DataTable table;
        public DataSet ds;
        /// <summary>
        /// 是否被截取在前100条记录
        /// </summary>
        public bool IsCut;
        public int TotalCount;
    }
}
