using System.Collections.Generic;

namespace Kingdee.ECP.Bussiness
{
    /// <summary>
    /// 淘宝子任务
    /// </summary>
    public class TopSubTask
    {
        /// <summary>
        /// 店铺ID
        /// </summary>
        public int WebShopFID { get; set; }

        /// <summary>
        /// 大任务ID
        /// </summary>
        public string RefundTaskID { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public string StartTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public string EndTime { get; set; }

        /// <summary>
        /// 最多表子任务下 集合默认为第一页
        /// </summary>
        public List<string> SubTaskIDs { get; private set; }

        /// <summary>
        /// SubTaskIDs starts empty and is never null. Its setter is private, so callers add to the
        /// list instead of replacing it.
        /// </summary>
        public TopSubTask()
        {
            SubTaskIDs = new List<string>();
        }
    }
}
