/*
 * Builds the data behind the promotion-activity screens and the order cleanup tied to promotions.
 * GetActivityFilterString turns a filter model into an SQL fragment.
 * GetMasterAndDetailRelationShipDataset adds the activity type to that fragment and returns a
 * four-table DataSet: activities, their promotions, paired buy/gift item descriptions, and gift
 * descriptions for the other promotion types, with display columns and captions added. The
 * remaining methods turn promotions into qualifying order FIDs and order numbers, delete those
 * orders' entries for the promotions, collect an activity's distinct promotion IDs, and find
 * activities by bought or gifted item IDs. Every query is SQL text built by concatenation and run
 * through DbHelperSQL.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Kingdee.Store.PromotionBussiness.Model;

namespace Kingdee.Store.PromotionBussiness.DAL
{
    public static class MainAppDal
    {
        /// <summary>
        /// 获取活动及其促销方案数据集（活动及方案之间存在主细关系）
        /// </summary>
        /// <param name="eActivitytype"></param>
        /// <param name="sFilter"></param>
        /// <returns></returns>
        public static DataSet GetMasterAndDetailRelationShipDataset(Enum_FActivityType eActivitytype, string sFilter)
        {
            // This empty DataSet is replaced by the query result further down. sFilter must not be
            // null, because its Length is read next.
            DataSet dsResult = new DataSet();

            // A non-empty filter gets an " And " prefix so it can follow the activity-type test.
            // An empty filter leaves only that test.
            if (sFilter.Length > 0)
                sFilter = " And " + sFilter;
            // The same fragment goes into all four queries, so activities, promotions and gift
            // rows cover one activity set. Because it names activity columns, the promotion and
            // gift queries apply it inside a subquery on IC_CDPSActivity. For example, filter
            // "[FActivityName] like '%a%'" gives " and FActivityType = N And [FActivityName] like
            // '%a%'", where N is the enum's integer value.
            string strMasterWhere = " and FActivityType = " + (int)eActivitytype + sFilter;
            //获取活动信息
            string strSql = string.Format(@"select FActivityID,FActivityType,/*FDescription ,*/FActivityName ,FStartTime,FEndTime,
                '开始时间：'+CONVERT(varchar(100), FStartTime, 20) + '—— 结束时间：' + CONVERT(varchar(100), 
                case FAdvanceStop when 1 then FAdvaceStopDate else FEndTime end
                , 20) datetimerange,
                isnull('每天 '+CONVERT(varchar(100),FLimitTimeStart, 108) +'—— '+ CONVERT(varchar(100),FLimitTimeEnd, 108),'') limittimerange,
                isnull(FVIPLevels,'') FVIPLevels,
                case FAdvanceStop when 1 then '提前结束' else (
                case when GETDATE()<FStartTime then '未开始'                
                 when GETDATE()>FEndTime  then '已结束'
                 else '进行中'
                end) end as FActivityState 
                from IC_CDPSActivity where FDeleted =0 {0}
                ORDER BY FStartTime desc,FEndTime desc,FActivityName
                ", strMasterWhere);

            //获取促销方案信息
            string strSqlPromotion = string.Format(@"select FPromotionID ,FActivityID  ,FDescription,
                case FAmount when 0 then null else FAmount end FAmount ,
                FGiftTypeID ,FGiftModeID ,FGiftDouble,FGiftPackage ,FBuyTypeCount 
                from IC_CDPSPromotion where FDeleted =0
                and FPromotionID in (select FPromotionID from IC_CDPSPromotion where FDeleted =0 and FActivityID in 
                (select FActivityID from IC_CDPSActivity where FDeleted = 0 {0} ))
                ", strMasterWhere);

            //赠品dt
            string strSqlBuyGift = string.Format(@"
                IF OBJECT_ID('tempdb..#buy') IS NOT NULL   
	                drop table #buy
                select distinct promotion.FActivityID,promotion.FPromotionID ,buyitem.Fitemid,
                '购买商品: '+ buyitem.FName +'\ 数量x' + CONVERT(nvarchar(20),buy.FQty ) itemBuyDesciption,0 FIndex
                into #buy
                from IC_CDPSPromotion promotion
                left join IC_CDPSBuyItem buy on promotion.FPromotionID =buy.FPromotionID 
                left join t_Item buyitem on buy.FItemID =buyitem .FItemID 
                where promotion.FGifttypeid in (1,4,7,10) 
                and promotion.FDeleted=0 and buy.FDeleted=0
                and promotion.FPromotionID in (
                select FPromotionID from IC_CDPSPromotion where FDeleted =0 and FActivityID in 
                (select FActivityID from IC_CDPSActivity where FDeleted = 0 {0}))
                order by promotion.FPromotionID 

                declare @FPromotionidbuy int
                declare @Findexbuy int
                update #buy set
                @Findexbuy=case when FPromotionid=@FPromotionidbuy then isnull(@Findexbuy,0)+1 else 1 end,
                    @FPromotionidbuy=FPromotionid, 
                Findex=@Findexbuy

                IF OBJECT_ID('tempdb..#gift') IS NOT NULL   
	                drop table #gift
                select distinct promotion.FActivityID,promotion.FPromotionID ,giftitem.fitemid,
                '赠送商品: '+ giftitem.FName +'\ 数量x' + CONVERT(nvarchar(20),gift.FQty ) 
                + ( case when ISNULL(gift.FSum,0)>0 then '\赠送总量x' + CONVERT(nvarchar(20),gift.FSum) else '' end)
                + ( case when ISNULL(gift.FIndex,0)>0 then '\赠送序号:' + CONVERT(nvarchar(20),gift.FIndex) else '' end)
                itemgiftDesciption   ,0 FIndex  
                into #gift
                from IC_CDPSPromotion promotion
                left join IC_CDPSGiftItem gift on promotion.FPromotionID =gift.FPromotionID 
                left join t_Item giftitem on gift.FItemID =giftitem .FItemID                 
                where promotion.FGifttypeid in (1,4,7,10) --and (gift.FSum >=0 or  gift.FIndex >=0 )
                and promotion.FDeleted=0 and gift.FDeleted=0
                and promotion.FPromotionID in (
                select FPromotionID from IC_CDPSPromotion where FDeleted =0 and FActivityID in 
                (select FActivityID from IC_CDPSActivity where FDeleted = 0 {0}))
                order by promotion.FPromotionID 

                declare @FPromotionid int
                declare @Findex int
                update #gift set
                @FIndex=case when FPromotionid=@FPromotionid then isnull(@FIndex,0)+1 else 1 end,
                    @FPromotionid=FPromotionid, 
                Findex=@FIndex

                IF OBJECT_ID('tempdb..#result') IS NOT NULL   
	                drop table #result
                create table #result	
                (
                FActivityID int,
                FPromotionID int,FIndex int,
                FItemID int,
                itembuyDesciption nvarchar(2000),
                itemgiftDesciption nvarchar(2000)
                )
                insert into #result 
                select #buy.FActivityID,#buy.FPromotionID,#buy.FIndex,#buy.FItemID ,#buy.itemBuyDesciption ,#gift.itemgiftDesciption 
                from #buy
                inner join #gift on #buy.FPromotionID =#gift .FPromotionID  and #buy.FIndex =#gift.FIndex 

                insert into #result 
                select FActivityID,FPromotionid,FIndex,FItemID,itembuyDesciption,'' from #buy 
                where CONVERT(nvarchar(20),FPromotionid) + CONVERT(nvarchar(20),FIndex) 
                not in
                (select CONVERT(nvarchar(20),FPromotionid) + CONVERT(nvarchar(20),FIndex) from #result)

                insert into #result 
                select FActivityID,FPromotionid,FIndex,FItemID,'',itemgiftDesciption  from #gift 
                where CONVERT(nvarchar(20),FPromotionid) + CONVERT(nvarchar(20),FIndex) 
                not in
                (select CONVERT(nvarchar(20),FPromotionid) + CONVERT(nvarchar(20),FIndex) from #result)


                select FActivityID,FPromotionID,FItemID,itembuyDesciption,itemgiftDesciption  from #result order by FPromotionID ,FIndex 

                drop table #buy 
                drop table #gift 
                drop table #result 
                ", strMasterWhere);
            //赠品dt
            string strSqlOtherGift = string.Format(@"
                IF OBJECT_ID('tempdb..#gift') IS NOT NULL   
	                drop table #gift
                select promotion.FActivityID,promotion.FPromotionID ,giftitem.FItemID,
                '赠送商品: '+ giftitem.FName +'\ 数量x' + CONVERT(nvarchar(20),gift.FQty ) 
                + ( case when ISNULL(gift.FSum,0)>0 then '\赠送总量x' + CONVERT(nvarchar(20),gift.FSum) else '' end)
                + ( case when ISNULL(gift.FIndex,0)>0 then '\赠送序号:' + CONVERT(nvarchar(20),gift.FIndex) else '' end)
                itemgiftDesciption   ,0 FIndex  
                into #gift
                from IC_CDPSPromotion promotion
                left join IC_CDPSGiftItem gift on promotion.FPromotionID =gift.FPromotionID 
                left join t_Item giftitem on gift.FItemID =giftitem .FItemID                 
                where promotion.FGifttypeid not in (1,4,7,10) --and (gift.FSum >=0 or  gift.FIndex >=0 )
                and promotion.FDeleted=0 and gift.FDeleted=0
                and promotion.FPromotionID in (
                select FPromotionID from IC_CDPSPromotion where FDeleted =0 and FActivityID in 
                (select FActivityID from IC_CDPSActivity where FDeleted = 0 {0}))
                order by promotion.FPromotionID 

                declare @FPromotionid int
                declare @Findex int
                update #gift set
                @FIndex=case when FPromotionid=@FPromotionid then isnull(@FIndex,0)+1 else 1 end,
                 @FPromotionid=FPromotionid, 
                Findex=@FIndex

                select FActivityID,FPromotionID,itemgiftDesciption  from #gift 
                drop table #gift  
                ", strMasterWhere);
            //将所有sql加载到dt表中
            dsResult = DbHelperSQL.Query(strSql + strSqlPromotion);
            // The activity and promotion SQL run as one batch and come back as two result sets in
            // that order, so Tables[0] and Tables[1] are named by position. In the activity query,
            // the computed FActivityState checks FAdvanceStop before any date comparison. The
            // date-range text shows FAdvaceStopDate in place of FEndTime when an activity was
            // stopped early.
            dsResult.Tables[0].TableName = "Activities";
            dsResult.Tables[1].TableName = "Promotions";
            // The buy/gift batch numbers rows within each promotion in #buy and #gift with a
            // running-variable update: 1, 2, … and back to 1 when FPromotionID changes. It joins
            // buy row N to gift row N of the same promotion, then appends the rows left unmatched
            // on either side with an empty description on the missing side. Example: 3 buy items
            // and 2 gift items give rows 1–2 with both texts and row 3 with only the buy text.
            // Copy() detaches the table from its query DataSet so it can be added here.
            dsResult.Tables.Add(DbHelperSQL.Query(strSqlBuyGift).Tables[0].Copy());
            dsResult.Tables[2].TableName = "BuyGiftDt";
            // Covers promotions whose FGiftTypeID is outside the buy-and-gift list. The query
            // returns one description row per gift item with no buy pairing. Its FIndex numbering
            // is computed in the batch but not selected.
            dsResult.Tables.Add(DbHelperSQL.Query(strSqlOtherGift).Tables[0].Copy());
            dsResult.Tables[3].TableName = "OtherGiftDt";

            
            //返回的“备注”中组装了界面要显示的字符串
            dsResult.Tables["Activities"].Columns.Add("remark", typeof(string)).SetOrdinal(6);//构建中文Caption
            dsResult.Tables["Activities"].Columns["remark"].Caption = "备注";
            string strRemark;
            string[] strlevels;
            // remark is rebuilt for every activity row from the daily time window and the VIP
            // level names.
            foreach (DataRow dr in dsResult.Tables["Activities"].Rows)
            {
                strRemark = string.Empty;
                // The SQL turns a null FVIPLevels into '', so this check skips activities with no
                // levels.
                if (dr["FVIPLevels"].ToString().Length > 0)
                {
                    // FVIPLevels holds '|'-separated integer codes. Each code goes through
                    // ActivityDal.TransferLevel, and the results are joined with '|'. For example,
                    // "1|3" becomes "<name of 1>|<name of 3>". An empty segment, such as one from
                    // a trailing '|', makes Convert.ToInt32 throw FormatException.
                    strlevels = dr["FVIPLevels"].ToString().Split('|');
                    foreach (string strlevel in strlevels)
                    {
                        strRemark += ActivityDal.TransferLevel(Convert.ToInt32(strlevel), null, Enum_FActivityType.FActivityType_RetailGift) + "|";
                    }
                    // Drops the separator added after the last level name.
                    if (strRemark.EndsWith("|"))
                        strRemark = strRemark.Substring(0, strRemark.Length - 1);

                }
                // remark is the daily range, a space, then the level names. With neither a time
                // limit nor levels, it is a single space.
                dr["remark"] = dr["limittimerange"].ToString() + " " + strRemark;
            }           

            // Captions hold the column headings shown on screen; column names stay as the SQL
            // aliases.
            dsResult.Tables["Promotions"].Columns["FActivityID"].Caption = "活动编号";
            dsResult.Tables["Promotions"].Columns["FPromotionID"].Caption = "方案编号";
            dsResult.Tables["Promotions"].Columns["FAmount"].Caption = "买满金额";
            dsResult.Tables["Promotions"].Columns["FGiftTypeID"].Caption = "方案类型编码";
            dsResult.Tables["Promotions"].Columns["FDescription"].Caption = "活动内容";
            dsResult.Tables["Promotions"].Columns["FGiftModeID"].Caption = "赠送模式编码";
            dsResult.Tables["Promotions"].Columns["FGiftDouble"].Caption = "是否倍加";
            dsResult.Tables["Promotions"].Columns["FGiftPackage"].Caption = "套餐不赠送";
            // FGiftDoubleCH and FGiftPackageCH get "Y" only when the flag equals 1. Otherwise they
            // stay DBNull.
            dsResult.Tables["Promotions"].Columns.Add("FGiftDoubleCH", typeof(string));
            dsResult.Tables["Promotions"].Columns["FGiftDoubleCH"].Caption = "赠品倍送";
            dsResult.Tables["Promotions"].Columns.Add("FGiftPackageCH", typeof(string));
            dsResult.Tables["Promotions"].Columns["FGiftPackageCH"].Caption = "套餐不赠送";
            // The translated promotion type is moved to the first column.
            dsResult.Tables["Promotions"].Columns.Add("FGiftTypeCH", typeof(string)).SetOrdinal(0);//方案类型汉化
            dsResult.Tables["Promotions"].Columns["FGiftTypeCH"].Caption = "方案类型";
            // The caption depends on the activity type. For any other type, the caption stays at
            // ADO.NET's default, which is the column name.
            dsResult.Tables["Promotions"].Columns.Add("FGiftModeCH", typeof(string));//赠送模式中文化
            if (eActivitytype == Enum_FActivityType.FActivityType_RetailDiscount)
            {
                dsResult.Tables["Promotions"].Columns["FGiftModeCH"].Caption = "折扣模式";
            }
            else if (eActivitytype == Enum_FActivityType.FActivityType_RetailGift)
            {
                dsResult.Tables["Promotions"].Columns["FGiftModeCH"].Caption = "赠送模式";
            }
            else if (eActivitytype == Enum_FActivityType.FActivityType_Portfolio)
            {
                dsResult.Tables["Promotions"].Columns["FGiftModeCH"].Caption = "折赠模式";
            }
            // Holds each promotion row's FGiftModeID cast to the enum.
            Enum_GiftModel tbllGiftCode;
            foreach (DataRow dr in dsResult.Tables["Promotions"].Rows)
            {
                // DBNull.ToString() returns an empty string, so the != "" test keeps
                // Convert.ToInt32 from being called on a null flag.
                if (dr["FGiftDouble"].ToString() != "" && Convert.ToInt32(dr["FGiftDouble"]) == 1)
                {
                    dr["FGiftDoubleCH"] = "Y";
                }
                if (dr["FGiftPackage"].ToString() != "" && Convert.ToInt32(dr["FGiftPackage"]) == 1)
                {
                    dr["FGiftPackageCH"] = "Y";
                }
                if (!Convert.IsDBNull(dr["FGiftTypeID"]))
                {
                    // The stored integer is cast to Enum_GiftType through its string form. A value
                    // with no matching enum member is still passed on as that number.
                    dr["FGiftTypeCH"] = ActivityDal.TransferGiftType((Enum_GiftType)int.Parse(dr["FGiftTypeID"].ToString()));
                }
                if (!Convert.IsDBNull(dr["FGiftModeID"]))
                {
                    tbllGiftCode = (Enum_GiftModel)int.Parse(dr["FGiftModeID"].ToString());
                    // For the two gift and two discount modes listed first, the text from
                    // TransferGiftModel is used as a format string. FBuyTypeCount fills its {0}
                    // placeholder.
                    switch (tbllGiftCode)
                    {
                        case Enum_GiftModel.GiftModel_GiftByTypes://按本满买赠
                        case Enum_GiftModel.GiftModel_DicountByAny:
                        case Enum_GiftModel.GiftModel_GiftByQty://按件数买赠
                        case Enum_GiftModel.GiftModel_DicountByQty:
                            dr["FGiftModeCH"] = string.Format(ActivityDal.TransferGiftModel(tbllGiftCode), dr["FBuyTypeCount"].ToString());
                            break;
                        default:
                            // Gift-all mode with FGiftTypeID 0 gets a fixed "buy any item" text.
                            // Every other mode uses the plain TransferGiftModel text.
                            if (tbllGiftCode == Enum_GiftModel.GiftModel_GiftAll && int.Parse(dr["FGiftTypeID"].ToString()) == 0)
                            {
                                dr["FGiftModeCH"] = "购买任意商品赠送";
                            }
                            else
                            {
                                dr["FGiftModeCH"] = ActivityDal.TransferGiftModel(tbllGiftCode);
                                
                            }
                            break;
                    }
                }

            }
            // The four tables are named Activities, Promotions, BuyGiftDt and OtherGiftDt.
            return dsResult;
        }

        /// <summary>
        /// 实例化一个活动过滤Model，将过滤条件赋值给Model后转化成sql字符串返回
        /// </summary>
        /// <param name="_filtermodel"></param>
        /// <returns></returns>
        public static string GetActivityFilterString(Model.ActivityFilterModel _filtermodel)
        {
            // The result has no leading AND, because the dataset method adds one itself.
            string sFilter = "";
            //如果传入的对象为null则返回进行中的活动
            if (_filtermodel == null)
            {
                // A null model returns activities that have not ended and were not stopped early.
                // This includes ones that have not started yet.
                sFilter = " GETDATE()<FEndTime  and FAdvanceStop<>1 ";
                return sFilter;
            }
            // Each selected state appends its quoted label and a comma. Below, the list is wrapped
            // in the same CASE expression the activity SELECT uses, so the filter matches
            // FActivityState exactly.
            if (_filtermodel.bBefore)
            {
                sFilter += "'未开始',";
            }
            if (_filtermodel.bIn)
            {
                sFilter += "'进行中',";
            }
            if (_filtermodel.bDone)
            {
                sFilter += "'已结束',";
            }
            if (_filtermodel.bAdvanceStop)
            {
                sFilter += "'提前结束',";
            }
            // Substring drops the last comma. For example, bIn plus bDone gives "case … end in
            // ('<in-progress label>','<ended label>')".
            if (sFilter.Length > 0)
            {
                sFilter = @"case FAdvanceStop when 1 then '提前结束' else (
                    case when GETDATE()<FStartTime then '未开始'                
                     when GETDATE()>FEndTime  then '已结束'
                     else '进行中'
                    end) end  in (" + sFilter.Substring(0, sFilter.Length - 1) + ") ";
            }
            // Single quotes in the name are doubled before it goes inside the SQL literal. The %
            // on both sides matches the text anywhere in FActivityName.
            if (_filtermodel.sActivityName != null)
            {
                string sActivityName = _filtermodel.sActivityName.Replace("'", "''");
                if (sFilter.Length > 0)
                {
                    sFilter += " AND [FActivityName] like '%" + sActivityName + "%'";
                }
                else
                {
                    sFilter += "[FActivityName] like '%" + sActivityName + "%'";
                }
            }

            // DateTime.MinValue counts as "no bound". Each condition after the first is joined
            // with AND. The date is written with DateTime's default culture-dependent string form.
            if (_filtermodel.dStartBeg != null && _filtermodel.dStartBeg != DateTime.MinValue)
            {
                if (sFilter.Length > 0)
                {
                    sFilter += " AND [FStartTime]>='" + _filtermodel.dStartBeg + "'";
                }
                else
                {
                    sFilter += "[FStartTime]>='" + _filtermodel.dStartBeg + "'";
                }
            }
            // Upper bound on the start time, inclusive.
            if (_filtermodel.dStartEnd != null && _filtermodel.dStartEnd != DateTime.MinValue)
            {
                if (sFilter.Length > 0)
                {
                    sFilter += " AND [FStartTime]<='" + _filtermodel.dStartEnd + "'";
                }
                else
                {
                    sFilter += "[FStartTime]<='" + _filtermodel.dStartEnd + "'";
                }
            }


            // Lower bound on the end time, inclusive.
            if (_filtermodel.dEndBeg != null && _filtermodel.dEndBeg != DateTime.MinValue)
            {
                if (sFilter.Length > 0)
                {
                    sFilter += " AND [FEndTime]>='" + _filtermodel.dEndBeg + "'";
                }
                else
                {
                    sFilter += "[FEndTime]>='" + _filtermodel.dEndBeg + "'";
                }
            }
            // Upper bound on the end time, inclusive.
            if (_filtermodel.dEndEnd != null && _filtermodel.dEndEnd != DateTime.MinValue)
            {
                if (sFilter.Length > 0)
                {
                    sFilter += " AND [FEndTime]<='" + _filtermodel.dEndEnd + "'";
                }
                else
                {
                    sFilter += "[FEndTime]<='" + _filtermodel.dEndEnd + "'";
                }
            }

            // An empty string means no state, name or date was set, and the dataset method then
            // adds no extra condition.
            return sFilter;
        }

        /// <summary>
        /// 根据促销获取相关的订单及分录
        /// </summary>
        /// <param name="promotionIDs"></param>
        /// <returns></returns>
        public static List<int> GetFIDByPromotionID(List<int> promotionIDs, out List<string> repealGiftOrders)
        {
            // An empty promotion list skips the query and returns two empty lists.
            List<int> fids = new List<int>();
            repealGiftOrders = new List<string>();

            if (promotionIDs.Count > 0)
            {
                // An order qualifies when it has an entry for one of the promotions, has a
                // FSitePayDate, has no pick, send or express print flag, has FOrderStatus 1 or 2,
                // has no IC_StockBillOrdersStatus row, and has FTplStatus not 1 or 2. DISTINCT
                // keeps one row per order.
                string strSql = string.Format(@"SELECT DISTINCT t1.FID,t1.FOrderID FROM IC_Web2ERPOrders t1 with(nolock) 
                    LEFT JOIN IC_Web2ERPOrdersEntry t2 with(nolock) ON t1.FID=t2.FID
                    left join IC_PrintOrderInfo t3 with(nolock) on t1.FID=t3.FID
                    left join IC_Web2ERPOrdersEx ex with(nolock) on t1.FID=ex.FID 
                    WHERE 
                    t2.FPromotionID IN ({0}) AND t1.FSitePayDate IS NOT NULL 
                    and isnull(t3.FIsPrintPick,0)=0 and isnull(t3.FIsPrintSend,0)=0 and isnull(t3.FIsPrintExpress,0)=0
                    AND (T1.FOrderStatus in(1,2) AND NOT EXISTS(SELECT 1 FROM IC_StockBillOrdersStatus WHERE FID = T1.FID))
                    and isnull(ex.FTplStatus,0) not in(1,2) /*1.成功,2.取消*/"
                    , string.Join(",", promotionIDs));

                DataTable dt = DbHelperSQL.Query(strSql).Tables[0];
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // fids and repealGiftOrders are filled in step, so index i in both lists
                        // refers to the same order. The (int) unboxing requires FID to be an int
                        // column.
                        fids.Add((int)dr["FID"]);
                        repealGiftOrders.Add(dr["FOrderID"].ToString());
                    }
                }
            }

            return fids;
        }

        /// <summary>
        /// 删除满足条件的赠品分录
        /// </summary>
        /// <param name="fids"></param>
        /// <param name="promotionIDs"></param>
        public static void DeleteGiftEntry(List<int> fids, List<int> promotionIDs)
        {
            // This removes every entry row of the given orders whose FPromotionID is in the list,
            // not just gift rows. For example, fids [5,7] and promotions [2] give "DELETE
            // IC_Web2ERPOrdersEntry WHERE FID IN(5,7)AND FPromotionID IN(2)".
            string FIDs = "(" + string.Join(",", fids) + ")";
            string promotionIDsStr = "(" + string.Join(",", promotionIDs) + ")";
            string strSql = "DELETE IC_Web2ERPOrdersEntry WHERE FID IN" + FIDs + "AND FPromotionID IN" + promotionIDsStr;
            DbHelperSQL.ExecuteSql(strSql);
        }

        /// <summary>
        /// 根据活动获取其所有促销方案的IDs
        /// </summary>
        /// <param name="activity"></param>
        /// <returns></returns>
        public static List<int> GetPromotionIDByActivityID(ActivityModel activity)
        {
            // Returns the distinct promotion IDs in first-seen order. activity.Promotions must not
            // be null.
            List<int> fitemIDs = new List<int>();
            foreach (PromotionModel pm in activity.Promotions)
            {
                if (!fitemIDs.Contains(pm.FPromotionID))
                {
                    fitemIDs.Add(pm.FPromotionID);
                }
            }

            return fitemIDs;
        }

        /// <summary>
        /// Returns the distinct IDs of activities that have a promotion whose buy list contains any
        /// of the given items. The filter on buy.FItemID drops activities with no matching buy row,
        /// and FDeleted flags are not checked.
        /// </summary>
        public static List<int> GetActivitiesByBuyItemID(List<int> buyids)
        {
            List<int> actvityIDs = new List<int>();
            string strSql = string.Format(@"select distinct act.FActivityID from IC_CDPSActivity act
                    left join IC_CDPSPromotion pro on pro.FActivityID = act.FActivityID
                    left join IC_CDPSBuyItem buy on buy.FPromotionID = pro.FPromotionID
                    where buy.FItemID in ({0})", string.Join(",", buyids));
            DataTable dt = DbHelperSQL.Query(strSql).Tables[0];
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    actvityIDs.Add((int)dr["FActivityID"]);
                }
            }
            return actvityIDs;
        }


        /// <summary>
        /// Does the same as the buy-item lookup but matches IC_CDPSGiftItem. Deleted rows are not
        /// excluded.
        /// </summary>
        public static List<int> GetActivitiesByGiftItemID(List<int> giftids)
        {
            List<int> actvityIDs = new List<int>();
            string strSql = string.Format(@"select distinct act.FActivityID from IC_CDPSActivity act
                    left join IC_CDPSPromotion pro on pro.FActivityID = act.FActivityID
                    left join IC_CDPSGiftItem gift on gift.FPromotionID = pro.FPromotionID
                    where gift.FItemID in ({0})", string.Join(",", giftids));
            DataTable dt = DbHelperSQL.Query(strSql).Tables[0];
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    actvityIDs.Add((int)dr["FActivityID"]);
                }
            }
            return actvityIDs;
        }
    }
}
