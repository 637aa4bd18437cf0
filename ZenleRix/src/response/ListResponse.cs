/*
 * Generic response with a typed list that the constructor creates empty.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace ZenleRix.response
{
    public class ListResponse<T> : BaseResponse
    {
        public List<T> list;

        public ListResponse()
        {
            list = new List<T>();
        }

    }
}
