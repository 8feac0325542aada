/*
 * Creates one shared logger from LogManager on the first call, then returns that same instance on
 * later calls.
 */
namespace Kingdee.ECP.SQLServerDAL
{
    using Kingdee.ECP.ILogger;
    using Kingdee.ECP.LogFactory;

    internal class LogProxy
    {
        private static ILogger logger;

        public static ILogger Logger()
        {
            if (logger == null)
            {
                logger = LogManager.GetLogger();
            }
            return logger;
        }
    }
}
