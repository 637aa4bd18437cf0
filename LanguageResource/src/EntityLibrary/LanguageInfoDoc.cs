/*
 * Models a whole language resource file: a Name and the list of language records read from a
 * Language root with an IDs child. It is built empty by NewLanguageInfoDoc or loaded from an
 * XDocument by GetLanguageInfoDoc. Save rebuilds the XML from the list, makes sure the target
 * directory exists, and writes the file through the configured read/write strategy.
 */
using System;
using System.Xml.Linq;
using LanguageResource.Common;
using LanguageResource.IBLL;
using System.IO;
using LanguageResource.EntityLibrary;

namespace LanguageResource.EntityLibrary
{
    /// <summary>
    /// 语言资源档结构定义
    /// </summary>
    [Serializable]
    public class LanguageInfoDoc : BaseModel<LanguageInfoDoc>
    {
        #region constructor
        /// <summary>
        /// 资源档实例化
        /// </summary>
        /// <param name="name"></param>
        private LanguageInfoDoc(string name)
        {
            // Only the empty list is created here. FileName stays null, so Save on this object
            // returns null until FileName is set.
            Data_Create();
            Name = name;
        }

        /// <summary>
        /// 资源档实例化
        /// </summary>
        /// <param name="xdSource"></param>
        /// <param name="_fileName"></param>
        private LanguageInfoDoc(XDocument xdSource, string _fileName)
        {
            // Data_Fetch does not set FileName, so the path given here is what Save will write to.
            Data_Fetch(xdSource);

            FileName = _fileName;
        }
        #endregion
        #region static function
        /// <summary>
        /// 资源档为新增实例化<see>LanguageInfoDoc.Data_Create()</see>
        /// <code>
        /// LanguageInfoDoc lid = LanguageInfoDoc.NewLanguageInfoDoc(appName) as LanguageInfoDoc;
        /// </code>
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static LanguageInfoDoc NewLanguageInfoDoc(string name)
        {
            return new LanguageInfoDoc(name);
        }

        /// <summary>
        /// 资源档为装载实例化<see>LanguageInfoDoc.Data_Fetch(XDocument xdSource)</see>
        /// <code>
        /// LanguageInfoDoc lid = LanguageInfoDoc.GetLanguageInfoDoc(xdSource, filename);
        /// </code>
        /// </summary>
        /// <param name="xdSource"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static LanguageInfoDoc GetLanguageInfoDoc(XDocument xdSource, string fileName)
        {
            return new LanguageInfoDoc(xdSource, fileName);
        }
        #endregion
        #region Properties
        /// <summary>
        /// 语言无值记录档的名称
        /// </summary>
        public string Name
        {
            get;
            set;
        }
        /// <summary>
        /// 语言无值记录档的完整档名
        /// </summary>
        public string FileName
        {
            get;
            set;
        }
        /// <summary>
        /// 指定语言环境下的资源档信息集合实体
        /// </summary>
        public LanguageInfoList LInfoList
        {
            get;
            set;
        }
        #endregion

        #region interface function
        /// <summary>
        /// 创建一个新的档<see>LanguageInfoDoc.Data_Create()</see>
        /// </summary>
        [RunLocal]
        protected override void Data_Create()
        {
            LInfoList = LanguageInfoList.NewLanguageInfoList();
        }

        /// <summary>
        /// 装载指定xml的档<see>LanguageInfoDoc.Data_Fetch(XDocument xdSource)</see>
        /// </summary>
        /// <param name="xdSource">XDocument对象</param>
        private void Data_Fetch(XDocument xdSource)
        {
            XElement rootElements = xdSource.Root;
            // A document with no root makes rootElements null, and the Element call throws.
            XElement languageSetElements = rootElements.Element("IDs");
            XAttribute xa = rootElements.Attribute("Name");
            if (xa != null)
                Name = xa.Value;
            else
                Name = string.Empty;
            if (languageSetElements != null)
                //语言资源信息集合实体从数据表中装入记录时，调用语言信息集合类装入数据方法
                LInfoList = LanguageInfoList.GetLanguageInfoList(languageSetElements);
            else
                LInfoList = LanguageInfoList.NewLanguageInfoList();
        }

        /// <summary>
        /// 获取档的XDocument对象
        /// </summary>
        /// <returns></returns>
        public XDocument GetNewXDocument()
        {
            //档的XDocument对象获取
            XDocument xDocument = GetXDocument(true);
            //返回获取的XDocument对象
            return xDocument;
        }

        /// <summary>
        /// 保存档
        /// </summary>
        /// <returns></returns>
        public LanguageInfoDoc Save()
        {
            //获取XDocument对象
            XDocument xDocument = GetXDocument(false);
            //在具体的实地里根据需要转成xml、json、excel
            IFileReadWrite iFWR = FileReadWriteStrategyFactory.GetFileReadWriteStrategy();

            // With a null FileName, GetDirectoryName returns null. Directory.CreateDirectory(null)
            // then throws, CreateDirectory returns false, and Save returns null without writing
            // anything.
            string directory = Path.GetDirectoryName(FileName);
            if (CreateDirectory(directory))
            {
                iFWR.WriteXmlFile(xDocument, FileName);
                // Returning this lets calls be chained, while a null result means nothing was
                // written.
                return this;
            }
            else 
            {
                return null;
            }
        }

        /// <summary>
        /// 判断文档的目录是否存在，当不存在时，创建匹配的目录
        /// </summary>
        /// <param name="path">full path</param>        
        public bool CreateDirectory(string path)
        {
            try
            {
                // An existing directory gives true without creating anything. Any exception, such
                // as a bad path or denied access, gives false instead of throwing.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// 获取档的XDocument对象
        /// </summary>
        /// <param name="isNew"></param>
        /// <returns></returns>
        private XDocument GetXDocument(bool isNew)
        {
            try
            {
                XElement languageInfosElement = null;

                string value = Name;
                // The Language root, its Name attribute and the IDs child must keep these names,
                // because Data_Fetch here and in FailGetLanguageInfoLogDoc looks them up.
                XDocument xd = new XDocument(
                                        new XDeclaration("1.0", "utf-8", "yes"),
                                        new XElement("Language",
                                                        new XAttribute("Name", value),
                                                        new XAttribute(XNamespace.Xmlns + "xsi", "http://www.w3.org/2001/XMLSchema-instance"),
                                                        new XAttribute(XNamespace.Xmlns + "xsd", "http://www.w3.org/2001/XMLSchema")
                                        )
                                );
                //语言记录列表，不等于0，且是保存时，才更新XDocument对象
                if ((LInfoList.Count > 0) && (!isNew))
                {
                    // IDs is added only when saving with at least one record, so GetNewXDocument
                    // always returns a bare root.
                    languageInfosElement = new XElement("IDs");
                    xd.Root.Add(languageInfosElement);
                    //调子对象,让子对象会自己更新XDocument对象
                    LInfoList.Update(languageInfosElement);
                }
                return xd;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
    }
}
