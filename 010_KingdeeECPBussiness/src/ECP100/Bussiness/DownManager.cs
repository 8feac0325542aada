/*
 * Schedules and runs download tasks for web shops and third-party warehouses, driven by rows in a
 * task table. A host hands in shop, time-slot and warehouse data through SetShopList and
 * SetTplList, then calls StartTaskFlow repeatedly. Each pass refreshes tokens and shop lists,
 * closes stale running rows, queues scheduled auto downloads, and starts one thread per startable
 * task. Taobao auto downloads are split into order-id subtasks of type 88, grouped in topSubTasks.
 * When all of a shop's groups finish, its refund task is released; once no shop is pending in
 * lstAutoList, a background stock sync runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using Kingdee.ECP.KOSDKFacade;
using Kingdee.ECP.LogFactory;
using Kingdee.ECP.KODataConverter;
using System.Data;
using System.Configuration;
using Kingdee.Order100.SDK.Util;
using Jayrock.Json;
using Kingdee.Order100.SDK.Unit;

namespace Kingdee.ECP.Bussiness
{
    /// <summary>
    /// 下载调度类
    /// </summary>
    public class DownManager
    {
        /// <summary>
        /// Static, so every DownManager instance shares it; guards lstAutoList in SetShopList,
        /// StartTaskFlow, AutoDown and AutoIsFinsh.
        /// </summary>
        private static object lockAutoDown = new object();
        /// <summary>
        /// 等待下载的网店自动下载任务队列
        /// </summary>
        private HashSet<string> lstAutoList;

        /// <summary>
        /// 刚做的队列，防止自动下载时出现缺口
        /// </summary>
        private HashSet<string> lstAutoListDone;
        /// <summary>
        /// 网店时间队列
        /// </summary>
        private Dictionary<string, List<KeyValuePair<int, string>>> lstSynTimeQueue;
        /// <summary>
        /// 网店信息队列
        /// </summary>
        private Dictionary<string, WebShopInfo> lstWebshopInfoList;
        /// <summary>
        /// 第三方仓库信息队列
        /// </summary>
        private List<WebTPLInfo> lstWebtplInfoList;
        /// <summary>
        /// 任务列表
        /// </summary>
        private HashSet<string> taskList;
        /// <summary>
        /// 第三方仓储任务列表
        /// </summary>
        private HashSet<string> tpltaskList;
        /// <summary>
        /// Each entry groups the order-id subtasks that ParseTopTask creates for one shop's auto
        /// download, plus the refund task that is released when the group empties; guarded by
        /// lockThread.
        /// </summary>
        private readonly List<TopSubTask> topSubTasks;
        /// <summary>
        /// 定时委托类
        /// </summary>
        private Action reLoadShopList;
        /// <summary>
        /// 是否启用第三方仓储
        /// </summary>
        private bool isTpl;
        /// <summary>
        /// 是否主进程
        /// </summary>
        private bool isMainProcess = true;
        /// <summary>
        /// 最大线程数
        /// </summary>
        private int iThreadCount = 5;
        /// <summary>
        /// 每个任务的最大订单数
        /// </summary>
        private int iMaxTidCount = 500;
        /// <summary>
        /// 定时执行调度
        /// </summary>
        public event FixTimeDoDelegate FixTimeDoEvent;

        /// <summary>
        ///定时执行调度
        /// </summary>
        public event FixTPLTimeDoDelegate FixTPLTimeDoEvent;

        /// <summary>
        /// 定时执行调度
        /// </summary>
        public event FixVIPTimeDoDelegate FixVIPTimeDoEvent;

        /// <summary>
        /// 定时执行调度
        /// </summary>
        public event FixVIPTimeDoDelegate FixAutoDownAccountTimeDoEvent;

        /// <summary>
        /// 构造函数
        /// </summary>
        public DownManager( Action act)
        {
            // Run by ReLoadShop after a token is obtained or shop or warehouse lists are
            // downloaded; when null, reloading is skipped.
            this.reLoadShopList = act;
            this.taskList = new HashSet<string>();
            this.tpltaskList = new HashSet<string>();
            // Holds shop FIDs, as strings, whose auto download is still pending; AutoIsFinsh
            // removes them and starts SyncStock when the set becomes empty.
            this.lstAutoList = new HashSet<string>();
            // Holds keys of the form FID:HH:mm, one per time slot queued today, so a slot is
            // queued once even if StartTaskFlow runs more than once in that minute; cleared
            // nightly and by SetShopList.
            this.lstAutoListDone = new HashSet<string>();
            this.topSubTasks = new List<TopSubTask>();
            //是否启用第三方仓储
            if (ConfigurationManager.AppSettings["IsEnableTPL"] == "1")
                this.isTpl = true;
            else
                this.isTpl = false;

            // Only the exact value "0" makes this a secondary process; a missing key or any other
            // value keeps the default true. A secondary process runs only tasks of type 88 (see
            // StartTask).
            if (ConfigurationManager.AppSettings["IsMainProcess"] != null)
            {
                string mp = ConfigurationManager.AppSettings["IsMainProcess"].ToString();

                if (string.Compare(mp, "0") == 0)
                {
                    this.isMainProcess = false;
                }
            }

            // Caps concurrent type-88 worker threads in StartTask; an empty value keeps 5, and a
            // non-numeric value makes int.Parse throw out of the constructor.
            if (ConfigurationManager.AppSettings["iThreadCount"] != null)
            {
                string tc = ConfigurationManager.AppSettings["iThreadCount"].ToString();

                if (!string.IsNullOrEmpty(tc))
                {
                    this.iThreadCount = int.Parse(tc);
                }
            }
            // Batch size for splitting order ids in ParseTopTask; with 500, 1200 ids become
            // subtasks of 500, 500 and 200. It follows the same parsing rules as iThreadCount.
            if (ConfigurationManager.AppSettings["iMaxTidCount"] != null)
            {
                string tc = ConfigurationManager.AppSettings["iMaxTidCount"].ToString();

                if (!string.IsNullOrEmpty(tc))
                {
                    this.iMaxTidCount = int.Parse(tc);
                }
            }
        }

        /// <summary>
        /// 设置网店队列
        /// </summary>
        /// <param name="tList"></param>
        /// <param name="shopList"></param>
        public void SetShopList(Dictionary<string, List<KeyValuePair<int, string>>> tList,
            Dictionary<string, WebShopInfo> shopList)
        {
            // Keeps the caller's dictionaries by reference, then clears all pending queues so no
            // state tied to the previous shop list survives.
            this.lstSynTimeQueue = tList;
            this.lstWebshopInfoList = shopList;
            lock (lockAutoDown) { lstAutoList.Clear(); }
            lock (this.taskList) { taskList.Clear(); }
            lstAutoListDone.Clear();
            // Cleared under lockThread, the same lock ParseTopTask and the worker threads use for
            // topSubTasks.
            lock (lockThread) { topSubTasks.Clear(); }
        }

        /// <summary>
        /// 设置第三方仓库队列
        /// </summary>
        /// <param name="tplList"></param>
        public void SetTplList(List<WebTPLInfo> tplList)
        {
            // Stored by reference; StartTPLTask searches it for each task and ExcuteTPLTask passes
            // it on.
            this.lstWebtplInfoList = tplList;
        }

        /// <summary>
        /// 调度工作流
        /// </summary>
        public void StartTaskFlow()
        {
            // Token work, reconciliation and auto-download creation run only in the main process;
            // every process still starts tasks below.
            if (isMainProcess)
            {
                // Runs first so that a new token or downloaded shop list can fire the reload
                // callback before this pass schedules any work.
                TokenShop();

                // Counts passes; CheckRun runs on every 60th pass, for example passes 60, 120 and
                // 180.
                this.CheckRunInterval++;
                if (this.CheckRunInterval >= 60)
                {
                    this.CheckRunInterval = 0;
                    this.CheckRun();
                }
                if (this.isTpl)
                {
                    this.CheckTPLRun();
                }

                // Nightly reset between 23:00 and 23:09, once any slot was queued today: logs are
                // cleared and the slot, pending-shop and subtask lists are emptied so tomorrow's
                // slots can be queued again. AutoDown queues nothing during hour 23.
                if (lstAutoListDone.Count() > 0)
                {
                    if (DateTime.Now.Hour == 23 && System.DateTime.Now.Minute < 10)
                    {
                        CommDAL.ClearLog();
                        lstAutoListDone.Clear();
                        lock (lockAutoDown) { lstAutoList.Clear(); }
                        lock (lockThread) { topSubTasks.Clear(); }
                        LogManager.GetLogger().Write("清除任务表记录和下载日志结束！");
                    }
                }
                // Inserts due auto tasks into the task table; StartTask then reads the startable
                // rows from that table.
                this.AutoDown();
            }

            this.StartTask();
            if (isMainProcess)
            {
                if (this.isTpl)
                {
                    this.StartTPLTask();
                }

                // Scheduled hooks receive the current shop and warehouse lists; each hook is
                // raised only when a handler is attached.
                if (FixTimeDoEvent != null)
                { FixTimeDoEvent(lstWebshopInfoList); }
                if (FixTPLTimeDoEvent != null)
                { FixTPLTimeDoEvent(lstWebtplInfoList); }

                if (FixVIPTimeDoEvent != null)
                {
                    FixVIPTimeDoEvent();
                }

                if (FixAutoDownAccountTimeDoEvent != null)
                {
                    FixAutoDownAccountTimeDoEvent();
                }
            }
        }

        /// <summary>
        /// 停止工作流
        /// </summary>
        public void StopTaskFlow()
        {
            // Marks every tracked task as cancelled in the table but leaves it in taskList.
            // Entries leave only through FinshTask when their worker thread ends, and
            // IsCanStopTaskFlow waits for that.
            lock (this.taskList)
            {
                foreach (string task in this.taskList)
                {
                    this.CancelTask(task);
                }
            }
        }

        /// <summary>
        /// 是否能停止工作流
        /// </summary>
        /// <returns></returns>
        public bool IsCanStopTaskFlow()
        {
            // True once no worker started through StartTask(string) is still tracked.
            return this.taskList.Count < 1;
        }

        /// <summary>
        /// 插入自动下载队列t
        /// </summary>
        /// <param name="shopID">网店ID</param>
        /// <param name="startTime">开始时间</param>
        /// <param name="endTime">结束时间</param>
        private void InsertAutoDownOrder(string shopID, DateTime startTime, DateTime endTime)
        {
            try
            {
                // Keeps at most one pending auto task per shop: if the table already holds one,
                // this slot is skipped.
                string autoTaskID = TaskDAL.GetAutoDownTaskID(shopID);
                if (!string.IsNullOrEmpty(autoTaskID))
                {
                    return;
                }

                string taskPara = string.Format("{0},{1}", startTime.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo), endTime.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo));
                // If no shop has this WebshopID, FirstOrDefault yields a default pair with a null
                // Value, the next line throws, and the catch below logs it.
                WebShopInfo shopinfo = this.lstWebshopInfoList.AsEnumerable().FirstOrDefault(s => s.Value.WebshopID == shopID).Value;
                // Taobao shops are not queued as a time-range task: ParseTopTask turns the range
                // into order-id subtasks, and the range end is saved as the next window's start.
                // Only this branch saves that end time.
                if (shopinfo.WebShopType == ShopType.TAOBAO)
                {
                    LogManager.GetLogger().FlowRecord(shopinfo, Kingdee.ECP.ILogger.RecordType.FlowLog, string.Empty, string.Format("淘宝网店[{0}]，开始把按时间自动下载任务转换成按订单号自动下载任务，自动下载时间：{1}", shopID, taskPara));
                    ParseTopTask(shopinfo, taskPara);
                    CommDAL.SaveLastAutoModifyTime(shopinfo, endTime.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo));
                    LogManager.GetLogger().FlowRecord(shopinfo, Kingdee.ECP.ILogger.RecordType.FlowLog, string.Empty, string.Format("淘宝网店[{0}]，结束任务转换", shopID));
                    return;

                }

                // Other shop types get one task whose parameter is "start,end" in invariant
                // yyyy-MM-dd HH:mm:ss form, with 99 as both trailing arguments.
                TaskDAL.InsertNewTask(System.Guid.NewGuid().ToString(), shopID, taskPara, 99, 99);
                LogManager.GetLogger().Write(string.Format("{0} 添加自动下载任务：{1}", shopID, taskPara));
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Write("开启新的任务出错【TaskFlow】：" + ex.ToString());
            }
        }


        /// <summary>
        /// 表明任务发起
        /// </summary>
        /// <param name="taskID"></param>
        /// <returns></returns>
        private int StartTask(string taskID)
        {
            // Sets the status in the table before the id enters taskList. StartTask abandons a
            // type-88 task when this returns 0.
            int result = this.TaskChangeStatus(taskID, TaskStatus.EXCUTING);
            lock (this.taskList) { this.taskList.Add(taskID); }
            return result;
        }

        /// <summary>
        /// 表明任务完成
        /// </summary>
        /// <param name="taskID"></param>
        private void FinshTask(string taskID)
        {
            // Called from the worker's finally block, so the task is marked finished and untracked
            // even when execution threw.
            this.TaskChangeStatus(taskID, TaskStatus.FINSHED);
            lock (this.taskList) { this.taskList.Remove(taskID); }
        }

        /// <summary>
        /// 将任务取消
        /// </summary>
        /// <param name="taskID"></param>
        private void CancelTask(string taskID)
        {
            // Only updates the table; the id stays in taskList.
            this.TaskChangeStatus(taskID, TaskStatus.CANCAL);
        }

        /// <summary>
        /// 任务状态修改
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="status"></param>
        private int TaskChangeStatus(string taskID, TaskStatus status)
        {
            return TaskDAL.TaskStatusExchange(taskID, (int)status);
        }

        /// <summary>
        /// 表明任务发起
        /// </summary>
        /// <param name="taskID"></param>
        private void StartTPLTask(string taskID)
        {
            // Warehouse counterpart of StartTask(string), with no return value.
            this.TPLTaskChangeStatus(taskID, TaskStatus.EXCUTING);
            lock (this.tpltaskList) { this.tpltaskList.Add(taskID); }
        }

        /// <summary>
        /// 表明任务完成
        /// </summary>
        /// <param name="taskID"></param>
        private void FinshTPLTask(string taskID)
        {
            this.TPLTaskChangeStatus(taskID, TaskStatus.FINSHED);
            lock (this.tpltaskList) { this.tpltaskList.Remove(taskID); }
        }

        /// <summary>
        /// 任务状态修改
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="status"></param>
        private void TPLTaskChangeStatus(string taskID, TaskStatus status)
        {
            TaskDAL.TPLTaskStatusExchange(taskID, (int)status);
        }

        /// <summary>
        /// 检查当前是否有遗失的任务
        /// </summary>
        private void CheckTPLRun()
        {
            // Any warehouse task the table reports as running, but that this process does not
            // track in tpltaskList, is marked finished. A row left running after a restart, for
            // example, is closed here.
            DataTable dt = TaskDAL.GetTPLTaskRuning();

            foreach (DataRow dr in dt.Rows)
            {
                string taskId = dr["FTaskId"].ToString();
                string tid = null;
                // Linear scan under the lock; a null result means this process has no worker for
                // the row.
                lock (this.tpltaskList) { tid = this.tpltaskList.FirstOrDefault(s => s.Equals(taskId)); }
                if (tid == null)
                {
                    TaskDAL.TPLTaskStatusExchange(taskId, (int)TaskStatus.FINSHED);
                }
            }
        }

        /// <summary>
        /// 检查当前是否有遗失的任务
        /// </summary>
        private void CheckRun()
        {
            DataTable dt = TaskDAL.GetTaskRuning();

            foreach (DataRow dr in dt.Rows)
            {
                // Type-88 rows whose FUserName differs, ignoring case, from this machine's name
                // are left alone. Every other untracked row is marked finished.
                if (int.Parse(dr["FTaskType"].ToString()) == 88 && dr["FUserName"].ToString().ToUpper() != Environment.MachineName.ToUpper())
                { continue; }

                string taskId = dr["FTaskId"].ToString();
                string tid = null;
                lock (this.taskList) { tid = this.taskList.FirstOrDefault(s => s.Equals(taskId)); }
                if (tid == null)
                {
                    TaskDAL.TaskStatusExchange(taskId, (int)TaskStatus.FINSHED);
                }
            }
        }

        /// <summary>
        /// 自动创建下载任务
        /// </summary>
        private void AutoDown()
        {
            // One timestamp serves the hour check and all slot matches, so every shop is compared
            // against the same HH:mm.
            DateTime dtSynTime = DateTime.Now;

            // No auto tasks are created from 23:00 to 23:59, which covers the nightly reset window
            // in StartTaskFlow.
            if (dtSynTime.Hour > 22)
            {
                //不创建自动下载任务
                return;
            }

            //取当前时间对应的网店列表
            DataTable dt = TaskDAL.GetAutoDownShop();

            foreach (var kvp in this.lstSynTimeQueue)
            {
                if (this.lstWebshopInfoList.ContainsKey(kvp.Key))
                {
                    // A shop is due only when one of its configured times equals the current
                    // minute; a slot of "09:30" matches any pass from 09:30:00 to 09:30:59.
                    if (kvp.Value.Any(s => s.Value == dtSynTime.ToString("HH:mm")))
                    {
                        if (this.lstWebshopInfoList.ContainsKey(kvp.Key))
                        {
                            WebShopInfo tmpinfo = this.lstWebshopInfoList[kvp.Key];
                            var tmp = kvp.Value.FirstOrDefault(p => p.Value == dtSynTime.ToString("HH:mm"));
                            // Rows from GetAutoDownShop are matched on FWebShopID. A shop that
                            // already has a row there is skipped for this slot; only shops with no
                            // row are queued.
                            EnumerableRowCollection<DataRow> query = from r in dt.AsEnumerable()
                                                                     where r.Field<string>("FWebShopID") == kvp.Key
                                                                     select r;

                            DataRow drAutoDown = query.FirstOrDefault();
                            if (drAutoDown == null)
                            {
                                var webshopId = tmpinfo.FID;
                                var autoFID = webshopId + ":" + tmp.Value;
                                // The FID:HH:mm key makes each slot fire once per day. The slot is
                                // marked done before the insert below, so an insert that fails is
                                // not retried for that slot today.
                                if (!this.lstAutoListDone.Contains(autoFID))
                                {
                                    this.lstAutoListDone.Add(autoFID);//添加自动下载队列（和下载任务一一对应）
                                    lock (lockAutoDown) { this.lstAutoList.Add(tmpinfo.FID.ToString()); }//FID下载完成后检查使用
                                    //获取上次自动下载的终止时间
                                    string lastAutoModifyTime = CommDAL.GetLastAutoModifyTime(tmpinfo);
                                    if (string.IsNullOrEmpty(lastAutoModifyTime))
                                    {
                                        // With no saved end time, the window starts 23.8 hours
                                        // ago.
                                        lastAutoModifyTime = DateTime.Now.AddHours(-23.8).ToString("yyyy-MM-dd HH:mm:ss");
                                    }
                                    DateTime startTime = Convert.ToDateTime(lastAutoModifyTime);

                                    DateTime endTime = DateTime.Now;
                                    // A window longer than 24 hours is cut to the last 23.8 hours,
                                    // and the uncovered span is logged for manual download.
                                    // Otherwise the start moves back by a quarter of the gap so
                                    // consecutive windows overlap. For example, a last end of
                                    // 10:00 and a current time of 12:00 give 120 min × 1.25 = 150,
                                    // so the start is 09:30.
                                    if ((endTime - startTime).TotalHours > 24)
                                    {
                                        startTime = endTime.AddHours(-23.8);
                                        LogManager.GetLogger().Write(string.Format("{0}至{1}订单没有自动下载，请手动下载！", lastAutoModifyTime, startTime.ToString("yyyy-MM-dd HH:mm:ss")));
                                    }
                                    else
                                    {
                                        startTime = endTime.AddMinutes(-(endTime - startTime).TotalMinutes * 1.25);
                                    }
                                    this.InsertAutoDownOrder(kvp.Key, startTime, endTime);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called with a shop FID when all of that shop's Taobao subtask groups are done; unknown
        /// FIDs are ignored. Removing the last pending shop starts SyncStock, so stock is pushed
        /// only after every shop in lstAutoList has been reported here.
        /// </summary>
        public void AutoIsFinsh(string fshopFID)
        {
            lock (lockAutoDown)
            {
                string fid = lstAutoList.FirstOrDefault(item => item == fshopFID);
                if (fid == null)
                {
                    return;
                }
                this.lstAutoList.Remove(fid);
                LogManager.GetLogger().Write("库存更新:" + this.lstAutoList.Count);
                if (this.lstAutoList.Count == 0)
                {
                    this.SyncStock();
                }
            }
        }

        /// <summary>
        /// Handle of the last stock sync; SyncStock checks it so that no new sync starts while one
        /// is still running.
        /// </summary>
        System.Threading.Tasks.Task taskStock;
        /// <summary>
        /// 库存更新
        /// </summary>
        public void SyncStock()
        {
            // A call made while a sync is in progress is dropped, not deferred.
            if (taskStock != null && !taskStock.IsCompleted)
            {
                return;
            }
            LogManager.GetLogger().Write("下载完成检查执行库存更新");
            // Runs on the thread pool, so AutoIsFinsh, which holds lockAutoDown, returns without
            // waiting. Errors are logged inside the task instead of reaching the caller.
            taskStock = System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    StockBLL stock = new StockBLL();
                    stock.SyncStockToWebshop(this.lstWebshopInfoList);
                    LogManager.GetLogger().Write("执行库存更新完成");
                }
                catch (Exception e)
                {
                    LogManager.GetLogger().Write("库存更新出错:" + e.ToString());
                }
            });

        }

        /// <summary>
        /// 自动任务下载订单
        /// </summary>
        private void StartTask()
        {
            //获取尚未运行的任务
            DataTable dt = TaskDAL.GetCanStartTask();

            foreach (DataRow dr in dt.Rows)
            {
                int fTaskType = Convert.ToInt32(dr["FTaskType"]);
                string tmpwebshopid = dr["fwebshopid"].ToString();
                string taskPara = Convert.ToString(dr["FTaskName"]);

                TaskInfo task = new TaskInfo(dr["FTaskId"].ToString());
                task.TaskPara = taskPara;
                WebShopInfo shopInfo = null;

                try
                {
                    // The indexer throws for an unknown key; the empty catch leaves shopInfo null,
                    // and the check below handles that.
                    shopInfo = this.lstWebshopInfoList[tmpwebshopid];
                }
                catch { }

                if (shopInfo == null)
                {
                    LogManager.GetLogger().Write("查找网店出错，请重启订单100服务，获取新的网店列表");
                    // A task whose shop is missing from the loaded list is marked finished instead
                    // of being left for the next pass.
                    this.FinshTask(task.TaskId);
                    continue;
                }
                
                //主进程就处理所有类型任务
                //分进程就处理指定的类型任务
                if (isMainProcess || fTaskType == 88)
                {
                    // Type-88 tasks are throttled: when iThreadCount workers are already running,
                    // the row is skipped in this pass without any status change. Other types are
                    // not counted.
                    if (fTaskType == 88)
                    {
                        if (ThreadCount >= iThreadCount)
                            continue;

                        lock (lockThread)
                        {
                            ThreadCount++;
                        }
                    } 
                    // For type 88, a result of 0 undoes the counter and the tracking entry and
                    // skips the task. Other types start their thread whatever the result.
                    if (this.StartTask(task.TaskId) == 0)
                    {
                        if (fTaskType == 88)
                        {
                            lock (lockThread)
                            {
                                ThreadCount--;
                            }

                            lock (this.taskList) { this.taskList.Remove(task.TaskId); }
                            continue;
                        }
                    }

                    // One dedicated thread per task; shopInfo, task and fTaskType are locals of
                    // each iteration, so each thread captures its own values.
                    Thread nowThread = new Thread(delegate()
                    {
                        try
                        {
                            this.ExcuteTask(fTaskType, shopInfo, task);                            
                        }
                        catch (Exception ex)
                        {
                            LogManager.GetLogger().Write(task, shopInfo, "下载流程出错：" + ex.ToString(), Kingdee.ECP.ILogger.LogType.ERR_LOG);
                        }
                        finally
                        {
                            // Always reached, so the task row is closed. For type 88 the thread
                            // slot is freed and the subtask is struck from its Taobao group, which
                            // may release the refund task and the stock sync.
                            this.FinshTask(task.TaskId);
                            if (fTaskType == 88)
                            {
                                lock (lockThread)
                                {
                                    ThreadCount--;
                                    // Runs under lockThread because FinishSubTask edits
                                    // topSubTasks, which ParseTopTask and SetShopList also use
                                    // under this lock.
                                    FinishSubTask(shopInfo, task.TaskId);
                                }
                            }
                        }
                    });
                    nowThread.Start();
                }
            }
        }

        /// <summary>
        /// 自动任务下载订单(第三方仓储)
        /// </summary>
        private void StartTPLTask()
        {
            //获取尚未运行的任务
            DataTable dt = TaskDAL.GetTPLCanStartTask();

            foreach (DataRow dr in dt.Rows)
            {
                int fTaskType = Convert.ToInt32(dr["FTaskType"]);
                string tasktplID = dr["fwebtplid"].ToString();
                TPLType fwebtpltype = (TPLType)Convert.ToInt32(dr["FWebTplType"]);
                string taskPara = Convert.ToString(dr["FTaskName"]);

                TaskInfo task = new TaskInfo(dr["FTaskId"].ToString());
                task.TaskPara = taskPara;
                WebTPLInfo tplInfo = null;

                try
                {
                    // The warehouse lookup falls back in three steps: same type and ID; then same
                    // type with any non-empty ID; then any entry of that type. A task with an
                    // empty fwebtplid skips the first step.
                    if (!string.IsNullOrEmpty(tasktplID))
                    {
                        tplInfo=this.lstWebtplInfoList.FirstOrDefault(a => (a.FWebtplType == fwebtpltype)&& a.FWebtplID==tasktplID);
                    }

                    if (tplInfo == null)
                    {
                        tplInfo = this.lstWebtplInfoList.FirstOrDefault(a => (a.FWebtplType == fwebtpltype) && !string.IsNullOrEmpty(a.FWebtplID));
                    }

                    if (tplInfo == null)
                    {
                        tplInfo = this.lstWebtplInfoList.FirstOrDefault(a => a.FWebtplType == fwebtpltype);
                    }
                }
                catch
                {

                }

                // Any lookup exception, such as a list that was never set, leaves tplInfo null and
                // the task is closed.
                if (tplInfo == null)
                {
                    LogManager.GetLogger().Write("查找第三方仓储仓库出错，请重启订单100服务，获取新的第三方仓储仓库列表");
                    this.FinshTPLTask(task.TaskId);
                    continue;
                }

                this.StartTPLTask(task.TaskId);

                // Unlike shop tasks, warehouse tasks have no thread cap and no check on the result
                // of the status change.
                Thread nowThread = new Thread(delegate()
                {
                    try
                    {
                        this.ExcuteTPLTask(fTaskType, tplInfo, task);
                    }
                    catch (Exception ex)
                    {
                        LogManager.GetLogger().Write("下载流程出错：" + ex.ToString());
                    }
                    finally
                    {
                        this.FinshTPLTask(task.TaskId);
                    }
                });
                nowThread.Start();
            }
        }

        /// <summary>
        /// 执行网店任务
        /// </summary>
        /// <param name="shopInfo"></param>
        private void ExcuteTask(int fTaskType, WebShopInfo shopInfo, TaskInfo task)
        {
            // Timed so the closing log line reports whole seconds; integer division drops the
            // remainder, so 2500 ms is logged as 2.
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            try
            {
                // An empty description from TaskToMakeKing ends the task without executing it. The
                // finally block still logs the end line, and the worker in StartTask still marks
                // the task finished.
                string execdesc = TaskExecute.TaskToMakeKing(task, fTaskType);

                if (string.IsNullOrEmpty(execdesc))
                {
                    return;
                }

                if (ECPConfig.LogLevel > 4)
                {
                    LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.FlowLog, string.Empty, execdesc);
                }

                LogManager.GetLogger().Write(shopInfo, string.Format("网店[{0}]数据同步正在执行中....", shopInfo.WebshopName));

                // Receives the whole shop dictionary as well as the task's own shop.
                TaskExecute.Execute(task, shopInfo, task.TaskType, this.lstWebshopInfoList);

                LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.FlowLog, string.Empty, string.Format("网店[{0}]数据同步结束", shopInfo.WebshopName));
            }
            finally
            {
                sw.Stop();
                LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.FlowLog, string.Empty, string.Format("网店[{0}]任务结束 s:{1}", shopInfo.WebshopName,
                    sw.ElapsedMilliseconds / 1000));
            }
        }

        /// <summary>
        /// 执行第三方仓储任务
        /// </summary>
        /// <param name="tplInfo"></param>
        private void ExcuteTPLTask(int fTaskType, WebTPLInfo tplInfo, TaskInfo task)
        {
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            try
            {
                // Follows the same flow as ExcuteTask for warehouse tasks: an empty description
                // means nothing runs, and the elapsed seconds are logged either way.
                string execdesc = TaskExecute.TPLTaskToMakeKing(task, fTaskType);

                if (string.IsNullOrEmpty(execdesc))
                {
                    return;
                }

                if (ECPConfig.LogLevel > 4)
                {
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, Kingdee.ECP.ILogger.RecordType.FlowLog, string.Empty, execdesc);
                }

                LogManager.GetLogger().TPLWrite(tplInfo, string.Format("第三方仓储[{0}]数据同步正在执行中....", tplInfo.FWebtplType.ToString()));

                TaskExecute.TPLExecute(task, tplInfo, task.TaskTPLType, this.lstWebtplInfoList);

                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, Kingdee.ECP.ILogger.RecordType.FlowLog, string.Empty, string.Format("第三方仓储[{0}]数据同步结束", tplInfo.FWebtplName));
            }
            finally
            {
                sw.Stop();
                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, Kingdee.ECP.ILogger.RecordType.FlowLog, string.Empty, string.Format("第三方仓储[{0}]任务结束 s:{1}", tplInfo.FWebtplName,
                    sw.ElapsedMilliseconds / 1000));
            }
        }

        private void TokenShop()
        {
            string logoMac = "";
            string installMac = "";
            string localMac = "";
            string localInfo = "";
            //获取Token
            if (TaoBaoDAL.GetTokenFlag(ref logoMac, ref installMac, ref localMac) == Convert.ToInt32(APPSTATUS.NEED))
            {
                TaoBaoDAL.SetSettingValue("GetToken", (int)TokenStatus.start);
                // An empty localMac aborts here, before any network call.
                if (string.IsNullOrEmpty(localMac))
                {
                    TaoBaoDAL.SetSettingValue("GetToken", (int)TokenStatus.noaction);
                    LogManager.GetLogger().Write("申请授权失败,FSynchChanged值异常");
                    return;
                }

                //取本地的License信息
                if (!string.IsNullOrEmpty(logoMac))
                {
                    // logoMac is sent as Base64 of its UTF-8 bytes, with '+' replaced by '_' and
                    // '/' by '-', so the encoded value contains neither '+' nor '/'.
                    localInfo = Convert.ToBase64String(Encoding.UTF8.GetBytes(logoMac)).Replace('+', '_').Replace('/', '-');
                }

                if (string.IsNullOrEmpty(localInfo))
                {
                    TaoBaoDAL.SetSettingValue("GetToken", (int)TokenStatus.noaction);
                    LogManager.GetLogger().Write("申请授权失败,获取本地License信息失败");
                    return;
                }

                #region OAuth
                //组织参数
                Dictionary<string, string> paramList = new Dictionary<string, string>();
                paramList.Add("data", localInfo);
                paramList.Add("v", "1.0");
                paramList.Add("app_key", "YOUR_APP_KEY");//应用key
                paramList.Add("timestamp", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                // The signature covers the parameters added so far, so sign must be added last and
                // no parameter may change after it.
                paramList.Add("sign", KisUtils.SignRequest(paramList, "YOUR_SIGN_SECRET", true));

                string internetInfo = "";
                try
                {
                    // Network failures are logged and leave internetInfo empty, which the else
                    // branch below treats as a failure.
                    internetInfo = Kingdee.Order100.SDK.Unit.WebUtils.DoPost(ECPConfig.GetTokenUrl, paramList);
                }
                catch (Exception ex)
                {
                    LogManager.GetLogger().Write("申请授权失败,获取Token失败:" + ex.Message);
                }

                if (!string.IsNullOrEmpty(internetInfo))
                {
                    System.Collections.IDictionary tokenResult = Jayrock.Json.Conversion.JsonConvert.Import(internetInfo) as System.Collections.IDictionary;
                    // Only a JSON object that contains access_token counts as success; its
                    // expires_in is saved with the token, and the reload callback runs.
                    if (tokenResult != null && tokenResult.Contains("access_token"))
                    {
                        internetInfo = tokenResult["access_token"].ToString();
                        string expiresin = tokenResult["expires_in"].ToString();
                        TaoBaoDAL.SetTokenFlag(internetInfo, expiresin);
                        LogManager.GetLogger().Write("申请授权完成");
                        ReLoadShop();
                    }
                    else
                    {
                        // A failed token request returns from TokenShop, so the shop and warehouse
                        // download checks below wait for a later pass.
                        TaoBaoDAL.SetSettingValue("GetToken", (int)TokenStatus.noaction);
                        LogManager.GetLogger().Write("申请授权失败,获取Token失败:" + internetInfo);
                        return;
                    }
                }
                else
                {
                    TaoBaoDAL.SetSettingValue("GetToken", (int)TokenStatus.noaction);
                    LogManager.GetLogger().Write("申请授权失败,获取Token失败:" + internetInfo);
                    return;
                }

                TaoBaoDAL.SetSettingValue("GetToken", (int)TokenStatus.noaction);
                #endregion
            }

            #region 下载网店
            string token = "";
            // GetDownloadWebShopsFlag also yields, through ref, the token used for the download.
            if (TaoBaoDAL.GetDownloadWebShopsFlag(ref token) == Convert.ToInt32(APPSTATUS.NEED))
            {
                TaoBaoDAL.SetSettingValue("DownloadWebShops", (int)TokenStatus.start);
                try
                {
                    List<WebShopInfo> weblist = AccountBLL.DownloadWebShops(token);
                    // A null list sets howaction and returns before the noaction reset, the reload
                    // and the warehouse section. An empty list is logged as a success and nothing
                    // is saved.
                    if (weblist == null)
                    {
                        TaoBaoDAL.SetSettingValue("DownloadWebShops", (int)TokenStatus.howaction);
                        LogManager.GetLogger().Write("下载网店资料失败");
                        return;
                    }
                    else
                    {
                        if (weblist.Count > 0)
                        {
                            TaoBaoDAL.SaveWebShop(weblist, token);
                            LogManager.GetLogger().Write("下载网店资料成功,网店数量:" + weblist.Count);
                        }
                        else
                        {
                            LogManager.GetLogger().Write("下载网店资料成功,网店数量:0");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception also sets howaction but, unlike the null case, falls through to
                    // the noaction reset and the reload.
                    TaoBaoDAL.SetSettingValue("DownloadWebShops", (int)TokenStatus.howaction);
                    LogManager.GetLogger().Write("下载网店资料失败," + ex.Message);
                }

                TaoBaoDAL.SetSettingValue("DownloadWebShops", (int)TokenStatus.noaction);
                ReLoadShop();
            }
            #endregion

            #region 下载第三方仓储
            // The token is passed by ref again, so this call may replace the value from the shop
            // section. Status writes still go through TaoBaoDAL, under the DownloadWebTpls key.
            if (TPLDAL.GetDownloadWebTplsFlag(ref token) == Convert.ToInt32(APPSTATUS.NEED))
            {
                TaoBaoDAL.SetSettingValue("DownloadWebTpls", (int)TokenStatus.start);
                try
                {
                    List<WebTPLInfo> weblist = AccountBLL.DownloadWebTPLs(token);
                    if (weblist == null)
                    {
                        TaoBaoDAL.SetSettingValue("DownloadWebTpls", (int)TokenStatus.howaction);
                        LogManager.GetLogger().TPLWrite("下载第三方平台仓库资料失败");
                        return;
                    }
                    else
                    {
                        if (weblist.Count > 0)
                        {
                            TPLDAL.SaveWebTPL(weblist, token);
                            LogManager.GetLogger().TPLWrite("下载第三方平台仓库资料成功,仓库数量:" + weblist.Count);
                        }
                        else
                        {
                            LogManager.GetLogger().TPLWrite("下载第三方平台资料成功,仓库数量:0");
                        }
                    }
                }
                catch (Exception ex)
                {
                    TaoBaoDAL.SetSettingValue("DownloadWebTpls", (int)TokenStatus.howaction);
                    LogManager.GetLogger().TPLWrite("下载第三方平台仓库资料失败," + ex.Message);
                }

                TaoBaoDAL.SetSettingValue("DownloadWebTpls", (int)TokenStatus.noaction);
                ReLoadShop();
            }
            #endregion
        }

        /// <summary>
        /// Errors thrown by the host's reload callback are swallowed, so a failed reload does not
        /// abort the caller's pass.
        /// </summary>
        private void ReLoadShop()
        {
            try
            {
                if (this.reLoadShopList != null)
                {
                    reLoadShopList();
                }
            }
            catch { }
        }


        /// <summary>
        /// Pass counter for StartTaskFlow; reset to 0 each time CheckRun runs.
        /// </summary>
        private int CheckRunInterval = 0;

        /// <summary>
        /// 线程数
        /// </summary>
        private volatile int ThreadCount = 0;

        /// <summary>
        /// Static lock shared by all instances; guards ThreadCount and topSubTasks.
        /// </summary>
        static object lockThread = new object();

        /// <summary>
        /// 解析淘宝任务
        /// </summary>
        /// <param name="shopinfo"></param>
        /// <param name="taskPara"></param>
        private void ParseTopTask(WebShopInfo shopinfo, string taskPara)
        {
            // Gathers the comma-joined ids returned by CheckTrade for each order; results "a,b"
            // and "c" give "a,b,c".
            string unRetrievetids = string.Empty;
            // taskPara is "start,end" as built by InsertAutoDownOrder; elements 0 and 1 are used
            // as they are.
            string[] arrayTime = taskPara.Split(',');

            //获取审核之前的单据
            Dictionary<string, string> underUpdateOrderIds = OrderBLL.GetUpdateOrderStatus(shopinfo, TaoBaoDAL.GetSynchOrderSynchState(shopinfo));
            //被审核的订单不管，不管 是什么状态的都退回，因为有可能客户在系统上面修改单据
            TopSubTask subTask = new TopSubTask();
            // The refund task id is fixed up front so the group can point to it before that row is
            // inserted.
            string refundTaskId = Guid.NewGuid().ToString();
            subTask.RefundTaskID = refundTaskId;
            subTask.WebShopFID = shopinfo.FID;
            subTask.StartTime = arrayTime[0];
            subTask.EndTime = arrayTime[1];
            TaskDAL.StartLeftRefundTask(); //开启退款同步
            foreach (var kv in underUpdateOrderIds)
            {
                KOOrder koorder = new KOOrder();
                /* 获取售中退款 */
                var resul = koorder.CheckTrade(shopinfo, kv.Key, string.Empty, arrayTime[0], arrayTime[1], "2");
                // Empty results add nothing; a non-empty result is appended after a comma.
                if (!string.IsNullOrEmpty(resul.result))
                {
                    if (string.IsNullOrEmpty(unRetrievetids))
                    {
                        unRetrievetids = resul.result;
                    }
                    else
                    {
                        unRetrievetids = unRetrievetids + "," + resul.result;
                    }
                }
            }
            if (!string.IsNullOrEmpty(unRetrievetids))
            {
                long requestId = 1;
                string tasknowIds = string.Empty;
                string subtaskId = string.Empty;
                // Splits the ids into batches of iMaxTidCount. Each batch becomes one type-88 task
                // whose parameter is its comma-joined ids, and the task id is added to the group.
                var taskList = unRetrievetids.Split(',').ToList();
                LogManager.GetLogger().FlowRecord(shopinfo, Kingdee.ECP.ILogger.RecordType.FlowLog, string.Empty, string.Format(@"本修改时间段内一共有{0}张订单", taskList.Count));
                while (taskList.Count > 0)
                {
                    if (taskList.Count > iMaxTidCount)
                    {
                        tasknowIds = string.Join(",", taskList.Take(iMaxTidCount));
                        taskList.RemoveRange(0, iMaxTidCount);
                    }
                    else
                    {
                        tasknowIds = string.Join(",", taskList);
                        taskList.Clear();
                    }

                    subtaskId = Guid.NewGuid().ToString();
                    TaskDAL.InsertNewTask(subtaskId, shopinfo.WebshopID, tasknowIds, 88, 99);
                    LogManager.GetLogger().FlowRecord(shopinfo, Kingdee.ECP.ILogger.RecordType.FlowLog, string.Empty, string.Format(@"转换任务{0}：{1}", requestId++, subtaskId));
                    subTask.SubTaskIDs.Add(subtaskId);
                }
                //插入退款的同步任务
                TaskDAL.InsertNewTask(refundTaskId, shopinfo.WebshopID, taskPara, 4001, 0, 10);
                lock (lockThread) { topSubTasks.Add(subTask); }
            }
            else
            { 
                // With no orders, the group is registered with no subtask ids and closed at once
                // with an empty task id. That releases the refund task and reports the shop as
                // finished.
                LogManager.GetLogger().FlowRecord(shopinfo, Kingdee.ECP.ILogger.RecordType.FlowLog, string.Empty, "本修改时间段内没有订单");
                TaskDAL.InsertNewTask(refundTaskId, shopinfo.WebshopID, taskPara, 4001, 0, 10);
                lock (lockThread)
                {
                    topSubTasks.Add(subTask);
                    FinishSubTask(shopinfo, string.Empty);
                }
            }
        }

        /// <summary>
        /// Strikes taskId from every group of the given shop. Each group left empty has its refund
        /// task's status set to 0 and is dropped. When the shop has no groups left, its FID goes to
        /// AutoIsFinsh. Both callers in this class hold lockThread.
        /// </summary>
        public void FinishSubTask(WebShopInfo shopInfo, string taskId)
        {
            var webShopFID = shopInfo.FID;
            // FindAll returns a new list, so removing groups from topSubTasks inside the loop does
            // not disturb the enumeration.
            var productTask = topSubTasks.FindAll(p => p.WebShopFID == webShopFID);
            foreach (var item in productTask)
            {
                item.SubTaskIDs.Remove(taskId);
                if (item.SubTaskIDs.Count == 0)
                {
                    TaskDAL.TaskStatusExchange(item.RefundTaskID, 0);
                    topSubTasks.Remove(item);
                }
            }
            //做完这个网店的订单，则可以做下面的库存同步
            if (!topSubTasks.Any(p => p.WebShopFID == webShopFID))
            {
                // Reached whenever this shop has no groups left, including when it had none before
                // this call; AutoIsFinsh ignores FIDs that are not pending.
                this.AutoIsFinsh(webShopFID.ToString());
            }
        }

    }
}
