/*
 * Looks up customers and barcoded products and submits a bill built from scanned lines.
 * getCustomer and getProByBarcode each run one parameterized query and return its table, while
 * doSubmit loads barcodes and quantities into a temporary table and calls a stored procedure
 * within one transaction on a single connection, returning the procedure's first table and first
 * cell as the result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

using DBACCESS;
using FenbeRel.Model;

namespace FenbeRel
{
    public class LgcspotsSales : LgcBase
    {
        /// <summary>
        /// Code and name are substring matches; a null or empty value becomes the pattern %%, which
        /// matches every non-null value. Only enabled customers of one fixed CompanyID in language
        /// 0 are returned.
        /// </summary>
        public static TableModel getCustomer(string code, string name)
        {
            TableModel ret = new TableModel();
            string query_sql = @"Select VendCustID, VendCustCode,VendCustName
From (Select a.CompanyID, a.CompanyName, a.TempCompanyID, a.VendCustID, a.VendCustCode, a.VendCustName,
a.ShortName, a.ForeignName, b.VendCustCode as ParentCode, a.ParentID, b.VendCustName as ParentName, a.FullParentID, a.IsDetail, a.Level,
a.FullName, a.AreaID, a.AreaName, a.AreaFullName, a.CustPropertyValue, a.LinkMan, a.Zip, a.Telephone, a.Fax, a.Email, a.Http, a.FicPerson,
a.License, a.TaxCode, a.RegisterBank, a.BankAccount, a.Remark, a.IsVendor, a.IsCustomer, a.AllowUsed, a.ModifyDTM, a.ShopCount,
a.OperationAreaFullName, a.OperationAreaID, a.OperationAreaName, a.VendCustType, c.StateName as VendCustTypeName, a.OrderPriceMode,
a.OrderPriceModeName, a.InsideCompanyID,  a.InsideCompanyName, a.PersonnelID, a.PersonnelName, a.SettleTypeID, a.SettleTypeName, a.SalStruID, a.SalStruName,
a.InvStruID, a.InvStruName, a.TransportMethodID, a.TransportMethodName, a.CustTypeID, a.CustTypeInfoName, a.CheckState, a.CustStateID, a.CustStateInfoName,
a.ChainNo, a.CustomerTypeFullParentID, a.CustomerTypeID, a.CustomerTypeName, a.CustomerTypeParentID, a.LockState, a.SyncState, a.CustLevelID, a.CustLevelInfoName,
a.GoodsAddress, a.Flag, d.StateName as FlagName,
a.DealInKind, a.AmtCalcModeID, a.AmtCalcModeName, a.InvoiceDecimal, a.PriceDecimalDigits, a.AmtDecimalDigits, a.Address, a.StartDate, a.SettleMentDate,
a.IsBuy, a.IsQuality, a.CustCheckState, a.ProIsVendor, a.InvoiceTypeName, a.ProIsCustomer, a.CustProperty, a.Creator, us.UserCode as CreatorCode, us.UserName as CreatorName, a.IsFinance,
a.InvoiceTypeID, a.Checker, a.CheckDate, a.ProAllowUsed, a.DepartMentID, a.DepartMentCode, a.DepartMentName, a.TaxRate, a.BankCode, a.OrganBookID, a.OrganBookName, a.OrganBookCode,
a.AccountID, a.AccountName, a.AccountCode,
a.CheckItemTypeID, a.CheckItemTypeName, a.CustType, a.CustTypeName, a.IsDisuseCredit, a.GoodsOrder, a.GoodsRatio, a.ThePriceRule, a.Lan
FROM vwSD_CustomerManerage a
Left Join Bas_InterCompany as b On a.Lan = b.Lan And a.ParentID = b.VendCustID
Left Join(Select StateId, StateType, CNStateName as StateName From Sys_State Where StateFixFlag = 'VendCustType') as c On a.VendCustType = c.StateType
Left Join(Select StateId, StateType, CNStateName as StateName From Sys_State Where StateFixFlag = 'Flag') as d On a.Flag = d.StateType
Left Join Sys_User as us On a.Creator = us.UserID
) a Where Lan = 0
And CompanyID = 'HK' AND a.AllowUsed = 1 AND IsCustomer = 1
 AND  a.VendCustCode LIKE '%' + @Code + '%' AND a.VendCustName LIKE '%' + @Name + '%'";
            IDbDataParameter[] parameters = new IDbDataParameter[] {
                GetDBParamString("@Code", 0, code ?? ""),
                GetDBParamString("@Name", 0, name ?? ""),
            };
            DataTable dtb = ExecuteQuery(query_sql, parameters);
            ret.table = dtb;
            return ret;
        }

        /// <summary>
        /// Joins SD_Mat_MaterialSize to itself to find the material and size owning the barcode,
        /// and returns qty as the literal '1' in every row; a null barcode is bound as an empty
        /// string.
        /// </summary>
        public static TableModel getProByBarcode( string barcode)
        {
            TableModel ret = new TableModel();
            string query_sql = @"SELECT a.MaterialID,c.SizeID, c.SizeName,b.MaterialCode,b.MaterialShortName,d.BarCode,'1' as qty  " +
                "FROM SD_Mat_MaterialSize a inner JOIN SD_Mat_Material b ON a.MaterialID=b.MaterialID " +
                "LEFT JOIN SD_Mat_Size c ON a.SizeID=c.SizeID " +
                "inner JOIN SD_Mat_MaterialSize d ON a.MaterialID=d.MaterialID AND c.SizeID=d.SizeID " +
                "WHERE d.BarCode=@BarCode;";
            IDbDataParameter[] parameters = new IDbDataParameter[] {
                GetDBParamString("@BarCode", 0, barcode ?? ""),
            };
            DataTable dtb = ExecuteQuery(query_sql, parameters);
            ret.table = dtb;
            return ret;
        }

        /// <summary>
        /// arr must hold at least seven header values in the order read below, or indexing throws
        /// before any connection is opened; each entry of table after the first supplies a barcode
        /// at index 0 and a quantity at index 1.
        /// </summary>
        public static TableModel doSubmit(string[] arr,List<string[]> table)
        {
            string CompanyID = arr[0];
            string PersonnelID = arr[1];
            string VendCustID = arr[2];
            string StockID = arr[3];
            string ManualBillNo = arr[4];
            string Operator = arr[5];
            string AppNo = arr[6];
            TableModel ret = new TableModel();

            string create_table = " CREATE TABLE #tm( BarCode varchar(50),Qty integer,Sequence varchar(50))";
            string insert_base = "INSERT INTO #tm(BarCode, Qty,Sequence) VALUES({0},{1},{2});";
            StringBuilder strbuld = new StringBuilder();
            // The loop starts at 1, so table's first entry is never inserted; the index becomes a
            // four-digit Sequence, e.g. i = 7 gives "0007".
            for (int i = 1; i < table.Count; i++)
            {
                string[] detail = table[i];
                string BarCode = detail[0];
                string Qty = detail[1];
                // Values go into the SQL text through SPF rather than as parameters, and all
                // inserts form one batch.
                strbuld.AppendFormat(insert_base,SPF(BarCode), SPF(Qty), SPF(i.ToString().PadLeft(4, '0')));
            }

            // A temporary table lives only in its connection's session, so creating it, filling it
            // and running the procedure must all share this transaction on conn.
            IDbConnection conn = DataAccess.GetConn(ConnString);
            IDbTransaction tran = DataAccess.OpenTrans(conn);
            try
            {
                DataAccess.TranExecuteNonQuery(tran, create_table);
                DataAccess.TranExecuteNonQuery(tran, strbuld.ToString());
                IDbDataParameter[] parameters = new IDbDataParameter[] {
                    DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 0, CompanyID),
                    DataAccess.CreateInParam<string>("@PersonnelID", DbType.String, 0, PersonnelID),
                    DataAccess.CreateInParam<string>("@VendCustID", DbType.String, 0, VendCustID),
                    DataAccess.CreateInParam<string>("@StockID", DbType.String, 0, StockID),
                    DataAccess.CreateInParam<string>("@ManualBillNo", DbType.String, 0, ManualBillNo),
                    DataAccess.CreateInParam<string>("@Operator", DbType.String, 0, Operator),
                    DataAccess.CreateInParam<string>("@AppNo", DbType.String, 0, AppNo)
                    };
                // The scanned lines are not among the parameters; at this point they exist only in
                // #tm.
                DataSet ds = DataAccess.TranRunProc("spQUAVABEX_CreateBillFromQUAVABEX_Spots", parameters, tran);
                ret.IsOK = true;

                ret.IsAsk = true;
                ret.table = ds.Tables[0];
                // Msg takes the first cell of the procedure's first result table, and IsAsk is set
                // only on this success path.
                ret.Msg = Util.GetCol0Row0(ret.table);

                tran.Commit();
            }
            catch (Exception e)
            {
                // A failure in the create, the insert batch or the procedure undoes all of them,
                // and the exception message is returned with IsOK false.
                tran.Rollback();
                ret.IsOK = false;
                ret.Msg = e.Message;
            }
            finally
            {
                // The connection is closed whether the transaction committed or rolled back.
                DataAccess.Close(conn);
            }
            return ret;
        }
    }
}
