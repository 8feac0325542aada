/*
 * Turns a DataTable of vendor rows into an XML string for a third-party warehouse.
 */
using Kingdee.ECP.Model;

namespace Kingdee.ECP.DataConverterInterface.TPL
{
    /// <summary>
    /// 第三方仓储供应商信息解析接口
    /// </summary>
    public interface ITPLVendorConverter
    {
        string ConvertVendorUploadToXml(TaskInfo task, WebTPLInfo tplInfo, System.Data.DataTable Items, int pagesize, int pageno);
    }
}
