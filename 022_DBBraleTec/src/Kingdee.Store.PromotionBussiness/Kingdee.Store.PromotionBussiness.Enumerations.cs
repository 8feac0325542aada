namespace Kingdee.Store.PromotionBussiness
{
    //枚举值均需与C#端枚举类型值保持一致
    public enum Enum_Operation
    {
        /// <summary>
        /// _查看
        /// </summary>
        Operation_View = 0x200000,
        /// <summary>
        /// 新增
        /// </summary>
        Operation_New = 4,
        /// <summary>
        /// 修改
        /// </summary>
        Operation_Modify = 8,
        /// <summary>
        /// 复制
        /// </summary>
        Operation_Copy = 0x10,
        /// <summary>
        /// 删除
        /// </summary>
        Operation_Del = 0x20,
        /// <summary>
        /// 终止
        /// </summary>
        Operation_AdvanceStop = 0x40,
        /// <summary>
        /// 刷新
        /// </summary>
        Operation_Refresh = 0x80
        ,
        //024 各版本窗体使用的名称（同值别名）
        Add = Operation_New, ADD = Operation_New, N_New = Operation_New,
        /// <summary>
        /// These names are aliases with the same values as the Operation_ members, so Enum.ToString
        /// on such a value may return either name. A switch cannot list both an alias and its
        /// original, because the case labels would be duplicates.
        /// </summary>
        Edit = Operation_Modify, MODIFY = Operation_Modify, N_Modify = Operation_Modify,
        Copy = Operation_Copy, COPY = Operation_Copy,
        Del = Operation_Del,
        Stop = Operation_AdvanceStop,
        /// <summary>
        /// A new operation must take an unused value, or it becomes one more alias of an existing
        /// operation. The values used so far are the powers of two 4 to 0x100, plus 0x200000.
        /// </summary>
        Refresh = Operation_Refresh,
        //促销策略（优先级）分配
        OPERATION_ALLOT = 0x100
    }
    /// <summary>
    /// 单据类型
    /// </summary>
    public enum Enum_FActivityType
    {
        /// <summary>
        /// 零售赠品促销
        /// </summary>
        FActivityType_RetailGift = 11,
        /// <summary>
        /// 零售折扣促销
        /// </summary>
        FActivityType_RetailDiscount = 12,
        /// <summary>
        /// 组合促销
        /// </summary>
        FActivityType_Portfolio = 30,
        /// <summary>
        /// 促销政策调整单
        /// </summary>
        FActivityType_PromotionAdjust = 1005350,
        /// <summary>
        /// 会员调价单
        /// </summary>
        FActivityType_VipAdjust = 1005354,
        /// <summary>
        /// 卡券创建
        /// </summary>
        FActivityType_StrategyAdjuxt = 4
        ,
        //024 各版本窗体使用的名称（同值别名）
        BuyGiving = FActivityType_RetailGift, 买就送 = FActivityType_RetailGift, M_BuyGift = FActivityType_RetailGift,
        BuyDiscount = FActivityType_RetailDiscount,
        BuyDisAndGifting = FActivityType_Portfolio,
        /// <summary>
        /// 会员日 is an alias of the member price adjustment value 1005354, not of a gift or discount
        /// type.
        /// </summary>
        会员日 = FActivityType_VipAdjust,
        //促销策略（优先级）设置
        FACTIVITYTYPE_WEB = FActivityType_StrategyAdjuxt
    }

    //促销活动政策枚举
    /// <summary>
    /// 表示活动类型
    /// </summary>
    public enum Enum_GiftModel
    {
        /// <summary>
        /// 表示无
        /// </summary>
        GiftModel_None,
        /// <summary>
        /// 表示全单赠
        /// </summary>
        GiftModel_GiftAll = 1,
        /// <summary>
        /// 表示同商品、分类、品牌赠
        /// </summary>
        GiftModel_GiftByTypes = 2,
        /// <summary>
        /// 表示享受最大金额赠
        /// </summary>
        GiftModel_GiftByMaxAmount = 3,
        /// <summary>
        /// 表示满赠
        /// </summary>
        GiftModel_GiftByReachAmount = 4,
        /// <summary>
        /// 全单打折
        /// </summary>
        GiftModel_DicountByAll = 5,
        /// <summary>
        /// 任商品打折
        /// </summary>
        GiftModel_DicountByAny = 6,
        /// <summary>
        /// 表示买满 梯度赠
        /// </summary>
        GiftModel_GiftByQty = 7,
        /// <summary>
        /// 表示适应全部
        /// </summary>
        GiftModel_AdaptAll = 8,
        /// <summary>
        /// 表示适应列表
        /// </summary>
        GiftModel_AdaptList = 9,
        /// <summary>
        /// 表示买满 梯度打折
        /// </summary>
        GiftModel_DicountByQty = 10
    }

    /// <summary>
    /// The values run 0 to 11 in blocks of three, one block per kind: Gift, Discount, Points,
    /// Portfolio. Each block is ordered Full, Buy, Reach, so value = kind*3 + scope. For example,
    /// DiscountByBuy = 1*3 + 1 = 4.
    /// </summary>
    public enum Enum_GiftType
    {
        /// <summary>
        /// 促销活动政策
        /// </summary>
        GiftType_GiftByFull = 0,
        GiftType_GiftByBuy = 1,
        GiftType_GiftByReach = 2,
        GiftType_DiscountByFull = 3,
        GiftType_DiscountByBuy = 4,
        GiftType_DiscountByReach = 5,
        /// <summary>
        /// The Points kind has no form alias names, so a form name can only map to Gift, Discount
        /// or Portfolio.
        /// </summary>
        GiftType_PointsByFull = 6,
        GiftType_PointsByBuy = 7,
        GiftType_PointsByReach = 8,
        GiftType_PortfolioByFull = 9,
        GiftType_PortfolioByBuy = 10,
        GiftType_PortfolioByReach = 11
        ,
        //024 各版本窗体使用的名称（同值别名）：全场=Full，买=Buy，满=Reach/Repeat
        M_WhllyFull = GiftType_GiftByFull, FullBuyGifting = GiftType_GiftByFull,
        M_Buy = GiftType_GiftByBuy, GiftOfBuy = GiftType_GiftByBuy,
        M_ReachAmount = GiftType_GiftByReach, RepeatBuyGifting = GiftType_GiftByReach,
        FullBuyDiscount = GiftType_DiscountByFull, DiscountOfBuy = GiftType_DiscountByBuy, RepeatBuyDiscount = GiftType_DiscountByReach,
        FullBuyDisAndGifting = GiftType_PortfolioByFull, DisAndGiftingOfBuy = GiftType_PortfolioByBuy, RepeatBuyDisAndGifting = GiftType_PortfolioByReach
    }
}
