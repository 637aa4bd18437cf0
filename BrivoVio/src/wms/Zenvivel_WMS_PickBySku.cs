/*
 * Supports picking by item through three static calls. The first lists each material and size
 * still owed on a pick task, the second splits one material by expected storage location, and the
 * third adds picked quantities into Wms_PickTaskPickDetail. Each chooses among three filters:
 * company, bill and person alone when no source bill is given, SourceBillNo and SourceBillTypeID
 * for WMS_MaterialPick, or VendCustID and SowingStorerID for WMS_MaterialPick_Cust.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Data;
using BrivoVio.WmsService;
using DBACCESS;
using NLog;
using Utility;
using BrivoVio.Model;

namespace BrivoVio.wms
{
    /// <summary>
    /// 按货品拣货
    /// </summary>
    class Lgc_WMS_PickBySku : LgcBase
    {
        #region
        /// <summary>
        /// 获取任务
        /// </summary>
        /// <param name="CompanyID">公司ID</param>
        /// <param name="BillNo">任务单号</param>
        /// <param name="SourceBillNo">原单</param>
        /// <param name="PersonnelID">人员id</param>
        /// <param name="BillModuleCode">单据模块</param>
        public static TableModel GetMatListByWaveBillNo(string CompanyID, string BillNo, string SourceBillNo, string PersonnelID, string BillModuleCode)
        {
            // If the query throws, the result has IsOK false and table null, so callers should
            // check IsOK before reading table.
            TableModel result = new TableModel();
            string sql = "";
            string strSQL = "";
            // When isNull is true for SourceBillNo, the person's task is listed across all source
            // bills. SourceBillNo is still grouped on, so one material and size can appear once
            // per source bill.
            if (isNull(SourceBillNo))
            {
                // PickQty here is the quantity still to pick, not the amount picked. For rows with
                // Qty 5 and 3 and PickQty 2 and 1 it is 8 - 3 = 5, and HAVING drops groups with
                // nothing left. The filters sit in HAVING, which works because every filtered
                // column is also grouped.
                sql = @"
SELECT a.CompanyID,a.BillNo,a.SourceBillNo,a.MaterialCode,a.MaterialID,a.SizeID,b.SizeName,c.Barcode,SUM(a.Qty) - SUM(a.PickQty) AS PickQty
FROM  Wms_PickTaskPickDetail a 
LEFT JOIN SD_Mat_Size b ON a.SizeID = b.SizeID
LEFT JOIN SD_Mat_MaterialSize c ON a.MaterialID = c.MaterialID AND a.SizeID = c.SizeID
GROUP BY a.CompanyID,a.BillNo,a.SourceBillNo,a.PersonnelID,a.MaterialCode,a.MaterialID,a.SizeID,b.SizeName,c.Barcode
HAVING a.CompanyID = {0} AND a.BillNo = {1} AND a.PersonnelID = {2} AND SUM(a.Qty) > SUM(a.PickQty)
ORDER BY c.Barcode
";
                // Values go through SPF before formatting, with CompanyID, BillNo and PersonnelID
                // filling {0} to {2}.
                strSQL = string.Format(sql, SPF(CompanyID), SPF(BillNo), SPF(PersonnelID));
            }
            else if ("WMS_MaterialPick".Equals(BillModuleCode))
            {
                // This is the same listing, narrowed to one source bill through SourceBillNo =
                // {3}.
                sql = @"
SELECT a.CompanyID,a.BillNo,a.SourceBillNo,a.MaterialCode,a.MaterialID,a.SizeID,b.SizeName,c.Barcode,SUM(a.Qty) - SUM(a.PickQty) AS PickQty
FROM  Wms_PickTaskPickDetail a 
LEFT JOIN SD_Mat_Size b ON a.SizeID = b.SizeID
LEFT JOIN SD_Mat_MaterialSize c ON a.MaterialID = c.MaterialID AND a.SizeID = c.SizeID
GROUP BY a.CompanyID,a.BillNo,a.SourceBillNo,a.PersonnelID,a.MaterialCode,a.MaterialID,a.SizeID,b.SizeName,c.Barcode
HAVING a.CompanyID = {0} AND a.BillNo = {1} AND a.PersonnelID = {2} AND a.SourceBillNo = {3} AND SUM(a.Qty) > SUM(a.PickQty)
ORDER BY c.Barcode
";
                strSQL = string.Format(sql, SPF(CompanyID), SPF(BillNo), SPF(PersonnelID), SPF(SourceBillNo));
            }
            else if ("WMS_MaterialPick_Cust".Equals(BillModuleCode))
            {
                // Customer mode matches the SourceBillNo argument against VendCustID and aliases
                // that column back as SourceBillNo, so callers read the same column names in every
                // mode.
                sql = @"
SELECT a.CompanyID,a.BillNo,a.VendCustID AS SourceBillNo,a.MaterialCode,a.MaterialID,a.SizeID,b.SizeName,c.Barcode,SUM(a.Qty) - SUM(a.PickQty) AS PickQty
FROM  Wms_PickTaskPickDetail a 
LEFT JOIN SD_Mat_Size b ON a.SizeID = b.SizeID
LEFT JOIN SD_Mat_MaterialSize c ON a.MaterialID = c.MaterialID AND a.SizeID = c.SizeID
GROUP BY a.CompanyID,a.BillNo,a.VendCustID,a.PersonnelID,a.MaterialCode,a.MaterialID,a.SizeID,b.SizeName,c.Barcode
HAVING a.CompanyID = {0} AND a.BillNo = {1} AND a.PersonnelID = {2}
AND a.VendCustID = {3} AND SUM(a.Qty) > SUM(a.PickQty)
ORDER BY c.Barcode  
";
                strSQL = string.Format(sql, SPF(CompanyID), SPF(BillNo), SPF(PersonnelID), SPF(SourceBillNo));
            }

            // Exceptions are caught and returned in Msg with the full exception text.
            try
            {
                DataTable dt = DataAccess.ExecDataTableQuery(ConnString, strSQL);
                result.IsOK = true;
                result.table = dt;
            }
            catch (Exception ex)
            {
                result.IsOK = false;
                result.Msg = "执行数据库查询出错!\n" + ex.ToString();
            }

            return result;
        }

        /// <summary>
        /// 获取被拣货的储位
        /// </summary>
        /// <param name="CompanyID">公司ID</param>
        /// <param name="BillNo">拣货单号</param>
        /// <param name="SourceBillNo">原单号</param>
        /// <param name="SourceBillTypeID">原单ID</param>
        /// <param name="PersonnelID">人员id</param>
        /// <param name="MaterialID">货品ID</param>
        /// <param name="BillModuleCode">单据模块</param>
        public static TableModel GetStorerListByMatInfo(string CompanyID, string BillNo, string SourceBillNo, string SourceBillTypeID, string PersonnelID, string MaterialID, string BillModuleCode)
        {
            // For one material, this gives each expected location and size with its remaining
            // quantity as Qty and a constant 0 as PickQty, so every row starts with nothing
            // picked.
            TableModel result = new TableModel();
            string sql = "";
            string strSQL = "";
            if (isNull(SourceBillNo))
            {
                sql = @"
SELECT a.BillNo,a.SourceBillNo,a.SourceBillTypeID,a.ExpStorerID,a.MaterialID,a.SizeID,a.ExpStorerCode,SUM(a.Qty) - SUM(a.PickQty) AS Qty, 0 AS PickQty,
b.BarCode,c.SizeName
FROM  Wms_PickTaskPickDetail a 
LEFT JOIN SD_Mat_MaterialSize b ON a.MaterialID = b.MaterialID AND a.SizeID = b.SizeID
LEFT JOIN SD_Mat_Size c ON a.SizeID = c.SizeID
GROUP BY a.CompanyID,a.BillNo,a.SourceBillNo,a.SourceBillTypeID,a.PersonnelID,a.MaterialID,
a.SizeID,a.ExpStorerID,a.ExpStorerCode,b.BarCode,c.SizeName
HAVING a.CompanyID = {0} AND a.BillNo = {1}
AND a.PersonnelID = {2}
AND a.MaterialID = {3}
AND SUM(Qty) > SUM(PickQty)
";
                strSQL = string.Format(sql, SPF(CompanyID), SPF(BillNo), SPF(PersonnelID), SPF(MaterialID));
            }
            else if ("WMS_MaterialPick".Equals(BillModuleCode))
            {
                // The source bill and its type are added as filters. The placeholders are {0}
                // CompanyID, {1} BillNo, {2} SourceBillNo, {3} SourceBillTypeID, {4} PersonnelID
                // and {5} MaterialID.
                sql = @"
SELECT a.BillNo,a.SourceBillNo,a.SourceBillTypeID,a.ExpStorerID,a.MaterialID,a.SizeID,a.ExpStorerCode,SUM(a.Qty) - SUM(a.PickQty) AS Qty, 0 AS PickQty,
b.BarCode,c.SizeName
FROM  Wms_PickTaskPickDetail a 
LEFT JOIN SD_Mat_MaterialSize b ON a.MaterialID = b.MaterialID AND a.SizeID = b.SizeID
LEFT JOIN SD_Mat_Size c ON a.SizeID = c.SizeID
GROUP BY a.CompanyID,a.BillNo,a.SourceBillNo,a.SourceBillTypeID,a.PersonnelID,a.MaterialID,
a.SizeID,a.ExpStorerID,a.ExpStorerCode,b.BarCode,c.SizeName
HAVING a.CompanyID = {0} AND a.BillNo = {1}
AND a.SourceBillNo = {2} AND a.SourceBillTypeID = {3}
AND a.PersonnelID = {4}
AND a.MaterialID = {5}
AND SUM(Qty) > SUM(PickQty)
";

                strSQL = string.Format(sql, SPF(CompanyID), SPF(BillNo), SPF(SourceBillNo), SPF(SourceBillTypeID), SPF(PersonnelID), SPF(MaterialID));
            }
            else if ("WMS_MaterialPick_Cust".Equals(BillModuleCode))
            {
                // SourceBillNo is matched against VendCustID and SourceBillTypeID against
                // SowingStorerID. Both columns are aliased back to the common names in the result.
                sql = @"
SELECT a.BillNo,a.VendCustID AS SourceBillNo,a.SowingStorerID AS SourceBillTypeID,a.ExpStorerID,a.MaterialID,a.SizeID,a.ExpStorerCode,SUM(a.Qty) - SUM(a.PickQty) AS Qty, 0 AS PickQty,
b.BarCode,c.SizeName
FROM  Wms_PickTaskPickDetail a 
LEFT JOIN SD_Mat_MaterialSize b ON a.MaterialID = b.MaterialID AND a.SizeID = b.SizeID
LEFT JOIN SD_Mat_Size c ON a.SizeID = c.SizeID
GROUP BY a.CompanyID,a.BillNo,a.VendCustID,a.SowingStorerID,a.PersonnelID,a.MaterialID,
a.SizeID,a.ExpStorerID,a.ExpStorerCode,b.BarCode,c.SizeName
HAVING a.CompanyID = {0} AND a.BillNo = {1} 
AND a.VendCustID = {2} AND a.SowingStorerID = {3}
AND a.PersonnelID = {4}
AND a.MaterialID = {5}
AND SUM(Qty) > SUM(PickQty)
";
                strSQL = string.Format(sql, SPF(CompanyID), SPF(BillNo), SPF(SourceBillNo), SPF(SourceBillTypeID), SPF(PersonnelID), SPF(MaterialID));
            }

            try
            {
                DataTable dt = DataAccess.ExecDataTableQuery(ConnString, strSQL);
                result.IsOK = true;
                result.table = dt;
            }
            catch (Exception ex)
            {
                result.IsOK = false;
                result.Msg = "执行数据库查询出错!\n" + ex.ToString();
            }

            return result;
        }

        /// <summary>
        /// Each row holds [0] module code, [1] CompanyID, [2] BillNo, [3] SourceBillNo or
        /// VendCustID, [4] SourceBillTypeID or SowingStorerID, [5] PersonnelID, [6] ExpStorerID,
        /// [7] MaterialID, [8] SizeID and [9] the quantity just picked. At least one row is
        /// required, because the first row decides the mode for all rows.
        /// </summary>
        public static BaseModel UpdateStorerQty(List<string[]> table)
        {
            BaseModel result = new BaseModel();
            string sql = "";

            //获取单据类型
            string billModuleCode = table[0][0];
            StringBuilder strSQL = new StringBuilder();
            // An empty source field in the first row selects the statement without source filters.
            // The same test inside the loop picks the matching argument list.
            if (isNull(table[0][3]))
            {
                // PickQty is increased rather than set, and ISNULL counts a missing PickQty as 0.
                // Sending the same rows twice therefore adds their quantities twice.
                sql = @"
            UPDATE Wms_PickTaskPickDetail SET PickQty = ISNULL(PickQty,0) + {0} WHERE 
            CompanyID = {1} AND BillNo = {2} 
            AND PersonnelID = {3} AND ExpStorerID = {4}
            AND MaterialID ={5} AND SizeID = {6}
            ";
            }
            else if ("WMS_MaterialPick".Equals(billModuleCode))
            {
                sql = @"
            UPDATE Wms_PickTaskPickDetail SET PickQty = ISNULL(PickQty,0) + {0} WHERE CompanyID = {1}
            AND BillNo = {2} AND SourceBillNo = {3} 
            AND SourceBillTypeID = {4} AND PersonnelID = {5}
            AND ExpStorerID = {6} AND MaterialID ={7} 
            AND SizeID = {8}
            ";
            }
            else if ("WMS_MaterialPick_Cust".Equals(billModuleCode))
            {
                sql = @"
            UPDATE Wms_PickTaskPickDetail SET PickQty = ISNULL(PickQty,0) + {0} WHERE CompanyID = {1}
            AND BillNo = {2} AND VendCustID = {3} 
            AND SowingStorerID = {4} AND PersonnelID = {5}
            AND ExpStorerID = {6} AND MaterialID ={7} 
            AND SizeID = {8}
            ";
            }

            foreach (var item in table)
            {
                decimal pickQty;
                // Parsing uses the invariant culture, so "2.5" reads as 2.5 under any thread
                // culture. Text that fails to parse leaves pickQty at 0, and that row adds
                // nothing.
                decimal.TryParse(item[9], NumberStyles.Number, CultureInfo.InvariantCulture, out pickQty);
                // Formatting back with the invariant culture keeps a dot as the decimal separator
                // in the SQL.
                string qty = pickQty.ToString(CultureInfo.InvariantCulture);
                if (isNull(table[0][3]))
                {
                    // Without source filters the placeholders shift: item[5] PersonnelID fills
                    // {3}, item[6] ExpStorerID {4}, item[7] MaterialID {5} and item[8] SizeID {6}.
                    // item[3] and item[4] are skipped.
                    strSQL.AppendFormat(sql, qty, SPF(item[1]), SPF(item[2]), SPF(item[5]), SPF(item[6]), SPF(item[7]), SPF(item[8]));
                }
                else
                {
                    strSQL.AppendFormat(sql, qty, SPF(item[1]), SPF(item[2]), SPF(item[3]), SPF(item[4]), SPF(item[5]), SPF(item[6]), SPF(item[7]), SPF(item[8]));
                }
            }

            // Every row's UPDATE is in one batch and one transaction, so either all increments are
            // kept or none are. On failure Msg carries only ex.Message.
            using (IDbConnection conn = DataAccess.GetConn(ConnString))
            {
                IDbTransaction trans = DataAccess.OpenTrans(conn);
                try
                {
                    DataAccess.TranExecuteNonQuery(trans, strSQL.ToString());
                    trans.Commit();
                    result.Msg = "提交成功!";
                }
                catch (Exception ex)
                {
                    trans.Rollback();
                    result.IsOK = false;
                    result.Msg = ex.Message;
                }
                finally
                {
                    conn.Close();
                }
            }

            return result;
        }

        #endregion
    }
}
