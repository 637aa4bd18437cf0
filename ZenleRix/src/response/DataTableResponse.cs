/*
 * Defines two single-table responses with a total count and string-array rows. Only
 * DataTableResponse has IsCut, which defaults to false.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace ZenleRix.response
{
    public class DataTableResponse : BaseResponse
    {
        public int totalCount;
        public List<string[]> list;
        public bool IsCut = false;
    }
    public class BillDataResponse : BaseResponse
    {
        public int totalCount;
        public List<string[]> list;
    }
}
