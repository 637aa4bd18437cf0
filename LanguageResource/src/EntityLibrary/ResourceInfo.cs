/*
 * Holds one named text resource read from an XML element, whose "name" attribute gives Name and
 * whose "value" child element gives Value. Instances come only from the two static factories.
 * NewResourceInfo starts with empty strings through Data_Create, while GetResourceInfo reads the
 * element through Data_Fetch.
 */
using System;
using System.Xml.Linq;

namespace LanguageResource.EntityLibrary
{
    /// <summary>
    /// 资源信息项
    /// </summary>
    [Serializable]
    public class ResourceInfo : BaseModel<ResourceInfo>
    {
        #region "属性集..."
        private string _name;
        private string _value;
        #endregion

        #region "生成实例..."
        private ResourceInfo()
        { Data_Create(); }

        /// <summary>
        /// Data_Create is not called on this path; instead, Data_Fetch assigns both properties on
        /// every branch.
        /// </summary>
        private ResourceInfo(XElement resourceInfoElements)
        { Data_Fetch(resourceInfoElements); }

        /// <summary>
        /// 生成新的实例
        /// </summary>
        /// <returns></returns>
        public static ResourceInfo NewResourceInfo()
        {
            return new ResourceInfo();
        }
        /// <summary>
        /// 获取已经存在的值
        /// </summary>
        /// <param name="resourceInfoElements"></param>
        /// <returns></returns>
        public static ResourceInfo GetResourceInfo(XElement resourceInfoElements)
        {
            return new ResourceInfo(resourceInfoElements);
        }
        #endregion

        #region "公共属性访问..."

        public string Name { get { return _name; } set { _name = value; } }

        public string Value { get { return _value; } set { _value = value; } }
        #endregion

       

       

        #region "编码..."

        protected override void Data_Create()
        {
            Name = string.Empty;
            Value = string.Empty;
        }

        /// <summary>
        /// Missing parts become empty strings, not null. For &lt;data
        /// name="Title"&gt;&lt;value&gt;Hi&lt;/value&gt;&lt;/data&gt; this gives Name "Title" and
        /// Value "Hi", and for &lt;data name="Title"/&gt; Value is "". XElement.Value joins all
        /// descendant text of the value element.
        /// </summary>
        private void Data_Fetch(XElement languageSetElements)
        {
            //Name
            XAttribute na = languageSetElements.Attribute("name");
            if (na != null)
                Name = na.Value;
            else
                Name = string.Empty;

            //Value
            XElement val = languageSetElements.Element("value");
            if (val != null)
                Value = val.Value;
            else
                Value = string.Empty;
        }

        private void Data_Save(XElement resourceInfoElements)
        { }

        public override void Save(XElement resourceInfoElements)
        { Data_Save(resourceInfoElements); }
        #endregion
    }
}
