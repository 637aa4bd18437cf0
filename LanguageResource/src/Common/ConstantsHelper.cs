/*
 * Collects string constants used as XML element and attribute names, file suffixes and
 * configuration key names for the language resource code. Every member is a compile-time const, so
 * other assemblies that use one get its value copied in when they are built.
 */
namespace LanguageResource.Common
{
    /// <summary>
    /// 常量定义类
    /// </summary>
    public static class ConstantsHelper
    {
        #region "XML..."
        public const string TagConst = "Tag";
        public const string LanguageConst = "Language";
        public const string NameConst = "Name";
        public const string FieldNameConst = "FieldName";

        /// <summary>
        /// ResourceInfo and ResourceInfoList use "data", "name" and "value" as literal strings
        /// rather than these constants, so changing a value here does not change what they parse.
        /// </summary>
        public const string ResourceInfoDataConst = "data";

        public const string ResourceInfoNameConst = "name";

        public const string ResourceInfoRootConst = "root";

        public const string ResourceInfoValueConst = "value";

        public const string IDsConst = "IDs";
        public const string IDConst = "ID";
        /// <summary>
        /// There is one title field name per SystemLanguageEnum member, in the same order: CN, TW,
        /// EN, JP, KR.
        /// </summary>
        public const string CNFieldTitleConst = "CNFieldTitle";
        public const string TWFieldTitleConst = "TWFieldTitle";
        public const string ENFieldTitleConst = "ENFieldTitle";
        public const string JPFieldTitleConst = "JPFieldTitle";
        public const string KRFieldTitleConst = "KRFieldTitle";
        public const string ModifyDTMConst = "ModifyDTM";
        public const string OperateTimeConst = "OperateTime";
      
        public const string XMLLanguageConfig = "XMLLanguagePath";
        /// <summary>
        /// Both suffixes include the leading dot, which matches what Path.GetExtension returns.
        /// </summary>
        public const string XMLSuffixConst = ".xml";
        public const string ExcelSuffixConst = ".xls";

        /// <summary>
        /// XML文件读写策略配置
        /// </summary>
        public const string FileRWStrategyConst = "FileRWStrategy";

        /// <summary>
        /// 文件读写策略字符串
        /// </summary>
        public const string FileReadWriteStrategyConst = "FileReadWriteStrategy";

        /// <summary>
        /// 失败的语言信息字符串
        /// </summary>
        public const string FailGetLanguageInfoLogFileName = "FailGetLanguageInfoLogFileName";

        /// <summary>
        /// 获取的字段值是否为空，如果为空则尝试从资源文件中获取
        /// </summary>
        public const string IsNullThenGetFromResource = "IsNullThenGetFromResource";

        /// <summary>
        /// 是否记录日志
        /// </summary>
        public const string IsWriteLog = "IsWriteLog";
        #endregion
    }
}
