/*
 * Declares how third-party warehouse order requests become XML strings. It covers sales, purchase
 * (inbound) and return orders, each with create, query and cancel forms, plus batch sales, batch
 * inbound and sales detail. Every method takes the task, the warehouse info, pagesize and pageno.
 * Single-order creates take one DataRow header and an entrys string. Queries and cancels take an
 * order ID.
 */
using System;
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using System.Data;

namespace Kingdee.ECP.DataConverterInterface.TPL
{
    /// <summary>
    /// 第三方仓储订单信息解析接口
    /// </summary>
    public interface ITPLOrdersConverter
    {
        string ConvertSailOrderToXml(TaskInfo task, WebTPLInfo tplInfo, DataTable Items, int pagesize, int pageno);

        /// <summary>
        /// The batch sales form adds a delegate that maps a string to a DataTable.
        /// </summary>
        string ConvertBatchSailOrderToXml(TaskInfo task, WebTPLInfo tplInfo, DataTable Items, int pagesize, int pageno,Func<string, DataTable> func);

        /// <summary>
        /// The header row, the entrys string and a delegate that maps two strings to a DataTable go
        /// together here, and the same shape recurs in ConvertReturnOrderToXml.
        /// </summary>
        string ConvertPurchaseOrderToXml(TaskInfo task, WebTPLInfo tplInfo, DataRow Items,string entrys, int pagesize, int pageno, Func<string, string, DataTable> func);

        /// <summary>
        /// 批量入库
        /// </summary>
        string ConvertBatchPurchaseOrderToXml(TaskInfo task, WebTPLInfo tplInfo, DataTable Items, int pagesize, int pageno);

        string ConvertQueryPurchaseOrderToXml(TaskInfo task, WebTPLInfo tplInfo, string orderID, int pagesize, int pageno);

        string ConvertQuerySailOrderToXml(TaskInfo task, WebTPLInfo tplInfo, string orderID, int pagesize, int pageno);

        string ConvertDetailSailOrderToXml(TaskInfo task, WebTPLInfo tplInfo, string orderID, int pagesize, int pageno);

        /// <summary>
        /// Sales and return cancels take a single-string lookup delegate, but the purchase cancel
        /// does not.
        /// </summary>
        string ConvertSailOrderCancelToXml(TaskInfo task, WebTPLInfo tplInfo, string orderID, int pagesize, int pageno, Func<string, DataTable> func);

        string ConvertPurchaseOrderCancelToXml(TaskInfo task, WebTPLInfo tplInfo, string orderID, int pagesize, int pageno);

        /// <summary>
        /// 销售退仓
        /// </summary>
        string ConvertReturnOrderToXml(TaskInfo task, WebTPLInfo tplInfo, DataRow Items,string entrys, int pagesize, int pageno, Func<string, string, DataTable> func);

        /// <summary>
        /// 退货单查询
        /// </summary>
        string ConvertQueryReturnOrderToXml(TaskInfo task, WebTPLInfo tplInfo, string orderID, int pagesize, int pageno);

        /// <summary>
        /// 退货单取消
        /// </summary>
        string ConvertReturnOrderCancelToXml(TaskInfo task, WebTPLInfo tplInfo, string orderID, int pagesize, int pageno, Func<string, DataTable> func);
    }
}
