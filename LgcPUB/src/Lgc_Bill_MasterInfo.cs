/*
 * Returns the bill master-info rows for one company and module as a DataTable, using the query
 * text built by SQLBase_BillMasterInfo.Select.
 */
using DBACCESS;
using SQLPUB;
using System.Data;
using System.Data.SqlClient;
namespace LgcPUB
{
    public class Lgc_Bill_MasterInfo : LgcBase
    {
        #region 1.查询当前用户的自定义字段设置(公共方法）
        public static DataTable Select(string connString, string Company, string modulecode)
        {
            return DataAccess.ExecDataTableQuery(connString, SQLBase_BillMasterInfo.Select(Company, modulecode));
        }
        #endregion
    }
}
