/*
 * Defines the common fields that every request here extends: company, user, API key and session
 * key, which BasRequestCheck requires to be non-blank, plus two reserved remarks. ListRequest<T>
 * adds a typed list that its constructor creates empty.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace ZenleRix.request
{
    /// <summary>
    /// BaseRequest添加属性字段
    /// </summary>
    public class BaseRequest
    {
        public string CompanyID;    //公司ID
        public string UserID;           //账套，用户代码
        public string APIKey;           //机器码串
        public string SessionKey;       //登录会话的记号
        public string Remark1;      // 保留备用
        public string Remark2;      // 保留备用
    }
    /// <summary>
    /// 列表形式
    /// </summary>
    public class ListRequest<T> : BaseRequest
    {
        public List<T> list;
        public ListRequest()
        {
            list = new List<T>();
        }

    }
}
