/*
 * Adds two integer paging fields to the common request; both are 0 when omitted.
 */
using System.ServiceModel;
using System.ServiceModel.Web;

namespace ZenleRix.request
{
    public class BasePageRequest : BaseRequest
    {
        public int IndexStart;    //代表请求页码
        public int IndexEnd;    //每页显示数量
    }
}
