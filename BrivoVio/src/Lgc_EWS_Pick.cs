/*
 * Drives warehouse picking in the database: listing and claiming pick bills, marking scanned
 * barcodes as picked, finishing bills, re-shelving quantities from cancelled lines, down- and
 * up-shelving replenishment bills, and the outbound check. Every statement is built with
 * string.Format, caller values pass through SafeSql, and results come back in TableModel or
 * BaseModel through IsOK, IsAsk and Msg. Status columns tie the methods together:
 * CheckPickBillStatus moves a pick bill from PickBillStatus 0 to 1, the two scan methods refuse
 * bills still at 0, and FinishBillNo sets 2 once no detail has OutStatus 0. Each stock move fills
 * a #StorerInvMove temp table on the transaction's connection, then calls spWMS_Inv_StorerAdjust2,
 * and an output of -1 counts as failure.
 */
using System;
using System.Collections.Generic;
using DBACCESS;
using System.Data;
using System.Web;
using System.Data.SqlClient;
using Utility;
using LgcWMS;

namespace BrivoVio
{
    /// <summary>
    /// All members are static and take ConnString and the isNull and GetDBParam helpers from
    /// LgcBase. Methods that change several things open one connection and transaction with
    /// DataAccess.GetConn and OpenTrans, run every step through the Tran* calls, and close the
    /// connection in finally. The other methods make single calls against ConnString, so their
    /// separate statements are not atomic with one another.
    /// </summary>
    public class Lgc_EWS_Pick : LgcBase
    {
        // 转义SQL字符串中的单引号
        private static string SafeSql(string value)
        {
            // A null value stays null, and string.Format renders a null argument as an empty
            // string, so a null ID becomes '' inside the query. Doubling the quote keeps the
            // literal closed: O'Neil is written as 'O''Neil'.
            return value == null ? null : value.Replace("'", "''");
        }

        #region 拣货或播种任务

        /// <summary>
        /// Lists pick bills of waves at WaveBillStatus '1' whose wave date falls between BeginTime
        /// and EndTime. A bill is listed when it is unclaimed (empty PickUserID and
        /// PickPersonnelID) or claimed by this user and personnel, and when it is not finished
        /// (PickBillStatus 2). Only size rows not yet picked (PickStatus 2) on details not
        /// cancelled (OutStatus -1) are counted, so a fully picked bill drops out of the list.
        /// </summary>
        public static Model.TableModel GetPickBillList(string CompanyID, string StockID, string tag, string BillTypeTag, string PickUserID, string PickPersonnelID, string BeginTime,string EndTime)
        {
            Model.TableModel tableModel = new Model.TableModel();
            // tag and BillTypeTag are appended to the template before string.Format runs, so they
            // must begin with AND, and any braces in them are read as format items. The IN ('',
            // id) tests let one query return both free bills and the caller's own bills.
            string Sql = @"
Select a.CompanyID, a.WaveBillNo, b.PickBillNo, a.StockID, Sum(c.Qty) As Qty, b.PickUserID, b.PickPersonnelID, a.Remark, b.PickBillType from EWS_Out_WaveBillMaster a 
INNER JOIN EWS_Out_PickBillMaster b on a.WaveBillNo = b.WaveBillNo and a.CompanyID = b.CompanyID and a.StockID = b.StockID
INNER JOIN EWS_Out_PickBillSize c on b.CompanyID = c.CompanyID and b.PickBillNo = c.PickBillNo
INNER JOIN EWS_Out_PickBillDetail d on b.CompanyID = d.CompanyID and b.PickBillNo = d.PickBillNo and c.OrderOutNo = d.OrderOutNo
WHERE a.CompanyID ='{0}' AND a.StockID = '{1}'  AND a.WaveBillStatus = '1' AND b.PickUserID in ('','{2}') AND b.PickPersonnelID in ('','{3}') and b.PickBillStatus <> 2 AND a.WaveBillDate >= '{4}' AND a.WaveBillDate <= '{5}'  AND d.OutStatus <> -1 AND c.PickStatus <> 2
" + tag + BillTypeTag;

            // GROUP BY comes after the appended filters because they extend the WHERE clause; Qty
            // is then the total of the remaining unpicked size rows of each bill.
            Sql += "GROUP BY a.CompanyID, a.WaveBillNo,b.PickBillNo, a.StockID,b.PickUserID, b.PickPersonnelID, a.Remark, b.PickBillType";

            // CompanyID fills {0}, StockID {1}, PickUserID {2}, PickPersonnelID {3} and the time
            // bounds {4} and {5}. The bounds are compared as string literals against WaveBillDate,
            // so SQL Server must be able to convert them to a date.
            DataTable dt = DBACCESS.DataAccess.ExecDataTableQuery(ConnString, string.Format(Sql, SafeSql(CompanyID), SafeSql(StockID), SafeSql(PickUserID), SafeSql(PickPersonnelID), SafeSql(BeginTime), SafeSql(EndTime)));
            // An empty result is reported as failure with IsOK and IsAsk both false and the "no
            // data" message, and table is left unset; a non-empty result sets both flags true.
            if (dt.Rows.Count > 0)
            {
                tableModel.IsOK = true;
                tableModel.IsAsk = true;
                tableModel.table = dt;
            }
            else
            {
                tableModel.IsOK = false;
                tableModel.IsAsk = false;
                tableModel.Msg = "无法查询到相关数据!";
            }
            return tableModel;
        }

        /// <summary>
        /// Looks up one pick bill by number for this user or for nobody. It uses the same joins as
        /// GetPickBillList but has no wave-status or date filter, and it also returns
        /// PickBillStatus. The bill shows only while it still has an unpicked size row on an
        /// uncancelled detail.
        /// </summary>
        public static Model.TableModel GetPickBillByBillNo(string CompanyID, string StockID, string BillNo, string PickUserID, string PickPersonnelID)
        {
            Model.TableModel tableModel = new Model.TableModel();
            string Sql = @"
Select a.CompanyID, a.WaveBillNo, b.PickBillNo, a.StockID, Sum(c.Qty) As Qty, b.PickUserID, b.PickPersonnelID, a.Remark, b.PickBillType, b.PickBillStatus from EWS_Out_WaveBillMaster a 
INNER JOIN EWS_Out_PickBillMaster b on a.WaveBillNo = b.WaveBillNo and a.CompanyID = b.CompanyID and a.StockID = b.StockID
INNER JOIN EWS_Out_PickBillSize c on b.CompanyID = c.CompanyID and b.PickBillNo = c.PickBillNo
INNER JOIN EWS_Out_PickBillDetail d on b.CompanyID = d.CompanyID and b.PickBillNo = d.PickBillNo and c.OrderOutNo = d.OrderOutNo
WHERE a.CompanyID ='{0}' AND a.StockID = '{1}'  AND c.PickStatus <> 2 AND d.OutStatus <> -1  And b.PickBillNo = '{2}' and  b.PickUserID in ('','{3}') and b.PickPersonnelID in ('','{4}')
";
                Sql += "GROUP BY a.CompanyID, a.WaveBillNo,b.PickBillNo, a.StockID,b.PickUserID, b.PickPersonnelID, a.Remark, b.PickBillType, b.PickBillStatus";

            DataTable dt = DBACCESS.DataAccess.ExecDataTableQuery(ConnString, string.Format(Sql, SafeSql(CompanyID), SafeSql(StockID), SafeSql(BillNo), SafeSql(PickUserID), SafeSql(PickPersonnelID)));
            if (dt.Rows.Count > 0)
            {
                tableModel.IsOK = true;
                tableModel.IsAsk = true;
                tableModel.table = dt;
            }
            else
            {
                tableModel.IsOK = false;
                tableModel.IsAsk = false;
                tableModel.Msg = "无法查询到相关数据!";
            }
            return tableModel;
        }

        /// <summary>
        /// Lists bills ready for sowing. These are finished pick bills (PickBillStatus 2) of a
        /// PickBillType other than 0, in released waves within the date range. Here the claim must
        /// equal this user and personnel exactly; empty claims do not match.
        /// </summary>
        public static Model.TableModel GetSowingBillList(string CompanyID, string StockID, string tag, string BillTypeTag, string PickUserID, string PickPersonnelID, string BeginTime, string EndTime)
        {
            Model.TableModel tableModel = new Model.TableModel();
            // The line starting with -- is a SQL comment, so it does not filter anything, although
            // string.Format still fills the {0} inside it. Qty sums every size row of the bill,
            // picked or not, and the detail table is not joined here.
            string Sql = @"
Select a.CompanyID, a.WaveBillNo, b.PickBillNo, a.StockID, Sum(c.Qty) As Qty, b.PickUserID, b.PickPersonnelID, a.Remark, b.PickBillType from EWS_Out_WaveBillMaster a 
INNER JOIN EWS_Out_PickBillMaster b on a.WaveBillNo = b.WaveBillNo and  a.CompanyID = b.CompanyID and a.StockID = b.StockID
INNER JOIN EWS_Out_PickBillSize c on b.CompanyID = c.CompanyID and b.PickBillNo = c.PickBillNo
WHERE a.CompanyID ='{0}' AND a.StockID = '{1}'  
AND a.WaveBillStatus = '1' 
AND b.PickUserID = '{2}'
AND b.PickPersonnelID ='{3}'
and b.PickBillType <> 0
AND a.WaveBillDate >= '{4}' 
AND a.WaveBillDate <= '{5}'
AND b.PickBillStatus = 2
--AND b.PickBillNo not in (Select Distinct PickBillNo from EWS_Out_PickBillSize where CompanyID ='{0}' and PickStatus in ('0','1'))
" + tag + BillTypeTag;

            Sql += "GROUP BY a.CompanyID, a.WaveBillNo, b.PickBillNo, a.StockID,b.PickUserID, b.PickPersonnelID, a.Remark, b.PickBillType";

            DataTable dt = DBACCESS.DataAccess.ExecDataTableQuery(ConnString, string.Format(Sql, SafeSql(CompanyID), SafeSql(StockID), SafeSql(PickUserID), SafeSql(PickPersonnelID), SafeSql(BeginTime), SafeSql(EndTime)));
            if (dt.Rows.Count > 0)
            {
                tableModel.IsOK = true;
                tableModel.IsAsk = true;
                tableModel.table = dt;
            }
            else
            {
                tableModel.IsOK = false;
                tableModel.IsAsk = false;
                tableModel.Msg = "无法查询到相关数据!";
            }
            return tableModel;
        }

        /// <summary>
        /// BillNo is matched against the wave number g.WaveBillNo, not against a pick bill number.
        /// For each pick storer that appears in the wave's unclaimed pick bills (PickBillStatus 0),
        /// the query returns its code, name and a count. It is ordered by storer code.
        /// </summary>
        public static Model.TableModel GetPickStorerList(string CompanyID, string StockID, string BillNo, string PickUserID, string PickPersonnelID)
        {
            Model.TableModel tableModel = new Model.TableModel();
            // Qty here is Count(b.PickStorerID), the number of size rows at that storer, not the
            // sum of their quantities. The e.StockID = c.StockID join keeps only storers of the
            // wave's own stock.
            string Sql =
@"Select a.CompanyID, g.StockID, b.PickStorerID, c.StorerCode, c.StorerName, Count(b.PickStorerID) As Qty from EWS_Out_PickBillDetail a
inner join EWS_Out_PickBillSize b 
on a.CompanyID = b.CompanyID and a.PickBillNo = b.PickBillNo and a.OrderOutNo = b.OrderOutNo
inner join wms_bas_storer c on a.CompanyID = c.CompanyID and b.PickStorerID = c.StorerID
inner join EWS_Out_PickBillMaster g on a.CompanyID = g.CompanyID and a.PickBillNo = g.PickBillNo
inner join EWS_Out_WaveBillMaster e on a.CompanyID = e.CompanyID and g.WaveBillNo = e.WaveBillNo and e.StockID = c.StockID
where a.CompanyID = '{0}' and e.StockID = '{1}' and  g.WaveBillNo ='{2}' AND e.WaveBillStatus = '1' AND g.PickUserID in ('','{3}') AND g.PickPersonnelID in ('','{4}') and g.PickBillStatus = 0  and a.OutStatus <> -1
Group by a.CompanyID, g.StockID, b.PickStorerID,c.StorerCode, c.StorerName 
order by a.CompanyID, g.StockID, c.StorerCode";

            DataTable dt = DBACCESS.DataAccess.ExecDataTableQuery(ConnString, string.Format(Sql, SafeSql(CompanyID), SafeSql(StockID), SafeSql(BillNo), SafeSql(PickUserID), SafeSql(PickPersonnelID)));
            if (dt.Rows.Count > 0)
            {
                tableModel.IsOK = true;
                tableModel.IsAsk = true;
                tableModel.table = dt;
            }
            else
            {
                tableModel.IsOK = false;
                tableModel.IsAsk = false;
                tableModel.Msg = "无法查询到相关数据!";
            }
            return tableModel;
        }

        /// <summary>
        /// Handles one barcode scan on a pick bill of type 0 that the caller has claimed. It marks
        /// the matching unpicked size rows at StorerID as picked and completes orders whose sizes
        /// are all picked. It then moves the picked quantity from StorerID to the outbound storer,
        /// all in one transaction. Any failure rolls the whole scan back.
        /// </summary>
        public static Model.BaseModel UpdateHotPickBillStatus1(string CompanyID, string BillNo, string StorerID, string StockID, string BarCode, string PickUserID, string PickPersonnelID)
        {
            Model.BaseModel BaseModel = new Model.BaseModel();

            // The existence and claim checks run before the transaction opens, on separate calls.
            string CheckStatusSql = @"Select Top 1 1 From EWS_Out_PickBillMaster where CompanyID = '{0}' and StockID = '{1}' and PickBillNo = '{2}'";
            DataTable dt = DataAccess.ExecDataTableQuery(ConnString, string.Format(CheckStatusSql, SafeSql(CompanyID), SafeSql(StockID), SafeSql(BillNo)));
            if (dt.Rows.Count <= 0)
            {
                BaseModel.IsAsk = false;
                BaseModel.IsOK = false;
                BaseModel.Msg = "该单不存在或已被删除！";
                return BaseModel;
            }

            // PickBillStatus 0 means unclaimed; CheckPickBillStatus must have set it to 1 first.
            string CheckPickBillStatus1 = @"Select Top 1 1 From EWS_Out_PickBillMaster where CompanyID = '{0}' and StockID = '{1}' and PickBillNo = '{2}' and PickBillStatus = 0";
            DataTable dt1 = DataAccess.ExecDataTableQuery(ConnString, string.Format(CheckPickBillStatus1, SafeSql(CompanyID), SafeSql(StockID), SafeSql(BillNo)));
            if (dt1.Rows.Count > 0)
            {
                BaseModel.IsAsk = false;
                BaseModel.IsOK = false;
                BaseModel.Msg = "该单处于未认领状态，不能拣货！";
                return BaseModel;
            }

            // From here every statement runs through trans on the same connection, which is what
            // lets the temp table built below be visible when the stored procedure is called.
            IDbConnection conn = DataAccess.GetConn(ConnString);
            IDbTransaction trans = DataAccess.OpenTrans(conn);

            try
            {
                // The bill must be of PickBillType 0 and claimed by exactly this PickUserID and
                // PickPersonnelID; an empty claim does not match here.
                string CheckPickBillType = @"Select PickBillNo From dbo.EWS_Out_PickBillMaster where CompanyID = '{0}' and StockID ='{1}' and PickBillNo = '{2}' and PickBillType = 0 and PickUserID = '{3}' and PickPersonnelID = '{4}'";
                DataTable PickBillType = DataAccess.TranExecDataTableQuery(trans, string.Format(CheckPickBillType, SafeSql(CompanyID), SafeSql(StockID), SafeSql(BillNo), SafeSql(PickUserID), SafeSql(PickPersonnelID)));
                if (PickBillType.Rows.Count > 0)
                {
                    string BillWithSql = "";
                    // Builds the quoted list used in the IN clauses by prepending each number. For
                    // rows P1 then P2 it yields 'P2','P1', with one trailing comma.
                    for (int i = 0; i < PickBillType.Rows.Count; i++)
                    {
                        string Bill = PickBillType.Rows[i][0].ToString();
                       BillWithSql = "'" + SafeSql(Bill) + "'," + BillWithSql; ;
                    }
                 // This branch runs only when at least one row came back, so the string always
                 // ends with a comma to trim: 'P2','P1', becomes 'P2','P1'.
                 BillWithSql = BillWithSql.Substring(0, BillWithSql.Length - 1);
                    // One batch does the whole scan. It resolves the barcode to MaterialID and
                    // SizeID, which stay NULL for an unknown barcode, so nothing updates. It flags
                    // the matching unpicked size rows of the listed bills at this storer as
                    // PickStatus 2 and keeps @@ROWCOUNT in @PickedRows. Then it sets OutStatus 1
                    // on each uncancelled detail whose size rows are now all at 2.
                    string sql = @"
Declare @MaterialID varchar(20);
Declare @SizeID varchar(20);
Declare @PickedRows int;

Select @MaterialID = MaterialID, @SizeID = SizeID  From sd_mat_materialSIze where Barcode='{0}'

Update EWS_Out_PickBillSize set PickStatus = 2 , PickTime = GETDATE()
Where CompanyID = '{1}' and PickStorerID = '{2}' and PickBillNo in({3}) and MaterialID = @MaterialID  and SizeID = @SizeID and PickStatus <> 2
and OrderOutNo in (select OrderOutNo from EWS_Out_PickBillDetail where  CompanyID = '{1}' and PickBillNo in ({3}) and OutStatus <> -1)
Set @PickedRows = @@ROWCOUNT;

UPDATE EWS_Out_PickBillDetail SET PickTime  = GETDATE(), OutStatus = 1
where CompanyID = '{1}' and PickBillNo in ({3}) and OutStatus <> -1
and not exists (select 1 from EWS_Out_PickBillSize s where s.CompanyID = EWS_Out_PickBillDetail.CompanyID and s.PickBillNo = EWS_Out_PickBillDetail.PickBillNo and s.OrderOutNo = EWS_Out_PickBillDetail.OrderOutNo and s.PickStatus <> 2)

Select Top 1 1 from EWS_Out_PickBillSize where PickBillNo 
in ({3})
AND PickStatus <> 2

Select MaterialID, SizeID, Sum(IsNull(Qty,0)) Qty 
Into #StorerInvMove
From EWS_Out_PickBillSize
Where CompanyID = '{1}' and PickStorerID = '{2}' and PickBillNo in({3}) and MaterialID = @MaterialID  and SizeID = @SizeID and PickStatus =2 and @PickedRows > 0
Group By CompanyID, MaterialID, SizeID, PickStorerID";
                    // The barcode fills {0}, CompanyID {1}, StorerID {2}, and the prepared list
                    // {3}, which is inserted unescaped because its numbers were escaped one by
                    // one. SELECT INTO creates #StorerInvMove even with no rows, which happens
                    // when @PickedRows is 0. Otherwise it holds the summed Qty of every row of
                    // that material, size and storer already at PickStatus 2.
                    DataSet ds = DataAccess.TranExecDataSetQuery(trans, string.Format(sql, SafeSql(BarCode), SafeSql(CompanyID), SafeSql(StorerID), BillWithSql, SafeSql(StockID), SafeSql(BillNo), SafeSql(PickUserID), SafeSql(PickPersonnelID)));

                    #region 库存移动
                    // The target of the move is the first storer of StorerKind '10' in this stock;
                    // Top 1 has no ORDER BY, so with several such storers the one returned is not
                    // fixed.
                    string movesql = @"
Select Top 1 StorerID 
		From Wms_Bas_Storer
		Where CompanyID = '{0}' and StockID = '{1}' and StorerKind = '10'";
                    DataTable NewLocationTable = DataAccess.TranExecDataTableQuery(trans, string.Format(movesql, SafeSql(CompanyID), SafeSql(StockID)));
                    string NewLocation = "";
                    if (NewLocationTable.Rows.Count > 0)
                    {
                        NewLocation = NewLocationTable.Rows[0][0].ToString();
                    }
                    else
                    {
                        // With no such storer, the status updates above are rolled back along with
                        // everything else.
                        BaseModel.IsOK = false;
                        BaseModel.IsAsk = false;
                        BaseModel.Msg = "出库EW储位不存在！";
                        trans.Rollback();
                        return BaseModel;
                    }
                    #region 调用库存移动
                    // arrParmsName41 names the output parameter to read back; arrOutParm41[0] then
                    // holds @MoveLogID as a string, which starts at 0.
                    string[] arrParmsName41 = new string[] { "@MoveLogID" };
                    IDbDataParameter[] parms1 = new IDbDataParameter[] {
                            DataAccess.CreateInOutParam<int>("@MoveLogID",DbType.Int32,0,0),
                            DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 0, CompanyID),
                            DataAccess.CreateInParam<string>("@StockID", DbType.String, 0, StockID),
                            DataAccess.CreateInParam<string>("@StorerID", DbType.String, 0, StorerID),
                            DataAccess.CreateInParam<string>("@NewStorerID", DbType.String, 0, NewLocation),
                            DataAccess.CreateInParam<string>("@MoveType", DbType.String, 0, "27"),
                            DataAccess.CreateInParam<string>("@PersonnelID", DbType.String, 0, PickPersonnelID),
                            DataAccess.CreateInParam<string>("@Operator", DbType.String, 0, PickUserID),
                            DataAccess.CreateInParam<string>("@WaveBillNo", DbType.String, 0, BillNo)};
                    string[] arrOutParm41;
                    // Moves from the scanned StorerID to the outbound storer with MoveType "27";
                    // the pick bill number is passed as @WaveBillNo.
                    DataSet ds41 = DataAccess.TranRunProc("spWMS_Inv_StorerAdjust2", parms1, trans, arrParmsName41, 0, out arrOutParm41);
                    #endregion
                    // "-1" from the procedure means the move failed; the rollback also undoes the
                    // PickStatus and OutStatus changes of this scan.
                    if (arrOutParm41[0].Equals("-1"))
                    {
                        BaseModel.IsOK = false;
                        BaseModel.IsAsk = false;
                        BaseModel.Msg = "拣货失败！";
                        trans.Rollback();
                        return BaseModel;
                    }

                    #endregion
                    // Commit happens only after the stock move succeeds, so picked flags and stock
                    // always change together.
                    BaseModel.IsOK = true;
                    BaseModel.IsAsk = true;
                    BaseModel.Msg = "success";
                    trans.Commit();
                }
                else
                {
                    // Reached when the bill is not type 0 or is claimed by someone else; the reply
                    // is the fixed message "upload failed 001".
                    BaseModel.IsOK = false;
                    BaseModel.IsAsk = false;
                    BaseModel.Msg = "上传数据失败！001";
                    trans.Rollback();
                    return BaseModel;
                }
            }
            catch (Exception e)
            {
                // Any exception, including one from the procedure, rolls back and returns its
                // message. The finally block still closes the connection for every return inside
                // the try.
                trans.Rollback();
                BaseModel.IsOK = false;
                BaseModel.IsAsk = false;
                BaseModel.Msg = e.Message;
                return BaseModel;
            }
            finally
            {
                DataAccess.Close(conn);
            }
            // Only reached after a successful commit.
            return BaseModel;
        }


        /// <summary>
        /// Handles one scan for a single order (OrderOutNo) of a claimed pick bill. It rejects
        /// lines already revoked, flags the order's matching size rows as picked and completes the
        /// order detail once all its sizes are picked. It then moves stock from PickStorerID to the
        /// outbound storer inside one transaction.
        /// </summary>
        public static Model.BaseModel UpdatePickBillStatus1(string CompanyID, string PickBillNo, string OrderOutNo, string PickStorerID, string BarCode, string StockID, string PickUserID, string PickPersonnelID)
        {
            Model.BaseModel BaseModel = new Model.BaseModel();

            string CheckStatusSql = @"Select Top 1 1 From EWS_Out_PickBillMaster where CompanyID = '{0}' and StockID = '{1}' and PickBillNo = '{2}'";
            DataTable dt = DataAccess.ExecDataTableQuery(ConnString, string.Format(CheckStatusSql, SafeSql(CompanyID), SafeSql(StockID), SafeSql(PickBillNo)));
            if (dt.Rows.Count <= 0)
            {
                BaseModel.IsAsk = false;
                BaseModel.IsOK = false;
                BaseModel.Msg = "该单不存在或已被删除！";
                return BaseModel;
            }

            string CheckPickBillStatus1 = @"Select Top 1 1 From EWS_Out_PickBillMaster where CompanyID = '{0}' and StockID = '{1}' and PickBillNo = '{2}' and PickBillStatus = 0";
            DataTable dt1 = DataAccess.ExecDataTableQuery(ConnString, string.Format(CheckPickBillStatus1, SafeSql(CompanyID), SafeSql(StockID), SafeSql(PickBillNo)));
            if (dt1.Rows.Count > 0)
            {
                BaseModel.IsAsk = false;
                BaseModel.IsOK = false;
                BaseModel.Msg = "该单处于未认领状态，不能拣货！";
                return BaseModel;
            }

            IDbConnection conn = DataAccess.GetConn(ConnString);
            IDbTransaction trans = DataAccess.OpenTrans(conn);

            try
            {
                // A size row at PickStatus -1 for this order, storer and barcode means the order's
                // line was revoked.
                string sql3 = @"
select Top 1 1 FROM EWS_Out_PickBillSize a
inner join sd_mat_materialsize b 
on a.Materialid =b.Materialid and a.SizeID = b.SizeID
where a.CompanyID = '{0}' and a.PickBillNo = '{1}' and a.OrderOutNo = '{2}' and PickStorerID='{3}' and b.BarCode='{4}' and a.PickStatus = -1
";
                DataTable dtCheck = DataAccess.TranExecDataTableQuery(trans, string.Format(sql3, SafeSql(CompanyID), SafeSql(PickBillNo), SafeSql(OrderOutNo), SafeSql(PickStorerID), SafeSql(BarCode)));
                if (dtCheck.Rows.Count > 0)
                {
                    // This case returns IsOK true with IsAsk false, so the caller can tell "skip
                    // to the next item" apart from both success and error.
                    trans.Rollback();
                    BaseModel.IsOK = true;
                    BaseModel.IsAsk = false;
                    BaseModel.Msg = "该播种号的订单已撤销，请拣下一件货品！";
                    return BaseModel;
                }

                // Proceeds only if at least one matching size row is not yet at PickStatus 2;
                // otherwise the else branch reports the item as already picked.
                string CheckPickBillStatus2 = @"
Select Top 1 1  From EWS_Out_PickBillSize a 
inner join sd_mat_materialsize b 
on a.Materialid =b.Materialid and a.SizeID = b.SizeID
where a.CompanyID = '{0}' and a.PickBillNo = '{1}' and a.OrderOutNo = '{2}' and PickStorerID='{3}' and b.BarCode='{4}' and a.PickStatus <> 2
";
                DataTable dt2 = DataAccess.TranExecDataTableQuery(trans, string.Format(CheckPickBillStatus2, SafeSql(CompanyID), SafeSql(PickBillNo), SafeSql(OrderOutNo), SafeSql(PickStorerID), SafeSql(BarCode)));
                if (dt2.Rows.Count > 0)
                {
                    // The barcode is resolved through two scalar subqueries; if it matches more
                    // than one sd_mat_materialsize row SQL Server raises an error, which lands in
                    // the catch and rolls back. The detail gets OutStatus 1 only when no size row
                    // of the order is left below 2.
                    string sql = @" update EWS_Out_PickBillSize set PickStatus = 2 , PickTime = GETDATE()
where CompanyID = '{0}' and PickBillNo = '{1}' and OrderOutNo = '{2}' and PickStorerID='{3}'  
and MaterialID = (select Materialid from sd_mat_materialsize where BarCode= '{4}')
and SizeID = (select SizeID from sd_mat_materialsize where BarCode= '{4}')
UPDATE EWS_Out_PickBillDetail SET OutStatus = 1, PickTime  = GETDATE()
where CompanyID = '{0}' and PickBillNo = '{1}' and OrderOutNo = '{2}' and OutStatus <> -1
and not exists (select 1 from EWS_Out_PickBillSize s where s.CompanyID = EWS_Out_PickBillDetail.CompanyID and s.PickBillNo = EWS_Out_PickBillDetail.PickBillNo and s.OrderOutNo = EWS_Out_PickBillDetail.OrderOutNo and s.PickStatus <> 2)
";
                    DataAccess.TranExecuteNonQuery(trans, string.Format(sql, SafeSql(CompanyID), SafeSql(PickBillNo), SafeSql(OrderOutNo), SafeSql(PickStorerID), SafeSql(BarCode)));

                    #region 修改主单子单状态
                    string sql1 = @"
Select Top 1 1 from EWS_Out_PickBillSize where CompanyID = '{0}' and  PickBillNo = '{1}' and OrderOutNo = '{2}'
AND PickStatus <> 2

"
                    ;
                    DataAccess.TranExecuteNonQuery(trans, string.Format(sql1, SafeSql(CompanyID), SafeSql(PickBillNo), SafeSql(OrderOutNo)));
                    #endregion

                    #region 生成库存
                    // Fills #StorerInvMove with one row per material and size. The amount is the
                    // summed Qty of all this order's rows for the barcode at this storer that are
                    // now at PickStatus 2. The inner query groups per storer, and the outer query
                    // regroups by material and size.
                    string sql2 = @"
Declare @StorerID varchar(100);
Select  g.MaterialID, g.SizeID, Sum(IsNull(Qty,0)) Qty
Into #StorerInvMove
From (Select a.CompanyID, a.MaterialID, a.SizeID, a.PickStorerID,Sum(IsNull(a.Qty,0)) Qty From EWS_Out_PickBillSize a 
inner join sd_mat_materialsize b 
on a.Materialid =b.Materialid and a.SizeID = b.SizeID
where a.CompanyID = '{0}' and a.PickBillNo = '{1}' and a.OrderOutNo = '{2}' and PickStorerID='{3}' and b.BarCode='{4}' and a.PickStatus=2
Group by a.CompanyID, a.MaterialID, a.SizeID, a.PickStorerID) g
Group by g.MaterialID, g.SizeID
";
                    DataAccess.TranExecuteNonQuery(trans, string.Format(sql2, SafeSql(CompanyID), SafeSql(PickBillNo), SafeSql(OrderOutNo), SafeSql(PickStorerID), SafeSql(BarCode)));
                    #endregion


                        #region 库存移动
                        // Same outbound storer lookup as UpdateHotPickBillStatus1: the first
                        // StorerKind '10' storer of the stock.
                        string movesql = @"
Select Top 1 StorerID 
		From Wms_Bas_Storer
		Where CompanyID = '{0}' and StockID = '{1}' and StorerKind = '10'";
                        DataTable NewLocationTable = DataAccess.TranExecDataTableQuery(trans, string.Format(movesql, SafeSql(CompanyID), SafeSql(StockID)));
                        string NewLocation = "";
                        if (NewLocationTable.Rows.Count > 0)
                        {
                            NewLocation = NewLocationTable.Rows[0][0].ToString();
                        }
                        else
                        {
                            BaseModel.IsOK = false;
                            BaseModel.IsAsk = false;
                            BaseModel.Msg = "出库EW储位不存在！";
                            trans.Rollback();
                            return BaseModel;
                        }
                        #region 调用库存移动
                    string[] arrParmsName41 = new string[] { "@MoveLogID" };
                            IDbDataParameter[] parms1 = new IDbDataParameter[] {
                            DataAccess.CreateInOutParam<int>("@MoveLogID",DbType.Int32,0,0),
                            DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 0, CompanyID),
                            DataAccess.CreateInParam<string>("@StockID", DbType.String, 0, StockID),
                            DataAccess.CreateInParam<string>("@StorerID", DbType.String, 0, PickStorerID),
                            DataAccess.CreateInParam<string>("@NewStorerID", DbType.String, 0, NewLocation),
                            DataAccess.CreateInParam<string>("@MoveType", DbType.String, 0, "27"),
                            DataAccess.CreateInParam<string>("@PersonnelID", DbType.String, 0, PickPersonnelID),
                            DataAccess.CreateInParam<string>("@Operator", DbType.String, 0, PickUserID),
                            DataAccess.CreateInParam<string>("@WaveBillNo", DbType.String, 0, PickBillNo)};
                            string[] arrOutParm41;
                            // Moves from PickStorerID to the outbound storer with MoveType "27",
                            // passing the pick bill number as @WaveBillNo.
                            DataSet ds41 = DataAccess.TranRunProc("spWMS_Inv_StorerAdjust2", parms1, trans, arrParmsName41, 0, out arrOutParm41);
                        #endregion
                        if (arrOutParm41[0].Equals("-1"))
                        {
                            BaseModel.IsOK = false;
                            BaseModel.IsAsk = false;
                            BaseModel.Msg = "拣货失败！";
                            trans.Rollback();
                            return BaseModel;
                        }

                    #endregion
                        // Commit only after a successful move, so the flags set above and the
                        // stock move stand or fall together.
                        BaseModel.IsOK = true;
                        BaseModel.IsAsk = true;
                        BaseModel.Msg = "success";
                        trans.Commit();
                }
                else
                {
                    // No unpicked row matched, so nothing changed and the transaction is rolled
                    // back.
                    trans.Rollback();
                    BaseModel.IsOK = false;
                    BaseModel.IsAsk = false;
                    BaseModel.Msg = "该播种号的货品已拣货完成！";
                    return BaseModel;
                }
                
            }
            catch (Exception e)
            {
                trans.Rollback();
                BaseModel.IsOK = false;
                BaseModel.IsAsk = false;
                BaseModel.Msg = e.Message;
                return BaseModel;
            }
            finally
            {
                DataAccess.Close(conn);
            }
            return BaseModel;

        }


        /// <summary>
        /// Turns size rows for one order, storer and barcode from PickStatus 1 back to 0. It runs
        /// as one call outside any transaction. Rows at any other status are left as they are.
        /// </summary>
        public static Model.BaseModel UpdatePickBillStatus2(string CompanyID, string PickBillNo , string OrderOutNo ,string PickStorerID , string BarCode )
        {
            Model.BaseModel BaseModel = new Model.BaseModel();
            string sql = @" update EWS_Out_PickBillSize set PickStatus ='0' 
where CompanyID = '{0}' and PickBillNo = '{1}' and OrderOutNo = '{2}' and PickStorerID='{3}'  and PickStatus='1'
and MaterialID = (select Materialid from sd_mat_materialsize where BarCode= '{4}')
and SizeID = (select SizeID from sd_mat_materialsize where BarCode= '{4}') ";
            DataAccess.ExecuteNonQuery(ConnString, string.Format(sql, SafeSql(CompanyID), SafeSql(PickBillNo), SafeSql(OrderOutNo), SafeSql(PickStorerID), SafeSql(BarCode)));
            
            // Both flags are set true whatever number of rows the update changed.
            BaseModel.IsOK = true;
            BaseModel.IsAsk = true;
            return BaseModel;
        }

        /// <summary>
        /// Claims a pick bill for a user. A bill already past PickBillStatus 0 is refused. A bill
        /// whose details are all cancelled (OutStatus -1) is refused too. Otherwise the bill is set
        /// to status 1 with the claimant and start time, and its orders are set to WmsStatus 2.
        /// </summary>
        public static Model.BaseModel CheckPickBillStatus(string CompanyID, string StockID, string PickBillNo, string PickUserID, string PickPersonnelID, string PickBillType)
        {
            Model.BaseModel BaseModel = new Model.BaseModel();

            // Any status above 0 counts as claimed, including finished bills at 2.
            string CheckStatusSql = @"
Select PickUserID, PickPersonnelID from EWS_Out_PickBillMaster where CompanyID = '{0}' and StockID = '{1}' and PickBillNo = '{2}' and PickBillStatus > 0";
            DataTable dt = DataAccess.ExecDataTableQuery(ConnString, string.Format(CheckStatusSql, SafeSql(CompanyID), SafeSql(StockID), SafeSql(PickBillNo)));
            if (dt.Rows.Count > 0)
            {
                BaseModel.IsOK = false;
                BaseModel.IsAsk = false;
                BaseModel.Msg = "该拣货工单已被认领！";
            }
            else
            {
                // At least one detail must still be uncancelled for the claim to go ahead.
                string CheckDetailtatusSql = @"Select Top 1 1 From EWS_Out_PickBillDetail Where CompanyID = '{0}' and PickBillNo = '{1}' and OutStatus <> -1";
                DataTable dt1 = DataAccess.ExecDataTableQuery(ConnString, string.Format(CheckDetailtatusSql, SafeSql(CompanyID), SafeSql(PickBillNo)));
                if (dt1.Rows.Count > 0)
                {
            
                }
                else
                {
                    BaseModel.IsOK =false;
                    BaseModel.IsAsk = false;
                    BaseModel.Msg = "该拣货工单已被撤销！";
                    return BaseModel;
                }
                // The master update applies only while PickBillStatus is still 0 and PickBillType
                // matches. The order update skips orders at WmsStatus -2. Both statements go in
                // one batch call, and CancelPersonnel reverses them.
                string sql = @"
Update EWS_Out_PickBillMaster set PickUserID = '{3}' , PickPersonnelID = '{4}', PickBeginTime = GETDATE(), PickBillStatus  = 1
where CompanyID = '{0}' and StockID = '{1}' and PickBillNo= '{2}' and pickBillStatus = 0 and  PickBillType='{5}';

Update EWS_Out_OrderMaster set WmsStatus = 2
where OutBillID in (Select OutBillID From EWS_Out_PickBilldetail a 
Inner JOIN EWS_Out_PickBillMaster b on a.CompanyID = b.CompanyID and a.PickBillNo = b.PickBillNo 
where b.CompanyID = '{0}' and b.StockID = '{1}' and b.PickBillNo= '{2}' and b.PickBillType='{5}') and WmsStatus <> -2
";
                DataAccess.ExecuteNonQuery(ConnString, string.Format(sql, SafeSql(CompanyID), SafeSql(StockID), SafeSql(PickBillNo), SafeSql(PickUserID), SafeSql(PickPersonnelID), SafeSql(PickBillType)));
                BaseModel.IsOK = true;
                BaseModel.IsAsk = true;
            }
            return BaseModel;
        }
        #endregion

        #region 完成拣货任务
        /// <summary>
        /// Returns the picked lines of one bill and type for sowing: size rows at PickStatus 2 on
        /// uncancelled details. PickQty is the constant 0, so counting starts fresh on the client.
        /// Rows are ordered by storer code, barcode, then sowing number.
        /// </summary>
        public static Model.TableModel GetSowBillDetailList(string CompanyID, string StockID, string PickBillNo,string PickBillType)
        {
            Model.TableModel tableModel = new Model.TableModel();
            string Sql = @"Select a.CompanyID, g.StockID, a.PickBillNo, a.OrderOutNo,b.PickStorerID, c.StorerCode, c.StorerName , d.SizeName, e.MaterialCode, a.SowingNo, f.BarCode, 0 as PickQty, b.Qty from EWS_Out_PickBillDetail a
inner join EWS_Out_PickBillSize b 
on a.CompanyID = b.CompanyID and a.PickBillNo = b.PickBillNo and a.OrderOutNo = b.OrderOutNo
inner join wms_bas_storer c on a.CompanyID = c.CompanyID and b.PickStorerID = c.StorerID
inner join SD_Mat_Size d on b.SizeID = d.SizeID
inner join SD_Mat_material e on b.MaterialID = e.MaterialID
inner join SD_Mat_MaterialSize f on b.MaterialID = f.MaterialID and b.SizeID = f.SizeID
inner join EWS_Out_PickBillMaster g on a.CompanyID = g.CompanyID and a.PickBillNo = g.PickBillNo
where a.CompanyID = '{0}' and c.StockID = '{1}' and  g.PickBillNo ='{2}' and g.PickBillType = '{3}' and a.OutStatus <> -1
and b.PickStatus = 2
order by c.StorerCode, f.BarCode, a.SowingNo";

            DataTable dt = DBACCESS.DataAccess.ExecDataTableQuery(ConnString, string.Format(Sql, SafeSql(CompanyID), SafeSql(StockID), SafeSql(PickBillNo), SafeSql(PickBillType)));
            if (dt.Rows.Count > 0)
            {
                tableModel.IsOK = true;
                tableModel.IsAsk = true;
                tableModel.table = dt;
            }
            else
            {
                tableModel.IsOK = false;
                tableModel.IsAsk = false;
                tableModel.Msg = "无法查询到相关数据!";
            }
            return tableModel;
        }

        /// <summary>
        /// Returns every uncancelled line of one bill and type. PickQty equals Qty for rows at
        /// PickStatus 2 and 0 otherwise, and BillStatus is the constant '0'. Ordering is by storer
        /// code, barcode, then order.
        /// </summary>
        public static Model.TableModel GetBillDetailList(string CompanyID, string StockID, string PickBillNo, string PickBillType)
        {
            Model.TableModel tableModel = new Model.TableModel();
            string Sql = @"Select a.CompanyID, g.StockID, a.PickBillNo, a.OrderOutNo,b.PickStorerID, c.StorerCode, c.StorerName , d.SizeName, e.MaterialCode, a.SowingNo, f.BarCode,CASE b.PickStatus WHEN '2' THEN b.Qty ELSE 0 END as PickQty, b.Qty, '0' as BillStatus from EWS_Out_PickBillDetail a
inner join EWS_Out_PickBillSize b 
on a.CompanyID = b.CompanyID and a.PickBillNo = b.PickBillNo and a.OrderOutNo = b.OrderOutNo
inner join wms_bas_storer c on a.CompanyID = c.CompanyID and b.PickStorerID = c.StorerID
inner join SD_Mat_Size d on b.SizeID = d.SizeID
inner join SD_Mat_material e on b.MaterialID = e.MaterialID
inner join SD_Mat_MaterialSize f on b.MaterialID = f.MaterialID and b.SizeID = f.SizeID
inner join EWS_Out_PickBillMaster g on a.CompanyID = g.CompanyID and a.PickBillNo = g.PickBillNo
where a.CompanyID = '{0}' and c.StockID = '{1}' and  g.PickBillNo ='{2}' and g.PickBillType = '{3}' and a.OutStatus <> -1
order by c.StorerCode, f.BarCode, a.OrderOutNo";
            
            DataTable dt = DBACCESS.DataAccess.ExecDataTableQuery(ConnString, string.Format(Sql, SafeSql(CompanyID), SafeSql(StockID), SafeSql(PickBillNo), SafeSql(PickBillType)));
            if (dt.Rows.Count > 0)
            {
                tableModel.IsOK = true;
                tableModel.IsAsk = true;
                tableModel.table = dt;
            }
            else
            {
                tableModel.IsOK = false;
                tableModel.IsAsk = false;
                tableModel.Msg = "无法查询到相关数据!";
            }
            return tableModel;
        }

        /// <summary>
        /// Summarizes a bill per storer, material, size and barcode. filter is appended raw before
        /// string.Format, so it must start with AND and contain no braces.
        /// </summary>
        public static Model.TableModel GetHotBillDetailList(string CompanyID, string StockID, string PickBillNo,string filter)
        {
            Model.TableModel tableModel = new Model.TableModel();
            // Because PickStatus is in the GROUP BY, a barcode with mixed rows yields two lines.
            // For three rows of Qty 1 with two of them picked, the output is PickQty 2 with Qty 2,
            // and PickQty 0 with Qty 1.
            string Sql = @"Select a.CompanyID, a.PickStorerID,f.StorerCode, d.MaterialCode,d.Materialshortname, c.SizeName, e.BarCode, CASE a.PickStatus WHEN '2' THEN Sum(a.Qty) ELSE 0 END as PickQty, Sum(a.Qty) As Qty From EWS_Out_PickBillSize  a 
inner join EWS_Out_PickBillMaster b on a.CompanyID = b.CompanyID and a.PickBillNo = b.PickBillNo
inner join SD_Mat_Size c on a.SizeID = c.SizeID 
inner join SD_Mat_Material d on a.MaterialID = d.MaterialID
inner join SD_Mat_MaterialSize e on a.MaterialID = e.MaterialID and  a.SizeID = e.SizeID
inner join Wms_Bas_Storer f on a.CompanyID = f.CompanyID and a.PickStorerID = f.StorerID
inner join EWS_Out_PickBillDetail g on a.CompanyID = g.CompanyID and a.PickBillNo = g.PickBillNo and a.OrderOutNo = g.OrderOutNo
where g.OutStatus <> -1 and b.CompanyID = '{0}' and b.StockID = '{1}' and b.PickBillNo = '{2}' " + filter + " Group by a.CompanyID, a.PickStorerID, d.MaterialCode,d.Materialshortname, c.SizeName, e.BarCode, f.StorerCode, a.PickStatus";
            DataTable dt = DBACCESS.DataAccess.ExecDataTableQuery(ConnString, string.Format(Sql, SafeSql(CompanyID), SafeSql(StockID), SafeSql(PickBillNo)));
            if (dt.Rows.Count > 0)
            {
                tableModel.IsOK = true;
                tableModel.IsAsk = true;
                tableModel.table = dt;
            }
            else
            {
                tableModel.IsOK = false;
                tableModel.IsAsk = false;
                tableModel.Msg = "无法查询到相关数据!";
            }
            return tableModel;
        }

        /// <summary>
        /// Finishes a pick bill. It is refused while any detail still has OutStatus 0. Otherwise
        /// the master is set to PickBillStatus 2 with an end time, which removes it from
        /// GetPickBillList and makes it eligible for GetSowingBillList.
        /// </summary>
        public static Model.BaseModel FinishBillNo(string CompanyID, string StockID, string PickBillNo, string PickUserID, string PickPersonnelID)
        {
            Model.BaseModel BaseModel = new Model.BaseModel();

            // Details at OutStatus 1 (all sizes picked) or -1 (cancelled) do not block finishing;
            // only 0 does.
            string checksql = @"select Top 1 1 from EWS_Out_PickBilldetail where CompanyID = '{0}' and PickBillNo = '{1}' and OutStatus = 0";
            DataTable ct = DBACCESS.DataAccess.ExecDataTableQuery(ConnString, string.Format(checksql, SafeSql(CompanyID), SafeSql(PickBillNo)));
            if (ct.Rows.Count > 0)
            {
                BaseModel.IsOK = false;
                BaseModel.IsAsk = false;
                BaseModel.Msg = "还有货品未拣货完成，请拣货！";
                return BaseModel;
            }

            // The update changes the bill only when the given user and personnel match its claim;
            // success is returned after the call either way.
            string sql = @"
UPDATE EWS_Out_PickBillMaster SET PickBillStatus = 2, PickEndTime = GETDATE()
    WHERE CompanyID = '{0}'
    AND StockID = '{1}' AND PickBillNo = '{2}' and PickUserID = '{3}' and PickPersonnelID = '{4}'";
            DBACCESS.DataAccess.ExecuteNonQuery(ConnString, string.Format(sql, SafeSql(CompanyID), SafeSql(StockID), SafeSql(PickBillNo), SafeSql(PickUserID), SafeSql(PickPersonnelID)));
            BaseModel.IsOK = true;
            BaseModel.IsAsk = true;
            return BaseModel;
        }

        #endregion

        #region 异常货品上架


        /// <summary>
        /// Lists, per pick storer, how much of a barcode can still be re-shelved. It counts picked
        /// size rows (PickStatus 2) on cancelled details (OutStatus -1) whose detail PickTime falls
        /// in the range.
        /// </summary>
        public static DataTable checkExceptionMat(string CompanyID, string StockID, string BarCode, string BeginTime, string EndTime)
        {
            // Qty is Sum(Qty) - Sum(UpQty) over rows that still have room. A row with Qty 3 and
            // UpQty 1 contributes 2, and fully re-shelved rows are excluded by a.Qty > a.UpQty.
            string Sql = @"
Select a.PickStorerID, e.StorerCode, f.SizeName, g.MaterialCode, Sum(a.Qty)-Sum(a.UpQty) As Qty 
from EWS_Out_PickBillSize a 
INNER JOIN EWS_Out_PickBillDetail b on a.CompanyID = b.CompanyID and a.PickBillNo = b.PickBillNo and a.OrderOutNo = b.OrderOutNo
INNER JOIN EWS_Out_PickBillMaster c on a.CompanyID = c.CompanyID and a.PickBillNo = c.PickBillNo
INNER JOIN SD_MAT_MaterialSize d on a.MaterialID = d.MaterialID and a.SizeID = d.SizeID 
INNER JOIN Wms_Bas_Storer e on a.PickStorerID = e.StorerID and c.StockID = e.StockID
INNER JOIN SD_Mat_Size f on a.SizeID = f.SizeID
INNER JOIN SD_Mat_Material g on g.MaterialID = a.MaterialID 
Where a.CompanyID = '{0}' and c.StockID = '{1}' and a.PickStatus = 2 and b.OutStatus = -1 and d.BarCode = '{2}' and a.Qty > a.UpQty
And b.PickTime>='{3}' And b.PickTime <='{4}'
GROUP BY a.PickStorerID, e.StorerCode, f.SizeName, g.MaterialCode
";
            DataTable dt = DBACCESS.DataAccess.ExecDataTableQuery(ConnString, string.Format(Sql, SafeSql(CompanyID), SafeSql(StockID), SafeSql(BarCode), SafeSql(BeginTime), SafeSql(EndTime)));
            return dt;
        }

        /// <summary>
        /// Re-shelves Qty units of the barcode to the storer with code StorerCode. It spreads them
        /// over the matching picked, cancelled rows in order. Each row's share is moved out of the
        /// outbound storer, all in one transaction.
        /// </summary>
        public static Model.BaseModel UpExceptionMat1(string CompanyID, string StockID,string BarCode,string StorerCode,string Qty, string BeginTime, string EndTime,string PickUserID,string PickPersonnelID)
        {
            Model.BaseModel BaseModel = new Model.BaseModel();
            IDbConnection conn = DataAccess.GetConn(ConnString);
            IDbTransaction trans = DataAccess.OpenTrans(conn);
            try
            {
                // Selects the same kind of rows as checkExceptionMat, narrowed to one storer code;
                // with no rows, the call fails with "no exception goods at this storer".
                string checksql = @"
Select a.*
from EWS_Out_PickBillSize a 
INNER JOIN EWS_Out_PickBillDetail b on a.CompanyID = b.CompanyID and a.PickBillNo = b.PickBillNo and a.OrderOutNo = b.OrderOutNo
INNER JOIN EWS_Out_PickBillMaster c on a.CompanyID = c.CompanyID and a.PickBillNo = c.PickBillNo
INNER JOIN SD_MAT_MaterialSize d on a.MaterialID = d.MaterialID and a.SizeID = d.SizeID 
INNER JOIN Wms_Bas_Storer e on a.PickStorerID = e.StorerID and c.StockID = e.StockID
INNER JOIN SD_Mat_Size f on a.SizeID = f.SizeID
INNER JOIN SD_Mat_Material g on g.MaterialID = a.MaterialID
Where a.CompanyID = '{0}' and c.StockID = '{1}' and b.OutStatus = -1  and d.BarCode = '{2}' and e.StorerCode = '{3}' and a.Qty > a.UpQty
And b.PickTime>='{4}' And b.PickTime <='{5}' and a.PickStatus = 2";
                DataTable ordrt = DataAccess.TranExecDataTableQuery(trans, string.Format(checksql, SafeSql(CompanyID), SafeSql(StockID), SafeSql(BarCode), SafeSql(StorerCode), SafeSql(BeginTime), SafeSql(EndTime)));
                if (ordrt.Rows.Count > 0)
                {
                    // num is the amount still to place and shrinks as rows take their share.
                    int num = Util.ToInt(Qty);
                    
                    for (int i = 0; i < ordrt.Rows.Count; i++)
                    {
                        // When num is zero or less, the remaining rows are skipped; a Qty of 0 or
                        // less places nothing and still ends as success.
                        if (num > 0)
                        { 
                    string BillNo = Util.ToString(ordrt.Rows[i]["PickBillNo"]);
                    string OrderNo = Util.ToString(ordrt.Rows[i]["OrderOutNo"]);
                    string MaterialID = Util.ToString(ordrt.Rows[i]["MaterialID"]);
                    string SizeID = Util.ToString(ordrt.Rows[i]["SizeID"]);
                    string Storer = Util.ToString(ordrt.Rows[0]["PickStorerID"]);
                    
                            int SurplusQty = num;
                    // The UPDATE assigns variables row by row. @tmpQty takes the smaller of what
                    // is left and the row's room Qty - UpQty, UpQty grows by it, and @RowQty
                    // shrinks. With 5 to place and a row at Qty 4, UpQty 1, @tmpQty is 3, UpQty
                    // becomes 4 and the final select returns 2.
                    string updateSql = @"
DECLARE @RowQty INT
DECLARE @tmpQty INT
set @RowQty  = {0}
set @tmpQty = 0
update EWS_Out_PickBillSize set @tmpQty = (CASE WHEN Qty - UpQty >= @RowQty THEN @RowQty ELSE Qty - UpQty END), UpQty = UpQty + @tmpQty, @RowQty = @RowQty - @tmpQty
where CompanyID = '{1}' and PickBillNo = '{2}' and OrderOutNo = '{3}' and PickStorerID ='{4}' and MaterialID = '{5}' and SizeID='{6}' and PickStatus = 2

select @RowQty";
                            DataTable dt = DataAccess.TranExecDataTableQuery(trans, string.Format(updateSql, num, SafeSql(CompanyID), SafeSql(BillNo), SafeSql(OrderNo), SafeSql(Storer), SafeSql(MaterialID), SafeSql(SizeID), SafeSql(StockID)));
                            // The leftover from the batch becomes the new num for the next row.
                            num = Convert.ToInt32(dt.Rows[0][0].ToString());
                         // SurplusQty - num is what this row took, 5 - 2 = 3 in the example, and
                         // it becomes the single row of a fresh #StorerInvMove for the move.
                         string Sql =@"
CREATE TABLE #StorerInvMove( MaterialID VARCHAR(60) not null, SizeID VARCHAR(60)  not null, Qty int  not null)
INSERT INTO #StorerInvMove ( MaterialID, SizeID, Qty) values ('{0}', '{1}',{2})
";
DataAccess.TranExecuteNonQuery(trans, string.Format(Sql, SafeSql(MaterialID), SafeSql(SizeID), (SurplusQty-num))); 
                        #region 调用库存移动

                        string Sql1 = @"
Select Top 1 StorerID 
		From Wms_Bas_Storer
		Where CompanyID = '{0}' and StockID = '{1}' and StorerKind = '10'";
                        DataTable NewLocationTable = DataAccess.TranExecDataTableQuery(trans, string.Format(Sql1, SafeSql(CompanyID), SafeSql(StockID)));
                        string NewLocation = "";
                        if (NewLocationTable.Rows.Count > 0)
                        {
                            NewLocation = NewLocationTable.Rows[0][0].ToString();
                        }
                        else
                        {
                            BaseModel.IsOK = false;
                            BaseModel.IsAsk = false;
                            BaseModel.Msg = "出库EW储位不存在！";
                            trans.Rollback();
                            return BaseModel;
                        }
                    // The move runs opposite to the pick move: @StorerID is the outbound storer
                    // and @NewStorerID is Storer, with MoveType "28".
                    string[] arrParmsName41 = new string[] { "@MoveLogID" };
                        IDbDataParameter[] parms1 = new IDbDataParameter[] {
                    DataAccess.CreateInOutParam<int>("@MoveLogID",DbType.Int32,0,0),
                   DataAccess.CreateInParam<string>("@CompanyID",DbType.String,0,CompanyID),
                   DataAccess.CreateInParam<string>("@StockID",DbType.String,0,StockID),
                      DataAccess.CreateInParam<string>("@StorerID",DbType.String,0,NewLocation),
                      DataAccess.CreateInParam<string>("@NewStorerID",DbType.String,0,Storer),
                      DataAccess.CreateInParam<string>("@MoveType",DbType.String,0,"28"),
                      DataAccess.CreateInParam<string>("@PersonnelID",DbType.String,0,PickPersonnelID),
                      DataAccess.CreateInParam<string>("@Operator",DbType.String,0,PickUserID),
                      DataAccess.CreateInParam<string>("@WaveBillNo",DbType.String,0,BillNo)};
                      string[] arrOutParm41;
                        DataSet ds41 = DataAccess.TranRunProc("spWMS_Inv_StorerAdjust2", parms1, trans, arrParmsName41, 0, out arrOutParm41);
                        #endregion

                        // A "-1" output rolls back every row handled so far, not only the current
                        // one.
                        if (arrOutParm41[0].Equals("-1"))
                      {
                          BaseModel.IsOK = false;
                          BaseModel.IsAsk = false;
                          BaseModel.Msg = "上架失败！";
                          trans.Rollback();
                          return BaseModel;
                      }

                      // Dropping the temp table lets the next iteration's CREATE TABLE succeed on
                      // the same connection.
                      string dorp = @"drop table #StorerInvMove";
                          DataAccess.TranExecuteNonQuery(trans,dorp);
                        }
                    }
                    // A positive num means the rows had too little room for the requested amount.
                    // The reply states how many pieces of the barcode could not be placed.
                    if (num > 0)
                    {
                        BaseModel.IsAsk = false;
                        BaseModel.IsOK = false;
                        BaseModel.Msg = "尚有"+num+"件【" + BarCode + "】货品不能上架！";
                    }
                    else
                    {
                        BaseModel.IsOK = true;
                        BaseModel.IsAsk = true;
                    }
                }
                else
                {
                    BaseModel.IsOK = false;
                    BaseModel.IsAsk = false;
                    BaseModel.Msg = "上架失败，该储位无异常货品上架！";
                    trans.Rollback();
                    return BaseModel;
                }
                // The commit runs in both outcomes, so a partial placement is kept even though the
                // reply is IsOK false.
                trans.Commit();
            }
            catch (Exception e)
            {
                trans.Rollback();
                BaseModel.IsOK = false;
                BaseModel.IsAsk = false;
                BaseModel.Msg = e.Message;
                return BaseModel;
            }
            finally
            {
                DataAccess.Close(conn);
            }
            return BaseModel;
        }
        #endregion

        #region 选择任务
        /// <summary>
        /// Lists pick tasks with progress. For each bill it gives the number of orders and the
        /// total Qty over uncancelled details. It also gives ScanBillQty, the orders with at least
        /// one picked size, and ScanQty, the picked quantity, plus the claimant's name. Only waves
        /// at WaveBillStatus 1 are included.
        /// </summary>
        public static DataTable selectMyTask(string CompanyID, string StockID, string PickUserID, string PickPersonnelID,string Filter)
        {
            DataTable dt = new DataTable();
            // The inner grouping by OrderOutNo makes Count give orders, not size rows. For a bill
            // with orders of Qty 3 and 2, where one order has Qty 2 picked, the result is BillQty
            // 2, Qty 5, ScanBillQty 1 and ScanQty 2. The scanned side is joined on PickBeginTime
            // too; a NULL start time never matches, so ISNULL reports 0.
            string sql = @"
  Select a.*, ISNULL(b.BillQty,0) as ScanBillQty, ISNULL(b.Qty,0)as ScanQty, c.PersonnelName  From (

  select a.CompanyID,a.WaveBillNo, a.StockID, a.PickBillNo, a.PickBeginTime, a.PickBillType, ISNULL(Count(a.PickBillNo),0) as BillQty, ISNULL(Sum(a.Qty),0) as Qty ,a.PickPersonnelID from (
  Select a.CompanyID,a.WaveBillNo, a.StockID,a.PickBillNo, a.PickBeginTime, a.PickBillType, Sum(c.Qty) as Qty, a.PickPersonnelID
  FROM EWS_Out_PickBillMaster a
  INNER JOIN EWS_Out_PickBillDetail b on a.CompanyID = b.CompanyID and a.PickBillNo = b.PickBillNo and b.OutStatus <> -1
  INNER JOIN EWS_Out_PickBillSize c on a.CompanyID = c.CompanyID and a.PickBillNo = c.PickBillNo and b.OrderOutNo = c.OrderOutNo
  WHERE a.CompanyID = '{0}' and a.StockID = '{1}' {2}
  Group by a.CompanyID, a.WaveBillNo, a.StockID, a.PickBillNo , a.PickBeginTime, a.PickBillType, b.OrderOutNo, a.PickPersonnelID) a
  Group by a.CompanyID, a.WaveBillNo, a.StockID, a.PickBillNo , a.PickBeginTime, a.PickBillType, a.PickPersonnelID) a

  left Join  (
  select a.CompanyID,a.PickBillNo, a.PickBeginTime, a.PickBillType,Count(a.PickBillNo) as BillQty, Sum(a.Qty) as Qty from (
  Select a.CompanyID,a.PickBillNo, a.PickBeginTime, a.PickBillType, Sum(c.Qty) as Qty
  FROM EWS_Out_PickBillMaster a
  INNER JOIN EWS_Out_PickBillDetail b on a.CompanyID = b.CompanyID and a.PickBillNo = b.PickBillNo 
  INNER JOIN EWS_Out_PickBillSize c on a.CompanyID = c.CompanyID and a.PickBillNo = c.PickBillNo and b.OrderOutNo = c.OrderOutNo
  WHERE a.CompanyID = '{0}' and a.StockID = '{1}'  and c.PickStatus = 2
  Group by a.CompanyID, a.PickBillNo , a.PickBeginTime, a.PickBillType, b.OrderOutNo) a
  Group by a.CompanyID, a.PickBillNo , a.PickBeginTime, a.PickBillType
  ) b on a.CompanyID = b.CompanyID and a.PickBillNo = b.PickBillNo and a.PickBeginTime = b.PickBeginTime and a.PickBillType = b.PickBillType 
 inner join EWS_Out_WaveBillMaster d on a.WaveBillNo = d.WaveBillNo and a.CompanyID = d.CompanyID and a.StockID= d.StockID and d.WaveBillStatus = 1
 left Join Bas_Personnel c on a.CompanyID = c.CompanyID and a.PickPersonnelID = c.PersonnelID
";

            // Filter fills {2} without SafeSql, so it must be a ready SQL fragment starting with
            // AND or be empty.
            dt = DBACCESS.DataAccess.ExecDataTableQuery(LgcBase.ConnString, string.Format(sql, SafeSql(CompanyID), SafeSql(StockID), Filter));
            return dt;
        }
        #endregion 

        #region 撤单-工作人员
        /// <summary>
        /// Tells the caller whether a bill is free, claimed by this personnel, or claimed by
        /// someone else. The answer comes from its PickPersonnelID once PickBillStatus is above 0.
        /// </summary>
        public static Model.BaseModel CheckPersonnel(string CompanyID, string StockID, string PickBillNo, string UserID, string PersonnelID)
        {
            Model.BaseModel model = new Model.BaseModel();
            string CheckSql = @"Select PickPersonnelID From EWS_Out_PickBillMaster where CompanyID = '{0}' and StockID = '{1}' and PickBillNo = '{2}' and PickBillStatus >0";
            DataTable dt = DBACCESS.DataAccess.ExecDataTableQuery(LgcBase.ConnString, string.Format(CheckSql, SafeSql(CompanyID), SafeSql(StockID), SafeSql(PickBillNo)));
            if (dt.Rows.Count > 0)
            {
                // PersonnelID must not be null, since Equals is called on it.
                if (PersonnelID.Equals(dt.Rows[0][0].ToString()))
                {
                    model.IsOK = true;
                    model.IsAsk = true;
                }
                else
                {
                    model.IsOK = false;
                    model.IsAsk = false;
                    model.Msg = "该任务已被别人认领！";
                }
            }
            else
            {
                // Unclaimed returns IsOK true with IsAsk false, which is how the caller tells
                // "free" from "mine" (both true).
                model.IsOK = true;
                model.IsAsk = false;
            }
            return model;
        }


        /// <summary>
        /// Releases a claimed pick bill. It is refused when the bill is unclaimed, when the caller
        /// is not the claimant, or once any detail has passed OutStatus 0. A release resets the
        /// claim and sets the bill's orders back to WmsStatus 1.
        /// </summary>
        public static Model.BaseModel CancelPersonnel(string CompanyID, string StockID, string PickBillNo, string UserID, string PersonnelID)
        {
            Model.BaseModel model = new Model.BaseModel();

            string CheckStatusSql = @"Select Top 1 1 From EWS_Out_PickBillMaster where CompanyID = '{0}' and StockID = '{1}' and PickBillNo = '{2}' and PickBillStatus = 0";
            DataTable dt = DataAccess.ExecDataTableQuery(ConnString, string.Format(CheckStatusSql, SafeSql(CompanyID), SafeSql(StockID), SafeSql(PickBillNo)));
            if (dt.Rows.Count > 0)
            {
                model.IsAsk = false;
                model.IsOK = false;
                model.Msg = "该单处于未认领状态，不能撤销！";
            }
            else
            {

                // The claim must match both UserID and PersonnelID exactly.
                string Sql = @"Select Top 1 1 From EWS_Out_PickBillMaster where CompanyID = '{0}' and StockID = '{1}' and PickBillNo = '{2}' and PickUserID = '{3}' and PickPersonnelID = '{4}'";
                DataTable dt1 = DataAccess.ExecDataTableQuery(ConnString, string.Format(Sql, SafeSql(CompanyID), SafeSql(StockID), SafeSql(PickBillNo), SafeSql(UserID), SafeSql(PersonnelID)));
                if (dt1.Rows.Count > 0)
                {

                    // Only details above 0 block the release. Scanned sizes that have not yet
                    // completed an order leave their detail at 0, so they do not block it.
                    string Sql1 = @"Select Top 1 1 From EWS_Out_PickBillDetail Where CompanyID = '{0}' and PickBillNo = '{1}' and OutStatus > 0";
                    DataTable dt2 = DataAccess.ExecDataTableQuery(ConnString, string.Format(Sql1, SafeSql(CompanyID), SafeSql(PickBillNo)));
                    if (dt2.Rows.Count > 0)
                    {
                        model.IsAsk = false;
                        model.IsOK = false;
                        model.Msg = "该单已进行拣货操作,不能撤销！";
                        return model;
                    }


                    // Reverses CheckPickBillStatus: the master goes to status 0 with empty claim
                    // fields and a NULL start time, and every order of the bill goes to WmsStatus
                    // 1.
                    string sql = @"
Update EWS_Out_PickBillMaster set PickBillStatus = 0, PickUserID = '', PickPersonnelID = '', PickBeginTime = null where CompanyID = '{0}' and StockID = '{1}' and PickBillNo = '{2}'

Update EWS_Out_OrderMaster set WmsStatus = 1
where OutBillID in (Select OutBillID From EWS_Out_PickBilldetail a 
Inner JOIN EWS_Out_PickBillMaster b on a.CompanyID = b.CompanyID and a.PickBillNo = b.PickBillNo 
where b.CompanyID = '{0}' and b.StockID = '{1}' and b.PickBillNo= '{2}')";
                    DataAccess.ExecuteNonQuery(ConnString, string.Format(sql, SafeSql(CompanyID), SafeSql(StockID), SafeSql(PickBillNo)));

                    model.IsAsk = true;
                    model.IsOK = true;
                }
                else
                {
                    model.IsAsk = false;
                    model.IsOK = false;
                    model.Msg = "该单已被别人认领，不能撤销！";
                }

            }

            return model;
        }
        #endregion

        #region 货品补货并上架--已回退
        /// <summary>
        /// Runs the pick calculation procedure for a list of bills. arParameter supplies company,
        /// stock and sub-area list in its first three entries. The rows of dsParameter.Tables[0]
        /// are loaded into #BillList on the same connection before spEWS_ProjectCalcPickDetail
        /// runs, so the procedure's session can see them.
        /// </summary>
        public static DataSet ProjectCalcPickDetail(string connString, string sysLang, string[] arParameter, DataSet dsParameter)
        {
            string companyID = arParameter[0];
            string stockID = arParameter[1];
            string subAreaIDList = arParameter[2];

            // The column order BillNo, BillTypeID, SowingStorerID matches the table that
            // GetReplenishDetail builds.
            string sql1 = @"Create Table #BillList (BillNo varchar(40),BillTypeID varchar(20),SowingStorerID varchar(20))";

            List<string> listSql = LgcPUB.LgcCommon.GetAllRowSaveSql("#BillList", dsParameter.Tables[0]);
            IDbConnection conn = DBACCESS.DataAccess.GetConn(connString);
            try
            {
                DBACCESS.DataAccess.ExecuteNonQuery(conn, sql1, false);
                DBACCESS.DataAccess.ExecuteNonQuery(conn, listSql, false);
                IDbDataParameter[] prams = new IDbDataParameter[4];
                prams[0] = DBACCESS.DataAccess.CreateInParam<string>("@CompanyID", System.Data.DbType.String, 0, companyID);
                prams[1] = DBACCESS.DataAccess.CreateInParam<string>("@StockID", System.Data.DbType.String, 0, stockID);
                prams[2] = DBACCESS.DataAccess.CreateInParam<string>("@ExtentCodeList", System.Data.DbType.String, 0, "");
                prams[3] = DBACCESS.DataAccess.CreateInParam<string>("@SubAreaIDList", System.Data.DbType.String, 0, subAreaIDList);

                // @ExtentCodeList is always passed empty; the procedure's result set is returned
                // as it is.
                return DBACCESS.DataAccess.RunProc(conn, prams, "spEWS_ProjectCalcPickDetail",false);
            }
            catch (Exception e)
            {
                // Errors are logged and turned into an error DataSet with code "-1" instead of
                // being thrown; the connection is closed in finally on both paths.
                LgcComm.SaveErrorLog(connString, companyID, stockID, "spEWMS_ProjectCalcPickDetail", "", e.Message);

                return LgcWMS.LgcWms_Base.ReturnErrorCodeAndMessage("-1", e.Message);
            }
            finally
            {
                DBACCESS.DataAccess.Close(conn);
            }
        }


        /// <summary>
        /// Builds a one-row bill list from arParameter and hands it to ProjectCalcPickDetail,
        /// returning the first result table. The entries are company, stock, sub-area list, extent
        /// code and bill type. On error that table is the error table from
        /// ReturnErrorCodeAndMessage.
        /// </summary>
        public static DataTable GetReplenishDetail(string connString, string sysLang, string[] arParameter)
        {
            string CompanyID = arParameter[0];
            string StockID = arParameter[1];
            string SubareaID = arParameter[2];
            string ExtentCode = arParameter[3];
            string BillType = arParameter[4];


            string StorerSql = "";
            // An empty SubareaID selects from every usable storer of the stock (AllowUsed 1).
            // Otherwise SubareaID goes into IN(...) unescaped, so it must already be a quoted list
            // such as 'S1','S2'.
            if (SubareaID.Equals(""))
            {
                StorerSql = @" SELECT StorerID FROM Wms_Bas_Storer WHERE CompanyID = '{0}' AND StockID = '{1}' and AllowUsed = 1 ";
            }
            else
            {
                 StorerSql = @" SELECT StorerID FROM Wms_Bas_Storer WHERE CompanyID = '{0}' AND StockID = '{1}'  AND SubareaID in({2}) and AllowUsed = 1 ";
            }
      
            // The single StorerID returned here becomes SowingStorerID of the bill row.
            string StorerID = DataAccess.ExecuteScalar<string>(connString, string.Format(StorerSql, SafeSql(CompanyID), SafeSql(StockID), SubareaID));
            DataSet ReplenishSet = new DataSet();
            DataTable ReplenishData = new DataTable();
            ReplenishSet.Tables.Add(ReplenishData);
            DataColumnCollection columns = ReplenishData.Columns;
            columns.Add("BillNo", typeof(string));
            columns.Add("BillTypeID", typeof(string));
            columns.Add("SowingStorerID", typeof(string));
            // The extent code is used as BillNo and the bill type as BillTypeID of the only row.
            DataRow m_row = ReplenishSet.Tables[0].NewRow();
            m_row["BillNo"] = ExtentCode;
            m_row["BillTypeID"] = BillType;
            m_row["SowingStorerID"] = StorerID;
            ReplenishSet.Tables[0].Rows.Add(m_row);

            // arParameter is passed on too, so arParameter[2] also reaches the procedure as
            // @SubAreaIDList.
            DataSet Replenish = ProjectCalcPickDetail(connString, sysLang, arParameter, ReplenishSet);

            DataTable dt = Replenish.Tables[0];
            return dt;
        }


        #region 货品上架

        /// <summary>
        /// Computes put-away positions for a claimed replenishment bill. It loads the bill's
        /// down-shelved quantities (PickQty) into #MatSizeQty, runs spWms_Project_Calc_PutShelf in
        /// a transaction and returns its first table.
        /// </summary>
        public static Model.TableModel GetReplenishUpDetail(string connString, string sysLang, string[] arParameter)
        {
            Model.TableModel tableModel = new Model.TableModel();
            string CompanyID = arParameter[0];
            string StockID = arParameter[1];
            string SubareaID = arParameter[2];
            string ExtentCode = arParameter[3];
            string BillType = arParameter[4];


            // ExtentCode holds the replenishment bill number; a bill that does not exist stops
            // here.
            string CheckStatusSql = @"Select Top 1 1 From EWS_Bill_ReplenishMaster where CompanyID = '{0}' and StockID = '{1}' and BillNo = '{2}'";
            DataTable dt = DataAccess.ExecDataTableQuery(ConnString, string.Format(CheckStatusSql, SafeSql(CompanyID), SafeSql(StockID), SafeSql(ExtentCode)));
            if (dt.Rows.Count <= 0)
            {
                tableModel.IsAsk = false;
                tableModel.IsOK = false;
                tableModel.Msg = "该单不存在或已被删除！";
                return tableModel;
            }

            // SignStatus 0 means unclaimed; SignClaimBill must run first.
            string CheckPickBillStatus1 = @"Select Top 1 1 From EWS_Bill_ReplenishMaster where CompanyID = '{0}' and StockID = '{1}' and BillNo = '{2}' and SignStatus = 0";
            DataTable dt1 = DataAccess.ExecDataTableQuery(ConnString, string.Format(CheckPickBillStatus1, SafeSql(CompanyID), SafeSql(StockID), SafeSql(ExtentCode)));
            if (dt1.Rows.Count > 0)
            {
                tableModel.IsAsk = false;
                tableModel.IsOK = false;
                tableModel.Msg = "该单处于未认领状态，不能上架！";
                return tableModel;
            }

            // The temp table is created and filled on the transaction's connection right before
            // the procedure is called, so the procedure's session can see it.
            string CheckSql = "CREATE TABLE #MatSizeQty(MaterialID VARCHAR( 100 ), SizeID VARCHAR( 100 ), Qty INT)";

            string SelSql = @"insert into #MatSizeQty(MaterialID,SizeID,Qty) SELECT MaterialID, SizeID, PickQty FROM EWS_Bill_ReplenishDetail where CompanyID = '{0}' and BillNo = '{1}'";


            IDbConnection conn = DataAccess.GetConn(ConnString);
            IDbTransaction trans = DataAccess.OpenTrans(conn);
            try
            {

                DataAccess.TranExecuteNonQuery(trans, CheckSql);

                DataAccess.TranExecuteNonQuery(trans, string.Format(SelSql, SafeSql(CompanyID), SafeSql(ExtentCode)));

                IDbDataParameter[] prams = new IDbDataParameter[4];
                prams[0] = DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 0, CompanyID);
                prams[1] = DataAccess.CreateInParam<string>("@StockID", DbType.String, 0, StockID);
                prams[2] = DataAccess.CreateInParam<string>("@SubAreaIDS", DbType.String, 0, "");
                prams[3] = DataAccess.CreateInParam<string>("@ExtentCode", DbType.String, 0, "");
                // @SubAreaIDS and @ExtentCode are passed empty; the input comes from #MatSizeQty.
                DataSet ds = DBACCESS.DataAccess.TranRunProc("spWms_Project_Calc_PutShelf", prams, trans);

                // A result with no tables is reported as "no data"; the transaction is committed
                // in both cases.
                if (ds.Tables.Count > 0)
                {
                    tableModel.IsOK = true;
                    tableModel.IsAsk = true;
                    tableModel.table = ds.Tables[0];
                }
                else
                {
                    tableModel.IsOK = false;
                    tableModel.IsAsk = false;
                    tableModel.Msg = "无法查询到数据！";
                }
                trans.Commit();
            }
            catch (Exception e)
            {
                trans.Rollback();
                tableModel.IsOK = false;
                tableModel.IsAsk = false;
                tableModel.Msg = e.Message;
                return tableModel;
            }
            finally
            {
                DataAccess.Close(conn);
            }

            return tableModel;
        }
        #endregion

        #region 任务认领
        /// <summary>
        /// Lists replenishment bills in a BillDate range with their total Qty, claim fields and the
        /// claimant's name. Tag is spliced in before string.Format, so it must start with AND and
        /// contain no braces.
        /// </summary>
        public static Model.TableModel GetClaimBill(string CompanyID, string StockID, string BeginTime, string EndTime, string Tag)
        {
            Model.TableModel tableModel = new Model.TableModel();
            string Sql = @"
Select a.CompanyID, a.BillNo, a.StockID, a.SignStatus, a.SignUserID, a.SignPersonnelID, c.PersonnelName, Sum(b.Qty) Qty From EWS_Bill_ReplenishMaster a
INNER JOIN EWS_Bill_ReplenishDetail b on a.CompanyID = b.CompanyID and a.BillNo = b.BillNo
LEFT JOIN Bas_Personnel c on a.CompanyID = c.CompanyID and a.SignPersonnelID = c.PersonnelID
Where a.CompanyID = '{0}' and a.StockID = '{1}' and BillDate >= '{2}' and BillDate <= '{3}' " + Tag + @"
GROUP BY a.CompanyID, a.BillNo, a.StockID, a.SignStatus, a.SignUserID, a.SignPersonnelID, c.PersonnelName
order by a.BillNo";

            // The table is returned with IsOK true even when it has no rows.
            DataTable dt = DBACCESS.DataAccess.ExecDataTableQuery(ConnString, string.Format(Sql, SafeSql(CompanyID), SafeSql(StockID), SafeSql(BeginTime), SafeSql(EndTime)));
            tableModel.table = dt;
            tableModel.IsOK = true;
            tableModel.IsAsk = true;
            return tableModel;
        }

        /// <summary>
        /// Stamps the claim on a replenishment bill: claimant, sign time and SignStatus 1. That is
        /// the state GetReplenishUpDetail requires and ClaimCancelPersonnel reverses.
        /// </summary>
        public static Model.BaseModel SignClaimBill(string CompanyID, string StockID, string BillNo, string UserID, string PersonnelID)
        {
            Model.BaseModel BaseModel = new Model.BaseModel();
            string sql = @"
Update EWS_Bill_ReplenishMaster set SignUserID = '{3}' , SignPersonnelID = '{4}', SignTime = GETDATE(), SignStatus  = 1
where CompanyID = '{0}' and StockID = '{1}' and BillNo= '{2}';
";
            DataAccess.ExecuteNonQuery(ConnString, string.Format(sql, SafeSql(CompanyID), SafeSql(StockID), SafeSql(BillNo), SafeSql(UserID), SafeSql(PersonnelID)));
            BaseModel.IsOK = true;
            BaseModel.IsAsk = true;
            return BaseModel;
        }
        #endregion


        /// <summary>
        /// Down-shelves replenishment goods. list1[0] carries company, stock, personnel, operator
        /// and bill number, and each list0 row carries material, size, quantity and source storer.
        /// Each row is moved from its storer into the PL storer and added to PickQty of the bill
        /// detail, all in one transaction.
        /// </summary>
        public static Model.BaseModel SubmitDowndata(List<string[]> list0, List<string[]> list1)
        {
            Model.BaseModel BaseModel = new Model.BaseModel();
            IDbConnection conn = DataAccess.GetConn(ConnString);
            IDbTransaction trans = DataAccess.OpenTrans(conn);
            try
            {
                // All rows share the transaction, so a failed move or a bad quantity on a later
                // row also undoes the earlier rows. With an empty list0 nothing runs and no flag
                // is set.
                for (int i = 0; i < list0.Count; i++)
                {
                    string CompanyID = list1[0][0].ToString();
                    string StockID = list1[0][1].ToString();
                    string PersonnelID = list1[0][2].ToString();
                    string UpdateID = list1[0][3].ToString();
                    string BillNo = list1[0][4].ToString();

                    // The temp table survives across iterations on the same connection, so it is
                    // created on the first row and emptied on later ones.
                    string sql = @"
if object_id('tempdb..#StorerInvMove') is null 
BEGIN
Create Table #StorerInvMove(MaterialID varchar(20),SizeID varchar(20), Qty int)
END
ELSE
BEGIN
Delete from #StorerInvMove
END
";
                    string sql1 = @"Insert into #StorerInvMove(MaterialID, SizeID, Qty) values('{0}','{1}','{2}')";
                    string isql1 = "";
                    string MaterialID = list0[i][0].ToString();
                    string SizeID = list0[i][1].ToString();
                    string Qty = list0[i][2].ToString();
                    string StorerID = list0[i][3].ToString();
                    isql1 += string.Format(sql1, SafeSql(MaterialID), SafeSql(SizeID), SafeSql(Qty));

                    DataAccess.TranExecuteNonQuery(trans, sql);
                    DataAccess.TranExecuteNonQuery(trans, isql1);

                    #region 调用存储过程-库存
                    #region 获取PL储位储位
                    // The target is the storer whose code is 'PL' in this stock; without it, every
                    // row done so far is rolled back.
                    string GetNewStorerSql = @"
Select Top 1 StorerID 
		From Wms_Bas_Storer
		Where CompanyID = '{0}' and StockID = '{1}' and StorerCode ='PL'";
                    DataTable NewStorerDt = DataAccess.TranExecDataTableQuery(trans, string.Format(GetNewStorerSql, SafeSql(CompanyID), SafeSql(StockID)));
                    string NewStorerID = "";
                    if (NewStorerDt.Rows.Count > 0)
                    {
                        NewStorerID = NewStorerDt.Rows[0][0].ToString();
                    }
                    else
                    {
                        BaseModel.IsOK = false;
                        BaseModel.IsAsk = false;
                        BaseModel.Msg = "PL储位不存在！";
                        trans.Rollback();
                        return BaseModel;
                    }
                    #endregion
                    string[] arrParmsName41 = new string[] { "@MoveLogID" };
                    IDbDataParameter[] parms1 = new IDbDataParameter[] {
                   DataAccess.CreateInOutParam<int>("@MoveLogID",DbType.Int32,0,0),
                   DataAccess.CreateInParam<string>("@CompanyID",DbType.String,0,CompanyID),
                   DataAccess.CreateInParam<string>("@StockID",DbType.String,0,StockID),
                      DataAccess.CreateInParam<string>("@StorerID",DbType.String,0,StorerID),
                      DataAccess.CreateInParam<string>("@NewStorerID",DbType.String,0,NewStorerID),
                      DataAccess.CreateInParam<string>("@MoveType",DbType.String,0,"7"),
                      DataAccess.CreateInParam<string>("@PersonnelID",DbType.String,0,PersonnelID),
                      DataAccess.CreateInParam<string>("@Operator",DbType.String,0,UpdateID),
                      DataAccess.CreateInParam<string>("@WaveBillNo",DbType.String,0,BillNo)};
                    string[] arrOutParm41;
                    // Moves the row's quantity from its source storer (list0[i][3]) to PL with
                    // MoveType "7", passing the bill number as @WaveBillNo.
                    DataSet ds41 = DataAccess.TranRunProc("spWMS_Inv_StorerAdjust2", parms1, trans, arrParmsName41, 0, out arrOutParm41);
                    #endregion
                    if (arrOutParm41[0].Equals("-1"))
                    {
                        BaseModel.IsOK = false;
                        BaseModel.IsAsk = false;
                        BaseModel.Msg = "下架失败！";
                        trans.Rollback();
                        return BaseModel;
                    }

                    string usql = "";
                    #region 修改上架状态
                    // int.Parse throws on a quantity that is not an integer, which reaches the
                    // catch and rolls back. PickQty is what GetUpData and GetReplenishUpDetail
                    // later read as the down-shelved quantity.
                    string updates = @"Update EWS_Bill_ReplenishDetail set PickQty = PickQty + {4} where CompanyID = '{0}' and BillNo = '{1}' and MaterialID = '{2}' and SizeID = '{3}'";
                    usql += string.Format(updates, SafeSql(CompanyID), SafeSql(BillNo), SafeSql(MaterialID), SafeSql(SizeID), int.Parse(Qty));
                    #endregion

                    DataAccess.TranExecuteNonQuery(trans, usql);
                    BaseModel.IsOK = true;
                    BaseModel.IsAsk = true;
                    BaseModel.Msg = "success";
                }
             

                // One commit covers every row, so either all rows are applied or none are.
                trans.Commit();

            }
            catch (Exception e)
            {
                trans.Rollback();
                BaseModel.IsOK = false;
                BaseModel.IsAsk = false;
                BaseModel.Msg = e.Message;
                return BaseModel;
            }
            finally
            {
                DataAccess.Close(conn);
            }
            return BaseModel;
        }

        /// <summary>
        /// Returns, per material and size of a replenishment bill, the down-shelved quantity (as
        /// Qty) and what has been shelved (UpQty). Only details with PickQty above 0 are included.
        /// </summary>
        public static DataTable GetUpData(string CompanyID, string BillNo)
        {
            string Sql = @" 
SELECT A.CompanyID, A.BillNo, B.MaterialID, C.MaterialCode, C.MaterialShortName, B.SizeID, D.SizeName, E.BarCode,
           IsNull(Sum(B.PickQty), 0) as Qty, IsNull(Sum(B.UpQty), 0) as UpQty
  FROM EWS_Bill_ReplenishMaster AS A
	   INNER JOIN EWS_Bill_ReplenishDetail AS B 
	   ON A.CompanyID = B.CompanyID
	   AND A.BillNo = B.BillNo AND IsNull(B.PickQty, 0) > 0
	   INNER JOIN SD_Mat_Material AS C 
	   ON C.MaterialID = B.MaterialID
       INNER JOIN SD_Mat_Size AS D
       ON D.SizeID = B.SizeID
       INNER JOIN SD_mat_MaterialSize AS E
       ON B.MaterialID = E.MaterialID and B.SizeID = E.SizeID
Where A.CompanyID = '{0}' and A.BillNo = '{1}'
  GROUP BY A.CompanyID, A.BillNo,  B.MaterialID, C.MaterialCode, C.MaterialShortName, B.SizeID,D.SizeName, E.BarCode";

            DataTable dt = DBACCESS.DataAccess.ExecDataTableQuery(ConnString, string.Format(Sql, SafeSql(CompanyID), SafeSql(BillNo)));
            return dt;
        }


        /// <summary>
        /// Succeeds only when the sub-area has AllowEPick = 1.
        /// </summary>
        public static Model.BaseModel ChecktorerSubArea(string CompanyID, string SubAreaID)
        {
            Model.BaseModel BaseModel = new Model.BaseModel();

            string CheckStly = @"Select Top 1 1 From Wms_Bas_SubArea where CompanyID = '{0}' and SubAreaID = '{1}' and AllowEPick = 1";
            DataTable dt = DataAccess.ExecDataTableQuery(ConnString, string.Format(CheckStly, SafeSql(CompanyID), SafeSql(SubAreaID)));
            if (dt.Rows.Count > 0)
            {
                BaseModel.IsOK = true;
                BaseModel.IsAsk = true;
            }
            else
            {
                BaseModel.IsOK = false;
                BaseModel.IsAsk = false;
                BaseModel.Msg = "该储位未启用参与电商仓储拣货计算！";
            } 
            return BaseModel;
        }

        /// <summary>
        /// Up-shelves replenishment goods in one move. list1[0] carries company, stock, target,
        /// personnel, operator and bill number. Every list0 row goes into one #StorerInvMove, the
        /// stock is moved once from the PL storer to the target, and then each row's UpQty is
        /// increased.
        /// </summary>
        public static Model.BaseModel SubmitUpdata(List<string[]> list0, List<string[]> list1)
        {
            Model.BaseModel BaseModel = new Model.BaseModel();
            IDbConnection conn = DataAccess.GetConn(ConnString);
            IDbTransaction trans = DataAccess.OpenTrans(conn);
            try
            {
                // list1[0][2] is what is passed to the procedure as @NewStorerID.
                string CompanyID = list1[0][0].ToString();
                string StockID = list1[0][1].ToString();
                string SubareaID = list1[0][2].ToString();
                string PersonnelID = list1[0][3].ToString();
                string UpdateID = list1[0][4].ToString();
                string BillNo = list1[0][5].ToString();

                   string sql = @"Create Table #StorerInvMove(MaterialID varchar(20),SizeID varchar(20), Qty int)";

                    string sql1 = @"Insert into #StorerInvMove(MaterialID, SizeID, Qty) values('{0}','{1}','{2}')";
                    string isql1 = "";

                    // The INSERTs are concatenated with no separator, which T-SQL accepts. Two
                    // rows, (M1,S1,2) and (M1,S2,3), give one batch of two INSERT statements.
                    for (int i = 0; i < list0.Count; i++)
                    {
                    string MaterialID = list0[i][0].ToString();
                    string SizeID = list0[i][1].ToString();
                    string Qty = list0[i][2].ToString();
                    isql1 += string.Format(sql1, SafeSql(MaterialID), SafeSql(SizeID), SafeSql(Qty));
                    }


                    // Create and insert run on the transaction before the procedure call, so the
                    // table exists on the connection the procedure uses.
                    DataAccess.TranExecuteNonQuery(trans, sql);
                    DataAccess.TranExecuteNonQuery(trans, isql1);

                    #region 调用存储过程-库存
                    #region 获取PL储位
                    string GetNewStorerSql = @"
Select Top 1 StorerID 
		From Wms_Bas_Storer
		Where CompanyID = '{0}' and StockID = '{1}' and StorerCode ='PL'";
                    DataTable NewStorerDt = DataAccess.TranExecDataTableQuery(trans, string.Format(GetNewStorerSql, SafeSql(CompanyID), SafeSql(StockID)));
                    string NewStorerID = "";
                    if (NewStorerDt.Rows.Count > 0)
                    {
                        NewStorerID = NewStorerDt.Rows[0][0].ToString();
                    }
                    else
                    {
                        BaseModel.IsOK = false;
                        BaseModel.IsAsk = false;
                        BaseModel.Msg = "PL储位不存在！";
                        trans.Rollback();
                        return BaseModel;
                    }
                    #endregion
                    string[] arrParmsName41 = new string[] { "@MoveLogID" };
                    IDbDataParameter[] parms1 = new IDbDataParameter[] {
                   DataAccess.CreateInOutParam<int>("@MoveLogID",DbType.Int32,0,0),
                   DataAccess.CreateInParam<string>("@CompanyID",DbType.String,0,CompanyID),
                   DataAccess.CreateInParam<string>("@StockID",DbType.String,0,StockID),
                      DataAccess.CreateInParam<string>("@StorerID",DbType.String,0,NewStorerID),
                      DataAccess.CreateInParam<string>("@NewStorerID",DbType.String,0,SubareaID),
                      DataAccess.CreateInParam<string>("@MoveType",DbType.String,0,"7"),
                      DataAccess.CreateInParam<string>("@PersonnelID",DbType.String,0,PersonnelID),
                      DataAccess.CreateInParam<string>("@Operator",DbType.String,0,UpdateID),
                      DataAccess.CreateInParam<string>("@WaveBillNo",DbType.String,0,BillNo)};
                    string[] arrOutParm41;
                    // One call moves all rows: from PL to the target with MoveType "7"; a "-1"
                    // output rolls everything back.
                    DataSet ds41 = DataAccess.TranRunProc("spWMS_Inv_StorerAdjust2", parms1, trans, arrParmsName41, 0, out arrOutParm41);
                    #endregion
                    if (arrOutParm41[0].Equals("-1"))
                    {
                        BaseModel.IsOK = false;
                        BaseModel.IsAsk = false;
                        BaseModel.Msg = "上架失败！";
                        trans.Rollback();
                        return BaseModel;
                    }

                    string usql = "";
                    // UpQty rises by each row's quantity in a single batch; a non-integer quantity
                    // throws in int.Parse and rolls back, including the move.
                    for (int i = 0; i < list0.Count; i++)
                    {
                        #region 修改上架状态
                        string updates = @"Update EWS_Bill_ReplenishDetail set UpQty = UpQty + {4} where CompanyID = '{0}' and BillNo = '{1}' and MaterialID = '{2}' and SizeID = '{3}'";
                        string MaterialID = list0[i][0].ToString();
                        string SizeID = list0[i][1].ToString();
                        string Qty = list0[i][2].ToString();
                    usql += string.Format(updates, SafeSql(CompanyID), SafeSql(BillNo), SafeSql(MaterialID), SafeSql(SizeID), int.Parse(Qty));
                        #endregion
                    }
                    DataAccess.TranExecuteNonQuery(trans, usql);
                    BaseModel.IsOK = true;
                    BaseModel.IsAsk = true;
                    BaseModel.Msg = "success";

                trans.Commit();

            }
            catch (Exception e)
            {
                trans.Rollback();
                BaseModel.IsOK = false;
                BaseModel.IsAsk = false;
                BaseModel.Msg = e.Message;
                return BaseModel;
            }
            finally
            {
                DataAccess.Close(conn);
            }
            return BaseModel;
        }

        /// <summary>
        /// Releases a claimed replenishment bill. It is refused when unclaimed or when the caller
        /// is not the claimant. A release resets SignStatus to 0, clears the claim fields and
        /// stamps ModifyDTM.
        /// </summary>
        public static Model.BaseModel ClaimCancelPersonnel(string CompanyID, string StockID, string BillNo, string UserID, string PersonnelID)
        {
            Model.BaseModel model = new Model.BaseModel();

            string CheckStatusSql = @"Select Top 1 1 From EWS_Bill_ReplenishMaster where CompanyID = '{0}' and StockID = '{1}' and BillNo = '{2}' and SignStatus = 0";
            DataTable dt = DataAccess.ExecDataTableQuery(ConnString, string.Format(CheckStatusSql, SafeSql(CompanyID), SafeSql(StockID), SafeSql(BillNo)));
            if (dt.Rows.Count > 0)
            {
                model.IsAsk = false;
                model.IsOK = false;
                model.Msg = "该单处于未认领状态，不能撤销！";
            }
            else
            {

                string Sql = @"Select Top 1 1 From EWS_Bill_ReplenishMaster where CompanyID = '{0}' and StockID = '{1}' and BillNo = '{2}' and SignUserID = '{3}' and SignPersonnelID = '{4}'";
                DataTable dt1 = DataAccess.ExecDataTableQuery(ConnString, string.Format(Sql, SafeSql(CompanyID), SafeSql(StockID), SafeSql(BillNo), SafeSql(UserID), SafeSql(PersonnelID)));
                if (dt1.Rows.Count > 0)
                {

                    string sql = @"
Update EWS_Bill_ReplenishMaster set SignStatus = 0, SignUserID = '', SignPersonnelID = '', ModifyDTM = GetDate() where CompanyID = '{0}' and StockID = '{1}' and BillNo = '{2}'";
                    DataAccess.ExecuteNonQuery(ConnString, string.Format(sql, SafeSql(CompanyID), SafeSql(StockID), SafeSql(BillNo)));

                    model.IsAsk = true;
                    model.IsOK = true;
                }
                else
                {
                    model.IsAsk = false;
                    model.IsOK = false;
                    model.Msg = "该单已被别人认领，不能撤销！";
                }

            }

            return model;
        }
        #endregion


        #region 电商复核

        /// <summary>
        /// Gets the outbound check lines for one OrderOutNo after several checks. The order must
        /// not be cancelled, no detail may be cancelled, every size must be picked, and it must not
        /// already be checked. The reply's table is the second result of GetOutCheckData.
        /// </summary>
        public static Model.TableModel CheckOutBill(string CompanyID, string StockID, string OrderOutNo)
        {
            Model.TableModel TableModel = new Model.TableModel();


            // The check counts as failed when isNull returns false for this result, which is the
            // cancelled-order case.
            string sql1 = string.Format(@"SELECT TOP 1 1 FROM dbo.EWS_Out_PickBillDetail a
                                              INNER JOIN  dbo.EWS_Out_OrderMaster b ON b.OutBillID = a.OutBillID  AND b.CompanyID = a.CompanyID
                                              WHERE a.OrderOutNo = '{0}' AND a.CompanyID = '{1}' AND b.IsCancel = 1"
                                               , SafeSql(OrderOutNo), SafeSql(CompanyID));
            DataTable dt1 = DataAccess.ExecDataTableQuery(ConnString, sql1);

            if (!isNull(dt1))
            {
                TableModel.Msg = "当前出库单的订单已取消";
                TableModel.IsOK = false;
                return TableModel;
            }

            // Two result sets in one call: the first finds a cancelled detail (OutStatus -1), and
            // the second finds a size row still at PickStatus 0 or 1. Each table is null- and
            // count-checked before use.
            string sql = string.Format(@"SELECT TOP 1 1 
                                              FROM EWS_Out_PickBillDetail WHERE OrderOutNo = '{0}' AND  CompanyID = '{1}' AND OutStatus = -1;
                                         SELECT TOP 1 1 
                                              FROM EWS_Out_PickBillSize WHERE OrderOutNo = '{0}' AND  CompanyID = '{1}' AND PickStatus in (0,1)"
                                              , SafeSql(OrderOutNo), SafeSql(CompanyID));
            DataSet ds1 = DataAccess.ExecDataSetQuery(ConnString, sql);
            if (ds1 != null)
            {
                if (ds1.Tables.Count > 0)
                {
                    if (ds1.Tables[0] != null && ds1.Tables[0].Rows.Count > 0)
                    {
                        TableModel.Msg = "当前出库单的订单已取消";
                        TableModel.IsOK = false;
                        return TableModel;
                    }
                }

                if (ds1.Tables.Count > 1)
                {
                    if (ds1.Tables[1] != null && ds1.Tables[1].Rows.Count > 0)
                    {
                        TableModel.Msg = "当前出库单未拣货完成";
                        TableModel.IsOK = false;
                        return TableModel;
                    }
                }
            }

            DataSet ds = new DataSet();

            // GetOutCheckData returns an empty DataSet when there are no rows and a one-table
            // DataSet holding the message on error.
            DataSet ds2 = GetOutCheckData(CompanyID, StockID, OrderOutNo);//调取复核数据

            DataTable dt = new DataTable();
            DataTable dt21 = new DataTable();

            // Exactly two tables are required, so both the empty set and the error set from
            // GetOutCheckData end in "no check data".
            if (ds2 != null && ds2.Tables.Count == 2)
            {
                if (ds2.Tables[0] != null && ds2.Tables[0].Rows.Count > 0)
                {
                    dt = ds2.Tables[0];
                    // Only the first row's OutStatus is read; "2" means the check is already done.
                    if (dt.Rows[0]["OutStatus"].ToString() == "2")
                    {
                        TableModel.Msg = "状态：已复核完成";
                        TableModel.IsOK = false;
                        return TableModel;
                    }
                }
                else
                {
                    TableModel.Msg = "当前出库单没有复核数据";
                    TableModel.IsOK = false;
                    return TableModel;
                }
                // Copy gives a table not owned by ds2, so it can be attached elsewhere by the
                // caller.
                dt21 = ds2.Tables[1].Copy();
                TableModel.table = dt21;
            }
            else
            {
                TableModel.Msg = "当前出库单没有复核数据";
                TableModel.IsOK = false;
                return TableModel;
            }

            return TableModel;
        }

        /// <summary>
        /// 获取复核数据
        /// </summary>
        public static DataSet GetOutCheckData(string CompanyID, string StockID, string OrderOutNo)
        {
            // Calls spEWS_GetPrintData with @Type 3 and only company, stock and OrderOutNo set;
            // every other filter is passed as an empty string.
            DataSet ds = new DataSet();
            try
            {
                IDbDataParameter[] prams = new IDbDataParameter[]{
                                                LgcBase.GetDBParamString("@CompanyID", 50, CompanyID),
                                                LgcBase.GetDBParamString("@StockID", 50, StockID),
                                                LgcBase.GetDBParamInt("@Type", 3),
                                                LgcBase.GetDBParamString("@WaveBillNo", 50, ""),
                                                LgcBase.GetDBParamString("@PickBillNo", 50, ""),
                                                LgcBase.GetDBParamString("@OrderBillNo", 50, ""),
                                                LgcBase.GetDBParamString("@LogisticsCode", 50, ""),
                                                LgcBase.GetDBParamString("@OrderOutNo", 50, OrderOutNo),
                                                LgcBase.GetDBParamString("@PickBillType", 50, ""),
                                                LgcBase.GetDBParamString("@PickBillStatus", 50, ""),
                                                LgcBase.GetDBParamString("@DteStr", 50, ""),
                                                LgcBase.GetDBParamString("@DteEnd", 50, ""),
                                                LgcBase.GetDBParamString("@IsAll", 50, "")

                };
                ds = DataAccess.RunProc(LgcBase.ConnString, prams, "spEWS_GetPrintData");
                // A first table with rows returns the whole result; otherwise an empty DataSet
                // with no tables is returned.
                if (ds.Tables[0].Rows.Count > 0)
                    return ds;
                else
                    return new DataSet();
            }
            catch (Exception ex)
            {
                // On error, ds is either the empty starting set or a result with no tables, so the
                // caller gets a single one-column table whose only cell is the exception message.
                ds.Clear();
                DataTable dt = new DataTable();
                ds.Tables.Add(dt);
                dt.Columns.Clear();
                dt.Columns.Add();
                dt.Rows.Add(new object[] { ex.Message });
                return ds;
            }
        }
        
        /// <summary>
        /// Runs spEWS_OutBillCheck for one OrderOutNo inside a transaction and commits only when
        /// the procedure's result counts as empty.
        /// </summary>
        public static Model.BaseModel Exec_OutBillCheck(string CompanyID, string StockID,string PersonnelID,  string OrderOutNo, string UserID)
        {
            Model.BaseModel BaseModel = new Model.BaseModel();
            DataSet ds = new DataSet();
            IDbConnection conn = DataAccess.GetConn(ConnString);
            IDbTransaction trans = DataAccess.OpenTrans(conn);
            try
            {
                IDbDataParameter[] prams = new IDbDataParameter[]{
                                                LgcBase.GetDBParamString("@CompanyID", 50, CompanyID),
                                                LgcBase.GetDBParamString("@StockID", 50, StockID),
                                                  LgcBase.GetDBParamString("@PersonnelID", 50, PersonnelID),
                                                LgcBase.GetDBParamString("@OrderOutNo", 50, OrderOutNo),
                                                LgcBase.GetDBParamString("@UserID", 50, UserID)
                };

                ds = DataAccess.TranRunProc("spEWS_OutBillCheck",prams,trans);
                // When isNull returns false for the returned DataSet, the check is rolled back as
                // a failure.
                if (!isNull(ds))
                {
                    trans.Rollback();
                    BaseModel.IsOK = false;
                    BaseModel.Msg = "复核失败";
                    return BaseModel;
                }

                trans.Commit();
            }
            catch (Exception)
            {
                // The exception message is dropped; the caller only sees the fixed failure text.
                trans.Rollback();
                BaseModel.IsOK = false;
                BaseModel.Msg = "复核失败";
                return BaseModel;
            }
            finally
            {
                DataAccess.Close(conn);
            }
            return BaseModel;
        }
        #endregion
    }
}
