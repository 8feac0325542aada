/*
 * Runs one client call against a one-shot local listener with no account database. It sets
 * KOShop's private static URL to the listener by reflection, blanks MidData.strConnection and sets
 * ECPConfig.LogLevel to 3. It then runs the call and returns the form fields of the single request
 * served. The finally block resets the URL, the connection string and the log level and closes the
 * listener, even when the call or the wait fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Kingdee.ECP.KOSDKFacade;
using Kingdee.ECP.Resources;
using Kingdee.ECP.SQLServerDAL;
using Xunit;

namespace Kingdee.Tests
{
    /// <summary>
    /// 不用账套数据库的网关：KOShop的接口地址指向127.0.0.1上只答一次的监听（写日志失败，LogLevel 3 时不抛出）
    /// </summary>
    internal static class NoDbGateway
    {
        /// <summary>执行call，以answer答复它发出的请求，返回请求的表单字段</summary>
        public static Dictionary<string, string> Serve(string answer, Action call)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/router/", port));
            listener.Start();
            var post = new Dictionary<string, string>();
            Task serve = Task.Run(() =>
            {
                // Only one context is taken, so a second request from the call would get no
                // answer.
                HttpListenerContext ctx = listener.GetContext();
                var fields = HttpUtility.ParseQueryString(new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd());
                foreach (string key in fields) post[key] = fields[key];
                byte[] body = Encoding.UTF8.GetBytes(answer);
                ctx.Response.ContentType = "application/json;charset=utf-8";
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            });
            FieldInfo url = typeof(KOShop).GetField("URL", BindingFlags.NonPublic | BindingFlags.Static);
            url.SetValue(null, string.Format("http://127.0.0.1:{0}/router/", port));
            string connection = MidData.strConnection;
            int logLevel = ECPConfig.LogLevel;
            MidData.strConnection = "";
            ECPConfig.LogLevel = 3;
            try
            {
                call();
                // The wait ensures the handler has finished filling post before it is returned,
                // and it fails if nothing arrives within 5000 ms.
                Assert.True(serve.Wait(5000));
                return post;
            }
            finally
            {
                url.SetValue(null, "");
                MidData.strConnection = connection;
                ECPConfig.LogLevel = logLevel;
                listener.Close();
            }
        }
    }
}
