/*
 * Holds the string constants SQLPUB uses for column names, SQL keywords, SQL type names and the
 * default-user marker. It also defines TableOperateMode, which tells HaveLanField which kind of
 * operation a table is being checked for.
 */
namespace SQLPUB
{
    public class StringHelper
    {
        /// <summary>
        /// Column names as they appear in tables and DataRows. Because these are const, their
        /// values are compiled into calling assemblies, so changing one requires rebuilding those
        /// assemblies as well.
        /// </summary>
        public const string CompanyID_FieldName_Const = "CompanyID";
        public const string UserID_FieldName_Const = "UserID";
        public const string OperatorID_FieldName_Const = "OperatorID";

        public const string ControlWidth_FieldName_Const = "ControlWidth";
        public const string ShowFlag_FiledName_Const = "ShowFlag";
        public const string ShowSequence_FieldName_Const = "ShowSequence";
        public const string MaxLength_FieldName_Const = "MaxLength";
        public const string CompanyCode_FieldName_Const = "CompanyCode";
        public const string ModuleCode_FieldName_Const = "ModuleCode";
        public const string ModuleDetail_FieldName_Const = "ModuleDetail";
        public const string ModuleGrandson_FieldName_Const = "ModuleGrandson";

        public const string FieldName_FieldName_Const = "FieldName";
        public const string defaultValue_FieldName_Const = "defaultValue";
        public const string FieldType_FieldName_Const = "FieldType";
        public const string ReadFlag_FieldName_Const = "ReadFlag";
        public const string OtherKeyField_FieldName_Const = "OtherKeyField";
        public const string OtherKeyFlag_FieldName_Const = "OtherKeyFlag";
        public const string ExcelFlag_FieldName_Const = "ExcelFlag";
        public const string ExcelSequence_FieldName_Const = "ExcelSequence";
        public const string PrintFlag_FieldName_Const = "PrintFlag";
        public const string PrintSequence_FieldName_Const = "PrintSequence";
        public const string ShowTitle_FieldName_Const = "ShowTitle";
        public const string CNFieldTitle_FieldName_Const = "CNFieldTitle";
        public const string TWFieldTitle_FieldName_Const = "TWFieldTitle";
        public const string ENFieldTitle_FieldName_Const = "ENFieldTitle";
        public const string JPFieldTitle_FieldName_Const = "JPFieldTitle";
        public const string KRFieldTitle_FieldName_Const = "KRFieldTitle";
        public const string FieldTitle_FieldName_Const = "FieldTitle";
        public const string SelectShow_FieldName_Const = "SelectShow";
        public const string SelectSequence_FieldName_Const = "SelectSequence";
        public const string DisplayFormat_FieldName_Const = "DisplayFormat";
        public const string FooterType_FieldName_Const = "FooterType";
        public const string SelectWidth_FieldName_Const = "SelectWidth";
        public const string ModifyDTM_FieldName_Const = "ModifyDTM";
        public const string Lan_FieldName_Const = "Lan";
        public const string LanCode_FieldName_Const = "LanCode";

        public const string DeleteTableName_FieldName_Const = "DeleteTableName";
        /// <summary>
        /// TableName and TableMode name the columns of the language-field table that HaveLanField
        /// filters on. A TableMode of 'v' makes Add and Update report no language field.
        /// </summary>
        public const string TableName_FieldName_Const = "TableName";
        public const string OtherTableName_FieldName_Const = "OtherTableName";
        public const string TableAlias_FieldName_Const = "TableAlias";
        public const string OtherTableAlias_Fieldname_Const = "OtherTableAlias";
        public const string SelectTableName_FieldName_Const = "SelectTableName";
        public const string SelectReturnField_FieldName_Const = "SelectReturnField";
        public const string AllowDataLan_FieldName_Const = "AllowDataLan";
        public const string TableMode_FieldName_Const = "TableMode";

        public const string BillNoFieldName_FieldName_Const = "BillNoFieldName";
        public const string PostMode_FieldName_Const = "PostMode";
        public const string ClassName_FieldName_Const = "ClassName";
        public const string FixWhere_FieldName_Const = "FixWhere";
        public const string Sort_FieldName_Const = "Sort";
        public const string OtherFixedWhere_FieldName_Const = "OtherFixedWhere";
        public const string BillStatusField_FieldName_Const = "BillStatusField";
        public const string BillKeyConfigFields_FieldName_Const = "BillKeyConfigFields";
        public const string BillCheckerField_FieldName_Const = "BillCheckerField";

        /// <summary>
        /// Keywords that SQLGlobal's Where and And helpers match case-insensitively at the start of
        /// condition text. Where_Const.Length also sets how many characters
        /// RemoveWhereStrInBeginWhere removes before skipping one more.
        /// </summary>
        public const string Where_Const = "Where";
        public const string And_Const = "And";
        public const string Order_Const = "Order";
        public const string VSelect_Const = "VSelect";


        /// <summary>
        /// SQL type names stored as the values in SQLGlobal's field dictionaries and passed to
        /// GetFieldValue together with each column.
        /// </summary>
        public const string char_Const = "char";
        public const string nchar_Const = "nchar";
        public const string varchar_Const = "varchar";
        public const string nvarchar_Const = "nvarchar";
        public const string int_Const = "int";
        public const string numeric_Const = "numeric";
        public const string money_Const = "money";
        public const string NULL_Const = "NULL";
        public const string datetime_Const = "datetime";
        public const string image_Const = "image";
        public const string text_Const = "text";
        public const string ntext_Const = "ntext";
        public const string OrderBy_Const = "Order By";
        /// <summary>
        /// Written as the UserID of settings saved or cleared with isDefaultSet true, in place of
        /// the operator's id. Changing this value would separate new default rows from those
        /// already saved.
        /// </summary>
        public const string At_Defualt_Const = "@Defualt";
    }

    /// <summary>
    /// Operation context for HaveLanField, where only Add and Update trigger the TableMode check;
    /// GetWhereStr passes Select, and no method in SQLGlobal tests the remaining members.
    /// </summary>
    public enum TableOperateMode
    {
        Select,
        Add,
        Update,
        Insert,
        Delete,
        SQL
    }
}
