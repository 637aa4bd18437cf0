/*
 * Turns table-description metadata and the row states of ADO.NET tables into SQL text: status
 * UPDATEs for bills, DELETE, INSERT and UPDATE statements for a save, and SELECT statements with
 * joins for queries and lookups. The select and save entry points first load the shared descInfo
 * field from an info table and a field table, then walk its fields, choosing for each one by its
 * OtherKeyFlag whether it is a key, a plain column, a joined column or a computed constant. Saves
 * run through CreateSaveSql, which pairs source table i with field tables 2i and 2i+1 and emits
 * statements by row state in list order; CreateSaveBillSql then drops the DELETE statements when
 * the master table holds a new row. When a language-field table lists the target table, inserts
 * and updates are repeated once per allowed data language and selects add a Lan condition. Values
 * are written into the text as literals, with single quotes doubled by ReplaceStr.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using LanguageResource.Common;

namespace SQLPUB
{
    /// <summary>
    /// 程式代碼說明：根據表名，當件增、刪、改資料SQL語句進行組合
    /// 程式日期：200803311430
    /// Version:1.0.0.0
    /// </summary>
    public class MakeSql
    {

        public MakeSql()
        {
        }

        #region 自定義變數初始化

        /// <summary>
        /// 表結構解析實例類型對象
        /// </summary>
        DescribeInfo descInfo = new DescribeInfo();

        /// <summary>
        /// Builds the status change for one bill: the status field gets stateValue and ModifyDTM
        /// the server time, then the conditions follow. For table Bill, fields State and Checker,
        /// user u1, state 2 and whereList holding BillNo = 'X', the result is UPDATE Bill SET State
        /// = '2', ModifyDTM = GetDate() Where Checker = 'u1' AND BillNo = 'X'. The Where keyword is
        /// always written, so callers must pass at least one condition; stateValue must not be
        /// null, since it is trimmed.
        /// </summary>
        public string CreateBillStatusSql(string tableName, string billStatusField, string billCheckerField, string userID, string stateValue, IList<string> whereList)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            string strWhere = string.Empty;
            // Entries are joined with single spaces and nothing else, so every entry after the
            // first must bring its own AND or OR; a null list makes string.Join throw.
            strWhere = string.Join(" ", whereList);

            //第一個 Where 语句，应用审核状态和审核人，所有单据都会应用这个条件
            sb.AppendFormat("UPDATE {0} SET {1} = '{2}', {3} = GetDate() Where ", tableName, billStatusField, ReplaceStr(stateValue.Trim()),"ModifyDTM");
            // The checker condition ends in AND, so the first whereList entry must be a bare
            // condition; with an empty userID the caller's conditions follow Where directly.
            if (!string.IsNullOrEmpty(userID))
                sb.AppendFormat("{0} = '{1}' AND ", billCheckerField, ReplaceStr(userID));
            //第二个 Where 语句，字段数据由程序传递的表结构输出条件内容而确定
            sb.Append(strWhere.Trim());

            string strReturn = sb.ToString().Trim();
            sb.Clear();
            return strReturn;
        }

        /// <summary>
        /// Reads the table and field names from the first row of the first table (columns
        /// TableName, BillStatusField and BillCheckerField) and passes an empty user, so no checker
        /// condition is added. With no table or no row it returns SELECT 1, a statement that
        /// changes no data and can be run in place of the update.
        /// </summary>
        public string CreateBillStatusSql(DataSet infoDataSet, string stateValue, IList<string> whereList)
        {
            string strReturn = "SELECT 1";

            if (infoDataSet.Tables.Count > 0)
            {
                if (infoDataSet.Tables[0].Rows.Count > 0)
                {
                    strReturn = CreateBillStatusSql(

                        infoDataSet.Tables[0].Rows[0]["TableName"].ToString().Trim(),
                        infoDataSet.Tables[0].Rows[0]["BillStatusField"].ToString().Trim(),
                        infoDataSet.Tables[0].Rows[0]["BillCheckerField"].ToString().Trim(), string.Empty,

                        stateValue,
                        whereList);
                }
            }

            return strReturn;
        }

        /// <summary>
        /// Same as the DataSet overload but reads the first row of the given table; an empty table
        /// yields SELECT 1.
        /// </summary>
        public string CreateBillStatusSql(DataTable infoDataTable, string stateValue, IList<string> whereList)
        {
            string strReturn = "SELECT 1";

            if (infoDataTable.Rows.Count > 0)
            {
                strReturn = CreateBillStatusSql(
                    infoDataTable.Rows[0]["TableName"].ToString().Trim(),
                    infoDataTable.Rows[0]["BillStatusField"].ToString().Trim(),
                    infoDataTable.Rows[0]["BillCheckerField"].ToString().Trim(), "",
                    stateValue,
                    whereList);
            }

            return strReturn;
        }

        /// <summary>
        /// Like the overload above, except userID is passed on, so a non-empty user adds the
        /// BillCheckerField = user condition ahead of the caller's conditions.
        /// </summary>
        public string CreateBillStatusSql(DataTable infoDataTable,string userID,string stateValue, IList<string> whereList)
        {
            string strReturn = "SELECT 1";

            if (infoDataTable.Rows.Count > 0)
            {
                strReturn = CreateBillStatusSql(
                    infoDataTable.Rows[0]["TableName"].ToString().Trim(),
                    infoDataTable.Rows[0]["BillStatusField"].ToString().Trim(),
                    infoDataTable.Rows[0]["BillCheckerField"].ToString().Trim(),
                    userID,
                    stateValue,
                    whereList);
            }

            return strReturn;
        }

        /// <summary>
        /// Builds the status update that also clears two configured fields. BillKeyConfigFields
        /// holds a semicolon-separated list; segment 6 is set to Null and segment 4 to an empty
        /// string, each skipped when it is *. For a;b;c;d;Approver;f;ApproveDate the SET part
        /// becomes State = 'v', ModifyDTM = GetDate() ,ApproveDate = Null ,Approver = ''. No
        /// checker condition is written here, and whereList is joined and placed after Where as it
        /// stands.
        /// </summary>
        public string CreateBackUpBillInfoSql(DataTable infoDataTable, string stateValue, IList<string> whereList)
        {
            string strReturn = "SELECT 1";
            string whereStr = string.Empty;

            string strFields = string.Empty;

            whereStr = string.Join(" ", whereList);

            if (infoDataTable.Rows.Count > 0)
            {
                string strTagFields = infoDataTable.Rows[0]["BillKeyConfigFields"].ToString().Trim();
                string[] strTag = strTagFields.Split(';');

                // Fewer than seven segments leaves strFields empty, so only the status and
                // ModifyDTM are set; segments 0 to 3 and 5 are not read here.
                if (strTag.Length > 6)
                {
                    if (strTag[6].Trim() != "*")
                        strFields = string.Format(",{0} = Null ", strTag[6].Trim());

                    // Each fragment begins with a comma because it is placed right after the
                    // ModifyDTM assignment in the SET list; the Null fragment comes first when
                    // both are present.
                    if (strTag[4].Trim() != "*")
                        strFields = string.Format("{0},{1} = '' ", strFields, strTag[4].Trim());
                }


                // Without a row in the table the method returns SELECT 1; stateValue is only
                // trimmed before it is placed between quotes.
                strReturn = string.Format(
                                          "UPDATE {0} SET {1} = '{2}', {3} = GetDate() {4} Where {5} ",
                                          infoDataTable.Rows[0]["TableName"].ToString().Trim(),
                                          infoDataTable.Rows[0]["BillStatusField"].ToString().Trim(),
                                          stateValue.Trim(),
                                          "ModifyDTM",
                                          strFields,
                                          whereStr);
            }

            return strReturn;
        }

        #endregion

        #region 提供單據刪除語句

        /// <summary>
        /// 生成單條刪除語句  為主表和字表提供服務
        /// </summary>
        /// <param name="tableName">刪除的表名</param>
        /// <param name="deleteWhere">刪除條件</param>
        /// <returns></returns>
        private string CreateDelete(string tableName, string deleteWhere)
        {
            // A condition not already starting with Where gets the keyword in front through
            // BecomeWhereStrInBeginWhere; an empty condition leaves DELETE FROM table with no
            // Where, which removes every row of that table.
            deleteWhere = BecomeWhereStrInBeginWhere(deleteWhere);
            string strSql = string.Format(" {0} {1} {2} ", DeleteFrom_Const, tableName, deleteWhere);
            return strSql.ToString().Trim();
        }

        /// <summary>
        /// RemoveDeleteSQLForNewMasterBill recognizes delete statements by searching the generated
        /// text for this constant, so changing it changes that detection as well.
        /// </summary>
        private const string DeleteFrom_Const = "DELETE FROM";

        /// <summary>
        /// 生成單條刪除語句  為主表和字表提供服務
        /// </summary>
        /// <param name="_descInfoInfo">欄位集合(欄位表類型)</param>
        /// <param name="tempRow">待刪除的列</param>
        /// <returns></returns>
        private string CreateDelete(DescribeInfo _descInfoInfo, DataRow tempRow)
        {
            // Builds the DELETE for one row in Deleted state, matching it by its key fields and
            // their original values.
            string oldValue = string.Empty;
            string strSql = string.Empty;
            string deleteTableName = string.Empty;
            // A non-blank DeleteTableName sends the delete to that table; otherwise the described
            // table itself is used.
            if (_descInfoInfo.DeleteTableName.Trim() == string.Empty)
                deleteTableName = _descInfoInfo.TableName;
            else
                deleteTableName = _descInfoInfo.DeleteTableName;

            System.Text.StringBuilder sbWhereSql = new System.Text.StringBuilder();

            for (int i = 0; i < _descInfoInfo.Count; i++)
            {
                // Described fields that the row's table lacks are skipped, so the key is made only
                // of columns the data actually carries.
                if (FieldIsExist(tempRow.Table, _descInfoInfo[i].FieldName))
                {
                    // Flags 1, 2, 9 and k (any case) mark key fields; GetUpdateWhereSql uses the
                    // same set to locate a row for UPDATE.
                    if (_descInfoInfo[i].OtherKeyFlag.Trim() == "1" || _descInfoInfo[i].OtherKeyFlag.Trim() == "2" || _descInfoInfo[i].OtherKeyFlag.Trim() == "9" || string.Compare(_descInfoInfo[i].OtherKeyFlag.Trim(), "k", true) == 0)
                    {
                        // The Original version is read because a deleted row has no Current
                        // version and asking for it throws. Quotes in the value are doubled before
                        // it is wrapped.
                        oldValue = ReplaceStr(tempRow[_descInfoInfo[i].FieldName, DataRowVersion.Original].ToString().Trim()).Trim();

                        // datetime and every char type are quoted; nchar and nvarchar with a value
                        // get the N prefix; other types are written bare. A key BillNo of type
                        // nvarchar holding A'1 becomes N'A''1', while an int key 7 stays 7.
                        if (string.Compare(_descInfoInfo[i].FieldType, "datetime", true) == 0)
                            oldValue = string.Format("'{0}'", oldValue);
                        else if (_descInfoInfo[i].FieldType.ToLower().IndexOf("char") >= 0)
                        {
                            if (!string.IsNullOrEmpty(oldValue)
                                && (string.Compare(_descInfoInfo[i].FieldType, "nchar", true) == 0 || string.Compare(_descInfoInfo[i].FieldType, "nvarchar", true) == 0))
                                oldValue = string.Format("N'{0}'", oldValue);
                            else
                                oldValue = string.Format("'{0}'", oldValue);
                        }

                        // Every condition starts with and; the trimmed text goes to
                        // CreateDelete(string, string), whose BecomeWhereStrInBeginWhere call
                        // hands a text not starting with Where to RemoveAndStrInBeginWhere before
                        // the keyword is added.
                        sbWhereSql.AppendFormat(" and {0} = {1} ", _descInfoInfo[i].FieldName, oldValue);
                    }
                }
            }

            strSql = CreateDelete(deleteTableName, sbWhereSql.ToString().Trim());
            sbWhereSql.Clear();

            return strSql;
        }

        /// <summary>
        /// 生成刪除SQL語句
        /// </summary>
        /// <param name="infoDataSet">數據集合</param>
        /// <returns>返回刪除SQL語句集</returns>
        public IList<string> CreateDeleteSql(DataSet infoDataSet, IList<string> whereList)
        {
            // Builds one DELETE per non-empty table of infoDataSet, all sharing the caller's
            // conditions, in table order. Tables with a FieldName column are skipped; every other
            // table must have TableName and DeleteTableName columns, and a non-blank
            // DeleteTableName is used in place of TableName.
            int i;
            string tableName = string.Empty;
            IList<string> DeleteSqlList = new List<string>();

            string strWhere = string.Join(" ", whereList);
            // The joined conditions get AND in front, and CreateDelete then passes them through
            // BecomeWhereStrInBeginWhere as with the per-row delete.
            strWhere = string.Format(" AND {0}", strWhere);
            string strSql = string.Empty;
            for (i = 0; i < infoDataSet.Tables.Count; i++)
            {
                if (infoDataSet.Tables[i].Rows.Count > 0)
                {
                    if (infoDataSet.Tables[i].Columns.IndexOf("FieldName") >= 0)
                        continue;
                    if (infoDataSet.Tables[i].Rows[0]["DeleteTableName"].ToString().Trim().Length == 0)
                        tableName = infoDataSet.Tables[i].Rows[0]["TableName"].ToString().Trim();
                    else
                        tableName = infoDataSet.Tables[i].Rows[0]["DeleteTableName"].ToString().Trim();

                    strSql = CreateDelete(tableName, strWhere);
                    DeleteSqlList.Add(strSql);
                }
            }
            return DeleteSqlList;
        }

        #endregion

        #region 提供單據 Insert 語句

        /// <summary>
        /// 是否需要形成Insert語句
        /// </summary>
        /// <param name="_descInfo"></param>
        /// <param name="i"></param>
        /// <returns></returns>
        private bool IsNeedBecomeInsertSql(DescribeInfo _descInfo, int i)
        {
            // Fields flagged A, B, C, V (any case), 4, 6, 8 or VSelect are left out of INSERT. In
            // the select builders A, B and C become constants and 4, 6 and 8 are read from a
            // joined table; GetUpdateFieldSql skips the same set, so these fields are never
            // written by this class.
            if (_descInfo[i].OtherKeyFlag.Trim().ToUpper() != "A" && _descInfo[i].OtherKeyFlag.Trim().ToUpper() != "B" && _descInfo[i].OtherKeyFlag.Trim().ToUpper() != "C" && _descInfo[i].OtherKeyFlag.Trim().ToUpper() != "V" && _descInfo[i].OtherKeyFlag.Trim() != "4" && _descInfo[i].OtherKeyFlag.Trim() != "6" && _descInfo[i].OtherKeyFlag.Trim() != "8" && string.Compare(_descInfo[i].OtherKeyFlag.Trim(), "VSelect", true) != 0)
            //不需要形成Insert SQL的欄位： A動態數據,B動態數據數值,C動態數數據量
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 獲得存放 Image Type的SqlCommand
        /// </summary>
        /// <param name="sqlCommand"></param>
        /// <param name="imageFieldList"></param>
        /// <param name="tempRow"></param>
        private void GetImageSqlCommand(System.Data.SqlClient.SqlCommand sqlCommand, IList<string> imageFieldList, DataRow tempRow)
        {
            // Adds one SqlCommand parameter per listed field, named @ plus the field name and
            // typed Image, Text or NText from the shared descInfo field, so descInfo must describe
            // the row's table when this runs. Each listed field must be one of those three types,
            // because the value is then set by looking the parameter up by name. An empty list
            // leaves the command unchanged.
            if (imageFieldList.Count > 0)
            {
                string paraName = string.Empty;
                string fieldType = string.Empty;
                for (int i = 0; i < imageFieldList.Count; i++)
                {
                    paraName = "@" + imageFieldList[i].ToString().Trim();
                    fieldType = descInfo.GetFieldType(imageFieldList[i].ToString().Trim());
                    if (string.Compare(fieldType.Trim(), "image", true) == 0)
                        sqlCommand.Parameters.Add(paraName, SqlDbType.Image);
                    else if (string.Compare(fieldType.Trim(), "text", true) == 0)
                        sqlCommand.Parameters.Add(paraName, SqlDbType.Text);
                    else if (string.Compare(fieldType.Trim(), "ntext", true) == 0)
                        sqlCommand.Parameters.Add(paraName, SqlDbType.NText);

                    sqlCommand.Parameters[paraName].Value = tempRow[imageFieldList[i].ToString().Trim()];
                }
            }
        }

        /// <summary>
        /// 組合 Insert語句的FieldNames
        /// </summary>
        /// <param name="sbFieldNames"></param>
        /// <param name="i"></param>
        /// <param name="_descInfo"></param>
        private void GetInsertFieldNames(ref System.Text.StringBuilder sbFieldNames, int i, DescribeInfo _descInfo)
        {
            // A comma is written only before items after the first; GetInsertFieldValues is called
            // for the same field in the same order, which keeps the name and value lists aligned.
            if (sbFieldNames.ToString().Trim().Length == 0)
                sbFieldNames.Append(_descInfo[i].FieldName);
            else
                sbFieldNames.AppendFormat(", {0}", _descInfo[i].FieldName);
        }

        /// <summary>
        /// 組合 Insert語句的FieldValues
        /// </summary>
        /// <param name="sbFieldValues"></param>
        /// <param name="i"></param>
        /// <param name="_descInfo"></param>
        /// <param name="tempRow"></param>
        private void GetInsertFieldValues(ref System.Text.StringBuilder sbFieldValues, int i, DescribeInfo _descInfo, DataRow tempRow)
        {
            // Turns the Current value of field i into an SQL literal and appends it to the value
            // list.
            string value = string.Empty;
            // A bit value becomes 1 when its text is true in any case and 0 otherwise, so DBNull
            // is stored as 0.
            if (string.Compare(_descInfo[i].FieldType.Trim(), "bit", true) == 0)
            {
                if (string.Compare(tempRow[_descInfo[i].FieldName, DataRowVersion.Current].ToString().Trim(), "true", true) == 0)
                    value = "1";
                else
                    value = "0";
            }
            else if (string.Compare(_descInfo[i].FieldType.Trim(), "datetime", true) == 0)
            {
                // Dates are written in the invariant yyyy-MM-dd HH:mm:ss.fff form so the text does
                // not depend on the client culture; DBNull formats to an empty string and becomes
                // NULL.
                value = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff}", tempRow[_descInfo[i].FieldName, DataRowVersion.Current]);
                if (value.Trim().Length == 0 || string.Compare(value.Trim(), "'NULL'", true) == 0)
                    value = "NULL";
                else
                    value = string.Format("'{0}'", ReplaceStr(value));
            }
            else if (string.Compare(_descInfo[i].FieldType.Trim(), "image", true) == 0 || string.Compare(_descInfo[i].FieldType.Trim(), "text", true) == 0 || string.Compare(_descInfo[i].FieldType.Trim(), "ntext", true) == 0)
            {
                //為了處理 Insert 和 Update 業務中由於我的 DataColumnChangingEvent 時間處理進行轉換字串，在此把數據轉換回來
                byte[] imgValue = tempRow[_descInfo[i].FieldName, DataRowVersion.Current] as byte[];
                // Only a non-empty byte array is written, as a quoted Base64 string; an empty
                // array, DBNull or any other value, a string included, becomes NULL.
                if (imgValue != null && imgValue.Length > 0)
                    value = string.Format("'{0}'", Convert.ToBase64String(imgValue));
                else
                    value = "NULL";
            }
            else
            {
                // Every remaining type starts from the trimmed text with single quotes doubled.
                value = ReplaceStr(tempRow[_descInfo[i].FieldName, DataRowVersion.Current].ToString().Trim()).Trim();

                // A blank value in an int, decimal, numeric, float or money column becomes NULL,
                // since an empty literal is no valid number; matching on int and money also covers
                // types such as bigint, smallint, tinyint and smallmoney.
                if (value.Trim() == string.Empty
                    && (_descInfo[i].FieldType.IndexOf("int", StringComparison.OrdinalIgnoreCase) >= 0 || string.Compare(_descInfo[i].FieldType.Trim(), "decimal", true) == 0 || string.Compare(_descInfo[i].FieldType.Trim(), "numeric", true) == 0 || _descInfo[i].FieldType.IndexOf("float", StringComparison.OrdinalIgnoreCase) >= 0 || _descInfo[i].FieldType.IndexOf("money", StringComparison.OrdinalIgnoreCase) >= 0))
                {
                    value = "NULL";
                }
                else if (_descInfo[i].FieldType.ToLower().IndexOf("char") >= 0)
                {
                    // Char types are quoted, with N only for non-empty nchar and nvarchar, so a
                    // blank varchar is stored as an empty string rather than NULL. A type matched
                    // by none of these branches, or a non-blank number, is written bare, for
                    // example 12.5.
                    if (!string.IsNullOrEmpty(value)
                        && (string.Compare(_descInfo[i].FieldType, "nchar", true) == 0 || string.Compare(_descInfo[i].FieldType, "nvarchar", true) == 0))
                        value = string.Format("N'{0}'", value);
                    else
                        value = string.Format("'{0}'", value);
                }
            }

            // Appends the literal with the same comma rule as GetInsertFieldNames, so the position
            // matches the field name.
            if (sbFieldValues.ToString().Trim().Length == 0)
                sbFieldValues.Append(value);
            else
                sbFieldValues.AppendFormat(", {0}", value);
        }

        /// <summary>
        /// 生成新增SQL語句
        /// </summary>
        /// <param name="_descInfo">字段說明</param>
        /// <param name="insertRow"></param>
        /// <returns></returns>
        private string CreateInsert(DescribeInfo _descInfo, DataRow insertRow, DataTable userDataLanInfoDT, DataTable lanFieldDT, string tableName, int currentUserDataLan, IList<string> imageFieldList = null)
        {
            // Builds the INSERT text for one added row, repeated once per data language when the
            // table takes part in language handling.
            System.Text.StringBuilder sbSql = new System.Text.StringBuilder();
            System.Text.StringBuilder sbFieldNames = new System.Text.StringBuilder();
            System.Text.StringBuilder sbFieldValues = new System.Text.StringBuilder();

            // True only when lanFieldDT lists this table other than as a view and the row has a
            // Lan column.
            bool isHaveLanColumn = HaveLanColumnForEdit(_descInfo, tableName, insertRow, lanFieldDT, TableOperateMode.Add);

            int usrDataLanRowCount = 1;
            // The repeat count comes from GetUserDataRowCount and stays 1 unless several languages
            // are allowed for this table.
            if (isHaveLanColumn)
                usrDataLanRowCount = GetUserDataRowCount(userDataLanInfoDT, lanFieldDT, tableName);

            int usrDataLan = currentUserDataLan;
            bool isCurrentUserDataLan = true;

            string userDataLanWhere = string.Format("{0} = 1", "AllowDataLan");
            DataRow[] userDataLanInfoRows = null;
            // Selects the rows with AllowDataLan = 1, the same filter GetUserDataRowCount counts,
            // so index j below stays within this array.
            if (userDataLanInfoDT != null && userDataLanInfoDT.Rows.Count > 0)
            {
                userDataLanInfoRows = userDataLanInfoDT.Select(userDataLanWhere);
            }

            for (int j = 0; j < usrDataLanRowCount; j++)
            {
                // Language j of the allowed list; when language handling is off GetUserDataLan
                // returns the default language instead.
                usrDataLan = GetUserDataLan(userDataLanInfoRows, j, currentUserDataLan, out isCurrentUserDataLan);

                sbSql.AppendFormat("Insert Into {0}", _descInfo.TableName);

                for (int i = 0; i < _descInfo.Count; i++)
                {
                    if (IsNeedBecomeInsertSql(_descInfo, i))
                    {
                        //欄位名稱
                        GetInsertFieldNames(ref sbFieldNames, i, _descInfo);

                        if (isHaveLanColumn)
                        {
                            // The row's Lan column is overwritten before its value is read, so
                            // each statement carries language j; afterwards the caller's row keeps
                            // the last language written.
                            if (string.Compare(_descInfo[i].FieldName, "Lan", true) == 0)
                                insertRow["Lan"] = usrDataLan;
                        }

                        //處理它數據類型的欄位
                        GetInsertFieldValues(ref sbFieldValues, i, _descInfo, insertRow);
                    }
                }

                // If the described fields do not include Lan, it is appended with the current
                // language. The names are wrapped as , names, so only a whole item matches: for a,
                // Lan the text , a, Lan, contains , Lan, while a field named LanCode would not
                // match.
                if (isHaveLanColumn && string.Format(", {0}, ", sbFieldNames.ToString().Trim()).IndexOf(string.Format(", {0}, ", "Lan"), StringComparison.OrdinalIgnoreCase) < 0)
                {
                    if (sbFieldNames.ToString().Trim().Length == 0)
                        sbFieldNames.Append("Lan");
                    else
                        sbFieldNames.AppendFormat(", {0}", "Lan");

                    if (sbFieldValues.ToString().Trim().Length == 0)
                        sbFieldValues.Append(usrDataLan.ToString());
                    else
                        sbFieldValues.AppendFormat(", {0}", usrDataLan.ToString());
                }

                // Statements for several languages are joined in one string separated by a space:
                // languages 1 and 2 give Insert Into T(a, Lan) Values (x, 1) Insert Into T(a, Lan)
                // Values (x, 2).
                sbSql.AppendFormat("({0}) Values ({1}) ", sbFieldNames.ToString(), sbFieldValues.ToString());

                // Both lists are cleared so the next language starts with empty name and value
                // lists.
                sbFieldNames.Clear();
                sbFieldValues.Clear();
            }

            string strSql = sbSql.ToString().Trim();
            sbSql.Clear();
            return strSql;
        }

        /// <summary>
        /// Wraps the INSERT text in a SqlCommand. The row must have a Lan column; a blank or DBNull
        /// Lan counts as 0, and non-integer text makes Int32.Parse throw. An empty SQL text returns
        /// null.
        /// </summary>
        private SqlCommand CreateInsert2(DescribeInfo _descInfo, DataRow insertRow, DataTable userDataLanInfoDT, DataTable lanFieldDT, string tableName)
        {
            IList<string> imageFieldList = new List<string>();

            object lanValue = insertRow["Lan"];
            if (lanValue == DBNull.Value || lanValue.ToString().Trim().Length == 0)
                lanValue = 0;

            int currentUserDataLan = Int32.Parse(lanValue.ToString().Trim());

            string strSql = CreateInsert(_descInfo, insertRow, userDataLanInfoDT, lanFieldDT, tableName, currentUserDataLan, imageFieldList);
            if (strSql.Trim().Length > 0)
            {
                SqlCommand sqlCommand = new SqlCommand();
                sqlCommand.CommandText = strSql;
                GetImageSqlCommand(sqlCommand, imageFieldList, insertRow);
                return sqlCommand;
            }
            return null;
        }

        #endregion

        #region 生成 Select SQL 語句

        /// <summary>
        /// 生成Lookup SQL語句
        /// </summary>
        /// <param name="infoTable">基本信息表</param>
        /// <param name="fieldTable">欄位信息表</param>
        /// <param name="whereList">where條件清單</param>
        /// <returns>返回查詢SQL語句</returns>
        public string CreateLookUpBillSelectSql(string sysLang, DataTable infoTable, DataTable fieldTable, IList<string> whereList)
        {
            // Passes no language tables, so no Lan condition and no language-specific state name
            // lookup are used.
            return CreateLookUpBillSelectSql(sysLang, infoTable, fieldTable, whereList, null, null);
        }
        /// <summary>
        /// 生成Lookup SQL語句
        /// </summary>
        /// <param name="infoTable">基本信息表</param>
        /// <param name="fieldTable">欄位信息表</param>
        /// <param name="whereList">where條件清單</param>
        /// <returns>返回查詢SQL語句</returns>
        public string CreateLookUpBillSelectSql(string sysLang, DataTable infoTable, DataTable fieldTable, IList<string> whereList, DataTable userDataLanInfoDT, DataTable lanFieldDT)
        {
            // Chooses the query form by SelectReturnField: 1 selects every column of
            // SelectTableName plus computed columns, 2 returns SelectTableName followed by the
            // quoted where values, and any other value builds the full field list through
            // GetSelectFieldList with SelectTableName as the source.
            int i = 0;

            string strWhere = string.Empty;
            string strField = string.Empty;
            string strFrom = string.Empty;

            System.Text.StringBuilder sbSql = new System.Text.StringBuilder();

            //初始化表格信息
            descInfo.InitDescribeInfo(infoTable, fieldTable);

            if (descInfo.SelectReturnField.Trim() == "1")//代表查詢列用的是字段名稱
            {
                // The FROM part starts as SelectTableName plus alias; Sys_State joins are appended
                // to the same builder in the loop.
                sbSql.AppendFormat("{0} {1} ", descInfo.SelectTableName.Trim(), descInfo.TableAlias.Trim());

                strWhere = string.Join(" ", whereList);

                string mainTableName = descInfo.TableName.Trim();

                strWhere = strWhere.Trim();

                // The Lan condition is added only when lanFieldDT lists the main table; a null or
                // empty lanFieldDT means no condition.
                bool haveLanField = HaveLanField(descInfo, mainTableName, lanFieldDT, TableOperateMode.Select);

                //用戶數據語言描述
                string userDataLanWhere = string.Format("{0} = {1} ", "Lan", Global.GetUserDataLan(descInfo.ModuleCode).ToString());

                //檢查並加入User Data Lan Where條件
                BecomeWhereStr(descInfo, haveLanField, userDataLanWhere, ref strWhere);

                ///處理要返回的字段
                strField = string.Format("{0}.* ", descInfo.TableAlias.Trim());

                // Adds computed columns after alias.*: A gives its DefaultValue as a constant, B
                // gives 0 and C gives 0 as numeric(24,6). A bit field Flag flagged A with no
                // default becomes CAST(ISNULL(0, 0) as bit) as Flag.
                for (i = 0; i < descInfo.Count; i++)
                {
                    if (descInfo[i].OtherKeyFlag.Trim().ToUpper() == "A")
                    {
                        if (string.Compare(descInfo[i].FieldType, "bit", true) == 0)
                        {
                            string btValue = descInfo[i].DefaultValue;
                            if (string.IsNullOrEmpty(btValue))
                                btValue = "0";

                            strField += string.Format(", CAST(ISNULL({0}, 0) as bit) as {1} ", btValue, descInfo[i].FieldName.Trim());
                        }
                        else
                            strField += string.Format(", ISNULL('{0}', '') as {1} ", descInfo[i].DefaultValue, descInfo[i].FieldName.Trim());
                    }
                    else if (descInfo[i].OtherKeyFlag.Trim().ToUpper() == "B")
                        strField += string.Format(", 0 as {0} ", descInfo[i].FieldName.Trim());
                    else if (descInfo[i].OtherKeyFlag.Trim().ToUpper() == "C")
                        strField += string.Format(", Cast(0 as numeric(24,6)) as {0} ", descInfo[i].FieldName.Trim());
                    else if (string.Compare(descInfo[i].OtherTableName.Trim(), "Sys_State", true) == 0)
                    {
                        // A Sys_State field flagged 4 reads StateName from its alias but adds no
                        // join, so it relies on another Sys_State field with the same
                        // OtherTableAlias having added the join in the branch below.
                        if (descInfo[i].OtherKeyFlag.Trim().ToUpper() == "4")
                            strField += string.Format(", {0}.StateName as {1} ", descInfo[i].OtherTableAlias.Trim(), descInfo[i].FieldName.Trim());
                        else
                        {
                            ///狀態表說明表優先處理
                            string tempStateNameField = GetStateName_FieldName(sysLang, userDataLanInfoDT);
                            // The subquery keeps state rows whose StateFixFlag equals
                            // OtherKeyField and exposes the language column as StateName, for
                            // example ENStateName as StateName; the join matches the main field to
                            // StateType.
                            sbSql.AppendFormat("Left Join (Select StateId, StateType, {0} as StateName From Sys_State Where StateFixFlag = '{1}') ", tempStateNameField, descInfo[i].OtherKeyField.Trim());
                            sbSql.AppendFormat("{0} On {1}.{2} = {3}.StateType ", descInfo[i].OtherTableAlias.Trim(), descInfo.TableAlias.Trim(), descInfo[i].FieldName.Trim(), descInfo[i].OtherTableAlias.Trim());
                        }
                    }
                }

                strFrom = sbSql.ToString().Trim();

                // Gives Select m.* , ... From Sel m Left Join ... Where ..., with the where text
                // already prefixed by BecomeWhereStr.
                string strReturn = string.Format("Select {0} From {1} {2}", strField, strFrom, strWhere);
                sbSql.Clear();

                return strReturn;
            }
            else if (descInfo.SelectReturnField.Trim() == "2")//代表無返回欄位,由後臺程序實現數據顯示
            {
                // Each entry is trimmed, quoted and comma-separated: SelectTableName P with
                // entries a and b returns P 'a', 'b'.
                for (i = 0; i < whereList.Count; i++)
                {
                    if (strWhere.Trim().Length == 0)
                        strWhere = string.Format("'{0}'", whereList[i].ToString().Trim());
                    else
                        strWhere = string.Format("{0}, '{1}'", strWhere, whereList[i].ToString().Trim());
                }

                return (descInfo.SelectTableName.Trim() + " " + strWhere);
            }
            else
            {
                return GetSelectFieldList(sysLang, descInfo, whereList, true, userDataLanInfoDT, lanFieldDT);
            }
        }

        /// <summary>
        /// 組合成 Sql 的欄位列表
        /// </summary>
        /// <param name="_descInfo">表信息</param>
        /// <param name="whereList">Where 條件</param>
        /// <param name="lookup">true 由 SelectTableName false 由表名稱 組合欄位清單</param>
        private string GetSelectFieldList(string sysLang, DescribeInfo _descInfo, IList<string> whereList, bool lookup, DataTable userDataLanInfoDT, DataTable lanFieldDT)
        {
            // Builds a full SELECT from the described fields: each field adds a select-list item
            // and, for joined fields, join text grouped by target table and alias. dictJoinTables
            // holds each Left Join header already written, so a second field joined to the same
            // table and alias adds an And condition to that ON clause instead of a new join.
            // dictJoins gathers the join text per OtherTableName@OtherTableAlias; both compare
            // keys without regard to case.
            int i = 0;

            string strWhere = string.Empty;
            System.Text.StringBuilder sbFieldNames = new System.Text.StringBuilder();
            System.Text.StringBuilder sbTables = new System.Text.StringBuilder();
            string strFrom = string.Empty;
            string strSql = string.Empty;

            /// KEY--- Join 語句
            /// Value 是该表的別名
            System.Collections.Generic.Dictionary<string, string> dictJoinTables = new System.Collections.Generic.Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string joinKey = string.Empty;

            System.Collections.Generic.Dictionary<string, string> dictJoins = new System.Collections.Generic.Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            // lookup selects from SelectTableName, otherwise from TableName; the alias is the same
            // either way, so join conditions written with it hold in both cases.
            if (lookup)
                strFrom = string.Format("From {0} {1} ", _descInfo.SelectTableName.Trim(), _descInfo.TableAlias.Trim());
            else
                strFrom = string.Format("From {0} {1} ", _descInfo.TableName.Trim(), _descInfo.TableAlias.Trim());

            i = 0;

            string fromTable = _descInfo.TableName.Trim();

            string tempTableName = string.Empty;

            string strJoin2 = string.Empty;

            string whereStr = string.Empty;
            DataRow[] selectRows = null;

            while (i < _descInfo.Count)
            {
                // Cleared at the start of each pass, so it only holds the join text added for
                // field i before it is merged into dictJoins.
                sbTables.Clear();
                joinKey = string.Format("{0}@{1}", _descInfo[i].OtherTableName, _descInfo[i].OtherTableAlias);
                // Reads the shared descInfo.ModuleCode rather than _descInfo; every caller in this
                // class passes descInfo itself, so both are the same object.
                string stateNameField = GetStateName_FieldName(sysLang, userDataLanInfoDT);
                //--------------------------
                if (_descInfo[i].OtherKeyFlag.Trim() == "0" || _descInfo[i].OtherKeyFlag.Trim() == "1" || _descInfo[i].OtherKeyFlag.Trim() == "2" || _descInfo[i].OtherKeyFlag.Trim().ToUpper() == "V")
                {
                    strSql = _descInfo.TableAlias.Trim() + "." + _descInfo[i].FieldName.Trim();

                    if (_descInfo[i].OtherKeyFlag.Trim().ToUpper() == "V")
                    {
                        if (string.Compare(_descInfo[i].OtherTableName.Trim(), "Sys_State", true) == 0)
                        {
                            ///狀態表說明表優先處理
                            sbTables.AppendFormat("Left Join (Select StateId, StateType, {0} as StateName ", stateNameField);
                            sbTables.AppendFormat("From Sys_State Where StateFixFlag = '{0}') as {1} ", _descInfo[i].OtherKeyField.Trim(), _descInfo[i].OtherTableAlias.Trim());
                            sbTables.AppendFormat("On {0}.{1} = {2}.StateType ", _descInfo.TableAlias.Trim(), _descInfo[i].FieldName.Trim(), _descInfo[i].OtherTableAlias.Trim());
                        }
                    }
                }
                else if (_descInfo[i].OtherKeyFlag.Trim() == "3" || _descInfo[i].OtherKeyFlag.Trim() == "5" || _descInfo[i].OtherKeyFlag.Trim() == "7" || _descInfo[i].OtherKeyFlag.Trim() == "9" || string.Compare(_descInfo[i].OtherKeyFlag.Trim(), "g", true) == 0 || string.Compare(_descInfo[i].OtherKeyFlag.Trim(), "k", true) == 0 || string.Compare(_descInfo[i].OtherKeyFlag.Trim(), "VSelect", true) == 0)
                {
                    strSql = _descInfo.TableAlias.Trim() + "." + _descInfo[i].FieldName.Trim();

                    //狀態表說明表優先處理
                    if (string.Compare(_descInfo[i].OtherTableName.Trim(), "Sys_State", true) == 0)
                    {
                        sbTables.AppendFormat("Left Join (Select StateId, StateType, {0} as StateName ", stateNameField);
                        sbTables.AppendFormat("From Sys_State Where StateFixFlag = '{0}') as {1} ", _descInfo[i].OtherKeyField.Trim(), _descInfo[i].OtherTableAlias.Trim());
                        sbTables.AppendFormat("On {0}.{1} = {2}.StateType ", _descInfo.TableAlias.Trim(), _descInfo[i].FieldName.Trim(), _descInfo[i].OtherTableAlias.Trim());
                    }
                    else
                    {
                        // Example: field CustID with OtherTableName Customer, alias c and
                        // OtherKeyField ID gives Left Join Customer as c On m.CustID = c.ID; a
                        // later field CustName flagged 4 with OtherKeyField Name and alias c then
                        // selects c.Name as CustName.
                        strJoin2 = string.Format("Left Join {0} as {1} ", _descInfo[i].OtherTableName.Trim(), _descInfo[i].OtherTableAlias.Trim());

                        #region 第一步增加JOIN

                        // Only the first field using this join writes the Left Join ... On header;
                        // later ones write And, so several fields can build one compound ON
                        // clause.
                        if (!dictJoinTables.ContainsKey(strJoin2))
                        {
                            sbTables.AppendFormat(strJoin2);
                            sbTables.Append("On ");
                            dictJoinTables.Add(strJoin2, _descInfo[i].OtherTableAlias.Trim());

                            if (lanFieldDT != null && lanFieldDT.Rows.Count > 0)
                            {
                                #region 主表是否有Lan 字段

                                // If both the main table and the joined table are listed in
                                // lanFieldDT, rows are matched on Lan too; if only the joined
                                // table is listed, it is limited to the user's data language for
                                // the module.
                                whereStr = string.Format("{0} = '{1}' ", "TableName", fromTable);
                                selectRows = lanFieldDT.Select(whereStr);
                                if (selectRows != null && selectRows.Length > 0)
                                {
                                    #region 當前Join表是否有Lan 字段
                                    whereStr = string.Format("{0} = '{1}' ", "TableName", _descInfo[i].OtherTableName.Trim());
                                    selectRows = lanFieldDT.Select(whereStr);
                                    if (selectRows != null && selectRows.Length > 0)
                                    {

                                        sbTables.AppendFormat(
                                                           "{0}.{1} = {2}.{3} And ",
                                                           _descInfo.TableAlias.Trim(),
                                                           "Lan",
                                                           _descInfo[i].OtherTableAlias.Trim(),
                                                           "Lan"
                                                           );

                                    }
                                    #endregion
                                }
                                else
                                {
                                    #region 當前Join表是否有Lan 字段
                                    whereStr = string.Format("{0} = '{1}'", "TableName", _descInfo[i].OtherTableName.Trim());
                                    selectRows = lanFieldDT.Select(whereStr);
                                    if (selectRows != null && selectRows.Length > 0)
                                    {

                                        sbTables.AppendFormat(
                                                            "{0}.{1} = {2} And ",
                                                            _descInfo[i].OtherTableAlias.Trim(),
                                                            "Lan",
                                                            Global.GetUserDataLan(_descInfo.ModuleCode)
                                                            );
                                    }

                                    #endregion
                                }

                                #endregion
                            }
                        }
                        else
                        {
                            // Same table and alias seen before: the key condition below is chained
                            // to the existing ON clause.
                            sbTables.Append("And ");
                        }

                        #endregion

                        // The key condition always follows the header or And, so the clause reads
                        // On [Lan condition And] m.field = x.key.
                        tempTableName = string.Format(
                                             "{0}.{1} = {2}.{3} ",
                                             _descInfo.TableAlias.Trim(),
                                             _descInfo[i].FieldName.Trim(),
                                             _descInfo[i].OtherTableAlias.Trim(),
                                             _descInfo[i].OtherKeyField.Trim()
                                             );

                        sbTables.Append(tempTableName);


                        #region 子表關聯的固定表達式

                        // OtherFixedWhere is appended as written, so it must start with its own
                        // connector such as And.
                        if (_descInfo[i].OtherFixedWhere.Trim().Length > 0)
                            sbTables.AppendFormat("{0} ", _descInfo[i].OtherFixedWhere.Trim());

                        #endregion
                    }
                }
                else if (_descInfo[i].OtherKeyFlag.Trim() == "4" || _descInfo[i].OtherKeyFlag.Trim() == "6" || _descInfo[i].OtherKeyFlag.Trim() == "8")
                {
                    //取關聯表的欄位作為本欄位返回
                    if (string.Compare(_descInfo[i].OtherTableName.Trim(), "Sys_State", true) == 0)
                        strSql = string.Format("{0}.StateName as {1}", _descInfo[i].OtherTableAlias.Trim(), _descInfo[i].FieldName.Trim());
                    else
                        strSql = string.Format("{0}.{1} as {2}", _descInfo[i].OtherTableAlias.Trim(), _descInfo[i].OtherKeyField.Trim(), _descInfo[i].FieldName.Trim());
                }
                else if (_descInfo[i].OtherKeyFlag.Trim().ToUpper() == "A")
                {
                    // Same constants as the lookup form: a bit default becomes
                    // CAST(ISNULL(default, 0) as bit), anything else ISNULL('default', '').
                    if (string.Compare(_descInfo[i].FieldType, "bit", true) == 0)
                    {
                        string btValue = _descInfo[i].DefaultValue;

                        if (string.IsNullOrEmpty(btValue))
                            btValue = "0";

                        strSql = string.Format("CAST(ISNULL({0}, 0) as bit) as {1} ", btValue, _descInfo[i].FieldName.Trim());
                    }
                    else
                        strSql = string.Format("ISNULL('{0}', '') as {1} ", _descInfo[i].DefaultValue, _descInfo[i].FieldName.Trim());
                }
                else if (_descInfo[i].OtherKeyFlag.Trim().ToUpper() == "B")
                {
                    strSql = string.Format(" 0 as {0}", _descInfo[i].FieldName.Trim());
                }
                else if (_descInfo[i].OtherKeyFlag.Trim().ToUpper() == "C")
                {
                    strSql = string.Format(" Cast(0 as numeric(24,6)) as {0}", _descInfo[i].FieldName.Trim());
                }

                // Fields with any other flag produce no column. strSql is reset only after it is
                // used, so it never carries into the next field.
                if (strSql.Trim().Length > 0)
                {
                    if (sbFieldNames.ToString().Trim().Length == 0)
                        sbFieldNames.Append(strSql);
                    else
                        sbFieldNames.AppendFormat(", {0}", strSql);

                    strSql = string.Empty;
                }

                if (sbTables.ToString().Trim().Length > 0)
                {
                    // Join text for a key already seen is appended after the earlier text, so a
                    // compound ON clause stays contiguous.
                    if (dictJoins.ContainsKey(joinKey))
                        dictJoins[joinKey] = string.Format("{0} {1} ", dictJoins[joinKey], sbTables.ToString());
                    else
                        dictJoins.Add(joinKey, sbTables.ToString());
                }

                i++;
            }

            // Lan must appear in the select list when the where text filters on it, because with
            // conditions the query is wrapped in a derived table. The check looks for alias.Lan
            // followed by a comma or at the very end: m.ID, m.Lan, m.Name already holds m.Lan, so
            // nothing is added.
            bool haveLanField = HaveLanField(_descInfo, fromTable, lanFieldDT, TableOperateMode.Select);
            if (haveLanField)
            {
                string LanFieldName = string.Format("{0}.{1}", _descInfo.TableAlias, "Lan");
                string LanFieldName2 = string.Format("{0},", LanFieldName);

                if (sbFieldNames != null && sbFieldNames.ToString().Trim().IndexOf(LanFieldName2, StringComparison.OrdinalIgnoreCase) < 0 && !sbFieldNames.ToString().Trim().EndsWith(LanFieldName, StringComparison.OrdinalIgnoreCase))
                {
                    if (sbFieldNames.ToString().Trim().Length == 0)
                        sbFieldNames.Append(LanFieldName);
                    else
                        sbFieldNames.AppendFormat(", {0}", LanFieldName);
                }

            }

            ///檢測Main Table 是否有Lan字段
            strWhere = string.Join(" ", whereList);

            //用戶數據語言描述
            string userDataLanWhere = string.Format("{0} = {1} ", "Lan", Global.GetUserDataLan(_descInfo.ModuleCode).ToString());

            //檢查並加入User Data Lan Where條件
            BecomeWhereStr(_descInfo, haveLanField, userDataLanWhere, ref strWhere);

            // Every collected join text follows the FROM table.
            if (dictJoins != null && dictJoins.Count > 0)
            {
                sbTables.Clear();
                foreach (System.Collections.Generic.KeyValuePair<string, string> joinItem in dictJoins)
                    sbTables.AppendFormat("{0} ", joinItem.Value);

                strFrom = string.Format("{0} {1} ", strFrom, sbTables.ToString().Trim());
                sbTables.Clear();
            }

            string sort = string.Empty;

            // A blank Sort adds no ordering.
            if (!string.IsNullOrWhiteSpace(_descInfo.Sort))
                sort = string.Format(" {0} {1}", "Order By", _descInfo.Sort.Trim());

            string strReturn = string.Empty;
            // Without conditions the SELECT is returned directly. With conditions it is wrapped as
            // Select * From (...) a, so the where and Order By see the output names, computed and
            // joined columns included; conditions must therefore use plain column names, not the
            // inner table aliases.
            if (strWhere.Trim().Length == 0)
                strReturn = string.Format("Select {0} {1} {2} {3}", sbFieldNames.ToString().Trim(), strFrom, strWhere, sort);
            else
                strReturn = string.Format("Select * From (Select {0} {1}) a {2} {3}", sbFieldNames.ToString().Trim(), strFrom, strWhere, sort);

            sbTables.Clear();
            sbFieldNames.Clear();

            return strReturn;
        }

        /// <summary>
        /// 整合 Where 語句
        /// </summary>
        /// <param name="_descInfo"></param>
        /// <param name="isHaveLanField"></param>
        /// <param name="userDataLanWhere"></param>
        /// <param name="selectWhere"></param>
        private void BecomeWhereStr(DescribeInfo _descInfo, bool isHaveLanField, string userDataLanWhere, ref string selectWhere)
        {
            // Puts the Lan condition into a where text when the table has language handling. If
            // the text already contains that exact condition text, only the Where keyword is
            // ensured. Otherwise a text without Where becomes Where Lan = n And rest, and a text
            // starting with Where gets the condition right after the keyword: Where a = 1 becomes
            // Where Lan = 2 And a = 1.
            selectWhere = selectWhere.Trim();

            if (isHaveLanField)
            {
                if (selectWhere.IndexOf(userDataLanWhere, StringComparison.OrdinalIgnoreCase) < 0)
                {
                    if (!selectWhere.TrimStart().StartsWith("Where", StringComparison.OrdinalIgnoreCase))
                    {
                        selectWhere = RemoveAndStrInBeginWhere(selectWhere);
                        if (selectWhere.Trim().Length > 0)
                            selectWhere = string.Format("{0} {1} {2} {3} ", "Where", userDataLanWhere, "And", selectWhere);
                        else
                            selectWhere = string.Format("{0} {1} ", "Where", userDataLanWhere);
                    }
                    else
                    {
                        // The text was trimmed above, so Where is at index 0 and the insert point
                        // is just past the keyword and one more character, which assumes a single
                        // space follows it.
                        int iWhere = selectWhere.IndexOf("Where", StringComparison.OrdinalIgnoreCase);
                        userDataLanWhere = string.Format("{0} {1} ", userDataLanWhere, "And");
                        selectWhere = selectWhere.Insert(iWhere + "Where".Length + 1, userDataLanWhere);
                    }
                }
                else
                {
                    selectWhere = BecomeWhereStrInBeginWhere(selectWhere);
                }
            }
            else
            {
                // Without language handling the text only gains the Where keyword when it is
                // missing.
                selectWhere = BecomeWhereStrInBeginWhere(selectWhere);
            }
        }

        /// <summary>
        /// Returns a blank text unchanged. A text starting with Where is kept; otherwise it goes
        /// through RemoveAndStrInBeginWhere and, if still non-blank, gets Where in front unless it
        /// starts with Order, so an ordering-only clause stays valid. a = 1 becomes Where a = 1;
        /// Order By x is returned as is.
        /// </summary>
        private string BecomeWhereStrInBeginWhere(string strWhere)
        {
            if (!string.IsNullOrWhiteSpace(strWhere))
            {
                if (!strWhere.TrimStart().StartsWith("Where", StringComparison.OrdinalIgnoreCase))
                {
                    strWhere = RemoveAndStrInBeginWhere(strWhere);

                    if (strWhere.Trim().Length > 0)
                    {
                        if (!strWhere.TrimStart().StartsWith("Order", StringComparison.OrdinalIgnoreCase))
                            strWhere = string.Format("{0} {1}", "Where", strWhere);
                    }
                }
            }
            return strWhere;
        }

        private string RemoveAndStrInBeginWhere(string strWhere)
        {
            return SQLGlobal.RemoveAndStrInBeginWhere(strWhere);
        }

        #endregion

        #region 生成 Delete ,UpDate ,Insert SQL 語句

        /// <summary>
        /// 根據DataTable信息，生成相應的SQL語句集合
        /// </summary>
        /// <param name="fieldDataSet">字段信息表</param>
        /// <param name="sourceDataSet">需要成OperateSQL語句的數據</param>
        /// <returns>返回，返回儲存的SQL</returns>
        public IList<string> CreateSaveBillSql(DataSet fieldDataSet, DataSet sourceDataSet)
        {
            // Passes no language tables, so each changed row gives one statement without Lan
            // handling.
            return CreateSaveBillSql(fieldDataSet, sourceDataSet, null, null);
        }
        /// <summary>
        /// 根據DataTable信息，生成相應的SQL語句集合
        /// </summary>
        /// <param name="fieldDataSet">字段信息表</param>
        /// <param name="sourceDataSet">需要成OperateSQL語句的數據</param>
        /// <returns>返回，返回儲存的SQL</returns>
        public IList<string> CreateSaveBillSql(DataSet fieldDataSet, DataSet sourceDataSet, DataTable userDataLanInfoDT, DataTable lanFieldDT)
        {
            // The DELETE filter edits the generated list in place after all statements exist.
            IList<string> hashtable = CreateSaveSql(fieldDataSet, sourceDataSet, userDataLanInfoDT, lanFieldDT);
            RemoveDeleteSQLForNewMasterBill(fieldDataSet,  sourceDataSet, hashtable);
            return hashtable;
        }

        /// <summary>
        /// 主表為新增單據時，移除儲存SQL中的刪除語句
        /// </summary>
        /// <param name="fieldDataSet">字段信息表</param>
        /// <param name="sourceDataSet">需要成OperateSQL語句的數據</param>
        /// <param name="saveSqlList">儲存的SQL</param>
        private void RemoveDeleteSQLForNewMasterBill(DataSet fieldDataSet, DataSet sourceDataSet, IList<string> saveSqlList)
        {
            // Drops every DELETE statement from the save list when the master bill is new; an
            // empty or null list returns at once.
            if (saveSqlList == null || saveSqlList.Count == 0)
                return;

            bool haveDeleteSql = false;
            foreach (var item in saveSqlList)
            {
                // A list without any delete statement needs no further checks.
                if (item.Trim().IndexOf(DeleteFrom_Const, StringComparison.OrdinalIgnoreCase) > -1)
                {
                    haveDeleteSql = true;
                    break;
                }
            }

            if (!haveDeleteSql)
                return;

            // The first field table describes the master; only bills with a BillNoFieldName
            // column, no ModuleDetail column and at least one row are handled, and all others keep
            // their deletes.
            DataTable mainBillInfoDT = fieldDataSet.Tables[0];

            //現不處理多表頭單據
            if (mainBillInfoDT == null
                || mainBillInfoDT.Columns.IndexOf("BillNoFieldName") < 0
                || mainBillInfoDT.Columns.IndexOf("ModuleDetail") >= 0
                || mainBillInfoDT.Rows.Count == 0)
                return;

            DataRow masterRow = mainBillInfoDT.Rows[0];


            #region 処理Master Table沒修改，變成新增(針對“作废不允许修”)

            bool isMasterBillStateOfNewBill = false;
            // The master counts as new if any row of the first source table is in Added state.
            foreach (DataRow row in sourceDataSet.Tables[0].Rows)
            {
                if (row.RowState == DataRowState.Added)
                {
                    isMasterBillStateOfNewBill = true;
                    break;
                }
            }

            if (!isMasterBillStateOfNewBill)
                return;

            #endregion


            int i;
            //移除DeleteSQL
            for (i = saveSqlList.Count - 1; i >= 0; i--)
            {
                // Walking from the end lets RemoveAt work without skipping the item that moves
                // into the freed slot. Deletes of every table, not only the master, are removed.
                if (saveSqlList[i].Trim().IndexOf(DeleteFrom_Const, StringComparison.OrdinalIgnoreCase) >= 0)
                    saveSqlList.RemoveAt(i);
            }
        }

        /// <summary>
        /// 根據DataTable信息，生成相應的SQL語句集合
        /// </summary>
        /// <param name="fieldDataSet">字段信息表</param>
        /// <param name="sourceDataSet">需要成OperateSQL語句的數據</param>
        /// <returns>返回，返回儲存的SQL</returns>
        public IList<string> CreateSaveSql(DataSet fieldDataSet, DataSet sourceDataSet)
        {
            // Passes no language tables, so no statement is repeated per language.
            return CreateSaveSql(fieldDataSet, sourceDataSet, null, null);
        }
        /// <summary>
        /// 根據DataTable信息，生成相應的SQL語句集合
        /// </summary>
        /// <param name="fieldDataSet">字段信息表</param>
        /// <param name="sourceDataSet">需要成OperateSQL語句的數據</param>
        /// <returns>返回，返回儲存的SQL</returns>
        public IList<string> CreateSaveSql(DataSet fieldDataSet, DataSet sourceDataSet, DataTable userDataLanInfoDT, DataTable lanFieldDT)
        {
            /// 儲存 SQL
            /// !! 必需用List 不然插入順序亂掉導致資料不一致
            IList<string> hashtable = new List<string>();

            string strSql = string.Empty;

            ///  (1.0) generating sql strings.【生成 Sql 的策畧】
            if (sourceDataSet.Tables.Count > 0)
            {
                // Source table i is described by field tables 2i (info) and 2i+1 (fields). If that
                // pair is missing, descInfo keeps whatever description it last held.
                for (int i = 0; i < sourceDataSet.Tables.Count; i++)
                {
                    //初始化欄位表信息
                    if (fieldDataSet.Tables.Count > i * 2 && fieldDataSet.Tables.Count > i * 2 + 1)
                        descInfo.InitDescribeInfo(fieldDataSet.Tables[i * 2], fieldDataSet.Tables[i * 2 + 1]);

                    // PostMode 0 tables get INSERT, UPDATE and DELETE by row state; any other
                    // PostMode only gets DELETEs for deleted rows. Unchanged and detached rows
                    // produce nothing, and the list keeps table order, then row order.
                    if (descInfo.PostMode.Trim() == "0")
                    {
                        int j = 0;

                        string tempMoveRow = string.Empty;
                        string tempUpDataRow = string.Empty;
                        string tempCommStr = string.Empty;

                        // The described table name is the key used to look up language settings in
                        // lanFieldDT.
                        tempCommStr = descInfo.TableName.Trim();

                        #region 主體處理語句

                        // Rows.Count includes rows in Deleted state until AcceptChanges, which is
                        // why deleted rows are still visited here.
                        while (j < sourceDataSet.Tables[i].Rows.Count)
                        {
                            object tempValue = DBNull.Value;

                            if (sourceDataSet.Tables[i].Rows[j].RowState == DataRowState.Modified)
                            {
                                // A modified row is matched by its Original Lan, since Lan itself
                                // may have changed; a blank, DBNull or absent Lan falls back to
                                // the user's data language for the module.
                                if (sourceDataSet.Tables[i].Columns.IndexOf("Lan") > -1)
                                    tempValue = sourceDataSet.Tables[i].Rows[j]["Lan", DataRowVersion.Original];

                                if (tempValue == DBNull.Value || tempValue.ToString().Trim().Length == 0)
                                    tempValue = Global.GetUserDataLan(descInfo.ModuleCode);

                                // Int32.Parse throws if Lan holds non-integer text.
                                int currentUserDataLan = Int32.Parse(tempValue.ToString().Trim());

                                ///資料更新語句
                                tempUpDataRow = CreateUpdate(descInfo, sourceDataSet.Tables[i].Rows[j], userDataLanInfoDT, lanFieldDT, tempCommStr, currentUserDataLan);
                                if (tempUpDataRow.Trim().Length > 0) hashtable.Add(tempUpDataRow);
                            }
                            else if (sourceDataSet.Tables[i].Rows[j].RowState == DataRowState.Added)
                            {
                                // An added row has only a Current version, so its Lan is read
                                // without naming a version.
                                if (sourceDataSet.Tables[i].Columns.IndexOf("Lan") > -1)
                                    tempValue = sourceDataSet.Tables[i].Rows[j]["Lan"];

                                if (tempValue == DBNull.Value || tempValue.ToString().Trim().Length == 0)
                                    tempValue = Global.GetUserDataLan(descInfo.ModuleCode);

                                int currentUserDataLan = Int32.Parse(tempValue.ToString().Trim());

                                ///資料新增語句
                                tempUpDataRow = CreateInsert(descInfo, sourceDataSet.Tables[i].Rows[j], userDataLanInfoDT, lanFieldDT, tempCommStr, currentUserDataLan);
                                if (tempUpDataRow.Trim().Length > 0) hashtable.Add(tempUpDataRow);
                            }
                            else if (sourceDataSet.Tables[i].Rows[j].RowState == DataRowState.Deleted)
                            {
                                ///刪除數據語句
                                tempMoveRow = CreateDelete(descInfo, sourceDataSet.Tables[i].Rows[j]);
                                if (tempMoveRow.Trim().Length > 0) hashtable.Add(tempMoveRow);
                            }

                            j++;
                        }

                        #endregion
                    }
                    else
                    {
                        #region 子體處理語句

                        int j = 0;
                        while (j < sourceDataSet.Tables[i].Rows.Count)
                        {
                            if (sourceDataSet.Tables[i].Rows[j].RowState == DataRowState.Deleted)
                            {
                                // Deleted rows in these tables are removed by their key values,
                                // the same way as in PostMode 0 tables.
                                strSql = CreateDelete(descInfo, sourceDataSet.Tables[i].Rows[j]);
                                if (strSql.Trim() != "")
                                    hashtable.Add(strSql);
                            }

                            j++;
                        }

                        #endregion
                    }
                }
            }

            return hashtable;
        }

        /// <summary>
        /// 生成查詢SQL語句
        /// </summary>
        /// <param name="fieldDataSet">基本信息表與欄位信息表</param>
        /// <param name="whereList">where條件清單</param>
        /// <returns>返回查詢SQL語句</returns>
        public string CreateSelectSql(string sysLang, DataSet fieldDataSet, IList<string> whereList)
        {
            return CreateSelectSql(sysLang, fieldDataSet, null, null, whereList);
        }

        /// <summary>
        /// 生成查詢SQL語句
        /// </summary>
        /// <param name="fieldDataSet">基本信息表與欄位信息表</param>
        /// <param name="whereList">where條件清單</param>
        /// <returns>返回查詢SQL語句</returns>
        public string CreateSelectSql(string sysLang, DataSet fieldDataSet, DataTable userDataLanInfoDT, DataTable lanFieldDT, IList<string> whereList)
        {
            // select 1 is returned when fieldDataSet has fewer than two tables.
            string strReturn = "select 1";

            if (fieldDataSet.Tables.Count > 1)
            {
                descInfo.InitDescribeInfo(fieldDataSet.Tables[0], fieldDataSet.Tables[1]);
                strReturn = GetSelectFieldList(sysLang, descInfo, whereList, false, userDataLanInfoDT, lanFieldDT);
            }

            return strReturn;
        }

        /// <summary>
        /// 生成查詢SQL語句
        /// </summary>
        /// <param name="infoTable">基本信息表</param>
        /// <param name="fieldTable">欄位信息表</param>
        /// <param name="whereList">where條件清單</param>
        /// <returns>返回查詢SQL語句</returns>
        public string CreateSelectSql(string sysLang, DataTable infoTable, DataTable fieldTable, IList<string> whereList)
        {
            descInfo.InitDescribeInfo(infoTable, fieldTable);
            return CreateSelectSql(sysLang, infoTable, fieldTable, null, null, whereList);
        }

        /// <summary>
        /// 生成查詢SQL語句
        /// </summary>
        /// <param name="infoTable">基本信息表</param>
        /// <param name="fieldTable">欄位信息表</param>
        /// <param name="whereList">where條件清單</param>
        /// <returns>返回查詢SQL語句</returns>
        public string CreateSelectSql(string sysLang, DataTable infoTable, DataTable fieldTable, DataTable userDataLanInfoDT, DataTable lanFieldDT, IList<string> whereList)
        {
            descInfo.InitDescribeInfo(infoTable, fieldTable);
            // Loads the shared description and builds from TableName, with the language tables
            // given.
            return GetSelectFieldList(sysLang, descInfo, whereList, false, userDataLanInfoDT, lanFieldDT);
        }

        private void GetFieldValue(out string orgFieldValue, out string curFieldValue, int i, DescribeInfo _descInfo, DataRow tempRow)
        {
            GetFieldValue(out orgFieldValue, out curFieldValue, _descInfo[i].FieldName, _descInfo[i].FieldType, tempRow);
        }

        /// <summary>
        /// 取得欄位原值與現值,並轉換為字符串
        /// </summary>
        /// <param name="orgFieldValue">原值</param>
        /// <param name="curFieldValue">現值</param>
        /// <param name="fieldName">欄位名稱</param>
        /// <param name="fieldType">欄位類型</param>
        /// <param name="row">DataRow</param>
        public void GetFieldValue(out string orgFieldValue, out string curFieldValue, string fieldName, string fieldType, DataRow row)
        {
            // Gives SQL literals for a field's Original and Current values; CreateUpdate compares
            // them to find changes and uses them in SET and WHERE. The row must have an Original
            // version, so it suits Modified rows; an Added row throws on that read.
            orgFieldValue = string.Empty;
            curFieldValue = string.Empty;

            // bit values become 1 when their text is true in any case, otherwise 0, so DBNull maps
            // to 0.
            if (string.Compare(fieldType, "bit", true) == 0)
            {
                if (string.Compare(row[fieldName, DataRowVersion.Original].ToString().Trim(), "true", true) == 0)
                    orgFieldValue = "1";
                else
                    orgFieldValue = "0";

                if (string.Compare(row[fieldName, DataRowVersion.Current].ToString().Trim(), "true", true) == 0)
                    curFieldValue = "1";
                else
                    curFieldValue = "0";
            }
            else if (string.Compare(fieldType, "datetime", true) == 0)
            {
                // Same invariant date form as inserts; DBNull formats to empty and becomes NULL.
                orgFieldValue = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff}", row[fieldName, DataRowVersion.Original]);
                curFieldValue = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff}", row[fieldName, DataRowVersion.Current]);

                if (orgFieldValue.Trim().Length == 0 || string.Compare(orgFieldValue, "'Null'", true) == 0)
                    orgFieldValue = "NULL";
                else
                    orgFieldValue = string.Format("'{0}'", ReplaceStr(orgFieldValue));

                if (curFieldValue.Trim().Length == 0 || string.Compare(curFieldValue, "'Null'", true) == 0)
                    curFieldValue = "NULL";
                else
                    curFieldValue = string.Format("'{0}'", ReplaceStr(curFieldValue));
            }
            else if (string.Compare(fieldType, "image", true) == 0 || string.Compare(fieldType, "text", true) == 0 || string.Compare(fieldType, "ntext", true) == 0)
            {
                //為了處理 Insert 和 Update 業務中由於我的 DataColumnChangingEvent 時間處理進行轉換字串，在此把數據轉換回來
                byte[] imgValue = row[fieldName, DataRowVersion.Original] as byte[];
                // Only a non-empty byte array is written, as quoted Base64; anything else becomes
                // NULL.
                if (imgValue != null && imgValue.Length > 0)
                    orgFieldValue = string.Format("'{0}'", Convert.ToBase64String(imgValue));
                else
                    orgFieldValue = "NULL";

                imgValue = row[fieldName, DataRowVersion.Current] as byte[];
                if (imgValue != null && imgValue.Length > 0)
                    curFieldValue = string.Format("'{0}'", Convert.ToBase64String(imgValue));
                else
                    curFieldValue = "NULL";
            }
            else
            {
                object orgValue = row[fieldName, DataRowVersion.Original];
                object curValue = row[fieldName, DataRowVersion.Current];

                // int, numeric and money types map blanks to NULL and otherwise keep the text
                // bare; decimal and float fall to the last branch, which gives the same result.
                if (fieldType.IndexOf("int", StringComparison.OrdinalIgnoreCase) >= 0
                    || fieldType.IndexOf("numeric", StringComparison.OrdinalIgnoreCase) >= 0
                    || fieldType.IndexOf("money", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    if (orgValue == DBNull.Value || orgValue.ToString().Trim().Length == 0)
                        orgFieldValue = "NULL";
                    else
                        orgFieldValue = ReplaceStr(orgValue.ToString().Trim()).Trim();

                    if (curValue == DBNull.Value || curValue.ToString().Trim().Length == 0)
                        curFieldValue = "NULL";
                    else
                        curFieldValue = ReplaceStr(curValue.ToString().Trim()).Trim();
                }
                else if (fieldType.IndexOf("char", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // Char types map blanks to an empty string quoted as '', so a cleared value is
                    // stored empty rather than NULL; a non-empty nchar or nvarchar gets N. O'Neil
                    // in nvarchar gives N'O''Neil'.
                    if (orgValue == DBNull.Value || orgValue.ToString().Trim().Length == 0)
                        orgFieldValue = string.Empty;
                    else
                        orgFieldValue = ReplaceStr(orgValue.ToString().Trim()).Trim();

                    if (curValue == DBNull.Value || curValue.ToString().Trim().Length == 0)
                        curFieldValue = string.Empty;
                    else
                        curFieldValue = ReplaceStr(curValue.ToString().Trim()).Trim();

                    if (!string.IsNullOrEmpty(orgFieldValue)
                        && (string.Compare(fieldType, "nchar", true) == 0 || string.Compare(fieldType, "nvarchar", true) == 0))
                        orgFieldValue = string.Format("N'{0}'", orgFieldValue);
                    else
                        orgFieldValue = string.Format("'{0}'", orgFieldValue);

                    if (!string.IsNullOrEmpty(curFieldValue)
                        && (string.Compare(fieldType, "nchar", true) == 0 || string.Compare(fieldType, "nvarchar", true) == 0))
                        curFieldValue = string.Format("N'{0}'", curFieldValue);
                    else
                        curFieldValue = string.Format("'{0}'", curFieldValue);
                }
                else
                {
                    // Any other type gives NULL for a blank value and the bare text otherwise, for
                    // example a uniqueidentifier would appear unquoted.
                    if (orgValue == DBNull.Value || orgValue.ToString().Trim().Length == 0)
                        orgFieldValue = "NULL";
                    else
                        orgFieldValue = ReplaceStr(orgValue.ToString().Trim()).Trim();

                    if (curValue == DBNull.Value || curValue.ToString().Trim().Length == 0)
                        curFieldValue = "NULL";
                    else
                        curFieldValue = ReplaceStr(curValue.ToString().Trim()).Trim();
                }
            }
        }

        private void GetUpdateFieldSql(System.Text.StringBuilder sbUpdateFieldSql, string orgFieldValue, string curFieldValue, int i, DescribeInfo _descInfoInfo, DataTable lanFieldDT, string tableName, bool isCurrentUserDataLan)
        {
            // A field joins the SET list only when its literals differ and its flag is not one of
            // those IsNeedBecomeInsertSql leaves out of INSERT.
            if (orgFieldValue.Trim() != curFieldValue.Trim()
                                    && _descInfoInfo[i].OtherKeyFlag.Trim().ToUpper() != "A"
                                    && _descInfoInfo[i].OtherKeyFlag.Trim().ToUpper() != "B"
                                    && _descInfoInfo[i].OtherKeyFlag.Trim().ToUpper() != "C"
                                    && _descInfoInfo[i].OtherKeyFlag.Trim().ToUpper() != "V"
                                    && _descInfoInfo[i].OtherKeyFlag.Trim() != "4"
                                    && _descInfoInfo[i].OtherKeyFlag.Trim() != "6"
                                    && _descInfoInfo[i].OtherKeyFlag.Trim() != "8"
                                    && string.Compare(_descInfoInfo[i].OtherKeyFlag.Trim(), "VSelect", true) != 0)
            //不需要形成 Update SQL的欄位： A動態數據,B動態數據數值,C動態數數據量
            {

                bool isModify = false;

                // In another language's pass, fields listed in lanFieldDT for this table are held
                // per language and skipped, while unlisted fields are copied to every language.
                // With languages 1 and 2, a row of language 1, Name listed and Price not: the pass
                // for 1 sets both, the pass for 2 sets only Price.
                if (lanFieldDT == null || lanFieldDT.Rows.Count == 0 || isCurrentUserDataLan)
                {
                    isModify = true;
                }
                else
                {
                    string lanWhere = string.Format("{0} = '{1}' And {2} = '{3}'", "TableName", tableName, "FieldName", _descInfoInfo[i].FieldName);
                    DataRow[] array = lanFieldDT.Select(lanWhere);

                    if (array == null || array.Length == 0)
                        isModify = true;
                }


                if (!isModify)
                    return;


                if (sbUpdateFieldSql.ToString().Trim().Length == 0)
                    sbUpdateFieldSql.AppendFormat("{0} = {1}", _descInfoInfo[i].FieldName, curFieldValue);
                else
                    sbUpdateFieldSql.AppendFormat(", {0} = {1}", _descInfoInfo[i].FieldName, curFieldValue);
            }
        }

        private void GetUpdateWhereSql(System.Text.StringBuilder sbWhereSql, string orgFieldValue, int i, DescribeInfo _descInfo, bool isHaveLanColumn)
        {
            // Key flags 1, 2, 9 and k, plus Lan when the table has language handling, build the
            // WHERE; the first condition writes Where and later ones And.
            bool isObjKey = false;
            if (isHaveLanColumn
                && string.Compare(_descInfo[i].FieldName, "Lan", true) == 0)
            {
                isObjKey = true;
            }

            if (_descInfo[i].OtherKeyFlag.Trim() == "1" || _descInfo[i].OtherKeyFlag.Trim() == "2" || _descInfo[i].OtherKeyFlag.Trim() == "9" || string.Compare(_descInfo[i].OtherKeyFlag.Trim(), "k", true) == 0 || isObjKey)
            {
                if (sbWhereSql.ToString().Trim().Length == 0)
                    sbWhereSql.AppendFormat("{0} {1} = {2} ", "Where", _descInfo[i].FieldName, orgFieldValue);
                else
                    sbWhereSql.AppendFormat("{0} {1} = {2} ", "And", _descInfo[i].FieldName, orgFieldValue);
            }
        }

        /// <summary>
        /// 生成修改SQL語句
        /// </summary>
        /// <param name="_descInfo">字段說明</param>
        /// <param name="updateRow">需要修改的那一行數據</param>
        /// <returns></returns>
        private string CreateUpdate(DescribeInfo _descInfo, DataRow updateRow, DataTable userDataLanInfoDT, DataTable lanFieldDT, string tableName, int currentUserDataLan, IList<string> imageFieldList = null)
        {
            // Builds the UPDATE text for one modified row, once per data language, each statement
            // setting only changed fields and locating the record by its original key values.
            System.Text.StringBuilder sbSql = new System.Text.StringBuilder(10);
            System.Text.StringBuilder sbUpdateFieldSql = new System.Text.StringBuilder(200);
            System.Text.StringBuilder sbWhereSql = new System.Text.StringBuilder(50);
            string oldValues = string.Empty;
            string newValues = string.Empty;

            // True only when lanFieldDT lists the table other than as a view and the row has a Lan
            // column.
            bool isHaveLanColumn = HaveLanColumnForEdit(_descInfo, tableName, updateRow, lanFieldDT, TableOperateMode.Update);

            int usrDataLanRowCount = 1;
            if (isHaveLanColumn)
                usrDataLanRowCount = GetUserDataRowCount(userDataLanInfoDT, lanFieldDT, tableName);

            int usrDataLan = currentUserDataLan;
            bool isCurrentUserDataLan = false;

            string userDataLanWhere = string.Format("{0} = 1", "AllowDataLan");
            DataRow[] userDataLanInfoRows = null;
            if (userDataLanInfoDT != null && userDataLanInfoDT.Rows.Count > 0)
            {
                userDataLanInfoRows = userDataLanInfoDT.Select(userDataLanWhere);
            }

            for (int j = 0; j < usrDataLanRowCount; j++)
            {
                // Gives language j and whether it is the row's own language, which decides in
                // GetUpdateFieldSql which fields may change.
                usrDataLan = GetUserDataLan(userDataLanInfoRows, j, currentUserDataLan, out isCurrentUserDataLan);

                //循環欄位
                for (int i = 0; i < _descInfo.Count; i++)
                {
                    // Described fields the row's table lacks are skipped entirely, for both SET
                    // and WHERE.
                    if (FieldIsExist(updateRow.Table, _descInfo[i].FieldName))
                    {
                        //取得欄位原值與現值
                        GetFieldValue(out oldValues, out newValues, i, _descInfo, updateRow);

                        //組合SQL語言 Update欄位，不需要形成 Update SQL的欄位： A動態數據,B動態數據數值,C動態數數據量
                        GetUpdateFieldSql(sbUpdateFieldSql, oldValues, newValues, i, _descInfo, lanFieldDT, tableName, isCurrentUserDataLan);

                        // For Lan the WHERE uses this pass's language instead of the row's
                        // original Lan, so each statement targets that language's copy of the
                        // record; GetUpdateFieldSql has already compared the real values.
                        if (isHaveLanColumn
                                && string.Compare(_descInfo[i].FieldName, "Lan", true) == 0)
                        {
                            oldValues = usrDataLan.ToString();
                        }

                        //組合 Where 語言
                        GetUpdateWhereSql(sbWhereSql, oldValues, i, _descInfo, isHaveLanColumn);
                    }
                }

                // With Lan among the keys the text already holds Lan = n and BecomeWhereStr leaves
                // it; otherwise the condition is added. An ID key gives Where ID = 5 And Lan = 1.
                string whereStr = sbWhereSql.ToString().Trim();

                //用戶數據語言描述
                string userDataLanWhere2 = string.Format("{0} = {1}", "Lan", usrDataLan.ToString());

                //檢查並加入User Data Lan Where條件
                BecomeWhereStr(_descInfo, isHaveLanColumn, userDataLanWhere2, ref whereStr);

                //清空，為下次循環做準備
                sbWhereSql.Clear();

                // A pass with no changed field writes nothing, so an unchanged row returns an
                // empty string, which CreateSaveSql leaves out.
                if (sbUpdateFieldSql.ToString().Trim().Length > 0)
                {
                    sbSql.AppendFormat("Update {0} Set ", _descInfo.TableName);
                    // Passes are joined in one string: Update T Set Price = 9 Where ID = 5 And Lan
                    // = 1 Update T Set Price = 9 Where ID = 5 And Lan = 2.
                    sbSql.AppendFormat("{0} {1} ", sbUpdateFieldSql.ToString(), whereStr);//引用 BecomeWhereStr方法解析Where 語句

                    sbUpdateFieldSql.Clear();
                }
            }

            return sbSql.ToString();
        }

        /// <summary>
        /// Wraps the UPDATE text in a SqlCommand. The row must have a Lan column; its original
        /// value counts as 0 when blank or DBNull, and non-integer text makes Int32.Parse throw. An
        /// empty text returns null.
        /// </summary>
        private SqlCommand CreateUpdate2(DescribeInfo _descInfo, DataRow updateRow, DataTable userDataLanInfoDT, DataTable lanFieldDT, string tableName)
        {
            IList<string> imageFieldList = new List<string>();

            object lanValue = updateRow["Lan", DataRowVersion.Original];
            if (lanValue == DBNull.Value || lanValue.ToString().Trim().Length == 0)
                lanValue = 0;

            int currentUserDataLan = Int32.Parse(lanValue.ToString().Trim());

            string strSql = CreateUpdate(_descInfo, updateRow, userDataLanInfoDT, lanFieldDT, tableName, currentUserDataLan, imageFieldList);
            if (strSql.Trim().Length > 0)
            {
                SqlCommand sqlCommand = new SqlCommand();
                sqlCommand.CommandText = strSql;
                GetImageSqlCommand(sqlCommand, imageFieldList, updateRow);
                return sqlCommand;
            }
            return null;
        }

        /// <summary>
        /// 判斷DataTable是否存在該欄位
        /// </summary>
        /// <param name="sourceTable"></param>
        /// <param name="fieldname"></param>
        /// <returns></returns>
        private bool FieldIsExist(DataTable sourceTable, string fieldname)
        {
            // Compares trimmed, upper-cased names, so matching ignores case and surrounding
            // spaces; the scan is linear over the columns.
            for (int i = 0; i < sourceTable.Columns.Count; i++)
            {
                if ((sourceTable.Columns[i].ColumnName.Trim().ToUpper()) == fieldname.Trim().ToUpper())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 替換單引號為兩個單引號
        /// </summary>
        /// <param name="strvalue"></param>
        /// <returns>sring</returns>
        private string ReplaceStr(string strvalue)
        {
            // Doubling each single quote keeps the value inside one '...' literal: O'Neil becomes
            // O''Neil. A null value is returned as null.
            if (strvalue != null && strvalue.IndexOf(@"'") >= 0)
                return strvalue.Replace(@"'", "''");
            return strvalue;
        }

        /// <summary>
        /// 取得需要生成語句的用戶數據語言筆數
        /// </summary>
        /// <param name="userDataLanInfoDT"></param>
        /// <param name="lanFieldDT"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public int GetUserDataRowCount(DataTable userDataLanInfoDT, DataTable lanFieldDT, string tableName)
        {
            // Returns 1 unless Global.AllowDataLan is set, both tables have rows, lanFieldDT lists
            // the table with a TableMode other than v, and more than one row has AllowDataLan = 1;
            // then it returns that row count, for example 3 for three allowed languages.
            int count = 1;
            if (!Global.AllowDataLan)
                return count;

            if (userDataLanInfoDT != null && userDataLanInfoDT.Rows.Count > 0 && lanFieldDT != null && lanFieldDT.Rows.Count > 0)
            {
                string lanWhere = string.Format("{0} = '{1}' And IsNull({2}, '') <> 'v'", "TableName", tableName, "TableMode");
                DataRow[] array = lanFieldDT.Select(lanWhere);

                if (array != null && array.Length > 0)
                {
                    lanWhere = string.Format("{0} = 1", "AllowDataLan");
                    array = userDataLanInfoDT.Select(lanWhere);
                    if (array != null && array.Length > 1)
                        count = array.Length;
                }
            }

            return count;
        }
        private int GetUserDataLan(DataRow[] userDataLanInfoRows, int rowIndex, int currentUserDataLan, out bool isCurrentUserDataLan)
        {
            // With allowed-language rows and Global.AllowDataLan set, reads Lan from row rowIndex,
            // which must be within the array, and reports whether it equals the record's own
            // language. Otherwise it returns the default language and treats it as the record's
            // own, so every field may be updated.
            int userDataLan = Global.DefaultUserDataLan;

            if (userDataLanInfoRows != null && userDataLanInfoRows.Length > 0 && Global.AllowDataLan)
            {
                userDataLan = Int32.Parse(userDataLanInfoRows[rowIndex]["Lan"].ToString().Trim());

                if (userDataLan == currentUserDataLan)
                    isCurrentUserDataLan = true;
                else
                    isCurrentUserDataLan = false;
            }
            else
            {
                isCurrentUserDataLan = true;
            }

            return userDataLan;
        }

        /// <summary>
        /// 取得狀態名稱的欄位名
        /// </summary>
        /// <param name="sysLang">系統語言</param>
        /// <param name="userDataLanInfoDT">空、表示使用當前系統語言</param>
        /// <returns></returns>
        private string GetStateName_FieldName(string sysLang, DataTable userDataLanInfoDT)
        {
            // Defaults to sysLang plus StateName, for example ENStateName. With language handling
            // on and more than one language row, the LanCode of the row matching the user's data
            // language for the shared descInfo.ModuleCode is used instead; no match keeps the
            // default.
            string stateName = string.Format("{0}StateName", sysLang.Trim());

            if (Global.AllowDataLan && userDataLanInfoDT != null && userDataLanInfoDT.Rows.Count > 1)
            {
                string currentUserDataLan = string.Empty;

                string where = string.Format("{0} = '{1}'", "Lan", Global.GetUserDataLan(descInfo.ModuleCode));
                DataRow[] selectRows = userDataLanInfoDT.Select(where);
                if (selectRows != null && selectRows.Length > 0)
                {
                    currentUserDataLan = selectRows[0]["LanCode"].ToString().Trim();
                    stateName = string.Format("{0}StateName", currentUserDataLan);
                }
            }

            return stateName;
        }

        private bool HaveLanField(DescribeInfo _descInfo, string tableName, DataTable lanFieldDT, TableOperateMode tableOperateMode)
        {
            // For Add and Update, a table listed with TableMode v returns false, so views take no
            // language handling on writes; any other listing of the table returns true, and a null
            // or empty lanFieldDT returns false.
            bool haveColumn = false;

            if (lanFieldDT != null && lanFieldDT.Rows.Count > 0)
            {
                string lanWhere = string.Empty;

                DataRow[] selectRows = null;

                if (tableOperateMode == TableOperateMode.Add || tableOperateMode == TableOperateMode.Update)
                {
                    #region 僅對於新增和修改，如果是視圖表，則返回haveColumn = false

                    lanWhere = string.Format("{0} = '{1}' And IsNull({2}, '') = 'v'", "TableName", tableName, "TableMode");

                    selectRows = lanFieldDT.Select(lanWhere);

                    if (selectRows != null && selectRows.Length > 0)
                        return haveColumn;

                    #endregion
                }

                lanWhere = string.Format("{0} = '{1}'", "TableName", tableName);

                selectRows = lanFieldDT.Select(lanWhere);

                if (selectRows != null && selectRows.Length > 0)
                    haveColumn = true;
            }

            return haveColumn;
        }

        /// <summary>
        /// 檢查是否有LAN欄位需要處理
        /// </summary>
        /// <param name="_descInfo"></param>
        /// <param name="tableName"></param>
        /// <param name="row">針對Insert和Update有主Key的處理</param>
        /// <param name="lanFieldDT"></param>
        /// <param name="tableOperateMode"></param>
        /// <returns></returns>
        private bool HaveLanColumnForEdit(DescribeInfo _descInfo, string tableName, DataRow row, DataTable lanFieldDT, TableOperateMode tableOperateMode)
        {
            // Requires both a listing in lanFieldDT and a Lan column in the row's table; a null
            // row returns false.
            bool haveColumn = false;

            bool haveLan = HaveLanField(_descInfo, tableName, lanFieldDT, tableOperateMode);
            if (row != null && row.Table.Columns.IndexOf("Lan") > -1)
            {
                if (haveLan)
                    haveColumn = true;
            }

            return haveColumn;
        }

        #endregion
    }
}
