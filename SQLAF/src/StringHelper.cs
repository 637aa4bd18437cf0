/*
 * Holds shared constants for the SQL generators: column names of the audit tables and the Where
 * and And keywords used to assemble scripts. The audit module generator's Delete(IList) uses
 * Where_Const.
 */
namespace SQLAF
{
    public class StringHelper
    {
        /// <summary>
        /// Each value must match the database column name exactly, because it ends up in generated
        /// SQL or DataRow lookups. These are public const fields, so other assemblies compile the
        /// value into their own code and must be rebuilt after a change.
        /// </summary>
        public const string CompanyID_FieldName_Const = "CompanyID";
        public const string BillKey1_FieldName_Const = "BillKey1";
        public const string BillKey2_FieldName_Const = "BillKey2";
        public const string BillKey3_FiledName_Const = "BillKey3";
        public const string BillKey4_FieldName_Const = "BillKey4";
        public const string BillKey5_FieldName_Const = "BillKey5";
        public const string ModuleCode_FieldName_Const = "ModuleCode";
        public const string LevelID_FieldName_Const = "LevelID";
        public const string Sequence_FieldName_Const = "Sequence";
        public const string AuditResult_FieldName_Const = "AuditResult";
        public const string AuditTime_FieldName_Const = "AuditTime";
        public const string AuditPostil_FieldName_Const = "AuditPostil";
        public const string AuditUserID_FieldNmae_Const = "AuditUserID";
        public const string AuditUserName_FieldName_Const = "AuditUserName";
        public const string SendUserID_FieldName_Const = "SendUserID";
        public const string SendUserName_FieldName_Const = "SendUserName";
        public const string AuditType_FieldName_Const = "AuditType";
        public const string ModifyDTM_FieldName_Const = "ModifyDTM";        
        public const string Lan_FieldName_Const = "Lan";
        public const string LanCode_FieldName_Const = "LanCode";
        public const string DeleteTableName_FieldName_Const = "DeleteTableName";
        public const string TableName_FieldName_Const = "TableName";
        public const string AllowDataLan_FieldName_Const = "AllowDataLan";
        public const string TurnAuditFlag_FieldName_Const = "TurnAuditFlag";
        /// <summary>
        /// Keywords written into scripts as they stand. Where_Const is placed before the condition
        /// text in Delete(IList).
        /// </summary>
        public const string Where_Const = "Where";
        public const string And_Const = "And";
    }
}
