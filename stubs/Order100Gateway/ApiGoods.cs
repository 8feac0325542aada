// Stand-in for the Order100 gateway: goods and stock, logistics (companies, areas, shipment), finance and
// third-party warehouse (TPL) methods.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Xml.Linq;

static partial class Api
{
    static JsonObject ItemOf(JsonObject shop, string numIid) =>
        Store.Find(Store.Arr(shop, "items"), "num_iid", numIid) ?? throw new ApiError(15, "Remote service error", "isv.item-not-exist", "商品不存在 " + numIid);

    static JsonObject SkuOf(JsonObject item, string skuId) =>
        Store.Find(Store.Arr(item, "skus"), "sku_id", skuId) ?? throw new ApiError(15, "Remote service error", "isv.sku-not-exist", "SKU不存在 " + skuId);

    // an item with SKUs holds the sum of their quantities
    static void Touch(JsonObject item)
    {
        if (item["skus"] is JsonArray skus && skus.Count > 0) item["num"] = skus.Sum(s => long.Parse(Store.Str(s, "quantity") ?? "0"));
        item["modified"] = Store.Now();
    }

    static JsonArray List(IEnumerable<JsonNode> nodes) => new JsonArray(nodes.Select(n => n.DeepClone()).ToArray());

    static void Goods()
    {
        Read("items.onsale.get", r =>
        {
            DateTime? from = r.Date("start_modified"), to = r.Date("end_modified");
            var (page, total, _) = Page(Store.Arr(r.Shop(), "items").Where(i => Store.Str(i, "approve_status") == "onsale" && InRange(i, "modified", from, to)), r);
            return new JsonObject { ["total_results"] = total, ["items"] = page };
        });
        Read("items.inventory.get", r =>
        {
            DateTime? from = r.Date("start_modified"), to = r.Date("end_modified");
            var (page, total, hasNext) = Page(Store.Arr(r.Shop(), "items").Where(i => Store.Str(i, "approve_status") == "instock" && InRange(i, "modified", from, to)), r);
            return new JsonObject { ["total_results"] = total, ["has_next"] = hasNext, ["items"] = page };
        });
        Read("item.get", r => new JsonObject { ["item"] = ItemOf(r.Shop(), r.Need("num_iid")).DeepClone() });
        Read("item.skus.get", r =>
        {
            var shop = r.Shop();
            // the product ends the list with a comma ("2001,2002,")
            var skus = r.Need("num_iids").Split(',', StringSplitOptions.RemoveEmptyEntries).SelectMany(id => Store.Arr(ItemOf(shop, id.Trim()), "skus").Select(s =>
            {
                var c = s.DeepClone().AsObject();
                c["num_iid"] = id.Trim();
                return (JsonNode)c;
            }));
            return new JsonObject { ["skus"] = new JsonArray(skus.ToArray()) };
        });
        // full quantity of the item, or of one of its SKUs
        Write("item.quantity.update", r =>
        {
            var item = ItemOf(r.Shop(), r.Need("num_iid"));
            long qty = r.Long("quantity", -1);
            if (qty < 0) throw ApiError.Arg("quantity", "库存数不能小于0");
            if (r.Get("sku_id") != null) SkuOf(item, r.Get("sku_id"))["quantity"] = qty;
            else item["num"] = qty;
            Touch(item);
            return new JsonObject { ["item"] = new JsonObject { ["num_iid"] = Store.Str(item, "num_iid"), ["num"] = item["num"].DeepClone(), ["modified"] = Store.Str(item, "modified") } };
        });
        // skuid_quantities "sku_id:qty;sku_id:qty"; type 1 sets, 2 adds
        Write("skus.quantity.update", r =>
        {
            var item = ItemOf(r.Shop(), r.Need("num_iid"));
            var results = new JsonArray();
            foreach (var pair in r.Need("skuid_quantities").Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = pair.Split(':');
                var sku = Store.Find(Store.Arr(item, "skus"), "sku_id", kv[0]);
                string why = sku == null ? "SKU不存在" : kv.Length < 2 || !long.TryParse(kv[1], out _) ? "数量无效" : null;
                if (why == null)
                    sku["quantity"] = r.Long("type", 1) == 2 ? long.Parse(Store.Str(sku, "quantity") ?? "0") + long.Parse(kv[1]) : long.Parse(kv[1]);
                results.Add(new JsonObject { ["num_iid"] = Store.Str(item, "num_iid"), ["sku_id"] = kv[0], ["is_error"] = why != null, ["error_msg"] = why });
            }
            Touch(item);
            return new JsonObject { ["item"] = results };
        });
        Write("item.outer.id.update", r =>
        {
            var item = ItemOf(r.Shop(), r.Need("num_iid"));
            (r.Get("sku_id") != null ? SkuOf(item, r.Get("sku_id")) : item)["outer_id"] = r.Need("outer_id");
            Touch(item);
            return new JsonObject { ["item"] = new JsonObject { ["num_iid"] = Store.Str(item, "num_iid"), ["modified"] = Store.Str(item, "modified") } };
        });
        // categories of the data's "item_cats": those named in cids (comma-ended like num_iids), otherwise the children of parent_cid
        Read("item.cats.get", r =>
        {
            r.Shop();
            var cats = Store.Arr(r.S.Root, "item_cats");
            var cids = r.Get("cids")?.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            var found = cids != null ? cids.Select(c => (JsonNode)Store.Find(cats, "cid", c)).Where(c => c != null)
                : cats.Where(c => (Store.Str(c, "parent_cid") ?? "0") == (r.Get("parent_cid") ?? "0"));
            return new JsonObject { ["item_cats"] = List(found) };
        });
    }

    // Marks the trade (or, when split, the orders named in sub_tid) sent with the carrier and waybill number.
    static JsonObject Send(ApiRequest r, bool dummy)
    {
        var t = TradeOf(r, r.Shop(), r.Need("tid"));
        JsonObject company = null;
        if (!dummy)
        {
            company = Store.Find(Store.Arr(r.S.Root, "logistics_companies"), "code", r.Need("company_code"))
                ?? throw ApiError.Arg("company_code", "物流公司不存在: " + r.Get("company_code"));
            r.Need("out_sid");
        }
        if (Store.Str(t, "status") != "TRADE_SELLER_SEND_GOODS" && Store.Str(t, "status") != "TRADE_SELLER_CONSIGNED_PART")
            throw new ApiError(15, "Remote service error", "isv.logistics-offline-service-error:B04", "订单状态不允许发货: " + Store.Str(t, "status"));
        var subs = r.Long("is_split", 0) == 1 ? (r.Get("sub_tid") ?? "").Split(',').ToList() : null;
        foreach (JsonObject o in Store.Arr(t, "orders"))
        {
            if (subs != null && !subs.Contains(Store.Str(o, "oid"))) continue;
            o["status"] = "TRADE_WAIT_BUYER_CONFIRM_GOODS";
            if (company != null) { o["logistics_company"] = Store.Str(company, "name"); o["invoice_no"] = r.Get("out_sid"); }
        }
        bool all = Store.Arr(t, "orders").All(o => Store.Str(o, "status") == "TRADE_WAIT_BUYER_CONFIRM_GOODS");
        t["status"] = all ? "TRADE_WAIT_BUYER_CONFIRM_GOODS" : "TRADE_SELLER_CONSIGNED_PART";
        t["consign_time"] = Store.Now();
        t["modified"] = Store.Now();
        return new JsonObject { ["shipping"] = new JsonObject { ["is_success"] = true, ["tid"] = Store.Str(t, "tid"), ["out_sid"] = r.Get("out_sid") } };
    }

    static void Logistics()
    {
        Read("logistics.companies.get", r => new JsonObject { ["logistics_companies"] = List(Store.Arr(r.S.Root, "logistics_companies")) });
        Read("areas.get", r => new JsonObject { ["areas"] = List(Store.Arr(r.S.Root, "areas")) });
        Write("logistics.offline.send", r => Send(r, false));
        Write("logistics.online.send", r => Send(r, false));
        Write("logistics.dummy.send", r => Send(r, true));
        // content <LogisticsBatchSend><LogisticsSend><tid>…</LogisticsSend>…: each sent as above, one shipping result each
        Write("logistics.batch.send", r => new JsonObject { ["shipping"] = new JsonArray(XElement.Parse(r.Need("content")).Elements("LogisticsSend").Select(e =>
        {
            var one = new ApiRequest { S = r.S, BaseUrl = r.BaseUrl, P = new Dictionary<string, string>(r.P) };
            foreach (var f in e.Elements()) one.P[f.Name.LocalName] = f.Value;
            try { return Send(one, false)["shipping"].DeepClone(); }
            catch (ApiError x) { return new JsonObject { ["is_success"] = false, ["tid"] = one.Get("tid"), ["out_sid"] = one.Get("out_sid"), ["send_msg"] = x.Message + " " + x.SubMsg }; }
        }).ToArray()) });
        // the shop's seller addresses; rdef get_def / cancel_def: the default pick-up / return address, no_def: the addresses that are no default
        Read("logistics.address.search", r =>
        {
            string rdef = r.Get("rdef");
            if (rdef is not (null or "get_def" or "cancel_def" or "no_def")) throw ApiError.Arg("rdef", "取值不对: " + rdef);
            var defs = new[] { "get_def", "send_def", "cancel_def" };
            var all = Store.Arr(r.Shop(), "seller_addresses").Where(a => rdef == null || (rdef == "no_def" ? defs.All(k => Store.Str(a, k) != "true") : Store.Str(a, rdef) == "true"));
            return new JsonObject { ["addresses"] = List(all) };
        });
        // the shop's transfer (inbound) shipments named in shipment_id_list and/or in a status of shipment_status_list
        Read("list.inbound.shipment", r =>
        {
            var shop = r.Shop();
            string ids = r.Get("shipment_id_list"), statuses = r.Get("shipment_status_list");
            if (ids == null && statuses == null) throw new ApiError(40, "Missing required arguments:shipment_id_list", "isv.missing-parameter:shipment_id_list", "调拨单号和状态至少给一个");
            var found = Store.Arr(shop, "shipments").Where(x => (ids == null || ids.Split(',').Contains(Store.Str(x, "shipment_id")))
                && (statuses == null || statuses.Split(',').Contains(Store.Str(x, "shipment_status"))));
            return new JsonObject { ["list_shipments"] = List(found) };
        });
    }

    // asynchronous Alipay account reports: task id -> shop and period; the file is made when it is fetched
    static readonly Dictionary<long, (JsonObject shop, DateTime? from, DateTime? to)> Reports = new Dictionary<long, (JsonObject, DateTime?, DateTime?)>();

    public static string ReportCsv(long taskId)
    {
        if (!Reports.TryGetValue(taskId, out var rep)) return null;
        var rows = Store.Arr(rep.shop, "alipay_records").Where(x => InRange(x, "create_time", rep.from, rep.to)).OfType<JsonObject>().ToList();
        var cols = rows.SelectMany(x => x.Select(kv => kv.Key)).Distinct().ToList();
        var sb = new StringBuilder("#支付宝账务明细\n").AppendLine(string.Join(",", cols));
        foreach (var x in rows) sb.AppendLine(string.Join(",", cols.Select(c => "\"" + (Store.Str(x, c) ?? "").Replace("\"", "\"\"") + "\"")));
        return sb.ToString();
    }

    static void Finance()
    {
        Read("bill.accounts.get", r => new JsonObject { ["accounts"] = List(Store.Arr(r.Shop(), "accounts")) });
        Read("bill.bills.get", r =>
        {
            DateTime? from = r.Date("start_time"), to = r.Date("end_time");
            var (page, total, hasNext) = Page(Store.Arr(r.Shop(), "bills").Where(b => InRange(b, "book_time", from, to)), r);
            return new JsonObject { ["total_results"] = total, ["has_next"] = hasNext, ["bills"] = page };
        });
        Read("bill.book.bills.get", r =>
        {
            DateTime? from = r.Date("start_time"), to = r.Date("end_time");
            string account = r.Get("account_id");
            var (page, total, hasNext) = Page(Store.Arr(r.Shop(), "book_bills").Where(b => (account == null || account == "0" || Store.Str(b, "account_id") == account) && InRange(b, "book_time", from, to)), r);
            return new JsonObject { ["total_results"] = total, ["has_next"] = hasNext, ["bills"] = page };
        });
        Read("alipay.user.account.report.get", r =>
        {
            DateTime? from = r.Date("start_time"), to = r.Date("end_time");
            var all = Store.Arr(r.Shop(), "alipay_records").Where(x => InRange(x, "create_time", from, to)).ToList();
            var (page, total, _) = Page(all, r);
            int size = (int)Math.Max(1, r.Long("page_size", 40));
            return new JsonObject { ["total_pages"] = (total + size - 1) / size, ["alipay_records"] = page };
        });
        Read("alipay.user.account.get", r => new JsonObject { ["alipay_account"] = r.Shop()["alipay_account"]?.DeepClone() });
        Read("alipay.topats.user.accountreport.get", r =>
        {
            var shop = r.Shop();
            long id = Reports.Count + 1;
            Reports[id] = (shop, r.Date("start_time"), r.Date("end_time"));
            return new JsonObject { ["task"] = new JsonObject { ["task_id"] = id, ["status"] = "doing", ["created"] = Store.Now() } };
        });
        Read("topats.result.get", r =>
        {
            long id = r.Long("task_id", 0);
            if (!Reports.ContainsKey(id)) throw ApiError.Arg("task_id", "任务不存在");
            return new JsonObject { ["task"] = new JsonObject { ["task_id"] = id, ["status"] = "done", ["download_url"] = r.BaseUrl + "download/" + id } };
        });
    }

    // the text of every leaf element of req_xml (the warehouse message names its orders and SKUs there)
    static List<string> Leaves(ApiRequest r, string namePattern = ".")
    {
        try
        {
            return XElement.Parse(r.Need("req_xml")).DescendantsAndSelf().Where(e => !e.HasElements && Regex.IsMatch(e.Name.LocalName, namePattern))
                .Select(e => e.Value.Trim()).Where(v => v != "").ToList();
        }
        catch (System.Xml.XmlException e) { throw ApiError.Arg("req_xml", e.Message); }
    }

    static void Tpl()
    {
        Read("tpl.inventory.query", r =>
        {
            var stock = Store.Arr(r.Tpl(), "stock");
            var named = Leaves(r);
            var rows = stock.Where(s => named.Contains(Store.Str(s, "sku_no"))).ToList();
            return new JsonObject { ["result"] = 1, ["total_page"] = 1, ["inventory_query_item"] = List(rows.Count > 0 ? rows : stock) };
        });
        Write("tpl.sail.order.batch.upload", r =>
        {
            var tpl = r.Tpl();
            var orders = Store.Arr(tpl, "orders");
            var uploaded = new JsonArray();
            foreach (var code in Leaves(r, "^(erp_order|orderCode|deliveryOrderCode)$").Distinct())
            {
                var o = Store.Find(orders, "erp_order", code);
                if (o == null)
                    orders.Add(o = new JsonObject { ["erp_order"] = code, ["delivery_order_id"] = "DO" + Store.NextId(tpl, "next_order_id", 1), ["status"] = "ACCEPT", ["created"] = Store.Now() });
                uploaded.Add(new JsonObject { ["erp_order"] = code, ["delivery_order_id"] = Store.Str(o, "delivery_order_id"), ["remark"] = "上传成功" });
            }
            if (uploaded.Count == 0) throw ApiError.Arg("req_xml", "报文中没有订单号");
            return new JsonObject { ["result"] = 1, ["remark"] = "", ["upload_orders"] = uploaded };
        });
        Read("tpl.sail.order.query", r =>
        {
            var tpl = r.Tpl();
            var named = Leaves(r);
            var o = Store.Arr(tpl, "orders").FirstOrDefault(x => named.Contains(Store.Str(x, "erp_order")) || named.Contains(Store.Str(x, "delivery_order_id")));
            if (o == null) return new JsonObject { ["result"] = 0, ["remark"] = "订单不存在" };
            return new JsonObject
            {
                ["result"] = 1, ["remark"] = "", ["orderid"] = Store.Str(o, "delivery_order_id"), ["waybill_no"] = Store.Str(o, "waybill_no"),
                ["express_code"] = Store.Str(o, "express_code"), ["weight"] = Store.Str(o, "weight"),
                ["order_lines"] = List(Store.Arr(o.AsObject(), "order_lines")), ["detail_list"] = new JsonArray(new JsonObject { ["status"] = Store.Str(o, "status") })
            };
        });
    }
}
