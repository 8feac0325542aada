/*
 * Turns a DataTable of item rows into an XML string for a third-party warehouse, given pagesize
 * and pageno.
 */
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using System.Data;

namespace Kingdee.ECP.DataConverterInterface.TPL
{
    /// <summary>
    /// 第三方仓储商品信息解析接口
    /// </summary>
    public interface ITPLGoodsConverter
    {
        string ConvertGoodsToXml(TaskInfo task, WebTPLInfo tplInfo, DataTable Items, int pagesize, int pageno);
    }
}
