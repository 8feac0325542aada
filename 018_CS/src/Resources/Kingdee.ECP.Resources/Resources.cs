/*
 * Enumerations and a small attribute shared across the ECP code. Most numeric values are persisted
 * in database columns, and different spellings of one platform, status or warehouse share one
 * value, so parsing any spelling gives the same stored number. OrderState members carry platform
 * status codes that ShopTypeAttribute.GetName maps back to member names.
 */
using System;

namespace Kingdee.ECP.Resources
{
    /// <summary>
    /// 网店平台类型（存于IC_WebshopToStorage.FWebShopType，数值不可变）；同一平台的不同写法取同一值。
    /// Pinduoduo及其后声明的为新平台（下载订单默认状态掩码63）。
    /// </summary>
    public enum ShopType
    {
        /// <summary>
        /// The values are explicit, so declaration order does not set them; VIP = 6 is declared
        /// after Amazon = 7 with no effect.
        /// </summary>
        ShopTypeNone = 0,
        TaoBao = 1,
        Taobao = 1,
        TAOBAO = 1,
        Tmall = 2,
        TMALL = 2,
        JingDong = 3,
        Paipai = 4,
        DangDang = 5,
        Amazon = 7,
        AMAZON = 7,
        YHD = 8,
        Vancl = 9,
        VIP = 6,
        Vip = 6,
        Suning = 10,
        SuNing = 10,
        Ecshop = 11,
        ShopEx = 12,
        Ali1688 = 13,
        Aliexpress = 14,
        Gome = 15,
        Ebay = 16,
        EBAY = 16,
        NonTaoBao = 17,
        NonTaoBao2010 = 18,
        FenXiao = 19,
        TaoBaoShop = 20,
        GX_TAOBAO = 21,
        TAOBAO2 = 22,
        TAOBAO_FX = 23,
        Alipay = 24,
        CRM = 25,
        Union = 26,
        Im228 = 27,
        Koudai = 28,
        Kdian = 29,
        WeiDian = 30,
        Wxw = 31,
        /// <summary>
        /// Wxshop is 1001, out of sequence, and no member uses 32.
        /// </summary>
        Wxshop = 1001,
        TaoxieTaobao = 33,
        TaoxiePaipai = 34,
        TaoxieYihaodian = 35,
        TaoxieEbaymarketplaces = 36,
        Mogujie = 37,
        Yintai = 38,
        AMX = 39,
        HiPiHi = 40,
        HuaMei = 41,
        HuiTun = 42,
        JuTuanCn = 43,
        Renrendian = 44,
        OneShop = 45,
        ZhiHuiFu = 46,
        CHINAPNR20 = 47,
        EBuy = 48,
        Wish = 49,
        BugSales = 50,
        ShangYuHui = 51,
        /// <summary>
        /// Only here do the values start ascending without gaps up to 88. A test such as value
        /// &gt;= 52 matches the members declared from here on, but Wxshop (1001) was declared
        /// earlier and would also pass.
        /// </summary>
        Pinduoduo = 52,
        PDD = 53,
        PDDShop = 54,
        MT = 55,
        Meitun = 56,
        JIT = 57,
        YouZan = 58,
        Youzan = 58,
        YouzanMall = 59,
        SyncWeiDianGoods = 60,
        AmazonShop = 61,
        ALBB = 62,
        ALIYUN_MIA = 63,
        C1688 = 64,
        CCJ = 65,
        DD = 66,
        DW = 67,
        FIVESTAR = 68,
        FOUR68 = 69,
        GM = 70,
        GPetal = 71,
        GYL = 72,
        HYG = 73,
        JD = 74,
        JHJWH = 75,
        JM = 76,
        JZJZ = 77,
        Jing = 78,
        KDN = 79,
        KSDS = 80,
        LINE = 81,
        MGJ = 82,
        MSH = 83,
        MY = 84,
        PP = 85,
        SN = 86,
        TuCao = 87,
        /// <summary>
        /// 88 is the highest sequential value; a new platform added after it takes the next free
        /// number.
        /// </summary>
        ZRW = 88,    }

    /// <summary>
    /// 网店订单类型，与ShopType同名同值（WebShopInfo.ShopOrderType按名称转换）
    /// </summary>
    public enum OrderType
    {
        /// <summary>
        /// Mirrors ShopType name for name and value for value. A platform added to ShopType without
        /// a matching name here has no OrderType counterpart for the name-based conversion.
        /// </summary>
        ShopTypeNone = 0,
        TaoBao = 1,
        Taobao = 1,
        TAOBAO = 1,
        Tmall = 2,
        TMALL = 2,
        JingDong = 3,
        Paipai = 4,
        DangDang = 5,
        Amazon = 7,
        AMAZON = 7,
        YHD = 8,
        Vancl = 9,
        VIP = 6,
        Vip = 6,
        Suning = 10,
        SuNing = 10,
        Ecshop = 11,
        ShopEx = 12,
        Ali1688 = 13,
        Aliexpress = 14,
        Gome = 15,
        Ebay = 16,
        EBAY = 16,
        NonTaoBao = 17,
        NonTaoBao2010 = 18,
        FenXiao = 19,
        TaoBaoShop = 20,
        GX_TAOBAO = 21,
        TAOBAO2 = 22,
        TAOBAO_FX = 23,
        Alipay = 24,
        CRM = 25,
        Union = 26,
        Im228 = 27,
        Koudai = 28,
        Kdian = 29,
        WeiDian = 30,
        Wxw = 31,
        Wxshop = 1001,
        TaoxieTaobao = 33,
        TaoxiePaipai = 34,
        TaoxieYihaodian = 35,
        TaoxieEbaymarketplaces = 36,
        Mogujie = 37,
        Yintai = 38,
        AMX = 39,
        HiPiHi = 40,
        HuaMei = 41,
        HuiTun = 42,
        JuTuanCn = 43,
        Renrendian = 44,
        OneShop = 45,
        ZhiHuiFu = 46,
        CHINAPNR20 = 47,
        EBuy = 48,
        Wish = 49,
        BugSales = 50,
        ShangYuHui = 51,
        Pinduoduo = 52,
        PDD = 53,
        PDDShop = 54,
        MT = 55,
        Meitun = 56,
        JIT = 57,
        YouZan = 58,
        Youzan = 58,
        YouzanMall = 59,
        SyncWeiDianGoods = 60,
        AmazonShop = 61,
        ALBB = 62,
        ALIYUN_MIA = 63,
        C1688 = 64,
        CCJ = 65,
        DD = 66,
        DW = 67,
        FIVESTAR = 68,
        FOUR68 = 69,
        GM = 70,
        GPetal = 71,
        GYL = 72,
        HYG = 73,
        JD = 74,
        JHJWH = 75,
        JM = 76,
        JZJZ = 77,
        Jing = 78,
        KDN = 79,
        KSDS = 80,
        LINE = 81,
        MGJ = 82,
        MSH = 83,
        MY = 84,
        PP = 85,
        SN = 86,
        TuCao = 87,
        ZRW = 88,    }

    /// <summary>
    /// 网店销售模式
    /// </summary>
    public enum ShopSaleMode
    {
        /// <summary>
        /// The only mode, and also default(ShopSaleMode).
        /// </summary>
        Normal = 0,
    }

    /// <summary>
    /// 第三方仓库类型（存于IC_WebtplToStorage.FWebtplType）
    /// </summary>
    /// <remarks>
    /// 任务队列只取 FWebtplType 2、3、4、5 的仓储任务（TaskDAL.GetTPLCanStartTask/GetTPLTaskRuning，TPLDAL.SaveWebTPL），
    /// TaskExecute.TPLExecute 只执行 IRetail、Jushuitan、WDT、Taikang 的任务，而报文转换器（KOTPL*Converter）按
    /// SF/BEST/YILONG/QIMEN/FINEEX 的写法生成报文：所以这四个执行名各取队列的一个值，与该值的转换器写法同值，
    /// 队列取到的仓储都经 TPLExecute 走到分发器与转换器。WDT 与 QMT 在 TPLStockDispatcher 的同一 switch 里，不能同值。
    /// 同一仓储的不同写法取同一值（转换器与分发器各用一种写法）；InterOp 的取消默认奇门（5）、调拨上传默认顺丰（1）。
    /// 各值的声明次序使 ToString() 在 Mono 上得 SF/FINEEX/BEST/YILONG/QIMEN：ERP 仓库编码按 "类型名.仓库代码" 查
    /// （TPLDAL.SaveWebTPL 以这些名建仓库，CreatePurchaseReceipt 等以 FWebtplType.ToString() 查）。
    /// </remarks>
    public enum TPLType
    {
        None = 0,
        SF = 1,
        WEBTPL_SF = 1,
        WEBTPL_FINEEX = 2,
        FINEEX = 2,
        FineEx = 2,
        IRetail = 2,
        WEBTPL_BEST = 3,
        Best = 3,
        Taikang = 3,
        BEST = 3,
        WEBTPL_YILONG = 4,
        YiLong = 4,
        YILONG = 4,
        WDT = 4,
        WEBTPL_QIMEN = 5,
        QIMEN = 5,
        Qimen = 5,
        奇门 = 5,
        QMT = 5,
        Jushuitan = 5,
        /// <summary>
        /// From BBB = 11 the values are implicit and consecutive: C4PL 12, CAINIAO 13, DKH 14 …
        /// RUSUN 25, SHTYL 26 … 太阳神 34. Values 6 to 10 are unused, and inserting a name here
        /// renumbers everything after it.
        /// </summary>
        BBB = 11, C4PL, CAINIAO, DKH, EC, EHONG, GD, GGOU, JD, JL, JST, JSTERP, NKE, P360BUY, RUSUN,
        SHTYL, U8, WHB2BSTYLE2, WMAS, Westock, YOUSUU, 万色城, 优众, 太阳神,
    }

    /// <summary>
    /// 任务类型（TaskFlow.FTaskType）
    /// </summary>
    public enum StartSyncDataMode
    {
        /// <summary>
        /// Stored in FTaskType, so these sparse explicit values must stay as they are; a new task
        /// type needs an unused number.
        /// </summary>
        Form_DownBatch = 1,
        NORMAL_TOP_CHECK = 2,
        DownIncrementOrderByTid = 88,
        DownIncrement = 99,
        DownMatchering = 100,
        DownItems = 102,
        DownLogistics = 103,
        DownArea = 104,
        UpdateInventory = 105,
        WebOrderOfflineStatus = 106,
        WebOrderOnlienSend = 107,
        GetLogisticsAddress = 108,
        UpGoodsNumber = 109,
        DownMatcheringSpell = 111,
        RefundRefuse = 112,
        RefundAgree = 113,
        RefundRefuseBatch = 114,
        DownRefund = 115,
        RefundReturnAgree = 116,
        DownClientWebAccounts = 201,
        DownClientWebFinanceData = 202,
        Down203 = 203,
        支付宝对账下载 = 204,
        DownServerWebFinanceData = 205,
        DownWait = 1012,
        DownTid = 1101,
        DownWaitSpell = 1112,
        GenADS = 3001,
        UpdateShipment = 3002,
        RefreshRefund = 4001,
        DownItemsByModifyTime = 8001,
        DownGoodsbyNumIID = 8002,
        SyncGoodsCldERP = 9001,
        SyncOutStorageCldERP = 9002,
    }

    /// <summary>
    /// 第三方仓库任务类型（TPLTaskFlow.FTaskType）
    /// </summary>
    public enum TPLStartSyncDataMode
    {
        /// <summary>
        /// None = 0 is also default(TPLStartSyncDataMode).
        /// </summary>
        None = 0,
        DIRECT = 1,
        UploadItems = 100,
        InventoryQuery = 110,
        UploadPurchaseOrder = 120,
        UploadBatchSailOrders = 130,
        PurchaseOrderStatusQuery = 140,
        VendorUpload = 150,
        SailOrdersUpload = 160,
        UploadStockOutOrder = 180,
    }

    /// <summary>
    /// 网店授权方式
    /// </summary>
    public enum WebShopGrantType
    {
        AccessSignatureGrant = 0,
        Cunstom_Grant = 1,
    }

    /// <summary>
    /// 同步状态标志
    /// </summary>
    public enum APPSTATUS
    {
        /// <summary>
        /// NEED = 0, so a default-initialized APPSTATUS reads as NEED.
        /// </summary>
        NEED = 0,
        SYNCING = 1,
        DOWNLOAD_UPLOAD_FIN = 2,
        Stopped = 3,
    }

    /// <summary>
    /// 获取令牌状态
    /// </summary>
    public enum TokenStatus
    {
        start = 0,
        noaction = 1,
        howaction = 2,
    }

    /// <summary>
    /// 物流服务类型（淘宝shipping_type大写，存于FShippingType；没有时按快递38125）
    /// </summary>
    public enum ShippingType
    {
        /// <summary>
        /// Five consecutive codes from 38121 to 38125.
        /// </summary>
        FREE = 38121,
        POST = 38122,
        EMS = 38123,
        VIRTUAL = 38124,
        EXPRESS = 38125,
    }

    /// <summary>
    /// 网上订单交易状态（按淘宝交易状态名称转换，存于IC_Web2ERPOrders.FTransactionStatus）
    /// </summary>
    public enum TransActionState
    {
        SalesOrder = 81,
        TRADE_NO_CREATE_PAY = 38190,
        WAIT_BUYER_PAY = 38191,
        TRADE_WAIT_BUYER_PAY = 38191,
        PAY_PENDING = 38191,
        WAIT_PRE_AUTH_CONFIRM = 38191,
        WAIT_SELLER_SEND_GOODS = 38192,
        TRADE_WAIT_SELLER_SEND_GOODS = 38192,
        TRADE_SELLER_SEND_GOODS = 38192,
        WAIT_BUYER_CONFIRM_GOODS = 38193,
        TRADE_WAIT_BUYER_CONFIRM_GOODS = 38193,
        TRADE_CLOSED = 38194,
        TRADE_AUTOMATIC_CLOSED = 38194,
        TRADE_FINISHED = 38195,
        TRADE_CLOSED_BY_TAOBAO = 38196,
        SELLER_CONSIGNED_PART = 38197,
        TRADE_SELLER_CONSIGNED_PART = 38197,
        TRADE_BUYER_SIGNED = 38198,
    }

    public enum SaleStatus
    {
        /// <summary>
        /// Finished = 0, so default(SaleStatus) counts as finished.
        /// </summary>
        Finished = 0,
        NonFinished = 1,
    }

    /// <summary>
    /// 淘宝退款状态
    /// </summary>
    public enum TAORefundStatus
    {
        /// <summary>
        /// The values start at 1, so default(TAORefundStatus), which is 0, has no name.
        /// </summary>
        WAIT_SELLER_AGREE = 1,
        WAIT_BUYER_RETURN_GOODS = 2,
        WAIT_SELLER_CONFIRM_GOODS = 3,
        WAIT_BUYER_CONFIRM_GOODS = 4,
        WAIT_SELLER_CONFIRM_REFUND = 5,
        SELLER_REFUSE_BUYER = 6,
        CLOSED = 7,
        SUCCESS = 8,
        TERMINATE = 9,
    }

    /// <summary>
    /// 下载订单状态（按位置掩码）
    /// </summary>
    [Flags]
    public enum OrderState
    {
        /// <summary>
        /// The six status bits combine as 1|2|4|8|16|32 = 63, the mask the ShopType summary gives
        /// as the default for new platforms. 获取全部 = 64 is a separate bit, not that union.
        /// </summary>
        [ShopType("TRADE_WAIT_BUYER_PAY")]
        等待买家付款 = 1,
        [ShopType("TRADE_SELLER_SEND_GOODS")]
        买家已付款 = 2,
        [ShopType("TRADE_WAIT_BUYER_CONFIRM_GOODS")]
        已发货 = 4,
        [ShopType("TRADE_AUTOMATIC_CLOSED")]
        交易退款 = 8,
        [ShopType("TRADE_FINISHED")]
        交易成功 = 16,
        [ShopType("TRADE_SELLER_CONSIGNED_PART")]
        部分发货 = 32,
        /// <summary>
        /// This member has no ShopType code, so GetName can never return it.
        /// </summary>
        获取全部 = 64,
    }

    /// <summary>
    /// IC_SynchSetting.FSettingName
    /// </summary>
    public enum SynchSettings
    {
        /// <summary>
        /// The values are implicit, 0 to 3 in declaration order.
        /// </summary>
        GetToken,
        DownloadWebShops,
        LastSyncTime,
        StartSyncFromVB,
    }

    /// <summary>
    /// 枚举项对应的平台代码
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ShopTypeAttribute : Attribute
    {
        /// <summary>
        /// Set only through the constructor, i.e. from the attribute argument on each field.
        /// </summary>
        public string Code { get; private set; }

        public ShopTypeAttribute(string code)
        {
            Code = code;
        }

        /// <summary>
        /// 取代码对应的枚举项名称，找不到时返回代码本身
        /// </summary>
        public static string GetName(Type enumType, string code)
        {
            // Fields are scanned in reflection order and the first exact, case-sensitive match
            // wins: GetName(typeof(OrderState), "TRADE_FINISHED") gives "交易成功". An unmatched code
            // such as "XYZ" comes back as "XYZ", and null comes back as null.
            foreach (var field in enumType.GetFields())
            {
                foreach (ShopTypeAttribute attr in field.GetCustomAttributes(typeof(ShopTypeAttribute), false))
                {
                    if (attr.Code == code)
                        return field.Name;
                }
            }
            return code;
        }
    }

    /// <summary>
    /// Inside Kingdee.ECP.Resources an unqualified TimeoutException means this type, not
    /// System.TimeoutException, even where System is imported. It declares no message or
    /// constructors of its own.
    /// </summary>
    public class TimeoutException : Exception
    {
    }
}
