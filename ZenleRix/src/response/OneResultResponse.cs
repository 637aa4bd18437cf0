/*
 * Adds one string result to the common response fields.
 */
using System.ServiceModel;
using System.ServiceModel.Web;


namespace ZenleRix.response
{
    public class OneResultResponse : BaseResponse
    {
        public string result;
    }
}
