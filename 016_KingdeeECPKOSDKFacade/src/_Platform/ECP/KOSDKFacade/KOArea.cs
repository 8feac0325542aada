/*
 * Fetches the public area list using a token from CommDAL, returning null when no token exists.
 */
using Kingdee.ECP.Model;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.Order100.SDK;
using Kingdee.Order100.SDK.Request;
using Kingdee.Order100.SDK.Response;
namespace Kingdee.ECP.KOSDKFacade
{
    public class KOArea
    {
        public AreasGetResponse GetArea(TaskInfo task)
        {
            string sessionKey = CommDAL.GetToken();
            if (string.IsNullOrEmpty(sessionKey)) return null;
            var client = KOShop.GetClient();
            AreasGetRequest req = new AreasGetRequest();
            req.IsPub = true;
            // The client is built without shop info, so GetClient sets no timeout on it.
            AreasGetResponse areasresponse = client.Execute(req, sessionKey, "-1");
            return areasresponse;
        }
    }
}
