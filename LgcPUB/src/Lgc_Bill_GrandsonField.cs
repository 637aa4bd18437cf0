/*
 * Reads and writes bill grandson-field settings. Select fetches them by company and module code.
 * Update and ClearCustomSetField each collect SQL strings into a list and send the whole list
 * through one DataAccess.ExecuteNonQuery call. Update makes one string per filtered row. The reset
 * makes one string for the company and module. Both writes finish by returning the constant "0".
 */
using DBACCESS;
using SQLPUB;
using System.Collections.Generic;
using System.Data;

namespace LgcPUB
{
    public class Lgc_Bill_GrandsonField : LgcBase
    {
        #region 1.查询当前用户的自定义字段设置(公共方法）
        public static DataTable Select(string connString, string Company, string modulecode)
        {
            return DataAccess.ExecDataTableQuery(connString, SQLBase_BillGrandsonField.Select(Company, modulecode));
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
            // Filtering through DataTable.Select drops deleted rows and rows the common filter
            // rejects. If nothing matches, no update strings are added.
            DataRow[] editRowArray = changeFieldTable.Select(sqlFilter);

            foreach (DataRow modifyRow in editRowArray)
            {
                cmdList.Add(SQLBase_BillGrandsonField.Update(moduleCode, companyID, isDefaultSet, operatorID, modifyRow));
            }

            // All update strings for this call go to the database together, in the order the
            // filtered rows were returned.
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

            // This reset uses the grandson-field SQL builder, and the
            // passed table is never read.
            cmdList.Add(SQLBase_BillGrandsonField.ClearCustomSetField(moduleCode, companyID, isDefaultSet, operatorID, null));

            DataAccess.ExecuteNonQuery(connString, cmdList);

            return "0";
        }
        #endregion
    }
}
