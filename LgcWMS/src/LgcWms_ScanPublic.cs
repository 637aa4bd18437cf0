/*
 * Serves the scanning steps of the warehouse (picking, sowing, boxing, receiving, location moves)
 * by option name. Queries take a string array whose entries are matched by position to
 * stored-procedure parameter names, with @FormLang added last. Most submissions take a DataSet
 * whose tables are written to temporary tables on the same connection and transaction as the
 * procedure that reads them. Receipt detail updates instead pass the rows as INSERT text and
 * choose commit or rollback from @RetVal. Failures of the option-based writes come back as a
 * one-cell message DataSet rather than as an exception. A few lookups and the stock shortage check
 * run SQL directly.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using DBACCESS;

namespace LgcWMS
{
    /// <summary>
    /// WMS扫描公用逻辑: 拣货/播种/装箱/收货/储位移动等扫描操作
    /// </summary>
    public class LgcWms_ScanPublic : LgcWms_Base
    {
        #region 存储过程参数
        /// <summary>
        /// spWMS_GetScanTaskSearchData 的参数(与 Lgc_WMS_Pick.WMS_checkBoxUp 直接调用时相同, 按位置对应)
        /// </summary>
        private static readonly string[] ScanTaskSearchParams = { "@CompanyID", "@BillNo", "@BillTypeID", "@SourceBillNo", "@SourceBillType", "@BoxCode", "@MaterialID", "@StockID" };

        /// <summary>
        /// spWMS_CheckPickTask 的参数(与 Lgc_WMS_URRFID 直接调用时相同, 按位置对应)
        /// </summary>
        private static readonly string[] CheckPickTaskParams = { "@CompanyID", "@BillNo", "@ModuleCode", "@SourceBillNo", "@SourceBillTypeID", "@OperType", "@TaskType", "@StockID", "@PersonnelID", "@Operator" };

        /// <summary>
        /// 临时表: 扫描提交的货品明细
        /// </summary>
        private const string MaterialTable = "#MaterialTable";
        #endregion

        #region 个性化扩展方法
        /// <summary>
        /// 查询类操作(参数为字符串数组)
        /// </summary>
        public override DataSet ExecEspecialOperate2(string connString, string sysLang, string optionType, string[] arParameter)
        {
            // sysLang is passed to every procedure here, so each one gets @FormLang after its
            // positional parameters; array entries beyond a name list are not sent.
            switch (optionType)
            {
                case "WMS_GetScanTaskSearchData":
                case "WMS_GetScanTaskSearchData2":
                    // {CompanyID, BillNo, BillTypeID(操作), SourceBillNo, SourceBillTypeID, PersonnelID, UserID, StockID}
                    // WMS_GetScanTaskSearchData2 is the same query; its caller only logs the time it takes.
                    return RunProc(connString, sysLang, "spWMS_GetScanTaskSearchData", ScanTaskSearchParams, arParameter);
                // The value listed as ModuleCode is sent as @BillTypeID, here and in the two
                // operations below.
                case "WMS_GetPrintBoxLabelData":
                    // {CompanyID, BillNo, ModuleCode, SourceBillNo, SourceBillType, BoxCode, MaterialID}
                    return RunProc(connString, sysLang, "spWMS_GetPrintBoxLabelData",
                        new string[] { "@CompanyID", "@BillNo", "@BillTypeID", "@SourceBillNo", "@SourceBillType", "@BoxCode", "@MaterialID" }, arParameter);
                case "WMS_GetTaskProjectBillNo":
                    // {CompanyID, ModuleCode, PersonnelID, StockID}
                    return RunProc(connString, sysLang, "spWMS_GetTaskProjectBillNo",
                        new string[] { "@CompanyID", "@BillTypeID", "@PersonnelID", "@StockID" }, arParameter);
                case "WMS_GetTaskProjectSourceBillNo":
                    // {CompanyID, BillNo, ModuleCode, PersonnelID, SowingStorerID, IsNeedSowingStorer, StockID}
                    return RunProc(connString, sysLang, "spWMS_GetTaskProjectSourceBillNo",
                        new string[] { "@CompanyID", "@BillNo", "@BillTypeID", "@PersonnelID", "@SowingStorerID", "@IsNeedSowingStorer", "@StockID" }, arParameter);
                case "WMS_GetPickTaskCheckData":
                    // {CompanyID, BillTypeID, PersonnelID, StockID}
                    return RunProc(connString, sysLang, "spWMS_GetPickTaskCheckData",
                        new string[] { "@CompanyID", "@BillTypeID", "@PersonnelID", "@StockID" }, arParameter);
                case "WMS_GetCheckSourceBillNo":
                    // {CompanyID, BillNo, BillTypeID, PersonnelID, StockID}
                    return RunProc(connString, sysLang, "spWMS_GetCheckSourceBillNo",
                        new string[] { "@CompanyID", "@BillNo", "@BillTypeID", "@PersonnelID", "@StockID" }, arParameter);
                // Through CheckPickTaskParams, the listed VendCustID is sent as @SourceBillNo,
                // SowingStorerID as @SourceBillTypeID and UserID as @Operator.
                case "WMS_CheckPickTask":
                    // {CompanyID, BillNo, ModuleCode, VendCustID, SowingStorerID, OperType, TaskType, StockID, PersonnelID, UserID}
                    return RunProc(connString, sysLang, "spWMS_CheckPickTask", CheckPickTaskParams, arParameter);
                case "WMS_GetMaterialSowingData":
                    // {CompanyID, BillNo, BoxCode, StockID, PersonnelID, Type}
                    return RunProc(connString, sysLang, "spWMS_GetMaterialSowingData",
                        new string[] { "@CompanyID", "@BillNo", "@BoxCode", "@StockID", "@PersonnelID", "@Type" }, arParameter);
                // The listed UserID is sent as @Operator.
                case "WMS_GetPersGroupInfo":
                    // {CompanyID, BillNo, StockID, SourceBillNo, SourceBillTypeID, PersonnelID, UserID, TaskType, ModuleCode}
                    return RunProc(connString, sysLang, "spWMS_GetPersGroupInfo",
                        new string[] { "@CompanyID", "@BillNo", "@StockID", "@SourceBillNo", "@SourceBillTypeID", "@PersonnelID", "@Operator", "@TaskType", "@ModuleCode" }, arParameter);
                case "WMS_DeleteStyleRecDetail":
                    // {CompanyID, BillNo, BoxCode, PersonnelID, UserID}; a returned row is the refusal
                    return RunWriteProc(connString, sysLang, "spWMS_DeleteStyleRecDetail",
                        new string[] { "@CompanyID", "@BillNo", "@BoxCode", "@PersonnelID", "@Operator" }, arParameter);
                case "WMS_SetFinishedTask":
                    // {CompanyID, BillNo, SourceBillNo, SourceBillTypeID, PersonnelID, TaskType, MaterialID, SizeID, UserID, StockID, SourceBillParamType}
                    // (the positions Lgc_WMS_Pick.WMS_FinishPickAndBoxUp gives CheckFinishProjectTask; it sets TaskType "5" for its second call)
                    return RunWriteProc(connString, sysLang, "spWMS_SetFinishedTask",
                        new string[] { "@CompanyID", "@BillNo", "@SourceBillNo", "@SourceBillTypeID", "@PersonnelID", "@TaskType", "@MaterialID", "@SizeID", "@Operator", "@StockID", "@SourceBillParamType" }, arParameter);
                // This runs plain SQL rather than a procedure. The three positions are read
                // directly, so a shorter array throws an index error, which this overload doesn't
                // catch.
                case "MaterialTransferStock_GetBoxDetialIsTransfer":
                    // {CompanyID, StockID, BoxCode}
                    return GetBoxDetail(connString, arParameter[0], arParameter[1], arParameter[2]);
                default:
                    throw UnknownOption(optionType);
            }
        }

        /// <summary>
        /// 提交类操作(参数为数据集): 成功时不返回行(装箱返回 BoxID), 失败时第一格是提示
        /// </summary>
        public override DataSet ExecEspecialOperate2(string connString, string sysLang, string optionType, DataSet dsParameter)
        {
            // Every exception, including an unknown option or a missing table, becomes a one-cell
            // message DataSet, so this overload doesn't throw to its caller.
            try
            {
                switch (optionType)
                {
                    // Example: WMS_MaterialBoxUp runs spWMS_MaterialBoxUp with @FormLang as its
                    // only parameter; everything else the procedure needs comes from the first
                    // table.
                    case "WMS_MaterialPickTask":
                    case "WMS_MaterialPickTask_Cust":
                    case "WMS_MaterialPickTask2":
                    case "WMS_MaterialPickTask2_Cust":
                    case "WMS_MaterialSowTask":
                    case "WMS_SavePersGroupInfo":
                    case "WMS_UpdateStorerMove":
                    case "WMS_MaterialBoxUp":
                    case "WMS_MaterialBoxUp_Cust":
                        // The rows go to the procedure named after the operation as #MaterialTable.
                        return RunProcWithTempTables(connString, "sp" + optionType,
                            new IDbDataParameter[] { InParam("@FormLang", sysLang) },
                            new string[] { MaterialTable }, dsParameter.Tables[0]);
                    // These option names are already procedure names and are passed through
                    // unchanged.
                    case "spWMS_UpdateReceiptDetail":
                    case "spWMS_UpdateStyleRecDetail":
                        return UpdateReceiptDetail(connString, optionType, dsParameter.Tables[0]);
                    // Two tables are read, so a DataSet with only one ends up as a message from
                    // the catch below.
                    case "WMS_MaterialOutConfirmWCF":
                        return MaterialOutConfirm(connString, sysLang, dsParameter);
                    default:
                        throw UnknownOption(optionType);
                }
            }
            catch (Exception ex)
            {
                return ReturnErrorMessage(ex.Message);
            }
        }
        #endregion

        #region 提交
        /// <summary>
        /// 执行提交类存储过程; 出错时返回错误信息行(调用者把任何返回行当作失败)
        /// </summary>
        private static DataSet RunWriteProc(string connString, string sysLang, string procName, string[] paramNames, string[] arParameter)
        {
            try
            {
                // Exceptions become a message row here because the string-array overload that
                // calls this has no try block of its own.
                return RunProc(connString, sysLang, procName, paramNames, arParameter);
            }
            catch (Exception ex)
            {
                return ReturnErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// 收货明细更新: 明细行拼成写入 #MaterialTable 的语句, 以 @Sql 交给存储过程(同 Lgc_WMS_URRFID), @RetVal 小于0时回滚
        /// </summary>
        private static DataSet UpdateReceiptDetail(string connString, string procName, DataTable dtDetail)
        {
            // Builds one INSERT ... SELECT per row as text, with each value an N'...' literal with
            // single quotes doubled and NULL for null cells, for the procedure to run against
            // #MaterialTable. Example: MaterialID A'1 and a null Qty give INSERT INTO
            // #MaterialTable(MaterialID, Qty) SELECT N'A''1', NULL.
            StringBuilder sql = new StringBuilder();
            foreach (DataRow dr in dtDetail.Rows)
            {
                StringBuilder columns = new StringBuilder();
                StringBuilder values = new StringBuilder();
                foreach (DataColumn dc in dtDetail.Columns)
                {
                    // The separator depends on what this row has built so far, so each row starts
                    // its lists afresh.
                    string sep = columns.Length == 0 ? "" : ", ";
                    columns.Append(sep + dc.ColumnName);
                    values.Append(sep + (dr.IsNull(dc) ? "NULL" : "N'" + dr[dc].ToString().Replace("'", "''") + "'"));
                }
                sql.Append("\r\nINSERT INTO " + MaterialTable + "(" + columns + ")\r\nSELECT " + values + "\r\n");
            }

            // The same variable first names the output parameter to read and is then replaced by
            // the values read back.
            string[] outParameter = { "@RetVal" };
            // @RetVal starts at 1 and is in/out, so the procedure can overwrite it; a value below
            // 0 marks failure.
            IDbDataParameter[] parameters = {
                InParam("@Sql", sql.ToString()),
                DataAccess.CreateInOutParam<int>("@RetVal", DbType.Int32, 0, 1)
            };
            IDbConnection conn = DataAccess.GetConn(connString);
            IDbTransaction tran = DataAccess.OpenTrans(conn);
            try
            {
                // The procedure runs inside the transaction, so a rejected @RetVal undoes whatever
                // it wrote.
                DataSet ds = DataAccess.TranRunProc(procName, parameters, tran, outParameter, DataAccess.DefaultCommandTimeout, out outParameter);
                int retVal;
                // A missing, non-numeric or negative @RetVal rolls back; -2 gives the message
                // spWMS_UpdateReceiptDetail:-2. Zero or a positive value commits and returns the
                // procedure's result.
                if (outParameter == null || outParameter.Length == 0 || !int.TryParse(outParameter[0], out retVal) || retVal < 0)
                {
                    tran.Rollback();
                    return ReturnErrorMessage(procName + ":" + (outParameter != null && outParameter.Length > 0 ? outParameter[0] : ""));
                }
                tran.Commit();
                return ds;
            }
            catch
            {
                // Exceptions roll back and rethrow; ExecEspecialOperate2 turns them into a
                // message.
                tran.Rollback();
                throw;
            }
            finally
            {
                DataAccess.Close(conn);
            }
        }

        /// <summary>
        /// 出库交接确认: 按出库数据生成ERP出库单(spWMS_CreateOutBillData_APP), 第一张表是主表, 第二张表是明细
        /// </summary>
        private static DataSet MaterialOutConfirm(string connString, string sysLang, DataSet dsParameter)
        {
            // The master table must come first and the detail second; they become #OutBillMaster
            // and #OutBillDetail on the same transaction.
            return RunProcWithTempTables(connString, "spWMS_CreateOutBillData_APP",
                new IDbDataParameter[] { InParam("@FormLang", sysLang) },
                new string[] { "#OutBillMaster", "#OutBillDetail" }, dsParameter.Tables[0], dsParameter.Tables[1]);
        }
        #endregion

        #region 查询
        /// <summary>
        /// 箱号明细(转仓扫描用): 同一箱号的拣货箱不列, 只列出货装箱(BoxType 3), 即交接提交的箱
        /// </summary>
        private static DataSet GetBoxDetail(string connString, string companyID, string stockID, string boxCode)
        {
            // Only detail rows with BoxType '3' are returned. Material and size are left joins, so
            // detail rows with unknown IDs still appear with a null code and name, and these sort
            // first in SQL Server.
            string sql = @"
SELECT a.BoxID, a.BoxCode, b.WaveBillNo, b.MaterialID, c.MaterialCode, c.MaterialShortName, b.SizeID, d.SizeName, b.BarCode, b.Qty
FROM   Wms_MaterialBoxMaster a
       INNER JOIN Wms_MaterialBoxDetail b ON a.CompanyID = b.CompanyID AND a.BoxID = b.BoxID
       LEFT JOIN SD_Mat_Material c ON b.MaterialID = c.MaterialID
       LEFT JOIN SD_Mat_Size d ON b.SizeID = d.SizeID
WHERE  a.CompanyID = @CompanyID AND a.StockID = @StockID AND a.BoxCode = @BoxCode AND b.BoxType = '3'
ORDER BY c.MaterialCode, d.SizeName";
            return DataAccess.ExecDataSetQuery(connString, sql, new IDbDataParameter[] {
                InParam("@CompanyID", companyID), InParam("@StockID", stockID), InParam("@BoxCode", boxCode) });
        }

        /// <summary>
        /// 根据箱条码获取波次单号(待上架播种)
        /// </summary>
        /// <param name="connString">数据库连接</param>
        /// <param name="arParameter">{CompanyID, StockID, BoxCode}</param>
        /// <returns>波次单号, 箱不存在时为空</returns>
        public static string GetWaveBillNoByBoxCode(string connString, string[] arParameter)
        {
            // Reads the wave number from the box's detail rows with no BoxType filter; a null
            // result becomes an empty string through ??.
            string sql = @"
SELECT TOP 1 b.WaveBillNo
FROM   Wms_MaterialBoxMaster a
       INNER JOIN Wms_MaterialBoxDetail b ON a.CompanyID = b.CompanyID AND a.BoxID = b.BoxID
WHERE  a.CompanyID = @CompanyID AND a.StockID = @StockID AND a.BoxCode = @BoxCode";
            return DataAccess.ExecuteScalar<string>(connString, sql, new IDbDataParameter[] {
                InParam("@CompanyID", arParameter[0]), InParam("@StockID", arParameter[1]), InParam("@BoxCode", arParameter[2]) }) ?? string.Empty;
        }

        /// <summary>
        /// 储位库存查询: 储位代码、条码、货号至少给一个, 否则返回 null
        /// </summary>
        /// <param name="connString">数据库连接</param>
        /// <param name="arParameter">{CompanyID, StockID, StorerCode, BarCode, MaterialID, SizeID}</param>
        /// <returns></returns>
        public static DataSet StorerInvQuery(string connString, string[] arParameter)
        {
            string companyID = arParameter[0];
            string stockID = arParameter[1];
            // Missing trailing positions count as empty, so {C, S, L01} searches by location code
            // alone.
            string storerCode = arParameter.Length > 2 ? arParameter[2] : "";
            string barCode = arParameter.Length > 3 ? arParameter[3] : "";
            string materialID = arParameter.Length > 4 ? arParameter[4] : "";
            string sizeID = arParameter.Length > 5 ? arParameter[5] : "";
            // A size alone doesn't allow the query: one of location, barcode or material must be
            // non-blank. Otherwise null, not an empty DataSet, is returned.
            if (string.IsNullOrWhiteSpace(storerCode) && string.IsNullOrWhiteSpace(barCode) && string.IsNullOrWhiteSpace(materialID))
            {
                return null;
            }

            // The given filters are appended with AND, so they narrow the result together;
            // location and barcode are trimmed, while material and size are sent as given.
            StringBuilder sql = new StringBuilder(@"
SELECT f.BarCode, a.CompanyID, a.MaterialID, a.SizeID, a.StockID, a.StorerID, a.StorerQty Qty, b.StorerCode, b.ParentStorerID,
       p.StorerCode ParentStorerCode, c.MaterialCode, c.MaterialShortName, e.SizeName
FROM   Wms_Inv_MaterialStorer a
       INNER JOIN Wms_Bas_Storer b ON a.CompanyID = b.CompanyID AND a.StorerID = b.StorerID
       LEFT JOIN SD_Mat_Material c ON a.MaterialID = c.MaterialID
       LEFT JOIN SD_Mat_Size e ON a.SizeID = e.SizeID
       LEFT JOIN SD_Mat_MaterialSize f ON a.MaterialID = f.MaterialID AND a.SizeID = f.SizeID
       LEFT JOIN Wms_Bas_Storer p ON p.CompanyID = b.CompanyID AND p.StorerID = b.ParentStorerID
WHERE  a.CompanyID = @CompanyID AND a.StockID = @StockID");
            List<IDbDataParameter> parms = new List<IDbDataParameter> { InParam("@CompanyID", companyID), InParam("@StockID", stockID) };
            if (!string.IsNullOrWhiteSpace(storerCode))
            {
                sql.Append(" AND b.StorerCode = @StorerCode");
                parms.Add(InParam("@StorerCode", storerCode.Trim()));
            }
            if (!string.IsNullOrWhiteSpace(barCode))
            {
                // The barcode comes from the left-joined SD_Mat_MaterialSize, so stock with no
                // barcode row drops out once a barcode is given.
                sql.Append(" AND f.BarCode = @BarCode");
                parms.Add(InParam("@BarCode", barCode.Trim()));
            }
            if (!string.IsNullOrWhiteSpace(materialID))
            {
                sql.Append(" AND a.MaterialID = @MaterialID");
                parms.Add(InParam("@MaterialID", materialID));
            }
            if (!string.IsNullOrWhiteSpace(sizeID))
            {
                sql.Append(" AND a.SizeID = @SizeID");
                parms.Add(InParam("@SizeID", sizeID));
            }
            sql.Append(" ORDER BY b.StorerCode, a.MaterialID, a.SizeID");
            return DataAccess.ExecDataSetQuery(connString, sql.ToString(), parms.ToArray());
        }

        /// <summary>
        /// 波次箱拣: 根据箱号获取波次信息
        /// </summary>
        /// <param name="arParameter">{CompanyID, StockID, BoxCode}</param>
        public static DataSet OUT_GetWaveInfoByBoxCode(string connString, string sysLang, string[] arParameter)
        {
            return RunProc(connString, sysLang, "spWMS_OUT_GetWaveInfoByBoxCode", new string[] { "@CompanyID", "@StockID", "@BoxCode" }, arParameter);
        }

        /// <summary>
        /// 生成任务: 出库单明细
        /// </summary>
        /// <param name="arParameter">{CompanyID, StockID, BillNo, BillTypeID}</param>
        public static DataTable OUT_GetTaskDetail(string connString, string sysLang, string[] arParameter)
        {
            return FirstTable(RunProc(connString, sysLang, "spWMS_OUT_GetTaskDetail", new string[] { "@CompanyID", "@StockID", "@BillNo", "@BillTypeID" }, arParameter));
        }

        /// <summary>
        /// 生成任务: 出库单尺码明细
        /// </summary>
        /// <param name="arParameter">{CompanyID, StockID, BillNo, BillTypeID}</param>
        public static DataTable GetTaskDetail(string connString, string sysLang, string[] arParameter)
        {
            return FirstTable(RunProc(connString, sysLang, "spWMS_GetTaskDetail", new string[] { "@CompanyID", "@StockID", "@BillNo", "@BillTypeID" }, arParameter));
        }

        /// <summary>
        /// Returns null rather than throwing when the procedure gives no DataSet or no table.
        /// </summary>
        private static DataTable FirstTable(DataSet ds)
        {
            return ds != null && ds.Tables.Count > 0 ? ds.Tables[0] : null;
        }
        #endregion

        #region 波次/库存
        /// <summary>
        /// 生成出库波次: 每行一张来源单 {CompanyID, StockID, PersonnelID, Operator, BillNo, BillTypeID, SowingStorerID},
        /// 来源单以 #BillList 交给 spWMS_CreateWaveBillOut
        /// </summary>
        /// <returns>第一张表: ErrorCode("1" 成功), ErrorMsg</returns>
        public static DataSet CreateWaveBillOut(string connString, string sysLang, List<string[]> list)
        {
            // A null or empty list returns ErrorCode -1 without touching the database.
            if (list == null || list.Count == 0)
            {
                return ReturnErrorCodeAndMessage("-1", "没有来源单");
            }
            // Company, stock, person and operator come from the first row only; every row adds
            // just BillNo, BillTypeID and SowingStorerID.
            string[] first = list[0];
            DataTable dtBill = new DataTable();
            dtBill.Columns.Add("BillNo", typeof(string));
            dtBill.Columns.Add("BillTypeID", typeof(string));
            dtBill.Columns.Add("SowingStorerID", typeof(string));
            foreach (string[] row in list)
            {
                // A row of six entries gets an empty SowingStorerID.
                dtBill.Rows.Add(row[4], row[5], row.Length > 6 ? row[6] : "");
            }
            try
            {
                DataSet ds = RunProcWithTempTables(connString, "spWMS_CreateWaveBillOut",
                    new IDbDataParameter[] { InParam("@CompanyID", first[0]), InParam("@StockID", first[1]), InParam("@PersonnelID", first[2]), InParam("@Operator", first[3]), InParam("@FormLang", sysLang) },
                    new string[] { "#BillList" }, dtBill);
                // A result without an ErrorCode column or without rows becomes ErrorCode -1, so
                // callers can always read ErrorCode from the first row.
                if (ds == null || ds.Tables.Count == 0 || !ds.Tables[0].Columns.Contains("ErrorCode") || ds.Tables[0].Rows.Count == 0)
                {
                    return ReturnErrorCodeAndMessage("-1", "spWMS_CreateWaveBillOut:没有返回结果");
                }
                return ds;
            }
            catch (Exception ex)
            {
                // RunProcWithTempTables has already rolled back, and the exception text comes back
                // with ErrorCode -1.
                return ReturnErrorCodeAndMessage("-1", ex.Message);
            }
        }

        /// <summary>
        /// 检查储位库存: 明细按储位+货品+尺码汇总 ConfirmQty, 与储位库存比较
        /// </summary>
        /// <param name="arParameter">{CompanyID, ...}</param>
        /// <param name="dsParameter">拣货明细(StockID, ExpStorerID, ExpStorerCode, MaterialID, MaterialCode, SizeID, SizeName, ConfirmQty)</param>
        /// <returns>库存不足的行(StorerCode, MaterialCode, SizeName, Qty, StorerQty); 都足够时为空表</returns>
        public static DataSet Comm_CheckStorerInv(string connString, string sysLang, string[] arParameter, DataSet dsParameter)
        {
            string companyID = arParameter[0];
            DataTable dtShort = new DataTable("ShortInv");
            // Key and name columns are strings and quantities are decimal, so Qty can be summed
            // and compared as decimal.
            foreach (string column in new[] { "StockID", "StorerID", "StorerCode", "MaterialID", "MaterialCode", "SizeID", "SizeName" })
            {
                dtShort.Columns.Add(column, typeof(string));
            }
            dtShort.Columns.Add("Qty", typeof(decimal));
            dtShort.Columns.Add("StorerQty", typeof(decimal));

            // Rows for the same location, material and size are summed before the comparison.
            Dictionary<string, DataRow> sums = new Dictionary<string, DataRow>();
            foreach (DataRow dr in dsParameter.Tables[0].Rows)
            {
                string key = dr["StockID"] + "\u0001" + dr["ExpStorerID"] + "\u0001" + dr["MaterialID"] + "\u0001" + dr["SizeID"];
                DataRow sum;
                if (!sums.TryGetValue(key, out sum))
                {
                    // The first row of a key supplies the codes and names, and later rows only add
                    // to Qty. The row stays detached from dtShort until it proves short.
                    sum = dtShort.NewRow();
                    sum["StockID"] = dr["StockID"];
                    sum["StorerID"] = dr["ExpStorerID"];
                    sum["StorerCode"] = dr["ExpStorerCode"];
                    sum["MaterialID"] = dr["MaterialID"];
                    sum["MaterialCode"] = dr["MaterialCode"];
                    sum["SizeID"] = dr["SizeID"];
                    sum["SizeName"] = dr["SizeName"];
                    sum["Qty"] = 0m;
                    sums.Add(key, sum);
                }
                // A blank ConfirmQty adds nothing: rows of 2, blank and 3 for one key give Qty 5.
                if (dr["ConfirmQty"].ToString().Trim() != "")
                {
                    sum["Qty"] = (decimal)sum["Qty"] + Convert.ToDecimal(dr["ConfirmQty"]);
                }
            }

            // One query runs per summed key. SUM over no rows is NULL, which IsNull turns into 0,
            // so a location with no stock shows 0.
            string sql = @"
SELECT IsNull(SUM(StorerQty), 0) FROM Wms_Inv_MaterialStorer
WHERE  CompanyID = @CompanyID AND StockID = @StockID AND StorerID = @StorerID AND MaterialID = @MaterialID AND SizeID = @SizeID";
            foreach (DataRow sum in sums.Values)
            {
                object storerQty = DataAccess.ExecuteScalar<object>(connString, sql, new IDbDataParameter[] {
                    InParam("@CompanyID", companyID), InParam("@StockID", sum["StockID"]), InParam("@StorerID", sum["StorerID"]),
                    InParam("@MaterialID", sum["MaterialID"]), InParam("@SizeID", sum["SizeID"]) });
                sum["StorerQty"] = storerQty == null || storerQty == DBNull.Value ? 0m : Convert.ToDecimal(storerQty);
                // Only a key whose stock is below its total is added: stock 4 against Qty 5 is
                // reported, 5 against 5 is not. An empty table therefore means every key has
                // enough.
                if ((decimal)sum["StorerQty"] < (decimal)sum["Qty"])
                {
                    dtShort.Rows.Add(sum);
                }
            }
            DataSet ds = new DataSet();
            ds.Tables.Add(dtShort);
            return ds;
        }

        /// <summary>
        /// 线边库调整: 明细(MaterialID, MaterialCode, SizeID, SizeName, ConfirmQty)以 #MaterialTable 交给 spWMS_Inv_StorerMove2
        /// </summary>
        /// <param name="arParameter">{CompanyID, StockID, StorerID, NewStorerID, PersonnelID, Operator}</param>
        /// <returns>存储过程返回的提示(没有时为空)</returns>
        public static string spWMS_Inv_StorerMove2(string connString, string sysLang, string[] arParameter, DataSet dsParameter)
        {
            // sysLang is appended as @FormLang after the six positional values, and the material
            // rows go in as #MaterialTable on the same transaction.
            IDbDataParameter[] parms = CreateProcParams(sysLang,
                new string[] { "@CompanyID", "@StockID", "@StorerID", "@NewStorerID", "@PersonnelID", "@Operator" }, arParameter);
            DataSet ds = RunProcWithTempTables(connString, "spWMS_Inv_StorerMove2", parms, new string[] { MaterialTable }, dsParameter.Tables[0]);
            // GetFirst gives an empty string when the procedure returns no table, row or column;
            // exceptions from RunProcWithTempTables pass through to the caller.
            return GetFirst(ds);
        }
        #endregion
    }
}
