/*
 * Mirrors one online product with its SKUs, categories, attribute names and attribute values into
 * the middle-database tables, and holds a few maintenance updates. GetOnSaleWebshopGoodsAttr fills
 * a dictionary whose key joins a statement from one of the private SQL builders, the "|*|"
 * separator and a row identity, and whose value is the model converted by Parser.ConvertToParams.
 * The whole dictionary then goes to MidData.ExecuteSql in one call. Each builder returns an IF NOT
 * EXISTS … INSERT … ELSE UPDATE batch keyed on that table's identifying columns.
 * UpdateIsTestedValue, UpdateWeborderFieldToERP and GetMaxTradeID catch their own exceptions and
 * log them only when ECPConfig.LogLevel is above 3.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Kingdee.Order100.SDK.Model;
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using Kingdee.ECP.KException;

namespace Kingdee.ECP.SQLServerDAL
{
    /// <summary>
    /// 淘宝数据访问
    /// </summary>
    public partial class TaoBaoDAL
    {
        /// <summary>
        /// 更新线上产品
        /// </summary>
        /// <param name="webshopGoods"></param>
        /// <param name="lstSku"></param>
        /// <param name="lstCat"></param>
        /// <param name="lstAttrName"></param>
        /// <param name="lstAttrValue"></param>
        public static void GetOnSaleWebshopGoodsAttr(WebshopGoods webshopGoods, List<Sku> lstSku,
            List<WebshopGoodsCatalog> lstCat, List<WebAttrName> lstAttrName, List<PropValue> lstAttrValue)
        {
            // The identity suffix after "|*|" keeps each row's key distinct, so one statement text
            // can appear once per row. When a key repeats, the ContainsKey checks keep the first
            // entry and drop later ones.
            Dictionary<string, object> dicSqlLists = new Dictionary<string, object>();
            // Converts each model object into the parameter value stored beside its statement.
            Kingdee.Utilities.Parser parser = new Utilities.Parser();
            ///更新DIC_WebshopGoods
            if (!dicSqlLists.ContainsKey(GetWebshopGoodsStrSql() + "|*|" + webshopGoods.CID2 + ":" + webshopGoods.Numiid))
            {
               // The dictionary is still empty here, so the product entry is always added; its key
               // uses CID2 and Numiid, while the SQL also matches on the shop ID.
               dicSqlLists.Add(GetWebshopGoodsStrSql() + "|*|" + webshopGoods.CID2 + ":" + webshopGoods.Numiid,parser.ConvertToParams(webshopGoods));
            }
            // SKUs are keyed by NumIid and SkuId, so a SKU listed twice is written only once, with
            // its first values.
            if (lstSku != null && lstSku.Count > 0)
            {
                //更新DIC_Sku
                foreach (Sku sku in lstSku)
                {
                    if (!dicSqlLists.ContainsKey(GetSkuStrSql() + "|*|" + sku.NumIid + ":" + sku.SkuId))
                    {
                        dicSqlLists.Add(GetSkuStrSql() + "|*|" + sku.NumIid + ":" + sku.SkuId, parser.ConvertToParams(sku));
                    }
                }
            }
            // Only the product's own category and its direct child categories are written; lstCat
            // must not be null because Where is called on it directly.
            var tempCats = lstCat.Where(c => c.Cid == webshopGoods.CID2 || c.ParentCid == webshopGoods.CID2).ToList();
            if (tempCats != null && tempCats.Count > 0)
            {
                //更新DIC_WebshopGoodCatalog
                foreach (WebshopGoodsCatalog goodsCat in tempCats)
                {
                    if (!dicSqlLists.ContainsKey(GetGoodsCatalog() + "|*|" + goodsCat.WebshopID + ":" + goodsCat.Cid))
                    {
                        dicSqlLists.Add(GetGoodsCatalog() + "|*|" + goodsCat.WebshopID + ":" + goodsCat.Cid, parser.ConvertToParams(goodsCat));
                    }
                    // Attribute names and values are looped inside the category loop, but the
                    // duplicate-key checks mean each is added once however many categories match.
                    // If no category matches, no attribute names or values are saved at all.
                    if (lstAttrName != null && lstAttrName.Count > 0)
                    {
                        //更新DIC_WebAttrName
                        foreach (WebAttrName attrName in lstAttrName)
                        {
                            // Attribute names are identified by category ID and property ID.
                            if (!dicSqlLists.ContainsKey(GetAttrName() + "|*|" + attrName.Cid + ":" + attrName.Pid))
                            {
                                dicSqlLists.Add(GetAttrName() + "|*|" + attrName.Cid + ":" + attrName.Pid, parser.ConvertToParams(attrName));
                            }
                        }
                    }               
                    if (lstAttrValue != null && lstAttrValue.Count > 0)
                    {
                        //更新DIC_WebAttrValue
                        foreach (PropValue attrValue in lstAttrValue)
                        {
                            // Attribute values are identified by category, property and value ID
                            // together.
                            if (!dicSqlLists.ContainsKey(GetAttrValue() + "|*|" + attrValue.Cid + ":" + attrValue.Pid + ":" + attrValue.Vid))
                            {
                                dicSqlLists.Add(GetAttrValue() + "|*|" + attrValue.Cid + ":" + attrValue.Pid + ":" + attrValue.Vid, parser.ConvertToParams(attrValue));
                            }
                        }
                    }
                }
            }
            if (dicSqlLists.Count>0)
            {
                // All collected statements are handed over in one call; the dictionary is local,
                // so clearing it afterwards only releases the entries.
                MidData.ExecuteSql(dicSqlLists);
                dicSqlLists.Clear();
            }
        }
       
        /// <summary>
        /// 更新库存表Sql语句
        /// </summary>
        /// <returns></returns>
        private static string GetWebshopGoodsStrSql()
        {
            StringBuilder sqlStr = new StringBuilder();
            // With ANSI_WARNINGS OFF, SQL Server truncates over-long strings on insert or update
            // instead of failing the statement; the setting is switched back on at the end of the
            // batch.
            sqlStr.Append("SET ANSI_WARNINGS OFF ");
            // A product row is identified by category ID, product ID and shop ID; the UPDATE below
            // uses the same three columns in its WHERE.
            sqlStr.Append("IF NOT EXISTS (SELECT TOP 1 1 FROM [IC_WebshopGoods] WHERE  [FCID2]=@cID2 AND [FNumIID]=@numiid and [FWebshopID]=@webshopID) ");
            sqlStr.Append(@" BEGIN ");
            sqlStr.Append(@" INSERT INTO [IC_WebshopGoods]([FDetailURL],[FNumIID],[FTitle],[FNick],[FType],[FPropsName],[FPromotedService],[FCID2],
                                                     [FSellerCIDs],[FProps],[FInputPIDs],[FInputStr],[FDesc],[FNum],[FValidThru],[FListTime],[FDelistTime],[FStuffStatus],
                                                     [FPrice],[FPostFee],[FExpressFee],[FEmsFee],[FHasDiscount],[FFreightPayer],[FHasInvoice],[FHasWarranty],[FHasShowcase],
                                                     [FModifiedTime],[FIncrement],[FApproveStatus],[FPostageID],[FProductID],[FAuctionPoint],[FPropertyAlias],[FOuterID],
                                                     [FIsVirtual],[FIsTaobao],[FIsEx],[FIsTiming], [FIs_3D],[FScore],[FVolume],[FOneStation],[FSecondKill],[FAuto_fill],
                                                     [FViolation],[FCreatedTime],[FIsPrepay],[FWapDesc],[FWapDetailURL],[FCodPostageID],[FSellPromise],[FWebshopID],[FIsHasSku])
                                             VALUES (@detailURL,@numiid,@title,@nick,@type,@propsName,@promotedService,@cID2,
                                                     @sellerCIDs,@props,@inputPIDs,@inputStr,@desc,@num,@validthru,@listTime,@delistTime,@stuffStatus,
                                                     @price,@postFee,@expressFee,@emsFee,@hasDiscount,@freightPayer,@hasInvoice,@hasWarranty,@hasShowCase,
                                                     @modifiedTime,@increment,@approveStatus,@postageID,@productID,@auctionPoint,@propertyAlias,@outerID,
                                                     @isVirtual,@isTaobao,@isEx,@isTiming, @is3d,@score,@volume,@oneStation,@secondKill,@autofill,
                                                     @violation,@createdTime,@isPrepay,@wapDesc,@wapDetailURL,@codPostageID,@sellPromise,@webshopID,@IsHasSKU)");
            sqlStr.Append(@"  END");
            sqlStr.Append(@" ELSE BEGIN ");
            // The update rewrites every descriptive column but leaves the three key columns
            // unchanged.
            sqlStr.Append(@" UPDATE [IC_WebshopGoods] 
                                               SET   [FDetailURL]=@detailURL,[FTitle]=@title,[FNick]=@nick,[FType]=@type,[FPropsName]=@propsName,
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
                                                         [FWapDetailURL]=@wapDetailURL,[FCodPostageID]=@codPostageID,[FSellPromise]=@sellPromise,[FIsHasSKU]=@IsHasSKU
                                                WHERE [FCID2]=@cID2 AND [FNumIID]=@numiid and [FWebshopID]=@webshopID");

            sqlStr.Append(@" END");

            sqlStr.Append(" SET ANSI_WARNINGS ON");
            return sqlStr.ToString();
        }

        /// <summary>
        /// 一票多品(Sku)Sql语句
        /// </summary>
        /// <returns></returns>
        private static string GetSkuStrSql()
        {
            StringBuilder sqlStr = new StringBuilder();
            // A SKU row is identified by SKU ID and product ID only, with no shop ID in the key.
            sqlStr.Append(" IF NOT EXISTS (SELECT TOP 1 1 FROM  [IC_Sku]   WHERE [FSkuID]=@SkuId AND [FNumIID]=@NumIid)");
            sqlStr.Append(@"  BEGIN ");
            sqlStr.Append(@" INSERT INTO [IC_Sku]( [FSkuID], [FNumIID],[FProperties],[FQuantity],[FPrice],[FOuterID],[FCreatedTime], [FModifiedTime], [FStatus])
                                                                                             VALUES (@SkuId,@NumIid,@Properties,@Quantity,@Price,@OuterId,@Created,@Modified,@Status)");

            sqlStr.Append(@"   END");
            sqlStr.Append(@" ELSE BEGIN ");
            // The update also rewrites FCreatedTime from the fetched data, and sets FSkuID to the
            // same value it is matched on.
            sqlStr.Append(@" UPDATE [IC_Sku]       
                                                                               SET [FSkuID]=@SkuId, [FProperties]=@Properties,[FQuantity]=@Quantity, [FPrice]=@Price,
                                                                                      [FOuterID]=@OuterId,[FCreatedTime]=@Created, [FModifiedTime]=@Modified, [FStatus]=@Status
                                                WHERE [FSkuID]=@SkuId AND [FNumIID]=@NumIid");

            sqlStr.Append(@" END");
            return sqlStr.ToString();
        }

        /// <summary>
        /// 添加淘宝宝贝对应的分类
        /// </summary>
        /// <returns></returns>
        private static string GetGoodsCatalog()
        {
            StringBuilder sqlStr = new StringBuilder();
            // A category row is identified by shop ID and category ID; on update only its name
            // changes.
            sqlStr.Append(@"IF NOT EXISTS (SELECT TOP 1 1 FROM [IC_WebshopGoodCatalog] 
                                                        WHERE [FWebshopID]=@webshopID AND [FCid]=@cid) ");
            sqlStr.Append("  BEGIN ");
            sqlStr.Append(@" INSERT INTO [IC_WebshopGoodCatalog]([FWebshopID],[FCid],[FCatname]) 
                                            VALUES(@webshopID,@cid,@catName)");
            sqlStr.Append(" END ");
            sqlStr.Append(" ELSE BEGIN");
            sqlStr.Append(@" UPDATE [IC_WebshopGoodCatalog] 
                                               SET [FCatName]=@catName 
                                             WHERE [FWebshopID]=@webshopID AND [FCid]=@cid");
            sqlStr.Append(" END");
            return sqlStr.ToString();
        }

        /// <summary>
        /// 更新属性名称
        /// </summary>
        private static string GetAttrName()
        {
            StringBuilder sqlStr = new StringBuilder();
            // One row per category and property pair; an existing row gets only its property name
            // refreshed.
            sqlStr.Append(" IF NOT EXISTS (SELECT TOP 1 1 FROM IC_WebAttrName WHERE [FCid]=@cid AND [FPid]=@pid) ");
            sqlStr.Append(@"  BEGIN ");
            sqlStr.Append(@" INSERT INTO [IC_WebAttrName]([FCid],[FPid],[FPropName])
                                                   VALUES (@cid,@pid,@PropName)");
            sqlStr.Append("  END");
            sqlStr.Append("  ELSE BEGIN ");
            sqlStr.Append(@" UPDATE [IC_WebAttrName] 
                                               SET [FPropName]=@PropName 
                                                WHERE [FCid]=@Cid AND [FPid]=@Pid");
            sqlStr.Append(" END");
            return sqlStr.ToString();
        }


        /// <summary>
        /// 更新属性值
        /// </summary>
        private static string GetAttrValue()
        {
            StringBuilder sqlStr = new StringBuilder();
            // One row per category, property and value; an existing row has its name, alias,
            // parent flag, status and sort order refreshed.
            sqlStr.Append(" IF NOT EXISTS (SELECT TOP 1 1 FROM IC_WebAttrValue WHERE [FCid]=@Cid AND [FPid]=@Pid AND [FVid]=@Vid) ");
            sqlStr.Append(" BEGIN");
            sqlStr.Append(@" INSERT INTO [IC_WebAttrValue]([FCid],[FPid],[FVid],[FName],[FNameAlias],[FIsParent],[FStatus],[FSortOrder])
                                                VALUES(@Cid,@Pid,@Vid,@Name,@NameAlias,@IsParent,@Status,@SortOrder)");
            sqlStr.Append(" END ");
            sqlStr.Append(" ELSE BEGIN");
            sqlStr.Append(@" UPDATE [IC_WebAttrValue] 
                                                   SET [FName]=@Name,
                                                       [FNameAlias]=@NameAlias,
                                                       [FIsParent]=@IsParent,
                                                       [FStatus]=@Status,
                                                       [FSortOrder]=@SortOrder
                                                 WHERE [FCid]=@Cid AND [FPid]=@Pid AND [FVid]=@Vid");
            sqlStr.Append(" END");
            return sqlStr.ToString();
        }

        /// <summary>
        /// 更新IC_WebshopToStorage的FIsTested状态
        /// </summary>
        /// <param name="strFWebShopID">店铺ID</param>
        public static void UpdateIsTestedValue(string strFWebShopID)
        {
            try
            {
                string sqlStr = string.Empty;
                // Sets FISTESTED to 1 for the given shop; a null ID becomes an empty string and
                // quotes are doubled before the ID goes into the literal.
                sqlStr = "UPDATE IC_WebshopToStorage SET FISTESTED=1 WHERE FWebshopID='" + (strFWebShopID ?? string.Empty).Replace("'", "''") + "'";
                MidData.ExecuteSql(sqlStr);
            }
            catch (Exception ex)
            {
                // Failures are swallowed, so the caller is never told the update failed; they are
                // logged only above log level 3.
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().Write("UpdateIsTestedValue 异常：" + ex.Message);
                }
            }
        }


        /// <summary>
        /// 更新ERP系统中所关联订单表的临时字段
        /// </summary>
        public static void UpdateWeborderFieldToERP()
        {
            try
            {
                string sqlStr = string.Empty;
                // The batch acts only while IC_WeborderField is empty, so the field list is seeded
                // once. It takes the column names of IC_Weborder as FType 0 and IC_Trade as FType
                // 1 from information_schema, leaving out FID. nvarchar maps to 0, int, decimal,
                // numeric and bit map to 1, datetime maps to 2, and any other type gets NULL.
                sqlStr = @"IF NOT EXISTS(SELECT 1 FROM IC_WeborderField) BEGIN                 
                    CREATE TABLE #DATA(
	                    FFieldName VARCHAR(50) NULL,
                        FFieldType INT NULL,
	                    FType INT NULL
                    )
                    INSERT INTO #DATA(FFieldName,FFieldType,FType)
                    SELECT column_name,
		            CASE 
		            WHEN data_type='nvarchar' THEN 0 
                    WHEN data_type='int' OR data_type='decimal' OR data_type='numeric' OR data_type='bit' THEN 1
		            WHEN data_type='datetime' THEN 2
		            END
                    AS field_type,0 AS type FROM information_schema.columns WHERE TABLE_NAME='IC_Weborder' AND  COLUMN_NAME <> 'FID'
                    UNION
                    SELECT column_name,
		                    CASE  
		                    WHEN data_type='nvarchar' THEN 0 
                            WHEN data_type='int' OR data_type='decimal' OR data_type='numeric' OR data_type='bit' THEN 1
		                    WHEN data_type='datetime' THEN 2
		                    END
                    AS field_type,1 AS type FROM information_schema.columns WHERE TABLE_NAME='IC_Trade' AND  COLUMN_NAME <> 'FID'
                    INSERT INTO IC_WeborderField(FFieldName,FFieldType,FType) SELECT FFieldName,FFieldType,FType FROM #DATA
                    DROP TABLE #DATA
                    END";
                MidData.ExecuteSql(sqlStr);
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().Write("UpdateWeborderFieldToERP 异常：" + ex.Message);
                }
            }

        }
        public static int GetMaxTradeID()
        {
            // 1 is the default when IC_Trade is empty: MAX gives NULL, so the field reads as an
            // empty string. For example, a largest FID of 57 yields 58, and an empty table yields
            // 1.
            int rtn = 1;
            string strSql = string.Empty;
            System.Data.DataTable rtnDt = null;
            strSql = "SELECT MAX(FID)+1 AS FID FROM IC_Trade";
            try
            {
                rtnDt = MidData.ExecuteDt(strSql);
                if (rtnDt != null && rtnDt.Rows.Count > 0)
                {
                    // int.Parse runs only on a non-empty value; any exception it or the query
                    // throws is caught below.
                    rtn = string.IsNullOrEmpty(rtnDt.Rows[0]["FID"].ToString()) ? rtn : int.Parse(rtnDt.Rows[0]["FID"].ToString());
                }
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().Write("GetMaxTradeID 异常：" + ex.Message);
                }
            }
            // After a caught exception the method still returns the default 1.
            return rtn;
        }
    }
}
