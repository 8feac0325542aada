/*
 * Sends vendor data to the Order100 SDK by wrapping the caller's XML in a TplVendorUploadRequest
 * and running it through the KOTPL client, with the session key and login name from WebTPLInfo.
 * The IWebTPL must be a KOTPL or the cast throws, and the task argument is not read.
 */
namespace Kingdee.ECP.KOSDKFacade.TPL
{
    using Kingdee.ECP.Model;
    using Kingdee.ECP.SDKInterface;
    using Kingdee.ECP.SDKInterface.TPL;
    using Kingdee.Order100.SDK;
    using Kingdee.Order100.SDK.Request;
    using Kingdee.Order100.SDK.Response;

    public class TPLKOVendor : ITPLVendorOperator
    {
        public object VendorUpload(TaskInfo task, IWebTPL _webtpl, string reqXml)
        {
            TplVendorUploadRequest request = null;
            TplVendorUploadResponse response = null;
            WebTPLInfo webTPLInfo = _webtpl.WebTPLInfo;
            KOTPL kotpl = (KOTPL) _webtpl;
            request = new TplVendorUploadRequest();
            request.ReqXml = reqXml;
            response = kotpl.GetInstance().Execute<TplVendorUploadResponse>(request, webTPLInfo.SessionKey, webTPLInfo.FLoginName);
            return response;
        }
    }
}
