/*
 * Reads stocktaking (inventory check) bills and their lines, and turns counted rows into database
 * changes through a set of static methods that use the LgcBase helpers and its ConnString.
 * GetFirstCheckBill, GetFirstCheckBillDetail and CheckMatInCheckBill only query. CreateInBill and
 * SubmitCheckFirstRegionDetail take a List<string[]> whose row 0 is a header. They load the other
 * rows into a SQL Server temp table and then run a stored procedure or a batch on the same
 * connection inside one transaction. SubmitCheckRegionDetailCheck is a read-only pre-check that
 * sets IsAsk and builds a confirmation message when regions already hold data.
 * SubmitCheckRegionDetail does the write itself and repeats the status and frozen-region checks on
 * its own, so it never depends on the pre-check having run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DBACCESS;
using System.Data;

namespace FenbeRel
{
    /// <summary>
    /// Stateless: every member is static and keeps no fields, so each call opens its own connection
    /// or query through the LgcBase helpers.
    /// </summary>
    class LgcCheck : LgcBase
    {
        /// <summary>
        /// 根据条件查询货品盘点初盘单.
        /// </summary>
        /// <param name="StockID"></param>
        /// <returns></returns>
        public static Model.TableModel GetFirstCheckBill(string CompanyID, 
                                                            string BillDateBegin, 
                                                            string BillDateEnd, 
                                                            string BillNo,
                                                            string BillStatus,
                                                            string StockID)
        {
            // Runs one parameterised query and returns its rows in tm.table; neither IsOK nor Msg
            // is set on this path.
            Model.TableModel tm = new Model.TableModel();


            // Null arguments become empty strings before they are bound. For StockID, BillStatus
            // and BillNo the SQL treats an empty value as "no filter" through isnull(@x, '') = '';
            // the two date bounds have no such bypass and are always compared with BillDate.
            if (CompanyID == null)
            {
                CompanyID = "";
            }
            if (BillDateEnd == null)
            {
                BillDateEnd = "";
            }
            if (BillDateBegin == null)
            {
                BillDateBegin = "";
            }

            if (BillNo == null)
            {
                BillNo = "";
            }
            if (BillStatus == null)
            {
                BillStatus = "";
            }
            if (StockID == null)
            {
                StockID = "";
            }
            // BillStatus is fixed to '4' in the WHERE clause, so a non-empty @BillStatus other
            // than '4' returns no rows. The LEFT JOIN to SD_Inv_Checkdetail yields one row per
            // detail line with its FirstQty, repeating the master columns; a bill without lines
            // still appears once with FirstQty null. Sys_State is limited to StateFixFlag =
            // 'BillState' so the status code maps to one display name.
            string sql =
    @"SELECT a.CompanyID, a.BillNo, a.StockID, a.BillDate, a.BillStatus,d.StockName,d.StockCode,k.StateName, e.username OperatorName,
                            a.CheckDate, f.UserName Checker,a.CheckDate,b.FirstQty
                            FROM   SD_Inv_CheckMaster a
                            LEFT JOIN 
                            Bas_Stock d 
                            ON a.StockID = d.StockID
                            LEFT JOIN (SELECT StateId, StateType, CNStateName AS StateName
                            FROM  Sys_State
                            WHERE  StateFixFlag = 'BillState') AS k
                            ON a.BillStatus = k.StateType
                            LEFT JOIN Sys_User e ON a.Operator = e.UserID
                            LEFT JOIN Sys_User f ON a.Checker = f.UserID
                            LEFT JOIN SD_Inv_Checkdetail b ON a.BillNo = b.BillNo
                            WHERE  a.CompanyID = @CompanyID 
                            AND a.BillDate >= @BillDateBegin
                            AND a.BillDate <= @BillDateEnd
                            AND a.BillStatus = '4' 
                            AND (isnull(@StockID, '')= ''  
                            OR a.StockID = @StockID)
                            AND  (isnull(@BillStatus, '') = ''
                            OR a.BillStatus = @BillStatus)
                            AND (isnull(@BillNo, '') = '' 
                            OR a.BillNo LIKE @BillNo
                            OR a.ManualBillNo LIKE  @BillNo) 
                             ";
            // BillNo is wrapped in '%' for a contains-match against BillNo or ManualBillNo. For
            // example, "123" becomes "%123%". Because the wrapped value is never empty, an empty
            // BillNo reaches the LIKE '%%' branch, which matches every bill whose BillNo is not
            // null.
            IDbDataParameter[] sqlParam = new IDbDataParameter[] { 
                GetDBParamString("@CompanyID", 0, CompanyID),
                GetDBParamString("@BillDateBegin", 0, BillDateBegin),
                GetDBParamString("@BillDateEnd", 0, BillDateEnd),
                GetDBParamString("@BillNo", 0, "%" + BillNo + "%"),
                GetDBParamString("@StockID", 0, StockID),
                GetDBParamString("@BillStatus", 0, BillStatus)
            };
            DataTable dt = ExecuteQuery(sql, sqlParam);




            tm.table = dt;
            return tm;
        }

        /// <summary>
        /// 根据盘点单号查询明细信息
        /// </summary>
        /// <returns></returns>
        public static Model.TableModel GetFirstCheckBillDetail(string CompanyID, string BillNo)
        {
            // Returns a DataSet with two tables: per-material lines, and per-size lines of the
            // same bill. Both CompanyID and BillNo are required, and a missing one returns IsOK =
            // false with a message naming it.
            Model.TableModel tm = new Model.TableModel();
            if (isNull(CompanyID))
            {
                tm.IsOK = false;
                tm.Msg = "param CompanyID is null";
                return tm;
            }
            if (isNull(BillNo))
            {
                tm.IsOK = false;
                tm.Msg = "param BillNo is null";
                return tm;
            }
            // Material-level lines of the bill; the Sequence and CurrentQty columns come straight
            // from SD_Inv_CheckDetail.
            string sql =
 @"SELECT Sequence,MaterialID,MaterialCode,MaterialShortName,CurrentQty from SD_Inv_CheckDetail
                            WHERE 1=1                           
                            AND  CompanyID = @CompanyID
                            AND  BillNo = @BillNo";
            IDbDataParameter[] sqlParam = new IDbDataParameter[] { 
                GetDBParamString("@CompanyID", 0, CompanyID),
                GetDBParamString("@BillNo", 0, BillNo)
            };

            DataTable dtMat = ExecuteQuery(sql, sqlParam);
            // When isNull judges the line query empty, the method stops with a "no detail" message
            // and the size query never runs.
            if (isNull(dtMat))
            {
                tm.IsOK = false;
                tm.Msg = "没有查询到单据明细!";
                return tm;
            }
            // Only this table is given a name, so a caller can look the material table up by
            // "dtMat" in the returned DataSet.
            dtMat.TableName = "dtMat";
            // The inner DISTINCT lists every size defined in SD_Mat_MaterialSize for each material
            // that appears in the bill's SD_Inv_CheckSize rows. The outer LEFT JOIN then attaches
            // counted values, so sizes with no counted row still appear. For example, a material
            // with sizes S, M and L but a counted row only for M yields three rows: S and L have
            // Qty null and ReqQty 0. Sequence is part of the DISTINCT, so a material under several
            // sequences repeats its sizes once per sequence.
            string sqlSize =
 @"SELECT a.MaterialID,
                                   a.Sequence,
                                   a.SizeID,
                                   a.BarCode,
                                   c.FirstQty AS Qty,
                                   isnull (c.CurrentQty, 0) AS ReqQty,
                                   e.MaterialCode,
                                   e.MaterialShortName,
                                   d.SizeCode,
                                   d.SizeName
                              FROM (SELECT DISTINCT b.Sequence,
                                                    a.MaterialID,
                                                    a.SizeID,
                                                    a.BarCode
                                      FROM SD_Mat_MaterialSize a
                                           INNER JOIN
                                           SD_Inv_CheckSize b
                                              ON     b.MaterialID = a.MaterialID
                                                 AND b.CompanyID = @CompanyID
                                                 AND b.BillNo = @BillNo) a
                                   LEFT JOIN
                                   SD_Inv_CheckSize c
                                      ON     a.MaterialID = c.MaterialID
                                         AND a.SizeID = c.SizeID
                                         AND c.CompanyID = @CompanyID
                                         AND c.BillNo =@BillNo
                                   LEFT JOIN SD_Mat_Size AS d ON a.SizeID = d.SizeID
                                   LEFT JOIN SD_Mat_Material e ON a.MaterialID = e.MaterialID";

            IDbDataParameter[] sqlParamSize = new IDbDataParameter[] { 
                GetDBParamString("@CompanyID", 0, CompanyID),
                GetDBParamString("@BillNo", 0, BillNo)
            };
            DataTable dtSize = ExecuteQuery(sqlSize, sqlParamSize);

            tm.ds = new DataSet();
            // Copies are added because DataSet.Tables.Add throws for a table that already belongs
            // to another DataSet; the copies are new, unattached tables.
            tm.ds.Tables.Add(dtMat.Copy());
            tm.ds.Tables.Add(dtSize.Copy());
            return tm;
        }

        /// <summary>
        /// 盘点产生入库
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="SourceBillNo"></param>
        /// <param name="SourceBillTypeID"></param>
        /// <param name="OperatorID"></param>
        /// <param name="table"></param>
        /// <returns></returns>
        public static Model.BaseModel CreateInBill(string CompanyID,
                                                 string SourceBillNo,
                                                 string SourceBillTypeID,
                                                 string OperatorID,
                                                 List<string[]> table)
        {
            // Starts as a failure with a generic message; each later path overwrites IsOK and Msg
            // with its own outcome.
            Model.BaseModel bm = new Model.BaseModel();
            bm.IsOK = false;
            bm.Msg = "未知错误001";

            // A local temp table lives only for its connection. It is created through the same
            // transaction as the stored procedure call, so the procedure, which runs on that
            // connection, can see the rows loaded into it.
            string sqlTmpCreat = 
                    @" CREATE TABLE #Wms_PickTaskReceiptDetail(MaterialID VARCHAR(50), SizeID VARCHAR(50), InQty INT); ";

            string sqlTmpInsert = 
                    @" INSERT INTO #Wms_PickTaskReceiptDetail(MaterialID, SizeID, InQty) VALUES ( '{0}', '{1}', {2} ); ";

            StringBuilder sbSqlTmp = new StringBuilder();
            // 表头行(0到1行).
            for (int c = 1; c < table.Count; c++)
            {
                // Columns are positional: [0] MaterialID, [1] SizeID, [2] quantity. A row with
                // fewer than three entries throws IndexOutOfRangeException here, before any
                // database work starts.
                string[] Row = table[c];
                string MaterialID = Row[0];
                string SizeID = Row[1];
                string Qty = Row[2];

                int iQty;
                // The whole request is rejected on the first quantity that is not an integer (for
                // example "1.5" or ""). Nothing has been sent to the database yet, so there is
                // nothing to roll back.
                if (!int.TryParse(Qty, out iQty))
                {
                    bm.IsOK = false;
                    bm.Msg = "数量格式错误: " + Qty;
                    return bm;
                }

                // The parsed int is written, not the raw text, so " 7" lands in the batch as 7.
                // All INSERTs are collected into one batch string that is executed once.
                sbSqlTmp.AppendFormat(sqlTmpInsert,
                                SF(MaterialID),
                                SF(SizeID),
                                iQty);
            }



            // Temp-table creation, the row inserts and the stored procedure share one connection
            // and one transaction, so a rollback discards all of them together.
            using (IDbConnection conn = DataAccess.GetConn(ConnString))
            {
                IDbTransaction tran = DataAccess.OpenTrans(conn);
                int iRet = 0;
                try
                {
                    iRet = DataAccess.TranExecuteNonQuery(tran, sqlTmpCreat);
                    iRet += DataAccess.TranExecuteNonQuery(tran, sbSqlTmp.ToString());
                    IDbDataParameter[] sqlParms = new IDbDataParameter[] 
                    {
                        GetDBParamString("@CompanyID", 50, CompanyID),
                        GetDBParamString("@SourceBillNo", 50, SourceBillNo),
                        GetDBParamString("@SourceBillTypeID", 50, SourceBillTypeID),
                        GetDBParamString("@Operator", 50, OperatorID)
                   }; 

                    // The procedure gets only the four header values; the line data reaches it
                    // through the temp table filled above.
                    DataSet ds = DataAccess.TranRunProc("spQUAVABEX_CreateInBill", sqlParms, tran);

                    if (isNull(ds))
                    {
                        // 回滚.
                        tran.Rollback();
                        bm.IsOK = false;
                        bm.Msg = "产生单据失败,返回空";
                    }
                    else
                    {
                        // Success is decided by the first result table having a NewBillNo column,
                        // not by a return code. In both branches Msg is the first cell read by
                        // Util.GetCol0Row0, so the procedure's own text is passed to the caller
                        // either way.
                        if (ds.Tables[0].Columns.Contains("NewBillNo"))
                        {
                            tran.Commit();
                            bm.IsOK = true;
                            bm.Msg = Util.GetCol0Row0(ds);
                        }
                        else
                        {
                            tran.Rollback();
                            bm.IsOK = false;
                            bm.Msg = Util.GetCol0Row0(ds);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the three steps rolls everything back and reports the
                    // exception message as Msg.
                    tran.Rollback();
                    bm.IsOK = false;
                    bm.Msg = ex.Message;
                }
                finally
                {
                    // The connection is closed in finally as well as disposed by the using block,
                    // so both the return path and the exception path release it.
                    DataAccess.Close(conn);
                }
            }
            return bm;
        }

        /// <summary>
        /// 检查分区号是否已经存在
        /// </summary>
        /// <returns></returns>
        public static Model.BaseModel CheckRegionID(string CompanyID, string BillNo, string RegionID, string FirstOrSecond) 
        {
            // The result is carried in Msg: the matching RegionID when a row exists, otherwise
            // whatever ExecuteScalar yields for no row. IsOK is set only on the validation
            // failure.
            Model.BaseModel bm = new Model.BaseModel();

            string RegionTableName = "SD_Inv_CheckFirstRegionSize";

            // Only the exact string "1" selects the first-count table; "2", null or any other
            // value selects the second-count table. The table name therefore always comes from
            // these two constants, never from input.
            if (FirstOrSecond == "1")
            {
                RegionTableName = "SD_Inv_CheckFirstRegionSize";
            }
            else
            {
                RegionTableName = "SD_Inv_CheckSecondRegionSize";
            }
            // 检查参数
            if (!CheckArrIsNull(new string[] { CompanyID, BillNo, RegionID }))
            {
                // CheckArrIsNull returning false is the rejection case here, so the query runs
                // only when it returns true for all three values.
                bm.IsOK = false;
                bm.Msg = "必填参数不能为空!";
            }
            else
            {
                
                // TOP 1 keeps the scalar to a single value even when the region has many size
                // rows.
                string sql = @"Select top 1 RegionID From {0} Where CompanyID={1} And BillNo = {2} And RegionID = {3} ";

                // 执行.
                string row0 = DataAccess.ExecuteScalar<string>(ConnString, string.Format(sql,
                    RegionTableName,
                    SPF(CompanyID),
                    SPF(BillNo),
                    SPF(RegionID)
                    ));

                bm.Msg = row0;
            }

            return bm;
        }

        /// <summary>
        /// 获得盘点分区明细
        /// </summary>
        /// <returns></returns>
        public static Model.TableModel GetCheckRegionSize(string CompanyID, string BillNo, string RegionID, int FirstOrSecond)
        {
            // FirstOrSecond is an int here, unlike the string in CheckRegionID. The value 1 picks
            // the first-count table and any other value picks the second.
            Model.TableModel tm = new Model.TableModel();

            string RegionTableName = "SD_Inv_CheckFirstRegionSize";

            if (FirstOrSecond == 1)
            {
                RegionTableName = "SD_Inv_CheckFirstRegionSize";
            }
            else
            {
                RegionTableName = "SD_Inv_CheckSecondRegionSize";
            }
            // 检查参数
            if (!CheckArrIsNull(new string[] { CompanyID, BillNo, RegionID }))
            {
                tm.IsOK = false;
                tm.Msg = "必填参数不能为空!";
            }

            return tm;
        }


        /// <summary>
        /// 提交初盘分区盘点
        /// </summary>
        /// <returns></returns>
        public static Model.BaseModel SubmitCheckRegionDetailCheck(string CompanyID, string BillNo, string FirstOrSecond, List<string> listRegionID)
        {
            // Routes the pre-check by count round: "1" for the first count, "2" for the second,
            // and anything else is refused with the status message.
            Model.BaseModel bm = new Model.BaseModel();
            if ("1" == FirstOrSecond)
            {
                return CheckFirstRegionDetailSubmitCheck(CompanyID, BillNo, listRegionID);
            }
            else if ("2" == FirstOrSecond)
            {
                return CheckSecondRegionDetailSubmitCheck(CompanyID, BillNo, listRegionID);
            }
            else
            {
                bm.IsOK = false;
                bm.Msg = "盘点单不是[未送审]状态,不能修改盘点结果!";
                return bm;
            }
        }

        /// <summary>
        /// 提交初盘分区盘点
        /// </summary>
        /// <returns></returns>
        private static Model.BaseModel CheckFirstRegionDetailSubmitCheck(string CompanyID, string BillNo, List<string> listRegionID)
        {
            // Runs three stages in order: the bill status gate, then the frozen-region check that
            // stops at the first frozen region, then the collection of regions that already hold
            // rows for the overwrite prompt.
            Model.BaseModel bm = new Model.BaseModel();


            string sql = @"Select FirstAuditBillStatus From SD_Inv_CheckMaster where CompanyID = {0} and BillNo = {1} ";

            // 执行.
            string row0 = DataAccess.ExecuteScalar<string>(ConnString, string.Format(sql,
                SPF(CompanyID),
                SPF(BillNo)));

            // Only FirstAuditBillStatus '0' or '3' passes. A missing bill gives a null scalar,
            // which matches neither value, so it is refused too.
            if ("0" != row0 && "3" != row0)
            {
                bm.IsOK = false;
                bm.Msg = "初盘盘点单不是[未送审]状态,不能修改盘点结果!";
                return bm;
            }
            // Each region costs one query. The first region in list order that has a row with
            // RecordStatus = 1 aborts the whole check, and the message names that region.
            foreach (var item in listRegionID)
            {
                //检查是否存在冻结
                string sqlA = @"SELECT top 1 '1' FROM SD_Inv_CheckFirstRegionSize WHERE CompanyID = {0} AND BillNo = {1} AND RegionID = {2} AND RecordStatus = 1 ";

                string RecordStatus = DataAccess.ExecuteScalar<string>(ConnString, string.Format(sqlA,
                    SPF(CompanyID),
                    SPF(BillNo),
                    SPF(item)));

                if ("1" == RecordStatus)
                {
                    bm.IsOK = false;
                    bm.Msg = "分区[ " + item + " ]已冻结, 不能修改!";
                    return bm;
                }
            }

            // 检查是否存在提交
            string listExistRegionIDS = "";
            // This second pass flags regions with any rows at all. It sets IsOK and IsAsk to true
            // and collects their IDs. If no region has rows, bm is returned without IsOK or Msg
            // being set here, so BaseModel's defaults decide.
            foreach (var item in listRegionID)
            {
                string sqlA = @"SELECT top 1 '1' FROM SD_Inv_CheckFirstRegionSize WHERE CompanyID = {0} AND BillNo = {1} AND RegionID = {2} ";

                string RecordStatus = DataAccess.ExecuteScalar<string>(ConnString, string.Format(sqlA,
                    SPF(CompanyID),
                    SPF(BillNo),
                    SPF(item)));

                if ("1" == RecordStatus)
                {
                    bm.IsOK = true;
                    bm.IsAsk = true;
                    listExistRegionIDS += item + ",";
                }
            }
            // Removes the trailing separator, so "A1,B2," becomes "A1,B2" in the prompt.
            listExistRegionIDS = listExistRegionIDS.TrimEnd(new char[] { ',' });
            if (bm.IsAsk)
            {
                bm.Msg = "分区[ " + listExistRegionIDS + " ]已存在数据, 继续提交将覆盖, 确认提交吗!";
            }
            return bm;
        }


        /// <summary>
        /// 提交复盘分区盘点
        /// </summary>
        /// <returns></returns>
        private static Model.BaseModel CheckSecondRegionDetailSubmitCheck(string CompanyID, string BillNo, List<string> listRegionID)
        {
            // Same three-stage shape as the first-count check, but against
            // SD_Inv_CheckSecondRegionSize and with different status rules.
            Model.BaseModel bm = new Model.BaseModel();


            // The filter FirstAuditBillStatus = '4' means a bill whose first count is in any other
            // state returns no row. The scalar is then not "0" and the bill is refused.
            string sql = @"Select CallbackAuditBillStatus From SD_Inv_CheckMaster where CompanyID = {0} and BillNo = {1} And FirstAuditBillStatus = '4' ";
            // 执行.
            string row0 = DataAccess.ExecuteScalar<string>(ConnString, string.Format(sql,
                SPF(CompanyID),
                SPF(BillNo)));

            // Only CallbackAuditBillStatus "0" passes here; "3" is not accepted as it is for the
            // first count.
            if ("0" != row0)
            {
                bm.IsOK = false;
                bm.Msg = "初盘盘点单不是[未送审]状态,不能修改盘点结果!";
                return bm;
            }

            // In this table a region counts as frozen when any of its rows has RecordStatus > 1,
            // not RecordStatus = 1 as in the first-count table.
            foreach (var item in listRegionID)
            {
                //检查是否存在冻结
                string sqlA = @"SELECT top 1 '1' FROM SD_Inv_CheckSecondRegionSize WHERE CompanyID = {0} AND BillNo = {1} AND RegionID = {2} AND RecordStatus > 1";

                string RecordStatus = DataAccess.ExecuteScalar<string>(ConnString, string.Format(sqlA,
                    SPF(CompanyID),
                    SPF(BillNo),
                    SPF(item)));

                if ("1" == RecordStatus)
                {
                    bm.IsOK = false;
                    bm.Msg = "分区[" + item + "]存在冻结的货品资料,不能修改盘点结果!";
                    return bm;
                }
            }

            // 检查是否存在提交
            string listExistRegionIDS = "";
            // Regions with existing rows are collected as in the first-count check and set IsOK
            // and IsAsk to true.
            foreach (var item in listRegionID)
            {
                string sqlA = @"SELECT top 1 '1' FROM SD_Inv_CheckSecondRegionSize WHERE CompanyID = {0} AND BillNo = {1} AND RegionID = {2} ";

                string RecordStatus = DataAccess.ExecuteScalar<string>(ConnString, string.Format(sqlA,
                    SPF(CompanyID),
                    SPF(BillNo),
                    SPF(item)));

                if ("1" == RecordStatus)
                {
                    bm.IsOK = true;
                    bm.IsAsk = true;
                    listExistRegionIDS += item + ",";
                }
            }
            if (bm.IsAsk)
            {
                bm.Msg = "分区[" + listExistRegionIDS + "]在服务器存在货品明细,提交本地盘点结果将覆盖服务器分区数据,确认提交吗!";
            }

            return bm;
        }

        /// <summary>
        /// 提交盘点分区盘点结果
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="BillNo"></param>
        /// <param name="FirstOrSecond"></param>
        /// <param name="UserID"></param>
        /// <param name="table"></param>
        /// <returns></returns>
        public static Model.BaseModel SubmitCheckRegionDetail(string CompanyID, string BillNo, string RegionID, string FirstOrSecond, string UserID, List<string[]> table)
        {
            // Checks the master BillStatus first; only FirstOrSecond "1" goes on to
            // SubmitCheckFirstRegionDetail.
            Model.BaseModel bm = new Model.BaseModel();
            string result = "";

            // 判断状态是否是 4-"已生效"
            string sqlBillStatus =
                @"select BillStatus from  SD_Inv_CheckMaster WHERE CompanyID = {0} AND BillNo = {1} ";
            result = DataAccess.ExecuteScalar<string>(ConnString, string.Format(sqlBillStatus,
                    SPF(CompanyID),
                    SPF(BillNo)));
            // Calling Equals on the literal keeps a null result (no such bill) from throwing, and
            // it simply fails the comparison.
            if (!"4".Equals(result))
            {
                bm.IsOK = false;
                bm.Msg = "盘点单不是[已生效]状态,不能进行提交!";
                return bm;
            }

            if ("1" == FirstOrSecond)
            {
                return SubmitCheckFirstRegionDetail(CompanyID, BillNo, RegionID, UserID, table);
            }
            else if ("2" == FirstOrSecond)
            {
                return bm;
            }
            else
            {
                bm.IsOK = false;
                bm.Msg = "盘点单不是[未送审]状态,不能修改盘点结果!";
                return bm;
            }
        }

        /// <summary>
        /// 提交盘点分区盘点结果
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="BillNo"></param>
        /// <param name="UserID"></param>
        /// <param name="table"></param>
        /// <returns></returns>
        private static Model.BaseModel SubmitCheckFirstRegionDetail(string CompanyID, string BillNo, string RegionID, string UserID, List<string[]> table)
        {
            // Repeats the status and frozen checks of CheckFirstRegionDetailSubmitCheck for a
            // single region, so the submit is refused under the same conditions whether or not the
            // pre-check ran. Both checks are plain reads outside the transaction opened below.
            Model.BaseModel bm = new Model.BaseModel();
            string result = "";

            // 判断状态是否是 "未送审"
            string sqlBillStatus =
                @"Select FirstAuditBillStatus From SD_Inv_CheckMaster WHERE CompanyID = {0} and BillNo = {1} ";
            result = DataAccess.ExecuteScalar<string>(ConnString, string.Format(sqlBillStatus,
                    SPF(CompanyID),
                    SPF(BillNo)));
            if ("0" != result && "3" != result)
            {
                bm.IsOK = false;
                bm.Msg = "初盘盘点单不是[未送审]状态,不能修改盘点结果!";
                return bm;
            }

            // 检查是否存在冻结
            string sqlIsRecordStatus = @"SELECT top 1 '1' FROM SD_Inv_CheckFirstRegionSize WHERE CompanyID = {0} AND BillNo = {1} AND RegionID = {2} AND RecordStatus = 1";

            result = DataAccess.ExecuteScalar<string>(ConnString, string.Format(sqlIsRecordStatus,
                SPF(CompanyID),
                SPF(BillNo),
                SPF(RegionID)));

            if ("1" == result)
            {
                bm.IsOK = false;
                bm.Msg = "分区[" + RegionID + "]存在冻结的货品资料,不能修改盘点结果!";
                return bm;
            }

            StringBuilder sb = new StringBuilder();
            // MaterialID and SizeID start empty and are filled later in s3 by looking up each
            // barcode. Quantities go in as ints, and barcodes are limited to 40 characters.
            string s1 = " Create table #CodeQty (BarCode nvarchar(40), Qty int ,MaterialID Varchar(20),SizeID Varchar(20)) ";

            string s2 =
             @" Insert Into #CodeQty (BarCode,Qty) Values('{0}',{1}) ";

            for (int c = 1; c < table.Count; c++)
            {
                string[] Row = table[c];
                // Columns are positional: [0] is the barcode and [2] the quantity; row 0 is
                // skipped as the header, as in CreateInBill.
                string BarCode = Row[0];
                string SequenceID = Row[1];
                string Qty = Row[2];

                int iQty;
                // The first quantity that is not an integer rejects the whole submission before
                // any connection is opened.
                if (!int.TryParse(Qty, out iQty))
                {
                    bm.IsOK = false;
                    bm.Msg = "数量格式错误: " + Qty;
                    return bm;
                }

                sb.AppendFormat(s2, SF(BarCode), iQty);
            }

            // Resolves each barcode to MaterialID and SizeID, then returns exactly one of three
            // result shapes. Unknown barcodes return the raw #CodeQty rows, which include BarCode.
            // Duplicates return MaterialID, SizeID and countMat; for example, barcodes X and Y
            // both mapping to M1/S2, or one barcode listed twice, give (M1, S2, 2). Otherwise the
            // region's rows are deleted and all rows are reinserted with RecordStatus '0', so a
            // submit replaces the region rather than adding to it, and ErrorCode '1' is returned.
            string s3 =
 @"
UPDATE a
SET    a.MaterialID = b.MaterialID, a.SizeID = b.SizeID
FROM   #CodeQty a INNER JOIN SD_Mat_MaterialSize b ON a.BarCode = b.BarCode

IF EXISTS
     (SELECT TOP 1 1
      FROM   #CodeQty
      WHERE  MaterialID IS NULL OR SizeID IS NULL)
  BEGIN
    --输出有问题的条码
    SELECT *
    FROM   #CodeQty
    WHERE  MaterialID IS NULL OR SizeID IS NULL
  END
ELSE
  IF EXISTS
       (SELECT   MaterialID, SizeID, count(1) countMat
        FROM     #CodeQty
        GROUP BY MaterialID, SizeID
        HAVING   count(1) > 1)
    BEGIN
      --出现两个条码对应同一个货号
      SELECT   MaterialID, SizeID, count(1) countMat
      FROM     #CodeQty
      GROUP BY MaterialID, SizeID
      HAVING   count(1) > 1
    END
  ELSE
    BEGIN
      --删除分区全部明细
      DELETE FROM SD_Inv_CheckFirstRegionSize
      WHERE       CompanyID = '{0}' AND BillNo = '{1}' AND RegionID = '{2}'

      --插入分区明细
      INSERT INTO SD_Inv_CheckFirstRegionSize(CompanyID, BillNo, RegionID, MaterialID, SizeID, BarCode, Qty, RecordStatus,
                                              Operator, OpDate, ModifyDTM, SourcebtID)
        SELECT '{0}', '{1}', '{2}', MaterialID, SizeID, BarCode, Qty, '0', '{3}', getdate(),
               getdate(), 'Inv_FirstCheck'
        FROM   #CodeQty

      SELECT '1' ErrorCode
    END
";

            using (IDbConnection conn = DataAccess.GetConn(ConnString))
            {
                IDbTransaction tran = DataAccess.OpenTrans(conn);
                try
                {
                    DataAccess.TranExecuteNonQuery(tran, s1);
                    DataAccess.TranExecuteNonQuery(tran, sb.ToString());

                    // The four values fill the quoted '{0}' to '{3}' slots in the delete and
                    // insert; only the single result table of s3 is read back.
                    DataTable dt = DataAccess.TranExecDataTableQuery(tran, string.Format(s3,
                        SF(CompanyID),
                        SF(BillNo),
                        SF(RegionID),
                        SF(UserID)
                        ));

                    // A null result rolls back and returns through ErrorMsg, skipping the message
                    // building below.
                    if (isNull(dt))
                    {
                        tran.Rollback();
                        return ErrorMsg("保存分区数据异常(Null)!");
                    }
                    else
                    {
                        // Commit happens only when the result carries the ErrorCode column and its
                        // first value is "1". The unknown-barcode and duplicate shapes both fall
                        // to the rollback branch, which leaves the region's existing rows
                        // untouched.
                        string row0 = GetFirst(dt);
                        if (dt.Columns.Contains("ErrorCode") && "1" == row0)
                        {
                            tran.Commit();
                        }
                        else
                        {
                            tran.Rollback();
                            bm.IsOK = false;
                            bm.Msg = row0;
                            // The result shape is recognised by its columns. BarCode marks the
                            // unknown-barcode output and countMat the duplicate output; each
                            // offending row adds one line to the message.
                            if (dt.Columns.Contains("BarCode"))
                            {
                                bm.Msg = " 以下条码不存在:";

                                foreach (DataRow dr in dt.Rows)
                                {
                                    bm.Msg += string.Format("\r\n[{0}]", dr["BarCode"].ToString());
                                }
                            }
                            else if (dt.Columns.Contains("countMat"))
                            {
                                bm.Msg = "以下货号出现多个条码的情况:";

                                foreach (DataRow dr in dt.Rows)
                                {
                                    // Only MaterialID is listed, so one material with duplicates
                                    // in several sizes appears once per size.
                                    bm.Msg += string.Format("\r\n[{0}]", dr["MaterialID"].ToString());
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception rolls back the temp-table load and the region replacement
                    // together and returns the exception text.
                    tran.Rollback();
                    bm.IsOK = false;
                    bm.Msg = ex.Message;
                    return bm;
                }
                finally
                {
                    DataAccess.Close(conn);
                }
            }
            return bm;
        }


        /// <summary>
        /// 检查货号是否存在盘点
        /// </summary>
        /// <returns></returns>
        public static Model.TableModel CheckMatInCheckBill(string CompanyID, string BillNo, string Barcode)
        {
            // Works in two steps. It first reads the material condition stored on the check
            // project that the bill was created from, using SD_Inv_CheckMaster.SourceBillNo as the
            // project's BillNo. It then looks the barcode up only among materials matching that
            // condition.
            Model.TableModel tm = new Model.TableModel();


            // 查出 盘点过的明细

            string sqlFind =
@"
SELECT b.CheckMaterialPropertyEN
FROM   SD_Inv_CheckMaster a INNER JOIN SD_Inv_CheckProjectMaster b ON a.CompanyID = b.CompanyID AND a.SourceBillNo = b.BillNo
WHERE  a.CompanyID = '{0}' AND a.BillNo = '{1}'
";
            string sql =
  string.Format(sqlFind,
        SF(CompanyID),
        SF(BillNo));

            // The stored CheckMaterialPropertyEN text is later spliced verbatim into the WHERE
            // clause, right after the CompanyID test.
            string wherePro = ExecuteScalar<string>(sql);
            if (isNull(wherePro))
            {
                tm.IsOK = false;
                tm.Msg = "查询不到货品条件";
                return tm;
            }

            // The {2} slot receives the project condition as raw SQL, so that text must continue a
            // WHERE clause (for example, beginning with AND). An empty tm.table means the barcode
            // is unknown or falls outside the materials the project selects.
            string sw =
@"
SELECT a.MaterialID, a.SizeID, a.BarCode, b.MaterialCode, b.MaterialShortName, b.CardID, b.ProRetailPrice, b.ModifyDTM, c.SizeCode,
       c.SizeName
From ( 
SELECT MaterialID FROM vwMaterial WHERE 1 = 1 AND CompanyID = '{0}' {2}
) e
INNER JOIN SD_Mat_MaterialSize a ON a.MaterialID = e.MaterialID 
INNER JOIN SD_Mat_Material b ON a.MaterialID = b.MaterialID
       INNER JOIN SD_Mat_Size c ON a.SizeID = c.SizeID
Where a.Barcode = '{1}'
";
            sql = string.Format(sw,
        SF(CompanyID),
        SF(Barcode),
        wherePro);


            // Rows are returned in tm.table; IsOK and Msg are set only on the missing-condition
            // path above.
            tm.table = ExecuteQuery(sql);

            return tm;
        }

    }
}
