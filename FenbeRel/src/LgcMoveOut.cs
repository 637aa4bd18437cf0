/*
 * Serves transfer-out bills: listing headers, loading material and size lines, and auditing both
 * sides of a bill. GetBillList unpacks a positional filter array and first tries the bill-number
 * input as a box code, replacing it with that box's out bill when one is found. GetBillDetail
 * returns two tables in a new DataSet. MovOutInAuditBill audits the out side, sets its source
 * request to status 6, and then audits the in side unless that side is already at status 4.
 * Queries go through the LgcBase helpers and DataAccess against LgcBase.ConnString.
 */
using System;
using System.Data;
using DBACCESS;

namespace FenbeRel
{
    class LgcMoveOut : LgcBase
    {
        /// <summary>
        /// 调拨出库单信息查询接口
        /// </summary>
        /// <param name="arr"></param>
        /// <returns></returns>
        public static Model.TableModel GetBillList(string[] arr)
        {
            Model.TableModel result = new Model.TableModel();
            // arr must hold at least nine entries in this order; a shorter array throws
            // IndexOutOfRangeException.
            string CompanyID = arr[0];
            string BillDateBegin = arr[1];
            string BillDateEnd = arr[2];
            string BillNo = arr[3];
            string BillStatus = arr[4];
            string InStockID = arr[5];
            string OutStockID = arr[6];
            string BusinessStatus = arr[7];
            string CreateType = arr[8];
            // Nulls become empty strings before they are bound as parameters. BusinessStatus and
            // CreateType are left as given, since they are only compared to literals or bound
            // directly.
            if (CompanyID == null) CompanyID = "";
            if (BillDateEnd == null) BillDateEnd = "";
            if (BillDateBegin == null) BillDateBegin = "";
            if (BillNo == null) BillNo = "";
            if (BillStatus == null) BillStatus = "";
            if (InStockID == null) InStockID = "";
            if (OutStockID == null) OutStockID = "";

            // A non-blank BillNo is first looked up as a BoxCode. The OutBillNo of that box's most
            // recently modified row replaces it; when no row is found, BillNo is kept as a search
            // pattern.
            if (!LgcBase.isNull(BillNo))
            {
                string sql = "SELECT TOP 1 OutBillNo FROM Wms_OutBoxMaster WHERE BoxCode = '{0}' ORDER BY ModifyDTM DESC";
                string r = LgcBase.ExecuteScalar<string>(string.Format(sql, LgcBase.SF(BillNo.Trim())));
                if (!LgcBase.isNull(r))
                {
                    BillNo = r;
                }
            }

            // Optional filters use isnull(@x, '') = '' OR ..., so an empty InStockID or OutStockID
            // turns that filter off. The in stock must not be storer-managed (IsStorer <> '1'),
            // and the INNER JOINs drop bills whose stocks are missing.
            string sqlQuery = @"
SELECT a.BillNo, g.StockName InStock, d.StockName, d.StockCode OutStockCode, a.OutStockID, a.OutBillStatus, a.InBillStatus, k.CNStateName AS BillStatusName,
       e.username OperatorName, a.OutDate, f.UserName Checker, a.OutCheckDate, a.OutQty, j.PersonnelName AS PersonnelName,IsNull(a.BusinessStatus, 0) BusinessStatus,
       n.CNStateName AS BusinessStatusName, m.MoveModeName
FROM   SD_Inv_MoveMaster a
       INNER JOIN Bas_Stock d
         ON d.CompanyID = a.CompanyID
         AND d.StockID = a.OutStockID
       INNER JOIN Bas_Stock g
         ON g.CompanyID = a.CompanyID
         AND g.StockID = a.InStockID
         AND g.IsStorer <> '1' --入库仓库不能启用储位管理
       LEFT JOIN Sys_User e ON a.OutOperator = e.UserID
       LEFT JOIN Sys_User f ON a.OutChecker = f.UserID
       LEFT JOIN vwBas_Personnel AS j ON a.PersonnelID = j.PersonnelID
       LEFT JOIN SD_Bas_MoveMode m ON a.MoveModeID = m.MoveModeID
       LEFT JOIN Sys_State n ON a.BusinessStatus = n.StateType and n.StateFixFlag = 'BusState_Move'
       LEFT JOIN Sys_State k ON a.OutBillStatus = k.StateType and k.StateFixFlag = 'BillState'
WHERE  a.CompanyID = @CompanyID
AND    a.OutDate >= @BillDateBegin
AND    a.OutDate <= @BillDateEnd
AND    (isnull(@BillNo, '') = ''
OR      a.BillNo LIKE @BillNo
OR      a.ManualBillNo LIKE @BillNo)
AND    (isnull(@InStockID, '') = ''
OR      a.InStockID = @InStockID)
AND    (isnull(@OutStockID, '') = ''
OR      a.OutStockID = @OutStockID)
AND IsNull(a.BusinessStatus, 0) = @BusinessStatus
";
            // BusinessStatus "0" adds no status rule; any other value also requires OutBillStatus
            // = '4'.
            if ("0" == BusinessStatus)
            {
            }
            else
            {
                sqlQuery += " AND    a.OutBillStatus = '4' ";
            }
            // CreateType "1" keeps only bills whose in and out stocks share an AreaID.
            if ("1" == CreateType)
            {
                sqlQuery += " AND g.AreaID = d.AreaID ";
            }
            // BillNo is wrapped as %BillNo%, so it is never empty in SQL: "123" matches any number
            // containing 123, and an empty input becomes '%%', which matches every non-null BillNo
            // or ManualBillNo.
            IDbDataParameter[] param = new IDbDataParameter[]{
                LgcBase.GetDBParamString("@CompanyID", 0, CompanyID),
                LgcBase.GetDBParamString("@BillDateBegin", 0, BillDateBegin),
                LgcBase.GetDBParamString("@BillDateEnd", 0, BillDateEnd),
                LgcBase.GetDBParamString("@BillNo", 0, "%"+BillNo+"%"),
                LgcBase.GetDBParamString("@OutStockID", 0, OutStockID),
                LgcBase.GetDBParamString("@InStockID", 0, InStockID),
                LgcBase.GetDBParamString("@BusinessStatus", 0, BusinessStatus)
            };
            // Only table is set; IsOK and Msg keep the TableModel's initial values.
            DataTable dt = LgcBase.ExecuteQuery(sqlQuery, param);
            result.table = dt;
            return result;
        }

        /// <summary>
        /// Returns IsOK false with a message when CompanyID or BillNo is blank or no material lines
        /// are found. Otherwise ds holds copies of the material table (named dtMat) and the size
        /// table.
        /// </summary>
        public static Model.TableModel GetBillDetail(string CompanyID, string BillNo)
        {
            Model.TableModel result = new Model.TableModel();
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
SELECT MaterialID,MaterialCode,MaterialShortName,OutQty,Sequence
    FROM SD_Inv_Movedetail
WHERE  1 = 1
AND    CompanyID = @CompanyID
AND    BillNo = @BillNo
";
            IDbDataParameter[] param1 = new IDbDataParameter[]{
                LgcBase.GetDBParamString("@CompanyID", 0, CompanyID),
                LgcBase.GetDBParamString("@BillNo", 0, BillNo)
            };
            DataTable dt_mat = LgcBase.ExecuteQuery(sqlDtMat, param1);
            // LgcBase.isNull decides whether the table counts as empty; only then does the call
            // stop before the size query.
            if (LgcBase.isNull(dt_mat))
            {
                result.IsOK = false;
                result.Msg = "没有查询到单据明细!";
                return result;
            }
            dt_mat.TableName = "dtMat";
            // The inner query takes every size of each material on the bill from
            // SD_Mat_MaterialSize, one set per line Sequence. The LEFT JOIN to SD_Inv_MoveSize
            // then fills in ReqQty, so sizes not on the bill still appear with ReqQty 0. For
            // example, if a line has sizes S, M and L and only M was moved, this gives three rows,
            // two of them with ReqQty 0. Qty always starts at 0.
            string sqlDtSize = @"
SELECT a.MaterialID, a.Sequence, a.SizeID, a.BarCode, 0 AS Qty, isnull(c.OutQty, 0) AS ReqQty, e.MaterialCode,
       e.MaterialShortName, d.SizeCode, d.SizeName
FROM   (SELECT DISTINCT b.Sequence, a.MaterialID, a.SizeID, a.BarCode
        FROM   SD_Mat_MaterialSize a INNER JOIN SD_Inv_MoveSize b ON b.MaterialID = a.MaterialID
        WHERE  b.CompanyID = @CompanyID
        AND    b.BillNo = @BillNo) a
       LEFT JOIN SD_Inv_MoveSize c
         ON a.Sequence = c.Sequence
         AND a.MaterialID = c.MaterialID
         AND a.SizeID = c.SizeID
         AND c.CompanyID = @CompanyID
         AND c.BillNo = @BillNo
       LEFT JOIN SD_Mat_Size AS d ON a.SizeID = d.SizeID
       LEFT JOIN SD_Mat_Material e ON a.MaterialID = e.MaterialID
";
            IDbDataParameter[] param2 = new IDbDataParameter[]{
                LgcBase.GetDBParamString("@CompanyID", 0, CompanyID),
                LgcBase.GetDBParamString("@BillNo", 0, BillNo)
            };
            DataTable dt_size = LgcBase.ExecuteQuery(sqlDtSize, param2);


            // Copies are added because a DataTable that already belongs to another DataSet cannot
            // be added to a second one.
            result.ds = new DataSet();
            result.ds.Tables.Add(dt_mat.Copy());
            result.ds.Tables.Add(dt_size.Copy());
            return result;
        }

        /// <summary>
        /// 调拨出库单审核接口函数
        /// </summary>
        /// <param name="CompanyID">公司ID</param>
        /// <param name="BillNo">调拨出库单号</param>
        /// <param name="BillTypeID">调出出库BillTypeID</param>
        /// <returns></returns>
        public static Model.BaseModel MovOutInAuditBill(string CompanyID, string BillNo, string BillTypeID, string Checker)
        {
            // Msg carries either the audit result or an error text. The steps below are separate
            // calls with no shared transaction, so a later failure does not undo an earlier audit
            // or update.
            Model.BaseModel result = new Model.BaseModel();

            // Checks status first. If the out side is already at status 4, the call fails with a
            // message instead of auditing again; ExecuteScalar returns "1" when the row exists.
            string sql = @"SELECT TOP 1 1 
FROM   SD_Inv_MoveMaster
WHERE  CompanyID = '{0}'
AND    BillNo = '{1}'
AND  OutBillStatus = 4";
            string r = LgcBase.ExecuteScalar<string>(string.Format(sql, LgcBase.SF(CompanyID), LgcBase.SF(BillNo)));
            if ("1" == r)
            {
                result.Msg = "调拨单已经生效,请重新查询!";
                result.IsOK = false;
                return result;
            }

            // AuditBillAuto returns "1" on success; any other string is treated as the error and
            // passed back in Msg.
            string resultAudit = LgcComm.AuditBillAuto(CompanyID, BillNo, "Inv_MovOut", Checker);
            if ("1" == resultAudit)
            {
                // After the out audit, SourceBillNo names the request the transfer came from, and
                // that request's BillStatus is set to 6.
                string sqlH = @"SELECT SourceBillNo
FROM   SD_Inv_MoveMaster
WHERE  CompanyID = '{0}'
AND    BillNo = '{1}'
AND  OutBillStatus = 4";
                string sourceBillNo = LgcBase.ExecuteScalar<string>(string.Format(sqlH, LgcBase.SF(CompanyID), LgcBase.SF(BillNo)));
                string sqlUpdateReq = @" Update a set a.BillStatus = 6 From SD_Inv_MoveReqMaster a Where CompanyID = '{0}' ANd BillNo = '{1}' ";
                DataAccess.ExecuteNonQuery(LgcBase.ConnString, string.Format(sqlUpdateReq, LgcBase.SF(CompanyID), LgcBase.SF(sourceBillNo)));
                string sql2 = @"SELECT TOP 1 1 
FROM   SD_Inv_MoveMaster
WHERE  CompanyID = '{0}'
AND    BillNo = '{1}'
AND  InBillStatus = 4";
                // The in side is audited only when InBillStatus is not already 4; if it is, r2 is
                // "1" and the call reports success.
                string r2 = LgcBase.ExecuteScalar<string>(string.Format(sql2, LgcBase.SF(CompanyID), LgcBase.SF(BillNo)));
                if ("1" != r2)
                {
                    r2 = LgcComm.AuditBillAuto(CompanyID, BillNo, "Inv_MovIn", Checker);
                }
                // On success Msg is "1" and IsOK is not set here, so it keeps the BaseModel's
                // initial value.
                if ("1" == r2)
                {
                    result.Msg = r2;
                    return result;
                }
                else
                {
                    result.Msg = r2;
                    result.IsOK = false;
                    return result;
                }
            }
            else
            {
                result.Msg = resultAudit;
                result.IsOK = false;
                return result;
            }
        }
    }
}
