/*
 * Pairs a form module code with a data module code, in paged and unpaged forms. The paged form
 * inherits the two integer paging fields.
 */
using DBACCESS;

namespace ZenleRix.request
{
    public class TablePageRequest : BasePageRequest
    {
        public string FormModuleCode;   //表单模块代码，用于query
        public string DataModuleCode;   //数据模块代码，用于dataview
    }
    public class TableRequest: BaseRequest
    {
        public string FormModuleCode;   //表单模块代码，用于query
        public string DataModuleCode;   //数据模块代码，用于dataview
    }
}
