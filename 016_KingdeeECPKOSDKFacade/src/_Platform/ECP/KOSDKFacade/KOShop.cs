/*
 * Adapts a web shop to the order SDK. KOShop holds the WebShopInfo set by Init and builds a new
 * AutoRetryClient per call, with gzip, logging and a timeout chosen by shop type. It also hands
 * out operator objects for goods, logistics, orders, stock and finance. Init must run before
 * GetInstance or WebShopType, because both read WebShopInfo. HttpLogger forwards SDK log messages
 * to LogProxy.
 */
using System;
using Kingdee.ECP.ILogger;
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using Kingdee.ECP.SDKInterface;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.Order100.SDK;
using Kingdee.Order100.SDK.Request;
using Kingdee.Order100.SDK.Response;
using Kingdee.Order100.SDK.Unit;

namespace Kingdee.ECP.KOSDKFacade
{
    /// <summary>
    /// Routes every SDK log level to the same Write call, so errors, warnings and info are not told
    /// apart in the output.
    /// </summary>
    public class HttpLogger : IKisLogger
    {
        public void Error(string message)
        {
            LogProxy.Logger().Write(message);
        }

        public void Warn(string message)
        {
            LogProxy.Logger().Write(message);
        }

        public void Info(string message)
        {
            LogProxy.Logger().Write(message);
        }
    }

    public class KOShop : IWebShop
    {
        private DateTime _logonTime = DateTime.Now;
        private WebShopGrantType _grantType = WebShopGrantType.AccessSignatureGrant;
        private TimeSpan expiredSpan = new TimeSpan(1, 0, 0, 0);
        private bool _isSandBox = false;
        /// <summary>
        /// Shared by all shops; GetURL falls back to the converter's address while this stays
        /// empty.
        /// </summary>
        static string URL = "";
        /// <summary>
        /// Static lock object shared by every KOShop, serialising client construction in
        /// GetInstance across instances.
        /// </summary>
        static object obj = new object();
        public KOShop()
        {
            this._grantType = WebShopGrantType.AccessSignatureGrant;
        }

        public static string GetURL()
        {
            if (!string.IsNullOrEmpty(URL))
            {
                return URL;
            }
            return TaoBaoConverter.GetOrder100APIURL();
        }
        /// <summary>
        /// Creates a new client on every call; with a null ShopInfo no timeout is set, which is how
        /// KOArea and KOLogistics.GetKingdeeLogistics build theirs.
        /// </summary>
        public static AutoRetryClient GetClient(WebShopInfo ShopInfo = null)
        {
            string strUrl = GetURL();

            AutoRetryClient client = new AutoRetryClient(strUrl, "APP_KEY_PLACEHOLDER", "APP_SECRET_PLACEHOLDER");
            client.SetKisLogger(new HttpLogger());
            client.UseGzipEncoding = true;
            if (ShopInfo != null)
            {
                // Timeouts are in milliseconds: 150 s for VIP, Union and Im228, 30 s for
                // ShopType.Taobao and ShopType.Tmall, 60 s for ShopEx, 50 s for Paipai, and 20 s
                // for the Taoxie types and any other type.
                switch (ShopInfo.WebShopType)
                {
                    case ShopType.VIP:
                    case ShopType.Union:
                    case ShopType.Im228:
                        {
                            client.SetTimeout(1000 * 150); break;
                        }
                    case ShopType.Taobao:
                    case ShopType.Tmall:
                        {
                            client.SetTimeout(1000 * 30); break;
                        }
                    case ShopType.ShopEx:
                        {
                            client.SetTimeout(1000 * 60); break;
                        }
                    case ShopType.Paipai:
                        {
                            client.SetTimeout(1000 * 50);
                            break;
                        }
                    case ShopType.TaoxieTaobao:
                    case ShopType.TaoxiePaipai:
                    case ShopType.TaoxieYihaodian:
                    case ShopType.TaoxieEbaymarketplaces:
                        {
                            client.SetTimeout(1000 * 20);
                            break;
                        }
                    default:
                        {
                            client.SetTimeout(1000 * 20);
                            break;
                        }
                }
            }
            return client;
        }
        #region IWebShop 成员

        /// <summary>
        /// Reads through WebShopInfo, so calling it before Init throws NullReferenceException.
        /// </summary>
        public ShopType WebShopType
        {
            get
            {
                return this.WebShopInfo.WebShopType;
            }
        }

        public WebShopGrantType WebShopGrantType
        {
            get
            {
                return this._grantType;
            }
        }
        
        public string AuthorizeUrl
        {
            get
            {
                return "";
            }
        }
        
        public string TokenUrl
        {
            get
            {
                return "";
            }
        }

        public bool IsSandbox
        {
            get
            {
                return this._isSandBox;
            }
        }

        public Model.WebShopInfo WebShopInfo { get; set; }

        /// <summary>
        /// Throws when Init has not supplied WebShopInfo; otherwise returns a fresh client under
        /// the static lock, configured for this shop's type.
        /// </summary>
        public AutoRetryClient GetInstance()
        {
            AutoRetryClient client;
            if (this.WebShopInfo != null)
            {
                lock (obj)
                {
                    client = GetClient(this.WebShopInfo);
                }
            }
            else
            {
                throw new Exception("网店数据未初始化，无法获取AppKey及AppSecret");
            }
            return client;
        }

        /// <summary>
        /// Defaults the grant type to AccessSignatureGrant.
        /// </summary>
        public void Init(WebShopInfo ShopInfo, bool isSandBox)
        {
            Init(ShopInfo, WebShopGrantType.AccessSignatureGrant, isSandBox);
        }

        /// <summary>
        /// Rejects null shop info before changing any field, so a failed Init leaves the previous
        /// state intact.
        /// </summary>
        public void Init(WebShopInfo ShopInfo, WebShopGrantType shopGrantType, bool isSandBox)
        {
            if (ShopInfo == null)
            {
                throw new Exception("网店数据不能为空");
            }
            this._isSandBox = isSandBox;
            this._grantType = shopGrantType;
            this.WebShopInfo = ShopInfo;
        }

        /// <summary>
        /// Reports success on every call; no identity check is made.
        /// </summary>
        public bool UserIdentify()
        {
            return true;
        }
        
        public string RefreshToken()
        {
            return "";
        }

        /// <summary>
        /// Each getter returns a new operator object without passing this shop to it; the shown
        /// operators instead take the shop as an argument on each call.
        /// </summary>
        public IGoodsOperator GetGoodsOperator()
        {
            IGoodsOperator operatorGoods = new KOGoods();
            return operatorGoods;
        }

        public ILogisticsOperator GetLogisticsOperator()
        {
            ILogisticsOperator operatorlogistics = new KOLogistics();
            return operatorlogistics;
        }

        public IOrderOperator GetOrderOperator()
        {
            IOrderOperator operatorOrder = new KOOrder();
            return operatorOrder;
        }

        public IStockOperator GetStockOperator()
        {
            IStockOperator operatorStock = new KOStockOperator();
            return operatorStock;
        }

        public IFinanceOperator GetFinanceOperator()
        {
            IFinanceOperator financeOperator = new KOFinanceOperator();
            return financeOperator;
        }
        #endregion
    }
}
