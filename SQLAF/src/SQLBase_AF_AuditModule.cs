/*
 * Generates SQL text for Sys_AF_AuditModule: insert and update scripts from a DataRow, and delete
 * and select scripts from a key string or a list of condition fragments. Each method stores its
 * script in the inherited SqlStr and also returns it. Values are inlined as quoted literals with
 * their single quotes doubled. The two Select overloads share GetSelectSql, which joins the module
 * and level tables to add their names. Both pass their conditions through the inherited
 * GetWhereStr.
 */
using System.Data;
using System.Text;
using System.Collections.Generic;

namespace SQLAF
{
	public class SQLBase_AF_AuditModule : SQLBase_AF
	{
		/// <summary>
		/// 构造函数
		/// </summary>
		public SQLBase_AF_AuditModule()
		{}
        /// <summary>
        /// 插入一行记录
        /// </summary>
        /// <param name="dr">记录行</param>
        /// <returns>返回插入记录的查询脚本</returns>
        public override string Insert(DataRow dr)
        {
            StringBuilder sb = new StringBuilder(5);
            sb.Append("Insert Into Sys_AF_AuditModule(CompanyID, ModuleCode, Sequence, LevelID, ");
            sb.Append("AllowUsed, ModifyDTM) ");
            // Each field's text has its single quotes doubled, so a value such as O'Neil becomes
            // O''Neil and stays one literal. Sequence and LevelID are written inside quotes as
            // well.
            sb.AppendFormat("Values('{0}', '{1}', '{2}', '{3}', ", dr["CompanyID"].ToString().Replace("'", "''"),
                dr["ModuleCode"].ToString().Replace("'", "''"), dr["Sequence"].ToString().Replace("'", "''"),
                dr["LevelID"].ToString().Replace("'", "''"));
            // A new row always gets AllowUsed = 1 and a ModifyDTM taken from the server clock by
            // GetDate().
            sb.Append("1, GetDate())");            
            SqlStr = sb.ToString();
            return SqlStr;
        }
        /// <summary>
        /// 更新一行记录
        /// </summary>
        /// <param name="dr">记录行</param>
        /// <returns>返回更新一行记录的查询脚本</returns>
        public override string Update(DataRow dr)
        {           
            StringBuilder sb = new StringBuilder(10);
            sb.AppendFormat("Update Sys_AF_AuditModule Set ModuleCode = '{0}', ", 
                dr["ModuleCode", DataRowVersion.Current].ToString().Replace("'", "''"));
            sb.AppendFormat("LevelID = '{0}', Sequence = '{1}', ModifyDTM = GetDate() ", 
                dr["LevelID", DataRowVersion.Current].ToString().Replace("'", "''"),
                dr["Sequence", DataRowVersion.Current].ToString().Replace("'", "''"));
            // The Where clause uses the Original versions of ModuleCode, LevelID and Sequence, so
            // the row is still found after those key fields were edited. CompanyID is matched on
            // its Current value. Reading an Original version throws VersionNotFoundException when
            // the DataRow has none, such as a newly added row.
            sb.AppendFormat("Where CompanyID = '{0}' And ModuleCode = '{1}' ",
                dr["CompanyID", DataRowVersion.Current].ToString().Replace("'", "''"),
                dr["ModuleCode", DataRowVersion.Original].ToString().Replace("'", "''"));
            sb.AppendFormat("And LevelID = '{0}' and Sequence = '{1}' ",
                dr["LevelID", DataRowVersion.Original].ToString().Replace("'", "''"),
                dr["Sequence", DataRowVersion.Original].ToString().Replace("'", "''"));            
            SqlStr = sb.ToString();
            return SqlStr;
        }
        /// <summary>
        /// 删除一行记录
        /// </summary>
        /// <param name="did">公司ID</param>
        /// <returns>返回删除一行记录的查询脚本</returns>
        public override string Delete(string did)
        {
            // The key is matched against the concatenation CompanyID+ModuleCode. For example,
            // company "01" with module "PO" is passed as "01PO" and deletes every level and
            // sequence row of that module.
            SqlStr = "Delete From Sys_AF_AuditModule Where CompanyID+ModuleCode = '" + did.Trim().Replace("'", "''") + "'";
            return SqlStr;
        }
        /// <summary>
        /// 删除一行记录
        /// </summary>
        /// <param name="whereList">Where条件数组</param>
        /// <returns>返回删除记录的查询脚本</returns>
        public override string Delete(IList<string> whereList)
        {
            // The fragments are joined with single spaces. The inherited
            // RemoveWhereAndStrInBeginWhere then processes the joined text before
            // StringHelper.Where_Const is put in front of it.
            string tempstr = string.Join(" ", whereList).Trim();
            tempstr = RemoveWhereAndStrInBeginWhere(tempstr);            
            
            SqlStr = string.Format("Delete From Sys_AF_AuditModule {0} {1} ", StringHelper.Where_Const, 
                tempstr);
            return SqlStr;
        }
        /// <summary>
        /// 获取查询脚本
        /// </summary>
        /// <returns>返回查询脚本</returns>
        private string GetSelectSql()
        {
            // The left joins keep audit rows that have no matching module or level; ModuleName and
            // LevelName are then null. b.Sequence is aliased moduleSeq so it does not clash with
            // a.Sequence.
            StringBuilder sb = new StringBuilder(10);
            sb.Append("select a.CompanyID, a.ModuleCode, b.ModuleName, a.LevelID, c.LevelName, a.Sequence, ");
            sb.Append("a.ModifyDTM, a.AllowUsed, b.Sequence moduleSeq ");
            sb.Append("from Sys_AF_AuditModule a left join Sys_Module b on a.ModuleCode = b.ModuleCode ");
            sb.Append("left join Sys_AF_AuditLevel c on a.CompanyID = c.CompanyID And a.LevelID = c.LevelID ");
            return sb.ToString();
        }
        /// <summary>
        /// 根据公司ID+模块编号查询
        /// </summary>
        /// <param name="companyID_ModuleCode">公司ID+模块编号</param>
        /// <returns>返回查询记录的查询脚本</returns>
        public override string Select(string companyID_ModuleCode)
        {
            string orderStr = "Order By a.ModuleCode, a.Sequence, a.LevelID ";

            // 返回所有的单据信息
            if (companyID_ModuleCode.Trim().Length == 0)
            {
                SqlStr = string.Format("{0} {1} ", GetSelectSql(), orderStr);
                return SqlStr;
            }
                        
            // Compares the concatenated key, so "01PO" matches CompanyID '01' with ModuleCode
            // 'PO'.
            string tempstr = string.Format("a.CompanyID + a.ModuleCode = '{0}' ", companyID_ModuleCode.Trim().Replace("'", "''"));
            // No Where keyword is added here. The text returned by GetWhereStr goes straight after
            // the joins, with alias "a" for the audit table.
            tempstr = GetWhereStr(tempstr, "SysAuditModule", "Sys_AF_AuditModule", "a");                        
            
            SqlStr = string.Format("{0} {1} {2} ", GetSelectSql(), tempstr, orderStr);           

            return SqlStr;
        }
        /// <summary>
        /// sql高级查询
        /// </summary>
        /// <param name="whereStr">条件表达式</param>
        /// <returns>返回查询脚本</returns>
        public override string Select(IList<string> whereStr)
        {
            string tempstr = string.Join(" ", whereStr).Trim();
            tempstr = GetWhereStr(tempstr, "SysAuditModule", "Sys_AF_AuditModule", "a");

            // The join is wrapped as derived table "a", so the caller's conditions and this Order
            // By can name output columns such as ModuleName or moduleSeq without table prefixes.
            string orderStr = "Order By ModuleCode, Sequence, LevelID ";
            SqlStr = string.Format("Select * From ({0}) a {1} {2} ", GetSelectSql(), tempstr, orderStr);           

            return SqlStr;
        }
	}
}
