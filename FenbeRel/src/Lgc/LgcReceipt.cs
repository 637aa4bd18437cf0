/*
 * Reads purchase receipt bills for a company. GetReceiptBill lists bill headers with display
 * names, filtered by vendor, stock, date range, bill number and business status.
 * GetReceiptBillDetail returns one bill's material lines and its size grid. Both build
 * parameterised SQL and run it through the ExecuteQuery and GetDBParamString helpers.
 * GetReceiptBillDetail returns its two tables in a DataSet, not in the table field.
 */
using DBACCESS;
using System;
using System.Data;
using FenbeRel.Model;
namespace FenbeRel.Lgc
{
    //入库单
    internal class LgcReceipt : LgcBase
    {
        /// <summary>
        /// 获取所有未入库的单据
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="BillNo"></param>
        /// <param name="VendCustID"></param>
        /// <param name="StockID"></param>
        /// <param name="BeginTime"></param>
        /// <param name="EndTime"></param>
        /// <param name="BusinessStatus"></param>
        /// <returns></returns>
        public static TableModel GetReceiptBill(String CompanyID, String BillNo, String VendCustID, String StockID, string BeginTime, string EndTime, string BusinessStatus)
        {
            TableModel ret = new TableModel();

            // Null filters become empty strings so that the SQL's isnull(..., '') = '' tests
            // switch those filters off. BusinessStatus is passed on as given.
            if (CompanyID == null) { CompanyID = ""; }
            if (BillNo == null) { BillNo = ""; }
            if (StockID == null) { StockID = ""; }
            if (VendCustID == null) { VendCustID = ""; }
            if (BeginTime == null) { BeginTime = ""; }
            if (EndTime == null) { EndTime = ""; }

            // Only bills with BillStatus '4' on stocks whose IsStorer is not '1' are returned.
            // BillDate is compared directly with the begin and end strings passed in.
            // BusinessStatus must match exactly, and a null stored status is read as 0.
            String sql = @"
SELECT a.BillNo, a.StockID, a.VendCustID, a.BillStatus, b.StockName, b.StockCode, c.CNStateName, d.ShortName AS VendcustName,
       e.UserName AS OperatorName, a.ReceiptDate, f.UserName AS CheckerName, a.CheckDate, a.Qty, n.StateName AS WmsStatusName,
       o.StateName AS BusinessStatusName,a.BusinessStatus
FROM   SD_Pur_ReceiptMaster a
       INNER JOIN Bas_Stock b
         ON a.CompanyID = b.CompanyID
         AND a.StockID = b.StockID
         AND b.IsStorer <> '1' --出库仓库不能启用储位管理
       LEFT JOIN Sys_User AS e ON a.Operator = e.UserID
       LEFT JOIN Sys_User AS f ON a.Checker = f.UserID
       LEFT JOIN (SELECT StateId, StateType, CNStateName AS StateName
                  FROM   Sys_State
                  WHERE  StateFixFlag = 'WmsStatus') AS n
         ON a.WmsStatus = n.StateType
       LEFT JOIN Sys_State c
         ON a.BillStatus = c.StateId
         AND c.StateFixFlag = 'BillState'
       LEFT JOIN vwSD_VendorManerage d
         ON a.CompanyID = d.CompanyID
         AND a.VendCustID = d.VendCustID
LEFT JOIN (SELECT StateId, StateType, CNStateName AS StateName
                          FROM   Sys_State
                          WHERE  StateFixFlag = 'PurBusinessStatus') AS o
                 ON a.BusinessStatus = o.StateType
WHERE  a.CompanyID = @CompanyID
AND    (isnull(@VendCustID, '') = ''
OR      a.VendCustID = @VendCustID)
AND    (isnull(@StockID, '') = ''
OR      a.StockID = @StockID)
AND    a.BillDate >= @BeginTime
AND    a.BillDate <= @EndTime
AND    a.BillStatus = '4'
AND    (isNull(@BillNo, '') = ''
OR      a.BillNo LIKE @BillNo
OR      a.ManualBillNo LIKE @BillNo)
AND IsNull(a.BusinessStatus, 0) =@BusinessStatus
";

            // BillNo is wrapped in % for a contains match on BillNo or ManualBillNo, so 'R01'
            // becomes '%R01%'. An empty BillNo becomes '%%', which is not empty, so the isNull
            // test fails, but LIKE '%%' still matches every non-null bill number.
            IDbDataParameter[] p1 = {GetDBParamString("@CompanyID", 0, CompanyID ),
                 GetDBParamString("@VendCustID", 0, VendCustID),
                 GetDBParamString("@BillNo", 0, "%" + BillNo + "%" )  ,
                 GetDBParamString("@StockID", 0, StockID),
                 GetDBParamString("@BeginTime", 0, BeginTime),
                 GetDBParamString("@EndTime", 0, EndTime),
                 GetDBParamString("@BusinessStatus", 0, BusinessStatus)  };

            DataTable dt = ExecuteQuery(sql, p1);
            ret.table = dt;
            return ret;
        }


        /// <summary>
        /// 获取入库单明细
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="BillNo"></param>
        /// <returns></returns>
        public static TableModel GetReceiptBillDetail(String CompanyID, String BillNo)
        {
            TableModel ret = new TableModel();
            // Blank or whitespace-only keys stop here with IsOK false, before any query runs.
            if (isNull(CompanyID)) { ret.IsOK = false; ret.Msg = "param CompanyID is null"; return ret; }
            if (isNull(BillNo)) { ret.IsOK = false; ret.Msg = "param BillNo is null"; return ret; }

            String sql = @"
SELECT MaterialID, MaterialCode, MaterialShortName, Qty, Sequence
FROM   SD_Pur_ReceiptDetail
WHERE  1 = 1 
AND CompanyID = @CompanyID 
AND BillNo = @BillNo";
            IDbDataParameter[] p1 = {GetDBParamString("@CompanyID", 0, CompanyID ),
                 GetDBParamString("@BillNo", 0, BillNo)  };
            DataTable dt = ExecuteQuery(sql, p1);

            // isNull also treats a table with no rows as empty, so a bill with no lines gives IsOK
            // false and no DataSet.
            if (isNull(dt)) { ret.IsOK = false; ret.Msg = "没有查询到单据明细!"; return ret; }

            dt.TableName = "dtMat";
            // The inner DISTINCT lists every size that SD_Mat_MaterialSize defines for each
            // material on the bill, per line Sequence. The LEFT JOIN then adds the bill's own size
            // quantity, so sizes not on the bill show ReqQty 0. Qty is 0 in every row.
            String sql2 = @"
SELECT a.MaterialID, a.Sequence, a.SizeID, a.BarCode, isnull(c.Qty, 0) AS ReqQty, 0 AS Qty, e.MaterialCode, e.MaterialShortName,
       d.SizeCode, d.SizeName
FROM   (SELECT DISTINCT b.Sequence, a.MaterialID, a.SizeID, a.BarCode
        FROM   SD_Mat_MaterialSize a INNER JOIN SD_Pur_ReceiptSize b ON b.MaterialID = a.MaterialID
        WHERE  b.CompanyID = @CompanyID
        AND    b.BillNo = @BillNo) a
       LEFT JOIN SD_Pur_ReceiptSize c
         ON a.Sequence = c.Sequence
         AND a.MaterialID = c.MaterialID
         AND a.SizeID = c.SizeID
         AND c.CompanyID = @CompanyID
         AND c.BillNo = @BillNo
       LEFT JOIN SD_Mat_Size AS d ON a.SizeID = d.SizeID
       LEFT JOIN SD_Mat_Material e ON a.MaterialID = e.MaterialID
";
            IDbDataParameter[] p2 = {GetDBParamString("@CompanyID", 0, CompanyID ),
                 GetDBParamString("@BillNo", 0, BillNo)  };
            DataTable dt2 = ExecuteQuery(sql2, p2);

            // Tables[0] is the line table named dtMat and Tables[1] is the size grid. Copy gives
            // tables with no owning DataSet, because DataSet.Tables.Add throws for a table that
            // already belongs to one.
            ret.ds = new DataSet();
            ret.ds.Tables.Add(dt.Copy());
            ret.ds.Tables.Add(dt2.Copy());
            return ret;
        }
    }
}
