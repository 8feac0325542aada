/*
 * Exercises the store and web-shop promotion code against a SQL Server database whose ADO.NET
 * connection string is read from KINGDEE_TEST_DB, plus two tests that need no database. The
 * database tests seed their own items, activities and orders under fixed IDs, deleting those IDs
 * first so that a rerun starts from the same rows. They then call the classes under test with
 * Props and read the results back through Sql and Scalar. Props wraps the same connection string
 * in the props format whose parsing APropsStringGivesTheConnectionWithoutItsProviderAndTheUser
 * checks, so the seeding and the code under test reach one database. SetConectionStr changes
 * static state that later tests read as well.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Kingdee.Store.PromotionBussiness;
using Kingdee.Store.PromotionBussiness.DAL;
using Kingdee.Store.PromotionBussiness.Model;
using AddGiftForWebShop = Kingdee.Store.PromotionService.AddGiftForWebShop;
using Kingdee.Store.PromotionServiceForStore;
using Kingdee.Store.SalePromotion;
using Xunit;

namespace Kingdee.Tests
{
    /// <summary>Store promotions: gifts on web orders, the in-store gift engine, saving an activity, and the rules they rest on.</summary>
    public class StoreTests
    {
        /// <summary>Runs only when KINGDEE_TEST_DB names the SQL Server stand-in (ADO.NET connection string).</summary>
        public sealed class DbFactAttribute : FactAttribute
        {
            /// <summary>
            /// When the variable is unset or empty, setting Skip makes xUnit report each [DbFact]
            /// test as skipped instead of failing on a missing database. The plain [Fact] tests
            /// still run.
            /// </summary>
            public DbFactAttribute() { if (string.IsNullOrEmpty(Db)) Skip = "KINGDEE_TEST_DB is not set"; }
        }

        // under Mono the engine's log folder "C:\K3PromotionSaleLog" is a name in the current folder: keep it out of the tree
        public StoreTests() { Environment.CurrentDirectory = System.IO.Path.GetTempPath(); }

        /// <summary>
        /// Read on every use; null when the variable is not set.
        /// </summary>
        static string Db { get { return Environment.GetEnvironmentVariable("KINGDEE_TEST_DB"); } }
        /// <summary>
        /// Puts Db between the braces after ConnectString=, behind a Provider entry.
        /// SetConectionStr drops that Provider part and keeps the rest, so the classes under test
        /// get back exactly Db. The UserID, IP and MachineName entries are passed as they stand.
        /// </summary>
        static string Props { get { return "ConnectString={Provider=SQLOLEDB.1;" + Db + "};UserID=16394;IP=127.0.0.1;MachineName=test;"; } }

        /// <summary>
        /// Opens a fresh connection for each call and runs the whole text as one command, so a
        /// batch of several semicolon-separated statements goes in one round trip. There is no
        /// transaction, so if a later statement fails, the earlier ones stay applied.
        /// </summary>
        static void Sql(string sql)
        {
            using (var c = new SqlConnection(Db)) { c.Open(); new SqlCommand(sql, c).ExecuteNonQuery(); }
        }

        /// <summary>
        /// Returns the first column of the first row, or null when the query gives no rows.
        /// </summary>
        static object Scalar(string sql)
        {
            using (var c = new SqlConnection(Db)) { c.Open(); return new SqlCommand(sql, c).ExecuteScalar(); }
        }

        // buy one 9101 get one 9201 (double: per piece), for web shop 'tshop' and store 9900, all of 2026
        static void GiftActivity()
        {
            // Deletes every row with these IDs before inserting, so a rerun or a run after a
            // failure does not hit duplicate keys. The activity lists shop 'tshop' and store
            // '9900', and the gift row gives one 9201 per qualifying piece.
            Sql(@"DELETE FROM IC_CDPSActivity WHERE FActivityID = 9001; DELETE FROM IC_CDPSPromotion WHERE FPromotionID = 9001;
                  DELETE FROM IC_CDPSBuyItem WHERE FPromotionID = 9001; DELETE FROM IC_CDPSGiftItem WHERE FPromotionID = 9001;
                  DELETE FROM t_ICItem WHERE FItemID IN (9101, 9201);
                  INSERT INTO t_ICItem (FItemID, FNumber, FName, FModel, FSalePrice, FBarcode, FErpClsID) VALUES (9101, 'T9101', N'洗发水', '', 50, '69101', 1);
                  INSERT INTO t_ICItem (FItemID, FNumber, FName, FModel, FSalePrice, FBarcode, FErpClsID) VALUES (9201, 'T9201', N'毛巾', '', 5, '69201', 1);
                  INSERT INTO IC_CDPSActivity (FActivityID, FActivityType, FActivityName, FStartTime, FEndTime, FWebShopInActivity, FStoreInActivity, FVIPLevels)
                  VALUES (9001, 11, N'买送', '2026-01-01', '2026-12-31 23:59:59', 'tshop', '9900', '');
                  INSERT INTO IC_CDPSPromotion (FPromotionID, FActivityID, FAmount, FDescription, FGiftTypeID, FGiftModeID, FGiftDouble) VALUES (9001, 9001, 0, '', 1, 1, 1);
                  INSERT INTO IC_CDPSBuyItem (FPromotionID, FItemID, FQty) VALUES (9001, 9101, 1);
                  INSERT INTO IC_CDPSGiftItem (FPromotionID, FItemID, FQty, FUnitID) VALUES (9001, 9201, 1, 1);");
        }

        [DbFact]
        public void GiftsAreAddedToAPaidWebOrderAndRemovedAgain()
        {
            GiftActivity();
            // Order 9501 is a paid 'tshop' order with one line of two 9101, paid inside the
            // activity window, and no promotion lines yet (FPromotionID 0).
            Sql(@"DELETE FROM IC_Web2ERPOrders WHERE FID = 9501; DELETE FROM IC_Web2ERPOrdersEntry WHERE FID = 9501;
                  INSERT INTO IC_Web2ERPOrders (FID, FOrderID, FSiteOrderID, FWebshopID, FWebShopType, FSitePayDate, FAmount, FDiscountFee, FBillDiscountFee, FCheckStatus, FOrderStatus)
                  VALUES (9501, 'WO9001', 'T9001', 'tshop', 1, '2026-06-15 10:00:00', 100, 0, 0, 1, 2);
                  INSERT INTO IC_Web2ERPOrdersEntry (FID, FIndex, FOrderID, FSiteOrderID, FItemID, FQuantity, FPrice, FDiscountFee, FPromotionID, FPackagedGoods)
                  VALUES (9501, 1, 'WO9001', 'T9001', 9101, 2, 50, 0, 0, 0);");

            // AddGift takes a comma-separated list of order FIDs and returns the FOrderIDs of the
            // orders that received gifts. The gift line then has a quantity of 2, one 9201 for
            // each of the two 9101 bought.
            Assert.Equal("WO9001", new AddGiftForWebShop(Props).AddGift("9501"));
            Assert.Equal(2m, Convert.ToDecimal(Scalar("SELECT FQuantity FROM IC_Web2ERPOrdersEntry WHERE FID = 9501 AND FPromotionID = 9001 AND FItemID = 9201")));

            // CancelGift removes every line carrying a promotion ID and keeps the customer's own
            // line, so one line remains.
            new AddGiftForWebShop(Props).CancelGift("9501");
            Assert.Equal(0, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM IC_Web2ERPOrdersEntry WHERE FID = 9501 AND FPromotionID > 0")));
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM IC_Web2ERPOrdersEntry WHERE FID = 9501")));
        }

        // 9002: buy two 9102 get one 9202, once (FGiftDouble 2), no addition count;
        // 9006: buy one 9104 get gift group 1 (9204 and 9205, none of 9205 left) or else group 2 (9204), two 9204 in all
        [DbFact]
        public void OnceGiftsWithoutAdditionAndGiftGroupsWithinTheirLimitsAreAdded()
        {
            // The rows of both activities and all four orders are cleared first. Both promotions
            // use FGiftModeID 7 with FGiftAdditionCount 0. For 9006 the gift rows carry FIndex 1
            // or 2 as their group and FSum as the amount left: 2 for 9204 and 0 for 9205.
            Sql(@"DELETE FROM IC_CDPSActivity WHERE FActivityID IN (9002, 9006); DELETE FROM IC_CDPSPromotion WHERE FPromotionID IN (9002, 9006);
                  DELETE FROM IC_CDPSBuyItem WHERE FPromotionID IN (9002, 9006); DELETE FROM IC_CDPSGiftItem WHERE FPromotionID IN (9002, 9006);
                  DELETE FROM t_ICItem WHERE FItemID IN (9102, 9104, 9202, 9204, 9205);
                  DELETE FROM IC_Web2ERPOrders WHERE FID IN (9502, 9506, 9507, 9508); DELETE FROM IC_Web2ERPOrdersEntry WHERE FID IN (9502, 9506, 9507, 9508);
                  INSERT INTO t_ICItem (FItemID, FNumber, FName, FModel, FSalePrice, FBarcode, FErpClsID) VALUES (9102, 'T9102', N'牙膏', '', 10, '69102', 1),
                      (9104, 'T9104', N'洗衣液', '', 30, '69104', 1), (9202, 'T9202', N'牙刷', '', 5, '69202', 1), (9204, 'T9204', N'衣架', '', 5, '69204', 1), (9205, 'T9205', N'晾衣夹', '', 5, '69205', 1);
                  INSERT INTO IC_CDPSActivity (FActivityID, FActivityType, FActivityName, FStartTime, FEndTime, FWebShopInActivity, FStoreInActivity, FVIPLevels)
                  VALUES (9002, 11, N'买二送一', '2026-01-01', '2026-12-31 23:59:59', 'tshop', '', ''), (9006, 11, N'买送限量', '2026-01-01', '2026-12-31 23:59:59', 'tshop', '', '');
                  INSERT INTO IC_CDPSPromotion (FPromotionID, FActivityID, FAmount, FDescription, FGiftTypeID, FGiftModeID, FGiftDouble, FBuyTypeCount, FGiftAdditionCount)
                  VALUES (9002, 9002, 0, '', 1, 7, 2, 2, 0), (9006, 9006, 0, '', 1, 7, 1, 1, 0);
                  INSERT INTO IC_CDPSBuyItem (FPromotionID, FItemID, FQty) VALUES (9002, 9102, 1), (9006, 9104, 1);
                  INSERT INTO IC_CDPSGiftItem (FPromotionID, FItemID, FQty, FUnitID, FSum, FIndex) VALUES (9002, 9202, 1, 1, NULL, NULL),
                      (9006, 9204, 1, 1, 2, 1), (9006, 9205, 1, 1, 0, 1), (9006, 9204, 1, 1, 2, 2);
                  INSERT INTO IC_Web2ERPOrders (FID, FOrderID, FSiteOrderID, FWebshopID, FWebShopType, FSitePayDate, FAmount, FDiscountFee, FBillDiscountFee, FCheckStatus, FOrderStatus)
                  VALUES (9502, 'WO9002', 'T9002', 'tshop', 1, '2026-06-15 10:00:00', 30, 0, 0, 1, 2), (9506, 'WO9006', 'T9006', 'tshop', 1, '2026-06-15 10:00:00', 30, 0, 0, 1, 2),
                      (9507, 'WO9007', 'T9007', 'tshop', 1, '2026-06-15 10:00:00', 30, 0, 0, 1, 2), (9508, 'WO9008', 'T9008', 'tshop', 1, '2026-06-15 10:00:00', 30, 0, 0, 1, 2);
                  INSERT INTO IC_Web2ERPOrdersEntry (FID, FIndex, FOrderID, FSiteOrderID, FItemID, FQuantity, FPrice, FDiscountFee, FPromotionID, FPackagedGoods)
                  VALUES (9502, 1, 'WO9002', 'T9002', 9102, 3, 10, 0, 0, 0), (9506, 1, 'WO9006', 'T9006', 9104, 1, 30, 0, 0, 0),
                      (9507, 1, 'WO9007', 'T9007', 9104, 1, 30, 0, 0, 0), (9508, 1, 'WO9008', 'T9008', 9104, 1, 30, 0, 0, 0);");

            // Order 9502 buys three 9102; with the gift given once, it gets a single 9202.
            Assert.Equal("WO9002", new AddGiftForWebShop(Props).AddGift("9502"));
            Assert.Equal(1m, Convert.ToDecimal(Scalar("SELECT FQuantity FROM IC_Web2ERPOrdersEntry WHERE FID = 9502 AND FPromotionID = 9002 AND FItemID = 9202")));

            // Orders 9506 to 9508 each buy one 9104. Group 1 cannot be given because no 9205 is
            // left, so each order falls back to group 2 and takes a 9204. The two 9204 are used up
            // by the first two orders, so 9508 gets nothing and is absent from the returned list.
            Assert.Equal("WO9006,WO9007", new AddGiftForWebShop(Props).AddGift("9506,9507,9508"));
            // Two 9204 lines in all, one each for 9506 and 9507.
            Assert.Equal(2, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM IC_Web2ERPOrdersEntry WHERE FPromotionID = 9006 AND FItemID = 9204")));
        }

        [DbFact]
        public void TheStoreBasketGetsTheGiftsOfTheActivitiesOfItsStoreOnly()
        {
            GiftActivity();
            // Each AddItem below passes item 9101 with its seeded barcode and price, a quantity of
            // 3, a store number and a sale time. GetGift then reports the gifts as a '|'-separated
            // string, or "" when there are none.
            var store = new AddGiftForStore(Props);

            store.AddItem("9101", "69101", "50", "3", "", "9900", "2026-06-15 10:00:00");
            // Store 9900 is in the activity, so the purchase brings gifts. The string carries
            // 9001, gift item 9201, a 3 matching the three pieces bought, and the gift's seeded
            // barcode 69201 and price 5.
            Assert.Equal("9001|9201|1|3|69201|5", store.GetGift());

            store.AddItem("9101", "69101", "50", "3", "", "9901", "2026-06-15 10:00:00");
            // Store 9901 is not listed in FStoreInActivity, so the same purchase brings no gift.
            Assert.Equal("", store.GetGift());

            store.AddItem("9101", "69101", "50", "3", "", "9900", "2027-01-01 10:00:00");
            // The sale time lies after FEndTime, so the activity no longer applies.
            Assert.Equal("", store.GetGift());
        }

        [DbFact]
        public void AnActivitySavedWithItsPromotionReadsBack()
        {
            // ActivityDal and the other DAL classes below use the connection that SetConectionStr
            // stores statically, so it is set at the start of each test that calls them.
            SQLConnection.SetConectionStr(Props);
            // The ticks in the name keep each run's activity apart from those saved by earlier
            // runs.
            var activity = new ActivityModel
            {
                FActivityType = (int)Enum_FActivityType.FActivityType_RetailDiscount, FActivityName = "折扣" + DateTime.Now.Ticks,
                FStartTime = new DateTime(2027, 1, 1), FEndTime = new DateTime(2027, 12, 31), FStoreInActivity = "9900", FWebShopInActivity = "",
                FVIPLevels = "", FEffictiveRangeByWeekDay = "", FEffictiveRangeByMonthDay = "", HasContentChanged = true,
                Promotions = new List<PromotionModel>
                {
                    new PromotionModel
                    {
                        // This promotion, with FPromotionID -1 and HasChanged set, is written by
                        // Save together with the activity, as the read-back below shows. Buy item
                        // 1001 is not seeded by this test, so its number and name come from rows
                        // already in the database.
                        FPromotionID = -1, FGiftTypeID = (int)Enum_GiftType.DiscountOfBuy, FGiftModeID = 5, FDescription = "买就折", HasChanged = true,
                        BuyItems = new List<BuyItemModel> { new BuyItemModel { FItemID = 1001, FQty = 2 } },
                        Discounts = new List<DiscountGiftRuleModel> { new DiscountGiftRuleModel { FVIPLevel = 0, FGiftDiscountType = 0, FGiftValue = 9.5m } }
                    }
                }
            };

            // Save fills in the new activity's FActivityID, which GetModel then uses to read it
            // back.
            ActivityDal.Save(activity);
            ActivityModel read = ActivityDal.GetModel(activity.FActivityID);

            PromotionModel promotion = Assert.Single(read.Promotions);
            // The buy item comes back with FItemNumber and FItemName filled from the item master,
            // although the saved model never set them.
            Assert.Equal("WL001 T恤", Assert.Single(promotion.BuyItems).FItemNumber + " " + promotion.BuyItems[0].FItemName);
            Assert.Equal(9.5m, Assert.Single(promotion.Discounts).FGiftValue);
        }

        [DbFact]
        public void BuyLimitsReadBackWithTheirGoodsAndASecondSaveReplacesThem()
        {
            SQLConnection.SetConectionStr(Props);
            // Items 9301 and 9302 are seeded in both t_Item and t_ICItem, with a model only on
            // 9301, so the read-back can show number, name and model.
            Sql(@"DELETE FROM t_Item WHERE FItemID IN (9301, 9302); DELETE FROM t_ICItem WHERE FItemID IN (9301, 9302);
                  INSERT INTO t_Item (FItemID, FItemClassID, FNumber, FName, FDetail) VALUES (9301, 4, 'T9301', N'牙刷', 1);
                  INSERT INTO t_Item (FItemID, FItemClassID, FNumber, FName, FDetail) VALUES (9302, 4, 'T9302', N'牙膏', 1);
                  INSERT INTO t_ICItem (FItemID, FNumber, FName, FModel) VALUES (9301, 'T9301', N'牙刷', N'软毛');
                  INSERT INTO t_ICItem (FItemID, FNumber, FName, FModel) VALUES (9302, 'T9302', N'牙膏', '');");

            // FAllLimited is left at its default of 0, which the read-back expects.
            BuyLimitedDal.Save(new PromotionLimited { FEachLimited = 1, FRule = 2 },
                new List<BuyItemLimited> { new BuyItemLimited { FItemID = 9301, FQty = 1 }, new BuyItemLimited { FItemID = 9302, FQty = 2 } });
            // GetModel and GetItems take no arguments, so there is one set of buy limits, read
            // whole.
            PromotionLimited limits = BuyLimitedDal.GetModel();
            List<BuyItemLimited> goods = BuyLimitedDal.GetItems();

            Assert.Equal(new[] { 1, 0, 2 }, new[] { limits.FEachLimited, limits.FAllLimited, limits.FRule });
            // Each item reads back as number, name, model and quantity. 9302's empty model leaves
            // two spaces, and the "0" format prints the quantities as 1 and 2.
            Assert.Equal(new[] { "T9301 牙刷 软毛 1", "T9302 牙膏  2" }, goods.ConvertAll(g => g.FItemNumber + " " + g.FItemName + " " + g.FModel + " " + g.FQty.ToString("0")));

            // The second save carries new limits and a single item. GetItems afterwards returns
            // just that item, so Save replaces the earlier items rather than adding to them.
            BuyLimitedDal.Save(new PromotionLimited { FEachLimited = 3, FAllLimited = 5, FRule = 1 },
                new List<BuyItemLimited> { new BuyItemLimited { FItemID = 9302, FQty = 1 } });
            limits = BuyLimitedDal.GetModel();

            Assert.Equal(new[] { 3, 5, 1 }, new[] { limits.FEachLimited, limits.FAllLimited, limits.FRule });
            Assert.Equal(9302, Assert.Single(BuyLimitedDal.GetItems()).FItemID);
        }

        [DbFact]
        public void OrdersHeldByOneRefreshAreRefusedToAnotherUntilReleased()
        {
            // Both instances take the plain connection string Db, not Props.
            var first = new Kingdee.Store.VBService.NetControlPro(Db);
            var second = new Kingdee.Store.VBService.NetControlPro(Db);
            var fids = new List<int> { 9001, 9002 };
            var other = new List<int> { 9002 };
            // The finally block releases both holders even when an assert fails, so rows held here
            // do not block later runs.
            try
            {
                // first holds FIDs 9001 and 9002, so second is refused 9002. second gets 9002 only
                // after both have released.
                Assert.True(first.SetNetControl(ref fids));
                Assert.False(second.SetNetControl(ref other));
                second.RelaseNetControl();
                first.RelaseNetControl();
                Assert.True(second.SetNetControl(ref other));
            }
            finally { first.RelaseNetControl(); second.RelaseNetControl(); }
        }

        [Fact]
        public void APropsStringGivesTheConnectionWithoutItsProviderAndTheUser()
        {
            // Everything between the braces after ConnectString=, less the leading Provider entry,
            // becomes DbHelperSQL's connection string, and UserID is read as an integer.
            SQLConnection.SetConectionStr("ConnectString={Provider=SQLOLEDB.1;User ID=sa;Password=pw;Data Source=127.0.0.1,14330;Initial Catalog=AIS_TEST};UserID=16394;IP=127.0.0.1;");

            Assert.Equal("User ID=sa;Password=pw;Data Source=127.0.0.1,14330;Initial Catalog=AIS_TEST", Kingdee.Store.DbHelperSQL.connectionString);
            Assert.Equal(16394, SQLConnection.UserID);
        }

        [Fact]
        public void AnOperationTheHostDoesNotGrantIsRefused()
        {
            // Sets the user whose rights the checks below use; a props string without a Provider
            // entry is accepted too.
            SQLConnection.SetConectionStr("ConnectString={User ID=sa;Data Source=127.0.0.1};UserID=16394;");

            // CheckAccess returns normally when the operation is granted and throws
            // AccessException when it is not. Here RetailGift may be added, but PromotionAdjust
            // may not be added and the web activity type may not be deleted.
            VBServiceHelper.CheckAccess(Enum_FActivityType.FActivityType_RetailGift, Enum_Operation.Add);
            Assert.Throws<AccessException>(() => VBServiceHelper.CheckAccess(Enum_FActivityType.FActivityType_PromotionAdjust, Enum_Operation.Add));
            Assert.Throws<AccessException>(() => VBServiceHelper.CheckAccess(Enum_FActivityType.FACTIVITYTYPE_WEB, Enum_Operation.Del));
        }
    }
}
