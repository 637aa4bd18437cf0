/*
 * Adds a total row count to the common response for paging.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using DBACCESS;

namespace ZenleRix.response
{
    public class BasePageResponse : BaseResponse
    {
        public int totalCount; //总行数
    }
}
