/*
 * Generates SQL for Sys_AF_AuditLevel, the audit level definitions that are keyed by company and
 * level ID. Insert always marks a level as allowed and stamps it with the server time. Update
 * stamps it with the client time. Keyed Delete matches the concatenated company and level ID.
 * Select by ID filters on the level alone, and only the list form of Select goes through
 * GetWhereStr.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using SQLPUB;

namespace SQLAF
{

    /// <summary>
    /// 类说明：审核级别定义SQL类
    /// 继 承: SQLBase_AF
    /// 修改情况: {2018-9-5}
    /// </summary>
    public class SQLBase_AF_AuditLevel : SQLBase_AF
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public SQLBase_AF_AuditLevel()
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
            StringBuilder SQLBuffer = new StringBuilder(5);
            SQLBuffer.Append("Insert Into Sys_AF_AuditLevel(CompanyID, LevelID, LevelCode, ");
            SQLBuffer.Append("LevelName, AllowUsed, ModifyDTM) ");
            SQLBuffer.AppendFormat("Values ('{0}', '{1}', '{2}',", ReplaceStr(dr["CompanyID"].ToString()), ReplaceStr(dr["LevelID"].ToString()), ReplaceStr(dr["LevelCode"].ToString()));
            // AllowUsed is fixed at 1 and ModifyDTM uses the database server's GetDate(), whatever
            // the row holds.
            SQLBuffer.AppendFormat("N'{0}', 1, GetDate())", ReplaceStr(dr["LevelName"].ToString()));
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
            // {0} CompanyID and {1} LevelID identify the row; ModifyDTM is set from the client
            // clock in current-culture format.
            SqlStr = "Update Sys_AF_AuditLevel Set LevelCode = '{2}', LevelName = N'{3}', ModifyDTM = '{4}'  Where CompanyID='{0}' And LevelID = '{1}'";
            SqlStr = string.Format(SqlStr, ReplaceStr(dr["CompanyID"].ToString()), ReplaceStr(dr["LevelID"].ToString()), ReplaceStr(dr["LevelCode"].ToString()), ReplaceStr(dr["LevelName"].ToString()), DateTime.Now.ToString());
            return SqlStr;
        }

        /// <summary>
        /// 产生删除的SQL（根据附注表的相应字段）
        /// </summary>
        /// <param name="did">对应的ID可能是一个或多个字段（例如用;隔开）</param>
        /// <returns></returns>
        public override string Delete(string did)
        {
            // Matches CompanyID followed by LevelID, e.g. company C01 with level 02 is deleted by
            // "C0102".
            SqlStr = "Delete From Sys_AF_AuditLevel Where CompanyID+LevelID = '" + ReplaceStr(did.Trim()) + "'";
            return SqlStr;
        }

        /// <summary>
        /// 产生删除的SQL
        /// </summary>
        /// <param name="WhereStr">删除的条件列表</param>
        /// <returns></returns>
        public override string Delete(IList<string> whereList)
        {
            string strWhere = string.Join(" ", whereList).Trim();
            strWhere = RemoveWhereAndStrInBeginWhere(strWhere);
            SqlStr = string.Format("Delete From Sys_AF_AuditLevel {0} {1} ", "Where", strWhere);
            return SqlStr;
        }

        /// <summary>
        /// 得到查询的SQL
        /// </summary>
        /// <returns></returns>
        private string GetSelectSql()
        {
            string strSql = "Select CompanyID, LevelID, LevelCode, LevelName, AllowUsed, ModifyDTM From Sys_AF_AuditLevel ";
            return strSql;
        }

        /// <summary>
        /// 产生查询的SQL（根据附注表的相应字段）
        /// </summary>
        /// <param name="did">对应的ID可能是一个或多个字段（例如用;隔开）</param>
        /// <returns></returns>
        public override string Select(string levelID)
        {
            // Blank input lists all levels; otherwise the untrimmed ID is matched in every
            // company, without a Lan filter.
            if (levelID.Trim().Length == 0)
            {
                SqlStr = GetSelectSql();
            }
            else
            {
                SqlStr = string.Format("{0} {1} LevelID = '{2}' ", GetSelectSql(), "Where", ReplaceStr(levelID));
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
            // Only this form applies GetWhereStr with module "SysAuditLevel", which may prefix a
            // Lan condition.
            string strWhere = string.Join(" ", whereStr);
            strWhere = GetWhereStr(strWhere, "SysAuditLevel", "Sys_AF_AuditLevel", "");
            SqlStr = string.Format("{0} {1}", GetSelectSql(), strWhere);
            return SqlStr;
        }
    }
}
