/*
 * Supplies a static generic hook that request-sending code calls with its client, shop info,
 * request and optional task.
 */
using Kingdee.Order100.SDK;
using Kingdee.ECP.Model;

namespace Kingdee.ECP.KOSDKFacade
{
    public class KOUnits
    {
        public static void LogOnAutoRetry<T>(IKisClient kisClient, WebShopInfo shopInfo, IKisRequest<T> request, TaskInfo task = null) where T : KisResponse
        {
        }
    }
}
