/*
 * Reads shipment bills for a warehouse screen in two independent steps. GetBillMaster turns null
 * filters into empty strings, runs a pre-query procedure with a literal filter built from company
 * and dates, and then runs the parameterized header search, returning rows in TableModel.table.
 * GetBillDetail checks both keys, loads the material lines, stops if there are none, and otherwise
 * loads a size grid and returns both tables in TableModel.ds. The methods share no state; each
 * builds its own parameters and queries through the LgcBase helpers.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DBACCESS;
using FenbeRel.Model;
using Utility;

namespace FenbeRel
{
    /// <summary>
    /// Data access for shipment bills: lists bill headers for a warehouse and returns material and
    /// size detail lines.
    /// </summary>
    public class LgcSalShip : LgcBase
    {
        /// <summary>
        /// Searches shipment bill headers for one company, one warehouse and a date range, with
        /// optional bill number, status and customer filters; the business status filter is always
        /// applied. Only the result table is written to the model, and IsOK and Msg are not set
        /// here.
        /// </summary>
        public static TableModel GetBillMaster(string CompanyID, string BillDateBegin,
            string BillDateEnd, string BillNo, string BillStatus, string VendCustID, string StockID, string BusinessStatus)
        {
            TableModel tableModel = new TableModel();

            // Null filters become empty strings so the SQL's isnull(@x, '') = '' tests treat them
            // as unset; null dates also become '' but still go into both BillDate comparisons, so
            // they do not lift the date limit. BusinessStatus is not converted and is passed on as
            // given.
            CompanyID = CompanyID == null ? "" : CompanyID;
            BillDateEnd = BillDateEnd == null ? "" : BillDateEnd;
            BillDateBegin = BillDateBegin == null ? "" : BillDateBegin;
            BillNo = BillNo == null ? "" : BillNo;
            BillStatus = BillStatus == null ? "" : BillStatus;
            VendCustID = VendCustID == null ? "" : VendCustID;
            StockID = StockID == null ? "" : StockID;

            // The filter is built as literal SQL text for the pre-query procedure. Single quotes
            // are doubled to keep each value inside its string literal, so O'Neil becomes
            // 'O''Neil'.
            string whereBody = string.Format(" AND CompanyID ='{0}'  AND BillDate >='{1}'  AND BillDate <= '{2}' ",
                CompanyID.Replace("'", "''"), BillDateBegin.Replace("'", "''"), BillDateEnd.Replace("'", "''"));

            // The pre-query procedure gets the fixed bill type Sal_Ship, the literal filter built
            // above and the language from LgcBase.SysLang. Its return value is not read, so the
            // select below runs whatever the procedure returns, unless the call throws.
            IDbDataParameter[] paramExecOPBeforeGetBill = new IDbDataParameter[]{
                  GetDBParamString("@CompanyID",0,CompanyID ),
                  GetDBParamString("@BillTypeID",0,"Sal_Ship"),
                  GetDBParamString("@WhereScript",0,whereBody),
                  GetDBParamString("@FormLang",0,LgcBase.SysLang)
             };

            // spSD_ExecOPBeforeGetBill runs before the select on its own call, outside any
            // transaction, using the same company and date range as the main query.
            DataAccess.RunProc(ConnString, paramExecOPBeforeGetBill, "spSD_ExecOPBeforeGetBill");

            // Unlike the order search, StockID is a required match here: an empty StockID returns
            // no rows rather than meaning "all warehouses". Warehouses with IsStorer = '1' are
            // excluded.
            string sql = @"
SELECT *
FROM   (SELECT '' AS Flag, a.BillNo, a.ManualBillNo, a.BillDate, a.CheckDate, c.VendCustCode AS VendCustCode,
               c.ShortName AS ShortName, c.VendCustName AS VendCustName, a.StockID, d.StockCode AS StockCode,
               d.StockName AS StockName, a.Operator, e.UserName AS OperatorName, a.Qty, a.CompanyID, a.PayAmount, a.RetailAmount,
               a.PrintDegree, a.BillTypeID, a.SourceBillNo, a.VendCustID, a.SourcebtID, a.CurrencyID, a.ShipDate, a.ExchangeRate,
               a.SettleTypeID, a.Finished, a.PersonnelID, j.PersonnelCode AS PersonnelCode, j.PersonnelName AS PersonnelName,
               a.CreditID, a.Decimal, a.AmtCalcModeID, m.AmtCalcModeCode AS AmtCalcModeCode, m.AmtCalcModeName AS AmtCalcModeName,
               m.AmtCalcMode AS AmtCalcMode, a.BillStatus, k.StateName AS BillStatusName, a.Checker, f.UserName AS CheckerName,
               a.ShipAddress, a.AreaID, a.PickUpTypeID, p.PickUpTypeCode AS PickUpTypeCode, p.PickUpTypeName AS PickUpTypeName,
               a.Remark, a.ModifyDTM, a.CurrencyOperator, a.Signature, a.FinanceRole, q.StateName AS FinanceRoleName,
               a.SourceBillType, a.BusinessStatus, a.WmsStatus, n.StateName AS WmsStatusName, bus.StateName AS BusinessStatusName,
               a.OccupyStatus, a.IsDisuseCredit, x.StateName AS OccupyStatusName, a.LinkMan, a.Telephone, a.Province, a.City,
               a.AddressLevel, a.ShipTypeID, b.ShipTypeCode AS ShipTypeCode, b.ShipTypeName AS ShipTypeName, os.Operator as OccupyOperatorID , ps.UserName As OccupyUserName
        FROM   SD_Sal_ShipMaster a
               INNER JOIN Bas_Stock AS d
                 ON a.StockID = d.StockID
                 AND d.IsStorer <> '1' --不能启用仓储
               LEFT JOIN Sys_User AS e ON a.Operator = e.UserID
               LEFT JOIN Bas_InterCompany AS c ON a.VendCustID = c.VendCustID
               LEFT JOIN vwBas_Personnel AS j ON a.PersonnelID = j.PersonnelID
               LEFT JOIN SD_Bas_AmtCalcMode AS m ON a.AmtCalcModeID = m.AmtCalcModeID
               LEFT JOIN Sys_User AS f ON a.Checker = f.UserID
               LEFT JOIN SD_Bas_PickUpType AS p ON a.PickUpTypeID = p.PickUpTypeID
               LEFT JOIN (SELECT StateId, StateType, CNStateName AS StateName
                          FROM   Sys_State
                          WHERE  StateFixFlag = 'BillState') AS k
                 ON a.BillStatus = k.StateType
               LEFT JOIN (SELECT StateId, StateType, CNStateName AS StateName
                          FROM   Sys_State
                          WHERE  StateFixFlag = 'FinanceRole') AS q
                 ON a.FinanceRole = q.StateType
               LEFT JOIN (SELECT StateId, StateType, CNStateName AS StateName
                          FROM   Sys_State
                          WHERE  StateFixFlag = 'BusinessStatus') AS bus
                 ON a.BusinessStatus = bus.StateType
               LEFT JOIN (SELECT StateId, StateType, CNStateName AS StateName
                          FROM   Sys_State
                          WHERE  StateFixFlag = 'WmsStatus') AS n
                 ON a.WmsStatus = n.StateType
               LEFT JOIN (SELECT StateId, StateType, CNStateName AS StateName
                          FROM   Sys_State
                          WHERE  StateFixFlag = 'LockState') AS x
                 ON a.OccupyStatus = x.StateType
               LEFT JOIN SD_Bas_ShipType AS b ON a.ShipTypeID = b.ShipTypeID
               LEFT JOIN QUAVABEX_BillSign os ON a.CompanyID = os.CompanyID  and  a.BillNo = os.BillNo --and a.BillTypeID = os.BillTypeID
               LEFT JOIN Sys_User ps ON os.Operator = ps.UserID) a       
WHERE  CompanyID = @CompanyID
AND    StockID = @StockID
AND    BillDate >= @BillDateBegin
AND    BillDate <= @BillDateEnd
AND    (isnull(@BillNo, '') = ''
OR      BillNo LIKE @BillNo
OR      ManualBillNo LIKE @BillNo)
AND    (isnull(@BillStatus, '') = ''
OR      BillStatus = @BillStatus)
AND    (isnull(@VendCustID, '') = ''
OR      VendCustID = @VendCustID)
AND IsNull(a.BusinessStatus, 0) = @BusinessStatus
";

            // As with orders, "%"+BillNo+"%" makes an empty BillNo match every bill.
            IDbDataParameter[] pa = new IDbDataParameter[]{

                  GetDBParamString("@CompanyID",0,CompanyID ),
                  GetDBParamString("@BillDateBegin",0,BillDateBegin),
                  GetDBParamString("@BillDateEnd",0,BillDateEnd),
                  GetDBParamString("@BillNo",0,"%"+BillNo+"%"),
                  GetDBParamString("@BillStatus",0,BillStatus ),
                  GetDBParamString("@VendCustID",0,VendCustID ),
                  GetDBParamString("@StockID",0,StockID ),
                  GetDBParamString("@BusinessStatus",0,BusinessStatus )
             };

            // The last condition maps a null bill BusinessStatus to 0 before comparing, so passing
            // "0" returns bills whose status is null or 0, and no value means "any status". A bill
            // appears once per matching QUAVABEX_BillSign row, because that join uses only company
            // and bill number.
            System.Data.DataTable dt = ExecuteQuery(sql, pa);

            // The table is stored as returned, with no empty-result check, unlike GetBillDetail,
            // which fails on an empty material table.
            tableModel.table = dt;

            return tableModel;
        }

        /// <summary>
        /// 获取销发单明细
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="BillNo"></param>
        /// <returns></returns>
        public static TableModel GetBillDetail(string CompanyID, string BillNo)
        {
            // Both keys are required. A null key returns a failed model and runs no query.
            TableModel re = new TableModel();

            // The checks run in order, so when both keys are null only the CompanyID message is
            // reported.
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

            // The material view is joined on both company and material, and the company and bill
            // filters are applied outside the derived table; the Flag column is always an empty
            // string.
            string sqlMat = @"
SELECT *
FROM   (SELECT a.CompanyID, '' AS Flag, a.Sequence, m.CardName AS CardName, a.MaterialCode,
               m.styleCode AS styleCode, a.MaterialID, a.MaterialShortName, m.ColorName AS ColorName, m.Texture AS Texture,
               m.KindName AS KindName, a.UnitID, ux.UnitName AS UnitName, a.Price, a.Qty,
               a.Discount, a.BalaPrice, a.PayAmount, a.AccountID, d.AccountName AS AccountName,
               a.SourceBillNo, a.BillNo, a.BatchNo, a.SourceBillSequence, a.Remark,
               a.PersonnelID, a.RetailPrice, a.BalaAmount, a.Discount2, a.TaxRate,
               a.StockQty, a.StockAmount, a.BalaQty, a.RejectQty, a.RejectAmount,
               a.SourceOrderType, a.SourceYearNo, a.SourceSeasonID, d.IsCredit AS IsCredit, a.RetailAmount,
               m.CardID AS CardID, m.PictureCode AS PictureCode, m.ColorID AS ColorID, d.BookAccountID AS BookAccountID
        FROM   SD_Sal_ShipDetail a
               LEFT JOIN vwSD_MaterialBasManerage AS m
                 ON a.CompanyID = m.CompanyID
                 AND a.MaterialID = m.MaterialID
               LEFT JOIN Bas_Unit AS ux ON a.UnitID = ux.UnitID
               LEFT JOIN SD_Bas_Account AS d ON a.AccountID = d.AccountID) a
WHERE  1 = 1
AND    CompanyID = @CompanyID
AND    BillNo = @BillNo
";

            IDbDataParameter[] paramMat = new IDbDataParameter[]{
                    GetDBParamString("@CompanyID",0,CompanyID ),
                    GetDBParamString("@BillNo",0,BillNo),
            };

            DataTable dtMaterial = ExecuteQuery(sqlMat, paramMat);

            // When the material query returns nothing, the size query is skipped and a failure
            // message is returned.
            if (isNull(dtMaterial))
            {
                re.IsOK = false;
                re.Msg = "没有查询到单据明细!";
                return re;
            }

            // Renaming before the copy below means the copy placed in the DataSet also carries the
            // name dtMat.
            dtMaterial.TableName = "dtMat";

            // This builds a grid of every size defined for each material on the bill. ReqQty holds
            // the shipped quantity and falls back to 0 for sizes not on the bill. Qty is always 0
            // for the caller to fill in.
            string sqlSize = @"
SELECT a.MaterialID, a.Sequence, a.SizeID, a.BarCode, 0 AS Qty, isnull(c.Qty, 0) AS ReqQty, e.MaterialCode, e.MaterialShortName,
       d.SizeCode, d.SizeName
FROM   (SELECT DISTINCT b.Sequence, a.MaterialID, a.SizeID, a.BarCode
        FROM   SD_Mat_MaterialSize a INNER JOIN SD_Sal_ShipSize b ON b.MaterialID = a.MaterialID
        WHERE  b.CompanyID = @CompanyID
        AND    b.BillNo = @BillNo) a
       LEFT JOIN SD_Sal_ShipSize c
         ON a.Sequence = c.Sequence
         AND a.MaterialID = c.MaterialID
         AND a.SizeID = c.SizeID
         AND c.CompanyID = @CompanyID
         AND c.BillNo = @BillNo
       LEFT JOIN SD_Mat_Size AS d ON a.SizeID = d.SizeID
       LEFT JOIN SD_Mat_Material e ON a.MaterialID = e.MaterialID
";

            // For example, if material M on sequence 1 has sizes S, M and L defined and the bill
            // ships 5 of size M, the grid has three rows with ReqQty 0, 5 and 0. A size with two
            // barcodes appears twice, because BarCode is part of the DISTINCT. Size rows are
            // matched to the bill by MaterialID only, so a material on two sequences gets its full
            // size list under each sequence.
            IDbDataParameter[] paramSize = new IDbDataParameter[]{
                    GetDBParamString("@CompanyID",0,CompanyID ),
                    GetDBParamString("@BillNo",0,BillNo),
            };

            // No check is made on dtSize before it is copied, so an empty size grid still gives a
            // successful result with two tables.
            DataTable dtSize = ExecuteQuery(sqlSize, paramSize);

            // The DataSet is created only on this success path; the early returns above leave ds
            // unassigned.
            re.ds = new System.Data.DataSet();

            // Tables are copied into the returned DataSet. The material table is named "dtMat" and
            // the size table follows it.
            re.ds.Tables.Add(dtMaterial.Copy());

            // The size table is added second, so callers that read by position find materials at
            // index 0 and sizes at index 1.
            re.ds.Tables.Add(dtSize.Copy());

            // On this path IsOK and Msg are not set by the method; the result is the two copied
            // tables in ds.
            return re;
        }

    }
}
