/*
 * Creates one logger from LogManager on the first request and hands that same instance back on
 * every later call.
 */
using Kingdee.ECP.ILogger;
using Kingdee.ECP.LogFactory;

namespace Kingdee.ECP.DataDispatcher
{
    /// <summary>
    /// 日志操作帮助类
    /// </summary>
    internal class LogProxy
    {
        static ILogger.ILogger logger;

        /// <summary>
        /// 日志操作类
        /// </summary>
        /// <returns></returns>
        public static ILogger.ILogger Logger()
        {
            if (logger == null)
            {
                logger = LogManager.GetLogger();
            }
            return logger;
        }
    }
}
