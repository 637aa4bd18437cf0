/*
 * Static data routines for warehouse screens. Most methods build either a SQL string or a
 * stored-procedure parameter list from positional string arrays or arguments, run it through
 * DataAccess, and return a DataTable or a BaseModel/TableModel carrying a flag and a message. The
 * read paths cover state and area lookups, storers, stocks, printers, module rights, stock
 * quantities, barcodes and box checks. The write paths save picking-group data, append or delete
 * stock-check scan logs, and record box changes. Values reach the SQL in three ways: through SF
 * inside quoted placeholders, through SPF into unquoted placeholders, or as bound IDbDataParameter
 * objects. The class keeps no state of its own, and SaveCheckTaskDetail is the only method that
 * wraps its batch in an explicit transaction.
 */
using System.Collections.Generic;
using BrivoVio.Model;
using System.Text;
using System;
using System.Data;
using DBACCESS;

namespace BrivoVio
{
    /// <summary>
    /// Every member is static. Methods that take a string[] read their inputs by fixed position, so
    /// callers must fill the array in the order each method indexes it.
    /// </summary>
    public class Lgc_WMS_Comm : LgcBase
    {
        /// <summary>
        /// Returns every column of the Sys_State rows chosen by the StateFixFlag filter written
        /// into the literal SQL; no parameters are bound.
        /// </summary>
        public static DataTable GetSysState_TaskType_WmsTaskStatus()
        {
            string strSql = @"Select * From Sys_State where StateFixFlag like '%wms%' or StateFixFlag='TaskType' or StateFixFlag='ProjectType'and AllowUsed = 1";
            return DataAccess.ExecDataTableQuery(ConnString, strSql);
        }

        /// <summary>
        /// Returns extent-code state rows limited to the three listed StateId values, with a
        /// constant IsSelect column of 0 placed before the table's own columns.
        /// </summary>
        public static DataTable GetWMSArea()
        {
            string strSql = @"
Select 0 IsSelect,* From Sys_State where StateFixFlag  = 'ExtentCode' and StateId in('0','1','4')
";
            return DataAccess.ExecDataTableQuery(ConnString, strSql);
        }

        public static DataTable GetWMSZone(string[] arr)
        {
            // arr[0] is the company and arr[1] the stock; the result is the sub-area rows for that
            // pair, each led by IsSelect = 0.
            string companyID = arr[0];
            string stockID = arr[1];
            
            string strSql = @"
Select 0 IsSelect,* From Wms_Bas_SubArea where CompanyID='{0}' AND StockID='{1}'
";
            return DataAccess.ExecDataTableQuery(ConnString,
                string.Format(strSql, SF(companyID), SF(stockID)));
        }

        /// <summary>
        /// 根据客户代码 得到客户ID  是否存在
        /// </summary>
        /// <param name="arr">公司ID,库别ID,客户代码</param>
        /// <returns></returns>
        public static BaseModel GetWMSStorer(string[] arr)
        {
            // Looks up an enabled storer by code within the company and stock. On a hit, IsAsk and
            // IsOK are both true and Msg carries the StorerID of the first row. On a miss, both
            // flags are false and Msg stays as the new model set it.
            BaseModel msg = new BaseModel();
            string companyID = arr[0];
            string stockID = arr[1];
            string storerCode = arr[2];
            // The self-join on ParentStorerID supplies the parent's code. When no parent row
            // matches, the CASE falls back to the storer's own code, so a storer without a parent
            // still gets a ParentStorerCode.
            string strSql =
@"
SELECT a.CompanyID, a.StockID, a.StorerID, a.StorerCode, a.StorerName, a.ParentStorerID, a.SubAreaID, a.PassagewayID, a.StorerKind,
       a.ExtentCode,Case When b.StorerCode is null then a.StorerCode else b.StorerCode end ParentStorerCode, a.AllowUsed
FROM   Wms_Bas_Storer a
       LEFT JOIN Wms_Bas_Storer b
         ON b.CompanyID = a.CompanyID
         AND b.StorerID = a.ParentStorerID
WHERE  a.CompanyID = '{0}' And a.StockID = '{1}' And a.AllowUsed = 1 AND a.StorerCode = '{2}'
Order by StorerCode
";
            DataTable dt = DataAccess.ExecDataTableQuery(ConnString, string.Format(strSql, SF(companyID), SF(stockID), SF(storerCode)));
            // Only the first row is read, so if several rows share the code, the one the ORDER BY
            // puts first wins.
            if (dt.Rows.Count > 0)
            {
                msg.IsAsk = true;
                msg.IsOK = true;
                msg.Msg = dt.Rows[0]["StorerID"].ToString();
            }
            else
            {
                msg.IsAsk = false;
                msg.IsOK = false;
            }


            return msg;
        }


        public static DataTable GetWMSSDStock(string[] arr)
        {
            // Lists the stocks mapped to the given stock through vwWMS_StockDetail: a.StockID
            // picks the source, and SDStockID is joined to bas_stock for code and name.
            string companyID = arr[0];
            string StockID = arr[1];
            
            string strSql = @"
Select 0 IsSelect, b.StockID,b.StockCode,b.StockName From vwWMS_StockDetail a
inner join bas_stock b on a.SDStockID = b.StockID
Where a.StockID = '{0}'
";
            return DataAccess.ExecDataTableQuery(ConnString,
                string.Format(strSql, SF(StockID)));
        }


        /// <summary>
        /// 根据stockID得到可存放的库别 
        /// </summary>
        /// <param name="arr"></param>
        /// <returns></returns>
        public static DataTable GetWMSSDStock1(string[] arr)
        {
            string companyID = arr[0];
            string StockID = arr[1];
            string IsStorer = arr[2];
            // arr[2] is formatted into {1} without quotes around it, so it must be either empty or
            // a complete SQL fragment, such as an extra AND condition that follows the AllowUsed
            // filter.
            string strSql = @"
Select 0 IsSelect, b.StockID,b.StockCode,b.StockName From vwWMS_StockDetail a
inner join bas_stock b on a.SDStockID = b.StockID
Where a.StockID = '{0}' and  b.AllowUsed = 1 {1} 
";
            return DataAccess.ExecDataTableQuery(ConnString, string.Format(strSql, SF(StockID), IsStorer));
        }

        /// <summary>
        /// 得到无箱头库存编码不是用作库存调整的Stock
        /// </summary>
        /// <param name="arr"></param>
        /// <returns></returns>
        public static DataTable GetOtherSDStock(string[] arr)
        {
            string companyID = arr[0];
            string IsStorer = arr[1]; 
            string StockCode = arr[2];
            // Returns stocks that appear in Wms_Bas_BoxPrefixDetailStock for the company, are
            // enabled, have IsStorer 0 or null, and are not coded OOSS. arr[2] is appended
            // verbatim at {1} as further conditions.
            string strSql = @"
Select 0 IsSelect, b.StockID,b.StockCode,b.StockName From Bas_Stock b
INNER JOIN Wms_Bas_BoxPrefixDetailStock a on a.CompanyID = b.CompanyID and a.StockID = b.Stockid
Where a.CompanyID = '{0}' and b.AllowUsed = 1 and isnull(b.IsStorer,0) = 0 and b.StockCode <> 'OOSS' {1}
";
            return DataAccess.ExecDataTableQuery(ConnString, string.Format(strSql, SF(companyID), StockCode));
        }

        /// <summary>
        /// 取得某用户模块权限
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="UserID"></param>
        /// <returns></returns>
        private static DataTable GetModuleRight(string CompanyID, string UserID)
        {
            // The module codes form one string of quoted, comma-separated names. It travels as a
            // single @ModuleCode value, and spWMS_GetModuleRight decides how that value is used.
            string strModuleCode = @"'Wms_Adjustment_Log','Wms_Bas_BoxPrefix','Wms_Bas_BoxSize','Wms_Bas_Cart','Wms_Bas_Passway','Wms_Bas_ScanTable','Wms_Bas_Stock','Wms_Bas_SubArea','WMS_BatchSelPersGroup','WMS_BatchSelShopToExp','WMS_Bill_PackRecipient','WMS_BillModify','WMS_InvSizeAjust','WMS_LoadCarTran','WMS_LookUpStorerQty','WMS_MaterialBarCode','WMS_MaterialBoxUp','WMS_MaterialCrStock','WMS_MaterialCrStockConfirm','WMS_MaterialOutConfirm','WMS_MaterialOutConfirmBox','WMS_MaterialOutTran','WMS_MaterialPick','WMS_MaterialPick2','WMS_MaterialRecConfirm','WMS_MaterialSowScan','WMS_MaterialSowScan2','WMS_MaterialStoreCheck','WMS_MaterialStorerMv','WMS_MaterialStorerMvCn','WMS_MaterialStyleMeg','WMS_MaterialStyleRec','WMS_MgPersGuide','Wms_Oper_RecBoxAdj','WMS_OutTranBoxBillNo','WMS_PersonTaskGroup','WMS_PersonTaskList','WMS_PrintBoxCode','WMS_PrintExpressSingle','WMS_PrintExpressSingleQuery','WMS_PrintParamSet','WMS_PrintSowList','WMS_ProjectGuide','Wms_PutShelfLog','WMS_RecCheckDetail','WMS_SendSowingInfo','WMS_StoreCheckConfirm','Wms_StoreMoveDwLog','Wms_StoreMoveInv','Wms_StoreMoveSize','Wms_StoreMoveUpLog','WMS_StorerDown','WMS_StorerUp','WMS_SyncData','WMS_SyncData_POS','WMS_SyncData_POSUpLoad','WMS_TaskGroup','WMS_TaskProjectList'";

            IDbDataParameter[] parms = new IDbDataParameter[3];
            parms[0] = DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 0, CompanyID);
            parms[1] = DataAccess.CreateInParam<string>("@UserID", DbType.String, 0, UserID);
            parms[2] = DataAccess.CreateInParam<string>("@ModuleCode", DbType.String, 0, strModuleCode);

            DataSet ds = DataAccess.RunProc(ConnString, parms, "spWMS_GetModuleRight");
            DataTable dt = null;
            // Only the first result set is used; a null DataSet, or one with no tables, yields
            // null.
            if (ds != null && ds.Tables.Count > 0) dt = ds.Tables[0];

            return dt;
        }

        /// <summary>
        /// 取得某用户模块权限
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="UserID"></param>
        /// <returns></returns>
        public static BaseModel GetModuleRight2(string CompanyID, string UserID)
        {
            // Splits the user's rights into two comma-joined module-code lists: MsgList[0] holds
            // modules with a Browse right and MsgList[1] those with an Edit right. For example,
            // rows (A, Browse), (B, Browse) and (B, Edit) give "A,B" and "B". When no row matches,
            // that entry is an empty string.
            BaseModel bm = new BaseModel();
            DataTable dt = GetModuleRight(CompanyID, UserID);
            DataRow[] drs = dt.Select("FuncItemID = 'Browse'");
            string MCBro = "";

            foreach (DataRow dr in drs)
            {
                MCBro = MCBro + dr["ModuleCode"] + ",";
            }

            DataRow[] drs1 = dt.Select("FuncItemID = 'Edit'");
            string MCEdit = "";
            foreach (DataRow dr1 in drs1)
            {
                MCEdit = MCEdit + dr1["ModuleCode"] + ",";
            }
            // Each loop leaves a trailing comma, which Trim(',') removes (along with any leading
            // one) before the lists are stored.
            MCBro = MCBro.Trim(',');
            MCEdit = MCEdit.Trim(',');
            bm.MsgList.Add(MCBro);
            bm.MsgList.Add(MCEdit);
            return bm;
        }

        /// <summary>
        /// 得到公司所有可用的的库存列表
        /// </summary>
        /// <param name="CompanyID">公司ID</param>
        /// <returns>库存列表</returns>
        public static DataTable GetStockList(string CompanyID)
        {
            // IsStorer=1 narrows the view to stocks flagged that way. The company is bound as a
            // parameter, not formatted into the text.
            string strSql = @"Select StockID,StockCode,StockName From vwWms_Stock where IsStorer=1  and CompanyID=@CompanyID";
            IDbDataParameter[] parms = new IDbDataParameter[1];
            parms[0] = DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 0, CompanyID);
            DataSet ds = DataAccess.ExecDataSetQuery(ConnString, strSql, parms);
            DataTable dt = null;
            // Returns null when the query yields no DataSet or no table, so callers must test for
            // null as well as for zero rows.
            if (ds != null && ds.Tables.Count > 0) dt = ds.Tables[0];

            return dt;
        }

        /// <summary>
        /// 得到公司下某库别打印机
        /// </summary>
        /// <param name="CompanyID">公司ID</param>
        /// <param name="StockID">库别ID</param>
        /// <returns></returns>
        public static DataTable GetPrinterList(string CompanyID, string StockID)
        {
            // Returns the ID and code of enabled print points for the company and stock, or null
            // when no table comes back.
            string strSql = @"Select PrintPointID,PrintPointCode From Wms_Bas_PrintPoint where AllowUsed=1  and CompanyID = @CompanyID and StockID = @StockID";
            IDbDataParameter[] parms = new IDbDataParameter[2];
            parms[0] = DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 0, CompanyID);
            parms[1] = DataAccess.CreateInParam<string>("@StockID", DbType.String, 0, StockID);
            DataSet ds = DataAccess.ExecDataSetQuery(ConnString, strSql, parms);
            DataTable dt = null;
            if (ds != null && ds.Tables.Count > 0) dt = ds.Tables[0];
            return dt;
        }

        /// <summary>
        /// 2.无箱号装货组长任务已领取列表查询
        /// </summary>
        /// <param name="arParameter"></param>
        /// <returns></returns>
        public static DataTable ExecWMS_GetTaskProjectData(string connString,string sysLang,string[] arParameter)
        {
            IDbDataParameter[] parms = new IDbDataParameter[5];
            // The array positions are CompanyID, BillTypeID, PersonnelID and StockID. The language
            // code arrives as a separate argument and is bound as @FormLang with size 10.
            parms[0] = DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 100, arParameter[0].ToString());
            parms[1] = DataAccess.CreateInParam<string>("@BillTypeID", DbType.String, 0, arParameter[1].ToString());
            parms[2] = DataAccess.CreateInParam<string>("@PersonnelID", DbType.String, 0, arParameter[2].ToString());
            parms[3] = DataAccess.CreateInParam<string>("@StockID", DbType.String, 0, arParameter[3].ToString());
            parms[4] = DataAccess.CreateInParam<string>("@FormLang", DbType.String, 10, sysLang);
            DataSet ds = null;
            DataTable dt = null;
            try
            {
                // Runs against the connString argument rather than the class's ConnString, so the
                // caller chooses the database.
                ds = DataAccess.RunProc(connString, parms, "spWMS_GetTaskProjectData");
                // A result is accepted only when the procedure returns exactly one table. Any
                // other table count, or an exception from the call (which is caught), leaves dt
                // null, so null covers both outcomes.
                if (ds != null && ds.Tables.Count == 1)
                {
                    dt = ds.Tables[0];
                }
                else
                {
                    dt = null;
                }
            }
            catch (Exception)
            {
            }
           return dt;
        }

        /// <summary>
        /// 大采购无箱号多单捡货-表头查询
        /// </summary>
        /// <param name="arrParameter"></param>
        /// <returns></returns>
        public static System.Data.DataTable GetProjectBill(string[] arrParameter)
        {
            // Forwards the first four array elements, in order, to WMS_ScanParam.GetProjectBill; a
            // shorter array throws IndexOutOfRangeException here.
            return WMS_ScanParam.GetProjectBill(arrParameter[0], arrParameter[1], arrParameter[2], arrParameter[3]);
        }

        /// <summary>
        /// 大采购无箱号多单捡货-库位校验列表查询
        /// </summary>
        /// <param name="arrParameter"></param>
        /// <returns></returns>
        public static DataTable GetPickTaskCheckData(string[] arrParameter)
        {
            // Forwards the first four array elements, in order, to
            // WMS_ScanParam.GetPickTaskCheckData.
            return WMS_ScanParam.GetPickTaskCheckData(arrParameter[0], arrParameter[1], arrParameter[2], arrParameter[3]);
        }

        /// <summary>
        /// 大采购无箱号多单捡货-校验单据列表查询
        /// </summary>
        /// <param name="arrParameter"></param>
        /// <returns></returns>
        public static DataTable GetCheckSourceBillNo(string[] arrParameter)
        {
            // Forwards five array elements, in order, to WMS_ScanParam.GetCheckSourceBillNo, so
            // the array needs at least five entries.
            return WMS_ScanParam.GetCheckSourceBillNo(arrParameter[0], arrParameter[1], arrParameter[2], arrParameter[3], arrParameter[4]);
        }

        /// <summary>
        /// 大采购无箱号多单捡货-捡货单据列表查询
        /// </summary>
        /// <param name="arrParameter"></param>
        /// <returns></returns>
        public static DataTable GetSourceBillNo(string[] arrParameter)
        { 
            // Throws before any database work when CheckArrStrLength does not accept the array for
            // five entries.
            if (!CheckArrStrLength(arrParameter, 5))
                throw new Exception("参数为空或缺少");

            IDbDataParameter[] parms = new IDbDataParameter[6];
            parms[0] = DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 0, arrParameter[0]);
            parms[1] = DataAccess.CreateInParam<string>("@BillNo", DbType.String, 0, arrParameter[1]);
            parms[2] = DataAccess.CreateInParam<string>("@BillTypeID", DbType.String, 0, arrParameter[2]);
            parms[3] = DataAccess.CreateInParam<string>("@PersonnelID", DbType.String, 0, arrParameter[3]);
            parms[4] = DataAccess.CreateInParam<string>("@StockID", DbType.String, 0, arrParameter[4]);
            // The form language is fixed to CN for this query, whereas ExecWMS_GetTaskProjectData
            // takes it from the caller.
            parms[5] = DataAccess.CreateInParam<string>("@FormLang", DbType.String, 0, "CN");

            DataSet ds = DataAccess.RunProc(ConnString, parms, "spWMS_GetTaskProjectSourceBillNo");
            DataTable dt = null;
            if (ds != null && ds.Tables.Count > 0) dt = ds.Tables[0];
            return dt;
        }


        public static DataTable GetExpressList(string CompanyID)
        {
            // Lists intercompany partners whose parameter row for this company has a VendProperty
            // containing the character 4, returning ShortName as VendCustName.
            string strSql =@"
SELECT a.VendCustID, a.VendCustCode, ShortName VendCustName
FROM   Bas_InterCompany a
       INNER JOIN Bas_InterCompanyParam b
         ON a.VendCustID = b.VendCustID
WHERE  b.CompanyID = '{0}' AND ( b.VendProperty LIKE '%4%' ) ";
            string sql = string.Format(strSql, SF(CompanyID));

            return DataAccess.ExecDataTableQuery(ConnString, sql);
        }

        public static DataTable GetSubAreaList(string CompanyID, string StockID)
        {
            // A null stock becomes an empty string so that string.Format has a value for the
            // StockID placeholder.
            if (StockID == null)
                StockID = "";

            string strSql = @"select SubAreaID,SubAreaCode,StockID from  Wms_Bas_SubArea where CompanyID='{0}'and StockID='{1}'";
            string sql = string.Format(strSql, SF(CompanyID), SF(StockID));

            return DataAccess.ExecDataTableQuery(ConnString, sql);
        }

        public static DataTable GetPassWayList(string CompanyID, string StockID)
        {
            // A null stock becomes an empty string before formatting, as in GetSubAreaList.
            if (StockID == null)
                StockID = "";

            string strSql = @"select PasswayID,PasswayCode,StockID from  Wms_Bas_Passway where CompanyID='{0}' and StockID='{1}'";
            string sql = string.Format(strSql, SF(CompanyID), SF(StockID)); 
            return DataAccess.ExecDataTableQuery(ConnString, sql);
        }

        public static DataTable GetERPSysParam(string CompanyID)
        {
            // Reads all parameter-detail rows for the company whose code begins with WM, H003 or
            // H004; the company is a bound parameter of size 50.
            string sql = @"
SELECT *
FROM   Sys_ParameterDetail
WHERE  CompanyID = @CompanyID
AND    (SysParaCode LIKE 'WM%'
OR      SysParaCode LIKE 'H003%'
OR      SysParaCode LIKE 'H004%')
";
            IDbDataParameter[] pms = new IDbDataParameter[] {
                GetDBParamString("@CompanyID", 50,CompanyID)
            };

            return ExecutQuery(sql, pms);
        }

        public static DataTable GetERPConfig(string CompanyID, string SysType)
        {
            // Returns only the OneKeyPick and OneKeyReceipt key/value pairs for the company and
            // system type, as Ckey/CValue rows.
            string sql = @"
SELECT Ckey, CValue
FROM   sdi_config
WHERE  CompanyID = @CompanyID
AND SysTpye = @SysType
AND Ckey in ('OneKeyPick', 'OneKeyReceipt')
";
            IDbDataParameter[] pms = new IDbDataParameter[] {
                GetDBParamString("@CompanyID", 50,CompanyID),
                GetDBParamString("@SysType", 50,SysType)
            };

            return ExecutQuery(sql, pms);
        }

        /// <summary>
        /// 2.17.库存量查询
        /// </summary>
        public static DataTable GetStorerQty(string CompanyID,
            string StockID,
            string StorerCode,
            string BarCode,
            string MaterialID,
            string SizeID)
        {
            // If storer code, barcode and material are all missing, the method returns null
            // without querying, so at least one of the three must be supplied.
            if (isNull(StorerCode) && isNull(BarCode) && isNull(MaterialID))
            {
                return null;
            }

            // A supplied material ID is wrapped in quotes here so it can go straight into the IN
            // (...) list built later. The barcode-derived path produces the same form.
            if (!isNull(MaterialID))
                MaterialID = "'" + SF(MaterialID) + "'";

            //库存抓取
            if (isNull(MaterialID) && !isNull(BarCode))
            {
                string sql = @" Select * From SD_Mat_MaterialSize where BarCode = '{0}' ";
                DataTable dtSize = ExecutQuery(string.Format(sql, SF(BarCode)));
                if (isNull(dtSize))
                {
                    sql = @"Select * From SD_Mat_Material where MaterialID like '{0}%' or MaterialCode like '{0}%'";
                    DataTable dt = ExecutQuery(string.Format(sql, SF(BarCode)));

                    if (!isNull(dt))
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            // Builds a quoted list one ID at a time, with SF applied to each. For
                            // a prefix matching materials M1 and M2, the loop yields 'M1','M2',
                            // with a trailing comma, which TrimEnd cuts to 'M1','M2'.
                            MaterialID = MaterialID + "'" + SF(dr["MaterialID"].ToString()) + "',";
                        }
                        MaterialID = MaterialID.TrimEnd(new char[] { ',' });

                        // Clearing BarCode after a prefix match stops the later f.BarCode filter
                        // from excluding the material rows just found.
                        BarCode = "";
                    }
                }
            }

            StringBuilder sbSql = new StringBuilder();
            sbSql.Clear();
            sbSql.Append(" Select f.BarCode,a.CompanyID,a.MaterialID,a.SizeID,a.StockID,a.StorerID,a.StorerQty Qty,b.StorerCode,b.ParentStorerID,p.StorerCode ParentStorerCode,c.MaterialCode,c.MaterialShortName,e.SizeName  ");
            // NOLOCK reads the stock table without taking shared locks, so the returned quantities
            // may include uncommitted changes.
            sbSql.Append(" From Wms_Inv_MaterialStorer a  WITH(NOLOCK) ");
            sbSql.Append(" Inner Join Wms_Bas_Storer b On a.CompanyID = b.CompanyID and a.StorerID  = b.StorerID ");
            sbSql.Append(" Left Join SD_Mat_Material c On a.MaterialID = c.MaterialID ");
            sbSql.Append(" Left Join SD_Mat_Size e On a.SizeID = e.SizeID ");
            sbSql.Append(" Left Join SD_Mat_MaterialSize f On a.MaterialID = f.MaterialID and a.SizeID = f.SizeID ");
            // This second join on Wms_Bas_Storer adds the parent storer's code, which is null when
            // the storer has no parent row.
            sbSql.Append(" Left Join Wms_Bas_Storer p On p.CompanyID = b.CompanyID and p.StorerID = b.ParentStorerID ");
            sbSql.Append(" Where a.CompanyID = '" + SF(CompanyID) + "' ");
            sbSql.Append(" and a.StockID = '" + SF(StockID) + "'");
            // Each optional filter is appended only when its value is present; storer code and
            // barcode are trimmed first.
            if (!isNull(StorerCode))
                sbSql.Append(string.Format(" and b.StorerCode ='{0}' ", SF(StorerCode.Trim())));
            if (!isNull(MaterialID))
                sbSql.Append(" and a.MaterialID in (" + MaterialID + ")");
            if (!isNull(SizeID))
                sbSql.Append(" and a.SizeID = '" + SF(SizeID) + "'");
            if (!isNull(BarCode))
                sbSql.Append(" and f.BarCode =" + SPF(BarCode.Trim()) + " ");

            // Rows come back sorted by storer code, then material, then size.
            sbSql.Append(" Order By b.StorerCode,a.MaterialID,a.SizeID ");

            DataTable dt1 = DataAccess.ExecDataTableQuery(ConnString, sbSql.ToString());
            return dt1;
        }


        public static DataTable GetGrpPerson(
            string CompanyID
            , string ProjectBillNo
            , string StockID
            , string SourceBillNo
            , string SourceBillTypeID
            , string PersonnelID
            , string UserID
            , string TaskType
            , string billModuleCode)
        {
            // The nine values are passed by position to the WMS_GetPersGroupInfo operation, so
            // their order here is the order the operation reads them. The first returned table is
            // the result, or null when none comes back.
            DataSet ds = Lgc_WMS_ScanPublic.ExecEspecialOperate2(
                "WMS_GetPersGroupInfo"
                , new string[] { CompanyID
                    ,ProjectBillNo
                    ,  StockID
                    , SourceBillNo
                    , SourceBillTypeID
                    , PersonnelID
                    , UserID
                    , TaskType
                      ,billModuleCode});

            if (ds != null && ds.Tables.Count > 0)
                return ds.Tables[0];
            else
                return null;
        }
        /// <summary>
        /// 无箱号隔扇拣货 保存
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static BaseModel SaveGrpPerson(List<string[]> list)
        {
            // The columns declared below make up the table that Convert2TableOnlyValue fills from
            // list and that WMS_SavePersGroupInfo receives.
            DataTable dtSum = new DataTable();

            dtSum.Columns.Add("CompanyID", typeof(string));
            dtSum.Columns.Add("StockID", typeof(string));
            dtSum.Columns.Add("PersonnelID", typeof(string));
            dtSum.Columns.Add("Operator", typeof(string));
            dtSum.Columns.Add("WaveBillNo", typeof(string));
            dtSum.Columns.Add("MaterialID", typeof(string));
            dtSum.Columns.Add("MaterialCode", typeof(string));
            dtSum.Columns.Add("MaterialShortName", typeof(string));
            dtSum.Columns.Add("SizeID", typeof(string));
            dtSum.Columns.Add("BarCode", typeof(string));
            dtSum.Columns.Add("SizeName", typeof(string));
            dtSum.Columns.Add("UnitID", typeof(string));
            dtSum.Columns.Add("ConfirmQty", typeof(string));
            dtSum.Columns.Add("DifQty", typeof(string));
            dtSum.Columns.Add("VendCustID", typeof(string));
            dtSum.Columns.Add("SourceBillNo", typeof(string));
            dtSum.Columns.Add("SourceBillTypeID", typeof(string));
            dtSum.Columns.Add("VendCustAddress", typeof(string));
            dtSum.Columns.Add("SowingStorerID", typeof(string));
            dtSum.Columns.Add("BoxWeight", typeof(string));
            // Convert2TableOnlyValue returns "0" on success. Any other string is taken as the
            // error text and returned with IsOK false before anything is saved.
            string strCheck = Convert2TableOnlyValue(dtSum, list);
            if (!"0".Equals(strCheck))
            {
                BaseModel wErr = new BaseModel();
                wErr.IsOK = false;
                wErr.Msg = strCheck;
                return wErr;
            }
            // Hands the filled table to the private overload, which performs the save.
            return SaveGrpPerson(dtSum);
        }
        /// <summary>
        /// 无箱号隔扇拣货 保存
        /// </summary>
        /// <param name="dtSum"></param>
        /// <returns></returns>
        private static BaseModel SaveGrpPerson(DataTable dtSum)
        {
            BaseModel msg = new BaseModel();
            // A null or empty table skips the save and returns the model untouched. Otherwise, any
            // table in the reply is treated as an error: Msg is set through ShowAndPlayAsterisk
            // from the table's first cell, or from the Wms_SaveError resource text when it has no
            // columns, and IsOK is set false. A reply with no tables falls through and returns the
            // untouched model.
            if (dtSum != null && dtSum.Rows.Count > 0)
            {
                DataSet dts = new DataSet();
                // The table is wrapped in a DataSet because this form of ExecEspecialOperate2 is
                // called with a DataSet.
                dts.Tables.Add(dtSum);
                DataSet ds = new DataSet();
                ds = Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_SavePersGroupInfo", dts);

                if (ds != null && ds.Tables.Count > 0)
                {
                    if (ds.Tables[0].Columns.Count > 0)
                    {
                        msg.Msg = WMS_ScanParam.ShowAndPlayAsterisk(ds.Tables[0].Rows[0][0].ToString());
                    }
                    else
                    {
                        msg.Msg = WMS_ScanParam.ShowAndPlayAsterisk(FrmWMS_GetRes.GetInfo("Wms_SaveError"));
                    }
                    msg.IsOK = false;
                    return msg;
                }
            }
            return msg;
        }

        public static string GetPersonnelID(string CompanyID, string UserID)
        {
            // Returns the PersonnelID tied to the company and user, or an empty string when the
            // lookup yields nothing.
            string s = "Select PersonnelID From Sys_User Where CompanyID = '{0}' And UserID = '{1}' ";
            string PersonnelID = ExecuteQueryString(string.Format(s, SF(CompanyID), SF(UserID)));

            if (isNull(PersonnelID))
            {
                return "";
            }
            return PersonnelID;
        }

        public static DataTable GetMatSizeInfoByBarcode(string CompanyID, string Barcode)
        {
            // Delegates to the single-argument overload, which searches by barcode only.
            return GetMatSizeInfoByBarcode(Barcode);
        }

        public static DataTable GetMatSizeInfoByBarcode(string Barcode)
        {
            // The inner joins mean that a barcode whose material or size row is missing returns no
            // rows, rather than a partial row.
            string strSql = @"
SELECT a.MaterialID, a.SizeID, a.BarCode, b.MaterialCode, b.MaterialShortName, b.CardID, b.ProRetailPrice, b.ModifyDTM, c.SizeCode,
       c.SizeName
FROM   SD_Mat_MaterialSize a
       INNER JOIN SD_Mat_Material b ON a.MaterialID = b.MaterialID
       INNER JOIN SD_Mat_Size c ON a.SizeID = c.SizeID
WHERE  a.BarCode = '{0}'
";

            return ExecutQuery(string.Format(strSql, SF(Barcode)));
        }


        /// <summary>
        /// 廊道盘点删除未校验
        /// </summary>
        /// <returns></returns>
        public static TableModel DeleteCheckTaskDetail(string CompanyID, string StockID, string BillNo, string SourceBillNo, string StorerID, string PersonnelID)
        {
            // Undoes one storer's unverified check scans: first it lowers InQty in
            // Wms_PickTaskPerson by the scanned total, then it deletes the scan rows.
            TableModel bm = new TableModel();
            try
            {
                string strSql = "";
                //未校验量
                strSql = "Update a Set a.InQty=a.InQty-b.Qty From Wms_PickTaskPerson a ";
                strSql += "Inner Join (Select CompanyID,WaveBillNo,SourceBillNo,PersonnelID,Sum(Qty) As Qty ";
                strSql += "From Wms_PickTaskStockCheckLog Where CompanyID='{0}' And WaveBillNo='{1}' And SourceBillNo='{2}' And PersonnelID='{3}' And StorerID='{4}' Group By CompanyID,WaveBillNo,SourceBillNo,PersonnelID) b ";
                strSql += "On a.CompanyID=b.CompanyID And a.BillNo=b.WaveBillNo And a.SourceBillNo=b.SourceBillNo And a.PersonnelID=b.PersonnelID ";
                strSql += "Where a.CompanyID='{5}' And a.BillNo='{6}' And a.TaskType='11' And a.SourceBillNo='{7}' And a.PersonnelID='{8}'";
                // Placeholders {5} to {8} repeat the company, bill, source bill and personnel
                // values for the outer WHERE on the task row.
                strSql = string.Format(strSql, SF(CompanyID), SF(BillNo), SF(SourceBillNo), SF(PersonnelID), SF(StorerID), SF(CompanyID), SF(BillNo), SF(SourceBillNo), SF(PersonnelID));

                StringBuilder sbSql = new StringBuilder();
                sbSql.Append(strSql);

                strSql = " Delete From Wms_PickTaskStockCheckLog Where CompanyID='{0}' And WaveBillNo='{1}' And SourceBillNo='{2}' And PersonnelID='{3}' And StorerID='{4}' ";
                strSql = string.Format(strSql, SF(CompanyID), SF(BillNo), SF(SourceBillNo), SF(PersonnelID), SF(StorerID));

                sbSql.Append(strSql);

                // Both statements go to the server as a single batch through ExecuteQueryString.
                ExecuteQueryString(sbSql.ToString());

                bm.IsOK = true;
                bm.Msg = "删除储位盘点扫描结果成功!";
            }
            catch
            {
                // Any exception from building or running the batch becomes IsOK false with a fixed
                // failure message; the exception details are not passed on.
                bm.IsOK = false;
                bm.Msg = "删除储位盘点扫描结果失败!";
            }

            return bm;
        }

        //获取货品明细
        public static DataTable QueryCheckMatDetail(string[] arParameter)
        {
            // The array positions are company, wave bill, source bill, personnel and storer code.
            string argCompanyID = arParameter[0];
            string argWaveBillNo = arParameter[1];
            string argSourceBillNo = arParameter[2];
            string argPersonnelID = arParameter[3];
            string argStorerCode = arParameter[4];

            StringBuilder sb = new StringBuilder();
            DataTable dt = null;

            // Scan rows are summed per storer, material, barcode and size, so two log rows of 1
            // and 4 for the same item at one storer come back as a single row with Qty 5.
            sb.Append("Select a.StorerCode,a.MaterialID,b.BarCode,a.SizeID,c.SizeName,Sum(a.Qty) As Qty,d.MaterialShortName, d.MaterialCode ");
            sb.Append("From Wms_PickTaskStockCheckLog a ");
            sb.Append("Left Join SD_Mat_MaterialSize b On a.MaterialID=b.MaterialID And a.SizeID=b.SizeID ");
            sb.Append("Left Join SD_Mat_Size c On b.SizeID=c.SizeID ");
            sb.Append("Left join SD_Mat_Material d On a.MaterialID = d.MaterialID ");
            sb.Append("Where a.CompanyID='" + SF(argCompanyID) + "' And a.WaveBillNo='" + SF(argWaveBillNo) + "' ");
            sb.Append("And a.SourceBillNo='" + SF(argSourceBillNo) + "' And a.PersonnelID='" + SF(argPersonnelID) + "' ");
            // An empty storer code widens the result to every storer under the wave bill, source
            // bill and person.
            if (argStorerCode != string.Empty)
            {
                sb.Append("And a.StorerCode='" + SF(argStorerCode) + "' ");
            }
            sb.Append("Group By a.StorerCode,a.MaterialID,b.BarCode,a.SizeID,c.SizeName,d.MaterialShortName, d.MaterialCode ");
            sb.Append("Order by a.StorerCode,a.MaterialID,b.BarCode,a.SizeID,c.SizeName,d.MaterialShortName, d.MaterialCode ");

            dt = ExecutQuery(sb.ToString());
            return dt;
        }

        /// <summary>
        /// 廊道盘点领用 保存
        /// </summary>
        /// <param name="list">参数数组</param>
        /// <returns></returns>
        public static BaseModel SaveCheckTaskDetail(List<string[]> list)
        {
            // Converts the scanned lines into a table, then writes one Wms_PickTaskStockCheckLog
            // row per line inside a single transaction.
            BaseModel msg = new Model.BaseModel();

            //转为datatable
            DataTable dt = new DataTable();
            dt.Columns.Add("CompanyID", typeof(string));
            dt.Columns.Add("BillNo", typeof(string));
            dt.Columns.Add("BillTypeID", typeof(string));
            dt.Columns.Add("SourceBillNo", typeof(string));
            dt.Columns.Add("SourceBillTypeID", typeof(string));
            dt.Columns.Add("MaterialID", typeof(string));
            dt.Columns.Add("SizeID", typeof(string));
            dt.Columns.Add("BarCode", typeof(string));
            dt.Columns.Add("Qty", typeof(string));
            dt.Columns.Add("StorerID", typeof(string));
            dt.Columns.Add("StorerCode", typeof(string));
            dt.Columns.Add("PersonnelID", typeof(string));
            // As in SaveGrpPerson, anything other than "0" from Convert2TableOnlyValue is returned
            // as the error message, and nothing is written.
            string strCheck = Convert2TableOnlyValue(dt, list);
            if (!"0".Equals(strCheck))
            {
                BaseModel wErr = new BaseModel();
                wErr.IsOK = false;
                wErr.Msg = strCheck;
                return wErr;
            }
            // @MaxID is declared once at the top of the batch, and every appended block reassigns
            // it, so this declaration must come before the first block.
            string sql1 = "DECLARE @MaxID int= 0;";

            //生成流水号并写入
            string sqlOutStorerID = @" 

  --获取最大
  SELECT @MaxID  = max(substring(Sequence,3,len(Sequence)))
  FROM Wms_PickTaskStockCheckLog
  WHERE CompanyID = '{0}'
  IF (@MaxID IS NULL)
    BEGIN
      SET @MaxID = 0;
    END
  SET @MaxID  = @MaxID + 1
   
INSERT INTO Wms_PickTaskStockCheckLog(CompanyID, WaveBillNo, Sequence, BillTypeID, SourceBillNo, SourceBillTypeID, MaterialID, SizeID, BarCode, Qty, StorerID, StorerCode, PersonnelID, ModifyDTM) 
                VALUES ('{0}','{1}', FORMAT(@MaxID,  '{0}'+ '00000000') ,'{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}','{10}','{11}',getdate()) ";

            // Each row appends a block that reads the company's highest sequence number (the part
            // of Sequence after its first two characters), treats none as 0, adds 1, and inserts
            // using FORMAT with the company ID in front of an eight-zero pattern. Because the
            // blocks run in order within one batch, each SELECT sees the previous INSERT: with a
            // current maximum of 41, three lines get 42, 43 and 44.
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append(sql1);
            // With no rows, the batch holds only the DECLARE, which writes nothing, and IsOK still
            // ends up true.
            foreach (DataRow r in dt.Rows)
            {
                string CompanyID = r["CompanyID"].ToString();
                string BillNo = r["BillNo"].ToString();
                string BillTypeID = r["BillTypeID"].ToString();
                string SourceBillNo = r["SourceBillNo"].ToString();
                string SourceBillTypeID = r["SourceBillTypeID"].ToString();
                string MaterialID = r["MaterialID"].ToString();
                string SizeID = r["SizeID"].ToString();
                string BarCode = r["BarCode"].ToString();
                string Qty = r["Qty"].ToString();
                string StorerID = r["StorerID"].ToString();
                string StorerCode = r["StorerCode"].ToString();
                string PersonnelID = r["PersonnelID"].ToString();
                // Twelve values fill {0} to {11}. The company, {0}, appears three times: in the
                // MAX filter, in the inserted row, and as the FORMAT prefix.
                sbSql.Append(string.Format(sqlOutStorerID,
                    SF(CompanyID), SF(BillNo), SF(BillTypeID), SF(SourceBillNo),
                    SF(SourceBillTypeID), SF(MaterialID), SF(SizeID), SF(BarCode),
                    SF(Qty), SF(StorerID), SF(StorerCode), SF(PersonnelID)));

            }
            // The using block disposes the connection, and finally also closes it explicitly.
            using (System.Data.IDbConnection conn = DataAccess.GetConn(ConnString))
            {
                System.Data.IDbTransaction trans = DataAccess.OpenTrans(conn);
                try
                {
                    // All inserts commit together or, on any exception, roll back together; in
                    // that case the message includes the full exception text.
                    DataAccess.TranExecuteNonQuery(trans, sbSql.ToString());
                    trans.Commit();
                    msg.IsOK = true;
                }
                catch (Exception ex)
                {
                    trans.Rollback();
                    msg.IsOK = false;
                    msg.Msg = "保存失败!\n" + ex.ToString();
                }
                finally
                {
                    DataAccess.Close(conn);
                }
            }

            return msg;
        }

        /// <summary>
        /// 包装校验-校验箱号
        /// </summary>
        /// <param name="arr"></param>
        /// <returns></returns>
        public static System.Data.DataTable CheckBoxData(string[] arr)
        {
            // The array positions are company, stock, box code, wave bill, storer code and
            // personnel.
            string CompanyID = arr[0];
            string StockID = arr[1];
            string BoxCode = arr[2];
            string WaveBillNo = arr[3];
            string StorerCode = arr[4];
            string PersonnelID = arr[5];
            // Rows are filtered by company, stock and box code only. Each box detail line returns
            // its WaveBillNo plus IsFlag from the pack-pick log, which is null when no log row
            // matches that bill and box.
            string strSql = @"
            SELECT WaveBillNo,c.IsFlag
            FROM   Wms_MaterialBoxMaster a with (nolock)
                   INNER JOIN Wms_MaterialBoxDetail b with (nolock)
                     ON b.CompanyID = a.CompanyID
                     AND b.BoxID = a.BoxID
                   LEFT JOIN Wms_LogPackPickBox c on b.CompanyID = c.CompanyID and b.WaveBillNo = c.BillNo and a.BoxCode = c.BoxCode
            WHERE  a.CompanyID = '{0}'
            AND    a.StockID = '{1}'
            AND    a.BoxCode = '{2}'
            --AND    b.WaveBillNo = '{3}'
            --AND    b.SowingStorerID = '{4}'
            --AND    b.BoxType = '5'
            ";
            DataTable dt = DataAccess.ExecDataTableQuery(ConnString, string.Format(strSql,
                SF(CompanyID), SF(StockID), SF(BoxCode), SF(WaveBillNo), SF(StorerCode)));
            return dt;
        }

        /// <summary>
        /// 无箱优化-箱号是否合法且无对象明细
        /// </summary>
        /// <param name="arr"></param>
        /// <returns></returns>
        public static BaseModel CheckBoxPrefix(string[] arr)
        {
            // The array positions are company, stock, box prefix type, box code, wave bill, storer
            // code (stored as SowingNo) and personnel.
            string CompanyID = arr[0];
            string StockID = arr[1];
            string BoxPrefixType = arr[2];
            string BoxCode = arr[3];
            string WaveBillNo = arr[4];
            string StorerCode = arr[5];
            string PersonnelID = arr[6];
            BaseModel msg = new BaseModel();

            // Check 1: the box code must begin with some BoxPrefixCode of the given type for this
            // company and stock; the query returns '1' on a match. BoxPrefixType sits in an
            // unquoted placeholder and is formatted through SPF.
            string strSql = @"
SELECT TOP 1 '1'
FROM   Wms_Bas_BoxPrefix
WHERE  CompanyID = '{0}'
AND    StockID = '{1}'
AND    BoxPrefixType = {2}
AND    '{3}' LIKE BoxPrefixCode + '%'
";
            string rt = ExecuteQueryString(string.Format(strSql,
                SF(CompanyID), SF(StockID), SPF(BoxPrefixType), SF(BoxCode)));
            if ("1" != rt)
            {
                msg.IsOK = false;
                msg.Msg = "箱号前缀不合法";
                return msg;
            }

            // Check 2: a box that already has any detail row in Wms_MaterialBoxDetail for this
            // company and stock is rejected, whatever wave bill or storer those rows belong to.
            string cntSql = @"
SELECT top 1 1
FROM   Wms_MaterialBoxMaster a with (nolock)
       INNER JOIN Wms_MaterialBoxDetail b with (nolock)
         ON b.CompanyID = a.CompanyID
         AND b.BoxID = a.BoxID
WHERE  a.CompanyID = '{0}'
AND    a.StockID = '{1}'
AND    a.BoxCode = '{2}'
--AND    b.WaveBillNo = '{3}'
--AND    b.SowingStorerID <> '{4}'
--AND    b.BoxType = '5'
";
            int cnt = DataAccess.ExecuteScalar<int>(ConnString, string.Format(cntSql,
                SF(CompanyID), SF(StockID), SF(BoxCode), SF(WaveBillNo), SF(StorerCode)));
            if (cnt == 1)
            {
                msg.IsOK = false;
                msg.Msg = "箱号内已有其他对象货品!";
                return msg;
            }

            //增加一个换箱时 箱号与原始箱号不一样的校验
            string cntSql2 = @"select Top 1 1 from Wms_LogPackPickBox where CompanyID={0} and BillNo= {1} and SowingNo= {2} and Boxcode={3}";
            // Check 3: rejects a box code already logged in Wms_LogPackPickBox for this bill and
            // sowing number, so a box change must name a different box. All four values fill
            // unquoted placeholders through SPF.
            int cnt2 = DataAccess.ExecuteScalar<int>(ConnString, string.Format(cntSql2,
                SPF(CompanyID), SPF(WaveBillNo), SPF(StorerCode), SPF(BoxCode)));
            if (cnt2 > 0)
            {
                msg.IsOK = false;
                msg.Msg = "箱号与换箱前的箱号一样！";
                return msg;
            }

            // The UPDATE replaces the logged box for the bill and sowing number and resets IsFlag
            // to '0'. When @@ROWCOUNT shows no row was updated, the INSERT creates the log row.
            // For example, a pair logged with box X and now scanned with box Y is updated to Y,
            // while scanning X again is stopped by check 3.
            string mySql = @"UPDATE Wms_LogPackPickBox set BoxCode={3} , IsFlag='0' , ModifyDTM = GETDATE() , PersonnelID = {4} where CompanyID={0} and BillNo={1} and SowingNo= {2}
              if(@@ROWCOUNT=0)
              begin
                INSERT INTO Wms_LogPackPickBox(CompanyID, BillNo, SowingNo, BoxCode,PersonnelID, ModifyDTM, IsFlag ) 
                values ({0}, {1}, {2}, {3}, {4}, GETDATE(), '0')
              end";
            mySql = string.Format(mySql, SPF(CompanyID), SPF(WaveBillNo), SPF(StorerCode), SPF(BoxCode), SPF(PersonnelID));
            DataAccess.ExecuteNonQuery(ConnString, mySql);

            // On success the model is returned as constructed, with no flag or message set here;
            // only the failure paths set IsOK false.
            return msg;
        }

        /// <summary>
        /// 查询客户货品明细
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <param name="StockID"></param>
        /// <param name="StorerID"></param>
        /// <returns></returns>
        public static DataTable QueryStorerDetail(string CompanyID, string StockID, string StorerID)
        {
            // Returns every column of the storer's stock rows plus material code and name, size
            // name, colour (through the material's ColorID) and barcode. The left joins keep stock
            // rows whose lookup rows are missing, with those columns left null.
            string strSql = @"
SELECT a.*, b.MaterialCode, b.MaterialShortName, c.SizeName, d.ColorCode, d.ColorName,e.BarCode
FROM   Wms_Inv_MaterialStorer a
       LEFT JOIN SD_Mat_Material b ON a.MaterialID = b.MaterialID
       LEFT JOIN SD_Mat_Size c ON a.SizeID = c.SizeID
       LEFT JOIN SD_Mat_Color d ON b.ColorID = d.ColorID
       LEFT JOIN SD_Mat_MaterialSize e
         ON a.MaterialID = e.MaterialID
         AND a.SizeID = e.SizeID
WHERE  a.CompanyID = '{0}'
AND    a.StockID = '{1}'
AND    a.StorerID = '{2}'
";
            return DataAccess.ExecDataTableQuery(ConnString, string.Format(strSql, SF(CompanyID), SF(StockID), SF(StorerID)));
        }
    }
}
