/*
 * Collection of FailGetLanguageInfo entries loaded from every ID element under an XML element or
 * document root, with lookups by field name and tag. Fetching creates one entry per ID element in
 * document order, and saving goes through the inherited Update, where each entry appends its own
 * ID element. Lookups differ: the two-key indexer and Exist ignore case and surrounding spaces,
 * while GetItem and Remove(string) match the field name exactly.
 */
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using System;
using System.Xml.Linq;
using System.Linq;



namespace LanguageResource.EntityLibrary
{
    /// <summary>
    /// 获取语言信息失败信息列表<br/>
    /// </summary>
    [Serializable()]
    public class FailGetLanguageInfoList : BaseModelList<FailGetLanguageInfo, FailGetLanguageInfoList>
    {
        /// <summary>
        /// Holds the entry created last during Data_Fetch; only Data_Fetch sets it.
        /// </summary>
        private FailGetLanguageInfo _current;
        #region 构造函数和创建、获取方法
        /// <summary>
        /// 实例化对象(默认构造函数)
        /// </summary>
        private FailGetLanguageInfoList()
        {
        }

        /// <param name="languageSetListElements"></param>
        private FailGetLanguageInfoList(XElement languageSetListElements)
        {
            Data_Fetch(languageSetListElements);
        }

        /// <param name="xdsource"></param>
        private FailGetLanguageInfoList(XDocument xdsource)
        {
            // Reads from the document's root element, so ID elements anywhere in the document are
            // found.
            Data_Fetch(xdsource.Root);
        }
        #region 创建
        /// <summary>
        /// 创建空项集合列表，保用于查询
        /// </summary>
        /// <returns></returns>
        public static FailGetLanguageInfoList NewFailGetLanguageInfoList()
        {
            return new FailGetLanguageInfoList();
        }

        #endregion

        #region 获取

        /// <param name="failLanguageSetListElements"></param>
        /// <returns></returns>
        public static FailGetLanguageInfoList GetFailGetLanguageInfoList(XElement failLanguageSetListElements)
        {
            return new FailGetLanguageInfoList(failLanguageSetListElements);
        }

        /// <param name="xdsource"></param>
        /// <returns></returns>
        public static FailGetLanguageInfoList GetFailGetLanguageInfoList(XDocument xdsource)
        {
            return new FailGetLanguageInfoList(xdsource);
        }

        #endregion

        #endregion

        #region 基本操作

        /// <summary>
        /// Gets or sets
        /// </summary>
        public FailGetLanguageInfo this[string fieldName, string tag]
        {
            get
            {
                foreach (FailGetLanguageInfo languageSetItem in List)
                {
                    // Both keys are trimmed and compared without regard to case, and the first
                    // match wins. For example, (" Name ", "a") finds an entry with FieldName
                    // "name" and Tag "A". A null argument throws when Trim is called on it.
                    if (string.Compare(languageSetItem.FieldName.Trim(), fieldName.Trim(), true) == 0 && string.Compare(languageSetItem.Tag.Trim(), tag.Trim(), true) == 0)
                    {
                        return languageSetItem;
                    }
                }
                return null;
            }
        }
        /// <summary>
        /// 判断指定记录是否存在
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="tag"></param>
        /// <returns></returns>
        public bool Exist(string fieldName, string tag)
        {
            foreach (FailGetLanguageInfo languageSetItem in List)
            {
                // Uses the same matching rule as the two-key indexer and returns true on the first
                // hit.
                if (string.Compare(languageSetItem.FieldName.Trim(), fieldName.Trim(), true) == 0 && string.Compare(languageSetItem.Tag.Trim(), tag.Trim(), true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 获取指定Item
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public FailGetLanguageInfo GetItem(string fieldName)
        {
            foreach (FailGetLanguageInfo failGetLanguageInfo in this)
            {
                // Exact, case-sensitive comparison without trimming, unlike the indexer; returns
                // the first match or null.
                if (failGetLanguageInfo.FieldName.Equals(fieldName))
                {
                    return failGetLanguageInfo;
                }
            }
            return null;
        }

        /// <summary>
        /// 移除某条项
        /// </summary>
        /// <param name="fieldName"></param>
        public void Remove(string fieldName)
        {
            int removeIndex = -1;
            // The scan does not stop at a match, so with duplicates the last one is removed. With
            // FieldName "A" at indexes 1 and 3, only index 3 is removed.
            for (int i = 0; i < Count; i++)
            {
                if (this[i].FieldName.Equals(fieldName))
                {
                    removeIndex = i;
                }
            }

            // When nothing matches, the list is left unchanged.
            if (removeIndex >= 0)
            {
                RemoveItem(removeIndex);
            }
        }
        #endregion

        #region 数据库相关

        #region 解析数据

        #region fetch
        /// <param name="languageSetElements"></param>
        private void Data_Fetch(XElement languageSetElements)
        {
            // Descendants searches at every depth, so ID elements nested anywhere under the given
            // element are loaded, in document order.
            var v=from fetch in languageSetElements.Descendants ("ID")
            select fetch;

            foreach (var item in v)
            {
                _current = FailGetLanguageInfo.GetFailGetLanguageInfo(item) ;
                // Goes through the virtual Add, so an override in a subclass also sees the fetched
                // items.
                Add(_current);
            }
        }
        #endregion


        #endregion
        #endregion

    }
}
