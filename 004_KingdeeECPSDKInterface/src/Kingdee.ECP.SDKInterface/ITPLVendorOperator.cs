/*
 * Contract for uploading vendor data, given as an XML request string.
 */
using Kingdee.ECP.Model;


namespace Kingdee.ECP.SDKInterface.TPL
{
   public interface ITPLVendorOperator
    {
        object VendorUpload(TaskInfo task,IWebTPL _webtpl,string reqXml);
    }
}
