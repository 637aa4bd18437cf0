namespace LgcPUB
{
    /// <summary>
    /// 记录操作日志时候使用的枚举(以前的做法)
    /// {添加，修改，删除，登录，退出}
    /// </summary>
    public enum OperateWriteLogTypeEnum
    {
        /// <summary>
        /// The values are explicit and run from 0 to 14 with no gaps, so each member matches a
        /// stored number; renumbering one would misread logs already written with the old number.
        /// </summary>
        AddData = 0, //0：添加
        ModifyData = 1, //1：修改
        DeleteData = 2, //2：删除
        Login = 3, //3：登录
        Logout = 4, //4：退出
        Emport = 5, //5：导出
        Import = 6, //6：导入
        Voucher = 7, //7：凭证引用
        CopyRight = 8, //8：版权验证
        AuditBill = 9, //9：审核单据
        SelectReport = 10, //10：查看报表
        Accredit = 11, //11：授权
        AllocateDataItem = 12, //12：分配数据
        ConUser = 13, //13：移交用户
        RoleConfid = 14 //14：角色汇总

    }
    /// <summary>
    /// 返回给前台的结果
    /// </summary>
    public enum BackAuditResultEnum
    {
        /// <summary>
        /// 0――成功（表示数据修改）
        /// </summary>
        Success = 0,
        /// <summary>
        /// 1――异常（服务器异常，一般这种认为需要补偿，后面的作废重来的时候调用统一的接口）
        /// </summary>
        Error = 1,
        /// <summary>
        /// 2――失败（表示失败doRaise）
        /// </summary>
        Fail = 2,
        /// <summary>
        /// 后台没有找到单据的表信息资料
        /// </summary>
        NotFindTableInfoData = -1
    }
    /// <summary>
    /// 将数据集合中的数据按照以下方式返回
    /// </summary>
    public enum SelectDataTypeEnum
    {
        /// <summary>
        /// There is no explicit value, so the members take 0, 1 and 2 in order, and putting a new
        /// member in the middle would shift the numbers of the ones after it.
        /// </summary>
        KDK,//跨单据取数
        CXK,//常规取数
        CXKNotNeedJustResult//常规查询不需要关联上出结果
    }
}
