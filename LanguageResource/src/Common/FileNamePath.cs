/*
 * Builds paths for the language XML files and the name used for the failed-lookup log, using
 * values from ConstantsValueHelper. GetSavePathFileName puts a name plus ".xml" under the
 * directory from GetSaveFileNameParentPath. That directory combines Global.GetParentPath of the
 * configured setting with the setting itself.
 */
namespace LanguageResource.Common
{
    public class FileNamePath
    {
        /// <summary>
        /// 得到保存文件路径文件名
        /// </summary>
        /// <param name="_fileName"></param>
        /// <returns></returns>
        public static string GetSavePathFileName(string _fileName)
        {
            string Path = string.Empty;
            try
            {
                Path = GetSaveFileNameParentPath();
                // Example: "en" becomes Combine(directory, "en.xml"). If anything throws, the name
                // comes back unchanged and without the extension.
                _fileName = System.IO.Path.Combine(Path, string.Format("{0}{1}", _fileName, ".xml"));
            }
            catch
            { }
            return _fileName;
        }

        /// <summary>
        /// 粗取保存目录
        /// </summary>
        /// <returns></returns>
        public static string GetSaveFileNameParentPath()
        {
            string saveFilePath = string.Empty;

            try
            {
                // A null or empty setting falls back to the "XMLLanguage" default.
                if (ConstantsValueHelper.XMLLanguagePathConst != null && !string.IsNullOrEmpty(ConstantsValueHelper.XMLLanguagePathConst))
                {
                    saveFilePath = ConstantsValueHelper.XMLLanguagePathConst;
                }
                else
                {
                    saveFilePath = ConstantsValueHelper.XMLLanguagePathDefaultValueConst;
                }
            }
            catch
            {
                saveFilePath = ConstantsValueHelper.XMLLanguagePathDefaultValueConst;
            }

            // Path.Combine returns saveFilePath alone when it is rooted, so an absolute setting
            // ignores the parent path.
            string lauguagefilepath = System.IO.Path.Combine(Global.GetParentPath(saveFilePath), saveFilePath);

            return lauguagefilepath;
        }

        /// <summary>
        /// 多语言获取失败的日志目录
        /// </summary>
        /// <returns></returns>
        public static string GetFailGetLanguageInfoLogPath()
        {
            // Same default as ConstantsValueHelper uses, so the result holds even if that setting
            // was blanked at run time.
            string logPath = "获取多语言失败日志文件";
            try
            {
                if (!string.IsNullOrEmpty(ConstantsValueHelper.FailGetLanguageInfoLogFileNameConst))
                {
                    logPath = ConstantsValueHelper.FailGetLanguageInfoLogFileNameConst;
                }
            }
            catch
            {
            }
            return logPath;
        }
    }
}
