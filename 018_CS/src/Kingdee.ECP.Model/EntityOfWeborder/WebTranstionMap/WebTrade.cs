/*
 * Trade from a web shop: buyer and seller data, receiver address, money amounts, payment and
 * shipping details, status and timestamps, with its line items held as WebOrder objects in orders.
 * Most values sit in nullable private fields behind plain get and set properties, so null means no
 * value was supplied and is kept apart from zero or false. A few flags such as IsNewInsert,
 * NeedWriteBackState, IsCod and IsUpdateAmount are non-nullable and start at false or 0. No member
 * computes a value from another; totals, fees and payment are stored exactly as assigned.
 */
using System;
using System.Collections.Generic;
using Kingdee.ECP.Resources;

namespace Kingdee.ECP.Model
{
    /// <summary>
    /// Implements IDataSource, so it carries WebShopType, WebShopFID and WebshopID like the other
    /// shop entities.
    /// </summary>
    public class Trade : IDataSource
    {
        /// <summary>
        /// Integer key, 0 until assigned.
        /// </summary>
        private int id;
        /// <summary>
        /// Time values are DateTime?; null stands for no time given, and no time-zone conversion
        /// happens here.
        /// </summary>
        private DateTime? endTime;
        /// <summary>
        /// Money amounts are double?; null marks an amount the source did not send, while 0 is a
        /// real zero.
        /// </summary>
        private double? buyerCodFee;
        private double? sellerCodFee;
        private double? expressAgency;
        private string sellerNick;
        private string buyerNick;
        private string title;
        private string type;
        private DateTime? createdTime;
        private double? price;
        /// <summary>
        /// Num is int? here, but WebOrder.Num is double?, so per-item quantities need an explicit
        /// conversion to land here.
        /// </summary>
        private int? num;
        /// <summary>
        /// String trade ID; WebOrder items have their own TradeId string, and nothing in this class
        /// copies this value into them.
        /// </summary>
        private string tId;
        private string shippingType;
        /// <summary>
        /// AlipayNo, BuyerAlipayNo and SellerAlipayNo are three distinct strings held
        /// independently.
        /// </summary>
        private string alipayNo;
        private double? payment;
        /// <summary>
        /// Stored next to payment as its own value; setting one never changes the other.
        /// </summary>
        private double? payment_org;
        private double? discountFee;
        private double? adjustFee;
        private string status;
        private bool? isBuyerRate;
        private bool? isSellerRate;
        /// <summary>
        /// Separate from the Seller_Memo auto-property and from Buyer_message.
        /// </summary>
        private string tradeMemo;
        private DateTime? payTime;
        private DateTime? modifyTime;
        private double? totalFee;
        private double? postFee;
        private string buyerAlipayNo;
        private string receiverName;
        private string receiverState;
        private string receiverCity;
        private string receiverDistrict;
        private string receiverAddress;
        private string receiverZip;
        private string receiverMobile;
        private string receiverPhone;
        private DateTime? consignTime;
        private string buyerEmail;
        private double? commissionFee;
        private string sellerAlipayNo;
        private string sellerMobile;
        private string sellerPhone;
        private string sellerName;
        private string sellerEmail;
        private double? availableConfirmFee;
        private bool? hasPostFee;
        private double? receivedPayment;
        private double? codFee;
        private string codStatus;
        private DateTime? timeoutActionTime;
        /// <summary>
        /// Buyer and seller flags are int? with no range check, so any int or null is accepted.
        /// </summary>
        private int? buyerFlag;
        private int? sellerFlag;
        /// <summary>
        /// NumiId is a long? while WebOrder.NumIId is a string, so moving values between them needs
        /// parsing or formatting.
        /// </summary>
        private long? numiId;
        /// <summary>
        /// Kept as one raw string; nothing here splits it.
        /// </summary>
        private string promotion;
        private string invoiceName;
        private string tradeFrom;
        private string alipayURL;

        /// <summary>
        /// String rather than bool, so whatever text the source used is kept unparsed.
        /// </summary>
        private string is_jzservice_order;
        /// <summary>
        /// HasBuyerMessage is a separate bool? and is not set from this text.
        /// </summary>
        private string buyer_message;
        /// <summary>
        /// Buyername sits beside BuyerNick; the two are independent and neither fills the other.
        /// </summary>
        private string buyername;

        /// <summary>
        /// Starts as an empty list so orders is non-null on a new Trade; a null can still be
        /// assigned through the setter.
        /// </summary>
        private List<WebOrder> _orders = new List<WebOrder>();

        /// <summary>
        /// Shop identity shared with each IDataSource entity here; it says which shop the trade
        /// came from.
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
        // 是否新增的数据
        public bool IsNewInsert
        {
            // A plain bool, so it reads false until set.
            get;
            set;
        }

        /// <summary>
        /// 是否集中定制订单
        /// </summary>
        public string Is_jzservice_order
        {
            // Returns the text exactly as stored, which may be null.
            get
            {
                return is_jzservice_order;
            }
            set
            {
                is_jzservice_order = value;
            }
        }

        /// <summary>
        /// 买家留言内容
        /// </summary>
        public string Buyer_message
        {
            get
            {
                return buyer_message;
            }
            set
            {
                buyer_message = value;
            }
        }

        /// <summary>
        /// 买家昵称
        /// </summary>
        public string Buyername
        {
            get
            {
                return buyername;
            }
            set
            {
                buyername = value;
            }
        }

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

        public DateTime? EndTime
        {
            get
            {
                return endTime;
            }
            set
            {
                endTime = value;
            }
        }

        public double? BuyerCodFee
        {
            get
            {
                return buyerCodFee;
            }
            set
            {
                buyerCodFee = value;
            }
        }

        public double? SellerCodFee
        {
            get
            {
                return sellerCodFee;
            }
            set
            {
                sellerCodFee = value;
            }
        }

        public double? ExpressAgency
        {
            get
            {
                return expressAgency;
            }
            set
            {
                expressAgency = value;
            }
        }

        /// <summary>
        /// SellerNick and SellerName are separate values.
        /// </summary>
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

        /// <summary>
        /// Title and Type are free text with no allowed-value list.
        /// </summary>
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

        /// <summary>
        /// Price and Num are kept as given; nothing multiplies them into TotalFee.
        /// </summary>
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

        public int? Num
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

        public string TId
        {
            get
            {
                return tId;
            }
            set
            {
                tId = value;
            }
        }

        /// <summary>
        /// Free text, with no check against IsShShip or Shipper.
        /// </summary>
        public string ShippingType
        {
            get
            {
                return shippingType;
            }
            set
            {
                shippingType = value;
            }
        }

        public string AlipayNo
        {
            get
            {
                return alipayNo;
            }
            set
            {
                alipayNo = value;
            }
        }

        /// <summary>
        /// Payment, Payment_org, DiscountFee, AdjustFee, TotalFee and PostFee are all independent;
        /// none is recalculated when another changes.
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

        public double? Payment_org
        {
            get
            {
                return payment_org;
            }
            set
            {
                payment_org = value;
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
        /// Free text; no set of allowed status values is enforced here.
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

        public string TradeMemo
        {
            get
            {
                return tradeMemo;
            }
            set
            {
                tradeMemo = value;
            }
        }

        /// <summary>
        /// PayTime, ModifyTime and ConsignTime are independent DateTime? values; none is set when a
        /// status changes.
        /// </summary>
        public DateTime? PayTime
        {
            get
            {
                return payTime;
            }
            set
            {
                payTime = value;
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

        /// <summary>
        /// Stored as assigned, not summed from the orders list.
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

        public double? PostFee
        {
            get
            {
                return postFee;
            }
            set
            {
                postFee = value;
            }
        }

        public string BuyerAlipayNo
        {
            get
            {
                return buyerAlipayNo;
            }
            set
            {
                buyerAlipayNo = value;
            }
        }

        /// <summary>
        /// Receiver name and address parts are separate strings with no joining or validation here.
        /// </summary>
        public string ReceiverName
        {
            get
            {
                return receiverName;
            }
            set
            {
                receiverName = value;
            }
        }

        /// <summary>
        /// Auto-property defaulting to null, unlike its neighbours that use named private fields;
        /// it reads and writes the same way.
        /// </summary>
        public string ReceiverCountry
        {
            get;

            set;
        }

        public string ReceiverState
        {
            get
            {
                return receiverState;
            }
            set
            {
                receiverState = value;
            }
        }

        public string ReceiverCity
        {
            get
            {
                return receiverCity;
            }
            set
            {
                receiverCity = value;
            }
        }

        public string ReceiverDistrict
        {
            get
            {
                return receiverDistrict;
            }
            set
            {
                receiverDistrict = value;
            }
        }

        public string ReceiverAddress
        {
            get
            {
                return receiverAddress;
            }
            set
            {
                receiverAddress = value;
            }
        }

        public string ReceiverZip
        {
            get
            {
                return receiverZip;
            }
            set
            {
                receiverZip = value;
            }
        }

        /// <summary>
        /// Mobile and phone are kept apart as raw text; no number format is checked.
        /// </summary>
        public string ReceiverMobile
        {
            get
            {
                return receiverMobile;
            }
            set
            {
                receiverMobile = value;
            }
        }

        public string ReceiverPhone
        {
            get
            {
                return receiverPhone;
            }
            set
            {
                receiverPhone = value;
            }
        }

        /// <summary>
        /// Null until a consign time is assigned.
        /// </summary>
        public DateTime? ConsignTime
        {
            get
            {
                return consignTime;
            }
            set
            {
                consignTime = value;
            }
        }

        public string BuyerEmail
        {
            get
            {
                return buyerEmail;
            }
            set
            {
                buyerEmail = value;
            }
        }

        /// <summary>
        /// Stored as given, not derived from payment or fees.
        /// </summary>
        public double? CommissionFee
        {
            get
            {
                return commissionFee;
            }
            set
            {
                commissionFee = value;
            }
        }

        public string SellerAlipayNo
        {
            get
            {
                return sellerAlipayNo;
            }
            set
            {
                sellerAlipayNo = value;
            }
        }

        public string SellerMobile
        {
            get
            {
                return sellerMobile;
            }
            set
            {
                sellerMobile = value;
            }
        }

        public string SellerPhone
        {
            get
            {
                return sellerPhone;
            }
            set
            {
                sellerPhone = value;
            }
        }

        public string SellerName
        {
            get
            {
                return sellerName;
            }
            set
            {
                sellerName = value;
            }
        }

        public string SellerEmail
        {
            get
            {
                return sellerEmail;
            }
            set
            {
                sellerEmail = value;
            }
        }

        /// <summary>
        /// AvailableConfirmFee and ReceivedPayment are stored values only; neither is computed from
        /// Payment here.
        /// </summary>
        public double? AvailableConfirmFee
        {
            get
            {
                return availableConfirmFee;
            }
            set
            {
                availableConfirmFee = value;
            }
        }

        /// <summary>
        /// A bool?, so the answer can be left as null; nothing ties it to PostFee.
        /// </summary>
        public bool? HasPostFee
        {
            get
            {
                return hasPostFee;
            }
            set
            {
                hasPostFee = value;
            }
        }

        public double? ReceivedPayment
        {
            get
            {
                return receivedPayment;
            }
            set
            {
                receivedPayment = value;
            }
        }

        /// <summary>
        /// CodFee, BuyerCodFee and SellerCodFee are three independent values; none is derived from
        /// another.
        /// </summary>
        public double? CodFee
        {
            get
            {
                return codFee;
            }
            set
            {
                codFee = value;
            }
        }

        /// <summary>
        /// Free text with no check against CodFee or IsCod.
        /// </summary>
        public string CodStatus
        {
            get
            {
                return codStatus;
            }
            set
            {
                codStatus = value;
            }
        }

        public DateTime? TimeoutActionTime
        {
            get
            {
                return timeoutActionTime;
            }
            set
            {
                timeoutActionTime = value;
            }
        }

        public int? BuyerFlag
        {
            get
            {
                return buyerFlag;
            }
            set
            {
                buyerFlag = value;
            }
        }

        public int? SellerFlag
        {
            get
            {
                return sellerFlag;
            }
            set
            {
                sellerFlag = value;
            }
        }

        public long? NumiId
        {
            get
            {
                return numiId;
            }
            set
            {
                numiId = value;
            }
        }

        public string Promotion
        {
            get
            {
                return promotion;
            }
            set
            {
                promotion = value;
            }
        }

        /// <summary>
        /// Invoice title text; nothing ties it to InvoiceNo.
        /// </summary>
        public string InvoiceName
        {
            get
            {
                return invoiceName;
            }
            set
            {
                invoiceName = value;
            }
        }

        /// <summary>
        /// TradeFrom is a separate string from WebOrder.OrderFrom; each is set on its own.
        /// </summary>
        public string TradeFrom
        {
            get
            {
                return tradeFrom;
            }
            set
            {
                tradeFrom = value;
            }
        }

        /// <summary>
        /// Stored as text; no URL parsing or check is done.
        /// </summary>
        public string AlipayURL
        {
            get
            {
                return alipayURL;
            }
            set
            {
                alipayURL = value;
            }
        }

        /// <summary>
        /// Returns the live list instance, not a copy, so adding or removing items through it
        /// changes this Trade directly.
        /// </summary>
        public List<WebOrder> orders
        {
            get
            {
                return _orders;
            }
            // Replaces the list reference outright; the old list is not merged, and null is stored
            // as given.
            set
            {
                _orders = value;
            }
        }

        /// <summary>
        /// No access modifier, so the field is private; it starts at 0.
        /// </summary>
        int needWriteBackState;

        /// <summary>
        /// Plain int with no range or meaning enforced in this class.
        /// </summary>
        public int NeedWriteBackState
        {
            get
            {
                return needWriteBackState;
            }
            set
            {
                needWriteBackState = value;
            }
        }


        public string Seller_Memo
        {
            get;

            set;
        }

        /// <summary>
        /// A bool?, while IsCod and IsUpdateAmount below are plain bool and so default to false
        /// rather than null.
        /// </summary>
        public bool? HasBuyerMessage
        {
            get;

            set;
        }

        public bool IsCod
        {
            get;

            set;
        }

        /// <summary>
        /// Free text; not checked against IsCod.
        /// </summary>
        public string BuyerPayMode
        {
            get;

            set;
        }

        /// <summary>
        /// Plain flag, false until set; no member here reacts to it.
        /// </summary>
        public bool IsUpdateAmount
        {
            get;

            set;
        }

        /// <summary>
        /// 发货单号
        /// </summary>
        public string SendID
        {
            // Same name as WebOrder.SendID; the two are set separately and not kept in step by
            // code here.
            get;

            set;
        }

        /// <summary>
        /// 物流公司
        /// </summary>
        public string LogisticsCompany
        {
            // LogisticsCompany and Shipper both hold carrier text but are separate properties;
            // setting one leaves the other unchanged.
            get;

            set;
        }

        /// <summary>
        /// 物流运单号
        /// </summary>
        public string InvoiceNo
        {
            // Holds a waybill number, unrelated to InvoiceName above despite the shared word.
            get;

            set;
        }

        /// <summary>
        /// 支付货币
        /// </summary>
        public string PaymentCurrency
        {
            // Plain text with no currency-code check.
            get;

            set;
        }

        /// <summary>
        /// 是否当广州当仓自提
        /// </summary>
        public bool? IsShShip
        {
            // Nullable, so null means the source sent no value for this flag.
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
        /// 门店编号
        /// </summary>
        public string StoreCode
        {
            // Plain text, null until set.
            get;
            set;
        }


        /// <summary>
        /// 要求配送时间
        /// </summary>
        public string DeliveryTime { get; set; }
    }
}
