/*
 * Builds and runs SQL for promotion rows in IC_CDPSPromotion and their buy-item, gift-item and
 * discount-rule child rows. GetSaveSql does not run its statements: it appends an insert or update
 * for the promotion, then a delete-and-reinsert for each child list, to the list the caller passes
 * in. The one exception is allocating a new ID through GetNewPromotionID, which writes to the
 * IC_CDPSGetSoloID counter table straight away. On the read side, GetModel and GetList hide
 * soft-deleted rows, and DataRowToModel fills in the child lists with further queries.
 * GetDeleteSQL soft-deletes by setting FDeleted=1 on every promotion of an activity.
 */
using System;
using Kingdee.Store.PromotionBussiness.Model;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Collections.Generic;

namespace Kingdee.Store.PromotionBussiness.DAL
{
    /// <summary>
    /// 数据访问类:IC_CDPSPromotion
    /// </summary>
    public static class PromotionDal
    {
        /// <summary>
        /// 得到最大ID
        /// </summary>
        private static int GetNewPromotionID()
        {
            // The candidate ID comes from DbHelperSQL.GetMaxID over FPromotionID in the
            // IC_CDPSGetSoloID counter table.
            int newPromotionID = DbHelperSQL.GetMaxID("FPromotionID", "IC_CDPSGetSoloID");

            // When the candidate is already used in IC_CDPSPromotion, it is written to the counter
            // table and a fresh candidate is requested. The recursion ends only once GetMaxID
            // yields an ID that no promotion row has yet.
            if (Exists(newPromotionID))
            {
                // The counter table holds at most one value. If any row exists, every row is
                // updated; otherwise one row is inserted.
                DbHelperSQL.ExecuteSql(
                    @"if Exists(select * from IC_CDPSGetSoloID)
	                                    update IC_CDPSGetSoloID set FPromotionID=" + newPromotionID + @"
                                    else
	                                    insert into IC_CDPSGetSoloID (FPromotionID) values (" + newPromotionID + @")");
                newPromotionID = GetNewPromotionID();
            }
            // The chosen ID is recorded immediately through ExecuteSql, not through the caller's
            // statement list, so the counter has already moved on before the caller runs its
            // batch.
            DbHelperSQL.ExecuteSql(
                @"if Exists(select * from IC_CDPSGetSoloID)
	                                    update IC_CDPSGetSoloID set FPromotionID=" + newPromotionID + @"
                                    else
	                                    insert into IC_CDPSGetSoloID (FPromotionID) values (" + newPromotionID + @")");
            return newPromotionID;
        }

        /// <summary>
        /// 是否存在该记录
        /// </summary>
        private static bool Exists(int FPromotionID)
        {
            // Rows are counted without any FDeleted filter, so a soft-deleted promotion still
            // counts as existing.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from IC_CDPSPromotion");
            strSql.Append(" where FPromotionID=@FPromotionID ");
            SqlParameter[] parameters = {
					new SqlParameter("@FPromotionID", SqlDbType.Int,4)	};
            parameters[0].Value = FPromotionID;
            return DbHelperSQL.Exists(strSql.ToString(), parameters);
        }

        /// <summary>
        /// Always returns true when it returns. Any exception is thrown again as a plain Exception
        /// that carries only the original message.
        /// </summary>
        private static bool GetAddSQL(PromotionModel model, out string strsql, out SqlParameter[] param)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("insert into IC_CDPSPromotion(");
                strSql.Append("FPromotionID,FActivityID,FAmount,FDescription,FGiftTypeID,FGiftModeID,FGiftDouble,FGiftPackage,");
                strSql.Append("FDeleted,FBuyTypeCount,FGiftTypeCount,FCompoundMode,FGiftAdditionCount,FPointTypeID,FPointTypeCount)");
                strSql.Append(" values (");
                strSql.Append("@FPromotionID,@FActivityID,@FAmount,@FDescription,@FGiftTypeID,@FGiftModeID,@FGiftDouble,@FGiftPackage,");
                strSql.Append("@FDeleted,@FBuyTypeCount,@FGiftTypeCount,@FCompoundMode,@FGiftAdditionCount,@FPointTypeID,@FPointTypeCount)");
                SqlParameter[] parameters = {
					new SqlParameter("@FPromotionID", SqlDbType.Int,4),
					new SqlParameter("@FActivityID", SqlDbType.Int,4),
					new SqlParameter("@FAmount", SqlDbType.Decimal,9),
					new SqlParameter("@FDescription", SqlDbType.NVarChar,-1),
					new SqlParameter("@FGiftTypeID", SqlDbType.SmallInt,2),
					new SqlParameter("@FGiftModeID", SqlDbType.SmallInt,2),
					new SqlParameter("@FGiftDouble", SqlDbType.SmallInt,2),
					new SqlParameter("@FGiftPackage", SqlDbType.SmallInt,2),                    
                    new SqlParameter("@FDeleted", SqlDbType.SmallInt,2),
                    new SqlParameter("@FBuyTypeCount", SqlDbType.Int,4),
                    new SqlParameter("@FGiftTypeCount", SqlDbType.Int,4),
                    new SqlParameter("@FCompoundMode", SqlDbType.SmallInt,4),
                    new SqlParameter("@FGiftAdditionCount", SqlDbType.Int,4),
                    new SqlParameter("@FPointTypeID",SqlDbType.SmallInt,2),
                    new SqlParameter("@FPointTypeCount",SqlDbType.Int,4)};
                // Each index must match the position in the parameter array above. Values are
                // bound to SQL by parameter name, so the order of the array only matters for these
                // assignments.
                parameters[0].Value = model.FPromotionID;
                parameters[1].Value = model.FActivityID;
                parameters[2].Value = model.FAmount;
                parameters[3].Value = model.FDescription;
                parameters[4].Value = model.FGiftTypeID;
                parameters[5].Value = model.FGiftModeID;
                parameters[6].Value = model.FGiftDouble;
                parameters[7].Value = model.FGiftPackage;
                parameters[8].Value = model.FDeleted;
                parameters[9].Value = model.FBuyTypeCount;
                parameters[10].Value = model.FGiftTypeCount;
                parameters[11].Value = model.FCompoundMode;
                parameters[12].Value = model.FGiftAdditionCount;
                // The FPointTypeID column takes model.FPointType, and the FPointTypeCount column
                // takes model.FPoints.
                parameters[13].Value = model.FPointType;
                parameters[14].Value = model.FPoints;
                strsql = strSql.ToString();
                param = parameters;
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Updates every column except FActivityID and FPromotionID, finding the row by
        /// FPromotionID. It always returns true, and rethrows errors with only their message.
        /// </summary>
        private static bool GetUpdateSQL(PromotionModel model, out string strsql, out SqlParameter[] param)
        {
            try
            {

                StringBuilder strSql = new StringBuilder();
                strSql.Append("update IC_CDPSPromotion set ");
                strSql.Append("FAmount=@FAmount,FDescription=@FDescription,");
                strSql.Append("FGiftTypeID=@FGiftTypeID,FGiftModeID=@FGiftModeID,");
                strSql.Append("FGiftDouble=@FGiftDouble,FGiftPackage=@FGiftPackage,");
                strSql.Append("FBuyTypeCount=@FBuyTypeCount,FGiftTypeCount=@FGiftTypeCount,");
                strSql.Append("FDeleted=@FDeleted,");
                strSql.Append("FCompoundMode=@FCompoundMode,FGiftAdditionCount=@FGiftAdditionCount,");
                strSql.Append("FPointTypeID=@FPointTypeID, FPointTypeCount=@FPointTypeCount");
                strSql.Append(" where FPromotionID=@FPromotionID ");
                // The order of this array differs from the insert's array, so the indexes below
                // have their own meaning. For example, index 8 is FDeleted here but FPromotionID
                // is index 11.
                SqlParameter[] parameters = {
					new SqlParameter("@FAmount", SqlDbType.Decimal,9),
					new SqlParameter("@FDescription", SqlDbType.NVarChar,-1),
					new SqlParameter("@FGiftTypeID", SqlDbType.SmallInt,2),
					new SqlParameter("@FGiftModeID", SqlDbType.SmallInt,2),
					new SqlParameter("@FGiftDouble", SqlDbType.SmallInt,2),
					new SqlParameter("@FGiftPackage", SqlDbType.SmallInt,2),
					new SqlParameter("@FBuyTypeCount", SqlDbType.Int,4),
					new SqlParameter("@FGiftTypeCount", SqlDbType.Int,4),
					new SqlParameter("@FDeleted", SqlDbType.Int,4),                  
                    new SqlParameter("@FCompoundMode", SqlDbType.SmallInt,4),
                    new SqlParameter("@FGiftAdditionCount", SqlDbType.Int,4),
                    new SqlParameter("@FPromotionID", SqlDbType.Int,4),
                    new SqlParameter("@FPointTypeID",SqlDbType.SmallInt,2),
                    new SqlParameter("@FPointTypeCount",SqlDbType.Int,4)};
                parameters[0].Value = model.FAmount;
                parameters[1].Value = model.FDescription;
                parameters[2].Value = model.FGiftTypeID;
                parameters[3].Value = model.FGiftModeID;
                parameters[4].Value = model.FGiftDouble;
                parameters[5].Value = model.FGiftPackage;
                parameters[6].Value = model.FBuyTypeCount;
                parameters[7].Value = model.FGiftTypeCount;
                parameters[8].Value = model.FDeleted;
                parameters[9].Value = model.FCompoundMode;
                parameters[10].Value = model.FGiftAdditionCount;
                // FPromotionID at index 11 feeds only the where clause.
                parameters[11].Value = model.FPromotionID;
                parameters[12].Value = model.FPointType;
                parameters[13].Value = model.FPoints;
                strsql = strSql.ToString();
                param = parameters;
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        private static PromotionModel DataRowToModel(DataRow row)
        {
            // A null row gives a model with default values. The row must still contain every
            // column read below, because indexing a missing column throws. Rows from GetList and
            // from GetModel's select * both contain them.
            PromotionModel model = new PromotionModel();
            if (row != null)
            {
                // DBNull.ToString() is "", so a NULL column leaves the model's default value in
                // place instead of reaching int.Parse.
                if (row["FPromotionID"] != null && row["FPromotionID"].ToString() != "")
                {
                    model.FPromotionID = int.Parse(row["FPromotionID"].ToString());
                }
                if (row["FActivityID"] != null && row["FActivityID"].ToString() != "")
                {
                    model.FActivityID = int.Parse(row["FActivityID"].ToString());
                }
                if (row["FAmount"] != null && row["FAmount"].ToString() != "")
                {
                    model.FAmount = decimal.Parse(row["FAmount"].ToString());
                }
                // FDescription has no empty check, so a NULL description becomes "" rather than
                // staying at its default.
                if (row["FDescription"] != null)
                {
                    model.FDescription = row["FDescription"].ToString();
                }
                if (row["FGiftTypeID"] != null && row["FGiftTypeID"].ToString() != "")
                {
                    model.FGiftTypeID = int.Parse(row["FGiftTypeID"].ToString());
                }
                if (row["FGiftModeID"] != null && row["FGiftModeID"].ToString() != "")
                {
                    model.FGiftModeID = int.Parse(row["FGiftModeID"].ToString());
                }
                if (row["FGiftDouble"] != null && row["FGiftDouble"].ToString() != "")
                {
                    model.FGiftDouble = int.Parse(row["FGiftDouble"].ToString());
                }
                if (row["FGiftPackage"] != null && row["FGiftPackage"].ToString() != "")
                {
                    model.FGiftPackage = int.Parse(row["FGiftPackage"].ToString());
                }
                if (row["FBuyTypeCount"] != null && row["FBuyTypeCount"].ToString() != "")
                {
                    model.FBuyTypeCount = int.Parse(row["FBuyTypeCount"].ToString());
                }
                if (row["FGiftTypeCount"] != null && row["FGiftTypeCount"].ToString() != "")
                {
                    model.FGiftTypeCount = int.Parse(row["FGiftTypeCount"].ToString());
                }
                if (row["FDeleted"] != null && row["FDeleted"].ToString() != "")
                {
                    model.FDeleted = int.Parse(row["FDeleted"].ToString());
                }
                if (row["FCompoundMode"] != null && row["FCompoundMode"].ToString() != "")
                {
                    model.FCompoundMode = int.Parse(row["FCompoundMode"].ToString());
                }
                if (row["FGiftAdditionCount"] != null && row["FGiftAdditionCount"].ToString() != "")
                {
                    model.FGiftAdditionCount = int.Parse(row["FGiftAdditionCount"].ToString());
                }
                if (row["FPointTypeID"] != null && row["FPointTypeID"].ToString() != "")
                {
                    model.FPointType = int.Parse(row["FPointTypeID"].ToString());
                }
                if (row["FPointTypeCount"] != null && row["FPointTypeCount"].ToString() != "")
                {
                    model.FPoints = int.Parse(row["FPointTypeCount"].ToString());
                }

                // The filter is built by text concatenation, but only from a parsed int. This call
                // throws if FPromotionID is NULL.
                DataTable dtEntry = BuyItemDal.GetList("FPromotionID =" + int.Parse(row["FPromotionID"].ToString()), false).Tables[0];
                List<BuyItemModel> entryCollection = new List<BuyItemModel>();
                foreach (DataRow entryModel in dtEntry.Rows)
                {
                    // Each child is loaded again by its key after the list query. A promotion with
                    // three buy items therefore costs one list query plus three model queries.
                    BuyItemModel ItemModel = BuyItemDal.GetModel(int.Parse(entryModel["FPromotionID"].ToString()), int.Parse(entryModel["FItemID"].ToString()));
                    entryCollection.Add(ItemModel);
                }
                model.BuyItems = entryCollection;

                dtEntry = GiftItemDal.GetList("FPromotionID =" + int.Parse(row["FPromotionID"].ToString()), false).Tables[0];
                List<GiftItemModel> entryguiftCollection = new List<GiftItemModel>();
                foreach (DataRow entryModel in dtEntry.Rows)
                {
                    GiftItemModel guiftitemModel = GiftItemDal.GetModel(int.Parse(entryModel["FPromotionID"].ToString()), int.Parse(entryModel["FItemID"].ToString()));
                    entryguiftCollection.Add(guiftitemModel);
                }
                model.GiftItems = entryguiftCollection;

                dtEntry = DiscountGiftRuleDal.GetList("FPromotionID =" + int.Parse(row["FPromotionID"].ToString()), false).Tables[0];
                List<DiscountGiftRuleModel> entrydiscouList = new List<DiscountGiftRuleModel>();
                foreach (DataRow entryModel in dtEntry.Rows)
                {
                    // Discount rules are keyed by promotion and FVIPLevel, not by FItemID.
                    DiscountGiftRuleModel discountgiftruleModel = DiscountGiftRuleDal.GetModel(int.Parse(entryModel["FPromotionID"].ToString()), int.Parse(entryModel["FVIPLevel"].ToString()));
                    entrydiscouList.Add(discountgiftruleModel);
                }
                model.Discounts = entrydiscouList;
            }
            return model;
        }

        /// <summary>
        /// 保存动作（按类型，如果存在则更新，不存在则添加）
        /// </summary>
        public static bool GetSaveSql(PromotionModel promotion, ref List<DbHelperSQL.ListSqlWithParams> SQLStringList)
        {
            try
            {
                if (!promotion.HasChanged)
                {
                    return true;
                }
                string strsql;
                SqlParameter[] T_parameter = null;

                // A promotion whose ID is zero or negative, or is not found in the table, is
                // inserted under a newly allocated ID. For example, a model carrying ID 57 that
                // has no row gets a new ID rather than 57. The model's FPromotionID is
                // overwritten, so the caller sees the new ID afterwards.
                if (!Exists(promotion.FPromotionID) || promotion.FPromotionID <= 0)
                {
                    promotion.FPromotionID = GetNewPromotionID();
                    GetAddSQL(promotion, out strsql, out T_parameter);
                    SQLStringList.Add(new DbHelperSQL.ListSqlWithParams(strsql, T_parameter));
                }
                else
                {
                    GetUpdateSQL(promotion, out strsql, out T_parameter);
                    SQLStringList.Add(new DbHelperSQL.ListSqlWithParams(strsql, T_parameter));
                }

                // Count is never negative, so any non-null list, even an empty one, replaces the
                // stored children: a delete is queued first, then one save per entry. A null list
                // leaves the stored children untouched.
                if (promotion.BuyItems != null && promotion.BuyItems.Count >= 0)
                {
                    BuyItemDal.GetDeleteSQL(promotion.FPromotionID, out strsql, out T_parameter);
                    SQLStringList.Add(new DbHelperSQL.ListSqlWithParams(strsql, T_parameter));
                    foreach (var entry in promotion.BuyItems)
                    {
                        // Each child is stamped with the promotion's ID before its SQL is built,
                        // so children follow a newly allocated ID.
                        entry.FPromotionID = promotion.FPromotionID;
                        BuyItemDal.GetSaveSQL(entry, out strsql, out T_parameter);
                        SQLStringList.Add(new DbHelperSQL.ListSqlWithParams(strsql, T_parameter));
                    }
                }
                if (promotion.GiftItems != null && promotion.GiftItems.Count >= 0)
                {
                    GiftItemDal.GetDeleteSQL(promotion.FPromotionID, out strsql, out T_parameter);
                    SQLStringList.Add(new DbHelperSQL.ListSqlWithParams(strsql, T_parameter));

                    foreach (var entry in promotion.GiftItems)
                    {
                        entry.FPromotionID = promotion.FPromotionID;
                        GiftItemDal.GetSaveSQL(entry, out strsql, out T_parameter);
                        SQLStringList.Add(new DbHelperSQL.ListSqlWithParams(strsql, T_parameter));
                    }
                }

                if (promotion.Discounts != null && promotion.Discounts.Count >= 0)
                {
                    DiscountGiftRuleDal.GetDeleteSQL(promotion.FPromotionID, out strsql, out T_parameter);
                    SQLStringList.Add(new DbHelperSQL.ListSqlWithParams(strsql, T_parameter));

                    foreach (var entry in promotion.Discounts)
                    {
                        entry.FPromotionID = promotion.FPromotionID;
                        DiscountGiftRuleDal.GetSaveSQL(entry, out strsql, out T_parameter);
                        SQLStringList.Add(new DbHelperSQL.ListSqlWithParams(strsql, T_parameter));
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 获取撤销（设置为删除）传SQL
        /// </summary>
        public static bool GetDeleteSQL(int activityid, out string key, out SqlParameter[] value)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                // This marks every promotion row of the activity as deleted, and touches no child
                // rows. Once FDeleted is 1, GetModel and GetList's default filter stop returning
                // those rows.
                strSql.Append("update IC_CDPSPromotion set FDeleted=1");
                strSql.Append(" where FActivityID=@FActivityID ");
                SqlParameter[] parameters = { new SqlParameter("@FActivityID", SqlDbType.Int, 4) };
                parameters[0].Value = activityid;

                key = strSql.ToString();
                value = parameters;
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 获取线下促销动作
        /// </summary>
        public static PromotionModel GetModel(int FPromotionID)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select  * from IC_CDPSPromotion ");
            // isnull treats a NULL FDeleted as 0, so rows that have never been flagged are
            // returned.
            strSql.Append(" where FPromotionID=@FPromotionID and isnull(FDeleted,0)=0");
            SqlParameter[] parameters = {
					new SqlParameter("@FPromotionID", SqlDbType.Int,4)			};
            parameters[0].Value = FPromotionID;

            PromotionModel model = new PromotionModel();
            DataSet ds = DbHelperSQL.Query(strSql.ToString(), parameters);
            if (ds.Tables[0].Rows.Count > 0)
            {
                return DataRowToModel(ds.Tables[0].Rows[0]);
            }

            // Returns null when no live row has this ID, including when the row exists but is
            // soft-deleted.
            return null;
        }

        /// <summary>
        /// 获取列表
        /// </summary>
        public static DataSet GetList(string strWhere, bool hasDeleted = false)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select FPromotionID,FActivityID,FAmount,FDescription,FGiftTypeID,FGiftModeID,FGiftDouble,FGiftPackage,");
            strSql.Append("FDeleted,FBuyTypeCount,FGiftTypeCount,FCompoundMode,FGiftAdditionCount,FPointTypeID,FPointTypeCount");
            strSql.Append(" FROM IC_CDPSPromotion where 1=1 ");
            // strWhere is appended as raw SQL text, so it must be a valid condition. For example,
            // "FActivityID=5" yields "where 1=1  And FActivityID=5 And isnull(FDeleted,0)=0".
            if (strWhere.Length > 0)
            {
                strWhere = " And " + strWhere;
            }
            // Passing hasDeleted = true drops the filter and returns soft-deleted promotions as
            // well.
            if (!hasDeleted)
            {
                strWhere += " And isnull(FDeleted,0)=0";
            }
            strSql.Append(strWhere);

            return DbHelperSQL.Query(strSql.ToString());
        }

        /// <summary>
        /// 查询会员积分系统开关
        /// </summary>
        /// <returns></returns>
        public static bool GetBPoints()
        {
            bool FMemPoints = false;
            // Reads the POS setting PromotionMCGetPoint from t_SystemProfile.
            DataSet dsFlag = DbHelperSQL.Query("select FValue from t_SystemProfile where FCategory ='POS' and FKey='PromotionMCGetPoint'");
            if (dsFlag == null || dsFlag.Tables[0].Rows.Count == 0)
            {
                FMemPoints = false;
            }
            else
            {
                // The switch is on only when the first row's FValue is exactly the text "1". A
                // missing row counts as off.
                FMemPoints = dsFlag.Tables[0].Rows[0][0].ToString() == "1";
            }
            return FMemPoints;
        }
    }
}
