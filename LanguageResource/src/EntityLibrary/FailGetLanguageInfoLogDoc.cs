/*
 * Keeps a log of lookups that found no language text, one entry per ID and tag, and stores it as
 * an XML document. GetFailGetLanguageInfoLogDoc loads the document from its resolved file path, or
 * builds an empty one. Next to the live FGLInfoList it holds three more lists: a cloned snapshot
 * of the last saved state, the entries deleted since then, and a list that GetChanges fills.
 * WriteLog adds or updates an entry and saves the whole document straight away. Save writes the
 * XML, then resets the snapshot, clears the deleted list and clears the changes list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using LanguageResource.Enums;
using LanguageResource.Common;
using LanguageResource.IBLL;
using LanguageResource.EntityLibrary;
namespace LanguageResource.EntityLibrary
{
    /// <summary>
    /// 获取WPF读取资源语言无值记录的文档类
    /// </summary>
    [Serializable]
    public class FailGetLanguageInfoLogDoc : BaseModel<FailGetLanguageInfoLogDoc>
    {
        #region Private variable
        /// <summary>
        /// 是否从资源档的值读取
        /// </summary>
        private bool _isNullThenGetFromResource;
        /// <summary>
        /// 是否写日志
        /// </summary>
        private bool _isWriteLog;
        #endregion

        #region constructor
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="name"></param>
        private FailGetLanguageInfoLogDoc(string name)
        {
            // Data_Create builds the four empty lists but leaves Name alone, so Name is set
            // afterwards. ReadProperty is not called on this path, so both flags stay false and
            // WriteLog returns at once on a document made this way.
            Data_Create();
            Name = name;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="xdSource"></param>
        /// <param name="_fileName"></param>
        private FailGetLanguageInfoLogDoc(XDocument xdSource, string _fileName)
        {
            // ReadProperty runs only in this loading constructor. FileName is set after Data_Fetch
            // to the resolved path, so a later Save writes back to the file this document was read
            // from, or is meant to be created at.
            ReadProperty();
            Data_Fetch(xdSource);

            FileName = _fileName;
        }
        #endregion

        #region static function
        /// <summary>
        /// An exception thrown during construction is swallowed and the caller gets null.
        /// </summary>
        public static FailGetLanguageInfoLogDoc NewFailGetLanguageInfoLogDoc(string name)
        {
            try
            {
                return new FailGetLanguageInfoLogDoc(name);
            }
            catch
            { }
            return null;
        }

        public static FailGetLanguageInfoLogDoc GetFailGetLanguageInfoLogDoc(string name)
        {
            try
            {
                // The bare name is turned into a full path first, and both the existence check and
                // FileName use that path.
                string filename = FileNamePath.GetSavePathFileName(name);
                XDocument xdSource = null;
                //如果文档存在，填充xdSource
                if (File.Exists(filename))
                {
                    xdSource = Global.GetReportXDocument(filename);
                }
                else//如果文档不存在，填充xdSource为空文档
                {
                    // With no file on disk, this produces a Language root that has a Name
                    // attribute and no IDs element. Data_Fetch then reads the name and an empty
                    // list, and FileName still points at the missing path, so the first Save
                    // creates the file there.
                    xdSource = LanguageInfoDoc.NewLanguageInfoDoc(name).GetNewXDocument();
                }
                return new FailGetLanguageInfoLogDoc(xdSource, filename);
            }
            catch
            { }
            // On any load failure this falls back to a fresh in-memory document, which leaves
            // FileName null.
            return NewFailGetLanguageInfoLogDoc(name);
        }
        #endregion

        #region properties
        /// <summary>
        /// 获取档名称
        /// </summary>
        public string Name
        {
            get;
            set;
        }
        /// <summary>
        /// 获取档的完整路径
        /// </summary>
        public string FileName
        {
            get;
            set;
        }
        /// <summary>
        /// 获取语言无值的信息记录集合
        /// </summary>
        public FailGetLanguageInfoList FGLInfoList
        {
            get;
            set;
        }
        /// <summary>
        /// 获取语言无值记录原始集集合
        /// </summary>
        public FailGetLanguageInfoList OriginalFGLInfoList
        {
            get;
            set;
        }
        /// <summary>
        /// 当前集合中被删除的获取语言无值记录集合
        /// </summary>
        public FailGetLanguageInfoList DeletedFGLInfoList
        {
            get;
            set;
        }
        /// <summary>
        /// 当前集合中获取语言无值记录集合的三种状态
        /// </summary>
        public FailGetLanguageInfoList ChangedFGLInfoList
        {
            get;
            set;
        }
        #endregion

        #region interface function
        /// <summary>
        /// 创建一个新的档
        /// </summary>
        [RunLocal]
        protected override void Data_Create()
        {
            FGLInfoList = FailGetLanguageInfoList.NewFailGetLanguageInfoList();
            ChangedFGLInfoList = FailGetLanguageInfoList.NewFailGetLanguageInfoList();
            // FGLInfoList must already be assigned before it is cloned. OriginalFGLInfoList is the
            // copy that RejectChanges later restores from.
            OriginalFGLInfoList = FGLInfoList.Clone();
            DeletedFGLInfoList = FailGetLanguageInfoList.NewFailGetLanguageInfoList();
        }

        /// <summary>
        /// 装载指定xml的档
        /// </summary>
        /// <param name="xdSource"></param>
        private void Data_Fetch(XDocument xdSource)
        {
            // A document with no root makes rootElements null, so the next line throws. Inside
            // GetFailGetLanguageInfoLogDoc that exception is caught, and the method falls back to
            // a new document.
            XElement rootElements = xdSource.Root;
            XElement languageSetElements = rootElements.Element("IDs");
            XAttribute xa = rootElements.Attribute("Name");
            if (xa != null)
                Name = xa.Value;
            else
                Name = string.Empty;
            if (languageSetElements != null)
                //语言无值记录集合实体从数据表中装入记录时，调用语言无值信息集合类装入数据方法
                FGLInfoList = FailGetLanguageInfoList.GetFailGetLanguageInfoList(languageSetElements);
            else
                FGLInfoList = FailGetLanguageInfoList.NewFailGetLanguageInfoList();

            // Right after loading, the snapshot matches the loaded entries, and the deleted and
            // changes lists start empty.
            OriginalFGLInfoList = FGLInfoList.Clone();
            DeletedFGLInfoList = FailGetLanguageInfoList.NewFailGetLanguageInfoList();
            ChangedFGLInfoList = FailGetLanguageInfoList.NewFailGetLanguageInfoList();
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
        public FailGetLanguageInfoLogDoc Save()
        {
            //获取XDocument对象
            XDocument xDocument = GetXDocument(false);
            //在具体的实地里根据需要转成xml、json、excel
            IFileReadWrite iFWR = FileReadWriteStrategyFactory.GetFileReadWriteStrategy();
            // The file is written before any bookkeeping changes. If WriteXmlFile throws, the
            // snapshot, deleted list and changes list keep their state from before the save.
            iFWR.WriteXmlFile(xDocument, FileName);
            // Mark that all content has been saved
            OriginalFGLInfoList = FGLInfoList.Clone();
            //Delete all deleted objects
            if (DeletedFGLInfoList != null)
                DeletedFGLInfoList.Clear();
            // ChangedFGLInfoList is created when the list is built or loaded;
            // GetChanges adds to it.
            if (ChangedFGLInfoList != null)
                ChangedFGLInfoList.Clear();

            return this;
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
                XDocument xd = new XDocument(
                                        new XDeclaration("1.0", "utf-8", "yes"),
                                        new XElement("Language",
                                                        new XAttribute("Name", value),
                                                        new XAttribute(XNamespace.Xmlns + "xsi", "http://www.w3.org/2001/XMLSchema-instance"),
                                                        new XAttribute(XNamespace.Xmlns + "xsd", "http://www.w3.org/2001/XMLSchema")
                                        )
                                );
                //无值记录列表，不等于0，且是保存时，才更新XDocument对象
                if ((FGLInfoList.Count > 0) && (!isNew))
                {
                    // The IDs element is added only when saving with at least one entry. An empty
                    // log saves as a bare Language root, which Data_Fetch reads back as an empty
                    // list.
                    languageInfosElement = new XElement("IDs");
                    xd.Root.Add(languageInfosElement);
                    //调子对象,让子对象会自己更新XDocument对象
                    FGLInfoList.Update(languageInfosElement);
                }
                return xd;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 图层状态管理，复制所有新值覆盖上次保存的旧值
        /// </summary>
        public void AcceptChanges()
        {
            // Mark that all content has been saved
            OriginalFGLInfoList = FGLInfoList.Clone();
            //Delete all deleted objects
            DeletedFGLInfoList = FailGetLanguageInfoList.NewFailGetLanguageInfoList();
        }

        /// <summary>
        /// 图层状态管理，复制上次保存的旧值覆盖所有新值
        /// </summary>
        public void RejectChanges()
        {
            // The live list is rebuilt from a clone, so later edits cannot change the saved
            // snapshot. ChangedFGLInfoList is left as it is.
            FGLInfoList = OriginalFGLInfoList.Clone();
            //Delete all deleted objects
            DeletedFGLInfoList = FailGetLanguageInfoList.NewFailGetLanguageInfoList();
        }

        /// <summary>
        /// 删除指定无值记录
        /// </summary>
        /// <param name="fli"></param>
        public void Delete(FailGetLanguageInfo fli)
        {
            // The entry is tagged Deleted and moved from the live list to DeletedFGLInfoList. That
            // is where GetChanges and GetChanges(Deleted) find it until Save or AcceptChanges
            // empties the list.
            fli.LanguageInfoVersion = FailGetLanguageInfoVersionEnum.Deleted;
            FGLInfoList.Remove(fli);
            DeletedFGLInfoList.Add(fli);
        }

        public FailGetLanguageInfoList GetChanges()
        {
            // This appends Current-version entries and then deleted entries to ChangedFGLInfoList
            // without clearing it first. Calling it twice before Save adds the same entries a
            // second time.
            GetFailLanguageInfoListForOriginal();
            //获取删除的记录
            GetFailLanguageInfoListForDeleted();

            //图层中取出修改的记录
            return ChangedFGLInfoList;
        }

        /// <summary>
        /// 从图层获取改变的
        /// </summary>
        /// <param name="fiv"></param>
        /// <returns></returns>
        public FailGetLanguageInfoList GetChanges(FailGetLanguageInfoVersionEnum fiv)
        {
            // Any other version value adds nothing and returns ChangedFGLInfoList unchanged.
            switch (fiv)
            {
                //取图层中原始的数据
                case FailGetLanguageInfoVersionEnum.Current:
                    GetFailLanguageInfoListForOriginal();
                    break;
                //获取删除的
                case FailGetLanguageInfoVersionEnum.Deleted:
                    GetFailLanguageInfoListForDeleted();
                    break;
            }
            //get changed failLanguageinfo from list
            return ChangedFGLInfoList;
        }

        //从图层获取原始的值
        private void GetFailLanguageInfoListForOriginal()
        {
            foreach (FailGetLanguageInfo fgli in FGLInfoList)
            {
                // Entries written through SetLanguageValueFromLog are tagged Original, so this
                // filter skips them.
                if (fgli.LanguageInfoVersion == FailGetLanguageInfoVersionEnum.Current)
                {
                    ChangedFGLInfoList.Add(fgli);
                }
            }
        }
        //从图层获取删除的值
        private void GetFailLanguageInfoListForDeleted()
        {
            foreach (FailGetLanguageInfo fgli in DeletedFGLInfoList)
            {
                ChangedFGLInfoList.Add(fgli);
            }
        }

        /// <summary>
        /// 从配置档来读取制定值
        /// </summary>
        private void ReadProperty()
        {
            try
            {
                // Each flag is read on its own. If reading one throws, only that flag falls back
                // to true.
                _isNullThenGetFromResource = ConstantsValueHelper.IsNullThenGetFromResourceConst;
            }
            catch
            {
                _isNullThenGetFromResource = true;
            }
            try
            {
                _isWriteLog = ConstantsValueHelper.IsWriteLogConst;
            }
            catch
            {
                _isWriteLog = true;
            }
        }


        /// <summary>
        /// 写制定的日志到图层
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="infoID"></param>
        /// <param name="infoDesc"></param>
        public void WriteLog(string tag, string infoID, string infoDesc)
        {
            //如果为资源档中的值为null时，则从资源档中写到语言无值记录档
            try
            {
                //如果不写日志，直接退出
                if (!IsWriteLog)
                    return;
                // A null description is stored as an empty string, so the entry's language title
                // is never set to null here.
                if (infoDesc == null)
                    infoDesc = string.Empty;
                //如果id已存在，则修改其记录信息
                if (FGLInfoList.Exist(infoID, tag))
                {
                    //更新已记录的日志
                    FailGetLanguageInfo fgli = FGLInfoList[infoID, tag];
                    // An entry that already matches this ID and tag is overwritten in place, so
                    // repeated misses for the same key never create duplicates.
                    SetLanguageValueFromLog(fgli, tag, infoID, infoDesc);
                }
                else//如果id在资源档不存在，则加入到当前集合记录档中
                {
                    FailGetLanguageInfo fgli = FailGetLanguageInfo.NewFailGetLanguageInfo();
                    SetLanguageValueFromLog(fgli, tag, infoID, infoDesc);
                    FGLInfoList.Add(fgli);
                }
                // Every logged miss rewrites the whole file. Any exception, including one from
                // Save, is swallowed, so logging never fails the caller.
                Save();
            }
            catch
            { }
        }

        /// <summary>
        /// 根据当前语言环境来设置语言无值文档记录集合对应语言环境的字段
        /// </summary>
        /// <param name="fgli"></param>
        /// <param name="tag"></param>
        /// <param name="infoID"></param>
        /// <param name="infoDesc"></param>
        private void SetLanguageValueFromLog(FailGetLanguageInfo fgli, string tag, string infoID, string infoDesc)
        {
            fgli.FieldName = infoID;
            fgli.Tag = tag;
            //根据当前语言环境来设置语言无值文档记录集合对应语言环境的字段
            switch (Global.SystemLanguage)
            {
                // Any code other than TW, EN, JP or KR, null included, writes the CN title. On an
                // existing entry, only the title for the current language changes and the other
                // four keep their values.
                case "CN":
                default:
                    fgli.CNFieldTitle = infoDesc;
                    break;
                case "TW":
                    fgli.TWFieldTitle = infoDesc;
                    break;
                case "EN":
                    fgli.ENFieldTitle = infoDesc;
                    break;
                case "JP":
                    fgli.JPFieldTitle = infoDesc;
                    break;
                case "KR":
                    fgli.KRFieldTitle = infoDesc;
                    break;
            }
            fgli.ModifyDTM = DateTime.Now;
            fgli.OperateTime = DateTime.Now;
            fgli.Remark = string.Empty;
            fgli.IsSelect = false;
            // Tagging the entry Original keeps it out of GetChanges(Current).
            fgli.LanguageInfoVersion = FailGetLanguageInfoVersionEnum.Original;
        }


        /// <summary>
        /// The live list is emptied and saved, so the file ends up with no IDs element.
        /// DeletedFGLInfoList is not touched, and errors are swallowed.
        /// </summary>
        public void ClearLog()
        {
            try
            {
                FGLInfoList.Clear();
                Save();
            }
            catch
            { }
        }
        #endregion
        #region public variable

        /// <summary>
        /// 是否从资源档的值读取
        /// </summary>
        public bool IsNullThenGetFromResource
        {
            get
            {
                // This is true only after ReadProperty has run. Documents built by
                // NewFailGetLanguageInfoLogDoc always report false.
                return _isNullThenGetFromResource;
            }
        }

        /// <summary>
        /// 是否写日志
        /// </summary>
        public bool IsWriteLog
        {
            get
            {
                return _isWriteLog;
            }
        }
        #endregion
    }
}
