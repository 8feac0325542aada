using Kingdee.ECP.Model;


namespace Kingdee.ECP.SDKInterface
{
    /// <summary>
    /// 地域接口
    /// </summary>
    public interface IAreaOperator
    {

        /// <summary>
        /// 地域接口
        /// </summary>
        /// <returns></returns>
        object GetArea(TaskInfo task, IWebShop _webshop);
    }

}
