/*
 * Reads lookup lists and creates warehouse bills from scanned item lists for a given company,
 * returning results in TableModel or BaseModel with IsOK and Msg. The bill creators follow one
 * path. They first check the source bill's status through a view. They then open a transaction,
 * create a session temp table and insert one row per item. Last, they call a stored procedure
 * whose first result table decides commit or rollback. Outbound move paths call CheckMoveOutInv
 * before writing, and tag their check rows with a per-call unique key so the rows can be read back
 * by that key. IsSourceBillOccupied reads the operator recorded against a source bill, and
 * OccupySourceBill writes that record.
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
    /// Has only static members and no instance state, so every method receives its company, bill
    /// and operator IDs as arguments; query helpers such as ExecuteQuery, ExecuteScalar,
    /// GetDBParamString, isNull and ConnString come from LgcBase.
    /// </summary>
    public class LgcComm : LgcBase
    {
        private const string CustomerFilter = "(CustProperty like '%1%' Or CustProperty like '%2%' Or CustProperty like '%5%' Or CustProperty like '%6%') ";

        /// <summary>
        /// 门店库存查询获取区域Sql
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <returns></returns>
        public static Model.TableModel GetStockList(string CompanyID,string tmp,string StockID)
        {
            Model.TableModel result = new Model.TableModel();
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            // The shop IDs arrive as one comma-separated string; BuildShopInList adds one @ShopIDn
            // parameter per ID to the shared list and returns the placeholder text for the IN
            // clause.
            string shopIn = BuildShopInList(tmp, parameters);
            parameters.Add(LgcBase.GetDBParamString("@CompanyID", 0, CompanyID));
            parameters.Add(LgcBase.GetDBParamString("@StockID", 0, StockID));
            // The union joins two sources: stocks linked to any listed shop, and the single stock
            // named by StockID. The outer distinct removes the duplicate when StockID is also a
            // listed shop's stock. Both halves require the same company and AllowUsed = 1.
            // Example: shops linked to stocks S1 and S2, with StockID S2, give S1 and S2 once
            // each; an empty shop list still returns StockID's own row.
            string sql = " select distinct StockID, StockCode, StockName from (select  a.StockID, a.StockCode, a.StockName from Bas_Stock a\r\ninner join Bas_shop b on a.CompanyID = b.CompanyID and a.StockID = b.StockID\r\n Where b.ShopID in (" + shopIn + ") and a.CompanyID = @CompanyID and a.AllowUsed = 1 union all Select distinct StockID, StockCode, StockName from bas_stock where StockID = @StockID and CompanyID = @CompanyID and AllowUsed = 1) g";
            DataTable dt = ExecuteQuery(sql, parameters.ToArray());

            // IsOK and IsAsk are set true whatever the query returns, so an empty table still
            // reports success.
            result.IsOK = true;
            result.IsAsk = true;
            result.table = dt;
            return result;
        }
            
        private static string BuildShopInList(string shopList, List<IDbDataParameter> parameters)
        {
            List<string> names = new List<string>();
            // A null list is treated as an empty string, whose single empty part is skipped below,
            // so the result is the "NULL" placeholder.
            foreach (string part in (shopList ?? "").Split(','))
            {
                string id = part.Trim();
                if (id.Length == 0)
                {
                    continue;
                }
                // An ID wrapped in single quotes has them stripped and each doubled quote inside
                // collapsed, so "'A''B'" becomes A'B. The emptiness test runs before this, so a
                // bare "''" is not skipped and becomes an empty-string parameter.
                if (id.Length >= 2 && id[0] == '\'' && id[id.Length - 1] == '\'')
                {
                    id = id.Substring(1, id.Length - 2).Replace("''", "'");
                }
                string name = "@ShopID" + names.Count;
                names.Add(name);
                parameters.Add(LgcBase.GetDBParamString(name, 0, id));
            }
            // With no accepted IDs the clause becomes IN (NULL), which matches no row, so the SQL
            // still parses and only the StockID half of the union can return data.
            return names.Count == 0 ? "NULL" : string.Join(",", names.ToArray());
        }

        /// <summary>
        /// 门店库存查询获取门店Sql
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <returns></returns>
        public static Model.TableModel GetShopList(string CompanyID,string ShopID)
        {
            Model.TableModel result = new Model.TableModel();
            // CHARINDEX keeps a shop whose ShopID occurs anywhere inside the passed ShopID string,
            // so several IDs can be sent in one string with any separator, and an ID contained in
            // a longer listed ID also matches. Each shop comes back with its linked stock's ID and
            // name.
            string sql = " SELECT b.ShopID,b.ShopCode,b.ShopName,a.StockID,b.StockID,a.StockName  FROM Bas_Stock a INNER JOIN Bas_shop b ON a.CompanyID = b.CompanyID AND a.StockID = b.StockID  WHERE CHARINDEX(b.ShopID, '" + SF(ShopID) + "')> 0 AND a.CompanyID = '" + SF(CompanyID) + "'; ";
            DataTable dt = ExecuteQuery(sql);

            // The executed SQL text is returned in Msg alongside the table.
            result.Msg = sql;
            result.IsOK = true;
            result.IsAsk = true;
            result.table = dt;
            return result;
        }

        /// <summary>
        /// 客户
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <returns></returns>
        public static Model.TableModel GetCustomerList(string CompanyID)
        {
            Model.TableModel result = new Model.TableModel();

            // The outer filter keeps enabled customers of the company whose CustProperty contains
            // any of the characters 1, 2, 5 or 6 anywhere; LIKE '%1%' also matches values such as
            // "10" or "31".
            string sql = @"
SELECT *
FROM   (SELECT a.CompanyID, a.VendCustID, a.VendCustCode,a.VendCustName, a.ShortName, a.IsCustomer, a.AllowUsed, a.CustProperty
        FROM   vwSD_CustomerManerage a
               LEFT JOIN (SELECT StateId, StateType, CNStateName AS StateName
                          FROM   Sys_State
                          WHERE  StateFixFlag = 'VendCustType') AS c
                 ON a.VendCustType = c.StateType
               LEFT JOIN (SELECT StateId, StateType, CNStateName AS StateName
                          FROM   Sys_State
                          WHERE  StateFixFlag = 'Flag') AS d
                 ON a.Flag = d.StateType) a
WHERE  1 = 1
AND    CompanyID = @CompanyID
AND    IsCustomer = 1 And AllowUsed=1 And (CustProperty like '%1%' Or CustProperty like '%2%' Or CustProperty like '%5%' Or CustProperty like '%6%') ";

            IDbDataParameter[] dbParameter ={
                                            LgcBase.GetDBParamString("@CompanyID", 0, CompanyID)
                                       };
            DataTable dt = ExecuteQuery(sql,dbParameter);

            // Only table is filled; IsOK, IsAsk and Msg keep whatever values a new TableModel has.
            result.table = dt;

            return result;
        }

         /// <summary>
        ///  客户
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <returns></returns>
        public static Model.TableModel GetCustomerListByState(string CompanyID,string  VendCustCode,string VendCustName)
        {
            Model.TableModel result = new Model.TableModel();

            // Same customer query as GetCustomerList with two contains-filters on code and name.
            // An empty VendCustCode or VendCustName gives LIKE '%%', which matches every non-null
            // value, so passing both empty returns the GetCustomerList rows. Only CompanyID is
            // bound as a parameter; code and name are placed into the text after SF.
            string sql = @"
SELECT *
FROM   (SELECT a.CompanyID, a.VendCustID, a.VendCustCode,a.VendCustName, a.ShortName, a.IsCustomer, a.AllowUsed, a.CustProperty
        FROM   vwSD_CustomerManerage a
               LEFT JOIN (SELECT StateId, StateType, CNStateName AS StateName
                          FROM   Sys_State
                          WHERE  StateFixFlag = 'VendCustType') AS c
                 ON a.VendCustType = c.StateType
               LEFT JOIN (SELECT StateId, StateType, CNStateName AS StateName
                          FROM   Sys_State
                          WHERE  StateFixFlag = 'Flag') AS d
                 ON a.Flag = d.StateType) a
WHERE  1 = 1
AND    CompanyID = @CompanyID
AND    IsCustomer = 1 And AllowUsed=1 And (CustProperty like '%1%' Or CustProperty like '%2%' Or CustProperty like '%5%' Or CustProperty like '%6%')  and VendCustCode like '%"+SF(VendCustCode)+"%' and VendCustName like '%"+SF(VendCustName)+"%'";

            IDbDataParameter[] dbParameter ={
                                            LgcBase.GetDBParamString("@CompanyID", 0, CompanyID)
                                       };

            DataTable dt = ExecuteQuery(sql, dbParameter);

            result.table = dt;
            // The built SQL text, including the inserted search terms, is handed back in Msg.
            result.Msg = sql;
            return result;
        }

        /// <summary>
        /// 库区
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <returns></returns>
        public static Model.TableModel GetStockList(string CompanyID)
        {

            Model.TableModel result = new Model.TableModel();

            // The excluded stock ID is the company ID with eight zero characters appended; for
            // CompanyID "C01" the row with StockID "C0100000000" is left out.
            string shopID = CompanyID + "00000000";

            // Only stocks of the company with both IsObject = 1 and AllowUsed = 1 are listed.
            string sql = @"
SELECT StockID, StockCode, StockName
FROM   Bas_Stock
WHERE  IsObject = 1
AND    AllowUsed = 1
AND    StockID <> @StockSS
AND    CompanyID = @CompanyID
";
            IDbDataParameter[] dbParameter ={
                                            LgcBase.GetDBParamString("@StockSS", 0, shopID),
                                            LgcBase.GetDBParamString("@CompanyID", 0, CompanyID)
                                       };

            DataTable dt = ExecuteQuery(sql, dbParameter);

            result.table = dt;

            return result;
        }

        /// <summary>
        /// 用户
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <returns></returns>
        public static Model.TableModel GetPersonnelList(string CompanyID)
        {

            Model.TableModel result = new Model.TableModel();

            string sql = @"SELECT PersonnelID,PersonnelCode,PersonnelName FROM vwBas_Personnel 
                            where PersonnelID like @CompanyID";
            // The trailing % turns the test into a prefix match. For CompanyID "C01", every
            // PersonnelID starting with "C01" is returned, so personnel are tied to a company by
            // ID prefix alone. Any % or _ inside CompanyID also acts as a LIKE wildcard.
            IDbDataParameter[] dbParameter ={
                                            LgcBase.GetDBParamString("@CompanyID", 0, CompanyID+"%")
                                       };

            DataTable dt = ExecuteQuery(sql, dbParameter);

            result.table = dt;

            return result;
        }

        /// <summary>
        /// 季节
        /// </summary>
        /// <returns></returns>
        public static Model.TableModel GetSeasonList()
        {
            Model.TableModel result = new Model.TableModel();

            // Seasons are read without a company filter, so every caller gets the same list.
            string sql = @"SELECT SeasonID,SeasonName FROM SD_Mat_Season";

            DataTable dt = ExecuteQuery(sql);

            result.table = dt;

            return result;
        }


        /// <summary>
        /// 获取核算方式
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <returns></returns>
        public static Model.TableModel GetAmtCalcModeList(string CompanyID)
        {
            Model.TableModel result = new Model.TableModel();

            // Only the calculation modes stored under this company are returned.
            string sql = @"SELECT  AmtCalcModeID, AmtCalcModeName
                            FROM   SD_Bas_AmtCalcMode
                            WHERE  CompanyID = @CompanyID";

            IDbDataParameter[] dbParameter ={
                                            LgcBase.GetDBParamString("@CompanyID", 0, CompanyID)
                                       };

            DataTable dt = ExecuteQuery(sql, dbParameter);

            result.table = dt;

            return result;
        }

        /// <summary>
        /// Returns account ID and name rows from SD_Bas_Account for one company, in the same
        /// TableModel shape as the other list methods.
        /// </summary>
        public static Model.TableModel GetAccountType(string CompanyID)
        {
            Model.TableModel result = new Model.TableModel();

            string sql = @"SELECT  AccountID, AccountName
                            FROM   SD_Bas_Account
                            WHERE  CompanyID = @ComPanyID";

            IDbDataParameter[] dbParameter ={
                                            LgcBase.GetDBParamString("@CompanyID", 0, CompanyID)
                                       };

            DataTable dt = ExecuteQuery(sql, dbParameter);

            result.table = dt;

            return result;
        }

        /// <summary>
        /// Lists the vendors of a company with IsVendor = 1 and Lan = 0, adding display names from
        /// joined tables.
        /// </summary>
        public static Model.TableModel GetVendorList(string CompanyID)
        {
            Model.TableModel result = new Model.TableModel();

            // Every join is a LEFT JOIN, so a vendor still appears when its parent, creator or
            // state rows are missing, and the joined names are then null. ParentCode and
            // ParentName come from Bas_InterCompany matched on both Lan and ParentID.
            // LockStateName and VendCustTypeName come from the matching Sys_State subsets, and
            // CreatorCode and CreatorName from Sys_User. The filters are applied in the outer
            // query over the wrapped select.
            string sql = @"SELECT *
FROM   (SELECT a.CompanyID, a.TempCompanyID, a.VendCustID, a.VendCustCode, a.VendCustName,
               b.VendCustCode AS ParentCode, a.ParentID, b.ShortName AS ParentName, a.ShortName, a.OperationAreaFullParentID,
               a.OperationAreaID, a.OperationAreaName, a.ForeignName, a.OperationAreaFullName, a.VendorTypeID,
               a.VendorTypeName, a.VendProperty, a.VendPropertyValue, a.AreaID, a.AreaFullParentID,
               a.AreaName, a.AreaFullName, a.InsideCompanyID, a.InsideCompanyName, a.CheckState,
               a.CheckDate, a.Checker, a.LockState, p.StateName AS LockStateName, a.SyncState,
               a.DealInKind, a.Address, a.LinkMan, a.Zip, a.Telephone,
               a.Fax, a.Email, a.VendCheckState, a.Http, a.FicPerson,
               a.License, a.TaxCode, a.RegisterBank, a.MobilePhone, a.InvoiceAddress,
               a.BankAccount, a.Creator, us.UserCode AS CreatorCode, us.UserName AS CreatorName, a.IsCalcPerformance,
               a.OrganBookID, a.OrganBookName, a.OrganBookCode, a.AccountID, a.AccountName,
               a.AccountCode, a.CheckItemTypeID, a.CheckItemTypeName, a.InvoiceTypeID, a.InvoiceTypeName,
               a.InsRate, a.Remark, a.IsVendor, a.IsCustomer, a.AllowUsed,
               a.ModifyDTM, a.FullParentID, a.Level, a.IsDetail, a.FullName,
               a.VendCustType, d.StateName AS VendCustTypeName, a.DakID, a.DakName, a.VendChecker,
               a.VendCheckDate, a.ProIsVendor, a.ProIsCustomer, a.ProAllowUsed, a.Lan
        FROM   vwSD_VendorManerage a
               LEFT JOIN Bas_InterCompany AS b ON a.Lan = b.Lan AND a.ParentID = b.VendCustID
               LEFT JOIN (SELECT StateId, StateType, CNStateName AS StateName
                          FROM   Sys_State
                          WHERE  StateFixFlag = 'LockState') AS p
                 ON a.LockState = p.StateType
               LEFT JOIN Sys_User AS us ON a.Creator = us.UserID
               LEFT JOIN (SELECT StateId, StateType, CNStateName AS StateName
                          FROM   Sys_State
                          WHERE  StateFixFlag = 'VendCustType') AS d
                 ON a.VendCustType = d.StateType) a
WHERE  Lan = 0 AND CompanyID = @ComPanyID  AND IsVendor = 1";

            IDbDataParameter[] dbParameter ={
                                            LgcBase.GetDBParamString("@CompanyID", 0, CompanyID)
                                       };

            DataTable dt = ExecuteQuery(sql, dbParameter);

            result.table = dt;

            return result;
        }




        /// <summary>
        /// 获取包装
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <returns></returns>
        public static Model.TableModel GetPackageList(string CompanyID)
        {
            Model.TableModel result = new Model.TableModel();

            // Returns the company's own enabled packages together with those stored under
            // CompanyID '00000000', as one list.
            string sql = @"
SELECT PackageID, PackageCode, PackageName
FROM   SD_Bas_Package
WHERE  (CompanyID = @CompanyID
OR      CompanyID = '00000000')
AND    AllowUsed = 1
";
            IDbDataParameter[] dbParameter ={
                                            LgcBase.GetDBParamString("@CompanyID", 0, CompanyID)
                                       };

            result.table = ExecuteQuery(sql, dbParameter);

            return result;
        }


        /// <summary>
        /// 获取商品条码信息
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="Barcode"></param>
        /// <returns></returns>
        public static Model.TableModel GetMatSizeInfoByBarcode(string CompanyID, string Barcode)
        {
            Model.TableModel result = new Model.TableModel();

            // Maps one barcode to its material and size along with display fields. All joins are
            // inner, so the table is empty when the barcode has no material or size row. It is
            // also empty when there is no MaterialParam row for this company, or when that row's
            // AllowUsed is not 1.
            string sql = @"
SELECT a.MaterialID, a.SizeID, a.BarCode, b.MaterialCode, b.MaterialShortName, b.CardID, b.ProRetailPrice, b.ModifyDTM, c.SizeCode,
       c.SizeName
FROM   SD_Mat_MaterialSize a
       INNER JOIN SD_Mat_Material b ON a.MaterialID = b.MaterialID
       INNER JOIN SD_Mat_Size c ON a.SizeID = c.SizeID
       INNER JOIN SD_Mat_MaterialParam d on a.MaterialID = d.MaterialID
WHERE  a.BarCode = @Barcode and d.AllowUsed = 1 and d.CompanyID = @CompanyID
";
            IDbDataParameter[] dbParameter ={
                                            LgcBase.GetDBParamString("@Barcode", 0, Barcode),
                                            LgcBase.GetDBParamString("@CompanyID", 0, CompanyID),
                                       };

            result.table = ExecuteQuery(sql, dbParameter);

            return result;
        }



        /// <summary>
        /// 一键产生单据
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="SourceBillNo"></param>
        /// <param name="SourceBillTypeID"></param>
        /// <param name="OperatorID"></param>
        /// <param name="table"></param>
        /// <returns></returns>
        public static Model.BaseModel CreateBillNo(string CompanyID, string SourceBillNo, string SourceBillTypeID, string OperatorID, List<string[]> table)
        {


            // The model starts as a failure with a placeholder message; every later path either
            // returns another model or overwrites both IsOK and Msg.
            Model.BaseModel result = new Model.BaseModel();
            result.IsOK = false;
            result.Msg = "未知错误001";

            string sql = "";
            // For a move-out source, the move master's stored BillTypeID is read and compared
            // case-insensitively. A stored value of Inv_MovIn is refused as already having a
            // downstream bill. Any other mismatch with SourceBillTypeID is refused, and the stored
            // type is put in the message.
            if (SourceBillTypeID.ToLower() == "Inv_MovOut".ToLower())
            {
                string sqlCheck = @"SELECT BillTypeID FROM SD_Inv_MoveMaster a WHERE a.CompanyID = {0} AND A.BillNo = {1} ";
                string RetBillType = ExecuteScalar<string>(string.Format(sqlCheck, SPF(CompanyID), SPF(SourceBillNo)));
                if (RetBillType.ToLower() == "Inv_MovIn".ToLower())
                {
                    return ErrorMsg("生成失败: 已经产生下游单据!");
                }
                else
                {
                    if (SourceBillTypeID.ToLower() != RetBillType.ToLower())
                    {
                        return ErrorMsg("生成失败: 单据类型错误: " + RetBillType + " ");
                    }
                }
            }

            // Pur_Receipt and Inv_MovOut, matched exactly and case-sensitively, read status from
            // the in-bill view; every other type reads the out-bill view. The same test later
            // picks the temp table and the stored procedure, so all three choices agree.
            if (SourceBillTypeID.Equals("Pur_Receipt") || SourceBillTypeID.Equals("Inv_MovOut"))
            {

                sql = "Select BillStatus From vwQUAVABEX_InBill Where CompanyID = '{0}' And BillNo = '{1}' And BillTypeID = '{2}' ";
            }
            else
            {
                sql = "Select BillStatus From vwQUAVABEX_OutBill Where CompanyID = '{0}' And BillNo = '{1}' And BillTypeID = '{2}' ";
            }

            string BillStatus = ExecuteScalar<string>(string.Format(sql, SF(CompanyID), SF(SourceBillNo), SF(SourceBillTypeID)));

            // Creation continues only when the status is the string "4"; any other result stops
            // here, before anything is written.
            if (BillStatus != "4")
            {
                return ErrorMsg("生成失败: 来源单据未生效!");
            }


            string beginsql = "";
            string middlesql = "";
            // The temp table and its quantity column depend on direction: InQty in
            // #Wms_PickTaskReceiptDetail for inbound, ShipQty in #Wms_MaterialBoxDetail for
            // outbound. middlesql is the per-row INSERT template that the loop below fills.
            if (SourceBillTypeID.Equals("Pur_Receipt") || SourceBillTypeID.Equals("Inv_MovOut"))
            {
                beginsql = " CREATE TABLE #Wms_PickTaskReceiptDetail(MaterialID VARCHAR(50), SizeID VARCHAR(50), InQty INT); ";
                middlesql = " INSERT INTO #Wms_PickTaskReceiptDetail(MaterialID, SizeID, InQty) VALUES ( '{0}', '{1}', {2} ); ";
            }
            else
            {
                beginsql = " CREATE TABLE #Wms_MaterialBoxDetail(MaterialID VARCHAR(50), SizeID VARCHAR(50), ShipQty INT); ";
                middlesql = " INSERT INTO #Wms_MaterialBoxDetail (MaterialID,SizeID,ShipQty) VALUES ( '{0}', '{1}', {2} ); ";
            }

            StringBuilder strSQL = new StringBuilder();
            StringBuilder strSQLCheckInvSizeGrid = new StringBuilder();
            // CurGUID is a unique value for this call. It is written into each stock-check row and
            // later used by CheckMoveOutInv to read those rows back, which keeps the check rows of
            // different calls apart.
            string CurGUID = Util.timeFormat4Unique();

            int Item = 0;
            // Each table row is [barcode, quantity], and Item numbers the rows from 1 for the
            // stock-check inserts. Every barcode must resolve in SD_Mat_MaterialSize: an unknown
            // one leaves GetIDTab empty, and Rows[0] throws. This loop runs before the transaction
            // is opened, so nothing has been written when that happens. A barcode that matches
            // several rows uses the first one returned.
            for (int i = 0; i < table.Count; i++)
            {
                Item++;
                string[] s = table[i];
                string BarCode = s[0];
                string BillQty = s[1];
                string SqlGetIDByBarcode = "select a.MaterialID, a.SizeID from SD_Mat_MaterialSize a where a.BarCode={0}";
                string Sql = string.Format(SqlGetIDByBarcode, SPF(BarCode));
                DataTable GetIDTab = DataAccess.ExecDataTableQuery(ConnString, Sql);
                string MaterialID = GetIDTab.Rows[0]["MaterialID"].ToString();
                string SizeID = GetIDTab.Rows[0]["SizeID"].ToString();
                // Two SQL batches grow side by side: strSQL fills the temp table for the stored
                // procedure, and strSQLCheckInvSizeGrid holds the stock-check rows. The quantity
                // sits unquoted in the INT column's slot, so it must be numeric text for the batch
                // to run.
                strSQL.AppendFormat(middlesql, SF(MaterialID), SF(SizeID), SF(BillQty));
                strSQLCheckInvSizeGrid.AppendFormat(SQLStr.CheckInvSizeGrid_Insert, SF(CompanyID), Item, SF(CurGUID), SF(CurGUID), SF(MaterialID), SF(SizeID), SF(BillQty));
            }


            // Only a move-request source gets the stock check. Its outgoing stock is read from the
            // request master, and CheckMoveOutInv runs before and outside the transaction below,
            // so its check rows stay in place even if bill creation later fails.
            if ("Inv_MovReq" == SourceBillTypeID)
            {
                string sqlOutStockID = "Select OutStockID From SD_Inv_MoveReqMaster where CompanyID = '{0}' and BillNo = '{1}' ";
                string OutStockID = LgcBase.ExecuteScalar<string>(string.Format(sqlOutStockID, SF(CompanyID), SF(SourceBillNo)));
                result = CheckMoveOutInv(CompanyID, OutStockID, SourceBillNo, CurGUID, strSQLCheckInvSizeGrid.ToString());
                if (!result.IsOK)
                {
                    return result;
                }
            }

            // The outer finally disposes the connection even when opening the transaction throws;
            // the inner finally closes it after the commit or rollback.
            IDbConnection conn = DataAccess.GetConn(LgcBase.ConnString);

            try
            {
                IDbTransaction tran = DataAccess.OpenTrans(conn);

                int rowCount = 0;

                try
                {
                    // The temp table and its rows are created on the transaction's connection, so
                    // the procedure called next on that connection can read them; a # table
                    // belongs to that session only.
                    rowCount = DataAccess.TranExecuteNonQuery(tran, beginsql);
                    rowCount += DataAccess.TranExecuteNonQuery(tran, strSQL.ToString());

                    IDbDataParameter[] dbParameter ={
                                                    LgcBase.GetDBParamString("@CompanyID", 50, CompanyID),
                                                    LgcBase.GetDBParamString("@SourceBillNo", 50, SourceBillNo),
                                                    LgcBase.GetDBParamString("@SourceBillTypeID", 50, SourceBillTypeID),
                                                    LgcBase.GetDBParamString("@Operator", 50, OperatorID)
                                                };

                    DataSet ds;

                    // The same inbound/outbound test as above picks the procedure that reads the
                    // matching temp table.
                    if (SourceBillTypeID.Equals("Pur_Receipt") || SourceBillTypeID.Equals("Inv_MovOut"))
                    {
                        ds = DataAccess.TranRunProc("spQUAVABEX_CreateInBill", dbParameter, tran);
                    }
                    else
                    {
                        ds = DataAccess.TranRunProc("spQUAVABEX_CreateOutBill", dbParameter, tran);
                    }


                    // When isNull flags the returned DataSet, the transaction is rolled back and a
                    // fixed failure message is returned.
                    if (LgcBase.isNull(ds))
                    {
                        tran.Rollback();
                        result.IsOK = false;
                        result.Msg = "产生单据失败,返回空";
                    }
                    else
                    {
                        // Success is judged by the shape of the first result table. A NewBillNo
                        // column means the bill was made, and the transaction commits; any other
                        // table is rolled back. Either way the first cell becomes Msg, so the
                        // caller gets the new bill number or the procedure's message.
                        if (ds.Tables[0].Columns.Contains("NewBillNo"))
                        {
                            tran.Commit();
                            result.IsOK = true;
                            result.Msg = Util.GetCol0Row0(ds);
                        }
                        else
                        {
                            tran.Rollback();
                            result.IsOK = false;
                            result.Msg = Util.GetCol0Row0(ds);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the batches or the procedure rolls back everything,
                    // temp-table rows included, and returns the exception message.
                    tran.Rollback();
                    result.IsOK = false;
                    result.Msg = ex.Message;
                }
                finally
                {
                    DataAccess.Close(conn);
                }
            }
            finally
            {
                if (conn != null) conn.Dispose();
            }


            return result;
        }



        /// <summary>
        /// 一键出库
        /// </summary>
        /// <returns></returns>
        public static Model.BaseModel CreateOutBill(string[] master, List<string[]> table)
        {


            // master must hold at least five entries, and each table row at least three, or
            // indexing throws before any query runs. The model starts as a failure with a
            // placeholder message.
            Model.BaseModel result = new Model.BaseModel();
            result.IsOK = false;
            result.Msg = "未知错误001";
            //公司
            string CompanyID = master[0];
            //来源单号
            string SourceBillNo = master[1];
            //来源单据类型
            string SourceBillTypeID = master[2];
            //操作员
            string OperatorID = master[3];

            //wms手持门店订单号
            string ManualBillNo = master[4];

            // Unlike CreateBillNo, this method always uses the outbound temp table and procedure.
            // It receives MaterialID and SizeID directly, so no barcode lookup is made.
            string beginsql = " CREATE TABLE #Wms_MaterialBoxDetail(MaterialID VARCHAR(50), SizeID VARCHAR(50), ShipQty INT); ";

            string middlesql = " INSERT INTO #Wms_MaterialBoxDetail (MaterialID,SizeID,ShipQty) VALUES ( '{0}', '{1}', {2} ); ";

            StringBuilder strSQL = new StringBuilder();
            StringBuilder strSQLCheckInvSizeGrid = new StringBuilder();

            int Item = 0;

            string CurGUID = Util.timeFormat4Unique();

            // Item numbers the rows from 1 and CurGUID tags them, exactly as in CreateBillNo, so
            // CheckMoveOutInv can read back this call's rows.
            for (int i = 0; i < table.Count; i++)
            {
                Item++;
                string[] s = table[i];
                string MaterialID = s[0];
                string SizeID = s[1];
                string BillQty = s[2];
                strSQL.AppendFormat(middlesql, SF(MaterialID), SF(SizeID), SF(BillQty));
                strSQLCheckInvSizeGrid.AppendFormat(SQLStr.CheckInvSizeGrid_Insert, SF(CompanyID), Item, SF(CurGUID), SF(CurGUID), SF(MaterialID), SF(SizeID), BillQty);

            }


            IDbConnection conn = DataAccess.GetConn(LgcBase.ConnString);

            // The transaction opens before the status and stock checks, and the early returns
            // inside the try leave through the finally that closes the connection.
            IDbTransaction tran = DataAccess.OpenTrans(conn);

            int rowCount = 0;

            try
            {
                // Outbound sources always read their status from the out-bill view; as in
                // CreateBillNo, only "4" lets creation continue.
                string sqlgetbilltype = "Select BillStatus From vwQUAVABEX_OutBill Where CompanyID = '{0}' And BillNo = '{1}' And BillTypeID = '{2}' ";

                string BillStatus = ExecuteScalar<string>(string.Format(sqlgetbilltype, SF(CompanyID), SF(SourceBillNo), SF(SourceBillTypeID)));

                if (BillStatus != "4")
                {
                    return ErrorMsg("生成失败: 来源单据未生效!");
                }

                // Move-request sources get the stock check, keyed by CurGUID; CheckMoveOutInv uses
                // its own connection, outside this transaction.
                if ("Inv_MovReq" == SourceBillTypeID)
                {
                    string sqlOutStockID = "Select OutStockID From SD_Inv_MoveReqMaster where CompanyID = '{0}' and BillNo = '{1}' ";
                    string OutStockID = LgcBase.ExecuteScalar<string>(string.Format(sqlOutStockID, SF(CompanyID), SF(SourceBillNo)));
                    result = CheckMoveOutInv(CompanyID, OutStockID, SourceBillNo, CurGUID, strSQLCheckInvSizeGrid.ToString());
                    if (!result.IsOK)
                    {
                        return result;
                    }
                }


                // The temp table and rows are written inside the transaction so that
                // spQUAVABEX_CreateOutBill, called on the same connection, can read them.
                rowCount = DataAccess.TranExecuteNonQuery(tran, beginsql);
                rowCount += DataAccess.TranExecuteNonQuery(tran, strSQL.ToString());

                IDbDataParameter[] dbParameter ={
                                                    LgcBase.GetDBParamString("@CompanyID", 50, CompanyID),
                                                    LgcBase.GetDBParamString("@SourceBillNo", 50, SourceBillNo),
                                                    LgcBase.GetDBParamString("@SourceBillTypeID", 50, SourceBillTypeID),
                                                    LgcBase.GetDBParamString("@Operator", 50, OperatorID)
                                                };

                DataSet ds = DataAccess.TranRunProc("spQUAVABEX_CreateOutBill", dbParameter, tran);


                if (LgcBase.isNull(ds))
                {
                    tran.Rollback();
                    result.IsOK = false;
                    result.Msg = "产生出库失败,返回空";
                }
                else
                {
                    // A NewBillNo column in the first table means success; any other shape rolls
                    // back and returns the first cell as the message.
                    if (ds.Tables[0].Columns.Contains("NewBillNo"))
                    {
                        // The first cell of the first table is taken as the new bill number for
                        // the follow-up update below.
                        string NewBillNo = ds.Tables[0].Rows[0][0].ToString();

                        // For a purchase-reject source, the reject master's BusinessStatus is set
                        // to '1'. This runs in the same transaction before Commit, so a later
                        // failure undoes it together with the new bill.
                        if (SourceBillTypeID.Equals("Pur_Reject"))
                        {
                            string sqlRej = @" 
UPDATE SD_Pur_RejectMaster set BusinessStatus = '1' where CompanyID = '{0}' and BillNo = '{1}' and BillTypeID = 'Pur_Reject' ";
                            DataAccess.TranExecuteNonQuery(tran, string.Format(sqlRej, SF(CompanyID), SF(SourceBillNo)));
                        }

                        // For a sales-ship source, ManualBillNo is written onto
                        // SD_Inv_TransMaster. The row is matched by the newly created bill number,
                        // not by the source bill number.
                        if (SourceBillTypeID.Equals("Sal_Ship"))
                        {
                            string sqlSal = "UPDATE SD_Inv_TransMaster set ManualBillNo = '{2}' WHERE CompanyID = '{0}' and BillNo = '{1}'";
                            DataAccess.TranExecuteNonQuery(tran, string.Format(sqlSal, SF(CompanyID), SF(NewBillNo), SF(ManualBillNo)));
                        }

                        tran.Commit();
                        result.IsOK = true;
                        result.Msg = Util.GetCol0Row0(ds);
                    }
                    else
                    {
                        tran.Rollback();
                        result.IsOK = false;
                        result.Msg = Util.GetCol0Row0(ds);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure in the follow-up updates also ends here, which rolls back the created
                // bill.
                tran.Rollback();
                result.IsOK = false;
                result.Msg = ex.Message;
            }
            finally
            {
                DataAccess.Close(conn);
            }



            return result;
        }



        /// <summary>
        /// 入库
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public static Model.BaseModel CreateInBill(string CompanyID, string SourceBillNo, string SourceBillTypeID, string OperatorID, List<string[]> table)
        {


            Model.BaseModel result = new Model.BaseModel();
            result.IsOK = false;
            result.Msg = "未知错误001";

            // This is the same move-out type check as in CreateBillNo, run before the status is
            // read.
            if (SourceBillTypeID.ToLower() == "Inv_MovOut".ToLower())
            {
                string sqlCheck = @"SELECT BillTypeID FROM SD_Inv_MoveMaster a WHERE a.CompanyID = {0} AND A.BillNo = {1} ";
                string RetBillType = ExecuteScalar<string>(string.Format(sqlCheck, SPF(CompanyID), SPF(SourceBillNo)));
                if (RetBillType.ToLower() == "Inv_MovIn".ToLower())
                {
                    return ErrorMsg("生成失败: 已经产生下游单据!");
                }
                else
                {
                    if (SourceBillTypeID.ToLower() != RetBillType.ToLower())
                    {
                        return ErrorMsg("生成失败: 单据类型错误: " + RetBillType + " ");
                    }
                }
            }

            // Inbound creation always reads its status from the in-bill view and needs the value
            // "4".
            string sql = "Select BillStatus From vwQUAVABEX_InBill Where CompanyID = '{0}' And BillNo = '{1}' And BillTypeID = '{2}' ";

            string BillStatus = ExecuteScalar<string>(string.Format(sql, SF(CompanyID), SF(SourceBillNo), SF(SourceBillTypeID)));


            if (BillStatus != "4")
            {
                return ErrorMsg("生成失败: 来源单据未生效!");
            }

            // Rows arrive as [MaterialID, SizeID, quantity]. On this path no stock-check rows are
            // built and CheckMoveOutInv is not called.
            string beginsql = " CREATE TABLE #Wms_PickTaskReceiptDetail(MaterialID VARCHAR(50), SizeID VARCHAR(50), InQty INT); ";

            string middlesql = " INSERT INTO #Wms_PickTaskReceiptDetail(MaterialID, SizeID, InQty) VALUES ( '{0}', '{1}', {2} ); ";

            StringBuilder strSQL = new StringBuilder();

            for (int i = 0; i < table.Count; i++)
            {
                string[] s = table[i];
                string MaterialID = s[0];
                string SizeID = s[1];
                string BillQty = s[2];
                strSQL.AppendFormat(middlesql, SF(MaterialID), SF(SizeID), SF(BillQty));
            }

            IDbConnection conn = DataAccess.GetConn(LgcBase.ConnString);

            try
            {
                IDbTransaction tran = DataAccess.OpenTrans(conn);

                int rowCount = 0;

                try
                {
                    rowCount = DataAccess.TranExecuteNonQuery(tran, beginsql);
                    rowCount += DataAccess.TranExecuteNonQuery(tran, strSQL.ToString());

                    IDbDataParameter[] dbParameter ={
                                                        LgcBase.GetDBParamString("@CompanyID", 50, CompanyID),
                                                        LgcBase.GetDBParamString("@SourceBillNo", 50, SourceBillNo),
                                                        LgcBase.GetDBParamString("@SourceBillTypeID", 50, SourceBillTypeID),
                                                        LgcBase.GetDBParamString("@Operator", 50, OperatorID)
                                                   };

                    // The in-bill procedure runs on the transaction's connection so it can see
                    // #Wms_PickTaskReceiptDetail; the NewBillNo test below decides commit or
                    // rollback, as in CreateBillNo.
                    DataSet ds = DataAccess.TranRunProc("spQUAVABEX_CreateInBill", dbParameter, tran);

                    if (LgcBase.isNull(ds))
                    {
                        tran.Rollback();
                        result.IsOK = false;
                        result.Msg = "产生单据失败,返回空";
                    }
                    else
                    {
                        if (ds.Tables[0].Columns.Contains("NewBillNo"))
                        {
                            tran.Commit();
                            result.IsOK = true;
                            result.Msg = Util.GetCol0Row0(ds);
                        }
                        else
                        {
                            tran.Rollback();
                            result.IsOK = false;
                            result.Msg = Util.GetCol0Row0(ds);
                        }
                    }
                }
                catch (Exception ex)
                {
                    tran.Rollback();
                    result.IsOK = false;
                    result.Msg = ex.Message;
                }
                finally
                {
                    DataAccess.Close(conn);
                }
            }
            finally
            {
                if (conn != null) conn.Dispose();
            }


            return result;
        }





        /// <summary>
        /// 生成调拨出库单据
        /// </summary>
        /// <returns></returns>
        public static Model.BaseModel CreateMoveOutBill(string CompanyID, string APPID, string ManualBillNo, string UserID, string OutStockID, string InStockID, List<string[]> table)
        {

            // Three parameter reads run before this method opens its connection, each through
            // ExecuteScalar.
            Model.BaseModel result = new Model.BaseModel();

            //通过门店订单产生仓库调拨单
            string sqlCreateMoveReq = @"SELECT SysParaValue FROM Sys_ParameterDetail with(nolock) WHERE SysParaCode = 'HA078' AND  CompanyID = '{0}'";
            // The value read here decides whether the created move bill is audited automatically
            // further down; when the company has no HA078 value, HC078 is read instead.
            string isCreateMoveReq = LgcBase.ExecuteScalar<string>(string.Format(sqlCreateMoveReq, LgcBase.SF(CompanyID)));
            if (LgcBase.isNull(isCreateMoveReq))
            {
                string sqlCreateMoveReqRCS = @"SELECT SysParaValue FROM Sys_ParameterDetail with(nolock) WHERE SysParaCode = 'HC078' AND  CompanyID = '{0}'";
                isCreateMoveReq = LgcBase.ExecuteScalar<string>(string.Format(sqlCreateMoveReqRCS, LgcBase.SF(CompanyID)));
            }


            // H0001 picks the path. "1" creates the bill through spQUAVABEX_CreateMoveReqBill
            // without a stock check. Any other value checks stock first and then creates through
            // spQUAVABEX_CreateBillFromQUAVABEX.
            string sqlGetReq = @"SELECT SysParaValue FROM Sys_ParameterDetail with(nolock) WHERE SysParaCode = 'H0001' AND  CompanyID = '{0}'";
            string isReq = LgcBase.ExecuteScalar<string>(string.Format(sqlGetReq, LgcBase.SF(CompanyID)));

            // Repeat guard: it looks for a log row for the same company and APPID created at or
            // after the time value Util.timeFormatBegin returns.
            string strHoldCheck = @"SELECT top 1 SourceBillNo FROM QUAVABEX_BillCreateLog WHERE  CompanyID = {0} AND CreateTime >={1} AND APPID ={2} ";

            // Barcodes are loaded first with empty MaterialID and SizeID. EndSql then fills both
            // from SD_Mat_MaterialSize by barcode and returns every row, so unresolved barcodes
            // come back with the empty strings. DECIMAL with no precision keeps no fractional
            // digits in SQL Server, so a quantity of 2.5 is stored as 3.
            string beginsql = " CREATE TABLE #MatSizeQty(BarCode VARCHAR(50), MaterialID VARCHAR(50), SizeID VARCHAR(50), Qty DECIMAL) ";

            string middlesql = " INSERT INTO #MatSizeQty(BarCode, MaterialID, SizeID, Qty) VALUES ({0},'', '', {1} ) ";

            string EndSql = @"
UPDATE a
SET    a.MaterialID = b.MaterialID, a.SizeID = b.SizeID
FROM   #MatSizeQty a INNER JOIN SD_Mat_MaterialSize b ON a.BarCode = b.BarCode

Select * From #MatSizeQty
";

            StringBuilder strSQL = new StringBuilder();

            // Each table row is [barcode, quantity]; both go into the values list through SPF.
            foreach (string[] s in table)
            {
                string BarCode = s[0];
                string Qty = s[1];
                strSQL.AppendFormat(middlesql, SPF(BarCode), SPF(Qty));
            }

            DataSet ds = new DataSet();
            IDbConnection conn = DataAccess.GetConn(LgcBase.ConnString);

            IDbTransaction tran = DataAccess.OpenTrans(conn);
            try
            {
                // The APPID searched for is OutStockID followed by APPID, so the same APPID sent
                // from two stocks counts as two requests. Example: OutStockID "S1" and APPID "77"
                // are looked up as "S177".
                string CheckBillNo = DataAccess.TranExecuteScalar<string>(tran, string.Format(strHoldCheck, SPF(CompanyID), SPF(Util.timeFormatBegin()), SPF(OutStockID + APPID)));

                // A matching log row means the request was handled before. The transaction is
                // rolled back, and the earlier SourceBillNo is returned with IsOK true, so a
                // repeat looks like a success carrying the existing bill number.
                if (!LgcBase.isNull(CheckBillNo))
                {
                    tran.Rollback();

                    result.IsOK = true;
                    result.Msg = CheckBillNo;
                    return result;
                }

                // The temp table and its rows live in this transaction's session, so EndSql and
                // the procedures below can see them.
                DataAccess.TranExecuteNonQuery(tran, beginsql);

                DataAccess.TranExecuteNonQuery(tran, strSQL.ToString());

                DataTable dtTemp = DataAccess.TranExecDataTableQuery(tran, EndSql);

                System.Text.StringBuilder strSQLCheckInvSizeGrid = new System.Text.StringBuilder();

                int Itemq = 0;

                // CurGUIDq plays the same role as CurGUID in CreateBillNo: it tags this call's
                // stock-check rows for CheckMoveOutInv.
                string CurGUIDq = Util.timeFormat4Unique();

                foreach (DataRow dr in dtTemp.Rows)
                {
                    Itemq++;
                    string MaterialID = dr["MaterialID"].ToString();
                    string SizeID = dr["SizeID"].ToString();
                    string Qty = dr["Qty"].ToString();

                    // A row still holding an empty MaterialID or SizeID means its barcode matched
                    // nothing. The method then returns an error naming that barcode, before any
                    // procedure is called.
                    if (LgcBase.isNull(MaterialID) || LgcBase.isNull(SizeID))
                    {
                        string BarCode = dr["BarCode"].ToString();
                        return ErrorMsg("条码[" + BarCode + "]不存在!");
                    }

                    // Stock-check rows are numbered from 1 and built on both paths. Only the path
                    // taken when H0001 is not "1" passes them to CheckMoveOutInv.
                    strSQLCheckInvSizeGrid.AppendFormat(SQLStr.CheckInvSizeGrid_Insert, SF(CompanyID), Itemq, SF(CurGUIDq), SF(CurGUIDq), SF(MaterialID), SF(SizeID), Qty);

                }

                if ("1" == isReq)
                {
                    IDbDataParameter[] dbParameterReq ={
                                LgcBase.GetDBParamString("@CompanyID", 50, CompanyID),
                                LgcBase.GetDBParamString("@ManualBillNo", 50, ManualBillNo),
                                LgcBase.GetDBParamString("@UserID", 50, UserID),
                                LgcBase.GetDBParamString("@OutStockID", 50, OutStockID),
                                LgcBase.GetDBParamString("@InStockID", 50, InStockID),
                                LgcBase.GetDBParamString("@APPID", 50, OutStockID+APPID)
                };

                    // The request procedure receives the same OutStockID+APPID value that the
                    // repeat guard searches for.
                    ds = DataAccess.TranRunProc("spQUAVABEX_CreateMoveReqBill", dbParameterReq, tran);

                    if (LgcBase.isNull(ds))
                    {
                        tran.Rollback();
                        result.IsOK = false;
                        result.Msg = "产生单据出错,返回空";
                    }
                    else
                    {
                        // A BillNo column in the first table means success: the transaction
                        // commits and the new number is returned in Msg. Any other table is rolled
                        // back with its first cell as the message.
                        if (ds.Tables[0].Columns.Contains("BillNo"))
                        {
                            string NewBillNo = ds.Tables[0].Rows[0]["BillNo"].ToString();
                            string BillTypeID = ds.Tables[0].Rows[0]["BillTypeID"].ToString();

                            tran.Commit();
                            result.IsOK = true;
                            result.Msg = NewBillNo;
                        }
                        else
                        {
                            tran.Rollback();
                            result.IsOK = false;
                            result.Msg = Util.GetCol0Row0(ds);
                        }
                    }

                }
                else
                {

                    // Stock is checked against OutStockID with an empty source bill number, on a
                    // separate connection; a shortage returns its item list without calling the
                    // creation procedure.
                    result = CheckMoveOutInv(CompanyID, OutStockID, "", CurGUIDq, strSQLCheckInvSizeGrid.ToString());

                    if (!result.IsOK)
                    {
                        return result;
                    }

                    IDbDataParameter[] dbParameter ={
                                                LgcBase.GetDBParamString("@CompanyID", 50, CompanyID),
                                                LgcBase.GetDBParamString("@ManualBillNo", 50, ManualBillNo),
                                                LgcBase.GetDBParamString("@UserID", 50, UserID),
                                                LgcBase.GetDBParamString("@OutStockID", 50, OutStockID),
                                                LgcBase.GetDBParamString("@InStockID", 50, InStockID),
                                                LgcBase.GetDBParamString("@APPID", 50, OutStockID+APPID)
                };

                    // The creation procedure gets the same parameters as the request path,
                    // including the OutStockID+APPID value that the guard matches.
                    ds = DataAccess.TranRunProc("spQUAVABEX_CreateBillFromQUAVABEX", dbParameter, tran);

                    if (LgcBase.isNull(ds))
                    {
                        tran.Rollback();
                        result.IsOK = false;
                        result.Msg = "产生单据出错,返回空";
                    }
                    else
                    {
                        if (ds.Tables[0].Columns.Contains("BillNo"))
                        {
                            string NewBillNo = ds.Tables[0].Rows[0]["BillNo"].ToString();
                            string BillTypeID = ds.Tables[0].Rows[0]["BillTypeID"].ToString();

                            // When the HA078/HC078 value is "1", the new bill is audited inside
                            // the same transaction. If the audit does not return "1", the bill
                            // creation is rolled back as well and the audit's result is returned
                            // as the message.
                            if ("1" == isCreateMoveReq)
                            {
                                string auditMsg = AuditBillAuto(tran, LgcBase.SysLang, CompanyID, NewBillNo, BillTypeID, UserID);
                                if ("1" != auditMsg)
                                {
                                    tran.Rollback();
                                    result.IsOK = false;
                                    result.Msg = auditMsg;
                                    return result;
                                }
                            }

                            tran.Commit();
                            result.IsOK = true;
                            result.Msg = NewBillNo;
                        }
                        else
                        {
                            tran.Rollback();
                            result.IsOK = false;
                            result.Msg = Util.GetCol0Row0(ds);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike the other creators, this one puts the full exception text, stack trace
                // included, into Msg.
                tran.Rollback();
                result.IsOK = false;
                result.Msg = ex.ToString();
            }
            finally
            {
                DataAccess.Close(conn);
            }
            return result;
        }


        /// <summary>
        /// 出库时库存是否充足的检查
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="OutStockID"></param>
        /// <param name="CurGUID"></param>
        /// <returns></returns>
        public static Model.BaseModel CheckMoveOutInv(string CompanyID, string OutStockID, string SourceBillNo, string CurGUID, string sqlCheckInsert)
        {
            // The returned model is left as created unless a shortage is found; callers read IsOK
            // to decide whether to go on.
            Model.BaseModel result = new Model.BaseModel();
            //检查是否需要做出库
            string sys_HA002 = GetSysParaValue(CompanyID, "H0002");
            // H0002 must be "1" for any check to run; with any other value the method returns at
            // once.
            if ("1" == sys_HA002)
            {
                string sys_HA031 = GetSysParaValue(CompanyID, "H0031");
                bool iscto = false;
                string sqlGetStockType = @"Select StockType From Bas_Stock Where CompanyID = '{0}' And StockID = '{1}'";
                // The out stock's StockType is read before the H0031 tests, because two of them
                // depend on it.
                int StockType = DataAccess.ExecuteScalar<int>(LgcBase.ConnString, string.Format(sqlGetStockType, SF(CompanyID), SF(OutStockID)));
                // H0031 picks which stocks are checked: "0" checks every stock, "2" only stocks
                // with StockType 1, "3" only those with StockType 0, and any other value none.
                // Example: H0031 "2" with StockType 0 leaves iscto false, so no check is made.
                if ("0" == sys_HA031)
                {
                    iscto = true;
                }

                if ("2" == sys_HA031)
                {
                    if (1 == StockType)
                    {
                        iscto = true;
                    }
                }

                if ("3" == sys_HA031)
                {
                    if (StockType == 0)
                    {
                        iscto = true;
                    }
                }
                if (iscto)
                {

                    string sqlGetMaterialID = "Select distinct MaterialID From Sys_CalcProjectData Where CurGUID = '{0}'";
                    // The caller's check rows are inserted first, without a transaction, and then
                    // read back by CurGUID to collect the distinct MaterialIDs.
                    ExecuteNonQuery(sqlCheckInsert);
                    string MaterialIDs = "";
                    DataTable dtMt = ExecuteQuery(string.Format(sqlGetMaterialID, SF(CurGUID)));
                    foreach (DataRow dr in dtMt.Rows)
                    {
                        MaterialIDs += dr["MaterialID"].ToString() + ",";
                    }
                    // The trailing comma is trimmed from the joined list, so rows for M1, M1 and
                    // M2 give "M1,M2" in the order returned.
                    MaterialIDs = MaterialIDs.Trim(',');

                    // The shortage query receives the company, the stock, CurGUID twice, the fixed
                    // type "INV_MOVOUT", the MaterialID list and the source bill number. Any row
                    // it returns is an item and size that fails the check.
                    DataTable CheckInv = ExecuteQuery(string.Format(SQLStr.CheckInvSizeGrid, SF(CompanyID), SF(OutStockID), SF(CurGUID), SF(CurGUID), SF("INV_MOVOUT"), SF(MaterialIDs), SF(SourceBillNo)));

                    // Each returned row adds one line with its MaterialID and SizeName under a
                    // heading line, and IsOK is set false.
                    if (!LgcBase.isNull(CheckInv))
                    {
                        string tempstr = "货品ID[{0}]尺码[{1}]\r\n";
                        result.IsOK = false;
                        result.Msg = "以下货品库存不足:\r\n";
                        foreach (DataRow dr in CheckInv.Rows)
                        {
                            string MaterialID = dr["MaterialID"].ToString();
                            string SizeName = dr["SizeName"].ToString();
                            result.Msg += string.Format(tempstr, MaterialID, SizeName);
                        }

                        return result;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns every system parameter row of the company whose RightTypeCode is '0006', as
        /// code/value pairs.
        /// </summary>
        public static Model.TableModel GetSysPara(string CompanyID)
        {
            Model.TableModel tempModel = new Model.TableModel();
            string strSql = @"
SELECT CompanyID, SysParaCode, SysParaValue
FROM   Sys_ParameterDetail
WHERE  CompanyID = {0}
AND    RightTypeCode = '0006'
";
            tempModel.table = LgcBase.ExecuteQuery(string.Format(strSql, SPF(CompanyID)));
            return tempModel;
        }

        /// <summary>
        /// Reads one parameter value for a company and code through ExecuteScalar; CheckMoveOutInv
        /// uses it for H0002 and H0031.
        /// </summary>
        public static string GetSysParaValue(string CompanyID, string SysParaCode)
        {
            Model.TableModel tempModel = new Model.TableModel();
            string strSql = @"
SELECT SysParaValue
FROM   Sys_ParameterDetail
WHERE  CompanyID = {0}
AND    SysParaCode = {1}
";
            return DataAccess.ExecuteScalar<string>(ConnString, string.Format(strSql, SPF(CompanyID), SPF(SysParaCode)));
        }


        /// <summary>
        /// 判断当前货品有没有与其他操作员进行交叉操作
        /// </summary>
        /// <returns></returns>
        public static Model.BaseModel IsSourceBillOccupied(string CompanyID, string BillNo, string BillTypeID, string Operator)
        {
            // The model comes back unchanged when no sign row exists. When another operator holds
            // the bill, it comes back with IsOK false and that operator's user name; when the
            // caller holds it, the holder's ID is put in Msg. Only the first returned row is
            // compared.
            Model.BaseModel model = new Model.BaseModel();

            //获取来源单据 占用状态 
            string strSql = @"
SELECT a.CompanyID,a.BillNo,a.BillTypeID,a.Operator,b.UserName
FROM QUAVABEX_BillSign a 
LEFT JOIN Sys_User b 
ON a.CompanyID = b.CompanyID AND a.Operator = b.UserID
WHERE a.CompanyID = {0} AND a.BillNo = {1} AND a.BillTypeID = {2}
";
            strSql = string.Format(strSql, SPF(CompanyID), SPF(BillNo), SPF(BillTypeID));
            // Sys_User is left-joined on company and user ID, so a holder without a user row gives
            // an empty user name in the message.
            DataTable dt = DataAccess.ExecDataTableQuery(ConnString, strSql);

            //来源单据已经是占用状态
            if (!LgcBase.isNull(dt))
            {
                //来源单据被其他业务员占用 设置提示信息 返回
                if (!Operator.Equals(dt.Rows[0]["Operator"].ToString()))
                {
                    model.IsOK = false;
                    model.Msg = "当前单据来源单已被操作员[" + dt.Rows[0]["UserName"].ToString() + "]占用,不能再进行操作!";
                }
                else
                {
                    model.Msg = dt.Rows[0]["Operator"].ToString();
                }
            }
            return model;
        }


        /// <summary>
        /// 占用来源单据状态
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="billNo"></param>
        /// <param name="billTypeID"></param>
        /// <param name="Operator"></param>
        /// <returns></returns>
        public static Model.BaseModel OccupySourceBill(string CompanyID, string BillNo, string BillTypeID, string Operator)
        {
            // The row inserted here is the one IsSourceBillOccupied finds by company, bill number
            // and type, which makes Operator the holder. It is stored with SignType '1' and the
            // server's current time.
            Model.BaseModel model = new Model.BaseModel();

            string strSql = @"
INSERT INTO QUAVABEX_BillSign(CompanyID,BillNo,BillTypeID,SignType,Operator,ModifyDTM)
VALUES({0},{1},{2},'1',{3},GETDATE())
";
            strSql = string.Format(strSql, SPF(CompanyID), SPF(BillNo), SPF(BillTypeID), SPF(Operator));

            // A failing insert is caught and returned as IsOK false with the exception text;
            // success leaves IsOK as the new model had it and sets a fixed message.
            try
            {
                DataAccess.ExecuteNonQuery(ConnString, strSql);
                model.Msg = "操作成功!";
            }
            catch (Exception exc)
            {
                model.IsOK = false;
                model.Msg = exc.Message;
            }
            return model;
        }

        /// <summary>
        /// 自动审核单据
        /// </summary>
        /// <param name="tran"></param>
        /// <param name="sysLang"></param>
        /// <param name="CompanyID"></param>
        /// <param name="BillNo"></param>
        /// <param name="BillTypeID"></param>
        /// <param name="Checker"></param>
        /// <returns></returns>
        public static string AuditBillAuto(System.Data.IDbTransaction tran, string sysLang, string CompanyID, string BillNo, string BillTypeID, string Checker)
        {
            string[] OutParaName = { "@RetVal" };
            string[] OutParaType;

            // The audit type is the constant 4 and the language comes from the caller; @RetVal is
            // the in/out parameter whose value is read back below.
            IDbDataParameter[] dbParameters = {
                                    DataAccess.CreateInOutParam<int>("@RetVal", DbType.Int32, 1, -1),   //返回值
                                    DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 100, CompanyID),
					                DataAccess.CreateInParam<string>("@BillNo", DbType.String, 100, BillNo),
                                    DataAccess.CreateInParam<string>("@BillTypeID", DbType.String, 100, BillTypeID),
                                    DataAccess.CreateInParam<string>("@Checker", DbType.String, 100, Checker),
                                    DataAccess.CreateInParam<int>("@AuditType", DbType.String, 100, 4),
                                    DataAccess.CreateInParam<string>("@FormLang", DbType.String, 100, sysLang)
                                };
            // The procedure runs on the caller's transaction, and this method neither commits nor
            // rolls back, leaving that to the caller.
            DataAccess.TranRunProc("spWMS_AuditBillAuto", dbParameters, tran, OutParaName, out OutParaType);

            // The audit passes only when the first returned output value is "1"; a null array or
            // any other value gives "-1".
            if (OutParaType != null && OutParaType[0] == "1")
            {
                return "1";
            }
            return "-1";
        }

        /// <summary>
        /// Runs the audit on its own connection and transaction, commits when the result is "1" and
        /// rolls back otherwise, and returns the result.
        /// </summary>
        public static string AuditBillAuto(string CompanyID, string BillNo, string BillTypeID, string Checker)
        {
            IDbConnection conn = DataAccess.GetConn(LgcBase.ConnString);
            IDbTransaction tran = DataAccess.OpenTrans(conn);
            try
            {
                string result = AuditBillAuto(tran, LgcBase.SysLang, CompanyID, BillNo, BillTypeID, Checker);
                if ("1" == result)
                {
                    tran.Commit();
                }
                else
                {
                    tran.Rollback();
                }
                return result;
            }
            catch (Exception e)
            {
                // On an exception the audit is rolled back. A log line is stored that joins
                // company, bill number, the method name, bill type and the message. The raw
                // message is then returned, so callers that compare with "1" see a failure.
                tran.Rollback();
                SaveErrorLog(LgcBase.ConnString, CompanyID + BillNo + "AuditBillAuto" + BillTypeID + e.Message);
                return e.Message;
            }
            finally
            {
                DataAccess.Close(conn);
            }
        }

        /// <summary>
        /// Writes one row to SDI_Logs with a fresh unique key from Util.timeFormat4Unique and the
        /// database's current time.
        /// </summary>
        public static void SaveErrorLog(string connString, string Message)
        {

            //日志功能 消息 时间
            string strSql = @" INSERT INTO SDI_Logs( LogID, Message, ModifyDTM) VALUES ('{0}', '{1}', getdate()) ";

            string NewKey = Util.timeFormat4Unique();
            if (Message == null)
            {
                Message = "";
            }
            // Messages are cut to their first 2000 characters: a 2500-character message keeps
            // 2000, and one of exactly 2000 is unchanged. A null message is stored as an empty
            // one.
            if (Message.Length >= 2000)
            {
                Message = Message.Substring(0, 2000);
            }

            DataAccess.ExecuteNonQuery(connString, string.Format(strSql, NewKey, SF(Message)));
        }


        /// <summary>
        /// 储位调整
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="StockID"></param>
        /// <param name="MoveType"></param>
        /// <param name="PersonnelID"></param>
        /// <param name="UserID"></param>
        /// <param name="WaveBillNo"></param>
        /// <param name="table"></param>
        /// <returns></returns>
        public static Model.BaseModel SubmitStorerAdjust(string CompanyID, string StockID, string MoveType, string PersonnelID, string UserID, string WaveBillNo, List<string[]> table)
        {
            // result is changed only on failure; a committed adjustment returns the new model with
            // its initial IsOK and Msg.
            Model.BaseModel result = new Model.BaseModel();

            // Each row moves a quantity of one material and size from an old storage location to a
            // new one. MaterialID, SizeID and Qty are NOT NULL, and the table exists only in the
            // transaction's session for the procedure below.
            string createSql = @"CREATE TABLE #StorerInvMove( OldStorerID VARCHAR(20),OldStorerCode VARCHAR(20),NewStorerID VARCHAR(20),NewStorerCode VARCHAR(20),  MaterialID VARCHAR(20) not null, SizeID VARCHAR(20)  not null, Qty int  not null);";

            string sql = @"INSERT INTO #StorerInvMove( OldStorerID, OldStorerCode, NewStorerID, NewStorerCode, MaterialID, SizeID, Qty) VALUES ('{0}', '{1}', '{2}', '{3}', '{4}', '{5}', {6} );";

            StringBuilder strSQL = new StringBuilder();

            // Rows are [old ID, old code, new ID, new code, MaterialID, SizeID, quantity]; the
            // quantity goes unquoted into the int column.
            for (int i = 0; i < table.Count; i++)
            {
                string[] s = table[i];
                string OldStorerID = s[0];
                string OldStorerCode = s[1];
                string NewStorerID = s[2];
                string NewStorerCode = s[3];
                string MaterialID = s[4];
                string SizeID = s[5];
                string Qty = s[6];
                strSQL.AppendFormat(sql, SF(OldStorerID), SF(OldStorerCode), SF(NewStorerID), SF(NewStorerCode), SF(MaterialID), SF(SizeID), SF(Qty));
            }

            DataSet ds;
            IDbConnection conn = DataAccess.GetConn(LgcBase.ConnString);

            try
            {
                IDbTransaction tran = DataAccess.OpenTrans(conn);

                int rowCount = 0;

                try
                {

                    rowCount = DataAccess.TranExecuteNonQuery(tran, createSql);
                    rowCount += DataAccess.TranExecuteNonQuery(tran, strSQL.ToString());

                    // MoveType is parsed inside the try, so a non-numeric value throws
                    // FormatException; this is caught, the temp-table inserts are rolled back, and
                    // the exception message is returned.
                    IDbDataParameter[] dbParameter ={
                                                LgcBase.GetDBParamString("@CompanyID", 10, CompanyID),
                                                LgcBase.GetDBParamString("@StockID", 20, StockID),
                                                LgcBase.GetDBParamInt("@MoveType", int.Parse(MoveType)),
                                                LgcBase.GetDBParamString("@PersonnelID", 20, PersonnelID),
                                                LgcBase.GetDBParamString("@UserID", 20, UserID),
                                                LgcBase.GetDBParamString("@WaveBillNo", 20, WaveBillNo)
                                            };


                    ds = DataAccess.TranRunProc("spEWMS_Inv_StorerAdjust2", dbParameter, tran);

                    // Any DataSet that isNull does not flag is committed without looking at its
                    // contents, unlike the bill creators, which test for a NewBillNo column.
                    if (LgcBase.isNull(ds))
                    {
                        tran.Rollback();
                        result.IsOK = false;
                        result.Msg = "储位调整失败";
                    }
                    else
                    {
                        tran.Commit();
                    }
                }
                catch (Exception ex)
                {
                    tran.Rollback();
                    result.IsOK = false;
                    result.Msg = ex.Message;
                }
                finally
                {
                    DataAccess.Close(conn);
                }
            }
            finally
            {
                if (conn != null) conn.Dispose();
            }

            return result;
        }


        /// <summary>
        /// 货品多尺码批量库位调整
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="StockID"></param>
        /// <param name="MoveType"></param>
        /// <param name="PersonnelID"></param>
        /// <param name="UserID"></param>
        /// <param name="WaveBillNo"></param>
        /// <param name="table"></param>
        /// <returns></returns>
        public static Model.BaseModel SubmitSizeAdjust(string CompanyID, string StockID, string OldStorerID, string NewStorerID, string MoveType, string PersonnelID, string UserID, string WaveBillNo, List<string[]> table)
        {
            // Works like SubmitStorerAdjust, except that the old and new storer IDs are passed
            // once as parameters. The rows carry only MaterialID, SizeID and quantity, in wider
            // VARCHAR(60) columns.
            Model.BaseModel result = new Model.BaseModel();

            string createSql = @"CREATE TABLE #StorerInvMove( MaterialID VARCHAR(60) not null, SizeID VARCHAR(60)  not null, Qty int  not null) ;";

            string sql = @"INSERT INTO #StorerInvMove( MaterialID, SizeID, Qty) VALUES ( '{0}', '{1}', {2} );";

            StringBuilder strSQL = new StringBuilder();

            for (int i = 0; i < table.Count; i++)
            {
                string[] s = table[i];
                string MaterialID = s[0];
                string SizeID = s[1];
                string Qty = s[2];
                strSQL.AppendFormat(sql, SF(MaterialID), SF(SizeID), SF(Qty));
            }

            DataSet ds;

            IDbConnection conn = DataAccess.GetConn(LgcBase.ConnString);

            try
            {
                IDbTransaction tran = DataAccess.OpenTrans(conn);

                int rowCount = 0;

                try
                {
                    rowCount = DataAccess.TranExecuteNonQuery(tran, createSql);
                    rowCount += DataAccess.TranExecuteNonQuery(tran, strSQL.ToString());

                    // MoveType is parsed here as in SubmitStorerAdjust, and a FormatException ends
                    // in rollback with its message returned.
                    IDbDataParameter[] dbParameter ={
                                                LgcBase.GetDBParamString("@CompanyID", 10, CompanyID),
                                                LgcBase.GetDBParamString("@StockID", 20, StockID),
                                                LgcBase.GetDBParamString("@OldStorerID", 20, OldStorerID),
                                                LgcBase.GetDBParamString("@NewStorerID", 20, NewStorerID),
                                                LgcBase.GetDBParamInt("@MoveType", int.Parse(MoveType)),
                                                LgcBase.GetDBParamString("@PersonnelID", 20, PersonnelID),
                                                LgcBase.GetDBParamString("@UserID", 20, UserID),
                                                LgcBase.GetDBParamString("@WaveBillNo", 20, WaveBillNo)
                                            };

                    ds = DataAccess.TranRunProc("spEWMS_Inv_StorerMaterialAdjust", dbParameter, tran);

                    // As in SubmitStorerAdjust, a DataSet that isNull does not flag is committed
                    // without checking its columns; only a flagged one counts as a failure.
                    if (LgcBase.isNull(ds))
                    {
                        tran.Rollback();
                        result.IsOK = false;
                        result.Msg = "多尺码调整失败";
                    }
                    else
                    {
                        tran.Commit();

                    }
                }
                catch (Exception ex)
                {
                    tran.Rollback();
                    result.IsOK = false;
                    result.Msg = ex.Message;
                }
                finally
                {
                    DataAccess.Close(conn);
                }
            }
            finally
            {
                if (conn != null) conn.Dispose();
            }

            return result;
        }
    }
}
