namespace MUAIL
{
    /// <summary>
    /// 单据状态，用于生成订单号
    /// </summary>
    public enum BillStatus
    {
        /// <summary>
        /// 新建销售单
        /// </summary>
        Draft,
        /// <summary>
        /// 新建退货单
        /// </summary>
        Align,
        /// <summary>
        /// 销售单支付失败
        /// </summary>
        Rollback,
        /// <summary>
        /// 退货单支付失败
        /// </summary>
        Reject
    }
}
