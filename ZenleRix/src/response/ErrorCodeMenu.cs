using System.Web;

namespace ZenleRix.response
{
    /// <summary>
    /// These codes are plain strings compared with != in OMS. Config values and login results must
    /// equal Success, which is "1", to count as success.
    /// </summary>
    public static class ErrorCodeMenu
    {
        /// <summary>
        /// 成功
        /// </summary>
        public const string Success = "1";

        /// <summary>
        /// 必要参数为空
        /// </summary>
        public const string RequiredParameterIsNull = "1001";

        /// <summary>
        /// 参数的值错误
        /// </summary>
        public const string ParameterValueIsError = "1002";

        public const string CompanyIDError = "1010";

        public const string ListIsNull = "2010";

        #region 操作类型 3XXX
        /// <summary>
        /// 3001 操作失败
        /// </summary>
        public const string OptionFailure = "3001";

        /// <summary>
        /// 3002 发生异常
        /// </summary>
        public const string AnExceptionOccurs = "3002";

        #endregion

        #region 系统类型 5XXX

        #region 会话相关
        /// <summary>
        /// 5010 会话过期
        /// </summary>
        public const string SessionOverdue = "5010";

        /// <summary>
        /// 5011 授权过期
        /// </summary>
        public const string SessionOverdueLong = "5011";
        #endregion

        #region 权限
        /// <summary>
        /// 数据权限不足
        /// </summary>
        public const string DataRightLimit = "5002";

        /// <summary>
        /// 接口权限不足
        /// </summary>
        public const string APIRightLimit = "5002";
        #endregion



        #endregion

    }
}
