namespace BrivoVio
{
    /// <summary>
    /// 错误信息
    /// </summary>
    public static class ErrorInfo
    {
        /// <summary>
        /// 成功
        /// </summary>
        public const string Success = "1";

        /// <summary>
        /// 参数不全
        /// </summary>
        public const string StrParamIsNullOrLack = "参数为空或缺少";

        /// <summary>
        /// 必填参数为空
        /// </summary>
        public const string StrRequirementParamIsNull = "必填参数不能为空";

        /// <summary>
        /// 调用服务失败
        /// </summary>
        public const string StrInvokeServiceFailedFor = "调用服务失败:";

        /// <summary>
        /// 查询无数据
        /// </summary>
        public const string StrQueryResultIsNull = "没有查询到数据";
        /// <summary>
        /// 操作失败
        /// </summary>
        public const string OptionFailure = "3001";
        /// <summary>
        /// 保存服务器发生异常
        /// </summary>
        public const string AnExceptionOccurs = "3002";

        /// <summary>
        /// Session过期
        /// </summary>
        public const string SessionOverdue = "5010";
        /// <summary>
        /// Session过期-有效期内操作（未删除Session）
        /// </summary>
        public const string SessionOverdueLong = "5011";
        /// <summary>
        /// 数据操作权限受限
        /// </summary>
        public const string DataRightLimit = "5002";
        /// <summary>
        /// API操作权限受限
        /// </summary>
        public const string APIRightLimit = "5002";
    }
}
