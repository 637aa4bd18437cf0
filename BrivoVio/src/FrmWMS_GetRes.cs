/*
 * Looks up message text from the "Frm_WMS" resource group: the static GetInfo overloads set the
 * shared LanguageResource language, read through one FrmWMSResourceInfo instance, and then reset
 * the language.
 */
using BrivoVio;


namespace BrivoVio
{
    public static class FrmWMS_GetRes
    {
       

        /// <summary>
        /// One lookup object serves every call and is created when the class is first used.
        /// </summary>
        private static FrmWMSResourceInfo objResource = new FrmWMSResourceInfo();

 
        /// <summary>
        /// 获取请求的信息内容 系统语言
        /// </summary>
        /// <param name="infoID">信息标识</param>
        /// <returns>相对应的信息内容</returns>
        public static string GetInfo(string infoID)
        {
            return GetInfo(BrivoVio.Resource.SystemLanguage, infoID);
        }

        /// <summary>
        /// 获取请求的信息内容 指定语言
        /// </summary>
        /// <param name="language">语言：CN,TW,EN</param>
        /// <param name="infoID">信息标识</param>
        /// <returns>相对应的信息内容</returns>
        public static string GetInfo(string language, string infoID)
        {
            LanguageResource.Common.Global.SystemLanguage = language;
            string resultString = objResource.GetInfo(infoID);
            // The language goes back to "CN" whatever it was before the call, so later lookups
            // elsewhere see CN unless they set their own.
            LanguageResource.Common.Global.SystemLanguage = "CN";
            return resultString;
        }
    }

    /// <summary>
    /// 资源信息访问类
    /// </summary>
    public class FrmWMSResourceInfo
    {
        private LanguageResource.EntityLibrary.GetLanguageInfo gli;

        public FrmWMSResourceInfo()
        {
            gli = LanguageResource.EntityLibrary.GetLanguageInfo.CreateInstance("Frm_WMS");
        }

        /// <summary>
        /// 获取信息内容
        /// </summary>
        /// <param name="infoID">信息标识</param>
        /// <returns>信息内容</returns>
        public string GetInfo(string infoID)
        {
            string rInfo = gli.GetInfoDesc(infoID);
            // Missing text comes back as an empty string rather than null, so callers can
            // concatenate it directly.
            if (string.IsNullOrEmpty(rInfo)) rInfo = "";
            return rInfo;
        }
    }
    
}
