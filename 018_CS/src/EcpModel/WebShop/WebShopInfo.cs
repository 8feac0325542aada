/*
 * Describes one online shop and its stock link, stored in table IC_WebshopToStorage. Properties
 * marked KField map to named columns of that table. Properties without that mark are not tied to a
 * column here, such as IsLogged, IsSandbox, sender and the sync options. ShopOrderType is computed
 * from WebShopType each time it is read rather than stored. Some string and date properties use
 * initialized backing fields, so a new instance reads defined values before any load.
 */
using System;
using Kingdee.ECP.Resources;

namespace Kingdee.ECP.Model
{
    #region WebShopInfo
    /// <summary>
    /// The KTable attribute names the table, and each KField attribute below names the column its
    /// property maps to.
    /// </summary>
    [KTable("IC_WebshopToStorage")] 
    public class WebShopInfo
    {
        /// <summary>
        /// 用于订单模块显示状态判断的
        /// </summary>
        public bool IsLogged { get; set; }

        #region old proporty, to be canceled
        // 全部定义为枚举变量
        [KField("FWebShopType")]
        public ShopType WebShopType { set; get; }

        /// <summary>
        /// ShopCategory is kept as plain text, while WebShopType and SaleMode are enums.
        /// </summary>
        [KField("FShopCategory")]
        public String ShopCategory { set; get; }

        [KField("FShopSaleMode")]
        public ShopSaleMode SaleMode { set; get; }

        public OrderType ShopOrderType
        {
            get
            {
                // The conversion goes by member name, so it returns the OrderType member with the
                // same name as the current ShopType member. Enum.Parse throws if OrderType has no
                // such name.
                Object sellertype = Enum.Parse(typeof(OrderType), WebShopType.ToString());
                return ((OrderType)sellertype);
            }
        }
        //开放平台沙箱 是否测试模式
        public Boolean IsSandbox { get; set; }
        // 订单参数
        // 发件方
        public String sender { set; get; }
        // 发件人电话
        public string senderTelphone { set; get; }

        #endregion old proporty, to be canceled

        /// <summary>
        /// 系统内ID
        /// </summary>
        [KField("FID")]
        public int FID { set; get; }
        /// <summary>
        /// 商城ID：FMediumHeadID
        /// </summary>
        [KField("FWebshopID")]
        public String WebshopID { set; get; }
        /// <summary>
        /// 商城名称
        /// </summary>
        [KField("FWebshopName")]
        public String WebshopName { set; get; }
        /// <summary>
        /// 商城网址
        /// </summary>
        [KField("FWebshopWebsite")]
        public String WebshopWebSite { set; get; }

        /// <summary>
        /// An initialized field keeps AppKey from reading null on a fresh instance. It reads ""
        /// until it is set.
        /// </summary>
        private string _appKey=string.Empty;
        /// <summary>
        /// 应用Key：FLoginName
        /// </summary>
        [KField("FLoginName")]
        public string AppKey { set { _appKey = value; } get { return _appKey; } }

        /// <summary>
        /// AppSecret also starts as "" instead of null.
        /// </summary>
        private string _appSecret = string.Empty;
        /// <summary>
        /// 应用密匙：FPwd
        /// </summary>
        [KField("FPwd")]
        public string AppSecret { set { _appSecret = value; } get { return _appSecret; } }

        private string topFixedAppKey = string.Empty;
        private string topFixedAppSecret = string.Empty;

        /// <summary>
        /// 授权Session Key：FSessionKey
        /// </summary>
        [KField("FSessionKey")]
        public String SessionKey { set; get; }


        /// <summary>
        /// 刷新令牌：FRefreshToken
        /// </summary>
        [KField("FRefreshToken")]
        public String RefreshToken { set; get; }

        /// <summary>
        /// Until a value is loaded, RefreshTime reads DateTime.MaxValue. That date is later than
        /// any real timestamp, so comparisons treat an unloaded time as not yet reached.
        /// </summary>
        DateTime refreshTime = DateTime.MaxValue;
        /// <summary>
        /// 刷新时间：FRefreshTime
        /// </summary>
        [KField("FRefreshTime")]
        public DateTime RefreshTime
        {
            // The setter stores any value with no check, including DateTime.MinValue.
            set { refreshTime = value; }
            get { return refreshTime; }
        }
        /// <summary>
        /// 仓库编号：FStorage 
        /// </summary>
        [KField("FStorage")]
        public String StockNumber { set; get; }
        /// <summary>
        /// 仓库ID：FStorage
        /// </summary>
        [KField("FStorage",FFieldDSPName="FStockID",FSRCFieldName="FNumber",FSRCTableName="t_Stock",FSRCTableNameAs="t_Stock1",FDSPFieldName="FItemID")]
        public int StockID { set; get; }
        /// <summary>
        /// 已作废：FUnUsed
        /// </summary>
        [KField("FUnUsed")]
        public Boolean IsUnUsed { set; get; }
        /// <summary>
        /// 已测试：FIsTested
        /// </summary>
        [KField("FIsTested")]
        public Boolean IsTested { set; get; }
        /// <summary>
        /// 是否同步库存：FIsSyncStock
        /// </summary>
        [KField("FIsSyncStock")]
        public Boolean IsSyncStock { set; get; }
        /// <summary>
        /// 预留模式：FReservedMode
        /// </summary>
        [KField("FReservedMode")]
        public int ReservedMode { set; get; }
        /// <summary>
        /// 预留数量：FReservedQty
        /// </summary>
        [KField("FReservedQty")]
        public long ReservedQty { set; get; }
        /// <summary>
        /// 预留比例：FReservedRatio
        /// </summary>
        [KField("FReservedRatio")]
        public decimal ReservedRatio { set; get; }
        /// <summary>
        /// 卖家账号：FSellerAccount
        /// </summary>
        [KField("FSellerAccount")]
        public String SellerAccount { set; get; }
        // 款项类型
        /// <summary>
        /// 款项账户编码：FPayAccount
        /// </summary>
        [KField("FPayAccount")]
        public String PayAccountNumber { set; get; }
        /// <summary>
        /// 支付宝ID:FAlipayID
        /// </summary>
        [KField("FAlipayID")]
        public String FAlipayID { set; get; }
        /// <summary>
        /// 款项账户ID：FPayAccount
        /// </summary>
        [KField("FPayAccount", FFieldDSPName = "FPayAcctID", FSRCFieldName = "FNumber", FSRCTableName = "t_BK_Acnt", FSRCTableNameAs = "t_BK_Acnt1", FDSPFieldName = "FItemID")]
        public int FPayAcctID { set; get; }

        /// <summary>
        /// 同步方式 1：手动/2：顺序/3：定时任务/4：交替：FSynchType
        /// </summary>
        public Int32 FSynchType { set; get; }
        // 订单默认审核，如果为false，则不需要处理下面订单的选项 v8.0新加
        /// <summary>
        /// 是否自动审核订单：FSyncCheckOrder
        /// </summary>
        public Int32 FSyncCheckOrder { set; get; }

        public WebShopInfo()
        {
            topFixedAppKey = "YOUR_APP_KEY";
            topFixedAppSecret = "YOUR_APP_SECRET";
        }
    }

    #endregion WebShopInfo
}
