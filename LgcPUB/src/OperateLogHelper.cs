/*
 * Turns the pending changes held in ADO.NET DataRows into operation-log text and XML, and writes
 * one log entry through a stored procedure. GetLogContent walks the rows and sends each one, by
 * RowState, to the add, modify or delete builder. Each builder looks up every column in a
 * field-settings table (FieldName, OtherKeyFlag, ShowFlag and per-language titles) and emits one
 * LogRecord element per shown field, plus a key-content string. The row results are merged into a
 * summary line, a key-content block, one DocumentElement XML string and a list of distinct
 * operation types, which can be handed to a WriteOperateLog overload. Every overload ends in
 * WriteLog, most of them by way of the transaction overload that takes a string list. WriteLog
 * sends whatever the single static Sys_OperateLog instance holds at that moment, and each write
 * overwrites only its five content fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using DBACCESS;
using LanguageResource.Common;

namespace LgcPUB
{
    /// <summary>
    /// 操作日志帮助类
    /// </summary>
    public static class OperateLogHelper
    {
        #region Field
        /// <summary>
        /// 版本字段
        /// </summary>
        private const string Version_Const = "Version";
        /// <summary>
        /// XML日志字段
        /// </summary>
        private const string XMLLog_Const = "XMLLog";
        /// <summary>
        /// 日志记录字段
        /// </summary>
        private const string LogRecord_Const = "LogRecord";
        /// <summary>
        /// 表格名称字段
        /// </summary>
        private const string TableName_Const = "TableName";
        /// <summary>
        /// 原始数据字段
        /// </summary>
        private const string Original_Const = "Original";
        /// <summary>
        /// 当前数据字段
        /// </summary>
        private const string Current_Const = "Current";
        /// <summary>
        /// 请求的连接字符串
        /// </summary>
        private static string connString = string.Empty;
        /// <summary>
        /// 操作日志参数
        /// </summary>
        private static Sys_OperateLog operateLog = new Sys_OperateLog(); 
        #endregion

        #region Property
        /// <summary>
        /// 操作日志参数
        /// </summary>
        public static Sys_OperateLog OperateLog 
        {
            // Returns the single static instance that WriteLog reads. Any value set on it stays
            // for every later write until it is set again, and the WriteOperateLog overloads
            // replace only OperateState, ModuleCode and the three content fields.
            get  { return OperateLogHelper.operateLog; }
        } 
        #endregion

        #region Method

        #region GetLogContent
        /// <summary>
        /// 处理日志内容
        /// </summary>
        /// <param name="fieldInfoDT">SysOpLogField表格字段</param>
        /// <param name="dataRows">表格数据行</param>
        /// <param name="tableNameMenu">表格名称</param>
        /// <param name="logKeyContent">关键日志内容</param>
        /// <param name="logXMLContent">XML日志内容</param>
        /// <param name="operateWriteLogTypeList">日志类型列表</param>
        /// <returns>处理后的日志内容字符串</returns>
        public static string GetLogContent(DataTable fieldInfoDT, DataRow[] dataRows, string tableNameMenu, out string logKeyContent, out string logXMLContent, out IList<string> operateWriteLogTypeList)
        {
            // All four outputs start empty, so an early return still leaves them defined. The type
            // list is never null, even when no row produces a log.
            logKeyContent = string.Empty;
            string logContent = string.Empty;
            logXMLContent = string.Empty;
            operateWriteLogTypeList = new List<string>(1);

            // With no field settings or no rows nothing can be logged, so the method returns an
            // empty summary, empty key and XML text, and an empty type list.
            if (fieldInfoDT == null || fieldInfoDT.Rows.Count == 0
                || dataRows == null || dataRows.Length == 0)
            {
                return logContent;
            }

            string tempLogKeyContent = string.Empty;
            string tempZB = string.Empty;
            string tempLogXMLContent = string.Empty;
            string tempLogType;
            // Holds each distinct per-row summary tag seen so far, so the summary line lists each
            // kind of change once however many rows share it.
            IList<string> tempTotalLogKeyContent = new List<string>(10);
            StringBuilder LogKeyContentSB = new StringBuilder(10);
            // LogKeyContentSB collects every row's key text, tempLogKeyContentSB collects only the
            // distinct summary tags, and tempLogXMLContentSB collects the LogRecord fragments.
            StringBuilder tempLogKeyContentSB = new StringBuilder(10);
            StringBuilder tempLogXMLContentSB = new StringBuilder(10);
            foreach (DataRow dataRow in dataRows)
            {
                // Each row goes through the single-row overload, which picks the add, modify or
                // delete builder by RowState. Unlike the DataTable overload, this loop keeps rows
                // that produced no XML, so such a row can leave a blank line inside the key
                // content.
                tempZB = GetLogContent(fieldInfoDT, dataRow, tableNameMenu, out tempLogKeyContent, out tempLogXMLContent, out tempLogType);

                //处理操作日志类型
                AddTempLogTypeToList(tempLogType, operateWriteLogTypeList);
                //处理关键日志内容
                LogKeyContentSB.AppendLine(tempLogKeyContent);

                // Example: three added rows and one modified row give the tags "[A];", "[A];",
                // "[A];" and "[M];", where A and M are the resource texts for AddRecord and
                // UpdateRecord. Only "[A];" and "[M];" are appended, in first-seen order.
                if (!tempTotalLogKeyContent.Contains(tempZB))
                {
                    tempTotalLogKeyContent.Add(tempZB);
                    tempLogKeyContentSB.Append(tempZB);
                }
                // Each row's XML is a whole document with its own DocumentElement root. Stripping
                // the opening and closing tags leaves just its LogRecord elements so they can sit
                // under one shared root. XElement escapes field values, so a value cannot match
                // these literal tags.
                tempLogXMLContent = tempLogXMLContent.Replace(string.Format("<{0}>", "DocumentElement"), string.Empty).Replace(string.Format("</{0}>", "DocumentElement"), string.Empty);
                tempLogXMLContentSB.Append(tempLogXMLContent);
            }
            // Row key texts are one per line. Trim drops the outer whitespace and TrimEnd removes
            // only the final ';', so "[A]:Code:1;\r\n[M]:([Qty]):5->7;\r\n" becomes
            // "[A]:Code:1;\r\n[M]:([Qty]):5->7".
            logKeyContent = LogKeyContentSB.ToString().Trim().TrimEnd(';');
            // Builds the summary from the distinct tags with every ';' removed and a CRLF added,
            // so "[A];[M];" becomes "[A][M]\r\n". When no row produces output the result is just
            // "\r\n".
            logContent = string.Format("{0}\r\n", tempLogKeyContentSB.ToString().Trim().Replace(";", string.Empty));
            // Re-wraps the joined LogRecord fragments in one DocumentElement root. When no row
            // produced XML this still yields "<DocumentElement></DocumentElement>" rather than an
            // empty string.
            logXMLContent = string.Format("{0}{1}{2}",
                                                string.Format("<{0}>", "DocumentElement"),
                                                tempLogXMLContentSB.ToString().Trim(),
                                                string.Format("</{0}>", "DocumentElement"));
            tempTotalLogKeyContent.Clear();

            return logContent;
        }

        /// <summary>
        /// 处理日志内容
        /// </summary>
        /// <param name="fieldInfoDT">SysOpLogField表格字段</param>
        /// <param name="dataDT">表格数据</param>
        /// <param name="tableNameMenu">表格名称</param>
        /// <param name="logKeyContent">关键日志内容</param>
        /// <param name="logXMLContent">XML日志内容</param>
        /// <param name="operateWriteLogTypeList">日志类型列表</param>
        /// <returns>处理后的日志内容字符串</returns>
        public static string GetLogContent(DataTable fieldInfoDT, DataTable dataDT, string tableNameMenu, out string logKeyContent, out string logXMLContent, out IList<string> operateWriteLogTypeList)
        {
            logKeyContent = string.Empty;
            string logContent = string.Empty;
            logXMLContent = string.Empty;
            operateWriteLogTypeList = new List<string>(1);

            // Same guard as the row-array overload; an empty table is treated like no rows.
            if (fieldInfoDT == null || fieldInfoDT.Rows.Count == 0
                || dataDT == null || dataDT.Rows.Count == 0)
            {
                return logContent;
            }

            string tempLogKeyContent = string.Empty;
            string tempZB = string.Empty;
            string tempLogXMLContent = string.Empty;
            string tempLogType;
            IList<string> tempTotalLogKeyContent = new List<string>(10);
            StringBuilder LogKeyContentSB = new StringBuilder(10);
            StringBuilder tempLogKeyContentSB = new StringBuilder(10);
            StringBuilder tempLogXMLContentSB = new StringBuilder(10);
            int tempCount = 0;
            // DataTable.Rows still contains rows in the Deleted state until changes are accepted,
            // so deletions reach the delete builder here.
            foreach (DataRow dataRow in dataDT.Rows)
            {
                tempZB = GetLogContent(fieldInfoDT, dataRow, tableNameMenu, out tempLogKeyContent, out tempLogXMLContent, out tempLogType);

                // Only rows that produced XML, meaning at least one shown field was recorded,
                // contribute. Unchanged or detached rows and rows with nothing shown add no blank
                // key line and no empty tag; this is where this overload differs from the
                // row-array one.
                if (!string.IsNullOrEmpty(tempLogXMLContent))
                {
                    //处理操作日志类型
                    AddTempLogTypeToList(tempLogType, operateWriteLogTypeList);
                    //处理关键日志内容
                    LogKeyContentSB.AppendLine(tempLogKeyContent);

                    if (!tempTotalLogKeyContent.Contains(tempZB))
                    {
                        tempTotalLogKeyContent.Add(tempZB);
                        tempLogKeyContentSB.Append(tempZB);
                    }
                    tempLogXMLContent = tempLogXMLContent.Replace(string.Format("<{0}>", "DocumentElement"), string.Empty).Replace(string.Format("</{0}>", "DocumentElement"), string.Empty);
                    tempLogXMLContentSB.Append(tempLogXMLContent);
                    tempCount++;
                }
            }
            logKeyContent = LogKeyContentSB.ToString().Trim().TrimEnd(';');
            logContent = string.Format("{0}\r\n", tempLogKeyContentSB.ToString().Trim().Replace(";", string.Empty));
            // Same merge as the row-array overload: "<DocumentElement></DocumentElement>" results
            // when no row qualified.
            logXMLContent = string.Format("{0}{1}{2}",
                                                string.Format("<{0}>", "DocumentElement"),
                                                tempLogXMLContentSB.ToString().Trim(),
                                                string.Format("</{0}>", "DocumentElement"));
            tempTotalLogKeyContent.Clear();

            return logContent;
        }

        /// <summary>
        /// 处理日志内容
        /// </summary>
        /// <param name="fieldInfoDT">SysOpLogField表格字段</param>
        /// <param name="dataRow">表格数据行</param>
        /// <param name="tableNameMenu">表格名称</param>
        /// <param name="logKeyContent">关键日志内容</param>
        /// <param name="logXMLContent">XML日志内容</param>
        /// <param name="operateWriteLogType">日志类型</param>
        /// <returns>处理后的日志内容字符串</returns>
        public static string GetLogContent(DataTable fieldInfoDT, DataRow dataRow, string tableNameMenu, out string logKeyContent, out string logXMLContent, out string operateWriteLogType)
        {
            logKeyContent = string.Empty;
            string logContent = string.Empty;
            logXMLContent = string.Empty;
            operateWriteLogType = string.Empty;

            if (fieldInfoDT == null || fieldInfoDT.Rows.Count == 0 || dataRow == null)
            {
                return logContent;
            }

            // Passes through to GetContent after the same null and empty checks. The return value
            // is the row's summary tag, such as "[A];", or empty when nothing was logged.
            logContent = GetContent(fieldInfoDT, dataRow, tableNameMenu, out logKeyContent, out logXMLContent, out operateWriteLogType);

            return logContent;
        }

        /// <summary>
        /// 处理日志内容
        /// </summary>
        /// <param name="operateWriteLogType">操作日志类型</param>
        /// <param name="operateWriteLogTypeList">操作日志类型列表</param>
        private static void AddTempLogTypeToList(string operateWriteLogType, IList<string> operateWriteLogTypeList)
        {
            // Keeps the type list free of empties and duplicates in first-seen order, so a batch
            // of added and modified rows yields AddData and ModifyData once each.
            if (!string.IsNullOrEmpty(operateWriteLogType) && !operateWriteLogTypeList.Contains(operateWriteLogType))
            {
                operateWriteLogTypeList.Add(operateWriteLogType);
            }
        }

        /// <summary>
        /// 处理日志内容
        /// </summary>
        /// <param name="fieldInfoDT">SysOpLogField表格字段</param>
        /// <param name="dataRow">表格数据行</param>
        /// <param name="tableNameMenu">表格名称</param>
        /// <param name="logKeyContent">关键日志内容</param>
        /// <param name="logXMLContent">XML日志内容</param>
        /// <param name="operateWriteLogType">日志类型</param>
        /// <returns>处理后的日志内容字符串</returns>
        private static string GetContent(DataTable fieldInfoDT, DataRow dataRow, string tableNameMenu, out string logKeyContent, out string logXMLContent, out string operateWriteLogType)
        {
            logKeyContent = string.Empty;
            string contentZB = string.Empty;
            logXMLContent = string.Empty;
            operateWriteLogType = string.Empty;
            if (fieldInfoDT == null || fieldInfoDT.Rows.Count == 0 || dataRow == null)
            {
                return contentZB;
            }

            // Only Added, Deleted and Modified rows are logged. Unchanged and Detached rows fall
            // through the switch and leave all outputs empty.
            switch (dataRow.RowState)
            {
                case DataRowState.Added:
                    contentZB = BecomeNewLogContent(dataRow.RowState, fieldInfoDT, dataRow, tableNameMenu, out logKeyContent, out logXMLContent);

                    // The operation type is reported only when the builder actually produced XML,
                    // so an added row whose mapped fields are all hidden gives no AddData type.
                    if (!string.IsNullOrEmpty(logXMLContent))
                    {
                        operateWriteLogType = OperateWriteLogTypeEnum.AddData.ToString().Trim();
                    }

                    break;
                case DataRowState.Deleted:
                    // Deleted rows use their own builder because the current values of a deleted
                    // row cannot be read; only its Original version is used.
                    contentZB = BecomeDeleteLogContent(dataRow.RowState, fieldInfoDT, dataRow, tableNameMenu, out logKeyContent, out logXMLContent);

                    if (!string.IsNullOrEmpty(logXMLContent))
                    {
                        operateWriteLogType = OperateWriteLogTypeEnum.DeleteData.ToString().Trim();
                    }

                    break;
                case DataRowState.Modified:
                    // The modify builder compares Original with Current values, so a row marked
                    // Modified whose values are all unchanged ends with no XML and no type.
                    contentZB = BecomeModifyLogContent(dataRow.RowState, fieldInfoDT, dataRow, tableNameMenu, out logKeyContent, out logXMLContent);

                    if (!string.IsNullOrEmpty(logXMLContent))
                    {
                        operateWriteLogType = OperateWriteLogTypeEnum.ModifyData.ToString().Trim();
                    }

                    break;
            }

            return contentZB;
        }
        #endregion

        #region BecomeLogContent
        /// <summary>
        /// 获取表格中的行
        /// </summary>
        /// <param name="searchColumnName">查找列名</param>
        /// <param name="fieldInfoDT">SysOpLogField表格字段</param>
        /// <param name="dataRow">表格数据行</param>
        /// <returns>找到的行</returns>
        private static DataRow[] GetFieldRow(string searchColumnName, DataTable fieldInfoDT, DataRow dataRow)
        {
            DataRow[] foundRows = null;
            // Finds the settings rows whose FieldName equals the column name through a DataTable
            // filter expression. Single quotes are doubled, so a name like A'B becomes [FieldName]
            // = 'A''B' instead of breaking the filter.
            foundRows = fieldInfoDT.Select(string.Format("[{0}] = '{1}' ", "FieldName", searchColumnName.Replace("'", "''")));
            return foundRows;
        }

        /// <summary>
        /// 处理新增日志内容
        /// </summary>
        /// <param name="rowState">行状态</param>
        /// <param name="fieldInfoDT">SysOpLogField表格字段</param>
        /// <param name="dataRow">表格数据行</param>
        /// <param name="tableNameMenu">表格名称</param>
        /// <param name="logKeyContent">关键日志内容</param>
        /// <param name="logXMLContent">XML日志内容</param>
        /// <returns>处理后的日志内容字符串</returns>
        private static string BecomeNewLogContent(DataRowState rowState, DataTable fieldInfoDT, DataRow dataRow, string tableNameMenu, out string logKeyContent, out string logXMLContent)
        {
            logKeyContent = string.Empty;
            string contentZB = string.Empty;
            logXMLContent = string.Empty;
            if (fieldInfoDT == null || fieldInfoDT.Rows.Count == 0 || dataRow == null)
            {
                return contentZB;
            }

            StringBuilder tempKeyField = new StringBuilder(1);
            StringBuilder tempLogKeyContent = new StringBuilder(10);

            // Each row builds its own XDocument with a DocumentElement root. The row-level merge
            // later strips this root and adds it back once.
            XDocument xmlDoc = new XDocument();
            XElement xeDocumentElement = new XElement("DocumentElement");
            XElement xeXMLLog = null;
            xmlDoc.Add(xeDocumentElement);

            string fieldOtherKeyFlag = string.Empty;
            // OtherKeyFlag values that let a field be considered, compared ordinally and ignoring
            // case. Any other value, including an empty one or "2", skips the column entirely.
            string[] arrKeyOth = { "0", "1", "3", "9", "4", "v", "VSelect" };
            string dataVersion = LanguageInfo.GetInfo("DataVersion");
            string fieldShowFlag = string.Empty;
            DataRow[] tempFieldRows;
            DataRow tempFieldRow = null;
            object tempObjectData = null;
            string orginalData = string.Empty;
            string currentDate = string.Empty;
            // Key-content format for added rows: column name, then current value, e.g.
            // "Code:A01,".
            string tempLogInfo = "{0}:{1},";
            IList<string> fieldTitleList = new List<string>();
            // Columns are visited in the data table's column order, so LogRecord elements and key
            // text follow that order. Columns with no settings row are ignored.
            foreach (DataColumn dataColumn in dataRow.Table.Columns)
            {
                tempFieldRows = GetFieldRow(dataColumn.ColumnName, fieldInfoDT, dataRow);
                if (tempFieldRows == null || tempFieldRows.Length <= 0) continue;

                tempObjectData = dataRow[dataColumn.ColumnName];
                // DBNull becomes an empty string. Other values become trimmed ToString text, so
                // their form depends on the value's type and the current culture.
                if (tempObjectData == DBNull.Value)
                {
                    currentDate = string.Empty;
                }
                else
                {
                    currentDate = tempObjectData.ToString().Trim();
                }

                // Only the first settings row for a field name is used; further rows with the same
                // FieldName are ignored.
                tempFieldRow = tempFieldRows[0];
                tempFieldRow["FieldName"].ToString().Trim();
                fieldOtherKeyFlag = tempFieldRow["OtherKeyFlag"].ToString().Trim();
                if (!arrKeyOth.Contains(fieldOtherKeyFlag, StringComparer.OrdinalIgnoreCase))    // 0非欄位控制、1主KEY是否異動、2版本控制
                {
                    continue;
                }
                // Flags 1, 3 and 9 mark key fields. The first one found writes the KeyField label,
                // then each adds "FieldName:value, " using the settings FieldName and the current
                // value, e.g. "K:Code:A01, Line:2, " where K is the label text.
                if (fieldOtherKeyFlag == "1" || fieldOtherKeyFlag == "3" || fieldOtherKeyFlag == "9")
                {
                    if (tempKeyField.Length == 0)
                    {
                        tempKeyField.AppendFormat("{0}:", LanguageInfo.GetInfo("KeyField"));
                    }
                    tempKeyField.AppendFormat("{0}:{1}, ", tempFieldRow["FieldName"].ToString().Trim(), currentDate);
                }
                // A missing ShowFlag counts as "0", which keeps the field out of the XML.
                fieldShowFlag = tempFieldRow["ShowFlag"] == DBNull.Value ? "0" : tempFieldRow["ShowFlag"].ToString().Trim();
                // 單頭欄位值需記錄在關鍵資料中
                if ((fieldShowFlag == "0" && fieldOtherKeyFlag == "0")      // 0是否顯示 0非欄位控制
                    || fieldOtherKeyFlag == "1")    // 1主KEY是否異動
                {
                    // A hidden plain field (ShowFlag "0" with flag "0") or any flag-"1" field adds
                    // "Column:value,". Flags 3 and 9 appear only in the key-field part, and a
                    // shown flag-"0" field appears only in the XML.
                    tempLogKeyContent.AppendFormat(tempLogInfo, dataColumn.ColumnName, currentDate);
                }
                // 如果列不顯示则跳过：需记录日志内控制
                if (fieldShowFlag == "0")
                {
                    // Hidden fields stop here and never produce a LogRecord. If every mapped field
                    // is hidden the row yields no XML and, below, no key content either.
                    continue;
                }

                // Picks the field title in the current system language. orginalData is always
                // empty here because an added row has no original version, and AddXMLLogRecord
                // writes only the Current element for Added.
                switch (LanguageResource.Common.Global.SystemLanguage)
                {
                    case "CN":
                        AddXMLLogRecord(rowState, fieldTitleList, xeDocumentElement, xeXMLLog, tableNameMenu,
                            tempFieldRow["CNFieldTitle"].ToString(), orginalData, currentDate);
                        break;
                    case "TW":
                        AddXMLLogRecord(rowState, fieldTitleList, xeDocumentElement, xeXMLLog, tableNameMenu,
                            tempFieldRow["TWFieldTitle"].ToString(), orginalData, currentDate);
                        break;
                    case "EN" :
                        AddXMLLogRecord(rowState, fieldTitleList, xeDocumentElement, xeXMLLog, tableNameMenu,
                            tempFieldRow["ENFieldTitle"].ToString(), orginalData, currentDate);
                        break;
                    case "JP" :
                        AddXMLLogRecord(rowState, fieldTitleList, xeDocumentElement, xeXMLLog, tableNameMenu,
                            tempFieldRow["JPFieldTitle"].ToString(), orginalData, currentDate);
                        break;
                    case "KR" :
                        AddXMLLogRecord(rowState, fieldTitleList, xeDocumentElement, xeXMLLog, tableNameMenu,
                            tempFieldRow["KRFieldTitle"].ToString(), orginalData, currentDate);
                        break;
                    default:
                        // An unrecognised language code continues the foreach loop. Since every
                        // field sees the same code, no field is written and the row ends without
                        // XML.
                        continue;
                }
            }

            // Key content and the summary tag are produced only when at least one LogRecord
            // exists. Otherwise all three outputs stay empty, even if key fields were seen.
            if (xeDocumentElement.HasElements)
            {
                // Example: "K:Code:A01, Line:2, " is trimmed to "K:Code:A01, Line:2,", loses the
                // trailing comma and becomes "K:Code:A01, Line:2".
                string tempKeyFieldStr = tempKeyField.ToString().Trim().TrimEnd(new char[] { ',' }).Trim();
                // The key-field text is appended as plain text, so braces in a key value are
                // kept as they are.
                tempLogKeyContent.Append(tempKeyFieldStr);
                // The summary tag wraps the AddRecord resource text as "[text];". The row-level
                // merge de-duplicates these tags and strips the ';'.
                contentZB = string.Format("[{0}];", LanguageInfo.GetInfo("AddRecord"));

                if (tempLogKeyContent.ToString().Trim().Length > 0)
                {
                    // With key content "Code:A01,Name:X," and key fields "K:Code:A01", the builder
                    // holds "Code:A01,Name:X,K:Code:A01" and the result is
                    // "[A]:Code:A01,Name:X,K:Code:A01;". TrimEnd(',') matters only when no key
                    // fields were appended.
                    logKeyContent = string.Format("[{0}]:{1};", LanguageInfo.GetInfo("AddRecord"),
                        tempLogKeyContent.ToString().TrimEnd(new char[] { ',' }));
                }
                // XDocument.ToString gives indented XML with no declaration. It starts with the
                // DocumentElement tag that the row-level merge strips.
                logXMLContent = xmlDoc.ToString().Trim();
            }
            fieldTitleList.Clear();

            return contentZB;
        }

        /// <summary>
        /// 处理修改日志内容
        /// </summary>
        /// <param name="rowState">行状态</param>
        /// <param name="fieldInfoDT">SysOpLogField表格字段</param>
        /// <param name="dataRow">表格数据行</param>
        /// <param name="tableNameMenu">表格名称</param>
        /// <param name="logKeyContent">关键日志内容</param>
        /// <param name="logXMLContent">XML日志内容</param>
        /// <returns>处理后的日志内容字符串</returns>
        private static string BecomeModifyLogContent(DataRowState rowState, DataTable fieldInfoDT, DataRow dataRow, string tableNameMenu, out string logKeyContent, out string logXMLContent)
        {
            logKeyContent = string.Empty;
            string contentZB = string.Empty;
            logXMLContent = string.Empty;
            if (fieldInfoDT == null || fieldInfoDT.Rows.Count == 0 || dataRow == null)
            {
                return contentZB;
            }

            StringBuilder tempKeyField = new StringBuilder(1);
            StringBuilder tempLogKeyContent = new StringBuilder(10);

            XDocument xmlDoc = new XDocument();
            XElement xeDocumentElement = new XElement("DocumentElement");
            XElement xeXMLLog = null;
            xmlDoc.Add(xeDocumentElement);

            string fieldOtherKeyFlag = string.Empty;
            string[] arrKeyOth = { "0", "1", "3", "9", "4", "v", "VSelect" };
            string dataVersion = LanguageInfo.GetInfo("DataVersion");
            string fieldShowFlag = string.Empty;
            DataRow[] tempFieldRows;
            DataRow tempFieldRow = null;
            object tempObjectData = null;
            object tempObjectOriginalData = null;
            string orginalData = string.Empty;
            string currentDate = string.Empty;
            // Key-content format for changed fields: column name in brackets and parentheses, then
            // old and new value, e.g. "([Qty]):5->7,".
            string tempLogInfo = "([{0}]):{1}->{2},";
            IList<string> fieldTitleList = new List<string>();
            foreach (DataColumn dataColumn in dataRow.Table.Columns)
            {
                tempFieldRows = GetFieldRow(dataColumn.ColumnName, fieldInfoDT, dataRow);
                if (tempFieldRows == null || tempFieldRows.Length <= 0) continue;

                // Reads both versions of the column as trimmed text, with DBNull mapped to an
                // empty string. A change from DBNull to "" or to blanks therefore counts as no
                // change.
                tempObjectOriginalData = dataRow[dataColumn.ColumnName, DataRowVersion.Original];
                tempObjectData = dataRow[dataColumn.ColumnName];
                if (tempObjectOriginalData == DBNull.Value)
                {
                    orginalData = string.Empty;
                }
                else
                {
                    orginalData = tempObjectOriginalData.ToString().Trim();
                }
                if (tempObjectData == DBNull.Value)
                {
                    currentDate = string.Empty;
                }
                else
                {
                    currentDate = tempObjectData.ToString().Trim();
                }

                tempFieldRow = tempFieldRows[0];
                string fieldName = tempFieldRow["FieldName"].ToString().Trim();
                fieldOtherKeyFlag = tempFieldRow["OtherKeyFlag"].ToString().Trim();
                if (!arrKeyOth.Contains(fieldOtherKeyFlag, StringComparer.OrdinalIgnoreCase))    // 0非欄位控制、1主KEY是否異動、2版本控制
                {
                    continue;
                }
                if (fieldOtherKeyFlag == "1" || fieldOtherKeyFlag == "3" || fieldOtherKeyFlag == "9")
                {
                    if (tempKeyField.Length == 0)
                    {
                        tempKeyField.AppendFormat("{0}:", LanguageInfo.GetInfo("KeyField"));
                    }
                    // Key fields record their Original value and are collected before the
                    // unchanged check. They appear in the key text even when not edited, and an
                    // edited key field is listed here with its old value.
                    tempKeyField.AppendFormat("{0}:{1}, ", tempFieldRow["FieldName"].ToString().Trim(), orginalData);
                }
                // 如果数据没有变化则跳过
                if (orginalData.Equals(currentDate))
                {
                    // Unchanged fields, compared as ordinal text, are skipped and produce no key
                    // content and no LogRecord. A decimal going from 5 to 5.00 gives different
                    // text and so counts as modified.
                    continue;
                }
                fieldShowFlag = tempFieldRow["ShowFlag"] == DBNull.Value ? "0" : tempFieldRow["ShowFlag"].ToString().Trim();
                // 單頭欄位值需記錄在關鍵資料中
                if ((fieldShowFlag == "0" && fieldOtherKeyFlag == "0")      // 0是否顯示 0非欄位控制
                    || fieldOtherKeyFlag == "1")    // 1主KEY是否異動
                {
                    // Same selection as for added rows, but only for changed fields. Hidden plain
                    // fields and flag-"1" fields give "([Col]):old->new,".
                    tempLogKeyContent.AppendFormat(tempLogInfo, dataColumn.ColumnName, orginalData, currentDate);
                }
                // 如果列不顯示则跳过：需记录日志内控制
                if (fieldShowFlag == "0")
                {
                    continue;
                }

                // Shown changed fields get a LogRecord holding both the Original and the Current
                // value.
                switch (LanguageResource.Common.Global.SystemLanguage)
                {
                    case "CN" :
                        AddXMLLogRecord(rowState, fieldTitleList, xeDocumentElement, xeXMLLog, tableNameMenu,
                            tempFieldRow["CNFieldTitle"].ToString(), orginalData, currentDate);
                        break;
                    case "TW" :
                        AddXMLLogRecord(rowState, fieldTitleList, xeDocumentElement, xeXMLLog, tableNameMenu,
                            tempFieldRow["TWFieldTitle"].ToString(), orginalData, currentDate);
                        break;
                    case "EN" :
                        AddXMLLogRecord(rowState, fieldTitleList, xeDocumentElement, xeXMLLog, tableNameMenu,
                            tempFieldRow["ENFieldTitle"].ToString(), orginalData, currentDate);
                        break;
                    case "JP" :
                        AddXMLLogRecord(rowState, fieldTitleList, xeDocumentElement, xeXMLLog, tableNameMenu,
                            tempFieldRow["JPFieldTitle"].ToString(), orginalData, currentDate);
                        break;
                    case "KR" :
                        AddXMLLogRecord(rowState, fieldTitleList, xeDocumentElement, xeXMLLog, tableNameMenu,
                            tempFieldRow["KRFieldTitle"].ToString(), orginalData, currentDate);
                        break;
                    default:
                        continue;
                }
            }

            // If no shown field changed, nothing is returned even when key fields or hidden fields
            // changed, and GetContent then reports no ModifyData type. The summary tag uses the
            // UpdateRecord resource text.
            if (xeDocumentElement.HasElements)
            {
                string tempKeyFieldStr = tempKeyField.ToString().Trim().TrimEnd(new char[] { ',' }).Trim();
                tempLogKeyContent.Append(tempKeyFieldStr);
                contentZB = string.Format("[{0}];", LanguageInfo.GetInfo("UpdateRecord"));

                if (tempLogKeyContent.ToString().Trim().Length > 0)
                {
                    logKeyContent = string.Format("[{0}]:{1};", LanguageInfo.GetInfo("UpdateRecord"),
                        tempLogKeyContent.ToString().TrimEnd(new char[] { ',' }));
                }
                logXMLContent = xmlDoc.ToString().Trim();
            }
            fieldTitleList.Clear();

            return contentZB;
        }

        /// <summary>
        /// 处理删除日志内容
        /// </summary>
        /// <param name="rowState">行状态</param>
        /// <param name="fieldInfoDT">SysOpLogField表格字段</param>
        /// <param name="dataRow">表格数据行</param>
        /// <param name="tableNameMenu">表格名称</param>
        /// <param name="logKeyContent">关键日志内容</param>
        /// <param name="logXMLContent">XML日志内容</param>
        /// <returns>处理后的日志内容字符串</returns>
        private static string BecomeDeleteLogContent(DataRowState rowState, DataTable fieldInfoDT, DataRow dataRow, string tableNameMenu, out string logKeyContent, out string logXMLContent)
        {
            logKeyContent = string.Empty;
            string contentZB = string.Empty;
            logXMLContent = string.Empty;
            if (fieldInfoDT == null || fieldInfoDT.Rows.Count == 0 || dataRow == null)
            {
                return contentZB;
            }

            StringBuilder tempKeyField = new StringBuilder(1);
            StringBuilder tempLogKeyContent = new StringBuilder(10);

            XDocument xmlDoc = new XDocument();
            XElement xeDocumentElement = new XElement("DocumentElement");
            XElement xeXMLLog = null;
            xmlDoc.Add(xeDocumentElement);

            string fieldOtherKeyFlag = string.Empty;
            string[] arrKeyOth = { "0", "1", "3", "9", "4", "v", "VSelect" };
            string dataVersion = LanguageInfo.GetInfo("DataVersion");
            string fieldShowFlag = string.Empty;
            DataRow[] tempFieldRows;
            DataRow tempFieldRow = null;
            object tempObjectData = null;
            string orginalData = string.Empty;
            string currentData = string.Empty;
            // Key-content format for deleted rows: column name, then original value, e.g.
            // "Code:A01,".
            string tempLogKeyInfo = "{0}:{1},";
            IList<string> fieldTitleList = new List<string>();
            foreach (DataColumn dataColumn in dataRow.Table.Columns)
            {
                tempFieldRows = GetFieldRow(dataColumn.ColumnName, fieldInfoDT, dataRow);
                if (tempFieldRows == null || tempFieldRows.Length <= 0) continue;

                // Only the Original version is read. currentData stays empty throughout, and the
                // LogRecord carries just the Original element.
                tempObjectData = dataRow[dataColumn.ColumnName, DataRowVersion.Original];
                if (tempObjectData == DBNull.Value)
                {
                    orginalData = string.Empty;
                }
                else
                {
                    orginalData = tempObjectData.ToString().Trim();
                }

                tempFieldRow = tempFieldRows[0];
                string fieldName = tempFieldRow["FieldName"].ToString().Trim();
                fieldOtherKeyFlag = tempFieldRow["OtherKeyFlag"].ToString().Trim();
                if (!arrKeyOth.Contains(fieldOtherKeyFlag, StringComparer.OrdinalIgnoreCase))    // 0非欄位控制、1主KEY是否異動、2版本控制
                {
                    continue;
                }
                if (fieldOtherKeyFlag == "1" || fieldOtherKeyFlag == "3" || fieldOtherKeyFlag == "9")
                {
                    if (tempKeyField.Length == 0)
                    {
                        tempKeyField.AppendFormat("{0}:", LanguageInfo.GetInfo("KeyField"));
                    }
                    // Key fields are listed with their Original value, as for modified rows.
                    tempKeyField.AppendFormat("{0}:{1}, ", tempFieldRow["FieldName"].ToString().Trim(), orginalData);
                }
                fieldShowFlag = tempFieldRow["ShowFlag"] == DBNull.Value ? "0" : tempFieldRow["ShowFlag"].ToString().Trim();
                // 單頭欄位值需記錄在關鍵資料中
                if (fieldShowFlag == "0")      // 0是否顯示 0非欄位控制
                {
                    // This rule differs from add and modify. Only hidden plain fields (ShowFlag
                    // "0", flag "0") go into the key content, and hidden fields with any other
                    // flag are skipped. A shown flag-"1" field is not added here, only to the
                    // key-field part and the XML.
                    if (fieldOtherKeyFlag == "0")
                    {
                        tempLogKeyContent.AppendFormat(tempLogKeyInfo, dataColumn.ColumnName, orginalData);
                    }
                    else
                    {
                        continue;
                    }
                }

                // 如果列不顯示则跳过：需记录日志内控制
                if (fieldShowFlag == "0")
                {
                    continue;
                }
                // Shown fields reach this switch and get a LogRecord with the old value. An
                // unknown language code skips the field, as in the other builders.
                switch (LanguageResource.Common.Global.SystemLanguage)
                {
                    case "CN" :
                        AddXMLLogRecord(rowState, fieldTitleList, xeDocumentElement, xeXMLLog, tableNameMenu,
                            tempFieldRow["CNFieldTitle"].ToString(), orginalData, currentData);
                        break;
                    case "TW" :
                        AddXMLLogRecord(rowState, fieldTitleList, xeDocumentElement, xeXMLLog, tableNameMenu,
                            tempFieldRow["TWFieldTitle"].ToString(), orginalData, currentData);
                        break;
                    case "EN" :
                        AddXMLLogRecord(rowState, fieldTitleList, xeDocumentElement, xeXMLLog, tableNameMenu,
                            tempFieldRow["ENFieldTitle"].ToString(), orginalData, currentData);
                        break;
                    case "JP" :
                        AddXMLLogRecord(rowState, fieldTitleList, xeDocumentElement, xeXMLLog, tableNameMenu,
                            tempFieldRow["JPFieldTitle"].ToString(), orginalData, currentData);
                        break;
                    case "KR" :
                        AddXMLLogRecord(rowState, fieldTitleList, xeDocumentElement, xeXMLLog, tableNameMenu,
                            tempFieldRow["KRFieldTitle"].ToString(), orginalData, currentData);
                        break;
                    default:
                        continue;
                }
            }

            // As in the other builders, a deletion is reported only if at least one shown field
            // exists. The summary tag uses the DeleteRecord resource text.
            if (xeDocumentElement.HasElements)
            {
                string tempKeyFieldStr = tempKeyField.ToString().Trim().TrimEnd(new char[] { ',' }).Trim();
                tempLogKeyContent.Append(tempKeyFieldStr);
                contentZB = string.Format("[{0}];", LanguageInfo.GetInfo("DeleteRecord"));

                if (tempLogKeyContent.ToString().Trim().Length > 0)
                {
                    logKeyContent = string.Format("[{0}]:{1};", LanguageInfo.GetInfo("DeleteRecord"),
                        tempLogKeyContent.ToString().TrimEnd(new char[] { ',' }));
                }
                logXMLContent = xmlDoc.ToString().Trim();
            }
            fieldTitleList.Clear();

            return contentZB;
        }

        /// <summary>
        /// 添加日志记录
        /// </summary>
        /// <param name="rowState">行状态</param>
        /// <param name="fieldTitleList">日志字段列表</param>
        /// <param name="xeDocumentElement">XDocument文档元素</param>
        /// <param name="xeXMLLog">XML日志</param>
        /// <param name="tableNameMenu">表格选单名称</param>
        /// <param name="fieldTitle">栏位名称</param>
        /// <param name="originalData">原始数据</param>
        /// <param name="currentData">当前数据</param>
        private static void AddXMLLogRecord(DataRowState rowState, IList<string> fieldTitleList, XElement xeDocumentElement,
            XElement xeXMLLog, string tableNameMenu, string fieldTitle, string originalData, string currentData)
        {
            // De-duplicates by title within one row, because each builder creates a fresh
            // fieldTitleList. Two columns that share a title in the chosen language yield only the
            // first column's record.
            if (!fieldTitleList.Contains(fieldTitle))
            {
                // The xeXMLLog argument is replaced by a new element on each call. Every record is
                // a new LogRecord appended to the root, and the caller's variable is not changed.
                xeXMLLog = new XElement(LogRecord_Const);
                XElement xeRowState = new XElement("RowState", rowState.ToString().Trim());
                XElement xeTableName = new XElement(TableName_Const, tableNameMenu);
                XElement xeFieldTitle = new XElement("FieldTitle", fieldTitle);
                XElement xeOriginal = null;
                XElement xeCurrent = null;
                // Original appears for Modified and Deleted, Current for Modified and Added. A
                // modified field gives e.g.
                // <LogRecord><RowState>Modified</RowState><TableName>Orders</TableName><FieldTitle>Qty</FieldTitle><Original>5</Original><Current>7</Current></LogRecord>.
                if (rowState == DataRowState.Modified || rowState == DataRowState.Deleted)
                {
                    xeOriginal = new XElement(Original_Const, originalData.ToString());
                }
                if (rowState == DataRowState.Modified || rowState == DataRowState.Added)
                {
                    xeCurrent = new XElement(Current_Const, currentData.ToString());
                }

                xeXMLLog.Add(xeRowState);
                xeXMLLog.Add(xeTableName);
                xeXMLLog.Add(xeFieldTitle);
                if (xeOriginal != null)
                {
                    xeXMLLog.Add(xeOriginal);
                }
                if (xeCurrent != null)
                {
                    xeXMLLog.Add(xeCurrent);
                }

                xeDocumentElement.Add(xeXMLLog);
                // The title is remembered only after its element is added, so the duplicate check
                // covers later columns of the same row.
                fieldTitleList.Add(fieldTitle);
            }
        } 
        #endregion

        #region WriteOperateLog

        #region 操作写操作日志 以下2个
        /// <summary>
        /// 操作写操作日志
        /// </summary>
        /// <param name="connString">连接字符串</param>
        /// <param name="operateWriteLogType">操作日志类型</param>
        /// <param name="moduleCode">模块代号</param>
        /// <param name="logKeyContent">关键日志内容</param>
        /// <param name="logContent">日志内容</param>
        /// <param name="logXMLContent">XML日志内容</param>
        public static void WriteOperateLog(string connString, OperateWriteLogTypeEnum operateWriteLogType, string moduleCode, string logKeyContent, string logContent, string logXMLContent)
        {
            // Opens its own connection and transaction before the try block, so a failure while
            // opening them propagates to the caller instead of being logged.
            IDbConnection conn = DataAccess.GetConn(connString);
            IDbTransaction tran = DataAccess.OpenTrans(conn);
            try
            {
                // Passes the enum by name, e.g. AddData, to the string overload, which wraps it in
                // a one-item list.
                WriteOperateLog(tran, operateWriteLogType.ToString().Trim(), moduleCode, logKeyContent, logContent, logXMLContent);
                // Commits only while the transaction still has a connection. The inner overloads
                // catch and log their own exceptions, so a failed write does not reach the catch
                // below and the commit is still attempted.
                if (tran != null && tran.Connection != null)
                {
                    tran.Commit();
                }
            }
            catch (Exception ex)
            {
                // Errors are written to the error log and not rethrown, so callers are not told
                // that the log entry failed.
                tran.Dispose();
                Utility.Common.WriteErrorLog(ex);
            }
            finally
            {
                // The connection is closed on every path, after either the commit or the error
                // handling.
                DataAccess.Close(conn);
            }
        }

        /// <summary>
        /// 操作写操作日志
        /// </summary>
        /// <param name="connString">连接字符串</param>
        /// <param name="operateWriteLogTypeList">操作日志类型列表</param>
        /// <param name="moduleCode">模块代号</param>
        /// <param name="logKeyContent">关键日志内容</param>
        /// <param name="logContent">日志内容</param>
        /// <param name="logXMLContent">XML日志内容</param>
        public static void WriteOperateLog(string connString, IList<OperateWriteLogTypeEnum> operateWriteLogTypeList, string moduleCode, string logKeyContent, string logContent, string logXMLContent)
        {
            IDbConnection conn = DataAccess.GetConn(connString);
            IDbTransaction tran = DataAccess.OpenTrans(conn);
            IList<string> tempOperateWriteLogTypeList = null;
            // Converts each enum to its name first. A null or empty list stays null and ends up as
            // an empty OperateState.
            if (operateWriteLogTypeList != null && operateWriteLogTypeList.Count > 0)
            {
                tempOperateWriteLogTypeList = new List<string>(operateWriteLogTypeList.Count);
                foreach (var tempOperateWriteLogTypeListItem in operateWriteLogTypeList)
                {
                    tempOperateWriteLogTypeList.Add(tempOperateWriteLogTypeListItem.ToString().Trim());
                }
            }
            try
            {
                // Goes to the string-list transaction overload, which joins the names with commas.
                WriteOperateLog(tran, tempOperateWriteLogTypeList, moduleCode, logKeyContent, logContent, logXMLContent);
                if (tran != null && tran.Connection != null)
                {
                    tran.Commit();
                }
            }
            catch (Exception ex)
            {
                tran.Dispose();
                Utility.Common.WriteErrorLog(ex);
            }
            finally
            {
                DataAccess.Close(conn);
            }
        } 
        #endregion

        #region 操作写操作日志 以下3个
        /// <summary>
        /// 操作写操作日志
        /// </summary>
        /// <param name="tran">数据库事物</param>
        /// <param name="operateWriteLogType">操作日志类型</param>
        /// <param name="moduleCode">模块代号</param>
        /// <param name="logKeyContent">关键日志内容</param>
        /// <param name="logContent">日志内容</param>
        /// <param name="logXMLContent">XML日志内容</param>
        public static void WriteOperateLog(IDbTransaction tran, OperateWriteLogTypeEnum operateWriteLogType, string moduleCode, string logKeyContent, string logContent, string logXMLContent)
        {
            WriteOperateLog(tran, operateWriteLogType.ToString().Trim(), moduleCode, logKeyContent, logContent, logXMLContent);
        }

        /// <summary>
        /// 操作写操作日志
        /// </summary>
        /// <param name="tran">数据库事物</param>
        /// <param name="operateWriteLogTypeList">操作日志类型列表</param>
        /// <param name="moduleCode">模块代号</param>
        /// <param name="logKeyContent">关键日志内容</param>
        /// <param name="logContent">日志内容</param>
        /// <param name="logXMLContent">XML日志内容</param>
        public static void WriteOperateLog(IDbTransaction tran, IList<OperateWriteLogTypeEnum> operateWriteLogTypeList, string moduleCode, string logKeyContent, string logContent, string logXMLContent)
        {
            // Same enum-to-name conversion as the connection-string overload. A null or empty list
            // stays null.
            IList<string> tempOperateWriteLogTypeList = null;
            if (operateWriteLogTypeList != null && operateWriteLogTypeList.Count > 0)
            {
                tempOperateWriteLogTypeList = new List<string>(operateWriteLogTypeList.Count);
                foreach (var tempOperateWriteLogTypeListItem in operateWriteLogTypeList)
                {
                    tempOperateWriteLogTypeList.Add(tempOperateWriteLogTypeListItem.ToString().Trim());
                }
            }
            WriteOperateLog(tran, tempOperateWriteLogTypeList, moduleCode, logKeyContent, logContent, logXMLContent);
        }

        /// <summary>
        /// 操作写操作日志
        /// </summary>
        /// <param name="tran">数据库事物</param>
        /// <param name="operateWriteLogType">操作日志类型，若有多种日志类型，中间用英文逗号分隔</param>
        /// <param name="moduleCode">模块代号</param>
        /// <param name="logKeyContent">关键日志内容</param>
        /// <param name="logContent">日志内容</param>
        /// <param name="logXMLContent">XML日志内容</param>
        public static void WriteOperateLog(IDbTransaction tran, string operateWriteLogType, string moduleCode, string logKeyContent,
            string logContent, string logXMLContent)
        {
            try
            {
                IList<string> operateWriteLogTypeList = null;
                // An empty or null type becomes a null list, so OperateState ends up empty. A
                // non-empty string, even one already holding comma-separated types, is kept as one
                // item and therefore joined unchanged.
                if (!string.IsNullOrEmpty(operateWriteLogType))
                {
                    operateWriteLogTypeList = new List<string>(1);
                    operateWriteLogTypeList.Add(operateWriteLogType);
                }
                WriteOperateLog(tran, operateWriteLogTypeList, moduleCode, logKeyContent, logContent, logXMLContent);
            }
            catch (Exception ex)
            {
                // This overload has no connection-string parameter, so the class's static
                // connString field is what reaches the exception handler here.
                ExManagement.EM.ProcessExeception(connString, ex, "", "LgcLayer", "", false, null);
            }
        } 

        /// <summary>
        /// 操作写操作日志
        /// </summary>
        /// <param name="operateWriteLogTypeList">操作日志类型列表</param>
        /// <param name="connString">连接字符串</param>
        /// <param name="moduleCode">模块代号</param>
        /// <param name="logKeyContent">关键日志内容</param>
        /// <param name="logContent">日志内容</param>
        /// <param name="logXMLContent">XML日志内容</param>
        public static void WriteOperateLog(string connString, IList<string> operateWriteLogTypeList, string moduleCode, string logKeyContent, string logContent, string logXMLContent)
        {
            // Unlike the other connection-string overloads, this one fills operateLog and calls
            // WriteLog itself rather than going through a transaction overload, so a WriteLog
            // failure does reach its catch.
            IDbConnection conn = DataAccess.GetConn(connString);
            IDbTransaction tran = DataAccess.OpenTrans(conn);
            try
            {
                string tempOperateWriteLogTypeList = string.Empty;
                if (operateWriteLogTypeList != null && operateWriteLogTypeList.Count > 0)
                {
                    // Types are joined with commas, so AddData and ModifyData become
                    // "AddData,ModifyData". A null or empty list gives an empty string.
                    tempOperateWriteLogTypeList = string.Join(",", operateWriteLogTypeList.ToArray()).Trim();
                }
                // Only these five fields are set per call. Everything else WriteLog sends comes
                // from the shared OperateLog instance as it stands.
                operateLog.OperateState = tempOperateWriteLogTypeList;
                operateLog.ModuleCode = moduleCode;
                operateLog.LogKeyContent = logKeyContent;
                operateLog.LogContent = logContent;
                operateLog.LogXMLContent = logXMLContent;
                WriteLog(tran);
                if (tran != null && tran.Connection != null)
                {
                    tran.Commit();
                }
            }
            catch (Exception ex)
            {
                // Errors go to the exception manager with the connString parameter, which here
                // hides the static field of the same name. Nothing is rethrown.
                tran.Dispose();
                ExManagement.EM.ProcessExeception(connString, ex, "", "LgcLayer", "", false, null);
            }
            finally
            {
                DataAccess.Close(conn);
            }

        }

        /// <summary>
        /// 操作写操作日志
        /// </summary>
        /// <param name="tran">数据库事物</param>
        /// <param name="operateWriteLogTypeList">操作日志类型列表</param>
        /// <param name="moduleCode">模块代号</param>
        /// <param name="logKeyContent">关键日志内容</param>
        /// <param name="logContent">日志内容</param>
        /// <param name="logXMLContent">XML日志内容</param>
        public static void WriteOperateLog(IDbTransaction tran, IList<string> operateWriteLogTypeList, string moduleCode,
            string logKeyContent, string logContent, string logXMLContent)
        {
            try
            {
                string tempOperateWriteLogTypeList = string.Empty;
                if (operateWriteLogTypeList != null && operateWriteLogTypeList.Count > 0)
                {
                    tempOperateWriteLogTypeList = string.Join(",", operateWriteLogTypeList.ToArray()).Trim();
                }
                // Writes into the same static instance as every other overload, so the values set
                // here remain on it after the call.
                operateLog.OperateState = tempOperateWriteLogTypeList;
                operateLog.ModuleCode = moduleCode;
                operateLog.LogKeyContent = logKeyContent;
                operateLog.LogContent = logContent;
                operateLog.LogXMLContent = logXMLContent;
                // Runs inside the caller's transaction; commit or rollback is left to the caller.
                WriteLog(tran);
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so the caller's transaction continues and
                // the caller cannot tell that the log row was not written.
                Utility.LogHelper.WriteErrorLog(ex);
            }
        } 
        #endregion

        /// <summary>
        /// 往数据库中写操作日志
        /// </summary>
        private static void WriteLog(IDbTransaction tran)
        {
            // Builds eleven input parameters, all read from the static operateLog, for the stored
            // procedure spSys_WriteOperateLog.
            IDbDataParameter[] inParams = new IDbDataParameter[11];
            // AnsiString parameters map to non-Unicode text and String parameters to Unicode text.
            // The sizes give each parameter's declared length, e.g. 100 characters for the
            // comma-joined OperateState.
            inParams[0] = DataAccess.CreateInParam("@CompanyID", DbType.AnsiString, 10, operateLog.CompanyID);
            inParams[1] = DataAccess.CreateInParam("@UserID", DbType.AnsiString, 20, operateLog.UserID);
            inParams[2] = DataAccess.CreateInParam("@LogComputerUserName", DbType.String, 80, operateLog.LogComputerUserName);
            inParams[3] = DataAccess.CreateInParam("@UserName", DbType.String, 40, operateLog.UserName);
            inParams[4] = DataAccess.CreateInParam("@OperateState", DbType.AnsiString, 100, operateLog.OperateState);
            inParams[5] = DataAccess.CreateInParam("@ModuleCode", DbType.AnsiString, 40, operateLog.ModuleCode);
            // The three content parameters are created with size 0, unlike the fixed-length ones.
            // How a zero size is applied is decided by DataAccess.CreateInParam.
            inParams[6] = DataAccess.CreateInParam("@LogKeyContent", DbType.String, 0, operateLog.LogKeyContent);
            inParams[7] = DataAccess.CreateInParam("@LogContent", DbType.String, 0, operateLog.LogContent);
            inParams[8] = DataAccess.CreateInParam("@LogXMLContent", DbType.String, 0, operateLog.LogXMLContent);
            inParams[9] = DataAccess.CreateInParam("@IPAddress", DbType.AnsiString, 20, operateLog.IPAddress);
            inParams[10] = DataAccess.CreateInParam("@HostName", DbType.String, 200, operateLog.HostName);
            // The procedure runs on the transaction passed in. WriteLog itself neither commits nor
            // catches, so its exceptions reach the calling overload.
            DataAccess.TranRunProc("spSys_WriteOperateLog", tran, inParams);
        } 
        #endregion

        #endregion

    }
}
