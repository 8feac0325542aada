/*
 * Declares how third-party warehouse stock requests become XML strings. These are inventory
 * queries built from a DataTable of items or a single item string, and stock-out create, query and
 * cancel messages, each taking the task, warehouse info, pagesize and pageno.
 */
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using System.Data;

namespace Kingdee.ECP.DataConverterInterface.TPL
{
    /// <summary>
    /// 第三方仓储库存信息解析接口
    /// </summary>
    public interface ITPLStockConverter
    {
        /// <summary>
        /// 转换库存查询
        /// </summary>
        string ConvertInventoryQueryItemToXml(TaskInfo task, WebTPLInfo tplInfo, DataTable Items, int pagesize, int pageno);

        string ConvertInventoryPageQueryItemToXml(TaskInfo task, WebTPLInfo tplInfo, string item, int pagesize, int pageno);

        /// <summary>
        /// Takes one header row, an entrys string and a two-string lookup returning a DataTable.
        /// </summary>
        string ConvertStockOutToXml(TaskInfo task, WebTPLInfo tplInfo, DataRow Items, string entrys, int pagesize, int pageno, System.Func<string, string, DataTable> func);

        string ConvertQueryStockOutToXml(TaskInfo task, WebTPLInfo tplInfo, string orderID, int pagesize, int pageno);

        string ConvertStockOutCancelToXml(TaskInfo task, WebTPLInfo tplInfo, string orderID, int pagesize, int pageno);
    }
}
