/*
 * Covers SQLServerDAL helpers that need no database: spreading one DSN to each MidData class,
 * converting shop rows to WebShopInfo, and the trade amount sums. It sits in the MidData
 * collection, as BusinessTests does, because the first test sets static connection strings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using Kingdee.ECP.SQLServerDAL;
using Xunit;

namespace Kingdee.Tests
{
    [Collection("MidData")]
    public class DalTests
    {
        [Fact]
        public void K3DsnGivesOneConnectionStringToEveryMidData()
        {
            // The brace-wrapped DSN keeps its Provider and Persist Security Info parts here.
            const string dsn = "{Provider=SQLOLEDB.1;Persist Security Info=True;User ID=sa;Password=pw;Data Source=127.0.0.1,14330;Initial Catalog=AIS_TEST}";

            TaoBaoConverter.SetGlobalConnectString(dsn);

            // strConnection drops the braces, Provider and Persist Security Info, while PropString
            // keeps the DSN whole.
            Assert.Equal("User ID=sa;Password=pw;Data Source=127.0.0.1,14330;Initial Catalog=AIS_TEST", MidData.strConnection);
            Assert.Equal(MidData.strConnection, Kingdee.SyncStock.Common.MidData.GetSqlConnection());
            Assert.Equal(MidData.strConnection, Kingdee.CaiNiaoCommon.MidData.strConnection);
            Assert.Equal(dsn, MidData.PropString);
        }

        [Fact]
        public void ShopRowsConvertByTheirKFieldColumns()
        {
            var dt = new DataTable();
            // Columns added without a type hold strings, and only FUnUsed is made bool. So "1" in
            // FIsSandBox must become IsSandbox true, and FRefreshTime may be DBNull.
            foreach (var col in new[] { "FID", "FWebshopID", "FWebshopName", "FLoginName", "FPwd", "FWebShopType", "FStorage", "FStockID", "FUnUsed", "FIsSandBox", "FSynchType", "FReservedRatio", "FRefreshTime" })
                dt.Columns.Add(col);
            dt.Columns["FUnUsed"].DataType = typeof(bool);
            dt.Rows.Add(3, "shop1", "旗舰店", "key", "secret", (int)ShopType.Tmall, "CK01", 12, false, "1", 2, 1.5m, DBNull.Value);

            List<WebShopInfo> shops = TaoBaoConverter.ConvertStorageToList(dt);

            var shop = Assert.Single(shops);
            Assert.Equal(3, shop.FID);
            Assert.Equal("key", shop.AppKey);
            Assert.Equal("secret", shop.AppSecret);
            Assert.Equal(ShopType.Tmall, shop.WebShopType);
            Assert.Equal("CK01", shop.StockNumber);
            Assert.Equal(12, shop.StockID);
            Assert.True(shop.IsSandbox);
            Assert.Equal(2, shop.FSynchType);
            Assert.Equal(1.5m, shop.ReservedRatio);
        }

        [Fact]
        public void TradeAmountLessDiscountPlusPostFeeIsThePayment()
        {
            var trade = new Trade
            {
                PostFee = 10,
                DiscountFee = 5,
                orders = new List<WebOrder>
                {
                    new WebOrder { Price = 30, Num = 2, DiscountFee = 4, AdjustFee = 1 },
                    new WebOrder { Price = 15, Num = 1 }
                }
            };

            // The amount 75 is 30×2 + 15×1, with no fees added or taken off. The discount 8
            // matches the trade's 5 plus the first order's 4 less its AdjustFee 1.
            Assert.Equal(75, DownLoadDAL.GetTradeAmount(trade));
            Assert.Equal(8, DownLoadDAL.GetTradeDiscountFee(trade));
            // "SUCCESS" converts to the int value of TAORefundStatus.SUCCESS, while "NO_REFUND"
            // converts to 0.
            Assert.Equal((int)TAORefundStatus.SUCCESS, DownLoadDAL.ConvertRefundStatusToERP("SUCCESS"));
            Assert.Equal(0, DownLoadDAL.ConvertRefundStatusToERP("NO_REFUND"));
        }
    }
}
