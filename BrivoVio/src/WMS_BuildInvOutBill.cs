/*
 * Confirms the outbound handover of picked goods. Each BuildInvOutBill3 variant marks pick-task
 * out and pick detail rows with OutStatus '1' and checks the parameter DataSet. It then sends that
 * DataSet to the "WMS_MaterialOutConfirmWCF" operation, either in-process or through the bill
 * service client, and marks the same rows '2' once that succeeds. Failures are logged through the
 * NLog "error" logger and return a BaseModel with IsOK false and a message from FrmWMS_GetRes. The
 * file also holds helpers that read first-column values, split a table by row count and quote SQL
 * string literals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using DBACCESS;
using BrivoVio;
using BrivoVio.Model;
using BrivoVio.WmsService;
using NLog.Targets;
using System.Linq;




namespace BrivoVio
{
    /// <summary>
    /// 依据拣货任务加工出库指令
    /// 出库交接 ：   依据拣货任务更新出库状态
    /// </summary>
    public class WMS_BuildInvOutBill : LgcBase
    {
        /// <summary>
        /// 出库交接(按来源单)
        /// </summary>
        public static BaseModel BuildInvOutBill3(string _Company, string WaveBillNo, string SourceBillNo, string SourceBillTypeID, DataSet dsParam)
        {
            // This object is returned unchanged on success; every failure path sets Msg and IsOK
            // false before returning early.
            BaseModel result = new BaseModel();

            StringBuilder sqlStart = new StringBuilder();
            // Both UPDATE statements go in one batch, filtered by company, wave bill number,
            // source bill number and source bill type, so only that source bill's lines within the
            // wave are touched.
            sqlStart.Append(" Update Wms_PickTaskOutDetail Set OutStatus  = '1' ");
            sqlStart.Append(" Where CompanyID = '" + SqlQuote(_Company) + "' and BillNo = '" + SqlQuote(WaveBillNo) + "'");
            sqlStart.Append(" and SourceBillNo = '" + SqlQuote(SourceBillNo) + "' and SourceBillTypeID = '" + SqlQuote(SourceBillTypeID) + "' ");
            sqlStart.Append(" Update Wms_PickTaskPickDetail Set OutStatus  = '1' ");
            sqlStart.Append(" Where CompanyID = '" + SqlQuote(_Company) + "' and BillNo = '" + SqlQuote(WaveBillNo) + "'");
            sqlStart.Append(" and SourceBillNo = '" + SqlQuote(SourceBillNo) + "' and SourceBillTypeID = '" + SqlQuote(SourceBillTypeID) + "' ");
            int startCount = DataAccess.ExecuteNonQuery(LgcBase.ConnString, sqlStart.ToString());
            // A batch result of zero or less counts as no matching rows, and the method stops
            // before the outbound operation runs.
            if (startCount <= 0)
            {
                NLog.LogManager.GetLogger("error").Info(" 出库交接2---更新本地出货状态1---失败了!!!---执行更新失败: " + sqlStart);
                result.Msg = FrmWMS_GetRes.GetInfo("WMS_MaterialOutConfirm9");
                result.IsOK = false;
                return result;
            }

            // The parameter set must hold at least two tables, with the second one present; rows
            // already set to status '1' stay there on this return.
            if (LgcBase.isNull(dsParam) || dsParam.Tables.Count < 2 || LgcBase.isNull(dsParam.Tables[1]))
            {
                NLog.LogManager.GetLogger("error").Info(" 出库交接,准备异步,获取参数失败! WaveBillNo:" + WaveBillNo + ",SourceBillNo:" + SourceBillNo + ",SourceBillNo:" + SourceBillTypeID + ",dsParam:" + dsParam);
                result.Msg = FrmWMS_GetRes.GetInfo("WMS_MaterialOutConfirm8");
                result.IsOK = false;
                return result;
            }

            // A case-insensitive match of the WMSCallType setting against "ado" selects the
            // in-process path; any other value uses the service client.
            if (LgcBase.GetConfig("WMSCallType").ToUpper() == "ado".ToUpper())
            {
                // The parameters and the result are written to the error log table around the
                // call, keyed by wave and source bill, so each handover leaves a before and an
                // after record.
                LgcComm.SaveErrorLog(LgcBase.ConnString, _Company, WaveBillNo, "spWMS_CreateOutBillData_APP", SourceBillNo, LgcComm.Table2String(dsParam));
                DataSet dsResult = Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_MaterialOutConfirmWCF", dsParam);
                LgcComm.SaveErrorLog(LgcBase.ConnString, _Company, WaveBillNo, "spWMS_CreateOutBillData_APP_END", SourceBillNo, LgcComm.Table2String(dsResult));
                // On this path any row in the first returned table means failure, and its text is
                // appended to the message.
                if (dsResult != null && dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
                {
                    LgcComm.SaveErrorLog(LgcBase.ConnString, _Company, WaveBillNo, "spWMS_CreateOutBillData_APP_END_ERROR", SourceBillNo, LgcComm.Table2String(dsResult));
                    result.Msg = FrmWMS_GetRes.GetInfo("WMS_MaterialOutConfirm8") + "," + FrmWMS_GetRes.GetInfo("WMS_MaterialRecConfirm12") + LgcComm.Table2String(dsResult);
                    result.IsOK = false;
                    return result;
                }
            }
            else
            {
                try
                {
                    ZenvivelI_BillClient client = new ZenvivelI_BillClient();
                    // A copy of the parameters is sent with "CN" as the language argument; the
                    // returned bytes are turned back into a DataSet, and one that LgcBase.isNull
                    // does not treat as empty is read as an error list.
                    byte[] data = client.ExecEspecialOperate3(LgcBase.GetDBID(), "CN", "LgcWMS", "Wms_ScanPublic", "WMS_MaterialOutConfirmWCF", dsParam.Copy());
                    DataSet dsError = Util.ByteToDataSet(data);
                    if (!LgcBase.isNull(dsError))
                    {
                        NLog.LogManager.GetLogger("error").Info(" 出库交接2---调用服务,---失败!!!---执行失败" + LgcBase.GetDBID() + LgcComm.Table2String(dsError.Tables[0]));
                        result.Msg = FrmWMS_GetRes.GetInfo("WMS_MaterialOutConfirm8");
                        result.IsOK = false;
                        return result;
                    }
                }
                catch (Exception ex)
                {
                    // Service exceptions produce the same message key as a reported error, and
                    // only ex.Message is logged.
                    NLog.LogManager.GetLogger("error").Info(" 出库交接,调用服务失败 : " + ex.Message);
                    result.Msg = FrmWMS_GetRes.GetInfo("WMS_MaterialOutConfirm8");
                    result.IsOK = false;
                    return result;
                }
            }

            StringBuilder sqlEnd = new StringBuilder();
            // Status '2' is written only after the outbound operation reported no error, and it
            // uses the same filter as the status '1' update.
            sqlEnd.Append(" Update Wms_PickTaskOutDetail Set OutStatus  = '2' ");
            sqlEnd.Append(" Where CompanyID = '" + SqlQuote(_Company) + "' and BillNo = '" + SqlQuote(WaveBillNo) + "'  ");
            sqlEnd.Append(" and SourceBillNo = '" + SqlQuote(SourceBillNo) + "' and SourceBillTypeID = '" + SqlQuote(SourceBillTypeID) + "' ");
            sqlEnd.Append(" Update Wms_PickTaskPickDetail Set OutStatus  = '2' ");
            sqlEnd.Append(" Where CompanyID = '" + SqlQuote(_Company) + "' and BillNo = '" + SqlQuote(WaveBillNo) + "'  ");
            sqlEnd.Append(" and SourceBillNo = '" + SqlQuote(SourceBillNo) + "' and SourceBillTypeID = '" + SqlQuote(SourceBillTypeID) + "' ");
            int endCount = DataAccess.ExecuteNonQuery(LgcBase.ConnString, sqlEnd.ToString());
            // A non-positive count here returns its own key, WMS_MaterialOutConfirm10, even though
            // the outbound operation has already run.
            if (endCount <= 0)
            {
                NLog.LogManager.GetLogger("error").Info(" 出库交接2---更新本地出货状态2---失败了!!!---执行更新失败: " + sqlEnd);
                result.Msg = FrmWMS_GetRes.GetInfo("WMS_MaterialOutConfirm10");
                result.IsOK = false;
                return result;
            }
            return result;
        }

        /// <summary>
        /// 出库交接(按波次)
        /// </summary>
        public static BaseModel BuildInvOutBill3ByWave(string _Company, string WaveBillNo, DataSet dsParam)
        {
            // This runs the same sequence as BuildInvOutBill3, but every update filters only by
            // company and wave bill number, so all source bills in the wave pass through status
            // '1' and '2' together.
            BaseModel result = new BaseModel();

            StringBuilder sqlStart = new StringBuilder();
            sqlStart.Append(" Update Wms_PickTaskOutDetail Set OutStatus  = '1' ");
            sqlStart.Append(" Where CompanyID = '" + SqlQuote(_Company) + "' and BillNo = '" + SqlQuote(WaveBillNo) + "'");
            sqlStart.Append(" Update Wms_PickTaskPickDetail Set OutStatus  = '1' ");
            sqlStart.Append(" Where CompanyID = '" + SqlQuote(_Company) + "' and BillNo = '" + SqlQuote(WaveBillNo) + "'");
            int startCount = DataAccess.ExecuteNonQuery(LgcBase.ConnString, sqlStart.ToString());
            if (startCount <= 0)
            {
                NLog.LogManager.GetLogger("error").Info(" 出库交接2---更新本地出货状态1---失败了!!!---执行更新失败: " + sqlStart);
                result.Msg = FrmWMS_GetRes.GetInfo("WMS_MaterialOutConfirm9");
                result.IsOK = false;
                return result;
            }

            if (LgcBase.isNull(dsParam) || dsParam.Tables.Count < 2 || LgcBase.isNull(dsParam.Tables[1]))
            {
                NLog.LogManager.GetLogger("error").Info(" 出库交接,准备异步,获取参数失败! WaveBillNo:" + WaveBillNo + ",dsParam:" + dsParam);
                result.Msg = FrmWMS_GetRes.GetInfo("WMS_MaterialOutConfirm8");
                result.IsOK = false;
                return result;
            }

            if (LgcBase.GetConfig("WMSCallType").ToUpper() == "ado".ToUpper())
            {
                // An empty string fills the source bill slot of each log entry because no single
                // source bill applies.
                LgcComm.SaveErrorLog(LgcBase.ConnString, _Company, WaveBillNo, "spWMS_CreateOutBillData_APP", "", LgcComm.Table2String(dsParam));
                DataSet dsResult = Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_MaterialOutConfirmWCF", dsParam);
                LgcComm.SaveErrorLog(LgcBase.ConnString, _Company, WaveBillNo, "spWMS_CreateOutBillData_APP_END", "", LgcComm.Table2String(dsResult));
                if (dsResult != null && dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
                {
                    LgcComm.SaveErrorLog(LgcBase.ConnString, _Company, WaveBillNo, "spWMS_CreateOutBillData_APP_END_ERROR", "", LgcComm.Table2String(dsResult));
                    result.Msg = FrmWMS_GetRes.GetInfo("WMS_MaterialOutConfirm8") + "," + FrmWMS_GetRes.GetInfo("WMS_MaterialRecConfirm12") + LgcComm.Table2String(dsResult);
                    result.IsOK = false;
                    return result;
                }
            }
            else
            {
                try
                {
                    ZenvivelI_BillClient client = new ZenvivelI_BillClient();
                    // The service call and the way errors are read match the per-source-bill
                    // variant.
                    byte[] data = client.ExecEspecialOperate3(LgcBase.GetDBID(), "CN", "LgcWMS", "Wms_ScanPublic", "WMS_MaterialOutConfirmWCF", dsParam.Copy());
                    DataSet dsError = Util.ByteToDataSet(data);
                    if (!LgcBase.isNull(dsError))
                    {
                        NLog.LogManager.GetLogger("error").Info(" 出库交接2---调用服务,---失败!!!---执行失败" + LgcBase.GetDBID() + LgcComm.Table2String(dsError.Tables[0]));
                        result.Msg = FrmWMS_GetRes.GetInfo("WMS_MaterialOutConfirm8");
                        result.IsOK = false;
                        return result;
                    }
                }
                catch (Exception ex)
                {
                    NLog.LogManager.GetLogger("error").Info(" 出库交接,调用服务失败 : " + ex.Message);
                    result.Msg = FrmWMS_GetRes.GetInfo("WMS_MaterialOutConfirm8");
                    result.IsOK = false;
                    return result;
                }
            }

            // This finishing update matches the status '1' batch exactly, so the same rows reach
            // '2'.
            StringBuilder sqlEnd = new StringBuilder();
            sqlEnd.Append(" Update Wms_PickTaskOutDetail Set OutStatus  = '2' ");
            sqlEnd.Append(" Where CompanyID = '" + SqlQuote(_Company) + "' and BillNo = '" + SqlQuote(WaveBillNo) + "'  ");
            sqlEnd.Append(" Update Wms_PickTaskPickDetail Set OutStatus  = '2' ");
            sqlEnd.Append(" Where CompanyID = '" + SqlQuote(_Company) + "' and BillNo = '" + SqlQuote(WaveBillNo) + "'  ");
            int endCount = DataAccess.ExecuteNonQuery(LgcBase.ConnString, sqlEnd.ToString());
            if (endCount <= 0)
            {
                NLog.LogManager.GetLogger("error").Info(" 出库交接2---更新本地出货状态2---失败了!!!---执行更新失败: " + sqlEnd);
                result.Msg = FrmWMS_GetRes.GetInfo("WMS_MaterialOutConfirm10");
                result.IsOK = false;
                return result;
            }
            return result;
        }

        /// <summary>
        /// 出库单作废
        /// </summary>
        public static BaseModel OutTran_BillCancel(string CompanyID, string StockID, string PersonnelID, string UserID, string BillNo, string SourceBillNo, string SourceBillTypeID)
        {
            BaseModel result = new BaseModel();
            // Always returns failure, with a fixed instruction to void the bill on the ERP side,
            // whatever the arguments.
            result.Msg = "请在ERP端执行作废单据的操作!";
            result.IsOK = false;
            return result;
        }

        private static DataSet GetOutInvConfirmDetail(string _Company, string _PersonnelID, string _UserID, string _StockID, string _SourceValue, string _OutStatus)
        {
            // The string array is positional: company, an empty slot, the query name
            // "GetOutInvConfirmDetail", source value, out status, personnel, user, stock;
            // reordering it changes what the query receives.
            return Lgc_WMS_ScanPublic.ExecEspecialOperate2("WMS_GetScanTaskSearchData", new string[] { _Company, "", "GetOutInvConfirmDetail", _SourceValue, _OutStatus, _PersonnelID, _UserID, _StockID });
        }

        /// <summary>
        /// Collects first-column values from the first table and skips cells that are blank after
        /// trimming (a DBNull reads as empty), but keeps the untrimmed text; ds must contain at
        /// least one table.
        /// </summary>
        protected virtual IList<string> DataSetToArrayList(DataSet ds)
        {
            IList<string> list = new List<string>();
            for (int index = 0; index < ds.Tables[0].Rows.Count; index++)
            {
                DataRow row = ds.Tables[0].Rows[index];
                if (row[0].ToString().Trim().Length != 0)
                {
                    list.Add(row[0].ToString());
                }
            }
            return list;
        }

        /// <summary>
        /// Unlike DataSetToArrayList, the array keeps one slot per row, so a blank first cell
        /// leaves null at its index; rows "A", " ", "B" give {"A", null, "B"}.
        /// </summary>
        protected virtual string[] DataSetToList(DataSet ds)
        {
            string[] values = new string[ds.Tables[0].Rows.Count];
            for (int index = 0; index < ds.Tables[0].Rows.Count; index++)
            {
                DataRow row = ds.Tables[0].Rows[index];
                if (row[0].ToString().Trim().Length != 0)
                {
                    values[index] = row[0].ToString();
                }
            }
            return values;
        }

        /// <summary>
        /// 按行数拆分数据表,余下的行归入最后一个表
        /// </summary>
        public static DataSet SplitDataTable(DataTable sourceTable, int rowsNum)
        {
            // rowsNum must be positive, because zero throws DivideByZeroException here. For
            // example, 10 rows with rowsNum 4 give tableCount 2 and remainder 2.
            int tableCount = sourceTable.Rows.Count / rowsNum;
            int remainder = sourceTable.Rows.Count % rowsNum;
            DataSet ds = new DataSet();
            // An empty source table also takes this path and yields one empty copy.
            if (tableCount == 0)
            {
                // With fewer rows than rowsNum, a copy of the source table is added to the DataSet,
                // because a DataTable that already belongs to another DataSet cannot be added
                // again.
                ds.Tables.Add(sourceTable.Copy());
            }
            else
            {
                DataTable[] tables = new DataTable[tableCount];
                for (int t = 0; t < tableCount; t++)
                {
                    // Split tables copy only column names and types, not the source table's name,
                    // keys or constraints; only the fewer-rows path keeps a full copy.
                    tables[t] = new DataTable();
                    foreach (DataColumn column in sourceTable.Columns)
                    {
                        tables[t].Columns.Add(column.ColumnName, column.DataType);
                    }
                }
                for (int t = 0; t < tableCount; t++)
                {
                    int end = (t + 1) * rowsNum;
                    // The last table takes the remainder: for 10 rows and rowsNum 4, table 0 gets
                    // rows 0 to 3 and table 1 gets rows 4 to 9, because end becomes 8 + 2.
                    if (t == tableCount - 1)
                    {
                        end += remainder;
                    }
                    for (int r = t * rowsNum; r < end; r++)
                    {
                        // ImportRow copies the row's values into the new table and leaves the
                        // source rows in place.
                        tables[t].ImportRow(sourceTable.Rows[r]);
                    }
                }
                foreach (DataTable table in tables)
                {
                    ds.Tables.Add(table);
                }
            }
            return ds;
        }

        /// <summary>
        /// Doubles each single quote so the value fits inside a '...' SQL literal, e.g. O'Neil
        /// becomes O''Neil; null stays null, and concatenation then puts nothing between the
        /// quotes.
        /// </summary>
        private static string SqlQuote(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
