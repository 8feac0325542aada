/*
 * Holds one warehouse's WebTPLInfo and hands out both the SDK client and the operator objects that
 * use it. Init must run first: it rejects null and stores the record, and GetInstance throws until
 * WebTPLInfo is set. The operators returned by the Get...Operator methods hold no state and cast
 * the IWebTPL back to KOTPL to reach GetInstance, so they work only with this class.
 */
using System;
using Kingdee.ECP.KException;
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using Kingdee.ECP.SDKInterface;
using Kingdee.ECP.SDKInterface.TPL;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.Order100.SDK;
using Kingdee.ECP.KOSDKFacade.TPL;

namespace Kingdee.ECP.KOSDKFacade
{
    /// <summary>
    /// 第三方仓库Facade
    /// </summary>

    public class KOTPL : IWebTPL
    {
        /// <summary>
        /// Static, so GetInstance serializes client creation across all KOTPL instances rather than
        /// per warehouse.
        /// </summary>
        private static object obj = new object();
        private DateTime _logonTime = DateTime.Now;

        /// <summary>
        /// GetURL checks this first; while it is empty, the Order100 URL from TaoBaoConverter is
        /// used on every call.
        /// </summary>
        private static string URL = "";
        private TimeSpan expiredSpan = new TimeSpan(1, 0, 0, 0);
        private bool _isSandBox = false;



        /// <summary>
        /// 第三方仓库类型
        /// </summary>
        public TPLType WebTPLType
        {
            // Throws NullReferenceException if read before Init sets WebTPLInfo.
            get { return WebTPLInfo.FWebtplType; }
        }

        /// <summary>
        /// 授权url
        /// </summary>
        public string AuthorizeUrl
        {
            get { return ""; }
        }

        /// <summary>
        /// Tokenurl
        /// </summary>
        public string TokenUrl
        {
            get { return ""; }
        }

        /// <summary>
        /// 是否是沙箱环境
        /// </summary>
        public bool IsSandbox
        {
            get { return _isSandBox; }
        }

        /// <summary>
        /// 第三方仓储信息
        /// </summary>
        public  WebTPLInfo WebTPLInfo { get; set; }

        public static string GetURL()
        {
            if (!string.IsNullOrEmpty(URL))
                return URL;

            return TaoBaoConverter.GetOrder100APIURL();
        }

       /// <summary>
       /// The timeout is set only when a warehouse record is passed. GetInstance always passes one,
       /// so instance calls get 20000, while bare GetClient() calls keep the SDK default.
       /// </summary>
       public static AutoRetryClient GetClient(WebTPLInfo TPLInfo=null)
        {
            var client = new AutoRetryClient(GetURL(),
                                                  "YOUR_APP_KEY",
                                                  "YOUR_APP_SECRET");
            client.SetKisLogger(new HttpLogger());
            
            if (TPLInfo != null) //调用API
            {
                client.SetTimeout(20000);
            }
            
            return client;
        }

       public AutoRetryClient GetInstance()
        {
            if (this.WebTPLInfo != null)
            {
                lock (obj)
                {
                    return GetClient(this.WebTPLInfo);
                }
            }
            else
            {
                throw new Exception("第三方仓储数据未初始化，无法获取AppKey及AppSecret");
            }
        }
       

        public void Init(WebTPLInfo TPLInfo, bool isSandBox)
        {
            if (null == TPLInfo)
            {
                throw new Exception("第三方仓储数据不能为空");
            }
            this._isSandBox = isSandBox;
            // isSandBox only feeds IsSandbox; client creation in this class does not read it.
            this.WebTPLInfo = TPLInfo;
        }
        /// <summary>
        /// 获取第三方商品的操作者类
        /// </summary>
        public ITPLGoodsOperator GetTPLGoodsOperator()
        {
            // A new operator object is returned on every call.
            return new TPLKOGoods();
        }
        /// <summary>
        /// 获取第三方订单的操作者类
        /// </summary>
        public ITPLOrdersOperator GetTPLOrderOperator()
        {
            return new TPLKOOrders();//返回一个销售订单操作类
        }

        /// <summary>
        /// 获取第三方库存的操作者类
        /// </summary>
        public ITPLStockOperator GetTPLStockOperator()
        {
            return new TPLKOStock();
        }

        /// <summary>
        /// 获取第三方合作商操作者类
        /// </summary>
        public ITPLVendorOperator GetTPLVendorOperator()
        {
            return new TPLKOVendor();
        }

    }
}
