/*
 * Picks the IFileReadWrite implementation from Global.FileReadWriteStrategy. Only
 * "FileRWStrategy", matched ignoring case, selects the encoded FileRWStrategy. Empty or any other
 * value gives NormalRWStrategy. Each call returns a new instance.
 */
using LanguageResource.IBLL;

namespace LanguageResource.Common
{
    /// <summary>
    /// 文件读写策略工厂类
    /// </summary>
    static class FileReadWriteStrategyFactory
    {
        public static IFileReadWrite GetFileReadWriteStrategy()
        {
            string strategyClassName = Global.FileReadWriteStrategy;
           
            if (string.IsNullOrEmpty(strategyClassName))
            {
                return new NormalRWStrategy();
            }

            if (string.Compare(strategyClassName, "FileRWStrategy", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                return new FileRWStrategy();
            }

            return new NormalRWStrategy();
        }
    }
}
