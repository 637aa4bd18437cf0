/*
 * Returns the single-info rows of one module as a DataTable, running the query text that
 * SQLBase_SingleInfo.Select builds from the module code.
 */
using DBACCESS;
using SQLPUB;
using System.Data;
using System.Data.SqlClient;
namespace LgcPUB
{
    public class LgcBasic_SingleInfo : LgcBase
    {
        #region 1.查询当前用户的自定义字段设置(公共方法）
        public static DataTable Select(string connString, string modulecode)
        {
            return DataAccess.ExecDataTableQuery(connString, SQLBase_SingleInfo.Select(modulecode));
        }
        #endregion
    }
}
