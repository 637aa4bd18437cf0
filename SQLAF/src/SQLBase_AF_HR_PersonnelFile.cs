/*
 * Builds select scripts that list personnel with their SuperiorID by left-joining Bas_Personnel to
 * Bas_Personnel_BasData. The join is wrapped as derived table "a", so filters and ordering use
 * plain column names. Both Select overloads pass their conditions through GetWhereStr under the
 * filter name "Personnel_InAudit" and order by company and personnel ID.
 */
using System.Collections.Generic;
using System.Text;
using LanguageResource.Common;
using SQLPUB;

namespace SQLAF
{
    public class SQLBase_AF_HR_PersonnelFile : SQLBase_AF
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public SQLBase_AF_HR_PersonnelFile()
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
            string Bas_Personnel_TableName = "Bas_Personnel";
            string Bas_Personnel_BasData_TableName = "Bas_Personnel_BasData";

            // Whether each table has a Lan column decides both the select list and the join
            // condition below.
            bool HaveLanField1 = this.HaveLanField(Bas_Personnel_TableName, TableOperateMode.SQL);
            bool HaveLanField2 = this.HaveLanField(Bas_Personnel_BasData_TableName, TableOperateMode.SQL);

            // The user's data language for "Personnel_InUser" is only used when the detail table
            // has Lan but the main table does not.
            string Lan = Global.GetUserDataLan("Personnel_InUser").ToString().Trim();
            StringBuilder str = new StringBuilder();
            str.Append("Select * From (Select ");
			
            if (HaveLanField1)
            {
                str.Append("aa.Lan, ");
            }
            str.Append("aa.PersonnelID,aa.PersonnelName,aa.CompanyID,aa.DepartMentID,bb.SuperiorID ");
            str.Append("From Bas_Personnel aa ");
            str.Append("Left Join Bas_Personnel_BasData bb On ");
            // There are three join cases. If both tables have Lan, detail rows are matched on
            // aa.Lan. If only Bas_Personnel_BasData has Lan, detail rows are limited to the user's
            // language, so "en" adds bb.Lan = 'en'. Otherwise only PersonnelID and CompanyID are
            // matched.
            if (HaveLanField2)
            {
                if (HaveLanField1)
                {
                    str.Append("bb.Lan = aa.Lan And ");                   
                }
                else
                {
                    str.AppendFormat("bb.Lan = '{0}' And ", Lan);                    
                }
            }
            // The closing alias "a" lets the outer Where use CompanyID and PersonnelID unprefixed,
            // even though both tables have those columns.
            str.Append("aa.PersonnelID = bb.PersonnelId And aa.CompanyID = bb.CompanyID ) a");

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
            // IndexOf > 0 needs text before the semicolon. For example, "C01;P07" gives CompanyID
            // = 'C01'. A key without a semicolon, or one starting with it, gives "1 = 2" and
            // returns no rows.
            if (did.IndexOf(";") > 0)
            {
                string[] keyArr = did.Split(new string[] { ";" }, System.StringSplitOptions.RemoveEmptyEntries);
                companyIDStr = string.Format("CompanyID = '{0}' ", keyArr[0].Replace("'", "''"));
            }
            else
            {
                companyIDStr = "1 = 2";
            }

            companyIDStr = GetWhereStr(companyIDStr, "Personnel_InAudit", "Bas_Personnel", "");
            // The Order By has no trailing space, so this script must stay last when combined with
            // other text.
            SqlStr = string.Format("{0} {1} Order By CompanyID,PersonnelID", GetSelectSql(), companyIDStr);
            
            return SqlStr;
        }

        /// <summary>
        /// sql高级查询
        /// </summary>
        /// <param name="whereStr">Where条件数组</param>
        /// <returns>返回查询记录的查询脚本</returns>
        public override string Select(IList<string> whereStr)
        {
            // Fragments are joined with spaces and go through the same GetWhereStr filter as the
            // key-based Select.
            string companyIDStr = string.Join(" ", whereStr);
            companyIDStr = GetWhereStr(companyIDStr, "Personnel_InAudit", "Bas_Personnel", "");
            SqlStr = string.Format("{0} {1} Order By CompanyID,PersonnelID", GetSelectSql(), companyIDStr);           

            return SqlStr;
        }
    }
}
