// Stand-in for the Order100 cloud's other addresses: the OAuth token URL (ECPConfig.GetTokenUrl, 010 DownManager),
// the token check (<APIUrl without "rest">OAuth/CheckToken, 016 KOUser.CheckMech) and the message server
// (<APIUrl without "rest">msg/get and msg/RecMsg, 010 MessageBLL). Data: "account" and "messages" of the data file.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

static class Services
{
    // form {data (base64 licence text), v, app_key, timestamp, sign} -> {"access_token","expires_in"} of the account
    public static string Token(Store s, Dictionary<string, string> p)
    {
        if (!Api.SignOk(s, p)) return new JsonObject { ["error"] = "invalid_client", ["error_description"] = "app_key or sign is wrong" }.ToJsonString(Wire.Compact);
        try { Convert.FromBase64String((p.GetValueOrDefault("data") ?? "").Replace('_', '+').Replace('-', '/')); }
        catch (FormatException) { return new JsonObject { ["error"] = "invalid_request", ["error_description"] = "data is not base64" }.ToJsonString(Wire.Compact); }
        if (string.IsNullOrEmpty(p.GetValueOrDefault("data"))) return new JsonObject { ["error"] = "invalid_request", ["error_description"] = "data is missing" }.ToJsonString(Wire.Compact);
        var account = s.Obj("account");
        return new JsonObject { ["access_token"] = Store.Str(account, "access_token"), ["expires_in"] = account["expires_in"]?.DeepClone() }.ToJsonString(Wire.Compact);
    }

    // "noexist": the token is not the account's; "E": another machine (mID) holds it; "S": fine
    public static string CheckToken(Store s, Dictionary<string, string> p)
    {
        var account = s.Obj("account");
        if (p.GetValueOrDefault("session") != Store.Str(account, "access_token")) return "noexist";
        string machine = Store.Str(account, "machine_id");
        return !string.IsNullOrEmpty(machine) && machine != p.GetValueOrDefault("mID") ? "E" : "S";
    }

    // {"data":[{fid, ftitle, fmsgcontext, fgroupid, froleid}]}: the messages this clientID has not received yet
    public static string MsgGet(Store s, Dictionary<string, string> q)
    {
        string client = q.GetValueOrDefault("clientID") ?? "";
        var data = Store.Arr(s.Root, "messages").OfType<JsonObject>()
            .Where(m => !Store.Arr(m, "received_by").Any(c => (string)c == client))
            .Select(m => (JsonNode)new JsonObject { ["fid"] = m["fid"]?.DeepClone(), ["ftitle"] = Store.Str(m, "ftitle"), ["fmsgcontext"] = Store.Str(m, "fmsgcontext"), ["fgroupid"] = Store.Str(m, "fgroupid"), ["froleid"] = Store.Str(m, "froleid") });
        return new JsonObject { ["data"] = new JsonArray(data.ToArray()) }.ToJsonString(Wire.Compact);
    }

    public static string MsgReceived(Store s, Dictionary<string, string> q)
    {
        string client = q.GetValueOrDefault("clientID") ?? "";
        foreach (var id in (q.GetValueOrDefault("msgList") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
        {
            var m = Store.Find(Store.Arr(s.Root, "messages"), "fid", id);
            if (m != null && !Store.Arr(m, "received_by").Any(c => (string)c == client)) Store.Arr(m, "received_by").Add(client);
        }
        s.Save();
        return "{\"result\":\"true\"}";
    }
}
