/*
 * Reads and creates sales orders through SQL Server, building each result into a TableModel.
 * GetSalOrderBill runs one filtered header query and returns its DataTable. GetSqlOrderBillDetail
 * runs two queries for one bill and packs the material and size rows into a DataSet.
 * CreateSalOrderBill stages a header row and detail rows in session temp tables inside one
 * transaction. It then calls a stored procedure on that same transaction and commits or rolls back
 * based on what the procedure returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using DBACCESS;
using FenbeRel.Model;

namespace FenbeRel
{
    class LgcSalOrder : LgcBase
    {

        /// <summary>
        /// 销售订单查询
        /// </summary>
        /// <param name="BillDateBegin"></param>
        /// <param name="BillDateEnd"></param>
        /// <param name="BillNo"></param>
        /// <param name="BillStatus"></param>
        /// <param name="VendCustID"></param>
        /// <param name="StockID"></param>
        /// <returns></returns>
        public static TableModel GetSalOrderBill(string CompanyID, string BillDateBegin, 
            string BillDateEnd, string BillNo, string BillStatus,string VendCustID,string StockID)
        {
            TableModel tableModel = new TableModel();

            // Every null filter becomes an empty string so the SQL isnull(...) = '' checks treat
            // it as "no filter". Other string values pass through unchanged.
            CompanyID = CompanyID == null ? "" : CompanyID;
            BillDateEnd = BillDateEnd == null ? "" : BillDateEnd;
            BillDateBegin = BillDateBegin == null ? "" : BillDateBegin;
            BillNo = BillNo == null ? "" : BillNo;
            BillStatus = BillStatus == null ? "" : BillStatus;
            VendCustID = VendCustID == null ? "" : VendCustID;
            StockID = StockID == null ? "" : StockID;

            // DISTINCT drops duplicate rows that the joins can produce. The INNER JOIN on
            // Bas_Stock drops any order whose stock has no matching row for the same company, or
            // whose stock has IsStorer equal to '1'. The fixed BillStatus and BillTypeID
            // conditions apply to every call.
            string sql = @"
SELECT DISTINCT a.BillNo, a.VendCustID, a.StockID, a.BillStatus,
                c.VendCustName AS VendCustName, c.VendCustCode AS VendCustCode, d.StockName AS StockName, k.StateName,
                e.UserName AS OperatorName, a.BillDate, f.UserName AS CheckerName, a.CheckDate,
                a.Qty, j.PersonnelName AS PersonnelName, bus.StateName AS BusinessStatusName
FROM   SD_Sal_OrderMaster a
       LEFT JOIN Bas_InterCompany AS c ON a.VendCustID = c.VendCustID
       INNER JOIN Bas_Stock AS d
         ON a.CompanyID = d.CompanyID
         AND a.StockID = d.StockID
         AND d.IsStorer <> '1' --仓库不能启用储位管理
       LEFT JOIN (SELECT StateId, StateType, CNStateName AS StateName
                  FROM   Sys_State
                  WHERE  StateFixFlag = 'BillState') AS k
         ON a.BillStatus = k.StateType
       LEFT JOIN Sys_User AS e ON a.Operator = e.UserID
       LEFT JOIN Sys_User AS f ON a.Checker = f.UserID
       LEFT JOIN vwBas_Personnel AS j ON a.PersonnelID = j.PersonnelID
       LEFT JOIN (SELECT StateId, StateType, CNStateName AS StateName
                  FROM   Sys_State
                  WHERE  StateFixFlag = 'BusinessStatus') AS bus
         ON a.BusinessStatus = bus.StateType
WHERE  a.CompanyID = @CompanyID
AND    a.BillDate >= @BillDateBegin
AND    a.BillDate <= @BillDateEnd
AND    a.BillStatus = '4'
AND    a.BillTypeID = 'Sal_Spec'
AND    (isnull(@BillNo, '') = ''
OR      a.BillNo LIKE @BillNo
OR      a.ManualBillNo LIKE @BillNo)
AND    (isnull(@VendCustID, '') = ''
OR      a.VendCustID = @VendCustID)
AND    (isnull(@BillStatus, '') = ''
OR      a.BillStatus = @BillStatus)
AND    (isnull(@StockID, '') = ''
OR      a.StockID = @StockID)
";

            // BillNo is wrapped in % on both sides, so the parameter is never empty and the isnull
            // branch never matches for it. An empty BillNo gives '%%', which matches any non-null
            // BillNo. "123" gives '%123%', which matches a BillNo or ManualBillNo containing 123.
            IDbDataParameter[] pa = new IDbDataParameter[]{

                  GetDBParamString("@CompanyID",0,CompanyID ),
                  GetDBParamString("@BillDateBegin",0,BillDateBegin),
                  GetDBParamString("@BillDateEnd",0,BillDateEnd),
                  GetDBParamString("@BillNo",0,"%"+BillNo+"%"),
                  GetDBParamString("@BillStatus",0,BillStatus ),
                  GetDBParamString("@VendCustID",0,VendCustID ),
                  GetDBParamString("@StockID",0,StockID )
             };

            // The DataTable is returned as is. This method sets no IsOK or Msg.
            System.Data.DataTable dt = ExecuteQuery(sql, pa);

            tableModel.table = dt;

            return tableModel;
        }

        /// <summary>
        /// 获取销售订单明细
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="BillNo"></param>
        /// <returns></returns>
        public static TableModel GetSqlOrderBillDetail(string CompanyID, string BillNo)
        {
            TableModel re = new TableModel();

            // A null CompanyID or BillNo returns at once with IsOK false and a message, and no
            // query runs.
            if (CompanyID == null)
            {
                CompanyID = "";
                re.IsOK = false;
                re.Msg = "param CompanyID is null";
                return re;
            }

            if (BillNo == null)
            {
                BillNo = "";
                re.IsOK = false;
                re.Msg = "param BillNo is null";
                return re;
            }

            string sqlMat = @"select MaterialID,MaterialCode,MaterialShortName,Qty,Sequence ,ExchangeRate,
                            RetailPrice,BalaPrice,RetailAmount
                            from SD_Sal_OrderDetail
                            where 1=1
                            AND   CompanyID = @CompanyID
                            AND   BillNo = @BillNo";

            IDbDataParameter[] paramMat = new IDbDataParameter[]{
                    GetDBParamString("@CompanyID",0,CompanyID ),
                    GetDBParamString("@BillNo",0,BillNo),
            };

            DataTable dtMaterial = ExecuteQuery(sqlMat, paramMat);

            // When isNull reports the material table, the size query is skipped and only IsOK and
            // Msg are set, so ds stays unset.
            if (isNull(dtMaterial))
            {
                re.IsOK = false;
                re.Msg = "没有查询到单据明细!";
                return re;
            }

            // The name "dtMat" lets callers find the material table by name. The size table is
            // given no name here.
            dtMaterial.TableName = "dtMat";

            // The inner DISTINCT collapses repeated size rows before SD_Mat_Size is joined. The
            // outer filter then keeps only this company's bill. Both result tables carry a
            // Sequence column.
            string sqlSize = @"select a.Sequence,a.Qty,d.SizeName from (select distinct CompanyID,BillNo,Sequence,SizeID,Qty from SD_Sal_OrderSize) a
                                    left join SD_Mat_Size AS d ON a.SizeID = d.SizeID
                                    where 
                                    1=1 and
                                    CompanyID = @CompanyID
                                    AND BillNo = @BillNo";

            IDbDataParameter[] paramSize = new IDbDataParameter[]{
                    GetDBParamString("@CompanyID",0,CompanyID ),
                    GetDBParamString("@BillNo",0,BillNo),
            };

            DataTable dtSize = ExecuteQuery(sqlSize, paramSize);

            // Copies are added because a DataTable already owned by another DataSet cannot be
            // added to a second one. Material rows go in first and size rows second, so table
            // index 0 is materials and index 1 is sizes.
            re.ds = new System.Data.DataSet();

            re.ds.Tables.Add(dtMaterial.Copy());

            re.ds.Tables.Add(dtSize.Copy());

            return re;
        }


        /// <summary>
        /// 产生销售订单
        /// </summary>
        /// <param name="CompanyID">公司</param>
        /// <param name="BillTypeID">单据类型</param>
        /// <param name="OperatorID">操作人</param>
        /// <param name="table">产生订单明细数据</param>
        /// <returns></returns>
        public static TableModel  CreateSalOrderBill(string CompanyID, string BillTypeID, string OperatorID, List<string[]> table)
        {
            TableModel model = new TableModel();

            // These session temp tables carry the submitted data to spQUAVABEX_CreateSalORderBill. They
            // must exist on the same connection and transaction before the procedure runs.
            string sqlTem1 = @"  CREATE TABLE #Wms_MaterialBoxDetail( MaterialID VARCHAR(50), SizeID VARCHAR(50), ShipQty INT);";

            // Each detail row from the list is formatted into this template. The quantity is
            // inserted as a quoted literal into the INT column.
            string sql2 = @"  INSERT INTO #Wms_MaterialBoxDetail (MaterialID,SizeID,ShipQty) VALUES ( '{0}', '{1}', '{2}' );";

            string sql3 = @"  CREATE TABLE #Wms_SalOrder_Master(ManualBillNo varchar(99),StockID varchar(20),VendCustID varchar(20),AmtCalcModeID varchar(20),
                                            PersonnelID varchar(20),AccountID varchar(20),YearNo varchar(10),SeasonID varchar(20))";

            string sql4 = @"  INSERT INTO #Wms_SalOrder_Master(ManualBillNo,StockID,VendCustID,AmtCalcModeID,PersonnelID,AccountID,
                                         YearNo,SeasonID) VALUES('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}');";
            StringBuilder empbody = new StringBuilder();
            // table[0] is the header row, read by position: bill number, stock, customer, amount
            // mode, personnel, account, year, season. An empty list throws here, before any
            // connection is opened and outside the try blocks. The caller then gets the exception
            // instead of a TableModel.
            string[] master = table[0];

            string SourceBillNo = master[0];
            string StockID = master[1];
            string VendCustID = master[2];
            string AmtCalcModeID = master[3];
            string PersonnelID = master[4];
            string AccountID = master[5];
            string YearNo = master[6];
            string SeasonID = master[7];
            empbody.AppendFormat(sql4, SF(SourceBillNo), SF(StockID), SF(VendCustID), SF(AmtCalcModeID), SF(PersonnelID), SF(AccountID), SF(YearNo), SF(SeasonID)
                );

            // Rows from index 1 onward are details: material, size, quantity. For [[header], [M1,
            // S1, "3"]], one header insert and one detail insert go into the same batch. A list
            // with only a header row adds no detail inserts.
            for (int i = 1; i < table.Count; i++)
            {
                string[] detail = table[i];

                string MaterialID = detail[0];
                string SizeID = detail[1];
                string ShipQty = detail[2];

                empbody.AppendFormat(sql2, SF(MaterialID), SF(SizeID), SF(ShipQty));
            }
            System.Data.IDbConnection conn = DataAccess.GetConn(ConnString);

            try
            {
                System.Data.IDbTransaction cb = DataAccess.OpenTrans(conn);

                int result = 0;
                try
                {
                    // Both temp tables must be created before the insert batch runs. The batch
                    // starts with the header insert, followed by every detail insert.
                    result = DataAccess.TranExecuteNonQuery(cb, sql3);

                    result += DataAccess.TranExecuteNonQuery(cb, sqlTem1);

                    result += DataAccess.TranExecuteNonQuery(cb, empbody.ToString());

                    // These three values reach the procedure as parameters, not through the
                    // formatted text. Each is declared with size 50.
                    IDbDataParameter[] prams = new IDbDataParameter[]{
                        GetDBParamString("@CompanyID",50,CompanyID),
                        GetDBParamString("@BillTypeID",50,BillTypeID),
                        GetDBParamString("@OperatorID",50,OperatorID)
                    };

                    // An empty result from the procedure counts as failure and the transaction is
                    // rolled back, a result commits. Any exception also rolls back and reports its message.
                    System.Data.DataSet ds = DataAccess.TranRunProc("spQUAVABEX_CreateSalORderBill", prams, cb);

                    if (isNull(ds))
                    {
                        cb.Rollback();

                        model.IsOK = false;
                        model.Msg = "产生销售单失败,返回空";
                    }
                    else
                    {
                        // A successful commit leaves IsOK and Msg untouched, so success relies on
                        // the TableModel's defaults.
                        cb.Commit();
                    }
                }
                catch (Exception ex)
                {
                    cb.Rollback();

                    model.IsOK = false;
                    model.Msg = ex.Message;
                }
                finally
                {
                    // The connection is closed after either commit or rollback. Closing ends the
                    // session, which also drops its temp tables.
                    DataAccess.Close(conn);
                }
            }
            finally{
                // The outer finally still disposes the connection when OpenTrans throws. In that
                // case the inner try, with its rollback and close, never runs.
                if(conn != null) conn.Dispose(); 
            }
            return model;
        }

    }
}
