/*
 * Defines row entities: activity and promotion schemes, buy conditions, gift items, orders and
 * their entries, packaged goods, and per-item counts. Each class derives from DataEntityBase and
 * tags its properties with DataField column names. DataConvert<T> fills the properties from
 * DataRow objects, and ToString prints them as tab-separated column:value pairs. A DBNull column
 * is stored as -1, so an int or decimal of -1, or a string of "-1", can mean the column was empty.
 * GiftItem, OrderEntry and PackageGoods offer Copy methods that return independent objects.
 */
using System;

namespace Kingdee.Store.PromotionService
{
    /// <summary>
    /// 活动方案实体
    /// </summary>
    [Serializable]
        public class Activity : DataEntityBase
        {
            /// <summary>
            /// Read from column FID. Like every DataField property here, it is set only when the
            /// row's table has that column; otherwise it stays 0.
            /// </summary>
            [DataField("FID")]
            public int FID { get; set; }
            /// <summary>
            /// 活动方案ID
            /// </summary>
            [DataField("FActivityID")]
            public int FActivityID { get; set; }

            /// <summary>
            /// 活动方案类型
            /// </summary>
            [DataField("FActivityType")]
            public int FActivityType { get; set; }

            /// <summary>
            /// 购买规则点击保存，生成0，都满足1，任一满足2，满足指定方案3
            /// </summary>
            [DataField("FRuleBuy")]
            public int FRuleBuy { get; set; }

            /// <summary>
            /// 满足规则点击保存，生成0，都满足1，任一满足2，满足指定方案3
            /// </summary>
            [DataField("FRuleReach")]
            public int FRuleReach { get; set; }

            /// <summary>
            /// Prints the five marked properties as column:value pairs, each followed by a tab, for
            /// example FActivityType:11 then a tab.
            /// </summary>
            public override string ToString()
            {
                return DataConvert<Activity>.ConvertToString(this);
            }
        }

    /// <summary>
    /// 促销方案实体
    /// </summary>
    [Serializable]
        public class Promotion : DataEntityBase
        {

            /// <summary>
            /// 促销方案ID
            /// </summary>
            [DataField("FActivityID")]
            public int FActivityID { get; set; }

            /// <summary>
            /// 方案主键
            /// </summary>
            [DataField("FPromotionID")]
            public int FPromotionID { get; set; }

            /// <summary>
            /// 限定金额
            /// </summary>
            [DataField("FAmount")]
            public decimal FAmount { get; set; }

            /// <summary>
            /// 赠送类型，分类赠送、按件赠送、定额赠送
            /// </summary>
            [DataField("FGiftTypeID")]
            public int FGiftTypeID { get; set; }

            /// <summary>
            ///  赠送方式，赠品全部满足、一个分类只能赠送一件、限定种类金额以内、限定种类金额以上，任一满足
            /// </summary>
            [DataField("FGiftModeID")]
            public int FGiftModeID { get; set; }

            /// <summary>
            ///  重复赠送开关
            /// </summary>
            [DataField("FGiftDouble")]
            public int FGiftDouble { get; set; }

            /// <summary>
            /// 购买方案中商品种类数量
            /// </summary>
            [DataField("FBuyTypeCount")]
            public int FBuyTypeCount { get; set; }

            /// <summary>
            /// 赠送方式按套时是否允许将其中商品拆分赠送
            /// </summary>
            [DataField("FGiftPackage")]
            public int FGiftPackage { get; set; }

            /// <summary>
            ///   复合方式已取消
            /// </summary>
            [DataField("FCompoundMode")]
            public int FCompoundMode { get; set; }

            /// <summary>
            /// 达标赠送的数量
            /// </summary>
            [DataField("FGiftAdditionCount")]
            public int FGiftAdditionCount { get; set; }

            /// <summary>
            /// Same tab-separated format, covering the ten marked properties from FActivityID to
            /// FGiftAdditionCount.
            /// </summary>
            public override string ToString()
            {
                return DataConvert<Promotion>.ConvertToString(this);
            }

        }
    /// <summary>
    /// 购买条件实体
    /// </summary>
    [Serializable]
        public class BuyItem : DataEntityBase
        {
            /// <summary>
            /// 方案ID
            /// </summary>
            [DataField("FPromotionID")]
            public int FPromotionID { get; set; }
            /// <summary>
            /// 商品ID
            /// </summary>
            [DataField("FItemID")]
            public int FItemID { get; set; }
            /// <summary>
            /// 购物车中的商品数据量
            /// </summary>
            [DataField("FQty")]
            public decimal FQty { get; set; }
            /// <summary>
            /// Prints three pairs: FPromotionID, FItemID and FQty.
            /// </summary>
            public override string ToString()
            {
                return DataConvert<BuyItem>.ConvertToString(this);
            }


        }
    /// <summary>
    /// 赠送商品实体
    /// </summary>
    [Serializable]
        public class GiftItem : DataEntityBase
        {
            /// <summary>
            /// 方案ID
            /// </summary>
            [DataField("FPromotionID")]
            public int FPromotionID { get; set; }
            /// <summary>
            /// 商品ID
            /// </summary>
            [DataField("FItemID")]
            public int FItemID { get; set; }
            /// <summary>
            /// 数量
            /// </summary>
            [DataField("FQuantity")]
            public decimal FQuantity { get; set; }
            /// <summary>
            /// 金额
            /// </summary>
            [DataField("FSalePrice")]
            public decimal  FSalePrice { get; set; }

            /// <summary>
            /// 分类赠送下填写达到分类中此商品金额赠送
            /// </summary>
            [DataField("FSum")]
            public int FSum { get; set; }
            /// <summary>
            /// 顺序
            /// </summary>
            [DataField("FIndex")]
            public int FIndex { get; set; }
            /// <summary>
            /// 单位
            /// </summary>
            [DataField("FUnitID")]
            public int FUnitID { get; set; }

            /// <summary>
            /// 叠加基数
            /// </summary>
            [DataField("FAdditionBase")]
            public int FAdditionBase { get; set; }

            /// <summary>
            /// 分类ID
            /// </summary>
            [DataField("FErpClsID")]
            public int FErpClsID { get; set; }
            /// <summary>
            /// A string column, so a DBNull value is stored as the text "-1" rather than null, and
            /// code testing for null will not see an empty order number.
            /// </summary>
            [DataField("FOrderID")]
            public string FOrderID { get; set; }
            /// <summary>
            /// 门店单据ID，方案最小赠品项中使用参与生成更新数据
            /// </summary>
            [DataField("FSiteOrderID")]
            public string FSiteOrderID { get; set; }
            /// <summary>
            /// 门店单据内码
            /// </summary>
            [DataField("FID")]
            public int FID { get; set; }

            /// <summary>
            /// 可选赠品打开赠品窗口用
            /// </summary>
            [DataField("FPackagedGoods")]
            public int FPackagedGoods { get; set; }

            /// <summary>
            /// 条码
            /// </summary>
            [DataField("FBarCode")]
            public string FBarCode { get; set; }


            /// <summary>
            /// Copies all fourteen properties into a new GiftItem. Each is a value type or a
            /// string, so changing the copy, for example its FQuantity, leaves the original
            /// untouched.
            /// </summary>
            public GiftItem Copy()
            {
                return new GiftItem()
                {
                    FPromotionID = FPromotionID,
                    FItemID = FItemID,
                    FQuantity = FQuantity,
                    FSum = FSum,
                    FIndex = FIndex,
                    FUnitID = FUnitID,
                    FErpClsID = FErpClsID,
                    FOrderID = FOrderID,
                    FID = FID,
                    FPackagedGoods = FPackagedGoods,
                    FBarCode = FBarCode,
                    FAdditionBase = FAdditionBase,
                    FSalePrice = FSalePrice,
                    FSiteOrderID = FSiteOrderID,

                };

            }

            /// <summary>
            /// Prints all fourteen marked properties, including the string ones, which show -1 when
            /// the column was empty.
            /// </summary>
            public override string ToString()
            {
                return DataConvert<GiftItem>.ConvertToString(this);
            }

        }

    /// <summary>
    /// 门店订单实体
    /// </summary>
    [Serializable]
        public class Order : DataEntityBase
        {
            /// <summary>
            /// 门店单据内码
            /// </summary>
            [DataField("FID")]
            public int FID { get; set; }

            /// <summary>
            /// 订单编号
            /// </summary>
            [DataField("FOrderID")]
            public string FOrderID { get; set; }

            /// <summary>
            /// 门店ID
            /// </summary>
            [DataField("FWebShopID")]
            public string FWebShopID { get; set; }

            /// <summary>
            ///店铺类型（0门店1线上2pos）
            /// </summary>
            [DataField("FWebShopType")]
            public int FWebShopType { get; set; }

            /// <summary>
            /// 实际支付总额，赊销零售已经退货的数量的应收
            /// </summary>
            [DataField("FActPayAmount")]
            public decimal FActPayAmount { get; set; }
            /// <summary>
            /// 整单优惠金额
            /// </summary>
            [DataField("FBillDiscountFee")]
            public decimal FBillDiscountFee { get; set; }

            /// <summary>
            /// 门店单据ID，方案最小赠品项中使用参与生成更新数据
            /// </summary>
            [DataField("FSiteOrderID")]
            public string FSiteOrderID { get; set; }

            /// <summary>
            /// FOrderID, FWebShopID and FSiteOrderID are strings, so an empty column in any of them
            /// prints as -1 here.
            /// </summary>
            public override string ToString()
            {
                return DataConvert<Order>.ConvertToString(this);
            }
        }

    /// <summary>
    /// 门店订单中商品实体
    /// </summary>
    [Serializable]
        public class OrderEntry : DataEntityBase
        {
            /// <summary>
            /// 门店单据内码
            /// </summary>
            [DataField("FID")]
            public int FID { get; set; }

            /// <summary>
            /// 商品ID
            /// </summary>
            [DataField("FItemID")]
            public int FItemID { get; set; }

            /// <summary>
            /// 数量
            /// </summary>
            [DataField("FQuantity")]
            public decimal FQuantity { get; set; }

            /// <summary>
            /// 套装商品
            /// </summary>
            [DataField("FPackagedGoods")]
            public int FPackagedGoods { get; set; }

            /// <summary>
            /// Read from column FPrice as a decimal; a missing column leaves 0 and an empty one
            /// gives -1.
            /// </summary>
            [DataField("FPrice")]
            public decimal FPrice { get; set; }

            /// <summary>
            /// 单品折扣
            /// </summary>
            [DataField("FDiscountFee")]
            public decimal FDiscountFee { get; set; }
            /// <summary>
            /// Prints the six marked properties, FID through FDiscountFee, as tab-separated pairs.
            /// </summary>
            public override string ToString()
            {
                return DataConvert<OrderEntry>.ConvertToString(this);
            }
           /// <summary>
           /// Returns a new entry with all six properties copied. All are value types, so edits to
           /// the copy's quantity or price do not reach the source entry.
           /// </summary>
           public OrderEntry Copy()
{
    return new OrderEntry() {
        FID = FID,
            FItemID = FItemID,
             FQuantity = FQuantity,
             FPackagedGoods = FPackagedGoods,
             FPrice = FPrice,
             FDiscountFee = FDiscountFee,
    };

           }
        }

    /// <summary>
    /// 门店中套装商品实体
    /// </summary>
    [Serializable]
        public class PackageGoods : DataEntityBase
        {
            /// <summary>
            /// 商品ID
            /// </summary>
            [DataField("FItemID")]
            public int FItemID { get; set; }

            /// <summary>
            /// 对应商品项的内码
            /// </summary>
            [DataField("FGoodsCode")]
            public int FGoodsCode { get; set; }

            /// <summary>
            /// 单位
            /// </summary>
            [DataField("FUnitID")]
            public int FUnitID { get; set; }

            /// <summary>
            /// 备注中记录最小方案赠品可拆分的次数
            /// </summary>
            [DataField("FQtyScrap")]
            public int FQtyScrap { get; set; }

            /// <summary>
            /// 条码
            /// </summary>
            [DataField("FBarCode")]
            public string FBarCode { get; set; }
             /// <summary>
             /// Read from column FPrice as a decimal; a missing column leaves 0 and an empty one
             /// gives -1.
             /// </summary>
             [DataField("FPrice")]
            public decimal FPrice { get; set; }

            /// <summary>
            /// Prints the six marked properties, including FBarCode and FPrice.
            /// </summary>
            public override string ToString()
            {
                return DataConvert<PackageGoods>.ConvertToString(this);
            }

            /// <summary>
            /// Copies all six properties, including FPrice and the string FBarCode, into a new
            /// object that can be changed without affecting this one.
            /// </summary>
            public PackageGoods Copy()
            {
    return new PackageGoods() {
     FItemID = FItemID,
     FGoodsCode = FGoodsCode,
     FUnitID = FUnitID,
    FQtyScrap = FQtyScrap,
     FBarCode = FBarCode,
   FPrice = FPrice
    };

            }

        }
    /// <summary>
    /// 以商品ID为分组，计算出的可以赠送次数以及除不尽的余下数据
    /// </summary>
    [Serializable]
    public class TimesInfo : DataEntityBase
    {
        /// <summary>
        /// Needed so DataConvert&lt;TimesInfo&gt; can create instances with new T() when reading
        /// rows.
        /// </summary>
        public TimesInfo()
        {
        }
        /// <summary>
        /// Builds a record from values computed in code, for example new TimesInfo(12, 3, 1) gives
        /// fItemid 12, fTimes 3 and fYu 1.
        /// </summary>
        public TimesInfo(int id, int times, int yu)
        {
            fItemid = id;
            fTimes = times;
            fYu = yu;
        }

        /// <summary>
        /// These column names differ from the F-prefixed ones of the other entities, so a table
        /// read into TimesInfo must supply columns with these names.
        /// </summary>
        [DataField("fItemid")]
        public int fItemid { get; set; }
        [DataField("fTimes")]
        public int fTimes { get; set; }
        [DataField("fYu")]
        public int fYu { get; set; }

        /// <summary>
        /// Prints fItemid, fTimes and fYu as tab-separated column:value pairs.
        /// </summary>
        public override string ToString()
        {
            return DataConvert<TimesInfo>.ConvertToString(this);
        }


    }
}
