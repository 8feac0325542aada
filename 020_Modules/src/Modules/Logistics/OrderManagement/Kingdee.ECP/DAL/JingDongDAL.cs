/*
 * Reads shop, logistics and order data through MidData.ExecuteDt. Shop rows from
 * IC_WebshopToStorage are turned into WebShopInfo lists by TaoBaoConverter.ConvertStorageToList.
 * No method lets an exception escape: a failure returns null, false or an empty string instead.
 * Most methods log the failure only when ECPConfig.LogLevel is above 3.
 */
namespace Kingdee.ECP.SQLServerDAL
{
    using Kingdee.ECP.Model;
    using Kingdee.ECP.Resources;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    public class JingDongDAL
    {
        /// <summary>
        /// Returns the first active shop row with FAssignDelivery '1' and FWebshopType '2'. Returns
        /// null when nothing matches or the query fails. The query has no ORDER BY, so which row
        /// comes first is not fixed.
        /// </summary>
        public static WebShopInfo GetEtmsAssignedWebShopInfo()
        {
            try
            {
                string sql = string.Empty;
                List<WebShopInfo> list = new List<WebShopInfo>();
                DataTable dt = null;
                sql = "SELECT * FROM IC_WebshopToStorage WHERE FAssignDelivery = '1' AND FWebshopType = '2' AND FUnUsed = 0";
                dt = MidData.ExecuteDt(sql);
                list = TaoBaoConverter.ConvertStorageToList(dt);
                if ((list != null) && (list.Count > 0))
                {
                    return list[0];
                }
            }
            catch (Exception exception)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().Write("GetWebshopToStorages 异常：" + exception.Message);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns true only when the logistics row numbered 'JD' has FPrintType 1. A query failure
        /// also returns false and is not logged.
        /// </summary>
        public static bool GetEtmsPrintType()
        {
            try
            {
                string sql = string.Empty;
                DataTable dataTable = null;
                sql = " select 1 from IC_Logistics where FNumber ='JD' and FPrintType=1 ";
                dataTable = MidData.ExecuteDt(sql);
                return ((dataTable != null) && (dataTable.Rows.Count > 0));
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns all active shops with FWebshopType '2', or null if the query or the conversion
        /// throws.
        /// </summary>
        public static List<WebShopInfo> GetEtmsWebShopInfo()
        {
            try
            {
                string sql = string.Empty;
                List<WebShopInfo> list = new List<WebShopInfo>();
                DataTable dt = null;
                sql = "SELECT * FROM IC_WebshopToStorage WHERE  FWebshopType = '2' AND FUnUsed = 0";
                dt = MidData.ExecuteDt(sql);
                return TaoBaoConverter.ConvertStorageToList(dt);
            }
            catch (Exception exception)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().Write("GetWebshopToStorages 异常：" + exception.Message);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns FCustomerCode from the 'JD' logistics row, or an empty string when there is no
        /// such row. A NULL code also gives an empty string, because casting DBNull to string
        /// throws and is caught.
        /// </summary>
        public static string GetEtmsCustomerCode()
        {
            try
            {
                string sql = "SELECT FCustomerCode FROM IC_Logistics WHERE FNumber='JD'";
                DataTable dataTable = MidData.ExecuteDt(sql);
                if ((dataTable != null) && (dataTable.Rows.Count > 0))
                {
                    return (string) dataTable.Rows[0]["FCustomerCode"];
                }
            }
            catch (Exception exception)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().Write("GetEtmsCustomerCode异常：" + exception.Message);
                }
            }
            return "";
        }

        /// <summary>
        /// Returns one row per matching order with consignee data, delivery and sender area names,
        /// payment and parcel data. Returns null if the query fails.
        /// </summary>
        public static DataTable GetWebOrderInfo(List<string> orderIDs)
        {
            try
            {
                // Each ID is wrapped in single quotes, with inner quotes doubled and null turned
                // into '', so ["12", "O'B"] becomes '12','O''B'. An empty list gives IN (), which
                // SQL Server rejects, so the method returns null. FPayment is amount minus both
                // discounts plus freight, rounded to 2 places, for example 100 - 5 - 3 + 10 = 102.
                // FParcelQuantity defaults to 1. FStockIDName takes one stock name from the
                // order's entries, with no ordering.
                string sql = string.Format("SELECT a.FID,a.FOrderID,a.FSiteOrderID,a.FWebshopID,e.FWebShopName,e.FWebShopType,a.FConsignee,a.FTelephone,\r\na.FMobile,a.FWeight,b.FName AS 'FDeliveryProvince',c.FName AS 'FDeliveryCity',\r\nd.FName AS 'FDeliveryDistrict',a.FDeliveryAddress,e.FSender,\r\nISNULL(f.FName,'') as FSendProvince,ISNULL(g.FName,'') as FSendCity,ISNULL(h.FName,'') as FSendDistinct,\r\nISNULL(f.FName,'')+ISNULL(g.FName,'')+ISNULL(h.FName,'')+e.FSendAddress AS FSendAddress,\r\ne.FSenderTelphone,ISNULL(a.FisCod,0) AS FisCod,ISNULL(a.FBuyerPayMode,'')AS FBuyerPayMode,\r\nROUND(a.FAmount-a.FBillDiscountFee-a.FDiscountFee+a.FTotalFreight,2) AS FPayment,ISNULL(ae.FParcelQuantity,1) AS FParcelQuantity\r\n,ISNull(a.FLogisticsOrder,'') as FLogisticsOrder\r\n,(select top 1 FName from t_Stock j\r\nleft join IC_Web2ERPOrdersEntry i on a.FID=i.FID\r\nwhere i.FStockID=j.FItemID \r\n) as FStockIDName\r\nFROM IC_Web2ERPOrders a \r\nLEFT JOIN IC_Web2ERPOrdersEx ae ON a.FID = ae.FID\r\nLEFT JOIN IC_Area b ON a.FDeliveryProvince = b.FID \r\nLEFT JOIN IC_Area c ON a.FDeliveryCity = c.FID \r\nLEFT JOIN IC_Area d ON a.FDeliveryDistrict = d.FID \r\nLEFT JOIN IC_WebshopToStorage e ON a.FWebshopID = e.FWebshopID  \r\nLEFT JOIN IC_Area f ON e.FSendProvince = f.FID \r\nLEFT JOIN IC_Area g ON e.FSendCity = g.FID \r\nLEFT JOIN IC_Area h ON e.FSendDistrict = h.FID \r\nWHERE a.FID IN ({0})", string.Join(",", orderIDs.Select(id => "'" + (id ?? string.Empty).Replace("'", "''") + "'")));
                return MidData.ExecuteDt(sql);
            }
            catch (Exception exception)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().Write("GetWebOrderInfo异常：" + exception.Message);
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike the other shop queries, this one has no shop-type filter. It returns every active
        /// shop with FAssignDelivery 1, or null on failure.
        /// </summary>
        public static List<WebShopInfo> GetWebShopInfoForArea()
        {
            try
            {
                string sql = string.Empty;
                List<WebShopInfo> list = new List<WebShopInfo>();
                DataTable dt = null;
                sql = "SELECT * FROM IC_WebshopToStorage WHERE  FUnUsed = 0 and FAssignDelivery = 1";
                dt = MidData.ExecuteDt(sql);
                return TaoBaoConverter.ConvertStorageToList(dt);
            }
            catch (Exception exception)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().Write("GetWebshopToStorages 异常：" + exception.Message);
                }
            }
            return null;
        }
    }
}
