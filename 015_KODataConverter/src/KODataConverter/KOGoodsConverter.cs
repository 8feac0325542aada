/*
 * Converts goods responses from the order SDK into the local model: goods counts, summary lists,
 * per-goods detail, categories, property names and values, and SKUs. Each public Convert or
 * Combine method takes a TaskInfo, the shop's WebShopInfo and an untyped response. A null response
 * gives a default result: 0, an empty list, the original goods or false. Otherwise the method
 * checks the response's IsError flag. On success it hands the payload to a static mapper in the
 * tool region. On error it builds an exception from the response Body and passes it to
 * KException.ExceptionProxy.DataConverterException. The list mappers stamp each record with the
 * shop's WebShopType, WebshopID and FID.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Kingdee.ECP.Model;
using Kingdee.Order100.SDK.Response;
using System.Reflection;

namespace Kingdee.ECP.KODataConverter
{
    /// <summary>
    /// Holds no fields, so every method works only on its arguments and one instance can serve
    /// calls for different shops.
    /// </summary>
    public class KOGoodsConverter : DataConverterInterface.IGoodsConverter
    {
        /// <summary>
        /// 商品数量转换
        /// </summary>
        /// <param name="task"></param>
        /// <param name="shopInfo"></param>
        /// <param name="responseBody"></param>
        /// <returns></returns>
        public Int32 ConvertGoodsCount(TaskInfo task, WebShopInfo shopInfo, Object responseBody)
        {
            // Reads the total by reflection, so the response type must expose IsError and
            // TotalResults properties; if either is missing, GetProperty returns null and the
            // following GetValue call fails with NullReferenceException.
            string callFunction = "ConvertGoodsCount";

            int goodsCount = 0;

            // A null response and an error response both yield 0, so the count alone can't tell an
            // empty shop from a failed call.
            if (responseBody == null)
            {
                return goodsCount;
            }
        
            Type tResponseBody = responseBody.GetType();
            PropertyInfo info = tResponseBody.GetProperty("IsError");
            // Convert.ToBoolean turns a null IsError value into false, so a response without an
            // error flag value is treated as successful.
            bool isError = Convert.ToBoolean(info.GetValue(responseBody,null));

            if (!isError)
            {
                info = tResponseBody.GetProperty("TotalResults");
                // Convert.ToInt32 accepts a boxed long or numeric string, so 125 in either form
                // gives 125; a value beyond Int32 range throws OverflowException.
                goodsCount = Convert.ToInt32(info.GetValue(responseBody, null));
            }

            LogProxy.Logger().FunctionEnd(task, shopInfo, callFunction, ILogger.LogType.BizDetail);
            return goodsCount;
        }

        /// <summary>
        /// Builds the on-sale goods summary list by reflection: IsError picks the branch, Items
        /// must hold a List&lt;Order100.SDK.Model.Item&gt; or the cast throws InvalidCastException,
        /// and Body supplies the text for the error report. The returned list is the instance
        /// filled through the helper's ref parameter, so it is empty rather than null when there
        /// are no items.
        /// </summary>
        public List<WebshopGoods> ConvertGoodsSummaryList(TaskInfo task, WebShopInfo shopInfo, Object responseBody)
        {
            string callFunction = "ConvertGoodsSummaryList";

            List<WebshopGoods> webGoods = new List<WebshopGoods>();

            if (responseBody == null)
            {
                return webGoods;
            }

            // Begin is logged only after the null check, so a null response produces no begin/end
            // pair.
            LogProxy.Logger().FunctionBegin(task, shopInfo, callFunction, ILogger.LogType.BizDetail);

            Type tResponseBody = responseBody.GetType();

            PropertyInfo info = tResponseBody.GetProperty("IsError");

            bool isError = Convert.ToBoolean(info.GetValue(responseBody, null));

            if (!isError)
            {
                info = tResponseBody.GetProperty("Items");
                object o = info.GetValue(responseBody, null);
                List<Order100.SDK.Model.Item> lstItems = (List<Order100.SDK.Model.Item>)info.GetValue(responseBody, null);

                // The list is filled in place; the helper's own return value, null when there are
                // no items, is not used here, which keeps this method's result non-null.
                OnsaleWebshopGoodsToList(shopInfo, lstItems, ref webGoods);
            }
            else
            {
                // The raw Body text goes after a newline in the message passed to the exception
                // proxy; if control returns from that proxy, the empty list is returned.
                info = tResponseBody.GetProperty("Body");
                string body = Convert.ToString(info.GetValue(responseBody, null));
                string msg = string.Format("返回数据有误:{0}{1}", Environment.NewLine, body);
                Exception ex = new Exception(msg);
                KException.ExceptionProxy.DataConverterException(shopInfo, ex);
            }

            LogProxy.Logger().FunctionEnd(task, shopInfo, callFunction, ILogger.LogType.BizDetail);
            return webGoods;
        }

        /// <summary>
        /// 将延迟得到的商品明细同原商品合并
        /// </summary>
        /// <param name="task"></param>
        /// <param name="shopInfo"></param>
        /// <param name="responseBody"></param>
        /// <param name="origianlGoods"></param>
        /// <returns></returns>
        public WebshopGoods CombineGoodsDetail(TaskInfo task, WebShopInfo shopInfo, Object responseBody, WebshopGoods origianlGoods)
        {
            // Merges a detail response fetched later into goods already built from the summary
            // list; the same object passed in is returned, updated in place.
            string callFunction = "CombineGoodsDetail";

            if (responseBody == null)
            {
                return origianlGoods;
            }

            XmlDocument xdoc = new XmlDocument();
            // The hard cast requires an ItemGetResponse; any other response type throws
            // InvalidCastException before the begin log entry is written.
            ItemGetResponse goods = (ItemGetResponse)responseBody;

            LogProxy.Logger().FunctionBegin(task, shopInfo, callFunction, ILogger.LogType.BizDetail);

            if (!goods.IsError)
            {
                // OnSaleWebshopGoodsToList with a capital S updates one existing object and
                // differs by one letter from the private OnsaleWebshopGoodsToList that appends new
                // goods to a list; a null Item leaves the goods unchanged.
                OnSaleWebshopGoodsToList(goods.Item, origianlGoods);
            }
            else
            {
                string msg = string.Format("返回数据有误:{0}{1}", Environment.NewLine, goods.Body);
                Exception ex = new Exception(msg);
                KException.ExceptionProxy.DataConverterException(shopInfo, ex);
            }

            LogProxy.Logger().FunctionEnd(task, shopInfo, callFunction, ILogger.LogType.BizDetail);
            return origianlGoods;
        }

        /// <summary>
        /// 转换商品明细
        /// </summary>
        /// <param name="task"></param>
        /// <param name="shopInfo"></param>
        /// <param name="responseBody"></param>
        /// <param name="origianlGoods"></param>
        /// <returns></returns>
        public bool ConvertGoodsDetail(TaskInfo task, WebShopInfo shopInfo, Object responseBody, WebshopGoods origianlGoods)
        {
            // Fills the given goods with the fuller field set of ConverItemToWebShopGoods and
            // reports the outcome as a bool instead of returning the goods.
            string callFunction = "CombineGoodsDetail";

            if (responseBody == null)
            {
                return false;
            }

            XmlDocument xdoc = new XmlDocument();
            ItemGetResponse goods = (ItemGetResponse)responseBody;

            LogProxy.Logger().FunctionBegin(task, shopInfo, callFunction, ILogger.LogType.BizDetail);

            // Both an error flag and a missing Item take the error-report branch.
            if (!goods.IsError && goods.Item != null)
            {
                ConverItemToWebShopGoods(goods.Item, origianlGoods);
            }
            else
            {
                string msg = string.Format("返回数据有误:{0}{1}", Environment.NewLine, goods.Body);
                Exception ex = new Exception(msg);
                KException.ExceptionProxy.DataConverterException(shopInfo, ex);
            }

            LogProxy.Logger().FunctionEnd(task, shopInfo, callFunction, ILogger.LogType.BizDetail);

            // The result reflects only IsError: a non-error response without an Item goes through
            // the error report yet returns true, while a null response returns false.
            return !(goods.IsError);
        }

        /// <summary>
        /// Maps a category response into shop-stamped catalog records; which
        /// WebshopGoodsCatalogToList overload runs is fixed at compile time by the element type of
        /// ItemCats.
        /// </summary>
        public List<WebshopGoodsCatalog> ConvertItemCats(TaskInfo task, WebShopInfo shopInfo, Object responseBody)
        {
            string callFunction = "ConvertItemCats";
            List<WebshopGoodsCatalog> webGoodCatlog = new List<WebshopGoodsCatalog>();
            if (responseBody == null)
            {
                return webGoodCatlog;
            }

            XmlDocument xdoc = new XmlDocument();
            ItemCatsGetResponse goodCatlogs = (ItemCatsGetResponse)responseBody;
            LogProxy.Logger().FunctionBegin(task, shopInfo, callFunction, ILogger.LogType.BizDetail);

            if (!goodCatlogs.IsError)
            {
                // The mapper returns null for a null or empty category list. The result is
                // therefore empty for a null or error response, and null for a successful response
                // with no categories.
                webGoodCatlog = WebshopGoodsCatalogToList(shopInfo, goodCatlogs.ItemCats);
            }
            else
            {
                string msg = string.Format("返回数据有误:{0}{1}", Environment.NewLine, goodCatlogs.Body);
                Exception ex = new Exception(msg);
                KException.ExceptionProxy.DataConverterException(shopInfo, ex);
            }
            LogProxy.Logger().FunctionEnd(task, shopInfo, callFunction, ILogger.LogType.BizDetail);
            return webGoodCatlog;
        }

        /// <summary>
        /// Maps property definitions from an ItempropsGetResponse into WebAttrName records; each
        /// record takes its category and property ids from the response entries.
        /// </summary>
        public List<WebAttrName> ConvertItemProps(TaskInfo task, WebShopInfo shopInfo, Int64 cid, Object responseBody)
        {
            string callFunction = "ConvertItemProps";
            List<WebAttrName> webPropName = new List<WebAttrName>();
            if (responseBody == null)
            {
                return webPropName;
            }

            XmlDocument xdoc = new XmlDocument();
            ItempropsGetResponse ItemProps = (ItempropsGetResponse)responseBody;
            LogProxy.Logger().FunctionBegin(task, shopInfo, callFunction, ILogger.LogType.BizDetail);

            if (!ItemProps.IsError)
            {
                // As with categories, a successful response with no properties gives null, while a
                // null or error response gives an empty list.
                webPropName = WebAttrNameToList(shopInfo, ItemProps.ItemProps);
            }
            else
            {
                string msg = string.Format("返回数据有误:{0}{1}", Environment.NewLine, ItemProps.Body);
                Exception ex = new Exception(msg);
                KException.ExceptionProxy.DataConverterException(shopInfo, ex);
            }

            LogProxy.Logger().FunctionEnd(task, shopInfo, callFunction, ILogger.LogType.BizDetail);
            return webPropName;
        }

        /// <summary>
        /// Maps property values from an ItempropvaluesGetResponse into WebAttrValue records by the
        /// same check, map or report pattern as the other converters.
        /// </summary>
        public List<WebAttrValue> ConvertPropValues(TaskInfo task, WebShopInfo shopInfo, string cid, Object responseBody)
        {
            string callFunction = "ConvertPropValues";

            List<WebAttrValue> webPropValue = new List<WebAttrValue>();
            if (responseBody == null)
            {
                return webPropValue;
            }

            XmlDocument xdoc = new XmlDocument();
            ItempropvaluesGetResponse propvalues = (ItempropvaluesGetResponse)responseBody;
            LogProxy.Logger().FunctionBegin(task, shopInfo, callFunction, ILogger.LogType.BizDetail);

            if (!propvalues.IsError)
            {
                // WebAttrValueToList returns null when PropValues is null or empty, so callers
                // must handle both a null and an empty result.
                webPropValue = WebAttrValueToList(shopInfo, propvalues.PropValues);
            }
            else
            {
                string msg = string.Format("返回数据有误:{0}{1}", Environment.NewLine, propvalues.Body);
                Exception ex = new Exception(msg);
                KException.ExceptionProxy.DataConverterException(shopInfo, ex);
            }

            LogProxy.Logger().FunctionEnd(task, shopInfo, callFunction, ILogger.LogType.BizDetail);
            return webPropValue;
        }

        /// <summary>
        /// Maps a SKU response into shop-stamped WebSKU records, taking each SKU's NumIid from the
        /// SKU itself.
        /// </summary>
        public List<WebSKU> ConvertSkus(TaskInfo task, WebShopInfo shopInfo, Object responseBody)
        {
            string callFunction = "ConvertSkus";

            List<WebSKU> webSkus = new List<WebSKU>();
            if (responseBody == null)
            {
                return webSkus;
            }

            XmlDocument xdoc = new XmlDocument();
            ItemSkusGetResponse skus = (ItemSkusGetResponse)responseBody;
            LogProxy.Logger().FunctionBegin(task, shopInfo, callFunction, ILogger.LogType.BizDetail);

            if (!skus.IsError)
            {
                // A successful response with no SKUs yields null from WebSkusToList; only a null
                // or error response leaves the empty list.
                webSkus = WebSkusToList(shopInfo, skus.Skus);
            }
            else
            {
                string msg = string.Format("返回数据有误:{0}{1}", Environment.NewLine, skus.Body);
                Exception ex = new Exception(msg);
                KException.ExceptionProxy.DataConverterException(shopInfo, ex);
            }
            LogProxy.Logger().FunctionEnd(task, shopInfo, callFunction, ILogger.LogType.BizDetail);
            return webSkus;
        }

        #region 工具方法

        /// <summary>
        /// Parses with Convert.ToDateTime under the current culture. Null input gives null, but any
        /// string that fails to parse, including the empty string, gives the current time instead
        /// of an error: "abc" becomes DateTime.Now.
        /// </summary>
        public static DateTime? ConvertStrToDate(string value)
        {
            DateTime? dateTime = DateTime.Now;
            try
            {
                if (value == null)
                { return null; }

                dateTime = Convert.ToDateTime(value);
            }
            catch { 
                return DateTime.Now;
            }

            return dateTime;
        }

        /// <summary>
        /// Copies the full detail of one SDK item onto an existing goods object; a null item
        /// changes nothing. It never sets WebShopType, WebshopID, WebShopFID or Numiid, so those
        /// must already be on the object, because the SKU records copy them from it.
        /// </summary>
        public static void ConverItemToWebShopGoods(Order100.SDK.Model.Item item, WebshopGoods webshopGoods)
        {
            if (item != null)
            {
                try
                {
                    webshopGoods.Title = item.Title;
                    webshopGoods.CID2 = item.Cid;
                    webshopGoods.SellerCIDs = item.SellerCids;
                    webshopGoods.ModifiedTime = ConvertStrToDate(item.Modified);
                    webshopGoods.ListTime = ConvertStrToDate(item.ListTime);
                    webshopGoods.ApproveStatus = item.ApproveStatus;
                    webshopGoods.AuctionPoint = item.AuctionPoint;
                    // DelistTime and the three fees are written only when non-empty, so an empty
                    // value keeps whatever the object held before instead of clearing it.
                    if (!string.IsNullOrEmpty(item.DelistTime))
                    {
                        webshopGoods.DelistTime = ConvertStrToDate(item.DelistTime);
                    }
                    webshopGoods.Desc = item.Desc;
                    webshopGoods.DetailURL = item.DetailUrl;
                    if (!string.IsNullOrEmpty(item.EmsFee))
                    {
                        // Double.Parse uses the current culture: "10.50" gives 10.5 where the
                        // decimal separator is a dot. Non-numeric text throws FormatException, and
                        // fields assigned before that point stay changed.
                        webshopGoods.EmsFee = Double.Parse(item.EmsFee);
                    }
                    if (!string.IsNullOrEmpty(item.ExpressFee))
                    {
                        webshopGoods.ExpressFee = Double.Parse(item.ExpressFee);
                    }
                    webshopGoods.FreightPayer = item.FreightPayer;
                    webshopGoods.Increment = item.Increment;
                    webshopGoods.InputPIDs = item.InputPids;
                    webshopGoods.InputStr = item.InputStr;

                    if (!string.IsNullOrEmpty(item.PostFee))
                    {
                        webshopGoods.PostFee = Double.Parse(item.PostFee);
                    }

                    webshopGoods.ProductID = item.ProductId;
                    webshopGoods.PropertyAlias = item.PropertyAlias;
                    webshopGoods.StuffStatus = item.StuffStatus;
                    webshopGoods.PicUrl = item.PicUrl;
                    webshopGoods.HasDiscount = item.HasDiscount;
                    webshopGoods.HasInvoice = item.HasInvoice;
                    webshopGoods.HasShowCase = item.HasShowcase;
                    webshopGoods.HasWarranty = item.HasWarranty;
                    webshopGoods.Nick = item.Nick;
                    // Num and Price fall back to 0 when empty, unlike the fees, so these two
                    // fields are always overwritten.
                    webshopGoods.Num = !string.IsNullOrEmpty(item.Num) ? Convert.ToDouble(item.Num) : 0;
                    webshopGoods.OuterID = item.OuterId;
                    webshopGoods.Price = !string.IsNullOrEmpty(item.Price) ? Convert.ToDouble(item.Price) : 0; ;
                    webshopGoods.Props = item.Props;
                    
                    //sku-s
                    if (item.Skus != null && item.Skus.Count > 0)
                    {
                        // A non-empty SKU list replaces Skus with a new list. A null or empty list
                        // only sets IsHasSKU to false and leaves any earlier Skus list in place.
                        webshopGoods.IsHasSKU = true;
                        List<WebSKU> lstWebSKU = new List<WebSKU>();
                        foreach (var s in item.Skus)
                        {
                            WebSKU skuInfo = new WebSKU();
                            skuInfo.WebShopType = webshopGoods.WebShopType;
                            skuInfo.WebshopID = webshopGoods.WebshopID;
                            skuInfo.WebShopFID = webshopGoods.WebShopFID;
                            skuInfo.Created = s.Created;
                            skuInfo.Iid = s.Iid;
                            skuInfo.Modified = s.Modified;
                            // NumIid comes from the parent goods, not from the SKU, so every SKU
                            // is tied to the goods' Numiid.
                            skuInfo.NumIid = webshopGoods.Numiid;
                            skuInfo.OuterId = s.OuterId;
                            skuInfo.Price = s.Price;
                            skuInfo.Properties = s.Properties;
                            skuInfo.PropertiesName = s.PropertiesName;
                            // FSKUName and FSkuAliaName repeat the raw Properties and
                            // PropertiesName strings; WebSkusToList leaves these two fields unset.
                            skuInfo.FSKUName = s.Properties;
                            skuInfo.FSkuAliaName = s.PropertiesName;
                            skuInfo.Quantity = s.Quantity;
                            skuInfo.SkuId = s.SkuId;
                            skuInfo.Status = s.Status;
                            lstWebSKU.Add(skuInfo);
                        }
                        webshopGoods.Skus = lstWebSKU;
                    }
                    else
                    {
                        webshopGoods.IsHasSKU = false;
                    }
                }
                catch (Exception ex)
                {
                    // The exception goes back to the caller, and the goods object may be left
                    // partly updated.
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Merges part of an item's detail into existing goods. Title, CID2, SellerCIDs, ListTime,
        /// ModifiedTime, the Has flags, Nick, Num, OuterID, Price and Props are left untouched,
        /// unlike in ConverItemToWebShopGoods.
        /// </summary>
        public static void OnSaleWebshopGoodsToList(Order100.SDK.Model.Item item, WebshopGoods webshopGoods)
        {
            if (item != null)
            {
                try
                {
                    webshopGoods.ApproveStatus = item.ApproveStatus;
                    webshopGoods.AuctionPoint = item.AuctionPoint;
                    // DelistTime is replaced only when the detail carries a non-empty value, and
                    // an unparseable one becomes the current time through ConvertStrToDate.
                    if (!string.IsNullOrEmpty(item.DelistTime))
                    {
                        webshopGoods.DelistTime = ConvertStrToDate(item.DelistTime);
                    }
                    webshopGoods.Desc = item.Desc;
                    webshopGoods.DetailURL = item.DetailUrl;

                    if (!string.IsNullOrEmpty(item.EmsFee))
                    {
                        webshopGoods.EmsFee = Double.Parse(item.EmsFee);
                    }
                    if (!string.IsNullOrEmpty(item.ExpressFee))
                    {
                        webshopGoods.ExpressFee = Double.Parse(item.ExpressFee);
                    }

                    webshopGoods.FreightPayer = item.FreightPayer;
                    webshopGoods.Increment = item.Increment;
                    webshopGoods.InputPIDs = item.InputPids;
                    webshopGoods.InputStr = item.InputStr;

                    if (!string.IsNullOrEmpty(item.PostFee))
                    {
                        webshopGoods.PostFee = Double.Parse(item.PostFee);
                    }

                    webshopGoods.ProductID = item.ProductId;
                    webshopGoods.PropertyAlias = item.PropertyAlias;
                    webshopGoods.StuffStatus = item.StuffStatus;
                    webshopGoods.PicUrl = item.PicUrl;

                    //sku-s
                    if (item.Skus != null && item.Skus.Count > 0)
                    {
                        // Builds SKUs the same way as ConverItemToWebShopGoods, including the shop
                        // stamp and NumIid taken from the parent goods.
                        webshopGoods.IsHasSKU = true;
                        List<WebSKU> lstWebSKU = new List<WebSKU>();
                        foreach (var s in item.Skus)
                        {
                            WebSKU skuInfo = new WebSKU();
                            skuInfo.WebShopType = webshopGoods.WebShopType;
                            skuInfo.WebshopID = webshopGoods.WebshopID;
                            skuInfo.WebShopFID = webshopGoods.WebShopFID;
                            skuInfo.Created = s.Created;
                            skuInfo.Iid = s.Iid;
                            skuInfo.Modified = s.Modified;
                            skuInfo.NumIid = webshopGoods.Numiid;
                            skuInfo.OuterId = s.OuterId;
                            skuInfo.Price = s.Price;
                            skuInfo.Properties = s.Properties;
                            skuInfo.PropertiesName = s.PropertiesName;
                            skuInfo.FSKUName = s.Properties;
                            skuInfo.FSkuAliaName = s.PropertiesName;
                            skuInfo.Quantity = s.Quantity;
                            skuInfo.SkuId = s.SkuId;
                            skuInfo.Status = s.Status;
                            lstWebSKU.Add(skuInfo);
                        }
                        webshopGoods.Skus = lstWebSKU;
                    }
                    else
                    {
                        webshopGoods.IsHasSKU = false;
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// 出售商品列表（item）--转换为WebShopGood对象；
        /// </summary>
        /// <param name="lstItem">出售的商品</param>
        /// <returns></returns>
        private static List<WebshopGoods> OnsaleWebshopGoodsToList(WebShopInfo storage, List<Order100.SDK.Model.Item> lstItem, ref List<WebshopGoods> lstWebshopGoods)
        {
            // Null or empty input returns null and leaves lstWebshopGoods untouched. Otherwise one
            // new goods record per item is appended after any existing entries, and the same list
            // instance is returned.
            if (lstItem == null || lstItem.Count <= 0)
            {
                return null;
            }
            WebshopGoods webshopGoods;
            foreach (Order100.SDK.Model.Item item in lstItem)
            {
                webshopGoods = new WebshopGoods();
                // Each record gets the shop's type, id and FID; WebSkusToList applies the same
                // stamp to the SKUs below.
                webshopGoods.WebShopType = storage.WebShopType;
                webshopGoods.WebshopID = storage.WebshopID;
                webshopGoods.WebShopFID = storage.FID;
                webshopGoods.Numiid = item.NumIid;
                webshopGoods.Title = item.Title;
                webshopGoods.Nick = item.Nick;
                webshopGoods.CID2 = item.Cid;

                webshopGoods.ApproveStatus = item.ApproveStatus;//商品审核状态
                // A missing DelistTime maps to null, but an unparseable one becomes the current
                // time.
                webshopGoods.DelistTime = ConvertStrToDate(item.DelistTime);//下架时间
                webshopGoods.HasDiscount = item.HasDiscount;//是否有优惠
                webshopGoods.HasInvoice = item.HasInvoice;//是否有发票
                webshopGoods.HasShowCase = item.HasShowcase;//是否有橱窗推荐
                webshopGoods.HasWarranty = item.HasWarranty;//是否有保修
                webshopGoods.IsEx = item.IsEx; //是否是拍卖商品
                webshopGoods.IsTaobao = item.IsTaobao;//是否已在淘宝显示
                webshopGoods.IsVirtual = item.IsVirtual;//是否为虚拟商品
                webshopGoods.ListTime = ConvertStrToDate(item.ListTime);
                webshopGoods.ModifiedTime = ConvertStrToDate(item.Modified);
                webshopGoods.Num = Convert.ToDouble(item.Num);
                webshopGoods.OuterID = item.OuterId;
                webshopGoods.PostageID = item.PostageId;
                // An empty Price becomes 0. Otherwise Double.Parse runs under the current culture,
                // so "19.90" gives 19.9 where the dot is the decimal separator.
                if (!string.IsNullOrEmpty(item.Price))
                {
                    webshopGoods.Price = Double.Parse(item.Price);
                }
                else
                {
                    webshopGoods.Price = 0;
                }
                webshopGoods.PropertyAlias = item.PropertyAlias;
                webshopGoods.PropsName = item.PropsName;// 属性名
                webshopGoods.Props = item.Props;
                webshopGoods.SellerCIDs = item.SellerCids;
                webshopGoods.PicUrl = item.PicUrl;
                webshopGoods.DetailURL = item.DetailUrl;
                webshopGoods.Type = item.Type;
                webshopGoods.Validthru = item.ValidThru;//商品有效期
                 //sku-s
                if (item.Skus != null && item.Skus.Count > 0)
                {
                    // These SKUs keep their own NumIid from the SDK. IsHasSKU is set only when
                    // SKUs exist, so goods without SKUs keep the model's default value.
                    webshopGoods.Skus = WebSkusToList(storage, item.Skus);
                    webshopGoods.IsHasSKU = true;
                }

                lstWebshopGoods.Add(webshopGoods);
            }
            return lstWebshopGoods;
        }

        /// <summary>
        /// 出售商品（item）--转换为WebShopGood对象；
        /// </summary>
        /// <param name="item">出售的商品</param>
        /// <returns></returns>
        public WebshopGoods OnsaleWebshopGoods(WebShopInfo storage, Order100.SDK.Model.Item item)
        {
            // Builds one goods record from a single item with the core fields of the list
            // conversion, without SKUs, PropsName, PropertyAlias, PicUrl or DetailURL. Both
            // storage and item must be non-null. Price is parsed without an empty check, so the
            // item must carry a numeric price.
            WebshopGoods webshopGoods = new WebshopGoods
            {
                WebShopType = storage.WebShopType,
                WebshopID = storage.WebshopID,
                WebShopFID = storage.FID,
                Numiid = item.NumIid,
                Title = item.Title,
                Nick = item.Nick,
                CID2 = item.Cid,
                ApproveStatus = item.ApproveStatus,//商品审核状态
                DelistTime = ConvertStrToDate(item.DelistTime),//下架时间
                HasDiscount = item.HasDiscount,//是否有优惠
                HasInvoice = item.HasInvoice,//是否有发票
                HasShowCase = item.HasShowcase,//是否有橱窗推荐
                HasWarranty = item.HasWarranty,//是否有保修
                IsEx = item.IsEx, //是否是拍卖商品
                IsTaobao = item.IsTaobao,//是否已在淘宝显示
                IsVirtual = item.IsVirtual,//是否为虚拟商品
                ListTime = ConvertStrToDate(item.ListTime),
                ModifiedTime = ConvertStrToDate(item.Modified),
                Num = Convert.ToDouble(item.Num),
                OuterID = item.OuterId,
                PostageID = item.PostageId,
                Price = Double.Parse(item.Price),
                Props = item.Props,
                SellerCIDs = item.SellerCids,
                Type = item.Type,
                Validthru = item.ValidThru//商品有效期
            };
            return webshopGoods;
        }

        /// <summary>
        /// shopcats ,-----》    lstwebshopitemcat
        /// </summary>
        /// <param name="lstItemCat"></param>
        /// <param name="storage"></param>
        /// <returns></returns>
        public static List<WebshopGoodsCatalog> WebshopGoodsCatalogToList(WebShopInfo storage, List<Order100.SDK.Model.ItemCat> lstItemCat)
        {
            // The result list exists before the empty check, but a null or empty input still
            // returns null rather than that list.
            List<WebshopGoodsCatalog> lstwebshopitemcat = new List<WebshopGoodsCatalog>();
            try
            {
                if (lstItemCat == null || lstItemCat.Count <= 0)
                {
                    return null;
                }
                foreach (Order100.SDK.Model.ItemCat cat in lstItemCat)
                {
                    WebshopGoodsCatalog itemShopCat = new WebshopGoodsCatalog();
                    itemShopCat.WebShopType = storage.WebShopType;
                    itemShopCat.WebshopID = storage.WebshopID;
                    itemShopCat.WebShopFID = storage.FID;
                    // Cid and Name become Cid and Cat_name; the shop stamp ties the category to
                    // the shop.
                    itemShopCat.Cid = cat.Cid;
                    itemShopCat.Cat_name = cat.Name;
                    if (itemShopCat != null)
                    {
                        lstwebshopitemcat.Add(itemShopCat);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return lstwebshopitemcat;
        }

        /// <summary>
        /// shopitemcats ,-----》    lstwebshopitemcat
        /// </summary>
        /// <param name="lstShopCat"></param>
        /// <param name="storage"></param>
        /// <returns></returns>
        public static List<WebshopGoodsCatalog> WebshopGoodsCatalogToList(WebShopInfo storage, List<Order100.SDK.Model.ShopCat> lstShopCat)
        {
            // Maps shop-defined categories the same way; a null or empty list returns null.
            // Overload resolution picks this version for a List<ShopCat> and the other for a
            // List<ItemCat>.
            if (lstShopCat == null || lstShopCat.Count <= 0)
            {
                return null;
            }
            List<WebshopGoodsCatalog> lstwebshopitemcat = new List<WebshopGoodsCatalog>();
            foreach (Order100.SDK.Model.ShopCat cat in lstShopCat)
            {
                WebshopGoodsCatalog itemShopCat = new WebshopGoodsCatalog();
                itemShopCat.WebShopType = storage.WebShopType;
                itemShopCat.WebshopID = storage.WebshopID;
                itemShopCat.WebShopFID = storage.FID;
                itemShopCat.Cid = cat.Cid;
                itemShopCat.Cat_name = cat.Name;
                lstwebshopitemcat.Add(itemShopCat);
            }
            return lstwebshopitemcat;
        }

        /// <summary>
        /// ItemProps ----- 》  webPropNames
        /// </summary>
        /// <param name="storage"></param>
        /// <param name="lstProps"></param>
        /// <returns></returns>
        public static List<WebAttrName> WebAttrNameToList(WebShopInfo storage, List<Order100.SDK.Model.ItemProp> lstProps)
        {
            // Null or empty input returns null rather than an empty list.
            if (lstProps == null || lstProps.Count <= 0)
            {
                return null;
            }
            List<WebAttrName> webPropNames = new List<WebAttrName>();
            foreach (Order100.SDK.Model.ItemProp prop in lstProps)
            {
                WebAttrName webPropName = new WebAttrName();
                webPropName.WebShopType = storage.WebShopType;
                webPropName.WebshopID = storage.WebshopID;
                webPropName.WebShopFID = storage.FID;
                // Convert.ToInt32 narrows the ids, so an id of 3000000000 throws
                // OverflowException, which stops the whole mapping.
                webPropName.Cid = Convert.ToInt32(prop.Cid);
                webPropName.Pid = Convert.ToInt32(prop.Pid);
                webPropName.Prop_name = prop.Name;
                webPropNames.Add(webPropName);
            }
            return webPropNames;
        }

        /// <summary>
        /// lstpropValue ----- 》webPropValues
        /// </summary>
        /// <param name="storage">Kis系统保存指定平台的SessionKey实体方法</param>
        /// <param name="lstPropValues">List<PropValue>类型--需要保存的类型</param>
        /// <returns></returns>
        public static List<WebAttrValue> WebAttrValueToList(WebShopInfo storage, List<Order100.SDK.Model.PropValue> lstPropValues)
        {
            // Copies each property-value field one to one and adds the shop stamp; null or empty
            // input returns null even though the list is already created.
            List<WebAttrValue> webPropValues = new List<WebAttrValue>();
            try
            {
                if (lstPropValues == null || lstPropValues.Count <= 0)
                {
                    return null;
                }
                foreach (Order100.SDK.Model.PropValue propValue in lstPropValues)
                {
                    WebAttrValue webPropValue = new WebAttrValue();
                    webPropValue.WebShopType = storage.WebShopType;
                    webPropValue.WebshopID = storage.WebshopID;
                    webPropValue.WebShopFID = storage.FID;
                    webPropValue.Cid = propValue.Cid;
                    webPropValue.IsParent = propValue.IsParent;
                    webPropValue.ModifiedTime = propValue.ModifiedTime;
                    webPropValue.ModifiedType = propValue.ModifiedType;
                    webPropValue.Name = propValue.Name;
                    webPropValue.NameAlias = propValue.NameAlias;
                    webPropValue.Pid = propValue.Pid;
                    webPropValue.PropName = propValue.PropName;
                    webPropValue.SortOrder = propValue.SortOrder;
                    webPropValue.Status = propValue.Status;
                    webPropValue.Vid = propValue.Vid;
                    webPropValues.Add(webPropValue);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return webPropValues;
        }

        /// <summary>
        /// Maps SDK SKUs into shop-stamped WebSKU records and leaves FSKUName and FSkuAliaName
        /// unset. It returns null for null or empty input, and both ConvertSkus and
        /// OnsaleWebshopGoodsToList pass that null on.
        /// </summary>
        public static List<WebSKU> WebSkusToList(WebShopInfo storage, List<Order100.SDK.Model.Sku> lstSkus)
        {
            List<WebSKU> webSkus = new List<WebSKU>();
            try
            {
                if (lstSkus == null || lstSkus.Count <= 0)
                {
                    return null;
                }

                foreach (Order100.SDK.Model.Sku s in lstSkus)
                {
                    WebSKU webSku = new WebSKU();
                    webSku.WebShopType = storage.WebShopType;
                    webSku.WebshopID = storage.WebshopID;
                    webSku.WebShopFID = storage.FID;
                    webSku.Created = s.Created;
                    webSku.Iid = s.Iid;
                    webSku.Modified = s.Modified;
                    // NumIid comes from each SKU here, whereas the two detail mappers take it from
                    // the parent goods.
                    webSku.NumIid = s.NumIid;
                    webSku.OuterId = s.OuterId;
                    webSku.Price = s.Price;
                    webSku.Properties = s.Properties;
                    webSku.PropertiesName = s.PropertiesName;
                    webSku.Quantity = s.Quantity;
                    webSku.SkuId = s.SkuId;
                    webSku.Status = s.Status;
                    webSkus.Add(webSku);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return webSkus;
        }

        #endregion
    }
}
