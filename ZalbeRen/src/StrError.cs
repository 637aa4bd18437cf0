/*
 * Holds shared Chinese message constants for missing parameters, failed service calls and empty
 * query results.
 */
namespace ZalbeRen
{
    public class StrError
    {
        public const string StrParamIsNullOrLack = "缺少参数或参数为空!";
        public const string StrRequirementParamIsNull = "必填参数不能为空!";

        public const string StrInvokeServiceFailedFor = "调用服务失败: ";
        public const string StrQueryResultIsNull = "没有查询到数据!";

    }
}
