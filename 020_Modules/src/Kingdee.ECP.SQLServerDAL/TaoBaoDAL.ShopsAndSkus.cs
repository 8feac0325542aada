/*
 * Reads and writes the tables that sync online stores with the ERP database: settings in
 * IC_SynchSetting, shop records in IC_WebshopToStorage, CRM member and point data, and the goods,
 * product and SKU rows fetched from stores. Each method builds SQL text and runs it through
 * MidData; table results become model lists through TaoBaoConverter. Writes bind the model's
 * properties as parameters with Parser.ConvertToParams inside an IF NOT EXISTS … INSERT … ELSE
 * UPDATE batch, one batch per item. Saving a SKU first derives a display name and an alias, by
 * looking each pid:vid code up in IC_WebAttrValue and by reading the goods' FPropertyAlias, and
 * falls back to the names carried on the SKU itself. Most readers catch exceptions and return an
 * empty or null result, logging only when ECPConfig.LogLevel exceeds 3, while a failed write is
 * logged every time and the loop moves on to the next item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Kingdee.ECP.Resources;
using Kingdee.ECP.Model;
using Kingdee.Utilities;
using Kingdee.Order100.SDK.Model;
using System.Data.SqlClient;
using Kingdee.ECP.LogFactory;
using System.Security.Cryptography;

namespace Kingdee.ECP.SQLServerDAL
{
    public partial class TaoBaoDAL
    {
        /// <summary>
        /// 获取所有同步配置信息
        /// </summary>
        /// <returns></returns>
        public static List<SynchSetting> GetSynchSetting()
        {
            string strSql = string.Empty;
            List<SynchSetting> lstSynchSetting = new List<SynchSetting>();
            DataTable dtSynchSetting = null;

            // Four setting names are left out of the list. SyncContent, one of them, is read on
            // its own by GetSynchContent.
            strSql = "SELECT FID,FSettingName,FSettingValue,FDesc,FSynchChanged "
                    + " FROM IC_SynchSetting WHERE FSettingName "
                    + " not in ('SynchInterval','StartSyncFromVB','SynchDataBySKU','SyncContent')";
            // On any failure the caller gets the empty list created above, never null, so callers
            // can enumerate the result without a null check.
            try
            {
                dtSynchSetting = MidData.ExecuteDt(strSql);
                lstSynchSetting = TaoBaoConverter.ConvertSettingToList(dtSynchSetting);
            }
            catch (Exception ex)
            {
                // The error is logged only at log level 4 or higher. At lower levels a failed
                // query is silent and looks the same as a table with no settings.
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().Write("GetSynchSetting 异常：" + ex.Message);
                }
            }
            return lstSynchSetting;
        }

        /// <summary>
        /// Returns the OrderSynchState value stored for one shop, keyed by the shop's numeric FID.
        /// An empty string stands for a null shop, an FID of zero or less, no matching row, or a
        /// failed query, so callers cannot tell these cases apart.
        /// </summary>
        public static string GetSynchOrderSynchState(WebShopInfo shopInfo)
        {
            if (shopInfo == null || shopInfo.FID <= 0)
            {
                return string.Empty;
            }
            string strSql = string.Empty;
            string s = string.Empty;
            DataTable dtSynchSetting = null;
            strSql = "SELECT FSettingName,FSettingValue,FSynchChanged "
                    + " FROM IC_SynchSetting WHERE FSettingName='{1}' AND FWebShopFID={0} ";
            // Placeholder {0} takes the numeric FID unquoted and {1} takes the fixed setting name.
            // For example, FID 12 yields WHERE FSettingName='OrderSynchState' AND FWebShopFID=12.
            strSql = string.Format(strSql, shopInfo.FID, "OrderSynchState");
            try
            {
                dtSynchSetting = MidData.ExecuteDt(strSql);
                // If several rows match, only the first row's FSettingValue is used.
                if (dtSynchSetting != null && dtSynchSetting.Rows.Count != 0)
                {
                    s = dtSynchSetting.Rows[0]["FSettingValue"].ToString();
                }
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().Write(shopInfo, "GetSynchOrderSynchState 异常：" + ex.Message);
                }
            }
            return s;
        }

        /// <summary>
        /// Reads the global SyncContent setting. There is no shop filter, so the first matching row
        /// wins and an empty string means no row or a failed query.
        /// </summary>
        public static string GetSynchContent()
        {
            string strSql = string.Empty;
            string s = string.Empty;
            DataTable dtSynchSetting = null;
            strSql = "SELECT FSettingName,FSettingValue,FSynchChanged "
                    + " FROM IC_SynchSetting WHERE FSettingName='SyncContent'";
            try
            {
                dtSynchSetting = MidData.ExecuteDt(strSql);
                if (dtSynchSetting != null && dtSynchSetting.Rows.Count != 0)
                {
                    s = dtSynchSetting.Rows[0]["FSettingValue"].ToString();
                }
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().Write("GetSynchContent 异常：" + ex.Message);
                }
            }
            return s;
        }

        /// <summary>
        /// 是否使用电子商务的服务
        /// </summary>
        /// <param name="shopInfo"></param>
        /// <returns></returns>
        public static bool IsUsedWebshop(WebShopInfo shopInfo)
        {
            // Scans the cached table from DataBuffer row by row and returns true at the first
            // FWebShopID equal to shopInfo.WebshopID. The comparison is exact and case-sensitive.
            // There is no try block, so a null shopInfo or a null table throws to the caller.
            bool bReturn = false;

            DataTable dt = DataBuffer.GetUsedWebshopData();
            foreach (DataRow dr in dt.Rows)
            {
                if (dr["FWebShopID"].ToString() == shopInfo.WebshopID)
                {
                    bReturn = true;
                    break;
                }
            }
            return bReturn;
        }

        /// <summary>
        /// 获取所有启用店铺列表
        /// </summary>
        /// <returns></returns>
        public static List<WebShopInfo> GetWebshopToStorages(int mode)
        {
            // Loads every active shop (FUnUsed=0) except shop type 999. The left join adds
            // FSynchType from IC_SynchSettingTime, and ISNULL makes it 0 when a shop has no timing
            // row. A shop with several timing rows appears once per row.
            string strSql = "SELECT t1.*,isnull(t2.FSynchType,0) as FSynchType " +
                "  FROM IC_WebshopToStorage  t1 left join IC_SynchSettingTime t2 on t1.FID = t2.FWebShopFID WHERE t1.FUnUsed=0 and t1.FWebShopType<>999";
            List<WebShopInfo> lstSynchShop = new List<WebShopInfo>();
            try
            {
                DataTable dt = MidData.ExecuteDt(strSql);
                lstSynchShop = TaoBaoConverter.ConvertStorageToList(dt);
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().Write("GetWebshopToStorages 异常：" + ex.Message);
                }
            }
            return lstSynchShop;
        }

        /// <summary>
        /// 获取CRM的用户表列表
        /// </summary>
        /// <returns></returns>
        public static List<WebShopInfo> GetCrmWebshopToStorages()
        {
            // Loads active CRM shops of type 1 only. A constant 2 is selected as FSynchType, so
            // ConvertStorageToList finds the same column that the joined query supplies.
            string strSql = @"SELECT FID,FStorage,FWebshopID,FWebshopName,FWebshopWebsite,FLoginName
                  ,FPwd,FUnUsed,FIsTested,FSessionKey,FWebShopType ,FSellerAccount,FIsSandBox,FRefreshToken,FRefreshTime
	    ,2 as FSynchType,FStockID,FPayAcctID,FShopSaleMode,FReservedRatio,FReservedMode,FReservedQty 
        from ic_webshoptostorage WHERE FUnUsed=0 and FWebShopType=1 and FIsCrmShop=1";
            List<WebShopInfo> lstSynchShop = new List<WebShopInfo>();
            try
            {
                DataTable dt = MidData.ExecuteDt(strSql);
                lstSynchShop = TaoBaoConverter.ConvertStorageToList(dt);
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().Write("GetCrmWebshopToStorages 异常：" + ex.Message);
                }
            }
            return lstSynchShop;
        }


        /// <summary>
        /// Returns the FMobile of one ICVIP row with the given FMix_mobile. ExecuteScalar yields
        /// null when no row matches and DBNull when the column is NULL, and both become an empty
        /// string. Without an ORDER BY, TOP 1 picks an arbitrary row when several match. Exceptions
        /// are not caught here.
        /// </summary>
        public static string GetCrmMobileByMixMoblie(string mix_mobile)
        {
            string strSql = "select top 1 FMobile from ICVIP where FMix_mobile='" + SqlLiteral(mix_mobile) + "'";
            object obj = MidData.ExecuteScalar(strSql);
            if (obj == null)
            {
                return string.Empty;
            }
            else if (obj != DBNull.Value)
            {
                return obj.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of the input with MD5 and writes each of the 16 result bytes as
        /// two lowercase hex digits, giving a 32-character string. For example, byte 0x0A becomes
        /// "0a".
        /// </summary>
        private static string printMd5Hex(string data)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] buff = md5.ComputeHash(Encoding.UTF8.GetBytes(data));
            StringBuilder sb = new StringBuilder();
            foreach (Byte b in buff)
                sb.Append(b.ToString("x2").ToLower());
            return sb.ToString();
        }


        /// <summary>
        /// Reads the single FValue stored under category EC in t_SystemProfile. No row and a NULL
        /// value both give an empty string.
        /// </summary>
        public static string GetCrmMobileSecrteKey()
        {
            string strSql = "Select fvalue From t_SystemProfile where FCategory = 'EC' And FKey = 'CrmMobileSecrteKey'";
            object obj = MidData.ExecuteScalar(strSql);
            if (obj == null)
            {
                return string.Empty;
            }
            else if (obj != DBNull.Value)
            {
                return obj.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the record id when IC_CrmPointChangeInfo already holds a row with this mobile
        /// and record id and FStatus 2. Otherwise it returns an empty string, so a non-empty result
        /// means a matching status-2 record exists.
        /// </summary>
        public static string GetCrmPointChangeStatus(string mobile, string record_id)
        {
            string strSql = string.Format(@"select top 1 FRecodeID from IC_CrmPointChangeInfo  where FMobile='{0}' 
AND FRecodeID='{1}' AND FStatus=2 ", SqlLiteral(mobile), SqlLiteral(record_id));
            object obj = MidData.ExecuteScalar(strSql);
            if (obj == null)
            {
                return string.Empty;
            }
            else if (obj != DBNull.Value)
            {
                return obj.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        public static string UpdateCrmPointChangByMobileAndTYpe(string mobile, int type, long point)
        {
            string strSql = string.Format(@"declare @output varchar(20)
exec  p_CrmVIPPointChange '{0}',{1},{2},@output output
select @output", SqlLiteral(mobile), type, point);
            object obj = MidData.ExecuteScalar(strSql);
            if (obj == null)
            {
                return string.Empty;
            }
            else if (obj != DBNull.Value)
            {
                return obj.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 获取特定店铺信息
        /// </summary>
        /// <returns></returns>
        public static WebShopInfo GetWebshopToStorages(string strWebshopID)
        {
            // Overload keyed by the shop's string id. Unlike the list overload, it does not filter
            // on FUnUsed and does not join FSynchType, so it also returns disabled shops.
            string strSql = string.Empty;
            List<WebShopInfo> lstSynchShop = new List<WebShopInfo>();
            DataTable dtSynchShop = null;
            strSql = string.Format("SELECT * "
                    + "FROM IC_WebshopToStorage   WHERE "
                    + "FWebshopID='{0}' ", SqlLiteral(strWebshopID));
            try
            {
                dtSynchShop = MidData.ExecuteDt(strSql);
                lstSynchShop = TaoBaoConverter.ConvertStorageToList(dtSynchShop);

                // Only the first converted row is returned. Null means no shop matched or the
                // query failed.
                if (lstSynchShop != null && lstSynchShop.Count > 0)
                {
                    return lstSynchShop[0];
                }
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().Write("GetWebshopToStorages 异常：" + ex.Message);
                }
            }
            return null;
        }



        /// <summary>
        /// 获取包装商品对应的商品id和skuid
        /// </summary>
        /// <returns></returns>
        public static DataTable GetPackageWebshopGoods(WebShopInfo shopInfo)
        {
            string strSql = string.Empty;

            DataTable dtGoods = null;
            // Selects the distinct item and SKU pairs of one shop whose mapped ERP material has
            // FErpClsID 5 and a t_PackagedGoods row with FMultiCheckStatus 16. ISNULL fills a
            // missing SKU with '0' and missing property, item or unit values with 0, so callers
            // get no NULLs in those columns.
            strSql = @"
    SELECT DISTINCT goods.FNumIID,ISNULL(u1.FSkuID,'0') AS FSkuID ,ISNULL(u1.FProperties,0) AS FProperties ,ISNULL(u1.FItemID,0) AS FItemID ,ISNULL(u1.FUnitID,0) as FUnitID
    FROM IC_WebshopGoods goods
    INNER JOIN
    (
    SELECT  u1.FNumIID,u1.FSkuID,ISNULL(sku.FProperties,'') AS FProperties,u1.FUnitID,item.FItemID,item.FAuxClassID
    FROM IC_GoodsToMateriel u1
    INNER JOIN t_ICItem item ON u1.FMaterielCode=item.FNumber
    INNER JOIN t_PackagedGoods goods ON item.FItemID=goods.FGoodsCode
    LEFT OUTER JOIN IC_SKU sku ON u1.FSkuID=sku.FSkuID
    WHERE  item.FErpClsID=5 AND goods.FMultiCheckStatus=16
    ) u1 ON goods.FNumIID = u1.FNumIID

    WHERE FWebshopID='" + SqlLiteral(shopInfo.WebshopID) + @"'";
            try
            {
                // If the query fails, the method returns null rather than an empty table, so
                // callers must check for null.
                dtGoods = MidData.ExecuteDt(strSql);
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().Write(shopInfo, "GetWebshopGoods 异常：" + ex.Message);
                }
            }
            return dtGoods;
        }

        /// <summary>
        /// 修改产品信息
        /// </summary>
        public static void UpdateProductsToERP(WebShopInfo shopInfo, DataTable dt)
        {
            try
            {
                // Converts the table to products and upserts each one into IC_WebshopProduct by
                // FProductId. A failed row is logged and skipped; the outer catch only covers the
                // conversion step.
                Parser parser = new Parser();
                List<WebshopProduct> products = TaoBaoConverter.ConvertGoodsToList(shopInfo, dt);

                foreach (WebshopProduct wp in products)
                {
                    String inserSql = @"INSERT INTO [IC_WebshopProduct] ([FProductId],[FOuterId],[FTsc],[FName],[FCreatedTime],[FModifiedTime],[FCid],[FCatName],[FProps],[FPropsStr],[FBinds],[FBindsStr],[FSaleProps],[FSalePropsStr],[FCustomerProps],[FPropertyAlias],[FPrice],[FShopPrice],[FStandardPrice],[FDesc],[FStatus],[FSaleNum],[FVerticalMarket],[FWebshopID])
VALUES(@productid,@outerid,@tsc,@name,@createdtime,@modifiedtime,@cid,@catname,@props,@propsstr,@binds,@bindsstr,@saleprops,@salepropsstr,@customerprops,@propertyalias,@price,@shopprice,@standardprice,@desc,@status,@salenum,@verticalmarket,@webshopid)";
                    string updateSql = @"
                    UPDATE [IC_WebshopProduct]
                       SET [FProductId] = @productid
                          ,[FOuterId] = @outerid
                          ,[FTsc] = @tsc
                          ,[FName] = @name
                          ,[FCreatedTime] = @createdtime
                          ,[FModifiedTime] = @modifiedtime
                          ,[FCid] = @cid
                          ,[FCatName] = @catname
                          ,[FProps] = @props
                          ,[FPropsStr] = @propsstr
                          ,[FBinds] = @binds
                          ,[FBindsStr] = @bindsstr
                          ,[FSaleProps] = @saleprops
                          ,[FSalePropsStr] = @salepropsstr
                          ,[FCustomerProps] = @customerprops
                          ,[FPropertyAlias] = @propertyalias
                          ,[FPrice] = @price
                          ,[FShopPrice] = @shopprice
                          ,[FStandardPrice] = @standardprice
                          ,[FDesc] = @desc
                          ,[FStatus] = @status
                          ,[FSaleNum] = @salenum
                          ,[FVerticalMarket] = @verticalmarket
                          ,[FWebshopID] = @webshopid
                          ,[FLastSynchTime] = getdate()
                     WHERE [FProductId] = @productid";

                    // A new product is always inserted. An existing one is updated only when
                    // DATEDIFF(MINUTE, FLastSynchTime, @modifiedtime) is positive, meaning the
                    // modified time falls in a later minute than the last sync. For example, a
                    // last sync at 10:00:30 and a modification at 10:01:05 give 1, so the row
                    // updates; a modification at 10:00:59 gives 0, so it is skipped. The update
                    // stamps FLastSynchTime with getdate().
                    string sql = @"IF NOT EXISTS (SELECT 1 FROM [IC_WebshopProduct] WHERE FProductId=@productid) BEGIN {0} END ELSE BEGIN IF EXISTS(SELECT 1 FROM [IC_WebshopProduct] WHERE FProductId=@productid AND DATEDIFF(MINUTE,FLastSynchTime,@modifiedtime) > 0) BEGIN {1} END END";
                    try
                    {
                        // The {0} and {1} slots receive the whole INSERT and UPDATE statements.
                        // Parameter values come from the product's properties.
                        MidData.ExecuteSql(string.Format(sql, inserSql, updateSql), parser.ConvertToParams(wp));
                    }
                    catch (Exception ex)
                    {
                        LogProxy.Logger().Write(shopInfo, "UpdateProductsToERP 异常：" + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().Write(shopInfo, "UpdateProductsToERP 异常：" + ex.Message);
                }
            }
        }

        /// <summary>
        /// 获取正常的商品
        /// </summary>
        /// <param name="shopInfo"></param>
        /// <param name="lstWebshopGoods"></param>
        public static void GetOnSaleWebshopGoods(WebShopInfo shopInfo, List<WebshopGoods> lstWebshopGoods)
        {
            try
            {
                Parser parser = new Parser();
                // A null or empty list does nothing. Items are upserted into IC_WebshopGoods keyed
                // by FNumIID plus FWebshopID, and both paths set FIsDisplay to 1.
                if (lstWebshopGoods != null && lstWebshopGoods.Count > 0)
                {
                    string strInsertSql = @"INSERT INTO [IC_WebshopGoods](
[FWebShopType],[FWebShopFID],[FWebshopID],
[FDetailURL],[FNumIID],[FTitle],[FNick],[FType],[FPropsName],[FPromotedService],[FCID2],
                                                     [FSellerCIDs],[FProps],[FInputPIDs],[FInputStr],[FDesc],[FNum],[FValidThru],[FListTime],[FDelistTime],[FStuffStatus],
                                                     [FPrice],[FPostFee],[FExpressFee],[FEmsFee],[FHasDiscount],[FFreightPayer],[FHasInvoice],[FHasWarranty],[FHasShowcase],
                                                     [FModifiedTime],[FIncrement],[FApproveStatus],[FPostageID],[FProductID],[FAuctionPoint],[FPropertyAlias],[FOuterID],
                                                     [FIsVirtual],[FIsTaobao],[FIsEx],[FIsTiming], [FIs_3D],[FScore],[FVolume],[FOneStation],[FSecondKill],[FAuto_fill],
                                                     [FViolation],[FCreatedTime],[FIsPrepay],[FWapDesc],[FWapDetailURL],[FCodPostageID],[FSellPromise],[FIsDisplay],[FIsHasSku],[FMainPicURI])
                                             VALUES (
@webShopType,@webshopFID,@webshopID,
@detailURL,@numiid,@title,@nick,@type,@propsName,@promotedService,@cID2,
                                                     @sellerCIDs,@props,@inputPIDs,@inputStr,@desc,@num,@validthru,@listTime,@delistTime,@stuffStatus,
                                                     @price,@postFee,@expressFee,@emsFee,@hasDiscount,@freightPayer,@hasInvoice,@hasWarranty,@hasShowCase,
                                                     @modifiedTime,@increment,@approveStatus,@postageID,@productID,@auctionPoint,@propertyAlias,@outerID,
                                                     @isVirtual,@isTaobao,@isEx,@isTiming, @is3d,@score,@volume,@oneStation,@secondKill,@autofill,
                                                     @violation,@createdTime,@isPrepay,@wapDesc,@wapDetailURL,@codPostageID,@sellPromise,1,@IsHasSku,@PicUrl)";
                    // The UPDATE leaves FWebShopType, FWebShopFID, FNumIID and FWebshopID as they
                    // were; only the insert writes them.
                    string strUpdateSql = @"UPDATE [IC_WebshopGoods] 
                                               SET   [FCID2]=@cID2,[FDetailURL]=@detailURL,[FTitle]=@title,[FNick]=@nick,[FType]=@type,[FPropsName]=@propsName,
                                                         [FPromotedService]=@promotedService,[FSellerCIDs]=@sellerCIDs,[FProps]=@props,
                                                         [FInputPIDs]=@inputPIDs,[FInputStr]=@inputStr,[FDesc]=@desc,[FNum]=@num,[FValidThru]=@validthru,
                                                         [FListTime]=@listTime,[FDelistTime]=@delistTime,[FStuffStatus]=@stuffStatus,
                                                         [FPrice]= @price,[FPostFee]=@postFee,[FExpressFee]=@expressFee,[FEmsFee]=@emsFee,[FHasDiscount]=@hasDiscount,
                                                         [FFreightPayer]=@freightPayer,[FHasInvoice]=@hasInvoice,[FHasWarranty]=@hasWarranty,[FHasShowcase]=@hasShowcase,
                                                         [FModifiedTime]=@modifiedTime,[FIncrement]=@increment,[FApproveStatus]=@approveStatus,[FPostageID]=@postageID,
                                                         [FProductID]=@productID,[FAuctionPoint]=@auctionPoint,[FPropertyAlias]=@propertyAlias,[FOuterID]=@outerID,
                                                         [FIsVirtual]=@isVirtual,[FIsTaobao]=@isTaobao,[FIsEx]=@isEx,[FIsTiming]=@isTiming, [FIs_3D]=@is3d,[FScore]=@score,
                                                         [FVolume]=@volume,[FOneStation]=@oneStation,[FSecondKill]=@secondKill,[FAuto_fill]=@autofill,
                                                         [FViolation]=@violation,[FCreatedTime]=@createdTime,[FIsPrepay]=@isPrepay,[FWapDesc]=@wapDesc,
                                                         [FWapDetailURL]=@wapDetailURL,[FCodPostageID]=@codPostageID,[FSellPromise]=@sellPromise,[FIsDisplay]=1,FIsHasSku=@IsHasSku,FMainPicURI=@PicUrl
                                                WHERE  [FNumIID]=@numiid and [FWebshopID]=@webshopID";
                    string sqlVerifty = @"IF NOT EXISTS (SELECT TOP 1 1 FROM [IC_WebshopGoods] WHERE [FNumIID]=@numiid and [FWebshopID]=@webshopID) 
                                                                                            BEGIN {0} END ELSE BEGIN {1} END";
                    // With ANSI_WARNINGS OFF, SQL Server truncates a string that is too long for
                    // its column instead of failing the statement. The setting is turned back on
                    // at the end of the same batch.
                    sqlVerifty = "SET ANSI_WARNINGS OFF " + sqlVerifty + " SET ANSI_WARNINGS ON ";
                    foreach (WebshopGoods product in lstWebshopGoods)
                    {
                        // A missing seller nick is replaced with the shop's seller account. This
                        // writes to the caller's object, not only to the database row.
                        if (String.IsNullOrEmpty(product.Nick))
                        {
                            product.Nick = shopInfo.SellerAccount;
                        }
                        try
                        {
                            // Each item runs as its own batch. A failed item is logged without the
                            // level check and the loop continues.
                            MidData.ExecuteSql(string.Format(sqlVerifty, strInsertSql, strUpdateSql), parser.ConvertToParams(product));
                        }
                        catch (Exception ex)
                        {
                            LogProxy.Logger().Write(shopInfo, "GetOnSaleWebshopGoods 异常：" + ex.Message);
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                LogProxy.Logger().Write(shopInfo, "GetOnSaleWebshopGoods 异常：" + ex.Message);
            }
        }

        public static void GetSku(WebShopInfo shopInfo, List<Sku> lstSku)
        {
            try
            {
                Parser parser = new Parser();
                // An older SKU upsert. The SKU name is embedded in the SQL text through
                // SqlLiteral, not bound as a parameter. The existence check and the update match
                // FSkuID and FNumIID only, with no shop filter.
                if (lstSku != null && lstSku.Count > 0)
                {
                    foreach (Sku sku in lstSku)
                    {
                      try
                      {
                        // Runs one IC_WebAttrValue query per property code of the SKU. A failure
                        // here or in the upsert is logged, and the next SKU is still processed.
                        string strSkuInfo = TransSkuIDToSkuName(shopInfo, sku.Properties);
                        string strInsertSql = string.Format(@"INSERT INTO [IC_Sku]( 
[FWebShopType],[FWebShopFID],[FWebshopID],
[FSkuID], [FNumIID],[FProperties],[FQuantity],[FPrice],[FOuterID],[FCreatedTime], [FModifiedTime], [FStatus],[FSKUName]) 
VALUES (
@webShopType,@webshopFID,@webshopID,
@SkuId,@NumIid,@Properties,@Quantity,@Price,@OuterId,@Created,@Modified,@Status,'{0}')",
     SqlLiteral(strSkuInfo));
                        string strUpdateSql = string.Format(@"UPDATE [IC_Sku]       
                                                                               SET [FSkuID]=@SkuId, [FProperties]=@Properties,[FQuantity]=@Quantity, [FPrice]=@Price,
                                                                                      [FOuterID]=@OuterId,[FCreatedTime]=@Created, [FModifiedTime]=@Modified, [FStatus]=@Status,[FSKUName]='{0}'
                                                WHERE [FSkuID]=@SkuId AND [FNumIID]=@NumIid", SqlLiteral(strSkuInfo));
                        // The template is filled with the two statements already formatted above,
                        // so the SKU name literal is part of the statement text.
                        string strSqlVerify = @"IF NOT EXISTS (SELECT TOP 1 1 FROM  [IC_Sku]   WHERE [FSkuID]=@SkuId AND [FNumIID]=@NumIid) 
                                                                            BEGIN {0} END ELSE BEGIN {1} END";

                        MidData.ExecuteSql(string.Format(strSqlVerify, strInsertSql, strUpdateSql), parser.ConvertToParams(sku));
                      }
                      catch (Exception ex)
                      {
                          LogProxy.Logger().Write(shopInfo, "GetSku 异常：" + ex.Message);
                      }
                    }
                }

            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().Write(shopInfo, "GetSku 异常：" + ex.Message);
                }
            }
        }

        public static void SaveSku(WebShopInfo shopInfo, WebshopGoods good)
        {
            // An item with no SKUs has all of its IC_Sku rows for this shop deleted, so rows from
            // variants it no longer has do not linger. When SKUs exist, rows for SKUs missing from
            // the list are left in place.
            if (good.Skus == null || good.Skus.Count == 0)
            {
                try
                {
                    string strDeleteSql = string.Format("delete from IC_Sku where FNumIID='{0}' and FWebshopID='{1}'", SqlLiteral(good.Numiid), SqlLiteral(good.WebshopID));
                    MidData.ExecuteSql(strDeleteSql);
                }
                catch (Exception ex)
                {
                    LogProxy.Logger().Write(shopInfo, "SaveSku 异常：" + ex.Message);
                }
            }
            else
            {
                SaveSku(shopInfo, good.Skus);
            }
        }

        /// <summary>
        /// 保存SKU
        /// </summary>
        /// <param name="shopInfo"></param>
        /// <param name="lstSku"></param>
        public static void SaveSku(WebShopInfo shopInfo, List<WebSKU> lstSku)
        {
            // Upserts each SKU after deriving FSKUName and FSkuAliaName onto the SKU object. These
            // two properties are then bound as parameters with the rest.
            Parser parser = new Parser();
            if (lstSku != null && lstSku.Count > 0)
            {
                foreach (WebSKU sku in lstSku)
                {
                    // A SKU without an id cannot be keyed and is skipped.
                    if (string.IsNullOrEmpty(sku.SkuId))
                    {
                        continue;
                    }

                    try
                    {
                        string strSkuInfo = TransSkuIDToSkuName(shopInfo, sku.Properties);
                        // A leading or trailing '+' means an IC_WebAttrValue lookup found nothing
                        // for the first or last code. For example, "10:1;20:2" with only the first
                        // found gives "Black++", which becomes "Black+" after the last character
                        // is dropped, so the fallback is taken.
                        if (string.IsNullOrEmpty(strSkuInfo) || strSkuInfo[0] == '+' || strSkuInfo[strSkuInfo.Length - 1] == '+')
                        {
                            // The fallback takes value names from PropertiesName, joined with '+'.
                            // This only works for TaoBao SKUs; for any other type it returns empty
                            // and the raw PropertiesName is used instead.
                            string strNewSku = TransTaoBaoNewSku(sku);
                            if (string.IsNullOrEmpty(strNewSku))
                            {
                                strSkuInfo = sku.PropertiesName;
                            }
                            else
                            {
                                strSkuInfo = strNewSku;
                            }
                        }
                        // For TaoBao and 1688 the alias comes from the goods' FPropertyAlias. When
                        // that gives nothing, the "pid:vid:" prefixes are stripped from
                        // PropertiesName. For example, Properties "10:1;20:2" and PropertiesName
                        // "10:1:Color:Black;20:2:Size:M" give "Color:Black;Size:M".
                        if (shopInfo.WebShopType == ShopType.TaoBao || shopInfo.WebShopType == ShopType.Ali1688)
                        {
                            sku.FSkuAliaName = SkuIDSkuAliasName(shopInfo, sku);
                            string properties = sku.PropertiesName;
                            if (string.IsNullOrEmpty(sku.FSkuAliaName))
                            {
                                string[] arrProperty = sku.Properties.Split(';');
                                foreach (string item in arrProperty)
                                {
                                    properties = properties.Replace(item + ":", "");
                                }
                                sku.FSkuAliaName = properties;
                            }
                        }
                        // The name is only overwritten when a name was derived. The alias falls
                        // back to the name only when no alias was set above.
                        if (!string.IsNullOrEmpty(strSkuInfo))
                        {
                            sku.FSKUName = strSkuInfo;
                            if (string.IsNullOrEmpty(sku.FSkuAliaName))
                            {
                                sku.FSkuAliaName = strSkuInfo;
                            }
                        }
                        // For Paipai the alias is always the raw PropertiesName, replacing
                        // whatever the steps above produced.
                        if (shopInfo.WebShopType == ShopType.Paipai)
                        {
                            sku.FSkuAliaName = sku.PropertiesName;
                        }
                        string strInsertSql = @"INSERT INTO [IC_Sku]( 
[FWebShopType],[FWebShopFID],[FWebshopID],
[FSkuID], [FNumIID],[FProperties],[FQuantity],[FPrice],[FOuterID],[FCreatedTime], [FModifiedTime], [FStatus],[FSKUName],[FSkuAliaName]) 
VALUES (
@webShopType,@webshopFID,@webshopID,
@SkuId,@NumIid,@Properties,@Quantity,@Price,@OuterId,@Created,@Modified,@Status,@FSKUName,@FSkuAliaName)";
                        string strUpdateSql = @"UPDATE [IC_Sku]       
                                                                               SET [FSkuID]=@SkuId, [FProperties]=@Properties,[FQuantity]=@Quantity, [FPrice]=@Price,
                                                                                      [FOuterID]=@OuterId,[FCreatedTime]=@Created, [FModifiedTime]=@Modified, [FStatus]=@Status,[FSKUName]=@FSKUName,[FSkuAliaName]=@FSkuAliaName
                                                WHERE [FSkuID]=@SkuId AND [FNumIID]=@NumIid";
                        // Existence is checked by SKU id, item id and shop. Every value, the
                        // derived name and alias included, is bound through ConvertToParams.
                        string strSqlVerify = @"IF NOT EXISTS (SELECT TOP 1 1 FROM  [IC_Sku]   WHERE [FSkuID]=@SkuId AND [FNumIID]=@NumIid AND FWebshopID=@webshopID) 
 BEGIN {0} END ELSE BEGIN {1} END";

                        MidData.ExecuteSql(string.Format(strSqlVerify, strInsertSql, strUpdateSql), parser.ConvertToParams(sku));

                    }
                    catch (Exception ex)
                    {
                        LogProxy.Logger().Write(shopInfo, "SaveSku 异常：" + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Applies only to TaoBao SKUs with both property strings present; otherwise it returns an
        /// empty string. For each pid:vid code, it finds the PropertiesName entry whose first two
        /// colon-separated parts match and takes the fourth part.
        /// </summary>
        private static string TransTaoBaoNewSku(WebSKU sku)
        {
            List<string> lstMsg = new List<string>();
            if(sku.WebShopType==ShopType.TaoBao && !String.IsNullOrEmpty(sku.Properties) && !String.IsNullOrEmpty(sku.PropertiesName))
            {
                string[] arrPropertyID = sku.Properties.Split(';');
                string[] arrProperty = sku.PropertiesName.Split(';');
                foreach(string propertyID in arrPropertyID)
                {
                    foreach (string item in arrProperty)
                    {
                        string[] keyValue = item.Split(':');
                        // Worked example: code "20:2" matches the entry "20:2:Size:M", so "M" is
                        // added. With "10:1" giving "Black", the result is "Black+M". A code with
                        // no matching entry adds nothing.
                        if(string.Compare(propertyID,keyValue[0]+":"+keyValue[1])==0)
                        {
                            lstMsg.Add(keyValue[3]);
                            break;
                        }
                    }
                }
                return string.Join("+", lstMsg);
            }
            return string.Empty;
        }

        /// <summary>
        /// 将SKU属性编码转换为属性值名称
        /// </summary>
        /// <param name="shopInfo"></param>
        /// <param name="strFProperties"></param>
        /// <returns></returns>
        private static string TransSkuIDToSkuName(WebShopInfo shopInfo, string strFProperties)
        {
            // Builds a '+'-joined name from the value alias of each property code. An empty input
            // returns an empty string, and so does any shop type other than Paipai, TaoBao or
            // 1688.
            string strSkuName = string.Empty;
            if (string.IsNullOrEmpty(strFProperties))
            {
                return string.Empty;
            }
            string[] arrProperties = null;
            switch (shopInfo.WebShopType)
            {
                case ShopType.Paipai:
                    // Paipai codes are separated by ';' or '^'; TaoBao and 1688 codes by ';' only.
                    // Each part must look like pid:vid.
                    arrProperties = strFProperties.Split(new char[] { ';', '^' });
                    break;
                case ShopType.TaoBao:
                case ShopType.Ali1688:
                    arrProperties = strFProperties.Split(';');
                    break;
                default:
                    return string.Empty;
            }
            foreach (string property in arrProperties)
            {
                string[] arrProperty = property.Split(':');
                string strValue = GetPropertyValue(arrProperty);
                strSkuName = strSkuName + strValue + "+";
            }
            // Every value is followed by '+', so dropping the last character removes the trailing
            // separator. For example, "Black+M+" becomes "Black+M". A missing value leaves an
            // empty slot between separators.
            strSkuName = strSkuName.Trim();
            return strSkuName.Substring(0, strSkuName.Length - 1);
        }

        /// <summary>
        /// 获取SKU的别名
        /// </summary>
        /// <param name="shopInfo"></param>
        /// <param name="skuItem"></param>
        /// <returns></returns>
        private static string SkuIDSkuAliasName(WebShopInfo shopInfo, WebSKU skuItem)
        {
            // Builds "name:alias;" pairs for each entry of PropertiesName. ExecuteScalar returns
            // the FPropertyAlias of the first IC_WebshopGoods row with this item id, whatever its
            // shop. Both ASCII and full-width colons are accepted as separators.
            string strAliasName = string.Empty;
            try
            {
                string strSql = string.Format("select FPropertyAlias from IC_WebshopGoods where FNumIID='{0}'", SqlLiteral(skuItem.NumIid));
                object obj = MidData.ExecuteScalar(strSql);
                // No alias text, or no property names on the SKU, gives an empty string. SaveSku
                // then strips the pid:vid prefixes instead.
                if (obj == DBNull.Value || obj == null || string.IsNullOrEmpty(obj.ToString()) || string.IsNullOrEmpty(skuItem.PropertiesName))
                {
                    return string.Empty;
                }
                string[] arrAlias = obj.ToString().Split(';');
                string[] arrPropertyName = skuItem.PropertiesName.Split(';');
                foreach (string propertyName in arrPropertyName)
                {
                    string[] arrName = propertyName.Split(new char[] { ':', '：' });
                    bool bFound = false;
                    foreach (string alias in arrAlias)
                    {
                        string[] arrAliasItem = alias.Split(new char[] { ':', '：' });
                        // An alias entry is used when its pid and vid equal the property's. For
                        // example, alias "10:1:Jet" with "10:1:Color:Black" gives "Color:Jet;".
                        if (arrName[0] == arrAliasItem[0] && arrName[1] == arrAliasItem[1])
                        {
                            strAliasName = strAliasName + arrName[2] + ":" + arrAliasItem[2] + ";";
                            bFound = true;
                            break;
                        }
                    }
                    // Without an alias, a four-part entry contributes "name:value;". Any other
                    // shape is added whole, rejoined with ASCII colons. The result keeps a
                    // trailing ';'.
                    if (!bFound)
                    {
                        if (arrName.Length == 4)
                        {
                            strAliasName = strAliasName + arrName[2] + ":" + arrName[3] + ";";
                        }
                        else
                        {
                            strAliasName = strAliasName + string.Join(":", arrName) + ";";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On an exception, the pairs built so far are still returned after logging, so the
                // alias may be partial.
                LogManager.GetLogger().Write(string.Format("Numiid:{0};skuID:{1} SkuIDSkuAliasName:{2}", skuItem.NumIid, skuItem.SkuId, ex.ToString()));
            }
            return strAliasName;
        }

        /// <summary>
        /// Returns the FPropName of the first IC_WebAttrName row for the pid, or an empty string.
        /// Query errors are rethrown to the caller.
        /// </summary>
        private static string GetPropertyName(string pid)
        {
            string strName = string.Empty;
            DataTable dt = new DataTable();
            try
            {
                string strSql = string.Empty;
                strSql = string.Format("SELECT FPropName FROM IC_WebAttrName WHERE FPID='{0}'", SqlLiteral(pid));
                dt = MidData.ExecuteDt(strSql);
                if (dt != null && dt.Rows.Count > 0)
                {
                    strName = dt.Rows[0]["FPropName"].ToString();
                }
            }
            catch (Exception)
            {
                throw;
            }
            return strName;
        }

        /// <summary>
        /// Looks up the value alias by pid (index 0) and vid (index 1). A part without ':' has no
        /// index 1 and throws. Exceptions are rethrown, and the try/catch around each SKU in GetSku
        /// and SaveSku logs them.
        /// </summary>
        private static string GetPropertyValue(string[] arrProperty)
        {
            string strValue = string.Empty;
            DataTable dt = new DataTable();
            try
            {
                string strSql = string.Empty;
                strSql = string.Format("SELECT FNameAlias FROM IC_WebAttrValue WHERE FPID='{0}' AND FVID='{1}' ", SqlLiteral(arrProperty[0]), SqlLiteral(arrProperty[1]));
                dt = MidData.ExecuteDt(strSql);
                if (dt != null && dt.Rows.Count > 0)
                {
                    strValue = dt.Rows[0]["FNameAlias"].ToString();
                }
            }
            catch (Exception)
            {
                throw;
            }
            return strValue;
        }

        public static bool HaveSKU(long? lNumIID, ref DataTable dtSKU)
        {
            string strSql = string.Empty;
            bool bReturn = false;

            // The id is concatenated as a number. A null id leaves nothing after '=', the query
            // fails, and the method returns false.
            strSql = "SELECT FProperties,FSkuID FROM IC_SKU WHERE FNumIID=" + lNumIID;
            try
            {
                // dtSKU is only replaced when the query succeeds; on failure the caller's table is
                // left as it was. True means at least one SKU row exists.
                dtSKU = MidData.ExecuteDt(strSql);
                if (dtSKU != null && dtSKU.Rows.Count != 0)
                {
                    bReturn = true;
                }
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().Write("HaveSKU 异常：" + ex.Message);
                }
            }
            return bReturn;
        }

        /// <summary>
        /// 获取淘宝的分类编码
        /// </summary>
        /// <param name="lNumIID"></param>
        /// <returns></returns>
        public static long? GetItemCID(long? lNumIID, WebShopInfo storage)
        {
            DataTable dtItemCID = null;
            string strSql = string.Empty;

            try
            {
                dtItemCID = null;
                // Reads the goods' FCID2 within one shop. No row gives null; an empty or
                // non-numeric value makes long.Parse throw, which is caught and also gives null.
                strSql = @"SELECT FCID2 FROM IC_WebshopGoods WHERE FNumIID=" + lNumIID + @" AND FWebshopID='" + SqlLiteral(storage.WebshopID) + @"'";
                dtItemCID = MidData.ExecuteDt(strSql);
                if (dtItemCID == null || dtItemCID.Rows.Count == 0)
                {
                    return null;
                }
                return long.Parse(dtItemCID.Rows[0]["FCID2"].ToString());
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().Write("GetItemCID 异常：" + ex.Message);
                }
            }
            return null;
        }

        /// <summary>
        /// Doubles every single quote so the value stays inside a quoted SQL literal; for example,
        /// O'Neil becomes O''Neil. A null value returns null, which string concatenation and
        /// string.Format render as nothing, so '{0}' becomes ''.
        /// </summary>
        private static string SqlLiteral(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }
    }
}
