/*
 * Manages two task queues, TaskFlow and TPLTaskFlow, through MidData. Workers poll the status-0
 * rows returned by GetCanStartTask and GetTPLCanStartTask. They claim a TaskFlow task with
 * TaskStatusExchange(id, 1), which succeeds only while the row is still at status 0. While a task
 * runs, the worker writes progress and calls CheckTaskCancel or CheckTPLTaskCancel. These refresh
 * the heartbeat time and throw a cancel exception once the stored status equals
 * TaskStatus.Canceling. The "running" queries also stamp the CheckRunTime setting, which
 * GetCheckRunTime reads back.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using Kingdee.ECP.KException;


namespace Kingdee.ECP.SQLServerDAL
{
    /// <summary>
    /// TaskDAL 类
    /// </summary>
    public static class TaskDAL
    {
        /// <summary>
        /// 获取打开自动下载的店铺
        /// </summary>
        public static DataTable GetAutoDownShop()
        {
            // Returns the shops whose AutoDownload setting row holds the value '0'.
            string sql = @"select FWebShopFID,FWebShopID from IC_SynchSetting where FSettingName='AutoDownload' and FSettingValue='0'";
            return MidData.ExecuteDt(sql);
        }

        #region 从任务服务器获取
        /// <summary>
        /// 获取正在运行的任务
        /// </summary>
        public static DataTable GetTaskRuning()
        {
            // One batch both lists the TaskFlow rows whose status is not 0, 2 or 10 and stamps
            // CheckRunTime with the server time. As a result, every poll also refreshes the value
            // that GetCheckRunTime returns.
            string sql = "SELECT * FROM TaskFlow where FStatus not in (0,2,10 );"+
            "update IC_SynchSetting set FSettingValue=GETDATE() where FSettingName='CheckRunTime'";

            return MidData.ExecuteDt(sql);
        }

        public static DateTime GetCheckRunTime()
        {
            string sql = "select FSettingValue from IC_SynchSetting where FSettingName='CheckRunTime'";
            object vluCheckTime = MidData.ExecuteScalar(sql);
            // When there is no row or the value is NULL, a CheckRunTime row is inserted with the
            // server time and the local current time is returned.
            if (vluCheckTime == DBNull.Value || vluCheckTime == null)
            {
                MidData.ExecuteSql("insert IC_SynchSetting (FSettingName,FSettingValue,FSynchChanged)values('CheckRunTime',getdate(),0)");
                return DateTime.Now;
            }

            return Convert.ToDateTime(vluCheckTime);

        }
        public static int TaskStatusExchange(string taskId, int status)
        {
            try
            {
                StringBuilder ddd = new StringBuilder();
                if (status == 1)
                {
                    ddd.AppendLine(string.Format("if exists(select top 1 1 from TaskFlow where FTaskId = '{0}' and FStatus = 0)", EscapeSql(taskId)));
                    ddd.AppendLine("   begin");
                    ddd.AppendLine(string.Format("       UPDATE TaskFlow SET FStatus={1},FRefreshTime=getdate(),FUserName='{2}' where FTaskId='{0}' and FStatus = 0", EscapeSql(taskId), status, EscapeSql(Environment.MachineName)));
                    ddd.AppendLine("       select @@ROWCOUNT");
                    ddd.AppendLine("   end");
                    ddd.AppendLine("else");
                    ddd.AppendLine("   select 0");
                }
                else
                {
                    ddd.AppendLine(string.Format("UPDATE TaskFlow SET FStatus={1},FRefreshTime=getdate() where FTaskId='{0}'", EscapeSql(taskId), status));
                    ddd.AppendLine("select 1");
                }
                
                object obj = MidData.ExecuteScalar(ddd.ToString());

                if (obj != null)
                {
                    return int.Parse(obj.ToString());
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                // An error returns 0, the same value as a lost claim. It is logged only when
                // LogLevel is above 3.
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().Write("TaskHeartBeat 异常：" + ex.Message);
                }
                return 0;
            }
        }


        #region 读取第三方仓储任务
        /// <summary>
        /// 获取正在运行的第三方仓储任务列表
        /// </summary>
        public static DataTable GetTPLTaskRuning()
        {
            // Same pattern as GetTaskRuning, limited to FWebtplType 2 to 5, and excluding only
            // statuses 0 and 2. It also refreshes CheckRunTime.
            string sql = "SELECT * FROM TPLTaskFlow where FStatus not in (0,2 ) and FWebtplType in (2,3,4,5);" +
            "update IC_SynchSetting set FSettingValue=GETDATE() where FSettingName='CheckRunTime'";

            return MidData.ExecuteDt(sql);
        }

        /// <summary>
        /// 修改第三方仓储任务状态
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="status"></param>
        public static void TPLTaskStatusExchange(string taskId, int status)
        {
            try
            {
                // Sets the status unconditionally. Errors are swallowed, and are logged only when
                // LogLevel is above 3.
                string sql = string.Format("UPDATE TPLTaskFlow SET FStatus={1},FRefreshTime=getdate() where FTaskId='{0}'", EscapeSql(taskId), status);
                MidData.ExecuteSql(sql);
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().Write("第三方仓储TaskHeartBeat 异常：" + ex.Message);
                }
            }
        }
        #endregion

        public static string GetAutoDownTaskID(string shopID)
        {
            // First deletes the shop's pending (status 0) type-99 tasks, so a task that has not
            // started is never returned. Then it returns the ID of a remaining type-99 task whose
            // status is not 2, taken from the first row. It returns an empty string when none is
            // left.
            string sql = string.Format("delete from TaskFlow where FTaskType=99 and FStatus=0 and fwebshopid='{0}';"+
            "SELECT FTaskId FROM TaskFlow where FTaskType=99 and FStatus!=2 and fwebshopid='{0}'", EscapeSql(shopID));
            
            object obj = MidData.ExecuteScalar(sql);
            if (obj == DBNull.Value || obj == null)
                return string.Empty;

            return obj.ToString();
        }

        //toTaskType=99 表示自动下载订单
        public static void InsertNewTask(string taskID, string shopID, string taskNamePara, int taskType,int taskPriority,int status)
        {
            // Inserts a task with the given status. The refresh time is set by the server.
            string sql = string.Format(@"insert TaskFlow(FTaskId,fwebshopid,FTaskName, FTaskType, FPriority, FStatus,  FRefreshTime)values('{0}','{1}','{2}',{3},{4},{5},getdate())",
            EscapeSql(taskID), EscapeSql(shopID), EscapeSql(taskNamePara), taskType, taskPriority, status);
            MidData.ExecuteSql(sql);
        }

        public static void InsertNewTask(string taskID, string shopID, string taskNamePara, int taskType, int taskPriority)
        {
            // Inserts with status 0, which makes the task visible to GetCanStartTask right away.
            string sql = string.Format(@"insert TaskFlow(FTaskId,fwebshopid,FTaskName, FTaskType, FPriority, FStatus,  FRefreshTime)values('{0}','{1}','{2}',{3},{4},{5},getdate())",
            EscapeSql(taskID), EscapeSql(shopID), EscapeSql(taskNamePara), taskType, taskPriority, 0);
            MidData.ExecuteSql(sql);
        }

        /// <summary>
        /// 获取可以开始执行的任务
        /// </summary>
        /// <returns></returns>
        public static DataTable GetCanStartTask()
        {
            // Reads at most 100 waiting tasks without taking locks. A returned task may already
            // have been taken, in which case claiming it through TaskStatusExchange with status 1
            // returns 0.
            string sql = @"select top 100 * from TaskFlow with(nolock) where FStatus=0 ";
            return MidData.ExecuteDt(sql);
        }

        /// <summary>
        /// 获取可以开始执行的任务
        /// </summary>
        /// <returns></returns>
        public static DataTable GetTPLCanStartTask()
        {
            // Unlike GetCanStartTask, this returns every waiting TPL task of types 2 to 5, with no
            // row limit.
            string sql = @"select * from TPLTaskFlow where FStatus=0 and FWebTpltype in (2,3,4,5)";
            return MidData.ExecuteDt(sql);
        }

        /// <summary>
        /// 将任务运行进度写入数据库
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="per"></param>
        /// <param name="desc"></param>
        public static void SetTPLProgressStatus(string taskId, int per, string desc)
        {
            try
            {
                // Writes the percentage and the escaped description to FRemark and refreshes the
                // heartbeat time. Errors are swallowed.
                string sql = string.Format("UPDATE TPLTaskFlow SET fprogressPer={1},FRemark='{2}', FRefreshTime=getdate() where FTaskId='{0}'", EscapeSql(taskId), per, EscapeSql(desc));
                MidData.ExecuteSql(sql);
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().Write("TaskHeartBeat 异常：" + ex.Message);
                }
            }
        }
        public static void SetTPLProgressStatus(string taskId, int i, int count, string desc)
        {
            if (string.IsNullOrEmpty(desc))
                desc = string.Empty;

            // The percentage is rounded up: i=1 and count=3 gives ceil(33.33) = 34, and i=3 and
            // count=3 gives 100. count must be positive for the value to be meaningful.
            SetTPLProgressStatus(taskId, (int)Math.Ceiling((double)i / count * 100), desc);
        }

        public static void CheckTPLTaskCancel(TaskInfo task, WebTPLInfo tplInfo)
        {
            // Each call also refreshes the task's heartbeat. A task-cancel exception is the only
            // signal of cancellation.
            if (TaskStatus.Canceling == TPLTaskHeartBeat(task.TaskId))
            {
                throw new CancelTPLTaskException(task, tplInfo);
            }
        }
        private static TaskStatus TPLTaskHeartBeat(string taskID)
        {
            int vlu = 0;

            // Writes the client's local time in sortable "s" format (yyyy-MM-ddTHH:mm:ss), not the
            // server's GETDATE, then reads the status. A missing task reads as 0.
            string sql = string.Format(@"
UPDATE TPLTaskFlow SET FRefreshTime='{1}' Where FTaskId='{0}'
SELECT TOP 1 FStatus FROM TPLTaskFlow Where FTaskId='{0}'
", EscapeSql(taskID), DateTime.Now.ToString("s"));
            object obj = MidData.ExecuteScalar(sql);
            if (obj != DBNull.Value && obj != null)
            {
                vlu = Convert.ToInt32(obj);
            }

            return (TaskStatus)vlu;
        }

        /// <summary>
        /// 将任务运行进度写入数据库
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="per"></param>
        /// <param name="desc"></param>
        public static void SetProgressStatus(string taskId, int per,string desc)
        {
            try
            {
                // Same as the TPL version, but the description goes to fprogressMemo in TaskFlow.
                string sql = string.Format("UPDATE TaskFlow SET fprogressPer={1},fprogressMemo='{2}', FRefreshTime=getdate() where FTaskId='{0}'", EscapeSql(taskId), per, EscapeSql(desc));
                MidData.ExecuteSql(sql);
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().Write("TaskHeartBeat 异常：" + ex.Message);
                }
            }
        }
        public static void CheckTaskCancel(TaskInfo task, WebShopInfo shopInfo)
        {
            // Relies on TaskHeartBeat, so checking for cancellation also keeps the task's refresh
            // time current.
            if (TaskStatus.Canceling == TaskHeartBeat(task.TaskId))
            {
                throw new CancelTaskException(task, shopInfo);
            }
        }

        internal static TaskStatus TaskHeartBeat(string taskID)
        {
            int vlu = 0;
            
          // Same two-step heartbeat as TPLTaskHeartBeat, applied to TaskFlow.
          string sql = string.Format(@"
UPDATE TaskFlow SET FRefreshTime='{1}' Where FTaskId='{0}'
SELECT TOP 1 FStatus FROM TaskFlow Where FTaskId='{0}'
", EscapeSql(taskID), DateTime.Now.ToString("s"));
            object obj = MidData.ExecuteScalar(sql);
            if (obj != DBNull.Value && obj != null)
            {
                vlu = Convert.ToInt32(obj);
            }
            
            return (TaskStatus)vlu;
        }

        public static void StartLeftRefundTask()
        {
            StringBuilder ddd = new StringBuilder();
            // Returns type-4001 tasks in status 10 to status 0 when their refresh time is older
            // than the oldest refresh time among type-88 tasks in status 0 or 1. Example: if the
            // oldest such type-88 task was refreshed at 10:00, a 4001 task last refreshed at 09:59
            // is reset and one refreshed at 10:01 is not. With no such type-88 tasks, the cutoff
            // is the current server time.
            ddd.AppendLine("update TaskFlow set FStatus = 0 where FTaskType = 4001 and FStatus = 10");
            ddd.AppendLine("and FRefreshTime <");
            ddd.AppendLine("(");
            ddd.AppendLine(" select isnull(min(FRefreshTime),GETDATE()) as MinTime from TaskFlow with(nolock)");
            ddd.AppendLine(" where FTaskType = 88 and FStatus in (0,1)");
            ddd.AppendLine(")");
            MidData.ExecuteSql(ddd.ToString());
        }

        #endregion

        /// <summary>
        /// Doubles single quotes for use inside SQL literals. Null becomes an empty string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return (value ?? string.Empty).Replace("'", "''");
        }
    }
}
