/*
 * Implements the receiving side's sign-off for inventory bills, using the SD_Inv_BillSign table.
 * It covers several tasks: listing transfer-out bills still waiting to be signed, recording a sign
 * for one bill or for a batch of boxes, checking sign status, listing sign history, and turning a
 * scanned number into the bill to sign. Each public static method stands alone and reaches the
 * database through helpers inherited from LgcBase and the DBACCESS.DataAccess layer. Some methods
 * pass values as parameters, while others format them through SPF into the SQL text. Results
 * return in TableModel or BaseModel, whose IsOK, Msg and MsgList tell the caller the outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using FenbeRel.Model;

namespace FenbeRel
{
    /// <summary>
    /// 业务单签核相关的业务逻辑处理
    /// </summary>
    internal class LgcBillSign : LgcBase
    {
        /// <summary>
        /// 查询调入未签收的单据
        /// </summary>
        /// <param name="CompanyID">公司</param>
        /// <param name="StockID">目的仓库</param>
        /// <param name="BeginTime">开始时间</param>
        /// <param name="EndTime">结束时间</param>
        /// <returns>查询出的调出单据如下表,同一单号不同箱号按照每行显示</returns>
        /// <remarks>
        ///  BillNo			BillTypeID  BillDate            StockOriginID   StockName	 SignID  SignTime<para/>
        ///  xx-mo-xxxxx    xxxxx       2014/10/20 8:30     xxx             xxxxxx       xxx     xxx
        /// </remarks>
        public static TableModel QueryBill4Sign(string CompanyID, string StockID, string BeginTime, string EndTime)
        {
            TableModel em = new TableModel();
            // Picks transfer-out bills (type Inv_MovOut, out status '4') whose destination
            // InStockID is the given stock and whose OutDate falls in the half-open range
            // BeginTime <= OutDate < EndTime. The left join to SD_Inv_BillSign and the ISNULL test
            // keep only bills with no sign row or an empty SignID, so SignID and SignTime come
            // back empty. StockName is the name of the source stock, OutStockID.
            string SqlBillInfo = @"
SELECT a.BillNo, a.BillTypeID, a.OutDate BillDate, a.OutStockID, b.StockName, c.SignID, c.SignTime
FROM SD_Inv_MoveMaster a
     LEFT JOIN Bas_Stock b ON a.OutStockID = b.StockID
     LEFT JOIN SD_Inv_BillSign c ON a.CompanyID = c.CompanyID AND a.BillNo = c.BillNo AND a.BillTypeID = c.BillTypeID
WHERE a.CompanyID = @CompanyID AND a.BillTypeID = 'Inv_MovOut' AND a.OutBillStatus = '4' AND a.InStockID = @InStockID AND a.OutDate
      >= @BeginTime AND a.OutDate < @EndTime AND ISNULL(c.SignID,'') = ''
ORDER BY a.OutDate
";
            // Times are passed as strings of up to 50 characters, and the database converts them
            // when it compares them with OutDate.
            IDbDataParameter[] SqlParams = { GetDBParamString("@CompanyID", 50, CompanyID),
                                             GetDBParamString("@InStockID", 50, StockID),
                                             GetDBParamString("@BeginTime", 50, BeginTime),
                                             GetDBParamString("@EndTime", 50, EndTime)
                                           };


            DataTable dtBillInfo = ExecuteQuery(SqlBillInfo, SqlParams);
            em.table = dtBillInfo;

            return em;
        }

        /// <summary>
        /// 提交表头签收
        /// </summary>
        /// <param name="CompanyID">公司</param>
        /// <param name="BillNo">单号</param>
        /// <param name="BillTypeID">单据类型</param>
        /// <param name="ShopID">店铺</param>
        /// <param name="StockID">仓库</param>
        /// <param name="BoxCount">箱数</param>
        /// <param name="Operator">操作人</param>
        /// <param name="PersonnelID">责任人</param>
        /// <param name="Remark">备注</param>
        /// <returns>返回详情如下:<para/>
        /// IsOK: True.签收成功/已签收, False.签收失败<para/>
        /// Msg : 失败时为失败原因<para/></returns>
        public static BaseModel SaveBillSign(string CompanyID, string BillNo, string BillTypeID, string ShopID, string StockID, string BoxCount, string Operator
            , string PersonnelID, string Remark)
        {
            BaseModel em = new BaseModel();
            #region  判断箱数是否与实做箱数相同
            // Counts the box codes in SD_Inv_BillSignDetail for an existing sign of this company
            // and bill number, for any bill type. When such a sign exists, that count replaces the
            // caller's BoxCount before the insert below.
            string sql = @"
SELECT b.BoxCount FROM  SD_Inv_BillSign a 
INNER JOIN (SELECT COUNT(BoxCode) AS BoxCount,SignID FROM SD_Inv_BillSignDetail GROUP BY SignID) b 
ON a.SignID = b.SignID WHERE a.CompanyID = {0} AND a.BillNo = {1}";
            string iBoxCount = DBACCESS.DataAccess.ExecuteScalar<string>(ConnString, string.Format(sql, SPF(CompanyID), SPF(BillNo)));
            if (!isNull(iBoxCount))
            {
                BoxCount = iBoxCount;
            }
            #endregion
            // An existing sign makes the call succeed without inserting. With no BillTypeID the
            // match is on company and bill number alone; otherwise the type must match too, so the
            // same bill number can be signed once per bill type.
            if (isNull(BillTypeID))
            {
                string f = "SELECT BillNo FROM SD_Inv_BillSign WHERE CompanyID = {0} AND BillNo = {1} ";
                string f2 = DBACCESS.DataAccess.ExecuteScalar<string>(ConnString, String.Format(f, SPF(CompanyID), SPF(BillNo)));
                if (!isNull(f2))
                {
                    em.IsOK = true;
                    return em;
                }
            }
            else
            {
                string f = "SELECT BillNo FROM SD_Inv_BillSign WHERE CompanyID = {0} AND BillNo = {1} AND BillTypeID = {2} ";
                string f2 = DBACCESS.DataAccess.ExecuteScalar<string>(ConnString, String.Format(f, SPF(CompanyID), SPF(BillNo), SPF(BillTypeID)));
                if (!isNull(f2))
                {
                    em.IsOK = true;
                    return em;
                }
            }


            // INSERT with SELECT and no FROM adds exactly one row, stamped with the server time
            // from getdate(). ShopID is written as an empty string and IsAutoCreateInBill as 0.
            string sqlSign = @"
INSERT INTO SD_Inv_BillSign( SignTime, CompanyID, BillNo, BillTypeID, ShopID, StockID, BoxCount, Operator, PersonnelID, Remark, IsAutoCreateInBill )
  SELECT getdate() SignTime, @CompanyID CompanyID, @BillNo BillNo, @BillTypeID BillTypeID,
        '' ShopID, @StockID StockID, @BoxCount BoxCount, @Operator Operator, @PersonnelID PersonnelID, @Remark Remark,0 IsAutoCreateInBill
";
            IDbDataParameter[] SqlParamsSign = { GetDBParamString("@CompanyID", 50, CompanyID),
                                                 GetDBParamString("@BillNo", 50, BillNo),
                                                 GetDBParamString("@BillTypeID", 50, BillTypeID),
                                                 GetDBParamString("@ShopID", 50, ShopID),
                                                 GetDBParamString("@StockID", 50, StockID),
                                                 GetDBParamString("@BoxCount", 50, BoxCount),
                                                 GetDBParamString("@Operator", 50, Operator),
                                                 GetDBParamString("@PersonnelID", 50, PersonnelID),
                                                 GetDBParamString("@Remark", 50, Remark)
                                               };

            int intRes = ExecuteNonQuery(sqlSign, SqlParamsSign);

            // A positive count means the row was written. em is then returned as constructed, with
            // IsOK left as BaseModel sets it.
            if (intRes > 0)
            {
                return em;
            }
            else
            {
                em.IsOK = false;
                em.Msg = "签收失败!";
                return em;
            }
        }

        /// <summary>
        /// 批量签收
        /// </summary>
        /// <param name="ShopID">店铺</param>
        /// <param name="StockID">仓库</param>
        /// <param name="Operator">操作人</param>
        /// <param name="PersonnelID">责任人</param>
        /// <param name="Remark">备注</param>
        /// <param name="table">公司、单号、单据类型、箱号</param>
        /// <returns></returns>
        public static TableModel SaveBillsSign(string ShopID, string StockID, string Operator
            , string PersonnelID, string Remark, List<string[]> table)
        {
            TableModel ret = new TableModel();

            // The local temp table #billSignMaster lives only in this connection's session. That
            // is why it is created, filled and read by the stored procedure over the same
            // connection and transaction below.
            string sqlTemp = "CREATE TABLE #billSignMaster(CompanyID VARCHAR(20),BillNo VARCHAR(40),BillTypeID VARCHAR(20),BoxCode VARCHAR(99),BoxCount INT)";
            string insertTemp = @" INSERT INTO #billSignMaster(CompanyID,BillNo,BillTypeID,BoxCode,BoxCount) VALUES ({0},{1},{2},{3},{4})";
            StringBuilder strBuilderTemp = new StringBuilder();
            // Each input array must hold at least four entries: company, bill number, bill type
            // and box code. Every box becomes one row with BoxCount 1, and all inserts are joined
            // into one batch. A short array throws here, before any connection is opened, and the
            // method does not catch it.
            for (int i = 0; i < table.Count; i++)
            {
                string[] item = table[i];
                string companyID = item[0];
                string billNo = item[1];
                string billTypeID = item[2];
                string boxCode = item[3];
                strBuilderTemp.AppendFormat(insertTemp, SPF(companyID), SPF(billNo), SPF(billTypeID), SPF(boxCode), "1");
            }

            // The outer finally disposes the connection even if opening the transaction throws.
            // The inner finally closes it after a commit, a rollback or an error.
            IDbConnection conn = DBACCESS.DataAccess.GetConn(ConnString);
            try
            {
                IDbTransaction trans = DBACCESS.DataAccess.OpenTrans(conn);
                try
                {
                    DBACCESS.DataAccess.TranExecuteNonQuery(trans, sqlTemp);
                    DBACCESS.DataAccess.TranExecuteNonQuery(trans, strBuilderTemp.ToString());
                    ///////////////////////////////////////////////////////////////////
                    ////CALL存储过程
                    ///////////////////////////////////////////////////////////////////
                    IDbDataParameter[] paramsR ={
                                                 GetDBParamString("@ShopID", 50, ShopID),
                                                 GetDBParamString("@StockID", 50, StockID),
                                                 GetDBParamString("@Operator", 50, Operator),
                                                 GetDBParamString("@PersonnelID", 50, PersonnelID),
                                                 GetDBParamString("@Remark", 50, Remark)
                                               };
                    // The procedure reads #billSignMaster and reports its outcome only through the
                    // column names of its first result table.
                    DataSet dsRes = DBACCESS.DataAccess.TranRunProc("spQUAVABEX_BillSignByBoxCode", paramsR, trans);

                    // A SuccessMsg column commits all boxes of the batch together.
                    if (dsRes.Tables[0].Columns.Contains("SuccessMsg"))
                    {
                        trans.Commit();
                        ret.IsOK = true;
                        ret.Msg = "签收成功!";
                    }

                    // A SignedBillNo column rolls everything back and names the already-signed
                    // bill and box from row 0 of that table. If the table has neither column,
                    // neither branch runs and ret is returned as constructed.
                    if (dsRes.Tables[0].Columns.Contains("SignedBillNo"))
                    {
                        trans.Rollback();
                        ret.IsOK = false;
                        ret.Msg = "单号["+dsRes.Tables[0].Rows[0]["SignedBillNo"]+"]里的箱号["+dsRes.Tables[0].Rows[0]["SignedBoxCode"]+"]已经签收过!";
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, including a procedure that returns no result table, rolls
                    // back the whole batch and passes the exception text to the caller as Msg.
                    trans.Rollback();
                    ret.IsOK = false;
                    ret.Msg =  ex.Message;
                }
                finally {
                    DBACCESS.DataAccess.Close(conn);
                }
            }
            finally {
                if (conn != null) conn.Dispose();
            }
            return ret;
        }

        /// <summary>
        /// 查询已签收历史数据
        /// </summary>
        /// <param name="CompanyID">公司</param>
        /// <param name="StockID">目的仓库</param>
        /// <param name="BeginTime">开始时间</param>
        /// <param name="EndTime">结束时间</param>
        /// <returns></returns>
        public static TableModel QueryBillSignHistory(string CompanyID, string StockID, string BeginTime, string EndTime)
        {
            TableModel em = new TableModel();
            // Lists the signs whose stored StockID is the given stock and whose SignTime lies
            // between BeginTime and EndTime, inclusive at both ends. Operator and responsible
            // person are resolved to names through left joins, so rows without a matching user or
            // personnel still appear with empty names.
            string SqlBillInfo = @"
SELECT a.BillNo, a.Operator, a.SignTime, b.UserName, c.PersonnelName
FROM SD_Inv_BillSign a
     LEFT JOIN Sys_User b ON a.Operator = b.UserID
     LEFT JOIN Bas_Personnel c ON a.PersonnelID = c.PersonnelID
WHERE a.CompanyID = @CompanyID AND a.StockID = @StockID AND a.SignTime >= @BeginTime AND a.SignTime <= @EndTime
";
            IDbDataParameter[] SqlParams = { GetDBParamString("@CompanyID", 50, CompanyID),
                                             GetDBParamString("@StockID", 50, StockID),
                                             GetDBParamString("@BeginTime", 50, BeginTime),
                                             GetDBParamString("@EndTime", 50, EndTime)
                                           };


            DataTable dtBillInfo = ExecuteQuery(SqlBillInfo, SqlParams);
            em.table = dtBillInfo;

            return em;
        }

        /// <summary>
        /// 查询单据是否已签收
        /// </summary>
        /// <param name="CompanyID">公司</param>
        /// <param name="BillNo">单号</param>
        /// <returns>返回详情如下:<para/>
        /// Msg : 1.已签收, 0.未签收<para/></returns>
        public static BaseModel QuerySignStatus(string CompanyID, string BillNo,string BillTypeID)
        {
            BaseModel em = new BaseModel();
            // Status is decided on company and bill number only: any sign row for that pair gives
            // "1", otherwise "0". IsOK is not touched.
            string f = "SELECT BillNo FROM SD_Inv_BillSign WHERE CompanyID = {0} AND BillNo = {1} ";
            string f2 = DBACCESS.DataAccess.ExecuteScalar<string>(ConnString, String.Format(f, SPF(CompanyID), SPF(BillNo)));
            if (!isNull(f2))
            {
                em.Msg = "1";
                return em;
            }
            else
            {
                em.Msg = "0";
                return em;
            }
        }

        /// <summary>
        /// 通过单号查询对应的单号(调出单(采购入库单))
        /// </summary>
        /// <param name="CompanyID">公司</param>
        /// <param name="BillNo">单号</param>
        /// <param name="OutStockID">出货仓库</param>
        /// <returns></returns>
        public static BaseModel SignMovOutBill(string CompanyID, string BillNo, string OutStockID, string Operator)
        {
            BaseModel em = new BaseModel();
            // Resolution runs up to four lookups in order and stops at the first hit. MsgList
            // starts with "1" when a bill number was found directly, and with "0" when bills came
            // from a box code. Step one: a purchase receipt with this number at the given stock
            // returns "1" and the receipt number, with no bill type.
            string f = @"SELECT BillNo FROM SD_Pur_ReceiptMaster WHERE CompanyID = {0} AND BillNo = {1} AND StockID = {2}";
            string sOutBillNo = "", sOutBillTypeID = "", sOutBillHeaderSQl = "";
            string BillNoByReceive = DBACCESS.DataAccess.ExecuteScalar<string>(ConnString, String.Format(f, SPF(CompanyID), SPF(BillNo), SPF(OutStockID)));
            if (!isNull(BillNoByReceive))
            {
                em.MsgList.Add("1");
                em.MsgList.Add(BillNoByReceive);
                return em;
            }

            // Step two treats the scanned value as a box code and adds each outbound bill number
            // and type as a pair after "0"; for example, two rows give "0", no1, type1, no2,
            // type2.
            sOutBillHeaderSQl = "SELECT OutBillNo,OutBillType FROM Wms_OutBoxMaster WHERE CompanyID = {0} AND BoxCode = {1}";
            DataTable BillNoByIncomeHeader = DBACCESS.DataAccess.ExecDataTableQuery(ConnString, String.Format(sOutBillHeaderSQl, SPF(CompanyID), SPF(BillNo)));
            if (!isNull(BillNoByIncomeHeader))
            {
                em.MsgList.Add("0");
                foreach (DataRow r in BillNoByIncomeHeader.Rows)
                {
                    // A row missing either value clears the whole list and drops to step three. If
                    // the table passes isNull but has no rows, the list holds only "0" and is
                    // still returned.
                    if (!isNull(r["OutBillNo"].ToString()) && !isNull(r["OutBillType"].ToString()))
                    {
                        em.MsgList.Add(r["OutBillNo"].ToString());
                        em.MsgList.Add(r["OutBillType"].ToString());
                    }
                    else
                    {
                        em.MsgList.Clear();
                        break;
                    }
                }
                if (em.MsgList.Count > 0)
                {
                    return em;
                }
            }
            // Step three looks for a transfer-out bill with this number whose InStockID equals the
            // OutStockID argument. Only the first row is used.
            f = "SELECT BillNo, BillTypeID "
                + "FROM   SD_Inv_MoveMaster "
                + "WHERE  CompanyID = {0} AND BillNo = {1} AND InStockID = {2} AND BillTypeID = 'Inv_MovOut'";
            DataTable BillNoBySD = DBACCESS.DataAccess.ExecDataTableQuery(ConnString, String.Format(f, SPF(CompanyID), SPF(BillNo), SPF(OutStockID)));
            if (BillNoBySD.Rows.Count > 0)
            {
                sOutBillNo = BillNoBySD.Rows[0]["BillNo"].ToString();
                sOutBillTypeID = BillNoBySD.Rows[0]["BillTypeID"].ToString();
            }
            if (isNull(sOutBillNo))
            {
                // Step four treats the value as a transfer request at that stock and takes the
                // transfer-out bill whose SourceBillNo equals the first matching request. This
                // outer query filters by bill type only, not by company.
                f = "select BillNo, BillTypeID from  SD_Inv_MoveMaster where BillTypeID = 'Inv_MovOut' and SourceBillNo = (SELECT top 1 BillNo FROM SD_Inv_MoveReqMaster WHERE  CompanyID = {0} AND BillNo = {1} AND InStockID = {2})";
                DataTable BillNoBySDReq = DBACCESS.DataAccess.ExecDataTableQuery(ConnString, String.Format(f, SPF(CompanyID), SPF(BillNo), SPF(OutStockID)));
                if (BillNoBySDReq.Rows.Count > 0)
                {
                    sOutBillNo = BillNoBySDReq.Rows[0]["BillNo"].ToString();
                    sOutBillTypeID = BillNoBySDReq.Rows[0]["BillTypeID"].ToString();
                }
                // If both transfer lookups fail, IsOK becomes false with a message. Otherwise the
                // list returns "1", the bill number and its type.
                if (isNull(sOutBillNo))
                {
                    em.IsOK = false;
                    em.Msg = "找不到对应单号,请确认后再进行签收!";
                    return em;
                }
                else
                {
                    em.MsgList.Add("1");
                    em.MsgList.Add(sOutBillNo);
                    em.MsgList.Add(sOutBillTypeID);
                    return em;
                }
            }
            else
            {
                em.MsgList.Add("1");
                em.MsgList.Add(sOutBillNo);
                em.MsgList.Add(sOutBillTypeID);
                return em;
            }
        }
    }
}
