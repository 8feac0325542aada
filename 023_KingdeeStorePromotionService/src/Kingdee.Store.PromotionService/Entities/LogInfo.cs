using System;
using System.Collections.Concurrent;

namespace Kingdee.Store.PromotionService
{
    /// <summary>
    /// 日志对象
    /// </summary>
    public class LogInfo
    {
        /// <summary>
        /// 记录日期
        /// </summary>
        public DateTime Date { get; set; }
        /// <summary>
        /// 记录消息
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 线程ID
        /// </summary>
        public int ThreadID { get; set; }

    }

}
