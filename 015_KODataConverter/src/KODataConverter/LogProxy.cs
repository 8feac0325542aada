/*
 * Fetches a logger from LogManager on first request and caches it in a static field, so later
 * calls return that same instance.
 */
using Kingdee.ECP.LogFactory;
using Kingdee.Utilities;
using Kingdee.ECP.KException;

namespace Kingdee.ECP.KODataConverter
{
    class LogProxy
    {
        private static Kingdee.ECP.ILogger.ILogger logger;

        public static Kingdee.ECP.ILogger.ILogger Logger()
        {
            if (logger == null)
            {
                logger = LogManager.GetLogger();
            }
            return logger;
        }
    }
}
