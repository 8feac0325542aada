
namespace Kingdee.Store.PromotionService
{
    /// <summary>
    /// 优惠折扣方式
    /// </summary>
    public enum Enum_Discount
    {
        /// <summary>
        /// 折扣方式
        /// </summary>
        Discount_Rate = 0,
        /// <summary>
        /// 优惠方式
        /// </summary>
        Discount_Amount = 1
    }

    /// <summary>
    /// 方案类型枚举类
    /// </summary>
    public enum Enum_FActivityType
    {
        /// <summary>
        /// 零售赠品
        /// </summary>
        FActivityType_RetailGift = 11,

        /// <summary>
        /// 零售折扣
        /// </summary>
        FActivityType_RetailDiscount = 12,

        /// <summary>
        /// 组合销售
        /// </summary>
        FActivityType_Portfolio = 30,
        /// <summary>
        /// 添加行促销调整方案
        /// </summary>
        FActivityType_PromotionAdjust = 1005350, 
        /// <summary>
        /// 添加行会员调整方案
        /// </summary>
        FActivityType_VipAdjust = 1005354,
        /// <summary>
        /// 添加行参与协同的调整方案
        /// </summary>
        FActivityType_StrategyAdjuxt = 4,
    }


    /// <summary>
    /// 赠送模式枚举类
    /// </summary>
    public enum Enum_GiftModel
    {
        /// <summary>
        /// 无赠送模式，简单调整时使用
        /// </summary>
        GiftModel_None = 0,
        /// <summary>
        /// 全部满足时赠送（例：门店购买商品A、商品B、商品C后赠送商品D、商品E、商品F）
        /// </summary>
        GiftModel_GiftAll = 1,
        /// <summary>
        /// 指定种类只赠送一件（例：门店购买商品A、商品B、商品C后赠送商品D或商品E或商品F，购买多件时只赠送一件）
        /// </summary>
        GiftModel_GiftByTypes = 2,
        /// <summary>
        /// 不跨方案时赠送多件（购买不同商品时赠品数量相同）
        /// </summary>
        GiftModel_GiftByMaxAmount = 3,
        /// <summary>
        /// 跨方案时赠送多件（购买不同商品时赠品数量不同）
        /// </summary>
        GiftModel_GiftByReachAmount = 4,
        /// <summary>
        /// 全部商品参加折扣
        /// </summary>
        GiftModel_DicountByAll = 5,
        /// <summary>
        /// 指定商品参与折扣
        /// </summary>
        GiftModel_DicountByAny = 6,
        /// <summary>
        /// 定额（限定金额）赠送
        /// </summary>
        GiftModel_GiftByQty = 7,
        /// <summary>
        /// 满足指定方案（无附送商品）
        /// </summary>
        GiftModel_AdaptAll = 8,
        /// <summary>
        /// 满足任一方案（无附送商品）
        /// </summary>
        GiftModel_AdaptList = 9
    }

    /// <summary>
    /// 赠送类型枚举类
    /// </summary>
    public enum Enum_GiftType
    {
        /// <summary>
        /// 分类满赠
        /// </summary>
        GiftType_GiftByFull = 0,
        /// <summary>
        /// 按件赠送
        /// </summary>
        GiftType_GiftByBuy = 1,
        /// <summary>
        /// 定额赠送
        /// </summary>
        GiftType_GiftByReach = 2,
        /// <summary>
        /// 分类折扣
        /// </summary>
        GiftType_DiscountByFull = 3,
        /// <summary>
        /// 按件折扣
        /// </summary>
        GiftType_DiscountByBuy = 4,
        /// <summary>
        /// 定额折扣
        /// </summary>
        GiftType_DiscountByReach = 5,
        /// <summary>
        /// 分类赠送积分
        /// </summary>
        GiftType_PointsByFull = 6,
        /// <summary>
        /// 按件赠送积分
        /// </summary>
        GiftType_PointsByBuy = 7,
        /// <summary>
        /// 定额赠送积分
        /// </summary>
        GiftType_PointsByReach = 8,
        /// <summary>
        /// 定额组合价
        /// </summary>
        GiftType_PortfolioByFull = 9,
        /// <summary>
        /// 如果套装价小于 Ｎ元
        /// </summary>
        GiftType_PortfolioByBuy = 10,
        /// <summary>
        /// 如果套装价大于 Ｎ元
        /// </summary>
        GiftType_PortfolioByReach = 11
    }

    /// <summary>
    /// 活动方案操作枚举类
    /// </summary>
    public enum Enum_Operation
    {
        /// <summary>
        /// 查看状态
        /// </summary>
        Operation_View = 2097152,
        /// <summary>
        /// 新增状态
        /// </summary>
        Operation_New = 0x4,
        /// <summary>
        /// 修改状态
        /// </summary>
        Operation_Modify = 0x8,
        /// <summary>
        /// 拷贝状态
        /// </summary>
        Operation_Copy = 0x10,
        /// <summary>
        /// 删除状态
        /// </summary>
        Operation_Del = 0x20,
        /// <summary>
        /// 存储过程中，提前终止活动
        /// </summary>
        Operation_AdvanceStop = 0x40,
        /// <summary>
        /// 刷新缓存
        /// </summary>
        Operation_Refresh = 0x80
    }

    /// <summary>
    /// 比较方法 ,Class
    /// </summary>
    /// <typeparam name="T">类型</typeparam>
    /// <param name="x">第一个值</param>
    /// <param name="y">第二个值</param>
    /// <returns>bool</returns>
    public delegate bool EqualsComparer<T>(T x, T y);

}
