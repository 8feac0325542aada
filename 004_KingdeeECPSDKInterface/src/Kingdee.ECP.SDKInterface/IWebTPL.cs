/*
 * Provider connection contract: Init takes provider info and a sandbox flag, and four getters
 * return goods, order, stock and vendor operators whose methods each take an IWebTPL and request
 * XML.
 */
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;


namespace Kingdee.ECP.SDKInterface
{
    public interface IWebTPL
    {
        TPLType WebTPLType { get; }

        WebTPLInfo WebTPLInfo { set; get; }

        bool IsSandbox { get; }

        void Init(WebTPLInfo TPLInfo, bool isSandBox);

              
        TPL.ITPLGoodsOperator GetTPLGoodsOperator();

        TPL.ITPLOrdersOperator GetTPLOrderOperator();

        TPL.ITPLStockOperator GetTPLStockOperator();

        TPL.ITPLVendorOperator GetTPLVendorOperator();
     }
}
