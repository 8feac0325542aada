/*
 * Keeps a lock-guarded in-memory cache of promotion data: activities, promotions, orders, order
 * lines, buy and gift conditions, packages, items and settings, all read from SQL Server through
 * one DBHelper. Each list getter returns the cached entries for the ids it is given and passes
 * only the missing ids to a private loader, which queries the database and stores the rows grouped
 * per id. Ids that return no rows are not stored, so they are queried again on every call. The
 * constructor must parse the connection string first, because that step also sets the static user
 * id. Gift remaining quantities are first written to the database and loaded by
 * UpdateGiftQtyRemain; only then can TryGetGiftSum read them and UpdateGiftSum reduce them in
 * memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Text.RegularExpressions;

namespace Kingdee.Store.PromotionService
{
    /// <summary>
    /// 缓存实体类
    /// </summary>
    public partial class CacheEntities
    {
        /// <summary>
        /// One lock object is shared by every cached getter. Monitor locks are re-entrant, so a
        /// loader that runs under this lock can call GetPackageGoods on the same thread without
        /// blocking.
        /// </summary>
        private object _objlock;
        /// <summary>
        /// Created once in the constructor from the parsed connection string, and used by every
        /// loader for its queries.
        /// </summary>
        private Kingdee.Store.VBService.DBHelper _dbHelper;
        /// <summary>
        /// 记录键-值为FID-活动列表的活动集
        /// </summary>
        private Dictionary<int, List<Activity>> _fidactivitys;
        /// <summary>
        /// 记录键-值为活动ID-促销列表的活动集
        /// </summary>
        private Dictionary<int, List<Promotion>> _actpromotions;
        /// <summary>
        /// 记录键-值为活动ID-活动的活动集
        /// </summary>
        private Dictionary<int, Activity> _actactivities;
        /// <summary>
        /// 记录键-值为FID-订单列表的订单集
        /// </summary>
        private Dictionary<int, List<Order>> _orders;
        /// <summary>
        /// 记录键-值为FID-订单详细列表的订单详细集
        /// </summary>
        private Dictionary<int, List<OrderEntry>> _orderentrys;
        /// <summary>
        /// 记录键-值为物料ID-物料档案中相关字段值的缓存集
        /// </summary>
        private Dictionary<int, DataRow> _iteminfo;
        /// <summary>
        /// 记录键-值为促销ID-购买条件列表的购买条件集
        /// </summary>
        private Dictionary<int, List<BuyItem>> _buyentrys;
        /// <summary>
        /// 记录键-值为促销ID-赠品条件列表的赠品条件集
        /// </summary>
        private Dictionary<int, List<GiftItem>> _giftentrys;
        /// <summary>
        /// 记录键-值为组合物料ID-组合物料内容列表的组合物料集
        /// </summary>
        private Dictionary<int, List<PackageGoods>> _packagegoods;
        /// <summary>
        /// 记录键-值为组织参数键-值的参数集
        /// </summary>
        private Dictionary<string, string> _systemprofile;
        /// <summary>
        /// 当前账套id
        /// </summary>
        private static int _userID;
        /// <summary>
        /// 记录键-值为促销ID-促销物料中赠品Id-赠品剩余数量的赠品集
        /// </summary>
        private Dictionary<int, Dictionary<int, decimal?>> _giftQtyRemain;

        /// <summary>
        /// AnalysisStr runs before the helper is built. It returns the connection string that
        /// DBHelper receives, and it also sets the static _userID as a side effect.
        /// </summary>
        public CacheEntities(string sPropsString)
        {
            string propSting = AnalysisStr(sPropsString);
            _dbHelper = new Kingdee.Store.VBService.DBHelper(propSting);
            _objlock = new object();
        }

        /// <summary>
        /// 当前账套id
        /// </summary>
        public int UserID
        {
            // The backing field is static and is set during connection-string parsing, so it holds
            // the value parsed by the instance constructed most recently.
            get { return _userID; }
        }

        /// <summary>
        /// 获取数据库操作类
        /// </summary>
        /// <returns></returns>
        public Kingdee.Store.VBService.DBHelper GetDBHelper()
        {
            // Gives callers the same helper and connection settings that the cache uses for its
            // own queries.
            return _dbHelper;
        }

        /// <summary>
        /// 解析连接字符串：此服务运行在本地机上或内建应用服务中时，connectstring属性的形式不同，
        /// 请判断是否包含provider，并去掉provider部分
        /// </summary>
        /// <param name="propsString"></param>
        /// <returns></returns>
        private static string AnalysisStr(string propsString)
        {
            string result = string.Empty;

            // Takes the text from the first "UserID" onward. With "...;UserID=16;..." the part
            // before the next ";" is "UserID=16", and splitting on '=' gives 16 at index 1. The
            // input must contain UserID, an '=' and a later semicolon, or this line throws.
            string output1 = propsString.Substring(propsString.IndexOf("UserID"));
            _userID = Convert.ToInt32(output1.Substring(0, output1.IndexOf(";")).Split('=')[1]);

            // The lookbehind keeps everything after the first "{" up to, but not including, the
            // next "}". Only the braced connection string survives, and Value is empty when there
            // is no brace.
            string output = Regex.Match(propsString, @"(?<={)[^}]+", RegexOptions.IgnoreCase).Value;
            
            //去掉Provider=SQLOLEDB.1;
            int index = output.IndexOf("Provider");
            // Removes the text from "Provider" through its closing semicolon, so "Provider=P;Data
            // Source=S" becomes "Data Source=S".
            if (index >= 0)
            {
                int endIndex = output.IndexOf("User");
                if (endIndex < 0)
                {
                    endIndex = output.IndexOf("Integrated Security");
                }
                result = output.Remove(index, output.IndexOf(";", index) + 1 - index);
            }
            else
            {
                result = output;
            }
            // Also drops the exact provider text wherever it still appears in the result.
            return result.Replace("Provider=SQLOLEDB.1;", "");
        }

        /// <summary>
        /// 获取的促销方案集合
        /// </summary>
        /// <param name="activityid"></param>
        /// <returns></returns>
        public Activity GetActivityByActivityID(int activityid)
        {
            // The first call creates the dictionary and loads the requested activity. A later miss
            // runs one more query. An id with no non-deleted row returns null and is not cached.
            lock (_objlock)
            {
                if (_actactivities == null)
                {
                    _actactivities = new Dictionary<int, Activity>();
                    GetActivityByActivityIdFormDB(activityid);
                }

                if (_actactivities.ContainsKey(activityid))
                    return _actactivities[activityid];
                else
                {
                    GetActivityByActivityIdFormDB(activityid);
                    return _actactivities.ContainsKey(activityid) ? _actactivities[activityid] : null;
                }
            }
        }

        private void GetActivityByActivityIdFormDB(int activityid)
        {
            // Reads with READ UNCOMMITTED and caches only the first row returned.
            string strSQL = string.Format(@"SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED 
                    select * from {0} where {1} = {2} and {3}=0 ", "IC_CDPSActivity", "FActivityID", activityid, "FDeleted");
            DataTable dt = _dbHelper.Query(strSQL);
            if (null == dt || dt.Rows.Count == 0)
                return;

            List<Activity> alist = DataConvert<Activity>.ToList(dt);
            _actactivities.Add(activityid, alist[0]);
            dt.Dispose();
        }
        /// <summary>
        /// 获得促销方案集合
        /// </summary>
        /// <param name="lstFids"></param>
        /// <param name="iActivityID"></param>
        /// <returns></returns>
        public List<Activity> GetActivityByFID(List<int> lstFids, int iActivityID = 0)
        {
            // Cached FIDs are added to the result in request order, and then the misses are loaded
            // and appended. A cached list keeps whatever iActivityID filter was in effect when it
            // was first loaded, because later calls for the same FID read the cache and ignore
            // their own filter.
            lock (_objlock)
            {
                if (_fidactivitys == null)
                {
                    _fidactivitys = new Dictionary<int, List<Activity>>();
                    GetActivityByFidFormDB(lstFids, iActivityID);
                }

                List<Activity> lstResult = new List<Activity>();
                List<int> lstNotFindFids = new List<int>();
                lstFids.ForEach(a =>
                {
                    List<Activity> fActivitys = new List<Activity>();
                    //从缓存中读取
                    if (_fidactivitys.TryGetValue(a, out fActivitys))
                        lstResult.AddRange(fActivitys);
                    else
                        lstNotFindFids.Add(a);
                });
                //找到集合不完整，从数据库中读取
                if (lstNotFindFids.Count > 0)
                {
                    GetActivityByFidFormDB(lstNotFindFids, iActivityID);
                    lstNotFindFids.ForEach(a =>
                    {
                        List<Activity> fActivitys = new List<Activity>();
                        if (_fidactivitys.TryGetValue(a, out fActivitys))
                            lstResult.AddRange(fActivitys);
                    });
                }
                return lstResult;
            }
        }

        /// <summary>
        /// The first query builds a temp table of the given orders that have a pay date and no
        /// entry with FIsSellerAppraisal=1. Each order's VIP level is found by matching mobile
        /// numbers, and level 0 becomes empty text.
        /// </summary>
        private void GetActivityByFidFormDB(List<int> lstFids, int iActivityID = 0)
        {
            // An activity joins an order when it is not deleted and started by the pay time. It
            // must also end no earlier than the pay time, ending at FAdvaceStopDate when
            // FAdvanceStop is 1 and at FEndTime otherwise. When they are filled, the VIP level,
            // weekday and month day must occur in their text lists, and the pay time of day must
            // lie between FLimitTimeStart and FLimitTimeEnd. Adding @@DateFirst - 1 numbers Monday
            // as 1 through Sunday as 7 whatever the server's first-day setting, and 7 is then
            // written as '0'. A positive iActivityID adds an FActivityID condition to the join.
            string strSQL = string.Format(@"
if object_id('tempdb..#temporder', 'U') IS NOT NULL
drop table #temporder

SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED 
SELECT t1.FID,t1.FOrderID,t1.FSitePayDate,t1.FWebshopID,
ISNULL(cast(case T2.FVIPLevel when 0 then '' else T2.FVIPLevel end as varchar(10)),'') FVIPLevel 
into #temporder
FROM {1} t1 
LEFT JOIN ICVIP t2 ON t1.FMobile = t2.FMobile
WHERE t1.FID IN ({0}) AND FSitePayDate IS NOT NULL
and not exists (select 1 from IC_Web2ERPOrdersEntry where FID=t1.FID and FIsSellerAppraisal=1)
ORDER BY FSitePayDate

select t2.FID,t2.FWebshopID,t1.FActivityID ,t1.FActivityType,t1.FWebShopInActivity
,DAY(t2.FSitePayDate) as FSitePayDate,isnull(t1.FEffictiveRangeByMonthDay,'') FEffictiveRangeByMonthDay,t1.FRuleBuy,t1.FRuleReach
from {2} t1 with(nolock)
inner join #temporder t2 on {3} t1.FDeleted=0 and t1.FStartTime <=t2.FSitePayDate 
and (case t1.FAdvanceStop when 1 then t1.FAdvaceStopDate else t1.FEndTime end)>=t2.FSitePayDate 
and (case when LEN(isnull(t1.FVIPLevels,''))>0 then charindex(t2.FVIPLevel,isnull(t1.FVIPLevels,'')) else 1 end)>0 
and (case when LEN(isnull(t1.FEffictiveRangeByWeekDay,''))>0 then 
	charindex(case Datepart(weekday, t2.FSitePayDate + @@DateFirst - 1) when 7 then '0' 
	else cast(Datepart(weekday, t2.FSitePayDate + @@DateFirst - 1) as varchar(10)) end,
	isnull(t1.FEffictiveRangeByWeekDay,'')) else 1 end)>0 
and (case when LEN(isnull(t1.FEffictiveRangeByMonthDay,''))>0 then 
	charindex(cast(DATEPART(day,t2.FSitePayDate) as varchar(10)),
	isnull(t1.FEffictiveRangeByMonthDay,'')) else 1 end)>0 
and (case when t1.FLimitTimeStart IS null then cast('1900-01-01' as datetime) else
	CAST(CONVERT(varchar(100),t2.FSitePayDate , 23)+' ' + CONVERT(varchar(100),t1.FLimitTimeStart, 24) as datetime)end)<=t2.FSitePayDate
and (case when t1.FLimitTimeEnd IS null then cast('9999-12-12' as datetime) else
	CAST(CONVERT(varchar(100),t2.FSitePayDate , 23)+' ' + CONVERT(varchar(100),t1.FLimitTimeEnd, 24) as datetime)end)>=t2.FSitePayDate 
order by FActivityID asc
",
     string.Join(",", lstFids),
     "IC_Web2ERPOrders",
     "IC_CDPSActivity",
     (iActivityID > 0 ? string.Format(" t1.{0}={1} And ", "FActivityID", iActivityID) : string.Empty));
            DataTable dt = _dbHelper.Query(strSQL);
            if (null == dt || dt.Rows.Count == 0)
                return;

            // Returns true, meaning the row is dropped, when obj2's text is not one of the
            // '|'-separated parts of obj1.
            Func<object, object, bool> f = (obj1, obj2) =>
            {
                //FWebShopInActivity里不包含fwebshopid,不适用
                if (Array.IndexOf(obj1.ToString().Split('|'), obj2.ToString()) == -1)
                    return true;
                return false;
            };

            List<DataRow> lstdt = dt.AsEnumerable().ToList();
            // Drops rows whose shop id is not listed in FWebShopInActivity. For example, "3|7"
            // keeps only shops 3 and 7.
            lstdt.RemoveAll(a => f(a["FWebShopInActivity"], a["FWebShopID"]));
            // FSitePayDate here is the DAY() number from the query. The SQL charindex test matches
            // substrings, so day 1 passes against "11|21"; this exact-token test then removes that
            // row. Rows with an empty month-day list are kept.
            lstdt.RemoveAll(a => a["FEffictiveRangeByMonthDay"].ToString().Length > 0 ? f(a["FEffictiveRangeByMonthDay"], a["FSitePayDate"]) : false);

            // Groups the remaining rows by requested FID. A FID with no matching activity gets no
            // entry and will be queried again.
            lstFids.ForEach(a =>
            {
                List<DataRow> lst = lstdt.FindAll(b => Convert.ToInt32(b["FID"]) == a);
                if (lst != null && lst.Count > 0)
                    _fidactivitys.Add(a, DataConvert<Activity>.ToList(lst));
            });
            dt.Dispose();
        }

        /// <summary>
        /// 根据活动id获取促销集合
        /// </summary>
        /// <param name="lstActs"></param>
        /// <returns></returns>
        public List<Promotion> GetPromotionByActivityID(List<int> lstActs)
        {
            // Follows the same cache-then-load pattern as GetActivityByFID, keyed by activity id.
            lock (_objlock)
            {
                if (_actpromotions == null)
                {
                    _actpromotions = new Dictionary<int, List<Promotion>>();
                    GetPromotionByActivityIdFormDB(lstActs);
                }

                List<Promotion> lstResult = new List<Promotion>();
                List<int> lstNotFindFids = new List<int>();
                lstActs.ForEach(a =>
                {
                    List<Promotion> fActivitys = new List<Promotion>();
                    //从缓存中读取
                    if (_actpromotions.TryGetValue(a, out fActivitys))
                        lstResult.AddRange(fActivitys);
                    else
                        lstNotFindFids.Add(a);
                });
                //找到集合不完整，从数据库中读取
                if (lstNotFindFids.Count > 0)
                {
                    GetPromotionByActivityIdFormDB(lstNotFindFids);
                    lstNotFindFids.ForEach(a =>
                    {
                        List<Promotion> fActivitys = new List<Promotion>();
                        if (_actpromotions.TryGetValue(a, out fActivitys))
                            lstResult.AddRange(fActivitys);
                    });
                }
                return lstResult;
            }
        }
        private void GetPromotionByActivityIdFormDB(List<int> lstActs)
        {
            string strSQL = string.Format(@"SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED 
                    select * from {0} 
                    where {1} in ({2}) and {3}=0 order by FPromotionID asc", "IC_CDPSPromotion",
                     "FActivityID", string.Join(",", lstActs.ToArray()), "FDeleted");
            DataTable dtOriginal = _dbHelper.Query(strSQL);
            if (null == dtOriginal || dtOriginal.Rows.Count == 0)
                return;
            lstActs.ForEach(a =>
            {
                // Converts the whole table again for each activity id and keeps the rows whose
                // FActivityID matches, in FPromotionID order as queried.
                List<Promotion> lst = DataConvert<Promotion>.ToList(dtOriginal).FindAll(b => b.FActivityID == a);
                if (lst != null && lst.Count > 0)
                    _actpromotions.Add(a, lst);
            });
            dtOriginal.Dispose();
        }

        /// <summary>
        /// 获取order集合方法
        /// </summary>
        /// <param name="lstFids"></param>
        /// <param name="bRelease">根据FID清除缓存</param>
        /// <returns></returns>
        public List<Order> GetOrderByFid(List<int> lstFids, bool bRelease = false)
        {
            lock (_objlock)
            {
                // Release mode only removes the given FIDs from the cache and returns null,
                // without querying. It also returns null when the cache was never built. The next
                // normal call reloads those FIDs from the database.
                if (bRelease)
                {
                    if (_orders == null)
                        return null;
                    lstFids.ForEach(a =>
                    {
                        if (_orders.ContainsKey(a))
                            _orders.Remove(a);
                    });
                    return null;
                }
                if (_orders == null)
                {
                    _orders = new Dictionary<int, List<Order>>();
                    GetOrderByFidFormDB(lstFids);
                }

                List<Order> lstResult = new List<Order>();
                List<int> lstNotFindFids = new List<int>();
                lstFids.ForEach(a =>
                {
                    List<Order> fActivitys = new List<Order>();
                    //从缓存中读取
                    if (_orders.TryGetValue(a, out fActivitys))
                        lstResult.AddRange(fActivitys);
                    else
                        lstNotFindFids.Add(a);
                });
                //找到集合不完整，从数据库中读取
                if (lstNotFindFids.Count > 0)
                {
                    GetOrderByFidFormDB(lstNotFindFids);
                    lstNotFindFids.ForEach(a =>
                    {
                        List<Order> fActivitys = new List<Order>();
                        if (_orders.TryGetValue(a, out fActivitys))
                            lstResult.AddRange(fActivitys);
                    });
                }

                return lstResult;
            }
        }

        /// <summary>
        /// A single-FID version of the list lookup, with the same cache-then-load steps but no
        /// release option.
        /// </summary>
        public List<Order> GetOrderByFid(int fid)
        {
            List<int> lstFid = new List<int>();
            lstFid.Add(fid);

            lock (_objlock)
            {
                if (_orders == null)
                {
                    _orders = new Dictionary<int, List<Order>>();
                    GetOrderByFidFormDB(lstFid);
                }

                List<Order> lstResult = new List<Order>();
                List<int> lstNotFindFids = new List<int>();
                lstFid.ForEach(a =>
                {
                    List<Order> fActivitys = new List<Order>();
                    //从缓存中读取
                    if (_orders.TryGetValue(a, out fActivitys))
                        lstResult.AddRange(fActivitys);
                    else
                        lstNotFindFids.Add(a);
                });
                //找到集合不完整，从数据库中读取
                if (lstNotFindFids.Count > 0)
                {
                    GetOrderByFidFormDB(lstNotFindFids);
                    lstNotFindFids.ForEach(a =>
                    {
                        List<Order> fActivitys = new List<Order>();
                        if (_orders.TryGetValue(a, out fActivitys))
                            lstResult.AddRange(fActivitys);
                    });
                }

                return lstResult;
            }
        }

        private void GetOrderByFidFormDB(List<int> lstFids)
        {
            // FActPayAmount is computed as FAmount minus FDiscountFee minus FBillDiscountFee; for
            // example, 100 - 10 - 5 gives 85.
            string strSQL = string.Format(@"SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED 
                   SELECT FID,FOrderID,FWebShopID,FWebShopType,FAmount-FDiscountFee-FBillDiscountFee as FActPayAmount,
                   FBillDiscountFee,FSiteOrderID From {0} WHERE FID IN ({1})", "IC_Web2ERPOrders", string.Join(",", lstFids));
            DataTable dtOriginal = _dbHelper.Query(strSQL);
            if (null == dtOriginal || dtOriginal.Rows.Count == 0)
                return;
            lstFids.ForEach(a =>
            {
                // Each cached list for a FID holds that order's header rows converted from the
                // query result.
                List<Order> lst = DataConvert<Order>.ToList(dtOriginal).FindAll(b => b.FID == a);
                if (lst != null && lst.Count > 0)
                    _orders.Add(a, lst);
            });
            dtOriginal.Dispose();
        }

        /// <summary>
        /// 获取orderentry集合方法
        /// </summary>
        /// <param name="lstFids"></param>
        /// <param name="bRelease">根据FID清除缓存</param>
        /// <returns></returns>
        public List<OrderEntry> GetOrderEntryByFid(List<int> lstFids, bool bRelease = false)
        {
            lock (_objlock)
            {
                if (bRelease)
                {
                    if (_orderentrys == null)
                        return null;
                    lstFids.ForEach(a =>
                    {
                        if (_orderentrys.ContainsKey(a))
                            _orderentrys.Remove(a);
                    });
                    return null;
                }
                if (_orderentrys == null)
                {
                    _orderentrys = new Dictionary<int, List<OrderEntry>>();
                    GetOrderEntryByFidFormDB(lstFids);
                }

                List<OrderEntry> lstResult = new List<OrderEntry>();
                List<int> lstNotFindFids = new List<int>();
                lstFids.ForEach(a =>
                {
                    List<OrderEntry> fActivitys = new List<OrderEntry>();
                    //从缓存中读取
                    if (_orderentrys.TryGetValue(a, out fActivitys))
                        lstResult.AddRange(fActivitys);
                    else
                        lstNotFindFids.Add(a);
                });
                //找到集合不完整，从数据库中读取
                if (lstNotFindFids.Count > 0)
                {
                    GetOrderEntryByFidFormDB(lstNotFindFids);
                    lstNotFindFids.ForEach(a =>
                    {
                        List<OrderEntry> fActivitys = new List<OrderEntry>();
                        if (_orderentrys.TryGetValue(a, out fActivitys))
                            lstResult.AddRange(fActivitys);
                    });
                }

                return lstResult;
            }
        }

        /// <summary>
        /// 获取订单详细集方法
        /// </summary>
        /// <param name="fid"></param>
        /// <returns></returns>
        public List<OrderEntry> GetOrderEntryByFid(int fid)
        {
            // Wraps the id in a list and takes the normal, non-release path.
            List<int> lstFid = new List<int>();
            lstFid.Add(fid);
            return GetOrderEntryByFid(lstFid, false);
        }

        /// <summary>
        /// Loads the non-promotion lines of each order, rebuilds whole packages from their
        /// component lines, and stores one merged line per item id for each FID.
        /// </summary>
        private void GetOrderEntryByFidFormDB(List<int> lstFids)
        {
            // The CTE sums lines with FPromotionID 0 per FID, item and package code, and derives a
            // weighted price. For example, 2 at 10 plus 3 at 20 give quantity 5, amount 80 and
            // price 16. The outer select joins back to the entries to read FMealID, with null
            // becoming '0'.
            string strSQL = string.Format(@"                   
                   with t as
                    (
	                    SELECT FID,FItemID,FPackagedGoods,sum(FQuantity) as FQuantity,sum(FQuantity*FPrice) as FAmount,
	                    sum(FQuantity*FPrice)/sum(FQuantity) as FPrice,sum(FDiscountFee) as FDiscountFee
	                    From {0}Entry with(nolock) WHERE FID IN ({1}) AND FPromotionID = 0 
	                    group by FID,FItemID,FPackagedGoods
                    )

                  SELECT distinct oe.FID,oe.FItemID,t.FQuantity,ISNUll(oe.FMealID,'0') AS FMealID,oe.FPackagedGoods, t.FPrice,t.FDiscountFee  
                  From {0}Entry oe with(nolock)
                  inner join t with(nolock) on t.FID = oe.FID and t.FItemID = oe.FItemID and oe.FPackagedGoods = t.FPackagedGoods
                  WHERE oe.FID IN ({1}) AND oe.FPromotionID = 0 
                  order by oe.fitemid asc", "IC_Web2ERPOrders", string.Join(",", lstFids.ToArray()));
            DataTable dtOriginal = _dbHelper.Query(strSQL);
            if (null == dtOriginal || dtOriginal.Rows.Count == 0)
                return;

            lstFids.ForEach(a =>
            {
                List<OrderEntry> lst = DataConvert<OrderEntry>.ToList(dtOriginal).FindAll(b => b.FID == a);
                if (lst != null && lst.Count > 0)
                {
                    // l holds the lines that carry a package code; lst keeps only the plain lines.
                    List<OrderEntry> l = lst.FindAll(p => p.FPackagedGoods > 0);

                    lst.RemoveAll(p => p.FPackagedGoods > 0);

                    // Maps each package code to a second map, from component item id to the number
                    // of whole packages that component's ordered quantity could fill.
                    var dicPGRate = new Dictionary<int, Dictionary<int, decimal>>();

                    l.ForEach(p =>
                    {
                        var pgCode = p.FPackagedGoods;
                        Dictionary<int, decimal> dicRate;
                        // Calls GetPackageGoods while this thread already holds _objlock, which
                        // works only because the lock is re-entrant.
                        List<PackageGoods> pgs = GetPackageGoods(pgCode);
                        // A package code with no definition in the database is treated as a plain
                        // line.
                        if (pgs == null) { p.FPackagedGoods = 0; lst.Add(p); return; }
                        // A later line for a package already seen updates its ratios. A component
                        // seeded with 0 takes the new ratio; otherwise the larger of the two
                        // values is kept.
                        if (dicPGRate.ContainsKey(pgCode))
                        {
                            dicRate = dicPGRate[pgCode];
                            pgs.FindAll(PG => PG.FItemID == p.FItemID).ForEach(PG =>
                            {
                                // times is the ordered quantity divided by the units needed per
                                // package; for example, 5 of an item used twice per package gives
                                // 2.5.
                                var times = p.FQuantity / PG.FQtyScrap;
                                if (dicRate.ContainsKey(PG.FItemID))
                                {
                                    if (dicRate[PG.FItemID] == 0 || (dicRate[PG.FItemID] < times))
                                        dicRate[PG.FItemID] = times;
                                }
                                else//没有组合物料，直接添加
                                    dicRate.Add(PG.FItemID, times);
                            });

                            dicPGRate[pgCode] = dicRate;
                        }
                        else
                        {
                            dicRate = new Dictionary<int, decimal>();
                            pgs.FindAll(PG => PG.FItemID == p.FItemID).ForEach(PG =>
                            {
                                var times = p.FQuantity / PG.FQtyScrap;
                                if (dicRate.ContainsKey(PG.FItemID))
                                {
                                    if (dicRate[PG.FItemID] == 0 || (dicRate[PG.FItemID] < times))
                                        dicRate[PG.FItemID] = times;
                                }
                                else//没有组合物料，直接添加
                                    dicRate.Add(PG.FItemID, times);
                            });

                            // Components that do not appear in the order are seeded with 0. The
                            // minimum below is then 0, so a package is formed only when every one
                            // of its components was ordered.
                            pgs.ForEach(PG =>
                            {
                                if (!dicRate.ContainsKey(PG.FItemID))
                                    dicRate.Add(PG.FItemID, 0);
                            });
                            dicPGRate.Add(pgCode, dicRate);
                        }
                    });

                    List<OrderEntry> bb = new List<OrderEntry>();
                    foreach (var item in dicPGRate)
                    {
                        // The number of whole packages is the floor of the smallest ratio, so
                        // ratios 2.5 and 3 give 2.
                        var times = Convert.ToInt32(Math.Floor(Convert.ToDouble(item.Value.Min(v => { return v.Value; }))));
                        // The package line uses the package code as both FItemID and
                        // FPackagedGoods. Its price adds each component line's price times that
                        // component's units per package; for example, 10×2 + 30×1 gives 50.
                        if (times > 0)
                            bb.Add(new OrderEntry()
                            {
                                FID = a,
                                FItemID = item.Key,
                                FPackagedGoods = item.Key,
                                FPrice = l.FindAll(o => o.FPackagedGoods == item.Key).Sum(p=>p.FPrice*GetPackageGoods(item.Key).Where(PG => PG.FItemID == p.FItemID).Sum(PG => PG.FQtyScrap)),
                                FQuantity = times
                            });

                        // Each line of the package returns as a plain line, with the quantity used
                        // by whole packages removed. For example, 5 − 2×2 leaves 1, and with times
                        // 0 the full quantity remains. A line whose item is not in the package
                        // definition keeps its full quantity.
                        var sm = l.FindAll(o => o.FPackagedGoods == item.Key);
                        var packagegoods = GetPackageGoods(item.Key);

                        foreach (var oe in sm)
                        {
                            var index = packagegoods.FindIndex(p => p.FItemID == oe.FItemID);
                            if (index >= 0)
                            {
                                bb.Add(new OrderEntry()
                                {
                                    FID = a,
                                    FItemID = oe.FItemID,
                                    FPackagedGoods = 0,
                                    FPrice =oe.FPrice,
                                    FQuantity = oe.FQuantity - (packagegoods[index].FQtyScrap * times)
                                });
                            }

                            else
                                bb.Add(new OrderEntry()
                                {
                                    FID = a,
                                    FItemID = oe.FItemID,
                                    FPackagedGoods = 0,
                                    FPrice = oe.FPrice,
                                    FQuantity = oe.FQuantity
                                });
                        }
                    }

                    if (bb.Count > 0)
                        lst.AddRange(bb);

                    // Merges lines by FItemID. The object returned by Copy() on the first line of
                    // each group takes the group's total quantity, and its other fields, such as
                    // price, come from that first line.
                    List<OrderEntry> olst = new List<OrderEntry>();
                    List<int> l1 = lst.Select(r=>r.FItemID).ToList();
                    l1 = l1.Distinct().ToList();
                    l1.ForEach(id =>
                    {
                        //物料ID相同的明细合并计算
                        var ol1 = lst.FindAll(r => r.FItemID == id);
                        OrderEntry oentry = lst.FirstOrDefault(r => r.FItemID == id).Copy();
                        oentry.FQuantity = ol1.Sum(r => r.FQuantity);
                        olst.Add(oentry);
                    });

                    // Only FIDs with at least one remaining line are stored.
                    _orderentrys.Add(a, olst);
                }
            });
            dtOriginal.Dispose();
        }

        /// <summary>
        /// 按促销ID返回购买物料条件
        /// </summary>
        /// <param name="lstpids"></param>
        /// <returns></returns>
        public List<BuyItem> GetBuyEntryByPromotionID(List<int> lstpids)
        {
            // Follows the same cache-then-load pattern, keyed by promotion id.
            lock (_objlock)
            {
                if (_buyentrys == null)
                {
                    _buyentrys = new Dictionary<int, List<BuyItem>>();
                    GetBuyEntryByPromotionIDFormDB(lstpids);
                }

                List<BuyItem> lstResult = new List<BuyItem>();
                List<int> lstNotFindFids = new List<int>();
                lstpids.ForEach(a =>
                {
                    List<BuyItem> fActivitys = new List<BuyItem>();
                    //从缓存中读取
                    if (_buyentrys.TryGetValue(a, out fActivitys))
                        lstResult.AddRange(fActivitys);
                    else
                        lstNotFindFids.Add(a);
                });
                //找到集合不完整，从数据库中读取
                if (lstNotFindFids.Count > 0)
                {
                    GetBuyEntryByPromotionIDFormDB(lstNotFindFids);
                    lstNotFindFids.ForEach(a =>
                    {
                        List<BuyItem> fActivitys = new List<BuyItem>();
                        if (_buyentrys.TryGetValue(a, out fActivitys))
                            lstResult.AddRange(fActivitys);
                    });
                }

                return lstResult;
            }
        }

        /// <summary>
        /// Wraps the single promotion id in a list for the list overload.
        /// </summary>
        public List<BuyItem> GetBuyEntryByPromotionID(int pid)
        {
            List<int> lstPids = new List<int>();
            lstPids.Add(pid);
            return GetBuyEntryByPromotionID(lstPids);
        }

        private void GetBuyEntryByPromotionIDFormDB(List<int> lstpids)
        {
            string strSQL = string.Format(@"SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED 
                     select * from {0} where {1} in ({2}) and {3} =0 order by FItemID asc", "IC_CDPSBuyItem",
                     "FPromotionID", string.Join(",", lstpids.ToArray()), "FDeleted");
            DataTable dtOriginal = _dbHelper.Query(strSQL);
            if (null == dtOriginal || dtOriginal.Rows.Count == 0)
                return;
            lstpids.ForEach(a =>
            {
                // Keeps the non-deleted buy rows of each promotion, ordered by FItemID as queried.
                List<BuyItem> lst = DataConvert<BuyItem>.ToList(dtOriginal).FindAll(b => b.FPromotionID == a);
                if (lst != null && lst.Count > 0)
                    _buyentrys.Add(a, lst);
            });
            dtOriginal.Dispose();
        }

        /// <summary>
        /// 按促销ID返回赠品条件
        /// </summary>
        /// <param name="lstpids"></param>
        /// <returns></returns>
        public List<GiftItem> GetGiftEntryByPromotionID(List<int> lstpids)
        {
            lock (_objlock)
            {
                if (_giftentrys == null)
                {
                    _giftentrys = new Dictionary<int, List<GiftItem>>();
                    GetGiftEntryByPromotionIDFormDB(lstpids);
                }

                List<GiftItem> lstResult = new List<GiftItem>();
                List<int> lstNotFindFids = new List<int>();
                lstpids.ForEach(a =>
                {
                    List<GiftItem> fActivitys = new List<GiftItem>();
                    //从缓存中读取
                    if (_giftentrys.TryGetValue(a, out fActivitys))
                        lstResult.AddRange(fActivitys);
                    else
                        lstNotFindFids.Add(a);
                });
                //找到集合不完整，从数据库中读取
                if (lstNotFindFids.Count > 0)
                {
                    GetGiftEntryByPromotionIDFormDB(lstNotFindFids);
                    lstNotFindFids.ForEach(a =>
                    {
                        List<GiftItem> fActivitys = new List<GiftItem>();
                        if (_giftentrys.TryGetValue(a, out fActivitys))
                            lstResult.AddRange(fActivitys);
                    });
                }

                return lstResult;
            }
        }

        /// <summary>
        /// Wraps the single promotion id in a list for the list overload.
        /// </summary>
        public List<GiftItem> GetGiftEntryByPromotionID(int pid)
        {
            List<int> lstPids = new List<int>();
            lstPids.Add(pid);
            return GetGiftEntryByPromotionID(lstPids);
        }

        private void GetGiftEntryByPromotionIDFormDB(List<int> lstpids)
        {
            // Joins gift rows to the item master to read sale price, barcode (empty when null),
            // FErpClsID and FQtyDecimal. FQty is exposed as FQuantity, a null FUnitID becomes 0,
            // and FPackagedGoods is fixed at 0. Because the join is inner, a gift whose item has
            // no t_ICItem row is not returned.
            string strSQL = string.Format(@"SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED 
select --0 as FID,'' as FOrderID, 
f.FPromotionID,  f.FItemID ,f.FQty as FQuantity,f.FSum ,f.FIndex ,f.FAdditionBase,t1.FSalePrice,
isnull(f.FUnitID,0) as FUnitID,--/*ISNULL(t1.FSPID,0)*/ 0 AS FSPID,/*ISNULL(t1.FDefaultLoc,0)*/ 0 AS FStockID,
--GETDATE() as FCreateDate,'1' as FIsFree, 
ISNULL(t1.FBarcode,'')AS FBarcode,0 as FPackagedGoods,t1.FErpClsID,t1.FQtyDecimal
from {0} f INNER JOIN {1} t1 ON f.{2} = t1.{2}
where f.{3} in ({4}) and f.{5} =0", "IC_CDPSGiftItem", "t_ICItem", "FItemID", "FPromotionID", string.Join(",", lstpids.ToArray()), "FDeleted");
            DataTable dtOriginal = _dbHelper.Query(strSQL);
            if (null == dtOriginal || dtOriginal.Rows.Count == 0)
                return;
            lstpids.ForEach(a =>
            {
                List<GiftItem> lst = DataConvert<GiftItem>.ToList(dtOriginal).FindAll(b => b.FPromotionID == a);
                if (lst != null && lst.Count > 0)
                    _giftentrys.Add(a, lst);
            });
            dtOriginal.Dispose();
        }

        /// <summary>
        /// 按组合物料ID返回物料组合ID
        /// </summary>
        /// <param name="packagecode"></param>
        /// <returns></returns>
        public List<PackageGoods> GetPackageGoods(int packagecode)
        {
            // An unknown package code returns null and is not cached, so every lookup for it
            // queries again. GetOrderEntryByFidFormDB relies on that null to treat the line as
            // plain.
            lock (_objlock)
            {
                if (_packagegoods == null)
                {
                    _packagegoods = new Dictionary<int, List<PackageGoods>>();
                    GetPackageGoodsFormDB(packagecode);
                }

                List<PackageGoods> lstResult = new List<PackageGoods>();
                if (!_packagegoods.TryGetValue(packagecode, out lstResult))
                    lstResult = GetPackageGoodsFormDB(packagecode);

                return lstResult;
            }
        }
        //读取指定组合物料
        private List<PackageGoods> GetPackageGoodsFormDB(int packagecode)
        {
            // Lists the component rows of one package code, each with its units per package and
            // the first FTypeID 4 barcode in ascending order, or '' when there is none.
            string strSQL = string.Format(@"SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED
                    select t1.FItemID ,t1.FUnitID,t1.FQtyScrap ,isnull((select top 1 FBarcode from t_Barcode where 
                    FItemID=t1.FItemID and FTypeID=4 order by FBarcode asc),'') as FBarCode,t1.FPrice,t0.FGoodsCode
                    from t_PackagedGoods t0 inner join t_PackagedGoodsEntry t1 on t1.FID=t0.FID
                    WHERE t0.FGoodsCode=" + packagecode);
            DataTable dt = _dbHelper.Query(strSQL);
            if (null == dt || dt.Rows.Count == 0)
                return null;

            List<PackageGoods> lst = DataConvert<PackageGoods>.ToList(dt);
            if (lst != null && lst.Count > 0)
                _packagegoods.Add(packagecode, lst);
            dt.Dispose();
            return lst;
        }

        /// <summary>
        /// 获取数据库里的配置
        /// </summary>
        /// <param name="sKey"></param>
        /// <returns></returns>
        public string GetSystemProfile(string sKey)
        {
            // Each key's value is cached after its first read. A missing row yields "1", and that
            // default is cached too, so later database changes are not seen by this instance.
            // Single quotes in the key are doubled inside the literal.
            lock (_objlock)
            {
                string result = string.Empty;
                if (this._systemprofile == null)
                {
                    this._systemprofile = new Dictionary<string, string>();
                }
                if (!this._systemprofile.TryGetValue(sKey, out result))
                {
                    DataTable dt = this._dbHelper.Query("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED \r\n                        select FValue from t_SystemProfile where FCategory ='EC' and FKey='" + sKey.Replace("'", "''") + "'");
                    if ((dt == null) || (dt.Rows.Count == 0))
                    {
                        result = "1";
                    }
                    else
                    {
                        result = dt.Rows[0][0].ToString();
                    }
                    this._systemprofile.Add(sKey, result);
                }
                return result;
            }
        }

        /// <summary>
        /// 获取赠品赠送数量
        /// </summary>
        /// <param name="proItemKey"></param>
        /// <param name="iResult"></param>
        /// <returns></returns>
        public bool TryGetGiftSum(string proItemKey, out decimal? iResult)
        {
            // The key has the form "promotionId|itemId", for example "12|305". It needs at least
            // two integer parts, or the indexing or int.Parse throws.
            string[] str = proItemKey.Split('|');
            var dicGiftItem = new Dictionary<int, decimal?>();
            decimal? ydqty = 0;

            // A missing promotion leaves ydqty at 0, so the method returns true with 0. A
            // promotion without that item sets -1, which returns false. _giftQtyRemain exists only
            // after UpdateGiftQtyRemain has loaded at least one row.
            if (_giftQtyRemain.TryGetValue(int.Parse(str[0]), out dicGiftItem))
                if (!dicGiftItem.TryGetValue(int.Parse(str[1]), out ydqty))
                    ydqty = -1;

            iResult = ydqty;

            // Returns false for a null remaining quantity (gift quantity not set in the database)
            // or a negative one, and true for any value of 0 or more.
            if (!(iResult.GetValueOrDefault() >= 0) || (!iResult.HasValue))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 更改赠品赠送数量(提交订单时调用)
        /// </summary>
        /// <param name="proItemKey"></param>
        /// <param name="iValue"></param>
        public void UpdateGiftSum(string proItemKey, decimal iValue)
        {
            // Reduces the remaining quantity in memory only; for example, 5 minus 2 leaves 3. A
            // null stays null through lifted arithmetic, and unknown promotion or item ids are
            // ignored.
            string[] str = proItemKey.Split('|');
            var dicGiftItem = new Dictionary<int, decimal?>();
            decimal? ydqty = 0;
            var itemid = int.Parse(str[1]);

            if (_giftQtyRemain.TryGetValue(int.Parse(str[0]), out dicGiftItem))
                if (dicGiftItem.TryGetValue(itemid, out ydqty))
                    dicGiftItem[itemid] = dicGiftItem[itemid] - iValue;
        }

        /// <summary>
        /// 获取物料信息
        /// </summary>
        /// <param name="itemid"></param>
        /// <returns></returns>
        public DataRow GetItemInfo(int itemid)
        {
            // Follows the same single-id pattern as GetActivityByActivityID. An item with no
            // t_ICItem row returns null and is queried again on the next call.
            lock (_objlock)
            {
                if (_iteminfo == null)
                {
                    _iteminfo = new Dictionary<int, DataRow>();
                    GetItemInfoFormDB(itemid);
                }

                if (_iteminfo.ContainsKey(itemid))
                    return _iteminfo[itemid];
                else
                {
                    GetItemInfoFormDB(itemid);
                    return _iteminfo.ContainsKey(itemid) ? _iteminfo[itemid] : null;
                }
            }
        }

        private void GetItemInfoFormDB(int itemid)
        {
            string strSQL = string.Format(@"SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED 
                         select * from t_ICItem where FItemID ={0}", itemid);
            DataTable dt = _dbHelper.Query(strSQL);
            if (null == dt || dt.Rows.Count == 0)
                return;

            // Stores the whole t_ICItem row for the item.
            _iteminfo.Add(itemid, dt.Rows[0]);
            dt.Dispose();
        }

        /// <summary>
        /// 更改赠品赠送数量
        /// </summary>
        /// <param name="lstFids"></param>
        public void UpdateGiftQtyRemain(List<int> lstFids)
        {
            // An activity overlaps when it starts within the earliest-to-latest pay dates, ends
            // within them, or spans them. Used quantities come from every entry of those
            // promotions, not only the given FIDs. Item lines count by FItemID. Packages count as
            // their summed line quantity divided by the package's total component units, so 6 over
            // 2+1 gives 2, keyed by package code. The UPDATE writes FQtyRemain as FSum minus the
            // used quantity, or FSum when none was used.
            string strSQL = string.Format(@"
IF OBJECT_ID('tempdb..#temp', 'U') IS NOT NULL
DROP TABLE #temp
IF OBJECT_ID('tempdb..#temp1', 'U') IS NOT NULL
DROP TABLE #temp1
IF OBJECT_ID('tempdb..#temppromotionid', 'U') IS NOT NULL
DROP TABLE #temppromotionid
IF OBJECT_ID('tempdb..#package', 'U') IS NOT NULL
DROP TABLE #package

declare
	@earliest DateTime,
	@latest DateTime
set @earliest = (select min(FSitePayDate) from {1} with(nolock) where FID in ({0}))
set @latest =  (select max(FSitePayDate) from {1} with(nolock) where FID in ({0}))

SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED 
select pro.FPromotionID into #temppromotionid from {2} pro 
    inner join {3} act on act.FDeleted=0 and act.FActivityID = pro.FActivityID and 
    ((act.FStartTime >= @earliest and act.FStartTime<=@latest) or (act.FEndTime >= @earliest and act.FEndTime<=@latest)
     or (act.FStartTime <= @earliest and act.FEndTime >= @latest))
    inner join {4} gift on gift.FPromotionID = pro.FPromotionID and gift.FSum is not null

create table #temp
(
    FPromotionID int,
    FItemID int,
    FQuantity int
)

create table #package
(
	PackageCode int,
    FQtyScrap int
)

insert #package
select t2.FGoodsCode,sum(t1.FQtyScrap) as FQtyScrap from t_PackagedGoodsEntry t1
	   inner join t_PackagedGoods t2 on t1.fid =t2.fid
	   group by t2.FGoodsCode 

insert #temp (FQuantity,FPromotionID,FItemID)
select ISNULL(FQuantity,0) as FQuantity,FPromotionID,FItemID from {1}Entry  
where Exists (select 1 from #temppromotionid where FPromotionid ={1}Entry.FPromotionID)

insert #temp (FQuantity,FItemID,FPromotionID)
select FQuantity/#package.FQtyScrap,FPackagedGoods,FPromotionID  from (
select sum(oe.FQuantity) as FQuantity,FPackagedGoods,FPromotionID from {1}Entry oe
where Exists (select 1 from #temppromotionid where FPromotionid =oe.FPromotionID)
group by FPromotionID,FPackagedGoods
) as t1
inner join #package on t1.FPackagedGoods = #package.PackageCode 

select * into #temp1 from #temp where 1=2
insert into #temp1 select FPromotionID,FItemID,Sum(Fquantity) from #temp group by FPromotionID,FItemID

update {4} set FQtyRemain = {4}.FSum -
(case when (select count(#temp1.FitemID) from #temp1 where #temp1.FPromotionID ={4}.FPromotionID and #temp1.FItemID={4}.FItemID) > 0
 then (select #temp1.FQuantity from #temp1 where #temp1.FPromotionID ={4}.FPromotionID and #temp1.FItemID={4}.FItemID)
 else 0 end)
where exists (select 1 from #temppromotionid where #temppromotionid.FPromotionID = {4}.FPromotionID)

drop table #temp
drop table #temp1
drop table #temppromotionid
drop table #package

select gift.FPromotionID as FPromotionID,gift.FItemID as FItemID,gift.FQtyRemain as FQtyRemain 
from {4} gift 
inner join {2} pro on pro.FPromotionID = gift.FPromotionID
inner join {3} act on act.FDeleted=0 and act.FActivityID = pro.FActivityID
where ((act.FStartTime >= @earliest and act.FStartTime<=@latest) or (act.FEndTime >= @earliest and act.FEndTime<=@latest)
       or (act.FStartTime <= @earliest and act.FEndTime >= @latest)) 
	   and gift.FDeleted = 0",
     string.Join(",", lstFids),
     "IC_Web2ERPOrders",
     "IC_CDPSPromotion",
     "IC_CDPSActivity",
     "IC_CDPSGiftItem");
            DataTable dtOriginal = _dbHelper.Query(strSQL);

            // When the query returns no rows the cache is left as it was, and it stays null if it
            // was never loaded.
            if (null == dtOriginal || dtOriginal.Rows.Count == 0)
                return;

            if (_giftQtyRemain == null)
                _giftQtyRemain = new Dictionary<int, Dictionary<int, decimal?>>();

            foreach (DataRow row in dtOriginal.Rows)
            {
                int fpromotionid = int.Parse(row["FPromotionID"].ToString());
                int fitemid = int.Parse(row["FItemID"].ToString());
                decimal? fqtyremain = 0;
                // A database null is kept as null, so TryGetGiftSum returns false for that gift.
                if (row["FQtyRemain"] == DBNull.Value)
                    fqtyremain = null;
                else
                    fqtyremain = decimal.Parse(row["FQtyRemain"].ToString());

                Dictionary<int, decimal?> fitemqty = new Dictionary<int, decimal?>();
                // A new promotion gets its own item map. For a known promotion the item's value is
                // overwritten, and promotions absent from this result keep their earlier values.
                if (!_giftQtyRemain.TryGetValue(fpromotionid, out fitemqty))
                {
                    var bb = new Dictionary<int, decimal?>();
                    bb.Add(fitemid, fqtyremain);
                    _giftQtyRemain.Add(fpromotionid, bb);
                }
                else
                    fitemqty[fitemid] = fqtyremain;
            }
        }
    }
}
