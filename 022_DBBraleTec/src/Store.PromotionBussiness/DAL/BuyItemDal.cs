/*
 * Reads and writes the buy items of a promotion in IC_CDPSBuyItem, where a row is identified by
 * promotion id and item id. GetSaveSQL and GetDeleteSQL only build SQL text and parameters through
 * out arguments and leave executing them to the caller. GetSaveSQL does query the database to
 * choose between update and insert. Deletion is soft, setting FDeleted to 1, and reads skip rows
 * unless isnull(FDeleted,0)=0 or hasDeleted is set. GetAllIDinPackage maps item ids to the
 * packaged goods codes whose entries contain them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using Kingdee.Store.PromotionBussiness.Model;

namespace Kingdee.Store.PromotionBussiness.DAL
{
    /// <summary>
    /// 促销方案的购买商品（IC_CDPSBuyItem）
    /// </summary>
    public static class BuyItemDal
    {
        private static bool Exists(BuyItemModel model)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@FPromotionID", SqlDbType.Int,4),
					new SqlParameter("@FItemID", SqlDbType.Int,4)			};
            parameters[0].Value = model.FPromotionID;
            parameters[1].Value = model.FItemID;
            // The count includes soft-deleted rows because FDeleted is not filtered, and any
            // positive count counts as present.
            return DbHelperSQL.Exists("select count(1) from IC_CDPSBuyItem where FPromotionID=@FPromotionID and FItemID=@FItemID", parameters);
        }

        public static bool GetSaveSQL(BuyItemModel model, out string key, out SqlParameter[] paramters)
        {
            if (model == null)
            {
                throw new Exception("BuyItemModel is null!");
            }
            // An existing row, even a soft-deleted one, is revived by the update, which resets
            // FDeleted to 0, instead of getting a second row from an insert.
            if (Exists(model))
            {
                key = "update IC_CDPSBuyItem set FDeleted=0,FQty=@FQty where FPromotionID=@FPromotionID and FItemID=@FItemID";
            }
            else
            {
                key = "insert into IC_CDPSBuyItem(FPromotionID,FItemID,FQty,FDeleted) values (@FPromotionID,@FItemID,@FQty,0)";
            }
            // One set of three parameters serves both statements, because the update and the
            // insert use the same names.
            paramters = new SqlParameter[] {
                    new SqlParameter("@FPromotionID", SqlDbType.Int,4),
                    new SqlParameter("@FItemID", SqlDbType.Int,4),
                    new SqlParameter("@FQty", SqlDbType.Decimal) };
            paramters[0].Value = model.FPromotionID;
            paramters[1].Value = model.FItemID;
            paramters[2].Value = model.FQty;
            // The only return is true; failures surface as exceptions from the Exists query.
            return true;
        }

        /// <summary>
        /// 删除（设置为删除）
        /// </summary>
        public static bool GetDeleteSQL(int promotionid, out string key, out SqlParameter[] value)
        {
            // Soft-deletes every buy item of the promotion in one statement. Because Exists
            // ignores FDeleted, items saved afterwards through GetSaveSQL become updates that
            // reset FDeleted to 0, so delete-then-save leaves only the saved items active.
            key = "update IC_CDPSBuyItem set FDeleted=1 where FPromotionID=@FPromotionID";
            value = new SqlParameter[] { new SqlParameter("@FPromotionID", SqlDbType.Int, 4) };
            value[0].Value = promotionid;
            return true;
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public static BuyItemModel GetModel(int FPromotionID, int FItemID)
        {
            // The left joins keep the buy row even when t_Item or t_ICItem has no match. Name,
            // number and model then come back as DBNull and turn into empty strings through
            // ToString.
            string sql = @"select buy.FPromotionID, buy.FItemID, buy.FQty, buy.FDeleted, item.FNumber, item.FName, icitem.FModel
                            from IC_CDPSBuyItem buy left join t_Item item on buy.FItemID =item.FItemID
                            left join t_ICItem icitem on buy.FItemID =icitem.FItemID
                            where buy.FPromotionID=@FPromotionID and buy.FItemID=@FItemID and isnull(buy.FDeleted,0)=0";
            SqlParameter[] parameters = {
					new SqlParameter("@FPromotionID", SqlDbType.Int,4),
					new SqlParameter("@FItemID", SqlDbType.Int,4)			};
            parameters[0].Value = FPromotionID;
            parameters[1].Value = FItemID;
            DataTable dt = DbHelperSQL.Query(sql, parameters).Tables[0];
            // Returns null both when the row does not exist and when it is soft-deleted.
            if (dt.Rows.Count == 0)
            {
                return null;
            }
            DataRow row = dt.Rows[0];
            BuyItemModel model = new BuyItemModel();
            model.FPromotionID = Convert.ToInt32(row["FPromotionID"]);
            model.FItemID = Convert.ToInt32(row["FItemID"]);
            // A NULL quantity reads as 0, while a NULL FDeleted stays null.
            model.FQty = row.IsNull("FQty") ? 0 : Convert.ToDecimal(row["FQty"]);
            model.FDeleted = row.IsNull("FDeleted") ? (int?)null : Convert.ToInt32(row["FDeleted"]);
            model.FItemName = row["FName"].ToString();
            model.FItemNumber = row["FNumber"].ToString();
            model.FModel = row["FModel"].ToString();
            return model;
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public static DataSet GetList(string strWhere, bool hasDeleted = false)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select FPromotionID,FItemID,FQty,FDeleted FROM IC_CDPSBuyItem where 1=1 ");
            // strWhere is appended unchanged after And. An empty string adds no condition, and a
            // null one throws when Length is read.
            if (strWhere.Length > 0)
            {
                strSql.Append(" And " + strWhere);
            }
            // Passing hasDeleted as true also returns soft-deleted rows.
            if (!hasDeleted)
            {
                strSql.Append(" And isnull(FDeleted,0)=0");
            }
            return DbHelperSQL.Query(strSql.ToString());
        }

        /// <summary>
        /// 查出所有包含这些商品的套装商品
        /// </summary>
        public static List<int> GetAllIDinPackage(List<int> items)
        {
            List<int> result = new List<int>();
            // Returns an empty list without querying, since an in () with no values is not valid
            // SQL.
            if (items.Count == 0)
            {
                return result;
            }
            // The ids are joined into the IN list, so [3,7] gives in (3,7). distinct ensures a
            // package matching several of the ids is listed once.
            string sql = string.Format(@"select distinct t2.FGoodsCode from t_PackagedGoodsEntry t1
                inner join t_PackagedGoods t2 on t1.FID =t2.FID where t1.FItemID in ({0})", string.Join(",", items));
            foreach (DataRow dr in DbHelperSQL.Query(sql).Tables[0].Rows)
            {
                result.Add(Convert.ToInt32(dr[0]));
            }
            return result;
        }
    }
}
