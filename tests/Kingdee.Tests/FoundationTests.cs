/*
 * Checks the shared model pieces the rest of the suite relies on, with no database involved. It
 * checks that every shop type maps to an order type of the same name and number, and how the
 * platform enum members are ordered. It also checks how order-state codes resolve to display names
 * and flag bits, how a warehouse DataTable becomes typed rows with null-safe cells, and how a
 * catalog object becomes named SQL parameters.
 */
using System;
using System.Data;
using System.Linq;
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.Utilities;
using Xunit;

namespace Kingdee.Tests
{
    public class FoundationTests
    {
        [Fact]
        public void ShopOrderType_ParsesEveryShopType()
        {
            // Distinct drops enum members that share a value, such as the two spellings asserted
            // below, so each numeric value is checked once. Both the name and the number must
            // match, so adding a member to only one of the two enums fails here.
            foreach (ShopType type in Enum.GetValues(typeof(ShopType)).Cast<ShopType>().Distinct())
            {
                var shop = new WebShopInfo { WebShopType = type };
                Assert.Equal(type.ToString(), shop.ShopOrderType.ToString());
                Assert.Equal((int)type, (int)shop.ShopOrderType);
            }
        }

        [Fact]
        public void NewPlatformsAreDeclaredFromPinduoduoOn()
        {
            // These asserts pin the numeric order: the later member compares at or above the
            // boundary member, an earlier one compares below it, and the two spellings of the
            // first member are one value.
            Assert.True(ShopType.YouZan >= ShopType.Pinduoduo);
            Assert.True(ShopType.TaoBao < ShopType.Pinduoduo);
            Assert.Equal(ShopType.TaoBao, ShopType.TAOBAO);
        }

        [Fact]
        public void OrderStateCodesNameTheStatusBits()
        {
            Assert.Equal("等待买家付款", ShopTypeAttribute.GetName(typeof(OrderState), "TRADE_WAIT_BUYER_PAY"));
            // The second code is expected to come back as its own text rather than as a display
            // name or an exception.
            Assert.Equal("TRADE_UNKNOWN", ShopTypeAttribute.GetName(typeof(OrderState), "TRADE_UNKNOWN"));
            // Enum.Parse accepts a numeric string, so 62 becomes a flag combination; the asserts
            // require it to include 部分发货 and exclude 等待买家付款.
            var state = (OrderState)Enum.Parse(typeof(OrderState), "62");
            Assert.False((state & OrderState.等待买家付款) == OrderState.等待买家付款);
            Assert.True((state & OrderState.部分发货) == OrderState.部分发货);
        }

        [Fact]
        public void TplStorageRowsConvertWithNullSafeCells()
        {
            var dt = new DataTable();
            foreach (var col in new[] { "FID", "FLoginName", "FPwd", "FtplCategory", "FtplStatus", "FWebtplID", "FWebtplName", "FWebtplType", "FWebtplWebsite", "FSessionKey", "FRefreshTime", "FUnUsed", "FStockID", "FIsBad" })
                dt.Columns.Add(col, typeof(object));
            // Row one mixes DBNull, empty-string and null cells with a bool flag, and row two
            // gives the date and the flag as strings, so both cell styles are converted.
            dt.Rows.Add(7, "login", DBNull.Value, "", "1", "WH01", "仓库", (int)TPLType.WEBTPL_QIMEN, null, "key", DBNull.Value, true, 3, 0);
            dt.Rows.Add(8, "b", "p", "c", "1", "WH02", "仓库2", (int)TPLType.SF, "w", "k", "2020-01-02 03:04:05", "0", 4, 1);

            var list = TPLConverter.ConvertTPLStorageToList(dt);

            Assert.Equal(2, list.Count);
            // DBNull and the empty string both become null, and a DBNull refresh time becomes
            // DateTime.MaxValue.
            Assert.Null(list[0].FPwd);
            Assert.Null(list[0].FtplCategory);
            Assert.Equal(TPLType.WEBTPL_QIMEN, list[0].FWebtplType);
            Assert.Equal(DateTime.MaxValue, list[0].RefreshTime);
            Assert.True(list[0].IsUnUsed);
            Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), list[1].RefreshTime);
            Assert.False(list[1].IsUnUsed);
        }

        [Fact]
        public void ConvertToParams_NamesParametersAsTheDalSql()
        {
            var cat = new WebshopGoodsCatalog { WebshopID = "shop1", Cid = 50010788, Cat_name = null, WebShopType = ShopType.Tmall };

            // Names are lower-cased so the check does not depend on the case the parser uses; a
            // null Cat_name must become DBNull and the enum must be passed as its int.
            var paras = new Parser().ConvertToParams(cat).ToDictionary(p => p.ParameterName.ToLowerInvariant());

            Assert.Equal("shop1", paras["@webshopid"].Value);
            Assert.Equal(50010788L, paras["@cid"].Value);
            Assert.Equal(DBNull.Value, paras["@catname"].Value);
            Assert.Equal((int)ShopType.Tmall, paras["@webshoptype"].Value);
        }
    }
}
