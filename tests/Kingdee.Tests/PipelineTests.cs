/*
 * Exercises the goods download path without an account database by serving one canned response
 * through NoDbGateway. It then checks the form fields the client posted and the goods model the
 * converter built, down to the single SKU. An error_response must give an empty list rather than
 * an exception. The MidData collection keeps these tests from running alongside the collection's
 * other tests while MidData.strConnection is blanked.
 */
using System;
using System.Collections.Generic;
using Kingdee.ECP.DataDispatcher;
using Kingdee.ECP.KODataConverter;
using Kingdee.ECP.KOSDKFacade;
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using Kingdee.ECP.SQLServerDAL;
using Xunit;

namespace Kingdee.Tests
{
    /// <summary>
    /// GoodsDispatcher → KOShop/KOGoods → Order100 client → KOGoodsConverter, against a gateway on 127.0.0.1.
    /// 没有账套数据库：保存与写日志失败（LogLevel 3 时不抛出）。
    /// </summary>
    [Collection("MidData")]
    public class PipelineTests
    {
        /// <summary>
        /// Price and num arrive as strings and cid as a number; the asserts expect price as the
        /// double 199.0 and cid as a long.
        /// </summary>
        private const string ItemJson = @"{""item_get_response"":{""item"":{""num_iid"":""1001"",""title"":""羊毛衫"",""cid"":50000671,
""outer_id"":""YMS-01"",""price"":""199.00"",""num"":""7"",""list_time"":""2020-01-02 03:04:05"",
""skus"":[{""sku_id"":""5001"",""outer_id"":""YMS-01-L"",""price"":""199.00"",""quantity"":3,""properties"":""20509:28315""}]}}}";

        private static List<WebshopGoods> DownloadByNumIid(string answer, List<Dictionary<string, string>> posts)
        {
            List<WebshopGoods> goods = null;
            var shop = new WebShopInfo { FID = 3, WebshopID = "shop1", WebShopType = ShopType.Taobao, AppKey = "login1", SessionKey = "sess-1" };
            // The request must carry the shop's SessionKey as session and its AppKey as toid, as
            // asserted below.
            posts.Add(NoDbGateway.Serve(answer, () => goods = new GoodsDispatcher().DownloadGoodsByNumIID(new TaskInfo(), shop, new[] { "1001" })));
            return goods;
        }

        [Fact]
        public void DownloadGoodsByNumIid_ConvertsTheGatewayItem()
        {
            var posts = new List<Dictionary<string, string>>();

            List<WebshopGoods> goods = DownloadByNumIid(ItemJson, posts);

            var post = Assert.Single(posts);
            Assert.Equal("item.get", post["method"]);
            Assert.Equal("1001", post["num_iid"]);
            Assert.Equal("sess-1", post["session"]);
            Assert.Equal("login1", post["toid"]);
            var g = Assert.Single(goods);
            Assert.Equal("1001", g.Numiid);
            Assert.Equal("shop1", g.WebshopID);
            Assert.Equal("羊毛衫", g.Title);
            Assert.Equal(50000671L, g.CID2);
            Assert.Equal("YMS-01", g.OuterID);
            Assert.Equal(199.0, g.Price);
            Assert.True(g.IsHasSKU);
            var sku = Assert.Single(g.Skus);
            Assert.Equal("5001", sku.SkuId);
            Assert.Equal("1001", sku.NumIid);
            Assert.Equal("YMS-01-L", sku.OuterId);
        }

        [Fact]
        public void DownloadGoodsByNumIid_GatewayErrorGivesNoGoods()
        {
            var posts = new List<Dictionary<string, string>>();

            // Even on an error exactly one request is sent, and the result is an empty list rather
            // than null.
            List<WebshopGoods> goods = DownloadByNumIid(@"{""error_response"":{""code"":27,""msg"":""Invalid session"",""sub_code"":""invalid-sessionkey"",""sub_msg"":""会话已过期""}}", posts);

            Assert.Single(posts);
            Assert.Empty(goods);
        }

        [Fact]
        public void TplSpellingsOfOneWarehouseReachTheConverterBranch()
        {
            // 分发器按QMT放行取消线下销售单，转换器按QIMEN生成报文
            var tpl = new WebTPLInfo { FWebtplType = TPLType.QMT };

            string xml = new KOTPLStockConverter().ConvertStockOutCancelToXml(new TaskInfo(), tpl, "SO-1", 1, 1);

            Assert.Contains("<orderCode>SO-1</orderCode>", xml);
        }
    }
}
