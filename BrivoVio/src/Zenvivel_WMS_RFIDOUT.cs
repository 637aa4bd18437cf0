/*
 * Handles box packing and final review for a picking wave, using Wms_* tables and stored
 * procedures. SaveCheckBoxInfo first validates the wave, box code, sowing position and barcodes on
 * one connection. It then opens a second connection with a transaction and calls FinishSowing
 * (when sowing is needed) and then FinishOutCheck, rolling back when either returns a failed
 * BaseModel. Both helpers build batches of INSERT statements as text, hand them to a stored
 * procedure and read a @RetVal output for the outcome. OutCheckComfirm is a separate call: it
 * checks that everything picked at a sowing position has been sown and reviewed, then marks the
 * wave's sowing and review tasks finished.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlTypes;
using Utility;
using DBACCESS;
using BrivoVio.Model;

namespace BrivoVio
{
    /// <summary>
    /// PDA接口
    /// </summary>
    public class Zenvivel_WMS_RFIDOUT : LgcBase
    {
        /// <summary>
        /// 保存播种明细
        /// </summary>
        public static BaseModel SaveCheckBoxInfo(URCheckBoxDetail boxDetail)
        {
            // On the success path ret is replaced by the object FinishOutCheck returns; every
            // failure path sets IsOK false with a Msg, or returns ErrorMsg.
            BaseModel ret = new BaseModel();

            #region 参数处理

            // Trim is called before the required-field check, so these four fields must be
            // non-null on entry; the check below works on the trimmed values.
            string CompanyID = boxDetail.CompanyID.Trim();//公司ID
            string WaveBillNo = boxDetail.WaveBillNo.Trim();//波次
            string SowingNo = boxDetail.SowingNo.Trim();//播种位编码
            string BoxCode = boxDetail.BoxCode.Trim();//箱号

            #region 初始化
            string StockID = "";
            string ProjectType = "";
            string PickType = "";
            string SowingType = "";
            string CheckType = "";

            string ManagerUserID = "";
            string SowingStorerID = "";
            string PersonnelID = "";

            // Box size and weight are neither trimmed nor checked here; they pass straight through
            // to FinishOutCheck, which writes them onto every material row of the box.
            string BoxSize = boxDetail.BoxSize;
            string BoxWeight = boxDetail.BoxWeight;
            #endregion
            if (isNull(CompanyID) || isNull(BoxCode) || isNull(WaveBillNo) || isNull(SowingNo))
            {
                ret.IsOK = false;
                ret.Msg = "必填参数不能为空004";
                return ret;
            }
            #endregion

            #region 初始化
            // StockID from the wave header scopes every later storer and box query. ProjectType
            // and PickType decide whether sowing runs, and SowingType picks the review procedure
            // in FinishOutCheck.
            string sqlInfo = "Select StockID,ProjectType,PickType,SowingType,CheckType From Wms_PickTaskMaster where CompanyID ={0} and BillNo ={1}";
            DataTable dtInfo = ExecutQuery(string.Format(sqlInfo, SPF(CompanyID), SPF(WaveBillNo)));
            if (isNull(dtInfo))
            {
                ret.IsOK = false;
                ret.Msg = "公司[" + CompanyID + "]中不存在波次[" + WaveBillNo + "]";
                return ret;
            }
            // Only the first row is read; the query is keyed by company and bill number.
            DataRow rowInfo = dtInfo.Rows[0];
            StockID = rowInfo["StockID"].ToString();
            ProjectType = rowInfo["ProjectType"].ToString();
            PickType = rowInfo["PickType"].ToString();
            SowingType = rowInfo["SowingType"].ToString();
            CheckType = rowInfo["CheckType"].ToString();

            // Only project types "1" and "2" go further; FinishSowing branches on "1" versus
            // anything else, so this check keeps other codes out of its else branch.
            if ("1" != ProjectType && "2" != ProjectType)
            {
                ret.IsOK = false;
                ret.Msg = "波次[" + WaveBillNo + "]的任务类型错误:" + ProjectType;
                return ret;
            }
            #endregion

            #region 创建播种明细表
            // #BarcodeQty is a SQL Server local temp table and belongs to the session that created
            // it. The same create and insert text is therefore run twice: once on the validation
            // connection and again inside the save transaction.
            string sql_CreateTemp = @" Create Table #BarcodeQty(Barcode varchar(99),Qty int) ";
            string sql_InsertTemp = @" Insert Into #BarcodeQty(Barcode,Qty) values ({0}, {1}) ";
            // sb_Insert collects one INSERT statement per scanned detail line. It is built once
            // during validation and replayed later in the transaction.
            StringBuilder sb_Insert = new StringBuilder();
            DataTable dtMatInfo = null;

            string PersonnelID_Out = "";//复核人员ID
            #endregion

            #region 数据校验
            // Validation uses its own connection. The finally block closes it whether validation
            // passes, returns early or throws, and the save phase opens a fresh one.
            IDbConnection conn = DataAccess.GetConn(ConnString);
            try
            {
                #region 检查装箱数据重传问题

                // A box that already has detail rows for this wave in this warehouse means the
                // upload was already saved. The placeholders {2} and {3} appear out of order in
                // the text; the argument list supplies the wave as {2} and the box code as {3}.
                String sql_check = @"
SELECT a.BoxCode
FROM   Wms_MaterialBoxMaster a
       INNER JOIN Wms_MaterialBoxDetail b ON a.CompanyID = b.CompanyID AND a.BoxID = b.BoxID
WHERE  a.CompanyID = {0} AND a.StockID = {1} AND a.BoxCode = {3} AND b.WaveBillNo = {2}
";
                String ExistsBoxCode = ExecuteQueryString(conn, string.Format(sql_check, SPF(CompanyID), SPF(StockID), SPF(WaveBillNo), SPF(BoxCode)));
                if (!isNull(ExistsBoxCode))
                {
                    ret.IsOK = false;
                    // This duplicate case is the only failure in this method that sets IsAsk, so a
                    // caller can tell a repeated upload apart from other errors.
                    ret.IsAsk = true;
                    ret.Msg = "波次[" + WaveBillNo + "]已经存在复核的箱号[" + BoxCode + "]";
                    return ret;
                }

                #endregion

                #region 
                // ManagerUserID is the warehouse's configured interface user. It becomes the
                // operator passed to both stored procedures, so a warehouse without one cannot
                // save boxes.
                string sqlUser = " Select ManagerUserID From Wms_UseStock where CompanyID = {0} and  StockID = {1} ";
                ManagerUserID = ExecuteQueryString(conn, string.Format(sqlUser, SPF(CompanyID), SPF(StockID)));
                if (isNull(ManagerUserID))
                {
                    ret.IsOK = false;
                    ret.Msg = "接口用户没有设置!";
                    return ret;
                }
                #endregion

                //检查播种位
                #region 检查播种位
                string sqlStorer = " Select StorerID From Wms_Bas_Storer where CompanyID ={0} and StockID ={1} and StorerCode ={2} ";
                // SowingNo is a storer code; it is turned into the StorerID that the pick and out
                // detail tables store.
                SowingStorerID = ExecuteQueryString(conn, string.Format(sqlStorer, SPF(CompanyID), SPF(StockID), SPF(SowingNo)));
                if (isNull(SowingStorerID))
                {
                    ret.IsOK = false;
                    ret.Msg = "仓库[" + CompanyID + "][" + StockID + "]中不存在播种位[" + SowingNo + "]!";
                    return ret;
                }
                // The position belongs to the wave if either the pick detail or the out detail
                // table has a row for it; UNION ALL returns a row from whichever matches.
                string sqlWaveDet = @"
Select top 1 SowingStorerID From Wms_PickTaskPickDetail where CompanyID ={0} and BillNo={1} and SowingStorerID ={2} 
union all
Select top 1 SowingStorerID From Wms_PickTaskOutDetail where CompanyID ={0} and BillNo={1} and SowingStorerID ={2}
";
                string isExistSowStorer = ExecuteQueryString(conn, string.Format(sqlWaveDet, SPF(CompanyID), SPF(WaveBillNo), SPF(SowingStorerID)));
                if (isNull(isExistSowStorer))
                {
                    ret.IsOK = false;
                    ret.Msg = "播种位[" + SowingNo + "]在波次[" + WaveBillNo + "]中不存在!";
                    return ret;
                }
                #endregion

                #region 检查是否复核完成
                // Collects the source bill numbers tied to this sowing position, so the
                // review-finished check only looks at those bills.
                DataTable dtVendCust = ExecutQuery(string.Format(SQLStr.sqlGetCustAndSourceBySowingStorerID, SF(CompanyID), SF(WaveBillNo), SF(SowingStorerID)));
                string SourceBillNo = "";
                foreach (DataRow row in dtVendCust.Rows)
                {
                    // Each value is formatted and followed by a comma, and the trailing comma is
                    // then trimmed. Two rows give "v1,v2," and then "v1,v2", which drops straight
                    // into IN ( ).
                    SourceBillNo += SPF(row["SourceBillNo"].ToString()) + ",";
                }
                SourceBillNo = SourceBillNo.Trim(',');
                // With no source bills the finished check is skipped and packing continues.
                if (!isNull(SourceBillNo))
                {
                    // A TaskType '5' row with TaskStatus '2' is a review task that OutCheckComfirm
                    // has already closed for one of these source bills; any such row stops further
                    // packing at this position.
                    string finshCheck = @"
SELECT TOP 1 1 
FROM   Wms_PickTaskPerson a
WHERE  CompanyID = {0}
AND    BillNo = {1}
AND    TaskType = '5'
AND    TaskStatus = '2'
AND    SourceBillNo IN ({2})
";

                    string isfinshCheck = ExecuteQueryString(conn, string.Format(finshCheck, SPF(CompanyID), SPF(WaveBillNo), SourceBillNo));
                    if ("1" == isfinshCheck)
                    {
                        ret.IsOK = false;
                        ret.Msg = "播种位[" + SowingNo + "]已经复核完成,不能再装箱!";
                        return ret;
                    }
                }
                #endregion
                #region 准备明细

                // Every detail line must have a barcode and a positive quantity; the first bad
                // line rejects the whole request before anything is written.
                foreach (BoxDetail row in boxDetail.ListBoxDetail)
                {
                    if (isNull(row.Barcode))
                    {
                        ret.IsOK = false;
                        ret.Msg = "条码不能为空!";
                        return ret;
                    }
                    if (row.Qty <= 0)
                    {
                        ret.IsOK = false;
                        ret.Msg = "数量必须大于0!";
                        return ret;
                    }
                    // Qty is written as a plain number. Two detail lines produce two INSERT
                    // statements in one batch string, which runs as a single command.
                    sb_Insert.AppendFormat(sql_InsertTemp, SPF(row.Barcode), row.Qty);
                }

                #region 获取货品信息
                ExecuteNonQuery(conn, sql_CreateTemp);
                ExecuteNonQuery(conn, sb_Insert.ToString());
                // The LEFT JOINs keep every scanned barcode even when SD_Mat_MaterialSize has no
                // match. An unknown barcode then appears as a row with a null MaterialID instead
                // of disappearing.
                string sql_Cols = @"
SELECT b.MaterialID, c.MaterialCode, c.MaterialShortName, b.SizeID, d.SizeName, a.BarCode, a.Qty
FROM   #BarcodeQty a
       LEFT JOIN SD_Mat_MaterialSize b ON a.Barcode = b.Barcode
       LEFT JOIN SD_Mat_Material c ON b.MaterialID = c.MaterialID
       LEFT JOIN SD_Mat_Size d ON b.SizeID = d.SizeID
";
                dtMatInfo = ExecutQuery(conn, sql_Cols);
                // The request is rejected if any unknown barcode exists, but only the first one is
                // named in the message.
                DataRow[] noMts = dtMatInfo.Select(" MaterialID is null ");
                if (noMts != null && noMts.Length > 0)
                {
                    string barCode = noMts[0]["BarCode"].ToString();
                    return ErrorMsg("条码[" + barCode + "]不存在");
                }
                if (isNull(dtMatInfo))
                {
                    ret.IsOK = false;
                    ret.Msg = "服务端错误003:连接货品信息错误,null!";
                    return ret;
                }
                #endregion

                // PersonnelID_Out is the person on the wave's review task (TaskType '5'), and
                // FinishOutCheck sends it as @PersonnelID. A wave without a review task cannot be
                // packed.
                string sqlPick = " Select PersonnelID From Wms_PickTaskPerson where CompanyID ={0} and BillNo ={1} and TaskType = '5' ";
                PersonnelID_Out = ExecuteQueryString(conn, string.Format(sqlPick, SPF(CompanyID), SPF(WaveBillNo)));
                if (isNull(PersonnelID_Out))
                {
                    ret.IsOK = false;
                    ret.Msg = "波次[" + WaveBillNo + "]没有找到复核任务!";
                    return ret;
                }
                // Waves with ProjectType "2" and PickType "0" skip sowing whatever the device
                // sent. The flag is cleared on the request object so the save phase sees the same
                // value.
                if (ProjectType == "2" && PickType == "0")
                {
                    boxDetail.isNeetSowing = 0;
                }
                // The sowing task's person (TaskType '3') is only looked up when sowing will run,
                // since only FinishSowing uses PersonnelID.
                if (boxDetail.isNeetSowing == 1)
                {
                    string sqlSow = " Select PersonnelID From Wms_PickTaskPerson where CompanyID ={0} and BillNo ={1} and TaskType = '3' ";
                    PersonnelID = ExecuteQueryString(conn, string.Format(sqlSow, SPF(CompanyID), SPF(WaveBillNo)));
                    if (isNull(PersonnelID))
                    {
                        ret.IsOK = false;
                        ret.Msg = "波次[" + WaveBillNo + "]没有找到播种任务!";
                        return ret;
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Any exception during validation becomes a failed result carrying the exception
                // text; the finally block still closes the connection.
                ret.IsOK = false;
                ret.Msg = ex.Message;
                return ret;
            }
            finally
            {
                DataAccess.Close(conn);
            }
            #endregion

            #region 保存明细
            // One transaction covers both the sowing update and the review save, so a failure in
            // FinishOutCheck also undoes what FinishSowing wrote.
            IDbConnection conn_Save = DataAccess.GetConn(ConnString);
            try
            {
                IDbTransaction tran = DataAccess.OpenTrans(conn_Save);
                try
                {
                    if (ProjectType == "2" && PickType == "0")
                    {
                        boxDetail.isNeetSowing = 0;
                    }

                    #region 完成播种
                    if (boxDetail.isNeetSowing == 1)
                    {
                        // FinishSowing receives the barcode-level table built during validation
                        // (material, size, barcode, quantity), not the table later used for
                        // review.
                        ret = FinishSowing(tran, CompanyID, StockID, WaveBillNo, ProjectType, SowingStorerID, ManagerUserID, PersonnelID, dtMatInfo, BoxCode);
                        if (!ret.IsOK)
                        {
                            tran.Rollback();
                            return ret;
                        }
                    }
                    #endregion

                    #region 保存出库复核明细
                    // Re-creates and refills #BarcodeQty on the transaction's connection, so the
                    // table exists in the session where spWMS_GetBoxUpParam runs.
                    DataAccess.TranExecuteNonQuery(tran, sql_CreateTemp);
                    DataAccess.TranExecuteNonQuery(tran, sb_Insert.ToString());

                    IDbDataParameter[] paras = new IDbDataParameter[]
               {
                   GetDBParamString("@CompanyID",50,CompanyID),
                   GetDBParamString("@StockID",50,StockID),
                   GetDBParamString("@WaveBillNo",50,WaveBillNo),
                   GetDBParamString("@SowingStorerID",50,SowingStorerID)
               };
                    // The procedure's first result table replaces dtMatInfo. FinishOutCheck reads
                    // BillNo, VendCustID, SourceBillNo, SourceBillTypeID and SowingStorerID from
                    // it, columns the validation table does not have.
                    DataSet ds = DataAccess.TranRunProc("spWMS_GetBoxUpParam", paras, tran);
                    dtMatInfo = ds.Tables[0];
                    if (isNull(dtMatInfo))
                    {
                        tran.Rollback();
                        ret.IsOK = false;
                        ret.Msg = "服务端错误003:获取可复核明细错误,null!";
                        return ret;
                    }
                    // The procedure reports failure by returning a table with an ErrorMsg column;
                    // the first row's message is passed back after rollback.
                    if (dtMatInfo.Columns.Contains("ErrorMsg"))
                    {
                        tran.Rollback();
                        ret.IsOK = false;
                        ret.Msg = dtMatInfo.Rows[0]["ErrorMsg"].ToString();
                        return ret;
                    }

                    ret = FinishOutCheck(tran, CompanyID, StockID, WaveBillNo, SowingType, ManagerUserID, PersonnelID_Out, BoxCode, BoxSize, BoxWeight, dtMatInfo);
                    if (!ret.IsOK)
                    {
                        tran.Rollback();
                        return ret;
                    }
                    #endregion

                    // Commit happens only after both steps report IsOK; every earlier return rolls
                    // back first.
                    tran.Commit();
                }
                catch (Exception ex)
                {
                    // An exception inside the transaction rolls back and is returned as a failed
                    // result. The inner finally closes the connection and the outer one disposes
                    // it.
                    tran.Rollback();
                    ret.IsOK = false;
                    ret.Msg = ex.Message;
                    return ret;
                }
                finally
                {
                    DataAccess.Close(conn_Save);
                }
            }
            finally
            {
                if (conn_Save != null) conn_Save.Dispose();
            }
            #endregion

            return ret;
        }

        /// <summary>
        /// 播种完成
        /// </summary>
        public static BaseModel FinishSowing(IDbTransaction tran, string CompanyID, string StockID, string WaveBillNo, string ProjectType, string SowingStorerID, string UserID, string PersonnelID, DataTable dtMatInfo, string BoxCode)
        {
            // Builds one INSERT INTO #MaterialSowing statement per material row and passes the
            // whole batch as @SowSql to spWMS_UpdateSowingInfo inside the caller's transaction;
            // this method never runs the inserts itself.
            BaseModel ret = new BaseModel();

            string OperType = "1";//播错库用0,正常播种用1
            string OldStorerID = "";
            string BoxID = "";

            // ProjectType "1" uses the warehouse's 'QC' storer as OldStorerID and attaches the box
            // found by code and wave. Every other type uses the 'OC' storer and no box.
            if ("1" == ProjectType)
            {
                OperType = "0";

                string sqlStorer = " Select StorerID From Wms_Bas_Storer where CompanyID ={0} and StockID ={1} and StorerCode ='QC' ";
                // These lookups are not given tran, so they run outside the caller's transaction.
                OldStorerID = ExecuteQueryString(string.Format(sqlStorer, SPF(CompanyID), SPF(StockID)));

                string sqlBox = @"SELECT a.BoxID FROM   Wms_MaterialBoxMaster a  INNER JOIN Wms_MaterialBoxDetail b   ON a.CompanyID = b.CompanyID   AND a.BoxID = b.BoxID WHERE  a.CompanyID = {0} AND a.BoxCode = {1} AND b.WaveBillNo = {2}";
                BoxID = ExecuteQueryString(string.Format(sqlBox, SPF(CompanyID), SPF(BoxCode), SPF(WaveBillNo)));
            }
            else
            {
                OperType = "1";

                string sqlStorer = " Select StorerID From Wms_Bas_Storer where CompanyID ={0} and StockID ={1} and StorerCode ='OC' ";
                OldStorerID = ExecuteQueryString(string.Format(sqlStorer, SPF(CompanyID), SPF(StockID)));
                BoxID = "";
            }
            // Either branch fails here when the warehouse lacks the matching storer code: 'QC' for
            // type "1", 'OC' otherwise.
            if (isNull(OldStorerID))
            {
                ret.IsOK = false;
                ret.Msg = "仓库[" + CompanyID + "][" + StockID + "]中的OC或QC储位不存在!";
                return ret;
            }

            // In the SELECT, the placeholders {12} OperType and {13} BoxID sit out of numeric
            // order; the argument list supplies them last. ExpSowingStorerID and SowingStorerID
            // both receive the requested sowing position.
            string sql_MoveCols = @"
INSERT INTO #MaterialSowing(CompanyID, BillNo, OperType, Sequence, OldStorerID, ExpSowingStorerID, SowingStorerID, MaterialID,
              MaterialCode, MaterialShortName, UnitID, SizeID, SizeName, BarCode, BoxID, BoxSequence, Qty )
  SELECT {0} CompanyID, {1} BillNo, {12} OperType, '' Sequence,
         {2} OldStorerID, {3} ExpSowingStorerID, {4} SowingStorerID, {5} MaterialID,
         {6} MaterialCode, {7} MaterialShortName, '' UnitID, {8} SizeID,
         {9} SizeName, {10} BarCode, {13} BoxID, '' BoxSequence, {11} Qty
";
            StringBuilder sb2_Insert = new StringBuilder();
            foreach (DataRow row in dtMatInfo.Rows)
            {
                string MaterialID = row["MaterialID"].ToString();
                string MaterialCode = row["MaterialCode"].ToString();
                string MaterialShortName = row["MaterialShortName"].ToString();
                string SizeID = row["SizeID"].ToString();
                string SizeName = row["SizeName"].ToString();
                string BarCode = row["BarCode"].ToString();
                string Qty = row["Qty"].ToString();

                // Qty goes in as the row's text and the other values are formatted. For example, a
                // table with three barcodes yields three INSERT statements joined in sb2_Insert.
                sb2_Insert.AppendFormat(sql_MoveCols,
                       SPF(CompanyID),
                       SPF(WaveBillNo),
                       SPF(OldStorerID),
                       SPF(SowingStorerID),
                       SPF(SowingStorerID),
                       SPF(MaterialID),
                       SPF(MaterialCode),
                       SPF(MaterialShortName),
                       SPF(SizeID),
                       SPF(SizeName),
                       SPF(BarCode),
                       Qty,
                       SPF(OperType),
                       SPF(BoxID)
                    );
            }
            #region 存储过程参数
            // @SowSql is declared with size 0 and carries the whole insert batch; @FormLang is
            // fixed to "CN".
            IDbDataParameter[] paras = new IDbDataParameter[]
               {
                   GetDBParamString("@CompanyID",50,CompanyID),
                   GetDBParamString("@StockID",50,StockID),
                   GetDBParamString("@PersonnelID",50,PersonnelID),
                   GetDBParamString("@Operator",50,UserID),
                   GetDBParamString("@FormLang",50,"CN"),
                   GetDBParamString("@SowSql",0,sb2_Insert.ToString()),
                   DataAccess.CreateInOutParam<Int32>("@RetVal",DbType.Int32,0,1)
                };
            string[] outName = new string[] { "@RetVal" };
            object[] outVal;
            #endregion

            #region 执行存储过程
            // outName lists one name, so outVal[0] holds @RetVal after the call.
            DataSet ds_Sow = DataAccess.TranRunProc("spWMS_UpdateSowingInfo", paras, tran, outName, out outVal);
            // Any row in the first result table counts as an error report, and GetFirst(ds_Sow)
            // supplies the message. Success means no rows and a @RetVal other than -1.
            if (ds_Sow.Tables.Count > 0 && ds_Sow.Tables[0].Rows.Count > 0)
            {
                ret.IsOK = false;
                ret.Msg = GetFirst(ds_Sow);
                return ret;
            }
            if (outVal[0].ToString() == "-1")
            {
                ret.IsOK = false;
                ret.Msg = "保存播种明细失败005!";
                return ret;
            }
            #endregion

            // On success the fresh BaseModel is returned unchanged.
            return ret;
        }

        /// <summary>
        /// 保存出库复核明细
        /// </summary>
        public static BaseModel FinishOutCheck(IDbTransaction tran, string CompanyID, string StockID, string WaveBillNo, string SowingType, string UserID, string PersonnelID, string BoxCode, string BoxSize, string BoxWeight, DataTable dtMatInfo)
        {
            // Builds one INSERT INTO #MaterialTable per row of the spWMS_GetBoxUpParam output and
            // passes them as @Sql to a procedure chosen by SowingType, inside the caller's
            // transaction.
            BaseModel ret = new BaseModel();
            #region 保存播种情况明细
            //变量 BillNo 是作业单号
            string sql_MoveCols = @"
INSERT INTO #MaterialTable(CompanyID, BillNo, MaterialID, MaterialCode, MaterialShortName, SizeID, BarCode, SizeName, UnitID, Qty,
              VendCustID, SourceBillNo, SourceBillTypeID, VendCustAddress, SowingStorerID, BoxSize, BoxWeight)
  SELECT {0} CompanyID, {1} BillNo, {2} MaterialID, {3} MaterialCode,
         {4} MaterialShortName, {5} SizeID, {6} BarCode, {7} SizeName,
         '' UnitID, {8} Qty, {9} VendCustID, {10} SourceBillNo,
         {11} SourceBillTypeID, '' VendCustAddress, {12} SowingStorerID, {13} BoxSize, {14} BoxWeight
";
            StringBuilder sb_Insert = new StringBuilder();
            foreach (DataRow row in dtMatInfo.Rows)
            {
                // Each row keeps its own BillNo and planned SowingStorerID from the procedure
                // output, rather than the wave number passed in.
                string BillNo = row["BillNo"].ToString();
                string MaterialID = row["MaterialID"].ToString();
                string MaterialCode = row["MaterialCode"].ToString();
                string MaterialShortName = row["MaterialShortName"].ToString();
                string SizeID = row["SizeID"].ToString();
                string BarCode = row["BarCode"].ToString();
                string Qty = row["Qty"].ToString();
                string VendCustID = row["VendCustID"].ToString();
                string SourceBillNo = row["SourceBillNo"].ToString();
                string SourceBillTypeID = row["SourceBillTypeID"].ToString();
                string SowingStorerID = row["SowingStorerID"].ToString();//计划播种储位ID

                // SizeName is written empty, and UnitID and VendCustAddress are empty literals in
                // the template; BoxSize and BoxWeight repeat on every row.
                sb_Insert.AppendFormat(sql_MoveCols,
                       SPF(CompanyID),
                       SPF(BillNo),
                       SPF(MaterialID),
                       SPF(MaterialCode),
                       SPF(MaterialShortName),
                       SPF(SizeID),
                       SPF(BarCode),
                       SPF(""),//SizeName
                       Qty,
                       SPF(VendCustID),
                       SPF(SourceBillNo),
                       SPF(SourceBillTypeID),
                       SPF(SowingStorerID),
                       SPF(BoxSize),
                       SPF(BoxWeight)
                    );
            }
            #region 存储过程参数
            // Here @RetVal comes first in the array; both procedures below receive the same
            // parameter array.
            IDbDataParameter[] paras = new IDbDataParameter[]
               {
                   DataAccess.CreateInOutParam<Int32>("@RetVal",DbType.Int32,0,1),
                   GetDBParamString("@Sql",50,sb_Insert.ToString()),
                   GetDBParamString("@CompanyID",50,CompanyID),
                   GetDBParamString("@StockID",50,StockID),
                   GetDBParamString("@PersonnelID",50,PersonnelID),
                   GetDBParamString("@Operator",50,UserID),
                   GetDBParamString("@FormLang",50,"CN"),
                   GetDBParamString("@BoxCode",50,BoxCode)
                };
            string[] outName = new string[] { "@RetVal" };
            object[] outVal;
            #endregion

            #region 执行存储过程
            DataSet ds;
            // Per the error message below, SowingType "0" means review by source bill and "1"
            // means review by trading partner. Each maps to its own procedure, and any other value
            // fails without calling either.
            if ("0" == SowingType)
            {
                ds = DataAccess.TranRunProc("spWMS_SowingOutBoxDetail", paras, tran, outName, out outVal);

                // When @RetVal is -1, the first result table's columns give the cause: a DifQty
                // column means a quantity mismatch, StorerQty means insufficient stock, and
                // anything else gets a generic message. The caller rolls back in every case.
                if (outVal[0].ToString() == "-1")
                {
                    if (ds.Tables[0].Columns.Contains("DifQty"))
                    {
                        return ErrorMsg("复核装箱数量有问题");
                    }
                    if (ds.Tables[0].Columns.Contains("StorerQty"))
                    {
                        return ErrorMsg("复核装箱存在库存不足的情况");
                    }
                    return ErrorMsg("装箱失败1058!");
                }
            }
            else
                if ("1" == SowingType)
                {
                    // Same outcome handling as the "0" branch; only the procedure name and the
                    // generic message differ.
                    ds = DataAccess.TranRunProc("spWMS_SowingOutBoxDetail_Cust", paras, tran, outName, out outVal);
                    if (outVal[0].ToString() == "-1")
                    {
                        if (ds.Tables[0].Columns.Contains("DifQty"))
                        {
                            return ErrorMsg("复核装箱数量有问题");
                        }
                        if (ds.Tables[0].Columns.Contains("StorerQty"))
                        {
                            return ErrorMsg("复核装箱存在库存不足的情况");
                        }
                        return ErrorMsg("装箱失败1078!");
                    }
                }
                else
                {
                    return ErrorMsg("波次错误: 不是按来源单复核也不是按往来单位复核!");
                }
            #endregion
            #endregion

            // Returns the fresh BaseModel when the procedure reports anything other than -1.
            return ret;
        }

        /// <summary>
        /// 复核完成
        /// </summary>
        public static BaseModel OutCheckComfirm(string CompanyID, string WaveBillNo, string SowingNo)
        {
            // Completes a sowing position's work in a wave after checking that all picked quantity
            // has been sown and reviewed and that related receiving and picking tasks are done.
            // Each failed check returns without writing task data, and the final update runs
            // without a transaction.
            BaseModel ret = new BaseModel();
            if (isNull(CompanyID) || isNull(WaveBillNo) || isNull(SowingNo))
            {
                return ErrorMsg("必填参数不能为空!1097");
            }

            // The Wms_Log row with LogFlag 'LDBoxup' is written before any validation, so every
            // call is logged even when it later fails. The wave number goes into the StockID
            // column and the sowing code into ErrorMsg.
            string sqlWaveMess = "INSERT INTO Wms_Log(CompanyID, StockID, LogFlag, ErrorMsg) VALUES({0},{1},'LDBoxup',{2})";
            DataAccess.ExecuteNonQuery(ConnString, string.Format(sqlWaveMess, SPF(CompanyID), SPF(WaveBillNo), SPF(SowingNo)));

            #region 初始化变量
            string StockID = "";
            string ProjectType = "";
            string PickType = "";
            string SowingType = "";
            string CheckType = "";
            string SowingStorerID = "";

            #endregion
            #region 初始化

            // Same wave lookup and project-type rule as SaveCheckBoxInfo; StockID is needed to
            // resolve the sowing code to a StorerID.
            string sqlInfo = "Select StockID,ProjectType,PickType,SowingType,CheckType From Wms_PickTaskMaster where CompanyID ={0} and BillNo ={1}";
            DataTable dtInfo = ExecutQuery(string.Format(sqlInfo, SPF(CompanyID), SPF(WaveBillNo)));
            if (isNull(dtInfo))
            {
                ret.IsOK = false;
                ret.Msg = "公司[" + CompanyID + "]中不存在波次[" + WaveBillNo + "]";
                return ret;
            }
            DataRow rowInfo = dtInfo.Rows[0];
            StockID = rowInfo["StockID"].ToString();
            ProjectType = rowInfo["ProjectType"].ToString();
            PickType = rowInfo["PickType"].ToString();
            SowingType = rowInfo["SowingType"].ToString();
            CheckType = rowInfo["CheckType"].ToString();

            if ("1" != ProjectType && "2" != ProjectType)
            {
                ret.IsOK = false;
                ret.Msg = "波次[" + WaveBillNo + "]的任务类型错误:" + ProjectType;
                return ret;
            }

            string sqlStorer = " Select StorerID From Wms_Bas_Storer where CompanyID ={0} and StockID ={1} and StorerCode ={2} ";
            SowingStorerID = ExecuteQueryString(string.Format(sqlStorer, SPF(CompanyID), SPF(StockID), SPF(SowingNo)));
            if (isNull(SowingStorerID))
            {
                ret.IsOK = false;
                ret.Msg = "仓库[" + CompanyID + "][" + StockID + "]中不存在播种位[" + SowingNo + "]!";
                return ret;
            }
            #endregion
            #region 检查是否有没有复核不到或多复核的情况


            // Any pick detail line at this position with SowingQty below PickQty blocks
            // completion; SELECT TOP 1 1 makes ExecuteScalar return 1 in that case.
            string sqlPickDif = @"
SELECT Top 1 1
FROM   Wms_PickTaskPickDetail
WHERE  CompanyID = {0}
AND    BillNo = {1}
AND    SowingStorerID = {2}
AND    SowingQty < PickQty
";
            Int32 ifPickDif = DataAccess.ExecuteScalar<Int32>(ConnString, string.Format(sqlPickDif, SPF(CompanyID), SPF(WaveBillNo), SPF(SowingStorerID)));
            if (ifPickDif == 1)
            {
                return ErrorMsg("还有拣货数量没有复核,不能复核完成!");
            }

            // Only the first row's SowDif and BoxDif are read. A positive SowDif means quantity
            // still to sow, and a positive BoxDif means quantity still to review; for example,
            // SowDif 0 with BoxDif 3 fails with the review message.
            DataTable dtDiff = ExecutQuery(string.Format(SQLStr.sqlGetPickSowDiff, SF(CompanyID), SF(WaveBillNo), SF(SowingStorerID)));
            if (isNull(dtDiff))
            {
                return ErrorMsg("波次[" + WaveBillNo + "]播种位[" + SowingNo + "]没有拣货数量!");
            }
            DataRow rowDiff = dtDiff.Rows[0];
            Int32 diff_0 = Util.ToInt(rowDiff["SowDif"].ToString());
            Int32 diff_1 = Util.ToInt(rowDiff["BoxDif"].ToString());
            if (diff_0 > 0)
            {
                return ErrorMsg("波次[" + WaveBillNo + "]播种位[" + SowingNo + "]还有数量没有播种完成!");
            }
            if (diff_1 > 0)
            {
                return ErrorMsg("波次[" + WaveBillNo + "]播种位[" + SowingNo + "]还有数量没有复核完成!");
            }

            #endregion
            #region 获取往来单位和来源单号
            DataTable dtVendCust = ExecutQuery(string.Format(SQLStr.sqlGetCustAndSourceBySowingStorerID, SF(CompanyID), SF(WaveBillNo), SF(SowingStorerID)));
            if (isNull(dtVendCust))
            {
                return ErrorMsg("获取往来单位/来源单失败! dtVendCustID");
            }
            string SourceBillNo = "";
            foreach (DataRow row in dtVendCust.Rows)
            {
                // Same comma-joined list as in SaveCheckBoxInfo; it fills the IN clauses of the
                // pick-task check and the final update.
                SourceBillNo += SPF(row["SourceBillNo"].ToString()) + ",";
            }
            SourceBillNo = SourceBillNo.Trim(',');

            #endregion

            #region 完成状态检查
            // For ProjectType "1", a receiving task (TaskType '0') still in status '0' or '1'
            // blocks completion; isnull treats a missing status as '0'. Both types then require
            // that no pick task (TaskType '2') for these source bills is still open.
            if ("1" == ProjectType)
            {
                string sqlRecvTask = "SELECT TaskStatus FROM   Wms_PickTaskPerson WHERE  CompanyID = {0} AND    BillNo = {1} AND    TaskType = '0'  AND isnull(TaskStatus,'0') in ('0','1') ";
                string RecvTask = ExecuteQueryString(string.Format(sqlRecvTask, SPF(CompanyID), SPF(WaveBillNo)));
                if (!isNull(RecvTask))
                {
                    return ErrorMsg("收货任务还没有完成不能完成复核! " + WaveBillNo);
                }

                string sqlPickTask = "SELECT TaskStatus FROM   Wms_PickTaskPerson WHERE  CompanyID = {0} AND    BillNo = {1} AND  TaskType = '2'  AND isnull(TaskStatus,'0') in ('0','1') AND SourceBillNo in ({2}) ";
                string PickTask = ExecuteQueryString(string.Format(sqlPickTask, SPF(CompanyID), SPF(WaveBillNo), SourceBillNo));
                if (!isNull(PickTask))
                {
                    return ErrorMsg("拣货任务还没有完成不能完成复核! " + WaveBillNo);
                }
            }
            else
                if ("2" == ProjectType)
                {
                    string sqlPickTask = "SELECT TaskStatus FROM   Wms_PickTaskPerson WHERE  CompanyID = {0} AND  BillNo = {1} AND TaskType = '2'  AND isnull(TaskStatus,'0') in ('0','1')  AND SourceBillNo in ({2}) ";
                    string PickTask = ExecuteQueryString(string.Format(sqlPickTask, SPF(CompanyID), SPF(WaveBillNo), SourceBillNo));
                    if (!isNull(PickTask))
                    {
                        return ErrorMsg("拣货任务还没有完成不能完成复核! " + WaveBillNo);
                    }
                }
            #endregion

            // Both UPDATEs run as one batch. Every sowing task (TaskType '3') of the wave is set
            // to status '2' with an end date, but review tasks (TaskType '5') are closed only for
            // this position's source bills. A closed review task is what SaveCheckBoxInfo checks
            // before refusing further boxes here.
            string sqlFinishTask = @"
--完成播种状态
UPDATE a
SET    a.TaskStatus = '2',EndDate = getdate()
FROM   Wms_PickTaskPerson a
WHERE  CompanyID = {0}
AND    BillNo = {1}
AND    TaskType = '3'

--完成复核状态
UPDATE a
SET    a.TaskStatus = '2',EndDate = getdate()
FROM   Wms_PickTaskPerson a
WHERE  CompanyID = {0}
AND    BillNo = {1}
AND    TaskType = '5'
AND    SourceBillNo IN ({2})
";
            DataAccess.ExecuteNonQuery(ConnString, string.Format(sqlFinishTask, SPF(CompanyID), SPF(WaveBillNo), SourceBillNo));

            return ret;
        }
    }
}
