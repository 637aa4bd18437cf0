/*
 * Opens a language resource file and answers text lookups against it. CreateInstance resolves the
 * file name to a full path and loads the file into a LanguageInfoDoc when it exists. GetInfoDesc
 * returns the title for an ID in the system language or a given language. IsExistLanguageInfo goes
 * the other way, from a Chinese title to the title in the current language.
 */
using System;
using System.IO;
using System.Xml.Linq;
using LanguageResource.Common;
namespace LanguageResource.EntityLibrary
{
    /// <summary>
    /// 根据ID获取对应的语言
    /// </summary>
    [Serializable]
    public class GetLanguageInfo
    {
        #region private variable
        private string path;
        /// <summary>
        /// This holds the most recently created instance, and each CreateInstance call replaces it.
        /// </summary>
        private static GetLanguageInfo gli;
        #endregion
        #region constructor
        private GetLanguageInfo()
        {
        }

        private GetLanguageInfo(string _path)
        {
            path = _path;
            XDocument xdSource = null;
            //获取文档XDocument对象
            if (File.Exists(_path))
            {
                xdSource = Global.GetReportXDocument(_path);

                LanguageInfoDoc loadDoc = LanguageInfoDoc.GetLanguageInfoDoc(xdSource, _path);
                LDoc = loadDoc;
            }
        }
        #endregion
        #region interface function
        /// <summary>
        /// 静态实例化此类
        /// </summary>
        /// <param name="_fileName"></param>
        /// <returns></returns>
        public static GetLanguageInfo CreateInstance(string _fileName)
        {
            // When no file is found, the instance has a null LDoc, and every lookup on it returns
            // an empty string.
            _fileName = FileNamePath.GetSavePathFileName(_fileName);
            if (File.Exists(_fileName))
                gli = new GetLanguageInfo(_fileName);
            else
                gli = new GetLanguageInfo();

            return gli;
        }
        #endregion
        #region properties
        private LanguageInfoDoc LDoc
        {
            get;
            set;
        }
        #endregion

        #region public function

        /// <summary>
        /// 根据指定ID，获取对应的语言
        /// </summary>
        /// <param name="infoID"></param>
        /// <returns></returns>
        public string GetInfoDesc(string infoID)
        {
            return GetInfoDesc(infoID, Global.SystemLanguage);
        }

        public string GetInfoDesc(string infoID, string lanCode)
        {
            string infoDesc = string.Empty;
            // Exist and the indexer both compare trimmed IDs and ignore case, so " Save " finds
            // "save".
            if (LDoc != null && LDoc.LInfoList.Count > 0 && LDoc.LInfoList.Exist(infoID))
            {
                LanguageInfo linfo = LDoc.LInfoList[infoID];
                //根据系统的不同语言环境来赋于不同的
                switch (lanCode)
                {
                    // Unknown language codes fall back to the Chinese title.
                    case "CN":
                    default:
                        infoDesc = linfo.CNFieldTitle;
                        break;
                    case "TW":
                        infoDesc = linfo.TWFieldTitle;
                        break;
                    case "EN":
                        infoDesc = linfo.ENFieldTitle;
                        break;
                    case "JP":
                        infoDesc = linfo.JPFieldTitle;
                        break;
                    case "KR":
                        infoDesc = linfo.KRFieldTitle;
                        break;
                }
            }

            // Escapes stored in the file are undone. A doubled quote becomes one quote, and a
            // stored backslash followed by n becomes a real line feed, so "A\nB" typed in the file
            // yields two lines. The titles are never null, because the LanguageInfo setters store
            // empty strings in their place.
            return infoDesc.Replace("''", "'").Replace("\\r", "\r").Replace("\\n", "\n");
        }

        public string  IsExistLanguageInfo(string infoID, string infoDesc)
        {
            string fieldName = string.Empty;
            if (string.IsNullOrEmpty(infoDesc)) return fieldName;
            if (LDoc != null && LDoc.LInfoList.Count > 0)
            {
                foreach (LanguageInfo li in LDoc.LInfoList)
                {
                    // Only the Chinese title is compared, ignoring case but without trimming. The
                    // inner break stops the loop at the first match.
                    if (string.Compare(infoDesc, li.CNFieldTitle,true) == 0)
                    {
                        switch (Global.SystemLanguage)
                        {
                            case "CN":
                            default:
                                fieldName = li.CNFieldTitle;
                                break;
                            case "TW":
                                fieldName = li.TWFieldTitle;
                                break;
                            case "EN":
                                fieldName = li.ENFieldTitle;
                                break;
                            case "JP":
                                fieldName = li.JPFieldTitle;
                                break;
                            case "KR":
                                fieldName = li.KRFieldTitle;
                                break;
                        } break;
                    }
                }
            }
            return fieldName.ToString(); 
        }
        #endregion
    }
}
