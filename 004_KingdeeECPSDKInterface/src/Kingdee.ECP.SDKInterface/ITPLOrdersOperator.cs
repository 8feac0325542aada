using Kingdee.ECP.Model;

namespace Kingdee.ECP.SDKInterface.TPL
{
    /// <summary>
    /// 物流供应商销售订单接口
    /// </summary>
   public interface ITPLOrdersOperator
    {
        /// <summary>
        /// 批量上传销售出库订单接口
        /// </summary>
        /// <param name="task"></param>
        /// <param name="_webtpl"></param>
        /// <param name="reqXml"></param>
        /// <returns></returns>
        object BatchUploadOnSailOrders(TaskInfo task, IWebTPL _webtpl, string reqXml);

        /// <summary>
        /// 单个上传销售出库订单接口
        /// </summary>
        /// <param name="task"></param>
        /// <param name="_webtpl"></param>
        /// <param name="reqXml"></param>
        /// <returns></returns>
        object UploadOnSailOrder(TaskInfo task, IWebTPL _webtpl, string reqXml);

        /// <summary>
        /// 单个上传线上采购入库单接口
        /// </summary>
        /// <param name="task"></param>
        /// <param name="_webtpl"></param>
        /// <param name="reqXml"></param>
        /// <returns></returns>
        object UploadOnPurchaseOrder(TaskInfo task, IWebTPL _webtpl, string reqXml);

        /// <summary>
        /// 批量上传线上采购入库单接口
        /// </summary>
        /// <param name="task"></param>
        /// <param name="_webtpl"></param>
        /// <param name="reqXml"></param>
        /// <returns></returns>
        object BatchUploadOnPurchaseOrders(TaskInfo task, IWebTPL _webtpl, string reqXml);

        
        /// <summary>
        /// 批量查询线上采购入库单接口
        /// </summary>
        /// <param name="task"></param>
        /// <param name="_webtpl"></param>
        /// <param name="reqXml"></param>
        /// <returns></returns>
        object QueryOnPurchaseOrder(TaskInfo task, IWebTPL _webtpl, string reqXml);

        /// <summary>
        /// 批量查询线上销售入库单接口
        /// </summary>
        /// <param name="task"></param>
        /// <param name="_webtpl"></param>
        /// <param name="reqXml"></param>
        /// <returns></returns>
        object QueryOnSailOrder(TaskInfo task, IWebTPL _webtpl, string reqXml);
        

        /// <summary>
        /// 查询单个线上销售订单
        /// </summary>
        /// <param name="task"></param>
        /// <param name="_webtpl"></param>
        /// <param name="reqXml"></param>
        /// <returns></returns>
        object DetailOnSailOrder(TaskInfo task, IWebTPL _webtpl, string reqXml);
        

        /// <summary>
        /// 批量取消线上销售订单接口
        /// </summary>
        /// <param name="task"></param>
        /// <param name="_webtpl"></param>
        /// <param name="reqXml"></param>
        /// <returns></returns>
        object CancelOnSailOrder(TaskInfo task, IWebTPL _webtpl, string reqXml);

        /// <summary>
        /// 取消线上采购入库订单接口
        /// </summary>
        /// <param name="task"></param>
        /// <param name="_webtpl"></param>
        /// <param name="reqXml"></param>
        /// <returns></returns>
        object CancelOnPurchaseOrder(TaskInfo task, IWebTPL _webtpl, string reqXml);


        /// <summary>
        /// 上传线上退货单
        /// </summary>
        /// <param name="task"></param>
        /// <param name="_webtpl"></param>
        /// <param name="reqXml"></param>
        /// <returns></returns>
        object UploadOnReturnOrder(TaskInfo task, IWebTPL _webtpl, string reqXml);

        /// <summary>
        ///查询线上退货单
        /// </summary>
        /// <param name="task"></param>
        /// <param name="_webtpl"></param>
        /// <param name="reqXml"></param>
        /// <returns></returns>
        object QueryOnReturnOrder(TaskInfo task, IWebTPL _webtpl, string reqXml);

        /// <summary>
        ///线上退货单
        /// </summary>
        /// <param name="task"></param>
        /// <param name="_webtpl"></param>
        /// <param name="reqXml"></param>
        /// <returns></returns>
        object CancelOnReturnOrder(TaskInfo task, IWebTPL _webtpl, string reqXml);




    }

}
