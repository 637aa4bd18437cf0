/*
 * Back-end operations for a point-of-sale checkout against a SQL Server database: looking up goods
 * by barcode, checking VIP cards, reading server time, issuing bill numbers, inserting sale header
 * and payment rows, and posting a whole sale. Most methods open their own connection and
 * transaction, call a stored procedure or run SQL, and report through a TableModel. On failure
 * IsOK is false and Msg holds the exception message; when nothing is found IsOK is true and the
 * table is null. Cashier ties the pieces together: it resolves every barcode through
 * GetBarcodeList first, then loads header and detail rows into session temp tables and calls one
 * posting procedure on the same transaction. Text values spliced into SQL go through SqlText and
 * numeric ones through SqlNumber.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Data;
using DBACCESS;
using Utility;
using FenbeRel.Model;

namespace FenbeRel
{
    public class LgcPosSale : FenbeRel.LgcBase
    {

        /// <summary>
        /// Resolves a scanned barcode to goods data in two procedure calls on one transaction.
        /// spSD_POS_GetBarCodeInfo runs first, then spSD_POSGetMaterialByBarcode, which is fed the
        /// material and size IDs from columns 1 and 2 of the first row of the first call's first
        /// table. A null table with IsOK true means the barcode was not found, and Cashier reads
        /// exactly that case as a missing barcode.
        /// </summary>
        public static TableModel GetBarcodeList(string CompanyID, string BarCode, string IsFormat, string Sequence, string CardList,string ShopID)
        {
            TableModel tmd = new TableModel();

            using (IDbConnection conn = DataAccess.GetConn(ConnString))
            {
                IDbTransaction tran = DataAccess.OpenTrans(conn);

                try
                {
                    IDbDataParameter[] paramsBarcode = 
                { 
                  GetDBParamString("@CompanyID", 10, CompanyID),
                  GetDBParamString("@BarCode", 20, BarCode),
                  GetDBParamString("@IsFormat", 20, IsFormat),
                  GetDBParamString("@Sequence", 20, ""),
                  GetDBParamString("@CardList", 20, "")
                };
                    DataSet dsBarCode = DataAccess.TranRunProc("spSD_POS_GetBarCodeInfo", paramsBarcode, tran);
                    // When the first lookup yields nothing the second call is skipped, because it
                    // needs the IDs taken from the first result's row.
                    if (isNull(dsBarCode))
                    {
                        tran.Rollback();

                        tmd.IsOK = true;
                        tmd.IsAsk = true;
                        tmd.table = null;

                    }
                    else
                    {
                        // SaleDate is empty, IsAllCard is 0 and FormLanguage is CN on every call;
                        // only company, shop, barcode and the two IDs vary.
                        IDbDataParameter[] paramSql = { DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 0, CompanyID),
                                                      DataAccess.CreateInParam<string>("@ShopID", DbType.String, 0, ShopID),
                                                      DataAccess.CreateInParam<string>("@SaleDate", DbType.String, 0, ""),
                                                      DataAccess.CreateInParam<int>("@IsAllCard", DbType.String, 0, 0),
                                                      DataAccess.CreateInParam<string>("@FormLanguage", DbType.String, 0, "CN"),
                                                      DataAccess.CreateInParam<string>("@MaterialID", DbType.String, 0, dsBarCode.Tables[0].Rows[0][1].ToString()),
                                                      DataAccess.CreateInParam<string>("@SizeID", DbType.String, 0, dsBarCode.Tables[0].Rows[0][2].ToString()),
                                                      DataAccess.CreateInParam<string>("@Barcode", DbType.String, 0, BarCode),
                                                      };

                        DataSet ds = DataAccess.TranRunProc("spSD_POSGetMaterialByBarcode", paramSql, tran);

                        if (isNull(ds))
                        {
                            tran.Rollback();

                            tmd.IsOK = true;
                            tmd.IsAsk = true;
                            tmd.table = null;

                        }
                        else
                        {
                            tmd.IsOK = true;
                            tmd.IsAsk = true;
                            // Only the first table of the second result is returned; Cashier reads
                            // its columns 5, 6, 7 and 1 as material ID, code, short name and size
                            // ID.
                            tmd.table = ds.Tables[0];
                        }


                    }
                }
                catch (Exception ex)
                {
                    // Any exception from either procedure call or from reading the first row ends
                    // here with IsOK false and the exception text in Msg.
                    tran.Rollback();

                    tmd.IsOK = false;
                    tmd.Msg = ex.Message;
                }
                finally
                {
                    DataAccess.Close(conn);
                }
            }

            return tmd;

        }


        /// <summary>
        /// Appends one payment line for a bill to MP_POS_SaleReceiptDetail: company, bill number,
        /// payment method, amount and remark, in that positional order. The INSERT names no
        /// columns, so the values must match the table's column order.
        /// </summary>
        public static TableModel UpdateTable_MP_POS_SaleReceiptDetail(string CompanyID, string BillNo, string PayMethod, string Amount,string Remark)
        {
  
            TableModel tmd = new TableModel();

            using (IDbConnection conn = DataAccess.GetConn(ConnString))
            {
                IDbTransaction tran = DataAccess.OpenTrans(conn);
                int reMsg = 0;
                try
                {
                    // Text fields are quote-escaped by SqlText; Amount is left unquoted because
                    // SqlNumber yields either an invariant-culture number or the keyword NULL, so
                    // a non-numeric amount is stored as NULL instead of failing the statement.
                    string sqlCmd = "insert into MP_POS_SaleReceiptDetail values('" + SqlText(CompanyID) + "', '" + SqlText(BillNo) + "','" + SqlText(PayMethod) + "'," + SqlNumber(Amount) + ",'" + SqlText(Remark) + "')";
                    ExecuteNonQuery(sqlCmd);

                    tmd.IsOK = true;
                    tmd.IsAsk = true;

                }

                catch (Exception ex)
                {
                    tran.Rollback();
                    tmd.IsOK = false;
                    tmd.Msg = ex.Message;

                }
                finally
                {
                    DataAccess.Close(conn);
                }
            }

            return tmd;

        }


        /// <summary>
        /// Inserts one sale header row into MP_POS_SaleMaster. The three time positions (bill time,
        /// check date and modify time) are filled with the database server's current time, so the
        /// header carries server time rather than the BillTime, CheckDate and ModifyDTM arguments.
        /// </summary>
        public static TableModel UpdateTable_MP_POS_SaleMaster(string CompanyID, string BillNo, string ShopID, string StockID, string BillTime, string VipID, string CashierID, string PersonnelID, string PayAmount, string CashAmount, string VIPIntegral, string SmallTicketNo, string BillStatus, string Checker, string CheckDate, string ModifyDTM, string OnDutyNo, string Remark)
        {
            TableModel tmd = new TableModel();

            using (IDbConnection conn = DataAccess.GetConn(ConnString))
            {
                IDbTransaction tran = DataAccess.OpenTrans(conn);

                try
                {
                    // Style 20 gives yyyy-mm-dd hh:mi:ss, a form SQL Server converts back to a
                    // datetime when it is spliced in as a quoted literal.
                    string sqlTime = "Select CONVERT(varchar(100), GETDATE(), 20) as date1 ";
                    DataTable dt = DataAccess.ExecDataTableQuery(ConnString, string.Format(sqlTime));
                    string nowTime = dt.Rows[0][0].ToString();

                    // With no column list, the value order here, with VipID after PersonnelID,
                    // must follow the table's column order rather than this method's parameter
                    // order. BillStatus is numeric and therefore unquoted.
                    string sqlCmd = "insert into MP_POS_SaleMaster values('" + SqlText(CompanyID) + "', '" + SqlText(BillNo) + "','" + SqlText(ShopID) + "','" + SqlText(StockID) + "','" + nowTime + "','" + SqlText(CashierID) + "','" + SqlText(PersonnelID) + "','" + SqlText(VipID) + "'," + SqlNumber(PayAmount) + "," + SqlNumber(CashAmount) + "," + SqlNumber(VIPIntegral) + ",'" + SqlText(SmallTicketNo) + "'," + SqlNumber(BillStatus) + ",'" + SqlText(Checker) + "','" + nowTime + "','" + nowTime + "','" + SqlText(OnDutyNo) + "','" + SqlText(Remark) + "')";
                    ExecuteNonQuery(sqlCmd);

                   
                    tmd.IsOK = true;
                    tmd.IsAsk = true;

                }

                catch (Exception ex)
                {
                    tran.Rollback();
                    tmd.IsOK = false;
                    tmd.Msg = ex.Message;
                }
                finally
                {
                    DataAccess.Close(conn);
                }
            }

            return tmd;
        }


        public static TableModel GetBillNo(string CompanyID, string userID)
        {
            TableModel tmd = new TableModel();
            TableModel dtBillNo = new TableModel();
            using (IDbConnection conn = DataAccess.GetConn(ConnString))
            {
                IDbTransaction tran = DataAccess.OpenTrans(conn);
                try
                {
                    string sqlTime = "Select CONVERT(varchar(100), GETDATE(), 12) as date1 ";
                    DataTable dt = DataAccess.ExecDataTableQuery(ConnString, string.Format(sqlTime));
                    string user = " select UserCode from Sys_user where UserID = '" + SqlText(userID) + "'";
                    DataTable dtUser = DataAccess.ExecDataTableQuery(ConnString, string.Format(user));
                    string nowTime = dt.Rows[0][0].ToString();
                    string userCode = dtUser.Rows[0][0].ToString();
                    //BillNo
                    string[] outParaNames = { "@NewBillNo" };



                    IDbDataParameter[] paramsBillNo = {   DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 0, CompanyID),
                                                          DataAccess.CreateInParam<string>("@TableName",DbType.String, 0, "MP_POS_SaleMaster"),
                                                          DataAccess.CreateInParam<string>("@BillNoFeildName", DbType.String, 0, "BillNo"),
                                                          DataAccess.CreateInParam<string>("@BillNoPre", DbType.String, 0, "MP"+nowTime+userCode),
                                                          DataAccess.CreateInParam<int>("@IsInCompany", DbType.Int32, 0, 1),
                                                          DataAccess.CreateInParam<string>("@IsRandomSeq", DbType.String, 0, "0"),
                                                          DataAccess.CreateInOutParam<string>("@NewBillNo", DbType.String, 64, "")

                                                      };
                    string[] resultNOToPost;
                    DataAccess.TranRunProc("spSys_GetMaxBillNoNoLimit", paramsBillNo, tran, outParaNames, 0, out resultNOToPost);
                    tmd.IsOK = true;
                    tmd.IsAsk = true;
                    tmd.Msg = resultNOToPost[0];


                }

                catch (Exception ex)
                {
                    tran.Rollback();

                    tmd.IsOK = false;
                    tmd.Msg = ex.Message;


                }
                finally
                {
                    DataAccess.Close(conn);
                }
            }

            return tmd;
        }
        //获取本地时间
        public static TableModel GetTime(string CompanyID,string format)
        {
            // Returns the database server's current time as a one-row table with column date1,
            // formatted by a SQL Server CONVERT style number: 23 gives yyyy-mm-dd and 20 gives
            // yyyy-mm-dd hh:mi:ss. CompanyID plays no part.
            TableModel tmd = new TableModel();

            using (IDbConnection conn = DataAccess.GetConn(ConnString))
            {
                IDbTransaction tran = DataAccess.OpenTrans(conn);

                try
                {
                    int style;
                    // format must parse as an integer. Anything else, such as yyyy, raises
                    // FormatException, which the catch turns into IsOK false with that message.
                    // Only the parsed integer reaches the SQL text, and a style number SQL Server
                    // rejects also ends in the catch.
                    if (!int.TryParse(format, out style))
                    {
                        throw new FormatException("Invalid date format: " + format);
                    }

                    string sqlTime = "Select CONVERT(varchar(100), GETDATE(), " + style + ") as date1 ";
                    DataTable dt = DataAccess.ExecDataTableQuery(ConnString, string.Format(sqlTime));
                    string nowTime = dt.Rows[0][0].ToString();

                    tmd.IsOK = true;
                    tmd.IsAsk = true;
                    tmd.table = dt;

                }
                catch (Exception ex)
                {
                    tran.Rollback();

                    tmd.IsOK = false;
                    tmd.Msg = ex.Message;
                }
                finally
                {
                    DataAccess.Close(conn);
                }
            }

            return tmd;
        }

        /// <summary>
        /// Checks a card code through spSD_Pos_CheckVIP for one shop, dated with the server's
        /// current day in yyyy-mm-dd (style 23). Returns the first result table, or a null table
        /// with IsOK true when isNull(ds) holds.
        /// </summary>
        public static TableModel GetVIPInfo(string CompanyID, string ShopID, string CheckCardCode)
        {
            TableModel tmd = new TableModel();
            TableModel tmdVIPNO = new TableModel();
            using (IDbConnection conn = DataAccess.GetConn(ConnString))
            {
                IDbTransaction tran = DataAccess.OpenTrans(conn);

                try
                {
                    string sqlTime = "Select CONVERT(varchar(100), GETDATE(), 23) as date1 ";
                    DataTable dt = DataAccess.ExecDataTableQuery(ConnString, string.Format(sqlTime));
                    string BillDate = dt.Rows[0][0].ToString();

                    IDbDataParameter[] paramsGetVIPInfo = 
                    { 
                      GetDBParamString("@CompanyID", 10, CompanyID),
                      GetDBParamString("@ShopID", 20, ShopID),
                      GetDBParamString("@BillDate", 20, BillDate),
                      GetDBParamString("@CheckCardCode", 20, CheckCardCode),
                      GetDBParamString("@IsCheckVip", 20, "1"),
                      GetDBParamString("@isHadGetCardCode", 20, "0"),
                      GetDBParamString("@FormLang", 20, "CN"),
                      GetDBParamString("@CrmGuid", 20, "N")
                    };
                    DataSet ds = DataAccess.TranRunProc("spSD_Pos_CheckVIP", paramsGetVIPInfo, tran);

                    if (isNull(ds))
                    {
                        tran.Rollback();
                        tmd.IsOK = true;
                        tmd.IsAsk = true;
                        tmd.table = null;
                    }
                    else
                    {
                        tmd.IsOK = true;
                        tmd.IsAsk = true;
                        tmd.table = ds.Tables[0];
                    }
                }
                catch (Exception ex)
                {
                    tran.Rollback();

                    tmd.IsOK = false;
                    tmd.Msg = ex.Message;
                }
                finally
                {
                    DataAccess.Close(conn);
                }
            }

            return tmd;



        }

        public static TableModel GetVIPInfoTest(string CompanyID, string ShopID, string CheckCardCode)
        {
            TableModel tmd = new TableModel();
            TableModel tmdVIPNO = new TableModel();
            using (IDbConnection conn = DataAccess.GetConn(ConnString))
            {
                IDbTransaction tran = DataAccess.OpenTrans(conn);

                try
                {
                    string sqlTime = "Select CONVERT(varchar(100), GETDATE(), 23) as date1 ";
                    DataTable dt = DataAccess.ExecDataTableQuery(ConnString, string.Format(sqlTime));
                    string BillDate = dt.Rows[0][0].ToString();

                    IDbDataParameter[] paramsGetVIPInfo = 
                    { 
                      GetDBParamString("@CompanyID", 10, CompanyID),
                      GetDBParamString("@ShopID", 20, ShopID),
                      GetDBParamString("@BillDate", 20, BillDate),
                      GetDBParamString("@CheckCardCode", 20, CheckCardCode),
                      GetDBParamString("@IsCheckVip", 20, "1"),
                      GetDBParamString("@isHadGetCardCode", 20, "1"),
                      GetDBParamString("@FormLang", 20, "CN"),
                      GetDBParamString("@CrmGuid", 20, "N")

                    };
                    DataSet ds = DataAccess.TranRunProc("spSD_Pos_CheckVIP", paramsGetVIPInfo, tran);

                    if (isNull(ds))
                    {
                        tran.Rollback();
                        tmd.IsOK = true;
                        tmd.IsAsk = true;
                        tmd.table = null;
                    }
                    else
                    {
                        tmd.IsOK = true;
                        tmd.IsAsk = true;
                        tmd.table = ds.Tables[0];
                    }
                }
                catch (Exception ex)
                {
                    tran.Rollback();

                    tmd.IsOK = false;
                    tmd.Msg = ex.Message;
                }
                finally
                {
                    DataAccess.Close(conn);
                }
            }

            return tmd;
        }

        /// <summary>
        /// 收银
        /// </summary>
        public static BaseModel Cashier(String[] master, List<String[]> table)
        {
            // Posts a complete sale. master must hold at least 14 entries, read by index 0 to 13:
            // company, bill number, shop, cashier, staff, price, ticket, duty shift, remark, pay
            // method, VIP number, user ID, VIP code and receipt sub-type. Each row of table holds
            // quantity, discount, barcode, price and settled price at indexes 0 to 4. On success
            // IsOK is true and MsgList holds seven values from the posting procedure's first
            // result row.
            string errMsg = string.Empty;
            string errLineNum = string.Empty;
            BaseModel bm = new BaseModel();
            bm.IsOK = false;
            // Placeholder failure message; each return path below overwrites it.
            bm.Msg = "未知错误001";

            //获得master头部数据
            string companyID = master[0];
            string BillNo = master[1];
            string ShopID = master[2];
            string CashierID = master[3];
            string PersonnelID = master[4];
            string Price = master[5];
            string SmallTicketNo = master[6];
            string OnDutyNo = master[7];
            string Remark = master[8];
            string PayMethod = master[9];
            string VIPNO = master[10];
            string rtlUserCode = master[11];
            string vipCode = master[12];
            string rtlSubTypeCode = master[13];

            //先更新主表，服务器一开始可能就忙不过来
            string mSql = @" CREATE TABLE #POS_temp(CompanyID varchar(20), BillNo nvarchar(40), ShopID varchar(20),CashierID nvarchar(20),PersonnelID nvarchar(20),Price numeric(24,6),SmallTicketNo nvarchar(40),OnDutyNo nvarchar(60),Remark nvarchar(250),PayMethod varchar(10),VIPNO varchar(20),VIPCode varchar(20),ReceiptTypeID VARCHAR(20),UserID VARCHAR(20)); ";
            // Values follow the column order of #POS_temp, so the last two columns, ReceiptTypeID
            // and UserID, receive master[13] and master[11]. Price becomes NULL if it is not a
            // number.
            string cSql = " INSERT INTO #POS_temp VALUES ( '" + SqlText(companyID) + "', '" + SqlText(BillNo) + "', '" + SqlText(ShopID) + "','" + SqlText(CashierID) + "','" + SqlText(PersonnelID) + "'," + SqlNumber(Price) + ",'" + SqlText(SmallTicketNo) + "','" + SqlText(OnDutyNo) + "','" + SqlText(Remark) + "','" + SqlText(PayMethod) + "','" + SqlText(VIPNO) + "','" + SqlText(vipCode) + "','" + SqlText(rtlSubTypeCode) + "','" + SqlText(rtlUserCode) + "'); ";

            //更新detail表
            //PickQty	Discount	BarCode	Price	balaPrice	MaterialID	MaterialCode	MaterialShortName	SizeID
            string dSql = " CREATE TABLE #POS_detail_temp(PickQty int, Discount numeric(24,6), BarCode nvarchar(20),Price numeric(24,6),balaPrice numeric(24,6),MaterialID varchar(20),MaterialCode nvarchar(40),MaterialShortName nvarchar(40),SizeID nvarchar(20)); ";
            // One INSERT per detail line is appended to sbd, so all lines run as a single batch.
            // Placeholders 2 and 5 to 8 sit inside quotes; the numeric ones do not.
            string temp = " INSERT INTO #POS_detail_temp VALUES ( {0}, {1}, '{2}',{3},{4},'{5}','{6}','{7}','{8}'); ";
            StringBuilder sbd = new StringBuilder();
            int count = 0;
            string timeFormat = Util.timeFormat4Unique();
            TableModel bg = new TableModel();

            // Every barcode is resolved before the sale's own connection is opened, so an unknown
            // barcode stops the sale before anything is written. Each GetBarcodeList call opens
            // and closes its own connection.
            for (int i = 0; i < table.Count; i++)
            {
                count++;
                string[] s = table[i];
                //PickQty	Discount	BarCode	Price	balaPrice
                string PickQty = s[0];
                string Discount = s[1];
                string BarCode = s[2];
                string Price1 = s[3];
                string balaPrice = s[4];

                bg = GetBarcodeList(companyID, BarCode, "1", "1", "1",ShopID );//获取商品信息
                if (bg.table != null && bg.table.Rows.Count > 0)
                {
                    string MaterialID = bg.table.Rows[0][5].ToString();
                    string MaterialCode = bg.table.Rows[0][6].ToString();
                    string MaterialShortName = bg.table.Rows[0][7].ToString();
                    string SizeID = bg.table.Rows[0][1].ToString();

                    sbd.AppendFormat(temp, SqlNumber(PickQty), SqlNumber(Discount), SF(BarCode), SqlNumber(Price1), SqlNumber(balaPrice), SF(MaterialID), SF(MaterialCode), SF(MaterialShortName), SF(SizeID));
                }
                else
                {
                    bm.IsOK = false;
                    // bg.IsOK true with no table means the barcode was not found; false means the
                    // lookup threw, and its exception text is passed on instead.
                    bm.Msg = bg.IsOK ? "条码[" + BarCode + "]不存在!" : bg.Msg;
                    return bm;
                }
            }

            // The connection and transaction are opened outside any using block; the finally below
            // is what closes the connection on every path.
            IDbConnection conn = DataAccess.GetConn(ConnString);
            IDbTransaction tran = DataAccess.OpenTrans(conn);

            int msn = 0;
            int dsn = 0;

            try
            {

                TableModel tmd = new TableModel();
                // Temp tables prefixed with # exist only in this database session. They are
                // created and filled on this transaction's connection so the procedure called
                // below on the same connection can see them. Each CREATE must run before its
                // INSERT. msn and dsn total the affected row counts.
                msn = DataAccess.TranExecuteNonQuery(tran, mSql);
                dsn = DataAccess.TranExecuteNonQuery(tran, dSql);
                msn += DataAccess.TranExecuteNonQuery(tran, cSql.ToString());
                dsn += DataAccess.TranExecuteNonQuery(tran, sbd.ToString());
                string[] outParaNames = { "@NewBillNo" };
                string sqlTime = "Select CONVERT(varchar(100), GETDATE(),12) as date1 ";
                // The date and user-code lookups go through ConnString on a separate connection,
                // outside the transaction. As in GetBillNo, they build the prefix MP + yymmdd +
                // UserCode, here for the user in master[11].
                DataTable dt = DataAccess.ExecDataTableQuery(ConnString, string.Format(sqlTime));
                string nowTime = dt.Rows[0][0].ToString();
                string user = " select UserCode from Sys_user where UserID = '" + SqlText(rtlUserCode) + "'";
                DataTable dtUser = DataAccess.ExecDataTableQuery(ConnString, string.Format(user));
                string userCode = dtUser.Rows[0][0].ToString();
                IDbDataParameter[] parmMsg = 
                                                    { 
                                                      DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 0, companyID),
                                                      DataAccess.CreateInParam<string>("@BillNopre", DbType.String, 0, "MP"+nowTime+userCode),
                                                      DataAccess.CreateInParam<string>("@BillNo", DbType.String, 0, BillNo),
                                                      DataAccess.CreateInOutParam<string>("@NewBillNo", DbType.String, 64, "")
                                                    };
                string[] resultNOToPost;
                // The first result row must have at least seven columns. A missing table, row or
                // column throws, and the catch then rolls back the temp-table inserts and the
                // posting together.
                DataSet aa = DataAccess.TranRunProc("spQUAVABEX_InsertPOSData", parmMsg, tran, outParaNames, 0, out resultNOToPost);
                bm.IsOK = true;
                bm.IsAsk = true;
                bm.Msg = "";
                bm.MsgList.Add(aa.Tables[0].Rows[0][0].ToString());
                bm.MsgList.Add(aa.Tables[0].Rows[0][1].ToString());
                bm.MsgList.Add(aa.Tables[0].Rows[0][2].ToString());
                bm.MsgList.Add(aa.Tables[0].Rows[0][3].ToString());
                bm.MsgList.Add(aa.Tables[0].Rows[0][4].ToString());
                bm.MsgList.Add(aa.Tables[0].Rows[0][5].ToString());
                bm.MsgList.Add(aa.Tables[0].Rows[0][6].ToString());

                // Commit comes only after all seven values are read, so any failure above leaves
                // nothing committed.
                tran.Commit();

            }
            catch (Exception ex)
            {
                tran.Rollback();
                bm.IsOK = false;
                bm.Msg = ex.Message;
            }
            finally
            {
                DataAccess.Close(conn);
            }

            return bm;
        }

        //生产订单号ID
        static String GetBillNo(int type)
        {
            // Builds a bill ID from HK, then a segment chosen by status (WX for Draft, WXRe for
            // Align, AP for Rollback, APRe for Reject, nothing otherwise), then a fixed 14-digit
            // string, then eight random digits. For Align the result is HK, WXRe, the 14 digits
            // and eight digits such as 40718265.
            String kido = "HK";

            switch (type)
            {
                //新建销售单
                case (int)MUAIL.BillStatus.Draft:
                    kido += "WX" + "20171214182930" + RandCode(8);
                    break;
                //新建退货单
                case (int)MUAIL.BillStatus.Align:
                    kido += "WXRe" + "20171214182930" + RandCode(8);
                    break;
                //销售单支付失败
                case (int)MUAIL.BillStatus.Rollback:
                    kido += "AP" + "20171214182930" + RandCode(8);
                    break;
                //退货单支付失败
                case (int)MUAIL.BillStatus.Reject:
                    kido += "APRe" + "20171214182930" + RandCode(8);
                    break;
                default:
                    kido += "" + "20171214182930" + RandCode(8);
                    break;
            }

            return kido;
        }


        /// <summary>  
        /// 产生随机数  
        /// </summary>  
        private static String RandCode(int N)
        {
            // Returns N characters, each an independent uniform pick from the ten decimal digits;
            // N of 0 gives an empty string. Seeding Random from a new Guid's hash gives separate
            // seeds to calls made in quick succession, which a clock-based seed may not.
            char[] Include ={
            '0', '1', '2', '3', '4', '5', '6', '7', '8', '9'
            };
            StringBuilder res = new StringBuilder();
            Random rd = new Random(Guid.NewGuid().GetHashCode());
            for (int i = 0; i < N; i++)
            {
                res.Append(Include[rd.Next(0, Include.Length)].ToString());
            }
            
            return res.ToString();
        }


        /// <summary>  
        /// 优惠封装
        /// </summary>  
        public static TableModel promotion(string[] master, List<string[]> table)
        {

            // Totals PayPrice over all lines and applies a 10.00 reduction when lines with
            // SnapWebID 00140 together reach 100. For example, 00140 lines at 60 and 50 plus
            // another line at 30 give paymoney 110 and premoney 140, reduced to 130; 00140 lines
            // totalling 99.99 get no reduction. decimal.Parse uses the current culture and runs
            // outside the try, so a malformed PayPrice throws to the caller.
            TableModel bm = new TableModel();

            bm.IsOK = false;
            bm.Msg = "未知错误001";

            //获得master头部数据
            string companyID = master[0];
            string BillNo = master[1];
            string ShopID = master[2];

            int count = 0;
            string timeFormat = Util.timeFormat4Unique();
            TableModel bg = new TableModel();

            decimal premoney = 0.00m;//总支付金额

            decimal paymoney = 0.00m;//满99部分消费的金额
            for (int i = 0; i < table.Count; i++)
            {
                count++;
                string[] s = table[i];
                string MaterialID = s[0];
                string SizeID = s[1];
                string SnapWebID = s[2];
                string Qty = s[3];
                string PayPrice = s[4];
                string DisCountYN = s[5];
                string DisCountType = s[6];

                if (SnapWebID.Equals("00140"))
                {
                    DisCountYN = "1";
                    DisCountType = "满99.00减10.00";
                    paymoney = paymoney + decimal.Parse(PayPrice);
                }

                premoney = premoney + decimal.Parse(PayPrice);
            }
            //满100元
            if (paymoney >= 100)
            {
                premoney = premoney - 10;        //进行减10元操作     
            }


            for (int i = 0; i < table.Count; i++)
            {
                count++;
                string[] s = table[i];
                string MaterialID = s[0];
                string SizeID = s[1];
                string SnapWebID = s[2];
                string Qty = s[3];
                string PayPrice = s[4];

            }


            try
            {
                bm.IsOK = true;
                bm.IsAsk = true;
                bm.Msg = "";

            }
            catch (Exception ex)
            {
                bm.IsOK = false;
                bm.Msg = ex.Message;
            }

            return bm;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal: O'Neil
        /// becomes O''Neil. A null value is returned as null, which string concatenation turns into
        /// an empty literal.
        /// </summary>
        internal static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Parses with the invariant culture and NumberStyles.Number, which allows a sign, a
        /// decimal point and thousands separators, then reprints the decimal invariantly, so
        /// 1,234.50 becomes 1234.50. Unparsable, empty or null input yields the bare keyword NULL,
        /// which is why callers splice the result without quotes.
        /// </summary>
        private static string SqlNumber(string value)
        {
            decimal number;
            return decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out number) ? number.ToString(CultureInfo.InvariantCulture) : "NULL";
        }



    }
}
