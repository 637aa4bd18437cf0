/*
 * Builds select scripts for Bas_DepartMent rows. Both Select overloads share GetSelectSql, which
 * adds a Lan column only when the inherited HaveLanField reports that the table has one. Their
 * conditions go through GetWhereStr under the filter name "DepartMent_InAudit", and the results
 * are ordered by company and department.
 */
using System.Collections.Generic;
using System.Text;

namespace SQLAF
{
    public class SQLBase_AF_DepartMent : SQLBase_AF
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public SQLBase_AF_DepartMent()
		{}
        /// <summary>
        /// 插入记录
        /// </summary>
        /// <param name="dr">记录行</param>
        /// <returns>返回新增记录的查询脚本</returns>
        public override string Insert(System.Data.DataRow dr)
        {
            return SqlStr; ;
        }
        /// <summary>
        /// 更新记录
        /// </summary>
        /// <param name="dr">记录行</param>
        /// <returns>返回更新记录的查询脚本</returns>
        public override string Update(System.Data.DataRow dr)
        {
            return SqlStr;
        }
        /// <summary>
        /// 删除记录
        /// </summary>
        /// <param name="did">公司ID</param>
        /// <returns>返回删除记录的查询脚本</returns>
        public override string Delete(string did)
        {
            return SqlStr;
        }
        /// <summary>
        /// 删除记录
        /// </summary>
        /// <param name="WhereStr">Where条件数组</param>
        /// <returns>返回删除记录的查询脚本</returns>
        public override string Delete(IList<string> WhereStr)
        {
            return SqlStr;
        }

        private string GetSelectSql()
        {
            string Bas_DepartMent_TableName = "Bas_DepartMent";
            // Asks whether Bas_DepartMent has a Lan column, so Lan is only selected when the
            // column exists.
            bool HaveLanField = this.HaveLanField(Bas_DepartMent_TableName, SQLPUB.TableOperateMode.SQL);

            StringBuilder str = new StringBuilder();
            str.Append("Select ");
			
            if (HaveLanField)
            {
                str.Append("Lan, ");
            }
            str.Append("ManageID,CompanyId,DepartMentId From Bas_DepartMent ");

            // The Trim removes the trailing space. Callers therefore insert their own space, as
            // Select does with "{0} {1}".
            return str.ToString().Trim();
        }
        /// <summary>
        /// 根据公司ID查询
        /// </summary>
        /// <param name="did">公司ID</param>
        /// <returns>返回查询记录的查询脚本</returns>
        public override string Select(string did)
        {
            string companyIDStr = string.Empty;
            // IndexOf > 0 needs at least one character before the semicolon. For example,
            // "C01;D02" gives CompanyID = 'C01' and ignores the rest. Both "C01" with no semicolon
            // and ";C01" yield "1 = 2", which matches no row.
            if (did.IndexOf(";") > 0)
            {
                string[] keyArr = did.Split(new string[] { ";" }, System.StringSplitOptions.RemoveEmptyEntries);
                companyIDStr = string.Format("CompanyID = '{0}' ", keyArr[0].Replace("'", "''"));
            }
            else
            {
                companyIDStr = "1 = 2";
            }
            
            // The empty alias argument matches the select, which gives Bas_DepartMent no alias.
            companyIDStr = GetWhereStr(companyIDStr, "DepartMent_InAudit", "Bas_DepartMent", "");
            SqlStr = string.Format("{0} {1} Order By CompanyId, DepartMentID ", GetSelectSql(), companyIDStr);

            return SqlStr;
        }
        /// <summary>
        /// sql高级查询
        /// </summary>
        /// <param name="whereStr">Where条件数组</param>
        /// <returns>返回查询记录的查询脚本</returns>
        public override string Select(IList<string> whereStr)
        {
            // The fragments are joined with spaces and passed to GetWhereStr under the same filter
            // name as the key-based Select.
            string companyIDStr = string.Join(" ", whereStr); ;
            companyIDStr = GetWhereStr(companyIDStr, "DepartMent_InAudit", "Bas_DepartMent", "");
            SqlStr = string.Format("{0} {1} Order By CompanyID, DepartMentID ", GetSelectSql(), companyIDStr);

            return SqlStr;
        }
    }
}
