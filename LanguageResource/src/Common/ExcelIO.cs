/*
 * Moves data between Excel workbooks and DataSets using Excel COM automation and OLE DB. Import
 * first opens the file in Excel to reject locked or read-only files and to collect sheet names,
 * then closes Excel. It then queries each sheet by name over OLE DB, trying the Jet connection
 * string and falling back to ACE. Export writes a DataTable cell by cell into a new workbook and
 * saves a copy. Error marking uses GetColumnsIndex, which re-imports the header row, to turn
 * column names into positions, then colours cells and saves in place. The connection strings, the
 * range field, the column map and the status fields all persist on the shared instance between
 * calls.
 */
using LanguageResource.Common;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace LanguageResource.Common
{
    using System.Data;
    using System.Data.OleDb;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Excel数据 import and export
    /// </summary>
    public class ExcelIO
    {
        #region 字段
        /// <summary>
        /// 返回状态
        /// </summary>
        private int _ReturnStatus;
        /// <summary>
        /// 返回信息
        /// </summary>
        private string _ReturnMessage;
        /// <summary>
        /// Cached instance handed out by CreateInstace, so callers share every field below.
        /// </summary>
        private static ExcelIO eio;
        #endregion

        #region 属性

        /// <summary>
        /// 获取一个标识获取内容返回状态的值
        /// </summary>
        public int ReturnStatus
        {
            get { return this._ReturnStatus; }
        }

        /// <summary>
        /// 获取一个表示获取内容时的返回信息
        /// </summary>
        public string ReturnMessage
        {
            get { return this._ReturnMessage; }
        }



        #endregion


        string _FileNotExist = "文件不存在";
        string _FileIsOpened = "Excel文件可能正被打开或者是只读的";
        string _NotExistsExcel = "导出文件时出错,文件可能正被打开";
        string _DSIsNull = "数据集为空";
        string _formBaseTitle1 = "提示";

        #region import

        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call.
        /// </summary>
        public static ExcelIO CreateInstace()
        {
            if (eio == null)
            {
                eio = new ExcelIO();
            }
            return eio;
        }

        /// <summary>
        ///   Excel连接 connection string
        /// </summary>
        private string connStr = string.Empty;
        /// <summary>
        /// Fallback connection string, used only when filling through connStr throws.
        /// </summary>
        private string connStr2007 = string.Empty;

        /// <summary>
        /// 获取连接 connection
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private string GetConnExcelStr(string fileName)
        {
            // The extension decides which provider is tried first. For .xls and any other
            // extension, connStr gets Jet 4.0 with Excel 8.0 and connStr2007 gets ACE 12.0. For
            // .xlsx, both get ACE. HDR=Yes makes row 1 supply the column names, and IMEX=1 reads
            // mixed-type columns as text. A missing file throws into the empty catch, so both
            // fields keep what an earlier call stored.
            try
            {
                FileInfo finfo = new FileInfo(fileName);
                if (!finfo.Exists)
                {
                    throw new Exception(_FileNotExist);
                }
                string extension = finfo.Extension;
                switch (extension)
                {
                    case ".xls":
                        connStr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + fileName + ";Extended Properties='Excel 8.0;HDR=Yes;IMEX=1;'";

                        connStr2007 = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + fileName + ";Extended Properties='Excel 12.0;HDR=Yes;IMEX=1;'";
                        break;
                    case ".xlsx":
                        connStr2007 = connStr = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + fileName + ";Extended Properties='Excel 12.0;HDR=Yes;IMEX=1;'";
                        break;
                    default:
                        connStr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + fileName + ";Extended Properties='Excel 8.0;HDR=Yes;IMEX=1;'";
                        connStr2007 = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + fileName + ";Extended Properties='Excel 12.0;HDR=Yes;IMEX=1;'";
                        break;
                }
            }
            catch
            {
            }
            return connStr;
        }

        /// <summary>
        /// Excel数据act as DataSet
        /// </summary>
        /// <param name="fileName">Excel文件路径和名称</param>
        /// <returns>DataSet</returns>
        public DataSet ImportExcel(string fileName)
        {
            // Defaults: all columns, no filter, every row, every sheet.
            return ImportExcel(fileName, string.Empty, string.Empty, false, false);
        }

        /// <summary>
        /// Excel数据act as DataSet
        /// </summary>
        /// <param name="fileName">Excel文件路径和名称</param>
        /// <param name="fieldNames"></param>
        /// <returns>DataSet</returns>
        public DataSet ImportExcel(string fileName, string fieldNames)
        {
            return ImportExcel(fileName, fieldNames, string.Empty, false, false);
        }

        /// <summary>
        /// Excel数据act as DataSet
        /// </summary>
        /// <param name="fileName">Excel文件路径和名称</param>
        /// <param name="fieldNames"></param>
        /// <returns>DataSet</returns>
        public DataSet ImportExcel(string fileName, string fieldNames, string whereStr)
        {
            return ImportExcel(fileName, fieldNames, whereStr, false, false);
        }

        /// <summary>
        /// Excel数据act as DataSet
        /// </summary>
        /// <param name="fileName">Excel文件路径和名称</param>
        /// <param name="fieldNames"></param>
        /// <returns>DataSet</returns>
        public DataSet ImportExcel(string fileName, string fieldNames, string whereStr, bool isOnlyGetFirstSheet)
        {
            // This overload passes false for isOnlyGetOneData, so all rows are read.
            return ImportExcel(fileName, fieldNames, whereStr, false, isOnlyGetFirstSheet);
        }

        /// <summary>
        /// Excel数据act as DataSet
        /// </summary>
        /// <param name="fileName">Excel文件路径和名称</param>
        /// <param name="fieldNames"></param>
        /// <param name="isOnlyGetOneData">是否仅仅导入前1行行数据</param>
        /// <param name="isOnlyGetFirstSheet">是否仅仅导入第1个工作薄</param>
        /// <returns>DataSet</returns>
        public DataSet ImportExcel(string fileName, string fieldNames, string whereStr, bool isOnlyGetOneData, bool isOnlyGetFirstSheet)
        {
            // The workbook check below builds its own Application, so xyl opens nothing itself; it
            // is only the instance passed to the cleanup.
            Excel.Application xyl = new Excel.Application();

            Excel.Workbook wb = null;
            int sheetCount = 0;
            string[] sheetNameSet = null;
            try
            {
                #region 判断excel文件是否正被打开或者是只读的

                // A null result returns null immediately. True means the open threw or Excel
                // opened the file read-only.
                bool? isOpened = IsFileOpenedOrReadOnly(fileName, xyl, ref wb);
                if (isOpened == null)
                {
                    return null;
                }
                else if (isOpened.Value)
                {
                    MessageBox.Show(_FileIsOpened, _formBaseTitle1, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    DisposeExcel(xyl, xyl.Workbooks, wb, wb.Worksheets[1] as Excel.Worksheet);
                    return null;
                }
                #endregion

                // If the check or the sheet enumeration throws, sheetCount can stay 0, and
                // FillData then reads no sheets.
                sheetCount = wb.Worksheets.Count;

                // The array is sized for every sheet even when only the first is wanted. The
                // unused entries stay null, and FillData's per-sheet catch skips their failing
                // queries.
                sheetNameSet = new string[sheetCount];

                //only Get first sheet
                if (isOnlyGetFirstSheet && sheetCount >= 1)
                {
                    sheetNameSet[0] = (wb.Worksheets[1] as Excel.Worksheet).Name;
                }
                else
                {
                    // Excel worksheet collections are 1-based, so sheet i goes to array slot i -
                    // 1.
                    for (int i = 1; i <= sheetCount; i++)
                    {
                        sheetNameSet[i - 1] = (wb.Worksheets[i]as Excel.Worksheet).Name;
                    }
                }
            }
            catch
            {
                //导入不出来也没关系 反正绝大部分情况都是正常的
            }
            finally
            {
                 // Runs on every exit from the try, including the early returns above, and closes
                 // Excel before OLE DB touches the file.
                 DisposeExcel(xyl, xyl.Workbooks, wb);
            }

            DataSet dsExcel = new DataSet();
            // Called only to set connStr and connStr2007; the return value is not used.
            GetConnExcelStr(fileName);

            if (string.IsNullOrEmpty(fieldNames))
            {
                fieldNames = " * ";
            }
            using (OleDbConnection conn = new OleDbConnection(connStr))
            {
                try
                {
                    // FillData swallows errors for individual sheets. Only a failure outside its
                    // sheet loop, such as conn.Open with a missing provider, reaches this catch
                    // and triggers the retry. The retry fills the same DataSet.
                    FillData(isOnlyGetOneData, fieldNames, whereStr, sheetNameSet, sheetCount, dsExcel, conn);
                }
                catch
                {
                    using (OleDbConnection conn2007 = new OleDbConnection(connStr2007))
                    {
                        //可能导入出现异常 尝试第二种excel文件导入
                        FillData(isOnlyGetOneData, fieldNames, whereStr, sheetNameSet, sheetCount, dsExcel, conn2007);
                    }
                }
            }

            return dsExcel;
        }

        /// <summary>
        /// A standalone check that creates an Excel instance, opens the file to test it, and closes
        /// everything before returning.
        /// </summary>
        public bool? IsFileOpenedOrReadOnly(string fileName)
        {
            Excel.Application xyl = new Excel.Application();
            Excel.Workbook wb = null;
            bool? isopened = null;
            try
            {
                 isopened = IsFileOpenedOrReadOnly(fileName, xyl, ref wb);
            }
            finally {
                 DisposeExcel(xyl, xyl.Workbooks, wb);
            }
            return isopened;
          
        }

        public bool? IsFileOpenedOrReadOnly(string fileName, Excel.Application xlApp, ref Excel.Workbook workbook)
        {
            bool isOpened = false;
            // This reassigns the by-value parameter. The new instance opens the workbook, and only
            // the workbook reaches the caller through the ref parameter.
            xlApp = new Excel.Application();
            if (xlApp == null)
            {
                _ReturnStatus = -1;
                _ReturnMessage = _NotExistsExcel;
                return null;
            }
            try
            {
                // Every optional argument of Workbooks.Open is left as Type.Missing.
                workbook = xlApp.Workbooks.Open(fileName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                    Type.Missing, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                isOpened = false;
            }
            catch
            {
                // Any failure to open is reported as "opened": status -1 and the
                // opened-or-read-only message.
                _ReturnStatus = -1;
                _ReturnMessage = _FileIsOpened;
                isOpened = true;
            }
            // A workbook that did open, but read-only, also counts as in use.
            if (workbook != null && workbook.ReadOnly)
            {
                isOpened = true;
            }
            return isOpened;
        }

        /// <summary>
        /// 如果数据较少为考虑 定义 仅仅导入低少的行
        /// </summary>
        /// <param name="isOnlyGetOneData"></param>
        /// <param name="fieldNames"></param>
        /// <param name="whereStr"></param>
        /// <param name="SheetSet"></param>
        /// <param name="n"></param>
        /// <param name="ds"></param>
        /// <param name="conn"></param>
        private void FillData(bool isOnlyGetOneData, string fieldNames, string whereStr, string[] SheetSet, int n, DataSet ds, OleDbConnection conn)
        {
            // One connection serves every sheet. If Open throws, the exception leaves this method
            // and reaches ImportExcel's fallback.
            conn.Open();
            for (int i = 1; i <= n; i++)//Get more sheet
            {
                try
                {
                    StringBuilder strSql = new StringBuilder();
                    // Example: fieldNames " * ", sheet "Sheet1", isOnlyGetOneData true and no
                    // whereStr produce "select / top 1 / * from [Sheet1$]" on three lines. The
                    // trailing $ is how Jet and ACE address a whole worksheet. whereStr is
                    // appended exactly as given.
                    strSql.AppendLine("select ");
                    if (isOnlyGetOneData)
                    {
                        strSql.AppendLine(" top 1 ");
                    }
                    strSql.AppendLine(fieldNames + " from [" + SheetSet[i - 1] + "$]");
                    if (!string.IsNullOrEmpty(whereStr))
                    {
                        strSql.AppendLine("where " + whereStr);
                    }
                    OleDbDataAdapter myCommand = new OleDbDataAdapter(strSql.ToString(), conn);
                    // Each sheet becomes a DataTable named after the sheet.
                    myCommand.Fill(ds, SheetSet[i - 1]);
                    myCommand.Dispose();
                }
                catch
                {
                }
            }
            conn.Close();
            conn.Dispose();

        }

        #endregion

        #region export

        /// <summary>
        /// 导出Excel文件
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="saveFileName">将要保存文件名</param>
        /// <returns></returns>
        public bool ExportExcel(DataTable dt, string saveFileName)
        {
            // Exports without a title row.
            return ExportExcel(false, string.Empty, dt, saveFileName);
        }

        /// <summary>
        ///导出Excel文件
        /// </summary>
        /// <param name="isNeedWriteReportName">是否需要写入报表名称</param>
        /// <param name="reportName">表格名称</param>
        /// <param name="dt">要导出的数据</param>
        /// <param name="saveFileName">将要保存文件名字 空则不保存</param>
        public bool ExportExcel(bool isNeedWriteReportName, string reportName, DataTable dt, string saveFileName)
        {
            // Without data there is nothing to write; status is set to -1 and false is returned.
            if (dt == null)
            {
                _ReturnStatus = -1;
                _ReturnMessage = _DSIsNull;
                return false;
            }
            bool blResult = false;
            Excel.Application xlApp = new Excel.Application();
            if (xlApp == null)
            {
                _ReturnStatus = -1;
                _ReturnMessage = _NotExistsExcel;
                return false;
            }
            Excel.Workbooks workbooks = xlApp.Workbooks;
            // The xlWBATWorksheet template gives a new workbook holding a single worksheet.
            Excel.Workbook workbook = workbooks.Add(Excel.XlWBATemplate.xlWBATWorksheet);

            Excel.Worksheet worksheet = (Excel.Worksheet)workbook.Worksheets[1];//取得sheet1
            worksheet.Cells.Font.Size = 10;
            // Tracks the 1-based Excel row. With a title: title on row 1, header on row 2, data
            // from row 3. Without a title: header on row 1, data from row 2.
            int rowIndex = 0;
            #region 写入报表名称
            try
            {
                if (isNeedWriteReportName)
                {
                    rowIndex++;

                    worksheet.Cells[rowIndex, 1] = reportName;
                    ((Excel.Range)worksheet.Cells[rowIndex, 1]).Font.Size = 12;
                    ((Excel.Range)worksheet.Cells[rowIndex, 1]).Font.Bold = true;
                }
            }
            catch
            {
            }
            #endregion
            #region 写入字段
            try
            {
                rowIndex++;
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    worksheet.Cells[rowIndex, j + 1] = dt.Columns[j].ColumnName;
                    // After this loop, the range field points at the last header cell. The border
                    // step below works on that cell.
                    range = (Excel.Range)worksheet.Cells[rowIndex, j + 1];
                    // 15 is the grey that ColorIndexEnum lists as 灰色25.
                    range.Interior.ColorIndex = 15;
                    range.Font.Bold = true;
                }
            }
            catch
            {
            }
            #endregion
            #region 写入数据
            try
            {
                // Data row i of the table goes to Excel row i + rowIndex. Every value is written
                // as its ToString() text.
                rowIndex++;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    for (int k = 0; k < dt.Columns.Count; k++)
                    {
                        worksheet.Cells[i + rowIndex, k + 1] = dt.Rows[i][k].ToString();
                    }
                }
            }
            catch
            {
            }
            #endregion

            #region 设置全部边框

            try
            {
                // Acts on the range field, which the header loop left on the final header cell.
                if (dt.Rows.Count > 0)
                {
                    range.Borders[Excel.XlBordersIndex.xlInsideHorizontal].ColorIndex = Excel.XlColorIndex.xlColorIndexAutomatic;
                    range.Borders[Excel.XlBordersIndex.xlInsideHorizontal].LineStyle = Excel.XlLineStyle.xlContinuous;
                    range.Borders[Excel.XlBordersIndex.xlInsideHorizontal].Weight = Excel.XlBorderWeight.xlThin;
                }
            }
            catch
            {
            }

            try
            {
                if (dt.Columns.Count > 1)
                {
                    range.Borders[Excel.XlBordersIndex.xlInsideVertical].ColorIndex = Excel.XlColorIndex.xlColorIndexAutomatic;
                    range.Borders[Excel.XlBordersIndex.xlInsideVertical].LineStyle = Excel.XlLineStyle.xlContinuous;
                    range.Borders[Excel.XlBordersIndex.xlInsideVertical].Weight = Excel.XlBorderWeight.xlThin;
                }
            }
            catch
            {
            }

            #endregion

            #region 将文件写入saveFileName路径

            try
            {
                // An empty saveFileName returns false without writing; the workbook is discarded
                // in cleanup.
                if (!string.IsNullOrEmpty(saveFileName))
                {
                    try
                    {
                        // Marking the workbook saved stops Excel prompting when it is closed.
                        // SaveCopyAs writes a copy and leaves the in-memory workbook unchanged.
                        workbook.Saved = true;

                        workbook.SaveCopyAs(saveFileName);

                        blResult = true;
                    }
                    catch (Exception ex)
                    {
                        blResult = false;
                        _ReturnStatus = -1;
                        _ReturnMessage = _FileIsOpened + "！\n" + ex.Message;
                    }
                }
                else
                {
                    blResult = false;
                }
            }
            catch
            {
            }

            #endregion

            // Cleanup runs on every path that gets past the null check on dt.
            DisposeExcel(xlApp, workbooks, workbook, worksheet);
            return blResult;
        }
        #endregion

        /// <summary>
        /// 设置      未导入Excel 的行(因未通过验证)  为 红色
        /// </summary>
        /// <param name="ExplortInfoDT">错误信息DT</param>
        /// <param name="fileName">要导出的文件地址</param>
        /// <param name="rowNoName">Excel 中行所处行 标记 列名</param>
        /// <param name="tagFieldName">Excel中对应属性 标记 列名</param>
        /// <param name="errorMsgName">"错误信息列"名</param>
        /// <returns>是否成功</returns>
        public bool SetNotExplortExcelBackColor(DataTable ExplortInfoDT, string fileName, string
            rowNoName, string tagFieldName, string errorMsgName)
        {
            // Marks rows that failed validation. Each error row names a data row and a column
            // header; the cell's font turns red and the message goes in a column to the right of
            // the data.
            bool isSuccess = false;
            // The header-name-to-position map is built from the same file on demand and cleared at
            // the end, so every call rebuilds it.
            if (columnIndexDir == null || columnIndexDir.Count == 0)
            {
                GetColumnsIndex(fileName);
            }

            if (ExplortInfoDT != null)
            {
                // The filter keeps only rows with a non-empty error column. It stays set on the
                // caller's DefaultView after this method returns.
                ExplortInfoDT.DefaultView.RowFilter = "[" + errorMsgName + "]<>''";
            }
            if (ExplortInfoDT == null || ExplortInfoDT.DefaultView.Count == 0)
            {
                _ReturnStatus = -1;
                _ReturnMessage = _DSIsNull;
                return isSuccess;
            }

            Excel.Application xlApp = new Excel.Application();
            try
            {
                if (xlApp == null)
                {
                    _ReturnStatus = -1;
                    _ReturnMessage = _NotExistsExcel;
                }
                // The file is opened for writing. A tag name missing from the map throws below and
                // ends in the outer catch.
                Excel.Workbook workbook = xlApp.Workbooks.Open(fileName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                    Type.Missing, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                Excel.Worksheet worksheet = (Excel.Worksheet)workbook.Worksheets[1];//取得sheet1
                // A read-only open means the file cannot be saved in place, so the method shows a
                // message, cleans up and returns false.
                if (workbook.ReadOnly)
                {
                    MessageBox.Show(_FileIsOpened, _formBaseTitle1, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    DisposeExcel(xlApp, xlApp.Workbooks, workbook, workbook.Worksheets[1] as Excel.Worksheet);
                    return isSuccess;
                }

                foreach (DataRowView dr in ExplortInfoDT.DefaultView)
                {
                    // The row gets +1 because Excel row 1 holds the headers, so error row number 1
                    // becomes Excel row 2. The zero-based column position gets +1 for 1-based
                    // Excel. The message lands in column maxColumnIndex + 2: with 5 data columns
                    // (A to E), that is column 7 (G), leaving column F empty.
                    SetRangeBackground(worksheet, Convert.ToInt32(dr[rowNoName]) + 1, columnIndexDir[dr[tagFieldName].ToString()] + 1, maxColumnIndex + 2, (int)(ColorIndexEnum.红色),
                   dr[errorMsgName].ToString());

                }

                #region 将文件写入saveFileName路径
                if (!string.IsNullOrEmpty(fileName))
                {
                    try
                    {
                        // Turning off the compatibility check stops Excel showing its checker
                        // dialog when saving to an older format.
                        workbook.CheckCompatibility = false;
                        workbook.Saved = true;
                        // Save overwrites the original file in place, unlike the copy saved by
                        // export.
                        workbook.Save();
                        isSuccess = true;
                    }
                    catch (Exception ex)
                    {
                        isSuccess = false;
                        _ReturnStatus = -1;
                        _ReturnMessage = _FileIsOpened + "！\n" + ex.Message;
                    }
                }
                else
                {
                    isSuccess = false;
                }
                #endregion 将文件写入saveFileName路径
                DisposeExcel(xlApp, xlApp.Workbooks, workbook, worksheet);
            }
            catch
            {
                _ReturnStatus = -1;
                _ReturnMessage = _FileIsOpened;
            }
            columnIndexDir.Clear();
            return isSuccess;
        }

        /// <summary>
        /// 释放资源  
        /// </summary>
        /// <param name="xlApp"></param>
        /// <param name="workbooks"></param>
        /// <param name="workbook"></param>
        /// <param name="worksheet"></param>
        private void DisposeExcel(Excel.Application xlApp, Excel.Workbooks workbooks, Excel.Workbook workbook, Excel.Worksheet worksheet = null)
        {
            // Releases the COM references in order: the shared range, then the worksheet, workbook
            // and workbooks, then Excel is quit and the application released. GC.Collect in
            // finally gives leftover runtime-callable wrappers a chance to be collected so the
            // Excel process can end.
            try
            {
                int iSheetCount = workbook.Worksheets.Count;
                workbook.Close(null, null, null);
                // range is shared with export and SetRangeBackground. It is nulled here so a later
                // call does not release it twice.
                if (null != range)
                {
                    Marshal.ReleaseComObject(range);
                    range = null;
                }
                if (null != worksheet)
                    Marshal.ReleaseComObject(worksheet);
                if (null != workbook)
                    Marshal.ReleaseComObject(workbook);
                if (null != workbooks)
                    Marshal.ReleaseComObject(workbooks);

                xlApp.Application.Workbooks.Close();
                xlApp.Quit();


                if (null != xlApp) Marshal.ReleaseComObject(xlApp);
            }
            catch
            {
            }
            finally
            {
                GC.Collect();
            }
        }



        /// <summary>
        /// Values are Excel palette ColorIndex numbers. -4142 and -4105 are Excel's "none" and
        /// "automatic" codes.
        /// </summary>
        public enum ColorIndexEnum
        {
            /// <summary>
            /// 无色
            /// </summary>
            无色 = -4142,
            /// <summary>
            /// 自动
            /// </summary>
            自动 = -4105,
            黑色 = 1,
            褐色 = 53,
            橄榄 = 52,
            深绿 = 51,
            深青 = 49,
            深蓝 = 11,
            靛蓝 = 55,
            灰色80 = 56,
            深红 = 9,
            橙色 = 46,
            深黄 = 12,
            绿色 = 10,
            青色 = 14,
            蓝色 = 5,
            蓝灰 = 47,
            灰色50 = 16,
            红色 = 3,
            浅橙色 = 45,
            酸橙色 = 43,
            海绿 = 50,
            水绿色 = 42,
            浅蓝 = 41,
            紫罗兰 = 13,
            灰色40 = 48,
            粉红 = 7,
            金色 = 44,
            黄色 = 6,
            鲜绿 = 4,
            青绿 = 8,
            天蓝 = 33,
            梅红 = 54,
            灰色25 = 15,
            玫瑰红 = 38,
            茶色 = 40,
            浅黄 = 36,
            浅绿 = 35,
            浅青绿 = 34,
            淡蓝 = 37,
            淡紫 = 39,
            白色 = 2
        }

        /// <summary>
        /// Holds the last cell touched by export or SetRangeBackground until DisposeExcel releases
        /// it.
        /// </summary>
        Excel.Range range;


        public void SetRangeBackground(Excel.Worksheet worksheet, int rowIndex, int columnIndex, int maxColumnIndex, int colorIndex, string errorMessage)
        {
            try
            {
                // Colours the cell's font, not its fill, and writes the message into column
                // maxColumnIndex of the same row. Each call replaces range, so only the last cell
                // stays referenced. A failure affects only that one cell.
                range = (Excel.Range)worksheet.Cells[rowIndex, columnIndex];
                range.Font.ColorIndex = colorIndex;
                worksheet.Cells[rowIndex, maxColumnIndex] = errorMessage;
            }
            catch { }
        }

        /// <summary>
        /// Maps a header name to its zero-based column position. maxColumnIndex holds the column
        /// count of the last table read.
        /// </summary>
        Dictionary<string, int> columnIndexDir;
        int maxColumnIndex;
        private void GetColumnsIndex(string fileName)
        {
            try
            {
                columnIndexDir = new Dictionary<string, int>();

                // Reads only the top row of the first sheet. With HDR=Yes the column names are the
                // header cells, so only the names matter here.
                DataSet dsSource = ImportExcel(fileName, string.Empty, string.Empty, true, true);

                if (dsSource != null && dsSource.Tables.Count > 0)
                {

                    foreach (System.Data.DataTable dt in dsSource.Tables)
                    {
                        for (int i = 0; i < dt.Columns.Count; i++)
                        {
                            // A duplicate header name makes Add throw. The catch then leaves a
                            // partial map.
                            columnIndexDir.Add(dt.Columns[i].ColumnName, i);
                        }
                        maxColumnIndex = dt.Columns.Count;
                    }
                }

            }
            catch { }
        }
    }

}
