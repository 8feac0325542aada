/*
 * Fetches one logger from LogManager on first use and hands that same instance to every later
 * caller.
 */
using Kingdee.ECP.ILogger;
using Kingdee.ECP.LogFactory;

namespace Kingdee.ECP.KOSDKFacade
{
    internal class LogProxy
    {
        private static ILogger.ILogger logger=null;
        public static ILogger.ILogger Logger()
        {
            if(logger==null)
            {
                logger=LogManager.GetLogger();
            }
            return logger;
        }
    }
}
