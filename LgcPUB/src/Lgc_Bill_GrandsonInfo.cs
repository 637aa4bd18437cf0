/*
 * Returns the bill grandson-info rows for one company and module as a DataTable, using the query
 * text that SQLBase_BillGrandsonInfo.Select builds.
 */
using DBACCESS;
using SQLPUB;
using System.Data;
using System.Data.SqlClient;
namespace LgcPUB
{
    public class Lgc_Bill_GrandsonInfo : LgcBase
    {
        #region 1.查询当前用户的自定义字段设置(公共方法）
        public static DataTable Select(string connString, string Company, string modulecode)
        {
            return DataAccess.ExecDataTableQuery(connString, SQLBase_BillGrandsonInfo.Select(Company, modulecode));
        }
        #endregion
    }
}
