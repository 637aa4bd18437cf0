namespace LanguageResource.Common
{
    /// <summary>
    /// 字符帮助类
    /// </summary>
    public class StringHelper
    {
        ///<summary>
        /// 数据库 字段   属性修改
        ///</summary>
        public const string Lan_FieldName_Const = "Lan";
        /// <summary>
        /// 语言代码   属性修改              
        /// </summary>
        public const string LanCode_FieldName_Const = "LanCode";
        /// <summary>
        /// 语言类型名称 属性修改
        /// </summary>
        public const string LanName_FieldName_Const = "LanName";
        /// <summary>
        /// 资源数据对应语种 据表格列头的语种 设置属性
        /// </summary>
        public const string AllowDataLan_FieldName_Const = "AllowDataLan";
    }
}
