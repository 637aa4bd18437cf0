/*
 * Defines three requests keyed by ModuleCode. They cover a paged master list narrowed by a SQL
 * fragment, the details of one bill, and a list of InvMoveSize entries for a quantity update.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using BrivoVio.Model;

namespace ZenleRix.request
{
    public class InvMoveMasterListRequest : BasePageRequest
    {
        public string ModuleCode;   //根据不同的单据类型，模块代码不同
        public string SqlFilter;    //过滤条件，以and开始
    }

    public class InvMoveDetailInfoRequest : BaseRequest
    {
        public string ModuleCode;   //根据不同的单据类型，模块代码不同
        public string BillNo;   //单据号
    }

    public class InvMoveUpdateQtyRequest:BaseRequest
    {
        public string ModuleCode;   //根据不同的单据类型，模块代码不同
        public List<InvMoveSize> list;
    }
}
