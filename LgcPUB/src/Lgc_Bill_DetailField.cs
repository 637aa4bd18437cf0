/*
 * Reads and writes bill detail-field settings. Select queries by company and module code. Update
 * builds one SQL string per filtered row of the caller's table. ClearCustomSetField builds a
 * single reset command, passing null in place of that table. Each write sends all its commands to
 * DataAccess.ExecuteNonQuery in one call and ends by returning "0", whatever the row count.
 */
using DBACCESS;
using SQLPUB;
using System.Collections.Generic;
using System.Data;

namespace LgcPUB
{
    public class Lgc_Bill_DetailField : LgcBase
    {
        #region 1.查询当前用户的自定义字段设置(公共方法）
        public static DataTable Select(string connString, string Company, string modulecode)
        {
            return DataAccess.ExecDataTableQuery(connString, SQLBase_BillDetailField.Select(Company, modulecode));
        }
        #endregion

        #region 2.修改当前用户的自定义字段设置
        /// <summary>
        /// 修改当前用户的自定义字段设置
        /// </summary> 
        public static string Update(string connString, string moduleCode, string companyID, bool isDefaultSet, string operatorID, DataTable changeFieldTable)
        {
            IList<string> cmdList = new List<string>();

            //过滤掉自定义设置字段所需数据行
            string sqlFilter = LgcCommon.CustomSetFieldFilter();
            // Only current, undeleted rows that pass the shared filter expression are turned into
            // commands.
            DataRow[] editRowArray = changeFieldTable.Select(sqlFilter);

            foreach (DataRow modifyRow in editRowArray)
            {
                // Every command built here gets the same module, company, default-set flag and
                // operator, so all rows of one call are written under one scope.
                cmdList.Add(SQLBase_BillDetailField.Update(moduleCode, companyID, isDefaultSet, operatorID, modifyRow));
            }

            DataAccess.ExecuteNonQuery(connString, cmdList);
            return "0";
        }
        #endregion

        #region 3.将公司设置的字段设置恢复成全局默认设置
        /// <summary>
        /// 将公司设置的字段设置恢复成全局默认设置
        /// </summary> 
        public static string ClearCustomSetField(string connString, string moduleCode, string companyID, bool isDefaultSet, string operatorID, DataTable changeFieldTable)
        {
            IList<string> cmdList = new List<string>();

            cmdList.Add(SQLBase_BillDetailField.ClearCustomSetField(moduleCode, companyID, isDefaultSet, operatorID, null));

            DataAccess.ExecuteNonQuery(connString, cmdList);

            return "0";
        }
        #endregion
    }
}
