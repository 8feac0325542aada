using Kingdee.ECP.Model;

namespace Kingdee.ECP.SDKInterface.TPL
{
    /// <summary>
    /// 物流供应商商品接口
    /// </summary>
   public interface ITPLGoodsOperator
    {
        /// <summary>
        /// 商品上架接口
        /// </summary>
        /// <param name="task"></param>
        /// <param name="_webtpl"></param>
        /// <param name="reqXml"></param>
        /// <returns></returns>
        object UploadOnSaleItems(TaskInfo task, IWebTPL _webtpl, string reqXml);
    }
}
