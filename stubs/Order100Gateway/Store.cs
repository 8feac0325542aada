// Stand-in for the Order100 cloud: its data. The JSON data file is read into memory at start and written back
// (indented, Chinese kept readable) after every request that changes it. One lock guards all access.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

class Store
{
    public readonly object Lock = new object();
    public readonly JsonObject Root;
    readonly string path;

    public Store(string path)
    {
        this.path = path;
        Root = JsonNode.Parse(File.ReadAllText(path)).AsObject();
    }

    public void Save()
    {
        File.WriteAllText(path + ".tmp", Root.ToJsonString(Wire.Json));
        File.Move(path + ".tmp", path, true);
    }

    public JsonObject Obj(string name) => Root[name] as JsonObject ?? (JsonObject)(Root[name] = new JsonObject());

    public static JsonArray Arr(JsonObject o, string name) => o[name] as JsonArray ?? (JsonArray)(o[name] = new JsonArray());

    public static string Str(JsonNode o, string name)
    {
        var v = o?[name];
        if (v == null) return null;
        return v is JsonValue jv && jv.TryGetValue(out string s) ? s : v.ToJsonString();
    }

    public static DateTime? Date(JsonNode o, string name)
    {
        return DateTime.TryParse(Str(o, name), CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null;
    }

    public static string Now() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

    public static long NextId(JsonObject counterHolder, string name, long first)
    {
        long next = long.TryParse(Str(counterHolder, name), out var n) ? n : first;
        counterHolder[name] = next + 1;
        return next;
    }

    public static JsonObject Find(JsonArray a, string key, string value) =>
        a?.OfType<JsonObject>().FirstOrDefault(x => Str(x, key) == value);
}
