namespace Kingdee.Store.PromotionService
{
    /// <summary>
    /// 活动类型（引擎只处理赠品促销）
    /// </summary>
    public enum Enum_Activity
    {
        /// <summary>
        /// 客户赠品促销
        /// </summary>
        MoneyAndGift = 11
    }

    /// <summary>
    /// 赠品促销的促销类型（IC_CDPSPromotion.FGiftTypeID）
    /// </summary>
    public enum Enum_GiftBase
    {
        /// <summary>
        /// 全场送
        /// </summary>
        GiftByFull = 0,
        /// <summary>
        /// 买就送
        /// </summary>
        GiftByBuy = 1,
        /// <summary>
        /// 满就送
        /// </summary>
        GiftByReach = 2
    }

    /// <summary>
    /// 买就送的赠送规则（IC_CDPSActivity.FRuleBuy）
    /// </summary>
    public enum Enum_RuleBuy
    {
        /// <summary>
        /// 叠加送
        /// </summary>
        BuyByPro = 0,
        /// <summary>
        /// 最优送
        /// </summary>
        BuyBySingle = 1,
        /// <summary>
        /// 全部送
        /// </summary>
        BuySoloEvery = 2
    }

    /// <summary>
    /// 满就送的赠送规则（IC_CDPSActivity.FRuleReach）
    /// </summary>
    public enum Enum_RuleReach
    {
        /// <summary>
        /// 满足金额叠加赠送（1 为最高金额赠送）
        /// </summary>
        ReachByPro = 0
    }

    /// <summary>
    /// 套餐是否赠送（IC_CDPSPromotion.FGiftPackage）
    /// </summary>
    public enum Enum_GiftPackage
    {
        GiftPackage_N = 0,
        /// <summary>
        /// 套餐不赠送
        /// </summary>
        GiftPackage_Y = 1
    }

    /// <summary>
    /// 购买组合方式（IC_CDPSPromotion.FCompoundMode）
    /// </summary>
    public enum Enum_CompoundModel
    {
        /// <summary>
        /// 单品
        /// </summary>
        Compound_N = 0,
        /// <summary>
        /// 多种组合
        /// </summary>
        Compound_Y = 1
    }

    /// <summary>
    /// 赠品倍送（IC_CDPSPromotion.FGiftDouble，0 为不倍送）
    /// </summary>
    public enum Enum_GiftDouble
    {
        /// <summary>
        /// 倍送
        /// </summary>
        GiftDouble_Y = 1,
        /// <summary>
        /// 增值送（按 FGiftAdditionCount）
        /// </summary>
        GiftDouble_N = 2
    }
}
