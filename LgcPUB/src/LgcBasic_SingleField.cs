/*
 * Reads and writes the single-field settings of a module. Select runs one generated query and
 * returns its rows. Update turns each matching row of the caller's table into one SQL string.
 * ClearCustomSetField builds one reset statement. Both writes pass their whole command list to
 * DataAccess.ExecuteNonQuery in a single call, then return the string "0".
 */
using DBACCESS;
using SQLPUB;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace LgcPUB
{
    public class LgcBasic_SingleField : LgcBase
    {
        #region 1.查询当前用户的自定义字段设置(公共方法）
        public static DataTable Select(string connString, string modulecode)
        {
            return DataAccess.ExecDataTableQuery(connString, SQLPUB.SQLBase_SingleField.Select(modulecode));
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
            // DataTable.Select with a filter expression skips rows marked as deleted. Only current
            // rows that match the common filter become commands, and a table with no matching rows
            // gives an empty list.
            DataRow[] editRowArray = changeFieldTable.Select(sqlFilter);

            foreach (DataRow modifyRow in editRowArray)
            {
                cmdList.Add(SQLBase_SingleField.Update(moduleCode, companyID, isDefaultSet, operatorID, modifyRow));
            }

            DataAccess.ExecuteNonQuery(connString, cmdList);
            // The result is the fixed string "0" whether zero rows or many were turned into
            // commands.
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
