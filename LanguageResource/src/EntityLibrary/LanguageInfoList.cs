/*
 * Holds the LanguageInfo records of one resource file and loads them from every ID element under a
 * given XML element or document root. Lookups come in two kinds. The indexer and Exist compare
 * trimmed IDs and ignore case, while GetItem and Remove need an exact, case-sensitive match.
 * Callers should use Exist before the indexer, as GetLanguageInfo does, because the indexer
 * returns null when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace LanguageResource.EntityLibrary
{
    /// <summary>
    /// 语言记录列表类
    /// </summary>
    [Serializable]
    public class LanguageInfoList : BaseModelList<LanguageInfo, LanguageInfoList>
    {
        #region private variable
        /// <summary>
        /// This holds the record most recently added by Data_Fetch.
        /// </summary>
        private LanguageInfo _current;
        #endregion
        #region constructor
        private LanguageInfoList()
        { }

        private LanguageInfoList(XElement languageSetListElements)
        {
            Data_Fetch(languageSetListElements);
        }

        private LanguageInfoList(XDocument xdsource)
        {
            // Loading starts from the root. Because Data_Fetch searches descendants at any depth,
            // ID elements inside an IDs wrapper are still found.
            Data_Fetch(xdsource.Root);
        }

        #endregion

        #region static function
        /// <summary>
        /// 语言资源信息集合为新增实例化<see>LanguageInfoList.Data_Create()</see>
        /// <code>
        /// LanguageInfoList lidl = LanguageInfoList.NewLanguageInfoList() as LanguageInfoList;
        /// </code>
        /// </summary>
        /// <returns></returns>
        public static LanguageInfoList NewLanguageInfoList()
        {
            return new LanguageInfoList();
        }

        /// <summary>
        /// 语言资源信息集合为装载实例化<see>LanguageInfoList.Data_Fetch(XElement languageSetListElements)</see>
        /// <code>
        /// LanguageInfoList lidl = LanguageInfoList.GetLanguageInfoList(linfocontext) as LanguageInfoList;
        /// </code>
        /// </summary>
        /// <param name="languageSetListElements"></param>
        /// <returns></returns>
        public static LanguageInfoList GetLanguageInfoList(XElement languageSetListElements)
        {
            return new LanguageInfoList(languageSetListElements);
        }

        /// <summary>
        /// 根据XDocument对象获取语言资源信息集合
        /// </summary>
        /// <param name="xdsource"></param>
        /// <returns></returns>
        public static LanguageInfoList GetLanguageInfoList(XDocument xdsource)
        {
            return new LanguageInfoList(xdsource);
        }
        #endregion

        #region properties

        /// <summary>
        /// 索引器，根据FieldName获取对应的语言信息记录
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public LanguageInfo this[string fieldName]
        {
            get
            {
                foreach (LanguageInfo linfo in List)
                {
                    // A null fieldName throws NullReferenceException at Trim. Matching returns the
                    // first record in list order, so with duplicate IDs the later records are
                    // never returned.
                    if (string.Compare(linfo.FieldName.Trim(), fieldName.Trim(), true) == 0)
                        return linfo;
                }
                return null;
            }
        }
        #endregion
        #region interface function

        /// <summary>
        /// 根据FieldName获取对应的传进来的记录是否存在
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public bool Exist(string fieldName)
        {
            foreach (LanguageInfo linfo in List)
            {
                if (string.Compare(linfo.FieldName.Trim(), fieldName.Trim(), true) == 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 根据FieldName获取对应的语言信息记录
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public LanguageInfo GetItem(string fieldName)
        {
            foreach (LanguageInfo linfo in this)
            {
                // This is an exact match: "save" is found through the indexer when the record is "
                // Save ", but not here.
                if (linfo.FieldName.Equals(fieldName))
                    return linfo;
            }
            return null;
        }

        /// <summary>
        /// 删除指定的记录
        /// </summary>
        /// <param name="fieldName"></param>
        public void Remove(string fieldName)
        {
            int deleteItemIndex = -1;
            for (int i = 0; i < Count; i++)
            {
                // Only the first exact match is removed. A name that is not found leaves the list
                // unchanged.
                if (((LanguageInfo)this.List[i]).FieldName.Equals(fieldName))
                {
                    deleteItemIndex = i;
                    break;
                }
            }
            if (deleteItemIndex >= 0)
                this.RemoveItem(deleteItemIndex);
        }
        #endregion
        #region Data Access
        /// <summary>
        /// 装载指定xml的档语言档列表
        /// </summary>
        /// <param name="languageSetElements"></param>
        private void Data_Fetch(XElement languageSetElements)
        {
            // Descendants returns ID elements at any depth in document order, so a nested ID
            // element would also become a record.
            IEnumerable<XElement> elements = from fetch in languageSetElements.Descendants("ID") select fetch;
            foreach (XElement languageInfoElement in elements)
            {
                _current = LanguageInfo.GetLanguageInfo(languageInfoElement);
                Add(_current);
            }
        }
        #endregion
    }
}
