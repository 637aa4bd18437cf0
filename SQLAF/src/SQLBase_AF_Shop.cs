/*
 * Builds select scripts over the vwHR_Bas_AllDepartMent view. The select lists the store manager,
 * shop, HR department and company, plus Lan when the view has that column. Both Select overloads
 * pass their conditions through GetWhereStr under the filter name "HR_AllDepartMent" and order by
 * company, shop and department.
 */
using System.Collections.Generic;

namespace SQLAF
{
    public class SQLBase_AF_Shop : SQLBase_AF
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public SQLBase_AF_Shop()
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
            string vwHR_Bas_AllDepartMent_TableName = "vwHR_Bas_AllDepartMent";
            // Asks whether the view has a Lan column, so Lan is only selected when it exists.
            bool HaveLanField = this.HaveLanField(vwHR_Bas_AllDepartMent_TableName, SQLPUB.TableOperateMode.SQL);
            string Lan = LanguageResource.Common.Global.GetUserDataLan("Shop").ToString().Trim();
            string str = "Select ";
			
            if (HaveLanField)
            {
                // Wrapping "Select " in the format gives "Select  Lan, ", and the extra space does
                // not change the SQL.
                str = string.Format("{0} Lan, ",  str);
            }
            // DepartMentID is returned under the name HRShopID. The result is not trimmed, so its
            // trailing space separates it from the condition that follows.
            str = string.Format("{0} StoreManagerID, ShopID, DepartMentID as HRShopID, CompanyID From vwHR_Bas_AllDepartMent ", str);

            return str;
        }
        /// <summary>
        /// 根据公司ID查询
        /// </summary>
        /// <param name="did">公司ID</param>
        /// <returns>返回查询记录的查询脚本</returns>
        public override string Select(string did)
        {
            string companyIDStr = string.Empty;
            string[] keyArr;
            // Unlike the department and personnel generators, a key with no semicolon after its
            // first character leaves companyIDStr empty. The condition then becomes CompanyID='',
            // not "1 = 2".
            if (did.IndexOf(";") > 0)
            {
                keyArr = did.Split(new string[] { ";" }, System.StringSplitOptions.RemoveEmptyEntries);
                // Only the text before the first semicolon is kept, so "C01;S02" becomes
                // CompanyID='C01'.
                companyIDStr = keyArr[0];
            }
            companyIDStr = string.Format("CompanyID='{0}' ", companyIDStr.Replace("'", "''"));

            // No alias is passed because the select names the view directly.
            companyIDStr = GetWhereStr(companyIDStr, "HR_AllDepartMent", "vwHR_Bas_AllDepartMent", "");
            SqlStr = string.Format("{0} {1} Order By CompanyID, ShopID, DepartMentID ", 
                GetSelectSql(), companyIDStr);

            return SqlStr;
        }

        /// <summary>
        /// sql高级查询
        /// </summary>
        /// <param name="whereStr">Where条件数组</param>
        /// <returns>返回查询记录的查询脚本</returns>
        public override string Select(IList<string> whereStr)
        {
            // Fragments are joined with spaces and filtered the same way as the key-based Select.
            string companyIDStr = string.Join(" ", whereStr); ;
            companyIDStr = GetWhereStr(companyIDStr, "HR_AllDepartMent", "vwHR_Bas_AllDepartMent", "");
            SqlStr = string.Format("{0} {1} Order By CompanyID, ShopID, DepartMentID ", GetSelectSql(), companyIDStr);           

            return SqlStr;
        }
    }
}
