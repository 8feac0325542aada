// Stand-in for the Order100 gateway: the third-party warehouse (TPL) methods that the TPL facades send (016 TPLKO*),
// beside tpl.inventory.query, tpl.sail.order.batch.upload and tpl.sail.order.query (ApiGoods.cs). Each warehouse of "tpls"
// (found by toid = its fid, the session being the account token: ApiRequest.Tpl) keeps in the data file what it was sent and answers from it:
//   goods [{code, name, item_id}], vendors [{code, name}], stock [{sku_no, on_hand_stock, available_stock, …}],
//   purchase_orders / stockouts / return_orders [{code, <warehouse id>, status, created, lines [{line, sku, qty}]}].
// req_xml is the warehouse message as each warehouse type writes it (SF, BEST, YILONG, FINEEX, QIMEN), or a bare bill number:
// the order number, vendor and lines are read from the element names these types use. Methods: tpl.items.upload,
// tpl.vendor.upload, tpl.purchase.order.upload (an inbound order: also the transfer upload), tpl.purchase.order.query (the
// warehouse receives an accepted order in full when it is asked: status FULFILLED, its stock grows), tpl.purchase.order.cancel,
// tpl.sail.order.cancel, tpl.sail.order.detail, tpl.stockout.upload, tpl.stockout.query, tpl.stockout.cancel,
// tpl.return.order.upload, tpl.return.order.query, tpl.returnorder.cancel. An order or vendor the warehouse does not have
// is answered with result 2 and its reason.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Xml;
using System.Xml.Linq;

static partial class Api
{
    // element names of the order number, the vendor, a line's SKU and quantity in the warehouse types' messages
    static readonly string[] OrderCodes = { "erp_order_num", "asnCode", "entryOrderCode", "RecepitNum", "SyncId", "deliveryOrderCode", "returnOrderCode", "orderCode", "orderid", "SaleOrderCode" };
    static readonly string[] VendorCodes = { "vendor", "source_id", "supplierCode", "VendorCode", "vendorCode" };
    static readonly string[] SkuNames = { "itemSkuCode", "itemCode", "skuCode", "spuCode", "SKU", "item" };
    static readonly string[] QtyNames = { "itemQuantity", "planQty", "OrderQty", "qty", "quantity", "total_qty" };

    // the message as XML; null for a bare bill number
    static XElement Message(ApiRequest r)
    {
        string text = r.Need("req_xml").Trim();
        if (!text.StartsWith("<")) return null;
        try { return XElement.Parse(text); }
        catch (XmlException e) { throw ApiError.Arg("req_xml", e.Message); }
    }

    // the first non-empty leaf below x named one of names (case-insensitive)
    static string Leaf(XElement x, params string[] names) => x?.DescendantsAndSelf()
        .Where(e => !e.HasElements && names.Any(n => string.Equals(n, e.Name.LocalName, StringComparison.OrdinalIgnoreCase)))
        .Select(e => e.Value.Trim()).FirstOrDefault(v => v != "");

    // the bill number the message names (a bare text is the number itself)
    static string Code(ApiRequest r, params string[] names)
    {
        var x = Message(r);
        return (x == null ? r.Need("req_xml").Trim() : Leaf(x, names.Length > 0 ? names : OrderCodes)) ?? throw ApiError.Arg("req_xml", "报文中没有单号");
    }

    // the lines of an order: each element holding a SKU and a quantity
    static JsonArray Lines(XElement x)
    {
        var lines = new JsonArray();
        foreach (var e in x.Descendants().Where(e => e.HasElements && e.Elements().Any(c => SkuNames.Contains(c.Name.LocalName) && !c.HasElements)))
        {
            string sku = Leaf(new XElement("l", e.Elements().Where(c => !c.HasElements)), SkuNames), qty = Leaf(new XElement("l", e.Elements()), QtyNames);
            if (sku != null && qty != null)
                lines.Add(new JsonObject { ["line"] = Leaf(e, "orderLineNo", "erp_order_line_num") ?? (lines.Count + 1).ToString(), ["sku"] = sku, ["qty"] = qty });
        }
        return lines;
    }

    static JsonObject NotFound(string code) => new JsonObject { ["result"] = 2, ["remark"] = "订单信息未找到 " + code, ["orderid"] = code, ["delivery_code"] = code, ["order_code"] = code };

    // a bill sent to the warehouse: kept with its lines under list, answered with its number and the warehouse's id
    static JsonObject Receive(ApiRequest r, string list, string idName, string idPrefix, Func<JsonObject, XElement, string> check = null)
    {
        var tpl = r.Tpl();
        var x = Message(r) ?? throw ApiError.Arg("req_xml", "不是报文");
        string code = Leaf(x, OrderCodes) ?? throw ApiError.Arg("req_xml", "报文中没有单号");
        var lines = Lines(x);
        string error = lines.Count == 0 ? "单据没有明细" : check?.Invoke(tpl, x);
        if (error != null) return new JsonObject { ["result"] = 2, ["remark"] = error, ["orderid"] = code, ["order_code"] = code, ["delivery_code"] = code };
        var bills = Store.Arr(tpl, list);
        var bill = Store.Find(bills, "code", code);
        if (bill == null)
            bills.Add(bill = new JsonObject { ["code"] = code, [idName] = idPrefix + Store.NextId(tpl, "next_order_id", 1), ["created"] = Store.Now() });
        bill["status"] = "ACCEPT";
        bill["lines"] = lines;
        string id = Store.Str(bill, idName);
        return new JsonObject { ["result"] = 1, ["remark"] = "", ["orderid"] = code, ["order_code"] = code, ["delivery_code"] = code, ["return_order_id"] = id, [idName] = id };
    }

    // cancels the bill named by the message's orderCode (else its number) in list: result "1" cancelled, "2" not found or done
    static JsonObject Cancel(ApiRequest r, string list)
    {
        var tpl = r.Tpl();
        string code = Code(r, "orderCode", "orderid", "SaleOrderCode", "orderId");
        var bill = Store.Arr(tpl, list).OfType<JsonObject>().FirstOrDefault(b => Store.Str(b, "code") == code || Store.Str(b, "erp_order") == code || b.Any(kv => kv.Key.EndsWith("_id") && Store.Str(b, kv.Key) == code));
        if (bill == null) { var nf = NotFound(code); nf["result"] = "2"; return nf; }
        if (Store.Str(bill, "status") == "FULFILLED")
            return new JsonObject { ["result"] = "2", ["remark"] = "已收发货，不能取消", ["orderid"] = code, ["delivery_code"] = code };
        bill["status"] = "CANCELED";
        bill["canceled"] = Store.Now();
        return new JsonObject { ["result"] = "1", ["remark"] = "已取消", ["orderid"] = code, ["delivery_code"] = code };
    }

    // the bill of list that the message names, answered by answer(its number, the bill), else "not found"
    static JsonObject Query(ApiRequest r, string list, Func<string, JsonObject, JsonObject> answer)
    {
        string code = Code(r);
        var bill = Store.Find(Store.Arr(r.Tpl(), list), "code", code);
        return bill == null ? NotFound(code) : answer(code, bill);
    }

    static JsonObject StockOf(JsonObject tpl, string sku)
    {
        var stock = Store.Arr(tpl, "stock");
        var s = Store.Find(stock, "sku_no", sku);
        if (s == null)
            stock.Add(s = new JsonObject { ["sku_no"] = sku, ["inventory_sts"] = "10", ["total_stock"] = "0", ["on_hand_stock"] = "0", ["available_stock"] = "0", ["defective_qty"] = "0" });
        return s;
    }

    static void AddStock(JsonObject tpl, string sku, decimal qty)
    {
        var s = StockOf(tpl, sku);
        foreach (var f in new[] { "total_stock", "on_hand_stock", "available_stock" })
            s[f] = (decimal.Parse(Store.Str(s, f) ?? "0") + qty).ToString("0.##");
    }

    static JsonArray LinesOut(JsonObject bill, bool purchase) => new JsonArray(Store.Arr(bill, "lines").Select(l => (JsonNode)new JsonObject
    {
        ["sku_no"] = Store.Str(l, "sku"), ["qty"] = Store.Str(l, "qty"), ["defective_qty"] = "0", ["status"] = Store.Str(bill, "status"),
        [purchase ? "erp_order_line_num" : "order_line_no"] = Store.Str(l, "line"), ["inventory_sts"] = "10"
    }).ToArray());

    static void TplWarehouse()
    {
        Write("tpl.items.upload", r =>
        {
            var tpl = r.Tpl();
            var x = Message(r) ?? throw ApiError.Arg("req_xml", "不是报文");
            var goods = Store.Arr(tpl, "goods");
            var uploaded = new JsonArray();
            // one good per element holding a code (SF nests <item> in <item>)
            foreach (var g in x.Descendants().Where(e => e.HasElements && e.Elements().Any(c => !c.HasElements && SkuNames.Contains(c.Name.LocalName))))
            {
                string code = Leaf(new XElement("g", g.Elements().Where(c => !c.HasElements)), SkuNames);
                var good = Store.Find(goods, "code", code);
                if (good == null)
                    goods.Add(good = new JsonObject { ["code"] = code, ["item_id"] = "IT" + Store.NextId(tpl, "next_item_id", 1) });
                good["name"] = Leaf(g, "itemName", "name", "Description", "description");
                good["modified"] = Store.Now();
                StockOf(tpl, code);
                uploaded.Add(new JsonObject { ["item_id"] = code, ["id"] = Store.Str(good, "item_id"), ["remark"] = "" });
            }
            if (uploaded.Count == 0) throw ApiError.Arg("req_xml", "报文中没有商品");
            return new JsonObject { ["result"] = 1, ["remark"] = "", ["upload_items"] = uploaded };
        });
        Write("tpl.vendor.upload", r =>
        {
            var tpl = r.Tpl();
            var x = Message(r) ?? throw ApiError.Arg("req_xml", "不是报文");
            // SF names the vendor by its code, BEST (<sender>) by its name only
            string code = Leaf(x, VendorCodes) ?? Leaf(x, "name") ?? throw ApiError.Arg("req_xml", "报文中没有供应商");
            var vendors = Store.Arr(tpl, "vendors");
            var v = Store.Find(vendors, "code", code);
            if (v == null) vendors.Add(v = new JsonObject { ["code"] = code, ["created"] = Store.Now() });
            v["name"] = Leaf(x, "vendor_name", "supplierName", "VendorName", "name");
            v["modified"] = Store.Now();
            return new JsonObject { ["result"] = "1", ["remark"] = "" };
        });
        // an inbound order (purchase order, transfer); a vendor it names (0: none) must be one of the warehouse's vendors
        Write("tpl.purchase.order.upload", r => Receive(r, "purchase_orders", "asn_id", "ASN", (tpl, x) =>
        {
            string vendor = Leaf(x, VendorCodes);
            return vendor == null || vendor == "0" || Store.Find(Store.Arr(tpl, "vendors"), "code", vendor) != null ? null : "供应商不存在 " + vendor;
        }));
        Write("tpl.purchase.order.query", r =>
        {
            var tpl = r.Tpl();
            string code = Code(r, "orderid", "asnCode", "entryOrderCode", "orderCode");
            var bill = Store.Find(Store.Arr(tpl, "purchase_orders"), "code", code);
            if (bill == null) return NotFound(code);
            if (Store.Str(bill, "status") == "CANCELED") return new JsonObject { ["result"] = 2, ["remark"] = "已取消", ["orderid"] = code };
            if (Store.Str(bill, "status") == "ACCEPT")
            {
                bill["status"] = "FULFILLED";
                bill["close_date"] = Store.Now();
                foreach (var l in Store.Arr(bill, "lines"))
                    AddStock(tpl, Store.Str(l, "sku"), decimal.Parse(Store.Str(l, "qty")));
            }
            return new JsonObject { ["result"] = 1, ["remark"] = "", ["orderid"] = code, ["close_date"] = Store.Str(bill, "close_date"), ["detail_list"] = LinesOut(bill, true) };
        });
        Write("tpl.purchase.order.cancel", r => Cancel(r, "purchase_orders"));
        Write("tpl.sail.order.cancel", r => Cancel(r, "orders"));
        Read("tpl.sail.order.detail", r =>
        {
            string code = Code(r);
            var o = Store.Arr(r.Tpl(), "orders").FirstOrDefault(b => Store.Str(b, "erp_order") == code || Store.Str(b, "delivery_order_id") == code);
            if (o == null) return NotFound(code);
            return new JsonObject { ["erp_order"] = Store.Str(o, "erp_order"), ["carrier"] = Store.Str(o, "express_code"), ["container_list"] = new JsonArray() };
        });
        Write("tpl.stockout.upload", r => Receive(r, "stockouts", "delivery_id", "SO"));
        Read("tpl.stockout.query", r => Query(r, "stockouts", (code, bill) => new JsonObject
        {
            ["result"] = 1, ["remark"] = Store.Str(bill, "status"), ["delivery_code"] = code, ["order_confirm_time"] = Store.Str(bill, "created"), ["order_lines"] = LinesOut(bill, false)
        }));
        Write("tpl.stockout.cancel", r => Cancel(r, "stockouts"));
        Write("tpl.return.order.upload", r => Receive(r, "return_orders", "return_order_id", "RT"));
        Read("tpl.return.order.query", r => Query(r, "return_orders", (code, bill) => new JsonObject
        {
            ["result"] = 1, ["remark"] = Store.Str(bill, "status"), ["order_code"] = code, ["return_order_id"] = Store.Str(bill, "return_order_id"), ["order_lines"] = LinesOut(bill, false)
        }));
        Write("tpl.returnorder.cancel", r => Cancel(r, "return_orders"));
    }
}
