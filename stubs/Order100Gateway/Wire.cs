// Stand-in for the Order100 gateway: renders an answer the way the client (stubs/Order100 ResponseReader) and the
// ECP's own parsers (015 KOUtil.XMLToTradeList, KOUtil4Json.JSONToTradeList) read it, Taobao-TOP style:
// JSON {"x_response":{...}}, XML <x_response>...</x_response>; a list "trades" is {"trades":{"trade":[...]}} in JSON
// and <trades><trade>...</trade></trades> in XML; errors are error_response {code, msg, sub_code, sub_msg}.
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Xml.Linq;

static class Wire
{
    public static readonly JsonSerializerOptions Json = new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    public static readonly JsonSerializerOptions Compact = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static string Render(string root, JsonObject body, string format)
    {
        if (format == "json") return new JsonObject { [root] = Top(body, root) }.ToJsonString(Json);
        return "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" + Xml(root, body);
    }

    public static string Error(int code, string msg, string subCode, string subMsg, string format)
    {
        return Render("error_response", new JsonObject { ["code"] = code, ["msg"] = msg, ["sub_code"] = subCode, ["sub_msg"] = subMsg }, format);
    }

    // trades -> trade, logistics_companies -> logistics_company, skus -> sku
    static string Singular(string name)
    {
        if (name.EndsWith("ies")) return name[..^3] + "y";
        return name.EndsWith("s") ? name[..^1] : name;
    }

    static JsonNode Top(JsonNode node, string name)
    {
        if (node is JsonArray a) return new JsonObject { [Singular(name)] = new JsonArray(a.Select(x => Top(x, Singular(name))).ToArray()) };
        if (node is JsonObject o) return new JsonObject(o.Select(kv => new System.Collections.Generic.KeyValuePair<string, JsonNode>(kv.Key, kv.Value == null ? null : Top(kv.Value, kv.Key))));
        return node?.DeepClone();
    }

    static XElement Xml(string name, JsonNode node)
    {
        if (node is JsonObject o) return new XElement(name, o.Where(kv => kv.Value != null).Select(kv => Xml(kv.Key, kv.Value)));
        if (node is JsonArray a) return new XElement(name, new XAttribute("list", "true"), a.Select(x => Xml(Singular(name), x)));
        var v = (JsonValue)node;
        return new XElement(name, v.TryGetValue(out string s) ? s : v.ToJsonString());
    }
}
