/*
 * Loads and saves one set of buy-limit settings in IC_CDPSLimited and an ordered list of limited
 * items in IC_CDPSLimitedItem. GetModel reads the first row. GetItems returns active items in
 * FIndex order, and Save assigns FIndex as 1, 2, 3 and so on in list order. Save replaces
 * everything: in a single ExecuteSqlTran call it empties both tables and inserts the model and
 * items again, so a failure leaves the previous settings in place.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using Kingdee.Store.PromotionBussiness.Model;

namespace Kingdee.Store.PromotionBussiness.DAL
{
    /// <summary>
    /// 限购促销（frm_BuyLimited）：账套的一组限购数量（IC_CDPSLimited，一行）与限购商品（IC_CDPSLimitedItem）
    /// </summary>
    public static class BuyLimitedDal
    {
        /// <summary>
        /// 限购数量；未设置过时为 null
        /// </summary>
        public static PromotionLimited GetModel()
        {
            // There is no filter and no ORDER BY. Save leaves exactly one row, so the first row
            // holds the settings.
            DataTable dt = DbHelperSQL.Query("select FEachLimited,FAllLimited,FRule from IC_CDPSLimited").Tables[0];
            if (dt.Rows.Count == 0)
            {
                return null;
            }
            DataRow row = dt.Rows[0];
            PromotionLimited model = new PromotionLimited();
            // NULL columns read as 0, so a row of NULLs cannot be told apart from limits of 0.
            model.FEachLimited = row.IsNull("FEachLimited") ? 0 : Convert.ToInt32(row["FEachLimited"]);
            model.FAllLimited = row.IsNull("FAllLimited") ? 0 : Convert.ToInt32(row["FAllLimited"]);
            model.FRule = row.IsNull("FRule") ? 0 : Convert.ToInt32(row["FRule"]);
            return model;
        }

        /// <summary>
        /// 限购商品（带商品代码、名称、规格）
        /// </summary>
        public static List<BuyItemLimited> GetItems()
        {
            // The left joins keep items that are missing from t_Item or t_ICItem, giving them an
            // empty name, number and model.
            string sql = @"select buy.FItemID, buy.FQty, buy.FDeleted, item.FNumber, item.FName, icitem.FModel
                            from IC_CDPSLimitedItem buy left join t_Item item on buy.FItemID =item.FItemID
                            left join t_ICItem icitem on buy.FItemID =icitem.FItemID
                            where isnull(buy.FDeleted,0)=0 order by buy.FIndex";
            List<BuyItemLimited> result = new List<BuyItemLimited>();
            // When there are no limited items the result is an empty list, not null.
            foreach (DataRow row in DbHelperSQL.Query(sql).Tables[0].Rows)
            {
                BuyItemLimited model = new BuyItemLimited();
                model.FItemID = Convert.ToInt32(row["FItemID"]);
                model.FQty = row.IsNull("FQty") ? 0 : Convert.ToDecimal(row["FQty"]);
                model.FDeleted = row.IsNull("FDeleted") ? (int?)null : Convert.ToInt32(row["FDeleted"]);
                model.FItemName = row["FName"].ToString();
                model.FItemNumber = row["FNumber"].ToString();
                model.FModel = row["FModel"].ToString();
                result.Add(model);
            }
            return result;
        }

        /// <summary>
        /// 保存：新的限购数量和商品取代原有的（一个事务）
        /// </summary>
        public static void Save(PromotionLimited model, List<BuyItemLimited> items)
        {
            if (model == null)
            {
                throw new Exception("PromotionLimited is null!");
            }
            List<DbHelperSQL.ListSqlWithParams> sqlParamsList = new List<DbHelperSQL.ListSqlWithParams>();
            // The deletes run first inside the same transaction, so the tables never hold old and
            // new rows together after a commit.
            sqlParamsList.Add(new DbHelperSQL.ListSqlWithParams("delete from IC_CDPSLimited", null));
            sqlParamsList.Add(new DbHelperSQL.ListSqlWithParams("delete from IC_CDPSLimitedItem", null));

            SqlParameter[] parameters = {
                    new SqlParameter("@FEachLimited", SqlDbType.Int,4),
                    new SqlParameter("@FAllLimited", SqlDbType.Int,4),
                    new SqlParameter("@FRule", SqlDbType.SmallInt,2) };
            parameters[0].Value = model.FEachLimited;
            parameters[1].Value = model.FAllLimited;
            parameters[2].Value = model.FRule;
            sqlParamsList.Add(new DbHelperSQL.ListSqlWithParams(
                "insert into IC_CDPSLimited(FEachLimited,FAllLimited,FRule) values (@FEachLimited,@FAllLimited,@FRule)", parameters));

            int index = 0;
            // A null items list saves the limits with no items.
            foreach (BuyItemLimited item in items ?? new List<BuyItemLimited>())
            {
                // Each item needs a fresh array, because PrepareCommand adds these exact
                // SqlParameter objects to each command.
                parameters = new SqlParameter[] {
                    new SqlParameter("@FIndex", SqlDbType.Int,4),
                    new SqlParameter("@FItemID", SqlDbType.Int,4),
                    new SqlParameter("@FQty", SqlDbType.Decimal) };
                // Pre-increment numbers the items from 1, so three items get FIndex 1, 2 and 3,
                // the order in which GetItems returns them.
                parameters[0].Value = ++index;
                parameters[1].Value = item.FItemID;
                parameters[2].Value = item.FQty;
                sqlParamsList.Add(new DbHelperSQL.ListSqlWithParams(
                    "insert into IC_CDPSLimitedItem(FIndex,FItemID,FQty,FDeleted) values (@FIndex,@FItemID,@FQty,0)", parameters));
            }
            // Nothing is written before this call; a failing insert also rolls back the deletes.
            DbHelperSQL.ExecuteSqlTran(sqlParamsList);
        }
    }
}
