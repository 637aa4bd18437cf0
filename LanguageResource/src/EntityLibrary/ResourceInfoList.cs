/*
 * Keeps ResourceInfo items in document order and looks them up by name, filling them from every
 * "data" element under an element or a document root. The name indexer and GetItem match
 * case-sensitively and return the first hit. Exist ignores case, and Remove drops only the last
 * match, so lookups can disagree on names differing only in case or on duplicates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace LanguageResource.EntityLibrary
{
    /// <summary>
    /// 资源信息列表
    /// </summary>
    [Serializable]
    public class ResourceInfoList : BaseModelList<ResourceInfo, ResourceInfoList>
    {
        #region "属性集..."
        /// <summary>
        /// Data_Fetch overwrites this field for each item it adds. Afterwards it refers to the last
        /// item read, or stays null when none was found.
        /// </summary>
        private ResourceInfo _rI;
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        private ResourceInfoList()
        { ; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="resourceInfoListElements">XML文档中存在的节点表</param>
        private ResourceInfoList(XElement resourceInfoListElements)
        { Data_Fetch(resourceInfoListElements); }

        /// <summary>
        /// The document must have a root element, because Root goes straight to Data_Fetch, which
        /// calls Descendants on it.
        /// </summary>
        private ResourceInfoList(XDocument xdsource)
        { Data_Fetch(xdsource.Root); }
        #region "构建实例..."

        /// <summary>
        /// 构建新的实例
        /// </summary>
        /// <returns></returns>
        public static ResourceInfoList NewResourceInfoList()
        {
            return new ResourceInfoList();
        }

        /// <summary>
        /// 获取已经存在的实例
        /// </summary>
        /// <returns></returns>
        public static ResourceInfoList GetResourceInfoList(XElement resourceInfoListElements)
        {
            return new ResourceInfoList(resourceInfoListElements);
        }

        public static ResourceInfoList GetResourceInfoList(XDocument xdsource)
        {
            return new ResourceInfoList(xdsource);
        }
        #endregion
        #region "属性访问..."

        public ResourceInfo RI 
        { get { return _rI; } set { _rI = value; } }

        /// <summary>
        /// 获取指定编码的值
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ResourceInfo this[string name]
        {
            get
            {
                // With items named Title and title, this["title"] returns the second item and
                // this["TITLE"] returns null.
                foreach (ResourceInfo item in List)
                    if (item.Name.Equals(name))
                        return item;
                return null;
            }
        }
        #endregion
        #region "一般方法..."

        /// <summary>
        /// 判断是够包含指定名字束的信息
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool Exist(string name)
        {
            foreach (ResourceInfo item in List)
            {
                // The comparison ignores case, so with only Title stored, Exist("TITLE") is true
                // although this["TITLE"] is null.
                if (String.Compare(item.Name, name, true) == 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 获取指定类型的信息
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ResourceInfo GetItem(string name)
        {
            foreach (ResourceInfo item in this)
                if (item.Name.Equals(name))
                    return item;
            return null;
        }

        /// <summary>
        /// 移除指定名字的信息
        /// </summary>
        /// <param name="name"></param>
        public void Remove(string name)
        {
            int removeIndex = -1;
            // The loop does not stop at a match, so removeIndex ends at the last one: names A, B,
            // A leave A, B. When nothing matches, the list is left unchanged.
            for (int i = 0; i < Count; i++)
                if (this[i].Name.Equals(name))
                    removeIndex = i;
            if (removeIndex >= 0)
                RemoveItem(removeIndex);
        }

        #endregion

        #region "获取列表数据的编码功能"
        private void Data_Fetch(XElement languageSetElements)
        {
            // Descendants finds data elements at any depth in document order, not just direct
            // children, and the nested query adds no filtering. Duplicate names are all kept.
            var outData = from fetch in (from nodes in languageSetElements.Descendants("data")
                                         select nodes)
                          select fetch;

            foreach (var item in outData)
            {
                RI = ResourceInfo.GetResourceInfo(item);

                Add(RI);
            }

        }
        #endregion

        public override void Update(XElement languageSetElements)
        {
            base.Update(languageSetElements);
        }
    }
}
