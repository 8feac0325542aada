/*
 * Downloads one on-sale web shop item by its item ID and stores the item with its category,
 * attribute names, attribute values and SKUs. It also updates a stored item's approve status from
 * a sync message type. The constructor builds the SDK facade, the converter and the shop object
 * once, so every call on an instance works against the same shop. DownItems drives the chain:
 * GetGoodsDetails fetches and converts the item, then the item's CID2 and Numiid key each later
 * request, and each result passes through KOGoodsConverter before a TaoBaoDAL call receives it.
 */
using System;
using System.Collections.Generic;
using Kingdee.ECP.Model;
using Kingdee.ECP.LogFactory;
using Kingdee.ECP.ILogger;
using Kingdee.ECP.KOSDKFacade;
using Kingdee.Order100.SDK.Response;
using Kingdee.ECP.KODataConverter;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.ECP.Resources;

namespace Kingdee.ECP.Bussiness.Goods
{
    /// <summary>
    /// 下载商品
    /// </summary>
    public class DownGoodsBLL
    {
        //任务\店铺信息
        private readonly TaskInfo task;
        private readonly WebShopInfo webShop;
        /// <summary>
        /// 商品下载SDK
        /// </summary>
        private readonly KOGoods downSDK;
        /// <summary>
        /// 网店对象
        /// </summary>
        private readonly KOShop koshop;
        /// <summary>
        /// 商品转换器
        /// </summary>
        private readonly KOGoodsConverter goodsConverter;
        public DownGoodsBLL(TaskInfo task, WebShopInfo shopInfo)
        {
            this.task = task;
            this.webShop = shopInfo;
            this.downSDK = new KOGoods();
            this.goodsConverter = new KOGoodsConverter();
            this.koshop = new KOShop();
            // The shop object here is initialised with true as its second argument, whereas the
            // methods in LogisticsBLL initialise theirs with false.
            this.koshop.Init(this.webShop, true);
        }
        /// <summary>
        /// 获取商品明细
        /// </summary>
        /// <param name="task"></param>
        /// <param name="numIId"></param>
        /// <returns></returns>
        WebshopGoods GetGoodsDetails(TaskInfo task, string numIId)
        {
            // On success the converter's result replaces this object; on an API error it is
            // dropped and null is returned instead.
            WebshopGoods goodsObj = new WebshopGoods();
            //创建请求对象
            var response = downSDK.GetGoodsDetails(task, koshop, numIId) as ItemGetResponse; ;
            // An API error is logged with its sub code and sub message, and the null return makes
            // DownItems stop before anything is written.
            if (response.IsError)
            {
                LogManager.GetLogger().FlowRecord(task, this.webShop, RecordType.Txt
                    , string.Empty, "网店商品下载出错:" + response.SubErrCode + response.SubErrMsg);
                return null;
            }
            //下载对象转换为ECP对象
            goodsObj = goodsConverter.OnsaleWebshopGoods(webShop, response.Item);
            // CombineGoodsDetail receives both the raw response and the converted object, so it
            // has to run after OnsaleWebshopGoods has produced that object.
            goodsConverter.CombineGoodsDetail(task, webShop, response, goodsObj);
            return goodsObj;
        }

        /// <summary>
        /// 下载 网店销售中的商品
        /// </summary>
        /// <param name="numIId"></param>
        /// <returns></returns>
        public void DownItems(string numIId)
        {
            //获取商品明细
            var goodsObj = this.GetGoodsDetails(task, numIId);
            // A null here means the detail request failed; only an end message with the requested
            // ID is logged and no save happens.
            if (goodsObj == null)
            {
                LogManager.GetLogger().FlowRecord(task, this.webShop, RecordType.Txt, string.Empty,
                    "网店商品下载结束:" + numIId);
                return;
            }
            // No step below catches exceptions, so a failure in a later download propagates to the
            // caller and leaves the earlier saves in place.
            List<WebshopGoods> goodsList = new List<WebshopGoods>();
            goodsList.Add(goodsObj);
            //保存商品
            TaoBaoDAL.GetOnSaleWebshopGoods(webShop, goodsList);

            //继续下载商品目录
            var response = downSDK.GetItemCats(task, koshop, -1, goodsObj.CID2.ToString());
            //下载对象转换为ECP对象
            var itemCatsList = goodsConverter.ConvertItemCats(task, webShop, response);
            //保存商品目录
            TaoBaoDAL.GetWebshopGoodsCatalog(itemCatsList);

            //继续下载属性名
            response = downSDK.GetItemProps(task, koshop, goodsObj.CID2);
            //下载对象转换为ECP对象
            List<WebAttrName> itemPropsList = goodsConverter.ConvertItemProps(task, webShop, goodsObj.CID2, response);
            //保存属性名
            TaoBaoDAL.GetWebAttrName(itemPropsList);

            //继续下载属性值:获取属性值列表
            string propValuesList = TaoBaoDAL.GetPropValuesList(webShop.WebshopID, goodsObj.CID2.ToString());
            //获取属性值列表
            List<string> propValueList = downSDK.GetPropValueList(propValuesList, koshop);
            //调用API接口，逐个获取属性值
            List<WebAttrValue> webattrvalue = new List<WebAttrValue>();
            // Each entry from GetPropValueList gets its own request with the same CID2 and
            // ECPConfig._PROPSDATE; a null conversion is skipped, so one empty answer does not end
            // the loop.
            foreach (string strItem in propValueList)
            {
                //创建请求对象
                response = downSDK.GetItemPropValues(task, koshop, goodsObj.CID2.ToString(), strItem, ECPConfig._PROPSDATE);
                //下载对象转换为ECP对象
                List<WebAttrValue> attrValueList = goodsConverter.ConvertPropValues(task, webShop, goodsObj.CID2.ToString(), response);
                if (attrValueList != null)
                {
                    webattrvalue.AddRange(attrValueList);
                }
            }
            //保存属性值
            if (webattrvalue.Count > 0)
            {
                // Attribute values are written only when at least one was converted.
                TaoBaoDAL.SaveWebAttrValue(webattrvalue);
            }

            //继续下载SKU
            List<WebSKU> lstSKU = new List<WebSKU>();
            //注意：这里要用Numiid
            response = downSDK.GetSkus(task, this.koshop, goodsObj.Numiid.ToString());
            //下载对象转换为ECP对象
            List<WebSKU> skuList = goodsConverter.ConvertSkus(task, webShop, response);
            // A null SKU conversion leaves lstSKU empty, and SaveSku is still called with the
            // empty list.
            if (skuList != null)
            {
                lstSKU.AddRange(skuList);
            }
            //保存SKU
            TaoBaoDAL.SaveSku(webShop, lstSKU);

            // The success line, carrying the item ID and title, is written only after every
            // download and save above has returned.
            LogManager.GetLogger().FlowRecord(task, webShop, RecordType.Txt, string.Empty,
                "成功下载网店商品:" + goodsObj.Numiid.ToString() + "," + goodsObj.Title);
        }

        /// <summary>
        /// 根据同步消息更新商品状态
        /// </summary>
        /// <param name="msgType"></param>
        /// <param name="numid"></param>
        public void UpdateItemStatus(string msgType, string numid)
        {
            // Only three message types map to a status; the empty string marks any other type,
            // which returns before logging or touching the database. For example
            // "taobao_item_ItemDownshelf" gives "instock".
            string approveStatus = "";
            try
            {
                switch (msgType)
                {
                    case "taobao_item_ItemUpshelf":
                        approveStatus = "onsale";
                        break;
                    case "taobao_item_ItemDownshelf":
                        approveStatus = "instock";
                        break;
                    case "taobao_item_ItemDelete":
                        approveStatus = "auto";
                        break;
                    default:
                        break;
                }
                if (approveStatus == "")
                {
                    return;
                }
                // numid is turned from null into an empty string and each single quote is doubled
                // so the value stays within its SQL literal, so O'1 is written as O''1.
                string sql = string.Format(@"Update IC_WebShopGoods Set FApproveStatus = '{0}' Where FNumIID = '{1}' And FWebShopID = '{2}'", approveStatus, (numid ?? string.Empty).Replace("'", "''"),
                        this.webShop.WebshopID);
                // The status change is logged before the update runs, so the log line appears even
                // when ExecuteSql then throws.
                LogManager.GetLogger().FlowRecord(task, webShop, RecordType.Txt, string.Empty,
                numid + "更新商品状态:" + approveStatus);

                MidData.ExecuteSql(sql);
            }
            catch (Exception ex)
            {
                // Any exception, including one from ExecuteSql, is logged and swallowed, so the
                // caller cannot tell whether the row changed.
                LogManager.GetLogger().FlowRecord(task, webShop, RecordType.Txt, string.Empty,
                                "更新商品状态异常:" + ex.Message);
            }
        }
    }
}
