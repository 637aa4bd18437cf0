/*
 * Builds read-only report queries over storage-location data and returns their rows as DataTables.
 * StorerMoveLog builds a WHERE clause from whichever filters are non-empty and inserts it into a
 * fixed query over the storer move log, with columns aliased to Chinese names. SonStorerQuery
 * lists the child storers of one parent storer code with their summed stock.
 */
using System;
using System.Data;

using DBACCESS;

namespace BrivoVio
{
    public class Lgc_WMS_RPT : LgcBase
    {
        /// <summary>
        /// 通过参数组合获取明细记录
        /// </summary>
        public static DataTable StorerMoveLog(String companyID, String stockID, String personnelID, 
            String beginTime, String endTime, String oldStorerCode, String newStorerCode, String matSizeCode)
        {

            // Every join is a LEFT join, so a log row still appears, with null names, when its
            // stock, storer, user, personnel, state or size row is missing. MoveType is labelled
            // through Sys_State rows flagged WMS_StorerMoveType, and rows come newest first.
            String systemSql = @"
SELECT   g.StockName 仓库, b.StorerCode 旧储位, e.StorerCode 新储位, f.CNStateName 调整方式, a.MaterialID 货品ID,
         h.SizeName 尺码, a.Qty 调整数量, a.PutQty 上架数量, c.UserCode 用户代码, c.UserName 用户名称, d.PersonnelCode 职员代码, d.PersonnelName 职员名称, a.ModifyDTM 时间
FROM     Wms_MaterialStoreMoveLog a
         LEFT JOIN Bas_Stock g ON a.StockID = g.StockID
         LEFT JOIN Wms_Bas_Storer b ON a.OldStorerID = b.StorerID
         LEFT JOIN Wms_Bas_Storer e ON a.StorerID = e.StorerID
         LEFT JOIN Sys_User c ON a.Operator = c.UserID
         LEFT JOIN Bas_Personnel d ON a.PersonnelID = d.PersonnelID
         LEFT JOIN Sys_State f
           ON f.StateFixFlag = 'WMS_StorerMoveType'
           AND f.StateId = a.MoveType
         LEFT JOIN SD_Mat_Size h ON a.SizeID = h.SizeID
WHERE    {0}
ORDER BY a.ModifyDTM DESC, b.StorerCode, e.StorerCode";
        
            // Starting from 1=1 lets each filter be appended as " and ..." regardless of which
            // filters came before. A parameter equal to "" adds nothing, so all-empty input
            // returns the whole log.
            string WhereSql=" 1=1 ";
            if (beginTime != "")
            {
              // Both time bounds are inclusive and use the text exactly as given.
              WhereSql = WhereSql+" and a.ModifyDTM>='"+LgcBase.SF(beginTime)+"'";
            }
            if (endTime != "")
            {
                WhereSql = WhereSql + " and a.ModifyDTM<='" + LgcBase.SF(endTime) + "'";
            }
            if (oldStorerCode != "")
            {
                WhereSql = WhereSql + " and b.StorerCode = '" +LgcBase.SF(oldStorerCode) + "'";
            }
            if (newStorerCode != "")
            {
                WhereSql = WhereSql + " and e.StorerCode='" + LgcBase.SF(newStorerCode) + "'";
            }
            if (matSizeCode != "")
            {
                // matSizeCode is compared with the size name, not a size code.
                WhereSql = WhereSql + " and h.SizeName='" + LgcBase.SF(matSizeCode) + "'";
            }
            if (companyID != "")
            {
                WhereSql = WhereSql + " and a.CompanyID ='" + LgcBase.SF(companyID) + "'";
            }
            if (stockID != "")
            {
                WhereSql = WhereSql + " and a.StockID ='" + LgcBase.SF(stockID) + "'";
            }
            if (personnelID != "")
            {
                WhereSql = WhereSql + " and a.PersonnelID='" + LgcBase.SF(personnelID) + "'";
            }

            string sql = string.Format(systemSql,WhereSql);
            return DBACCESS.DataAccess.ExecDataTableQuery(LgcBase.ConnString, sql);
        }

        /// <summary>
        /// 从父储位查询子储位信息
        /// </summary>
        /// <param name="companyID"></param>
        /// <param name="stockID"></param>
        /// <param name="storerCode"></param>
        /// <returns></returns>
        public static DataTable SonStorerQuery(String companyID, String stockID, String storerCode)
        {
            // {0} is the parent storer code, {1} the company and {2} the stock, matching the
            // argument order of the Format call below. A child is any storer whose ParentStorerID
            // is the parent's StorerID in the same company and stock. The LEFT JOIN keeps children
            // that have no inventory rows, and their qty is NULL.
            String sql = @"
SELECT   a.StorerCode, SUM(b.StorerQty) qty
FROM     Wms_Bas_Storer a LEFT JOIN Wms_Inv_MaterialStorer b ON a.StorerID = b.StorerID
INNER JOIN Wms_Bas_Storer c ON  a.CompanyID = c.CompanyID AND a.StockID = c.StockID 
AND a.ParentStorerID = c.StorerID AND c.CompanyID = '{1}' AND c.StockID = '{2}' AND c.StorerCode = '{0}'
GROUP BY a.StorerCode
";
            String mySql = string.Format(sql, LgcBase.SF(storerCode),LgcBase.SF(companyID), LgcBase.SF(stockID));
            return DBACCESS.DataAccess.ExecDataTableQuery(LgcBase.ConnString, mySql);
        }
    }
}
