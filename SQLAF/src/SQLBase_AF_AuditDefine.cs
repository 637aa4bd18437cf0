/*
 * Generates SQL for the Sys_AF_AuditDefine table of auditor assignments. Insert stamps ModifyDTM
 * with the local time and writes missing agent dates as SQL Null. Update only sets or clears the
 * agent date range for one auditor in a company. Keyed Delete and Select take a ';'-separated key
 * whose first part is the company and whose second is the module. Select routes its filter through
 * GetWhereStr with module code "SysAuditing", which may add a Lan condition.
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
    /// 类说明：指定审核人SQL类
    /// 继 承: SQLBase_AF
    /// 修改情况: {2018-9-5}
    /// </summary>
    public class SQLBase_AF_AuditDefine : SQLBase_AF
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public SQLBase_AF_AuditDefine()
            : base()
        {

        }

        /// <summary>
        /// 产生新增的SQL
        /// </summary>
        /// <param name="dr">最新的行数据</param>
        /// <returns></returns>
        public override string Insert(DataRow dr)
        {
            // A DBNull date becomes the unquoted keyword Null so the column is stored as NULL; any
            // other value is trimmed and quoted.
            string strAgentBeginDate = dr["AgentBeginDate"] == DBNull.Value ? "Null" : string.Format("'{0}'", ReplaceStr(dr["AgentBeginDate"].ToString().Trim()));
            string strAgentEndDate = dr["AgentEndDate"] == DBNull.Value ? "Null" : string.Format("'{0}'", ReplaceStr(dr["AgentEndDate"].ToString().Trim()));
            StringBuilder sb = new StringBuilder();

            sb.Append("Insert Into Sys_AF_AuditDefine(CompanyID, ModuleCode, LevelID, Sequence, ");
            sb.Append("AuditUserID, AuditUserName, SendUserID, SendUserName, ");
            sb.Append("AgentUserID, AgentUserName, OverAuditWhere, OverAuditWhere2, ");
            sb.Append("OverleapWhere, OverleapWhere2, ModifyDTM, AgentBeginDate, AgentEndDate) ");

            // Every value is passed through ReplaceStr before being placed between quotes; name
            // and condition columns use N'...' so Unicode text is kept.
            sb.AppendFormat("Values ('{0}', '{1}', '{2}', '{3}', ", ReplaceStr(dr["CompanyID"].ToString()), ReplaceStr(dr["ModuleCode"].ToString()), ReplaceStr(dr["LevelID"].ToString()), ReplaceStr(dr["Sequence"].ToString()));
            sb.AppendFormat("'{0}',N'{1}', '{2}', N'{3}', ", ReplaceStr(dr["AuditUserID"].ToString()), ReplaceStr(dr["AuditUserName"].ToString()), ReplaceStr(dr["SendUserID"].ToString()), ReplaceStr(dr["SendUserName"].ToString()));
            sb.AppendFormat("'{0}', N'{1}', N'{2}', N'{3}', ", ReplaceStr(dr["AgentUserID"].ToString()), ReplaceStr(dr["AgentUserName"].ToString()), ReplaceStr(dr["OverAuditWhere"].ToString()), ReplaceStr(dr["OverAuditWhere2"].ToString()));
            // ModifyDTM comes from the client clock formatted in the current culture, not from the
            // row.
            sb.AppendFormat("N'{0}', N'{1}', '{2}', {3}, {4}) ", ReplaceStr(dr["OverleapWhere"].ToString()), ReplaceStr(dr["OverleapWhere2"].ToString()), DateTime.Now.ToString(), strAgentBeginDate, strAgentEndDate);
            SqlStr = sb.ToString();
            return SqlStr;
        }

        /// <summary>
        /// 产生修改的SQL
        /// </summary>
        /// <param name="dr">最新的行数据</param>
        /// <returns></returns>
        public override string Update(DataRow dr)
        {
            // When UseFlag is "1", the agent range is set from the row's BeginDate and EndDate;
            // otherwise both dates are cleared. Either way, every row of that auditor in the
            // company is affected, across all modules and levels.
            if (dr["UseFlag"].ToString().Trim() == "1")
            {
                SqlStr = "Update Sys_AF_AuditDefine Set AgentBeginDate = '{1}', AgentEndDate = '{2}'  Where CompanyID = '{3}' And AuditUserID = '{0}' ";
                // The placeholders are numbered out of order: {0} is UserID, {1} BeginDate, {2}
                // EndDate and {3} CompanyID.
                SqlStr = String.Format(SqlStr, ReplaceStr(dr["UserID"].ToString().Trim()), ReplaceStr(dr["BeginDate"].ToString()), ReplaceStr(dr["EndDate"].ToString()), ReplaceStr(dr["CompanyID"].ToString()));
            }
            else
            {
                SqlStr = "Update Sys_AF_AuditDefine Set AgentBeginDate = Null, AgentEndDate = Null Where CompanyID = '" + ReplaceStr(dr["CompanyID"].ToString()) + "' And AuditUserID = '" + ReplaceStr(dr["UserID"].ToString().Trim()) + "' ";
            }
            return SqlStr;
        }

        /// <summary>
        /// 产生删除的SQL（根据附注表的相应字段）
        /// </summary>
        /// <param name="did">对应的ID可能是一个或多个字段（例如用;隔开）</param>
        /// <returns></returns>
        public override string Delete(string moduleCode_CompanyID_LevelID)
        {
            string strCompanyID = string.Empty;
            string strModuleCode = string.Empty;
            string strWhere = string.Empty;
            string strLevelID = string.Empty;

            // IndexOf > 0 means a key starting with ';' takes the single-value branch and is
            // treated as a module code.
            if (moduleCode_CompanyID_LevelID.IndexOf(";") > 0)
            {
                // The key order is company;module;level, e.g. "C01;M01;L1" gives ModuleCode =
                // 'M01' And CompanyID = 'C01' and LevelID = 'L1'; empty parts are dropped before
                // indexing, so they shift the positions.
                string[] arrModuleCode_CompanyID_LevelID = moduleCode_CompanyID_LevelID.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                strCompanyID = arrModuleCode_CompanyID_LevelID[0].Trim();
                strModuleCode = arrModuleCode_CompanyID_LevelID[1].Trim();
                strLevelID = arrModuleCode_CompanyID_LevelID[2].Trim();

                strWhere = string.Format("ModuleCode = '{0}' And CompanyID = '{1}' and LevelID = '{2}' ", ReplaceStr(strModuleCode), ReplaceStr(strCompanyID), ReplaceStr(strLevelID));
            }
            else
            {
                // Without ';', the whole trimmed text is the module code, and every assignment of
                // that module in every company is deleted.
                strModuleCode = moduleCode_CompanyID_LevelID.Trim();
                strWhere = string.Format("ModuleCode = '{0}' ", ReplaceStr(strModuleCode));
            }
            
            SqlStr = string.Format("Delete From Sys_AF_AuditDefine {0} {1} ", "Where", strWhere);
            return SqlStr;
        }

        /// <summary>
        /// 产生删除的SQL
        /// </summary>
        /// <param name="WhereStr">删除的条件列表</param>
        /// <returns></returns>
        public override string Delete(IList<string> whereStr)
        {
            // Conditions are joined with spaces, and any leading Where or And is stripped so that
            // the Where written below is not doubled.
            string strWhere = string.Join(" ", whereStr).Trim();
            strWhere = RemoveWhereAndStrInBeginWhere(strWhere);
            SqlStr = string.Format("Delete From Sys_AF_AuditDefine {0} {1} ", "Where", strWhere);
            return SqlStr;
        }

        /// <summary>
        /// 得到查询的SQL
        /// </summary>
        /// <returns></returns>
        private string GetSelectSql()
        {
            // Column list without a Where; the Select overloads append or wrap their own filter.
            StringBuilder SQLBuffer = new StringBuilder(10);
            SQLBuffer.Append("Select CompanyID, ModuleCode, LevelID, Sequence, AuditUserID, AuditUserName, SendUserID, SendUserName, ");
            SQLBuffer.Append("AgentUserID, AgentUserName, AgentBeginDate, AgentEndDate, OverAuditWhere, OverAuditWhere2, OverleapWhere, ");
            SQLBuffer.Append("OverleapWhere2, ModifyDTM ");
            SQLBuffer.Append("From Sys_AF_AuditDefine ");

            return SQLBuffer.ToString();
        }

        /// <summary>
        /// 产生查询的SQL（根据附注表的相应字段）
        /// </summary>
        /// <param name="did">对应的ID可能是一个或多个字段（例如用;隔开）</param>
        /// <returns></returns>
        public override string Select(string moduleCode_CompanyID)
        {
            // Blank input returns the whole table without going through GetWhereStr, so no Lan
            // filter is added.
            if (moduleCode_CompanyID.Trim().Length == 0)
            {
                SqlStr = GetSelectSql();
            }
            else
            {
                string strCompanyID = string.Empty;
                string strModuleCode = string.Empty;
                string strWhere = string.Empty;
                if (moduleCode_CompanyID.IndexOf(";") > 0)
                {
                    // "C01;M01" filters on company C01 and module M01; any third part is ignored.
                    string[] arrModuleCode_CompanyID = moduleCode_CompanyID.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                    strCompanyID = arrModuleCode_CompanyID[0].Trim();
                    strModuleCode = arrModuleCode_CompanyID[1].Trim();

                    strWhere = string.Format("ModuleCode = '{0}' And CompanyID = '{1}' ", ReplaceStr(strModuleCode), ReplaceStr(strCompanyID));
                }
                else
                {
                    strModuleCode = moduleCode_CompanyID.Trim();
                    strWhere = string.Format("ModuleCode = '{0}' ", ReplaceStr(strModuleCode));
                }
                // Table name Sys_AF_AuditDefine is looked up in lanFieldDT to decide whether a Lan
                // filter is added.
                strWhere = GetWhereStr(strWhere, "SysAuditing", "Sys_AF_AuditDefine", "");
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
            strWhere = GetWhereStr(strWhere, "SysAuditing", "Sys_AF_AuditDefine", "");
            // The base query is wrapped as derived table a, so the conditions refer to its
            // projected columns, and Distinct removes duplicate rows.
            SqlStr = string.Format("Select Distinct * From ({0}) a {1} ", GetSelectSql(), strWhere);
            return SqlStr;
        }
    }
}
