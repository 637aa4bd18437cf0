/*
 * Records the outbound handover of packed boxes and then triggers the outbound bill confirmation.
 * A box is first looked up and checked by GetBoxDetial4BoxOutTran. It is then submitted box by
 * box, per source bill or per wave, and every submit path writes through SaveOutTranBox.
 * SaveOutTranBox files each box under one master row per wave and source bill, creating missing
 * masters with TaskStatus '0'. The per-bill and per-wave paths then call WMS_BuildInvOutBill, and
 * only when that succeeds does FinishOutTran set the matching masters to '1'. IsBoxOutTran is the
 * duplicate guard, and OutBoxConfrim_Result_FinishFailed discards a wave's unconfirmed rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DBACCESS;
using BrivoVio.Model;

namespace BrivoVio
{
    /// <summary>
    /// 出库交接: 出货装箱确认(逐箱交接)、按来源单/按波次出库交接、拣流箱装箱交接
    /// </summary>
    /// <remarks>
    /// The handover is kept in Wms_MaterialOutTranMaster (one row per wave and source bill;
    /// TaskStatus '0' while boxes are handed over, '1' once the outbound bill is confirmed) and
    /// Wms_MaterialOutTranDetail (one row per handed-over box). A header array holds, by position:
    /// 0 company, 1 stock, 2 personnel, 3 operator, 4 wave, 5 source bill, 6 source bill type. A
    /// detail array holds 0 BoxID, 1 BoxCode.
    /// </remarks>
    public class Lgc_WMS_OutTran : LgcBase
    {
        #region 出货装箱确认
        /// <summary>
        /// 获取出货装箱确认箱详情(CompanyID, StockID, BoxCode)
        /// </summary>
        public static TableModel GetBoxDetial4BoxOutTran(string[] arr)
        {
            TableModel result = new TableModel();
            // arr carries CompanyID, StockID and BoxCode by position; a call that fails the
            // three-entry check gets a failed model and does no query.
            if (!CheckArrStrLength(arr, 3))
            {
                result.IsOK = false;
                result.Msg = ErrorInfo.StrParamIsNullOrLack;
                return result;
            }
            // Only packed outbound boxes (BoxType '3') with a quantity are handed over.
            string sql = @"
SELECT a.BoxID, a.BoxCode, b.WaveBillNo, b.SourceBillNo, b.SourceBillTypeID, c.MaterialCode, d.SizeName, b.BarCode, b.Qty
FROM   Wms_MaterialBoxMaster a
       INNER JOIN Wms_MaterialBoxDetail b ON a.CompanyID = b.CompanyID AND a.BoxID = b.BoxID
       LEFT JOIN SD_Mat_Material c ON b.MaterialID = c.MaterialID
       LEFT JOIN SD_Mat_Size d ON b.SizeID = d.SizeID
WHERE  a.CompanyID = @CompanyID AND a.StockID = @StockID AND a.BoxCode = @BoxCode AND b.BoxType = '3' AND b.Qty > 0";
            // One row comes back per outbound detail line of the box, so a box packed with three
            // sizes yields three rows that share BoxID and BoxCode.
            DataTable dt = ExecutQuery(sql, new IDbDataParameter[] {
                GetDBParamString("@CompanyID", 0, arr[0]),
                GetDBParamString("@StockID", 0, arr[1]),
                GetDBParamString("@BoxCode", 0, arr[2]) });
            if (isNull(dt))
            {
                result.IsOK = false;
                result.Msg = "箱号[" + arr[2] + "]没有出货装箱数据!";
                return result;
            }
            // Only the first row is used for the duplicate check and for MsgList. When the box's
            // lines belong to several source bills, MsgList still reports the first row's wave and
            // bill.
            DataRow row = dt.Rows[0];
            // The check is company-wide: a BoxID in any handover detail, under any wave or bill,
            // blocks the box.
            if (IsBoxOutTran(arr[0], row["BoxID"].ToString()))
            {
                result.IsOK = false;
                result.Msg = "箱号[" + arr[2] + "]已出库交接!";
                return result;
            }
            result.table = dt;
            // Callers read MsgList by position: 0 BoxID, 1 WaveBillNo, 2 SourceBillNo, 3
            // SourceBillTypeID.
            result.MsgList.AddRange(new[] { row["BoxID"].ToString(), row["WaveBillNo"].ToString(), row["SourceBillNo"].ToString(), row["SourceBillTypeID"].ToString() });
            return result;
        }

        /// <summary>
        /// 出货装箱确认成功提交(逐箱交接)
        /// </summary>
        public static BaseModel OutTran_Submit4BoxOutTran(string[] header, List<string[]> detail)
        {
            // Only header entries 0 to 3 (company, stock, personnel, operator) are needed here.
            // SaveOutTranBox takes the wave and bill from each box's own data, not from the
            // header.
            if (!CheckArrStrLength(header, 4) || detail == null || detail.Count == 0)
            {
                return ErrorMsg(ErrorInfo.StrRequirementParamIsNull);
            }
            // Every box is checked before anything is written, so one already handed-over box
            // rejects the whole submit and leaves the database unchanged.
            foreach (string[] box in detail)
            {
                if (IsBoxOutTran(header[0], box[0]))
                {
                    return ErrorMsg("箱号[" + box[1] + "]已出库交接!");
                }
            }
            // SaveOutTranBox returns an empty string on success and the error text otherwise.
            string error = SaveOutTranBox(header, detail);
            return isNull(error) ? new BaseModel() : ErrorMsg(error);
        }

        /// <summary>
        /// 获取出货装箱分配结果(CompanyID, WaveBillNo): 交接的箱按来源单
        /// </summary>
        public static DataTable OutBoxConfrim_Result_Get(string[] arr)
        {
            // Unlike the other entry points, bad input throws here instead of returning a failed
            // model.
            if (!CheckArrStrLength(arr, 2))
            {
                throw new Exception(ErrorInfo.StrParamIsNullOrLack);
            }
            // One row per handed-over box, carrying its master's TaskStatus. Rows are grouped by
            // source bill, then ordered by box code within each bill.
            string sql = @"
SELECT a.WaveBillNo, a.SourceBillNo, a.SourceBillTypeID, a.TaskStatus, b.BoxID, b.BoxCode
FROM   Wms_MaterialOutTranMaster a
       INNER JOIN Wms_MaterialOutTranDetail b ON a.CompanyID = b.CompanyID AND a.LogID = b.LogID
WHERE  a.CompanyID = @CompanyID AND a.WaveBillNo = @WaveBillNo
ORDER BY a.SourceBillNo, b.BoxCode";
            return ExecutQuery(sql, new IDbDataParameter[] {
                GetDBParamString("@CompanyID", 0, arr[0]),
                GetDBParamString("@WaveBillNo", 0, arr[1]) });
        }

        /// <summary>
        /// 出货装箱确认找召失败-直接清空(CompanyID, WaveBillNo): 清除未出库确认的交接
        /// </summary>
        public static BaseModel OutBoxConfrim_Result_FinishFailed(string[] arr)
        {
            if (!CheckArrStrLength(arr, 2))
            {
                return ErrorMsg(ErrorInfo.StrParamIsNullOrLack);
            }
            // Handovers already confirmed (TaskStatus '1') stay.
            string sql = @"
DELETE FROM Wms_MaterialOutTranDetail
WHERE  CompanyID = @CompanyID
AND    LogID IN (SELECT LogID FROM Wms_MaterialOutTranMaster WHERE CompanyID = @CompanyID AND WaveBillNo = @WaveBillNo AND TaskStatus = '0');
DELETE FROM Wms_MaterialOutTranMaster WHERE CompanyID = @CompanyID AND WaveBillNo = @WaveBillNo AND TaskStatus = '0'";
            // Both deletes run as one batch, details first. The details are chosen through the
            // masters' LogIDs, so deleting the masters first would leave the subquery empty and
            // the details behind.
            DataAccess.ExecuteNonQuery(ConnString, sql, new IDbDataParameter[] {
                GetDBParamString("@CompanyID", 0, arr[0]),
                GetDBParamString("@WaveBillNo", 0, arr[1]) });
            // Success is reported even when no '0' rows existed to delete.
            return new BaseModel();
        }
        #endregion

        #region 出库交接
        /// <summary>
        /// 出库交接(按来源单): 记录交接箱, 出库确认, 交接完成
        /// </summary>
        public static BaseModel SaveBill_OutTran(string[] header, List<string[]> detail)
        {
            // All seven header positions are required because the source bill and its type feed
            // both the check and the confirmation.
            if (!CheckArrStrLength(header, 7) || detail == null || detail.Count == 0)
            {
                return ErrorMsg(ErrorInfo.StrRequirementParamIsNull);
            }
            if (!WMS_ScanParam.CheckMaterialOutTranSourceBillNo(header[0], header[4], header[5], header[6]))
            {
                return ErrorMsg(FrmWMS_GetRes.GetInfo("WMS_MaterialOutTran6"));
            }
            // The handover rows are committed before the bill is confirmed. If BuildInvOutBill3
            // then fails, they stay at TaskStatus '0', and IsBoxOutTran counts those boxes as
            // handed over. A repeat call here adds no duplicate details because of the NOT EXISTS
            // insert.
            string error = SaveOutTranBox(header, detail);
            if (!isNull(error))
            {
                return ErrorMsg(error);
            }
            // With columnCount 7, table 0 of the DataSet carries the full header: company through
            // source bill type.
            BaseModel result = WMS_BuildInvOutBill.BuildInvOutBill3(header[0], header[4], header[5], header[6], GetOutTranParam(header, 7, detail));
            if (result.IsOK)
            {
                // The filter text is a constant from this call site. FinishOutTran always binds
                // @SourceBillNo and @SourceBillTypeID, so the appended condition finds its values.
                FinishOutTran(header[0], header[4], " AND SourceBillNo = @SourceBillNo AND SourceBillTypeID = @SourceBillTypeID", header[5], header[6]);
            }
            return result;
        }

        /// <summary>
        /// 出库交接(按波次): 波次的全部来源单一起出库确认
        /// </summary>
        public static BaseModel SaveBill_OutTranByWave(string[] header, List<string[]> detail)
        {
            // Only positions 0 to 4 are needed; the wave's source bills come from the boxes
            // themselves.
            if (!CheckArrStrLength(header, 5) || detail == null || detail.Count == 0)
            {
                return ErrorMsg(ErrorInfo.StrRequirementParamIsNull);
            }
            string error = SaveOutTranBox(header, detail);
            if (!isNull(error))
            {
                return ErrorMsg(error);
            }
            // With columnCount 5, table 0 stops at WaveBillNo; the SourceBillNo and
            // SourceBillTypeID columns are not added.
            BaseModel result = WMS_BuildInvOutBill.BuildInvOutBill3ByWave(header[0], header[4], GetOutTranParam(header, 5, detail));
            if (result.IsOK)
            {
                // With an empty filter, every master of the wave becomes '1', including masters of
                // bills that have no box in this call.
                FinishOutTran(header[0], header[4], "", "", "");
            }
            return result;
        }

        /// <summary>
        /// 拣流箱装箱交接: 每箱须可转仓(Lgc_WMS_URRFID.CheckBoxIsTransfer), 再逐箱交接
        /// </summary>
        public static BaseModel WMS_SubmitBoxIsTransfer(List<string[]> list0, List<string[]> list1)
        {
            // Only list0[0] is used, as the four-entry header. An empty list1 passes this check
            // but is rejected by OutTran_Submit4BoxOutTran.
            if (list0 == null || list0.Count == 0 || !CheckArrStrLength(list0[0], 4) || list1 == null)
            {
                return ErrorMsg(ErrorInfo.StrRequirementParamIsNull);
            }
            foreach (string[] box in list1)
            {
                // The check is by BoxCode (position 1) within the header's company and stock. The
                // first failing box's TableModel is returned unchanged.
                TableModel check = Lgc_WMS_URRFID.CheckBoxIsTransfer(list0[0][0], list0[0][1], box[1]);
                if (!check.IsOK)
                {
                    return check;
                }
            }
            return OutTran_Submit4BoxOutTran(list0[0], list1);
        }
        #endregion

        #region 交接记录
        /// <summary>
        /// 箱是否已交接
        /// </summary>
        private static bool IsBoxOutTran(string CompanyID, string BoxID)
        {
            // Only the literal '1' from a found row counts as handed over; any other result,
            // including no row, reads as false.
            return ExecuteQueryString("SELECT TOP 1 '1' FROM Wms_MaterialOutTranDetail WHERE CompanyID = @CompanyID AND BoxID = @BoxID",
                new IDbDataParameter[] { GetDBParamString("@CompanyID", 0, CompanyID), GetDBParamString("@BoxID", 0, BoxID) }) == "1";
        }

        /// <summary>
        /// 记录交接箱: 箱的每个波次来源单一行交接头(没有则新增), 每箱一行明细; 返回错误信息, 成功为空
        /// </summary>
        private static string SaveOutTranBox(string[] header, List<string[]> detail)
        {
            string CompanyID = header[0];
            // DISTINCT keeps one row per wave, bill and type. A box with lines for two source
            // bills gets a detail row under each of the two masters.
            string sqlBill = "SELECT DISTINCT WaveBillNo, SourceBillNo, SourceBillTypeID FROM Wms_MaterialBoxDetail WHERE CompanyID = @CompanyID AND BoxID = @BoxID AND BoxType = '3'";
            string sqlLogID = "SELECT LogID FROM Wms_MaterialOutTranMaster WHERE CompanyID = @CompanyID AND WaveBillNo = @WaveBillNo AND SourceBillNo = @SourceBillNo AND SourceBillTypeID = @SourceBillTypeID";
            string sqlMaster = @"
INSERT INTO Wms_MaterialOutTranMaster(CompanyID, LogID, StockID, WaveBillNo, SourceBillNo, SourceBillTypeID, PersonnelID, Operator, TaskStatus, ModifyDTM)
VALUES (@CompanyID, @LogID, @StockID, @WaveBillNo, @SourceBillNo, @SourceBillTypeID, @PersonnelID, @Operator, '0', GETDATE())";
            // The NOT EXISTS guard makes a second insert of the same box under the same LogID a
            // no-op instead of a duplicate row.
            string sqlDetail = @"
INSERT INTO Wms_MaterialOutTranDetail(CompanyID, LogID, BoxID, BoxCode, ModifyDTM)
SELECT @CompanyID, @LogID, @BoxID, @BoxCode, GETDATE()
WHERE  NOT EXISTS (SELECT 1 FROM Wms_MaterialOutTranDetail WHERE CompanyID = @CompanyID AND LogID = @LogID AND BoxID = @BoxID)";
            // The reads and the new numbers come first, each on its own connection; the
            // transaction then only writes. A head is looked up once per call.
            Dictionary<string, string> logIDs = new Dictionary<string, string>();
            // Masters still to be inserted: the new LogID paired with the bill row that supplies
            // its wave, bill and type.
            List<KeyValuePair<string, DataRow>> heads = new List<KeyValuePair<string, DataRow>>();
            // Each entry is LogID, BoxID, BoxCode, in that order, as read by the insert loop
            // below.
            List<string[]> boxes = new List<string[]>();
            try
            {
                foreach (string[] box in detail)
                {
                    DataTable bills = ExecutQuery(sqlBill, new IDbDataParameter[] { GetDBParamString("@CompanyID", 0, CompanyID), GetDBParamString("@BoxID", 0, box[0]) });
                    // A box with no outbound lines stops the whole call before any write.
                    if (isNull(bills))
                    {
                        return "箱号[" + box[1] + "]没有出货装箱数据!";
                    }
                    foreach (DataRow bill in bills.Rows)
                    {
                        // The key joins wave, bill and type with '|'; for example wave W1, bill S1
                        // and type 2 give "W1|S1|2".
                        string key = bill["WaveBillNo"] + "|" + bill["SourceBillNo"] + "|" + bill["SourceBillTypeID"];
                        string logID;
                        // The cache matters because a master numbered here is not in the table
                        // until the transaction commits. Without the cache, a second box of the
                        // same bill would miss on lookup and get a second master.
                        if (!logIDs.TryGetValue(key, out logID))
                        {
                            logID = ExecuteQueryString(sqlLogID, BillParams(CompanyID, bill));
                            if (isNull(logID))
                            {
                                // The LogID is the company code followed by the new number padded
                                // to 10 digits. Company "01" with number 57 gives "010000000057".
                                logID = CompanyID + GetMaxNum(CompanyID, "WMS_OutTranLog", 1).ToString().PadLeft(10, '0');
                                heads.Add(new KeyValuePair<string, DataRow>(logID, bill));
                            }
                            logIDs.Add(key, logID);
                        }
                        boxes.Add(new string[] { logID, box[0], box[1] });
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed read is logged and its message returned; nothing has been written yet.
                logger.Error(ex.ToString());
                return ex.Message;
            }

            IDbConnection conn = DataAccess.GetConn(ConnString);
            IDbTransaction tran = DataAccess.OpenTrans(conn);
            try
            {
                // Masters go in before details, so each detail's LogID already has its master
                // within the transaction.
                foreach (KeyValuePair<string, DataRow> head in heads)
                {
                    DataAccess.TranExecuteNonQuery(tran, sqlMaster, BillParams(CompanyID, head.Value).Concat(new[] {
                        GetDBParamString("@LogID", 0, head.Key),
                        GetDBParamString("@StockID", 0, header[1]),
                        GetDBParamString("@PersonnelID", 0, header[2]),
                        GetDBParamString("@Operator", 0, header[3]) }).ToArray());
                }
                foreach (string[] box in boxes)
                {
                    DataAccess.TranExecuteNonQuery(tran, sqlDetail, new IDbDataParameter[] {
                        GetDBParamString("@CompanyID", 0, CompanyID),
                        GetDBParamString("@LogID", 0, box[0]),
                        GetDBParamString("@BoxID", 0, box[1]),
                        GetDBParamString("@BoxCode", 0, box[2]) });
                }
                tran.Commit();
                return "";
            }
            catch (Exception ex)
            {
                // Any failed insert rolls back every master and detail of this call, so a submit
                // is recorded whole or not at all.
                tran.Rollback();
                logger.Error(ex.ToString());
                return ex.Message;
            }
            finally
            {
                DataAccess.Close(conn);
            }
        }

        /// <summary>
        /// 波次来源单参数(每条命令一组)
        /// </summary>
        private static IDbDataParameter[] BillParams(string CompanyID, DataRow bill)
        {
            // A fresh parameter set is built for each command, because a SqlClient parameter
            // already in one command's collection cannot be added to another.
            return new IDbDataParameter[] {
                GetDBParamString("@CompanyID", 0, CompanyID),
                GetDBParamString("@WaveBillNo", 0, bill["WaveBillNo"].ToString()),
                GetDBParamString("@SourceBillNo", 0, bill["SourceBillNo"].ToString()),
                GetDBParamString("@SourceBillTypeID", 0, bill["SourceBillTypeID"].ToString()) };
        }

        /// <summary>
        /// 出库确认参数: 表0 交接头(header 前 columnCount 项), 表1 交接箱(BoxID, BoxCode)
        /// </summary>
        private static DataSet GetOutTranParam(string[] header, int columnCount, List<string[]> detail)
        {
            DataTable master = new DataTable();
            // Column names follow the header positions. Take(7) keeps all seven; Take(5) ends at
            // WaveBillNo.
            foreach (string column in new[] { "CompanyID", "StockID", "PersonnelID", "Operator", "WaveBillNo", "SourceBillNo", "SourceBillTypeID" }.Take(columnCount))
            {
                master.Columns.Add(column);
            }
            DataTable box = new DataTable();
            box.Columns.Add("BoxID");
            box.Columns.Add("BoxCode");
            // The header becomes the single row of table 0, and the boxes fill table 1 as BoxID
            // and BoxCode.
            Convert2TableOnlyValue(master, new List<string[]> { header });
            Convert2TableOnlyValue(box, detail);
            DataSet ds = new DataSet();
            ds.Tables.Add(master);
            ds.Tables.Add(box);
            return ds;
        }

        /// <summary>
        /// 交接完成(TaskStatus '1'), 按波次或加来源单条件
        /// </summary>
        private static void FinishOutTran(string CompanyID, string WaveBillNo, string sourceFilter, string SourceBillNo, string SourceBillTypeID)
        {
            // sourceFilter is appended to the SQL text as is. Both callers pass only constant
            // text, and the values always travel as parameters.
            DataAccess.ExecuteNonQuery(ConnString,
                "UPDATE Wms_MaterialOutTranMaster SET TaskStatus = '1', ModifyDTM = GETDATE() WHERE CompanyID = @CompanyID AND WaveBillNo = @WaveBillNo" + sourceFilter,
                new IDbDataParameter[] {
                    GetDBParamString("@CompanyID", 0, CompanyID),
                    GetDBParamString("@WaveBillNo", 0, WaveBillNo),
                    GetDBParamString("@SourceBillNo", 0, SourceBillNo),
                    GetDBParamString("@SourceBillTypeID", 0, SourceBillTypeID) });
        }
        #endregion
    }
}
