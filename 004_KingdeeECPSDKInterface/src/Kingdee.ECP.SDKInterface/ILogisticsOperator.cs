using Kingdee.ECP.Model;


namespace Kingdee.ECP.SDKInterface
{
    /// <summary>
    /// 物流接口
    /// </summary>
    public interface ILogisticsOperator
    {
        /// <summary>
        /// 拉取物流信息
        /// </summary>
        /// <param name="task"></param>
        /// <param name="_webshop"></param>
        /// <returns></returns>
        object GetLogistics(TaskInfo task, IWebShop _webshop);

        /// <summary>
        /// The trade is identified by strTradeID together with strSellerNick, both passed as
        /// strings.
        /// </summary>
        object GetExpressTraceInfo(TaskInfo task, IWebShop _webshop, string strTradeID, string strSellerNick);

    }
}
