/*
 * Polls every five seconds for queued upload tasks and shows them in a grid. For each new task it
 * sends order logistics data to the online stores, one shop and one page at a time, through
 * OrderBLL, and writes each order's result back through UploadUtility. The tick handler stops the
 * timer, runs UploadTasks and then restarts the timer, and any exception is appended to
 * upload.txt. The tasks list reaches the grid only through source, so source.ResetBindings must be
 * called after every change for the grid to show it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Kingdee.ECP.Bussiness;

namespace Kingdee.UploadOrderStatus
{
    /// <summary>
    /// 订单状态上传：列出排队的上传任务（IC_UploadWebOrderTaskFlow），按网店分页把物流公司、物流单号上传到网店
    /// </summary>
    public class MainForm : Form
    {
        private readonly DataGridView grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false };
        private readonly BindingSource source = new BindingSource();
        private readonly Timer timer = new Timer { Interval = 5000 };
        private readonly List<UploadTask> tasks = new List<UploadTask>();
        private bool bFirstLoadTask = true;

        public MainForm()
        {
            Text = "订单状态上传";
            Width = 1000;
            Controls.Add(grid);
            var heads = new Dictionary<string, string> { { "RowNo", "序号" }, { "TaskID", "任务号" }, { "Submitor", "提交人" }, { "SubmitTime", "提交时间" },
                { "OrderCount", "订单数" }, { "Progress", "进度(%)" }, { "IP", "IP" }, { "UpType", "上传类型" }, { "UpStatus", "状态" }, { "AcctName", "账套" }, { "EndDate", "完成时间" } };
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            grid.ColumnAdded += (s, e) =>
            {
                // Only columns named in heads are shown, so task fields such as RowID, FidTabName
                // or FpaTabName stay hidden.
                e.Column.Visible = heads.ContainsKey(e.Column.DataPropertyName);
                e.Column.HeaderText = e.Column.Visible ? heads[e.Column.DataPropertyName] : "";
            };
            source.DataSource = tasks;
            grid.DataSource = source;
            if (UploadUtility.hide == 1)
            {
                //隐藏运行：不显示窗口，队列上传完即退出
                ShowInTaskbar = false;
                WindowState = FormWindowState.Minimized;
            }
            timer.Tick += (s, e) =>
            {
                // Stopping the timer here makes the five-second wait start after a run ends, and a
                // run is never started by the next tick while one is going. The timer is not
                // restarted once Close in hidden mode has disposed the form.
                timer.Stop();
                //出错时记入upload.txt（同未处理异常），下次定时再试
                try { UploadTasks(); }
                catch (Exception ex) { System.IO.File.AppendAllText("upload.txt", DateTime.Now + " " + ex + Environment.NewLine); }
                if (!IsDisposed) timer.Start();
            };
            timer.Start();
        }

        /// <summary>
        /// 读取排队的任务（首次按用户，之后按本机IP）并逐个上传
        /// </summary>
        public void UploadTasks()
        {
            UploadUtility.CleanTempTable();
            // Tasks still at status 0, whose upload threw before finishing, are removed; finished
            // tasks (status 1) stay in the grid.
            tasks.RemoveAll(t => t.UpStatus == 0);
            // The RowID of the last listed task, or "0" when none are listed, is passed together
            // with the task count.
            List<UploadTask> queue = UploadUtility.GetUploadTasks(UploadUtility.userName, tasks.Count > 0 ? tasks.Last().RowID.ToString() : "0", tasks.Count,
                UploadUtility.bAutoDistributeUploadStatus ? 1 : 0, bFirstLoadTask);
            bFirstLoadTask = false;
            tasks.AddRange(queue);
            source.ResetBindings(false);
            foreach (UploadTask task in queue)
            {
                Upload(task);
            }
            if (UploadUtility.hide == 1 && queue.Count == 0)
            {
                Close();
            }
        }

        private void Upload(UploadTask task)
        {
            int iAutoDistribute = UploadUtility.bAutoDistributeUploadStatus ? 1 : 0;
            // done counts the orders handled across all shops of the task and drives Progress.
            int pageSize = UploadUtility.GetPageSize(), done = 0;
            UploadUtility.AddJZField(task.FpaTabName);
            UploadUtility.InserRowNumByWebshopID(task.FidTabName);
            foreach (DataRow shop in UploadUtility.GetWebShopByTask(task.FidTabName).Rows)
            {
                string webshopID = Convert.ToString(shop["FWebshopID"]);
                int count = Convert.ToInt32(shop["FCount"]);
                // Each shop is paged by FIndex. With pageSize 100 and count 250, start takes 0,
                // 100 and 200, giving the FIndex ranges (0,100], (100,200] and (200,300].
                for (int start = 0; start < count; start += pageSize)
                {
                    //SQL中写死了别名pageTable
                    string pageTable = string.Format("(select * from {0} where FWebshopID='{1}' and FIndex>{2} and FIndex<={3}) pageTable",
                        task.FidTabName, webshopID.Replace("'", "''"), start, start + pageSize);
                    UploadUtility.GetUploadDataByTabNew(pageTable, task.FidTabName, task.FpaTabName, task.TaskID);
                    DataTable dt = UploadUtility.GetUploadData(task.TaskID, pageTable, task.FpaTabName);
                    // On an empty page DefaultIfEmpty(0) passes "0" instead of an empty list.
                    Dictionary<int, string> closed = UploadUtility.CheckCloseBill(string.Join(",", dt.Rows.Cast<DataRow>().Select(r => r["FID"]).DefaultIfEmpty(0)));
                    var data = new List<Dictionary<string, string>>();
                    var rowIDs = new List<int>();
                    foreach (DataRow row in dt.Rows)
                    {
                        int fid = Convert.ToInt32(row["FID"]);
                        // Rows that already have a status are skipped.
                        if (Convert.ToInt32(row["FUpStatus"]) != 0)
                            continue;
                        //交易关闭、申请退款、待付款的订单不上传
                        string err = closed.ContainsKey(fid) ? closed[fid] : UploadUtility.IsWaitPay(fid);
                        if (err != "0")
                        {
                            UploadUtility.UpdateOrderIndicator(Convert.ToInt32(row["FRowid"]), task.FpaTabName, 2, err, task.TaskID);
                            continue;
                        }
                        // rowIDs is kept in the same order as data so that the i-th reply matches
                        // the i-th row.
                        rowIDs.Add(Convert.ToInt32(row["FRowid"]));
                        data.Add(new Dictionary<string, string> {
                            { "type", task.UpType.ToString() }, { "tid", Convert.ToString(row["FSiteOrderID"]) },
                            { "company_code", Convert.ToString(row["FLogisticsNumber"]) }, { "out_sid", Convert.ToString(row["FLogisticsOrder"]) },
                            { "is_split", Convert.ToBoolean(row["FIsSplit"]) ? "1" : "0" }, { "sub_tid", Convert.ToString(row["FChildIDs"]) },
                            { "InterID", fid.ToString() }, { "strJZ", Convert.ToString(row["FIs_jzservice_order"]) },
                            { "cancel_id", "" }, { "feature", "" }, { "seller_ip", "" }, { "sender_id", "" }, { "trade_no", "" },
                            { "feedtype", "" }, { "invoiceinfo", "" }, { "addressshortname", "" } });
                    }
                    var msgs = new List<Dictionary<string, string>>();
                    if (data.Count > 0)
                        OrderBLL.LogisticsBatchSendOrders(webshopID, data, ref msgs);
                    // Replies are matched to rows by position, and the loop stops at the shorter
                    // of the two lists.
                    for (int i = 0; i < msgs.Count && i < rowIDs.Count; i++)
                    {
                        // Only "true", in any letter case, counts as success; any other reply
                        // marks the row 2 with its SendMsg.
                        bool ok = string.Equals(msgs[i]["IsSuccess"], "true", StringComparison.OrdinalIgnoreCase);
                        UploadUtility.UpdateOrderIndicator(rowIDs[i], task.FpaTabName, ok ? 1 : 2, ok ? "" : msgs[i]["SendMsg"], task.TaskID);
                    }
                    UploadUtility.SaveData(task.TaskID, pageTable, task.FpaTabName);
                    // The last page counts only what remains: with count 250, pageSize 100 and
                    // start 200 it adds 50.
                    done += Math.Min(pageSize, count - start);
                    // Progress stays at 99 until the task completes, and Math.Max keeps an
                    // OrderCount of 0 from dividing by zero. For example, done 150 of 250 gives
                    // 60.
                    task.Progress = Math.Min(99, done * 100 / Math.Max(1, task.OrderCount));
                    source.ResetBindings(false);
                    grid.Refresh();
                }
            }
            UploadUtility.UpdateTaskFlow(task.TaskID, task.FidTabName, task.FpaTabName, iAutoDistribute);
            // Status 1 keeps this task in the list when the next poll runs.
            task.UpStatus = 1;
            task.Progress = 100;
            task.EndDate = DateTime.Now;
            source.ResetBindings(false);
        }
    }
}
