// Stand-in for the carriers' web services the code calls, each answering from the "carriers" part of the data file:
// SF Express (010 SfexpressWayBill: form {method, xml, verifyCode = base64(MD5(xml + checkword))}, services OrderService
// and OrderSearchService), EMS big account (010 EMSPrintTrade: form {method, xml} with base64 XML both ways, the password as lower-case MD5), ZTO marks
// (010 LogisticsZTO: form {msg_type=GETMARK, data=JSON}) and Kuaidi100 tracking (010 LogisticsTraceBLL: form {id, com, nu, show, muti, order}).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Xml.Linq;

/// <summary>
/// Answers four carrier request formats from sections under "carriers" in the shared Store,
/// creating each section on first use. Sf checks the verify code against the client's checkword,
/// then either looks up an order or records a new one with sequential mail numbers, one per parcel.
/// Ems decodes base64 XML, checks the password, then stores print data with generated numbers, or
/// pages through or looks up one account's stored data. Zto matches a mark by receiving province
/// and city. Kuaidi100 checks the key and returns a trace's steps sorted by time. Calls that add
/// orders or print data save the Store at once.
/// </summary>
static class Carriers
{
    static JsonObject Part(Store s, string name) => s.Obj("carriers")[name] as JsonObject ?? (JsonObject)(s.Obj("carriers")[name] = new JsonObject());

    static string SfAnswer(string service, XElement body, string error) =>
        new XElement("Response", new XAttribute("service", service), new XElement("Head", error == null ? "OK" : "ERR"),
            error == null ? body : new XElement("ERROR", new XAttribute("code", "8000"), error)).ToString();

    public static string Sf(Store s, Dictionary<string, string> p)
    {
        var sf = Part(s, "sf");
        XElement req;
        try { req = XElement.Parse(p.GetValueOrDefault("xml") ?? ""); }
        catch (System.Xml.XmlException e) { return SfAnswer("", null, "报文格式错误: " + e.Message); }
        string service = (string)req.Attribute("service") ?? "", client = (string)req.Element("Head") ?? "";
        string checkword = Store.Str(sf["clients"], client);
        if (checkword == null) return SfAnswer(service, null, "客户编码不存在: " + client);
        string verify = Convert.ToBase64String(MD5.HashData(Encoding.UTF8.GetBytes(p["xml"] + checkword)));
        if (verify != p.GetValueOrDefault("verifyCode")) return SfAnswer(service, null, "校验码错误");
        var orders = Store.Arr(sf, "orders");
        var asked = req.Element("Body")?.Elements().FirstOrDefault();
        string orderId = (string)asked?.Attribute("orderid");
        if (service == "OrderSearchService")
        {
            var found = Store.Find(orders, "orderid", orderId);
            return found == null ? SfAnswer(service, null, "订单不存在: " + orderId) : SfAnswer(service, Body(found), null);
        }
        if (service != "OrderService" || asked == null) return SfAnswer(service, null, "不支持的服务: " + service);
        if (Store.Find(orders, "orderid", orderId) != null) return SfAnswer(service, null, "重复下单: " + orderId);
        int parcels = Math.Max(1, int.TryParse((string)asked.Attribute("parcel_quantity"), out var n) ? n : 1);
        var mailnos = Enumerable.Range(0, parcels).Select(_ => Store.NextId(sf, "next_mailno", 444000000001L).ToString());
        var codes = sf["city_codes"];
        var order = new JsonObject
        {
            ["orderid"] = orderId, ["mailno"] = string.Join(",", mailnos), ["custid"] = (string)asked.Attribute("custid"),
            ["origincode"] = Store.Str(codes, (string)asked.Attribute("j_city") ?? "") ?? "", ["destcode"] = Store.Str(codes, (string)asked.Attribute("d_city") ?? "") ?? "",
            ["filter_result"] = Store.Str(codes, (string)asked.Attribute("d_city") ?? "") != null ? "2" : "3"
        };
        orders.Add(order);
        s.Save();
        return SfAnswer(service, Body(order), null);
    }

    static XElement Body(JsonObject order) =>
        new XElement("Body", new XElement("OrderResponse", order.Where(kv => kv.Value != null && kv.Key != "custid").Select(kv => new XAttribute(kv.Key, Store.Str(order, kv.Key)))));

    // EMS: getPrintDatas stores the print data and gives each a mail number; the queries answer from what was stored
    public static string Ems(Store s, Dictionary<string, string> p)
    {
        var ems = Part(s, "ems");
        XElement req, answer;
        try { req = XElement.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(p.GetValueOrDefault("xml") ?? ""))); }
        catch (Exception e) when (e is FormatException || e is System.Xml.XmlException) { req = null; answer = Fail("报文错误: " + e.Message); return Encode(answer); }
        string account = (string)req.Element("sysAccount");
        var datas = Store.Arr(ems, "print_datas");
        switch (p.GetValueOrDefault("method"))
        {
            case "getPrintDatas":
                // the product sends MD5ToLower(password) (010 OrderBLL.PrintTrades)
                string password = Store.Str(ems["accounts"], account ?? "");
                if (password == null || Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(password))) != (string)req.Element("passWord")) return Encode(Fail("大客户账号或密码错误"));
                foreach (var d in req.Element("printDatas")?.Elements("printData") ?? Enumerable.Empty<XElement>())
                {
                    var row = new JsonObject { ["sys_account"] = account, ["big_account_data_id"] = (string)d.Element("bigAccountDataId"), ["customer_dn"] = "EA" + Store.NextId(ems, "next_mailno", 100000001) + "CN", ["print_time"] = Store.Now() };
                    datas.Add(row);
                }
                s.Save();
                answer = new XElement("response", new XElement("result", 1), new XElement("errorDesc", ""));
                break;
            case "queryPrintDatasByCon":
                var mine = datas.Where(d => Store.Str(d, "sys_account") == account).ToList();
                int page = int.TryParse((string)req.Element("page"), out var pg) ? pg : 1, rows = int.TryParse((string)req.Element("row"), out var rw) ? rw : 100;
                answer = new XElement("response", new XElement("result", 1), new XElement("count", mine.Count),
                    new XElement("printDatas", mine.Skip((page - 1) * rows).Take(rows).Select(Print)));
                break;
            case "qryPrintDataById":
                var one = datas.FirstOrDefault(d => Store.Str(d, "sys_account") == account && Store.Str(d, "big_account_data_id") == (string)req.Element("bigAccountDataId"));
                answer = one == null ? Fail("没有此订单的打印数据") : new XElement("response", new XElement("result", 1), new XElement("qryData", Print(one).Elements()));
                break;
            default:
                answer = Fail("不支持的方法: " + p.GetValueOrDefault("method"));
                break;
        }
        return Encode(answer);
    }

    static XElement Print(JsonNode d) => new XElement("printData", new XElement("bigAccountDataId", Store.Str(d, "big_account_data_id")), new XElement("customerDn", Store.Str(d, "customer_dn")));
    static XElement Fail(string why) => new XElement("response", new XElement("result", 0), new XElement("errorDesc", "0;" + why));
    static string Encode(XElement x) => Convert.ToBase64String(Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + x));

    // ZTO: the mark of the receiving province and city
    public static string Zto(Store s, Dictionary<string, string> p)
    {
        if (p.GetValueOrDefault("msg_type") != "GETMARK") return new JsonObject { ["status"] = false, ["statusCode"] = "S04", ["message"] = "" }.ToJsonString(Wire.Compact);
        JsonNode data;
        try { data = JsonNode.Parse(p.GetValueOrDefault("data") ?? ""); }
        catch (System.Text.Json.JsonException) { return new JsonObject { ["status"] = false, ["statusCode"] = "S01", ["message"] = "" }.ToJsonString(Wire.Compact); }
        var mark = Store.Arr(Part(s, "zto"), "marks").FirstOrDefault(m => Store.Str(m, "province") == Store.Str(data, "receive_province") && Store.Str(m, "city") == Store.Str(data, "receive_city"));
        if (mark == null) return new JsonObject { ["status"] = false, ["statusCode"] = "S05", ["message"] = "无法识别的收件地址" }.ToJsonString(Wire.Compact);
        return new JsonObject { ["status"] = true, ["statusCode"] = "", ["result"] = new JsonObject { ["mark"] = Store.Str(mark, "mark"), ["print_mark"] = Store.Str(mark, "print_mark") } }.ToJsonString(Wire.Compact);
    }

    // Kuaidi100: status 1 with state and steps (order asc|desc), 0 when the waybill is unknown, 2 for a wrong key
    public static string Kuaidi100(Store s, Dictionary<string, string> p)
    {
        var k = Part(s, "kuaidi100");
        if (p.GetValueOrDefault("id") != Store.Str(k, "key")) return new JsonObject { ["status"] = "2", ["message"] = "授权KEY错误" }.ToJsonString(Wire.Compact);
        var trace = Store.Arr(k, "traces").FirstOrDefault(t => Store.Str(t, "com") == p.GetValueOrDefault("com") && Store.Str(t, "nu") == p.GetValueOrDefault("nu"));
        if (trace == null) return new JsonObject { ["status"] = "0", ["message"] = "物流单暂无结果" }.ToJsonString(Wire.Compact);
        var steps = Store.Arr(trace.AsObject(), "data").OrderBy(d => Store.Date(d, "time")).Select(d => d.DeepClone());
        if (p.GetValueOrDefault("order") == "desc") steps = steps.Reverse();
        return new JsonObject { ["status"] = "1", ["nu"] = p["nu"], ["com"] = p["com"], ["state"] = Store.Str(trace, "state"), ["data"] = new JsonArray(steps.ToArray()) }.ToJsonString(Wire.Compact);
    }
}
