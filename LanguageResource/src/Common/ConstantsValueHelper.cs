/*
 * Reads the language-resource settings from the application's appSettings when the class is first
 * touched, and falls back to built-in defaults for absent keys. These are static fields, not
 * constants, so other code can overwrite them at run time.
 */
namespace LanguageResource.Common
{
    public static class ConstantsValueHelper
    {
        public const string XMLLanguagePathDefaultValueConst = "XMLLanguage";
        public static string XMLLanguagePathConst = System.Configuration.ConfigurationManager.AppSettings["XMLLanguagePath"] != null ? System.Configuration.ConfigurationManager.AppSettings.Get("XMLLanguagePath").ToString() : XMLLanguagePathDefaultValueConst;

        public static string FailGetLanguageInfoLogFileNameConst = System.Configuration.ConfigurationManager.AppSettings["FailGetLanguageInfoLogFileName"] != null ? System.Configuration.ConfigurationManager.AppSettings.Get("FailGetLanguageInfoLogFileName").ToString() : "获取多语言失败日志文件";

        /// <summary>
        /// An absent key gives false. A present key gives false only when its value, lower-cased,
        /// is exactly "否"; any other value gives true.
        /// </summary>
        public static bool IsNullThenGetFromResourceConst = System.Configuration.ConfigurationManager.AppSettings["IsNullThenGetFromResource"] != null ?
            (System.Configuration.ConfigurationManager.AppSettings.Get("IsNullThenGetFromResource").ToString().ToLower() == "否" ? false : true) : false;

        /// <summary>
        /// Parsed the same way as IsNullThenGetFromResourceConst: absent or "否" gives false,
        /// anything else gives true.
        /// </summary>
        public static bool IsWriteLogConst = System.Configuration.ConfigurationManager.AppSettings["IsWriteLog"] != null ?
            (System.Configuration.ConfigurationManager.AppSettings.Get("IsWriteLog").ToString().ToLower() == "否" ? false : true) : false;

        /// <summary>
        /// A fixed file under the current user's roaming application-data folder, with no
        /// appSettings override.
        /// </summary>
        public static string LogicInfoPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + @"\HengKang\configuration files\LogicInfo.Xml";
    }
}
