namespace Utility.Properties
{
    using System.Drawing;

    /// <summary>
    /// 强类型资源类
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// 错误图标. The original art is missing: a blank placeholder image of icon size.
        /// </summary>
        internal static Bitmap error
        {
            get { return new Bitmap(32, 32); }
        }
    }
}
