/*
 * Records storage-location stock counts for a count wave and keeps the counted totals on the
 * person task rows in step with them. There are two parallel families of methods. One writes item
 * counts to Wms_MaterialCheckLog and keeps its location list in Wms_PickTaskCheckDetail. The
 * "ByBig" family writes to Wms_PickTaskStockCheckLog and keeps its location list in
 * wms_picktaskstockcheckperson and Wms_PickTaskStockCheckSourceBillNo. Each submit method first
 * refuses a wave that is already confirmed and then resolves the source bill. In one transaction
 * it deletes the submitting person's earlier rows for the location, inserts the new rows and
 * recomputes InQty on Wms_PickTaskPerson. Other methods read scan flags, check or add a location
 * for counting, query totals and remove submitted rows.
 */
using DBACCESS;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using BrivoVio.Model;

namespace BrivoVio
{
    /// <summary>
    /// All members are static and rely on LgcBase members such as ConnString, SF, SPF,
    /// ExecuteQueryString, ExecutQuery, GetMaxNum and logger.
    /// </summary>
    public class Lgc_WMS_StorerCheck : LgcBase
    {
        /// <summary>
        /// 读取储位盘点按品项上传的时候返回标识
        /// </summary>
        /// <param name="_CompanyID"></param>
        /// <param name="sourceBillNo"></param>
        /// <returns></returns>
        public static List<string> GetCheckBoundAndCondition(string _CompanyID, string sourceBillNo)
        {
            string Scanmat = "0";

            // Reads one row of scan settings for the company and source bill. The method turns it
            // into a two-item list: item 0 is a flag and item 1 is the trimmed second column, so
            // callers read the result by position.
            DataRow dataScan = WMS_ScanParam.GetCheckBoundAndCondition(_CompanyID, sourceBillNo);
            // Only the trimmed text "2" in column 0 gives flag "0"; any other value gives "1". For
            // example " 2 " gives "0", while "1" or "3" gives "1".
            if (dataScan[0].ToString().Trim() == "2")
            {
                Scanmat = "0";
            }
            else
            {
                Scanmat = "1";
            }
            string scanbatch = dataScan[1].ToString().Trim();

            // The order of the list is fixed: the flag is added first and the column 1 value
            // second.
            List<String> checkUpdate = new List<string>();
            checkUpdate.Add(Scanmat);
            checkUpdate.Add(scanbatch);
            return checkUpdate;
        }

        /// <summary>
        /// 读取储位盘点按品项上传的时候返回标识(大件盘点)
        /// </summary>
        /// <param name="_CompanyID"></param>
        /// <param name="sourceBillNo"></param>
        /// <returns></returns>
        public static List<string> GetCheckBoundAndConditionByBig(string _CompanyID, string sourceBillNo)
        {
            string Scanmat = "0";

            // Uses the same mapping as GetCheckBoundAndCondition, but the row comes from the
            // large-item lookup. Column 0 equal to "2" gives "0", anything else gives "1", and the
            // list holds the flag followed by the trimmed column 1.
            DataRow dataScan = WMS_ScanParam.GetCheckBoundAndConditionByBig(_CompanyID, sourceBillNo);
            if (dataScan[0].ToString().Trim() == "2")
            {
                Scanmat = "0";
            }
            else
            {
                Scanmat = "1";
            }
            string scanbatch = dataScan[1].ToString().Trim();

            List<String> checkUpdate = new List<string>();
            checkUpdate.Add(Scanmat);
            checkUpdate.Add(scanbatch);
            return checkUpdate;
        }


        /// <summary>
        /// 储位盘点货品清点提交(快速扫描用的 不是单品扫描! ZenvivelMaterialCheckLog表 新模式)
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static BaseModel StorerCheckSubmit4Mat(List<String[]> list)
        {
            BaseModel b = new BaseModel();
            // A null or empty list returns this error before any connection is opened.
            if (list == null || !(list.Count > 0))
            {
                b.IsOK = false;
                b.Msg = "必填参数不能为空";
                return b;
            }

            using (IDbConnection conn = DataAccess.GetConn(ConnString))
            {
                // The delete, the inserts and the task update below all run on this transaction,
                // so a failure in any of them undoes the others.
                IDbTransaction tran = DataAccess.OpenTrans(conn);
                int num = 0;

                try
                {
                    // The header values are read from the first row only. Every row is treated as
                    // belonging to the same company, wave, source bill, person and location,
                    // because the delete and the task update use only these values.
                    string companyid = list[0][0];
                    // operatorid holds field 3, which is the same field the insert writes as
                    // StockID, so the delete below filters StockID by it.
                    string operatorid = list[0][3];
                    string waveBillno = list[0][17];
                    string sourceBillNo = list[0][12];
                    string personnelID = list[0][14];                     
                    string storerID = list[0][15];
                    string sourceBillTypeID = "Inv_Check";
                    //检查是否已经启用确认
                    string sql = @"
SELECT TOP 1 '-1'
FROM   Wms_PickTaskCheckDetail
WHERE  CompanyID = {0}
AND    BillNo = {1}
AND    SourceBillNo = {2}
AND    ConfirmStatus >= 1
";
                    // SPF results go into the template with no quotes around the placeholders, so
                    // each SPF value has to form the whole SQL literal itself. The SF-based
                    // templates further down wrap their placeholders in quotes instead.
                    sql = string.Format(sql, SPF(companyid), SPF(waveBillno), SPF(sourceBillNo));
                    string isConfirm = ExecuteQueryString(sql);
                    // The query returns the constant '-1' only when some detail row of this wave
                    // and source bill has ConfirmStatus 1 or higher. Any such row stops the submit
                    // before anything is written.
                    if (isConfirm == "-1")
                    {
                        b.IsOK = false;
                        b.Msg = "盘点波次已经确认,不能再提交盘点数据!";
                        return b;
                    }

                    sql = @"
SELECT TOP 1 SourceBillTypeID
FROM   Wms_PickTaskCheckDetail
WHERE  CompanyID = {0}
AND    BillNo = {1}
AND    SourceBillNo = {2}
";
                    sql = string.Format(sql, SPF(companyid), SPF(waveBillno), SPF(sourceBillNo));
                    // Replaces the "Inv_Check" default with the source bill type stored on the
                    // task detail row. That value is written on every log row inserted below.
                    sourceBillTypeID = ExecuteQueryString(sql);

                    #region ============接收前台数据处理========================

                    //清空表中职员这个来源单号的数据
                    string logCheckSql = "DELETE FROM Wms_MaterialCheckLog WHERE CompanyID = {0} AND WaveBillNo = {1} AND PersonnelID = {2} AND StockID = {3} AND StorerID = {4} ";
                    string insertLogSql = @"
INSERT INTO Wms_MaterialCheckLog
(CompanyID, LogID, BillTypeID, StockID, MaterialID, MaterialCode, MaterialShortName, UnitID, SizeID, BarCode, Qty, ConfirmQty, SourceBillNo, SourceBillTypeID, PersonnelID, StorerID, StorerCode, WaveBillNo, Operator, ModifyDTM) VALUES
(@CompanyID, @LogID, @BillTypeID, @StockID, @MaterialID, @MaterialCode, @MaterialShortName, @UnitID, @SizeID, @BarCode, @Qty, @ConfirmQty, @SourceBillNo, @SourceBillTypeID, @PersonnelID, @StorerID, @StorerCode, @WaveBillNo, @Operator, getdate()) ";
                    // Removes this person's previous rows for the same wave, stock and location,
                    // so a resubmission replaces the earlier count instead of adding to it. Rows
                    // for the person's other locations stay, and the later sum still includes
                    // them.
                    DataAccess.TranExecuteNonQuery(tran, string.Format(logCheckSql, SPF(companyid), SPF(waveBillno), SPF(personnelID), SPF(operatorid), SPF(storerID)));


                    #region 新增表记录不能为空
                    // This first pass fills a missing material ID or size ID from the barcode and
                    // writes the result back into the row array, so the insert loop sees the
                    // resolved IDs. One barcode that cannot be resolved aborts the whole submit,
                    // and the message names that barcode.
                    foreach (String[] strArr in list)
                    {
                        string nullMatorSizeId = strArr[10];
                        string nullMati = strArr[4];
                        string nullSizeid = strArr[8];
                        string nullBarcode = strArr[9];

                        if (isNull(nullMati) || isNull(nullSizeid))
                        {
                            string sqlMatSize = @"SELECT TOP 1 MaterialID,SizeID FROM  SD_Mat_MaterialSize WHERE BarCode = " + SPF(nullBarcode);
                            // This lookup runs as a separate query on ConnString, not on the
                            // transaction.
                            DataTable ds = DataAccess.ExecDataTableQuery(LgcBase.ConnString, sqlMatSize);

                            if (!isNull(Util.GetRow0ByColName(ds, "MaterialID")) && !isNull(Util.GetRow0ByColName(ds, "SizeID")))
                            {
                                nullMati = strArr[4] = Util.GetRow0ByColName(ds, "MaterialID");
                                nullSizeid = strArr[8] = Util.GetRow0ByColName(ds, "SizeID");
                            }
                            else
                            {
                                b.IsOK = false;
                                b.Msg = "当前提交的货品中,条码[" + nullBarcode + "]找不到对应的货品,请检查后上传!";
                                return b;
                            }

                        }
                    }
                    #endregion

                    // Asks GetMaxNum for list.Count numbers under the key "WMS_StoreCheckLog".
                    // logmax is then stepped once per row, so each row gets its own counter value.
                    int logmax = GetMaxNum(companyid, "WMS_StoreCheckLog", list.Count);
                    foreach (String[] strArr in list)
                    {
                        string rQty = strArr[10];
                        string materialID = strArr[4];
                        string sizeID = strArr[8];
                        string barCode = strArr[9];
                        string preFix = strArr[0];
                        // LogID is the company ID from field 0 followed by the counter,
                        // left-padded with zeros to ten characters. For company "C1" and logmax 37
                        // the ID is "C10000000037". PadLeft only pads, so a longer counter is kept
                        // whole.
                        string logID = preFix + logmax.ToString().PadLeft(10, '0');
                        // Every value is bound as a string parameter, including the quantities in
                        // fields 10 and 11.
                        IDbDataParameter[] parameters = { 
                                                      GetDBParamString("@CompanyID", 50, strArr[0]),
                                                      GetDBParamString("@LogID", 50, logID),
                                                      GetDBParamString("@BillTypeID", 50, strArr[2]),  // 来源单据类别
                                                      GetDBParamString("@StockID", 50, strArr[3]),  // 库存组织
                                                      GetDBParamString("@MaterialID", 50, materialID),  // 货品ID
                                                      GetDBParamString("@MaterialCode", 50, strArr[5]),  // 货品编码
                                                      GetDBParamString("@MaterialShortName", 50, strArr[6]),  // 货品简称
                                                      GetDBParamString("@UnitID", 50, strArr[7]),  // 基本单位代码
                                                      GetDBParamString("@SizeID", 50, sizeID),  // 规格代码
                                                      GetDBParamString("@BarCode", 50, barCode),  // 条码
                                                      GetDBParamString("@Qty", 50, strArr[10]),  // 盘点数量
                                                      GetDBParamString("@ConfirmQty", 50, strArr[11]),  // 审核数量
                                                      GetDBParamString("@SourceBillNo", 50, strArr[12]),  // 来源单号
                                                      GetDBParamString("@SourceBillTypeID", 50, sourceBillTypeID),  // 来源单据类型
                                                      GetDBParamString("@PersonnelID", 50, strArr[14]),  // 职员ID
                                                      GetDBParamString("@StorerID", 50, strArr[15]),  // 储位ID
                                                      GetDBParamString("@StorerCode", 50, strArr[16]),  // 储位代码
                                                      GetDBParamString("@WaveBillNo", 50, strArr[17]),  // 波次单号
                                                      GetDBParamString("@Operator", 50, strArr[18])   // 制单人

                                                  };

                        num += DataAccess.TranExecuteNonQuery(tran, insertLogSql,
                                     parameters);
                        logmax++;
                    }

                    // Runs after the inserts so that the new rows are counted. It sums Qty over
                    // all log rows of this wave, source bill and person, across every location.
                    // The total goes into InQty of the matching task-type '11' person row,
                    // TaskStatus is set to 1, and an existing BegDate is kept. Example: location A
                    // logged 5 earlier and location B now submits 3 and 4, so InQty becomes 12.
                    string taskPersonSql = @"
UPDATE a SET a.InQty = b.Qty , a.TaskStatus = 1 , a.BegDate = isnull(a.BegDate, GetDate())
FROM Wms_PickTaskPerson a 
INNER JOIN (SELECT CompanyID,WaveBillNo,SourceBillNo,PersonnelID,SUM(Qty) AS Qty  FROM Wms_MaterialCheckLog with (nolock)
GROUP BY CompanyID,WaveBillNo,SourceBillNo,PersonnelID) b
ON a.CompanyID = b.CompanyID AND a.BillNo = b.WaveBillNo AND a.SourceBillNo = b.SourceBillNo AND a.PersonnelID = b.PersonnelID
WHERE a.CompanyID = {0} AND a.BillNo = {1} AND a.SourceBillNo = {2} AND a.PersonnelID = {3} AND TaskType='11'";
                    string taskPersonSqlUpdate = string.Format(taskPersonSql, SPF(companyid), SPF(waveBillno), SPF(sourceBillNo), SPF(personnelID));
                    DataAccess.TranExecuteNonQuery(tran, taskPersonSqlUpdate);
                    #endregion

                    // Commits only after the delete, every insert and the task update have
                    // succeeded.
                    tran.Commit();
                }
                catch (Exception ex)
                {
                    // Any exception rolls back the delete and the inserts together, so the earlier
                    // rows for this location survive a failed resubmit. The message carries the
                    // location code from field 16 of the first row and the full exception text,
                    // and is also logged.
                    tran.Rollback();
                    num = 0;
                    b.IsOK = false;
                    b.Msg = "储位[" + list[0][16] + "]提交出错,请重新提交!\n" + ex.ToString();
                    logger.Error(b.Msg);
                }
                finally
                {
                    // Closes the connection on every exit, including the early returns inside the
                    // try block.
                    DataAccess.Close(conn);
                }

                return b;
            }
        }

        /// <summary>
        /// 储位盘点货品清点提交(快速扫描用的 不是单品扫描! ZenvivelMaterialCheckLog表 新模式)(大件盘点用的方法)
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static BaseModel StorerCheckSubmit4MatByBig(List<String[]> list)
        {
            BaseModel b = new BaseModel();
            if (list == null || !(list.Count > 0))
            {
                b.IsOK = false;
                b.Msg = "必填参数不能为空";
                return b;
            }

            using (IDbConnection conn = DataAccess.GetConn(ConnString))
            {
                IDbTransaction tran = DataAccess.OpenTrans(conn);
                int num = 0;

                try
                {
                    // The header fields have the same positions as in StorerCheckSubmit4Mat, and
                    // they too are taken from the first row only.
                    string companyid = list[0][0];
                    string operatorid = list[0][3];
                    string waveBillno = list[0][17];
                    string sourceBillNo = list[0][12];
                    string personnelID = list[0][14];                     
                    string storerID = list[0][15];
                    string sourceBillTypeID = "Inv_Check";
                    //检查是否已经启用确认
                    string sql = @"
SELECT TOP 1 '-1'
FROM Wms_PickTaskMaster a
WHERE  a.CompanyID = {0}
AND    a.BillNo = {1}
AND    a.ProjectStatus > 0
";
                    // The confirmation check here is at wave level. Any Wms_PickTaskMaster row for
                    // this wave with ProjectStatus above 0 blocks the submit, whatever the source
                    // bill.
                    sql = string.Format(sql, SPF(companyid), SPF(waveBillno), SPF(sourceBillNo));
                    string isConfirm = ExecuteQueryString(sql);
                    if (isConfirm == "-1")
                    {
                        b.IsOK = false;
                        b.Msg = "盘点波次已经确认,不能再提交盘点数据!";
                        return b;
                    }

                    sql = @"
SELECT TOP 1 b.SourceBillTypeID
FROM   wms_picktaskstockcheckperson a
INNER JOIN Wms_PickTaskStockCheckSourceBillNo b on a.CompanyID = b.CompanyID and a.BillNo = b.BillNo
WHERE  a.CompanyID = {0}
AND    a.BillNo = {1}
AND    b.SourceBillNo = {2}
";
                    sql = string.Format(sql, SPF(companyid), SPF(waveBillno), SPF(sourceBillNo));
                    // Takes the source bill type from the source-bill table joined to this wave's
                    // per-person location list, filtered by the given source bill number.
                    sourceBillTypeID = ExecuteQueryString(sql);

                    #region ============接收前台数据处理========================

                    //清空表中职员这个来源单号的数据
                    string logCheckSql = "DELETE FROM Wms_PickTaskStockCheckLog WHERE CompanyID = '{0}' AND WaveBillNo = '{1}' AND PersonnelID = '{2}' AND StorerID = '{3}'  ";

                    //新增表记录
                    string sqlcheckGoodslog = @"DECLARE @MaxID int= 0;
DECLARE @CompanyID VARCHAR(10)
DECLARE @WaveBillNo VARCHAR(40)
DECLARE @BillTypeID VARCHAR(20)
DECLARE @PersonnelID VARCHAR(20)
DECLARE @StorerID VARCHAR(20)
DECLARE @StorerCode VARCHAR(20)
DECLARE @MaterialID VARCHAR(40);
DECLARE @SizeID VARCHAR(40);
DECLARE @BarCode VARCHAR(80);
DECLARE @Qty int;
DECLARE @ConfirmQty int;";
                    // This per-row block is appended once for each input row into a single batch.
                    // Each block recomputes @MaxID from the log table, so it sees the rows
                    // inserted by the blocks before it and takes the next number. Example: if the
                    // highest existing number is 12, three rows get 13, 14 and 15. The number is
                    // read from Sequence starting at the third character, ignoring the first two.
                    string sqlcheckGoodslog_Cur = @"
 --获取最大
  SELECT @MaxID  = max(substring(Sequence,3,len(Sequence)))
  FROM Wms_PickTaskStockCheckLog
  WHERE CompanyID = '{0}' and WaveBillNo = '{1}'
  IF (@MaxID IS NULL)
    BEGIN
      SET @MaxID = 0;
    END
  SET @MaxID  = @MaxID + 1

SELECT @MaterialID = MaterialID , @SizeID = SizeID FROM SD_Mat_MaterialSize WHERE BarCode = '{5}' 

Select @CompanyID = '{0}',@WaveBillNo='{1}',@BillTypeID='{2}',@PersonnelID='{10}',@StorerID='{8}',@StorerCode='{9}', @BarCode = '{5}', @Qty = '{6}', @ConfirmQty ='{7}'

INSERT INTO Wms_PickTaskStockCheckLog
(CompanyID, WaveBillNo, Sequence, BillTypeID, MaterialID, SizeID, BarCode, Qty, ConfirmQty, StorerID, StorerCode, PersonnelID, ModifyDTM) VALUES
(@CompanyID, @WaveBillNo, FORMAT(@MaxID,  '{0}'+ '00000000'), @BillTypeID, @MaterialID, @SizeID, @BarCode, @Qty, @ConfirmQty, @StorerID, @StorerCode, @PersonnelID, getdate()) ";

                    //更新任务分配表的盘点完成数量
                    string taskPersonSql = "";

                    // Sums Qty per person over every log row of the wave, not just the submitting
                    // person's rows. Each total goes into that person's task-type '11' row, and
                    // TaskStatus is set to 1.
                    taskPersonSql = "Update a Set a.InQty=b.Qty, a.TaskStatus = 1 From Wms_PickTaskPerson a ";
                    taskPersonSql += "Inner Join (Select CompanyID,WaveBillNo,PersonnelID,Sum(Qty) As Qty ";
                    taskPersonSql += "From Wms_PickTaskStockCheckLog Where CompanyID='{0}' And WaveBillNo='{1}'  Group By CompanyID,WaveBillNo,PersonnelID) b ";
                    taskPersonSql += "On a.CompanyID=b.CompanyID And a.BillNo=b.WaveBillNo  And a.PersonnelID=b.PersonnelID ";
                    taskPersonSql += "Where a.CompanyID='{0}' And a.BillNo='{1}' And a.TaskType='11' ";

                    // Sets BegDate only where it is still null, and only for the submitting
                    // person, so the time of that person's first submit is kept.
                    string taskPersonBegDate = @"Update Wms_PickTaskPerson set BegDate = GetDate() where CompanyID = '{0}' and BillNo = '{1}' and TaskType='11' and BegDate is null and PersonnelID = '{2}'";

                    // Deletes the person's earlier rows for this wave and location. Unlike the
                    // Wms_MaterialCheckLog path, StockID is not part of the filter.
                    DataAccess.TranExecuteNonQuery(tran, string.Format(logCheckSql, SF(companyid), SF(waveBillno), SF(personnelID), SF(storerID)));

                    #region 新增表记录不能为空
                    // The inserted material and size IDs come from the SQL lookup by barcode
                    // inside each block. This loop therefore serves to reject an unresolvable
                    // barcode with a message before the batch runs.
                    foreach (String[] strArr in list)
                    {
                        string nullMatorSizeId = strArr[10];
                        string nullMati = strArr[4];
                        string nullSizeid = strArr[8];
                        string nullBarcode = strArr[9];

                        if (isNull(nullMati) || isNull(nullSizeid))
                        {
                            string sqlMatSize = @"SELECT TOP 1 MaterialID,SizeID FROM  SD_Mat_MaterialSize WHERE BarCode = " + SPF(nullBarcode);
                            DataTable ds = DataAccess.ExecDataTableQuery(LgcBase.ConnString, sqlMatSize);

                            if (!isNull(Util.GetRow0ByColName(ds, "MaterialID")) && !isNull(Util.GetRow0ByColName(ds, "SizeID")))
                            {
                                nullMati = Util.GetRow0ByColName(ds, "MaterialID");
                                nullSizeid = Util.GetRow0ByColName(ds, "SizeID");
                            }
                            else
                            {
                                b.IsOK = false;
                                b.Msg = "当前提交的货品中,条码[" + nullBarcode + "]找不到对应的货品,请检查后上传!";
                                return b;
                            }

                        }
                    }
                    #endregion

                    StringBuilder builder = new StringBuilder();
                    // The DECLARE header is appended once, before all the row blocks, because one
                    // T-SQL batch cannot declare the same variable twice. The blocks only assign
                    // and reuse these variables.
                    builder.AppendFormat(sqlcheckGoodslog);
                    foreach (String[] strArr in list)
                    {
                        string rQty = strArr[10];
                        string materialID = strArr[4];
                        string sizeID = strArr[8];
                        string barCode = strArr[9];
                        // Fields 10 and 11 are assigned to int variables inside the batch, so
                        // quantity text that does not convert to a number makes the batch fail,
                        // and the catch rolls everything back.
                        builder.AppendFormat(sqlcheckGoodslog_Cur, 
                        SF(strArr[0]), SF(strArr[17]), SF(strArr[2]), SF(materialID), SF(sizeID),
                                                      SF(barCode), SF(strArr[10]), SF(strArr[11]), SF(strArr[15]), SF(strArr[16]),
                                                      SF(strArr[14]), SF(strArr[18])
                                     );
                    }

                    // The whole insert batch runs as one command on the transaction.
                    DataAccess.TranExecuteNonQuery(tran, builder.ToString());

                    string taskPersonSqlUpdate = string.Format(taskPersonSql, SF(companyid), SF(waveBillno));
                    // Runs after the insert batch so that the new rows are included in each
                    // person's total.
                    DataAccess.TranExecuteNonQuery(tran, taskPersonSqlUpdate);

                    string taskBegDateSql = string.Format(taskPersonBegDate, SF(companyid), SF(waveBillno), SF(personnelID));
                    DataAccess.TranExecuteNonQuery(tran, taskBegDateSql);
                    #endregion

                    // Commits the delete, the inserts, the totals and BegDate together.
                    tran.Commit();
                }
                catch (Exception ex)
                {
                    // A failure at any step after the transaction opened undoes all of them. The
                    // location code and the exception text are logged.
                    tran.Rollback();
                    num = 0;
                    b.IsOK = false;
                    b.Msg = "储位[" + list[0][16] + "]提交出错,请重新提交!\n" + ex.ToString();
                    logger.Error(b.Msg);
                }
                finally
                {
                    DataAccess.Close(conn);
                }

                return b;
            }
        }

        /// <summary>
        /// 盘点货品清点提交(分单盘点用的 不是单品扫描!ZenvivelMaterialCheckLog表 新模式)
        /// </summary>
        /// <param name="masterParam"></param>
        /// <param name="detail">明细 0：条码 1：数量</param>
        /// <returns></returns>
        public static BaseModel StorerCheckSubmit(List<String[]> masterParam, List<String[]> detail)
        {
            BaseModel b = new BaseModel();
            // Both the master list and the detail list must be non-null and non-empty. Only
            // masterParam[0] is read.
            if (!(masterParam != null && masterParam.Count > 0 && detail != null) || !(detail.Count > 0))
            {
                b.IsOK = false;
                b.Msg = "必填参数不能为空";
                return b;
            }
            String[] masterStr = masterParam[0];
            string companyID = masterStr[0];//项目ID      
            string stockID = masterStr[1];//库存组织
            string waveBillNo = masterStr[2];//任务单号
            string operatorID = masterStr[3];//操作人  
            string personnelID = masterStr[4];//职员
            string storerID = masterStr[5];//储位ID
            string storerCode = masterStr[6];//储位代码

            //检查是否已经启用确认
            string sql = @"
SELECT TOP 1 '-1' FROM Wms_PickTaskCheckDetail 
WHERE  CompanyID = '{0}' AND BillNo = '{1}' AND ConfirmStatus >= 1
";
            // The check covers the whole wave: any detail row of the wave with ConfirmStatus 1 or
            // higher blocks the submit, whatever its source bill.
            sql = string.Format(sql, SF(companyID), SF(waveBillNo));
            string isConfirm = ExecuteQueryString(sql);
            if (isConfirm == "-1")
            {
                b.IsOK = false;
                b.Msg = "盘点波次已经确认,不能再提交盘点数据!";
                return b;
            }
            sql = @"
SELECT TOP 1 SourceBillNo, SourceBillTypeID FROM Wms_PickTaskCheckDetail
WHERE  CompanyID = '{0}' AND BillNo = '{1}'
";
            // Takes the source bill number and type from the first detail row of the wave. No row
            // means the count task does not exist, and the method stops.
            DataTable dt = ExecutQuery(string.Format(sql, SF(companyID), SF(waveBillNo)));
            string sourceBillNo = "";
            string sourceBillTypeID = "";
            //取来源单号和来源单据类型
            if (dt.Rows.Count > 0)
            {
                sourceBillNo = dt.Rows[0]["SourceBillNo"].ToString();
                sourceBillTypeID = dt.Rows[0]["SourceBillTypeID"].ToString();
            }
            else
            {
                b.IsOK = false;
                b.Msg = "任务方案不存在！";
                return b;
            }

            #region ============接收前台数据处理========================
            // #MatSizeQty is a temporary table tied to the connection that creates it. Its
            // creation, filling, update and the final insert therefore all have to run through the
            // same transaction connection.
            string sqlMatSize = " CREATE TABLE #MatSizeQty(RowNum INT, BarCode VARCHAR(50), MaterialID VARCHAR(50), SizeID VARCHAR(50), Qty INT) ";
            // Each detail row goes in with a RowNum and blank material and size IDs. RowNum later
            // becomes part of the LogID.
            string matSizeSql = " INSERT INTO #MatSizeQty(RowNum, BarCode, MaterialID, SizeID, Qty) VALUES ({0}, '{1}','', '', '{2}' ) ";
            // Fills material and size from SD_Mat_MaterialSize by barcode. Rows with no matching
            // barcode keep their blank values, and the trailing Select returns all rows so they
            // can be checked in C#.
            sql = @"
UPDATE a
SET    a.MaterialID = b.MaterialID, a.SizeID = b.SizeID
FROM   #MatSizeQty a INNER JOIN SD_Mat_MaterialSize b ON a.BarCode = b.BarCode

Select * From #MatSizeQty
";

            System.Text.StringBuilder builder = new System.Text.StringBuilder();

            for (int i = 0; i < detail.Count; i++)
            {
                string[] arrDetail = detail[i];
                string barCode = arrDetail[0];//条码
                string qty = arrDetail[1];//数量
                // RowNum starts at 1. For three detail rows the values are 1, 2 and 3, and each
                // row's barcode and quantity go through SF.
                builder.AppendFormat(matSizeSql, i + 1, SF(barCode), SF(qty));

            }


            //清空表中职员这个来源单号的数据
            string logCheckSql = "DELETE FROM Wms_MaterialCheckLog WHERE CompanyID = '{0}' AND WaveBillNo = '{1}' AND PersonnelID = '{2}' AND StockID = '{3}' AND StorerID = '{4}' ";
            //新增表记录

            string sqlcheckGoodslog = @"
DECLARE @MaxLogID INT
DECLARE @CompanyID VARCHAR(10)
DECLARE @StockID VARCHAR(20)
DECLARE @WaveBillNo VARCHAR(40)
DECLARE @SourceBillNo VARCHAR(40)
DECLARE @SourceBillTypeID VARCHAR(20)
DECLARE @Operator VARCHAR(20)
DECLARE @PersonnelID VARCHAR(20)
DECLARE @StorerID VARCHAR(20)
DECLARE @StorerCode VARCHAR(20)
 
Select @MaxLogID = {0}, @CompanyID = '{1}' , @StockID='{2}',@WaveBillNo='{3}',@SourceBillNo='{4}',@SourceBillTypeID='{5}',
@Operator='{6}',@PersonnelID='{7}',@StorerID='{8}',@StorerCode='{9}'

INSERT INTO Wms_MaterialCheckLog(CompanyID, LogID, BillTypeID, StockID, MaterialID, MaterialCode, MaterialShortName, UnitID,
                                 SizeID, BarCode, Qty, ConfirmQty, SourceBillNo, SourceBillTypeID, PersonnelID, StorerID,
                                 StorerCode, WaveBillNo, Operator, ModifyDTM)
  SELECT @CompanyID, @CompanyID + right('000000000' + ltrim(@MaxLogID + a.RowNum), 10), 'WMS_StoreCheckLog', @StockID, a.MaterialID,
         b.MaterialCode, b.MaterialShortName, b.UnitID, a.SizeID, a.BarCode,
         a.Qty, 0, @SourceBillNo, @SourceBillTypeID, @PersonnelID,
         @StorerID, @StorerCode, @WaveBillNo, @Operator, getdate()
  FROM   #MatSizeQty a INNER JOIN SD_Mat_Material b ON a.MaterialID = b.MaterialID
";
            //更新任务分配表的盘点完成数量           
            string taskPersonSql = @"
UPDATE a
SET    a.InQty = b.Qty, a.TaskStatus = 1, a.BegDate = GetDate()
FROM   Wms_PickTaskPerson a
       INNER JOIN (SELECT   CompanyID, WaveBillNo, SourceBillNo, PersonnelID, SUM(Qty) AS Qty
                   FROM     Wms_MaterialCheckLog a WITH(NOLOCK)
                   WHERE    a.CompanyID = '{0}' AND a.WaveBillNo = '{1}' AND a.PersonnelID = '{3}'
                   GROUP BY CompanyID, WaveBillNo, SourceBillNo, PersonnelID) b
         ON a.CompanyID = b.CompanyID AND a.BillNo = b.WaveBillNo AND a.SourceBillNo = b.SourceBillNo AND a.PersonnelID =
              b.PersonnelID
WHERE  a.CompanyID = '{0}' AND a.BillNo = '{1}' AND a.SourceBillNo = '{2}' AND a.PersonnelID = '{3}' AND a.TaskType = '11' 
";


            // GetMaxNum is asked for detail.Count numbers. logmax is lowered by one because the
            // SQL adds RowNum, which starts at 1, so the first row gets the value GetMaxNum
            // returned. Example: GetMaxNum returns 500, so logmax is 499. Rows 1 to 3 then get
            // 500, 501 and 502, and right('000000000'+ltrim(500),10) gives '0000000500', which is
            // appended to the company ID.
            int logmax = GetMaxNum(companyID, "WMS_StoreCheckLog", detail.Count);
            logmax--;
            // The connection is opened only after all SQL text has been built. There is no using
            // block here, so the finally block is what closes it.
            IDbConnection conn = DataAccess.GetConn(ConnString);
            IDbTransaction tran = DataAccess.OpenTrans(conn);

            try
            {
                //创建一张临时表,记录尺码与条码
                DataAccess.TranExecuteNonQuery(tran, sqlMatSize);
                DataAccess.TranExecuteNonQuery(tran, builder.ToString());
                // Runs the update and the Select on the transaction connection, where #MatSizeQty
                // exists, and returns the rows the Select produces.
                DataTable ds = DataAccess.TranExecDataTableQuery(tran, sql);
                // A row with a blank material or size aborts the submit with that barcode in the
                // message. The return happens inside try, so the finally block still closes the
                // connection.
                foreach (DataRow dr in ds.Rows)
                {
                    string mID = dr["MaterialID"].ToString();
                    string sID = dr["SizeID"].ToString();
                    if (isNull(mID) || isNull(sID))
                    {
                        string barCode = dr["BarCode"].ToString();
                        return ErrorMsg("条码[" + barCode + "]不存在!");
                    }
                }

                //清空表中职员这个来源单号的数据
                DataAccess.TranExecuteNonQuery(tran, string.Format(logCheckSql, SF(companyID), SF(waveBillNo), SF(personnelID), SF(stockID), SF(storerID)));
                // Runs after the delete of this person's earlier rows for the same stock and
                // location. Code, short name and unit come from SD_Mat_Material by inner join, so
                // a material ID that is not in that table produces no log row for that barcode.
                // The bill type is fixed to 'WMS_StoreCheckLog' and ConfirmQty to 0.
                DataAccess.TranExecuteNonQuery(tran, string.Format(sqlcheckGoodslog, logmax, SF(companyID), SF(stockID), SF(waveBillNo), SF(sourceBillNo), SF(sourceBillTypeID), SF(operatorID), SF(personnelID), SF(storerID), SF(storerCode)));
                // The inner sum is limited to this company, wave and person, and the outer filter
                // adds the source bill. BegDate is set to the current time on every submit, not
                // only the first.
                string s = string.Format(taskPersonSql, SF(companyID), SF(waveBillNo), SF(sourceBillNo), SF(personnelID));
                DataAccess.TranExecuteNonQuery(tran, s);
                tran.Commit();
            }
            catch (Exception ex)
            {
                // Rolls back the temporary-table work, the delete and the insert together, then
                // logs the location code with the exception text.
                tran.Rollback();
                b.IsOK = false;
                b.Msg = "储位[" + storerCode + "提交出错,请重新提交!\n" + ex.ToString();
                logger.Error(b.Msg);
            }
            finally
            {
                DataAccess.Close(conn);
            }

            return b;
            #endregion
        }
        /// <summary>
        /// 储位盘点货品清点提交(分单盘点用的 不是单品扫描!ZenvivelMaterialCheckLog表 新模式)(大件盘点用到的方法)
        /// </summary>
        /// <param name="masterParam"></param>
        /// <param name="detail">明细 0：条码 1：数量</param>
        /// <returns></returns>
        public static BaseModel StorerCheckSubmitByBig(List<String[]> masterParam, List<String[]> detail)
        {
            BaseModel b = new BaseModel();
            // Both lists must be non-null and non-empty, as in StorerCheckSubmit.
            if (!(masterParam != null && masterParam.Count > 0 && detail != null) || !(detail.Count > 0))
            {
                b.IsOK = false;
                b.Msg = "必填参数不能为空";
                return b;
            }
            String[] masterStr = masterParam[0];
            string companyID = masterStr[0];//项目ID      
            string stockID = masterStr[1];//库存组织
            string waveBillNo = masterStr[2];//任务单号
            string operatorID = masterStr[3];//操作人  
            string personnelID = masterStr[4];//职员
            string storerID = masterStr[5];//储位ID
            string storerCode = masterStr[6];//储位代码

            //检查是否已经启用确认
            string sql = @"
SELECT TOP 1 '-1'
FROM Wms_PickTaskMaster a
WHERE  a.CompanyID = '{0}'
AND    a.BillNo = '{1}'
AND    a.ProjectStatus > 0
";
            // Confirmation is checked at wave level through Wms_PickTaskMaster.ProjectStatus, as
            // in StorerCheckSubmit4MatByBig.
            sql = string.Format(sql, SF(companyID), SF(waveBillNo));
            string isConfirm = ExecuteQueryString(sql);
            if (isConfirm == "-1")
            {
                b.IsOK = false;
                b.Msg = "盘点波次已经确认,不能再提交盘点数据!";
                return b;
            }
            sql = @"
SELECT TOP 1 SourceBillNo, SourceBillTypeID FROM Wms_PickTaskStockCheckSourceBillNo
WHERE  CompanyID = '{0}' AND BillNo = '{1}'
";
            // The source bill comes from Wms_PickTaskStockCheckSourceBillNo. If the wave has no
            // row there, the method stops with the task-not-found message.
            DataTable dt = ExecutQuery(string.Format(sql, SF(companyID), SF(waveBillNo)));
            string sourceBillNo = "";
            string sourceBillTypeID = "";
            //取来源单号和来源单据类型
            if (dt.Rows.Count > 0)
            {
                sourceBillNo = dt.Rows[0]["SourceBillNo"].ToString();
                sourceBillTypeID = dt.Rows[0]["SourceBillTypeID"].ToString();
            }
            else
            {
                b.IsOK = false;
                b.Msg = "任务方案不存在！";
                return b;
            }

            #region ============接收前台数据处理========================

            //清空表中职员这个来源单号的数据
            string logCheckSql = "DELETE FROM Wms_PickTaskStockCheckLog WHERE CompanyID = '{0}' AND WaveBillNo = '{1}' " +
                                 "AND PersonnelID = '{2}' AND StorerID = '{3}' ";
            //新增表记录
            string sqlRecordLog = @"DECLARE @MaxID int= 0;
DECLARE @CompanyID VARCHAR(10)
DECLARE @WaveBillNo VARCHAR(40)
DECLARE @SourceBillNo VARCHAR(40)
DECLARE @SourceBillTypeID VARCHAR(20)
DECLARE @Operator VARCHAR(20)
DECLARE @PersonnelID VARCHAR(20)
DECLARE @StorerID VARCHAR(20)
DECLARE @StorerCode VARCHAR(20)
DECLARE @MaterialID VARCHAR(40);
DECLARE @SizeID VARCHAR(40);
DECLARE @BarCode VARCHAR(80);
DECLARE @Qty int;";
            // One block per detail row. Each block re-reads the highest Sequence after the inserts
            // of the earlier blocks, so the rows get consecutive numbers. It resolves material and
            // size by barcode in SQL and writes the fixed bill type 'Wms_PickTaskStockCheckLog'
            // with ConfirmQty 0.
            string insertSql = @"


 --获取最大
  SELECT @MaxID  = max(substring(Sequence,3,len(Sequence)))
  FROM Wms_PickTaskStockCheckLog
  WHERE CompanyID = '{0}' and WaveBillNo = '{1}'
  IF (@MaxID IS NULL)
    BEGIN
      SET @MaxID = 0;
    END
  SET @MaxID  = @MaxID + 1

SELECT @MaterialID = MaterialID , @SizeID = SizeID FROM SD_Mat_MaterialSize WHERE BarCode = '{8}' 
Select @CompanyID = '{0}',@WaveBillNo='{1}',@SourceBillNo='{2}',@SourceBillTypeID='{3}',
@Operator='{4}',@PersonnelID='{5}',@StorerID='{6}',@StorerCode='{7}', @BarCode = '{8}', @Qty = '{9}'

INSERT INTO Wms_PickTaskStockCheckLog(CompanyID, WaveBillNo, Sequence, BillTypeID, MaterialID, SizeID, BarCode, Qty,
                                 ConfirmQty, StorerID, StorerCode, PersonnelID, ModifyDTM)
values (@CompanyID, @WaveBillNo, FORMAT(@MaxID,  '{0}'+ '00000000'), 'Wms_PickTaskStockCheckLog', @MaterialID, @SizeID, @BarCode,
         @Qty, 0, @StorerID, @StorerCode, @PersonnelID, getdate())
";
            System.Text.StringBuilder builder = new StringBuilder();

            // The DECLARE header is appended once before the loop, because the row blocks reuse
            // its variables and a batch cannot redeclare them.
            builder.AppendFormat(sqlRecordLog);
            for (int i = 0; i < detail.Count; i++)
            {
                string[] arrDetail = detail[i];
                string barCode = arrDetail[0];//条码
                string qty = arrDetail[1];//数量
                // The arguments fill the placeholders by position: {0} company, {1} wave, {2}
                // source bill, {3} source type, {4} operator, {5} person, {6} location ID, {7}
                // location code, {8} barcode, {9} quantity.
                builder.AppendFormat(insertSql, SF(companyID), SF(waveBillNo), SF(sourceBillNo), SF(sourceBillTypeID),
                    SF(operatorID), SF(personnelID), SF(storerID), SF(storerCode), SF(barCode), SF(qty));

            }

            //更新任务分配表的盘点完成数量
            string taskPersonSql = "";

            // Recomputes InQty for every person of the wave from the large-item log, with
            // TaskStatus set to 1.
            taskPersonSql = "Update a Set a.InQty=b.Qty, a.TaskStatus = 1 From Wms_PickTaskPerson a ";
            taskPersonSql += "Inner Join (Select CompanyID,WaveBillNo,PersonnelID,Sum(Qty) As Qty ";
            taskPersonSql += "From Wms_PickTaskStockCheckLog Where CompanyID='{0}' And WaveBillNo='{1}'  Group By CompanyID,WaveBillNo,PersonnelID) b ";
            taskPersonSql += "On a.CompanyID=b.CompanyID And a.BillNo=b.WaveBillNo  And a.PersonnelID=b.PersonnelID ";
            taskPersonSql += "Where a.CompanyID='{0}' And a.BillNo='{1}' And a.TaskType='11' ";

            // Sets BegDate only where it is null, and only for this person.
            string taskPersonBegDate = @"Update Wms_PickTaskPerson set BegDate = GetDate() where CompanyID = '{0}' and BillNo = '{1}' and TaskType='11' and BegDate is null and PersonnelID = '{2}'";

            IDbConnection conn = DataAccess.GetConn(ConnString);
            IDbTransaction tran = DataAccess.OpenTrans(conn);

            try
            {
                // The order matters: the delete comes first, then the inserts, then the totals,
                // which must see the new rows, then BegDate. All four commit or roll back
                // together.
                DataAccess.TranExecuteNonQuery(tran, string.Format(logCheckSql, SF(companyID), SF(waveBillNo), SF(personnelID), SF(storerID)));
                DataAccess.TranExecuteNonQuery(tran, builder.ToString());
                string s = string.Format(taskPersonSql, SF(companyID), SF(waveBillNo));
                DataAccess.TranExecuteNonQuery(tran, s);
                string taskBegDateSql = string.Format(taskPersonBegDate, SF(companyID), SF(waveBillNo), SF(personnelID));
                DataAccess.TranExecuteNonQuery(tran, taskBegDateSql);
                tran.Commit();
            }
            catch (Exception ex)
            {
                // On failure nothing from this submit remains, and the location code and exception
                // text are logged.
                tran.Rollback();
                b.IsOK = false;
                b.Msg = "储位[" + storerCode + "提交出错,请重新提交!\n" + ex.ToString();
                logger.Error(b.Msg);
            }
            finally
            {
                DataAccess.Close(conn);
            }

            return b;
            #endregion
        }

        #region ---------储位盘点操作方法-------------------------------

        /// <summary>
        /// 根据发货通知单号获取盘点明细
        /// </summary>
        /// <param name="arrParameter"></param>
        /// <returns></returns>
        private static DataTable GetTaskDetail(string[] arrParameter)
        {
            // Throws unless CheckArrStrLength accepts the array for four values. The elements are
            // company, wave, source bill and person, in that order.
            if (!CheckArrStrLength(arrParameter, 4))
                throw new Exception("参数为空或缺少");

            // Lists each location assigned to the person together with its counted total. The LEFT
            // JOIN keeps locations with no positive log rows, whose Qty is then null, and only
            // rows with Qty above 0 are summed. The subquery also groups by StockID, so a location
            // logged under two stock IDs yields two rows. Results are ordered by location code.
            string sql = "SELECT DISTINCT a.Sequence"
                             + ",a.SourceBillNo, a.SourceBillTypeID"
                             + ",a.StorerID,a.StorerCode"
                             + ",a.ConfirmStatus"
                             + ",b.Qty "
                             + " FROM Wms_PickTaskCheckDetail a "
                             + " LEFT JOIN("
                             + " SELECT CompanyID,WaveBillNo,SourceBillNo,StorerID,sum (Qty) AS Qty FROM Wms_MaterialCheckLog "
                             + " WHERE Qty > 0 "
                             + " GROUP BY CompanyID,WaveBillNo,SourceBillNo,StockID,StorerID)"
                             + " b ON b.CompanyID = a.CompanyID"
                             + " AND b.WaveBillNo = a.BillNo"
                             + " AND b.SourceBillNo = a.SourceBillNo"
                             + " AND b.StorerID = a.StorerID"
                             + " WHERE a.CompanyID=@CompanyID and a.BillNo=@BillNo and a.SourceBillNo=@SourceBillNo and a.PersonnelID=@PersonnelID Order By a.StorerCode ";

            IDbDataParameter[] parameters = new IDbDataParameter[4];
            parameters[0] = DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 0, arrParameter[0]);
            parameters[1] = DataAccess.CreateInParam<string>("@BillNo", DbType.String, 0, arrParameter[1]);
            parameters[2] = DataAccess.CreateInParam<string>("@SourceBillNo", DbType.String, 0, arrParameter[2]);
            parameters[3] = DataAccess.CreateInParam<string>("@PersonnelID", DbType.String, 0, arrParameter[3]);

            DataSet dsResult = DataAccess.ExecDataSetQuery(LgcBase.ConnString, sql, parameters);
            DataTable dtResult = null;
            // Returns null when the query produces no table.
            if (dsResult != null && dsResult.Tables.Count > 0)
            {
                dtResult = dsResult.Tables[0];
            }
            return dtResult;
        }




        /// <summary>
        /// 删除提交明细记录
        /// </summary>
        /// <param name="arrParameter"></param>
        /// <returns></returns>
        public static BaseModel DelStorerMaterialCheck(string[] arrParameter)
        {
            BaseModel model = new BaseModel();

            try
            {
                #region 取得应用到的值:
                // The array order is company, operator, wave, source bill, location ID, person. A
                // short array throws inside try and ends in the failure message.
                string companyID = arrParameter[0];
                string operatorId = arrParameter[1];
                string waveBillNo = arrParameter[2];//任务单号
                string sourceBillNo = arrParameter[3];//来源单号
                string storerId = arrParameter[4];
                string personnelID = arrParameter[5];
                #endregion


                string sqlStr = string.Empty;
                IList<string> sqlList = new List<string>();


                // This runs before the delete because it reads the log rows that the delete
                // removes. It lowers InQty by this location's total. Example: InQty 12 with this
                // location holding 3 and 4 leaves 5. Placeholders {5} to {8} repeat company, wave,
                // source bill and person for the outer filter.
                sqlStr = " Update a Set a.InQty=a.InQty-b.Qty From Wms_PickTaskPerson a ";
                sqlStr += "Inner Join (Select CompanyID,WaveBillNo,SourceBillNo,PersonnelID,Sum(Qty) As Qty ";
                sqlStr += "From Wms_MaterialCheckLog Where CompanyID='{0}' And WaveBillNo='{1}' And SourceBillNo='{2}' And PersonnelID='{3}' And StorerID='{4}' Group By CompanyID,WaveBillNo,SourceBillNo,PersonnelID) b ";
                sqlStr += "On a.CompanyID=b.CompanyID And a.BillNo=b.WaveBillNo And a.SourceBillNo=b.SourceBillNo And a.PersonnelID=b.PersonnelID ";
                sqlStr += "Where a.CompanyID='{5}' And a.BillNo='{6}' And a.TaskType='11' And a.SourceBillNo='{7}' And a.PersonnelID='{8}'";
                sqlStr = string.Format(sqlStr, new object[] { SF(companyID), SF(waveBillNo), SF(sourceBillNo), SF(personnelID), SF(storerId), SF(companyID), SF(waveBillNo), SF(sourceBillNo), SF(personnelID) });
                sqlList.Add(sqlStr);
                sqlStr = "Delete From Wms_MaterialCheckLog Where CompanyID='{0}' And WaveBillNo='{1}' And SourceBillNo='{2}' And PersonnelID='{3}' And StorerID='{4}' ";
                sqlStr = string.Format(sqlStr, new object[] { SF(companyID), SF(waveBillNo), SF(sourceBillNo), SF(personnelID), SF(storerId) });
                sqlList.Add(sqlStr);

                // Both statements go to ExecuteNonQuery as one list, update first and then delete.
                DataAccess.ExecuteNonQuery(LgcBase.ConnString, sqlList);
                // The success text is a resource looked up through FrmWMS_GetRes and passed
                // through ShowAndPlayAsterisk. IsOK is not set on this path.
                model.Msg = WMS_ScanParam.ShowAndPlayAsterisk(FrmWMS_GetRes.GetInfo("DelScanDetailSuccess"));
            }
            catch
            {
                // Any exception gives the failure resource text. The exception itself is neither
                // kept nor logged.
                model.IsOK = false;
                model.Msg = WMS_ScanParam.ShowAndPlayAsterisk(FrmWMS_GetRes.GetInfo("DelScanDetailFail"));
            }
            return model;
        }

        /// <summary>
        /// 删除盘点的储位记录
        /// </summary>
        /// <param name="arrParameter">项目ID,库存组织,盘点任务单号, 来源单号, 储位id</param>
        /// <returns></returns>
        private static DataTable DeleteStorerCheckLog(string[] arrParameter)
        {
            // Requires five values, in the order company, stock, wave, source bill, location ID.
            if (!CheckArrStrLength(arrParameter, 5))
                throw new Exception("参数为空或缺少");

            string sql = @"Delete From Wms_MaterialCheckLog " +
                           " where CompanyID =@CompanyID and StockID=@StockID " +
                           " and WaveBillNo=@WaveBillNo " +
                           " and SourceBillNo =@SourceBillNo and StorerID=@StorerID ";
            IDbDataParameter[] parameters = new IDbDataParameter[5];
            parameters[0] = DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 0, arrParameter[0]);
            parameters[1] = DataAccess.CreateInParam<string>("@StockID", DbType.String, 0, arrParameter[1]);
            parameters[2] = DataAccess.CreateInParam<string>("@WaveBillNo", DbType.String, 0, arrParameter[2]);
            parameters[3] = DataAccess.CreateInParam<string>("@SourceBillNo", DbType.String, 0, arrParameter[3]);
            parameters[4] = DataAccess.CreateInParam<string>("@StorerID", DbType.String, 0, arrParameter[4]);

            // The delete is run through a dataset query. The returned table is whatever the
            // provider yields for a statement that selects nothing, or null when there is no
            // table.
            DataSet dsResult = DataAccess.ExecDataSetQuery(LgcBase.ConnString, sql, parameters);
            DataTable dtResult = null;
            if (dsResult != null && dsResult.Tables.Count > 0)
            {
                dtResult = dsResult.Tables[0];
            }
            return dtResult;


        }


        /// <summary>
        /// 查询储位盘点结果，根据储位
        /// </summary>
        /// <param name="arrParameter"></param>
        /// <returns></returns>
        private static DataTable QueryStorerCheckResult(string[] arrParameter)
        {
            // Requires four values: company, wave, source bill and an optional location code.
            if (!CheckArrStrLength(arrParameter, 4))
                throw new Exception("参数为空或缺少");

            string sql = "SELECT StorerCode,a.BarCode,MaterialID,MaterialCode,MaterialShortName,b.SizeName,sum(Qty) as Qty " +
                     " FROM Wms_MaterialCheckLog a left join SD_Mat_Size b on b.SizeID = a.SizeID ";
            // An empty location code returns totals for every location of the wave and source
            // bill. Otherwise only the given StorerCode is returned.
            if (isNull(arrParameter[3]))
            {
                sql = sql + " WHERE CompanyID=@CompanyID AND WaveBillNo=@WaveBillNo AND SourceBillNo=@SourceBillNo ";
                // Quantities are summed per location, barcode, material and size name. The LEFT
                // JOIN keeps rows whose size has no name.
                sql = sql + " GROUP BY StorerCode, a.BarCode, MaterialID, MaterialCode, MaterialShortName, b.SizeName ";
                IDbDataParameter[] parameters = new IDbDataParameter[3];
                parameters[0] = DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 0, arrParameter[0]);
                parameters[1] = DataAccess.CreateInParam<string>("@WaveBillNo", DbType.String, 0, arrParameter[1]);
                parameters[2] = DataAccess.CreateInParam<string>("@SourceBillNo", DbType.String, 0, arrParameter[2]);
                DataSet dsResult = DataAccess.ExecDataSetQuery(LgcBase.ConnString, sql, parameters);
                DataTable dtResult = null;
                if (dsResult != null && dsResult.Tables.Count > 0)
                {
                    dtResult = dsResult.Tables[0];
                }
                return dtResult;

            }
            else
            {
                sql = sql + " WHERE CompanyID=@CompanyID AND WaveBillNo=@WaveBillNo AND SourceBillNo=@SourceBillNo AND StorerCode=@StorerCode";
                sql = sql + " GROUP BY StorerCode, a.BarCode, MaterialID, MaterialCode, MaterialShortName, b.SizeName ";
                IDbDataParameter[] parameters = new IDbDataParameter[4];
                parameters[0] = DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 0, arrParameter[0]);
                parameters[1] = DataAccess.CreateInParam<string>("@WaveBillNo", DbType.String, 0, arrParameter[1]);
                parameters[2] = DataAccess.CreateInParam<string>("@SourceBillNo", DbType.String, 0, arrParameter[2]);
                parameters[3] = DataAccess.CreateInParam<string>("@StorerCode", DbType.String, 0, arrParameter[3]);
                DataSet dsResult = DataAccess.ExecDataSetQuery(LgcBase.ConnString, sql, parameters);
                DataTable dtResult = null;
                if (dsResult != null && dsResult.Tables.Count > 0)
                {
                    dtResult = dsResult.Tables[0];
                }
                return dtResult;

            }


        }

        public static BaseModel CheckWmsStorer(string[] arr)
        {
            // The array order is company, stock, location code, wave, source bill.
            string companyID = arr[0];
            string stockID = arr[1];
            string storerCode = arr[2];
            string waveBillNo = arr[3];
            string sourceBillNo = arr[4];
            // Matches only usable locations (AllowUsed 1) of StorerKind 2 with the given code.
            // ParentStorerCode falls back to the location's own code when it has no parent.
            string sqlStr = @"
SELECT a.CompanyID, a.StockID, a.StorerID, a.StorerCode, a.StorerName, a.ParentStorerID, a.SubAreaID, a.PassagewayID, a.StorerKind,
       a.ExtentCode,Case When b.StorerCode is null then a.StorerCode else b.StorerCode end ParentStorerCode, a.AllowUsed
FROM   Wms_Bas_Storer a
       LEFT JOIN Wms_Bas_Storer b
         ON b.CompanyID = a.CompanyID
         AND b.StorerID = a.ParentStorerID
WHERE  a.CompanyID = '{0}' And a.StockID = '{1}' And a.AllowUsed = 1 AND a.StorerCode = '{2}' AND a.StorerKind = 2 
Order by StorerCode
";
            BaseModel result = new BaseModel();
            DataTable dtResult = DataAccess.ExecDataTableQuery(LgcBase.ConnString, string.Format(sqlStr, SF(companyID), SF(stockID), SF(storerCode)));
            // No match means the location is unknown or not of the required kind, so IsOK and
            // IsAsk are both false.
            if (dtResult.Rows.Count > 0)
            {
                string checkStorersql = @"
Select Top 1 1 from Wms_PickTaskCheckDetail a 
where a.CompanyID = '{0}' and a.BillNo = '{1}' and a.SourceBillNo = '{2}' and a.StorerID = '{3}' ";
                // Checks the first matched location's StorerID against existing detail rows of the
                // same wave and source bill. Any such row rejects the add.
                DataTable checkStore = DataAccess.ExecDataTableQuery(LgcBase.ConnString, string.Format(checkStorersql, SF(companyID), SF(waveBillNo), SF(sourceBillNo), SF(dtResult.Rows[0]["StorerID"].ToString())));
                if (checkStore.Rows.Count > 0)
                {
                    result.IsAsk = false;
                    result.IsOK = false;
                    result.Msg = "该储位已在另一个职员的盘点范围内，不能添加！";
                }
                else
                {
                    result.IsAsk = true;
                    result.IsOK = true;
                    // On success Msg carries the StorerID instead of text, and IsAsk is true.
                    // Callers read the ID from Msg.
                    result.Msg = dtResult.Rows[0]["StorerID"].ToString();
                }
            }
            else
            {
                result.IsAsk = false;
                result.IsOK = false;
                result.Msg = "储位不存在或者该储位不属于存储区！";
            }
            return result;
        }

        /// <summary>
        /// 添加储位进行盘点(大件盘点)
        /// </summary>
        /// <returns></returns>
        public static BaseModel addStorerForCheckByBig(string[] arr)
        {
            // The array order is company, wave, source bill, location ID, location code, person.
            string companyID = arr[0];
            string waveBillNo = arr[1];
            string sourceBillNo = arr[2];
            string storerID = arr[3];
            string storerCode = arr[4];
            string personnelID = arr[5];

            BaseModel result = new BaseModel();

            string sql = @"
SELECT TOP 1 SourceBillNo, SourceBillTypeID FROM Wms_PickTaskStockCheckSourceBillNo
WHERE  CompanyID = '{0}' AND BillNo = '{1}'
";
            // The wave must have a row in Wms_PickTaskStockCheckSourceBillNo; otherwise the method
            // returns the task-not-found message without inserting.
            DataTable dt = ExecutQuery(string.Format(sql, SF(companyID), SF(waveBillNo)));

            string sourceBillTypeID = "";

            if (dt.Rows.Count > 0)
            {
                sourceBillNo = dt.Rows[0]["SourceBillNo"].ToString();
                sourceBillTypeID = dt.Rows[0]["SourceBillTypeID"].ToString();
            }
            else
            {
                result.IsOK = false;
                result.Msg = "任务方案不存在！";
                return result;
            }

            // The new Sequence is the highest existing one plus 1, left-padded to five characters.
            // A highest value of 7 gives '00008', and a wave with no rows starts at '00001'.
            string insertSql = @"
DECLARE @MaxID INT = 0; 
--获取最大 
SELECT @MaxID = max(Sequence) 
FROM wms_picktaskstockcheckperson 
Where CompanyID = '{0}' and BillNo = '{1}'

IF (@MaxID IS NULL) 
BEGIN 
SET @MaxID = 0; 
END 

SET @MaxID = @MaxID + 1 
insert into wms_picktaskstockcheckperson (CompanyID, BillNo, Sequence, StorerID, StorerCode, PersonnelID, ConfirmStatus, ModifyDTM)
values ('{0}', '{1}', RIGHT('00000'+CAST(@MaxID AS varchar(50)),5)  , '{2}', '{3}', '{4}', 0, getdate())";

            // Runs directly on ConnString without a transaction. Any exception propagates to the
            // caller, because this method has no catch.
            DataAccess.ExecuteNonQuery(LgcBase.ConnString, string.Format(insertSql, SF(companyID), SF(waveBillNo), SF(storerID), SF(storerCode), SF(personnelID)));

            // Reaching this point means the insert did not throw, and the result is reported as
            // success.
            result.IsAsk = true;
            result.IsOK = true;

            return result;
        }


        /// <summary>
        /// 添加储位进行盘点
        /// </summary>
        /// <returns></returns>
        public static BaseModel addStorerForCheck(string[] arr)
        {
            // Uses the same array order as addStorerForCheckByBig.
            string companyID = arr[0];
            string waveBillNo = arr[1];
            string sourceBillNo = arr[2];
            string storerID = arr[3];
            string storerCode = arr[4];
            string personnelID = arr[5];

            BaseModel result = new BaseModel();

            string sql = @"
SELECT TOP 1 SourceBillNo, SourceBillTypeID FROM Wms_PickTaskCheckDetail
WHERE  CompanyID = '{0}' AND BillNo = '{1}'
";
            // The source bill number and type of the wave's first detail row replace the
            // sourceBillNo argument, so the new row matches the existing rows of the wave.
            DataTable dt = ExecutQuery(string.Format(sql, SF(companyID), SF(waveBillNo)));

            string sourceBillTypeID = "";

            if (dt.Rows.Count > 0)
            {
                sourceBillNo = dt.Rows[0]["SourceBillNo"].ToString();
                sourceBillTypeID = dt.Rows[0]["SourceBillTypeID"].ToString();
            }
            else
            {
                result.IsOK = false;
                result.Msg = "任务方案不存在！";
                return result;
            }

            // The Sequence is the wave's highest plus 1, padded to five characters. ConfirmStatus
            // starts at 0, so the confirmation checks in the submit methods do not trip on the new
            // row.
            string insertSql = @"
DECLARE @MaxID INT = 0; 
--获取最大 
SELECT @MaxID = max(Sequence) 
FROM Wms_PickTaskCheckDetail 
Where CompanyID = '{0}' and BillNo = '{1}'

IF (@MaxID IS NULL) 
BEGIN 
SET @MaxID = 0; 
END 

SET @MaxID = @MaxID + 1 
insert into Wms_PickTaskCheckDetail (CompanyID, BillNo, Sequence, PersonnelID, SourceBillNo, SourceBillTypeID, StorerID, StorerCode, ConfirmStatus)
values ('{0}', '{1}', RIGHT('00000'+CAST(@MaxID AS varchar(50)),5)  , '{2}', '{3}', '{4}', '{5}', '{6}', 0)";

            // Arguments map by position: {2} person, {3} source bill, {4} source type, {5}
            // location ID, {6} location code.
            DataAccess.ExecuteNonQuery(LgcBase.ConnString, string.Format(insertSql, SF(companyID), SF(waveBillNo), SF(personnelID),
                                        SF(sourceBillNo), SF(sourceBillTypeID), SF(storerID), SF(storerCode)));

            // Success is reported whenever the insert returns without throwing.
            result.IsAsk = true;
            result.IsOK = true;

            return result;
        }
        #endregion
    }
}
