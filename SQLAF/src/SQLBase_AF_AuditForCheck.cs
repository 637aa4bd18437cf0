/*
 * Generates SQL for Sys_AF_AuditForCheck, the list of bills waiting for a user's audit. Insert
 * normalises the two dates by parsing them and formatting them again. Update produces no
 * statement. Delete by key matches the concatenation of company and module. The select text
 * left-joins module and user names. Select filters through GetWhereStr with alias "a", so any Lan
 * condition is written as a.Lan.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using LanguageResource.Common;
using LanguageResource.EntityLibrary;
using SQLPUB;

namespace SQLAF
{
    /// <summary>
    /// 类说明：单据受审明细SQL类
    /// 继 承: SQLBase_AF
    /// 修改情况: {2018-9-5}
    /// </summary>
    public class SQLBase_AF_AuditForCheck : SQLBase_AF
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public SQLBase_AF_AuditForCheck()
            : base()
        {

        }

        /// <summary>
        /// 产生新增的SQL
        /// </summary>
        /// <param name="dr">最新的行数据</param>
        /// <returns></returns>
        public override string Insert(DataRow row)
        {
            // The 5 is only an initial capacity; StringBuilder grows as text is appended.
            StringBuilder SQLBuffer = new StringBuilder(5);
            SQLBuffer.Append("Insert Into Sys_AF_AuditForCheck(CompanyID, UserID, BillKey1, BillKey2, BillKey3, ");
            SQLBuffer.Append("BillKey4, BillKey5, ModuleCode, LevelID, AgentUserID, ");
            SQLBuffer.Append("LevelName, CheckTime, BillDate, TargetCode, TargetName, ");
            SQLBuffer.Append("Operator, SendUserID, Qty, SumMoney) ");

            // Only CompanyID is trimmed among the key values; the others are copied with their
            // spacing.
            SQLBuffer.AppendFormat("Values ('{0}', '{1}', '{2}', '{3}', '{4}', ", ReplaceStr(row["CompanyID"].ToString().Trim()), ReplaceStr(row["UserID"].ToString()), ReplaceStr(row["BillKey1"].ToString()), ReplaceStr(row["BillKey2"].ToString()), ReplaceStr(row["BillKey3"].ToString()));
            SQLBuffer.AppendFormat("'{0}', '{1}', '{2}', '{3}', '{4}', ", ReplaceStr(row["BillKey4"].ToString()), ReplaceStr(row["BillKey5"].ToString()), ReplaceStr(row["ModuleCode"].ToString()), ReplaceStr(row["LevelID"].ToString()), ReplaceStr(row["AgentUserID"].ToString()));
            // CheckTime and BillDate are parsed with DateTime.Parse and written in current-culture
            // format, so unparseable text throws FormatException before any SQL is returned.
            SQLBuffer.AppendFormat("N'{0}', '{1}', '{2}', '{3}', N'{4}', ", ReplaceStr(row["LevelName"].ToString()), DateTime.Parse(row["CheckTime"].ToString()).ToString(), DateTime.Parse(row["BillDate"].ToString()).ToString(), ReplaceStr(row["TargetCode"].ToString()), ReplaceStr(row["TargetName"].ToString()));
            // Qty and SumMoney are sent as quoted strings, leaving the conversion to the database.
            SQLBuffer.AppendFormat("N'{0}', '{1}', '{2}', '{3}') ", ReplaceStr(row["Operator"].ToString()), ReplaceStr(row["SendUserID"].ToString()), ReplaceStr(row["Qty"].ToString()), ReplaceStr(row["SumMoney"].ToString()));
            SqlStr = SQLBuffer.ToString();

            return SqlStr;
        }

        /// <summary>
        /// 产生修改的SQL
        /// </summary>
        /// <param name="dr">最新的行数据</param>
        /// <returns></returns>
        public override string Update(DataRow dr)
        {
            // Returns an empty string, so callers get no update statement for this table.
            return "";
        }

        /// <summary>
        /// 产生删除的SQL(根据公司和模块)
        /// </summary>
        /// <param name="module">对应的ID可能是一个或多个字段（例如用;隔开）</param>
        /// <returns></returns>
        public override string Delete(string module)
        {

            // Compares the concatenated CompanyID and ModuleCode, e.g. company C01 and module M01
            // are deleted by the argument "C01M01".
            SqlStr = "Delete From Sys_AF_AuditForCheck Where CompanyID+ModuleCode= '" + ReplaceStr(module.Trim()) + "'";
            return SqlStr;
        }

        /// <summary>
        /// 产生删除的SQL
        /// </summary>
        /// <param name="WhereStr">删除的条件列表</param>
        /// <returns></returns>
        public override string Delete(IList<string> whereList)
        {
            // Joined conditions lose any leading Where or And before the single Where is written.
            string strWhere = string.Join(" ", whereList).Trim();
            strWhere = RemoveWhereAndStrInBeginWhere(strWhere);
            SqlStr = string.Format("Delete From Sys_AF_AuditForCheck {0} {1} ", "Where", strWhere);
            return SqlStr;
        }

        /// <summary>
        /// 获取查询的SQL
        /// </summary>
        /// <returns></returns>
        private string GetSelectSql()
        {
            StringBuilder SQLBuffer = new StringBuilder(10);
            // RoleUserGroup and UserName are always returned as empty strings; these columns are
            // not filled from any table.
            SQLBuffer.Append("Select a.CompanyID, '' As RoleUserGroup, a.UserID, '' As UserName, ");
            SQLBuffer.Append("a.BillKey1, a.BillKey2, a.BillKey3, a.BillKey4, a.BillKey5, a.ModuleCode, ");
            SQLBuffer.Append("a.LevelID, a.AgentUserID, a.LevelName, a.CheckTime, a.BillDate, a.TargetCode, a.TargetName, a.Operator, ");
            SQLBuffer.Append("a.SendUserID, e.UserName as SendUserName, a.Qty, a.SumMoney, b.ModuleName, d.UserName as OperatorName ");
            SQLBuffer.Append("From Sys_AF_AuditForCheck a ");
            // Left joins keep every pending row even when no module or user matches; the joined
            // names are then NULL.
            SQLBuffer.Append("Left Join Sys_Module b on b.ModuleCode = a.ModuleCode ");
            SQLBuffer.Append("Left Join Sys_User d on d.UserID = a.Operator ");
            SQLBuffer.Append("Left Join Sys_User e on e.UserID = a.SendUserID ");

            return SQLBuffer.ToString();
        }

        /// <summary>
        /// 产生查询的SQL（根据附注表的相应字段）
        /// </summary>
        /// <param name="did">对应的ID可能是一个或多个字段（例如用;隔开）</param>
        /// <returns></returns>
        public override string Select(string _ModuleCodeCompanyIDUserID)
        {
            // Blank input returns every pending row unfiltered, without a Lan condition.
            if (_ModuleCodeCompanyIDUserID.Trim().Length == 0)
            {
                SqlStr = GetSelectSql();
            }
            else
            {
                string strCompanyID = string.Empty;
                string strModuleCode = string.Empty;
                string strUserID = string.Empty;
                string strWhere = string.Empty;
                if (_ModuleCodeCompanyIDUserID.IndexOf(";") > 0)
                {
                    // Key order is company;module;user, e.g. "C01;M01;U01" filters on a.CompanyID
                    // = 'C01', a.ModuleCode = 'M01' and a.UserID = 'U01'.
                    string[] arrModuleCode_CompanyID_UserID = _ModuleCodeCompanyIDUserID.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                    strModuleCode = arrModuleCode_CompanyID_UserID[1].Trim();
                    strCompanyID = arrModuleCode_CompanyID_UserID[0].Trim();
                    strUserID = arrModuleCode_CompanyID_UserID[2].Trim();

                    strWhere = string.Format("a.ModuleCode = '{0}' And a.CompanyID = '{1}' and a.UserID='{2}' ", ReplaceStr(strModuleCode), ReplaceStr(strCompanyID), ReplaceStr(strUserID));
                }
                else
                {
                    // Without ';', the whole text is the user ID and is not trimmed, so
                    // surrounding spaces become part of the compared value.
                    strUserID = _ModuleCodeCompanyIDUserID;
                    strWhere = string.Format("a.UserID = '{0}' ", ReplaceStr(strUserID));
                }
                strWhere = GetWhereStr(strWhere, "SysAuditForCheck", "Sys_AF_AuditForCheck", "a");
                SqlStr = string.Format("{0} {1}", GetSelectSql(), strWhere);
            }
            return SqlStr;
        }

        /// <summary>
        /// 产生查询的SQL
        /// </summary>
        /// <param name="WhereStr">查询的条件列表</param>
        /// <returns></returns>
        public override string Select(IList<string> whereStr)
        {
            string strWhere = string.Join(" ", whereStr).Trim();
            strWhere = GetWhereStr(strWhere, "SysAuditForCheck", "Sys_AF_AuditForCheck", "a");
            // Wrapping the query as derived table a lets outer conditions use projected names such
            // as SendUserName or ModuleName.
            SqlStr = string.Format("Select * From ({0}) a {1} ", GetSelectSql(), strWhere);
            return SqlStr;
        }
    }
}
