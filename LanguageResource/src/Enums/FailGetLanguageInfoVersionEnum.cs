namespace LanguageResource.Enums
{
    /// <summary>
    /// Values are numbered from 0 in declaration order, so inserting a member changes the stored
    /// numbers of the ones after it.
    /// </summary>
    public enum FailGetLanguageInfoVersionEnum
    {
        /// <summary>
        /// 初始记录
        /// </summary>
        Original,

        /// <summary>
        /// 当前记录
        /// </summary>
        Current,

        /// <summary>
        /// 已经被删除的记录
        /// </summary>
        Deleted
    }
}
