using System;
using Kingdee.ECP.Resources;

namespace Kingdee.ECP.Model
{
    /// <summary>
    /// 标志当前任务的属性。
    /// </summary>
    public enum TaskStatus
    {
        /// <summary>
        /// 仅创建了，还没有添加到任务调度中
        /// </summary>
        Empty = 0,
        /// <summary>
        /// 任务已经添加到队列中，等待执行
        /// </summary>
        Created = 0,
        /// <summary>
        /// 任务已经开始执行了
        /// </summary>
        Start = 1,
        /// <summary>
        /// 任务正常的完成了
        /// </summary>
        Finish = 2,
        /// <summary>
        /// 任务被取消
        /// </summary>
        Cancel = 4,
        EXCUTING = 1,
        FINSHED = 2,
        CANCAL = 4,
        /// <summary>
        /// 已请求取消，任务心跳时停止
        /// </summary>
        Canceling = 3,
        StopUpload = 3,
        Stopped = 3,

    }
    /// <summary>
    /// 后台异步任务属性
    /// </summary>
    public class TaskInfo
    {
        /// <summary>
        /// 任务参数
        /// </summary>
        public String TaskPara { set; get; }
        /// <summary>
        /// 任务ID GUID
        /// </summary>
        public String TaskId { get; private set; }
        /// <summary>
        /// 任务是基础数据还是订单数据
        /// </summary>
        public StartSyncDataMode TaskType { set; get; }

        public TPLStartSyncDataMode TaskTPLType { set; get; }

        /// <summary>
        /// Never assigned after initialisation.
        /// </summary>
        private readonly string strGuid = string.Empty;
        // 构造
        public TaskInfo()
        {
            // Each new task gets a fresh GUID string, and TaskId can only be set from inside the
            // class.
            TaskId = Guid.NewGuid().ToString();
        }

        public TaskInfo(string taskId)
        {
            // Null or empty input falls back to a new GUID. A whitespace-only id is kept as given.
            if (string.IsNullOrEmpty(taskId) == false)
            {
                TaskId = taskId;
            }
            else
            {
                TaskId = Guid.NewGuid().ToString();
            }
        }

    }
}
