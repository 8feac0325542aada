/*
 * Line item of a web shop trade: the item and SKU it sells, its quantity, price and fees, buyer
 * and seller names, status, refund link and timing, plus the shop identity each IDataSource entity
 * here carries. Most values sit in nullable private fields behind plain properties, so null means
 * the source gave no value and stays distinct from zero or false. Trade keeps these items in its
 * orders list, while TradeId here is a separate string that nothing in this class fills.
 */
using System;
using Kingdee.ECP.Resources;

namespace Kingdee.ECP.Model
{
    public class WebOrder : IDataSource
    {
        /// <summary>
        /// Integer key, 0 until assigned; unlike most fields here it cannot be null.
        /// </summary>
        private int id;
        private string numIId;
        private string outerIID;
        private string barCode;
        /// <summary>
        /// Nullable, so an absent value stays null instead of 0.
        /// </summary>
        private int? cId;
        /// <summary>
        /// Amounts are double? values; null marks an amount the source did not send, while 0 is a
        /// real zero.
        /// </summary>
        private double? totalFee;
        private double? discountFee;
        private double? adjustFee;
        private double? payment;
        private string skuId;
        private string outerSkuId;
        private string skuProperties;
        private string itemMealName;
        /// <summary>
        /// Num is a double? here, while Trade.Num is an int?, so copying between them needs an
        /// explicit conversion.
        /// </summary>
        private double? num;
        private string title;
        private double? price;
        private string sellerNick;
        private string buyerNick;
        private string sellerType;
        private string type;
        private DateTime? createdTime;
        private string refundStatus;
        /// <summary>
        /// Nullable long; null means no refund ID was recorded.
        /// </summary>
        private long? refundID;
        private string oID;
        private string status;
        private DateTime? timeoutAction;
        /// <summary>
        /// Flags are bool?, giving three states: true, false and not supplied.
        /// </summary>
        private bool? isBuyerRate;
        private bool? isSellerRate;
        private DateTime? modifyTime;
        private bool? overSold;
        /// <summary>
        /// Plain int with no null state; 0 until assigned.
        /// </summary>
        private int index;
        /// <summary>
        /// Text value kept alongside the item; no code here links it to a Trade object.
        /// </summary>
        private string tradeId;
        private bool? isGift;

        #region IShopData 成员

        /// <summary>
        /// WebShopType, WebShopFID and WebshopID identify the shop the item came from, the same
        /// three members the other IDataSource types here carry.
        /// </summary>
        public ShopType WebShopType
        {
            get;

            set;
        }

        public long WebShopFID
        {
            get;

            set;
        }

        public string WebshopID
        {
            get;

            set;
        }

        public int Index
        {
            get
            {
                return index;
            }
            set
            {
                index = value;
            }
        }


        /// <summary>
        /// Null when the source gave no gift flag; callers must handle null, since a bool? cannot
        /// be used directly as an if condition.
        /// </summary>
        public bool? IsGift
        {
            get
            {
                return isGift;
            }
            set
            {
                isGift = value;
            }
        }
        #endregion


        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        /// <summary>
        /// NumIId is a string here, while Trade.NumiId is a long?, so values cannot move between
        /// them without parsing or formatting.
        /// </summary>
        public string NumIId
        {
            get
            {
                return numIId;
            }
            set
            {
                numIId = value;
            }
        }

        /// <summary>
        /// Stored as given; no trimming or case change happens in the setter.
        /// </summary>
        public string OuterIID
        {
            get
            {
                return outerIID;
            }
            set
            {
                outerIID = value;
            }
        }

        public string BarCode
        {
            get
            {
                return barCode;
            }
            set
            {
                barCode = value;
            }
        }

        public int? CId
        {
            get
            {
                return cId;
            }
            set
            {
                cId = value;
            }
        }

        /// <summary>
        /// TotalFee, DiscountFee, AdjustFee and Payment are each stored independently; the class
        /// never computes one from the others.
        /// </summary>
        public double? TotalFee
        {
            get
            {
                return totalFee;
            }
            set
            {
                totalFee = value;
            }
        }

        public double? DiscountFee
        {
            get
            {
                return discountFee;
            }
            set
            {
                discountFee = value;
            }
        }

        public double? AdjustFee
        {
            get
            {
                return adjustFee;
            }
            set
            {
                adjustFee = value;
            }
        }

        /// <summary>
        /// Not derived from TotalFee minus DiscountFee; whatever is assigned is returned as is.
        /// </summary>
        public double? Payment
        {
            get
            {
                return payment;
            }
            set
            {
                payment = value;
            }
        }

        /// <summary>
        /// SkuId and OuterSkuId are separate strings; either can be null without affecting the
        /// other.
        /// </summary>
        public string SkuId
        {
            get
            {
                return skuId;
            }
            set
            {
                skuId = value;
            }
        }

        public string OuterSkuId
        {
            get
            {
                return outerSkuId;
            }
            set
            {
                outerSkuId = value;
            }
        }

        /// <summary>
        /// Kept as one raw string with no parsing here.
        /// </summary>
        public string SkuProperties
        {
            get
            {
                return skuProperties;
            }
            set
            {
                skuProperties = value;
            }
        }

        public string ItemMealName
        {
            get
            {
                return itemMealName;
            }
            set
            {
                itemMealName = value;
            }
        }

        public double? Num
        {
            get
            {
                return num;
            }
            set
            {
                num = value;
            }
        }

        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
            }
        }

        public double? Price
        {
            get
            {
                return price;
            }
            set
            {
                price = value;
            }
        }

        public string SellerNick
        {
            get
            {
                return sellerNick;
            }
            set
            {
                sellerNick = value;
            }
        }

        public string BuyerNick
        {
            get
            {
                return buyerNick;
            }
            set
            {
                buyerNick = value;
            }
        }

        public string SellerType
        {
            get
            {
                return sellerType;
            }
            set
            {
                sellerType = value;
            }
        }

        public string Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }

        /// <summary>
        /// CreatedTime, TimeoutAction and ModifyTime are DateTime? values with no time-zone
        /// handling here; the Kind is whatever the caller set.
        /// </summary>
        public DateTime? CreatedTime
        {
            get
            {
                return createdTime;
            }
            set
            {
                createdTime = value;
            }
        }

        public string RefundStatus
        {
            get
            {
                return refundStatus;
            }
            set
            {
                refundStatus = value;
            }
        }

        public long? RefundID
        {
            get
            {
                return refundID;
            }
            set
            {
                refundID = value;
            }
        }

        public string OID
        {
            get
            {
                return oID;
            }
            set
            {
                oID = value;
            }
        }

        /// <summary>
        /// Status and RefundStatus are free text; no enum or check limits their values.
        /// </summary>
        public string Status
        {
            get
            {
                return status;
            }
            set
            {
                status = value;
            }
        }

        /// <summary>
        /// Held as DateTime?, so null means no time was given.
        /// </summary>
        public DateTime? TimeoutAction
        {
            get
            {
                return timeoutAction;
            }
            set
            {
                timeoutAction = value;
            }
        }

        public bool? IsBuyerRate
        {
            get
            {
                return isBuyerRate;
            }
            set
            {
                isBuyerRate = value;
            }
        }

        public bool? IsSellerRate
        {
            get
            {
                return isSellerRate;
            }
            set
            {
                isSellerRate = value;
            }
        }

        public DateTime? ModifyTime
        {
            get
            {
                return modifyTime;
            }
            set
            {
                modifyTime = value;
            }
        }

        public bool? OverSold
        {
            get
            {
                return overSold;
            }
            set
            {
                overSold = value;
            }
        }

        public string TradeId
        {
            get
            {
                return tradeId;
            }
            set
            {
                tradeId = value;
            }
        }

        /// <summary>
        /// 套餐编码 (拍拍平台)
        /// </summary>
        public string MealId
        {
            // MealId, MealName, OrderFrom, SendID and Shipper are auto-properties, unlike the
            // older members with named private fields; they default to null.
            get;

            set;
        }

        /// <summary>
        /// 套餐名称 (拍拍平台)
        /// </summary>
        public string MealName
        {
            get;

            set;
        }

        /// <summary>
        /// 订单来源
        /// </summary>
        public string OrderFrom
        {
            get;

            set;
        }

        /// <summary>
        /// 发货单号
        /// </summary>
        public string SendID
        {
            // Also present on Trade; the two values are set separately and never synced by code
            // here.
            get;

            set;
        }
        /// <summary>
        /// 是否当广州当仓自提
        /// </summary>
        public bool? IsShShip
        {
            // Nullable, so null marks that the source sent no value for this flag.
            get;

            set;
        }
        /// <summary>
        /// 快递公司
        /// </summary>
        public string Shipper
        {
            get;

            set;
        }

        /// <summary>
        /// 门店编号 (国美专用字段)
        /// </summary>
        public string StoreCode
        {
            // Plain text with no format check in this class.
            get;

            set;
        }
    }

}
