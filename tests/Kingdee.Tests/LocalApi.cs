/*
 * Runs a local HTTP endpoint for one test and points the account's gateway settings at it. The
 * endpoint is either a separate gateway process serving a private copy of sample.json, or an
 * in-process HttpListener that records each form post and answers through a caller-supplied
 * function. Set queues a restoring UPDATE for every row it changes. Dispose replays those UPDATEs,
 * then closes the listener or kills the process and deletes its data file, so instances belong in
 * a using block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Kingdee.ECP.SQLServerDAL;
using Xunit;

namespace Kingdee.Tests
{
    /// <summary>
    /// 测试用的本机接口：订单100网关替身（stubs/Order100Gateway，sample.json 的副本）或测试内的 HttpListener，
    /// 启动在空闲端口上；Set 改的账套设置（如 IC_SynchSetting 的 APIUrl）在 Dispose 时恢复。
    /// </summary>
    public sealed class LocalApi : IDisposable
    {
        public readonly int Port;
        public readonly string DataFile;
        /// <summary>HttpListener 收到的各请求的表单字段</summary>
        public readonly List<Dictionary<string, string>> Posts = new List<Dictionary<string, string>>();
        private readonly Process gateway;
        private readonly HttpListener listener;
        private readonly List<string> restore = new List<string>();

        /// <summary>
        /// Binding to port 0 lets the OS choose an unused port, which is read back and released so
        /// the gateway or listener can bind it.
        /// </summary>
        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>网关替身，APIUrl/CloundAPIUrl 指向它</summary>
        public LocalApi()
        {
            Port = FreePort();
            // Four levels up from the test output folder is taken as the root that holds
            // stubs/Order100Gateway.
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", ".."));
            // Each instance works on its own temp copy, so trades the gateway changes never reach
            // sample.json or another test.
            DataFile = Path.GetTempFileName();
            File.Copy(Path.Combine(root, "stubs", "Order100Gateway", "sample.json"), DataFile, true);
            gateway = Process.Start(new ProcessStartInfo("dotnet", string.Format("\"{0}\" --port {1} --data \"{2}\"",
                Path.Combine(root, "stubs", "Order100Gateway", "bin", "Debug", "Order100Gateway.dll"), Port, DataFile))
            { UseShellExecute = false, RedirectStandardOutput = true });
            // Reading the first output line blocks until the process reports it is listening, so
            // no request is sent before the port is bound.
            Assert.Contains("listening", gateway.StandardOutput.ReadLine());
            PointApiUrl();
        }

        /// <summary>测试内的监听：每个请求记下表单字段，以 answer(字段) 作答（JSON），APIUrl/CloundAPIUrl 指向它</summary>
        public LocalApi(Func<Dictionary<string, string>, string> answer)
        {
            Port = FreePort();
            listener = new HttpListener();
            // The prefix is the bare root, so every path on this port reaches the handler.
            listener.Prefixes.Add(Url("/"));
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    // GetContext throws once Dispose closes the listener, which ends the loop.
                    try { ctx = listener.GetContext(); }
                    catch (Exception) { return; }
                    var post = new Dictionary<string, string>();
                    var fields = HttpUtility.ParseQueryString(new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd());
                    foreach (string key in fields) post[key] = fields[key];
                    // Posts is locked because the handler runs on a pool thread while the test
                    // reads the list.
                    lock (Posts) Posts.Add(post);
                    byte[] body = Encoding.UTF8.GetBytes(answer(post));
                    ctx.Response.ContentType = "application/json;charset=utf-8";
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                    ctx.Response.Close();
                }
            });
            PointApiUrl();
        }

        public string Url(string path)
        {
            return "http://127.0.0.1:" + Port + path;
        }

        /// <summary>
        /// The data is read fresh on each access, so it shows whatever the gateway process has
        /// written by then.
        /// </summary>
        public string Data { get { return File.ReadAllText(DataFile); } }

        private void PointApiUrl()
        {
            Set("IC_SynchSetting", "FSettingValue", "FSettingName IN ('APIUrl','CloundAPIUrl')", Url("/router/rest"));
        }

        /// <summary>改一个账套设置，Dispose 时改回</summary>
        public void Set(string table, string column, string where, string value)
        {
            // The first word of the where clause is taken as the key column, e.g. FKey from "FKey
            // = 'Kuaidi100URL'". For each matching row, an UPDATE that puts back its old value by
            // that key is queued before the new value is written; no matching row means nothing is
            // queued.
            foreach (System.Data.DataRow row in MidData.ExecuteDt(string.Format("SELECT {0} AS V, {1} AS W FROM {2} WHERE {3}", column, where.Split(' ')[0], table, where)).Rows)
                restore.Add(string.Format("UPDATE {0} SET {1} = '{2}' WHERE {3} = '{4}'", table, column, row["V"], where.Split(' ')[0], row["W"]));
            MidData.ExecuteSql(string.Format("UPDATE {0} SET {1} = '{2}' WHERE {3}", table, column, value, where));
        }

        public void Dispose()
        {
            restore.ForEach(sql => MidData.ExecuteSql(sql));
            // Only one of listener and gateway is set, depending on the constructor used, and the
            // data file exists only in the process case.
            if (listener != null) listener.Close();
            if (gateway != null)
            {
                gateway.Kill();
                gateway.WaitForExit();
                File.Delete(DataFile);
            }
        }
    }
}
