using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Xml.Schema;
using System.Data;

namespace BrivoVio.Model
{
    /// <summary>
    /// Query result; a failed query sets IsOK to false and leaves table null.
    /// </summary>
    public class TableModel : BaseModel
    {
        /// <summary>
        /// 数据表信息
        /// </summary>
        public DataTable table;

        /// <summary>
        /// 数据表集信息
        /// </summary>
        public DataSet ds;

        /// <summary>
        /// 单据pb模式，上下滑动。右滑查看明细
        /// </summary>
        public bool IsCut;

        /// <summary>
        /// 单据总数量
        /// </summary>
        public int TotalCount;
    }

    public class URInBoxDetail
    {
        public List<BoxDetail> ListBoxDetail;

        /// <summary>
        /// 公司ID
        /// </summary>
        public string CompanyID = "";

        /// <summary>
        /// 收货单ID
        /// </summary>
        public string BillNo = "";

        /// <summary>
        /// 收货类型
        /// </summary>
        public string ReceiptType = "";

        /// <summary>
        /// 人员ID
        /// </summary>
        public string PersonnelID = "";

        /// <summary>
        /// 箱码
        /// </summary>
        public string BoxCode = "";

        /// <summary>
        /// 收货规则
        /// </summary>
        public string InRule = "5";

    }

    public class BoxDetail
    {
        /// <summary>
        /// 明细条码
        /// </summary>
        public string Barcode = "";

        /// <summary>
        /// 数量
        /// </summary>
        public int Qty = 0;
    }

    /// <summary>
    /// isNeetSowing defaults to 1, so a box is treated as needing sowing unless the client sends 0.
    /// </summary>
    public class URCheckBoxDetail
    {
        public List<BoxDetail> ListBoxDetail;
        public string CompanyID = "";
        public string WaveBillNo = "";
        public string SowingNo = "";
        public string BoxCode = "";
        public string BoxSize = "";
        public string BoxWeight = "";
        public string PersonnelID = "";
        public int isNeetSowing = 1;
    }

   

    /// <summary>
    /// 调用WebService用户权限
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "")]
    public class XMLInfo
    {
        /// <summary>
        /// 第三方系统账号
        /// </summary>
        [DataMember]
        public string sysAccount;

        /// <summary>
        /// 第三方系统密码
        /// </summary>
        [DataMember]
        public string passWord;

        /// <summary>
        /// 授权码
        /// </summary>
        [DataMember]
        public string appKey;

        /// <summary>
        /// 单据类型：入库0 、出库1、调拨单2
        /// </summary>
        [DataMember]
        public string businessType;

        /// <summary>
        /// 第三方单号
        /// </summary>
        [DataMember]
        public string billNoAmount;
    }

    /// <summary>
    /// 单据尺码表（兼容尺码单身和尺码单头的字段）
    /// </summary>
    public class WMS_MatSize
    {
        /// <summary>
        /// All fields are strings apart from Qty, so they can hold values from either the size body
        /// or the size header.
        /// </summary>
        public string CompanyID;
        public string BillNo;
        public string Sequence;
        public string MaterialID;
        public string SizeID;
        public int Qty;
    }

    /// <summary>
    /// IsOK starts as true; a method that never sets it on success still reports success.
    /// </summary>
    public class BaseModel
    {
        /// <summary>
        /// 判断是否成功
        /// </summary>
        public bool IsOK = true;

        /// <summary>
        /// 是否询问
        /// </summary>
        public bool IsAsk = false;

        /// <summary>
        /// 提示信息
        /// </summary>
        public string Msg = "";

        /// <summary>
        /// 返回多条提示信息
        /// </summary>
        public List<string> MsgList = new List<string>();

    }


    /// <summary>
    /// 公司信息
    /// </summary>
    public class Company : BaseModel
    {
        public string CompanyID;

        public string CompanyCode;

        public string CompanyName;

        /// <summary>
        /// 公司简称
        /// </summary>
        public string ShortName;

        /// <summary>
        /// 公司全称
        /// </summary>
        public string FullName;


    }
}
