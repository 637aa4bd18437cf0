namespace Utility.Enums
{
    /// <summary>
    /// 窗口状态
    /// </summary>
    public enum FormStateEnum
    {
        /// <summary>
        /// 没有设置
        /// </summary>
        None
    }
}
