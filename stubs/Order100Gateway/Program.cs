// Stand-in for the Order100 cloud and the carriers' web services: an HTTP server on 127.0.0.1 answering from a JSON data file.
//   dotnet stubs/Order100Gateway/bin/Debug/Order100Gateway.dll --port 18080 --data <data.json>
// Paths: POST /router/rest and /cloud (gateway API, see Api.cs), GET|POST /tmc (TMC, Tmc.cs), POST /token (OAuth token),
// POST .../OAuth/CheckToken, GET .../msg/get and .../msg/RecMsg (Services.cs), GET /download/<task> (report files),
// POST /sf, /ems, /zto, /kuaidi100 (Carriers.cs). Prints one "listening" line when ready; stops on SIGTERM or Ctrl+C.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

static class Program
{
    static int Main(string[] args)
    {
        int port = 18080;
        string data = null;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--port") port = int.Parse(args[i + 1]);
            else if (args[i] == "--data") data = args[i + 1];
            else { data = null; break; }
        }
        if (data == null) { Console.Error.WriteLine("usage: Order100Gateway [--port 18080] --data data.json"); return 2; }
        var store = new Store(Path.GetFullPath(data));
        var listener = new HttpListener();
        string baseUrl = "http://127.0.0.1:" + port + "/";
        listener.Prefixes.Add(baseUrl);
        listener.Start();
        var stop = new CancellationTokenSource();
        Action<PosixSignalContext> quit = ctx => { ctx.Cancel = true; stop.Cancel(); };
        using var term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, quit);
        using var intr = PosixSignalRegistration.Create(PosixSignal.SIGINT, quit);
        Console.WriteLine("Order100Gateway stand-in listening on " + baseUrl + " (data " + Path.GetFullPath(data) + ")");
        while (!stop.IsCancellationRequested)
        {
            HttpListenerContext ctx;
            try { var next = listener.GetContextAsync(); next.Wait(stop.Token); ctx = next.Result; }
            catch (Exception) when (stop.IsCancellationRequested) { break; }
            Task.Run(() => Handle(store, ctx, baseUrl, stop.Token));
        }
        listener.Close();
        return 0;
    }

    public static void Text(HttpListenerResponse rsp, int status, string text)
    {
        try
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            rsp.StatusCode = status;
            rsp.ContentType = text.StartsWith("<") ? "text/xml; charset=utf-8" : "application/json; charset=utf-8";
            rsp.ContentLength64 = bytes.Length;
            rsp.OutputStream.Write(bytes, 0, bytes.Length);
            rsp.Close();
        }
        catch (Exception) { }
    }

    static void Handle(Store store, HttpListenerContext ctx, string baseUrl, CancellationToken stop)
    {
        var req = ctx.Request;
        string path = req.Url.AbsolutePath.TrimEnd('/');
        try
        {
            var p = Query(req.Url.Query);
            if (req.HttpMethod == "POST") foreach (var kv in Form(req)) p[kv.Key] = kv.Value;
            if (Environment.GetEnvironmentVariable("ORDER100_GATEWAY_TRACE") == "1")
                Console.WriteLine(req.HttpMethod + " " + path + " " + p.GetValueOrDefault("method"));
            if (path == "/tmc" && req.HttpMethod == "GET") { Tmc.Stream(store, p, ctx.Response, stop); return; }
            if (path == "/tmc") { Tmc.Ack(store, p, ctx.Response); return; }
            string answer;
            lock (store.Lock)
                answer = path switch
                {
                    "/router/rest" or "/cloud" => null,
                    "/token" => Services.Token(store, p),
                    _ when path.EndsWith("/OAuth/CheckToken") => Services.CheckToken(store, p),
                    _ when path.EndsWith("/msg/get") => Services.MsgGet(store, p),
                    _ when path.EndsWith("/msg/RecMsg") => Services.MsgReceived(store, p),
                    _ when path.StartsWith("/download/") => Api.ReportCsv(long.TryParse(path[10..], out var id) ? id : 0) ?? "",
                    "/sf" => Carriers.Sf(store, p),
                    "/ems" => Carriers.Ems(store, p),
                    "/zto" => Carriers.Zto(store, p),
                    "/kuaidi100" => Carriers.Kuaidi100(store, p),
                    _ => "",
                };
            if (path is "/router/rest" or "/cloud") answer = Api.Call(store, p, baseUrl);
            Text(ctx.Response, answer == "" ? 404 : 200, answer == "" ? "not found: " + path : answer);
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(path + ": " + e);
            Text(ctx.Response, 500, e.Message);
        }
    }

    static Dictionary<string, string> Query(string q)
    {
        var p = new Dictionary<string, string>();
        foreach (var pair in q.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int i = pair.IndexOf('=');
            string k = Uri.UnescapeDataString((i < 0 ? pair : pair[..i]).Replace('+', ' '));
            p[k] = i < 0 ? "" : Uri.UnescapeDataString(pair[(i + 1)..].Replace('+', ' '));
        }
        return p;
    }

    // application/x-www-form-urlencoded, or multipart/form-data (file parts are left out: they are not signed)
    static Dictionary<string, string> Form(HttpListenerRequest req)
    {
        var body = new MemoryStream();
        req.InputStream.CopyTo(body);
        string type = req.ContentType ?? "";
        string text = Encoding.UTF8.GetString(body.ToArray());
        if (!type.StartsWith("multipart/form-data")) return Query(text);
        var p = new Dictionary<string, string>();
        string boundary = "--" + type.Split("boundary=")[1].Trim('"');
        foreach (var part in text.Split(boundary).Skip(1))
        {
            int head = part.IndexOf("\r\n\r\n");
            if (head < 0) continue;
            string headers = part[..head];
            var name = System.Text.RegularExpressions.Regex.Match(headers, "name=\"([^\"]*)\"").Groups[1].Value;
            if (headers.Contains("filename=")) continue;
            string value = part[(head + 4)..];
            p[name] = value.EndsWith("\r\n") ? value[..^2] : value;
        }
        return p;
    }
}
