/*
 * Serves pick-up bills taken from outbound stocks whose IsStorer is not '1'. It lists bills and
 * their line and size grids, lists a bill's boxes, and shows one box's counts against the bill.
 * SubmitPickUpBoxDetail replaces one box's contents inside a transaction and checks that the boxed
 * totals for each material and size over all boxes stay within the bill. It then runs
 * PickUp_UpdateQty to spread those totals back into ScanQty on the size, detail and master rows.
 * SQLStr holds the SQL templates shared by these methods, filled through String.Format.
 */
using DBACCESS;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using FenbeRel.Model;

namespace FenbeRel.Lgc
{
    internal class LgcPickUp : LgcBase
    {
        /// <summary>
        /// 查询出库拣货单
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="BillDateBegin"></param>
        /// <param name="BillDateEnd"></param>
        /// <param name="BillNo"></param>
        /// <param name="BillStatus"></param>
        /// <param name="InStockID"></param>
        /// <param name="OutStockID"></param>
        /// <param name="BusinessStatus"></param>
        /// <returns></returns>

        public static TableModel GetBillMaster(String CompanyID, String BillDateBegin, String BillDateEnd, String BillNo, string BillStatus, string InStockID, String OutStockID, string BusinessStatus)
        {
            TableModel ret = new TableModel();
            if (CompanyID == null) { CompanyID = ""; return ret; }
            if (BillDateEnd == null) { BillDateEnd = ""; return ret; }
            if (BillDateBegin == null) { BillDateBegin = ""; return ret; }

            // Lists only bills in BillStatus '0' or '3', the same two states SubmitPickUpBoxDetail
            // accepts. InStockName takes the destination stock's name when it is non-empty and the
            // inter-company ShortName otherwise.
            String Sql1 = @"
SELECT a.BillNo, a.ManualBillNo, CASE WHEN g.StockName > '' THEN g.StockName ELSE ic.ShortName END InStockName, d.StockName AS OutStockName, k.CNStateName AS BillStatusName,
       d.StockCode OutStockCode, a.BillDate, e.username AS OperatorName, f.UserName AS Checker,
       a.CheckDate, a.Qty, n.CNStateName AS BusinessStatusName, a.VendCustID,
       ic.ShortName, a.SourceBillNo, a.SourcebtID
FROM   SD_Inv_PickUpMaster a
       INNER JOIN Bas_Stock d
         ON d.CompanyID = a.CompanyID
         AND d.StockID = a.StockID
         AND d.IsStorer <> '1' --出库仓库不能启用储位管理
       LEFT JOIN Bas_Stock g
         ON g.CompanyID = a.CompanyID
         AND g.StockID = a.InStockID
       LEFT JOIN Bas_InterCompany ic ON a.VendCustID = ic.VendCustID
       LEFT JOIN Sys_User e ON a.Operator = e.UserID
       LEFT JOIN Sys_User f ON a.Checker = f.UserID
       --LEFT JOIN SD_Bas_MoveMode m ON a.MoveModeID = m.MoveModeID
       LEFT JOIN Sys_State n
         ON a.BusinessStatus = n.StateType
         AND n.StateFixFlag = 'BusState_Move'
       LEFT JOIN Sys_State k
         ON a.BillStatus = k.StateType
         AND k.StateFixFlag = 'BillState'
WHERE  a.CompanyID = '{0}'
AND    a.BillStatus in ( '0','3')
AND    a.BillDate >= '{1}'
AND    a.BillDate <= '{2}'
--AND IsNull(a.BusinessStatus, 0) = {6}
";

            if(BillStatus == null) { BillStatus = ""; }

            // Optional filters are appended only when their value is not blank. Their {3}, {4} and
            // {5} placeholders are filled from the same argument list whatever was appended.
            // BillNo is a prefix match, so 'P01' finds 'P01-7' in BillNo or ManualBillNo.
            if (!isNull(InStockID)) { Sql1 += " AND (a.InStockID = '{3}') "; }
            if (!isNull(OutStockID)) { Sql1 += " AND (a.StockID = '{4}') "; }
            if (!isNull(BillNo)) { Sql1 += " AND ( a.BillNo LIKE '{5}%' OR a.ManualBillNo LIKE '{5}%' ) "; }

            // String.Format also parses the {6} inside the commented-out SQL line, so a seventh
            // argument must be supplied or Format throws FormatException. Arguments whose
            // placeholder was not appended are ignored.
            DataTable dt = ExecuteQuery(String.Format(Sql1, SF(CompanyID), SF(BillDateBegin), SF(BillDateEnd), SF(InStockID), SF(OutStockID), SF(BillNo), SF(BusinessStatus)  ));
            ret.table = dt;
            return ret;
        }


        /// <summary>
        /// 查询拣货单明细
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="BillNo"></param>
        /// <returns></returns>
        public static TableModel GetBillDetail(String CompanyID, String BillNo)
        {
            TableModel ret = new TableModel();
            // Blank keys return IsOK false without querying.
            if (isNull(CompanyID)) { ret.IsOK = false; ret.Msg = "param CompanyID is null"; return ret; }
            if (isNull(BillNo)) { ret.IsOK = false; ret.Msg = "param BillNo is null"; return ret; }

            String Sql1 = @"
SELECT BillNo,MaterialID,MaterialCode,MaterialShortName,Qty,Sequence
    FROM SD_Inv_PickUpDetail
    WHERE  1 = 1
    AND    CompanyID = @CompanyID
    AND    BillNo = @BillNo";
            IDbDataParameter[] p1 = {GetDBParamString("@CompanyID", 0, CompanyID ),
                 GetDBParamString("@BillNo", 0, BillNo)  };
            DataTable dt0 = ExecuteQuery(Sql1, p1);

            // A bill with no detail rows counts as empty, giving IsOK false and no DataSet.
            if (isNull(dt0)) { ret.IsOK = false; ret.Msg = "没有查询到单据明细!"; return ret; }

            dt0.TableName = "dtMat";
            // Rows cover every size the material defines, per line Sequence. DiffQty is the size
            // row's Qty minus ScanQty, so 10 required and 4 scanned gives 6. For sizes not on the
            // bill the LEFT JOIN finds no row, so DiffQty and ReqQty come back null.
            String Sql2 = @"
SELECT a.MaterialID, a.Sequence, a.SizeID, a.BarCode, 0 AS Qty, c.Qty - c.ScanQty AS DiffQty, c.Qty ReqQty,
       e.MaterialCode, e.MaterialShortName, d.SizeCode, d.SizeName
FROM   (SELECT DISTINCT b.Sequence, a.MaterialID, a.SizeID, a.BarCode
        FROM   SD_Mat_MaterialSize a INNER JOIN SD_Inv_PickUpSize b ON b.MaterialID = a.MaterialID
        WHERE  b.CompanyID = @CompanyID
        AND    b.BillNo = @BillNo) a
       LEFT JOIN SD_Inv_PickUpSize c
         ON a.Sequence = c.Sequence
         AND a.MaterialID = c.MaterialID
         AND a.SizeID = c.SizeID
         AND c.CompanyID = @CompanyID
         AND c.BillNo = @BillNo
       LEFT JOIN SD_Mat_Material e ON a.MaterialID = e.MaterialID
       LEFT JOIN SD_Mat_Size d ON a.SizeID = d.SizeID
";
            IDbDataParameter[] p2 = {GetDBParamString("@CompanyID", 0, CompanyID ),
                 GetDBParamString("@BillNo", 0, BillNo)  };
            DataTable dt = ExecuteQuery(Sql2, p2);

            // Tables[0] is dtMat with the bill lines and Tables[1] is the size grid. Both are
            // copies so that they can join the new DataSet.
            ret.ds = new DataSet();
            ret.ds.Tables.Add(dt0.Copy());
            ret.ds.Tables.Add(dt.Copy());
            return ret;
        }

        /// <summary>
        /// 查询箱列表
        /// </summary>
        /// <param name="arr"></param>
        public static TableModel GetBoxList(string[] arr)
        {
            TableModel ret = new TableModel();
            // arr must hold CompanyID at index 0 and BillNo at index 1. A shorter array throws
            // IndexOutOfRangeException, which is not caught here.
            String CompanyID = arr[0];
            String BillNo = arr[1];
            if (isNull(CompanyID)) { ret.IsOK = false; ret.Msg = "param CompanyID is null"; return ret; }
            if (isNull(BillNo)) { ret.IsOK = false; ret.Msg = "param BillNo is null"; return ret; }

            // Returns every box header of the bill with its package code and name and the picker's
            // PersonnelName. The LEFT JOINs keep boxes that have no package or picker.
            String Sql = @"
SELECT a.*, b.PackageCode, b.PackageName, c.PersonnelName
FROM   SD_Inv_PickUpBoxUp a
       LEFT JOIN SD_BAS_Package b
         ON a.PackageID = b.PackageID
       LEFT JOIN Bas_Personnel c ON a.PickUserID = c.PersonnelID
WHERE  a.CompanyID = '{0}'
AND    a.BillNo = '{1}'
";

            ret.table = ExecuteQuery(string.Format(Sql, SF(CompanyID), SF(BillNo)));
            return ret;
        }

        public static TableModel GetBoxDetail(string[] arr)
        {
            TableModel ret = new TableModel();
            String CompanyID = arr[0];
            String BillNo = arr[1];
            // BoxCode is the value matched against PackageNo in PickUp_BoxDetail.
            String BoxCode = arr[2];
            if (isNull(CompanyID)) { ret.IsOK = false; ret.Msg = "param CompanyID is null"; return ret; }
            if (isNull(BillNo)) { ret.IsOK = false; ret.Msg = "param BillNo is null"; return ret; }
            if (isNull(BoxCode)) { ret.IsOK = false; ret.Msg = "param BoxCode is null"; return ret; }

            // Placeholders are {0} company, {1} bill and {2} box, the order PickUp_BoxDetail
            // expects.
            ret.table = ExecuteQuery(string.Format(SQLStr.PickUp_BoxDetail, SF(CompanyID), SF(BillNo), SF(BoxCode)));

            return ret;
        }

        /// <summary>
        /// 客户端装箱完成
        /// </summary>
        /// <param name="arr"></param>
        /// <param name="table"></param>
        /// <returns></returns>
        public static BaseModel SubmitPickUpBoxDetail(String[] arr, List<String[]> table)
        {
            BaseModel ret = new BaseModel();

            // arr is laid out as CompanyID, BillNo, PackageNo, UserID, PackageID, PickUserID. Each
            // row of table is MaterialID, SizeID, Qty.
            String CompanyID = arr[0];
            String BillNo = arr[1];
            String PackageNo = arr[2];
            String UserID = arr[3];
            String PackageID = arr[4];
            String PickUserID = arr[5];

            //拣货单必须是未送审
            String sqlstatus = @"Select BillStatus From SD_Inv_PickUpMaster WHERE CompanyID = {0} and BillNo = {1} ";
            // SPF rather than SF fills this query, whose placeholders carry no quotes of their
            // own. An absent bill, or any status other than '0' or '3', ends the call before
            // anything is written.
            String BillStatus = DataAccess.ExecuteScalar<string>(ConnString, string.Format(sqlstatus, SPF(CompanyID), SPF(BillNo)));
            if( "0"!= BillStatus && "3" != BillStatus)
            {
                return LgcBase.ErrorMsg("拣货单不是[未送审]状态,不能修改结果!");
            }

            //检查这箱是否已经存在
            String sql1 = @"SELECT * FROM SD_Inv_PickUpBoxUp WHERE CompanyID = '{0}' AND BillNo = '{1}' AND PackageNo = '{2}' ";
            DataTable dt  = LgcBase.ExecuteQuery(string.Format(sql1, SF(CompanyID), SF(BillNo), SF(PackageNo)));
            
            //删除箱明细
            String Sql1 = @"
--删除箱全部明细
DELETE FROM SD_Inv_PickUpBoxUp
WHERE       CompanyID = '{0}'
AND         BillNo = '{1}'
AND         PackageNo = '{2}'

DELETE FROM SD_Inv_PickUpBoxUpSub
WHERE       CompanyID = '{0}'
AND         BillNo = '{1}'
AND         PackageNo = '{2}'

INSERT INTO SD_Inv_PickUpBoxUp(CompanyID, BillNo, PackageNo, PackageID, UserID, PNRuleID, CurRuleSequence, IsBoxing, PickUserID)
VALUES      ('{0}', '{1}', '{2}', '{3}', '{4}', '', '', 0, '{5}') --插入箱明细

";


            //插入箱明细
            String Sql2 = @" 
INSERT INTO SD_Inv_PickUpBoxUpSub(CompanyID, BillNo, PackageNo, Sequence, MaterialID, MaterialCode, SizeID, Qty)
  VALUES ( '{0}', '{1}', '{2}', '{3}', '{4}', '', '{5}', {6} )
";
            //检查数量
            String Sql3 = @"
--检查尺码数量
SELECT   MaterialID, SizeID, sum(Qty) Qty
INTO     #PickUpBoxUpSub
FROM     SD_Inv_PickUpBoxUpSub
WHERE    CompanyID = '{0}' AND BillNo = '{1}'
GROUP BY MaterialID, SizeID

SELECT   MaterialID, SizeID, sum(Qty) Qty
INTO     #PickUpSize
FROM     SD_Inv_PickUpSize
WHERE    CompanyID = '{0}' AND BillNo = '{1}'
GROUP BY MaterialID, SizeID

IF EXISTS
     (SELECT TOP 1
             1
      FROM   #PickUpBoxUpSub a LEFT JOIN #PickUpSize b ON a.MaterialID = b.MaterialID AND a.SizeID = b.SizeID
      WHERE  isnull(b.Qty, 0) < a.Qty)
  BEGIN
    SELECT -1
  END
  ELSE
    SELECT 1
";
            
            //插入箱子明细 
            StringBuilder sb = new StringBuilder();

            // One INSERT per row is appended to a single batch. Sequence is the row index i (0, 1,
            // 2...), not the bill line's Sequence. Qty goes through Util.ToInt, so a non-numeric
            // value is stored as 0.
            for (int i = 0; i < table.Count; i++)
            {
                String[] arr1 = table[i];
                string MaterialID = arr1[0];
                string SizeID = arr1[1];
                string Qty = arr1[2];

                sb.AppendFormat(Sql2, SF(CompanyID), SF(BillNo), SF(PackageNo), i, SF(MaterialID), SF(SizeID), Util.ToInt(Qty) );
                
            }


            //执行
            IDbConnection conn = DataAccess.GetConn(ConnString);
            // All writes and the quantity check share this one transaction.
            IDbTransaction myTrans = DataAccess.OpenTrans(conn);

            // Steps run in order. Sql1 deletes this PackageNo's header and lines and inserts a
            // fresh header with IsBoxing 0, so resubmitting a box replaces it instead of adding to
            // it. The line inserts follow, so the check sees the new box. PickUp_UpdateQty runs
            // only after the check passes.
            try
            {
                //清除全部箱明细
                DataAccess.TranExecuteNonQuery(myTrans, string.Format(Sql1, SF(CompanyID), SF(BillNo), SF(PackageNo), SF(PackageID), SF(UserID),SF( PickUserID) ));

                //插入箱明细
                DataAccess.TranExecuteNonQuery(myTrans, sb.ToString());

                //检查数量
                DataTable dtres = DataAccess.TranExecDataTableQuery(myTrans, string.Format(Sql3, SF(CompanyID), SF(BillNo)  ));
                // Sql3 sums boxed quantities per MaterialID and SizeID over all boxes of the bill,
                // not just this one. It returns -1 if any sum exceeds the bill's quantity, and a
                // pair not on the bill counts as 0. Example: the bill needs 10 of a size, another
                // box holds 6 and this box submits 5, so 11 > 10 gives -1.
                String res = dtres.Rows[0][0].ToString();
                if (!"1".Equals(res))
                {
                    // Rolling back undoes the delete and the inserts, so the box keeps the
                    // contents it had before the call.
                    myTrans.Rollback();
                    return LgcBase.ErrorMsg("装箱数量超出来源单数量!");
                }

                //更新数量
                DataAccess.TranExecuteNonQuery(myTrans, string.Format(SQLStr.PickUp_UpdateQty,SF(CompanyID), SF(BillNo)  ));

                // PickUp_UpdateQty has already rewritten ScanQty on the size, detail and master
                // rows. Commit makes those changes and the box change visible together.
                myTrans.Commit();
                return ret;
            }
            catch (Exception ex)
            {
                // Any exception rolls back every step and is returned through LgcBase.ErrorMsg
                // with the exception's message.
                myTrans.Rollback();
                return LgcBase.ErrorMsg(ex.Message);
            }
            finally
            {
                // The connection is closed on every path, including the early return after a
                // failed check.
                DataAccess.Close(conn);
            }

        }
    }



}


namespace FenbeRel
{
    /// <summary>
    /// Holds SQL templates whose {n} placeholders are filled by String.Format, so a literal brace
    /// in any of them would have to be doubled.
    /// </summary>
    internal class SQLStr
    {
        public SQLStr() { }

        /// <summary>
        /// {6} is the quantity and has no quotes, so it must be numeric text. MaterialCode is
        /// written as an empty string.
        /// </summary>
        public static String CheckInvSizeGrid_Insert = @"
INSERT INTO Sys_CalcProjectData(CompanyID, CurRow, CurGUID, BillNo, MaterialID, MaterialCode, SizeID, Qty)
VALUES      ('{0}', '{1}', '{2}', '{3}', '{4}', '', '{5}', {6})
";

        /// <summary>
        /// Calls spSD_CheckInvSizeGrid with OpType 1 and FormLang CN. Its three output parameters
        /// go into local variables and are not selected back. Placeholders are {0} company, {1}
        /// stock, {2} bill, {3} source GUID, {4} bill type, {5} material and {6} source bill.
        /// </summary>
        public static String CheckInvSizeGrid = @"
DECLARE @p11 INT
DECLARE @p12 NVARCHAR(20)
DECLARE @p13 NVARCHAR(200)
EXEC spSD_CheckInvSizeGrid @CompanyID = N'{0}', @OpType = 1, @StockID = '{1}',
                           @MaterialID = N'{5}', @UserID = N'',
                           @BillNo = '{2}', @BillTypeID = N'{4}', @SrcBillNo = N'{6}',
                           @SourceGUID = '{3}', @FormLang = N'CN',
                           @RetVal = @p11 OUTPUT, @ParamValue = @p12 OUTPUT,
                           @RetMessage = @p13 OUTPUT
";
     
        /// <summary>
        /// Gives one box's view over every material and size on the bill. Qty is this box's count,
        /// or 0 where the box has none; QtyDiff is the bill's Qty minus ScanQty, and ReqQty is the
        /// bill's Qty. Its only writes go to its own temp tables, and it ends with ROLLBACK TRAN.
        /// The last LEFT JOIN gives one row per matching SD_Mat_MaterialSize record.
        /// </summary>
        public static String PickUp_BoxDetail = @"
BEGIN TRAN

--临时表
IF OBJECT_ID('tempdb..#BoxSizeSumQty') IS NOT NULL
  DROP TABLE #BoxSizeSumQty

--临时表
IF OBJECT_ID('tempdb..#SizeSumQty') IS NOT NULL
  DROP TABLE #SizeSumQty

--临时表
IF OBJECT_ID('tempdb..#SizeDetail') IS NOT NULL
  DROP TABLE #SizeDetail

--汇总箱号明细数量
SELECT   MaterialID, SizeID, sum(Qty) Qty
INTO     #BoxSizeSumQty
FROM     SD_Inv_PickUpBoxUpSub
WHERE    CompanyID = '{0}'
AND      BillNo = '{1}'
AND      PackageNo = '{2}'
GROUP BY MaterialID, SizeID

--汇总单据明细剩余数量
SELECT   MaterialID, SizeID, CONVERT(INT, 0) Qty, sum(Qty) - sum(ScanQty) QtyDiff, sum(Qty) ReqQty
INTO     #SizeSumQty
FROM     SD_Inv_PickUpSize
WHERE    CompanyID = '{0}'
AND      BillNo = '{1}'
GROUP BY MaterialID, SizeID

UPDATE a
SET    a.Qty = b.Qty
FROM   #SizeSumQty a
       INNER JOIN #BoxSizeSumQty b
         ON a.MaterialID = b.MaterialID
         AND a.SizeID = b.SizeID

--扩展输出
SELECT c.MaterialID, c.SizeID, f.BarCode, c.Qty, CONVERT(INT, c.QtyDiff) QtyDiff, CONVERT(INT, c.ReqQty) ReqQty, e.MaterialCode,
       e.MaterialShortName, d.SizeCode, d.SizeName
FROM   #SizeSumQty c
       LEFT JOIN SD_Mat_Material e ON c.MaterialID = e.MaterialID
       LEFT JOIN SD_Mat_Size d ON c.SizeID = d.SizeID
       LEFT JOIN SD_Mat_MaterialSize f
         ON c.MaterialID = f.MaterialID
         AND c.SizeID = f.SizeID

ROLLBACK TRAN
";
        



        /// <summary>
        /// Recomputes ScanQty from all boxes of the bill. Box line MaterialCode is first filled
        /// from SD_Mat_Material. Size rows are then reset to 0, and each material and size total is
        /// spread over that pair's size rows, each row taking at most its own Qty. Example: with 7
        /// boxed, rows with Qty 5 and 4 get 5 and 2, in whatever order the UPDATE visits them.
        /// Detail rows then take the sum per Sequence, with RetailAmount set to RetailPrice *
        /// ScanQty. The master takes the sum of the detail ScanQty.
        /// </summary>
        public static String PickUp_UpdateQty = @"
--更新货号
Update a Set a.MaterialCode = b.MaterialCode
FROM   SD_Inv_PickUpBoxUpSub a INNER JOIN SD_Mat_Material b ON a.MaterialID = b.MaterialID
WHERE  a.CompanyID = '{0}'
AND    a.BillNo = '{1}'

DECLARE @RowCount INT
DECLARE @RowIndex INT
DECLARE @tmpQty INT
DECLARE @MaterialID VARCHAR(20)
DECLARE @SizeID VARCHAR(20)
DECLARE @BarCode VARCHAR(40)
DECLARE @Qty INT
DECLARE @ScanQty INT

SELECT row_number() OVER (ORDER BY a.CompanyID) RowIndex,  MaterialID, SizeID,sum(Qty) Qty
INTO   #PickUpBoxUpSub1
from SD_Inv_PickUpBoxUpSub a where a.CompanyID = '{0}' AND a.BillNo = '{1}'
GROUP BY CompanyID,MaterialID,SizeID

SELECT @RowCount = count(1) FROM #PickUpBoxUpSub1
SET @RowIndex = 1

UPDATE a set a.ScanQty=0 From SD_Inv_PickUpSize a WHERE  a.CompanyID = '{0}' AND a.BillNo = '{1}'
 
WHILE @RowIndex <= @RowCount
BEGIN
  SELECT @MaterialID   = MaterialID,
         @SizeID  = SizeID,
         @ScanQty      = Qty  
  FROM #PickUpBoxUpSub1
  WHERE RowIndex = @RowIndex

  --更新尺码数量
  UPDATE a
  SET    @tmpQty = (CASE WHEN a.Qty >= @ScanQty THEN @ScanQty ELSE a.Qty END), a.ScanQty = @tmpQty, @ScanQty = @ScanQty - @tmpQty
  FROM   SD_Inv_PickUpSize a 
  WHERE  a.CompanyID = '{0}' AND a.BillNo = '{1}' and MaterialID = @MaterialID and SizeID = @SizeID 

  SET @RowIndex = @RowIndex + 1
END

--更新明细数量
UPDATE a
SET    a.ScanQty = b.ScanQty, a.RetailAmount = a.RetailPrice * b.ScanQty
FROM   SD_Inv_PickUpDetail a
       INNER JOIN (SELECT   Sequence, sum(ScanQty) ScanQty
                   FROM     SD_Inv_PickUpSize
                   WHERE    CompanyID = '{0}'
                   AND      BillNo = '{1}'
                   GROUP BY Sequence) b
         ON a.Sequence = b.Sequence
WHERE  a.CompanyID = '{0}'
AND    a.BillNo = '{1}'

--汇总数量到主表
UPDATE a
SET    a.ScanQty = b.ScanQty, a.ModifyDTM = getdate()
FROM   SD_Inv_PickUpMaster a
       INNER JOIN (SELECT sum(ScanQty) ScanQty
                   FROM   SD_Inv_PickUpDetail
                   WHERE  CompanyID = '{0}'
                   AND    BillNo = '{1}') b
         ON 1 = 1
WHERE  a.CompanyID = '{0}'
AND    a.BillNo = '{1}'


";



    }
}
