/*
 * Downloads web-shop goods into local storage and uploads merchant codes back to shops.
 * DownloadGoodsInfoByNumIID and DownloadAllGoodsInfo first turn away shop types that have no goods
 * download. They then drive one GoodsDispatcher through fixed stages: call
 * TaoBaoDAL.SetGoodsDeleted, fetch goods, fetch catalog, attribute names and values (TaoBao and
 * HiPiHi only), then fetch SKUs. TaskDAL.CheckTaskCancel runs between stages. Some shop types take
 * the shorter dangdangDownItem path, which fetches only goods and SKUs. Progress is written to
 * TaskDAL.SetProgressStatus as a percentage, mostly through the eleven steps of
 * DownItemSetProgres.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.ECP.Model;
using Kingdee.ECP.KOSDKFacade;
using Kingdee.ECP.DataDispatcher;
using Kingdee.ECP.SDKInterface;
using System.Collections.Concurrent;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.ECP.KException;
using Kingdee.ECP.LogFactory;
namespace Kingdee.ECP.Bussiness
{
    /// <summary>
    /// 商品业务
    /// </summary>
    public class GoodsBLL
    {

        #region 下载 指定网店商品信息

        /// <summary>
        /// 按货品编号下载货品信息
        /// </summary>
        /// <param name="task">任务，TaskPara为用逗号分隔的商品ID列表</param>
        /// <param name="shopInfo"></param>
        public static void DownloadGoodsInfoByNumIID(TaskInfo task, WebShopInfo shopInfo)
        {
            // Unsupported shop types log a notice and return before any progress is set, so the
            // finally block below never runs for them.
            if (shopInfo.WebShopType == Resources.ShopType.VIP)
            {
                LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "商城[唯品会]没有商品下载接口！");
                return ;
            }
            if (shopInfo.WebShopType == Resources.ShopType.Amazon)
            {
                // Only Amazon shops whose PayAccountNumber or FAlipayID equals this fixed account
                // value stop here. Other Amazon shops carry on to the ID download.
                if (shopInfo.PayAccountNumber == "AAHKV2X7AFYLW" || shopInfo.FAlipayID == "AAHKV2X7AFYLW")
                {
                    LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "亚马逊中国没有商品下载接口.将在订单下载时自动生成.");
                    return;
                }
            }
            if (shopInfo.WebShopType == Resources.ShopType.CCJ)
            {
                LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "商城[楚楚街]没有商品下载接口！");
                return;
            }
            if (shopInfo.WebShopType == Resources.ShopType.PDD)
            {
                LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "商城[拼多多]没有商品下载接口！");
                return;
            }
            // TaskPara holds the IDs to fetch. An empty value is logged and ends the method
            // without touching stored goods.
            var num_iids = task.TaskPara;
            if (string.IsNullOrEmpty(num_iids)) { LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "请输入需要下载的网店货品ID！"); return; }
            var goodsDis = new GoodsDispatcher();
            List<WebshopGoods> webGoods = new List<WebshopGoods>();
            // Both the ASCII comma and the full-width comma act as separators, and empty pieces
            // are dropped. For example, "101,,102，" yields ["101","102"].
            var strArray = num_iids.Split(new string[] { ",", "，" }, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                DownItemSetProgres(task, 1, string.Format("开始下载网店商品信息:{0}", task.TaskPara));
                LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "开始下载网店商品信息、类目、属性名、属性值。");
                LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "开始下载网店商品信息。");
                TaskDAL.CheckTaskCancel(task, shopInfo);
                goodsDis.IsDownInventoryGoods = false;
                // The IDs are joined with a quote-comma-quote separator, so 101 and 102 become
                // 101','102. This call runs before the download, so it only covers the requested
                // IDs.
                TaoBaoDAL.SetGoodsDeleted(shopInfo.WebshopID, string.Join("','", strArray));

                webGoods = goodsDis.DownloadGoodsByNumIID(task, shopInfo, strArray);
                DownItemSetProgres(task, 4, "商品信息下载完成");
                LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "网店信息下载结束。");

                // If nothing came back, the method returns early. The finally block still sets
                // progress to step 11, which is 100%.
                if (webGoods.Count == 0)
                {
                    return;
                }

                TaskDAL.CheckTaskCancel(task, shopInfo);

                // Catalog data is fetched only for TaoBao and HiPiHi. The catalog result feeds
                // both attribute-name and attribute-value downloads, so this order must be kept.
                if (shopInfo.WebShopType == Resources.ShopType.TaoBao || shopInfo.WebShopType == Resources.ShopType.HiPiHi)
                {
                    LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "开始下载类目信息。");
                    var catalog = goodsDis.DownloadGoodsCatalog(task, shopInfo, webGoods);
                    LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "类目信息下载结束。");
                    DownItemSetProgres(task, 6, "类目信息下载结束");
                    TaskDAL.CheckTaskCancel(task, shopInfo);
                    LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "开始下载类目属性名。");
                    goodsDis.DownloadWebAttrName(task, shopInfo, catalog, webGoods);
                    LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "类目属性名下载结束。");
                    DownItemSetProgres(task, 7, "类目属性名下载结束");
                    TaskDAL.CheckTaskCancel(task, shopInfo);
                    LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "开始下载类目属性值。");
                    goodsDis.DownloadWebAttrValue(task, shopInfo, catalog, webGoods);
                    LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "类目属性值下载结束。");
                    DownItemSetProgres(task, 8, "类目属性值下载结束");
                    TaskDAL.CheckTaskCancel(task, shopInfo);
                }
                LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "开始下载SKU信息。");
                goodsDis.DownloadWebSkus(task, shopInfo, webGoods);
                LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "SKU信息下载结束。");
                LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "网店商品信息、类目、属性名、属性值 都已经下载结束。");
                DownItemSetProgres(task, 10, "SKU信息下载结束");
                // DangDang shops get TaoBaoDAL.UpNumIID after SKUs are stored.
                if (shopInfo.WebShopType == Resources.ShopType.DangDang)
                {
                    TaoBaoDAL.UpNumIID(shopInfo);
                }
            }
            catch (CancelTaskException)
            {
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Write(task, shopInfo, "UpdateGoodsInfoByNumIID:" + ex.Message, Kingdee.ECP.ILogger.LogType.Error);
                throw;
            }
            finally
            {
                DownItemSetProgres(task, 11, "下载结束");
            }
        }
        #endregion

        #region 下载 指定网店在售商品 to ERP 商品信息

        /// <summary>
        /// 下载 指定网店在售商品 to ERP
        /// </summary>
        /// <param name="shopInfo"></param>
        /// <param name="byModify">是否按修改时间下载</param>
        public static void DownloadAllGoodsInfo(TaskInfo task, WebShopInfo shopInfo,bool byModify = false)
        {
            // Both bounds stay null unless byModify is set and TaskPara is non-empty. Null bounds
            // are passed on unchanged to SetGoodsDeleted and DownloadWebshopGoods.
            DateTime? startTime = null, endTime = null;
            //按修改时间下载商品信息
            if (byModify && !string.IsNullOrEmpty(task.TaskPara))
            {
                // TaskPara is expected as "start,end". Each half is parsed with
                // Convert.ToDateTime.
                string[] downTime = task.TaskPara.Split(',');
                startTime = Convert.ToDateTime(downTime[0]);
                endTime = Convert.ToDateTime(downTime[1]);
            }

            if (shopInfo.WebShopType == Resources.ShopType.VIP)
            {
                LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "商城[唯品会]没有商品下载接口！");
                return;
            }
            // As in the ID download, only the fixed account value stops Amazon here. Other Amazon
            // shops fall through to the short path below.
            if (shopInfo.WebShopType == Resources.ShopType.Amazon)
            {
                if (shopInfo.PayAccountNumber == "AAHKV2X7AFYLW" || shopInfo.FAlipayID == "AAHKV2X7AFYLW")
                {
                    LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "亚马逊中国没有商品下载接口.将在订单下载时自动生成.");
                    return;
                }
            }
            if (shopInfo.WebShopType == Resources.ShopType.CCJ)
            {
                LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "商城[楚楚街]没有商品下载接口！");
                return;
            }
            if (shopInfo.WebShopType == Resources.ShopType.PDD)
            {
                LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "商城[拼多多]没有商品下载接口！");
                return;
            }
            // These shop types use dangdangDownItem, which skips SetGoodsDeleted and the catalog
            // and attribute stages. It also sets its own percentage-based progress.
            if (shopInfo.WebShopType == Resources.ShopType.YouZan || shopInfo.WebShopType == Resources.ShopType.Amazon || shopInfo.WebShopType == Resources.ShopType.DangDang||shopInfo.WebShopType == Resources.ShopType.WeiDian || shopInfo.WebShopType==Resources.ShopType.KSDS)
            {
                dangdangDownItem(task,shopInfo,startTime,endTime);
                return;

            }
            var goodsDis = new GoodsDispatcher();
            List<WebshopGoods> webGoods = null;
            List<WebshopGoods> webGoods2 = null;
            try
            {
                if (byModify)
                {
                    DownItemSetProgres(task, 1, string.Format("开始下载网店商品信息，下载时间范围[{0}]", task.TaskPara));
                }
                else
                {
                    DownItemSetProgres(task, 1, "开始下载网店商品信息");
                }
                LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "开始下载网店商品信息、类目、属性名、属性值。");
                LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "开始下载网店在售商品信息。");
                TaskDAL.CheckTaskCancel(task, shopInfo);
                goodsDis.IsDownInventoryGoods = false;
                // The same time bounds are used here and for the download that follows, so both
                // work on the same window.
                TaoBaoDAL.SetGoodsDeleted(shopInfo.WebshopID, startTime, endTime);
                webGoods = goodsDis.DownloadWebshopGoods(task, shopInfo, null, startTime, endTime);
                DownItemSetProgres(task, 4, "正在销售的商品信息下载完成");
                LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "网店在售商品信息下载结束。");
                TaskDAL.CheckTaskCancel(task, shopInfo);
                // When the stored setting enables it and the shop is not Pinduoduo, a second pass
                // runs with IsDownInventoryGoods set to true. That pass's goods are appended to
                // webGoods, so later stages see both lists.
                if (TaoBaoDAL.GetDownInventoryGoods() && shopInfo.WebShopType != Resources.ShopType.Pinduoduo)
                {
                    LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "开始下载网店库存中的商品信息。");
                    goodsDis.IsDownInventoryGoods = true;
                    webGoods2 = goodsDis.DownloadWebshopGoods(task, shopInfo, null, startTime, endTime);
                    LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "网店库存中的商品信息下载结束。");
                    webGoods.AddRange(webGoods2);
                }
                // Step 4 is reported again here even if the second pass was skipped, so progress
                // holds at 36%.
                DownItemSetProgres(task, 4, "网店库存中的商品信息下载结束");
                TaskDAL.CheckTaskCancel(task, shopInfo);

                // The catalog stages run on the merged list, so inventory goods get catalog and
                // attribute data too.
                if (shopInfo.WebShopType == Resources.ShopType.TaoBao || shopInfo.WebShopType == Resources.ShopType.HiPiHi)
                {
                    LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "开始下载类目信息。");
                    var catalog = goodsDis.DownloadGoodsCatalog(task, shopInfo, webGoods);
                    LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "类目信息下载结束。");
                    DownItemSetProgres(task, 6, "类目信息下载结束");
                    TaskDAL.CheckTaskCancel(task, shopInfo);
                    LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "开始下载类目属性名。");
                    goodsDis.DownloadWebAttrName(task, shopInfo, catalog, webGoods);
                    LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "类目属性名下载结束。");
                    DownItemSetProgres(task, 7, "类目属性名下载结束");
                    TaskDAL.CheckTaskCancel(task, shopInfo);
                    LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "开始下载类目属性值。");
                    goodsDis.DownloadWebAttrValue(task, shopInfo, catalog, webGoods);
                    LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "类目属性值下载结束。");
                    DownItemSetProgres(task, 8, "类目属性值下载结束");
                    TaskDAL.CheckTaskCancel(task, shopInfo);
                }
                LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "开始下载SKU信息。");
                goodsDis.DownloadWebSkus(task, shopInfo, webGoods);
                LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "SKU信息下载结束。");
                LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "网店商品信息、类目、属性名、属性值 都已经下载结束。");
                DownItemSetProgres(task, 10, "SKU信息下载结束");

                if (shopInfo.WebShopType == Resources.ShopType.DangDang)
                {
                    TaoBaoDAL.UpNumIID(shopInfo);
                }
            }
            catch (CancelTaskException)
            {
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Write(task, shopInfo, "UpdateGoodsInfoToERP:" + ex.Message, Kingdee.ECP.ILogger.LogType.Error);
                throw;
            }
            finally
            {
                DownItemSetProgres(task, 11, "下载结束");
            }
        }

        /// <summary>
        /// 当当下载
        /// </summary>
        /// <param name="task"></param>
        /// <param name="shopInfo"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        private static void dangdangDownItem(TaskInfo task, WebShopInfo shopInfo,DateTime? startTime=null, DateTime? endTime=null)
        {
            try
            {
                int itemCount = 0;
                // Callback handed to the dispatcher. It records the latest total in itemCount and
                // reports optNum*100/(sumNum+30) in integer arithmetic. The extra 30 leaves room
                // for the three closing calls below. For example, sumNum 50 and optNum 20 give
                // 2000/80 = 25%.
                Action<int, int> callBackAction = (sumNum, optNum) =>
                {
                    itemCount = sumNum;
                    int progStatus = optNum * 100 / (sumNum + 30);
                    TaskDAL.SetProgressStatus(task.TaskId, progStatus, string.Format("正下载商品"));
                };
                DownItemSetProgres(task,1,"开始下载网店商品信息");
                var goodsDis = new GoodsDispatcher();
                List<WebshopGoods> webGoods = null;
                // IsInventoryGoods is 1 when the stored setting allows inventory goods, otherwise
                // 0. Unlike the long path, this path makes a single pass with IsDownInventoryGoods
                // false.
                goodsDis.IsInventoryGoods = 1;
                if (!TaoBaoDAL.GetDownInventoryGoods())
                {
                    goodsDis.IsInventoryGoods = 0;
                }
                goodsDis.IsDownInventoryGoods = false;
                webGoods = goodsDis.DownloadWebshopGoods(task, shopInfo, callBackAction, startTime, endTime);
                // These calls move progress through itemCount+10, +20 and +30. The last one always
                // equals the divisor, so it reports 100%. If the dispatcher never called back,
                // itemCount is 0 and the steps read 33%, 66% and 100%.
                callBackAction(itemCount, itemCount + 10);
                LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "网店商品信息下载结束。");
                TaskDAL.CheckTaskCancel(task, shopInfo);
                LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "开始下载SKU信息。");
                goodsDis.DownloadWebSkus(task, shopInfo, webGoods);
                LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "SKU信息下载结束。");
                callBackAction(itemCount, itemCount + 20);
                // This list includes JD. It differs from the shop types routed here by
                // DownloadAllGoodsInfo.
                if (shopInfo.WebShopType == Resources.ShopType.YouZan || shopInfo.WebShopType == Resources.ShopType.DangDang || shopInfo.WebShopType == Resources.ShopType.WeiDian || shopInfo.WebShopType == Resources.ShopType.JD)
                {
                    TaoBaoDAL.UpNumIID(shopInfo);
                }
                callBackAction(itemCount, itemCount + 30);
            }
            catch (Exception e)
            {
                LogManager.GetLogger().Write(task, shopInfo, "UpdateGoodsInfoToERP:" + e.Message, Kingdee.ECP.ILogger.LogType.Error);
                throw;
            }
            finally
            {
                DownItemSetProgres(task, 11, "下载结束");
            }
        }


        /// <summary>
        /// 设置任务进度状态
        /// </summary>
        /// <param name="task"></param>
        /// <param name="setpIndex">阶段编号</param>
        /// <param name="msg">显示任务进度信息</param>
        private static void DownItemSetProgres(TaskInfo task, int setpIndex, string msg)
        {
            // Maps a step from 0 to 11 onto a percentage with integer division. For example, step
            // 1 gives 9, step 4 gives 36, step 6 gives 54, step 8 gives 72, step 10 gives 90 and
            // step 11 gives 100.
            int progStatus = setpIndex * 100 / 11;
            TaskDAL.SetProgressStatus(task.TaskId, progStatus, msg);
        }


        #endregion

        #region 修改ERP商品信息 TO 网店
        /// <summary>
        /// 修改商家编码(ERP商品信息 TO 网店)
        /// </summary>
        /// <param name="shopInfo">网店实体对象</param>
        public static void UpdateOuterID(TaskInfo task, WebShopInfo shopInfo)
        {
            // Resolves the shop's SDK client once. The same client is passed to every
            // KOGoods.UpdateItem call in the loop.
            IWebShop webShop = SDKDispatcher.GetWebShop(shopInfo);
            double temp = 0;
            // Unlike DownItemSetProgres, this lambda passes its first argument straight through as
            // the percentage.
            Action<int, string> upCurProgress = (setpIndex, msg) =>
            {
                TaskDAL.SetProgressStatus(task.TaskId, setpIndex, msg);
            };
            upCurProgress(0, "开始上传商家编码");
            LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "开始上传商家编码");
            List<WebSKU> db = TaoBaoDAL.GetUpdateOuterID(task, shopInfo);
            // A null list ends the method at 0% with no closing log entry. An empty list skips the
            // loop and reaches the closing log.
            if (db == null) return;
            upCurProgress(10, "开始上传商家编码");
            LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "获取上传列表完成");
            var kog = new KOGoods();
            foreach (var sku in db)
            {
                LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Complicated, string.Empty, string.Format("开始上传:NumId = {0},Properties = {1},SkuId = {2},OuterId = {3}",
                    sku.NumIid, sku.Properties, sku.SkuId, sku.OuterId));
                // A null or empty result counts as success. Any other string is logged as the
                // failure message. One failed SKU does not stop the rest.
                var r = kog.UpdateItem(sku.NumIid, sku.SkuId, sku.Properties, sku.OuterId, webShop, task);
                if (string.IsNullOrEmpty(r))
                {
                    LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, string.Format("商家编码{0}，上传成功！", sku.OuterId));
                }
                else
                {
                    LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, string.Format("商家编码{0}，上传失败:{1}", sku.OuterId, r));
                }
                // temp is a double, so temp*90/db.Count keeps the fraction before the cast. With 3
                // SKUs, progress goes 40, 70, 100. The 10% reached after listing is the base.
                temp++;
                upCurProgress(10 + (int)(temp * 90 / db.Count), "开始上传商家编码");
            }
            LogManager.GetLogger().FlowRecord(task, shopInfo, Kingdee.ECP.ILogger.RecordType.Normal, string.Empty, "上传商家编码结束");
        }
        #endregion
    }
}
