/*
 * Stores and reads query-condition templates kept in three tables, Sys_Condition_Master,
 * Sys_Condition_Detail and Sys_Condition_Senior, which share the key CompanyID, UserID, ModuleCode
 * and ProjectID, with Sequence added for detail and senior rows. Select runs one caller-supplied
 * condition against all three tables and returns them as tables named Master, Detail and Senior.
 * Save reads the row states of such a DataSet back into Insert, Update and Delete statements and
 * sends them together in one call. Delete removes matching rows from all three tables. EscapeSql
 * is applied to every value placed inside a quoted SQL literal, and the instance methods use the
 * inherited connection string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using DBACCESS;
using System.Linq;

namespace LgcPUB
{
    /// <summary>
    /// 条件查询模版业务逻辑层
    /// </summary>
   public class LgcBase_Query : LgcBase
    {
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="connString"></param>
        /// <param name="SqlList"></param>
        /// <returns></returns>
       public static string Delete(string connString, IList<string> SqlList)
       {
           #region 拼接查询条件
           // Each non-blank fragment is appended as it is, with no separator. Each fragment must
           // therefore carry its own leading space and connective, for example " And
           // ProjectID='P1'".
           string strTmp = "";
           for (int j = 0; j < SqlList.Count; j++)
           {
               if (SqlList[j].ToString().Trim() != "")
               {
                   strTmp += SqlList[j].ToString();
               }
           }
           #endregion
           // One condition string is reused for all three tables in a single batch, so it can only
           // name columns that all three tables have. With no non-blank fragments, each Where is
           // just 1=1 and matches every row in the three tables.
           string strSql = "Delete From Sys_Condition_Master Where 1=1 " + strTmp + "; "
               + "Delete From Sys_Condition_Detail Where 1=1 " + strTmp + "; "
                + "Delete From Sys_Condition_Senior Where 1=1 " + strTmp + "";
           //-----------------删除数据-------------------------
           DataAccess.ExecuteNonQuery(connString, strSql);
           // "0" is returned once ExecuteNonQuery returns. Any exception it throws is not caught
           // here and reaches the caller.
           return "0";
       }

       /// <summary>
       /// 转义SQL字符串中的单引号
       /// </summary>
       /// <param name="value">原始值</param>
       /// <returns>转义后的值</returns>
       private static string EscapeSql(string value)
       {
           // Null becomes an empty string, and each single quote is doubled so the value stays
           // inside its '...' literal. For example, a'b is written as 'a''b'. No other character
           // is changed.
           return value == null ? "" : value.Replace("'", "''");
       }

       /// <summary>
       /// 保存
       /// </summary>
       /// <param name="connString"></param>
       /// <param name="sourceDataSet"></param>
       /// <returns></returns>
       public static string Save(string connString, DataSet sourceDataSet)
       {

           int i;
           // Collects one statement per changed row, in table order master, Detail, Senior. The
           // whole list is sent in one ExecuteNonQuery call at the end.
           IList<string> sqlList = new List<string>();
           string strSql = "";
           #region 拼接sql语句
           // One builder is shared by every row of all three tables and is cleared after each row.
           StringBuilder sb = new StringBuilder();
           // Each of the three tables is optional. A missing name gives -1, and that section is
           // skipped.
           int tableIndex = sourceDataSet.Tables.IndexOf("master");
           #region 主表
           if (tableIndex != -1)
           {
               DataTable dt = sourceDataSet.Tables[tableIndex];//主表   
               for (i = 0; i < dt.Rows.Count; i++)
               {
                   #region 保存数据至数据库
                   // Only Modified and Added rows produce SQL here. This loop has no Deleted
                   // branch, so master rows are removed through Delete instead.
                   if (dt.Rows[i].RowState == DataRowState.Modified)
                   {
                       sb.Append("Update Sys_Condition_Master Set ");
                       sb.AppendFormat("SeniorCondition = '{0}',", EscapeSql(dt.Rows[i]["SeniorCondition"].ToString().Trim()));
                       sb.AppendFormat("FixCondition = '{0}',", EscapeSql(dt.Rows[i]["FixCondition"].ToString().Trim()));
                       sb.AppendFormat("TaxisFieldList = '{0}',", EscapeSql(dt.Rows[i]["TaxisFieldList"].ToString().Trim()));
                       sb.AppendFormat("ModifyDTM = '{0}' ", EscapeSql(dt.Rows[i]["ModifyDTM"].ToString().Trim()));
                       // The row is matched on the four key columns using their current values.
                       // ProjectName and OrganBookID are set only by the Insert and never by this
                       // Update.
                       sb.AppendFormat("Where CompanyID = '{0}' ", EscapeSql(dt.Rows[i]["CompanyID"].ToString().Trim()));
                       sb.AppendFormat("And UserID = '{0}' ", EscapeSql(dt.Rows[i]["UserID"].ToString().Trim()));
                       sb.AppendFormat("And ModuleCode = '{0}' ", EscapeSql(dt.Rows[i]["ModuleCode"].ToString().Trim()));
                       sb.AppendFormat("And ProjectID = '{0}' ", EscapeSql(dt.Rows[i]["ProjectID"].ToString().Trim()));
                       sqlList.Add(sb.ToString().Trim());
                   }
                   if (dt.Rows[i].RowState == DataRowState.Added)
                   {
                       sb.Append("Insert Sys_Condition_Master ");
                       sb.Append("(CompanyID,UserID,ModuleCode,ProjectID,ProjectName,OrganBookID,SeniorCondition,");
                       sb.Append("FixCondition,TaxisFieldList,ModifyDTM) ");
                       sb.AppendFormat("Values ('{0}',", EscapeSql(dt.Rows[i]["CompanyID"].ToString().Trim()));
                       sb.AppendFormat("'{0}',", EscapeSql(dt.Rows[i]["UserID"].ToString().Trim()));
                       sb.AppendFormat("'{0}',", EscapeSql(dt.Rows[i]["ModuleCode"].ToString().Trim()));
                       sb.AppendFormat("'{0}',", EscapeSql(dt.Rows[i]["ProjectID"].ToString().Trim()));
                       sb.AppendFormat("'{0}',", EscapeSql(dt.Rows[i]["ProjectName"].ToString().Trim()));
                       sb.AppendFormat("'{0}',", EscapeSql(dt.Rows[i]["OrganBookID"].ToString().Trim()));
                       sb.AppendFormat("'{0}',", EscapeSql(dt.Rows[i]["SeniorCondition"].ToString().Trim()));
                       sb.AppendFormat("'{0}',", EscapeSql(dt.Rows[i]["FixCondition"].ToString().Trim()));
                       sb.AppendFormat("'{0}',", EscapeSql(dt.Rows[i]["TaxisFieldList"].ToString().Trim()));
                       sb.AppendFormat("'{0}') \r\n", EscapeSql(dt.Rows[i]["ModifyDTM"].ToString().Trim()));
                       sqlList.Add(sb.ToString());
                   }
                   // Without this clear, the next row's statement would be appended after this
                   // one's text and added to the list as a single, longer string.
                   sb.Clear();
                   #endregion
               }
           }
           #endregion  
           #region 单表模式下的展示字段
           tableIndex = sourceDataSet.Tables.IndexOf("Detail");
           if (tableIndex != -1)
           {
               DataTable dt_detail = sourceDataSet.Tables[tableIndex];//Detail         

               for (i = 0; i < dt_detail.Rows.Count; i++)
               {
                   // Detail rows are keyed by the four master columns plus Sequence, so each
                   // detail row is updated or deleted on its own.
                   if (dt_detail.Rows[i].RowState == DataRowState.Modified)
                   {
                       sb.Append("Update Sys_Condition_Detail Set ");
                       sb.AppendFormat("ControlName = '{0}',", EscapeSql(dt_detail.Rows[i]["ControlName"].ToString().Trim()));
                       sb.AppendFormat("FieldName = '{0}',", EscapeSql(dt_detail.Rows[i]["FieldName"].ToString().Trim()));
                       sb.AppendFormat("ControlProPerty = '{0}',", EscapeSql(dt_detail.Rows[i]["ControlProPerty"].ToString().Trim()));
                       sb.AppendFormat("ControlValue = '{0}',", EscapeSql(dt_detail.Rows[i]["ControlValue"].ToString().Trim()));
                       sb.AppendFormat("ValueType = '{0}' ", EscapeSql(dt_detail.Rows[i]["ValueType"].ToString().Trim()));
                       sb.AppendFormat("Where CompanyID = '{0}' ", EscapeSql(dt_detail.Rows[i]["CompanyID"].ToString().Trim()));
                       sb.AppendFormat("And UserID = '{0}' ", EscapeSql(dt_detail.Rows[i]["UserID"].ToString().Trim()));
                       sb.AppendFormat("And ModuleCode = '{0}' ", EscapeSql(dt_detail.Rows[i]["ModuleCode"].ToString().Trim()));
                       sb.AppendFormat("And ProjectID = '{0}' ", EscapeSql(dt_detail.Rows[i]["ProjectID"].ToString().Trim()));
                       sb.AppendFormat("And Sequence = '{0}' \r\n", EscapeSql(dt_detail.Rows[i]["Sequence"].ToString().Trim()));
                       sqlList.Add(sb.ToString().Trim());
                   }
                   if (dt_detail.Rows[i].RowState == DataRowState.Added)
                   {
                       sb.Append("Insert Sys_Condition_Detail ");
                       sb.Append("(CompanyID,UserID,ModuleCode,ProjectID,Sequence,ControlName,");
                       sb.Append("FieldName,ControlProPerty,ControlValue,ValueType) ");
                       sb.AppendFormat("Values ('{0}',", EscapeSql(dt_detail.Rows[i]["CompanyID"].ToString().Trim()));
                       sb.AppendFormat("'{0}',", EscapeSql(dt_detail.Rows[i]["UserID"].ToString().Trim()));
                       sb.AppendFormat("'{0}',", EscapeSql(dt_detail.Rows[i]["ModuleCode"].ToString().Trim()));
                       sb.AppendFormat("'{0}',", EscapeSql(dt_detail.Rows[i]["ProjectID"].ToString().Trim()));
                       sb.AppendFormat("'{0}',", EscapeSql(dt_detail.Rows[i]["Sequence"].ToString().Trim()));
                       sb.AppendFormat("'{0}',", EscapeSql(dt_detail.Rows[i]["ControlName"].ToString().Trim()));
                       sb.AppendFormat("'{0}',", EscapeSql(dt_detail.Rows[i]["FieldName"].ToString().Trim()));
                       sb.AppendFormat("'{0}',", EscapeSql(dt_detail.Rows[i]["ControlProPerty"].ToString().Trim()));
                       sb.AppendFormat("'{0}',", EscapeSql(dt_detail.Rows[i]["ControlValue"].ToString().Trim()));
                       sb.AppendFormat("'{0}') \r\n", EscapeSql(dt_detail.Rows[i]["ValueType"].ToString().Trim()));
                       sqlList.Add(sb.ToString());
                   }
                   // A deleted row has no current version, and reading it that way throws. The key
                   // is therefore read with DataRowVersion.Original, which holds the values the
                   // row had when it was loaded.
                   if (dt_detail.Rows[i].RowState == DataRowState.Deleted)
                   {
                       strSql = "Delete From Sys_Condition_Detail " +
                           " Where CompanyID = '" +
                           EscapeSql(dt_detail.Rows[i]["CompanyID", DataRowVersion.Original].ToString().Trim()) +
                           "' And UserID = '" + EscapeSql(dt_detail.Rows[i]["UserID", DataRowVersion.Original].ToString().Trim()) +
                           "' And ModuleCode = '" + EscapeSql(dt_detail.Rows[i]["ModuleCode", DataRowVersion.Original].ToString().
                           Trim()) + "' And ProjectID = '" +
                           EscapeSql(dt_detail.Rows[i]["ProjectID", DataRowVersion.Original].ToString().Trim()) +
                           "' And Sequence = '" + EscapeSql(dt_detail.Rows[i]["Sequence", DataRowVersion.Original].ToString().Trim()) + "'";
                       sqlList.Add(strSql);
                   }
                   // Cleared for the same reason as in the master loop: the Deleted branch builds
                   // strSql and leaves sb untouched, but the other two branches fill it.
                   sb.Clear();
               }
           }
           #endregion     
           #region 多表模式下的展示字段
           // Senior rows follow the same Modified, Added and Deleted pattern as Detail, with the
           // same five-column key.
           tableIndex = sourceDataSet.Tables.IndexOf("Senior");
           if (tableIndex != -1)
           {
               DataTable dt_senior = sourceDataSet.Tables[tableIndex];//Senior         

               for (i = 0; i < dt_senior.Rows.Count; i++)
               {
                   if (dt_senior.Rows[i].RowState == DataRowState.Modified)
                   {
                       sb.Append("Update Sys_Condition_Senior Set ");
                       sb.AppendFormat("RelatingOperator ='{0}',", EscapeSql(dt_senior.Rows[i]["RelatingOperator"].ToString().Trim()));
                       sb.AppendFormat("LeftParentheses='{0}',", EscapeSql(dt_senior.Rows[i]["LeftParentheses"].ToString().Trim()));
                       sb.AppendFormat("FieldName = '{0}',", EscapeSql(dt_senior.Rows[i]["FieldName"].ToString().Trim()));
                       sb.AppendFormat("LogicOperator = '{0}',", EscapeSql(dt_senior.Rows[i]["LogicOperator"].ToString().Trim()));
                       sb.AppendFormat("FieldValue = '{0}',", EscapeSql(dt_senior.Rows[i]["FieldValue"].ToString().Trim()));
                       sb.AppendFormat("ShowFieldValue = '{0}',", EscapeSql(dt_senior.Rows[i]["ShowFieldValue"].ToString().Trim()));                       
                       sb.AppendFormat("RightParentheses = '{0}' ", EscapeSql(dt_senior.Rows[i]["RightParentheses"].ToString()));
                       sb.AppendFormat("Where CompanyID = '{0}' ", EscapeSql(dt_senior.Rows[i]["CompanyID"].ToString().Trim()));
                       sb.AppendFormat("And UserID = '{0}' ", EscapeSql(dt_senior.Rows[i]["UserID"].ToString().Trim()));
                       sb.AppendFormat("And ModuleCode = '{0}' ", EscapeSql(dt_senior.Rows[i]["ModuleCode"].ToString().Trim()));
                       sb.AppendFormat("And ProjectID = '{0}' ", EscapeSql(dt_senior.Rows[i]["ProjectID"].ToString().Trim()));
                       sb.AppendFormat("And Sequence = '{0}' \r\n", EscapeSql(dt_senior.Rows[i]["Sequence"].ToString().Trim()));
                       sqlList.Add(sb.ToString());
                   }
                   if (dt_senior.Rows[i].RowState == DataRowState.Added)
                   {
                       sb.Append("Insert Sys_Condition_Senior (CompanyID,UserID,ModuleCode,ProjectID,");
                       sb.Append("Sequence,RelatingOperator,LeftParentheses,FieldName,LogicOperator,FieldValue,");
                       sb.Append("ShowFieldValue,RightParentheses) Values (");
                       sb.AppendFormat("'{0}',", EscapeSql(dt_senior.Rows[i]["CompanyID"].ToString().Trim()));
                       sb.AppendFormat("'{0}',", EscapeSql(dt_senior.Rows[i]["UserID"].ToString().Trim()));
                       sb.AppendFormat("'{0}',", EscapeSql(dt_senior.Rows[i]["ModuleCode"].ToString().Trim()));
                       sb.AppendFormat("'{0}',", EscapeSql(dt_senior.Rows[i]["ProjectID"].ToString().Trim()));
                       sb.AppendFormat("'{0}',", EscapeSql(dt_senior.Rows[i]["Sequence"].ToString().Trim()));
                       sb.AppendFormat("'{0}',", EscapeSql(dt_senior.Rows[i]["RelatingOperator"].ToString().Trim()));
                       sb.AppendFormat("'{0}',", EscapeSql(dt_senior.Rows[i]["LeftParentheses"].ToString().Trim()));
                       sb.AppendFormat("'{0}',", EscapeSql(dt_senior.Rows[i]["FieldName"].ToString().Trim()));
                       sb.AppendFormat("'{0}',", EscapeSql(dt_senior.Rows[i]["LogicOperator"].ToString().Trim()));                       
                       sb.AppendFormat("'{0}',", EscapeSql(dt_senior.Rows[i]["FieldValue"].ToString().Trim()));
                       sb.AppendFormat("'{0}',", EscapeSql(dt_senior.Rows[i]["ShowFieldValue"].ToString().Trim()));
                       sb.AppendFormat("'{0}') \r\n", EscapeSql(dt_senior.Rows[i]["RightParentheses"].ToString().Trim()));
                       sqlList.Add(sb.ToString());
                   }
                   // As in the Detail loop, the original values identify the row to delete.
                   if (dt_senior.Rows[i].RowState == DataRowState.Deleted)
                   {
                       strSql = "Delete From Sys_Condition_Senior " +
                           " Where CompanyID = '" +
                           EscapeSql(dt_senior.Rows[i]["CompanyID", DataRowVersion.Original].ToString().Trim()) +
                           "' And UserID = '" + EscapeSql(dt_senior.Rows[i]["UserID", DataRowVersion.Original].ToString().Trim()) +
                           "' And ModuleCode = '" + EscapeSql(dt_senior.Rows[i]["ModuleCode", DataRowVersion.Original].ToString().
                           Trim()) + "' And ProjectID = '" +
                           EscapeSql(dt_senior.Rows[i]["ProjectID", DataRowVersion.Original].ToString().Trim()) +
                           "' And Sequence = '" + EscapeSql(dt_senior.Rows[i]["Sequence", DataRowVersion.Original].ToString().Trim()) + "'";
                       sqlList.Add(strSql);
                   }
                   sb.Clear();
               }
           }
           #endregion     
           #endregion 
           //-----------------Save-------------------------
           DataAccess.ExecuteNonQuery(connString, sqlList);
           // "0" is returned after the batch, even when no table had changed rows and the list is
           // empty. Exceptions from ExecuteNonQuery are not caught here.
           return "0";

       }

       /// <summary>
       /// 查询
       /// </summary>
       /// <param name="connString"></param>
       /// <param name="sqlList"></param>
       /// <returns></returns>
       public static DataSet Select(string connString, IList<string> sqlList)
       {
           //拼接出参条件
           string sqlTmp = string.Join(" ", sqlList.ToArray()).Trim();
           // The fragments are joined with spaces and trimmed, and a leading "and" or "or" (in any
           // case) is cut off so the text can follow Where. For example, "And CompanyID='01' And
           // UserID='u1'" becomes " CompanyID='01' And UserID='u1'".
           if (sqlTmp.Length >= 3 && string.Compare("and", sqlTmp.Substring(0, 3).Trim(), true) == 0)
           {
               sqlTmp = sqlTmp.Substring(3, sqlTmp.Length - 3);
           }
           else
           {
               // This check runs only when the first three characters are not "and".
               if (sqlTmp.Length >= 2 && string.Compare("or", sqlTmp.Substring(0, 2).Trim(), true) == 0)
               {
                   sqlTmp = sqlTmp.Substring(2, sqlTmp.Length - 2);
               }
           }
           // Builds three Select statements in one batch. All of them use the same condition, so
           // it may only name columns common to the three tables.
           StringBuilder sb = new StringBuilder();
           sb.Append(" Select CompanyID,UserID,ModuleCode,ProjectID,OrganBookID,ProjectName,SeniorCondition,");
           sb.Append("FixCondition,TaxisFieldList,ModifyDTM From Sys_Condition_Master ");
           // An empty condition gives Where 1=2. No rows come back, but the columns of each table
           // are still returned.
           if (!string.IsNullOrEmpty(sqlTmp))
               sb.AppendFormat("Where {0}; ", sqlTmp);
           else
               sb.AppendFormat("Where 1=2; ");
           //detail
           sb.Append("Select CompanyID,UserID,ModuleCode,ProjectID,Sequence,ControlName,FieldName,");
           sb.Append("ControlProPerty,ControlValue,ValueType From Sys_Condition_Detail ");
           if (!string.IsNullOrEmpty(sqlTmp))
               sb.AppendFormat("Where {0}; ", sqlTmp);
           else
               sb.AppendFormat("Where 1=2; ");
           //senior
           sb.Append("Select CompanyID,UserID,ModuleCode,ProjectID,Sequence,RelatingOperator,");
           sb.Append("LeftParentheses,FieldName,LogicOperator,FieldValue,ShowFieldValue,RightParentheses ");
           sb.Append("From Sys_Condition_Senior ");
           if (!string.IsNullOrEmpty(sqlTmp))
               sb.AppendFormat("Where {0}; ",sqlTmp);
           else
               sb.AppendFormat("Where 1=2; ");
           // Result tables arrive in statement order, and they are renamed so that callers and
           // Save can find them by name.
           DataSet ds = DataAccess.ExecDataSetQuery(connString, sb.ToString().Trim());
           // Each rename is guarded so that a result with fewer tables does not cause an index
           // error.
           if (ds.Tables.Count >= 1)
               ds.Tables[0].TableName = "Master";
           if (ds.Tables.Count >= 2)
               ds.Tables[1].TableName = "Detail";
           if (ds.Tables.Count >= 3)
               ds.Tables[2].TableName = "Senior";
           return ds;
          
       }

       /// <summary>
       /// 获取财务月份对照表
       /// </summary>
       /// <param name="companyID">公司ID</param>
       /// <param name="subSystemIDs">业务系统组集合字符串（用|隔开）</param>
       /// <param name="rightTypeCodes">业务权限类型码集合字符串（用|隔开）</param>
       /// <param name="opType">操作类型 1.维护　2.查询　3.业务操作 默认为１</param>
       /// <returns>返回构造的财务月份对照表</returns>
       public DataTable GetMonthOfLastCarry(string companyID, string subSystemIDs, string rightTypeCodes,int opType)
       {
           // The three string arguments are quoted and escaped, while opType is written as a bare
           // integer.
           string sql = string.Format("Exec spPub_GetMonthOfLastCarry '{0}','{1}','{2}',{3} ", EscapeSql(companyID), EscapeSql(subSystemIDs), EscapeSql(rightTypeCodes), opType);
           // connString here is the instance member inherited from the base class, not a
           // parameter.
           return DataAccess.ExecDataTableQuery(connString, sql);
       }

       /// <summary>
       /// 判断登陆者是否有权限
       /// </summary>
       /// <param name="loginType">登陆类型 1:域账户登陆,2:自定义方式登陆</param>
       /// <param name="userCode">域账户或用户编码</param>
       /// <returns>个数 >0 </returns>
       public bool UserIsHaveRole(int loginType, string userCode)
       {
           bool rtn = false;
           // A null or empty userCode returns false without querying. A whitespace-only value
           // passes this check, is trimmed to empty and is then queried.
           if (string.IsNullOrEmpty(userCode))
               return rtn;
           userCode = userCode.Trim();
           System.Text.StringBuilder strSql = new System.Text.StringBuilder();
           // "top 1 1" returns at most one row. The inner joins count only role assignments whose
           // RoleID exists in Sys_Role and whose UserID exists in Sys_User.
           strSql.Append("select top 1 1 From Sys_User_Role sur INNER JOIN Sys_Role sr ON sur.RoleID = sr.RoleID ");
           strSql.Append("INNER JOIN Sys_User su ON su.UserID = sur.UserID ");
           // loginType 1 matches against ADAccount, and any other value matches against UserCode.
           if (loginType == 1)//域账户登录
               strSql.AppendFormat("WHERE su.ADAccount = '{0}'", EscapeSql(userCode));
           else//用户编码
               strSql.AppendFormat("WHERE su.UserCode = '{0}'", EscapeSql(userCode));
           DataTable dt = DataAccess.ExecDataTableQuery(this.connString, strSql.ToString().Trim());
           // Any returned row means the user holds at least one role. A null table or zero rows
           // keeps the result false.
           if (dt != null && dt.Rows.Count > 0)
               rtn = true;
           return rtn;
       }
       /// <summary>
       /// 导入数据专用，用于往临时表插入数据，并返回执行语句执行后的数据
       /// </summary>
       /// <returns></returns>
       public DataSet PostImportDataBit(string connString, DataTable[] InsertDataDs, string DeclareTableSql, string ExecuteSql, IDbDataParameter[] ExecutePara, string SelectSql, IDbDataParameter[] SelectPara)
       {
           int eflag = 0;
           // The eflag output is discarded, and the DataSet from DataAccess is returned unchanged.
           return DataAccess.PostImportDataBit(connString, InsertDataDs, DeclareTableSql, ExecuteSql,ExecutePara, out  eflag, SelectSql, SelectPara);
       }
    }
}
