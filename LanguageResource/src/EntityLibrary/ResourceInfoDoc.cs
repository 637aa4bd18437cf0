/*
 * Wraps a whole XML resource document as one ResourceInfoList. GetResourceDoc builds the list from
 * the document's root element. NewResourceDoc, or a document without a root, yields an empty list,
 * so LIList is not null after either factory.
 */
using System;
using System.Xml.Linq;

namespace LanguageResource.EntityLibrary
{
    /// <summary>
    /// 资源信息文档
    /// </summary>
    [Serializable]
    public class ResourceInfoDoc : BaseModel<ResourceInfoDoc>
    {
        #region "属性集合..."
        private ResourceInfoList _lIList;
        #endregion
        #region "属性..."
       
        private ResourceInfoDoc()
        { Data_Create(); }

        private ResourceInfoDoc(XDocument xdSource)
        { Data_Fetch(xdSource); }

        #endregion

        #region "创建信息实例..."
        /// <summary>
        /// 创建新的文档实例
        /// </summary>
        /// <returns></returns>
        public static ResourceInfoDoc NewResourceDoc()
        {
            return new ResourceInfoDoc();
        }

        /// <summary>
        /// 获取已经存在的文档实例
        /// </summary>
        /// <param name="xdSource">源文件</param>
        /// <returns></returns>
        public static ResourceInfoDoc GetResourceDoc(XDocument xdSource) { return new ResourceInfoDoc(xdSource); }
        #endregion
        #region "属性公开..."

        public ResourceInfoList LIList { get { return _lIList; } set { _lIList = value; } }
       
        #endregion

        #region "创建与获取"

        /// <summary>
        /// RunLocal is a marker attribute with no members, and it adds no behavior to this method
        /// by itself.
        /// </summary>
        [RunLocal]
        protected override void  Data_Create()
        { LIList = ResourceInfoList.NewResourceInfoList(); }

        private void Data_Fetch(XDocument xdSource) 
        {
            // Root is null for a document with no root element. xdSource itself must not be null,
            // or this line throws.
            XElement rootElements = xdSource.Root;
            if (rootElements != null) 
                LIList = ResourceInfoList.GetResourceInfoList(rootElements);
            else
                LIList = ResourceInfoList.NewResourceInfoList();
        }

       
        #endregion
    }
}
