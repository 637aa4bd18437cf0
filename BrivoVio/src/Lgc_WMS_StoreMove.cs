/*
 * Handles moves between storage locations (储位): it checks a scanned location code, loads the rows
 * to take down from or put up onto it, submits a batch of moves, and queries the location and
 * stock tables directly. Every Get...Data and CheckStoreCodeGetStoreID... method passes the same
 * two-step gate first. CheckMaterialStoreCode turns the code into a location ID and a task type,
 * then CheckIsTaskTypeStorer checks that type against a mode flag: "0" in GetStoreMoveDownData and
 * CheckStoreCodeGetStoreID4Down, "1" in the rest. On any failure the shared WMS_ScanParam.Msg is
 * read straight after the failing call. A submission runs UpdateStorerMove then StorerDown, which
 * treats any row coming back from WMS_UpdateStorerMove as an error.
 */
namespace BrivoVio
{
    using DBACCESS;
    using LgcWMS;
    using BrivoVio.Model;
    using LanguageResource;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Resources;
    using System.Text;

    public class Lgc_WMS_StoreMove : LgcBase {
        /// <summary>
        /// Shared by all callers and created on the first read of ERPLgcWMS_StorerMove.
        /// </summary>
        private static LgcWMS_StorerMove erpLgcWMS_StorerMove;

        /// <summary>
        /// 获取储位移动出库数据
        /// </summary>
        /// <param name="_CompanyID">公司账套代码</param>
        /// <param name="_PersonnelID">当前人员</param>
        /// <param name="_UserID">用户</param>
        /// <param name="_StockID">仓库ID</param>
        public static TableModel GetStoreMoveDownData(string _CompanyID, string _PersonnelID, string _UserID, string _StockID, string StorerCode) {
            TableModel result = new TableModel();
            string storerID = string.Empty;
            string taskTy = string.Empty;
            // Turns the scanned code into storerID and taskTy. On failure the reason is taken from
            // the static WMS_ScanParam.Msg right after the call.
            if (!WMS_ScanParam.CheckMaterialStoreCode(_CompanyID, _StockID, "储位", StorerCode, out storerID, out taskTy))
            {
                result.Msg = WMS_ScanParam.Msg;
                result.IsOK = false;
                return result;
            }
            // Mode "0" here; the up, size and inventory variants pass "1".
            if (!WMS_ScanParam.CheckIsTaskTypeStorer(_CompanyID, "0", taskTy))
            {
                result.Msg = WMS_ScanParam.Msg;
                result.IsOK = false;
                return result;
            }

            // The last argument picks the kind of rows: "0" here, "3" in GetStoreSizeMoveData and
            // "2" in GetStoreInvMoveData, all through this same call.
            DataTable dt = WMS_ScanParam.GetStoreMoveDownData(_CompanyID, _PersonnelID, _UserID, storerID, _StockID,"0");
            // A null table and an empty one both fail. The localized text goes through
            // ShowAndPlayAsterisk, and its return value becomes Msg.
            if (dt == null || dt.Rows.Count == 0) {
                result.Msg = WMS_ScanParam.ShowAndPlayAsterisk(FrmWMS_GetRes.GetInfo("Wms_StoreMoveDwLog4"));
                result.IsOK = false;
                return result;
            }

            // IsOK is set explicitly only on the failure paths; here success is signalled by
            // returning the table.
            result.table = dt;
            return result;
        }

        /// <summary>
        /// 获取储位移动入库 分页 数据
        /// </summary>
        /// <param name="_CompanyID">公司账套代码</param>
        /// <param name="_PersonnelID">当前人员</param>
        /// <param name="_UserID">用户</param> 
        /// <param name="_StockID">仓库ID</param>
        public static TableModel GetStoreMoveUpData(string _CompanyID, string _PersonnelID, string _UserID, string _StockID, string StorerCode) {
            TableModel result = new TableModel();
            string storerID = string.Empty;
            string taskTy = string.Empty;
            if (!WMS_ScanParam.CheckMaterialStoreCode(_CompanyID, _StockID, "储位", StorerCode, out storerID, out taskTy))
            {
                result.Msg = WMS_ScanParam.Msg;
                result.IsOK = false;
                return result;
            }
            if (!WMS_ScanParam.CheckIsTaskTypeStorer(_CompanyID, "1", taskTy))
            {
                result.Msg = WMS_ScanParam.Msg;
                result.IsOK = false;
                return result;
            }


            // The resolved storerID is used only by the gate; this query takes the company,
            // personnel, warehouse and user.
            DataTable dt = WMS_ScanParam.GetStoreMoveUpData(_CompanyID, _PersonnelID, _StockID, _UserID);

            if (dt == null || dt.Rows.Count == 0) {
                result.Msg = WMS_ScanParam.ShowAndPlayAsterisk(FrmWMS_GetRes.GetInfo("Wms_StoreMoveUpLog4"));
                result.IsOK = false;
                return result;
            }

            result.table = dt;
            return result;
        }

        /// <summary>
        /// 获取尺寸移动下架库数据 分页  升级后的方法，
        /// </summary>
        /// <param name="_CompanyID">公司账套代码</param>
        /// <param name="_PersonnelID">当前人员</param>
        /// <param name="_UserID">用户</param>
        /// <param name="_StockID">仓库ID</param>
        public static TableModel GetStoreSizeMoveData(string _CompanyID, string _PersonnelID, string _UserID, string _StockID, string StorerCode) {
            // Same gate as the up path (mode "1"), but it fetches down-style rows with flag "3"
            // and reuses the down message key when nothing is found.
            TableModel result = new TableModel();
            string storerID = string.Empty;
            string taskTy = string.Empty;
            if (!WMS_ScanParam.CheckMaterialStoreCode(_CompanyID, _StockID, "储位", StorerCode, out storerID, out taskTy))
            {
                result.Msg = WMS_ScanParam.Msg;
                result.IsOK = false;
                return result;
            }
            if (!WMS_ScanParam.CheckIsTaskTypeStorer(_CompanyID, "1", taskTy))
            {
                result.Msg = WMS_ScanParam.Msg;
                result.IsOK = false;
                return result;
            }

            DataTable dt = WMS_ScanParam.GetStoreMoveDownData(_CompanyID, _PersonnelID, _UserID, storerID, _StockID,"3");
            if (dt == null || dt.Rows.Count == 0) {
                result.Msg = WMS_ScanParam.ShowAndPlayAsterisk(FrmWMS_GetRes.GetInfo("Wms_StoreMoveDwLog4"));
                result.IsOK = false;
                return result;
            }
            result.table = dt;
            return result;
        }

        /// <summary>
        /// 获取储位移动下架 分页 数据
        /// </summary>
        /// <param name="_CompanyID">公司账套代码</param>
        /// <param name="_PersonnelID">当前人员</param>
        /// <param name="_UserID">用户</param> 
        /// <param name="_StockID">仓库ID</param>
        public static TableModel GetStoreInvMoveData(string _CompanyID, string _PersonnelID, string _UserID, string _StockID, string StorerCode) {
            TableModel result = new TableModel();
            string storerID = string.Empty;
            string taskTy = string.Empty;
            if (!WMS_ScanParam.CheckMaterialStoreCode(_CompanyID, _StockID, "储位", StorerCode, out storerID, out taskTy))
            {
                result.Msg = WMS_ScanParam.Msg;
                result.IsOK = false;
                return result;
            }
            if (!WMS_ScanParam.CheckIsTaskTypeStorer(_CompanyID, "1", taskTy))
            {
                result.Msg = WMS_ScanParam.Msg;
                result.IsOK = false;
                return result;
            }


            // Flag "2" selects these rows from the same call as GetStoreMoveDownData.
            DataTable dt = WMS_ScanParam.GetStoreMoveDownData(_CompanyID, _PersonnelID, _UserID, storerID, _StockID, "2");
            if (dt == null || dt.Rows.Count == 0) {
                result.Msg = WMS_ScanParam.ShowAndPlayAsterisk(FrmWMS_GetRes.GetInfo("Wms_StoreMoveDwLog4"));
                result.IsOK = false;
                return result;
            }
            result.table = dt;
            return result;
        }


        /// <summary>
        /// 储位盘点入库 获取参数代码 储位ID
        /// </summary>
        public static BaseModel CheckStoreCodeGetStoreID4Down(string _CompanyID, string _PersonnelID, string _StockID, string StorerCode) {
            // On success the location ID comes back in Msg, not in a separate field, so a caller
            // should treat Msg as an ID only when IsOK is true.
            BaseModel result = new BaseModel();


            string storerID = string.Empty;
            string taskTy = string.Empty;
            if (!WMS_ScanParam.CheckMaterialStoreCode(_CompanyID, _StockID, "储位", StorerCode, out storerID, out taskTy))
            {
                result.Msg = WMS_ScanParam.Msg;
                result.IsOK = false;
                return result;
            }
            if (!WMS_ScanParam.CheckIsTaskTypeStorer(_CompanyID, "0", taskTy))
            {
                result.Msg = WMS_ScanParam.Msg;
                result.IsOK = false;
                return result;
            }

            // Msg holds the resolved location ID, not a message.
            result.Msg = storerID;
            result.IsOK = true;
            return result;
        }


        /// <summary>
        /// 储位入库 获取参数代码 储位ID
        /// </summary>
        public static BaseModel CheckStoreCodeGetStoreID4Up(string _CompanyID, string _PersonnelID, string _StockID, string StorerCode) {
            // Same as CheckStoreCodeGetStoreID4Down, except the task-type gate uses mode "1".
            BaseModel result = new BaseModel();


            string storerID = string.Empty;
            string taskTy = string.Empty;
            if (!WMS_ScanParam.CheckMaterialStoreCode(_CompanyID, _StockID, "储位", StorerCode, out storerID, out taskTy))
            {
                result.Msg = WMS_ScanParam.Msg;
                result.IsOK = false;
                return result;
            }
            if (!WMS_ScanParam.CheckIsTaskTypeStorer(_CompanyID, "1", taskTy))
            {
                result.Msg = WMS_ScanParam.Msg;
                result.IsOK = false;
                return result;
            }

            result.Msg = storerID;
            result.IsOK = true;
            return result;
        }

        /// <summary>
        /// Builds a twelve-column string table and lets Convert2TableOnlyValue fill it from the
        /// list. A return of "0" means the fill worked; any other value is sent back to the caller
        /// as the error Msg, and nothing is submitted.
        /// </summary>
        public static BaseModel UpdateStorerMove(List<string[]> list) {
            DataTable dtSum = new DataTable();
            dtSum.Columns.Add("CompanyID", typeof(string));
            dtSum.Columns.Add("StockID", typeof(string));
            dtSum.Columns.Add("PersonnelID", typeof(string));
            dtSum.Columns.Add("Operator", typeof(string));
            dtSum.Columns.Add("OperType", typeof(string));
            dtSum.Columns.Add("StorerID", typeof(string));
            dtSum.Columns.Add("MaterialID", typeof(string));
            dtSum.Columns.Add("MaterialCode", typeof(string));
            dtSum.Columns.Add("MaterialShortName", typeof(string));
            dtSum.Columns.Add("SizeID", typeof(string));
            dtSum.Columns.Add("DwUpQty", typeof(string));
            dtSum.Columns.Add("NewStorerID", typeof(string));
            string r = LgcBase.Convert2TableOnlyValue(dtSum, list);
            if (!"0".Equals(r)) {
                BaseModel tm = new BaseModel();
                tm.IsOK = false;
                tm.Msg = r;
                return tm;
            }
            // Reached only when the conversion returned "0".
            return StorerDown(dtSum);
        }

        /// <summary>
        /// 批量储位下架
        /// </summary>
        public static BaseModel StorerDown(DataTable dtSum) {
            // Sends dtSum to WMS_UpdateStorerMove. Any returned row means failure. If the first
            // table has a StorerQty column, the message is Wms_StoreMoveDwLog11 formatted with the
            // first row's MaterialCode and SizeName; otherwise the first cell of the first row is
            // the message. No tables or no rows means success, and exceptions become a failed
            // result carrying their message.
            BaseModel bm = new BaseModel();
            try {
                var newDs = new DataSet();
                // A DataTable can belong to only one DataSet, so passing a table that already sits
                // in one makes Add throw, and the catch below turns that into a failure.
                newDs.Tables.Add(dtSum);

                DataSet Result = new DataSet();

                Result = Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_UpdateStorerMove", newDs);
                if (Result != null && Result.Tables.Count > 0)
                    if (Result.Tables[0].Rows.Count > 0) {
                        if (Result.Tables[0].Columns.Count > 0) {
                            if (Result.Tables[0].Columns.Contains("StorerQty")) {
                                bm.Msg = WMS_ScanParam.ShowAndPlayAsterisk(string.Format(FrmWMS_GetRes.GetInfo("Wms_StoreMoveDwLog11"), Result.Tables[0].Rows[0]["MaterialCode"].ToString(), Result.Tables[0].Rows[0]["SizeName"].ToString()));
                            }
                            else {
                                string quantity = Result.Tables[0].Rows[0][0].ToString();
                                bm.Msg = WMS_ScanParam.ShowAndPlayAsterisk(quantity);
                            }
                            bm.IsOK = false;
                            return bm;
                        }
                    }
            }
            catch (Exception ex) {
                bm.IsOK = false;
                bm.Msg = WMS_ScanParam.ShowAndPlayAsterisk(ex.Message);
                return bm;
            }
            // Reached only when the operation returned no tables or an empty first table.
            bm.IsOK = true;
            return bm;
        }

        /// <summary>
        /// 批量储位移动在储位上
        /// </summary>
        private bool StorerMoveInvQty(DataTable dtSum) {
            // Uses the same reply rules as StorerDown, but returns a bool and only shows the
            // message without returning it. Null or empty input returns false without calling the
            // operation, and exceptions are not caught here. The message reads NewStorerCode from
            // the first input row.
            if (dtSum != null && dtSum.Rows.Count > 0) {
                try {
                    var newDs = new DataSet();
                    newDs.Tables.Add(dtSum);

                    DataSet Result = new DataSet();

                    Result = Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_UpdateStorerMove", newDs);
                    if (Result != null && Result.Tables.Count > 0)
                        if (Result.Tables[0].Rows.Count > 0) {
                            if (Result.Tables[0].Columns.Count > 0) {
                                if (Result.Tables[0].Columns.Contains("StorerQty")) {
                                    // The text returned by ShowAndPlayAsterisk is discarded; only
                                    // the false result reaches the caller.
                                    WMS_ScanParam.ShowAndPlayAsterisk(string.Format(FrmWMS_GetRes.GetInfo("Wms_StoreMoveInvLog7"), dtSum.Rows[0]["NewStorerCode"], Result.Tables[0].Rows[0]["MaterialCode"].ToString(), Result.Tables[0].Rows[0]["SizeName"].ToString()));
                                }
                                else {
                                    string quantity = Result.Tables[0].Rows[0][0].ToString();
                                    WMS_ScanParam.ShowAndPlayAsterisk(quantity);
                                }
                                return false;
                            }
                        }
                }
                finally {
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Looks up a location by ID and self-joins to add ParentStorerCode. Because of the LEFT
        /// JOIN, a location with no parent still comes back, with a null ParentStorerCode.
        /// </summary>
        public static DataTable StorerQueryByID(string CompanyID, string UserID, string StockID, string StorerID) {
            string StorerSql = @"
SELECT a.*,b.StorerCode As ParentStorerCode
FROM   Wms_Bas_Storer a LEFT JOIN Wms_Bas_Storer b ON a.ParentStorerID = b.StorerID
WHERE  a.CompanyID = @CompanyID
AND    a.StockID = @StockID
AND    a.StorerID = @StorerID
";
            IDbDataParameter[] ParamArr = { GetDBParamString("@CompanyID", 50, CompanyID), GetDBParamString("@StockID", 100, StockID), GetDBParamString("@StorerID", 50, StorerID) };
            return ExecutQuery(StorerSql, ParamArr);
        }
        /// <summary>
        /// Same as StorerQueryByID, but matched on StorerCode.
        /// </summary>
        public static DataTable StorerQueryByCode(string CompanyID, string UserID, string StockID, string StorerCode) {
            string StorerSql = @"
SELECT a.*,b.StorerCode As ParentStorerCode
FROM   Wms_Bas_Storer a LEFT JOIN Wms_Bas_Storer b ON a.ParentStorerID = b.StorerID
WHERE  a.CompanyID = @CompanyID
AND    a.StockID = @StockID
AND    a.StorerCode = @StorerCode
";
            IDbDataParameter[] ParamArr = { GetDBParamString("@CompanyID", 50, CompanyID), GetDBParamString("@StockID", 100, StockID), GetDBParamString("@StorerCode", 50, StorerCode) };
            return ExecutQuery(StorerSql, ParamArr);
        }

        /// <summary>
        /// 检查储位是否有库存
        /// </summary>
        public static DataTable StorerUp_CheckInv(string CompanyID, string StockID, string StorerID) {
            // SELECT TOP 1 1 makes this an existence test: a non-empty table means at least one
            // stock row at the location has StorerQty above zero.
            string StorerSql = @"Select Top 1 1 From wms_inv_MaterialStorer where CompanyID = @CompanyID and StockID = @StockID and StorerID = @StorerID and StorerQty > 0";
            IDbDataParameter[] ParamArr = { GetDBParamString("@CompanyID", 50, CompanyID), GetDBParamString("@StockID", 100, StockID), GetDBParamString("@StorerID", 50, StorerID) };
            return ExecutQuery(StorerSql, ParamArr);
        }


        /// <summary>
        /// 按仓库\储位编码查询储位信息
        /// </summary>
        public static TableModel StorerQueryByCodeWithCheck(string CompanyID, string UserID, string StockID, string StorerCode) {
            // The checks run in order: the code exists, AllowUsed is true, and IsFrozen is false.
            // The first one to fail returns its fixed Chinese message. Only the first row is
            // checked, and on success the whole table is returned.
            TableModel tm = new TableModel();
            string StorerSql = @"
SELECT *
FROM   Wms_Bas_Storer a
WHERE  a.CompanyID = @CompanyID
AND    a.StockID = @StockID
AND    a.StorerCode = @StorerCode
";
            IDbDataParameter[] ParamArr = { GetDBParamString("@CompanyID", 50, CompanyID), GetDBParamString("@StockID", 100, StockID), GetDBParamString("@StorerCode", 50, StorerCode) };
            DataTable dt = ExecutQuery(StorerSql, ParamArr);
            // isNull decides whether the lookup found the location.
            if (isNull(dt)) {
                tm.IsOK = false;
                tm.Msg = "储位代码[" + StorerCode + "]不存在!";
                return tm;
            }
            else {
                DataRow dr = dt.Rows[0];
                // The flag columns are read as text and judged by isTure.
                if (!isTure(dr["AllowUsed"].ToString())) {
                    tm.IsOK = false;
                    tm.Msg = "储位[" + StorerCode + "]不允许使用!";
                    return tm;
                }
                if (isTure(dr["IsFrozen"].ToString())) {
                    tm.IsOK = false;
                    tm.Msg = "储位[" + StorerCode + "]已冻结!";
                    return tm;
                }
            }

            tm.IsOK = true;
            tm.table = dt;
            return tm;
        }

        /// <summary>
        /// 生成可下架储位
        /// </summary>
        /// <param name="CompanyID">公司账套代码</param>
        /// <param name="OperatorID">登录操作ID</param>
        /// <param name="StockID">仓库ID</param>
        /// <param name="ParentStorerCodeID">父级储位ID</param>
        /// <param name="StoreIDs">储位IDS</param>
        public static string RemovableStorerUp(string CompanyID, string OperatorID, string StockID, string ParentStorerCodeID, string StoreIDs) {
            // Turns the login operator into a personnel ID, then calls the static
            // LgcWMS_StorerMove.StorerUp and returns its string unchanged; the cached
            // ERPLgcWMS_StorerMove instance is not used.
            string PersonnelID = Lgc_WMS_Comm.GetPersonnelID(CompanyID, OperatorID);
            return LgcWMS_StorerMove.StorerUp(LgcBase.ConnString, CompanyID, OperatorID, PersonnelID, StockID, ParentStorerCodeID, StoreIDs);
        }

        /// <summary>
        /// 可下架储位 储位下架
        /// </summary>
        /// <param name="CompanyID">公司账套代码</param>
        /// <param name="OperatorID">用户所在公司账套</param>
        /// <param name="StockID">仓库ID</param>
        /// <param name="StorerCodeIDs">将被下架的储位ID</param>
        public static string RemovableStorerDown(string CompanyID, string OperatorID, string StockID, string StorerCodeIDs) {
            // Same pattern as RemovableStorerUp, delegating to the static StorerDown with the IDs
            // of the locations to take down.
            string PersonnelID = Lgc_WMS_Comm.GetPersonnelID(CompanyID, OperatorID);
            return LgcWMS_StorerMove.StorerDown(LgcBase.ConnString, CompanyID, OperatorID, PersonnelID, StockID, StorerCodeIDs);
        }

        /// <summary>
        /// LGC-ScanBase-移动
        /// </summary>
        public static LgcWMS.LgcWMS_StorerMove ERPLgcWMS_StorerMove {
            // Creates the instance lazily on the first read and returns the same one after that.
            get {
                if (erpLgcWMS_StorerMove == null) {
                    erpLgcWMS_StorerMove = new LgcWMS.LgcWMS_StorerMove();
                }
                return erpLgcWMS_StorerMove;
            }
        }

        /// <summary>
        /// 通过条码查询储位信息
        /// </summary>
        public static DataTable GetStroerCodeByBarcode(string CompanyID,string StockID,string SubAreaID,string PassWayID,string BarCode) {
            // Null inputs become "", so the string comparisons below and the parameter values
            // never see null; CompanyID gets the same treatment inline through ??.
            if (StockID == null || StockID == "") StockID = "";
            if (SubAreaID == null || SubAreaID == "") SubAreaID = "";
            if (PassWayID == null || PassWayID == "") PassWayID = "";
            if (BarCode == null || BarCode == "") BarCode = "";
            var sb = new System.Text.StringBuilder();
            sb.Clear();
            sb.Append(" SELECT b.StorerCode FROM   Wms_Inv_MaterialStorer a  with(nolock)");
            sb.Append(" LEFT JOIN Wms_Bas_Storer b ON a.StorerID = b.StorerID AND a.StockID = b.StockID");
            sb.Append(" LEFT JOIN SD_Mat_MaterialSize c ON a.MaterialID = c.MaterialID AND a.SizeID = c.SizeID");
            // The WHERE conditions on b and c drop rows that have no matching location or size,
            // even though those tables are joined with LEFT JOIN.
            sb.Append(" WHERE  a.CompanyID = @CompanyID AND b.StockID = @StockID AND c.BarCode = @BarCode");
            string sql = sb.ToString();
            List<IDbDataParameter> ParamList = new List<IDbDataParameter>();
            ParamList.Add(DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 0, CompanyID ?? ""));
            ParamList.Add(DataAccess.CreateInParam<string>("@StockID", DbType.String, 0, StockID));
            ParamList.Add(DataAccess.CreateInParam<string>("@BarCode", DbType.String, 0, BarCode));
            // The optional filters are appended after the WHERE clause, so each is ANDed in, and
            // its parameter is added only when the matching text is non-empty.
            if (SubAreaID != "")
            {
                sql = sql + "  AND b.SubareaID=@SubAreaID ";
                ParamList.Add(DataAccess.CreateInParam<string>("@SubAreaID", DbType.String, 0, SubAreaID));
            }
            if (PassWayID != "")
            {
                sql = sql + " AND b.PassagewayID=@PassWayID";
                ParamList.Add(DataAccess.CreateInParam<string>("@PassWayID", DbType.String, 0, PassWayID));
            }
            DataSet ds = DataAccess.ExecDataSetQuery(ConnString, sql, ParamList.ToArray());
            // Returns null when the query produced no table.
            if (ds != null && ds.Tables.Count > 0)
                return ds.Tables[0];
            return null;
        }

        /// <summary>
        /// 通过物料条码查找出储位信息
        /// </summary>
        public static DataTable GetStorerInv(string CompanyID,string StockID,string BarCode) {
            // Returns one row per location and size record for the barcode in the warehouse, with
            // its quantity. There is no quantity filter, so rows with StorerQty of zero come back
            // too.
            if (CompanyID == null || CompanyID == "") CompanyID = "";
            if (StockID == null || StockID == "") StockID = "";
            if (BarCode == null || BarCode == "") BarCode = "";
            var sb = new System.Text.StringBuilder();
            sb.Clear();
            sb.Append(" SELECT b.StorerCode, a.StorerQty");
            sb.Append(" FROM   Wms_Inv_MaterialStorer a  with(nolock)");
            sb.Append(" LEFT JOIN Wms_Bas_Storer b ON a.StockID = b.StockID AND a.StorerID = b.StorerID");
            sb.Append(" LEFT JOIN SD_Mat_MaterialSize c ON a.MaterialID = c.MaterialID AND a.SizeID = c.SizeID");
            sb.Append(" WHERE  a.CompanyID = @CompanyID AND a.StockID = @StockID AND c.BarCode = @BarCode");
            string sql = sb.ToString();
            IDbDataParameter[] ParamArr = new IDbDataParameter[3];
            ParamArr[0] = DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 0, CompanyID);
            ParamArr[1] = DataAccess.CreateInParam<string>("@StockID", DbType.String, 0, StockID);
            ParamArr[2] = DataAccess.CreateInParam<string>("@BarCode", DbType.String, 0, BarCode);
            DataSet ds = DataAccess.ExecDataSetQuery(ConnString, sql, ParamArr);
            if (ds != null && ds.Tables.Count > 0)
                return ds.Tables[0];
            return null;
        }

        /// <summary>
        /// Returns the stock rows for one barcode at one location code, with material and size
        /// names. The INNER JOINs to SD_Mat_Material and SD_Mat_Size drop rows missing either one.
        /// </summary>
        public static DataTable GetStorerMatInfo(string CompanyID, string StockID, string StorerCode, string BarCode) {
            if (CompanyID == null || CompanyID == "") CompanyID = "";
            if (StockID == null || StockID == "") StockID = "";
            if (StorerCode == null || StorerCode == "") StorerCode = "";
            if (BarCode == null || BarCode == "") BarCode = "";
            var sb = new System.Text.StringBuilder();
            sb.Clear();
            sb.Append(" SELECT a.StorerQty,a.StorerID,a.SizeID,a.MaterialID,c.BarCode, d.MaterialCode, d.MaterialShortName, e.SizeName");
            sb.Append("  FROM   Wms_Inv_MaterialStorer a  with(nolock)");
            sb.Append("  LEFT JOIN Wms_Bas_Storer b ON a.StockID = b.StockID AND a.StorerID = b.StorerID");
            sb.Append("  LEFT JOIN SD_Mat_MaterialSize c ON a.MaterialID = c.MaterialID AND a.SizeID = c.SizeID");
            sb.Append("  INNER JOIN SD_Mat_Material d ON c.MaterialID = d.MaterialID");
            sb.Append("  INNER JOIN SD_Mat_Size e ON c.SizeID = e.SizeID");
            sb.Append("  WHERE  a.CompanyID = @CompanyID AND a.StockID = @StockID AND b.StorerCode = @StorerCode AND c.BarCode = @BarCode");
            string sql = sb.ToString();
            IDbDataParameter[] ParamArr = new IDbDataParameter[4];
            ParamArr[0] = DataAccess.CreateInParam<string>("@CompanyID", DbType.String, 0, CompanyID);
            ParamArr[1] = DataAccess.CreateInParam<string>("@StockID", DbType.String, 0, StockID);
            ParamArr[2] = DataAccess.CreateInParam<string>("@StorerCode", DbType.String, 0, StorerCode);
            ParamArr[3] = DataAccess.CreateInParam<string>("@BarCode", DbType.String, 0, BarCode);
            DataSet ds = DataAccess.ExecDataSetQuery(ConnString, sql, ParamArr);
            if (ds != null && ds.Tables.Count > 0)
                return ds.Tables[0];
            return null;
        }

    }
}
