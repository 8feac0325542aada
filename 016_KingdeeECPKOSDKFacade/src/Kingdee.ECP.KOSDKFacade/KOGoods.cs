/*
 * Wraps the KO SDK client for goods, category, property, SKU and inventory calls behind the
 * goods-operator interface. Each public API method casts the web shop to KOShop, takes its client
 * from GetInstance, builds a typed request and sends it with the shop's session and app keys.
 * Every Execute call sits between a FunctionBegin and a FunctionEnd log entry, and exceptions go
 * to ExceptionProxy under a step name. The raw SDK response comes back as object for the caller to
 * read. The private helpers fill in fields and paging for the on-sale and inventory list requests,
 * and GetPropValueList turns property strings into a normalized list.
 */
using System;
using System.Collections.Generic;
using Kingdee.ECP.ILogger;
using Kingdee.ECP.KException;
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using Kingdee.ECP.SDKInterface;
using Kingdee.Order100.SDK;
using Kingdee.Order100.SDK.Request;
using Kingdee.Order100.SDK.Response;

namespace Kingdee.ECP.KOSDKFacade;
/// <summary>
/// 类名：KOGoods 
/// 功能描述：商品           
/// </summary>
public class KOGoods : IGoodsOperator
{
    public object GetGoodsNumIIdList(TaskInfo task, IWebShop _webshop, DateTime? startTime = null, DateTime? endTime = null)
    {
        var step = "GetGoodsNumIIdList";

        var webShopInfo = _webshop.WebShopInfo;

        // The cast is outside the try block, so an IWebShop that is not a KOShop raises
        // InvalidCastException directly to the caller instead of going through ExceptionProxy.
        var shop = (KOShop)_webshop;

        ItemsOnsaleGetRequest req = null;
        // rsp stays null until Execute returns. If a call fails and control comes back from
        // ExceptionProxy, the method returns null.
        ItemsOnsaleGetResponse rsp = null;
        try
        {
            req = new ItemsOnsaleGetRequest();

            LogProxy.Logger().FunctionBegin(task, webShopInfo, step + " - " + req.GetApiName(), LogType.Process);

            // Page size 1 and page 1 keep the call to one record with only num_iid and nick. The
            // optional modified-time window is applied because both numbers are positive.
            OnsaleGetCountRequest(ref req, 1, 1, startTime, endTime);
            rsp = shop.GetInstance().Execute(req, webShopInfo.SessionKey, webShopInfo.AppKey);

            LogProxy.Logger().FunctionEnd(task, webShopInfo, step + " - " + req.GetApiName(), LogType.Process);
        }
        catch (Exception ex)
        {
            // The step name passed here marks which operation failed. Any exception from building,
            // logging or executing the request lands here.
            ExceptionProxy.SDKOperationException(webShopInfo, ex, step);
        }

        return rsp;
    }

    public object GetGoodsSummaryList(TaskInfo task, IWebShop _webshop, int iPageSize, int iPageNo,int Inv, DateTime? startTime = null, DateTime? endTime = null)
    {
        var step = "GetGoodsSummaryList";

        var webShopInfo = _webshop.WebShopInfo;

        var shop = (KOShop)_webshop;

        ItemsOnsaleGetRequest req = null;
        ItemsOnsaleGetResponse rsp = null;

        try
        {
            var koClient = shop.GetInstance();

            req = new ItemsOnsaleGetRequest();

            LogProxy.Logger().FunctionBegin(task, webShopInfo, step + " - " + req.GetApiName(), LogType.Process);

            // Fills the field list, paging and modified-time window before the extra parameters
            // are added. If iPageSize or iPageNo is zero or negative, the time window is dropped
            // too.
            OnsaleGetPageRequest(ref req, iPageSize, iPageNo, startTime, endTime);

            // isinv carries the caller's Inv integer as decimal text, for example 1 becomes "1".
            req.AddOtherParameter("isinv", Inv.ToString());

            // Only shops of type SyncWeiDianGoods get a continuation token, and only when the task
            // carries a non-empty TaskPara. Other shop types page by number alone.
            if (webShopInfo.WebShopType== ShopType.SyncWeiDianGoods && !string.IsNullOrEmpty(task.TaskPara))
            {
                req.NextToken = task.TaskPara;
            }
            // netshopkind is the numeric value of the shop-type enum, so the server can tell which
            // platform the request is for.
            req.AddOtherParameter("netshopkind", ((int)webShopInfo.WebShopType).ToString());

            rsp = koClient.Execute(req, webShopInfo.SessionKey, webShopInfo.AppKey);

            LogProxy.Logger().FunctionEnd(task, webShopInfo, step + " - " + req.GetApiName(), LogType.Process);
        }
        catch (Exception ex)
        {
            ExceptionProxy.SDKOperationException(webShopInfo, ex, step);
        }

        return rsp;
    }

    public object GetGoodsDetails(TaskInfo task, IWebShop _webshop, string numIId)
    {
        var step = "GetGoodsDetails";
        // Requests item, image, SKU and property fields for one item. The response comes back
        // whole, and no field is read here.
        var fields = "detail_url,num_iid,title,nick,type,cid,seller_cids,props,input_pids,input_str,pic_url,num,valid_thru,list_time,delist_time,\r\n" +
                        "                                            stuff_status,location,price,post_fee,express_fee,ems_fee,has_discount,freight_payer,has_invoice,has_warranty,has_showcase,\r\n" +
                        "                                            modified,increment,approve_status,postage_id,product_id,auction_point,property_alias,item_img,prop_img,sku,video,outer_id,is_virtual,sku_id," +
                        "properties,quantity,properties,properties_name,quantity";//https://open.taobao.com/api.htm?docId=122&docType=2&scopeId=247

        var webShopInfo = _webshop.WebShopInfo;

        var shop = (KOShop)_webshop;
        
        ItemGetRequest req = null;
        ItemGetResponse rsp = null;

        try
        {
            var koClient = shop.GetInstance();

            req = new ItemGetRequest();
            // Called with the client, shop info, request and task before the request is filled. It
            // is also called before the call in GetSkus and UpdateItem, but not in the other
            // methods.
            KOUnits.LogOnAutoRetry(koClient, _webshop.WebShopInfo, req, task);

            LogProxy.Logger().FunctionBegin(task, webShopInfo, step + " - " + req.GetApiName(), LogType.Process);

            req.Fields = fields;
            // The item id is passed as a string, as the caller supplied it.
            req.NumIid = numIId;

            rsp = koClient.Execute(req, webShopInfo.SessionKey, webShopInfo.AppKey);

            LogProxy.Logger().FunctionEnd(task, webShopInfo, step + " - " + req.GetApiName(), LogType.Process);
        }
        catch (Exception ex)
        {
            ExceptionProxy.SDKOperationException(webShopInfo, ex, step);
        }

        return rsp;
    }

    public object GetItemCats(TaskInfo task, IWebShop _webshop, long parentCid, string cid)
    {
        // https://open.taobao.com/api.htm?docId=122&docType=2&scopeId=236
        var step = "GetItemCats";
        var webShopInfo = _webshop.WebShopInfo;
        var shop = (KOShop)_webshop;
        
        ItemCatsGetRequest req = null;
        ItemCatsGetResponse rsp = null;

        try
        {
            var koClient = shop.GetInstance();

            req = new ItemCatsGetRequest();

            LogProxy.Logger().FunctionBegin(task, webShopInfo, step + " - " + req.GetApiName(), LogType.Process);

            // Only category id and name are asked for.
            req.Fields = "cid,name";

            // A negative parentCid leaves ParentCid unset, while 0 and above are sent. For
            // example, -1 queries by Cids alone and 0 asks for the children of root.
            if (parentCid >= 0)
            {
                req.ParentCid = parentCid;
            }

            // Null or empty cid sends no Cids filter. Both filters can be set on the same request.
            if (!string.IsNullOrEmpty(cid))
            {
                req.Cids = cid;
            }
            rsp = koClient.Execute(req, webShopInfo.SessionKey, webShopInfo.AppKey);

            LogProxy.Logger().FunctionEnd(task, webShopInfo, step + " - " + req.GetApiName(), LogType.Process);
        }
        catch (Exception ex)
        {
            ExceptionProxy.SDKOperationException(webShopInfo, ex, step);
        }

        return rsp;
    }

    public object GetItemProps(TaskInfo task, IWebShop _webshop, long cid)
    {
        // https://open.taobao.com/api.htm?docId=122&docType=2&scopeId=236
        var step = "GetItemProps";
        var webShopInfo = _webshop.WebShopInfo;
        var shop = (KOShop)_webshop;
        
        ItempropsGetRequest req = null;
        ItempropsGetResponse rsp = null;
        try
        {
            req = new ItempropsGetRequest();

            LogProxy.Logger().FunctionBegin(task, webShopInfo, step + " - " + req.GetApiName(), LogType.Process);

            // Requests only property ids and names for the category passed as a long.
            req.Fields = "pid,name";
            req.Cid = cid;

            rsp = shop.GetInstance().Execute(req, webShopInfo.SessionKey, webShopInfo.AppKey);

            LogProxy.Logger().FunctionEnd(task, webShopInfo, step + " - " + req.GetApiName(), LogType.Process);
        }
        catch (Exception ex)
        {
            ExceptionProxy.SDKOperationException(webShopInfo, ex, step);
        }

        return rsp;
    }

    public object GetItemPropValues(TaskInfo task, IWebShop _webshop, string cid, string pvs, DateTime time)
    {
        // https://open.taobao.com/api.htm?docId=122&docType=2&scopeId=236
        var step = "GetItemPropValues";
        var webShopInfo = _webshop.WebShopInfo;
        var shop = (KOShop)_webshop;
        
        ItempropvaluesGetRequest req = null;
        ItempropvaluesGetResponse rsp = null;
        try
        {
            req = new ItempropvaluesGetRequest();

            LogProxy.Logger().FunctionBegin(task, webShopInfo, step + " - " + req.GetApiName(), LogType.Process);

            // Field list covers both property and value descriptors, including alias, parent flag,
            // status and sort order.
            req.Fields = "cid,pid,prop_name,vid,name,name_alias,is_parent,status,sort_order";

            // A category id of exactly "0" returns null without calling the API. By then the begin
            // log entry has already been written, but no end entry is written.
            if (cid == "0") return null;

            req.Cid = cid;
            // pvs is optional. When null or empty, the request asks for all values of the
            // category.
            if (!string.IsNullOrEmpty(pvs))
            {
                req.Pvs = pvs;
            }
            rsp = shop.GetInstance().Execute(req, webShopInfo.SessionKey, webShopInfo.AppKey);

            LogProxy.Logger().FunctionEnd(task, webShopInfo, step + " - " + req.GetApiName(), LogType.Process);
        }
        catch (Exception ex)
        {
            ExceptionProxy.SDKOperationException(webShopInfo, ex, step);
        }

        return rsp;
    }

    public object GetSkus(TaskInfo task, IWebShop _webshop, string numiids)
    {
        // https://open.taobao.com/api.htm?docId=122&docType=2&scopeId=236
        var step = "GetSkus";
        var webShopInfo = _webshop.WebShopInfo;
        var shop = (KOShop)_webshop;
        
        ItemSkusGetRequest req = null;
        ItemSkusGetResponse rsp = null;
        try
        {
            var koClient = shop.GetInstance();

            req = new ItemSkusGetRequest();
            KOUnits.LogOnAutoRetry(koClient, _webshop.WebShopInfo, req, task);

            LogProxy.Logger().FunctionBegin(task, webShopInfo, step + " - " + req.GetApiName(), LogType.Process);

            //https://open.taobao.com/api.htm?docId=122&docType=2&scopeId=247 文档里说已下线，但接口仍返回属性属性名
            req.Fields = "sku_id,num_iid,properties,quantity,price,outer_id,created,modified,status,properties_name";
            // numiids is passed through unchanged as one string.
            req.NumIids = numiids;

            rsp = koClient.Execute(req, webShopInfo.SessionKey, webShopInfo.AppKey);

            LogProxy.Logger().FunctionEnd(task, webShopInfo, step + " - " + req.GetApiName(), LogType.Process);
        }
        catch (Exception ex)
        {
            ExceptionProxy.SDKOperationException(webShopInfo, ex, step);
        }

        return rsp;
    }


    /// <summary>
    /// 获取属性组
    /// </summary>
    /// <param name="lstpvs"></param>
    /// <param name="webShop"></param>
    /// <returns></returns>
    public List<string> GetPropValueList(string lstpvs, IWebShop webShop)
    {
        // The result holds at most one entry: the normalized property string. Shop types other
        // than the three handled below return an empty list.
        var lstPvs = new List<string>();
        switch (webShop.WebShopType)
        {
            case ShopType.TaoBaoShop:
            case ShopType.PDDShop:
                // lstpvs must not be null, because Length is read directly. An empty string
                // returns the empty list.
                if (lstpvs.Length == 0)
                {
                    return lstPvs;
                }

                // Built with a leading and trailing ';' so that checking for ";pv;" matches whole
                // segments only. For example, "1:2;3:4;1:2;" becomes ";1:2;3:4;", dropping the
                // repeat and the empty tail segment.
                var pvs = ";";
                var arrPvs = lstpvs.Split(';');
                foreach (var pv in arrPvs)
                {
                    if (pv.Length > 0 && !pvs.Contains(";" + pv + ";"))
                    {
                        pvs += pv + ";";
                    }
                }

                // If every segment was empty, for example input ";;", pvs is still ";" and nothing
                // is added.
                if (";" != pvs)
                {
                    lstPvs.Add(pvs);
                }

                break;

            case ShopType.AmazonShop:

                if (lstpvs.Length == 0)
                {
                    return lstPvs;
                }

                var dic = new Dictionary<string, string>();

                // Splits on both ';' and '^', so "color:red^size:M" gives two segments.
                var arrPvs2 = lstpvs.Split(';', '^'); // 对比抛出的值，含有^

                foreach (var item in arrPvs2)
                {
                    if (item.Length == 0)
                    {
                        continue;
                    }

                    // A segment is split into key and value at ':'. Only the first two parts are
                    // used, so "a:b:c" keeps value "b".
                    var items = item.Split(':');

                    if (items.Length == 0)
                    {
                        continue;
                    }

                    if (!dic.ContainsKey(items[0]))
                    {
                        if (items.Length > 1)
                        {
                            // A value that contains a comma is stored as an empty value, so the
                            // key is kept without one.
                            if (items[1].Contains(","))
                            {
                                dic.Add(items[0], "");
                            }
                            else
                            {
                                dic.Add(items[0], items[1]);
                            }
                        }
                        else
                        {
                            dic.Add(items[0], "");
                        }
                    }
                    else
                    {
                        // A key that appears more than once loses its value. For example,
                        // "color:red;color:blue" leaves color with an empty value.
                        dic[items[0]] = "";
                    }
                }

                // Keys with a value are written as "key:value;" and keys without one as "key;".
                // For example, "color:red;size:M,L" produces "color:red;size;". Unlike the
                // TaoBao/PDD branch, there is no leading ';'.
                var propValues = "";
                foreach (var item in dic)
                {
                    if (item.Value.Length > 0)
                    {
                        propValues += item.Key + ":" + item.Value + ";";
                    }
                    else
                    {
                        propValues += item.Key + ";";
                    }
                }

                // Skips a result that is just ";", which happens for a single segment whose key
                // and value are both empty, such as ":".
                if (";" != propValues)
                {
                    lstPvs.Add(propValues);
                }

                break;
        }

        return lstPvs;
    }


    /// <summary>
    /// 修改淘宝编码
    /// </summary>
    public string UpdateItem(string NumIID, string SkuID, string SKUProperty, string OuterID, IWebShop _webshop,
        TaskInfo task)
    {
        // http://open.taobao.com/api.htm?cspm=a219a.7386780.a2226mz.5.MtG3oz&docId=125&docType=2&scopeId=et

        var step = "UpdateOuterID";
        // The step name used for logs and errors is "UpdateOuterID", not the method name.
        var webShopInfo = _webshop.WebShopInfo;

        var shop = (KOShop)_webshop;

        ItemOuterIdUpdateRequest req = null;
        ItemOuterIdUpdateResponse rsp = null;
        try
        {
            var koClient = shop.GetInstance();

            req = new ItemOuterIdUpdateRequest();
            KOUnits.LogOnAutoRetry(koClient, webShopInfo, req, task);

            LogProxy.Logger().FunctionBegin(task, webShopInfo, step + " - " + req.GetApiName(), LogType.Process);

            // The item id, SKU id, SKU property string and new outer id are copied onto the
            // request as given, with no checks here.
            req.NumIid = NumIID;
            req.SkuId = SkuID;
            req.Sku_Properties = SKUProperty;
            req.OuterID = OuterID;

            rsp = koClient.Execute(req, webShopInfo.SessionKey, webShopInfo.AppKey);

            LogProxy.Logger().FunctionEnd(task, webShopInfo, step + " - " + req.GetApiName(), LogType.Process);
        }
        catch (Exception ex)
        {
            ExceptionProxy.SDKOperationException(webShopInfo, ex, step);
        }

        // On an API error, the sub-error message is returned when present, otherwise the main
        // error message. Success returns an empty string, so callers treat "" as success.
        if (rsp.IsError)
        {
            return rsp.SubErrMsg ?? rsp.ErrMsg;
        }

        return "";
    }

    #region 抽取公共部分

    /// <summary>
    /// 获取销售中商品列表查询的参数集合
    /// </summary>
    /// <param name="req"></param>
    /// <param name="iPageSize"></param>
    /// <param name="iPageNo"></param>
    /// <param name="startTime"></param>
    /// <param name="endTime"></param>
    
    private static void OnsaleGetCountRequest(ref ItemsOnsaleGetRequest req, int iPageSize, int iPageNo,
        DateTime? startTime = null, DateTime? endTime = null)
    {
        // Only num_iid and nick are asked for, which keeps a count-style query small.
        req.Fields = "num_iid,nick"; //如果指定此参数，将获取指定的字段，多个字段之间用“,”隔

        // Paging and the time window are set only when both page numbers are positive. Otherwise
        // the request goes out with just Fields, and startTime and endTime are ignored.
        if (iPageSize > 0 && iPageNo > 0)
        {
            req.Page_No = iPageNo;
            req.Page_Size = iPageSize;

            if (startTime != null)
            {
                req.Start_Modified = startTime;
            }

            if (endTime != null)
            {
                req.End_Modified = endTime;
            }
        }
    }

    /// <summary>
    /// 获取销售中商品列表查询的参数集合
    /// </summary>
    /// <param name="req"></param>
    /// <param name="iPageSize"></param>
    /// <param name="iPageNo"></param>
    /// <param name="startTime"></param>
    /// <param name="endTime"></param>
    private static void OnsaleGetPageRequest(ref ItemsOnsaleGetRequest req, int iPageSize, int iPageNo,
        DateTime? startTime = null, DateTime? endTime = null)
    {
        // The long field list covers item, promotion, mobile and SKU attributes for full summary
        // pages. It is set whether or not paging is applied.
        req.Fields = "detail_url,num_iid,title,nick,type,props_name,promoted_service,cid,seller_cids,props,input_pids,input_str,desc,pic_url,num,valid_thru,list_time,delist_time," +
                     "stuff_status,price,post_fee,express_fee,ems_fee,has_discount,freight_payer,has_invoice,has_warranty,has_showcase,modified,increment,approve_status,postage_id," +
                     "product_id,auction_point,property_alias,outer_id,is_virtual,is_taobao,is_ex,is_timing,is_3D,score,volume,one_station,second_kill,auto_fill,violation,created,is_prepay," +
                     "ww_status,wap_desc,wap_detail_url,after_sale_id,cod_postage_id,sell_promise,properties_name,sku_id,num_iid,properties,quantity,price,outer_id,created,modified,status,properties_name"; //如果指定此参数，将获取指定的字段，多个字段之间用“,”隔
        // Same rule as the count helper: a zero or negative size or page number leaves paging and
        // the modified-time window unset.
        if (iPageSize > 0 && iPageNo > 0)
        {
            req.Page_No = iPageNo;
            req.Page_Size = iPageSize;

            if (startTime != null)
            {
                req.Start_Modified = startTime;
            }

            if (endTime != null)
            {
                req.End_Modified = endTime;
            }
        }
    }

    #endregion
    
    #region Inventory
    /// <summary>
    /// 获取全量数量库存商品基础列表查询/库存变更通知
    /// </summary>
    /// <param name="task"></param>
    /// <param name="_webshop"></param>
    /// <param name="pageSize"></param>
    /// <param name="pageNo"></param>
    /// <param name="startTime"></param>
    /// <param name="endTime"></param>
    /// <returns></returns>
    public object GetInventoryGoodsSummaryList(TaskInfo task, IWebShop _webshop, int pageSize, int pageNo, DateTime startTime, DateTime endTime)
    {
        var step = "GetInventoryGoodsSummaryList";

        var webShopInfo = _webshop.WebShopInfo;

        var shop = (KOShop)_webshop;

        // Unlike the on-sale methods, the request is a local inside the try. Only the response
        // reaches the return.
        ItemsInventoryGetResponse rsp = null;
        try
        {
            var koClient = shop.GetInstance();
            var req = new ItemsInventoryGetRequest();
            LogProxy.Logger().FunctionBegin(task, webShopInfo, step + " - " + req.GetApiName(), LogType.Process);

            // Sets the field list and, when both numbers are positive, the page number and size.
            InventoryGetPageRequest(ref req, pageSize, pageNo);

            // The time window is set after the helper and does not depend on the paging guard, so
            // it always goes out even when paging is skipped.
            req.StartModified = startTime;
            req.EndModified = endTime;

            rsp = koClient.Execute(req, webShopInfo.SessionKey, webShopInfo.AppKey);

            LogProxy.Logger().FunctionEnd(task, webShopInfo, step + " - " + req.GetApiName(), LogType.Process);
        }
        catch (Exception ex)
        {
            ExceptionProxy.SDKOperationException(webShopInfo, ex, step);
        }

        return rsp;
    }

    /// <summary>
    /// 获取全量数量库存商品基础列表查询/库存变更通知
    /// </summary>
    /// <param name="task"></param>
    /// <param name="_webshop"></param>
    /// <param name="startTime"></param>
    /// <param name="endTime"></param>
    /// <returns></returns>
    public object GetInventoryGoodsCount(TaskInfo task, IWebShop _webshop, DateTime startTime, DateTime endTime)
    {
        // http://open.taobao.com/api.htm?docId=24&docType=2&scopeId=10629
        var step = "GetInventoryGoodsCount";
        var webShopInfo = _webshop.WebShopInfo;
        var shop = (KOShop)_webshop;
        ItemsInventoryGetResponse rsp = null;

        try
        {
            var koClient = shop.GetInstance();
            var req = new ItemsInventoryGetRequest();
            LogProxy.Logger().FunctionBegin(task, webShopInfo, step + " - " + req.GetApiName(), LogType.Process);

            // Page 1 with size 1 and only num_iid and nick fields keeps this count-style inventory
            // query to one small record, inside the given modified-time window.
            req.Fields = "num_iid,nick";
            req.PageNo = 1;
            req.PageSize = 1;
            req.StartModified = startTime;
            req.EndModified = endTime;

            rsp = koClient.Execute(req, webShopInfo.SessionKey, webShopInfo.AppKey);

            LogProxy.Logger().FunctionEnd(task, webShopInfo, step + " - " + req.GetApiName(), LogType.Process);
        }
        catch (Exception ex)
        {
            ExceptionProxy.SDKOperationException(webShopInfo, ex, step);
        }

        return rsp;
    }

    /// <summary>
    /// 获取全量数量库存商品基础列表查询/库存变更通知
    /// </summary>
    /// <param name="req"></param>
    /// <param name="iPageSize"></param>
    /// <param name="iPageNo"></param>
    private static void InventoryGetPageRequest(ref ItemsInventoryGetRequest req, int iPageSize, int iPageNo)
    {
        //使用API:taobao.items.inventory.get ，该API与原来的API:taobao.items.onsale.get功能几乎一样，
        //区别是获取页数的方式不同，该api增加库存变更通知的功能，在获取自上次调用这个方法以来分页的库存状态改变的商品时，
        //通过设置start_modified（必选,形如2011-06-01 10:00:00)获得数据。
        req.Fields = "approve_status,num_iid,title,nick,type,cid,pic_url,num,props,valid_thru, list_time,price,has_discount,has_invoice,has_warranty,has_showcase, modified,delist_time,postage_id,seller_cids,outer_id,sku_id";
        //如果指定此参数，将获取指定的字段，多个字段之间用“,”隔开

        if (iPageSize > 0 && iPageNo > 0)
        {
            // Set only when both values are positive. Otherwise the SDK request keeps its default
            // paging.
            req.PageNo = iPageNo;
            req.PageSize = iPageSize;
        }
    }

    #endregion
}
