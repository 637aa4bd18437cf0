/*
 * Builds T-SQL text as strings for next-number lookups, existence checks, saving and clearing rows
 * of Sys_CustomSetGridField, and assembling WHERE clauses. The save path runs GetSaveFieldSql,
 * which calls GetUserID, then GetSaveSql and GetCustomSetFieldWhere, and wraps the results in one
 * IF EXISTS update-else-insert batch. GetSaveSql walks the two static field dictionaries that the
 * static constructor fills once. The WHERE helpers strip or add a leading Where or And keyword.
 * Through HaveLanField, they also put a language filter first when the language-field table lists
 * the target table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace SQLPUB
{
    /// <summary>
    /// Every member is static, and the only shared state is the MakeSql instance and the two field
    /// dictionaries.
    /// </summary>
    public class SQLGlobal
    {
        #region  Max number series
        /// <summary>
        /// Shared instance that GetSaveSql uses to turn one row column into SQL value text; it is
        /// created once, together with the class.
        /// </summary>
        private static MakeSql makeSql = new MakeSql();
        /// <summary>
        /// Returns a query for the next bill number, formed as prefix + datestr + userId + "-"
        /// followed by a three-digit sequence. For example, prefix "PO", datestr "D5" and userId
        /// "U1" give the stem "POD5U1-"; if the highest existing suffix is "007", the query returns
        /// "POD5U1-008". Only rows whose field starts with the stem are counted, and a blank prefix
        /// is simply left out of the stem.
        /// </summary>
        public static string GetMaxBillNo(string prefix, string datestr, string userId, string tablename, string fieldname)
        {
            string temp = "";
            if (prefix.Trim() != "")
                temp = prefix.Trim() + datestr.Trim() + userId.Trim() + "-";
            else
                temp = datestr.Trim() + userId.Trim() + "-";

            // The sequence comes from the last three characters of the trimmed field, and with
            // zero-padded suffixes the string MAX matches the numeric max. Adding 1001 and keeping
            // the right three digits restores the padding: 7 + 1001 = 1008 gives "008", and no
            // match gives 0 + 1001, which yields "001".
            return "Select '"
                + EscapeSqlValue(temp.Trim())
                + "'+right(cast(cast(isnull(max(right(rtrim("
                + fieldname
                + "),3)),0) as int)+1001 as varchar(4)),3) as "
                + fieldname
                + " From "
                + tablename
                + " Where "
                + fieldname
                + " Like '"
                + EscapeSqlValue(temp)
                + "%'";
        }

        /// <summary>
        /// Uses the same number scheme as GetMaxBillNo, but the MAX only looks at rows of the given
        /// CompanyID, so each company keeps its own sequence for the same stem.
        /// </summary>
        public static string GetMaxBillNoWithCompany(string companyID, string prefix, string datestr, string userId, string tablename, string fieldname)
        {
            string temp = "";
            if (prefix.Trim() != "")
                temp = prefix.Trim() + datestr.Trim() + userId.Trim() + "-";
            else
                temp = datestr.Trim() + userId.Trim() + "-";

            return "Select '"
                + EscapeSqlValue(temp.Trim())
                + "'+right(cast(cast(isnull(max(right(rtrim("
                + fieldname
                + "),3)),0) as int)+1001 as varchar(4)),3) as "
                + fieldname
                + " From "
                + tablename
                + " Where CompanyID ='" + EscapeSqlValue(companyID) + "' And "
                + fieldname
                + " Like '"
                + EscapeSqlValue(temp)
                + "%'";
        }

        /// <summary>
        /// Returns a query for the next numeric code in KeyFieldName, zero-padded to Digits
        /// characters, or unpadded when Digits is 0. Every key value must be castable to int by SQL
        /// Server.
        /// </summary>
        public static string GetMaxCode(string TableName, string KeyFieldName, int Digits)
        {
            // m becomes 10^Digits + 1 and d is the text width of that number; for example, Digits
            // 4 gives m = 10001 and d = 5.
            long m = 1;
            int d = Digits + 1;
            for (int i = 0; i < Digits; i++)
                m = m * 10;

            m++;

            // Adding m to the max and then dropping the leading "1" pads the result. A max of 37
            // gives 10038, and taking the substring from position 2 with length 4 gives "0038"; an
            // empty table gives "0001".
            if (Digits != 0)
                return "Select SubString(Cast("
                    + m.ToString()
                    + "+IsNull(Max(Cast("
                    + KeyFieldName
                    + " as int)),0) as varchar("
                    + d.ToString()
                    + ")),2,"
                    + Digits.ToString()
                    + ") as  "
                    + KeyFieldName
                    + " From "
                    + TableName;
            else
                return "Select Cast(IsNull(Max(Cast("
                    + KeyFieldName
                    + " as int)),0) + 1 as varchar(50)) as  "
                    + KeyFieldName
                    + " From "
                    + TableName;
        }

        /// <summary>
        /// Works like the three-argument overload, except that whereList is appended after "Where
        /// 1=1 ". It must therefore be empty or begin with a connector, such as " And Type = 'A'".
        /// </summary>
        public static string GetMaxCode(string TableName, string KeyFieldName, int Digits, string whereList)
        {
            long m = 1;
            int d = Digits + 1;
            for (int i = 0; i < Digits; i++)
                m = m * 10;

            m++;

            if (Digits != 0)
                return "Select SubString(Cast("
                    + m.ToString()
                    + "+IsNull(Max(Cast("
                    + KeyFieldName
                    + " as int)),0) as varchar("
                    + d.ToString()
                    + ")),2,"
                    + Digits.ToString()
                    + ") as  "
                    + KeyFieldName
                    + " From "
                    + TableName + " Where 1=1 " + whereList;
            else
                return "Select Cast(IsNull(Max(Cast("
                    + KeyFieldName
                    + " as int)),0) + 1 as varchar(50)) as  "
                    + KeyFieldName
                    + " From "
                    + TableName + " Where 1=1 " + whereList;
        }


        /// <summary>
        /// 按照當前公司獲取公司的編號
        /// </summary>
        /// <param name="companyID">公司編號</param>
        /// <param name="TableName">表名稱</param>
        /// <param name="KeyFieldName">欄位名稱</param>
        /// <param name="Digits">需要拼接的字元數</param>
        public static string GetMaxCodeByCompany(string companyID, string TableName, string KeyFieldName, int Digits)
        {
            // Uses the same padding numbers as GetMaxCode: m = 10^Digits + 1, and d is its width.
            long m = 1;
            int d = Digits + 1;
            for (int i = 0; i < Digits; i++)
                m = m * 10;

            m++;

            // Codes are stored as companyID followed by the number, so @StartPosition skips the
            // company prefix before the int cast, and the result is prefixed again. For example,
            // company "C01", Digits 4 and highest code "C010042" give start 4, then "0042", then
            // 42 + 10001 = 10043, then "0043", and finally "C010043".
            if (Digits != 0)
                return "Declare @StartPosition Int = Len('" + EscapeSqlValue(companyID.Trim()) + "') + 1 Select '" + EscapeSqlValue(companyID.Trim()) + "' + "
                    + "SubString(Cast("
                    + m.ToString()
                    + "+IsNull(Max(Cast(Substring(rtrim("
                    + KeyFieldName
                    + "), @StartPosition, 50) as int)),0) as varchar("
                    + d.ToString()
                    + ")),2,"
                    + Digits.ToString()
                    + ") as  "
                    + KeyFieldName
                    + " From "
                    + TableName + " Where CompanyID = '" + EscapeSqlValue(companyID.Trim()) + "'";
            else
                return "Declare @StartPosition Int = Len('" + EscapeSqlValue(companyID.Trim()) + "') + 1 Select '" + EscapeSqlValue(companyID.Trim()) + "' + "
                    + "Cast(IsNull(Max(Cast(Substring(rtrim("
                    + KeyFieldName
                    + "),@StartPosition, 50) as int)),0) + 1 as varchar(50)) as  "
                    + KeyFieldName
                    + " From "
                    + TableName + " Where CompanyID = '" + EscapeSqlValue(companyID.Trim()) + "'";
        }
        #endregion
        #region  获取传入的表是否存在符合条件的数据
        /// <summary>
        /// Returns a query that yields a single row holding 1 when any row of tablename satisfies
        /// logicCondition, and no rows otherwise. The condition is inserted as given, so it must be
        /// complete SQL by itself.
        /// </summary>
        public static string LogicCalculate(string tablename, string logicCondition)
        {
            return  (" Select top 1 1 From " + tablename + " Where " + logicCondition);
        }
        #endregion

        #region 新增通用自定義欄位SQL

        #region 字段

        /// 保存SQL

        #region private

        private static void GetSaveSql(
            IDictionary<string, string> insertFieldDic,
            IDictionary<string, string> updateFieldDic,
            string moduleCode,
            string companyID,
            string userID,
            string operatorID,
            DataRow row,
            out string insertSql,
            out string updateSql)
        {
            // Walks insertFieldDic once and builds the column list, value list and SET list in the
            // same pass, so insert columns and values stay aligned whatever order the dictionary
            // yields.
            string strKeyName = string.Empty;
            string strfieldValue = string.Empty;
            string strfieldValueEx = string.Empty;

            insertSql = string.Empty;
            updateSql = string.Empty;

            StringBuilder sbInsertFieldSql = new StringBuilder(10);
            StringBuilder sbInsertValueSql = new StringBuilder(10);
            StringBuilder sbUpdateFieldSql = new StringBuilder(10);

            bool isCommonValue = false;
            string upperKey = string.Empty;

            foreach (KeyValuePair<string, string> kvp in insertFieldDic)
            {
                strKeyName = kvp.Key;

                // A field that the row lacks and that is also updatable is left out of both
                // statements. On insert, that column takes its default or NULL; on update, the
                // stored value is kept.
                if (row.Table.Columns.IndexOf(strKeyName) < 0
                    && updateFieldDic.ContainsKey(strKeyName))
                {
                    continue;
                }

                // Reset for each key. strfieldValueEx still holds the previous key's text, so
                // every path below must set it before it is appended.
                isCommonValue = false;

                //先处理不需要参数控制的值

                //1.通用的固定值 
                if (row.Table.Columns.IndexOf(kvp.Key) < 0)
                {
                    // Keys absent from the row are upper-cased and matched against the constants,
                    // so "companyId" also hits the CompanyID case. When the row does have such a
                    // column, its own value goes through GetFieldValue instead.
                    upperKey = kvp.Key.ToUpper();
                    switch (upperKey)
                    {
                        case CompanyID_Upper_Const:
                            strfieldValueEx = string.Format("'{0}'", EscapeSqlValue(companyID));
                            isCommonValue = true;
                            break;
                        case UserID_Upper_Const:
                            strfieldValueEx = string.Format("'{0}'", EscapeSqlValue(userID));
                            isCommonValue = true;
                            break;
                        case OperatorID_Upper_Const:
                            strfieldValueEx = string.Format("'{0}'", EscapeSqlValue(operatorID));
                            isCommonValue = true;
                            break;
                        case ModifyDTM_Upper_Const:
                            // ModifyDTM is stamped with the server clock when the batch runs, not
                            // with a client-side value.
                            strfieldValueEx = string.Format("GetDate()");
                            isCommonValue = true;
                            break;
                    }
                }

                //2.根据参数控制的固定值.根据表的不同有相应的取值方式
                if (string.Compare(kvp.Key, "ModuleCode",
                    StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // ModuleCode and FieldName are checked whether or not the row has them.
                    // ModuleCode always comes from the parameter, overriding any row value, and
                    // FieldName is read from the row's FieldName column, which must exist or the
                    // indexer throws.
                    strfieldValueEx = string.Format("'{0}'", EscapeSqlValue(moduleCode));
                    isCommonValue = true;
                }
                else if (string.Compare(kvp.Key, "FieldName",
                    StringComparison.OrdinalIgnoreCase) == 0)
                {
                    strfieldValueEx = string.Format("'{0}'", EscapeSqlValue(row["FieldName"].ToString().Trim()));
                    isCommonValue = true;
                }

                //非固定Key值
                if (!isCommonValue)
                {
                    // All other keys get their SQL value text from GetFieldValue, given the column
                    // name, the SQL type name stored in insertFieldDic, and the row.
                    makeSql.GetFieldValue(out strfieldValue, out strfieldValueEx, strKeyName,
                        insertFieldDic[kvp.Key], row);
                }

                GetInsertSql(sbInsertFieldSql, sbInsertValueSql, kvp.Key, strfieldValueEx);

                // Only keys in updateFieldDic reach the SET list, so company, user, module, field
                // name, OperatorID and ModifyDTM are written on insert only.
                if (updateFieldDic.ContainsKey(kvp.Key))
                {
                    GetUpdateSql(sbUpdateFieldSql, kvp.Key, strfieldValueEx);
                }
            }
            // Each append leaves a trailing ", ", which is removed by trimming whitespace and then
            // commas: "A, B, " becomes "A, B". The insert text is "(cols) VALUES(vals)", ready to
            // follow INSERT INTO and a table name.
            string sqlFormat = "({0}) \r\n VALUES({1}) ";
            insertSql = string.Format(sqlFormat, sbInsertFieldSql.ToString().Trim().TrimEnd(','), sbInsertValueSql.ToString().TrimEnd().Trim(','));
            updateSql = sbUpdateFieldSql.ToString().Trim().TrimEnd(',');
        }

        /// <summary>
        /// Appends one column and its value text, each followed by ", ", to the two insert lists;
        /// GetSaveSql strips the last separator.
        /// </summary>
        private static void GetInsertSql(StringBuilder sbInsertFieldSql, StringBuilder sbInsertValueSql,
                                         string fieldName, string fieldValue)
        {            
            sbInsertFieldSql.AppendFormat("{0}, ", fieldName);
            sbInsertValueSql.AppendFormat("{0}, ", fieldValue);
        }

        /// <summary>
        /// Appends one "field = value, " pair to the SET list.
        /// </summary>
        private static void GetUpdateSql(StringBuilder sbUpdateSql, string fieldName, string fieldValue)
        {
            sbUpdateSql.AppendFormat("{0} = {1}, ", fieldName, fieldValue);
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside a '...' literal, for example "a'b"
        /// becomes "a''b". A null value is returned unchanged.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            if (value == null)
                return value;

            return value.Replace("'", "''");
        }

        #endregion

        #endregion

        #region 自定义字段字典

        /// <summary>
        /// Insert and update field maps built once by the static constructor. Keys are column
        /// names, compared case-insensitively, and values are SQL type names from StringHelper that
        /// are passed on to GetFieldValue.
        /// </summary>
        private static IDictionary<string, string> insertFieldDic;
        private static IDictionary<string, string> updateFieldDic;

        /// <summary>
        /// Upper-case key names for the switch in GetSaveSql, which upper-cases each key before
        /// matching.
        /// </summary>
        private const string CompanyID_Upper_Const = "COMPANYID";
        private const string UserID_Upper_Const = "USERID";
        private const string OperatorID_Upper_Const = "OPERATORID";
        private const string ModifyDTM_Upper_Const = "MODIFYDTM";

        /// <summary>
        /// Runs once before the class is first used, so both dictionaries exist before any public
        /// method builds save SQL.
        /// </summary>
        static SQLGlobal()
        {
            InitCustomSetFieldDic();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private static void InitCustomSetFieldDic()
        {
            InitCustomSetFieldInsertDic();

            InitCustomSetFieldUpdateDic();
        }

        /// <summary>
        /// 初始化自定义插入字段
        /// </summary>
        private static void InitCustomSetFieldInsertDic()
        {
            // Add throws on a duplicate key, and with this comparer case variants count as
            // duplicates, so each name may appear only once.
            insertFieldDic = new Dictionary<string, string>(20, StringComparer.OrdinalIgnoreCase);

            insertFieldDic.Add("ModuleCode", StringHelper.varchar_Const);
            insertFieldDic.Add("CompanyID", StringHelper.varchar_Const);
            insertFieldDic.Add("UserID", StringHelper.varchar_Const);
            insertFieldDic.Add("FieldName", StringHelper.varchar_Const);
            insertFieldDic.Add("CNFieldTitle", StringHelper.nvarchar_Const);
            insertFieldDic.Add("TWFieldTitle", StringHelper.nvarchar_Const);
            insertFieldDic.Add("ENFieldTitle", StringHelper.nvarchar_Const);
            insertFieldDic.Add("KRFieldTitle", StringHelper.nvarchar_Const);
            insertFieldDic.Add("JPFieldTitle", StringHelper.nvarchar_Const);
            insertFieldDic.Add("ShowFlag", StringHelper.char_Const);
            insertFieldDic.Add("ShowSequence", StringHelper.int_Const);
            insertFieldDic.Add("PrintFlag", StringHelper.char_Const);
            insertFieldDic.Add("ExcelFlag", StringHelper.char_Const);
            insertFieldDic.Add("SelectShow", StringHelper.char_Const);
            insertFieldDic.Add("SelectSequence", StringHelper.int_Const);
            insertFieldDic.Add("SelectWidth", StringHelper.int_Const);
            insertFieldDic.Add("ControlWidth", StringHelper.int_Const);
            insertFieldDic.Add("DisplayFormat", StringHelper.nvarchar_Const);
            insertFieldDic.Add("FooterType", StringHelper.varchar_Const);
            insertFieldDic.Add("OperatorID", StringHelper.varchar_Const);
            insertFieldDic.Add("ModifyDTM", StringHelper.datetime_Const);
        }

        /// <summary>
        /// 初始化自定义更新字段，除去不需要更新的字段(如:公司，用户，操作人里的字段)
        /// </summary>
        private static void InitCustomSetFieldUpdateDic()
        {
            // Leaves out ModuleCode, CompanyID, UserID and FieldName, which make up the WHERE key,
            // as well as the OperatorID and ModifyDTM stamps.
            updateFieldDic = new Dictionary<string, string>(20, StringComparer.OrdinalIgnoreCase);

            updateFieldDic.Add("CNFieldTitle", StringHelper.nvarchar_Const);
            updateFieldDic.Add("TWFieldTitle", StringHelper.nvarchar_Const);
            updateFieldDic.Add("ENFieldTitle", StringHelper.nvarchar_Const);
            updateFieldDic.Add("KRFieldTitle", StringHelper.nvarchar_Const);
            updateFieldDic.Add("JPFieldTitle", StringHelper.nvarchar_Const);
            updateFieldDic.Add("ShowFlag", StringHelper.char_Const);
            updateFieldDic.Add("ShowSequence", StringHelper.int_Const);
            updateFieldDic.Add("PrintFlag", StringHelper.char_Const);
            updateFieldDic.Add("ExcelFlag", StringHelper.char_Const);
            updateFieldDic.Add("SelectShow", StringHelper.char_Const);
            updateFieldDic.Add("SelectSequence", StringHelper.int_Const);
            updateFieldDic.Add("SelectWidth", StringHelper.int_Const);
            updateFieldDic.Add("ControlWidth", StringHelper.int_Const);
            updateFieldDic.Add("FooterType", StringHelper.varchar_Const);
            updateFieldDic.Add("DisplayFormat", StringHelper.nvarchar_Const);
        }

        /// <summary>
        /// 自定义Sys_CustomSetGridField设置的WHERE条件
        /// </summary>
        private static string GetCustomSetFieldWhere(string companyID, string moduleCode, string userID, string fieldName)
        {
            // Builds the four-column key that identifies one saved setting; GetSaveFieldSql uses
            // the same text for the IF EXISTS probe and for the UPDATE.
            StringBuilder sbWhere = new StringBuilder(2);
            sbWhere.AppendFormat("{0} = '{1}' AND {2} = '{3}'",
                "CompanyID", EscapeSqlValue(companyID),
                "UserID", EscapeSqlValue(userID));
            sbWhere.AppendFormat("AND {0} = '{1}' AND {2} = '{3}' ",
                "ModuleCode", EscapeSqlValue(moduleCode),
                "FieldName", EscapeSqlValue(fieldName));

            return sbWhere.ToString();
        }

        /// <summary>
        /// Default settings are stored under the shared At_Defualt_Const value as UserID, so all
        /// users see them. Otherwise the operator's id becomes the owner.
        /// </summary>
        private static string GetUserID(bool isDefaultSet, string operatorID)
        {
            string userID = string.Empty;

            if (isDefaultSet)
            {
                userID = StringHelper.At_Defualt_Const;
            }
            else
            {
                userID = operatorID;
            }

            return userID;
        }

        #endregion

        #region 公共部分

        /// <summary>
        /// 获取模块代码
        /// </summary>
        public static string GetModuleCode(DataRow row)
        {
            // Joins the module levels with "@" according to which columns the table has.
            // ModuleCode "M1", ModuleDetail "D2" and ModuleGrandson "G3" give "M1@D2@G3"; without
            // ModuleGrandson the result is "M1@D2", and without ModuleDetail it is just "M1", even
            // when ModuleGrandson exists.
            string moduleCode = string.Empty;

            if (row.Table.Columns.IndexOf("ModuleDetail") > -1)
            {
                if (row.Table.Columns.IndexOf("ModuleGrandson") > -1)
                {
                    moduleCode = string.Format("{0}@{1}@{2}",
                            row["ModuleCode"].ToString().Trim(),
                            row["ModuleDetail"].ToString().Trim(),
                            row["ModuleGrandson"].ToString().Trim()).Trim();
                }
                else
                {
                    moduleCode = string.Format("{0}@{1}",
                             row["ModuleCode"].ToString().Trim(),
                             row["ModuleDetail"].ToString().Trim()).Trim(); ;
                }
            }
            else
            {
                moduleCode = row["ModuleCode"].ToString().Trim();
            }

            return moduleCode;
        }

        public static string GetSaveFieldSql(
            string moduleCode,
            string companyID, bool isDefaultSet, string operatorID,
            DataRow row)
        {
            // The owner id chosen here goes into the WHERE key. It also goes into the inserted
            // UserID when the row has no UserID column.
            string userID = GetUserID(isDefaultSet, operatorID);
            // The row must have a FieldName column, since its value completes the WHERE key.
            string fieldName = row["FieldName"].ToString().Trim();

            StringBuilder sbSql = new StringBuilder();
            string insertSql = string.Empty;
            string updateSql = string.Empty;
            string strSql = string.Empty;

            GetSaveSql(insertFieldDic, updateFieldDic, moduleCode, companyID, userID, operatorID, row, out insertSql, out updateSql);

            insertSql = insertSql.ToString();
            updateSql = updateSql.ToString();

            string whereSql = string.Format("WHERE {0}", GetCustomSetFieldWhere(companyID, moduleCode, userID, fieldName));

            // Emits one batch that updates the matching rows if any exist and otherwise inserts a
            // new row. The result is trimmed, so it ends with "END".
            sbSql.AppendFormat("IF EXISTS(SELECT TOP 1 1 FROM Sys_CustomSetGridField {0}) \r\n", whereSql);
            sbSql.Append("BEGIN \r\n");
            sbSql.Append("UPDATE Sys_CustomSetGridField SET \r\n");
            sbSql.AppendFormat("{0} \r\n", updateSql);
            sbSql.AppendFormat("{0} \r\n", whereSql);
            sbSql.Append("END \r\n");
            sbSql.Append("ELSE \r\n");
            sbSql.Append("BEGIN \r\n");
            sbSql.Append("INSERT INTO Sys_CustomSetGridField \r\n");
            sbSql.AppendFormat("{0} \r\n", insertSql);
            sbSql.Append("END \r\n");
            strSql = sbSql.ToString().Trim();

            return strSql;

        }
        /// <summary>
        /// 清空自定义字段
        /// </summary>
        /// <param name="moduleCode"></param>
        /// <param name="companyID"></param>
        /// <param name="isDefaultSet"></param>
        /// <param name="operatorID"></param>
        /// <param name="row"></param>
        public static string ClearCustomSetField(
            string moduleCode,
            string companyID, bool isDefaultSet, string operatorID,
            DataRow row)
        {
            // Deletes every setting of this module for the company and owner in one statement,
            // unlike GetSaveFieldSql, which targets a single FieldName.
            string userID = GetUserID(isDefaultSet, operatorID);

            StringBuilder sbSql = new StringBuilder();

            sbSql.Append("DELETE FROM Sys_CustomSetGridField ");
            sbSql.AppendFormat("WHERE {0} = '{1}' AND {2} = '{3}' AND {4} = '{5}' ",
                "ModuleCode", EscapeSqlValue(moduleCode),
                "CompanyID", EscapeSqlValue(companyID),
                "UserID", EscapeSqlValue(userID));

            return sbSql.ToString();
        }

        #endregion

        #endregion

        #region  Row

        /// <summary>
        /// Returns DBNull for a null row so that callers test a single sentinel. A column name that
        /// the table lacks still makes the DataRow indexer throw.
        /// </summary>
        public static object GetRowValue(DataRow row, string fieldName)
        {
            object fieldValue = DBNull.Value;

            if (row == null)
            {
                return fieldValue;
            }

            fieldValue = row[fieldName];

            return fieldValue;
        }

        /// <summary>
        /// Returns "" for a null row and for null, DBNull or whitespace-only values, and otherwise
        /// the trimmed text, for example " A1 " becomes "A1".
        /// </summary>
        public static string GetRowValueToString(DataRow row, string fieldName)
        {
            string fieldValue = string.Empty;
            object objValue = GetRowValue(row, fieldName);
            if (objValue != null && objValue != DBNull.Value
                && objValue.ToString().Trim().Length > 0)
                fieldValue = objValue.ToString().Trim();

            return fieldValue;
        }

        #endregion

        #region  解析表名

        /// <summary>
        /// 拼接表名，返回格式为 'xxx','ddd','aaa'
        /// </summary>
        /// <param name="tableNameLists">表名</param>
        public static string GetTableNames(IList<string> tableNameLists)
        {
            // Removes blank names from the caller's own list, walking backward so that removals do
            // not shift entries still to be visited.
            for (int i = tableNameLists.Count - 1; i >= 0; i--)
            {
                if (string.IsNullOrWhiteSpace(tableNameLists[i]))
                    tableNameLists.Remove(tableNameLists[i]);
            }

            // Quotes and comma-joins the names for an IN list: ["A", " ", "B"] gives "'A','B'",
            // and an empty list gives "''".
            string tableNames = string.Join("','", tableNameLists);
            tableNames = string.Format("'{0}'", tableNames);
            return tableNames;
        }
        #endregion

        #region  解析栏位

        /// <summary>
        /// Reports whether dtLanField has a row whose TableName equals tableName. In Add or Update
        /// mode, a row for the table with TableMode 'v' makes it return false at once. A null or
        /// empty table also gives false.
        /// </summary>
        public static bool HaveLanField(DataTable dtLanField, string tableName, TableOperateMode tableOperateMode)
        {
            bool haveLanField = false;

            if (dtLanField != null && dtLanField.Rows.Count > 0)
            {
                string strFilter = string.Empty;
                DataRow[] rows = null;

                if (tableOperateMode == TableOperateMode.Add || tableOperateMode == TableOperateMode.Update)
                {
                    strFilter = string.Format("{0} = '{1}' And IsNull({2}, '') = 'v'", StringHelper.TableName_FieldName_Const,
                        EscapeSqlValue(tableName), StringHelper.TableMode_FieldName_Const);

                    // DataTable.Select has its own expression syntax, in which quotes are also
                    // doubled, so escaping keeps a quote in tableName from breaking the filter.
                    rows = dtLanField.Select(strFilter);

                    if (rows != null && rows.Length > 0)
                        return haveLanField;
                }

                strFilter = string.Format("{0} = '{1}'", StringHelper.TableName_FieldName_Const,
                    EscapeSqlValue(tableName));

                rows = dtLanField.Select(strFilter);

                if (rows != null && rows.Length > 0)
                    haveLanField = true;
            }


            return haveLanField;
        }

        /// <summary>
        /// Turns a condition fragment into a clause that starts with Where, for example "And a=1"
        /// becomes "Where a=1". Blank text, text already starting with Where, and text starting
        /// with Order once a leading And is dropped are returned without a Where being added.
        /// </summary>
        public static string BecomeWhereStrInBeginWhere(string strWhere)
        {
            if (!string.IsNullOrWhiteSpace(strWhere) && !strWhere.TrimStart().StartsWith(StringHelper.Where_Const,
                                                                                         StringComparison.
                                                                                             OrdinalIgnoreCase))
            {
                strWhere = RemoveAndStrInBeginWhere(strWhere);

                if (strWhere.Trim().Length > 0 && !strWhere.TrimStart().StartsWith(StringHelper.Order_Const,
                                                                          StringComparison.OrdinalIgnoreCase))
                    strWhere = string.Format("{0} {1}", StringHelper.Where_Const, strWhere);
            }
            return strWhere;
        }

        /// <summary>
        /// Strips a leading Where and then a leading And, so "Where And a=1" becomes "a=1".
        /// </summary>
        public static string RemoveWhereAndStrInBeginWhere(string strWhere)
        {
            strWhere = RemoveWhereStrInBeginWhere(strWhere);
            strWhere = RemoveAndStrInBeginWhere(strWhere);

            return strWhere;
        }

        /// <summary>
        /// Drops And only as a whole word: "And a=1" becomes "a=1", but "Android = 1" is kept
        /// because a letter follows. When nothing is removed, the original string is returned with
        /// its leading spaces intact.
        /// </summary>
        public static string RemoveAndStrInBeginWhere(string strWhere)
        {
            string trimmedWhere = strWhere.TrimStart();
            if (trimmedWhere.StartsWith(StringHelper.And_Const,
                                                                    StringComparison.OrdinalIgnoreCase)
                && (trimmedWhere.Length == StringHelper.And_Const.Length || (!char.IsLetterOrDigit(trimmedWhere[StringHelper.And_Const.Length]) && trimmedWhere[StringHelper.And_Const.Length] != '_')))
            {
                strWhere = trimmedWhere.Substring(StringHelper.And_Const.Length).TrimStart();
            }

            return strWhere;
        }

        /// <summary>
        /// Cuts at the first Where and skips one more character, the separator after it. For "
        /// Where a=1", the location is 2, the cut starts at 8, and the result is "a=1".
        /// </summary>
        public static string RemoveWhereStrInBeginWhere(string strWhere)
        {
            if (strWhere.TrimStart().StartsWith(StringHelper.Where_Const, StringComparison.OrdinalIgnoreCase))
            {
                int location = strWhere.IndexOf(StringHelper.Where_Const, StringComparison.OrdinalIgnoreCase);
                strWhere = strWhere.Substring(location + StringHelper.Where_Const.Length + 1,
                                              strWhere.Length - location - StringHelper.Where_Const.Length - 1);
            }

            return strWhere;
        }


        /// <summary>
        /// Normalizes strCondition and, when HaveLanField finds tableName, adds a Lan filter for
        /// the module's data language, qualified by otherTableAlias if one is given. For example,
        /// "And a=1" with language "en" and alias "t" gives "Where t.Lan = 'en' And a=1".
        /// </summary>
        public static string GetWhereStr(DataTable dtLanField, string strCondition, string moduleCode, string tableName, string otherTableAlias)
        {
            string lanCode = LanguageResource.Common.Global.GetUserDataLan(moduleCode).ToString().Trim();

            strCondition = RemoveWhereAndStrInBeginWhere(strCondition);

            bool haveLanField = HaveLanField(dtLanField, tableName, TableOperateMode.Select);

            if (!string.IsNullOrWhiteSpace(strCondition))
            {
                if (haveLanField)
                {
                    if (string.IsNullOrWhiteSpace(otherTableAlias))
                        strCondition = string.Format("{0} Lan = '{1}' And {2}",
                                                     StringHelper.Where_Const, lanCode,
                                                     strCondition);
                    else
                        strCondition = string.Format("{0} {1}.Lan = '{2}' And {3}",
                                                     StringHelper.Where_Const,
                                                     otherTableAlias, lanCode,
                                                     strCondition);
                }
                else
                    strCondition = string.Format("{0} {1} ", StringHelper.Where_Const, strCondition);
            }
            else
            {
                // With no condition and no language field, the stripped blank condition is
                // returned, so no WHERE is produced.
                if (haveLanField)
                {
                    if (string.IsNullOrWhiteSpace(otherTableAlias))
                        strCondition = string.Format("{0} Lan = '{1}' ", StringHelper.Where_Const, lanCode);
                    else
                        strCondition = string.Format("{0} {1}.Lan = '{2}' ", StringHelper.Where_Const, otherTableAlias, lanCode);
                }
            }

            return strCondition;
        }

        #endregion

    }
}
