/*
 * Serves RFID handheld requests for a warehouse in three areas: receiving scanned boxes into a
 * wave of inbound tasks, reading pick quantities for display, and the box check that closes out
 * sowing positions. Each public entry point checks its arguments and reads the wave header from
 * Wms_PickTaskMaster through the shared connection string. Write paths build INSERT statements as
 * text, one per scanned line, and hand the whole batch to a stored procedure inside one
 * transaction. SaveBoxDetail2InBill chooses RecToWaveBillNo or RecToMoveStorer by the wave's
 * ProjectType. The two check entry points load a box's picked lines and pass them to
 * SaveCheckBoxInfo, which runs FinishSowing and then FinishOutCheck on one transaction. Results
 * come back as BaseModel with IsOK and Msg, and exceptions caught in the try blocks become a
 * failed result carrying the exception text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Web.Security;
using System.Web;
using System.Web.UI;
using DBACCESS;
using BrivoVio.Model;

namespace BrivoVio
{
    /// <summary>
    /// Static logic class deriving from LgcBase, which supplies the ConnString, query helpers and
    /// ErrorMsg used throughout. It declares no fields, so each call opens and closes its own
    /// connections and shares no state with other calls.
    /// </summary>
    public class Lgc_WMS_URRFID : LgcBase
    {
        #region 收货类
        //URRFID收货扫描完箱确认
        public static BrivoVio.Model.BaseModel SaveBoxDetail2InBill(URInBoxDetail boxDetial)
        {
            // Entry point for one scanned receiving box. It resolves the task and its wave,
            // creating the wave through spWMS_CreateWaveBillIn when the task has none, then hands
            // the box lines to RecToWaveBillNo when ProjectType is "1" and to RecToMoveStorer
            // otherwise. ProjectType starts as "0" and only an existing wave can change it, so a
            // box that causes a new wave to be created always goes through RecToMoveStorer with
            // the InRule set below.
            BrivoVio.Model.BaseModel Result = new BrivoVio.Model.BaseModel();

            // Trim is called on each raw property, so a null CompanyID, BoxCode, ReceiptType,
            // BillNo, PersonnelID or InRule throws NullReferenceException here, before the
            // required-field check and outside any try block.
            string CompanyID = boxDetial.CompanyID.Trim();
            string BoxCode = boxDetial.BoxCode.Trim();
            string ReceiptType = boxDetial.ReceiptType.Trim();
            string BillNo = boxDetial.BillNo.Trim();
            string PersonnelID = boxDetial.PersonnelID.Trim();
            string InRule = boxDetial.InRule.Trim();

            // These start empty and are filled from the task row. ProjectType defaults to "0" and
            // is only replaced when the task already belongs to a wave.
            string WaveBillNo = "";
            string StockID = "";
            string UserID = "";
            string SourceBillNo = "";
            string SourceBillTypeID = "";
            string ProjectType = "0";

            // ReceiptType and InRule are not part of this check; an empty InRule is allowed and
            // receives a default just below.
            if (isNull(CompanyID) || isNull(BoxCode) || isNull(BillNo) || isNull(PersonnelID))
            {
                Result.IsOK = false;
                Result.Msg = "必填参数不能为空004";
                return Result;
            }

            // Writes a start marker tagged URRFID_START with the bill, box and the rule as sent by
            // the client. Matching URRFID_END markers are written inside the two receiving paths,
            // so the log shows how far a box got.
            LgcComm.SaveErrorLog(ConnString, CompanyID, BillNo, "URRFID_START", BoxCode, InRule); 

            //仓库现在维护到了任务的上收货类型里面
            if (ReceiptType.Equals("01"))
            {
                InRule = "0";
            }
            else
            {
                if (isNull(InRule))
                {
                    InRule = "5";
                }
            }



            // The task query is keyed by company, bill, person, box and the adjusted rule, so the
            // rule chosen above already affects which task is found.
            DataTable dtTask = ExecutQuery(string.Format(SQLStr.sqlGetInTaskInfo,
                SF(CompanyID), SF(BillNo), SF(PersonnelID), SF(BoxCode), SF(InRule)));
            if (isNull(dtTask))
            {
                return ErrorMsg("获取任务信息失败! null table ");
            }

            // A result table that carries an ErrorMsg column is a refusal from the query; its
            // first row's text is returned as the message unchanged.
            if (dtTask.Columns.Contains("ErrorMsg"))
            {
                return ErrorMsg(dtTask.Rows[0]["ErrorMsg"].ToString());
            }

            // Only the first task row is used. SourceBillNo, SourceBillTypeID, StockID, UserID and
            // WaveBillNo from it feed every later step, including both receiving paths.
            DataRow drTask = dtTask.Rows[0];
            SourceBillNo = drTask["SourceBillNo"].ToString();
            SourceBillTypeID = drTask["SourceBillTypeID"].ToString();
            StockID = drTask["StockID"].ToString();
            UserID = drTask["UserID"].ToString();
            WaveBillNo = drTask["WaveBillNo"].ToString();
            string StorerID = drTask["StorerID"].ToString();

            // An empty WaveBillNo means the task is not grouped into a wave yet, so one is created
            // in its own transaction before any box line is looked at.
            if (isNull(WaveBillNo))
            {
                using (IDbConnection conn = DataAccess.GetConn(ConnString))
                {
                    // This transaction covers only the wave creation. It is committed as soon as
                    // the procedure returns a WaveBillNo column, before the box lines are
                    // validated, so the new wave stays even if the box is later rejected.
                    IDbTransaction tran = DataAccess.OpenTrans(conn);
                    try
                    {
                        IDbDataParameter[] parameters ={ 
                                    GetDBParamString("@CompanyID", 50, CompanyID),
                                    GetDBParamString("@SourceBillNo", 50, SourceBillNo),
                                    GetDBParamString("@UserID", 50, UserID),
                                    GetDBParamString("@PersonnelID", 50, PersonnelID),
                                    GetDBParamString("@InRule", 50, InRule)
                        };
                        DataSet tmp = DataAccess.TranRunProc("spWMS_CreateWaveBillIn", parameters, tran);

                        // A null procedure result rolls back and ends the call with its own
                        // numbered message.
                        if (isNull(tmp))
                        {
                            tran.Rollback();
                            Result.IsOK = false;
                            Result.Msg = "产生任务波次失败75!";
                            return Result;
                        }

                        //返回波次
                        if (tmp.Tables[0].Columns.Contains("WaveBillNo"))
                        {
                            tran.Commit();
                            DataRow drWave = tmp.Tables[0].Rows[0];
                            WaveBillNo = drWave["WaveBillNo"].ToString();
                        }
                        else
                        {
                            //有错误返回的时候,可能是任务已经有波次了. 实际操作中有可能出现该情况
                            tran.Rollback();

                            Result.IsOK = false;
                            // Any other result shape is treated as an error, and its first value,
                            // as returned by GetFirst, becomes the message.
                            Result.Msg = GetFirst(tmp);

                            return Result;
                        }
                    }
                    catch (Exception err)
                    {
                        // An exception from the procedure call rolls back the wave creation and
                        // reports the exception text; the finally block still closes the
                        // connection.
                        tran.Rollback();

                        Result.IsOK = false;
                        Result.Msg = err.Message;
                        return Result;
                    }
                    finally
                    {
                        DataAccess.Close(conn);
                    }
                }
            }
            else
            {
                //验证是否已经确认过来源单收货了. 这样验证可以不允许指定箱号收货
                string sqlBillNoUsed = "Select top 1 ReceiptStatus " +
                "From Wms_PickTaskReceiptDetail a " +
                "Where a.CompanyID = '{0}' and a.BillNo = '{1}' and a.SourceBillNo = '{2}'";
                // ReceiptStatus "1" or "2" on the wave's receipt detail for this source bill stops
                // further receiving; an empty result or any other value lets the box continue.
                string ReceiptStatus = ExecuteQueryString(string.Format(sqlBillNoUsed, SF(CompanyID), SF(WaveBillNo), SF(SourceBillNo)));
                if ("2" == ReceiptStatus || "1" == ReceiptStatus)
                {
                    return ErrorMsg("来源单已经收货确认! 不能继续收货! ");
                }

                //获取任务类型
                string getPickTaskMaster = "Select StockID,ProjectType,PickType,SowingType,CheckType,InRule From Wms_PickTaskMaster where CompanyID ={0} and BillNo ={1}";
                // Re-reads the wave header, so for an existing wave ProjectType and InRule come
                // from the wave itself and override the rule derived from ReceiptType above.
                DataTable dtTaskMaster = ExecutQuery(string.Format(getPickTaskMaster, SPF(CompanyID), SPF(WaveBillNo)));
                if (isNull(dtTaskMaster))
                {
                    Result.IsOK = false;
                    // A missing header row ends the call with a message naming the company and
                    // wave.
                    Result.Msg = "公司[" + CompanyID + "]中不存在波次[" + WaveBillNo + "]";
                    return Result;
                }

                DataRow drTaskMaster = dtTaskMaster.Rows[0];

                ProjectType = drTaskMaster["ProjectType"].ToString();//"1":按货品入库 "2":生产入库
                InRule = drTaskMaster["InRule"].ToString();//"5":收货扫描 
            }


            // ProjectType "1" (by-material inbound, per the inline note) goes to the wave
            // receiving path. "2", any other value, and the default "0" go to RecToMoveStorer with
            // the current InRule.
            if ("1" == ProjectType)
            {
                return RecToWaveBillNo(
                    CompanyID, StockID, WaveBillNo, SourceBillNo, SourceBillTypeID, PersonnelID, UserID, BoxCode, boxDetial);
            }
            else
            {
                return RecToMoveStorer(
                    CompanyID, StockID, WaveBillNo, SourceBillNo, SourceBillTypeID, PersonnelID, UserID, BoxCode, InRule, boxDetial);
            }
        }

        public static BrivoVio.Model.BaseModel RecToMoveStorer(string CompanyID, string StockID
            , string WaveBillNo, string SourceBillNo, string SourceBillTypeID
            , string PersonnelID, string UserID
            , string BoxCode, string InRule, URInBoxDetail boxDetial)
        {
            // Receives one box on a wave in two phases. First, on a plain connection, it rejects a
            // box already recorded on the wave and validates each line through
            // SQLStr.sqlRecMatCheck, appending one INSERT per line to a text batch. Second, inside
            // a transaction, it registers the scanning person if needed and runs the receipt
            // procedure chosen by InRule with that batch. A validation failure returns before the
            // transaction opens, so this method writes nothing for a rejected box.
            BrivoVio.Model.BaseModel Result = new BrivoVio.Model.BaseModel();

            //箱号重复提交判断. 必须
            string sqlBoxWaveBillNo = "\r\nSELECT TOP 1 a.BoxCode" +
            "\r\nFROM   Wms_MaterialBoxMaster a" +
            "\r\n       INNER JOIN Wms_MaterialBoxDetail b" +
            "\r\n         ON a.CompanyID = b.CompanyID" +
            "\r\n         AND a.BoxID = b.BoxID" +
            "\r\nWHERE  b.WaveBillNo = {0}" +
            "\r\nAND    a.BoxCode = {1}\r\n";

            //校验过账记录的条码数据
            string strSql = "\r\nINSERT INTO #MaterialTable(CompanyID, BillNo, MaterialID, MaterialCode, MaterialShortName, SizeID, BarCode, SizeName," +
                           "\r\n                           UnitID, Qty, PageQty, Materialtype, VendCustID, SourceBillNo, SourceBillTypeID, ReceiptType," +
                           "\r\n                           StockID, PersonnelID, Operator, BoxCode, IsSysBoxCode, InRule)" +
                           "\r\n  SELECT {0} CompanyID, {1} BillNo, {10} MaterialID, {14} MaterialCode, '' MaterialShortName," +
                           "\r\n         {11} SizeID, {2} BarCode, '' SizeName, '' UnitID, {3} Qty," +
                           "\r\n         '0' PageQty, {12} Materialtype, '' VendCustID, {4} SourceBillNo, {5} SourceBillTypeID," +
                           "\r\n         '1' ReceiptType, {6} StockID, {7} PersonnelID, {8} Operator, {9} BoxCode," +
                           "\r\n         'False' IsSysBoxCode, {13} InRule\r\n";

            // Collects the INSERT text of every line; the finished batch is passed as @Sql to the
            // receipt procedure in the second phase.
            string strSqlTable = "";

            // This connection is used for the duplicate and barcode checks only and is closed in
            // finally before the transaction connection is opened.
            IDbConnection conn = DataAccess.GetConn(ConnString);
            try
            {
                string BoxCodeUsed = ExecuteQueryString(conn, string.Format(sqlBoxWaveBillNo,
                    SPF(WaveBillNo), SPF(BoxCode)));
                // A non-empty result means the box code is already on this wave.
                if (!isNull(BoxCodeUsed))
                {
                    Result.IsOK = false;
                    Result.IsAsk = true;
                    Result.Msg = "箱号[" + BoxCode + "]已经提交过了,不能再提交!";
                    return Result;
                }
                // Lines are checked in order and the first bad one ends the whole box: an empty
                // barcode, a quantity of zero or less, a barcode the check query does not find, or
                // one whose material is not in the wave. An empty ListBoxDetail passes with an
                // empty batch.
                foreach (BoxDetail detail in boxDetial.ListBoxDetail)
                {
                    string Barcode = detail.Barcode;
                    int Qty = detail.Qty;

                    if (isNull(Barcode))
                    {
                        Result.IsOK = false;
                        Result.Msg = "条码不能为空!";
                        return Result;
                    }

                    if (Qty <= 0)
                    {
                        Result.IsOK = false;
                        Result.Msg = "收货数量必须大于0!";
                        return Result;
                    }

                    // The check result is read as three tables: table 0 gives MaterialID, SizeID
                    // and MaterialCode for the barcode, table 1 must be present for the material
                    // to belong to the wave, and table 2 only decides the Materialtype flag.
                    DataSet tmp = DataAccess.ExecDataSetQuery(conn, string.Format(
                        SQLStr.sqlRecMatCheck, SF(WaveBillNo), SF(Barcode)), false);
                    if (isNull(tmp))
                    {
                        Result.IsOK = false;
                        Result.Msg = "条码不存在:" + Barcode;
                        return Result;
                    }

                    // An empty table 1 means the barcode resolves to a material that the wave does
                    // not contain.
                    if (isNull(tmp.Tables[1]))
                    {
                        Result.IsOK = false;
                        Result.Msg = "条码对应的货号在波次中不存在:" + Barcode;
                        return Result;
                    }

                    string MaterialID = tmp.Tables[0].Rows[0]["MaterialID"].ToString();
                    string SizeID = tmp.Tables[0].Rows[0]["SizeID"].ToString();
                    string MaterialCode = tmp.Tables[0].Rows[0]["MaterialCode"].ToString();

                    // An empty table 2 marks the line with Materialtype "2" (barcode not present,
                    // per the inline note), otherwise "0"; the two branches differ in nothing
                    // else. Example: barcode B1 with Qty 3 and an empty table 2 adds a row with
                    // Qty 3 and Materialtype '2'.
                    if (isNull(tmp.Tables[2]))
                    {
                        strSqlTable += string.Format(strSql, SPF(CompanyID), SPF(WaveBillNo), SPF(Barcode), Qty,
                            SPF(SourceBillNo), SPF(SourceBillTypeID), SPF(StockID), SPF(PersonnelID), SPF(UserID),
                            SPF(BoxCode), SPF(MaterialID), SPF(SizeID), SPF("2"), SPF(InRule), SPF(MaterialCode));//"2":不存在的条码
                    }
                    else
                    {
                        strSqlTable += string.Format(strSql, SPF(CompanyID), SPF(WaveBillNo), SPF(Barcode), Qty,
                            SPF(SourceBillNo), SPF(SourceBillTypeID), SPF(StockID), SPF(PersonnelID), SPF(UserID),
                            SPF(BoxCode), SPF(MaterialID), SPF(SizeID), SPF("0"), SPF(InRule), SPF(MaterialCode));//"0":存在条码
                    }
                }
            }
            catch (Exception err)
            {
                // Exceptions in the checks become a failed result with the exception text; the
                // finally block still closes the read connection.
                Result.IsOK = false;
                Result.Msg = err.Message;
                return Result;
            }
            finally
            {
                DataAccess.Close(conn);
            }

            // Second phase: the person registration and the receipt procedure share one
            // transaction on a fresh connection.
            using (IDbConnection conn1 = DataAccess.GetConn(ConnString))
            {
                IDbTransaction tran = DataAccess.OpenTrans(conn1);
                try
                {
                    //增加人员
                    string sqlExistPerson = " Select PersonnelID From Wms_PickTaskPerson where CompanyID = {0} and BillNo = {1} and PersonnelID = {2} ";
                    // The person lookups are issued without the transaction object; only the
                    // insert below is enlisted in it.
                    string resultExistPerson = ExecuteQueryString(string.Format(sqlExistPerson, SPF(CompanyID), SPF(WaveBillNo), SPF(PersonnelID)));
                    if (isNull(resultExistPerson))
                    {
                        // A newly registered person gets Sequence equal to the number of persons
                        // already on the wave plus one. Example: two persons on the wave gives
                        // Sequence 3. The row is added as TaskType 0, TaskStatus 1 and SyncStatus
                        // 0 with zero in and out quantities.
                        string sqlMaxPerson = " Select count(1) + 1 pcount From Wms_PickTaskPerson where CompanyID = {0} and BillNo = {1} ";
                        string maxPerson = ExecuteQueryString(string.Format(sqlMaxPerson, SPF(CompanyID), SPF(WaveBillNo)));
                        string sqlInsert = " \r\nINSERT INTO Wms_PickTaskPerson(CompanyID, BillNo, Sequence, TaskType, SourceBillNo, SourceBillTypeID, PersonnelID, InQty, OutQty, TaskStatus, SyncStatus)" +
                                          "\r\nVALUES      ({0}, {1}, {2}, N'0', N'', N'', {3}, N'0', N'0', N'1', N'0') \r\n";
                        DataAccess.TranExecuteNonQuery(tran, string.Format(sqlInsert,
                            SPF(CompanyID), SPF(WaveBillNo), SPF(maxPerson), SPF(PersonnelID)));
                    }

                    //写收货扫描 
                    string[] outParameter = { "@RetVal" };//输出参数  
                    // @Sql carries the whole INSERT batch, and @RetVal is the in/out value that
                    // the procedure reports back through outParameter.
                    IDbDataParameter[] parameters ={ 
                                        GetDBParamString("@Sql", 50, strSqlTable),
                                        DataAccess.CreateInOutParam<int>("@RetVal", DbType.Int32, 0,1)
                    };
                    //byte InRule:0-不验货并且收完所有数,1-不验货手动输入数量,2-验货并且收完所有数量,5-收货扫描 6-验货扫描"; 
                    if (InRule == "5" || InRule == "6")//收货扫描类型
                    {
                        DataAccess.TranRunProc("spWMS_UpdateReceiptDetail2", parameters, tran, outParameter, 0, out outParameter);//返回值就是影响的行数
                    }
                    else
                    {
                        DataAccess.TranRunProc("spWMS_UpdateReceiptDetail", parameters, tran, outParameter, 0, out outParameter);//返回值就是影响的行数
                    }
                    // The END1 marker is written before @RetVal is judged, so it appears for
                    // refused boxes as well.
                    LgcComm.SaveErrorLog(ConnString, CompanyID, WaveBillNo, "URRFID_END1", BoxCode, SourceBillNo);
                    // A @RetVal of zero or more commits. A negative value rolls back and puts the
                    // raw number into Msg, and no returned value at all rolls back with an empty
                    // message. Convert.ToInt32 throws on non-numeric text, which the catch turns
                    // into a rollback.
                    if (outParameter != null && outParameter.Length >= 1)
                    {
                        if (Convert.ToInt32(outParameter[0]) >= 0)
                        {
                            tran.Commit();
                        }
                        else
                        {
                            Result.IsOK = false;
                            Result.Msg = outParameter[0];//ret
                            tran.Rollback();
                        }
                    }
                    else
                    {
                        Result.IsOK = false;
                        Result.Msg = "";//ret
                        tran.Rollback();
                    }
                    //自动完成任务
                    DataAccess.ExecuteNonQuery(ConnString, string.Format(SQLStr.sqlRecTaskFinishAuto,
                        SF(CompanyID), SF(WaveBillNo), SF(PersonnelID)));
                }
                catch (Exception err)
                {
                    // Rolls back and reports the exception text; the finally block closes the
                    // transaction connection in every case.
                    tran.Rollback();
                    Result.IsOK = false;
                    Result.Msg = err.Message;
                    return Result;
                }
                finally
                { 
                    DataAccess.Close(conn1);
                }
            }
            // END2 is reached whenever the transaction block did not return through its catch;
            // Result may still carry a failure from a negative @RetVal.
            LgcComm.SaveErrorLog(ConnString, CompanyID, WaveBillNo, "URRFID_END2", BoxCode, SourceBillNo);
            return Result;
        }





        //收到波次单
        private static BrivoVio.Model.BaseModel RecToWaveBillNo(string CompanyID, string StockID

            , string WaveBillNo, string SourceBillNo, string SourceBillTypeID
            , string PersonnelID, string UserID
            , string BoxCode, URInBoxDetail boxDetial)
        {
            // Receives one box onto a by-material wave. It checks the box against
            // WMS_Log_UR_RecToWaveBillNo_BoxCode, validates the lines the same way RecToMoveStorer
            // does, then in one transaction logs the box, registers the person and runs
            // spWMS_UpdateReceiptDetail3 with the INSERT batch. Unlike RecToMoveStorer, every row
            // gets InRule '0' and an empty MaterialCode.
            BrivoVio.Model.BaseModel Result = new BrivoVio.Model.BaseModel();

            //验证箱号是否已经输入存在. 目的不允许箱号重复收货.
            string sqlChkBoxCode = "\r\nSELECT TOP 1 BoxCode" +
            "\r\nFROM   WMS_Log_UR_RecToWaveBillNo_BoxCode" +
            "\r\nWHERE  CompanyID = {0}" +
            "\r\nAND    WaveBillNo = {1}" +
            "\r\nAND    BoxCode = {2}\r\n";


            // The duplicate check reads the box log table rather than box details, so a box counts
            // as used once the log insert below has committed. That insert shares its transaction
            // with the receipt procedure, so a failed receipt leaves no log row either. IsAsk
            // marks this refusal.
            string BoxCodeUsed = ExecuteQueryString(string.Format(sqlChkBoxCode, SPF(CompanyID), SPF(WaveBillNo), SPF(BoxCode)));
            if (!isNull(BoxCodeUsed))
            {
                Result.IsOK = false;
                Result.IsAsk = true;
                Result.Msg = "箱号[" + BoxCode + "]已经提交过了,不能再提交!";
                return Result;
            }

            // Same column list as in RecToMoveStorer but with thirteen placeholders: MaterialCode
            // is the literal '' and InRule the literal '0'.
            string strSql = "\r\nINSERT INTO #MaterialTable(CompanyID, BillNo, MaterialID, MaterialCode, MaterialShortName, SizeID, BarCode, SizeName," +
                           "\r\n                           UnitID, Qty, PageQty, Materialtype, VendCustID, SourceBillNo, SourceBillTypeID, ReceiptType," +
                           "\r\n                           StockID, PersonnelID, Operator, BoxCode, IsSysBoxCode, InRule)" +
                           "\r\n  SELECT {0} CompanyID, {1} BillNo, {10} MaterialID, '' MaterialCode, '' MaterialShortName," +
                           "\r\n         {11} SizeID, {2} BarCode, '' SizeName, '' UnitID, {3} Qty," +
                           "\r\n         '0' PageQty, {12} Materialtype, '' VendCustID, {4} SourceBillNo, {5} SourceBillTypeID," +
                           "\r\n         '1' ReceiptType, {6} StockID, {7} PersonnelID, {8} Operator, {9} BoxCode," +
                           "\r\n         'False' IsSysBoxCode, '0' InRule\r\n";

            string strSqlTable = "";

            // Read connection for the line checks; it is closed before the transaction connection
            // opens.
            IDbConnection conn = DataAccess.GetConn(ConnString);
            try
            {
                // Validation stops at the first empty barcode, quantity of zero or less, unknown
                // barcode, or barcode whose material is absent from the source bill, and returns
                // the matching message.
                foreach (BoxDetail detail in boxDetial.ListBoxDetail)
                {
                    string Barcode = detail.Barcode;
                    int Qty = detail.Qty;

                    if (isNull(Barcode))
                    {
                        Result.IsOK = false;
                        Result.Msg = "条码不能为空!";
                        return Result;
                    }

                    if (Qty <= 0)
                    {
                        Result.IsOK = false;
                        Result.Msg = "收货数量必须大于0!";
                        return Result;
                    }

                    DataSet tmp = DataAccess.ExecDataSetQuery(conn, string.Format(
                        SQLStr.sqlRecMatCheck, SF(WaveBillNo), SF(Barcode)), false);
                    if (isNull(tmp))
                    {
                        Result.IsOK = false;
                        Result.Msg = "条码不存在:" + Barcode;
                        return Result;
                    }

                    if (isNull(tmp.Tables[1]))
                    {
                        Result.IsOK = false;
                        Result.Msg = "条码对应的货号在来源单当中不存在:" + Barcode;
                        return Result;
                    }

                    // MaterialCode is not read on this path because the template writes an empty
                    // MaterialCode.
                    string MaterialID = tmp.Tables[0].Rows[0]["MaterialID"].ToString();
                    string SizeID = tmp.Tables[0].Rows[0]["SizeID"].ToString();

                    // Materialtype is "2" when table 2 of the check is empty and "0" otherwise, as
                    // on the move-storer path.
                    if (isNull(tmp.Tables[2]))
                    {
                        strSqlTable += string.Format(strSql, SPF(CompanyID), SPF(WaveBillNo), SPF(Barcode), Qty,
                            SPF(SourceBillNo), SPF(SourceBillTypeID), SPF(StockID), SPF(PersonnelID), SPF(UserID),
                            SPF(BoxCode), SPF(MaterialID), SPF(SizeID), SPF("2"));//"2":不存在的条码
                    }
                    else
                    {
                        strSqlTable += string.Format(strSql, SPF(CompanyID), SPF(WaveBillNo), SPF(Barcode), Qty,
                            SPF(SourceBillNo), SPF(SourceBillTypeID), SPF(StockID), SPF(PersonnelID), SPF(UserID),
                            SPF(BoxCode), SPF(MaterialID), SPF(SizeID), SPF("0"));//"0":存在条码
                    }
                }

            }
            catch (Exception err)
            {
                // Exceptions while checking become a failed result; nothing has been written yet
                // at this point.
                Result.IsOK = false;
                Result.Msg = err.Message;
                return Result;
            }
            finally
            {
                DataAccess.Close(conn);
            }

            //写任务
            IDbDataParameter[] parameters ={ 
				                GetDBParamString("@Sql",50,strSqlTable),
				                GetDBParamString("@BoxCode",50,WaveBillNo),
                                DataAccess.CreateInOutParam<int>("@RetVal",DbType.Int32,0,1)
			};

            // Success of the receipt procedure is judged only by it returning without an
            // exception; @RetVal is declared but no output value is read back on this path.
            using (IDbConnection conn1 = DataAccess.GetConn(ConnString))
            {
                IDbTransaction tran = DataAccess.OpenTrans(conn1);
                try
                {
                    // The box log row is written first inside the transaction; the duplicate check
                    // above depends on this row once committed.
                    string sqlInsertLog = "INSERT INTO WMS_Log_UR_RecToWaveBillNo_BoxCode(CompanyID, StockID, WaveBillNo, BoxCode, PersonnelID) VALUES ({0}, {1}, {2}, {3}, {4})";
                    DataAccess.TranExecuteNonQuery(tran, string.Format(sqlInsertLog,
                        SPF(CompanyID), SPF(StockID), SPF(WaveBillNo), SPF(BoxCode), SPF(PersonnelID)));

                    //增加人员
                    string sqlExistPerson = " Select PersonnelID From Wms_PickTaskPerson where CompanyID = {0} and BillNo = {1} and PersonnelID = {2} ";
                    // Same person registration as on the move-storer path: the lookups run without
                    // the transaction, and a new person gets the current person count plus one as
                    // Sequence.
                    string resultExistPerson = ExecuteQueryString(string.Format(sqlExistPerson, SPF(CompanyID), SPF(WaveBillNo), SPF(PersonnelID)));
                    if (isNull(resultExistPerson))
                    {
                        string sqlMaxPerson = " Select count(1) + 1 pcount From Wms_PickTaskPerson where CompanyID = {0} and BillNo = {1} ";
                        string maxPerson = ExecuteQueryString(string.Format(sqlMaxPerson, SPF(CompanyID), SPF(WaveBillNo)));
                        string sqlInsert = " \r\nINSERT INTO Wms_PickTaskPerson(CompanyID, BillNo, Sequence, TaskType, SourceBillNo, SourceBillTypeID, PersonnelID, InQty, OutQty, TaskStatus, SyncStatus)" +
                                          "\r\nVALUES      ({0}, {1}, {2}, N'0', N'', N'', {3}, N'0', N'0', N'1', N'0') \r\n";
                        DataAccess.TranExecuteNonQuery(tran, string.Format(sqlInsert,
                            SPF(CompanyID), SPF(WaveBillNo), SPF(maxPerson), SPF(PersonnelID)));
                    }

                    //写任务
                    DataAccess.TranRunProc("spWMS_UpdateReceiptDetail3", parameters, tran);

                    // Commits whenever the receipt procedure returned without throwing; the END3
                    // marker follows only on that path.
                    tran.Commit();
                    LgcComm.SaveErrorLog(ConnString, CompanyID, WaveBillNo, "URRFID_END3", BoxCode, SourceBillNo); 
                }
                catch (Exception err)
                {
                    // Any exception in the transaction rolls back the log row, the person row and
                    // the receipt together.
                    tran.Rollback();

                    Result.IsOK = false;
                    Result.Msg = err.Message;
                    return Result;
                }
                finally
                {
                    DataAccess.Close(conn1);
                }
            }
            // END4 follows END3 for a committed box; a caught exception returns before reaching
            // it.
            LgcComm.SaveErrorLog(ConnString, CompanyID, WaveBillNo, "URRFID_END4", BoxCode, SourceBillNo); 
            return Result;
        }

        //检查转储位库存類型
        public static BrivoVio.Model.BaseModel CheckStorer4InTask(string CompanyID, List<String> list)
        {
            // Validates a box scanned as a transfer storage position before receiving into it.
            // list[0] is the StockID and list[1] the box code, which is looked up as a StorerCode
            // in extent 4 among positions with AllowUsed = 1. The box is refused when it is
            // unknown, when it still has a parent position, or when any stock above zero sits in
            // it; passing all three returns the freshly created BaseModel unchanged.
            BrivoVio.Model.BaseModel Result = new BrivoVio.Model.BaseModel();
            // A null list or one with fewer than two entries is refused; entries after the second
            // are ignored.
            if (list == null || list.Count < 2)
            {
                Result.IsOK = false;
                Result.Msg = "必填参数不能为空!";
                return Result;
            }

            // StockID and box code are taken by position in the list, without trimming.
            string StockID = list[0];
            string BoxCode = list[1];

            if (isNull(StockID))
            {
                Result.IsOK = false;
                Result.Msg = "仓库ID不能为空!";
                return Result;
            }

            if (isNull(BoxCode))
            {
                Result.IsOK = false;
                Result.Msg = "箱号不能为空!";
                return Result;
            }

            IDbConnection conn = DataAccess.GetConn(ConnString);
            try
            {
                // ExtentCode '4' and AllowUsed = 1 limit the match to enabled positions of that
                // extent, and the scanned box code must equal the StorerCode.
                string sqlStorer = "Select StorerID From Wms_Bas_Storer " +
                "Where CompanyID = {0} and StockID = {1} and StorerCode = {2} " +
                "and ExtentCode = '4' And AllowUsed = 1 ";

                //获取箱号对应的储位
                string StorerID = ExecuteQueryString(conn, string.Format(sqlStorer,
                    SPF(CompanyID), SPF(StockID), SPF(BoxCode)));
                // No matching position means the code is not a usable extent-4 box in this stock.
                if (isNull(StorerID))
                {
                    Result.IsOK = false;
                    Result.Msg = "箱号不存在!";
                    return Result;
                }

                //上级储位,目的:如果是归属于胶框的转储位.就必须是第一个扫描进入
                string sqlPStorer = "Select ParentStorerID From Wms_Bas_Storer " +
                "Where CompanyID = {0} and StockID = {1} and StorerCode = {2} " +
                "and ExtentCode = '4' And ParentStorerID >'' And AllowUsed = 1 ";

                // A non-empty ParentStorerID means the position is still assigned to a crate; the
                // refusal reports that crate as not yet taken down, per the inline note.
                string PStorer = ExecuteQueryString(conn, string.Format(sqlPStorer,
                    SPF(CompanyID), SPF(StockID), SPF(BoxCode)));
                if (!isNull(PStorer))
                {
                    Result.IsOK = false;
                    Result.Msg = "胶框没有下架,不能用于收货!";
                    return Result;
                }


                //箱内有库存了,不能用于收货
                string sqlBoxQty = " Select StorerQty From Wms_Inv_MaterialStorer" +
                                   " Where CompanyID = {0} and StockID = {1} and StorerID = {2}" +
                                   " and StorerQty > 0";//只允许箱内没有库存的转储位上架
                // Only a row with StorerQty above zero blocks; a position with zero quantity or
                // with no inventory rows passes.
                string BoxQty = ExecuteQueryString(conn, string.Format(sqlBoxQty,
                    SPF(CompanyID), SPF(StockID), SPF(StorerID)));
                if (!isNull(BoxQty))
                {
                    Result.IsOK = false;
                    Result.Msg = "箱内已有库存,不能用于收货!";
                    return Result;
                }
            }
            catch (Exception err)
            {
                // An exception during the lookups becomes a failed result; the connection is
                // closed in finally.
                Result.IsOK = false;
                Result.Msg = err.Message;
                return Result;
            }
            finally
            {
                DataAccess.Close(conn);
            }

            return Result;
        }

        #endregion

        #region  通用类
        //获取PDA显示的数量
        public static BrivoVio.Model.BaseModel GetPickQty(string CompanyID, string WaveBillNo, string SowingNo)
        {
            // Reports, for one sowing position on a wave, the summed PickQty in Msg and sets IsOK
            // true only when the summed Qty equals it across the Wms_PickTaskPickDetail rows for
            // that position. Example: two rows with Qty 5 and 3 and PickQty 5 and 1 give Msg "6"
            // and IsOK false; once PickQty totals 8, IsOK becomes true.
            BrivoVio.Model.BaseModel Result = new BrivoVio.Model.BaseModel();

            // All three arguments are required; the numbered message is shared with GetSKUPickQty
            // and OutCheckComfirm.
            if (isNull(CompanyID) || isNull(WaveBillNo) || isNull(SowingNo))
            {
                return ErrorMsg("必填参数不能为空!1097");
            }

            string StockID = "";
            string ProjectType = "";
            string PickType = "";
            string SowingType = "";
            string CheckType = "";

            string StorerID = "";

            string sql = "Select StockID,ProjectType,PickType,SowingType,CheckType From Wms_PickTaskMaster where CompanyID ={0} and BillNo ={1}";
            DataTable dtPickMaster = ExecutQuery(string.Format(sql, SPF(CompanyID), SPF(WaveBillNo)));
            // An unknown wave is refused with a message naming the company and wave.
            if (isNull(dtPickMaster))
            {
                Result.IsOK = false;
                Result.Msg = "公司[" + CompanyID + "]中不存在波次[" + WaveBillNo + "]";
                return Result;
            }

            DataRow drPickMaster = dtPickMaster.Rows[0];
            StockID = drPickMaster["StockID"].ToString();
            ProjectType = drPickMaster["ProjectType"].ToString();
            PickType = drPickMaster["PickType"].ToString();
            SowingType = drPickMaster["SowingType"].ToString();
            CheckType = drPickMaster["CheckType"].ToString();

            // Only waves with ProjectType "1" or "2" are accepted; StockID from the header is then
            // used to locate the sowing position.
            if ("1" != ProjectType && "2" != ProjectType)
            {
                Result.IsOK = false;
                Result.Msg = "波次[" + WaveBillNo + "]的任务类型错误:" + ProjectType;
                return Result;
            }

            // The scanned SowingNo is a StorerCode; it is turned into the StorerID that pick
            // detail rows hold as SowingStorerID.
            sql = " Select StorerID From Wms_Bas_Storer where CompanyID ={0} and StockID ={1} and StorerCode ={2} ";
            StorerID = ExecuteQueryString(string.Format(sql, SPF(CompanyID), SPF(StockID), SPF(SowingNo)));
            if (isNull(StorerID))
            {
                Result.IsOK = false;
                Result.Msg = "仓库[" + CompanyID + "][" + StockID + "]中不存在播种位[" + SowingNo + "]!";
                return Result;
            }

            // Both quantities are summed over every pick line of the wave at this position,
            // whatever source bill each line belongs to.
            sql = "\r\nSELECT sum(Qty) Qty, sum(PickQty) PickQty" +
            "\r\nFROM   Wms_PickTaskPickDetail" +
            "\r\nWHERE  CompanyID = {0}" +
            "\r\nAND    BillNo = {1}" +
            "\r\nAND    SowingStorerID = {2}\r\n";

            DataTable PickSowQty = DataAccess.ExecDataTableQuery(ConnString, string.Format(sql,
                        SPF(CompanyID), SPF(WaveBillNo), SPF(StorerID)));
            if (isNull(PickSowQty))
            {
                Result.IsOK = false;
                Result.Msg = "查询失败,NULL";
            }

            // When no rows match, SQL SUM yields NULL, and ToString on that DBNull value gives an
            // empty string, which is what Util.ToInt then receives.
            int Qty = Util.ToInt(PickSowQty.Rows[0]["Qty"].ToString());
            int PickQty = Util.ToInt(PickSowQty.Rows[0]["PickQty"].ToString());
            Result.Msg = "" + PickQty + "";
            // IsOK is decided by equality alone, while Msg always carries the picked total.
            if (Qty == PickQty)
            {
                Result.IsOK = true;
                return Result;
            }
            else
            {
                Result.IsOK = false;
                return Result;
            }
        }

        //提交箱号前,先check箱号是否已经被转仓占用
        public static BrivoVio.Model.BaseModel CrossStockBoxCheck(string CompanyID, List<String> list)
        {
            // Checks a list of box codes for cross-warehouse receiving. Every code is loaded into
            // a #TMP temp table on one transaction, and codes whose first two characters do not
            // match a BoxPrefixCode flagged IsTransfer = 1 for the company are listed in the
            // message. Example: with only prefix "AB" enabled, ["AB01", "CD02"] fails with "CD02、"
            // followed by the refusal text; if every code matches, IsOK is true and the
            // transaction is committed.
            BrivoVio.Model.BaseModel Result = new BrivoVio.Model.BaseModel();
            // #TMP lives only in the database session, so its creation, the inserts and the query
            // all have to run on the same connection; the transaction keeps them together.
            string sqlCreateTemp = "create table #TMP (BoxCode varchar(40))";
            // Each code becomes its own INSERT statement, and all of them are sent as one batch.
            string sqlInsert = "Insert into #TMP values ('{0}');";
            string sqlInsertBody = "";
             
            // The list is read without a null check, so a null list throws here, before the try
            // block.
            for (int i = 0; i < list.Count; i++)
            {
                sqlInsertBody += string.Format(sqlInsert, SF(list[i].ToString()));
            }
           

            IDbConnection conn = DataAccess.GetConn(ConnString);
            IDbTransaction tran = DataAccess.OpenTrans(conn);
            try
            {
                // Creation and inserts go through the transaction so the later query on the same
                // transaction can see #TMP.
                DataAccess.TranExecuteNonQuery(tran, sqlCreateTemp);
                DataAccess.TranExecuteNonQuery(tran, sqlInsertBody);
                // SUBSTRING(A.BoxCode,1,2) compares only the first two characters with
                // BoxPrefixCode, and the prefix table is filtered by company only, not by stock. A
                // code whose prefix has no row at all is reported too.
                string strSql = @"Select boxcode from #TMP where boxcode not in (Select A.BoxCode from #TMP A 
INNER JOIN dbo.Wms_Bas_BoxPrefix C ON C.BoxPrefixCode = SUBSTRING(A.BoxCode,1,2)
WHERE C.CompanyID = '{0}'  AND C.IsTransfer = 1)";
                DataTable errorBox = DataAccess.TranExecDataTableQuery(tran, String.Format(strSql, SF(CompanyID)));
                // Each failing code is followed by "、", so the list ends with that separator right
                // before the refusal text.
                if(errorBox.Rows.Count >0)
                {
                    string strBoxCode = "";
                    for (int i = 0; i < errorBox.Rows.Count; i++)
			        {
			            strBoxCode = strBoxCode + errorBox.Rows[i][0].ToString() + "、";
			        }
                    Result.IsOK = false;
                    Result.Msg = strBoxCode +"箱号不能用于转仓收货！";
                    // Rolls back on refusal; the transaction only ever touched #TMP.
                    tran.Rollback();
                    return Result;
                }
                Result.IsOK = true;

                // Commit is reached only when every code matched an enabled prefix.
                tran.Commit();
            }
            catch (Exception err)
            {
                tran.Rollback();
                Result.IsOK = false;
                Result.Msg = err.Message;
                return Result;
            }
            finally
            {
                DataAccess.Close(conn);
            }
            return Result;
        }


        //获取SKU  PDA显示的数量
        public static BrivoVio.Model.BaseModel GetSKUPickQty(string CompanyID, string WaveBillNo, string Barcode)
        {
            // Per-barcode version of GetPickQty: reads Qty and PickQty for the barcode on the wave
            // through SQLStr.sqlOutMatCheck and reports PickQty in Msg. A zero Qty is treated as
            // the barcode not being on the wave, and IsOK is true only when Qty equals PickQty and
            // PickQty is above zero. Example: Qty 4 with PickQty 4 gives IsOK true and Msg "4";
            // Qty 4 with PickQty 2 gives IsOK false and Msg "2".
            BrivoVio.Model.BaseModel Result = new BrivoVio.Model.BaseModel();

            if (isNull(CompanyID) || isNull(WaveBillNo) || isNull(Barcode))
            {
                return ErrorMsg("必填参数不能为空!1097");
            }

            string StockID = "";
            string ProjectType = "";
            string PickType = "";
            string SowingType = "";
            string CheckType = "";

            string sql = "Select StockID,ProjectType,PickType,SowingType,CheckType From Wms_PickTaskMaster where CompanyID ={0} and BillNo ={1}";
            // The wave header is loaded only to refuse unknown waves and waves whose ProjectType
            // is neither "1" nor "2".
            DataTable dtPickMaster = ExecutQuery(string.Format(sql, SPF(CompanyID), SPF(WaveBillNo)));
            if (isNull(dtPickMaster))
            {
                Result.IsOK = false;
                Result.Msg = "公司[" + CompanyID + "]中不存在波次[" + WaveBillNo + "]";
                return Result;
            }

            DataRow drPickMaster = dtPickMaster.Rows[0];
            StockID = drPickMaster["StockID"].ToString();
            ProjectType = drPickMaster["ProjectType"].ToString();
            PickType = drPickMaster["PickType"].ToString();
            SowingType = drPickMaster["SowingType"].ToString();
            CheckType = drPickMaster["CheckType"].ToString();

            if ("1" != ProjectType && "2" != ProjectType)
            {
                Result.IsOK = false;
                Result.Msg = "波次[" + WaveBillNo + "]的任务类型错误:" + ProjectType;
                return Result;
            }

            // The quantity query is keyed by company, wave and barcode; an empty result is
            // reported as the barcode not being on the wave.
            DataTable PickMatQty = DataAccess.ExecDataTableQuery(ConnString, string.Format(
                SQLStr.sqlOutMatCheck, SF(CompanyID), SF(WaveBillNo), SF(Barcode)));
            if (isNull(PickMatQty))
            {
                Result.IsOK = false;
                Result.Msg = "条码在波次内不存在:" + Barcode;
                return Result;
            }

            int Qty = Util.ToInt(PickMatQty.Rows[0]["Qty"].ToString());
            int PickQty = Util.ToInt(PickMatQty.Rows[0]["PickQty"].ToString());

            // A row with Qty 0 gets the same message as no row at all, and Msg then carries that
            // message rather than a pick count.
            if (Qty == 0)
            {
                Result.IsOK = false;
                Result.Msg = "条码在波次内不存在:" + Barcode;
                return Result;
            }

            Result.Msg = "" + PickQty + "";
            // The PickQty > 0 guard keeps a zero pick from counting as complete even if Qty also
            // converts to zero.
            if (Qty == PickQty && PickQty > 0)
            {
                Result.IsOK = true;
                return Result;
            }
            else
            {
                Result.IsOK = false;
                return Result;
            }
        }
        #endregion

        #region 复核类

        //URRFID重量复核完成
        public static BrivoVio.Model.BaseModel TransURCheckBoxsDetail(List<String[]> list0)
        {
            // Batch form of TransURCheckBoxDetail: each string array describes one box in the same
            // sixteen-position layout, and boxes are processed in order, each committed by its own
            // SaveCheckBoxInfo call. A refusal from the permission or pick-status check returns at
            // once, so earlier boxes stay checked and later ones are not tried. A failure inside
            // SaveCheckBoxInfo does not stop the loop; the result of the last box processed is
            // returned. The source-bill header update done by the single-box method is not done
            // here.
            BrivoVio.Model.BaseModel Result = new BrivoVio.Model.BaseModel();
            // An empty list skips the loop and returns the freshly created BaseModel unchanged.
            for (int i = 0; i < list0.Count; i++)
            {
                string[] list = list0[i];
                // Indexes 0 to 15 are read by position, so an array shorter than sixteen throws
                // IndexOutOfRangeException. Only the fields assigned below are filled; any other
                // URCheckBoxDetail member, such as isNeetSowing, keeps the value the model gives
                // it.
                URCheckBoxDetail boxDetial = new URCheckBoxDetail();
                //必填
                boxDetial.CompanyID = list[0].ToString().Trim();   //公司ID - 自动带出
                boxDetial.WaveBillNo = list[1].ToString().Trim();   //波次单号 - 自动带出
                boxDetial.SowingNo = list[2].ToString().Trim();   //播种位 - 自动带出
                boxDetial.BoxCode = list[3].ToString().Trim();   //箱号
                //非必填
                boxDetial.BoxSize = list[4].ToString().Trim();   //尺寸 
                boxDetial.BoxWeight = list[5].ToString().Trim();   //重量

                string TokenKey = list[6].ToString().Trim();//复核用途 
                string SourceBillNo = list[7].ToString().Trim();   //来源单号
                string SourceBillTypeID = list[8].ToString().Trim();   //来源单类型
                string TaskType = list[9].ToString().Trim();   //任务类型
                string StockID = list[10].ToString().Trim();   //仓库ID - 自动带出
                string PersonnelID = list[11].ToString().Trim();   //人员ID - 自动带出
                string Operator = list[12].ToString().Trim();   // 操作员 - 自动带出
                string CheckSowingNo = list[13].ToString().Trim();   //二次复核播种位
                string PrintPointID = list[14].ToString().Trim();   //打印点
                string IsChkSowing = list[15].ToString().Trim();

                // TokenKey "WMS_MaterialPick_Cust" asks spWMS_CheckPickTask, with module
                // WMS_MaterialBoxUp_Cust and OperType 6, whether checking is allowed. Any other
                // key instead requires that no person task for this source bill and task type has
                // a TaskStatus other than '2'.
                if ("WMS_MaterialPick_Cust" == TokenKey)
                {
                    IDbDataParameter[] parameters ={ 
                        GetDBParamString("@CompanyID", 50, boxDetial.CompanyID),
                        GetDBParamString("@BillNo", 50, boxDetial.WaveBillNo),
                        GetDBParamString("@ModuleCode", 50, "WMS_MaterialBoxUp_Cust"),
                        GetDBParamString("@SourceBillNo", 50, SourceBillNo),
                        GetDBParamString("@SourceBillTypeID", 50, SourceBillTypeID),
                        GetDBParamString("@OperType", 50, "6"),
                        GetDBParamString("@TaskType", 50, TaskType),
                        GetDBParamString("@StockID", 50, StockID),
                        GetDBParamString("@PersonnelID", 50, PersonnelID),
                        GetDBParamString("@Operator", 50, Operator),
                        GetDBParamString("@FormLang", 50, "cn")
                    };

                    //判断是否有复核的权限
                    DataSet ds = DataAccess.RunProc(ConnString, parameters, "spWMS_CheckPickTask");
                    // Any table returned by the permission procedure counts as a refusal, and the
                    // second column of its first row is the message.
                    if (ds.Tables.Count > 0)
                    {
                        Result.IsOK = false;
                        Result.Msg = ds.Tables[0].Rows[0][1].ToString();
                        return Result;
                    }
                }
                else
                {
                    string sqlTask = " " +
                    "\r\nSelect Top 1 1  From Wms_PickTaskPerson  " +
                    "\r\nWhere CompanyID = '{0}' and BillNo = '{1}'   " +
                    "\r\nand TaskType = '{2}'  and SourceBillNo = '{3}' " +
                    "\r\nand SourceBillTypeID = '{4}'    and TaskStatus <> '2' ";
                    DataTable table = DataAccess.ExecDataTableQuery(ConnString,
                        String.Format(sqlTask, SF(boxDetial.CompanyID), SF(boxDetial.WaveBillNo), SF(TaskType), SF(SourceBillNo), SF(SourceBillTypeID)));
                    // One unfinished person task for the source bill is enough to block the box
                    // with the 'not finished picking' message.
                    if (table.Rows.Count > 0)
                    {
                        Result.IsOK = false;
                        Result.Msg = "当前来源单还没有拣货完成";
                        return Result;
                    }
                }
                // Loads the box's lines of BoxType '5' on this wave. Qty is parsed as decimal and
                // converted to int, and Convert.ToInt32 rounds a fractional value to the nearest
                // even integer, so 2.5 becomes 2 and 3.5 becomes 4.
                string strSql = "\r\nSelect a.BarCode,a.Qty From Wms_MaterialBoxDetail a" +
                "\r\ninner join Wms_MaterialBoxMaster b" +
                "\r\non a.BoxID = b.BoxID and a.CompanyID = b.CompanyID" +
                "\r\nwhere a.CompanyID = '{0}' and a.WaveBillNo = '{1}' and b.BoxCode = '{2}' and a.BoxType = '5'";
                DataTable dt = DataAccess.ExecDataTableQuery(ConnString,
                    String.Format(strSql, SF(boxDetial.CompanyID), SF(boxDetial.WaveBillNo), SF(boxDetial.BoxCode)));
                List<BoxDetail> listBox = new List<BoxDetail>();
                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    BoxDetail bd = new BoxDetail();
                    bd.Barcode = dt.Rows[j][0].ToString().Trim();
                    decimal a1 = decimal.Parse(dt.Rows[j][1].ToString().Trim());
                    bd.Qty = Convert.ToInt32(a1);
                    listBox.Add(bd);
                }
                // An empty result means nothing was picked into this box on the wave, so no check
                // is attempted.
                if (listBox.Count <= 0)
                {
                    Result.IsOK = false;
                    Result.Msg = "请先拣货!";
                    return Result;
                }
                boxDetial.ListBoxDetail = listBox;
                // SaveCheckBoxInfo runs the whole check in its own transaction; its result
                // replaces the one built so far.
                Result = SaveCheckBoxInfo(boxDetial);
                if (Result.IsOK)
                {
                    // Only after a successful check is the pack-pick log flagged IsFlag '1' for
                    // CheckSowingNo, and a print order queued with PrintType WMS_PickPack, the box
                    // code as PrintData and PrintState '0'. Both statements run on their own calls
                    // after the check has committed.
                    string sqlInsertLog = "update Wms_LogPackPickBox set IsFlag = '1' where CompanyID = '{0}' and Billno = '{1}' and SowingNo = '{2}' and BoxCode = '{3}' and PersonnelID = '{4}'";
                    DataAccess.ExecuteNonQuery(ConnString, string.Format(sqlInsertLog,
                        SF(boxDetial.CompanyID), SF(boxDetial.WaveBillNo), SF(CheckSowingNo), SF(boxDetial.BoxCode), SF(PersonnelID)));
                    string insertOrder = @"
INSERT INTO Wms_Print_Order (CompanyID, StockID, PrintPointID, PrintType, PrintData, PrintState, PrintTime, CreateTime, ModifyDTM) values ('{0}', '{1}', '{2}','{3}', '{4}', '{5}', GetDate(), GetDate(), GetDate())";
                    DataAccess.ExecuteNonQuery(ConnString, string.Format(insertOrder, SF(boxDetial.CompanyID), SF(StockID), SF(PrintPointID), "WMS_PickPack", SF(boxDetial.BoxCode), "0"));
                }
            }
            return Result;
        }

        //调用WMS装箱  单独验重 播种和复核
        public static BrivoVio.Model.BaseModel TransURCheckBoxDetail(List<String[]> list0)
        {
            // Single-box check entry point: only list0[0] is read, with the same sixteen-position
            // layout as the batch method, so an empty list throws here. After the same permission
            // or pick-status gate and box-line load, it calls SaveCheckBoxInfo and, on success,
            // flags the pack log, queues a print order and sets WmsStatus 8 on the source move
            // request or sales shipment header.
            BrivoVio.Model.BaseModel Result = new BrivoVio.Model.BaseModel();
            string[] list = list0[0];
            URCheckBoxDetail boxDetial = new URCheckBoxDetail();
            //必填
            boxDetial.CompanyID = list[0].ToString().Trim();   //公司ID - 自动带出
            boxDetial.WaveBillNo = list[1].ToString().Trim();   //波次单号 - 自动带出
            boxDetial.SowingNo = list[2].ToString().Trim();   //播种位 - 自动带出
            boxDetial.BoxCode = list[3].ToString().Trim();   //箱号
            //非必填
            boxDetial.BoxSize = list[4].ToString().Trim();   //尺寸 
            boxDetial.BoxWeight = list[5].ToString().Trim();   //重量

            string TokenKey = list[6].ToString().Trim();//复核用途 
            string SourceBillNo = list[7].ToString().Trim();   //来源单号
            string SourceBillTypeID = list[8].ToString().Trim();   //来源单类型
            string TaskType = list[9].ToString().Trim();   //任务类型
            string StockID = list[10].ToString().Trim();   //仓库ID - 自动带出
            string PersonnelID = list[11].ToString().Trim();   //人员ID - 自动带出
            string Operator = list[12].ToString().Trim();   // 操作员 - 自动带出
            string CheckSowingNo = list[13].ToString().Trim();   //二次复核播种位
            string PrintPointID = list[14].ToString().Trim();   //打印点
            string IsChkSowing = list[15].ToString().Trim();

            // Same gate as in the batch method: the permission procedure for the
            // "WMS_MaterialPick_Cust" key, otherwise the requirement that every person task of the
            // source bill is at TaskStatus '2'.
            if ("WMS_MaterialPick_Cust" == TokenKey)
            {
                IDbDataParameter[] parameters ={ 
                                GetDBParamString("@CompanyID", 50, boxDetial.CompanyID),
								GetDBParamString("@BillNo", 50, boxDetial.WaveBillNo),
								GetDBParamString("@ModuleCode", 50, "WMS_MaterialBoxUp_Cust"),
								GetDBParamString("@SourceBillNo", 50, SourceBillNo),
								GetDBParamString("@SourceBillTypeID", 50, SourceBillTypeID),
								GetDBParamString("@OperType", 50, "6"),
								GetDBParamString("@TaskType", 50, TaskType),
								GetDBParamString("@StockID", 50, StockID),
								GetDBParamString("@PersonnelID", 50, PersonnelID),
								GetDBParamString("@Operator", 50, Operator),
								GetDBParamString("@FormLang", 50, "cn")
                        };

                //判断是否有复核的权限
                DataSet ds = DataAccess.RunProc(ConnString, parameters, "spWMS_CheckPickTask");
                // Any returned table is a refusal carrying the text in column 1 of its first row.
                if (ds.Tables.Count > 0)
                {
                    Result.IsOK = false;
                    Result.Msg = ds.Tables[0].Rows[0][1].ToString();
                    return Result;
                }
            }
            else
            {
                string sqlTask = " " +
                "\r\nSelect Top 1 1  From Wms_PickTaskPerson  " +
                "\r\nWhere CompanyID = '{0}' and BillNo = '{1}'   " +
                "\r\nand TaskType = '{2}'  and SourceBillNo = '{3}' " +
                "\r\nand SourceBillTypeID = '{4}'    and TaskStatus <> '2' ";
                DataTable table = DataAccess.ExecDataTableQuery(ConnString,
                    String.Format(sqlTask, SF(boxDetial.CompanyID), SF(boxDetial.WaveBillNo), SF(TaskType), SF(SourceBillNo), SF(SourceBillTypeID)));
                if (table.Rows.Count > 0)
                {
                    Result.IsOK = false;
                    Result.Msg = "当前来源单还没有拣货完成";
                    return Result;
                }
            }
            // Lines of BoxType '5' for this box on the wave; quantities pass through decimal and
            // Convert.ToInt32, which rounds to the nearest even integer.
            string strSql = "\r\nSelect a.BarCode,a.Qty From Wms_MaterialBoxDetail a" +
            "\r\ninner join Wms_MaterialBoxMaster b" +
            "\r\non a.BoxID = b.BoxID and a.CompanyID = b.CompanyID" +
            "\r\nwhere a.CompanyID = '{0}' and a.WaveBillNo = '{1}' and b.BoxCode = '{2}' and a.BoxType = '5'";
            DataTable dt = DataAccess.ExecDataTableQuery(ConnString,
                String.Format(strSql, SF(boxDetial.CompanyID), SF(boxDetial.WaveBillNo), SF(boxDetial.BoxCode)));
            List<BoxDetail> listBox = new List<BoxDetail>();
            for (int j = 0; j < dt.Rows.Count; j++)
            {
                BoxDetail bd = new BoxDetail();
                bd.Barcode = dt.Rows[j][0].ToString().Trim();
                decimal a1 = decimal.Parse(dt.Rows[j][1].ToString().Trim());
                bd.Qty = Convert.ToInt32(a1);
                listBox.Add(bd);
            }
            // No picked lines means the operator has to pick before the box can be checked.
            if (listBox.Count <= 0)
            {
                Result.IsOK = false;
                Result.Msg = "请先拣货!";
                return Result;
            }
            boxDetial.ListBoxDetail = listBox;
            // The check and packing are committed inside SaveCheckBoxInfo; the steps after this
            // line run only when it reports IsOK.
            Result = SaveCheckBoxInfo(boxDetial);
            if (Result.IsOK)
            {
                string sqlInsertLog = "update Wms_LogPackPickBox set IsFlag = '1' where CompanyID = '{0}' and Billno = '{1}' and SowingNo = '{2}' and BoxCode = '{3}' and PersonnelID = '{4}'";
                DataAccess.ExecuteNonQuery(ConnString, string.Format(sqlInsertLog,
                    SF(boxDetial.CompanyID), SF(boxDetial.WaveBillNo), SF(CheckSowingNo), SF(boxDetial.BoxCode), SF(PersonnelID)));
                string insertOrder = @"
INSERT INTO Wms_Print_Order (CompanyID, StockID, PrintPointID, PrintType, PrintData, PrintState, PrintTime, CreateTime, ModifyDTM) values ('{0}', '{1}', '{2}','{3}', '{4}', '{5}', GetDate(), GetDate(), GetDate())";
                DataAccess.ExecuteNonQuery(ConnString, string.Format(insertOrder, SF(boxDetial.CompanyID), SF(StockID), SF(PrintPointID), "WMS_PickPack", SF(boxDetial.BoxCode), "0"));


                // Only source bill types Inv_MovReq and Sal_Ship get a header status update; other
                // types are left as they are. Like the log and print statements, this runs after
                // SaveCheckBoxInfo has committed, so a failure here does not undo the check.
                if (SourceBillTypeID.Equals("Inv_MovReq"))
                {
                    string sqlInvMov = "Update SD_Inv_MoveReqMaster set WmsStatus = 8 where CompanyID = '{0}' and BillNo = '{1}'";
                    DataAccess.ExecuteNonQuery(ConnString, String.Format(sqlInvMov, SF(boxDetial.CompanyID), SF(SourceBillNo)));
                }
                else if (SourceBillTypeID.Equals("Sal_Ship"))
                {
                    string sqlInvMov = "Update SD_Sal_ShipMaster set WmsStatus = 8 where CompanyID = '{0}' and BillNo = '{1}'";
                    DataAccess.ExecuteNonQuery(ConnString, String.Format(sqlInvMov, SF(boxDetial.CompanyID), SF(SourceBillNo)));
                }
            }
            return Result;
        }

        public static BrivoVio.Model.BaseModel SaveCheckBoxInfo(URCheckBoxDetail boxDetail)
        {
            // Packs one checked box. A read phase on a plain connection validates the box, sowing
            // position, check task and barcodes. A write phase on one transaction then optionally
            // completes sowing through FinishSowing, rebuilds #BarcodeQty, asks
            // spWMS_GetBoxUpParam for the checkable lines and passes them to FinishOutCheck. The
            // transaction is committed only when both helpers report IsOK; any failure rolls it
            // back and returns their result.
            BrivoVio.Model.BaseModel Result = new BrivoVio.Model.BaseModel();

            // Trim is called on the raw properties outside any try block, so a null CompanyID,
            // WaveBillNo, SowingNo, BoxCode or PersonnelID throws NullReferenceException here.
            string CompanyID = boxDetail.CompanyID.Trim();
            string WaveBillNo = boxDetail.WaveBillNo.Trim();
            string SowingNo = boxDetail.SowingNo.Trim();
            string BoxCode = boxDetail.BoxCode.Trim();
            string PersonnelID = boxDetail.PersonnelID.Trim();
            string StockID = "";
            string ProjectType = "";
            string PickType = "";
            string SowingType = "";
            string CheckType = "";
            string SowingStorerID = "";
            string BoxSize = boxDetail.BoxSize;
            string BoxWeight = boxDetail.BoxWeight;
            string Operator = "";
            string sqlPersonCheck = ""; //播种任务的人员

            // PersonnelID, BoxSize and BoxWeight are not required by this check.
            if (isNull(CompanyID) || isNull(BoxCode) || isNull(WaveBillNo) || isNull(SowingNo))
            {
                Result.IsOK = false;
                Result.Msg = "必填参数不能为空004";
                return Result;
            }
            LgcComm.SaveErrorLog(ConnString, CompanyID, WaveBillNo, "SaveCheckBoxInfo_START", BoxCode, SowingNo);

            // Operator starts as the wave header's Operator and is replaced by the stock's
            // ManagerUserID when one is found below.
            string sql = "Select StockID,ProjectType,PickType,SowingType,CheckType,Operator From Wms_PickTaskMaster where CompanyID ={0} and BillNo ={1}";
            DataTable dtPickMaster = ExecutQuery(string.Format(sql, SPF(CompanyID), SPF(WaveBillNo)));
            if (isNull(dtPickMaster))
            {
                Result.IsOK = false;
                Result.Msg = "公司[" + CompanyID + "]中不存在波次[" + WaveBillNo + "]";
                return Result;
            }

            DataRow drPickMaster = dtPickMaster.Rows[0];
            StockID = drPickMaster["StockID"].ToString();
            ProjectType = drPickMaster["ProjectType"].ToString();
            PickType = drPickMaster["PickType"].ToString();
            SowingType = drPickMaster["SowingType"].ToString();
            CheckType = drPickMaster["CheckType"].ToString();
            Operator = drPickMaster["Operator"].ToString();

            // Only waves with ProjectType "1" or "2" continue; the value later selects the QC or
            // OC position in FinishSowing.
            if ("1" != ProjectType && "2" != ProjectType)
            {
                Result.IsOK = false;
                Result.Msg = "波次[" + WaveBillNo + "]的任务类型错误:" + ProjectType;
                return Result;
            }

            // #BarcodeQty and its INSERT batch are built once as text and run twice: on the read
            // connection to look up material data, and again on the transaction connection,
            // because a temp table exists only in the session that created it.
            string sqlCreateTable = " Create Table #BarcodeQty(Barcode varchar(99),Qty int) ";
            string sqlInsert = " Insert Into #BarcodeQty(Barcode,Qty) values ({0}, {1}) ";

            StringBuilder sbIst = new StringBuilder();
            DataTable dtMatInfo = null;

            string sqlPerson = "";
            // Read connection for all checks; it is closed in finally before the transaction
            // starts.
            IDbConnection conn = DataAccess.GetConn(ConnString);
            try
            {
                //检查箱号是否有效
                string sqlCheckBoxCode = "" +
                "\r\nSELECT a.BoxCode" +
                "\r\nFROM   Wms_MaterialBoxMaster a" +
                "\r\n       INNER JOIN Wms_MaterialBoxDetail b ON a.CompanyID = b.CompanyID AND a.BoxID = b.BoxID" +
                "\r\nWHERE  a.CompanyID = {0} AND a.StockID = {1} AND a.BoxCode = {2} AND b.BoxType = '3'" +
                "\r\n";
                // A box with any detail of BoxType '3' in this stock is taken as already checked;
                // IsAsk is set on that refusal, unlike the others in this method.
                string BoxUsed = ExecuteQueryString(conn, string.Format(sqlCheckBoxCode, SPF(CompanyID),
                    SPF(StockID), SPF(BoxCode)));
                if (!isNull(BoxUsed))
                {
                    Result.IsOK = false;
                    Result.IsAsk = true;
                    Result.Msg = "已经存在复核的箱号[" + BoxCode + "]";
                    return Result;
                }

                //获取操作员
                string sqlOper = " Select ManagerUserID From Wms_UseStock where CompanyID = {0} and  StockID = {1} ";
                string operResult = ExecuteQueryString(conn, string.Format(sqlOper, SPF(CompanyID), SPF(StockID)));
                // An empty ManagerUserID leaves the operator from the wave header in place.
                if (!isNull(operResult))
                {
                    Operator = operResult;
                }

                string sql1 = " Select StorerID From Wms_Bas_Storer where CompanyID ={0} and StockID ={1} and StorerCode ={2} ";
                // The scanned SowingNo is turned into its StorerID, which the later queries and
                // procedures use.
                SowingStorerID = ExecuteQueryString(conn, string.Format(sql1, SPF(CompanyID), SPF(StockID), SPF(SowingNo)));
                if (isNull(SowingStorerID))
                {
                    Result.IsOK = false;
                    Result.Msg = "仓库[" + CompanyID + "][" + StockID + "]中不存在播种位[" + SowingNo + "]!";
                    return Result;
                }

                // The UNION ALL looks for the position in the wave's pick details and in its out
                // details; a hit in either is enough.
                string sql2 = "" +
                "\r\nSelect top 1 SowingStorerID From Wms_PickTaskPickDetail where CompanyID ={0} and BillNo={1} and SowingStorerID ={2} " +
                "\r\nunion all" +
                "\r\nSelect top 1 SowingStorerID From Wms_PickTaskOutDetail where CompanyID ={0} and BillNo={1} and SowingStorerID ={2}" +
                "\r\n";
                string sowingStorer = ExecuteQueryString(conn, string.Format(sql2, SPF(CompanyID), SPF(WaveBillNo), SPF(SowingStorerID)));
                if (isNull(sowingStorer))
                {
                    Result.IsOK = false;
                    Result.Msg = "播种位[" + SowingNo + "]在波次[" + WaveBillNo + "]中不存在!";
                    return Result;
                }

                // Lists the source bills served by this position. Each is wrapped in quotes and
                // joined with commas into an IN list; example: bills S1 and S2 give 'S1','S2' once
                // the trailing comma is trimmed.
                DataTable dtVendCustID = ExecutQuery(string.Format(SQLStr.sqlGetCustAndSourceBySowingStorerID,
                SF(CompanyID), SF(WaveBillNo), SF(SowingStorerID)));
                //检查复核播种位是否完成
                string strSourceBillNo = "";
                foreach (DataRow dr in dtVendCustID.Rows)
                {
                    strSourceBillNo += "'" + SF(dr["SourceBillNo"].ToString()) + "',";
                }
                strSourceBillNo = strSourceBillNo.Trim(',');
                // With no source bills the finished-check test is skipped entirely.
                if (!isNull(strSourceBillNo))
                {
                    string sqlTaskFinish = "\r\nSELECT TOP 1 1 " +
                    "\r\nFROM   Wms_PickTaskPerson a" +
                    "\r\nWHERE  CompanyID = {0}" +
                    "\r\nAND    BillNo = {1}" +
                    "\r\nAND    TaskType = '5'" +
                    "\r\nAND    TaskStatus = '2'" +
                    "\r\nAND    SourceBillNo IN ({2})\r\n";
                    string checkPersonnelID = ExecuteQueryString(conn, string.Format(sqlTaskFinish,
                        SPF(CompanyID), SPF(WaveBillNo), strSourceBillNo));
                    // A check task (TaskType '5') already at TaskStatus '2' for any of those bills
                    // blocks further packing at this position.
                    if ("1" == checkPersonnelID)
                    {
                        Result.IsOK = false;
                        Result.Msg = "播种位[" + SowingNo + "]已经复核完成,不能再装箱!";
                        return Result;
                    }
                }

                // Each line must have a barcode and a quantity above zero; valid lines are
                // appended to the #BarcodeQty insert batch, and the first invalid one ends the
                // call.
                foreach (BoxDetail detail in boxDetail.ListBoxDetail)
                {
                    string Barcode = detail.Barcode;
                    int Qty = detail.Qty;

                    if (isNull(Barcode))
                    {
                        Result.IsOK = false;
                        Result.Msg = "条码不能为空!";
                        return Result;
                    }

                    if (Qty <= 0)
                    {
                        Result.IsOK = false;
                        Result.Msg = "数量必须大于0!";
                        return Result;
                    }
                    sbIst.AppendFormat(sqlInsert, SPF(Barcode), Qty);
                }
                // Creates and fills #BarcodeQty on the read connection so the material lookup
                // below can join it.
                ExecuteNonQuery(conn, sqlCreateTable);
                ExecuteNonQuery(conn, sbIst.ToString());

                // LEFT JOINs keep every scanned barcode, so a row with a null MaterialID names a
                // barcode missing from SD_Mat_MaterialSize. This table is what FinishSowing
                // receives; it is replaced by the procedure result before FinishOutCheck.
                string MatInfo = "" +
                "\r\nSELECT b.MaterialID, c.MaterialCode, c.MaterialShortName, b.SizeID, d.SizeName, a.BarCode, a.Qty" +
                "\r\nFROM   #BarcodeQty a" +
                "\r\n       LEFT JOIN SD_Mat_MaterialSize b ON a.Barcode = b.Barcode" +
                "\r\n       LEFT JOIN SD_Mat_Material c ON b.MaterialID = c.MaterialID" +
                "\r\n       LEFT JOIN SD_Mat_Size d ON b.SizeID = d.SizeID" +
                "\r\n";
                dtMatInfo = ExecutQuery(conn, MatInfo);
                DataRow[] drsErr = dtMatInfo.Select(" MaterialID is null ");
                if (drsErr != null && drsErr.Length != 0)
                {
                    // Only the first unknown barcode is reported, even when several are missing.
                    string strErrorBarcode = drsErr[0]["BarCode"].ToString();
                    return ErrorMsg("条码[" + strErrorBarcode + "]不存在");
                }

                if (isNull(dtMatInfo))
                {
                    Result.IsOK = false;
                    Result.Msg = "服务端错误003:连接货品信息错误,null!";
                    return Result;
                }
                //获取复核任务的人员,必定存在
                string sqlCheckPerson = " Select PersonnelID From Wms_PickTaskPerson " +
                " where CompanyID ={0} and BillNo ={1} and TaskType = '5' ";
                // The check task's PersonnelID (TaskType '5') is the person passed to
                // FinishOutCheck; a wave without a check task is refused.
                sqlPerson = ExecuteQueryString(conn, string.Format(sqlCheckPerson, SPF(CompanyID), SPF(WaveBillNo)));
                if (isNull(sqlPerson))
                {
                    Result.IsOK = false;
                    Result.Msg = "波次[" + WaveBillNo + "]没有找到复核任务!";
                    return Result;
                }

                //判断是否自动播种完成,如果波次分播 播拣分离没有播种的话再这里播种完成状态
                if (ProjectType == "2" && PickType == "0")
                {
                    boxDetail.isNeetSowing = 0;
                }
                if (boxDetail.isNeetSowing == 1)
                {
                    //获取播种任务的人员,可能存在不存在
                    string sqlCheckSowPerson = " Select PersonnelID From Wms_PickTaskPerson " +
                    " where CompanyID ={0} and BillNo ={1} and TaskType = '3' ";
                    sqlPersonCheck = ExecuteQueryString(conn, string.Format(sqlCheckSowPerson, SPF(CompanyID), SPF(WaveBillNo)));
                    if (isNull(sqlPersonCheck))
                    {
                        Result.IsOK = false;
                        Result.Msg = "波次[" + WaveBillNo + "]没有找到播种任务!";
                        return Result;
                    }
                }

            }
            catch (Exception err)
            {
                // Exceptions in the read phase become a failed result before any transaction
                // exists.
                Result.IsOK = false;
                Result.Msg = err.Message;
                return Result;
            }
            finally
            {
                DataAccess.Close(conn);
            }

            // Write phase: sowing, temp table, packing parameters and packing all run on this one
            // transaction.
            using (IDbConnection conn1 = DataAccess.GetConn(ConnString))
            {
                IDbTransaction tran = DataAccess.OpenTrans(conn1);
                try
                {
                    //判断是否自动播种完成,如果波次分播 播拣分离没有播种的话再这里播种完成状态
                    if (ProjectType == "2" && PickType == "0")
                    {
                        boxDetail.isNeetSowing = 0;
                    }

                    if (boxDetail.isNeetSowing == 1)
                    {
                        // Sowing is completed before the box is packed, in the same transaction,
                        // so a packing failure also undoes the sowing.
                        Result = FinishSowing(tran, CompanyID, StockID, WaveBillNo, ProjectType, SowingStorerID,
                            Operator, sqlPersonCheck, dtMatInfo, BoxCode);
                        if (!Result.IsOK)
                        {
                            tran.Rollback();
                            return Result;
                        }
                    }

                    // Recreates #BarcodeQty in this session; the copy built on the read connection
                    // is not visible here.
                    DataAccess.TranExecuteNonQuery(tran, sqlCreateTable);//建表
                    DataAccess.TranExecuteNonQuery(tran, sbIst.ToString());//建临时表

                    IDbDataParameter[] parametersBoxUp = {  GetDBParamString("@CompanyID",50,CompanyID),
                                                            GetDBParamString("@StockID",50,StockID),
                                                            GetDBParamString("@WaveBillNo",50,WaveBillNo),
                                                            GetDBParamString("@SowingStorerID",50,SowingStorerID)
                    };
                    //获取入参数
                    DataSet ds = DataAccess.TranRunProc("spWMS_GetBoxUpParam", parametersBoxUp, tran);
                    // spWMS_GetBoxUpParam returns the lines to pack with the columns
                    // FinishOutCheck reads, such as BillNo, MaterialID, VendCustID, SourceBillNo
                    // and SowingStorerID.
                    dtMatInfo = ds.Tables[0];
                    if (isNull(dtMatInfo))
                    {
                        tran.Rollback();
                        Result.IsOK = false;
                        Result.Msg = "服务端错误003:获取可复核明细错误,null!";
                        return Result;
                    }
                    // An ErrorMsg column in the first table is a refusal; its first row's text
                    // becomes the message after rollback.
                    if (dtMatInfo.Columns.Contains("ErrorMsg"))
                    {
                        tran.Rollback();
                        Result.IsOK = false;
                        Result.Msg = dtMatInfo.Rows[0]["ErrorMsg"].ToString();
                        return Result;
                    }


                    // The wave's CheckType is passed into FinishOutCheck's SowingType parameter
                    // and selects the packing procedure there.
                    Result = FinishOutCheck(tran, CompanyID, StockID, WaveBillNo, CheckType, Operator,
                        sqlPerson, BoxCode, BoxSize, BoxWeight, dtMatInfo);


                    if (!Result.IsOK)
                    {
                        tran.Rollback();
                        return Result;
                    }

                    // Commit is reached only when sowing, when done, and packing both reported
                    // IsOK.
                    tran.Commit();
                }
                catch (Exception err)
                {
                    tran.Rollback();

                    Result.IsOK = false;
                    Result.Msg = err.Message;
                    return Result;
                }
                finally
                {
                    DataAccess.Close(conn1);
                }
            }
            // The end marker is written only after a commit; every failure path returns before it.
            LgcComm.SaveErrorLog(ConnString, CompanyID, WaveBillNo, "SaveCheckBoxInfo_END", BoxCode, SowingNo); 
            return Result;
        }

        //完成播种
        public static BrivoVio.Model.BaseModel FinishSowing(IDbTransaction tran, string CompanyID, string StockID,
            string WaveBillNo, string ProjectType, string SowingStorerID,
            string UserID, string PersonnelID, DataTable dtMatInfo, string BoxCode)
        {
            // Completes sowing for one position inside the caller's transaction. It picks the
            // source position by project type, writes one #MaterialSowing INSERT per material row,
            // and runs spWMS_UpdateSowingInfo or spWMS_UpdateSowingInfo2 with that batch as
            // @SowSql. A returned table with rows, or a @RetVal of -1, becomes a failure that the
            // caller rolls back.
            BrivoVio.Model.BaseModel Result = new BrivoVio.Model.BaseModel();

            string strMove = "1";
            string storer = "";
            string BoxID = "";

            // ProjectType "1" uses OperType "0", the position coded 'QC' and the BoxID of this box
            // on the wave; any other type uses OperType "1", the position coded 'OC' and an empty
            // BoxID. These lookups run on ConnString without the transaction.
            if ("1" == ProjectType)
            {
                strMove = "0";

                string sqlGetStorer = " Select StorerID From Wms_Bas_Storer where CompanyID ={0} and StockID ={1} and StorerCode ='QC' ";

                storer = ExecuteQueryString(string.Format(sqlGetStorer, SPF(CompanyID), SPF(StockID)));

                string sqlBoxID = "SELECT a.BoxID " +
                    "FROM   Wms_MaterialBoxMaster a" +
                    "  INNER JOIN Wms_MaterialBoxDetail b" +
                    "   ON a.CompanyID = b.CompanyID" +
                    "   AND a.BoxID = b.BoxID " +
                    "WHERE  a.CompanyID = {0} AND a.BoxCode = {1} AND b.WaveBillNo = {2}";

                BoxID = ExecuteQueryString(string.Format(sqlBoxID, SPF(CompanyID), SPF(BoxCode), SPF(WaveBillNo)));
            }
            else
            {
                strMove = "1";

                string sqlGetStorer = " Select StorerID From Wms_Bas_Storer where CompanyID ={0} and StockID ={1} and StorerCode ='OC' ";

                storer = ExecuteQueryString(string.Format(sqlGetStorer, SPF(CompanyID), SPF(StockID)));

                BoxID = "";
            }

            // Without the QC or OC position for this stock there is no source position to sow
            // from, so the call is refused.
            if (isNull(storer))
            {
                Result.IsOK = false;
                Result.Msg = "仓库[" + CompanyID + "][" + StockID + "]中的OC或QC储位不存在!";
                return Result;
            }

            // {2} OldStorerID is the QC or OC position, while {3} and {4} both receive
            // SowingStorerID, so expected and actual sowing positions are the same. Qty {11} goes
            // in unquoted and Sequence and BoxSequence stay empty.
            string strSql = "" +
            "\r\nINSERT INTO #MaterialSowing(CompanyID, BillNo, OperType, Sequence, OldStorerID, ExpSowingStorerID, SowingStorerID, MaterialID," +
            "\r\n              MaterialCode, MaterialShortName, UnitID, SizeID, SizeName, BarCode, BoxID, BoxSequence, Qty )" +
            "\r\n  SELECT {0} CompanyID, {1} BillNo, {12} OperType, '' Sequence," +
            "\r\n         {2} OldStorerID, {3} ExpSowingStorerID, {4} SowingStorerID, {5} MaterialID," +
            "\r\n         {6} MaterialCode, {7} MaterialShortName, '' UnitID, {8} SizeID," +
            "\r\n         {9} SizeName, {10} BarCode, {13} BoxID, '' BoxSequence, {11} Qty" +
            "\r\n";


            StringBuilder sbIst = new StringBuilder();
            //数据处理,1(条码)->可能多个装箱明细,1(单据行)->多个条码明细; 下面的处理 N(条码明细)-> 单据单据明细行是N:1 的关系.
            foreach (DataRow dr in dtMatInfo.Rows)
            {
                string MaterialID = dr["MaterialID"].ToString();
                string MaterialCode = dr["MaterialCode"].ToString();
                string MaterialShortName = dr["MaterialShortName"].ToString();
                string SizeID = dr["SizeID"].ToString();
                string SizeName = dr["SizeName"].ToString();
                string BarCode = dr["BarCode"].ToString();
                string Qty = dr["Qty"].ToString();

                // One row is appended per material row, so a barcode repeated across rows yields
                // repeated sowing rows.
                sbIst.AppendFormat(strSql, SPF(CompanyID), SPF(WaveBillNo),
                    SPF(storer), SPF(SowingStorerID), SPF(SowingStorerID), SPF(MaterialID),
                    SPF(MaterialCode), SPF(MaterialShortName), SPF(SizeID),
                    SPF(SizeName), SPF(BarCode), Qty, SPF(strMove), SPF(BoxID));
            }

            // @Operator receives the caller's operator and @PersonnelID the sowing-task person;
            // @SowSql carries the INSERT batch.
            IDbDataParameter[] parameters ={ 
                                    GetDBParamString("@CompanyID", 50, CompanyID),
                                    GetDBParamString("@StockID", 50, StockID),
                                    GetDBParamString("@PersonnelID", 50, PersonnelID),
                                    GetDBParamString("@Operator", 50, UserID),
                                    GetDBParamString("@FormLang", 50, "CN"),
                                    GetDBParamString("@SowSql", 0, sbIst.ToString()),
                                    DataAccess.CreateInOutParam<int>("@RetVal", DbType.Int32, 0,1)
            };

            string[] outParameter = { "@RetVal" };//输出参数

            // A wave with CheckType '4' or '5' uses spWMS_UpdateSowingInfo2 (sowing posted to
            // inventory, per the inline note); any other CheckType uses spWMS_UpdateSowingInfo.
            // This lookup also runs outside the transaction.
            string sql = "Select Top 1 1  from Wms_PickTaskMaster where CompanyID = '{0}' and StockID = '{1}' and BillNo = '{2}' and CheckType in ('4','5')";
            DataTable tb = DataAccess.ExecDataTableQuery(ConnString, string.Format(sql, SF(CompanyID), SF(StockID), SF(WaveBillNo)));

            //判断是否播种转库存
            DataSet ds;
            if (tb.Rows.Count > 0)
            {
                ds = DataAccess.TranRunProc("spWMS_UpdateSowingInfo2", parameters, tran, outParameter, out outParameter);
            }
            else
            {
                ds = DataAccess.TranRunProc("spWMS_UpdateSowingInfo", parameters, tran, outParameter, out outParameter);
            }
            // Any returned row is treated as an error and read with GetFirst; only an empty result
            // is then judged by @RetVal.
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                Result.IsOK = false;
                Result.Msg = GetFirst(ds);
                return Result;
            }
            else
            {
                // Exactly "-1" fails; every other @RetVal passes.
                if (outParameter[0].ToString() == "-1")
                {
                    Result.IsOK = false;
                    Result.Msg = "保存播种明细失败005!";
                    return Result;
                }
            }
            return Result;
        }

        //完成复核
        public static BrivoVio.Model.BaseModel FinishOutCheck(IDbTransaction tran, string CompanyID, string StockID,
            string WaveBillNo, string SowingType, string UserID, string PersonnelID
            , string BoxCode, string BoxSize, string BoxWeight, DataTable dtMatInfo)
        {
            // Packs the checked lines into the box inside the caller's transaction. Each row of
            // dtMatInfo becomes one #MaterialTable INSERT carrying the box size and weight, and
            // the batch goes as @Sql to a packing procedure chosen by the SowingType argument: "0"
            // selects spWMS_SowingOutBoxDetail and "1" spWMS_SowingOutBoxDetail_Cust. Any other
            // value is refused without calling a procedure.
            BrivoVio.Model.BaseModel Result = new BrivoVio.Model.BaseModel();

            string strSql = "" +
            "\r\nINSERT INTO #MaterialTable(CompanyID, BillNo, MaterialID, MaterialCode, MaterialShortName, SizeID, BarCode, SizeName, UnitID, Qty," +
            "\r\n              VendCustID, SourceBillNo, SourceBillTypeID, VendCustAddress, SowingStorerID, BoxSize, BoxWeight)" +
            "\r\n  SELECT {0} CompanyID, {1} BillNo, {2} MaterialID, {3} MaterialCode," +
            "\r\n         {4} MaterialShortName, {5} SizeID, {6} BarCode, {7} SizeName," +
            "\r\n         '' UnitID, {8} Qty, {9} VendCustID, {10} SourceBillNo," +
            "\r\n         {11} SourceBillTypeID, '' VendCustAddress, {12} SowingStorerID, {13} BoxSize, {14} BoxWeight" +
            "\r\n";

            StringBuilder sbIst = new StringBuilder();
            //数据处理,1(条码)->可能多个装箱明细
            foreach (DataRow dr in dtMatInfo.Rows)
            {
                string BillNo = dr["BillNo"].ToString();
                string MaterialID = dr["MaterialID"].ToString();
                string MaterialCode = dr["MaterialCode"].ToString();
                string MaterialShortName = dr["MaterialShortName"].ToString();
                string SizeID = dr["SizeID"].ToString();
                string BarCode = dr["BarCode"].ToString();
                string Qty = dr["Qty"].ToString();
                string VendCustID = dr["VendCustID"].ToString();
                string SourceBillNo = dr["SourceBillNo"].ToString();
                string SourceBillTypeID = dr["SourceBillTypeID"].ToString();
                string SowingStorerID = dr["SowingStorerID"].ToString();

                // SizeName is written as an empty value in every row and Qty goes in unquoted;
                // BoxSize and BoxWeight are repeated on each line of the box.
                sbIst.AppendFormat(strSql, SPF(CompanyID), SPF(BillNo), SPF(MaterialID),
                    SPF(MaterialCode), SPF(MaterialShortName), SPF(SizeID),
                    SPF(BarCode), SPF(""), Qty,
                    SPF(VendCustID), SPF(SourceBillNo), SPF(SourceBillTypeID)
                    , SPF(SowingStorerID), SPF(BoxSize), SPF(BoxWeight));
            }

            // @RetVal comes first and is the value read back through outParameter; @BoxCode ties
            // the packed lines to the scanned box.
            IDbDataParameter[] parameters ={ 
                                    DataAccess.CreateInOutParam<int>("@RetVal", DbType.Int32, 0,1),
                                    GetDBParamString("@Sql", 50, sbIst.ToString()),
                                    GetDBParamString("@CompanyID", 50, CompanyID),
                                    GetDBParamString("@StockID", 50, StockID),
                                    GetDBParamString("@PersonnelID", 50, PersonnelID),
                                    GetDBParamString("@Operator", 50, UserID),
                                    GetDBParamString("@FormLang", 50, "CN"),
                                    GetDBParamString("@BoxCode", 50, BoxCode)
            };
            string[] outParameter = { "@RetVal" };//输出参数  

            //按储位复核
            if ("0" == SowingType)
            {
                DataSet dsRet = DataAccess.TranRunProc("spWMS_SowingOutBoxDetail", parameters,
                    tran, outParameter, out outParameter);
                if (outParameter[0].ToString() == "-1")
                {
                    if (dsRet.Tables[0].Columns.Contains("DifQty"))
                    {
                        return ErrorMsg("复核装箱数量有问题");
                    }
                    else if (dsRet.Tables[0].Columns.Contains("StorerQty"))
                    {
                        return ErrorMsg("复核装箱存在库存不足的情况");
                    }
                    else
                    {
                        return ErrorMsg("装箱失败1058!");
                    }
                }
            }
            else if ("1" == SowingType)
            {
                DataSet dsRet = DataAccess.TranRunProc("spWMS_SowingOutBoxDetail_Cust", parameters,
                    tran, outParameter, out outParameter);
                // Same result handling as the "0" branch, with its own number in the generic
                // message.
                if (outParameter[0].ToString() == "-1") //验证都交给存储过程了
                {
                    if (dsRet.Tables[0].Columns.Contains("DifQty"))
                    {
                        return ErrorMsg("复核装箱数量有问题");
                    }
                    else if (dsRet.Tables[0].Columns.Contains("StorerQty"))
                    {
                        return ErrorMsg("复核装箱存在库存不足的情况");
                    }
                    else
                    {
                        return ErrorMsg("装箱失败1078!");
                    }
                }
            }
            else
            {
                // Any SowingType other than "0" or "1" is refused with a message naming neither
                // by-source-bill nor by-partner checking.
                return ErrorMsg("波次错误: 不是按来源单复核也不是按往来单位复核!");
            }

            return Result;
        }

        //完成复核
        public static BrivoVio.Model.BaseModel OutCheckComfirm(string CompanyID, string WaveBillNo, string SowingNo)
        {
            // Closes checking for one sowing position. It requires every pick line there to be
            // sown and every box to match the picked quantity, marks the pick tasks of the
            // position's source bills done when their totals match, refuses if receiving or
            // picking is still open, and finally sets the wave's sowing tasks and the check tasks
            // of those source bills to TaskStatus '2'. Each statement runs on its own call without
            // a shared transaction.
            BrivoVio.Model.BaseModel Result = new BrivoVio.Model.BaseModel();
            if (isNull(CompanyID) || isNull(WaveBillNo) || isNull(SowingNo))
            {
                return ErrorMsg("必填参数不能为空!1097");
            }

            string StockID = "";
            string ProjectType = "";
            string PickType = "";
            string SowingType = "";
            string CheckType = "";

            string StorerID = "";

            // Wave header lookup: an unknown wave or a ProjectType other than "1" or "2" is
            // refused.
            string sql = "Select StockID,ProjectType,PickType,SowingType,CheckType From Wms_PickTaskMaster where CompanyID ={0} and BillNo ={1}";
            DataTable dtPickMaster = ExecutQuery(string.Format(sql, SPF(CompanyID), SPF(WaveBillNo)));
            if (isNull(dtPickMaster))
            {
                Result.IsOK = false;
                Result.Msg = "公司[" + CompanyID + "]中不存在波次[" + WaveBillNo + "]";
                return Result;
            }

            DataRow drPickMaster = dtPickMaster.Rows[0];
            StockID = drPickMaster["StockID"].ToString();
            ProjectType = drPickMaster["ProjectType"].ToString();
            PickType = drPickMaster["PickType"].ToString();
            SowingType = drPickMaster["SowingType"].ToString();
            CheckType = drPickMaster["CheckType"].ToString();

            if ("1" != ProjectType && "2" != ProjectType)
            {
                Result.IsOK = false;
                Result.Msg = "波次[" + WaveBillNo + "]的任务类型错误:" + ProjectType;
                return Result;
            }

            sql = " Select StorerID From Wms_Bas_Storer where CompanyID ={0} and StockID ={1} and StorerCode ={2} ";
            // The scanned SowingNo is turned into the StorerID that the pick lines hold as
            // SowingStorerID.
            StorerID = ExecuteQueryString(string.Format(sql, SPF(CompanyID), SPF(StockID), SPF(SowingNo)));
            if (isNull(StorerID))
            {
                Result.IsOK = false;
                Result.Msg = "仓库[" + CompanyID + "][" + StockID + "]中不存在播种位[" + SowingNo + "]!";
                return Result;
            }

            //Check是否还有未复核取数
            string strSql = "\r\nSELECT Top 1 1" +
            "\r\nFROM   Wms_PickTaskPickDetail" +
            "\r\nWHERE  CompanyID = {0}" +
            "\r\nAND    BillNo = {1}" +
            "\r\nAND    SowingStorerID = {2}" +
            "\r\nAND    SowingQty < PickQty\r\n";
            // The query returns 1 when any pick line at this position has SowingQty below PickQty;
            // Count == 1 then blocks completion.
            int Count = DataAccess.ExecuteScalar<int>(ConnString, string.Format(strSql,
                SPF(CompanyID), SPF(WaveBillNo), SPF(StorerID)));

            if (Count == 1)
            {
                return ErrorMsg("还有拣货数量没有复核,不能复核完成!");
            }

            // sqlGetPickSowDiff compares the boxed quantity with the picked quantity at the
            // position; an empty result means nothing was picked there.
            DataTable dtPickSow = ExecutQuery(string.Format(SQLStr.sqlGetPickSowDiff,
                    SF(CompanyID), SF(WaveBillNo), SF(StorerID)));
            if (isNull(dtPickSow))
            {
                return ErrorMsg("波次[" + WaveBillNo + "]播种位[" + SowingNo + "]没有拣货数量!");
            }

            DataRow drPickSow = dtPickSow.Rows[0];
            //代表箱子和取数尚且不一致
            int BoxDif = Util.ToInt(drPickSow["BoxDif"].ToString());
            // BoxDif above zero means some picked quantity is not yet in a checked box; example:
            // 10 picked and 8 boxed gives BoxDif 2 and a refusal.
            if (BoxDif > 0)
            {
                return ErrorMsg("波次[" + WaveBillNo + "]播种位[" + SowingNo + "]还有数量没有复核!");
            }

            // Source bills served by this position become a quoted, comma-separated IN list used
            // by the status statements below.
            DataTable dtVendCustID = ExecutQuery(string.Format(SQLStr.sqlGetCustAndSourceBySowingStorerID,
                SF(CompanyID), SF(WaveBillNo), SF(StorerID)));
            if (isNull(dtVendCustID))
            {
                return ErrorMsg("获取往来单位/来源单失败! dtVendCustID");
            }

            string strSourceBillNo = "";
            foreach (DataRow dr in dtVendCustID.Rows)
            {
                strSourceBillNo += "'" + SF(dr["SourceBillNo"].ToString()) + "',";
            }
            strSourceBillNo = strSourceBillNo.Trim(',');

            // The batch sums PickQty and Qty over all pick lines of those source bills on the wave
            // and marks their pick tasks (TaskType '2') done only when the sums match. Example:
            // Qty 10 and PickQty 10 closes them; PickQty 9 leaves them open, and the pick check
            // below then refuses.
            string sqlFinishPick = "" +
            "\r\nDECLARE @PickQty INT" +
            "\r\nDECLARE @Qty INT" +
            "\r\n" +
            "\r\nSELECT @PickQty = sum(PickQty)," +
            "\r\n       @Qty     = sum(Qty)" +
            "\r\nFROM Wms_PickTaskPickDetail" +
            "\r\nWHERE CompanyID = '{0}' AND BillNo = '{1}' AND SourceBillNo IN ({2})" +
            "\r\n" +
            "\r\nIF @Qty = @PickQty" +
            "\r\n  BEGIN" +
            "\r\n    UPDATE a" +
            "\r\n    SET    TaskStatus = '2'" +
            "\r\n    FROM   Wms_PickTaskPerson a" +
            "\r\n    WHERE  CompanyID = '{0}' AND BillNo = '{1}' AND TaskType = '2' AND SourceBillNo IN ({2})" +
            "\r\n  END" +
            "\r\n";
            DataAccess.ExecuteNonQuery(ConnString, string.Format(sqlFinishPick, SF(CompanyID), SF(WaveBillNo), strSourceBillNo));

            //外仓
            if ("1" == ProjectType)
            {
               
                //检查收货完成状态
                string sqlStatus = "SELECT TaskStatus " +
                "FROM   Wms_PickTaskPerson " +
                "WHERE  CompanyID = {0} " +
                "AND    BillNo = {1} " +
                "AND    TaskType = '0'  AND isnull(TaskStatus,'0') in ('0','1') ";
                // For ProjectType "1", any receiving task (TaskType '0') on the wave with status
                // 0, 1 or null blocks completion; both project types then require the pick tasks
                // of these source bills to be finished.
                string strReceiptStatus = ExecuteQueryString(string.Format(sqlStatus, SPF(CompanyID), SPF(WaveBillNo)));
                if (!isNull(strReceiptStatus))
                {
                    return ErrorMsg("收货任务还没有完成不能完成复核! " + WaveBillNo);
                }

                //检查拣货完成状态
                string sqlPickStatus = "SELECT TaskStatus " +
                "FROM   Wms_PickTaskPerson " +
                "WHERE  CompanyID = {0} " +
                "AND    BillNo = {1} " +
                "AND  TaskType = '2'  AND isnull(TaskStatus,'0') in ('0','1') " +
                "AND SourceBillNo in ({2}) ";
                // A pick task of these source bills still at status 0, 1 or null means the totals
                // above did not match.
                string strPickStatus = ExecuteQueryString(string.Format(sqlPickStatus, SPF(CompanyID), SPF(WaveBillNo), strSourceBillNo));
                if (!isNull(strPickStatus))
                {
                    return ErrorMsg("拣货任务还没有完成不能完成复核! " + WaveBillNo);
                }
            }
            else
            {
                //检查拣货完成状态
                string sqlPickStatus = "SELECT TaskStatus " +
                "FROM   Wms_PickTaskPerson " +
                "WHERE  CompanyID = {0} " +
                "AND  BillNo = {1} " +
                "AND TaskType = '2'  AND isnull(TaskStatus,'0') in ('0','1') " +
                " AND SourceBillNo in ({2}) ";//(波次单通过来源单校验)
                // The same pick-task requirement applies to ProjectType "2", limited to this
                // position's source bills.
                string strPickStatus = ExecuteQueryString(string.Format(sqlPickStatus, SPF(CompanyID), SPF(WaveBillNo), strSourceBillNo));
                if (!isNull(strPickStatus))
                {
                    return ErrorMsg("拣货任务还没有完成不能完成复核! " + WaveBillNo);
                }
            } 

            //检查复核完成状态
            string sqlFinishStatus = "" +
            "\r\n--完成播种状态" +
            "\r\nUPDATE a" +
            "\r\nSET    a.TaskStatus = '2',EndDate = getdate()" +
            "\r\nFROM   Wms_PickTaskPerson a" +
            "\r\nWHERE  CompanyID = {0}" +
            "\r\nAND    BillNo = {1}" +
            "\r\nAND    TaskType = '3'" +
            "\r\n" +
            "\r\n--完成复核状态" +
            "\r\nUPDATE a" +
            "\r\nSET    a.TaskStatus = '2',EndDate = getdate()" +
            "\r\nFROM   Wms_PickTaskPerson a" +
            "\r\nWHERE  CompanyID = {0}" +
            "\r\nAND    BillNo = {1}" +
            "\r\nAND    TaskType = '5'" +
            "\r\nAND    SourceBillNo IN ({2})\r\n";
            // Sowing tasks are closed for the whole wave, check tasks only for this position's
            // source bills, and both get EndDate set to the current time.
            DataAccess.ExecuteNonQuery(ConnString, string.Format(sqlFinishStatus, SPF(CompanyID), SPF(WaveBillNo),strSourceBillNo));

            return Result;
        }

        public static BrivoVio.Model.TableModel CheckBoxIsTransfer(string CompanyID, string StockID, string BoxCode)
        {
            // Used when a box is scanned for a stock transfer. It refuses a box whose
            // two-character prefix is configured with IsTransfer other than 1 for the same company
            // and stock, then returns the rows of the MaterialTransferStock_GetBoxDetialIsTransfer
            // operation as Result.table. Success sets IsOK and IsAsk true with an empty Msg;
            // refusals set IsOK false.
            BrivoVio.Model.TableModel Result = new BrivoVio.Model.TableModel();


            //检查不可转仓的箱号是否存储该单据中
            string strBoxIsTransfer = @"
SELECT TOP 1 1 FROM dbo.Wms_MaterialBoxMaster A
INNER JOIN dbo.Wms_Bas_BoxPrefix C ON C.CompanyID = A.CompanyID AND C.StockID = A.StockID AND C.BoxPrefixCode = SUBSTRING(A.BoxCode,1,2)
WHERE A.CompanyID = '{0}' AND A.BoxCode = '{1}' AND A.StockID = '{2}' AND C.IsTransfer <> 1
";
            // TOP 1 1 yields 1 only when the box exists with a prefix row whose IsTransfer is not
            // 1. Unlike CrossStockBoxCheck, the prefix row must match both company and stock, and
            // a box with no prefix row passes this step.
            if (DataAccess.ExecuteScalar<int>(ConnString, string.Format(strBoxIsTransfer, SF(CompanyID), SF(BoxCode), SF(StockID))) == 1)
            {
                Result.IsOK = false; //扫描错误，需要提示对话框.
                Result.IsAsk = false;
                Result.Msg = "箱号[" + BoxCode + "]不可转仓！";
                return Result;
            }

            DataSet ds = Lgc_WMS_ScanPublic.ExecEspecialOperate2("MaterialTransferStock_GetBoxDetialIsTransfer",
                new string[] { CompanyID, StockID, BoxCode });

            // An empty result from the transfer operation is reported as no box data found.
            if (isNull(ds))
            {
                Result.IsOK = false; //扫描错误，需要提示对话框.
                Result.Msg = "没有查询到箱号数据！";
                return Result;
            }

            // An ErrorMsg column in the first table is a refusal from the operation, passed back
            // unchanged.
            if (ds.Tables[0].Columns.Contains("ErrorMsg"))
            {
                Result.IsOK = false; //扫描错误，需要提示对话框.
                Result.Msg = ds.Tables[0].Rows[0]["ErrorMsg"].ToString();
                return Result;
            }
           
            // Copy gives a table that belongs to no DataSet, so it can be handed out in the result
            // on its own.
            DataTable table = ds.Tables[0].Copy();

            Result.table = table;
            Result.IsOK = true;
            Result.IsAsk = true;
            Result.Msg = "";

            return Result;
        }

        #endregion
    }
}
