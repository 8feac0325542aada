/*
 * Sends caller-built goods XML to the third-party warehouse API. It uses the client, session key
 * and login name held by the KOTPL instance passed in, and returns the raw SDK response as object.
 */
using Kingdee.ECP.Model;
using Kingdee.ECP.SDKInterface;
using Kingdee.ECP.SDKInterface.TPL;
using Kingdee.Order100.SDK.Request;
using Kingdee.Order100.SDK.Response;

namespace Kingdee.ECP.KOSDKFacade.TPL
{
    public class TPLKOGoods : ITPLGoodsOperator
    {
        /// <summary>
        /// 上传商品资料给第三方仓储
        /// </summary>
        public object UploadOnSaleItems(TaskInfo task, IWebTPL _webtpl, string reqXml)
        {
            TplItemsUploadRequest _req = null;
            TplItemsUploadResponse rsp = null;

            WebTPLInfo m_WebTPLInfo = _webtpl.WebTPLInfo;
            KOTPL _KOWebTPL = (KOTPL)_webtpl;
            _req = new TplItemsUploadRequest();
            _req.ReqXml = reqXml;
            _req.ShopLoginName="480";

            // The third argument is the warehouse FLoginName, which KOUser.DownloadWebTPLs fills
            // from the record's fid. An exception from GetInstance or Execute reaches the caller
            // uncaught.
            rsp = _KOWebTPL.GetInstance().Execute(_req,m_WebTPLInfo.SessionKey,m_WebTPLInfo.FLoginName);

            return rsp;
        }
    }
}
