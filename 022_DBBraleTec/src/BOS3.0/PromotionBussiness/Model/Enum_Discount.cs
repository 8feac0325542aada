namespace Kingdee.Store.PromotionBussiness
{
    /// <summary>
    /// 本品折扣类型枚举
    /// </summary>
    public enum Enum_Discount
    {
        /// <summary>
        /// 折扣率
        /// </summary>
        Discount_Rate = 0,
        /// <summary>
        /// 折扣金额
        /// </summary>
        Discount_Amount = 1
    }
}
