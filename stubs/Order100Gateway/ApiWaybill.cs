// Stand-in for the Order100 gateway: express trace, home installation, fresh food, CaiNiao and JD waybills, address
// reachability, CRM shop info and points, refund sub-user check; written from the callers (016 KOLogistics/KOOrder/
// KOCloundVIP/KORefund, 010 Jzservice and WayBill.cs, which send each order row as JSON).
// Data: "logistics_traces" (steps by waybill number), "jz_partners" (home-install providers by city), "fresh_food" (cp codes,
// logistics orders), "cainiao" (subscriptions of a shop's app_key per cp code, sorting by city, waybills issued),
// "reachable" (areas a carrier reaches), "etms" (JD customer codes per app_key, delivery ids, areas), "crm" (shop info,
// members), "refund_sessions" (refund sub-user expiry per app_key).
// Methods: logistics.trace.search, order.j.zpartner.query, order.j.zwithins.consign, taobao.wlb.way.bill.sheng.xian.create,
// .get, .confirm, waybill.get, waybill.update, waybill.search, taobao.wlbwaybill.i.get, taobao.wlbwaybill.i.cancel,
// taobao.wlb.waybill.i.print, taobao.wlb.waybill.i.querydetail, taobao.wlbwaybill.i.fullupdate, taobao.wlb.waybill.i.product,
// taobao.wlb.waybill.i.search, logistics.address.reachable, etms.way.bill.code.get, etms.range.check, tmall.crm.shop.info,
// clound.member.synch.point, kingdee.subusercheckexpire.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Xml.Linq;

static partial class Api
{
    static ApiError Fail(string subCode, string why) => new ApiError(15, "Remote service error", subCode, why);

    static JsonObject JsonArg(ApiRequest r, string name)
    {
        try { return JsonNode.Parse(r.Need(name)) as JsonObject ?? throw ApiError.Arg(name, "不是JSON对象"); }
        catch (System.Text.Json.JsonException) { throw ApiError.Arg(name, "不是JSON: " + r.Get(name)); }
    }

    static XElement XmlArg(ApiRequest r, string name)
    {
        try { return XElement.Parse(r.Need(name)); }
        catch (System.Xml.XmlException) { throw ApiError.Arg(name, "不是XML: " + r.Get(name)); }
    }

    // the trade shipped as a whole with the carrier and waybill number
    static void Consign(JsonObject t, string company, string outSid)
    {
        if (Store.Str(t, "status") != "TRADE_SELLER_SEND_GOODS")
            throw Fail("isv.logistics-offline-service-error:B04", "订单状态不允许发货: " + Store.Str(t, "status"));
        foreach (JsonObject o in Store.Arr(t, "orders"))
        {
            o["status"] = "TRADE_WAIT_BUYER_CONFIRM_GOODS";
            o["logistics_company"] = company;
            o["invoice_no"] = outSid;
        }
        t["status"] = "TRADE_WAIT_BUYER_CONFIRM_GOODS";
        t["consign_time"] = Store.Now();
        t["modified"] = Store.Now();
    }

    static IEnumerable<JsonObject> Partners(ApiRequest r, JsonObject trade, string kind) =>
        Store.Arr(r.S.Root, "jz_partners").OfType<JsonObject>().Where(p => Store.Str(p, "kind") == kind
            && Store.Arr(p, "cities").Any(c => (string)c == Store.Str(trade, "receiver_city")));

    static JsonObject Partner(JsonObject p) => Pick(p, new[] { "tp_code", "tp_name", "is_virtual_tp", "service_type" });

    static JsonObject FreshOrder(ApiRequest r, Func<JsonNode, bool> match) => Store.Arr(r.S.Obj("fresh_food"), "orders").OfType<JsonObject>().FirstOrDefault(o => match(o));

    // the shop's CaiNiao subscription of the cp code (FNumber of the order row, cp_code otherwise)
    static JsonObject Subscription(ApiRequest r, JsonObject shop, JsonObject row)
    {
        string cp = Store.Str(row, "FNumber") ?? Store.Str(row, "cp_code") ?? r.Get("cp_code");
        return Store.Arr(r.S.Obj("cainiao"), "subscriptions").OfType<JsonObject>().FirstOrDefault(s => Store.Str(s, "cp_code") == cp && Store.Str(s, "app_key") == Store.Str(shop, "app_key"))
            ?? throw Fail("isv.cp-not-subscribed", "没有订购 " + cp + " 的电子面单");
    }

    static JsonObject Waybill(ApiRequest r, JsonObject sub, JsonObject row, bool open)
    {
        string code = Store.Str(row, "FLogisticsOrder") ?? Store.Str(row, "waybill_code");
        var w = Store.Find(Store.Arr(r.S.Obj("cainiao"), "waybills"), "waybill_code", code);
        if (w == null || Store.Str(w, "cp_code") != Store.Str(sub, "cp_code")) throw Fail("isv.waybill-not-exist", "面单号不存在: " + code);
        if (open && Store.Str(w, "status") == "CANCELLED") throw Fail("isv.waybill-cancelled", "面单号已取消: " + code);
        return w;
    }

    static readonly string[] Receiver = { "FConsignee", "FMobile", "FTelephone", "Province", "City", "District", "FDeliveryAddress" };

    // a waybill code for the order row (the same one again while it is not cancelled), with sorting and the branch of the subscription
    static JsonObject Issue(ApiRequest r, JsonObject sub, JsonObject row)
    {
        if (string.IsNullOrEmpty(Store.Str(row, "FConsignee")) || string.IsNullOrEmpty(Store.Str(row, "FDeliveryAddress")))
            throw Fail("isv.receiver-error", "收件人或地址为空: " + Store.Str(row, "FOrderID"));
        var cn = r.S.Obj("cainiao");
        var w = Store.Arr(cn, "waybills").OfType<JsonObject>().FirstOrDefault(x => Store.Str(x, "order_id") == Store.Str(row, "FOrderID")
            && Store.Str(x, "cp_code") == Store.Str(sub, "cp_code") && Store.Str(x, "status") != "CANCELLED");
        if (w == null)
        {
            if (sub["allocated_quantity"].GetValue<int>() >= sub["quantity"].GetValue<int>()) throw Fail("isv.waybill-quantity-not-enough", "面单余额不足: " + Store.Str(sub, "cp_code"));
            sub["allocated_quantity"] = sub["allocated_quantity"].GetValue<int>() + 1;
            w = Pick(row, Receiver);
            w["waybill_code"] = Store.NextId(sub, "next_waybill", 1).ToString();
            w["cp_code"] = Store.Str(sub, "cp_code");
            w["order_id"] = Store.Str(row, "FOrderID");
            w["tid"] = Store.Str(row, "FSiteOrderID");
            w["status"] = "ISSUED";
            w["print_quantity"] = 0;
            w["created"] = Store.Now();
            Store.Arr(cn, "waybills").Add(w);
        }
        var sort = Store.Find(Store.Arr(cn, "sorting"), "city", Store.Str(w, "City"));
        var info = Pick(w, new[] { "waybill_code" });
        foreach (var k in new[] { "short_address", "package_center_code", "package_center_name" }) info[k] = Store.Str(sort, k) ?? "";
        foreach (var k in new[] { "shipping_branch_code", "shipping_branch_name", "seller_id", "shipping_address", "print_config" }) info[k] = sub[k]?.DeepClone();
        info["trade_order_info"] = new JsonObject { ["object_id"] = Store.Str(row, "FOrderID"), ["order_list"] = Store.Str(row, "FSiteOrderID") };
        return new JsonObject { ["waybill_apply_new_cols"] = new JsonArray(info) };
    }

    static JsonObject Update(ApiRequest r, JsonObject sub, JsonObject row)
    {
        var w = Waybill(r, sub, row, true);
        foreach (var k in Receiver.Where(k => row[k] != null)) w[k] = row[k].DeepClone();
        w["modified"] = Store.Now();
        return new JsonObject { ["waybill_apply_update_info"] = Pick(w, new[] { "waybill_code", "cp_code", "modified" }) };
    }

    static JsonObject Subscriptions(JsonObject sub) => new JsonObject { ["waybill_apply_subscription_cols"] = new JsonArray(Pick(sub,
        new[] { "cp_code", "seller_id", "shipping_branch_code", "shipping_branch_name", "quantity", "allocated_quantity", "cancel_quantity", "print_quantity", "shipping_address" })) };

    // the area or one above it is in the list
    static bool Covers(ApiRequest r, JsonObject reach, string areaId)
    {
        for (var a = Store.Find(Store.Arr(r.S.Root, "areas"), "id", areaId); a != null; a = Store.Find(Store.Arr(r.S.Root, "areas"), "id", Store.Str(a, "parent_id")))
            if (Store.Arr(reach, "area_ids").Any(x => x.ToJsonString() == Store.Str(a, "id"))) return true;
        return false;
    }

    static string EtmsCustomer(ApiRequest r, JsonObject shop, string code) =>
        Store.Arr(r.S.Obj("etms"), "customers").OfType<JsonObject>().Where(c => Store.Str(c, "app_key") == Store.Str(shop, "app_key"))
            .Select(c => Store.Str(c, "customer_code")).FirstOrDefault(c => code == null || c == code) ?? throw Fail("isv.etms-customer-error", "未开通京东配送的商家编码: " + code);

    static void Waybills()
    {
        // trace_list: the steps of the trade's waybill number (from its shipped orders)
        Read("logistics.trace.search", r =>
        {
            var shop = r.Shop();
            if (r.Get("seller_nick") != null && r.Get("seller_nick") != Store.Str(shop, "fnick")) throw ApiError.Arg("seller_nick", "卖家不是本店: " + r.Get("seller_nick"));
            var t = TradeOf(r, shop, r.Need("trade_id"));
            var sent = Store.Arr(t, "orders").FirstOrDefault(o => !string.IsNullOrEmpty(Store.Str(o, "invoice_no"))) ?? throw Fail("isv.logistics-trace-not-exist", "订单未发货: " + Store.Str(t, "tid"));
            var trace = Store.Find(Store.Arr(r.S.Root, "logistics_traces"), "out_sid", Store.Str(sent, "invoice_no"));
            return new JsonObject
            {
                ["tid"] = Store.Str(t, "tid"), ["company_name"] = Store.Str(sent, "logistics_company"), ["out_sid"] = Store.Str(sent, "invoice_no"),
                ["status"] = Store.Str(trace, "status") ?? "", ["trace_list"] = trace?["trace_list"]?.DeepClone() ?? new JsonArray()
            };
        });

        // home installation: the providers serving the trade's city; the consignment names one of each
        Read("order.j.zpartner.query", r =>
        {
            var t = TradeOf(r, r.Shop(), r.Need("taobao_trade_id"));
            Func<string, JsonArray> list = kind => new JsonArray(Partners(r, t, kind).Where(p => r.Get("service_type") == null || Store.Str(p, "service_type") == r.Get("service_type")).Select(p => (JsonNode)Partner(p)).ToArray());
            JsonArray install = list("install"), server = list("server");
            bool any = install.Count + server.Count > 0;
            return new JsonObject { ["is_success"] = any ? "True" : "False", ["result_info"] = any ? "" : "该地区没有家装服务商", ["install_list"] = install, ["server_list"] = server };
        });
        Write("order.j.zwithins.consign", r =>
        {
            var t = TradeOf(r, r.Shop(), r.Need("tid"));
            JsonObject tms = JsonArg(r, "tms_partner"), args = JsonArg(r, "jz_consign_args"), ins = r.Get("ins_partner") == null ? null : JsonArg(r, "ins_partner");
            var server = Partners(r, t, "server").FirstOrDefault(p => Store.Str(p, "tp_code") == Store.Str(tms, "tp_code")) ?? throw ApiError.Arg("tms_partner", "不是该订单的家装物流服务商: " + Store.Str(tms, "tp_code"));
            if (ins != null && !Partners(r, t, "install").Any(p => Store.Str(p, "tp_code") == Store.Str(ins, "tp_code"))) throw ApiError.Arg("ins_partner", "不是该订单的安装服务商: " + Store.Str(ins, "tp_code"));
            string mail = Store.Str(args, "mail_no") ?? throw ApiError.Arg("jz_consign_args", "缺少 mail_no");
            if (Store.Str(server, "is_virtual_tp") == "True" && string.IsNullOrEmpty(Store.Str(args, "zy_phone_number"))) throw ApiError.Arg("jz_consign_args", "自有物流缺少 zy_phone_number");
            Consign(t, Store.Str(server, "tp_name"), mail);
            t["jz_consign"] = new JsonObject { ["tms_partner"] = Store.Str(tms, "tp_code"), ["ins_partner"] = Store.Str(ins, "tp_code"), ["mail_no"] = mail };
            return new JsonObject { ["shipping"] = new JsonObject { ["is_success"] = true, ["tid"] = Store.Str(t, "tid"), ["out_sid"] = mail } };
        });

        // fresh food: create makes the logistics order with its waybill code, get finds it, confirm ships the trade
        Write("taobao.wlb.way.bill.sheng.xian.create", r =>
        {
            var shop = r.Shop();
            var row = JsonArg(r, "param");
            string cp = Store.Str(row, "FNumber"), tid = Store.Str(row, "FSiteOrderID");
            var ff = r.S.Obj("fresh_food");
            string company = Store.Str(ff["cp_codes"], cp ?? "") ?? throw ApiError.Arg("param", "不是生鲜配送公司: " + cp);
            if (Store.Str(TradeOf(r, shop, tid), "status") != "TRADE_SELLER_SEND_GOODS") throw Fail("isv.trade-status-error", "订单不是待发货: " + tid);
            var o = FreshOrder(r, x => Store.Str(x, "tid") == tid && Store.Str(x, "cp_code") == cp && Store.Str(x, "status") == "CREATED");
            if (o == null)
            {
                o = Pick(row, Receiver);
                o["waybill_code"] = Store.NextId(ff, "next_waybill", 1).ToString();
                o["cp_code"] = cp; o["tid"] = tid; o["order_id"] = Store.Str(row, "FOrderID"); o["status"] = "CREATED"; o["created"] = Store.Now();
                Store.Arr(ff, "orders").Add(o);
            }
            return new JsonObject { ["is_success"] = true, ["waybill_code"] = Store.Str(o, "waybill_code"), ["cp_code"] = cp };
        });
        Read("taobao.wlb.way.bill.sheng.xian.get", r =>
        {
            r.Shop();
            var row = JsonArg(r, "param");
            var o = FreshOrder(r, x => Store.Str(x, "tid") == Store.Str(row, "FSiteOrderID") && Store.Str(x, "cp_code") == Store.Str(row, "FNumber"))
                ?? throw Fail("isv.logistics-order-not-exist", "没有生鲜物流订单: " + Store.Str(row, "FOrderID"));
            return new JsonObject { ["waybill_code"] = Store.Str(o, "waybill_code"), ["cp_code"] = Store.Str(o, "cp_code"), ["status"] = Store.Str(o, "status") };
        });
        Write("taobao.wlb.way.bill.sheng.xian.confirm", r =>
        {
            var t = TradeOf(r, r.Shop(), r.Need("tid"));
            var o = FreshOrder(r, x => Store.Str(x, "waybill_code") == r.Need("waybill_code") && Store.Str(x, "tid") == r.Get("tid") && Store.Str(x, "cp_code") == r.Need("cp_code"))
                ?? throw Fail("isv.logistics-order-not-exist", "没有该面单号的生鲜物流订单: " + r.Get("waybill_code"));
            if (Store.Str(o, "status") != "CREATED") throw Fail("isv.logistics-order-status-error", "生鲜物流订单已确认: " + r.Get("waybill_code"));
            Consign(t, Store.Str(r.S.Obj("fresh_food")["cp_codes"], r.Get("cp_code")), r.Get("waybill_code"));
            o["status"] = "CONFIRMED";
            o["confirmed"] = Store.Now();
            return new JsonObject { ["is_success"] = true };
        });

        // CaiNiao, old interface: the order row in trade_order_info_cols / trade_order_info, the cp code beside it
        Write("waybill.get", r =>
        {
            var shop = r.Shop();
            var row = JsonArg(r, "trade_order_info_cols");
            JsonArg(r, "shipping_address");
            return Issue(r, Subscription(r, shop, new JsonObject { ["cp_code"] = r.Need("cp_code") }), row);
        });
        Write("waybill.update", r => Update(r, Subscription(r, r.Shop(), new JsonObject { ["cp_code"] = r.Need("cp_code") }), JsonArg(r, "trade_order_info")));
        Read("waybill.search", r => Subscriptions(Subscription(r, r.Shop(), new JsonObject { ["cp_code"] = r.Need("cp_code") })));

        // CaiNiao, new interface: one order row (JSON) per call
        Write("taobao.wlbwaybill.i.get", r => { var row = JsonArg(r, "waybill_apply_new_request"); return Issue(r, Subscription(r, r.Shop(), row), row); });
        Write("taobao.wlbwaybill.i.cancel", r =>
        {
            var row = JsonArg(r, "waybill_apply_cancel_request");
            var sub = Subscription(r, r.Shop(), row);
            var w = Waybill(r, sub, row, true);
            w["status"] = "CANCELLED";
            w["cancelled"] = Store.Now();
            sub["cancel_quantity"] = sub["cancel_quantity"].GetValue<int>() + 1;
            return new JsonObject { ["cancel_result"] = true };
        });
        Write("taobao.wlb.waybill.i.print", r =>
        {
            var row = JsonArg(r, "waybill_apply_print_check_request");
            var sub = Subscription(r, r.Shop(), row);
            var w = Waybill(r, sub, row, true);
            w["print_quantity"] = w["print_quantity"].GetValue<int>() + 1;
            w["status"] = "PRINTED";
            sub["print_quantity"] = sub["print_quantity"].GetValue<int>() + 1;
            return new JsonObject { ["waybill_apply_print_check_infos"] = new JsonArray(Pick(w, new[] { "waybill_code", "print_quantity" })) };
        });
        Read("taobao.wlb.waybill.i.querydetail", r =>
        {
            var row = JsonArg(r, "waybill_detail_query_request");
            return new JsonObject { ["waybill_details"] = new JsonArray(Waybill(r, Subscription(r, r.Shop(), row), row, false).DeepClone()) };
        });
        Write("taobao.wlbwaybill.i.fullupdate", r => { var row = JsonArg(r, "waybill_apply_full_update_request"); return Update(r, Subscription(r, r.Shop(), row), row); });
        Read("taobao.wlb.waybill.i.product", r =>
        {
            var row = JsonArg(r, "waybill_product_type_request");
            return new JsonObject { ["product_types"] = Subscription(r, r.Shop(), row)["products"]?.DeepClone() ?? new JsonArray() };
        });
        Read("taobao.wlb.waybill.i.search", r => Subscriptions(Subscription(r, r.Shop(), JsonArg(r, "waybill_apply_request"))));

        // reachable 1/0 per carrier for the area (an id of "areas")
        Read("logistics.address.reachable", r =>
        {
            r.Shop();
            var results = new JsonArray();
            foreach (var id in r.Need("partner_ids").Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                var reach = Store.Find(Store.Arr(r.S.Root, "reachable"), "partner_id", id) ?? throw ApiError.Arg("partner_ids", "不支持的物流公司: " + id);
                results.Add(new JsonObject { ["partner_id"] = id, ["reachable"] = Covers(r, reach, r.Need("area_code")) ? 1 : 0 });
            }
            return new JsonObject { ["reachable_results"] = results };
        });

        // JD ETMS: pre_num delivery ids for a customer code of the shop
        Write("etms.way.bill.code.get", r =>
        {
            var shop = r.Shop();
            var etms = r.S.Obj("etms");
            string customer = EtmsCustomer(r, shop, r.Need("customer_code"));
            long n = r.Long("pre_num", 0);
            if (n < 1 || n > 100) throw ApiError.Arg("pre_num", "单号数量应为1到100: " + n);
            var ids = new JsonArray();
            for (long i = 0; i < n; i++) ids.Add("JD" + Store.NextId(etms, "next_delivery_id", 1).ToString("D10"));
            Store.Arr(etms, "issued").Add(new JsonObject { ["customer_code"] = customer, ["delivery_ids"] = ids.DeepClone(), ["created"] = Store.Now() });
            return new JsonObject { ["resultInfo"] = new JsonObject { ["code"] = 100, ["message"] = "成功", ["deliveryIdList"] = ids } };
        });
        Read("etms.range.check", r =>
        {
            EtmsCustomer(r, r.Shop(), null);
            return new JsonObject { ["resultInfo"] = new JsonObject { ["rcode"] = 100, ["areas"] = r.S.Obj("etms")["areas"]?.DeepClone() ?? new JsonArray() } };
        });

        // CRM of the account: the shop's company name; a points sync names members by mobile
        Write("tmall.crm.shop.info", r =>
        {
            r.Account();
            string company = (string)XmlArg(r, "req_xml").Element("company_name");
            if (string.IsNullOrWhiteSpace(company)) throw ApiError.Arg("req_xml", "缺少 company_name");
            r.S.Obj("crm")["shop_info"] = new JsonObject { ["company_name"] = company, ["modified"] = Store.Now() };
            return new JsonObject { ["is_success"] = true };
        });
        Write("clound.member.synch.point", r =>
        {
            r.Account();
            var members = Store.Arr(r.S.Obj("crm"), "members");
            var mobiles = XmlArg(r, "req_xml").Elements("mobile").Select(m => m.Value).ToList();
            var unknown = mobiles.Where(m => Store.Find(members, "mobile", m) == null).ToList();
            if (mobiles.Count == 0 || unknown.Count > 0) throw ApiError.Arg("req_xml", "会员不存在: " + string.Join(",", unknown));
            foreach (var m in mobiles) Store.Find(members, "mobile", m)["points_synced"] = Store.Now();
            return new JsonObject { ["is_success"] = true };
        });

        // the shop's refund sub-user authorization: result is its expiry
        Read("kingdee.subusercheckexpire", r =>
        {
            var shop = r.Shop();
            var s = Store.Find(Store.Arr(r.S.Root, "refund_sessions"), "app_key", Store.Str(shop, "app_key")) ?? throw Fail("isv.subuser-not-exist", "没有退款子账号授权");
            if (Store.Date(s, "expires") < DateTime.Now) throw Fail("isv.subuser-expired", "退款子账号授权已过期: " + Store.Str(s, "expires"));
            return new JsonObject { ["result"] = Store.Str(s, "expires"), ["is_success"] = true };
        });
    }
}
