/*
 * Gathers shared string constants (data column names, language codes and text markers) in one
 * holder, and defines a serializable entity with one property per column of the operation audit
 * log. The two types are independent: the constants hold no state, and the entity is a plain data
 * carrier whose properties each read and write one private field. A log entry is built by setting
 * whichever properties apply. Nothing in the class fills in, checks or saves those values.
 */
using ExManagement;
using SQLAF;
using System;


namespace LgcPUB
{
    /// <summary>
    /// Every member is a const string. C# compiles const values into the assemblies that use them,
    /// so a changed value only reaches other assemblies after they are rebuilt.
    /// </summary>
    public class StringHelper
    {
        /// <summary>
        /// Each constant's value matches its name without the _FieldName_Const suffix. Code that
        /// reads or writes these columns through the constants depends on the values matching the
        /// real column names exactly.
        /// </summary>
        public const string CompanyID_FieldName_Const = "CompanyID";
        public const string UserID_FieldName_Const = "UserID";
        public const string AuditResult_FieldName_Const = "AuditResult";
        public const string OtherTableName_FieldName_Const = "OtherTableName";
        public const string FieldTitle_FieldName_Const = "FieldTitle";
        /// <summary>
        /// Each language-specific title name is a language code from the group below followed by
        /// the value of FieldTitle_FieldName_Const; for example "EN" + "FieldTitle" gives
        /// "ENFieldTitle". When a language is added, extend both groups together.
        /// </summary>
        public const string CNFieldTitle_FieldName_Const = "CNFieldTitle";
        public const string TWFieldTitle_FieldName_Const = "TWFieldTitle";
        public const string ENFieldTitle_FieldName_Const = "ENFieldTitle";
        public const string JPFieldTitle_FieldName_Const = "JPFieldTitle";
        public const string KRFieldTitle_FieldName_Const = "KRFieldTitle";
        public const string FieldName_FieldName_Const = "FieldName";
        public const string ShowFlag_FieldName_Const = "ShowFlag";
        public const string TableName_FieldName_Const = "TableName";
        public const string OtherKeyFlag_FieldName_Const = "OtherKeyFlag";
        public const string RowState_FieldName_Const = "RowState";
        public const string BillNo_FieldName_Const = "BillNo";
        public const string BillNoFieldName_FieldName_Const = "BillNoFieldName";
        public const string AuditResultName_FieldName_Const = "AuditResultName";
        public const string AllowUserModify_FieldName_Const = "AllowUserModify";
        public const string BillTypeID_FieldName_Const = "BillTypeID";
        public const string BillCheckerField_FieldName_Const = "BillCheckerField";

        public const string BillType_FieldName_Const = "BillType";
        public const string CheckTime_FieldName_Const = "CheckTime";
        public const string BillKey_FieldName_Const = "BillKey";
        public const string ModuleName_FieldName_Const = "ModuleName";
        public const string BillKeyList_FieldName_Const = "BillKeyList";
        public const string BillKeyConfigFields_FieldName_Const = "BillKeyConfigFields";
        public const string AllowNullOrEmpty_FieldName_Const = "AllowNullOrEmpty";

        /// <summary>
        /// Language codes are two uppercase letters, one for each per-language FieldTitle column
        /// above.
        /// </summary>
        public const string CN_Const = "CN";
        public const string TW_Const = "TW";
        public const string EN_Const = "EN";
        public const string JP_Const = "JP";
        public const string KR_Const = "KR";
        public const string DocumentElement_Const = "DocumentElement";
        /// <summary>
        /// The value holds quote and comma characters, so it is a text fragment to be joined into a
        /// larger string, not a column name.
        /// </summary>
        public const string XuNiField_Const = "'A', 'B'";//后面拼接字段：'A', 'B', CompanyID
        public const string GetLanNeedAuditBill_Const = "GetLan(NeedAuditBill)";//需要审核的单据
        /// <summary>
        /// The value ends in two underscores, so the text joined after it stays visibly separate.
        /// For example, the prefix followed by "ABC" gives "PrintExpandTable__ABC".
        /// </summary>
        public const string PrintExpandTableFlag_Const = "PrintExpandTable__";//打印扩展表，编码前配置

        /// <summary>
        /// 扩展模块编码开始标记++开发框架文档中的1.3.项目模块编码组成明细表
        /// </summary>
        public const string ExtendModuleCodeBegin_Const = "Extend@";//扩展模块编码开始标记++开发框架文档中的1.3.项目模块编码组成明细表。
    }
}

namespace LgcPUB
{
    #region 操作审计日志表
    /// <summary>
    /// 操作审计日志表实体类
    /// </summary>
    [Serializable]
    public class Sys_OperateLog
    {
        /// <summary>
        /// Sets no fields. A new instance has LogID 0, every string null and OperateDTM null until
        /// the caller assigns them.
        /// </summary>
        public Sys_OperateLog()
        { }
        #region Model
        /// <summary>
        /// Backing fields, one per log column. They are private so all access goes through the
        /// properties below.
        /// </summary>
        private long _logid;
        private string _companyid;
        private string _companycode;
        private string _companyname;
        private string _userid;
        private string _logcomputerusername;
        private string _username;
        private string _operatestate;
        private string _modulecode;
        private string _modulename;
        private string _logkeycontent;
        private string _logcontent;
        private string _logxmlcontent;
        private string _ipaddress;
        private string _hostname;
        /// <summary>
        /// Nullable, so an entry whose time was never assigned can be told apart from one holding a
        /// real DateTime.
        /// </summary>
        private DateTime? _operatedtm;
        /// <summary>
        /// 日志标识
        /// </summary>
        public long LogID
        {
            // Stores the value as given, with no range or uniqueness check. Because LogID defaults
            // to 0, an unassigned ID reads back as 0.
            set { _logid = value; }
            get { return _logid; }
        }
        /// <summary>
        /// 公司标识
        /// </summary>
        public string CompanyID
        {
            set { _companyid = value; }
            get { return _companyid; }
        }
        /// <summary>
        /// 公司编码
        /// </summary>
        public string CompanyCode
        {
            set { _companycode = value; }
            get { return _companycode; }
        }
        /// <summary>
        /// 公司名称
        /// </summary>
        public string CompanyName
        {
            set { _companyname = value; }
            get { return _companyname; }
        }
        /// <summary>
        /// 用户标识
        /// </summary>
        public string UserID
        {
            set { _userid = value; }
            get { return _userid; }
        }
        /// <summary>
        /// 登录电脑的用户名：如administrator
        /// </summary>
        public string LogComputerUserName
        {
            set { _logcomputerusername = value; }
            get { return _logcomputerusername; }
        }
        /// <summary>
        /// 用户名：如sysmaster->系统管理员
        /// </summary>
        public string UserName
        {
            set { _username = value; }
            get { return _username; }
        }
        /// <summary>
        /// 操作状态：1  添加，2  修改，3删除，4  模块进入，5  模块退出,6  报表打印, 7 导入，8 导出，9 凭证引用，10 版权验证
        /// </summary>
        public string OperateState
        {
            // The operation code is kept as a string, so a code is stored as text such as "2". The
            // setter does not check it against the codes listed in the summary.
            set { _operatestate = value; }
            get { return _operatestate; }
        }
        /// <summary>
        /// 模块编码：如XTMM00,
        /// </summary>
        public string ModuleCode
        {
            // Any string is accepted. No format such as the example in the summary is enforced
            // here.
            set { _modulecode = value; }
            get { return _modulecode; }
        }
        /// <summary>
        /// 模块名称：如系统管理
        /// </summary>
        public string ModuleName
        {
            set { _modulename = value; }
            get { return _modulename; }
        }
        /// <summary>
        /// 关键内容：如贷款申请
        /// </summary>
        public string LogKeyContent
        {
            set { _logkeycontent = value; }
            get { return _logkeycontent; }
        }
        /// <summary>
        /// 日志内容
        /// </summary>
        public string LogContent
        {
            set { _logcontent = value; }
            get { return _logcontent; }
        }
        /// <summary>
        /// XML路径
        /// </summary>
        public string LogXMLContent
        {
            // The value is stored as plain text. Nothing in this class parses it or opens it as a
            // path.
            set { _logxmlcontent = value; }
            get { return _logxmlcontent; }
        }
        /// <summary>
        /// 操作电脑的IP
        /// </summary>
        public string IPAddress
        {
            set { _ipaddress = value; }
            get { return _ipaddress; }
        }
        /// <summary>
        /// 操作电脑的机号
        /// </summary>
        public string HostName
        {
            set { _hostname = value; }
            get { return _hostname; }
        }
        /// <summary>
        /// 操作时间
        /// </summary>
        public DateTime? OperateDTM
        {
            // Not filled automatically with the current time. The entry's time stays null unless a
            // caller sets it.
            set { _operatedtm = value; }
            get { return _operatedtm; }
        }
        #endregion Model

    }
    #endregion
}
