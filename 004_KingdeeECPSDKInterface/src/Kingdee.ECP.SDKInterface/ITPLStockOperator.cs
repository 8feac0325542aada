using Kingdee.ECP.Model;


namespace Kingdee.ECP.SDKInterface.TPL
{
    /// <summary>
    /// 物流供应商库存接口
    /// </summary>
   public interface ITPLStockOperator
    {
        /// <summary>
        /// 库存查询接口
        /// </summary>
        /// <param name="task"></param>
        /// <param name="_webtpl"></param>
        /// <param name="reqXml"></param>
        /// <returns></returns>
        object InventoryQuery(TaskInfo task, IWebTPL _webtpl, string reqXml);

        /// <summary>
        /// 上传线下出库单接口
        /// </summary>
        /// <param name="task"></param>
        /// <param name="_webtpl"></param>
        /// <param name="reqXml"></param>
        /// <returns></returns>
        object UploadOnStockOutOrder(TaskInfo task, IWebTPL _webtpl, string reqXml);

        /// <summary>
        /// 查询线下出库单接口
        /// </summary>
        /// <param name="task"></param>
        /// <param name="_webtpl"></param>
        /// <param name="reqXml"></param>
        /// <returns></returns>
        object QueryOnStockOutOrder(TaskInfo task, IWebTPL _webtpl, string reqXml);

        /// <summary>
        /// 取消线下出库单接口
        /// </summary>
        /// <param name="task"></param>
        /// <param name="_webtpl"></param>
        /// <param name="reqXml"></param>
        /// <returns></returns>
        object CancelOnStockOutOrder(TaskInfo task, IWebTPL _webtpl, string reqXml);

    }
}
