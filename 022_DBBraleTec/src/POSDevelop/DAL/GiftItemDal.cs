/*
 * Builds parameterised SQL for saving and soft-deleting a promotion's gift items in
 * IC_CDPSGiftItem, and reads gift rows back with item and unit details. The save and delete
 * methods do not execute anything: they return the SQL text and parameters through out arguments
 * for the caller to run. Saving first runs an existence check keyed by promotion and item, then
 * builds either an update or an insert. Both builders resolve the unit ID inside the SQL from a
 * unit name and the item's unit group. Unit-name lists are cached per item in a static dictionary,
 * and GetQty works out the remaining gift quantity from FSum minus quantities already on web order
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using Kingdee.Store.PromotionBussiness.Model;

namespace Kingdee.Store.PromotionBussiness.DAL
{
    public static class GiftItemDal
    {
        /// <summary>
        /// Unit names keyed by item ID, filled lazily by GetUnitByGiftItemID. Nothing here removes
        /// entries, so a list stays cached for the life of the process once it is stored.
        /// </summary>
        private static Dictionary<int, List<string>> _giftunits;

        /// <summary>
        /// 是否存在该记录
        /// </summary>
        private static bool Exists(GiftItemModel model)
        {
            // Counts rows for this promotion and item without filtering on FDeleted. A
            // soft-deleted row is therefore still found, and saving that item again goes through
            // the update path instead of inserting a second row.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from IC_CDPSGiftItem");
            strSql.Append(" where FPromotionID=@FPromotionID and FItemID=@FItemID  ");
            SqlParameter[] parameters = {
					new SqlParameter("@FPromotionID", SqlDbType.Int,4),
					new SqlParameter("@FItemID", SqlDbType.Int,4)			};
            parameters[0].Value = model.FPromotionID;
            parameters[1].Value = model.FItemID;
            
            return DbHelperSQL.Exists(strSql.ToString(), parameters);
        }

        ///<summary>
        ///写入新增赠品信息语句
        /// </summary>  
        private static bool GetAddSQL(GiftItemModel model, out string key, out SqlParameter[] value)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                // The batch looks up the item's unit group, then the unit in that group whose name
                // equals @FName. If no unit matches, @UnitID keeps its declared NULL, and that
                // NULL is what gets written to FUnitID.
                strSql.Append(@"DECLARE @GroupID INT
                                DECLARE @UnitID INT
                                select @GroupID = FUnitGroupID from t_icitem where t_icitem.FItemID = @FItemID

                                select @UnitID = FMeasureUnitID from t_MeasureUnit 
                                where FName=@FName and t_MeasureUnit.FUnitGroupID = @GroupID ");
                strSql.Append("insert into IC_CDPSGiftItem(");
                strSql.Append("FPromotionID,FItemID,FQty,FSum,FIndex,FDeleted,FUnitID,FAdditionBase)");
                strSql.Append(" values (");
                strSql.Append("@FPromotionID,@FItemID,@FQty,@FSum,@FIndex,@FDeleted,");
                strSql.Append("@UnitID,@FAdditionBase)");

                // @FName carries model.FUnit, the unit name, and is used only by the lookup.
                // @UnitID is a T-SQL variable set by the batch, not one of these eight parameters.
                SqlParameter[] parameters = new SqlParameter[8];
                parameters[0] = new SqlParameter("@FPromotionID", SqlDbType.Int, 4);
                parameters[1] = new SqlParameter("@FItemID", SqlDbType.Int, 4);
                parameters[2] = new SqlParameter("@FQty", SqlDbType.Int, 4);
                parameters[3] = new SqlParameter("@FSum", SqlDbType.Int, 4);
                parameters[4] = new SqlParameter("@FIndex", SqlDbType.Int, 4);
                parameters[5] = new SqlParameter("@FDeleted", SqlDbType.SmallInt, 2);
                parameters[6] = new SqlParameter("@FName", SqlDbType.NVarChar, 50);
                parameters[7] = new SqlParameter("@FAdditionBase", SqlDbType.SmallInt, 2);

                parameters[0].Value = model.FPromotionID;
                parameters[1].Value = model.FItemID;
                parameters[2].Value = model.FQty;
                parameters[3].Value = model.FSum;
                parameters[4].Value = model.FIndex;
                parameters[5].Value = model.FDeleted;
                parameters[6].Value = model.FUnit;
                if (model.FAdditionBase.HasValue)
                {
                    parameters[7].Value = model.FAdditionBase;
                }
                else
                {
                    parameters[7].Value = null;
                }
                // The method returns true whenever it does not throw; the real results are the out
                // values.
                key = strSql.ToString();
                value = parameters;
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        ///<summary>
        ///写入更新赠品信息语句
        /// </summary>  
        private static bool GetUpdateSQL(GiftItemModel model, out string key, out SqlParameter[] value)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append(@"DECLARE @GroupID INT
                                DECLARE @UnitID INT
                                select @GroupID = FUnitGroupID from t_icitem where t_icitem.FItemID = @FItemID
                                select @UnitID = FMeasureUnitID from t_MeasureUnit 
                                where FName=@FName and t_MeasureUnit.FUnitGroupID = @GroupID ");
                // Setting FDeleted=0 here means saving an item that GetDeleteSQL soft-deleted
                // makes it active again. The unit lookup works the same way as in GetAddSQL.
                strSql.Append("update IC_CDPSGiftItem set FDeleted=0 ");
                strSql.Append(",FQty=@FQty,FSum=@FSum,FIndex=@FIndex,FUnitID=@UnitID ");
                strSql.Append(",FAdditionBase=@FAdditionBase");
                strSql.Append(" where FPromotionID=@FPromotionID and FItemID=@FItemID");
                // The order here differs from the insert builder. Values below are assigned by
                // index, so this array and those assignments must change together.
                SqlParameter[] parameters = {
					new SqlParameter("@FQty", SqlDbType.Int,4),
					new SqlParameter("@FSum", SqlDbType.Int,4),
					new SqlParameter("@FIndex", SqlDbType.Int,4),
					new SqlParameter("@FPromotionID", SqlDbType.Int,4),
					new SqlParameter("@FItemID", SqlDbType.Int,4),
                    new SqlParameter("@FName", SqlDbType.NVarChar,50),
                    new SqlParameter("@FAdditionBase", SqlDbType.SmallInt,2)
                    };
                parameters[0].Value = model.FQty;
                parameters[1].Value = model.FSum;
                parameters[2].Value = model.FIndex;
                parameters[3].Value = model.FPromotionID;
                parameters[4].Value = model.FItemID;
                parameters[5].Value = model.FUnit;
                if (model.FAdditionBase.HasValue)
                {
                    parameters[6].Value = model.FAdditionBase;
                }
                else
                {
                    parameters[6].Value = null;
                }
                key = strSql.ToString();
                value = parameters;
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        ///<summary>
        ///得到满赠对象实体
        /// </summary>  
        private static GiftItemModel DataRowToModel(DataRow row)
        {
            // A null row yields a model with only default values. Otherwise each column is copied
            // only when it has content, and the property keeps its default when it does not.
            var model = new GiftItemModel();
            if (row != null)
            {
                // A database NULL comes back as DBNull, whose ToString() is empty, so the
                // empty-string test skips NULL columns. Every named column must still exist in the
                // row, or the indexer throws.
                if (row["FPromotionID"] != null && row["FPromotionID"].ToString() != "")
                {
                    model.FPromotionID = int.Parse(row["FPromotionID"].ToString());
                }
                if (row["FItemID"] != null && row["FItemID"].ToString() != "")
                {
                    model.FItemID = int.Parse(row["FItemID"].ToString());
                }
                // FQty is read through decimal and cast to int, so the fraction is dropped: 3.75
                // becomes 3.
                if (row["FQty"] != null && row["FQty"].ToString() != "")
                {
                    /*
                     * 05-31明确修改意见 
                     * 满赠的具体商品考虑数量为整数就行。合并的时候数量小数点后面的不合并，只取整数部分，赠品确认时也一样。
                    */    
                    model.FQty = (Int32) Convert.ToDecimal(row["FQty"].ToString());
                }
                // FUnitName is the alias GetModel gives the unit's FName, while FName below is the
                // item's name from t_Item. Only rows shaped like GetModel's result fit this
                // method; GetList's columns lack FUnitName, FName, FNumber and FModel.
                if (row["FUnitName"] != null && row["FUnitName"].ToString() != "")
                {
                    model.FUnit = row["FUnitName"].ToString();
                }
                if (row["FSum"] != null && row["FSum"].ToString() != "")
                {
                    model.FSum = int.Parse(row["FSum"].ToString());
                }
                if (row["FIndex"] != null && row["FIndex"].ToString() != "")
                {
                    model.FIndex = int.Parse(row["FIndex"].ToString());
                }
                if (row["FDeleted"] != null && row["FDeleted"].ToString() != "")
                {
                    model.FDeleted = int.Parse(row["FDeleted"].ToString());
                }
                //此两项是商品档案中的名称和编码
                if (row["FName"] != null && row["FName"].ToString() != "")
                {
                    model.FItemName = row["FName"].ToString();
                }
                if (row["FNumber"] != null && row["FNumber"].ToString() != "")
                {
                    model.FItemNumber = row["FNumber"].ToString();
                }
                if (row["FModel"] != null && row["FModel"].ToString() != "")
                {
                    model.FModel = row["FModel"].ToString();
                }
                if (row["FAdditionBase"] != null && row["FAdditionBase"].ToString() != "")
                {
                    model.FAdditionBase = int.Parse(row["FAdditionBase"].ToString());
                }
            }
            return model;
        }

        /// <summary>
        /// Returns every unit in the item's unit group whose FConversation is 1, or null when none
        /// match. fItemID must parse as an int.
        /// </summary>
        private static DataTable GetUnits(string fItemID)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select FMeasureUnitID, t_MeasureUnit.FName from t_MeasureUnit");
            strSql.Append(" left join t_ICItem on t_MeasureUnit.FUnitGroupID = t_ICItem.FUnitGroupID");
            strSql.Append(" where t_ICItem.FItemID=@FItemID and t_MeasureUnit.FConversation = 1");
            SqlParameter[] parameters = {
					new SqlParameter("@FItemID", SqlDbType.Int,16)};
            parameters[0].Value = Convert.ToInt32(fItemID);

            var result = DbHelperSQL.Query(strSql.ToString(), parameters);

            if (result.Tables[0].Rows.Count > 0)
            {
                return result.Tables[0];
            }
            return null;
        }

        #region public function
        /// <summary>
        /// Picks update or insert by running Exists against the database while the SQL is being
        /// built. The outs are reset first, and the method always returns true when it does not
        /// throw.
        /// </summary>
        public static bool GetSaveSQL(GiftItemModel model, out string key, out SqlParameter[] paramters)
        {
            if (model == null)
            {
                throw new Exception("BuyItemModel is null!");
            }
            key = string.Empty;
            paramters = null;
            if (Exists(model))
            {
                GetUpdateSQL(model, out key, out paramters);
            }
            else
            {
                GetAddSQL(model, out key, out paramters);
            }
            return true;
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public static bool GetDeleteSQL(int promotionid, out string key, out SqlParameter[] value)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                // Marks all gift items of the promotion as deleted instead of removing rows.
                // GetModel, and GetList by default, hide rows flagged this way.
                strSql.Append("update IC_CDPSGiftItem set FDeleted=1");
                strSql.Append(" where FPromotionID=@FPromotionID   ");
                SqlParameter[] parameters = {
					new SqlParameter("@FPromotionID", SqlDbType.Int,4)			};
                parameters[0].Value = promotionid;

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
        /// 得到一个对象实体
        /// </summary>
        public static GiftItemModel GetModel(int FPromotionID, int FItemID)
        {

            // The left joins add the item number and name from t_Item, the model from t_ICItem and
            // the unit name from t_MeasureUnit. A missing match gives NULL columns, which
            // DataRowToModel leaves unset. isnull(FDeleted,0)=0 treats a NULL flag as active, and
            // the method returns null when no row matches.
            StringBuilder strSql = new StringBuilder();
            strSql.Append(@"select gift.FPromotionID, gift.FItemID, gift.FQty, gift.FSum, gift.FIndex, gift.FDeleted, 
                            item.FNumber, item.FName, icitem.FModel, unit.FName as FUnitName, gift.FAdditionBase");
            strSql.Append(" from IC_CDPSGiftItem gift left join t_Item item on gift.FItemID =item.FItemID");
            strSql.Append(" left join t_ICItem icitem on gift.FItemID =icitem.FItemID");
            strSql.Append(" left join t_MeasureUnit unit on unit.FMeasureUnitID = gift.FUnitID");
            strSql.Append(" where gift.FPromotionID=@FPromotionID and gift.FItemID=@FItemID and isnull(gift.FDeleted,0)=0");
            SqlParameter[] parameters = {
					new SqlParameter("@FPromotionID", SqlDbType.Int,4),
					new SqlParameter("@FItemID", SqlDbType.Int,4)			};
            parameters[0].Value = FPromotionID;
            parameters[1].Value = FItemID;

            var result = DbHelperSQL.Query(strSql.ToString(), parameters);

            if (result.Tables[0].Rows.Count > 0)
            {
                return DataRowToModel(result.Tables[0].Rows[0]);
            }
            return null;

        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public static DataSet GetList(string strWhere, bool hasDeleted = false)
        {
            // strWhere is raw SQL placed after "where 1=1", so every added condition can start
            // with And. For example, "FPromotionID=5" with hasDeleted false gives "where 1=1  And
            // FPromotionID=5 And isnull(FDeleted,0)=0". An empty strWhere leaves only the deleted
            // filter. A null strWhere throws on Length.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select FPromotionID,FItemID,FQty,FSum,FIndex,FDeleted,FAdditionBase");
            strSql.Append(" FROM IC_CDPSGiftItem  where 1=1 ");
            if (strWhere.Length > 0)
            {
                strWhere = " And " + strWhere;
            }
            if (!hasDeleted)
            {
                strWhere = strWhere + " And isnull(FDeleted,0)=0";
            }
            strSql.Append(strWhere);
            return DbHelperSQL.Query(strSql.ToString());
        }

        /// <summary>
        /// 获取商品的单位名称集合
        /// </summary>
        /// <param name="fItemID">商品编码</param>
        /// <returns></returns>
        public static List<string> GetUnitByGiftItemID(string fItemID)
        {
            // The dictionary is created on first use.
            if (_giftunits == null)
            {
                _giftunits = new Dictionary<int, List<string>>();
            }
            var list = new List<string>();
            // fItemID must parse as an int, or Convert.ToInt32 throws. On a cache hit the stored
            // list instance itself is returned, so changes a caller makes to it show up in later
            // calls.
            if (_giftunits.TryGetValue(Convert.ToInt32(fItemID), out list))
            {
                return list;
            }
            list = new List<string>();
            var dt = GetUnits(fItemID);
            if (dt != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    var unitName = row["FName"].ToString();
                    list.Add(unitName);
                }
            }
            // Only non-empty results are stored, so an item with no matching units is queried
            // again on every call.
            if(list.Count>0)
            {
                _giftunits.Add(Convert.ToInt32(fItemID), list);
            }
            return list;
        }
        #endregion

        /// <summary>
        /// 获取默认单位
        /// </summary>
        /// <returns></returns>
        public static string GetDefaultUnit(int itemID)
        {
            // Reads the name of the unit set as the item's sale unit (FSaleUnitID). It returns an
            // empty string when no row comes back. itemID is an int formatted straight into the
            // SQL text.
            string result = "";

            string sql = string.Format(@"select unit.FName as UnitName from t_MeasureUnit unit 
                            left join t_ICItem item on item.FSaleUnitID=unit.FMeasureUnitID
                            where item.FItemID={0};", itemID);

            var dt = DbHelperSQL.Query(sql);
            if (dt.Tables[0].Rows.Count > 0)
            {
                result = dt.Tables[0].Rows[0][0].ToString();
            }

            return result;

        }

        /// <summary>
        /// Returns the gift row's FSum minus the quantity already taken by IC_Web2ERPOrdersEntry
        /// rows for the same promotion. It returns 0 when there is no gift row or its FSum is NULL.
        /// </summary>
        public static int GetQty(int pid, int itemID)
        {
            int result = 0;
            //添加判断，判断是否为套餐商品
            string sql = string.Format(@"select count(*) from t_PackagedGoods with(nolock) where FGoodsCode = {0}", itemID);

            var dt = DbHelperSQL.Query(sql);
            string strSql = string.Empty;
            if (dt != null && dt.Tables[0].Rows.Count > 0 && int.Parse(dt.Tables[0].Rows[0][0].ToString()) > 0)
            {
                // In the package query, order quantities for each component under this package and
                // promotion are summed and divided by the component's FQtyScrap, using 1 when no
                // entry matches. The smallest quotient is taken as the number of packages used.
                // For example, component sums of 6 and 4, each with FQtyScrap 2, give 3 and 2, so
                // @qty is 2 and an FSum of 10 returns 8. With no order rows, @qty is NULL and
                // counts as 0.
                strSql = string.Format(@"SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED
declare @qty int
set @qty = (select min(a.FQuantity /isnull(b.FQtyScrap,1)) from (
select FPackagedGoods ,FItemID ,FPromotionID,sum(FQuantity) FQuantity   
from IC_Web2ERPOrdersEntry where FPackagedGoods ={1} and FPromotionID ={0} 
group by FPackagedGoods ,FItemID ,FPromotionID
) a
left join (
select t2.FGoodsCode,t1.FItemID  ,t1.FQtyScrap from t_PackagedGoodsEntry t1 
inner join t_PackagedGoods t2 on t1.fid =t2.fid 
where t2.FGoodsCode ={1}) b
on a.FPackagedGoods =b.FGoodsCode and a.FItemID =b.FItemID)
select gift.FSum - isnull(@qty,0) from IC_CDPSGiftItem gift 
where gift.FPromotionID = {0} and gift.FItemID = {1} and gift.FSum is not null", pid.ToString(), itemID);
            }
            else
            {
                // In the other query, order entries match either the same item in the same unit,
                // or a package code equal to the item ID. Grouping per gift row sums them: FSum 10
                // with entries of 3 and 2 returns 5. With no entries, the left join gives one NULL
                // row, which isnull turns into 0, so FSum comes back whole.
                strSql = string.Format(@"SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED
select gift.FSum-SUM(isnull(oe.FQuantity,0)) as Fsum from IC_CDPSGiftItem gift 
left join IC_Web2ERPOrdersEntry oe on oe.FPromotionID =gift.FPromotionID and ((oe.FItemID=gift.FItemID and oe.FUnitID = gift.FUnitID ) OR oe.FPackagedGoods=gift.FItemID)
where gift.FPromotionID={0} and gift.FItemID={1} and gift.FSum is not null
Group by gift.FPromotionID ,gift.FItemID,gift.FSum ", pid.ToString(), itemID);
            }

            

            // Both queries set READ UNCOMMITTED, so they read order rows without waiting on locks,
            // including rows not yet committed.
            var querydt = DbHelperSQL.Query(strSql);

            // No row comes back when the gift item is absent or its FSum is NULL, since both
            // queries filter on FSum is not null. Nothing here stops the result going negative
            // when order quantities exceed FSum.
            if (querydt == null || querydt.Tables[0].Rows.Count == 0)
            {
                //FSum为null、空，则表示库存量为0
                result = 0;
            }
            else
            {
                result = Convert.ToInt32(querydt.Tables[0].Rows[0][0]);
            }
            return result;
        }
    }
}
