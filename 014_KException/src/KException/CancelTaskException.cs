/*
 * Two exceptions whose constructors, as a side effect, write a FAIL flow record saying the task
 * was stopped, one for a shop and one for a TPL entry, each with an empty first text.
 */
using Kingdee.ECP.LogFactory;
using Kingdee.ECP.Model;
using System;
namespace Kingdee.ECP.KException
{
    /// <summary>
    /// 任务中止异常
    /// </summary>
    public class CancelTaskException : Exception
    {
        public CancelTaskException(TaskInfo task, WebShopInfo shopInfo)
        {
            LogManager.GetLogger().FlowRecord(task, shopInfo, ILogger.RecordType.FAIL, string.Empty, "任务中止");
        }
    }

    public class CancelTPLTaskException : Exception
    {
        public CancelTPLTaskException(TaskInfo task, WebTPLInfo tplInfo)
        {
            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, ILogger.RecordType.FAIL, string.Empty, "任务中止");
        }
    }
}
