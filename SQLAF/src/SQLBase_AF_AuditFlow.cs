/*
 * Generates SQL for Sys_AF_AuditFlow, the per-bill audit history that is keyed by company, five
 * bill key columns and module. Insert copies every value, timestamps included, from the row as
 * quoted text. Update only marks a bill's records as turned. The select text adds an
 * AuditResultName column whose labels come from SQLGetRes on each call. Both Select forms filter
 * through GetWhereStr with module "SysAuditFlow" and table "Sys_AF_AuditLevel" for the language
 * lookup.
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
    /// 类说明：单据审核流程SQL类
    /// 继 承: SQLBase_AF
    /// 修改情况: {2018-9-5}
    /// </summary>
    public class SQLBase_AF_AuditFlow : SQLBase_AF
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public SQLBase_AF_AuditFlow()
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
            // A null row yields an empty statement instead of throwing.
            if (dr == null)
            {
                return string.Empty;
            }

            StringBuilder SQLBuffer = new StringBuilder();

            SQLBuffer.Append("Insert Into Sys_AF_AuditFlow(CompanyID, BillKey1, BillKey2, BillKey3, BillKey4, ");
            SQLBuffer.Append("BillKey5, ModuleCode, LevelID, Sequence, AuditResult, ");
            SQLBuffer.Append("AuditTime, AuditPostil, AuditUserID, AuditUserName, AuditType, ");
            SQLBuffer.Append("TurnAuditFlag, SendUserID, SendUserName, ModifyDTM)");

            SQLBuffer.AppendFormat("Values('{0}', '{1}', '{2}', '{3}', '{4}', ", ReplaceStr(dr["CompanyID"].ToString()), ReplaceStr(dr["BillKey1"].ToString()), ReplaceStr(dr["BillKey2"].ToString()), ReplaceStr(dr["BillKey3"].ToString()), ReplaceStr(dr["BillKey4"].ToString()));
            SQLBuffer.AppendFormat("'{0}', '{1}', '{2}', '{3}', '{4}', ", ReplaceStr(dr["BillKey5"].ToString()), ReplaceStr(dr["ModuleCode"].ToString()), ReplaceStr(dr["LevelID"].ToString()), ReplaceStr(dr["Sequence"].ToString()), ReplaceStr(dr["AuditResult"].ToString()));
            // AuditTime and ModifyDTM are taken from the row's own text rather than from a clock,
            // and are quoted like any other value.
            SQLBuffer.AppendFormat("'{0}', '{1}', '{2}', N'{3}', '{4}', ", ReplaceStr(dr["AuditTime"].ToString()), ReplaceStr(dr["AuditPostil"].ToString()), ReplaceStr(dr["AuditUserID"].ToString()), ReplaceStr(dr["AuditUserName"].ToString()), ReplaceStr(dr["AuditType"].ToString()));
            // Only the last three text values are trimmed; the other values keep any surrounding
            // spaces.
            SQLBuffer.AppendFormat("'{0}', '{1}', N'{2}', '{3}')", ReplaceStr(dr["TurnAuditFlag"].ToString().Trim()), ReplaceStr(dr["SendUserID"].ToString().Trim()), ReplaceStr(dr["SendUserName"].ToString().Trim()), ReplaceStr(dr["ModifyDTM"].ToString()));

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
            // Placeholder {6} is CompanyID and {0}-{5} are the five bill keys and the module;
            // every flow record of that bill gets TurnAuditFlag '1'.
            SqlStr = "Update Sys_AF_AuditFlow Set TurnAuditFlag='1'  Where CompanyID='{6}' And BillKey1 = '{0}' and BillKey2 = '{1}' and BillKey3 = '{2}' and BillKey4 = '{3}' and BillKey5 = '{4}' and ModuleCode = '{5}' ";
            SqlStr = String.Format(SqlStr, ReplaceStr(dr["BillKey1"].ToString()), ReplaceStr(dr["BillKey2"].ToString()), ReplaceStr(dr["BillKey3"].ToString()), ReplaceStr(dr["BillKey4"].ToString()), ReplaceStr(dr["BillKey5"].ToString()), ReplaceStr(dr["ModuleCode"].ToString()), ReplaceStr(dr["CompanyID"].ToString()));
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

            // Same key handling as the other audit tables: company;module;level when the text
            // contains ';' past its first character, otherwise the whole text is the module.
            if (moduleCode_CompanyID_LevelID.IndexOf(";") > 0)
            {
                string[] arrModuleCode_CompanyID_LevelID = moduleCode_CompanyID_LevelID.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                strCompanyID = arrModuleCode_CompanyID_LevelID[0].Trim();
                strModuleCode = arrModuleCode_CompanyID_LevelID[1].Trim();
                strLevelID = arrModuleCode_CompanyID_LevelID[2].Trim();

                strWhere = string.Format("ModuleCode = '{0}' And CompanyID = '{1}' and LevelID = '{2}' ", ReplaceStr(strModuleCode), ReplaceStr(strCompanyID), ReplaceStr(strLevelID));
            }
            else
            {
                strModuleCode = moduleCode_CompanyID_LevelID.Trim();
                strWhere = string.Format("ModuleCode = '{0}' ", ReplaceStr(strModuleCode));
            }

            // The Where keyword is written here, so strWhere must not start with one.
            SqlStr = string.Format("Delete From Sys_AF_AuditFlow {0} {1} ", "Where", strWhere);
            return SqlStr;
        }

        /// <summary>
        /// 产生删除的SQL
        /// </summary>
        /// <param name="WhereStr">删除的条件列表</param>
        /// <returns></returns>
        public override string Delete(IList<string> whereStr)
        {
            string strWhere = string.Join(" ", whereStr).Trim();
            // Strips a leading Where or And so the fixed Where above it is not doubled; an empty
            // list leaves a bare Where.
            strWhere = RemoveWhereAndStrInBeginWhere(strWhere);
            SqlStr = string.Format("Delete From Sys_AF_AuditFlow {0} {1} ", "Where", strWhere);
            return SqlStr;
        }

        /// <summary>
        /// 获取查询的SQL
        /// </summary>
        /// <returns></returns>
        private string GetSelectSql()
        {
            StringBuilder SQLBuffer = new StringBuilder(10);
            SQLBuffer.Append("Select Id, CompanyID, BillKey1, BillKey2, BillKey3, BillKey4, BillKey5, ModuleCode, LevelID, Sequence, ");
            SQLBuffer.Append("AuditResult, AuditTime, AuditPostil, AuditUserID, AuditUserName, AuditType, TurnAuditFlag, SendUserID, ");
            SQLBuffer.Append("SendUserName, ModifyDTM, ");

            // Each label is resolved through the language resources on every call and passed
            // through ReplaceStr, because it is embedded inside N'...'.
            SQLBuffer.AppendFormat("(case when AuditResult = '1' then N'{0}' ", ReplaceStr(SQLGetRes.GetInfo("AuditResult1")));
            SQLBuffer.AppendFormat("when AuditResult = '2' then N'{0}' ", ReplaceStr(SQLGetRes.GetInfo("AuditResult2")));
            SQLBuffer.AppendFormat("when AuditResult = '3' then N'{0}' ", ReplaceStr(SQLGetRes.GetInfo("AuditResult3")));
            // Result codes and resource keys are paired as written: '5' uses AuditResult4, '6'
            // uses AuditResult5, '7' uses AuditResult7, and any other value (including 4 or NULL)
            // falls to AuditResult6.
            SQLBuffer.AppendFormat("when AuditResult = '5' then N'{0}' ", ReplaceStr(SQLGetRes.GetInfo("AuditResult4")));
            SQLBuffer.AppendFormat("when AuditResult = '6' then N'{0}' ", ReplaceStr(SQLGetRes.GetInfo("AuditResult5")));
            SQLBuffer.AppendFormat("when AuditResult = '7' then N'{0}' ", ReplaceStr(SQLGetRes.GetInfo("AuditResult7")));
            SQLBuffer.AppendFormat("else N'{0}' end) as AuditResultName ", ReplaceStr(SQLGetRes.GetInfo("AuditResult6")));
            SQLBuffer.AppendFormat("From Sys_AF_AuditFlow ");

            return SQLBuffer.ToString();
        }

        /// <summary>
        /// 产生查询的SQL（根据附注表的相应字段）
        /// </summary>
        /// <param name="did">对应的ID可能是一个或多个字段（例如用;隔开）</param>
        /// <returns></returns>
        public override string Select(string did)
        {
            string strWhere = string.Empty;
            // "C01;M01" filters on company and module; unlike the other tables, there is no
            // shortcut for blank input, so an empty string filters on ModuleCode = ''.
            if (did.IndexOf(";") > 0)//表示公司ID,单据模块
            {
                string[] arrModuleCode_CompanyID = did.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                String strCompanyID = arrModuleCode_CompanyID[0].Trim();
                String strModuleCode = arrModuleCode_CompanyID[1].Trim();
                strWhere = string.Format("ModuleCode = '{0}' And CompanyID = '{1}' ", ReplaceStr(strModuleCode), ReplaceStr(strCompanyID));
                // The language check looks up Sys_AF_AuditLevel in lanFieldDT, not this table, so
                // the Lan filter depends on that table's entry.
                strWhere = GetWhereStr(strWhere, "SysAuditFlow", "Sys_AF_AuditLevel", "");
                SqlStr = string.Format("{0} {1}", GetSelectSql(), strWhere);
            }
            else
            {
                strWhere = string.Format("ModuleCode = '{0}' ", ReplaceStr(did.Trim()));
                strWhere = GetWhereStr(strWhere, "SysAuditFlow", "Sys_AF_AuditLevel", "");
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
            // The joined text is not trimmed here, but GetWhereStr strips leading spaces along
            // with any Where or And.
            string strWhere = string.Join(" ", whereStr);
            strWhere = GetWhereStr(strWhere, "SysAuditFlow", "Sys_AF_AuditLevel", "");
            SqlStr = string.Format("{0} {1}", GetSelectSql(), strWhere);
            return SqlStr;
        }
    }
}
