// Stand-in for the Kingdee Order100 client SDK (Kingdee.Order100.SDK): the client, request and response bases.
// Written from the callers in 010/012/015/016/020. Wire: POST <the caller's URL>, application/x-www-form-urlencoded UTF-8
// (multipart/form-data when a FileItem is set), fields: method (GetApiName), app_key, session, toid, timestamp
// (yyyy-MM-dd HH:mm:ss), format (xml by default | json), v=2.0, sign_method=md5, the request's properties, the
// AddOtherParameter pairs, sign (KisUtils.SignRequest with the app secret, both ends). Answers: see ResponseReader.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Kingdee.Order100.SDK.Unit;
using Kingdee.Order100.SDK.Util;

namespace Kingdee.Order100.SDK
{
    public interface IKisLogger
    {
        void Error(string message);
        void Warn(string message);
        void Info(string message);
    }

    public interface IKisRequest<T> where T : KisResponse
    {
        string GetApiName();
        IDictionary<string, string> GetParameters();
    }

    public interface IKisClient
    {
        T Execute<T>(IKisRequest<T> request, string session, string toid) where T : KisResponse;
    }

    public class KisResponse
    {
        public string Body { get; set; }
        public string ErrCode { get; set; }
        public string ErrMsg { get; set; }
        public string SubErrCode { get; set; }
        public string SubErrMsg { get; set; }
        public bool IsError { get { return !string.IsNullOrEmpty(ErrCode) || !string.IsNullOrEmpty(SubErrCode); } }
    }

    // Base of every request: the API name comes from the class name (TradesSoldGetRequest -> "trades.sold.get"),
    // the parameters are the request's public properties (snake_case names) plus AddOtherParameter's pairs.
    public abstract class KisRequestBase<T> : IKisRequest<T> where T : KisResponse
    {
        private readonly KisDictionary other = new KisDictionary();
        public string Fields { get; set; }
        public bool IsPub { get; set; }

        public virtual string GetApiName()
        {
            string name = GetType().Name;
            if (name.EndsWith("Request")) name = name.Substring(0, name.Length - "Request".Length);
            return KisUtils.ToDotted(name);
        }

        public void AddOtherParameter(string key, string value)
        {
            other[key] = value;
        }

        public IDictionary<string, string> GetParameters()
        {
            return other;
        }
    }

    public class DefaultKisClient : IKisClient
    {
        protected readonly string serverUrl, appKey, appSecret;
        private string format = "xml";
        private int timeout = 20000;
        private IKisLogger logger;
        public bool UseGzipEncoding { get; set; }

        public DefaultKisClient(string serverUrl, string appKey, string appSecret)
        {
            this.serverUrl = serverUrl;
            this.appKey = appKey;
            this.appSecret = appSecret;
        }

        public void SetFormat(string format) { this.format = format; }
        public void SetTimeout(int milliseconds) { timeout = milliseconds; }
        public void SetKisLogger(IKisLogger logger) { this.logger = logger; }

        public virtual T Execute<T>(IKisRequest<T> request, string session, string toid) where T : KisResponse
        {
            var text = new Dictionary<string, string>();
            var files = new Dictionary<string, FileItem>();
            foreach (var p in request.GetType().GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
            {
                object v = p.GetValue(request, null);
                if (v == null || p.Name == "APIName") continue;
                string name = KisUtils.ToSnake(p.Name);
                if (v is FileItem) files[name] = (FileItem)v;
                else text[name] = KisUtils.FormatValue(v);
            }
            foreach (var kv in request.GetParameters()) text[kv.Key] = kv.Value;
            text["toid"] = toid;
            return Post<T>(serverUrl, request.GetApiName(), session, text, files);
        }

        public T DoPost<T>(string apiMethod, string session, KisDictionary parameters) where T : KisResponse
        {
            return Post<T>(serverUrl, apiMethod, session, new Dictionary<string, string>(parameters), null);
        }

        // Posts to the given URL (not the client's) and returns the raw answer text.
        public string DoPost(string url, string apiMethod, string session, KisDictionary parameters)
        {
            return WebUtils.DoPost(url, Sign(apiMethod, session, new Dictionary<string, string>(parameters)), null, timeout, UseGzipEncoding);
        }

        private IDictionary<string, string> Sign(string apiMethod, string session, IDictionary<string, string> p)
        {
            if (!string.IsNullOrEmpty(apiMethod)) p["method"] = apiMethod;
            p["app_key"] = appKey;
            if (!string.IsNullOrEmpty(session)) p["session"] = session;
            p["timestamp"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            p["format"] = format;
            p["v"] = "2.0";
            p["sign_method"] = "md5";
            p.Remove("sign");
            p["sign"] = KisUtils.SignRequest(p, appSecret, true);
            return p;
        }

        protected virtual T Post<T>(string url, string apiMethod, string session, IDictionary<string, string> text, IDictionary<string, FileItem> files) where T : KisResponse
        {
            T rsp;
            try
            {
                string body = WebUtils.DoPost(url, Sign(apiMethod, session, text), files, timeout, UseGzipEncoding);
                rsp = ResponseReader.Read<T>(body);
            }
            catch (Exception e)
            {
                rsp = Activator.CreateInstance<T>();
                rsp.Body = "";
                rsp.ErrCode = "isp.transport-error";
                rsp.ErrMsg = e.Message;
                rsp.SubErrCode = "isp.transport-error";
                rsp.SubErrMsg = e.Message;
            }
            if (rsp.IsError && logger != null)
                logger.Error(string.Format("{0} {1}: {2} {3} {4} {5}", url, apiMethod, rsp.ErrCode, rsp.ErrMsg, rsp.SubErrCode, rsp.SubErrMsg));
            return rsp;
        }
    }

    // Tries a request up to MaxRetries more times (one second apart) while it fails in transport or the
    // gateway answers a temporary error (error code starting with "isp.").
    public class AutoRetryClient : DefaultKisClient
    {
        public int MaxRetries = 3;

        public AutoRetryClient(string serverUrl, string appKey, string appSecret) : base(serverUrl, appKey, appSecret) { }

        protected override T Post<T>(string url, string apiMethod, string session, IDictionary<string, string> text, IDictionary<string, FileItem> files)
        {
            for (int i = 0; ; i++)
            {
                T rsp = base.Post<T>(url, apiMethod, session, new Dictionary<string, string>(text), files);
                bool temporary = rsp.IsError && ((rsp.ErrCode ?? "").StartsWith("isp.") || (rsp.SubErrCode ?? "").StartsWith("isp."));
                if (!temporary || i >= MaxRetries) return rsp;
                Thread.Sleep(1000);
            }
        }
    }
}
