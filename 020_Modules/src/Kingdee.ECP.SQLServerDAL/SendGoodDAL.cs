/*
 * Builds SQL Server queries for shipping and waybill work and returns the results. Most public
 * methods turn a list of order ids, an order number or a setting key into one statement, run it
 * through MidData, and return a DataTable, a scalar or a dictionary. Text values are placed inside
 * quoted literals after EscapeSql doubles their quotes. Numeric id lists pass through JoinIds. The
 * two batch methods instead copy their ids into a temporary table made for that call, and the
 * private ExecuteDt runs table creation, bulk copy and query on one connection and transaction. No
 * state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Kingdee.ECP.SQLServerDAL.LogFactory;

namespace Kingdee.ECP.SQLServerDAL
{
    /// <summary>
    /// 发货接口DAL
    /// </summary>
    public static class SendGoodDAL
    {
        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSql(string value)
        {
            // Doubles every single quote so the value can sit inside a '...' SQL literal, so
            // O'Neil becomes O''Neil. A null stays null, and concatenation or string.Format then
            // renders it as nothing, which gives an empty literal.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 拼接内码列表（非数字的内码不参与匹配）
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        private static string JoinIds(List<string> ids)
        {
            // Renders each id as a bare number for an IN (...) list, so ["12", "x", "007"] gives
            // "12,NULL,7". A non-numeric id becomes NULL, which matches no row because a
            // comparison with NULL is never true. The list must hold at least one id, since an
            // empty list yields IN (), which SQL Server does not accept.
            return string.Join(",", ids.Select(id =>
            {
                long value;
                return long.TryParse(id, out value) ? value.ToString() : "NULL";
            }));
        }

        /// <summary>
        /// 根据EMS参数名查询EMS参数值
        /// </summary>
        /// <param name="sysAccount"></param>
        /// <returns></returns>
        public static string GetEMSSysAccount(string sysAccount)
        {
            // Looks the name up in IC_SynchSetting. The name is escaped before it goes inside the
            // quoted literal.
            string commandText = "select FSettingValue from IC_SynchSetting where FSettingName='" + EscapeSql(sysAccount) + "'";

            object obj = MidData.ExecuteScalar(commandText);

            // A missing value yields string.Empty rather than null, whether it arrives as null or
            // as DBNull.Value.
            if (obj != DBNull.Value && obj != null)
            {
                return obj.ToString();
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// 获取订单记录集
        /// </summary>
        /// <param name="localTid"></param>
        /// <returns></returns>
        public static DataTable GetTrades(List<string> localTid)
        {
            // Inner joins on all three area levels and on IC_WebshopToStorage drop any order whose
            // province, city, district or shop has no matching row, unlike the left-joined queries
            // below. Only the logistics join is optional, so FHelpCode may be DBNull. No ORDER BY
            // is given, so row order is up to SQL Server.
            string sql = string.Format(@"SELECT a.FOrderID, a.FSiteOrderID,a.FConsignee,are_a.FName as Province ,are_b.FName as City, 
are_c.FName as District,  a.FWeight, a.FDeliveryAddress, a.FZipCode, a.FMobile,a.FTelephone,a.fwebshopfid,d.FWebshopID,
d.FWebShopType,e.FHelpCode,isnull(d.FShopCategory,'') as FShopCategory,a.FLogisticsOrder,FSellerMessage            
FROM  IC_Web2ERPOrders as a  
inner join IC_Area as are_a on a.FDeliveryProvince = are_a.FID
inner join IC_Area as are_b on a.FDeliveryCity = are_b.FID 
inner join IC_Area as are_c on a.FDeliveryDistrict = are_c.FID 
inner join IC_WebshopToStorage d on a.FWebshopID=d.FWebshopID 
left join IC_Logistics e on a.Flogisticsid=e.FItemID 
where a.FID in ({0})", JoinIds(localTid));
            return MidData.ExecuteDt(sql);
        }

        /// <summary>
        /// 获取订单记录集以及拼接他们快递代码（为了批量下单用）
        /// </summary>
        /// <param name="localTid"></param>
        /// <returns></returns>
        public static DataTable GetTradesAndCpCode(List<string> localTid)
        {
            // Unlike its siblings, this query filters on FOrderID rather than FID, so the ids are
            // quoted strings: ["A1","B'2"] becomes 'A1','B''2'. In the output, single quotes in
            // the name, address and phone columns become the full-width ‘ and double quotes are
            // removed. All joins are left joins, so an unmatched area or shop gives DBNull. Rows
            // are grouped by authorised shop, shop, courier help code and then address.
            string sql = string.Format(@"SELECT a.FOrderID, a.FSiteOrderID,replace(replace(a.FConsignee,'''','‘'),'""','') as FConsignee,are_a.FName as Province ,are_b.FName as City, 
are_c.FName as District,  a.FWeight, replace(replace(a.FDeliveryAddress,'''','‘'),'""','') as FDeliveryAddress, a.FZipCode,
replace(replace(a.FMobile,'''','‘'),'""','') as FMobile,replace(replace(a.FTelephone,'''','‘'),'""','') as FTelephone,a.fwebshopfid,d.FWebshopID,
d.FWebShopType,e.FHelpCode,isnull(d.FShopCategory,'') as FShopCategory,a.FLogisticsOrder,a.FID
,isnull(d.FStartElectronicWebShopID,'') as FStartElectronicWebShopID          
FROM  IC_Web2ERPOrders as a  
left join IC_Area as are_a on a.FDeliveryProvince = are_a.FID
left join IC_Area as are_b on a.FDeliveryCity = are_b.FID 
left join IC_Area as are_c on a.FDeliveryDistrict = are_c.FID 
left join IC_WebshopToStorage d on a.FWebshopID=d.FWebshopID 
left join IC_Logistics e on a.Flogisticsid=e.FItemID 
where a.FOrderID in ('{0}') 
order by d.FStartElectronicWebShopID,d.FWebshopID,e.FHelpCode,are_a.FName,are_b.FName,are_c.FName ", string.Join("','", localTid.Select(EscapeSql)));
            return MidData.ExecuteDt(sql);
        }

        /// <summary>
        /// 获取顺丰下单用的订单信息（以及它对应的省市区）
        /// </summary>
        /// <param name="localTid"></param>
        /// <returns></returns>
        public static DataTable GetSfexpressTrades(List<string> localTid)
        {
            // READ UNCOMMITTED lets this batch read rows that other transactions have not
            // committed, instead of waiting on their locks. Besides the order and address fields,
            // it reads the courier account columns from IC_Logistics and the parcel count and
            // insured value from IC_Web2ERPOrdersEx. ISNULL turns missing values into '' or 0,
            // except FParcelQuantity, which defaults to 1, and FIsCod, which defaults to '0'.
            string sql = string.Format(@"SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED
SELECT a.FID,a.FOrderID,a.FDiscountFee,a.FAmount,a.FBillDiscountFee,a.FWeight,a.FTotalFreight,
replace(replace(a.FConsignee,'''','‘'),'""','') as FConsignee,ISNULL(are_a.FName,'') as Province,ISNULL(are_b.FName,'') as City,ISNULL(are_c.FName,'') as District, 
replace(replace(a.FDeliveryAddress,'''','‘'),'""','') as FDeliveryAddress,a.fwebshopfid,d.FWebshopID,ISNULL(a.FIsCod,'0') AS FIsCod,
replace(replace(a.FMobile,'''','‘'),'""','') as FMobile,replace(replace(a.FTelephone,'''','‘'),'""','') as FTelephone,
d.FWebShopType,a.FLogisticsOrder,ISNULL(e.FItemID,0) AS Flogisticsid,ISNULL(e.FBigAccountDataId,'') AS FClientCode,
ISNULL(e.FBigAccountDataPassWord,'') AS FCheckword,ISNULL(e.FCustid,'') AS FCustid,ISNULL(e.FPayMethod,0) AS FPayMethod,
ISNULL(e.FExpressType,0) AS FExpressType,ISNULL(e.FCODCustID,'') AS FCODCustID,replace(replace(ISNULL(e.FThirdArea,''),'''','‘'),'""','') AS FThirdArea
,ISNULL(e.FInsureRate, 0) AS FInsureRate,ISNULL(ae.FParcelQuantity, 1) AS FParcelQuantity,ISNULL(ae.FInsuredValue,0) AS FInsuredValue
FROM  IC_Web2ERPOrders as a
LEFT JOIN IC_Web2ERPOrdersEx ae ON a.FID = ae.FID  
left join IC_Area as are_a on a.FDeliveryProvince = are_a.FID
left join IC_Area as are_b on a.FDeliveryCity = are_b.FID 
left join IC_Area as are_c on a.FDeliveryDistrict = are_c.FID 
left join IC_WebshopToStorage d on a.FWebshopID=d.FWebshopID 
left join IC_Logistics e on a.Flogisticsid=e.FItemID 
LEFT JOIN IC_SfExpressType f ON e.FExpressType = f.FID
where a.FID in ({0}) 
order by d.FStartElectronicWebShopID,d.FWebshopID,e.FHelpCode,are_a.FName,are_b.FName,are_c.FName ", JoinIds(localTid));

            return MidData.ExecuteDt(sql);
        }

        /// <summary>
        /// 获取和记录对应的ID以及重量和的集合
        /// </summary>
        /// <param name="localTid"></param>
        /// <returns></returns>
        public static Dictionary<string, decimal> GetTradesWeight(List<string> localTid)
        {
            // Computes a weight only for orders whose stored FWeight is exactly 0. Orders with a
            // nonzero weight, or with no entry rows, are absent from the result. Each entry adds
            // (quantity / unit coefficient) × (gross weight / weight-unit coefficient). For
            // example, quantity 12 with coefficient 6 and gross weight 500 with coefficient 1000
            // gives 2 × 0.5 = 1. Inner joins drop entries whose item or either unit is missing,
            // and a zero coefficient makes SQL Server raise a divide-by-zero error.
            string sql = string.Format(@"SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED
SELECT  t1.FOrderID, SUM((t2.FQuantity / t4.FCoefficient) * (t3.FGrossWeight / t5.FCoefficient)) AS FWeight
FROM    IC_Web2ERPOrders t1
        INNER JOIN IC_Web2ERPOrdersEntry t2 ON t1.FID = t2.FID
        INNER JOIN t_ICItem t3 ON t3.FItemID = t2.FItemID
        INNER JOIN t_MeasureUnit t4 ON t3.FUnitID = t4.FMeasureUnitID
        INNER JOIN t_MeasureUnit t5 ON t3.FMaund = t5.FMeasureUnitID
WHERE t1.FID IN ({0}) AND t1.FWeight = 0
GROUP BY t1.FOrderID", JoinIds(localTid));
            using (DataTable dt = MidData.ExecuteDt(sql))
            {
                var dic = new Dictionary<string, decimal>();
                foreach (DataRow row in dt.Rows)
                {
                    // Keyed by order number, and GROUP BY gives one row per FOrderID. Should a key
                    // repeat, the indexer overwrites instead of throwing. A NULL sum, for example
                    // when every quantity is NULL, makes Convert.ToDecimal throw.
                    dic[Convert.ToString(row["FOrderID"])] = Convert.ToDecimal(row["FWeight"]);
                }
                return dic;
            }
        }
        /// <summary>
        /// 获取订单对应的子订单信息
        /// </summary>
        /// <param name="localTid"></param>
        /// <returns></returns>
        public static DataTable GetWebOrderItems(List<string> localTid)
        {
            // Returns one row per entry line for the given FIDs, with the header's FOrderID and
            // FID. itemName prefers the catalogue name from t_ICItem and falls back to the online
            // title when no item matches or its name is NULL. Quotes are normalised as in the
            // order queries.
            string sql = string.Format(@"SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED
select c.FOrderID,replace(replace(isnull(b.FName,FOnlineTitle),'''','‘'),'""','') as itemName,a.FQuantity,
replace(replace(a.FOnlineTitle,'''','‘'),'""','') as FOnlineTitle,c.FID,a.FPrice
from IC_Web2ERPOrdersEntry a 
INNER JOIN IC_Web2ERPOrders c ON a.FID = c.FID
left join t_ICItem b on a.FItemID = b.FItemID
where c.FID in ({0})", JoinIds(localTid));
            return MidData.ExecuteDt(sql);
        }

        /// <summary>
        /// 根据订单号获取订单子单信息
        /// </summary>
        /// <param name="localTid"></param>
        /// <returns></returns>
        public static DataTable GetOrderItems(string localTid)
        {
            // Selects the entries of one order by order number through the join to
            // IC_Web2ERPOrders, with the number escaped and quoted. If several orders share that
            // number, the entries of all of them come back.
            string sql = string.Format(@"SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED
select a.FOrderID,replace(replace(isnull(b.FName,a.FOnlineTitle),'''','‘'),'""','') as itemName,a.FQuantity,
replace(replace(a.FOnlineTitle,'''','‘'),'""','') as FOnlineTitle ,a.FID  from IC_Web2ERPOrdersEntry a INNER JOIN IC_Web2ERPOrders c ON a.FID = c.FID left join
t_ICItem b on a.FItemID = b.FItemID where c.FOrderID='{0}'", EscapeSql(localTid));
            return MidData.ExecuteDt(sql);
        }
        /// <summary>
        /// 获取订单子单信息
        /// </summary>
        /// <param name="localTid"></param>
        /// <returns></returns>
        public static DataTable GetOrderItems(List<string> localTid)
        {
            // Filters entry rows on their own FID with no join to the order header, so FOrderID
            // here is read from the entry table. FChildOrderID is included, which the single-order
            // overload leaves out.
            string sql = string.Format(@"SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED
select a.FOrderID,replace(replace(isnull(b.FName,a.FOnlineTitle),'''','‘'),'""','') as itemName,a.FQuantity,
replace(replace(a.FOnlineTitle,'''','‘'),'""','') as FOnlineTitle,a.FID,a.FChildOrderID  from IC_Web2ERPOrdersEntry a left join
t_ICItem b on a.FItemID = b.FItemID where a.fid in ({0})", JoinIds(localTid));
            return MidData.ExecuteDt(sql);
        }
        /// <summary>
        /// 获取公司信息
        /// </summary>
        /// <returns></returns>
        public static DataTable GetSendAddrInfo()
        {
            // Returns key/value rows rather than columns, only for the listed keys in the General
            // category. Callers look values up by FKey and must handle a key that has no row.
            string sql = "select FKey,FValue from t_systemprofile where FCategory ='General' and fkey in ('CompanyAddress','CompanyPhone','CompanyName','CompanyPostalCode','CompanyContact') ";
            return MidData.ExecuteDt(sql);
        }
        /// <summary>
        /// 获取网店信息
        /// </summary>
        /// <returns></returns>
        public static DataTable GetWebShopList()
        {
            // Reads every shop mapping with no filter. Sender name and phone are kept per shop.
            string sql = "select FID,FWebshopID,FWebshopName,FSender,FSenderTelphone from IC_WebshopToStorage ";
            return MidData.ExecuteDt(sql);
        }
        /// <summary>
        /// 根据网店获取网店信息（为了批量下单）
        /// </summary>
        /// <returns></returns>
        public static DataTable GetWebShopListForSfexpress()
        {
            // Returns the same shop list plus the sender's province, city and district names, each
            // '' when its area id has no match. Quotes in the send address are normalised like the
            // receiver fields elsewhere.
            string sql = @"select a.FID,a.FWebshopID,a.FWebshopName,a.FSender,a.FSenderTelphone,
ISNULL(b.FName,'') as Province,ISNULL(c.FName,'') as City,ISNULL(d.FName,'') as District,
replace(replace(a.FSendAddress,'''','‘'),'""','') AS FSendAddress 
from IC_WebshopToStorage a
left join IC_Area as b on a.FSendProvince = b.FID
left join IC_Area as c on a.FSendCity = c.FID 
left join IC_Area as d on a.FSendDistrict = d.FID";
            return MidData.ExecuteDt(sql);
        }

        /// <summary>
        /// 保存订单的快递单号
        /// </summary>
        /// <param name="localOrderid"></param>
        /// <param name="exprNo"></param>
        public static void SaveExpressID(string localOrderid, string exprNo)
        {
            // Writes the waybill number to every order row that carries that order number, with
            // both values escaped. This method does not check how many rows changed.
            string sql = string.Format("update IC_Web2ERPOrders set FLogisticsOrder='{0}' where FOrderID='{1}'", EscapeSql(exprNo), EscapeSql(localOrderid));
            MidData.ExecuteSql(sql);
        }
        /// <summary>
        /// 获取发货地址信息
        /// </summary>
        /// <returns></returns>
        public static DataTable GetShippingAddress()
        {
            // TOP 1 without ORDER BY leaves the choice of row to SQL Server, so the result is
            // fixed only when the table holds a single address. An empty table gives an empty
            // DataTable.
            string sql = "select top 1 * from dbo.IC_SellerAddress ";
            return MidData.ExecuteDt(sql);
        }

        /// <summary>
        /// 根据外部单号取到外部单号和物流单号集合(为了批量查询物流)
        /// </summary>
        /// <param name="lstFID"></param>
        /// <returns></returns>
        public static DataTable GetWebOrderForQueryLogistics(List<string> lstFID)
        {
            // Chains two left joins: from the order to IC_Logistics by item id, then to
            // IC_Kuaidi100Logistics by courier number. FKDNumber is '' whenever either link is
            // missing, and FLogisticsID is 0 when the order has no matching courier.
            string strsql = string.Format(@"SELECT t1.FID,t1.FOrderID,t1.FLogisticsOrder,ISNULL(t2.FItemID,0) AS FLogisticsID,
ISNULL(t3.FKDNumber,'') AS FKDNumber,ISNULL(t2.FName,'') AS FName,ISNULL(t3.FNumber,'') AS FNumber
FROM IC_Web2ERPOrders t1
LEFT JOIN IC_Logistics t2 ON t1.Flogisticsid = t2.FItemID
LEFT JOIN IC_Kuaidi100Logistics t3 ON t2.FNumber = t3.FNumber
WHERE t1.FID IN ({0})",JoinIds(lstFID));
            return MidData.ExecuteDt(strsql);
        }

        /// <summary>
        /// Reads one value from t_SystemProfile in the EC category by key. A null scalar returns
        /// null, while DBNull becomes string.Empty through Convert.ToString.
        /// </summary>
        public static string GetECSystemProfileValue(string key)
        {
            var objValue = MidData.ExecuteScalar(string.Format("SELECT FValue FROM t_SystemProfile WHERE FKey = '{0}' AND FCategory = 'EC'", EscapeSql(key)));
            if (objValue == null)
                return null;
            return Convert.ToString(objValue);
        }

        /// <summary>
        /// 获取单据地址所在省市区
        /// </summary>
        /// <param name="localTid"></param>
        /// <returns></returns>
        public static DataTable GetTradesAddressReachableParam(List<string> localTid)
        {
            // Returns both the area ids and the area names. FArrive comes from
            // IC_SaveAddressReachableInfo when a row matches all three area ids and the courier
            // number, and is 0 otherwise. If several saved rows match, the order appears once per
            // match. FLogiCompanyID and FNumber default to 0 and ''.
            string sql = string.Format(@"SELECT a.FOrderID, a.FDeliveryProvince,a.FDeliveryCity,a.FDeliveryDistrict,are_a.FName as Province ,are_b.FName as City, 
are_c.FName as District, a.FDeliveryAddress, a.FZipCode,a.FWebShopFID,a.FWebshopID,
d.FWebShopType,e.FHelpCode,isnull(d.FShopCategory,'') as FShopCategory,a.FID,isnull(e.FLogiCompanyID,0) as FLogiCompanyID  ,isnull(e.FNumber,'') as FNumber       
,IsNull(f.FArrive ,0) as  FArrive
FROM  IC_Web2ERPOrders as a  
left join IC_Area as are_a on a.FDeliveryProvince = are_a.FID
left join IC_Area as are_b on a.FDeliveryCity = are_b.FID 
left join IC_Area as are_c on a.FDeliveryDistrict = are_c.FID 
left join IC_WebshopToStorage d on a.FWebshopID=d.FWebshopID 
left join IC_Logistics e on a.Flogisticsid=e.FItemID 
left join IC_SaveAddressReachableInfo f on a.FDeliveryProvince =f.FDeliveryProvince  and a.FDeliveryCity =f.FDeliveryCity
and a.FDeliveryDistrict =f.FDeliveryDistrict and e.FNumber =f.FNumber 
where a.FID in ({0}) 
order by d.FWebshopID,e.FHelpCode,are_a.FName,are_b.FName,are_c.FName ", JoinIds(localTid));
            return MidData.ExecuteDt(sql);
        }

        /// <summary>
        /// 获取配置了物流公司信息
        /// </summary>
        /// <returns></returns>
        public static DataTable GetAddressReachableLogisticsInfo()
        {
            // Lists the courier numbers stored in IC_LogisticsAddressReachable, reading the whole
            // table.
            string sql = @" SELECT FNumber  FROM IC_LogisticsAddressReachable ";
            return MidData.ExecuteDt(sql);
        }

        /// <summary>
        /// 获取只支持配置的物流公司可达校验的店铺ID
        /// </summary>
        /// <returns></returns>
        public static DataTable GetAddressReachableWebShopID()
        {
            // Returns the raw setting row rather than a parsed list, so reading FValue is left to
            // the caller.
            string sql = @" select FValue from t_SystemProfile  where  FCategory ='EC' and FKey ='AddressReachableShopID' ";
            return MidData.ExecuteDt(sql);
        }

        /// <summary>
        /// 获取物流回传的订单单号和物流公司单号
        /// </summary>
        /// <param name="localTid"></param>
        /// <returns></returns>
        public static DataTable GetLogisticsInformationParam(List<string> localTid)
        {
            // with(nolock) on the order table reads past other sessions' locks, the same effect as
            // READ UNCOMMITTED for that table. FNumber is DBNull when the order's courier id has
            // no match.
            string sql = string.Format(@"select  t1.FID ,t1.FLogisticsOrder ,t1.FOrderID ,t2.FNumber  from ic_web2erporders t1 with(nolock)
                            left join IC_Logistics t2 on t1.FLogisticsID =t2.FItemID 
                            where t1.FID in ({0})  ", JoinIds(localTid));

            return MidData.ExecuteDt(sql);
        }
        /// <summary>
        /// 获取订单记录集以及拼接他们快递代码（为了菜鸟预约取件和电子面单）
        /// </summary>
        /// <param name="localTid"></param>
        /// <returns></returns>
        public static DataTable GetNewTradesAndCpCode(List<string> localTid)
        {
            // Every joined table is read with nolock. FStockID comes from a correlated subquery
            // that takes TOP 1 without ORDER BY over entries with FStockID > 0. For an order with
            // several stocks any one of them may come back, and NULL when none is positive.
            // FNewOrderID and FUnifiedPrint default to '' and 0 when their rows are missing.
            string sql = string.Format(@"SELECT a.FOrderID, a.FSiteOrderID,replace(replace(a.FConsignee,'''','‘'),'""','') as FConsignee,are_a.FName as Province ,are_b.FName as City, 
are_c.FName as District,  a.FWeight, replace(replace(a.FDeliveryAddress,'''','‘'),'""','') as FDeliveryAddress, a.FZipCode,
replace(replace(a.FMobile,'''','‘'),'""','') as FMobile,replace(replace(a.FTelephone,'''','‘'),'""','') as FTelephone,a.fwebshopfid,d.FWebshopID,
isnull(d.FWebShopType,0) as FWebShopType,e.FNumber,isnull(d.FShopCategory,'') as FShopCategory,a.FLogisticsOrder,a.FID
,isnull(d.FStartElectronicWebShopID,'') as FStartElectronicWebShopID,isnull(f.FNewOrderID,'') as  FNewOrderID,ISNULL(g.FUnifiedPrint,0) AS FUnifiedPrint    
,(select top 1 FStockID from IC_Web2ERPOrdersEntry with(nolock) where FID =a.FID and FStockID > 0 ) as FStockID      
FROM  IC_Web2ERPOrders as a  with(nolock)
left join IC_Area as are_a with(nolock) on a.FDeliveryProvince = are_a.FID
left join IC_Area as are_b with(nolock) on a.FDeliveryCity = are_b.FID 
left join IC_Area as are_c with(nolock) on a.FDeliveryDistrict = are_c.FID 
left join IC_WebshopToStorage d with(nolock) on a.FWebshopID=d.FWebshopID 
left join IC_Logistics e with(nolock) on a.Flogisticsid=e.FItemID 
left join IC_WaybillOrderID f with(nolock) on f.FID=a.FID
LEFT JOIN IC_LogisticsSetElectronic g with(nolock)  ON e.FNumber = g.FNumber
where a.FID in ({0}) 
order by d.FStartElectronicWebShopID,d.FWebshopID,e.FHelpCode,are_a.FName,are_b.FName,are_c.FName ", JoinIds(localTid));
            return MidData.ExecuteDt(sql);
        }

        /// <summary>
        /// 批量获取订单记录集以及快递代码
        /// </summary>
        /// <param name="localTid"></param>
        /// <returns></returns>
        public static DataTable GetNewTradesAndCpCodeBatch(List<string> localTid)
        {
            // 1、生成唯一标识符
            string guid = Guid.NewGuid().ToString("N");

            // 2、构建订单内码dataTable
            System.Data.DataTable dtID = new System.Data.DataTable(guid);
            // The 32-hex-digit guid from format "N" names this DataTable and the temporary tables,
            // so each call gets its own table names. The single Int32 column lines up by position
            // with the one column of #DATA when the bulk copy runs.
            dtID.Columns.Add("FID", typeof(Int32));
            foreach (var item in localTid)
            {
                // Adding a string to the Int32 column makes the DataTable convert it, so an id
                // that does not convert makes Rows.Add throw before any connection is opened.
                dtID.Rows.Add(item);
            }

            // ---------- 3、创建临时表
            string createSQL = $@"IF OBJECT_ID('tempdb..#DATA{guid}', 'U') IS NOT NULL DROP TABLE #DATA{guid}
    CREATE TABLE #DATA{guid} (FID INT)";

            // ---------- 4、获取数据
            string getDataSQL = $@"
SET NOCOUNT ON
SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED

SELECT  a.FID, MAX(a.FStockID) AS FStockID 
INTO #STOCK{guid}
FROM    #DATA{guid} b
        INNER JOIN IC_Web2ERPOrdersEntry a ON a.FID = b.FID
GROUP BY a.FID

SELECT a.FOrderID, a.FSiteOrderID,REPLACE(REPLACE(a.FConsignee,'''','‘'),'""','') AS FConsignee,are_a.FName as Province ,are_b.FName as City, 
are_c.FName AS District, a.FWeight, REPLACE(REPLACE(a.FDeliveryAddress,'''','‘'),'""','') AS FDeliveryAddress, a.FZipCode,
REPLACE(REPLACE(a.FMobile,'''','‘'),'""','') AS FMobile,REPLACE(REPLACE(a.FTelephone,'''','‘'),'""','') AS FTelephone,a.FWebshopFID,d.FWebshopID,
ISNULL(d.FWebShopType,0) AS FWebShopType,e.FNumber,ISNULL(d.FShopCategory,'') AS FShopCategory,a.FLogisticsOrder,a.FID
,ISNULL(d.FStartElectronicWebShopID,'') AS FStartElectronicWebShopID,ISNULL(f.FNewOrderID,'') AS FNewOrderID,ISNULL(g.FUnifiedPrint,0) AS FUnifiedPrint    
,c.FStockID        
FROM  IC_Web2ERPOrders a
INNER JOIN #STOCK{guid} c ON a.FID = c.FID
left join IC_Area as are_a ON a.FDeliveryProvince = are_a.FID
left join IC_Area as are_b ON a.FDeliveryCity = are_b.FID 
left join IC_Area as are_c ON a.FDeliveryDistrict = are_c.FID 
left join IC_WebshopToStorage d ON a.FWebshopID = d.FWebshopID 
left join IC_Logistics e ON a.Flogisticsid = e.FItemID 
left join IC_WaybillOrderID f ON f.FID = a.FID
LEFT JOIN IC_LogisticsSetElectronic g ON e.FNumber = g.FNumber
ORDER BY d.FStartElectronicWebShopID,a.FWebshopID,e.FNumber

DROP TABLE #DATA{guid}
DROP TABLE #STOCK{guid}
SET NOCOUNT OFF";


            // ExecuteDt needs guid to address #DATA{guid} for the bulk copy, so the same suffix
            // must appear in createSQL, getDataSQL and this argument. In getDataSQL, #STOCK takes
            // the largest FStockID per order over all its entries, not only positive ones as
            // GetNewTradesAndCpCode does. The inner join to #STOCK then drops orders with no entry
            // rows. Both temporary tables are dropped at the end of the batch.
            return ExecuteDt(createSQL, getDataSQL, guid, dtID);
        }

        /// <summary>
        /// 批量获取打印信息
        /// </summary>
        /// <param name="localTid"></param>
        /// <returns></returns>
        public static DataTable GetPrintTradesAndCpCodeBatch(List<string> localTid)
        {
            // 1、生成唯一标识符
            string guid = Guid.NewGuid().ToString("N");

            // 2、构建订单内码dataTable
            System.Data.DataTable dtID = new System.Data.DataTable(guid);
            // Builds the same single-column id table as the batch above. Here the query joins
            // #DATA directly, with no stock step.
            dtID.Columns.Add("FID", typeof(Int32));
            foreach (var item in localTid)
            {
                dtID.Rows.Add(item);
            }

            // 3、创建临时表
            string createSQL = $@"IF OBJECT_ID('tempdb..#DATA{guid}', 'U') IS NOT NULL DROP TABLE #DATA{guid}
    CREATE TABLE #DATA{guid} (FID INT)";

            //4、获取数据
            string getDataSQL = $@"
SET NOCOUNT ON
SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED

SELECT a.FOrderID, a.FSiteOrderID,replace(replace(a.FConsignee,'''','‘'),'""','') as FConsignee,are_a.FName as Province ,are_b.FName as City, 
are_c.FName as District,  a.FWeight, replace(replace(a.FDeliveryAddress,'''','‘'),'""','') as FDeliveryAddress, a.FZipCode,
replace(replace(a.FMobile,'''','‘'),'""','') as FMobile,replace(replace(a.FTelephone,'''','‘'),'""','') as FTelephone,a.fwebshopfid,d.FWebshopID,
isNull(d.FWebShopType,0) as FWebShopType,e.FNumber,isnull(d.FShopCategory,'') as FShopCategory,a.FLogisticsOrder,a.FID
,isnull(d.FStartElectronicWebShopID,'') as FStartElectronicWebShopID ,f.fshort_address ,f.FPackage_center_code,f.FPackage_center_name,isnull(g.FNewOrderID,'') as  FNewOrderID 
,f.FSendProvince,f.FSendCity,f.FSendArea,f.FSendTown,f.FSendAddress,isNUll(f.FSeller_id,'')  as FSeller_id ,ISNULL(f.FWebShopID,'') as  FGetWebShopID         
FROM  IC_Web2ERPOrders as a
INNER JOIN #DATA{guid} c ON a.FID = c.FID
left join IC_Area as are_a  on a.FDeliveryProvince = are_a.FID
left join IC_Area as are_b  on a.FDeliveryCity = are_b.FID 
left join IC_Area as are_c  on a.FDeliveryDistrict = are_c.FID 
left join IC_WebshopToStorage d on a.FWebshopID=d.FWebshopID 
left join IC_Logistics e on a.Flogisticsid=e.FItemID 
left join IC_TradeOrderInfo f on a.FLogisticsOrder=f.fwaybill_code
left join IC_WaybillOrderID g on g.FID=a.FID
WHERE isnull(f.fwaybill_code,'')<>''
order by f.FWebShopID,d.FStartElectronicWebShopID,d.FWebshopID,e.FNumber

DROP TABLE #DATA{guid}
SET NOCOUNT OFF";

            // The WHERE clause keeps only orders whose FLogisticsOrder matches a waybill in
            // IC_TradeOrderInfo, so orders with no waybill row are left out. Rows are ordered by
            // the waybill's shop first. Only #DATA is created here, so only it is dropped at the
            // end.
            return ExecuteDt(createSQL, getDataSQL, guid, dtID);
        }

        /// <summary>
        /// 执行表
        /// </summary>
        /// <param name="createSQL"></param>
        /// <param name="querySQL"></param>
        /// <param name="tableName"></param>
        /// <param name="dtID"></param>
        /// <returns></returns>
        private static DataTable ExecuteDt(string createSQL, string querySQL, string tableName, DataTable dtID)
        {
            // Opens its own connection instead of using MidData, because a # table is visible only
            // to the session that created it. The create, the bulk copy and the query must
            // therefore share one session.
            using (SqlConnection cnn = new SqlConnection(MidData.GetSqlConnection()))
            {
                // A newly constructed SqlConnection starts closed, so this opens it.
                if (cnn.State == ConnectionState.Closed)
                    cnn.Open();

                // One transaction covers table creation, bulk copy and query. SqlBulkCopy must be
                // given the transaction when the connection has one open, which is why myTrans is
                // passed to it below.
                using (SqlTransaction myTrans = cnn.BeginTransaction())
                {
                    SqlCommand cmd = cnn.CreateCommand();
                    // 180 seconds applies to the create and query commands. The bulk copy has its
                    // own 300-second limit set below.
                    cmd.CommandTimeout = 180;
                    cmd.Transaction = myTrans;
                    try
                    {
                        // 创建临时表
                        cmd.CommandText = createSQL;
                        // createSQL drops any #DATA table of the same name in this session before
                        // creating it, so the bulk copy targets a new empty table.
                        cmd.ExecuteNonQuery();

                        // 批量把数据插入临时表
                        SqlBulkCopy sqlBulkCopy = new SqlBulkCopy(cnn, SqlBulkCopyOptions.CheckConstraints, myTrans);
                        // Must equal the name built in createSQL, which is "#DATA" followed by the
                        // guid passed in as tableName.
                        sqlBulkCopy.DestinationTableName = "#DATA" + tableName;
                        sqlBulkCopy.BulkCopyTimeout = 300;
                        sqlBulkCopy.NotifyAfter = 100;
                        // Copies all id rows in one call, with columns matched by position because
                        // no mappings are set. CheckConstraints makes the server check table
                        // constraints during the copy.
                        sqlBulkCopy.WriteToServer(dtID);

                        // 执行查询语句
                        DataTable data = new DataTable();
                        cmd.CommandText = querySQL;
                        var reader = new SqlDataAdapter(cmd);
                        // Fill runs the whole multi-statement text on the same command and
                        // transaction and loads the first result set. In the stock batch, the
                        // SELECT INTO returns no rows to the client, so the first result set is
                        // the order SELECT.
                        reader.Fill(data);
                        reader.Dispose();

                        // 提交事务
                        myTrans.Commit();

                        // The commit comes only after the data is read, so a failure in creation,
                        // copy or query reaches the rollback below.
                        return data;
                    }
                    catch (Exception ex)
                    {
                        // Rollback undoes the temporary table and the copied rows. The exception
                        // message is logged, and the exception then goes back to the caller.
                        myTrans.Rollback();

                        LogProxy.Logger().Write(@"SendGoodDAL.ExecuteDt 异常：" + ex.Message);

                        throw ex;
                    }
                }
            }
        }


        /// <summary>
        /// 获取取消订单信息
        /// </summary>
        /// <param name="localTid"></param>
        /// <returns></returns>
        public static DataTable GetCancelTradesAndCpCode(List<string> localTid)
        {
            // DISTINCT removes repeats that the branch-info join can produce. FSeller_id is the
            // seller stored with the waybill. FSeller_idOld is the seller found in
            // IC_WaybillBranchInfo for the courier and that seller, and is '' when no branch row
            // matches. Orders without a waybill in IC_TradeOrderInfo are filtered out.
            string sql = string.Format(@" select distinct t1.FID,t1.FOrderID,t1.FSiteOrderID,t1.FLogisticsOrder,t2.FNumber,isNull(t3.FSeller_id,'') as FSeller_idOld,isNull(t6.FSeller_id,'') as FSeller_id
,t1.fwebshopfid,t4.FWebshopID,t4.FWebShopType,isnull(t4.FShopCategory,'') as FShopCategory,isnull(t4.FStartElectronicWebShopID,'') as FStartElectronicWebShopID   
,isnull(t5.FNewOrderID,'') as  FNewOrderID ,ISNULL(t6.FUnifiedPrint,0) AS FUnifiedPrint,isNull(t6.FWebShopID,'') as FGetWebShopID
from IC_Web2ERPOrders t1 with(nolock)
left join IC_Logistics t2 on t1.FLogisticsID=t2.FItemID 
left join IC_WebshopToStorage t4 on t1.FWebshopID=t4.FWebshopID 
left join IC_WaybillOrderID t5 on t5.FID=t1.FID
left join IC_TradeOrderInfo t6 on t1.FLogisticsOrder=t6.fwaybill_code
left join IC_WaybillBranchInfo t3 on t2.FNumber=t3.FCp_code and t3.FSeller_id =t6.FSeller_id 
where t1.FID in ({0}) 
AND isnull(t6.fwaybill_code,'')<>''
order by FGetWebShopID,FStartElectronicWebShopID,t4.FWebshopID,t2.FNumber,FSeller_id ", JoinIds(localTid));
            return MidData.ExecuteDt(sql);
        }


        /// <summary>
        /// 获取编辑订单后的信息用于打印
        /// </summary>
        /// <param name="localTid"></param>
        /// <returns></returns>
        public static DataTable GetPrintTradesAndCpCode(List<string> localTid)
        {
            // Per-order form of GetPrintTradesAndCpCodeBatch: it uses an IN list and nolock hints
            // instead of a temporary table. Ordering starts with the authorised shop rather than
            // the waybill's shop and ends with the area names, and no FGetWebShopID column is
            // returned.
            string sql = string.Format(@"SELECT a.FOrderID, a.FSiteOrderID,replace(replace(a.FConsignee,'''','‘'),'""','') as FConsignee,are_a.FName as Province ,are_b.FName as City, 
are_c.FName as District,  a.FWeight, replace(replace(a.FDeliveryAddress,'''','‘'),'""','') as FDeliveryAddress, a.FZipCode,
replace(replace(a.FMobile,'''','‘'),'""','') as FMobile,replace(replace(a.FTelephone,'''','‘'),'""','') as FTelephone,a.fwebshopfid,d.FWebshopID,
isNull(d.FWebShopType,0) as FWebShopType,e.FNumber,isnull(d.FShopCategory,'') as FShopCategory,a.FLogisticsOrder,a.FID
,isnull(d.FStartElectronicWebShopID,'') as FStartElectronicWebShopID ,f.fshort_address ,f.FPackage_center_code,f.FPackage_center_name,isnull(g.FNewOrderID,'') as  FNewOrderID 
,f.FSendProvince,f.FSendCity,f.FSendArea,f.FSendTown,f.FSendAddress  ,isNUll(f.FSeller_id,'')  as FSeller_id         
FROM  IC_Web2ERPOrders as a  with(nolock)
left join IC_Area as are_a  with(nolock) on a.FDeliveryProvince = are_a.FID
left join IC_Area as are_b  with(nolock) on a.FDeliveryCity = are_b.FID 
left join IC_Area as are_c  with(nolock) on a.FDeliveryDistrict = are_c.FID 
left join IC_WebshopToStorage d  with(nolock) on a.FWebshopID=d.FWebshopID 
left join IC_Logistics e  with(nolock) on a.Flogisticsid=e.FItemID 
left join IC_TradeOrderInfo f  with(nolock) on a.FLogisticsOrder=f.fwaybill_code
left join IC_WaybillOrderID g  with(nolock) on g.FID=a.FID
where a.FID in ({0}) 
AND isnull(f.fwaybill_code,'')<>''
order by d.FStartElectronicWebShopID,d.FWebshopID,e.FNumber,are_a.FName,are_b.FName,are_c.FName ", JoinIds(localTid));
            return MidData.ExecuteDt(sql);
        }


        /// <summary>
        /// 此方法只在物流单明细中使用
        /// </summary>
        /// <param name="localTid"></param>
        /// <returns></returns>
        public static DataTable GetQuerydetailTradesAndCpCode(List<string> localTid)
        {
            // Returns no address or item data, only the courier number and shop fields. Rows of
            // one authorised shop, shop and courier sit next to each other.
            string sql = string.Format(@" select t1.FID,t1.FOrderID,t1.FLogisticsOrder,t2.FNumber,
t1.fwebshopfid,t4.FWebshopID,t4.FWebShopType,isnull(t4.FShopCategory,'') as FShopCategory,isnull(t4.FStartElectronicWebShopID,'') as FStartElectronicWebShopID   
from IC_Web2ERPOrders t1  with(nolock)
left join IC_Logistics t2 on t1.FLogisticsID=t2.FItemID 
left join IC_WebshopToStorage t4 on t1.FWebshopID=t4.FWebshopID 
where t1.FID in ({0}) 
order by t4.FStartElectronicWebShopID,t4.FWebshopID,t2.FNumber", JoinIds(localTid));

            return MidData.ExecuteDt(sql);
        }


        /// <summary>
        /// 获取订单重新打印的订单送货单模式的订单
        /// </summary>
        /// <param name="localTid"></param>
        /// <returns></returns>
        public static DataTable GetFullupdateTradesAndCpCode(List<string> localTid)
        {
            // The waybill (h) is joined before the branch info (f) because f is matched on h's
            // seller id. DISTINCT removes duplicates when several branch rows share courier and
            // seller. FPrint_config is unqualified, so it must exist in exactly one joined table,
            // or SQL Server reports an ambiguous column.
            string sql = string.Format(@"SELECT distinct a.FOrderID, a.FSiteOrderID,replace(replace(a.FConsignee,'''','‘'),'""','') as FConsignee,are_a.FName as Province ,are_b.FName as City, 
are_c.FName as District,  a.FWeight, replace(replace(a.FDeliveryAddress,'''','‘'),'""','') as FDeliveryAddress, a.FZipCode,
replace(replace(a.FMobile,'''','‘'),'""','') as FMobile,replace(replace(a.FTelephone,'''','‘'),'""','') as FTelephone,a.fwebshopfid,d.FWebshopID,
isnull(d.FWebShopType,0) as FWebShopType ,e.FNumber,isnull(d.FShopCategory,'') as FShopCategory,a.FLogisticsOrder,a.FID
,isnull(d.FStartElectronicWebShopID,'') as FStartElectronicWebShopID ,isnull(f.FSeller_id,'') as FSeller_idOld,isnull(h.FSeller_id,'') as FSeller_id ,isnull(g.FNewOrderID,'') as  FNewOrderID,ISNULL(h.FUnifiedPrint,0) AS FUnifiedPrint,ISNULL(FPrint_config,'') AS FPrint_config     
,isnull(h.FWebShopID,'') as FGetWebShopID
FROM  IC_Web2ERPOrders as a   with(nolock)
left join IC_Area as are_a on a.FDeliveryProvince = are_a.FID
left join IC_Area as are_b on a.FDeliveryCity = are_b.FID 
left join IC_Area as are_c on a.FDeliveryDistrict = are_c.FID 
left join IC_WebshopToStorage d on a.FWebshopID=d.FWebshopID 
left join IC_Logistics e on a.Flogisticsid=e.FItemID 
left join IC_WaybillOrderID g on g.FID=a.FID
left join IC_TradeOrderInfo h on a.FLogisticsOrder=h.fwaybill_code
left join IC_WaybillBranchInfo f on e.FNumber=f.FCp_code and h.FSeller_id =f.FSeller_id 
where a.FID in ({0}) 
AND isnull(h.fwaybill_code,'')<>''
order by FGetWebShopID, FStartElectronicWebShopID,d.FWebshopID,e.FNumber,are_a.FName,are_b.FName,are_c.FName ", JoinIds(localTid));
            return MidData.ExecuteDt(sql);
        }

        /// <summary>
        /// 获取商品下单时的运单信息
        /// </summary>
        /// <param name="localTid"></param>
        /// <returns></returns>
        public static DataTable GetProductTradesAndCpCode(List<string> localTid)
        {
            // Uses the same columns, filter and order as GetQuerydetailTradesAndCpCode.
            string sql = string.Format(@" select t1.FID,t1.FOrderID,t1.FLogisticsOrder,t2.FNumber,
t1.fwebshopfid,t4.FWebshopID,t4.FWebShopType,isnull(t4.FShopCategory,'') as FShopCategory,isnull(t4.FStartElectronicWebShopID,'') as FStartElectronicWebShopID   
from IC_Web2ERPOrders t1  with(nolock)
left join IC_Logistics t2 on t1.FLogisticsID=t2.FItemID 
left join IC_WebshopToStorage t4 on t1.FWebshopID=t4.FWebshopID 
where t1.FID in ({0}) 
order by t4.FStartElectronicWebShopID,t4.FWebshopID,t2.FNumber", JoinIds(localTid));

            return MidData.ExecuteDt(sql);
        }

        /// <summary>
        /// 获取支持的快递公司编码及名称
        /// </summary>
        public static DataTable GetProductCpCode()
        {
            // Returns only couriers with FPrintType = 1.
            return MidData.ExecuteDt("SELECT FNumber,FName FROM IC_LogisticsSetElectronic WHERE FPrintType = 1");
        }

        /// <summary>
        /// 获取菜鸟电子面单授权的网店
        /// </summary>
        public static DataTable GetCaiNiaoAuthWebshop()
        {
            // Returns shops of FWebShopType 1 that have a non-empty FStartElectronicWebshopiD. The
            // ISNULL makes NULL and '' both excluded.
            return MidData.ExecuteDt("SELECT FStartElectronicWebshopiD FROM IC_WebshopToStorage WHERE ISNULL(FStartElectronicWebshopiD,'') <> '' AND FWebShopType = 1");
        }

        /// <summary>
        /// 获取商品信息
        /// </summary>
        public static DataTable GetProductInfo(string cp_code)
        {
            // Returns a one-row table with a Count column, which is 0 when the courier code has no
            // rows. The code is escaped and quoted.
            string sql = string.Format(@" select count(1) as  Count from IC_WaybillProduct where FCp_code='{0}'", EscapeSql(cp_code));

            return MidData.ExecuteDt(sql);
        }

        /// <summary>
        /// 获取订单对应的子订单信息
        /// </summary>
        /// <param name="localTid"></param>
        /// <returns></returns>
        public static DataTable GetOrderItemsbyFID(List<string> localTid)
        {
            // The subquery keeps only entries whose FID exists in IC_Web2ERPOrders. Unlike
            // GetWebOrderItems, no price is returned.
            string sql = string.Format(@"select FOrderID,replace(replace(isnull(b.FName,FOnlineTitle),'''','‘'),'""','') as itemName,a.FQuantity,
replace(replace(a.FOnlineTitle,'''','‘'),'""','') as FOnlineTitle,a.FID  from IC_Web2ERPOrdersEntry a left join
t_ICItem b on a.FItemID = b.FItemID where a.fid in (select fid from IC_Web2ERPOrders where FID in ({0}))", JoinIds(localTid));
            return MidData.ExecuteDt(sql);
        }

        /// <summary>
        /// 获取网店对应的发货地址信息
        /// </summary>
        /// <param name="orderIDs"></param>
        /// <returns></returns>
        public static DataTable GetOrderAddressInfo(List<string> orderIDs)
        {
            // IC_Area is joined twice per level: are_a to are_c give the receiver's province, city
            // and district, and are_f to are_h give the shop's send area. One row thus carries
            // both ends of the shipment. All joins are left joins, so a missing id gives DBNull
            // names.
            string sql = string.Format(@"SELECT a.FID,a.FOrderID, a.FSiteOrderID,are_a.FName as FRecipientProvince ,are_b.FName as FRecipientCity, 
are_c.FName as FRecipientDistrict, a.FDeliveryAddress as FRecipientAddress, a.fwebshopfid,d.FWebshopID,
a.Flogisticsid,e.FName FLogisticsName   ,e.FNumber  FLogisticsNumber
,are_f.FName as FSendProvince ,are_g.FName as FSendCity, are_h.FName as FSendDistrict, d.FSendAddress
FROM  IC_Web2ERPOrders as a  
left join IC_Area as are_a on a.FDeliveryProvince = are_a.FID
left join IC_Area as are_b on a.FDeliveryCity = are_b.FID 
left join IC_Area as are_c on a.FDeliveryDistrict = are_c.FID 
left join IC_WebshopToStorage d on a.FWebshopID=d.FWebshopID 
left join IC_Logistics e on a.Flogisticsid=e.FItemID 
left join IC_Area as are_f on d.FSendProvince = are_f.FID
left join IC_Area as are_g on d.FSendCity = are_g.FID 
left join IC_Area as are_h on d.FSendDistrict = are_h.FID 
                    where a.FID in ({0})", JoinIds(orderIDs));
            return MidData.ExecuteDt(sql);
        }


        /// <summary>
        ///  获取绑定了物流公司网点的仓库
        /// </summary>
        /// <returns></returns>
        public static DataTable GetBranchStockRelationShip()
        {
            // faddr joins the five branch address parts after turning NULLs into ''. For example,
            // province 'P', a NULL city and area 'R' give 'PR' rather than NULL. A branch row
            // joins only when courier code, branch code and seller id all match. Otherwise the
            // ISNULL columns come back '' and FBranch_name comes back DBNull.
            string sql = @" select ISNULL(t2.FSeller_id,'') as FSeller_id, ISNULL(t2.FWebShopID,'') as FWebShopID ,t1.FBranch_code,t2.FBranch_name ,t1.FCp_code ,t1.FStockID ,t3.FName ,t3.FNumber
,ISNULL(t2.FProvince,'')  as FProvince,ISNULL (t2.FCity ,'') as FCity , ISNULL(t2.FArea ,'') as FArea ,ISNULL(t2.FTown ,'') as FTown ,ISNULL (t2.FAddress_detail ,'') as FAddress_detail
,(ISNULL(t2.FProvince,'') + ISNULL (t2.FCity ,'') + ISNULL(t2.FArea ,'') + ISNULL(t2.FTown ,'') + ISNULL (t2.FAddress_detail ,'')) as faddr
from IC_BranchStockRelationShip t1 with(nolock)
left join IC_WaybillBranchInfo t2  with(nolock) on t1.FCp_code =t2.FCp_code and t1.FBranch_code =t2.FBranch_code  and t1.FSeller_id =t2.FSeller_id 
left join t_Stock t3 with(nolock) on t1.FStockID =t3.FItemID ";
            return MidData.ExecuteDt(sql);
        }
    }


}
