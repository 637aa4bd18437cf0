namespace LanguageResource.Enums
{
    /// <summary>
    /// 系统语言枚举
    /// </summary>
    public enum SystemLanguageEnum
    {
        /// <summary>
        /// zh-cn
        /// </summary>
        CN,

        /// <summary>
        /// zh-tw
        /// </summary>
        TW,

        /// <summary>
        /// en-us
        /// </summary>
        EN,

        /// <summary>
        /// ja-jp
        /// </summary>
        JP,

        /// <summary>
        /// ko-kr
        /// </summary>
        KR
    }
}
