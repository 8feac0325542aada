// Stand-in for the Taobao message channel (TMC) as stubs/Order100 Tmc.cs reads it: GET <tmc>?app_key&group_name&timestamp&sign
// keeps the answer open and writes each queued message of the group as one JSON line {"id","topic","pub_time","user_nick","content"}
// (a blank line every second keeps it alive); POST <tmc> {app_key, group_name, timestamp, sign, id, status} acknowledges one:
// "confirm" removes it from the data file, "fail" leaves it queued for the next connection. app_key/secret are a shop's
// tmc_appkey/tmc_secret (what shop.token.get hands out); the group is tmc.group (what tmccheck hands out).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

static class Tmc
{
    static readonly HashSet<long> InFlight = new HashSet<long>();

    static bool Allowed(Store s, Dictionary<string, string> p)
    {
        var shop = Store.Find(Store.Arr(s.Root, "shops"), "tmc_appkey", p.GetValueOrDefault("app_key"));
        return shop != null && p.GetValueOrDefault("group_name") == Store.Str(s.Obj("tmc"), "group")
            && p.GetValueOrDefault("sign") == Api.Sign(p.Where(kv => kv.Key is "app_key" or "group_name" or "timestamp"), Store.Str(shop, "tmc_secret"));
    }

    public static void Ack(Store s, Dictionary<string, string> p, HttpListenerResponse rsp)
    {
        if (!Allowed(s, p)) { Program.Text(rsp, 403, "invalid app_key, group or sign"); return; }
        long.TryParse(p.GetValueOrDefault("id"), out long id);
        lock (s.Lock)
        {
            var messages = Store.Arr(s.Obj("tmc"), "messages");
            var m = Store.Find(messages, "id", id.ToString());
            if (m != null && p.GetValueOrDefault("status") == "confirm") { messages.Remove(m); InFlight.Remove(id); s.Save(); }
        }
        Program.Text(rsp, 200, "{\"result\":\"true\"}");
    }

    public static void Stream(Store s, Dictionary<string, string> p, HttpListenerResponse rsp, CancellationToken stop)
    {
        if (!Allowed(s, p)) { Program.Text(rsp, 403, "invalid app_key, group or sign"); return; }
        var mine = new List<long>();
        rsp.SendChunked = true;
        rsp.ContentType = "text/plain; charset=utf-8";
        try
        {
            while (!stop.IsCancellationRequested)
            {
                var lines = new StringBuilder("\n");
                lock (s.Lock)
                    foreach (JsonObject m in Store.Arr(s.Obj("tmc"), "messages"))
                    {
                        long id = long.Parse(Store.Str(m, "id"));
                        if (!InFlight.Add(id)) continue;
                        mine.Add(id);
                        lines.Append(m.ToJsonString(Wire.Compact)).Append('\n');
                    }
                var bytes = Encoding.UTF8.GetBytes(lines.ToString());
                rsp.OutputStream.Write(bytes, 0, bytes.Length);
                rsp.OutputStream.Flush();
                stop.WaitHandle.WaitOne(1000);
            }
        }
        catch (Exception) { }
        finally
        {
            lock (s.Lock) InFlight.ExceptWith(mine);
            try { rsp.Close(); } catch (Exception) { }
        }
    }
}
