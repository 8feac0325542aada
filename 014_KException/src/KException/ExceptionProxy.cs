using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using Kingdee.ECP.LogFactory;
namespace Kingdee.ECP.KException
{
    /// <summary>
    /// 捕获异常代理
    /// </summary>
    public class ExceptionProxy
    {
        # region 私有变量

           /// <summary>
           /// Obtained once when the class is first used and shared by every static method below.
           /// </summary>
           static ILogger.ILogger logger = LogManager.GetLogger();

        #endregion

        #region 公共接口

        /// <summary>
        /// SDK业务操作异常
        /// </summary>
        /// <param name="shopInfo">商城对象</param>
        /// <param name="ex">异常信息</param>
        /// <param name="methodName">SDK类反射执行类名[ plugin|service|testconnect ]</param>
        public static void SDKOperationException(WebShopInfo shopInfo, System.Exception ex, string methodName)
        {
            // Only log level 4 and above writes anything; at lower levels the exception is dropped
            // without trace.
            if (ECPConfig.LogLevel > 3)
            {
                // Only the message is kept, not the stack trace or inner exceptions.
                string message = string.Format("函数{0}中出现异常：{1}", methodName, ex.Message);
                logger.Write(shopInfo, message);
            }
        }

        /// <summary>
        /// 数据转化异常
        /// </summary>
        /// <param name="shopInfo"></param>
        /// <param name="ex"></param>
        public static void DataConverterException( WebShopInfo shopInfo, System.Exception ex)
        {
            if (ECPConfig.LogLevel > 3)
            {
                logger.Write(shopInfo, ex.Message);
            }
        }

        /// <summary>
        /// 数据下载异常
        /// </summary>
        /// <param name="shopInfo"></param>
        /// <param name="ex"></param>
        public static void DownloadFlowException( WebShopInfo shopInfo, System.Exception ex)
        {

        }

        #endregion

        

        /// <summary>
        /// BLL异常
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="methodName"></param>
        public static void BLLExcepiton(System.Exception ex, string methodName)
        {
            // Overload for callers without a shop; the logger receives null as the shop.
            BLLExcepiton(null, ex, methodName);
        }

        /// <summary>
        /// BLL异常
        /// </summary>
        /// <param name="shopInfo"></param>
        /// <param name="ex"></param>
        /// <param name="methodName"></param>
        public static void BLLExcepiton(WebShopInfo shopInfo, System.Exception ex, string methodName)
        {
            // Same level gate and message format as SDKOperationException.
            if (ECPConfig.LogLevel > 3)
            {
                string message = string.Format("函数{0}中出现异常：{1}", methodName, ex.Message);
                logger.Write(shopInfo, message);
            }
        }
    }
}
