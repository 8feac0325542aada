// Stand-in for the Taobao message channel client (Top.Tmc): a long-poll HTTP client. GET <uri>?app_key&group_name&timestamp&sign
// (ws:// and wss:// are read as http:// and https://) streams one JSON message a line
// {"id","topic","pub_time":"yyyy-MM-dd HH:mm:ss","user_nick","content"}; after OnMessage the client POSTs
// {app_key, group_name, timestamp, sign, id, status=confirm|fail} to the same URI. A closed stream reconnects after ReconnectIntervalSeconds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Kingdee.Order100.SDK.Unit;
using Kingdee.Order100.SDK.Util;
using Newtonsoft.Json;

namespace Top.Tmc
{
    public class Message
    {
        public long Id { get; set; }
        public string Topic { get; set; }
        [JsonProperty("pub_time")]
        public DateTime PubTime { get; set; }
        [JsonProperty("user_nick")]
        public string UserNick { get; set; }
        public string Content { get; set; }
    }

    public class MessageArgs : EventArgs
    {
        public Message Message { get; private set; }
        internal bool Failed { get; private set; }
        public MessageArgs(Message message) { Message = message; }
        public void Fail() { Failed = true; }
    }

    public class TmcClient
    {
        private readonly string appKey, appSecret, groupName;
        private volatile bool closed;
        private HttpWebRequest current;
        public int ReconnectIntervalSeconds { get; set; }
        public bool Online { get; private set; }
        public DateTime ReconDateTime { get; private set; }
        public event EventHandler<MessageArgs> OnMessage;

        public TmcClient(string appKey, string appSecret, string groupName)
        {
            this.appKey = appKey;
            this.appSecret = appSecret;
            this.groupName = groupName;
            ReconnectIntervalSeconds = 15;
            ReconDateTime = DateTime.Now;
        }

        public void Connect(string uri)
        {
            closed = false;
            // Unlike the Taobao TMC client, which keeps one WebSocket session, this stub opens a
            // plain HTTP GET for each connection and reads the response body line by line as the
            // message stream.
            string url = uri.StartsWith("ws", StringComparison.OrdinalIgnoreCase) ? "http" + uri.Substring(2) : uri;
            var thread = new Thread(() => Run(url)) { IsBackground = true };
            thread.Start();
        }

        public void Close()
        {
            closed = true;
            Online = false;
            var req = current;
            if (req != null) req.Abort();
        }

        private IDictionary<string, string> Signed()
        {
            var p = new Dictionary<string, string>
            {
                { "app_key", appKey }, { "group_name", groupName }, { "timestamp", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }
            };
            p["sign"] = KisUtils.SignRequest(p, appSecret, true);
            return p;
        }

        private void Run(string url)
        {
            while (!closed)
            {
                try
                {
                    var query = new StringBuilder();
                    foreach (var kv in Signed()) query.Append(query.Length == 0 ? "?" : "&").Append(kv.Key).Append('=').Append(Uri.EscapeDataString(kv.Value ?? ""));
                    current = (HttpWebRequest)WebRequest.Create(url + query);
                    current.Timeout = current.ReadWriteTimeout = Timeout.Infinite;
                    using (var rsp = current.GetResponse())
                    using (var reader = new StreamReader(rsp.GetResponseStream(), Encoding.UTF8))
                    {
                        Online = true;
                        string line;
                        while (!closed && (line = reader.ReadLine()) != null)
                        {
                            if (line.Trim().Length == 0) continue;
                            var args = new MessageArgs(JsonConvert.DeserializeObject<Message>(line, new JsonSerializerSettings { DateFormatString = "yyyy-MM-dd HH:mm:ss" }));
                            try { if (OnMessage != null) OnMessage(this, args); }
                            catch { args.Fail(); }
                            var p = Signed();
                            p["id"] = args.Message.Id.ToString();
                            p["status"] = args.Failed ? "fail" : "confirm";
                            // Unlike the Taobao client, which sends its confirm or fail over the
                            // same WebSocket, this stub sends a separate signed form POST for each
                            // message it reads.
                            WebUtils.DoPost(url, p);
                        }
                    }
                }
                catch (Exception)
                {
                }
                Online = false;
                ReconDateTime = DateTime.Now;
                for (int i = 0; i < ReconnectIntervalSeconds * 10 && !closed; i++) Thread.Sleep(100);
            }
        }
    }
}
