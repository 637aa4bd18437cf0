using LgcWMS;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;

namespace BrivoVio
{
    public class TaskListBusiness : LgcBase
    {
        private static string BillNo
        {
            get;
            set;
        }

        private static string CurSourceBillNo = string.Empty,
                              CurSourceBillTypeID = string.Empty,
                              CurTaskType = string.Empty;

        private static string _CompanyID = string.Empty,
                              _PersonnelID = string.Empty,
                              _filterSQL = string.Empty,
                              _StockID = string.Empty,
                              taskFilter = string.Empty;

        private static DataTable dtTaskList = null,
                                 dtTaskERPBillList = null,
                                 dtContainBillInfo = null;

        private DataTable dtTaskDetailInfo = null,
                          dtTaskDetailDifInfo = null;

        private DataSet dsTaskList = null;
        private DataTable dtTaskBill = null;

        #region 公共属性
        public DataTable TableTaskList
        {
            get { return dtTaskList; }
        }
        public DataTable TableTaskDetailInfo
        {
            get { return dtTaskDetailInfo; }
        }
        public DataTable TableTaskDetailDifInfo
        {
            get { return dtTaskDetailDifInfo; }
        }
        public DataTable TableTaskERPBillList
        {
            get { return dtTaskERPBillList; }
        }
        public DataSet DataSetTaskList
        {
            get { return dsTaskList; }
        }
        public DataTable TableTaskBill
        {
            get { return dtTaskBill; }
        }
        #endregion

        public TaskListBusiness(string formModuleCode)
        {
        }

        /// <summary>
        /// Reads whereArray positions 0, 1, 2 and 4 to 8, so it needs at least nine entries or it
        /// throws before the backend call. The values go into static fields because the reload and
        /// the background sync read them after this method returns.
        /// </summary>
        public static string StartTask(string[] whereArray)
        {
            _CompanyID = whereArray[0];
            BillNo = whereArray[1];
            _PersonnelID = whereArray[2];
            CurSourceBillNo = whereArray[4];
            CurTaskType = whereArray[5];
            CurSourceBillTypeID = whereArray[6];
            _filterSQL = whereArray[7];
            _StockID = whereArray[8];


            // Only the string "0" counts as success. Any other result is returned as it is, with
            // no reload and no sync started.
            string strResult = Lgc_WMS_TaskList.ExecEspecialOperate("StartTask", whereArray);

            if (strResult == "0")
            {
                // The reload takes company, personnel, filter and stock in this order, and
                // GetTaskListTable reads the filter from position 2.
                string[] newWhereArray = { _CompanyID, _PersonnelID, _filterSQL, _StockID };
                GetTaskListTable(newWhereArray);

                // The sync runs on a BackgroundWorker, so StartTask returns right after the
                // reload. Its outcome arrives later in bgWorker_RunWorkerCompleted, which reads
                // the same static fields, so a second StartTask before it ends changes what it
                // sees.
                BackgroundWorker bWorker = new BackgroundWorker();
                bWorker.DoWork += new DoWorkEventHandler(bgWorker_DoWork);
                bWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgWorker_RunWorkerCompleted);
                bWorker.RunWorkerAsync();
            }

            return strResult;
        }

        private static void GetTaskListTable(string[] whereArray)
        {
            // Keeps the filter for the UpdatePerTaskStatus call made after the sync ends.
            taskFilter = whereArray[2];

            // The result must hold at least three tables, or Tables[2] throws. Table 1 lists
            // source bills, and table 2 links bills to source bills through a Direction column.
            DataSet dsTask = Lgc_WMS_TaskList.ExecEspecialOperate2("GetTaskListTable", whereArray);

            dtTaskList = dsTask.Tables[0];
            dtTaskERPBillList = dsTask.Tables[1];
            dtContainBillInfo = dsTask.Tables[2];

        }

        /// <summary>
        /// Each exception type becomes a marker string in e.Result, so the completion handler only
        /// compares text. Only "0" from a finished sync leads to a status update.
        /// </summary>
        private static void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                e.Result = SyncSourceBillWmsStatus();
            }
            catch (System.Net.WebException)
            {
                e.Result = "WebEx";
            }
            catch (System.Threading.ThreadAbortException)
            {
                e.Result = "ThreadEx";
            }
            catch (Exception)
            {
                e.Result = "Ex";
            }
        }

        /// <summary>
        /// Runs the status update only when the sync result is "0". Errors from that update are
        /// swallowed, so the caller of StartTask never hears of them.
        /// </summary>
        private static void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Result.ToString().Trim() == "0")
            {
                if (dtTaskERPBillList != null)
                {
                    try
                    {
                        string wmstype = GetWmsTaskType();

                        string[] Syncwhere = { _CompanyID, BillNo, _PersonnelID, wmstype, taskFilter };

                        Lgc_WMS_TaskList.ExecEspecialOperate("UpdatePerTaskStatus", Syncwhere);
                    }
                    catch
                    { }
                }
            }
        }

        /// <summary>
        /// 返回任务来源的业务类型
        /// </summary>
        /// <returns></returns>
        private static string GetWmsTaskType()
        {
            // Grouping by the trimmed BillTypeID yields each distinct type once.
            var result2 = from item in dtTaskERPBillList.AsEnumerable()
                          group item by item["BillTypeID"].ToString().Trim() into x1
                          select x1.Key;

            StringBuilder LogCnBillTypeID = new StringBuilder();
            // Starting with '' keeps the list from ever being empty. For example, types A and B
            // give '','A','B' after the trailing comma is trimmed, and a table with no rows gives
            // just ''.
            LogCnBillTypeID.Append("'',");

            if (result2 != null && result2.Count() > 0)
            {
                foreach (var key2 in result2)
                {
                    // Single quotes inside a type are doubled, so each value stays one SQL string
                    // literal.
                    LogCnBillTypeID.Append("'" + key2.Replace("'", "''") + "',");
                }
            }
            string wmstype = LogCnBillTypeID.ToString().Trim(new char[] { ',' });
            return wmstype;
        }

        private static string SyncSourceBillWmsStatus()
        {
            StringBuilder sb = new StringBuilder();

            //执行单据状态同步
            DataTable TempBillNoTable = dtTaskERPBillList.Clone();
            // Clone copies the columns but no rows. Marking BillNo ReadOnly makes CreateInsertSql
            // leave that column out of every INSERT, and the key check keeps Add from throwing on
            // an existing key.
            if (TempBillNoTable.Columns.Contains("BillNo") && (!TempBillNoTable.Columns["BillNo"].ExtendedProperties.ContainsKey("ReadOnly")))
            {
                TempBillNoTable.Columns["BillNo"].ExtendedProperties.Add("ReadOnly", true);
            }

            // ImportRow keeps each row's state, so a Deleted row is copied here but later skipped
            // by GetAllRowSaveSql.
            foreach (DataRow dr in dtTaskERPBillList.Rows)
            {
                TempBillNoTable.ImportRow(dr);
            }

            // Doubling quotes keeps the bill number one literal inside the Select filter, and a
            // null bill number becomes empty.
            string filterBillNo = (BillNo ?? string.Empty).Replace("'", "''");

            DataRow[] drBillInfos = null;
            // Task types 0 and 1 add linked source bills with Direction 0, type 3 adds those with
            // Direction 1, and any other type adds only the current source bill.
            if (CurTaskType == "0" || CurTaskType == "1")
            {
                drBillInfos = dtContainBillInfo.Select(" BillNo = '" + filterBillNo + "' And Direction = 0 ");

                foreach (DataRow dr in drBillInfos)
                {
                    // Rows.Add fills columns by position: an empty first value, then company,
                    // source bill, bill type and task type. The cloned table therefore needs at
                    // least five columns in that order.
                    TempBillNoTable.Rows.Add(string.Empty, _CompanyID, dr["SourceBillNo"], dr["SourceBillTypeID"], CurTaskType);
                }
            }
            else if (CurTaskType == "3")
            {
                drBillInfos = dtContainBillInfo.Select(" BillNo = '" + filterBillNo + "' And Direction = 1 ");

                foreach (DataRow dr in drBillInfos)
                {
                    TempBillNoTable.Rows.Add(string.Empty, _CompanyID, dr["SourceBillNo"], dr["SourceBillTypeID"], CurTaskType);
                }
            }
            else
            {
                TempBillNoTable.Rows.Add(string.Empty, _CompanyID, CurSourceBillNo, CurSourceBillTypeID, CurTaskType);
            }


            // Each row becomes one INSERT into the temp table. The statements are joined with
            // spaces into one batch, which is passed as the third entry of Syncwhere.
            var sqlStr = GetAllRowSaveSql("#BillListTable", TempBillNoTable);

            foreach (string str in sqlStr)
            {
                sb.Append(str);
                sb.Append(" ");
            }
            string[] Syncwhere = { _CompanyID, "CN", sb.ToString().Trim() };

            // "ado" in any letter case picks the direct call with the connection string, and any
            // other setting goes through the service client. Either way the method returns "0"
            // unless the call throws.
            if (LgcBase.GetConfig("WMSCallType").ToUpper() == "ado".ToUpper())
            {
                LgcWMS.LgcWMS_TaskList.SyncBillWmsStatus(LgcBase.ConnString, "CN", Syncwhere);
            }
            else
            {
                WmsService.ZenvivelI_BillClient ttt = new WmsService.ZenvivelI_BillClient();
                DataSet dt = ttt.ExecEspecialOperate2(LgcBase.GetDBID(), "CN", "LgcWMS", "WMS_TaskList", "SyncBillWmsStatus", Syncwhere);
            }

            return "0";
        }

        /// <summary>
        /// Only Unchanged, Added and Modified rows yield a statement, so the list can be shorter
        /// than Rows.
        /// </summary>
        public static System.Collections.Generic.List<string> GetAllRowSaveSql(string tableName, DataTable dtData)
        {
            System.Collections.Generic.List<string> strList = new System.Collections.Generic.List<string>();
            foreach (DataRow row in dtData.Rows)
            {
                switch (row.RowState)
                {
                    case DataRowState.Unchanged:
                    case DataRowState.Added:
                    case DataRowState.Modified:
                        strList.Add(CreateInsertSql(tableName, row, dtData.Columns));
                        break;
                }
            }
            return strList;
        }

        private static string CreateInsertSql(string tableName, DataRow drData, DataColumnCollection dcColumnInfos)
        {
            StringBuilder InsertSql = new StringBuilder();
            // The table name is inserted unquoted, exactly as passed.
            InsertSql.Append("Insert Into " + tableName + " (");

            string ColumnNames = string.Empty;
            string ColumnValues = string.Empty;
            foreach (DataColumn dcColumn in dcColumnInfos)
            {
                // Columns flagged ReadOnly are left out of both the name list and the value list.
                if (dcColumn.ExtendedProperties.ContainsKey("ReadOnly")) { continue; }

                ColumnNames = ColumnNames + "," + dcColumn.ColumnName;
                // An empty DateTime or Double value becomes NULL. Every other value is quoted as
                // text, with single quotes replaced by a typographic quote rather than doubled.
                if ((dcColumn.DataType == typeof(System.DateTime) || dcColumn.DataType == typeof(System.Double)) && drData[dcColumn.ColumnName].ToString().Trim() == string.Empty)
                    ColumnValues += ",NULL";
                else
                    ColumnValues = ColumnValues + ",'" + drData[dcColumn.ColumnName].ToString().Replace("'", "’") + "'";
            }

            // Substring(1) drops the leading comma. If every column is ReadOnly the strings are
            // empty and Substring(1) throws.
            ColumnNames = ColumnNames.Substring(1);
            // The text True or False turns into '1' or '0', and this also rewrites a string column
            // holding exactly that text. For example, column A holding x and DateTime column B
            // left empty give Insert Into #T (A,B ) Values ('x',NULL).
            ColumnValues = ColumnValues.Substring(1).Replace("'True'", "'1'").Replace("'False'", "'0'");

            InsertSql.Append(ColumnNames + " ) Values (" + ColumnValues + ")");
            return InsertSql.ToString();

        }
    }
}
