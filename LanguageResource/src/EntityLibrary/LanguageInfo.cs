/*
 * Holds one language record: an ID (FieldName), a title in each of five languages, a tag and a
 * modification time. It can be loaded from, and written to, an ID XML element. Every setter turns
 * null into an empty string and sets IsModify only when the value really changes. Both loading
 * paths reset IsModify at the end, so a freshly built or fetched record starts out unmodified. Tag
 * is neither read from nor written to the XML.
 */
using System;
using System.Xml.Linq;
namespace LanguageResource.EntityLibrary
{
    /// <summary>
    /// 语言信息实体类
    /// </summary>
    [Serializable]

    public class LanguageInfo : BaseModel<LanguageInfo>
    {
        #region variable region

         //<Language>
         //   <IDs>
         //     <ID FieldName="12009-log">
         //<CNFieldTitle>打印机不存在或无用</CNFieldTitle>
         // <TWFieldTitle>Printer does not exist or not used</TWFieldTitle>
         // <ENFieldTitle>Printer does not exist or not used</ENFieldTitle>
         // <JPFieldTitle>Printer does not exist or not used</JPFieldTitle>
         // <KRFieldTitle>Printer does not exist or not used</KRFieldTitle>
         // <ModifyDTM>2014/1/16 19:53:40</ModifyDTM>
         //     </ID>


        /// <summary>
        /// FieldName字段值，非负数，并且在非volatile集合中唯一
        /// &lt;ID FieldName="23">
        /// </summary>
        private string _fieldName;
        /// <summary>
        /// 中文名称字段值
        /// </summary>
        private string _cnFieldTitle;
        /// <summary>
        /// 繁体名称字段值
        /// </summary>
        private string _twFieldTitle;
        /// <summary>
        /// 英文名称字段值
        /// </summary>
        private string _enFieldTitle;
        /// <summary>
        /// 日文名称棕段值
        /// </summary>
        private string _jpFieldTitle;
        /// <summary>
        /// 韩文名称字段值
        /// </summary>
        private string _krFieldTitle;
        /// <summary>
        /// 提示标签字段值
        /// </summary>
        private string _tag;




        #endregion

        #region constructor

        /// <summary>
        /// The constructors are private, so records are made only through NewLanguageInfo and
        /// GetLanguageInfo.
        /// </summary>
        private LanguageInfo()
        {
            Data_Create();
        }

        private LanguageInfo(XElement languageSetElements)
        {
            Data_Fetch(languageSetElements);
        }


        #endregion

        #region static function

        public static LanguageInfo NewLanguageInfo()
        {
            return new LanguageInfo();
        }

        public static LanguageInfo GetLanguageInfo(XElement languageSetElements)
        {
            return new LanguageInfo(languageSetElements);
        }

        #endregion
        #region properties

        /// <summary>
        /// FieldName字段值，非负数，并且在非volatile集合中唯一
        /// &lt;ID FieldName="23">
        /// </summary>
        public string FieldName
        {
            get { return _fieldName; }
            // Assigning the value the field already holds leaves IsModify as it was. A null value
            // counts as an empty string, so setting null over "" is not a change.
            set
            {
                if (value == null)
                    value = string.Empty;
                if (_fieldName != value)
                {
                    _fieldName = value;
                    IsModify = true;
                }
            }
        }

        /// <summary>
        /// 中文名称字段值
        /// </summary>
        public string CNFieldTitle
        {
            get { return _cnFieldTitle; }
            set
            {
                if (value == null)
                    value = string.Empty;
                if (_cnFieldTitle != value)
                {
                    _cnFieldTitle = value;
                    IsModify = true;
                }
            }
        }

        /// <summary>
        /// 繁体名称字段值
        /// </summary>
        public string TWFieldTitle
        {
            get { return _twFieldTitle; }
            set
            {
                if (value == null)
                    value = string.Empty;
                if (_twFieldTitle != value)
                {
                    _twFieldTitle = value;
                    IsModify = true;
                }
            }
        }

        /// <summary>
        /// 英文名称字段值
        /// </summary>
        public string ENFieldTitle
        {
            get { return _enFieldTitle; }
            set
            {
                if (value == null) value = string.Empty;
                if (_enFieldTitle != value)
                {
                    _enFieldTitle = value;
                    IsModify = true;
                }
            }
        }

        /// <summary>
        /// 日文名称棕段值
        /// </summary>
        public string JPFieldTitle
        {
            get { return _jpFieldTitle; }
            set
            {
                if (value == null) value = string.Empty;
                if (_jpFieldTitle != value)
                {
                    _jpFieldTitle = value;
                    IsModify = true;
                }
            }
        }
        /// <summary>
        /// 韩文名称字段值
        /// </summary>
        public string KRFieldTitle
        {
            get { return _krFieldTitle; }
            set
            {
                if (value == null) value = string.Empty;
                if (_krFieldTitle != value)
                {
                    _krFieldTitle = value;
                    IsModify = true;
                }
            }
        }

        /// <summary>
        /// 提示标签字段值
        /// </summary>
        public string Tag
        {
            get { return _tag; }
            set
            {
                if (value == null) 
                    value = string.Empty;
                if (_tag != value)
                {
                    _tag = value;
                    IsModify = true;
                }
            }
        }

        #endregion
        #region interface function
        /// <summary>
        /// 创建一个新的语言记录
        /// </summary>
        protected override void Data_Create()
        {
            // On a new object every field starts as null, so each empty-string assignment counts
            // as a change and sets IsModify. That is why IsModify is reset at the end. Tag is not
            // set here and stays null.
            FieldName = string.Empty;
            
            CNFieldTitle = string.Empty;
            TWFieldTitle = string.Empty;
            ENFieldTitle = string.Empty;
            JPFieldTitle = string.Empty;
            KRFieldTitle = string.Empty;

            ModifyDTM = DateTime.Now;
            // This must come after every setter call above, or the new record would report itself
            // as modified.
            IsModify = false;
        }

        /// <summary>
        /// 装载指定xml的语言记录
        /// </summary>
        /// <param name="languageSetElements"></param>
        private void Data_Fetch(XElement languageSetElements)
        {
            //<ID FieldName="12009-log">
            XAttribute xa = languageSetElements.Attribute("FieldName");
            // A missing FieldName attribute gives an empty ID, which lookups can still match.
            if (xa != null)
                FieldName = xa.Value;
            else
                FieldName = string.Empty;


            //<CNFieldTitle>打印机不存在或无用</CNFieldTitle>
            XElement xe = languageSetElements.Element("CNFieldTitle");
            if (xe != null)
                CNFieldTitle = xe.Value;
            else
                CNFieldTitle = string.Empty;

            //<TWFieldTitle>Printer does not exist or not used</TWFieldTitle>
            xe = languageSetElements.Element("TWFieldTitle");
            if (xe != null)
                TWFieldTitle = xe.Value;
            else
                TWFieldTitle = string.Empty;

            //<ENFieldTitle>Printer does not exist or not used</ENFieldTitle>
            xe = languageSetElements.Element("ENFieldTitle");
            if (xe != null)
                ENFieldTitle = xe.Value;
            else
                ENFieldTitle = string.Empty;

            //<JPFieldTitle>Printer does not exist or not used</JPFieldTitle>
            xe = languageSetElements.Element("JPFieldTitle");
            if (xe != null)
                JPFieldTitle = xe.Value;
            else
                JPFieldTitle = string.Empty;

            //<KRFieldTitle>Printer does not exist or not used</KRFieldTitle>
            xe = languageSetElements.Element("KRFieldTitle");
            if (xe != null)
                KRFieldTitle = xe.Value;
            else
                KRFieldTitle = string.Empty;


            //<ModifyDTM>2014/1/16 19:53:40</ModifyDTM>
            xe = languageSetElements.Element("ModifyDTM");
            // DateTime.Parse uses the current culture and throws on text it cannot read. A missing
            // or empty element leaves ModifyDTM unchanged.
            if ((xe != null) && (!string.IsNullOrEmpty(xe.Value)))
                ModifyDTM = DateTime.Parse(xe.Value);


            // The setters above have just marked the record modified, so this marks a freshly
            // loaded record as unmodified.
            IsModify = false;
        }

        /// <summary>
        /// 保存指定xml的语言记录
        /// </summary>
        /// <param name="languageSetElements"></param>
        private void Data_Save(XElement languageSetElements)
        {
            // This appends one ID element to the given parent. The ModifyDTM element gets the XML
            // round-trip date format, which DateTime.Parse in Data_Fetch can read back.
            languageSetElements.Add(new XElement("ID",
                    new XAttribute("FieldName", FieldName),
                    new XElement("CNFieldTitle", CNFieldTitle),
                    new XElement("TWFieldTitle", TWFieldTitle),
                    new XElement("ENFieldTitle", ENFieldTitle),
                    new XElement("JPFieldTitle", JPFieldTitle),
                    new XElement("KRFieldTitle", KRFieldTitle),
                     new XElement("ModifyDTM", ModifyDTM)
                    ));
        }

        /// <summary>
        /// 外界调用接口，保存指定对象，并且实现对象数据和xml转换
        /// </summary>
        /// <param name="languageSetElements"></param>
        public override void Save(XElement languageSetElements)
        {
            // The caller passes the IDs element, and the list's Update presumably calls this once
            // for each record.
            Data_Save(languageSetElements);
        }
        #endregion
    }
}
