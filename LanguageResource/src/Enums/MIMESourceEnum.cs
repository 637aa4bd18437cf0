namespace LanguageResource.Enums
{
    /// <summary>
    /// None is the last member, not the default: the default value 0 is DataSource.
    /// </summary>
    public enum MIMESourceEnum
    {
        DataSource,

        /// <summary>
        /// 内嵌的
        /// </summary>
        Embedded,

        /// <summary>
        /// 外部的
        /// </summary>
        External,
        None
    }
}
