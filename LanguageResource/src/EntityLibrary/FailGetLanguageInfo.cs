/*
 * Holds one field's titles in five languages plus a tag, and moves them to and from an XML element
 * named ID. Instances come only from the two factories: NewFailGetLanguageInfo fills defaults
 * through Data_Create, and GetFailGetLanguageInfo reads an element through Data_Fetch. On a real
 * change, the property setters normalize input, set IsModify and mark the version Current, while
 * both loading paths end with IsModify false. Save writes the element back through Data_Save,
 * using the same names Data_Fetch reads, so a saved item can be loaded again.
 */
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using System;
using LanguageResource.Common;
using LanguageResource.Enums;
using System.Xml.Linq;

namespace LanguageResource.EntityLibrary
{
    /// <summary>
    /// 获取语言信息失败信息<br/>
    /// </summary>
    [Serializable()]
    public class FailGetLanguageInfo : BaseModel<FailGetLanguageInfo>
    {
        #region 公共属性

        #region Member Variables

        /// <summary>
        /// Kept in memory only; neither Data_Fetch nor Data_Save touches it.
        /// </summary>
        private bool _isSelect;
        private string _tag;
        private string _fieldName;
        private string _cnFieldTitle;
        private string _twFieldTitle;
        private string _enFieldTitle;
        private string _jpFieldTitle;
        private string _krFieldTitle;
        /// <summary>
        /// Stays null after Data_Fetch when the source element has no OperateTime value, because
        /// that path never runs Data_Create.
        /// </summary>
        private DateTime? _operateTime;
        private string _remark;

        /// <summary>
        /// Becomes Current after any tracked setter change and Original right after loading from
        /// XML. Data_Create does not assign it.
        /// </summary>
        private FailGetLanguageInfoVersionEnum _languageInfoVersion;


        #endregion

        /// <summary>
        /// Gets or sets IsSelect
        /// </summary>
        public bool IsSelect
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this._isSelect; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Tracking fires only when the value differs, so assigning the same value leaves
                // IsModify and the version as they were.
                if (!this._isSelect.Equals(value))
                {
                    this._isSelect = value;
                    IsModify = true;
                    _languageInfoVersion = FailGetLanguageInfoVersionEnum.Current;
                }
            }
        }

        /// <summary>
        /// Gets or sets Tag
        /// </summary>
        public string Tag
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this._tag; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Null is stored as an empty string. Together with the two loading paths, which
                // also assign empty strings, this keeps FieldName and Tag non-null, and the list's
                // Trim-based lookups rely on that.
                if (value == null) value = string.Empty;
                // Ordinal comparison, so a change in letter case alone counts as a change and
                // marks the entity modified.
                if (this._tag != value)
                {
                    this._tag = value;
                    IsModify = true;
                    _languageInfoVersion = FailGetLanguageInfoVersionEnum.Current;
                }
            }
        }

        /// <summary>
        /// Gets or sets FieldName
        /// </summary>
        public string FieldName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this._fieldName; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (value == null) value = string.Empty;
                if (this._fieldName != value)
                {
                    this._fieldName = value;
                    IsModify = true;
                    _languageInfoVersion = FailGetLanguageInfoVersionEnum.Current;
                }
            }
        }

        /// <summary>
        /// 简体字段中文标题
        /// </summary>
        public string CNFieldTitle
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this._cnFieldTitle; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (value == null) value = string.Empty;
                if (this._cnFieldTitle != value)
                {
                    this._cnFieldTitle = value;
                    IsModify = true;
                    _languageInfoVersion = FailGetLanguageInfoVersionEnum.Current;
                }
            }
        }

        /// <summary>
        /// 繁体字段中文标题
        /// </summary>
        public string TWFieldTitle
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this._twFieldTitle; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (value == null) value = string.Empty;
                if (this._twFieldTitle != value)
                {
                    this._twFieldTitle = value;
                    IsModify = true;
                    _languageInfoVersion = FailGetLanguageInfoVersionEnum.Current;
                }
            }
        }

        /// <summary>
        /// 英文字段中文标题
        /// </summary>
        public string ENFieldTitle
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this._enFieldTitle; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (value == null) value = string.Empty;
                if (this._enFieldTitle != value)
                {
                    this._enFieldTitle = value;
                    IsModify = true;
                    _languageInfoVersion = FailGetLanguageInfoVersionEnum.Current;
                }
            }
        }

        /// <summary>
        /// 日文字段中文标题
        /// </summary>
        public string JPFieldTitle
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this._jpFieldTitle; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (value == null) value = string.Empty;
                if (this._jpFieldTitle != value)
                {
                    this._jpFieldTitle = value;
                    IsModify = true;
                    _languageInfoVersion = FailGetLanguageInfoVersionEnum.Current;
                }
            }
        }

        /// <summary>
        /// 韩文字段中文标题
        /// </summary>
        public string KRFieldTitle
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this._krFieldTitle; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (value == null) value = string.Empty;
                if (this._krFieldTitle != value)
                {
                    this._krFieldTitle = value;
                    IsModify = true;
                    _languageInfoVersion = FailGetLanguageInfoVersionEnum.Current;
                }
            }
        }

        /// <summary>
        /// Gets or sets OperateTime
        /// </summary>
        public DateTime? OperateTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this._operateTime; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // A null value is replaced by the current time, so this property cannot be cleared
                // through the setter. A change sets IsModify but leaves the version untouched.
                if (!value.HasValue) value = DateTime.Now;
                if (!this._operateTime.Equals(value))
                {
                    this._operateTime = value;
                    IsModify = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets Remark
        /// </summary>
        public string Remark
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this._remark; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Remark changes are stored without setting IsModify or the version, and Data_Save
                // does not write Remark.
                if (value == null) value = string.Empty;
                if (this._remark != value)
                {
                    this._remark = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets LanguageInfoVersion
        /// </summary>
        public FailGetLanguageInfoVersionEnum LanguageInfoVersion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._languageInfoVersion;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Assigning a different version through the property also marks the entity
                // modified.
                if (!this._languageInfoVersion.Equals(value))
                {
                    this._languageInfoVersion = value;
                    IsModify = true;
                }
            }
        }

        #endregion

        #region 构造函数和创建、获取方法

        /// <summary>
        /// 实例化对象(默认构造函数)
        /// </summary>
        private FailGetLanguageInfo()
        {
            // Used for new entries; Tag starts empty here until it is assigned.
            Data_Create();
        }

        private FailGetLanguageInfo(XElement failLanguageSetElements)
        {
            // Only Data_Fetch runs here, not Data_Create, so every value comes from the element or
            // from Data_Fetch's own fallbacks.
            Data_Fetch(failLanguageSetElements);
        }
        #region 创建

        /// <summary>
        /// 创建对象
        /// </summary>
        /// <returns></returns>
        public static FailGetLanguageInfo NewFailGetLanguageInfo()
        {
            // The only way to obtain an empty entry, since both constructors are private.
            return new FailGetLanguageInfo();
        }
        #endregion

        #region 获取

        /// <summary>
        /// 获取
        /// </summary>
        /// <param name="failLanguageSetElements"></param>
        /// <returns></returns>
        public static FailGetLanguageInfo GetFailGetLanguageInfo(XElement failLanguageSetElements)
        {
            // Builds an entry from an ID element in the shape Data_Save produces.
            return new FailGetLanguageInfo(failLanguageSetElements);
        }
        #endregion

        #endregion

        #region 设置默认值

        /// <summary>
        /// 设置默认值
        /// </summary>
        protected override void Data_Create()
        {
            // Fields are written directly rather than through the setters, so no change tracking
            // happens while defaults are set.
            _tag = string.Empty;
            _fieldName = string.Empty;
            _cnFieldTitle = string.Empty;
            _twFieldTitle = string.Empty;
            _enFieldTitle = string.Empty;
            _jpFieldTitle = string.Empty;
            _krFieldTitle = string.Empty;
            // ModifyDTM goes through the base property, whose setter does no change tracking.
            ModifyDTM = DateTime.Now;
            _operateTime = DateTime.Now;
            // A new entry starts unmodified, even though its creation and operate times are set.
            IsModify = false;
        }

        #endregion

        #region Data 操作 String
        /// <summary>
        /// 获取实体
        /// </summary>
        /// <param name="languageSetElements"></param>
        private void Data_Fetch(XElement languageSetElements)
        {
            // Tag is read from an attribute of the element and the other values from child
            // elements; each missing node gives an empty string.
            XAttribute tagElements = languageSetElements.Attribute("Tag");
            if (tagElements != null)
            {
                _tag = tagElements.Value;
            }
            else
            {
                _tag = string.Empty;
            }

            XElement fieldNameElements = languageSetElements.Element("FieldName");
            if (fieldNameElements != null)
            {
                _fieldName = fieldNameElements.Value;
            }
            else
            {
                _fieldName = string.Empty;
            }

            XElement cnFieldTitleElements = languageSetElements.Element("CNFieldTitle");
            if (cnFieldTitleElements != null)
            {
                _cnFieldTitle = cnFieldTitleElements.Value;
            }
            else
            {
                _cnFieldTitle = string.Empty;
            }

            XElement twFieldTitleElements = languageSetElements.Element("TWFieldTitle");
            if (twFieldTitleElements != null)
            {
                _twFieldTitle = twFieldTitleElements.Value;
            }
            else
            {
                _twFieldTitle = string.Empty;
            }

            XElement enFieldTitleElements = languageSetElements.Element("ENFieldTitle");
            if (enFieldTitleElements != null)
            {
                _enFieldTitle = enFieldTitleElements.Value;
            }
            else
            {
                _enFieldTitle = string.Empty;
            }

            XElement jpFieldTitleElements = languageSetElements.Element("JPFieldTitle");
            if (jpFieldTitleElements != null)
            {
                _jpFieldTitle = jpFieldTitleElements.Value;
            }
            else
            {
                _jpFieldTitle = string.Empty;
            }

            XElement krFieldTitleElements = languageSetElements.Element("KRFieldTitle");
            if (krFieldTitleElements != null)
            {
                _krFieldTitle = krFieldTitleElements.Value;
            }
            else
            {
                _krFieldTitle = string.Empty;
            }

            XElement operateTime = languageSetElements.Element("OperateTime");
            // An absent or empty OperateTime element is skipped and leaves _operateTime null. For
            // example, the empty <OperateTime /> that Data_Save writes for a null time reloads as
            // null.
            if (operateTime != null && !string.IsNullOrEmpty(operateTime.Value))
            {
                // Goes through the setter, which sets IsModify to true; the reset further down
                // undoes that. DateTime.Parse uses the current culture and throws FormatException
                // on unreadable text.
                OperateTime = DateTime.Parse(operateTime.Value);
            }

            // ModifyDTM is not stored in the XML, so each load stamps the time of loading.
            ModifyDTM = DateTime.Now;

            _remark = string.Empty;

            // Has to come after the OperateTime assignment, whose setter marks the entity
            // modified.
            IsModify = false;

            // Assigned to the field rather than the property, so marking the version Original does
            // not set IsModify.
            _languageInfoVersion = FailGetLanguageInfoVersionEnum.Original;
        }
        #endregion

        #region 保存数据
        /// <param name="languageSetElements"></param>
        private void Data_Save(XElement languageSetElements)
        {
            // Appends a new ID element to the given parent without replacing anything, so saving
            // twice into the same parent gives two entries. OperateTime is written with LINQ to
            // XML's DateTime formatting, which DateTime.Parse reads back, and a null time becomes
            // an empty element.
            languageSetElements.Add(new XElement("ID",
                                                new XAttribute("Tag", Tag),
                                                new XElement("FieldName", FieldName),
                                                new XElement("CNFieldTitle", CNFieldTitle),
                                                new XElement("TWFieldTitle", TWFieldTitle),
                                                new XElement("ENFieldTitle", ENFieldTitle),
                                                new XElement("JPFieldTitle", JPFieldTitle),
                                                new XElement("KRFieldTitle", KRFieldTitle),
                                          new XElement("OperateTime", OperateTime)
                                                )
                                                );
        }
        #endregion

        #region 保存
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="languageSetElements"></param>
        public override void Save(XElement languageSetElements)
        {
            // Appends regardless of IsModify, so unchanged entries are written as well.
            Data_Save(languageSetElements);
        }

        #endregion
    }


}
