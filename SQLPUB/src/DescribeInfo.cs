/*
 * Loads table-level metadata from the first row of one DataTable and per-field metadata from every
 * row of a second DataTable, then exposes both through properties and an indexer. InitDescribeInfo
 * resets the table-level strings and clears the field list before reading, so a second call
 * replaces the earlier contents instead of merging with them. Each field row becomes a DataItem,
 * which works out its own group-key flag from its OtherKeyField value. GetFieldType then looks up
 * those items by name to return a field's type.
 */
using System;

using System.Collections.Generic;


using System.Data;



namespace SQLPUB
{
    /// <summary>
    /// 元数据信息
    /// </summary>
    public class DescribeInfo
    {
        /// <summary>
        /// Holds one DataItem per fieldTable row, in row order; the same list instance is cleared
        /// and refilled on each InitDescribeInfo call.
        /// </summary>
        private IList<DataItem> fieldItem= new List<DataItem>();
        private string tableName;//主数据表名
        private string deletetableName;//删除表名
        private string moduleCode;
        private string className;//物理文件名
        private string fixWhere;//固定条件
        private string tableAlias;//表别名
        private string selectTableName;//选择时调用的元数据表名
        private string selectReturnField;//返回字段名
        private string postMode;//保存方式 如果是作为保存选择元数据发布表时，此字段是必须的。
        /// <summary>
        /// Not reset or loaded by InitDescribeInfo; it only changes through the KeyFieldName
        /// setter.
        /// </summary>
        private string keyFieldName;

        /// <summary>
        /// Only row 0 of infoTable is read. If infoTable has no rows, every table-level string
        /// stays empty, but the field rows are still loaded. The TableName, DeleteTableName,
        /// ModuleCode and PostMode columns are indexed directly, so a missing column throws;
        /// ClassName, FixWhere, SelectTableName, SelectReturnField and Sort are read only when
        /// their column exists.
        /// </summary>
        public void InitDescribeInfo(DataTable infoTable, DataTable fieldTable)
        {

            tableName = "";
            deletetableName = "";
            moduleCode = "";
            className = "";
            fixWhere = "";
            tableAlias = "";
            selectTableName = "";
            selectReturnField = "";
            postMode = "";
            // sort is declared further down the class but is reset here along with the other
            // table-level values.
            sort = string.Empty;

            fieldItem.Clear();

            if (infoTable.Rows.Count > 0)
            {
                DataRow _drInfo = infoTable.Rows[0];
                tableName = _drInfo["TableName"].ToString().Trim();
                deletetableName = _drInfo["DeleteTableName"].ToString().Trim();
                moduleCode = _drInfo["ModuleCode"].ToString().Trim();
                postMode = _drInfo["PostMode"].ToString().Trim();

                if (FieldIsExist(infoTable, "ClassName"))
                {
                    className = SQLGlobal.GetRowValueToString(_drInfo, "ClassName");
                }
                if (FieldIsExist(infoTable, "FixWhere"))
                {
                    fixWhere = SQLGlobal.GetRowValueToString(_drInfo, "FixWhere");
                }
                // Unlike the neighbouring optional columns, TableAlias is read without first
                // checking that the column exists.
                tableAlias = SQLGlobal.GetRowValueToString(_drInfo, "TableAlias");
                if (FieldIsExist(infoTable, "SelectTableName"))
                {
                    selectTableName = SQLGlobal.GetRowValueToString(_drInfo, "SelectTableName");
                }
                if (FieldIsExist(infoTable, "SelectReturnField"))
                {
                    selectReturnField = SQLGlobal.GetRowValueToString(_drInfo, "SelectReturnField");
                }
                if (FieldIsExist(infoTable, "Sort"))
                {
                    string _sort = SQLGlobal.GetRowValueToString(_drInfo, "Sort");

                    // The prefix test ignores case, and the Substring call also drops the one
                    // character after the prefix. For example, "order by ID desc" (16 chars) gives
                    // Substring(9, 7), which is "ID desc".
                    if (_sort.StartsWith("Order By", StringComparison.OrdinalIgnoreCase))
                    {
                        _sort = _sort.Substring("Order By".Length + 1, _sort.Length - "Order By".Length - 1);
                    }
                    sort = _sort;
                }
            }

            string otherFixedWhere = string.Empty;

            // The column check runs once, outside the loop; when the column is absent, every item
            // gets an empty OtherFixedWhere.
            bool existOtherFixedWhere = fieldTable.Columns.Contains("OtherFixedWhere");

            foreach (DataRow rs in fieldTable.Rows)
            {
                if (existOtherFixedWhere)
                {

                    otherFixedWhere = SQLGlobal.GetRowValueToString(rs, "OtherFixedWhere");

                }
                else
                {
                    otherFixedWhere = string.Empty;



                }
                // Seven columns are indexed directly and must exist: FieldName, FieldType,
                // defaultValue, OtherKeyFlag, OtherKeyField, OtherTableName and OtherTableAlias.
                // Their values are trimmed, while otherFixedWhere comes from the SQLGlobal helper
                // instead.
                fieldItem.Add(
new DataItem(rs[("FieldName")].ToString().Trim(),
                 rs[("FieldType")].ToString().Trim(),
                 rs[("defaultValue")].ToString().Trim(),
                 rs["OtherKeyFlag"].ToString().Trim(),
                 rs["OtherKeyField"].ToString().Trim(),
                 otherFixedWhere,
                 rs["OtherTableName"].ToString().Trim(),
                 rs["OtherTableAlias"].ToString().Trim())
                 );
            }
        }


        #region dataDescribe属性
        /// <summary>
        /// The getter checks bounds itself and throws ArgumentOutOfRangeException; the setter
        /// relies on List&lt;T&gt;'s own index check.
        /// </summary>
        public DataItem this[int index]
        {
            get
            {
                if ((index < 0) || (index >= fieldItem.Count)) throw (new ArgumentOutOfRangeException("索引值溢出."));
                return fieldItem[index];
            }
            set { fieldItem[index] = value; }
        }
        public int Count
        {
            get { return fieldItem.Count; }

        }
        public string DeleteTableName
        {
            get { return deletetableName; }
            set { deletetableName = value; }
        }
        public string FixWhere
        {
            get { return fixWhere; }
            set { fixWhere = value; }
        }
        public string KeyFieldName
        {
            get { return keyFieldName; }
            set { keyFieldName = value; }
        }
        public string ModuleCode
        {
            get { return moduleCode; }
            set { moduleCode = value; }
        }
        public string PostMode
        {
            get { return postMode; }
            set { postMode = value; }
        }
        public string SelectReturnField
        {
            get { return selectReturnField; }
            set { selectReturnField = value; }
        }

        public string SelectTableName
        {
            get { return selectTableName; }
            set { selectTableName = value; }
        }
        public string TableAlias
        {
            get { return tableAlias; }
            set { tableAlias = value; }
        }
        public string TableName
        {
            get { return tableName; }
            set { tableName = value; }
        }


        private string sort;

        /// <summary>
        /// Holds the ordering text with any leading "Order By" prefix already removed by
        /// InitDescribeInfo.
        /// </summary>
        public string Sort
        {
            get { return sort; }
            set { sort = value; }
        }

        #endregion
        /// <summary>
        /// DataColumnCollection.IndexOf returns -1 when the column is absent.
        /// </summary>
        private bool FieldIsExist(DataTable sourceTable, string fieldname)
        {
            if (sourceTable.Columns.IndexOf(fieldname) > -1) return true;
            return false;
        }
        /// <summary>
        /// Scans the items in order and compares names after trimming and lowercasing both sides,
        /// so " ID " matches "id". With duplicate names, the first match wins. It returns an empty
        /// string when no item matches.
        /// </summary>
        public string GetFieldType(string fieldname)
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].FieldName.Trim().ToLower() == fieldname.Trim().ToLower()) return this[i].FieldType;
            }
            return "";
        }
    }
    /// <summary>
    /// 元数据对象
    /// </summary>
    public class DataItem
    {
        private string fieldName;
        private string defaultValue;
        private string otherKeyFlag;
        private string otherKeyField;
        private string otherFixedWhere;
        private string otherTableName;
        private string otherTableAlias;
        private bool isGroupKey;
        private string fieldType;
        private string sort;
        /// <summary>
        /// isGroupKey is computed once, here, from otherkeyfield: it is true when the trimmed,
        /// lowercased value is "g" or "k", so " K" also counts. Values built by InitDescribeInfo
        /// are always non-null, trimmed strings.
        /// </summary>
        public DataItem(string fieldname, string fieldtype, string defaultvalue, string otherkeyflag, string otherkeyfield, string otherfixedwhere, string othertablename, string othertablealias)
        {
            fieldName = fieldname;
            fieldType = fieldtype;
            defaultValue = defaultvalue;
            otherKeyFlag = otherkeyflag;
            otherKeyField = otherkeyfield;
            otherFixedWhere = otherfixedwhere;
            otherTableName = othertablename;
            otherTableAlias = othertablealias;
            if ((otherKeyField.Trim().ToLower() == "g") || (otherKeyField.Trim().ToLower() == "k"))
            {
                isGroupKey = true;
            }
            else
            {
                isGroupKey = false;
            }
        }
        public string DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; }
        }
        public string FieldName
        {
            get { return fieldName; }
            set { fieldName = value; }
        }

        public string FieldType
        {
            get { return fieldType; }
            set { fieldType = value; }
        }
        /// <summary>
        /// Read-only and not recalculated, so changing OtherKeyField through its setter later
        /// leaves this flag as it was set in the constructor.
        /// </summary>
        public bool IsGroupKey
        {
            get { return isGroupKey; }
        }
        public string OtherFixedWhere
        {
            get { return otherFixedWhere; }
            set { otherFixedWhere = value; }
        }
        public string OtherKeyField
        {
            get { return otherKeyField; }
            set { otherKeyField = value; }
        }
        public string OtherKeyFlag
        {
            get { return otherKeyFlag; }
            set { otherKeyFlag = value; }
        }
        public string OtherTableAlias
        {
            get { return otherTableAlias; }
            set { otherTableAlias = value; }
        }
        public string OtherTableName
        {
            get { return otherTableName; }
            set { otherTableName = value; }
        }
    }
}
