// Stand-in for the Kingdee Order100 client SDK: Kingdee.Order100.SDK.AsynService (asynchronous report tasks).
using System;
using System.IO;
using System.Net;
using System.Threading;
using Kingdee.Order100.SDK.Request;
using Kingdee.Order100.SDK.Response;

namespace Kingdee.Order100.SDK.AsynService
{
    public class Task
    {
        public long TaskId { get; set; }
        public string Status { get; set; }
        public string DownloadUrl { get; set; }
        public string Created { get; set; }
    }

    public delegate void ReadFileHandler(Task task, string filePath);
    public delegate void ErrorTaskHandler(Exception ex);

    // Creates the report task, then asks "topats.result.get" {task_id} every interval until the task's status is
    // "done" (its download_url is fetched into a temporary file, handed to onReadFile) or "fail" (onErrorTask).
    public class AlipayTopatsUserAccountreportGetAsynService
    {
        public event ReadFileHandler onReadFile;
        public event ErrorTaskHandler onErrorTask;

        public void StartAsynService(IKisClient client, AlipayTopatsUserAccountreportGetRequest request, string session, string toid, long interval)
        {
            var thread = new Thread(() =>
            {
                try
                {
                    var rsp = client.Execute(request, session, toid);
                    Check(rsp);
                    Task task = rsp.Task;
                    while (task.Status != "done")
                    {
                        if (task.Status == "fail") throw new Exception("report task " + task.TaskId + " failed");
                        Thread.Sleep(TimeSpan.FromMilliseconds(interval));
                        var result = client.Execute(new TopatsResultGetRequest { TaskId = task.TaskId }, session, toid);
                        Check(result);
                        task = result.Task;
                    }
                    string path = Path.Combine(Path.GetTempPath(), "kis_report_" + task.TaskId + ".csv");
                    using (var web = new WebClient()) web.DownloadFile(task.DownloadUrl, path);
                    if (onReadFile != null) onReadFile(task, path);
                }
                catch (Exception ex)
                {
                    if (onErrorTask != null) onErrorTask(ex);
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        private static void Check(KisResponse rsp)
        {
            if (rsp.IsError) throw new Exception(rsp.SubErrMsg ?? rsp.ErrMsg);
            var task = rsp is TopatsResultGetResponse ? ((TopatsResultGetResponse)rsp).Task : ((AlipayTopatsUserAccountreportGetResponse)rsp).Task;
            if (task == null) throw new Exception("the answer names no task");
        }
    }
}
