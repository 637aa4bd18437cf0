/*
 * Handles transfer requests. It lists request headers with optional filters and loads the material
 * lines and per-size lines with their remaining quantities. It also turns a request into a
 * transfer bill inside one database transaction. CreateOutInBill4LJ validates the incoming rows
 * and builds two SQL batches. For Inv_MovReq sources it checks the out stock first, then stages
 * the rows in a temp table and calls spQUAVABEX_CreateMoveBill4LJ. When emptyUID is "0" it also
 * audits both sides of the new bill and sets the request to status 6 before commit. Every failure
 * path in that method returns a BaseModel with IsOK false.
 */
using FenbeRel.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Globalization;
using DBACCESS;

namespace FenbeRel
{
    class LgcMoveReq : LgcBase
    {
        /// <summary>
        /// 
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="BillDateBegin"></param>
        /// <param name="BillDateEnd"></param>
        /// <param name="BillNo"></param>
        /// <param name="BillStatus"></param>
        /// <param name="InStockID"></param>
        /// <param name="OutStockID"></param>
        /// <param name="BusinessStatus">业务状态 0=普通 1=箱转零 2=零转箱 3=零转零</param>
        /// <param name="CreateType">生成单据的类型（1=调整单 2=调拨单）</param>
        /// <returns></returns>
        public static TableModel GetMoveReqBill(string CompanyID,string BillDateBegin,string BillDateEnd,
            string BillNo,string BillStatus,string InStockID,string OutStockID,string BusinessStatus,string CreateType)
        {
            TableModel result = new TableModel();
            // A null CompanyID, BillDateEnd or BillDateBegin ends the call with a TableModel whose
            // table is not set; empty strings go on to the query.
            if (CompanyID == null)
            {
                CompanyID = "";
                return result;
            }
            if (BillDateEnd == null)
            {
                BillDateEnd = "";
                return result;
            }
            if (BillDateBegin == null)
            {
                BillDateBegin = "";
                return result;
            }

            // The out stock must not be storer-managed (IsStorer <> '1'). The join to
            // QUAVABEX_BillSign adds the signing operator and that user's name, which are null
            // when no sign row exists for the bill.
            string sqlQuery = @"
SELECT a.BillNo, g.StockName AS InStockName, d.StockName AS OutStockName, k.CNStateName AS BillStatusName, d.StockCode OutStockCode, a.BillDate,
       e.username AS OperatorName, f.UserName AS Checker, a.CheckDate, a.Qty,a.BusinessStatus, n.CNStateName AS BusinessStatusName, m.MoveModeName,
       p.Operator as OccupyOperatorID , ps.UserName As OccupyUserName
FROM   SD_Inv_MoveReqMaster a
       INNER JOIN Bas_Stock d
         ON d.CompanyID = a.CompanyID
         AND d.StockID = a.OutStockID
         AND d.IsStorer <> '1' --出库仓库不能启用储位管理
       INNER JOIN Bas_Stock g
         ON g.CompanyID = a.CompanyID
         AND g.StockID = a.InStockID
       LEFT JOIN Sys_User e ON a.Operator = e.UserID
       LEFT JOIN Sys_User f ON a.Checker = f.UserID
       LEFT JOIN SD_Bas_MoveMode m ON a.MoveModeID = m.MoveModeID
       LEFT JOIN Sys_State n ON a.BusinessStatus = n.StateType and n.StateFixFlag = 'BusState_Move'
       LEFT JOIN Sys_State k ON a.BillStatus = k.StateType and k.StateFixFlag = 'BillState'
       LEFT JOIN QUAVABEX_BillSign p ON a.CompanyID = p.CompanyID  and  a.BillNo = p.BillNo and a.BillTypeID = p.BillTypeID
       LEFT JOIN Sys_User ps ON p.Operator = ps.UserID
WHERE  a.CompanyID = @CompanyID
AND    a.BillDate >= @BillDateBegin
AND    a.BillDate <= @BillDateEnd
AND IsNull(a.BusinessStatus, 0) = @BusinessStatus
";
            // CreateType "1" requires the in and out stocks to share an AreaID and allows any
            // status; any other value requires BillStatus '4' instead.
            if (CreateType=="1")
            {
                sqlQuery += " AND g.AreaID = d.AreaID "; 
            }
            else
            {
                sqlQuery += " AND a.BillStatus = '4' "; 
            }
            if (BillStatus == null)
            {
                BillStatus = "";
            }
            // Filters are appended only for non-blank values; the matching parameters are bound in
            // every case, even when no condition refers to them.
            if (!LgcBase.isNull(InStockID))
            {
                sqlQuery += " AND (a.InStockID = @InStockID) ";
            }
            if (!LgcBase.isNull(OutStockID))
            {
                sqlQuery += " AND (a.OutStockID = @OutStockID) ";
            }
            // Unlike LgcMoveOut.GetBillList, this is a prefix match, because "%" is appended only
            // at the end: "MR01" matches numbers that start with MR01.
            if (!LgcBase.isNull(BillNo))
            {
                sqlQuery += " AND ( a.BillNo LIKE @BillNo OR a.ManualBillNo LIKE @BillNo ) ";
            }
            IDbDataParameter[] param = new IDbDataParameter[]{
                LgcBase.GetDBParamString("@CompanyID", 0, CompanyID),
                LgcBase.GetDBParamString("@BillDateBegin", 0, BillDateBegin),
                LgcBase.GetDBParamString("@BillDateEnd", 0, BillDateEnd),
                LgcBase.GetDBParamString("@BillNo", 0, BillNo+"%"),
                LgcBase.GetDBParamString("@OutStockID", 0, OutStockID),
                LgcBase.GetDBParamString("@InStockID", 0, InStockID),
                LgcBase.GetDBParamString("@BusinessStatus", 0, BusinessStatus)
            };
            DataTable dt = LgcBase.ExecuteQuery(sqlQuery, param);
            result.table = dt;
            return result;
        }

        /// <summary>
        /// 调拨申请单明细
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="BillNo"></param>
        /// <returns></returns>
        public static TableModel GetMoveReqBillDetail(string CompanyID, string BillNo)
        {
            TableModel result = new TableModel();
            if (LgcBase.isNull(CompanyID))
            {
                result.IsOK = false;
                result.Msg = "param CompanyID is null";
                return result;
            }
            if (LgcBase.isNull(BillNo))
            {
                result.IsOK = false;
                result.Msg = "param BillNo is null";
                return result;
            }
            string sqlDtMat = @"
SELECT BillNo,MaterialID,MaterialCode,MaterialShortName,Qty,Sequence, 0 as ScanQty
    FROM SD_Inv_MoveReqDetail
    WHERE  1 = 1
    AND    CompanyID = @CompanyID
    AND    BillNo = @BillNo";
            IDbDataParameter[] param1 = new IDbDataParameter[]{
                LgcBase.GetDBParamString("@CompanyID", 0, CompanyID),
                LgcBase.GetDBParamString("@BillNo", 0, BillNo)
            };
            DataTable dt_mat = LgcBase.ExecuteQuery(sqlDtMat, param1);
            if (LgcBase.isNull(dt_mat))
            {
                result.IsOK = false;
                result.Msg = "没有查询到单据明细!";
                return result;
            }
            dt_mat.TableName = "dtMat";
            // DiffQty is Qty minus OutQty, clipped at zero. Qty 10 with OutQty 7 gives 3, and
            // OutQty 12 gives 0. If either value is null the subtraction is null, both WHEN tests
            // fail, and ELSE gives 0. ReqQty is 0 for sizes of a listed material that are not on
            // the request.
            string sqlDtSize = @"
SELECT  a.MaterialID, a.Sequence, a.SizeID,a.BarCode,0 AS Qty,CASE WHEN c.Qty - c.OutQty >0 THEN c.Qty - c.OutQty 
WHEN c.Qty - c.OutQty <= 0 THEN 0 ELSE 0 END AS DiffQty, ISNULL(c.Qty, 0) AS ReqQty,e.MaterialCode,
e.MaterialShortName,d.SizeCode,d.SizeName FROM  
(SELECT DISTINCT b.Sequence, a.MaterialID, a.SizeID, a.BarCode
        FROM   SD_Mat_MaterialSize a INNER JOIN SD_Inv_MoveReqSize b ON b.MaterialID = a.MaterialID
        WHERE  b.CompanyID = @CompanyID
        AND    b.BillNo = @BillNo) a                     
LEFT JOIN SD_Inv_MoveReqSize c
    ON a.Sequence = c.Sequence
         AND a.MaterialID = c.MaterialID
         AND a.SizeID = c.SizeID
         AND c.CompanyID = @CompanyID
         AND c.BillNo = @BillNo
LEFT JOIN SD_Mat_Material e ON a.MaterialID = e.MaterialID
LEFT JOIN SD_Mat_Size d ON a.SizeID = d.SizeID
";
            IDbDataParameter[] param2 = new IDbDataParameter[]{
                LgcBase.GetDBParamString("@CompanyID", 0, CompanyID),
                LgcBase.GetDBParamString("@BillNo", 0, BillNo)
            };
            DataTable dt_size = LgcBase.ExecuteQuery(sqlDtSize, param2);

            result.ds = new DataSet();
            result.ds.Tables.Add(dt_mat.Copy());
            result.ds.Tables.Add(dt_size.Copy());
            return result;
        }

        /// <summary>
        /// master holds CompanyID, SourceBillNo, SourceBillTypeID, InOperator, IsAudit and emptyUID
        /// in that order. Each row of table holds MaterialID, SizeID and Qty.
        /// </summary>
        public static Model.BaseModel CreateOutInBill4LJ(string[] master, List<string[]> table)
        {
            Model.BaseModel baseResult = new Model.BaseModel();
            // Starts as a failure with a generic message, so any path that does not set the result
            // reports failure.
            baseResult.IsOK = false;
            baseResult.Msg = "未知错误001";
            string CompanyID = master[0];
            string SourceBillNo = master[1];
            string SourceBillTypeID = master[2];
            string InOperator = master[3];
            string IsAudit = master[4];
            string emptyUID = master[5];
            // A # temp table lives only for its connection's session. It is created on the
            // transaction below so it stays visible to the procedure call that follows on the same
            // connection.
            string sqlTemp = " CREATE TABLE #Wms_MaterialBoxDetail(MaterialID VARCHAR(50), SizeID VARCHAR(50), ShipQty INT); ";
            string sqlInsert = " INSERT INTO #Wms_MaterialBoxDetail (MaterialID,SizeID,ShipQty) VALUES ( '{0}', '{1}', {2} ); ";
            StringBuilder sqlSB = new StringBuilder();
            StringBuilder sqlInvTableSB = new StringBuilder();
            int line = 0;
            // serialNumber tags the inventory-check rows built in this call.
            string serialNumber = Util.timeFormat4Unique();
            for (int i = 0; i < table.Count; i++)
            {
                line++;
                string[] row = table[i];
                string MaterialID = row[0];
                string SizeID = row[1];
                string Qty = row[2];
                int qtyValue;
                // Qty must parse as an integer after trimming, or the call stops before any
                // database work. "3 " passes, "3.0" and "" fail, and a signed value such as "-2"
                // passes because NumberStyles.Integer allows a leading sign.
                if (Qty == null || !int.TryParse(Qty.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out qtyValue))
                {
                    baseResult.IsOK = false;
                    baseResult.Msg = "数量格式错误: " + Qty;
                    return baseResult;
                }
                sqlSB.AppendFormat(CultureInfo.InvariantCulture, sqlInsert, LgcBase.SF(MaterialID), LgcBase.SF(SizeID), qtyValue);

                sqlInvTableSB.AppendFormat(CultureInfo.InvariantCulture, SQLStr.CheckInvSizeGrid_Insert, LgcBase.SF(CompanyID), line, LgcBase.SF(serialNumber),
                    LgcBase.SF(serialNumber), LgcBase.SF(MaterialID), LgcBase.SF(SizeID), qtyValue);
            }

            // The connection and transaction are opened before the try; the finally block closes
            // the connection on every path.
            IDbConnection conn = DataAccess.GetConn(LgcBase.ConnString);
            IDbTransaction tran = DataAccess.OpenTrans(conn);
            int r = 0;
            try
            {
                // Only for Inv_MovReq sources: the request's OutStockID is read and
                // CheckMoveOutInv runs with the inventory batch. A failed result is returned as it
                // is.
                if ("Inv_MovReq" == SourceBillTypeID)
                {
                    string sql = @"Select OutStockID From SD_Inv_MoveReqMaster where CompanyID = '{0}' and BillNo = '{1}' ";
                    string outStockID = LgcBase.ExecuteScalar<string>(string.Format(sql, LgcBase.SF(CompanyID), LgcBase.SF(SourceBillNo)));
                    baseResult = LgcComm.CheckMoveOutInv(CompanyID, outStockID, SourceBillNo, serialNumber, sqlInvTableSB.ToString());
                    if (!baseResult.IsOK)
                    {
                        return baseResult;
                    }
                }

                // Creating the temp table and inserting the rows must happen before the procedure
                // call, inside the same transaction.
                r = DataAccess.TranExecuteNonQuery(tran, sqlTemp);
                r += DataAccess.TranExecuteNonQuery(tran, sqlSB.ToString());
                IDbDataParameter[] param = new IDbDataParameter[]{
                    LgcBase.GetDBParamString("@CompanyID", 50, CompanyID),
                    LgcBase.GetDBParamString("@SourceBillNo", 50, SourceBillNo),
                    LgcBase.GetDBParamString("@SourceBillTypeID", 50, SourceBillTypeID),
                    LgcBase.GetDBParamString("@InOperator", 50, InOperator),
                };
                DataSet ds = DataAccess.TranRunProc("spQUAVABEX_CreateMoveBill4LJ", param, tran); // 生成调拨单
                // No DataSet back from the procedure rolls back everything and reports failure.
                if (LgcBase.isNull(ds))
                {
                    tran.Rollback();
                    baseResult.IsOK = false;
                    baseResult.Msg = "产生出库失败,返回空";
                    return baseResult;
                }
                else
                {
                    // A NewBillNo column in the first table signals that the bill was created.
                    // Otherwise the first cell of the result is taken as the error message and the
                    // transaction is rolled back.
                    if (ds.Tables[0].Columns.Contains("NewBillNo"))
                    {
                        // With emptyUID "0" the new bill is audited out and then in on the same
                        // transaction, and a result other than "1" from either step rolls back the
                        // whole call, created bill included. Other values commit the bill without
                        // auditing it.
                        if ("0" == emptyUID)
                        {
                            string newBillNo = ds.Tables[0].Rows[0]["NewBillNo"].ToString();
                            string newBillTypeID = ds.Tables[0].Rows[0]["NewBillTypeID"].ToString();
                            string auditMsg = LgcComm.AuditBillAuto(tran, LgcBase.SysLang, CompanyID, newBillNo, "Inv_MovOut", InOperator);
                            if ("1" == auditMsg)
                            {
                                auditMsg = LgcComm.AuditBillAuto(tran, LgcBase.SysLang, CompanyID, newBillNo, "Inv_MovIn", InOperator);
                            }
                            if ("1" != auditMsg)
                            {
                                tran.Rollback();
                                baseResult.IsOK = false;
                                baseResult.Msg = auditMsg;
                                return baseResult;
                            }
                            // The request is set to status 6 inside the transaction, so it commits
                            // or rolls back with the audits.
                            string sqlUpdateReq = @" Update a set a.BillStatus = 6 From SD_Inv_MoveReqMaster a Where CompanyID = '{0}' ANd BillNo = '{1}' ";
                            DataAccess.TranExecuteNonQuery(tran, string.Format(sqlUpdateReq, LgcBase.SF(CompanyID), LgcBase.SF(SourceBillNo)));
                        }
                        tran.Commit();
                        baseResult.IsOK = true;
                        // On success Msg holds the first cell of the procedure's first result
                        // table.
                        baseResult.Msg = Util.GetCol0Row0(ds);
                        return baseResult;
                    }
                    else
                    {
                        tran.Rollback();
                        baseResult.IsOK = false;
                        baseResult.Msg = Util.GetCol0Row0(ds);
                        return baseResult;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception rolls back the transaction and returns its message with IsOK
                // false.
                tran.Rollback();
                baseResult.IsOK = false;
                baseResult.Msg = ex.Message;
                return baseResult;
            }
            finally
            {
                DataAccess.Close(conn);
            }
        }
    }
}
