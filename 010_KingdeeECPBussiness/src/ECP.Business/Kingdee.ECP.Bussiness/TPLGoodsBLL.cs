/*
 * Uploads the local goods of one third-party storage platform. UploadItems writes a start record
 * to the flow log and hands the work to TPLGoodsDispatcher. Because the class derives from TPLBLL,
 * creating an instance also runs the TPLBLL constructor and needs the same app settings.
 */
using Kingdee.ECP.LogFactory;
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using Kingdee.ECP.KOSDKFacade;
using Kingdee.ECP.KODataConverter;
using Kingdee.ECP.DataDispatcher.TPL;
using Kingdee.ECP.ILogger;

namespace Kingdee.ECP.Bussiness.TPL
{
    /// <summary>
    /// 第三方仓储 商品
    /// </summary>
    public class TPLGoodsBLL : TPLBLL
    {
        readonly TaskInfo task;
        readonly WebTPLInfo webTPL;
        readonly KOGoods downSDK;
        readonly KOShop koshop;
        readonly KOGoodsConverter goodsConverter;
        /// <summary>
        /// Keeps the task and platform and creates the goods, shop and converter helpers;
        /// UploadItems is static and so cannot reach any of them.
        /// </summary>
        public TPLGoodsBLL(TaskInfo task, WebTPLInfo tplInfo)
        {
            this.task = task;
            this.webTPL = tplInfo;

            downSDK = new KOGoods();
            this.goodsConverter = new KOGoodsConverter();
            koshop = new KOShop();
        }

        /// <summary>
        /// 上传本地商品
        /// </summary>
        /// <param name="task"></param>
        /// <param name="tplInfo"></param>
        public static void UploadItems(TaskInfo task, WebTPLInfo tplInfo)
        {
            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.Start, string.Empty, "开始上传第三方仓储商品信息");

            TPLGoodsDispatcher distrib = new TPLGoodsDispatcher();
            distrib.UploadOnSelectWebtplGoods(task, tplInfo);
        }
    }
}
