// Stand-in for the Order100 gateway: account, shop, TMC registration, trade and refund methods.
// Trade and order statuses carry the Order100 names the product asks for (OrderBLL.TopOrderStatus): TRADE_WAIT_BUYER_PAY,
// TRADE_SELLER_SEND_GOODS (paid, to ship), TRADE_SELLER_CONSIGNED_PART, TRADE_WAIT_BUYER_CONFIRM_GOODS, TRADE_FINISHED ...
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

static partial class Api
{
    static readonly string[] NetShopFields = { "fid", "fshop_name", "fguid", "fnick", "ftypenamezhcn", "other_value", "fshop_type_name" };
    static readonly string[] NetTplFields = { "fid", "ftpl_name", "fware_house", "fguid", "ftpl_type_name", "ftpl_status", "ftpl_type" };

    static JsonObject Pick(JsonNode o, IEnumerable<string> keys) =>
        new JsonObject(keys.Where(k => o[k] != null).Select(k => new KeyValuePair<string, JsonNode>(k, o[k].DeepClone())));

    static void Shops()
    {
        Read("net.shop", r => { r.Account(); return new JsonObject { ["net_shops"] = new JsonArray(Store.Arr(r.S.Root, "shops").Select(s => (JsonNode)Pick(s, NetShopFields)).ToArray()) }; });
        Read("net.tpl", r => { r.Account(); return new JsonObject { ["net_tpls"] = new JsonArray(Store.Arr(r.S.Root, "tpls").Select(s => (JsonNode)Pick(s, NetTplFields)).ToArray()) }; });
        Read("user.seller.get", r => { var s = r.Shop(); return new JsonObject { ["user"] = new JsonObject { ["user_id"] = s["fid"]?.DeepClone(), ["nick"] = Store.Str(s, "fnick") } }; });
        Read("shop.token.get", r => { var s = r.Shop(); return new JsonObject { ["appkey"] = Store.Str(s, "tmc_appkey"), ["appscrt"] = Store.Str(s, "tmc_secret") }; });
        // TMC group of the account; the shops' nicks are subscribed to the topics asked
        Write("tmccheck", r =>
        {
            r.Shop();
            var tmc = r.S.Obj("tmc");
            var nicks = Store.Arr(tmc, "nicks");
            foreach (var nick in (r.Get("shopnicks") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
                if (!nicks.Any(n => (string)n == nick)) nicks.Add(nick);
            return new JsonObject { ["result"] = Store.Str(tmc, "group"), ["is_success"] = true };
        });
        Write("deltmc", r =>
        {
            r.Shop();
            var nicks = Store.Arr(r.S.Obj("tmc"), "nicks");
            var found = nicks.FirstOrDefault(n => (string)n == r.Need("nick"));
            if (found != null) nicks.Remove(found);
            return new JsonObject { ["result"] = found != null ? "true" : "false", ["is_success"] = found != null };
        });
        // a message the account publishes on Order100's message service for its subscribers (the Alipay xiaodai topics), not
        // for the shops' TMC group: kept in "produced"
        Write("kingdee.producemsg", r =>
        {
            r.Account();
            Store.Arr(r.S.Root, "produced").Add(new JsonObject { ["topic"] = r.Need("topic"), ["content"] = r.Need("content"), ["created"] = Store.Now() });
            return new JsonObject { ["result"] = "true", ["is_success"] = true };
        });
    }

    // fields "tid,orders.title,..." keep those members; "orders" alone keeps whole orders; none keeps all
    static JsonObject Fields(JsonNode trade, string fields)
    {
        var t = trade.DeepClone().AsObject();
        if (string.IsNullOrWhiteSpace(fields)) return t;
        var set = new HashSet<string>(fields.Split(',').Select(f => f.Trim()).Where(f => f != ""));
        foreach (var key in t.Select(kv => kv.Key).ToList())
            if (key != "orders" && !set.Contains(key)) t.Remove(key);
        var orderFields = set.Where(f => f.StartsWith("orders.")).Select(f => f[7..]).ToList();
        if (!set.Contains("orders") && orderFields.Count == 0) t.Remove("orders");
        else if (!set.Contains("orders") && t["orders"] is JsonArray orders)
            foreach (JsonObject o in orders)
                foreach (var key in o.Select(kv => kv.Key).ToList())
                    if (!orderFields.Contains(key)) o.Remove(key);
        return t;
    }

    static bool StatusIn(JsonNode o, string status) =>
        string.IsNullOrEmpty(status) || status == "TRADE_ALL" || status.Split(',').Contains(Store.Str(o, "status"));

    static JsonObject TradeOf(ApiRequest r, JsonObject shop, string tid) =>
        Store.Find(Store.Arr(shop, "trades"), "tid", tid) ?? throw new ApiError(15, "Remote service error", "isv.trade-not-exist", "订单不存在 " + tid);

    static JsonObject RefundOf(JsonObject shop, string id) =>
        Store.Find(Store.Arr(shop, "refunds"), "refund_id", id) ?? throw new ApiError(15, "Remote service error", "isv.refund-not-exist", "退款单不存在 " + id);

    static JsonObject TradeList(ApiRequest r, IEnumerable<JsonNode> trades)
    {
        var (page, total, hasNext) = Page(trades.OrderBy(t => Store.Date(t, "created")), r);
        var body = new JsonObject { ["total_results"] = total, ["trades"] = new JsonArray(page.Select(t => (JsonNode)Fields(t, r.Get("fields"))).ToArray()) };
        if (r.Get("use_has_next") == "true") body["has_next"] = hasNext;
        return body;
    }

    static void Trades()
    {
        // date_type 1: by creation time, otherwise by modification time
        Read("trades.sold.get", r =>
        {
            var shop = r.Shop();
            string field = r.Long("date_type", 1) == 1 ? "created" : "modified";
            DateTime? from = r.Date("start_created"), to = r.Date("end_created");
            return TradeList(r, Store.Arr(shop, "trades").Where(t => StatusIn(t, r.Get("status")) && InRange(t, field, from, to)));
        });
        Read("trades.sold.increment.get", r =>
        {
            var shop = r.Shop();
            if (r.Get("tids") != null)
                return TradeList(r, r.Get("tids").Split(',').Select(tid => (JsonNode)TradeOf(r, shop, tid.Trim())));
            DateTime? from = r.Date("start_modified"), to = r.Date("end_modified");
            return TradeList(r, Store.Arr(shop, "trades").Where(t => StatusIn(t, r.Get("status")) && InRange(t, "modified", from, to)));
        });
        Read("trade", r => new JsonObject { ["trade"] = Fields(TradeOf(r, r.Shop(), r.Need("tid")), r.Get("fields")) });
        // the tids of the shop's trades in status whose modification (dateType 2; 1: creation) time lies in d1..d2,
        // less those the caller already has (tids); result "" when there are none
        Read("kingdee.tradecompare", r =>
        {
            var shop = r.Shop();
            string field = r.Get("dateType") == "1" ? "created" : "modified";
            DateTime? from = r.Date("d1"), to = r.Date("d2");
            var known = (r.Get("tids") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            var tids = Store.Arr(shop, "trades").Where(t => StatusIn(t, r.Get("status")) && InRange(t, field, from, to) && !known.Contains(Store.Str(t, "tid")));
            return new JsonObject { ["result"] = string.Join(",", tids.Select(t => Store.Str(t, "tid"))), ["is_success"] = true };
        });
        // the shop's report of reporttype for startdate (data "reports"), its content as text
        Read("generate.report", r =>
        {
            var rep = Store.Arr(r.Shop(), "reports").FirstOrDefault(x => Store.Str(x, "report_type") == r.Need("reporttype") && Store.Str(x, "start_date") == r.Need("startdate"))
                ?? throw new ApiError(15, "Remote service error", "isv.report-not-exist", "报表不存在: " + r.Get("reporttype") + " " + r.Get("startdate"));
            return new JsonObject { ["market_place_id"] = Store.Str(rep, "market_place_id"), ["start_date"] = Store.Str(rep, "start_date"), ["content"] = Store.Str(rep, "content") };
        });
        Write("trade.memo.update", r =>
        {
            var t = TradeOf(r, r.Shop(), r.Need("tid"));
            if (r.Get("memo") != null) t["seller_memo"] = r.Get("memo");
            if (r.Get("flag") != null) t["seller_flag"] = r.Long("flag", 0);
            t["modified"] = Store.Now();
            return new JsonObject { ["trade"] = new JsonObject { ["tid"] = Store.Str(t, "tid"), ["modified"] = Store.Str(t, "modified") } };
        });

        Read("refunds.get", r =>
        {
            var shop = r.Shop();
            IEnumerable<JsonNode> refunds = Store.Arr(shop, "refunds");
            if (r.Get("refund_ids") != null)
                refunds = r.Get("refund_ids").Split(',').Select(id => (JsonNode)RefundOf(shop, id.Trim()));
            else
            {
                DateTime? from = r.Date("start_modified"), to = r.Date("end_modified");
                refunds = refunds.Where(x => StatusIn(x, r.Get("status")) && InRange(x, "modified", from, to));
            }
            var (page, total, hasNext) = Page(refunds, r);
            return new JsonObject { ["total_results"] = total, ["has_next"] = hasNext, ["refunds"] = page };
        });
        Read("refund.get", r => new JsonObject { ["refund"] = RefundOf(r.Shop(), r.Need("refund_id")).DeepClone() });
        Write("refund.refuse", r =>
        {
            var x = RefundOf(r.Shop(), r.Need("refund_id"));
            if (Store.Str(x, "status") != "WAIT_SELLER_AGREE" && Store.Str(x, "status") != "WAIT_SELLER_CONFIRM_GOODS")
                throw new ApiError(15, "Remote service error", "isv.refund-status-error", "退款状态不允许拒绝: " + Store.Str(x, "status"));
            x["status"] = "SELLER_REFUSE_BUYER";
            x["refuse_message"] = r.Get("refuse_message");
            x["modified"] = Store.Now();
            return new JsonObject { ["refund"] = new JsonObject { ["refund_id"] = Store.Str(x, "refund_id"), ["status"] = "SELLER_REFUSE_BUYER", ["modified"] = Store.Str(x, "modified") } };
        });
        // refund_infos "refund_id|amount|version|phase,..." (the Taobao form); without the seller's SMS code only the code is sent
        // (msg_code SEND_CODE_SUCC), with it the refunds are agreed (OP_SUCC; Tmall: 10000 and 40000)
        Write("rp.refunds.agree", r =>
        {
            var shop = r.Shop();
            bool tmall = Store.Str(shop, "fshop_type_name") == "TMALL";
            if (r.Get("code") == null) return new JsonObject { ["msg_code"] = tmall ? "10000" : "SEND_CODE_SUCC", ["message"] = "", ["results"] = new JsonArray() };
            var results = new JsonArray();
            foreach (var info in r.Need("refund_infos").Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                string id = info.Split('|')[0];
                var x = Store.Find(Store.Arr(shop, "refunds"), "refund_id", id);
                string why = x == null ? "退款单不存在" : Store.Str(x, "status") == "SUCCESS" ? "退款已完成" : null;
                if (why == null) { x["status"] = "SUCCESS"; x["modified"] = Store.Now(); }
                results.Add(new JsonObject { ["refund_id"] = id, ["succ"] = why == null, ["message"] = why ?? "退款成功" });
            }
            return new JsonObject { ["msg_code"] = tmall ? "40000" : "OP_SUCC", ["message"] = "", ["results"] = results };
        });
        Write("rp.returngoods.agree", r =>
        {
            var x = RefundOf(r.Shop(), r.Need("refund_id"));
            x["status"] = "WAIT_BUYER_RETURN_GOODS";
            x["address"] = r.Get("address");
            x["modified"] = Store.Now();
            return new JsonObject { ["is_success"] = true };
        });
    }
}
