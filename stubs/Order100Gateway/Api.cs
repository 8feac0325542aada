// Stand-in for the Order100 gateway API (router/rest, cloud): one handler per API method that the jobs' requests
// produce (stubs/Order100 GetApiName: TradesSoldGetRequest -> "trades.sold.get"). Each reads the data file and, for a
// write, changes it. The request is checked the way the client signs it: app_key must be in "apps" and sign must be
// the upper-case MD5 of secret+k1v1+...+secret over the sorted non-empty text fields; a shop call names the shop by
// toid (its app_key) and must carry its session; "-1"/"1" calls and the account calls carry the account token.
// Methods: net.shop, net.tpl, user.seller.get, shop.token.get, tmccheck, deltmc, kingdee.producemsg (ApiTrades.cs);
// trades.sold.get, trades.sold.increment.get, trade, kingdee.tradecompare, generate.report, trade.memo.update, refunds.get,
// refund.get, refund.refuse, rp.refunds.agree, rp.returngoods.agree (ApiTrades.cs); items.onsale.get, items.inventory.get,
// item.get, item.skus.get, item.quantity.update, skus.quantity.update, item.outer.id.update, item.cats.get, logistics.companies.get, areas.get,
// logistics.offline.send, logistics.online.send, logistics.dummy.send, logistics.batch.send, bill.accounts.get, bill.bills.get,
// bill.book.bills.get, alipay.user.account.report.get, alipay.user.account.get, alipay.topats.user.accountreport.get,
// topats.result.get, tpl.inventory.query, tpl.sail.order.batch.upload, tpl.sail.order.query (ApiGoods.cs); the other TPL
// warehouse methods (ApiTpl.cs).
// Express trace, home installation, fresh food, CaiNiao/JD waybills, reachability, CRM, refund sub-user: ApiWaybill.cs.
// logistics.address.search (a shop's "seller_addresses"), list.inbound.shipment (its "shipments") (ApiGoods.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

class ApiError : Exception
{
    public readonly int Code; public readonly string SubCode, SubMsg;
    public ApiError(int code, string msg, string subCode, string subMsg) : base(msg) { Code = code; SubCode = subCode; SubMsg = subMsg; }
    public static ApiError Arg(string name, string why) => new ApiError(41, "Invalid arguments:" + name, "isv.invalid-parameter:" + name, why);
}

class ApiRequest
{
    public Store S;
    public Dictionary<string, string> P;
    public string BaseUrl;

    public string Get(string name) => P.TryGetValue(name, out var v) && v != "" ? v : null;
    public string Need(string name) => Get(name) ?? throw new ApiError(40, "Missing required arguments:" + name, "isv.missing-parameter:" + name, "缺少参数 " + name);

    public long Long(string name, long dflt)
    {
        var v = Get(name);
        if (v == null) return dflt;
        return long.TryParse(v, out var n) ? n : throw ApiError.Arg(name, "不是整数: " + v);
    }

    public DateTime? Date(string name)
    {
        var v = Get(name);
        if (v == null) return null;
        return DateTime.TryParse(v, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : throw ApiError.Arg(name, "不是时间: " + v);
    }

    public void Account()
    {
        if (Get("session") != Store.Str(S.Obj("account"), "access_token"))
            throw new ApiError(27, "Invalid session", "invalid-sessionkey", "账套令牌无效");
    }

    public JsonObject Shop()
    {
        var shop = Store.Find(Store.Arr(S.Root, "shops"), "app_key", Get("toid"));
        if (shop == null) throw new ApiError(27, "Invalid session", "isv.invalid-toid", "没有网店 " + Get("toid"));
        if (Get("session") != Store.Str(shop, "session")) throw new ApiError(27, "Invalid session", "invalid-sessionkey", "网店授权无效");
        return shop;
    }

    // a warehouse as the service's download saved it: toid = its fid (FLoginName), session = the account token (FSessionKey)
    public JsonObject Tpl()
    {
        var tpl = Store.Find(Store.Arr(S.Root, "tpls"), "fid", Get("toid"));
        if (tpl == null || Get("session") != Store.Str(S.Obj("account"), "access_token")) throw new ApiError(27, "Invalid session", "isv.invalid-toid", "第三方仓储授权无效");
        return tpl;
    }
}

static partial class Api
{
    public static string Sign(IEnumerable<KeyValuePair<string, string>> p, string secret)
    {
        var sb = new StringBuilder(secret);
        foreach (var kv in p.Where(kv => kv.Key != "sign" && !string.IsNullOrEmpty(kv.Value)).OrderBy(kv => kv.Key, StringComparer.Ordinal))
            sb.Append(kv.Key).Append(kv.Value);
        sb.Append(secret);
        return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(sb.ToString())));
    }

    public static bool SignOk(Store s, Dictionary<string, string> p)
    {
        // one app_key may sign with more than one secret (the token URL's secret differs from the API's)
        return Store.Arr(s.Root, "apps").Where(a => Store.Str(a, "app_key") == p.GetValueOrDefault("app_key"))
            .Any(a => p.GetValueOrDefault("sign") == Sign(p, Store.Str(a, "secret")));
    }

    // Answers one gateway call (form fields p) in the format asked.
    public static string Call(Store s, Dictionary<string, string> p, string baseUrl)
    {
        string format = p.GetValueOrDefault("format") == "json" ? "json" : "xml";
        string method = p.GetValueOrDefault("method");
        try
        {
            if (string.IsNullOrEmpty(method)) throw new ApiError(21, "Missing Method", null, null);
            if (!Methods.TryGetValue(method, out var handler)) throw new ApiError(22, "Invalid Method", "isv.method-not-exist", "没有接口 " + method);
            if (Store.Find(Store.Arr(s.Root, "apps"), "app_key", p.GetValueOrDefault("app_key")) == null) throw new ApiError(29, "Invalid App Key", null, null);
            if (!SignOk(s, p)) throw new ApiError(25, "Invalid Signature", null, null);
            JsonObject body;
            lock (s.Lock)
            {
                body = handler.f(new ApiRequest { S = s, P = p, BaseUrl = baseUrl });
                if (handler.write) s.Save();
            }
            return Wire.Render(method.Replace('.', '_') + "_response", body, format);
        }
        catch (ApiError e)
        {
            return Wire.Error(e.Code, e.Message, e.SubCode, e.SubMsg, format);
        }
    }

    static readonly Dictionary<string, (Func<ApiRequest, JsonObject> f, bool write)> Methods = new Dictionary<string, (Func<ApiRequest, JsonObject>, bool)>();
    static void Read(string method, Func<ApiRequest, JsonObject> f) => Methods[method] = (f, false);
    static void Write(string method, Func<ApiRequest, JsonObject> f) => Methods[method] = (f, true);
    public static IEnumerable<string> Names => Methods.Keys.OrderBy(x => x);

    static Api()
    {
        Shops(); Trades(); Goods(); Logistics(); Finance(); Tpl(); TplWarehouse();
        Waybills();
    }

    // Items of a list for page page_no (from 1) of page_size.
    public static (JsonArray page, int total, bool hasNext) Page(IEnumerable<JsonNode> all, ApiRequest r, string no = "page_no", string size = "page_size")
    {
        var list = all.ToList();
        // the client sends 0 for an unset page number or size
        int pageNo = (int)r.Long(no, 1), pageSize = (int)r.Long(size, 40);
        if (pageNo <= 0) pageNo = 1;
        if (pageSize <= 0) pageSize = 40;
        var page = list.Skip((pageNo - 1) * pageSize).Take(pageSize).Select(x => x.DeepClone()).ToArray();
        return (new JsonArray(page), list.Count, pageNo * pageSize < list.Count);
    }

    public static bool InRange(JsonNode o, string field, DateTime? from, DateTime? to)
    {
        var d = Store.Date(o, field);
        return (from == null || d >= from) && (to == null || d <= to);
    }
}
