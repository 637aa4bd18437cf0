/*
 * Defines requests whose data travels as rows of string arrays, plus one flat request for a
 * call-task check naming personnel, stock location and source bill.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;


namespace ZenleRix.request
{
    /// <summary>
    /// All fields are strings, so ids arrive unparsed. JSON member names follow the field names, so
    /// the lower-case calltype and sourcebillparamtype keys are matched as written.
    /// </summary>
    public class WMS_CheckCallProjectTask : BaseRequest
    {
        public string PersonnelID;    //人员   
        public string StockID;    //仓位
        public string TaskType;     //叫料
        public string ProjectBillNo; //生产订单号
        public string SourceBillNo; //单证id = projectbillid  1数目
        public string SourceBillTypeID; //叫料单据类型=master类型 不需要调用 从数据库获取即可   20
        public string calltype;
        public string sourcebillparamtype;// 固定填写:'ProjectBillID'
    }

    /// <summary>
    /// Declares its own label instead of inheriting BaseLabelRequest; the constructor creates list
    /// empty.
    /// </summary>
    public class SubmitTableRequest : BaseRequest
    {

        public string label;        //验证码 token
        public List<string[]> list;       //多行列表显示

        public SubmitTableRequest()
        {
            list = new List<string[]>();
        }
    }

    /// <summary>
    /// Adds up to three row lists on top of the label fields; each list is null until set.
    /// </summary>
    public class SubmitTablesRequest : BaseLabelRequest
    {

        public List<string[]> list0;        //多行列表显示

        public List<string[]> list1;        //多行列表显示

        public List<string[]> list2;        //多行列表显示

    }

    /// <summary>
    /// Same idea as the list-based forms, but named table, in line with TableResponse.
    /// </summary>
    public class SubmitTableRequest2 : BaseLabelRequest
    {
        public List<string[]> table;        //多行列表显示
    }

    public class SubmitTablesRequest2 : BaseLabelRequest
    {
        public List<string[]> table0;        //多行列表显示

        public List<string[]> table1;        //多行列表显示

        public List<string[]> table2;        //多行列表显示
    }




    /// <summary>
    /// The constructor creates list empty, so code that uses the constructor can add rows without a
    /// null check.
    /// </summary>
    public class WMS_StorerCheckRequest : BaseRequest
    {
        public List<string[]> list;       //多行列表显示

        public WMS_StorerCheckRequest()
        {
            list = new List<string[]>();
        }
    }
}
