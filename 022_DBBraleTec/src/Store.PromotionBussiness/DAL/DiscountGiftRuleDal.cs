/*
 * Reads and writes the discount rules of a promotion per member level in IC_CDPSDiscountGiftRule,
 * with one row per promotion id and FVIPLevel pair. GetSaveSQL queries first to choose between
 * update and insert, then hands back SQL and parameters through out arguments without executing
 * them. GetDeleteSQL does the same for a soft delete that sets FDeleted=1. GetModel and GetList
 * read only rows where isnull(FDeleted,0)=0, unless hasDeleted is set.
 */
using System;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using Kingdee.Store.PromotionBussiness.Model;

namespace Kingdee.Store.PromotionBussiness.DAL
{
    /// <summary>
    /// 促销方案按会员等级的折扣规则（IC_CDPSDiscountGiftRule）
    /// </summary>
    public static class DiscountGiftRuleDal
    {
        private static bool Exists(DiscountGiftRuleModel model)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@FPromotionID", SqlDbType.Int,4),
					new SqlParameter("@FVIPLevel", SqlDbType.Int,4)			};
            parameters[0].Value = model.FPromotionID;
            parameters[1].Value = model.FVIPLevel;
            // Soft-deleted rows are counted too, so a level that was removed and is saved again is
            // revived by the update instead of being inserted a second time.
            return DbHelperSQL.Exists("select count(1) from IC_CDPSDiscountGiftRule where FPromotionID=@FPromotionID and FVIPLevel=@FVIPLevel", parameters);
        }

        public static bool GetSaveSQL(DiscountGiftRuleModel model, out string key, out SqlParameter[] paramters)
        {
            if (model == null)
            {
                throw new Exception("DiscountGiftRuleModel is null!");
            }
            if (Exists(model))
            {
                // The update also sets FDeleted back to 0, restoring a rule that GetDeleteSQL had
                // marked deleted.
                key = @"update IC_CDPSDiscountGiftRule set FDeleted=0,FGiftDiscountType=@FGiftDiscountType,FGiftValue=@FGiftValue
                        where FPromotionID=@FPromotionID and FVIPLevel=@FVIPLevel";
            }
            else
            {
                key = @"insert into IC_CDPSDiscountGiftRule(FPromotionID,FVIPLevel,FGiftDiscountType,FGiftValue,FDeleted)
                        values (@FPromotionID,@FVIPLevel,@FGiftDiscountType,@FGiftValue,0)";
            }
            paramters = new SqlParameter[] {
                    new SqlParameter("@FPromotionID", SqlDbType.Int,4),
                    new SqlParameter("@FVIPLevel", SqlDbType.Int,4),
                    new SqlParameter("@FGiftDiscountType", SqlDbType.SmallInt,2),
                    new SqlParameter("@FGiftValue", SqlDbType.Decimal) };
            paramters[0].Value = model.FPromotionID;
            paramters[1].Value = model.FVIPLevel;
            paramters[2].Value = model.FGiftDiscountType;
            paramters[3].Value = model.FGiftValue;
            // Returns true on every path that does not throw.
            return true;
        }

        /// <summary>
        /// 删除（设置为删除）
        /// </summary>
        public static bool GetDeleteSQL(int promotionid, out string key, out SqlParameter[] value)
        {
            // Soft-deletes the rules of every level of the promotion at once. Rules saved
            // afterwards through GetSaveSQL turn into updates that clear FDeleted again.
            key = "update IC_CDPSDiscountGiftRule set FDeleted=1 where FPromotionID=@FPromotionID";
            value = new SqlParameter[] { new SqlParameter("@FPromotionID", SqlDbType.Int, 4) };
            value[0].Value = promotionid;
            return true;
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public static DiscountGiftRuleModel GetModel(int FPromotionID, int FVIPLevel)
        {
            // Returns null both when no rule exists and when the rule is soft-deleted.
            string sql = @"select FPromotionID,FVIPLevel,FGiftDiscountType,FGiftValue,FDeleted from IC_CDPSDiscountGiftRule
                            where FPromotionID=@FPromotionID and FVIPLevel=@FVIPLevel and isnull(FDeleted,0)=0";
            SqlParameter[] parameters = {
					new SqlParameter("@FPromotionID", SqlDbType.Int,4),
					new SqlParameter("@FVIPLevel", SqlDbType.Int,4)			};
            parameters[0].Value = FPromotionID;
            parameters[1].Value = FVIPLevel;
            DataTable dt = DbHelperSQL.Query(sql, parameters).Tables[0];
            if (dt.Rows.Count == 0)
            {
                return null;
            }
            DataRow row = dt.Rows[0];
            DiscountGiftRuleModel model = new DiscountGiftRuleModel();
            model.FPromotionID = Convert.ToInt32(row["FPromotionID"]);
            model.FVIPLevel = Convert.ToInt32(row["FVIPLevel"]);
            // A NULL type or value reads as 0, while FDeleted stays nullable.
            model.FGiftDiscountType = row.IsNull("FGiftDiscountType") ? 0 : Convert.ToInt32(row["FGiftDiscountType"]);
            model.FGiftValue = row.IsNull("FGiftValue") ? 0 : Convert.ToDecimal(row["FGiftValue"]);
            model.FDeleted = row.IsNull("FDeleted") ? (int?)null : Convert.ToInt32(row["FDeleted"]);
            return model;
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public static DataSet GetList(string strWhere, bool hasDeleted = false)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select FPromotionID,FVIPLevel,FGiftDiscountType,FGiftValue,FDeleted FROM IC_CDPSDiscountGiftRule where 1=1 ");
            // strWhere is appended unchanged after And; an empty string adds no condition.
            if (strWhere.Length > 0)
            {
                strSql.Append(" And " + strWhere);
            }
            // Soft-deleted rules are left out by default; hasDeleted true includes them.
            if (!hasDeleted)
            {
                strSql.Append(" And isnull(FDeleted,0)=0");
            }
            return DbHelperSQL.Query(strSql.ToString());
        }
    }
}
