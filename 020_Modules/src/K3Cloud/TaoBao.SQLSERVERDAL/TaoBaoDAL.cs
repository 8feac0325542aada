/*
 * Reads and writes the tables that map web shop goods to ERP materials and their auxiliary
 * property records, with every query run through MidData.ExecuteDt or MidData.ExecuteSql. The
 * overloads of HaveRelationAuxID turn an order line's "pid:vid" property pairs into an auxiliary
 * property item ID. A single-attribute class is resolved through t_AuxItem. A multi-attribute
 * class gets a dynamic SELECT against a table named t_Item_<classID>, with one equality per column
 * that t_ItemPropDesc lists. The helpers share a scratch DataTable with FSearch and FAttrName
 * columns that collects matched attribute names for that query. The save methods upsert property
 * names, property values and categories with IF NOT EXISTS … INSERT … ELSE UPDATE. Most methods
 * catch exceptions, log them only when ECPConfig.LogLevel exceeds 3, and return a default.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using Kingdee.Utilities;
using Kingdee.Order100.SDK.Model;
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;

namespace Kingdee.ECP.SQLServerDAL
{
    /// <summary>
    /// 电商数据访问类
    /// </summary>
    public partial class TaoBaoDAL
    {
        /// <summary>
        /// 获取商品详细属性
        /// </summary>
        /// <param name="lNumIID">商品数字编号</param>
        /// <param name="storage">商店</param>
        public static string GetItemProps(long? lNumIID, Kingdee.ECP.Model.WebShopInfo storage)
        {
            // Any failure, including a null storage whose WebshopID cannot be read, is caught and
            // returned as an empty string, so callers cannot tell an error from goods that have no
            // stored properties.
            try
            {
                DataTable dt = null;
                // The numeric ID is spliced in unquoted. A null lNumIID concatenates as nothing,
                // which leaves "FNumIID= AND", so SQL Server rejects the statement and the catch
                // returns empty. The shop ID is quote-escaped by EscapeSqlText.
                string strSql =
                    "SELECT FProps FROM IC_WebshopGoods " +
                     "WHERE FNumIID=" + lNumIID + " AND FWebshopID='" + EscapeSqlText(storage.WebshopID) + "'";
                dt = MidData.ExecuteDt(strSql);
                // Only the first row is read. If several rows match the item and shop, the one
                // returned depends on the order the server sends them.
                if (dt == null || dt.Rows.Count == 0)
                    return "";
                // A DBNull FProps turns into an empty string through ToString, the same as a
                // missing row.
                return dt.Rows[0]["FProps"].ToString();
            }
            catch (Exception ex)
            {
                // At LogLevel 3 or lower the exception is swallowed with no trace.
                if (ECPConfig.LogLevel > 3)
                    LogProxy.Logger().Write("GetItemProps 异常：" + ex.Message);
                return string.Empty;
            }
        }

        ///<summary>
        /// 判断该商品是否存在辅助属性类
        /// </summary>
        /// <param name="lNumIID">商品明细编号</param>
        /// <param name="iAuxItemClassID">辅助属性分类</param>
        /// <param name="iAuxType">辅助属性类型</param>
        /// <param name="strMaterilCode">映射物料编码</param>
        public static bool HaveAuxID(long? lNumIID, WebShopInfo shopInfo, ref int iAuxItemClassID, ref int iAuxType,
            ref string strMaterilCode)
        {
            // Returns true only when the first mapped material has an auxiliary class ID above
            // zero. The ref outputs keep their incoming values when no row matches.
            bool bHaveAuxID = false;
            try
            {
                DataTable dt = null;
                // The inner joins need the material to exist in t_icitem and its FAuxClassID to
                // exist in t_ItemClass, otherwise no row comes back and the result stays false.
                // FNumIID is compared as a quoted literal here.
                string strSql =
                    @"SELECT t_icitem.FNumber,t_icitem.FAuxClassID,t_ItemClass.FType,t_ItemClass.FName 
                                FROM t_icitem INNER JOIN IC_GoodsToMateriel
                                    ON t_icitem.FNumber=IC_GoodsToMateriel.FMaterielCode
                                    INNER JOIN t_ItemClass ON t_icitem.FAuxClassID=t_ItemClass.FItemClassID
                                        WHERE IC_GoodsToMateriel.FNumIID='" + lNumIID + "' AND FWebshopID='" + EscapeSqlText(shopInfo.WebshopID) + "'";
                // The outputs below are assigned one at a time. If a later parse throws, the
                // earlier ones stay set: for example, strMaterilCode and iAuxItemClassID can be
                // filled while iAuxType keeps its incoming value.
                dt = MidData.ExecuteDt(strSql);
                if (dt != null && dt.Rows.Count > 0)
                {
                    strMaterilCode = dt.Rows[0]["FNumber"].ToString();
                    // A DBNull FAuxClassID becomes "" and int.Parse throws. The catch logs it and
                    // the method returns false.
                    iAuxItemClassID = int.Parse(dt.Rows[0]["FAuxClassID"].ToString());
                    // Example: a material mapped with FAuxClassID 0 returns false, yet
                    // strMaterilCode is still set to its number.
                    bHaveAuxID = iAuxItemClassID > 0 ? true : false;
                    // FType is what the eleven-argument HaveRelationAuxID receives as iAuxType. 3
                    // takes its single-attribute path, and 4 also records matched attribute names.
                    iAuxType = int.Parse(dt.Rows[0]["FType"].ToString());
                }
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                    LogProxy.Logger().Write(shopInfo, "HaveAuxID 异常：" + ex.Message);
            }
            return bHaveAuxID;
        }

        /// <summary>
        /// 单一属性辅助属性
        /// </summary>
        /// <param name="iAuxItemClassID">辅助属性分类</param>
        /// <param name="strAuxCode">辅助属性代码</param>
        /// <param name="lNumIID">商品编号</param>
        /// <param name="strTradeID">订单编号</param>
        /// <param name="iEntryID">分录编码</param>
        private static int GetSingleAuxID(int iAuxItemClassID, string strAuxCode, long? lNumIID, string strTradeID, int iEntryID)
        {
            // Resolves the auxiliary item by name. It reads the SKU property text of one order
            // line, takes what follows the first colon, and looks that name up in t_AuxItem for
            // the class. It returns 0 when nothing matches or on any error.
            int iAuxPropID = 0;
            DataTable dt = null;
            string strSearch = string.Empty;
            DataTable dtAuxProp = null;
            try
            {
                // 单一属性辅助属性
                string strSql = string.Format(
                     @"SELECT TOP 1 FSkuPropertiesName FROM IC_Weborder WHERE FTradeID='{0}' AND FNumIID={1} AND FEntryID={2}",
                     EscapeSqlText(strTradeID), lNumIID, iEntryID);
                // When the order line is not found, reading Rows[0] below throws, and the catch
                // turns that into a result of 0.
                dtAuxProp = MidData.ExecuteDt(strSql);
                strSearch = dtAuxProp.Rows[0]["FSkuPropertiesName"].ToString();
                // Everything after the first colon is kept. Example: "Color:Red" gives "Red", but
                // "Color:Red;Size:L" gives "Red;Size:L", and text with no colon stays whole
                // because IndexOf returns -1 and -1+1 is 0.
                strSearch = strSearch.Substring(strSearch.IndexOf(':') + 1);
                strSql = string.Empty;
                // The match is on FName, the display name, within the given class, so it depends
                // on the web text equalling the ERP name exactly.
                strSql = string.Format(
                    @"SELECT FItemID FROM t_AuxItem WHERE  FItemClassID={0} AND  FName= '{1}'",
                    iAuxItemClassID, EscapeSqlText(strSearch));
                dt = MidData.ExecuteDt(strSql);
                if (dt != null && dt.Rows.Count > 0)
                {
                    // The first matching item ID wins if names repeat within the class.
                    iAuxPropID = int.Parse(dt.Rows[0]["FItemID"].ToString());
                }
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                    LogProxy.Logger().Write("GetSingleAuxID 异常：" + ex.Message);
            }
            return iAuxPropID;
        }

        /// <summary>
        /// 单一映射属性辅助属性
        /// </summary>
        /// <param name="iAuxItemClassID">辅助属性分类</param>
        /// <param name="strAuxCode">辅助属性代码</param>
        private static int GetSingleAuxID(int iAuxItemClassID, string strAuxCode)
        {
            // Unlike the five-argument overload, this one matches t_AuxItem by FNumber, the item
            // code, and lets exceptions propagate to the caller. The three-argument-plus
            // HaveRelationAuxID catches and logs them.
            int iAuxPropID = 0;
            DataTable dt = null;
            try
            {
                string strSql = string.Empty;
                strSql = @"SELECT FItemID FROM t_AuxItem WHERE FItemClassID=" + iAuxItemClassID + " AND FNumber='" + EscapeSqlText(strAuxCode) + "'";
                dt = MidData.ExecuteDt(strSql);
                if (dt != null && dt.Rows.Count > 0)
                {
                    iAuxPropID = int.Parse(dt.Rows[0]["FItemID"].ToString());
                }
            }
            catch (Exception ex)
            {
                //指向逻辑页面捕捉异常，去除记录日志，不然会重复记录日志
                throw ex;
            }
            // 0 means no item with that code exists in the class.
            return iAuxPropID;
        }

        /// <summary>
        /// 多种属性辅助属性
        /// </summary>
        /// <param name="iAuxItemClassID">辅助属性分类别</param>
        /// <returns></returns>
        public static int GetAuxCount(int iAuxItemClassID)
        {
            // Counts the property descriptor rows defined for an auxiliary class. COUNT always
            // yields one row, so 0 here means either no descriptors or a logged failure.
            int iAuxCount = 0;
            DataTable dt = null;
            try
            {
                string strSql = string.Empty;
                strSql = "SELECT COUNT(FPropID) AS AuxCount FROM t_ItemPropDesc WHERE FItemClassID=" + iAuxItemClassID;
                dt = MidData.ExecuteDt(strSql);
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Reads the count by the AuxCount alias given in the SELECT.
                    iAuxCount = int.Parse(dt.Rows[0]["AuxCount"].ToString());
                }
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                    LogProxy.Logger().Write("GetAuxCount 异常：" + ex.Message);
            }
            return iAuxCount;
        }

        /// <summary>
        /// 获取查询条件
        /// </summary>
        /// <param name="dt">获取表</param>
        /// <param name="strSearch">查询字段</param>
        private static string GetSearchString(DataTable dt, string strSearch)
        {
            // Scans the scratch table for the first row whose FSearch equals strSearch as text and
            // returns its FAttrName. It returns empty when there is none. FSearch is an Int32
            // column, so class 12 compares as "12". The table must not be null and must carry both
            // columns.
            string strReturn = string.Empty;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (strSearch.Equals(dt.Rows[i]["FSearch"].ToString()))
                {
                    strReturn = dt.Rows[i]["FAttrName"].ToString();
                    break;
                }
            }
            return strReturn;
        }


        /// <summary>
        /// 判断辅助属性是否存在映射关系
        /// </summary>
        /// <param name="arrProp">辅助属性数组</param>
        /// <param name="iAuxPropID">辅助属性ID</param>
        /// <returns></returns>
        private static bool HaveRelationAuxID(
            WebShopInfo shopInfo, string[] arrProp,long? lCID, int iAuxItemClassID,
            ref int iAuxPropID, 
            string strMaterilCode,
            ref string strSingleAttrCode,
            ref DataTable dtTemp,
            int iAuxType)
        {
            // Checks one auxiliary class. It asks whether any of the order's pid:vid pairs maps,
            // for this material, shop and category, to one of the class's item codes. On a match
            // it sets strSingleAttrCode, and for type 4 it appends (class ID, attribute name) rows
            // to dtTemp. It returns false when the class has no items.
            DataTable dtRelation = null;
            DataTable dt = null;
            bool bHaveRelationAuxID = false;
            string strUnRelation = string.Empty;
            try
            {
                #region 多种属性关系

                // 判断辅助属性是否都存在映射关系
                string strSql = @"SELECT FNumber FROM t_AuxItem WHERE FItemClassID=" + iAuxItemClassID;
                // Every item code of the class is loaded so the mapping query below can be limited
                // to codes that really exist in t_AuxItem.
                dtRelation = MidData.ExecuteDt(strSql);
                if (dtRelation != null && dtRelation.Rows.Count > 0)
                {
                    // Builds a quoted IN list. Example: codes A01 and A02 give 'A01','A02', with
                    // each code quote-escaped.
                    StringBuilder sbFNumber = new StringBuilder();
                    int count = dtRelation.Rows.Count;
                    for (int i = 0; i < count; i++)
                    {
                        string strNumName = dtRelation.Rows[i]["FNumber"].ToString();
                        sbFNumber.Append("'" + EscapeSqlText(strNumName) + "'");

                        if (i != count - 1)
                        {
                            sbFNumber.Append(",");
                        }
                    }

                    // The mapping is joined to web values by value name and filtered by material,
                    // class, code list, shop and category lCID. The catalog join matches on shop
                    // only and adds no selected columns, so DISTINCT collapses the repeats it
                    // creates.
                    strSql =
                        @"SELECT distinct IC_WebAttrValue.FPID,IC_WebAttrValue.FVID,IC_GoodsToMaterielAttr.FAttrCode,IC_GoodsToMaterielAttr.FAttrName
                                               FROM IC_GoodsToMaterielAttr 
                                                   left JOIN IC_WebAttrName ON  IC_GoodsToMaterielAttr.FWebAttrType=IC_WebAttrName.FPropName
                                                   INNER JOIN IC_WebAttrValue ON  IC_GoodsToMaterielAttr.FWebAttrName=IC_WebAttrValue.FName
                                                    INNER JOIN IC_WebshopGoodCatalog ON IC_GoodsToMaterielAttr.FWebshopID=IC_WebshopGoodCatalog.FWebshopID
                                                     WHERE IC_GoodsToMaterielAttr.FMaterielCode='" + EscapeSqlText(strMaterilCode) + "' AND IC_GoodsToMaterielAttr.FAttrType=" + iAuxItemClassID + @"
                                                    AND IC_GoodsToMaterielAttr.FAttrCode IN (" + sbFNumber.ToString() + @") AND IC_GoodsToMaterielAttr.FWebshopID='" + EscapeSqlText(shopInfo.WebshopID) +
                                                     "' AND IC_WebAttrValue.FCID=" + lCID;
                    dt = MidData.ExecuteDt(strSql);
                    int iCount = dt.Rows.Count;
                    if (dt != null && iCount > 0)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            // Rebuilds the "FPID:FVID" key, for example "20:300". It is compared
                            // for exact string equality, so arrProp entries must use that same
                            // form with no spaces.
                            string strProp = dt.Rows[i]["FPID"].ToString() + ":" + dt.Rows[i]["FVID"].ToString();

                            foreach (string strID in arrProp)
                            {
                                if (strID == strProp)
                                {
                                    bHaveRelationAuxID = true;
                                    // Every match overwrites the code, so with several matches the
                                    // last in row order is kept.
                                    strSingleAttrCode = dt.Rows[i]["FAttrCode"].ToString();

                                    string strName = dt.Rows[i]["FAttrName"].ToString();
                                    // Only type 4 records names for the later multi-column lookup.
                                    // A pair that matches twice adds two rows.
                                    if (iAuxType == 4)
                                    {
                                        DataRow newRow = dtTemp.NewRow();
                                        newRow["FSearch"] = iAuxItemClassID;
                                        newRow["FAttrName"] = strName;
                                        dtTemp.Rows.Add(newRow);
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                    LogProxy.Logger().Write(shopInfo, "HaveRelationAuxID 异常：" + ex.Message);
            }
            return bHaveRelationAuxID;
        }

        /// <summary>
        /// When a class has no mapping, appends that class's name and a ";" so the caller can
        /// report which classes still need mapping. Nothing is added when a relation exists or the
        /// class row is missing.
        /// </summary>
        private static void WriteAuxProp(bool bHaveRelationAuxID, int iAuxItemClassID, ref StringBuilder sbAuxPropString)
        {
            if (!bHaveRelationAuxID)
            {
                DataTable dt = null;
                try
                {
                    string strSql = string.Empty;
                    strSql = "SELECT FName FROM t_ItemClass WHERE FItemClassID=" + iAuxItemClassID;
                    dt = MidData.ExecuteDt(strSql);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        sbAuxPropString.Append(dt.Rows[0]["FName"].ToString());
                        sbAuxPropString.Append(";");
                    }
                }
                catch (Exception ex)
                {
                    if (ECPConfig.LogLevel > 3)
                        LogProxy.Logger().Write("WriteAuxProp 异常：" + ex.Message);
                }
            }

        }

        /// <summary>
        /// 判断辅助属性是否存在映射关系
        /// </summary>
        /// <param name="shopInfo">店铺信息</param>
        /// <param name="arrProp">辅助属性数组</param>
        /// <param name="iAuxItemClassID">辅助属性类别编码</param>
        /// <param name="iAuxType">辅助属性类型 2单色 3单一属性 4多属性</param>
        /// <param name="lCID">类目ID</param>
        /// <param name="iAuxPropID">辅助属性ID</param>
        /// <param name="strAuxProps">辅助属性</param>
        /// <param name="strMaterilCode">物料编码</param>
        /// <param name="lNumIID">商品编码</param>
        /// <param name="strFTID">订单编码</param>
        /// <param name="iEntryid">分录</param>
        public static bool HaveRelationAuxID(WebShopInfo shopInfo, string[] arrProp, int iAuxItemClassID,
            int iAuxType, long? lCID, ref int iAuxPropID, ref string strAuxProps, string strMaterilCode, long? lNumIID,
            string strFTID, int iEntryid)
        {

            // Resolves the auxiliary property ID for an order line. It first checks mappings,
            // either once for a type 3 class or once per descriptor of a multi-attribute class. It
            // gathers the names of unmapped classes into strAuxProps, and only when that list is
            // empty and a relation was found does it look the ID up.
            bool bHaveRelationAuxID = false;
            DataTable dtRelation = null;
            StringBuilder sbAuxPropString = new StringBuilder();
            StringBuilder strSearch = new StringBuilder();
            string strSingleAttrCode = string.Empty;

            // Scratch table in the FSearch/FAttrName shape that the private overload fills. In
            // this method it gets rows only when iAuxType is 4.
            DataTable dtTemp = new DataTable();
            DataColumn fSearch = new DataColumn();
            fSearch.DataType = System.Type.GetType("System.Int32");
            fSearch.ColumnName = "FSearch";
            DataColumn fAttrName = new DataColumn();
            fAttrName.DataType = System.Type.GetType("System.String");
            fAttrName.ColumnName = "FAttrName";
            dtTemp.Columns.Add(fSearch);
            dtTemp.Columns.Add(fAttrName);

            // Any exception leaves strAuxProps and iAuxPropID as they were on entry and returns
            // the flag reached so far.
            try
            {

                #region 单一属性

                // 单一属性
                if (iAuxType == 3)
                {
                    // 商品关系
                    bHaveRelationAuxID = HaveRelationAuxID(shopInfo, arrProp, lCID, iAuxItemClassID, ref iAuxPropID, strMaterilCode, ref strSingleAttrCode, ref dtTemp, iAuxType);
                    // 获取单一属性值（如属性关系未维护，需要记录下来供客户维护）
                    WriteAuxProp(bHaveRelationAuxID, iAuxItemClassID, ref sbAuxPropString);
                }

                #endregion

                else
                {

                    #region 多种属性

                    // 获取所有辅助属性对应标识
                    string strSql = string.Empty;
                    // Each descriptor's FSearch is treated as a class ID and parsed with
                    // int.Parse. A non-numeric value throws into the catch.
                    strSql = @"SELECT FSearch FROM t_ItemPropDesc WHERE FItemClassID=" + iAuxItemClassID;
                    dtRelation = MidData.ExecuteDt(strSql);
                    if (dtRelation != null && dtRelation.Rows.Count > 0)
                    {
                        int iRelationLength = dtRelation.Rows.Count;
                        // The flag is overwritten on every pass, so only the last class's result
                        // survives. However, strAuxProps collects every unmatched class. Example:
                        // classes 11 and 12 where only 11 matches yields false. If only 12
                        // matches, the result is true but strAuxProps is "Name11;", so no ID is
                        // resolved.
                        for (int i = 0; i < iRelationLength; i++)
                        {
                            // 已维护查询条件
                            string strFSearch = dtRelation.Rows[i]["FSearch"].ToString();
                            // Accumulates the class IDs as "11,12" for the IN list in
                            // GetMutilAuxTable.
                            strSearch.Append(strFSearch);
                            if (i != iRelationLength - 1)
                            {
                                strSearch.Append(",");
                            }

                            // 商品属性关系
                            bHaveRelationAuxID = HaveRelationAuxID(shopInfo, arrProp, lCID, int.Parse(strFSearch), ref iAuxPropID, strMaterilCode, ref strSingleAttrCode, ref dtTemp, iAuxType);
                            // 辅助属性设置
                            WriteAuxProp(bHaveRelationAuxID, int.Parse(strFSearch), ref sbAuxPropString);
                        }
                    }

                    #endregion

                }


                strAuxProps = sbAuxPropString.ToString();
                // Resolution runs only when the last check matched and every class had a mapping.
                // Trim makes a whitespace-only name list count as empty.
                if (bHaveRelationAuxID && string.IsNullOrEmpty(strAuxProps.Trim()))
                {
                    // 单一属性存在映射关系
                    if (iAuxType == 3)
                    {
                        // For a single attribute, the ID comes from the name after the first colon
                        // of the order line's SKU property text.
                        iAuxPropID = GetSingleAuxID(iAuxItemClassID, strSingleAttrCode, lNumIID, strFTID, iEntryid);
                    }
                    // 多属性存在映射关系
                    else
                    {
                        // 获取辅助属性是否全部都设置映射
                        DataTable dtMutilAux = GetMutilAuxTable(iAuxItemClassID, strSearch.ToString());
                        // Guards against running a bare "WHERE 1=1", which would return every row
                        // of the class table and take an arbitrary first item.
                        bool bHasFilter = false;
                        StringBuilder strSqlMutilAux = new StringBuilder();
                        // The table name comes from the integer class ID, for example class 3005
                        // gives t_Item_3005, so only digits are appended.
                        string strTblName = "t_Item_" + iAuxItemClassID.ToString();
                        strSqlMutilAux.Append("SELECT FItemID FROM " + strTblName);
                        strSqlMutilAux.Append(" WHERE 1=1");
                        if (dtMutilAux != null && dtMutilAux.Rows.Count > 0)
                        {
                            for (int i = 0; i < dtMutilAux.Rows.Count; i++)
                            {
                                string strColumnName = dtMutilAux.Rows[i]["FSQLColumnName"].ToString();
                                string strAttrCode = dtMutilAux.Rows[i]["FSearch"].ToString();
                                // The test is the same on every pass. When dtTemp is empty, as it
                                // is for any type other than 4, no condition is added, no query
                                // runs and iAuxPropID keeps its incoming value.
                                if (dtTemp.Rows.Count > 0)
                                {
                                    // Each column is compared with the mapped ERP attribute name
                                    // found from the order line. If GetRelationAuxName finds none
                                    // it returns "", and the condition becomes = ''.
                                    strSqlMutilAux.Append(" AND " + strColumnName + "='" +
                                        EscapeSqlText(GetRelationAuxName(lNumIID, strFTID, strAttrCode, iEntryid)) + "'");
                                    bHasFilter = true;
                                }
                            }
                        }

                        DataTable dtExist = new DataTable();
                        // The table created on the line above is replaced at once. It stays null
                        // when no filter was added.
                        dtExist = bHasFilter ? MidData.ExecuteDt(strSqlMutilAux.ToString()) : null;
                        if (dtExist != null && dtExist.Rows.Count > 0)
                        {
                            // If several items share the same column values, the first one
                            // returned is used.
                            iAuxPropID = int.Parse(dtExist.Rows[0]["FItemID"].ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                    LogProxy.Logger().Write(shopInfo, "HaveRelationAuxID 异常：" + ex.Message);
            }
            return bHaveRelationAuxID;
        }

        /// <summary>
        /// 根据商品分录编号获取辅助属性
        /// </summary>
        /// <param name="lNumIID">商品数字编码</param>
        /// <param name="strFTID">订单编码</param>
        /// <param name="strSearch">映射关系查询字段</param>
        /// <param name="iEntryID">分录编码</param>
        private static string GetRelationAuxName(long? lNumIID, string strFTID, string strSearch, int iEntryID)
        {
            // Returns the ERP attribute name mapped for one attribute class on one order line. It
            // loads all mappings for that class and returns the first whose "web type:web name"
            // text occurs inside the line's SKU property text.
            DataTable dt = null;
            DataTable dtSku = null;
            string strSkuProperName = string.Empty;
            string strSql = string.Empty;
            try
            {
                // The class ID is spliced unquoted. This query filters by class only, not by
                // material or shop, so mappings from any material or shop can match.
                strSql = @"SELECT FWebAttrType,FWebAttrName,FAttrName FROM IC_GoodsToMaterielAttr WHERE FAttrType=" + strSearch;
                dt = MidData.ExecuteDt(strSql);

                strSql = string.Format(
                    @"SELECT TOP 1 FSkuPropertiesName FROM IC_Weborder WHERE FTradeID='{0}' AND FNumIID={1} AND FEntryID={2}",
                    EscapeSqlText(strFTID), lNumIID, iEntryID);
                dtSku = MidData.ExecuteDt(strSql);
                // A missing order line makes Rows[0] throw, and the catch returns an empty string.
                strSkuProperName = dtSku.Rows[0]["FSkuPropertiesName"].ToString();

                foreach (DataRow dr in dt.Rows)
                {
                    // The test is substring containment. Example: a mapping Color:Red also matches
                    // SKU text containing Color:Reddish, and the first such row in result order
                    // wins.
                    if (strSkuProperName.Contains(dr["FWebAttrType"].ToString() + ":" + dr["FWebAttrName"].ToString()))
                    {
                        return dr["FAttrName"].ToString();
                    }
                }

            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                    LogProxy.Logger().Write("GetRelationAuxName 异常：" + ex.Message);
            }
            return string.Empty;
        }

        /// <summary>
        /// 判断多属性辅助属性是否全维护映射关系
        /// </summary>
        /// <param name="iAuxItemClassID">多属性辅助属性类别</param>
        /// <param name="strWhere">查询条件</param>
        public static DataTable GetMutilAuxTable(int iAuxItemClassID, string strWhere)
        {
            // strWhere is spliced into the IN list as it stands and must be a comma list of class
            // IDs such as "11,12". An empty string produces IN (), which SQL Server rejects, so
            // null is returned. Callers check for null.
            DataTable dt = null;
            try
            {
                string strSql = string.Empty;
                strSql = @"SELECT FSQLColumnName,FSearch FROM t_ItemPropDesc 
                                WHERE FSearch IN (" + strWhere + ") AND FItemClassID=" + iAuxItemClassID;
                dt = MidData.ExecuteDt(strSql);
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                    LogProxy.Logger().Write("GetMutilAuxTable 异常：" + ex.Message);
            }
            return dt;
        }

        /// <summary>
        /// 根据属性ID、属性值ID和类目ID获取淘宝属性字符串
        /// </summary>
        /// <param name="lPID">属性ID</param>
        /// <param name="lVID">属性值ID</param>
        /// <param name="lCID">类目ID</param>
        public static string GetWebAttrNameAndValue(long lPID, long lVID, long lCID)
        {
            // Builds readable text such as "Color:Red;" for one property/value pair in a category.
            // It returns empty when the IDs are not stored or on error.
            string strProp = string.Empty;
            DataTable dt = null;
            try
            {
                string strSql = string.Empty;
                strSql =
                    @"SELECT IC_WebAttrName.FPropName,IC_WebAttrValue.FName
                            FROM IC_WebAttrName INNER JOIN IC_WebAttrValue
                                ON IC_WebAttrName.FPID=IC_WebAttrValue.FPID
                                    AND IC_WebAttrName.FCID=IC_WebAttrValue.FCID
                                        WHERE IC_WebAttrName.FPID=" + lPID + " AND IC_WebAttrValue.FVID=" + lVID +
                        " AND IC_WebAttrName.FCID=" + lCID;
                dt = MidData.ExecuteDt(strSql);

                if (dt != null && dt.Rows.Count > 0)
                {
                    // The trailing ";" lets successive results concatenate into a list in
                    // sbErrorSKU.
                    strProp = dt.Rows[0]["FPropName"].ToString() + ":" + dt.Rows[0]["FName"].ToString() + ";";
                }
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                    LogProxy.Logger().Write("GetWebAttrNameAndValue 异常：" + ex.Message);
            }
            return strProp;
        }

        /// <param name="shopInfo">店铺</param>
        /// <param name="arrProp">淘宝商品属性数组</param>
        /// <param name="iAuxPropID">辅助属性ID</param>
        /// <param name="sbErrorSKU">未维护的淘宝属性</param>
        /// <remarks>
        /// 1.根据商品属性数组，选择正确的属性名和属性值，并取其中的属性编码部分，放入新数组a
        /// 2.数组a由1个及多个构成，如果只有1个，则与辅助资料表关联获取辅助属性内码
        /// 如果存在多个，则要写动态的SQL语句进行查询操作
        /// </remarks>
        public static bool HaveRelationAuxID(WebShopInfo shopInfo, string[] arrProp,  long? lCID, int iAuxItemClassID, ref int iAuxPropID, ref StringBuilder sbErrorSKU, string strMaterilCode)
        {
            // In this overload iAuxType holds the attribute class (FSearch) of the most recently
            // matched pair, not a 2/3/4 type code.
            int iAuxType = 0;
            string[] arrTemp = null;
            bool bHaveRelationAuxID = false;
            DataTable dtTemp = null;
            StringBuilder strSearch = new StringBuilder();
            string strSingleAttrCode = string.Empty;

            DataTable dtTempName = new DataTable();
            DataColumn fSearch = new DataColumn();
            fSearch.DataType = System.Type.GetType("System.Int32");
            fSearch.ColumnName = "FSearch";
            DataColumn fAttrName = new DataColumn();
            fAttrName.DataType = System.Type.GetType("System.String");
            fAttrName.ColumnName = "FAttrName";
            dtTempName.Columns.Add(fSearch);
            dtTempName.Columns.Add(fAttrName);

            try
            {
                
                #region 获取判断辅助属性类型最基本数组

                string strSql = string.Empty;
                // Each entry must be "pid:vid" with numeric parts. A non-number or a missing colon
                // throws, and the whole method returns false through the catch.
                for (int i = 0; i < arrProp.Length; i++)
                {
                    // Example: "20:300" splits into "20" and "300", used below as FPID and FVID.
                    arrTemp = arrProp[i].ToString().Split(':');
                    // 获取属性对应属性名和属性值
                    strSql =
                        @"SELECT IC_GoodsToMaterielAttr.FAttrType AS FSearch,IC_GoodsToMaterielAttr.FAttrCode AS FAttrCode,
                                 IC_GoodsToMaterielAttr.FAttrName AS FAttrName,IC_WebAttrName.FPropName,IC_WebAttrValue.FName AS FName
                                    FROM IC_GoodsToMaterielAttr INNER JOIN IC_WebAttrName
                                        ON IC_GoodsToMaterielAttr.FWebAttrType=IC_WebAttrName.FPropName
                                            INNER JOIN ic_webattrvalue
                                                ON IC_GoodsToMaterielAttr.FWebAttrName=IC_WebAttrValue.FName 
                                                    AND IC_WebAttrName.FPID=IC_WebAttrValue.FPID
                                                        AND IC_WebAttrName.FCID=IC_WebAttrValue.FCID
                                                            WHERE IC_WebAttrName.FPID=" + long.Parse(arrTemp[0]) + " AND IC_WebAttrValue.FVID=" +
                         long.Parse(arrTemp[1]) + " AND IC_WebAttrName.FCID=" + lCID + 
                         " AND IC_GoodsToMaterielAttr.FMaterielCode='" + EscapeSqlText(strMaterilCode) + "' AND IC_GoodsToMaterielAttr.FWebshopID='" + EscapeSqlText(shopInfo.WebshopID) +
                         "'";
     
                    dtTemp = MidData.ExecuteDt(strSql);

                    // The readable name is appended before the match check, so every pair
                    // processed, including the first unmapped one, ends up in sbErrorSKU. A null
                    // lCID formats as "" and long.Parse throws.
                    sbErrorSKU.Append(GetWebAttrNameAndValue(long.Parse(arrTemp[0].ToString()), long.Parse(arrTemp[1].ToString()), long.Parse(lCID.ToString())));
                    // The first unmapped pair stops the loop, but pairs already matched stay in
                    // dtTempName. Example: with three pairs and the second unmapped, one row
                    // remains and the single-attribute path is taken.
                    if (dtTemp.Rows.Count == 0)
                    {
                        break;
                    }
                    else
                    {                       
                        // Only the first mapping row for the pair is used.
                        iAuxType = int.Parse(dtTemp.Rows[0]["FSearch"].ToString());
                        strSingleAttrCode = dtTemp.Rows[0]["FAttrCode"].ToString();

                        DataRow newRow = dtTempName.NewRow();
                        newRow["FSearch"] = iAuxType;
                        newRow["FAttrName"] =dtTemp.Rows[0]["FAttrName"].ToString();
                        dtTempName.Rows.Add(newRow);
                    }

                    // Builds "11,12" style class lists, adding a comma only after the first entry.
                    if (strSearch.Length > 0)
                    {
                        strSearch.Append(",");
                    }
                    strSearch.Append(iAuxType.ToString());
                }
                #endregion

                #region 多种属性

                if (dtTempName != null && dtTempName.Rows.Count > 0)
                {
                    // Exactly one matched pair is treated as a single attribute. It is looked up
                    // by code in the pair's own class (iAuxType), not in iAuxItemClassID.
                    if (dtTempName.Rows.Count == 1)
                    {
                        // A database error in this lookup propagates out of the two-argument
                        // overload and is logged by the catch below.
                        iAuxPropID = GetSingleAuxID(iAuxType, strSingleAttrCode);
                        bHaveRelationAuxID = iAuxPropID > 0;
                    }
                    else
                    {
                        // Several matched pairs go to the multi-attribute table of
                        // iAuxItemClassID, with one column condition per descriptor whose FSearch
                        // is among the matched classes.
                        DataTable dtMutilAux = GetMutilAuxTable(iAuxItemClassID, strSearch.ToString());
                        StringBuilder strSqlMutilAux = new StringBuilder();
                        string strTblName = "t_Item_" + iAuxItemClassID.ToString();
                        strSqlMutilAux.Append("SELECT FItemID FROM " + strTblName);
                        strSqlMutilAux.Append(" WHERE 1=1");
                        if (dtMutilAux != null && dtMutilAux.Rows.Count > 0)
                        {
                            for (int i = 0; i < dtMutilAux.Rows.Count; i++)
                            {
                                string strColumnName = dtMutilAux.Rows[i]["FSQLColumnName"].ToString();
                                string strAttrCode = dtMutilAux.Rows[i]["FSearch"].ToString();
                                // A descriptor with no matching scratch row contributes = ''
                                // because GetSearchString returns empty.
                                strSqlMutilAux.Append(" AND " + strColumnName + "='" +
                                    EscapeSqlText(GetSearchString(dtTempName, strAttrCode)) + "'");
                            }
                        }

                        DataTable dtExist = new DataTable();
                        // The query runs only when descriptors were found, so a bare WHERE 1=1 is
                        // never executed.
                        dtExist = (dtMutilAux != null && dtMutilAux.Rows.Count > 0) ? MidData.ExecuteDt(strSqlMutilAux.ToString()) : null;
                        if (dtExist != null && dtExist.Rows.Count > 0)
                        {
                            // Success is reported only when a row actually matched all conditions.
                            iAuxPropID = int.Parse(dtExist.Rows[0]["FItemID"].ToString());
                            bHaveRelationAuxID = true;
                        }
                    }
                }

                #endregion

            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                    LogProxy.Logger().Write(shopInfo, "HaveRelationAuxID 异常：" + ex.Message);
            }

            return bHaveRelationAuxID;
        }



        /// <summary>
        /// 保存淘宝商品属性名信息
        /// </summary>
        /// <param name="lstWebAttrName">淘宝商品属性名信息列表</param>
        public static void GetWebAttrName(List<WebAttrName> lstWebAttrName)
        {
            // Upserts each property name keyed by category and property ID alone. Shop fields are
            // written only on insert, and the update changes only the name. A null or empty list
            // does nothing.
            try
            {
                if (lstWebAttrName != null && lstWebAttrName.Count > 0)
                {
                    foreach (WebAttrName propName in lstWebAttrName)
                    {

                        string strSqlInsert = @"INSERT INTO [IC_WebAttrName]([FWebShopType],[FWebShopFID],[FWebshopID],[FCid],[FPid],[FPropname])
                                                   VALUES (@webShopType,@webshopFID,@webshopID,@cid,@pid,@prop_name)";

                        string strSqlUpdate = @"UPDATE [IC_WebAttrName] 
                                               SET [FPropname]=@prop_name 
                                                WHERE [FCid]=@cid AND [FPid]=@pid";

                        string strSql = @"IF NOT EXISTS (SELECT TOP 1 1 FROM IC_WebAttrName WHERE [FCid]=@cid AND [FPid]=@pid) 
                                            BEGIN {0} END ELSE BEGIN {1} END";

                        // All six parameters are sent with either branch. The statement names must
                        // match the @ names in the SQL text.
                        List<SqlParameter> param = new List<SqlParameter>();
                        param.Add(new SqlParameter("@webShopType", (int)propName.WebShopType));
                        param.Add(new SqlParameter("@webshopFID", propName.WebShopFID));
                        param.Add(new SqlParameter("@webshopID", propName.WebshopID));
                        param.Add(new SqlParameter("@cid", propName.Cid));
                        param.Add(new SqlParameter("@pid", propName.Pid));
                        param.Add(new SqlParameter("@prop_name", propName.Prop_name));

                        // The per-item try lets one failing row be logged while the remaining
                        // items are still saved.
                        try
                        {
                            MidData.ExecuteSql(
                                string.Format(strSql,strSqlInsert,strSqlUpdate),param.ToArray());
                        }
                        catch (Exception ex)
                        {
                            if (ECPConfig.LogLevel > 3)
                                LogProxy.Logger().Write("GetWebAttrName 异常：" + ex.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                    LogProxy.Logger().Write("GetWebAttrName 异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 保存淘宝商品属性值信息
        /// </summary>
        /// <param name="lstPropValue">淘宝商品属性值信息列表</param>
        public static void GetWebAttrValue(List<PropValue> lstPropValue)
        {
            // Upserts each property value keyed by category, property and value ID. The loop is
            // outside any try, so a null list throws to the caller.
            Parser parser = new Parser();

            foreach (PropValue propValue in lstPropValue)
            {
                try
                {
                    string strSqlInsert = @"INSERT INTO [IC_WebAttrValue]([FCid],[FPid],[FVid],[FName],[FNameAlias],[FIsParent],[FStatus],[FSortOrder])
                                                VALUES(@Cid,@Pid,@Vid,@Name,@NameAlias,@IsParent,@Status,@SortOrder)";

                    string strSqlUpdate = @"UPDATE [IC_WebAttrValue] 
                                                   SET [FName]=@Name,
                                                       [FNameAlias]=@NameAlias,
                                                       [FIsParent]=@IsParent,
                                                       [FStatus]=@Status,
                                                       [FSortOrder]=@SortOrder
                                                 WHERE [FCid]=@Cid AND [FPid]=@Pid AND [FVid]=@Vid";

                    string strSql = @"IF NOT EXISTS (SELECT TOP 1 1 FROM IC_WebAttrValue WHERE [FCid]=@Cid AND [FPid]=@Pid AND [FVid]=@Vid)
                                                BEGIN {0} END ELSE BEGIN {1} END";

                    // ConvertToParams must supply parameters named @Cid, @Pid, @Vid, @Name,
                    // @NameAlias, @IsParent, @Status and @SortOrder for this statement.
                    MidData.ExecuteSql(
                        string.Format(strSql, strSqlInsert, strSqlUpdate),
                        parser.ConvertToParams(propValue));
                }
                catch (Exception ex)
                {
                    if (ECPConfig.LogLevel > 3)
                        LogProxy.Logger().Write("GetWebAttrValue 异常：" + ex.Message);
                }
            }
        }

        /// <summary>
        /// 保存淘宝商品属性值信息
        /// </summary>
        /// <param name="lstPropValue">淘宝商品属性值信息列表</param>
        public static void SaveWebAttrValue(List<WebAttrValue> lstPropValue)
        {
            // Collects one upsert per value into a script and runs it every 100 items. Example:
            // 250 items run at counts 100 and 200, and the last 50 run after the loop. A null list
            // throws to the caller.
            Parser parser = new Parser();
            StringBuilder sql = new StringBuilder();
            int count = 0;
            foreach (WebAttrValue propValue in lstPropValue)
            {
                count++;
                // {3}, {4} and {5} form the key in both the existence test and the UPDATE. Text
                // values are quote-escaped and wrapped in quotes, IsParent is written as 0 or 1,
                // and the numeric fields are formatted directly.
                sql.AppendFormat(@"IF NOT EXISTS (SELECT TOP 1 1 FROM IC_WebAttrValue WHERE [FCid]={3} AND [FPid]={4} AND [FVid]={5})
                                        INSERT INTO [IC_WebAttrValue]([FWebShopType],[FWebShopFID],[FWebshopID],
                                        [FCid],[FPid],[FVid],[FName],[FNameAlias],[FIsParent],[FStatus],[FSortOrder])
                                        VALUES({0},{1},'{2}',{3},{4},{5},'{6}','{7}',{8},'{9}',{10})
                                     ELSE 
                                        UPDATE [IC_WebAttrValue] 
                                        SET [FName]='{6}',
                                            [FNameAlias]='{7}',
                                            [FIsParent]={8},
                                            [FStatus]='{9}',
                                            [FSortOrder]={10}
                                        WHERE [FCid]={3} AND [FPid]={4} AND [FVid]={5} ", (int)propValue.WebShopType, propValue.WebShopFID, EscapeSqlText(Convert.ToString(propValue.WebshopID))
                    , propValue.Cid, propValue.Pid, propValue.Vid, EscapeSqlText(propValue.Name), EscapeSqlText(propValue.NameAlias), Convert.ToInt32(propValue.IsParent), EscapeSqlText(Convert.ToString(propValue.Status)), propValue.SortOrder);
                // The line break keeps each IF … ELSE statement separate in the batch.
                sql.AppendLine();
                if (count % 100 == 0)
                {
                    try
                    {
                        MidData.ExecuteSql(sql.ToString());
                        sql.Clear();
                    }
                    catch (Exception ex)
                    {
                        if (ECPConfig.LogLevel > 3)
                            LogProxy.Logger().Write("SaveWebAttrValue 异常：" + ex.Message);
                        // A failed batch is logged and discarded, so its up to 100 rows are lost
                        // while later batches still run.
                        sql.Clear();
                    }
                }
            }
            try
            {
                // Sends what is left after the last full hundred, and skips an empty script when
                // the count was an exact multiple of 100.
                if (sql.Length > 0)
                {
                    MidData.ExecuteSql(sql.ToString());
                }
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                    LogProxy.Logger().Write("SaveWebAttrValue 异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 保存淘宝商品类目信息
        /// </summary>
        /// <param name="lstWebshopGoodsCatalog">淘宝商品类目信息列表</param>
        public static void GetWebshopGoodsCatalog(List<WebshopGoodsCatalog> lstWebshopGoodsCatalog)
        {
            // Upserts each category keyed by shop and category ID. Unlike property names, the same
            // category is kept separately per shop. A null list is skipped, and each item has its
            // own try.
            if (lstWebshopGoodsCatalog != null)
            {
                foreach (WebshopGoodsCatalog catalog in lstWebshopGoodsCatalog)
                {
                    try
                    {
                        string strSqlInsert = @"INSERT INTO [IC_WebshopGoodCatalog](
[FWebShopType],[FWebShopFID],[FWebshopID],[FCid],[FCatname]) 
                                            VALUES(@webShopType,@webshopFID,@webshopID,@cid,@cat_name)";

                        string strSqlUpdate = @"UPDATE [IC_WebshopGoodCatalog] 
                                               SET [FCatname]=@cat_name 
                                             WHERE [FWebshopID]=@webshopID AND [FCid]=@cid";

                        string strSql = @"IF NOT EXISTS (SELECT TOP 1 1 FROM [IC_WebshopGoodCatalog] 
                                                        WHERE [FWebshopID]=@webshopID AND [FCid]=@cid) 
                                                        BEGIN {0} END ELSE BEGIN {1} END ";

                        List<SqlParameter> param = new List<SqlParameter>();
                        param.Add(new SqlParameter("@webShopType", (int)catalog.WebShopType));
                        param.Add(new SqlParameter("@webshopFID", catalog.WebShopFID));
                        param.Add(new SqlParameter("@webshopID", catalog.WebshopID));
                        param.Add(new SqlParameter("@cid", catalog.Cid));
                        param.Add(new SqlParameter("@cat_name", catalog.Cat_name));

                        MidData.ExecuteSql(
                            string.Format(strSql,strSqlInsert,strSqlUpdate),param.ToArray());
                    }
                    catch (Exception ex)
                    {
                        if (ECPConfig.LogLevel > 3)
                            LogProxy.Logger().Write("GetWebshopGoodsCatalog 异常：" + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// 获取最新的所有商品类目
        /// </summary>
        public static List<long> GetALLGoodsCID(WebShopInfo shopInfo)
        {
            // Returns every stored category ID for the shop. On error the list holds whatever was
            // added before the failure.
            List<long> lstGoodsCID = new List<long>();
            try
            {
                string strSql = "select [FCid] from [IC_WebshopGoodCatalog] where [FWebshopID]='" + EscapeSqlText(shopInfo.WebshopID) + "'";
                DataTable dtCID = MidData.ExecuteDt(strSql);
                if (dtCID != null && dtCID.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtCID.Rows)
                    {
                        // Reads the first column by position, which is FCid in the SELECT above.
                        lstGoodsCID.Add(long.Parse(dr.ItemArray[0].ToString()));
                    }
                }
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                    LogProxy.Logger().Write(shopInfo, "GetALLGoodsCID 异常：" + ex.Message);
            }
            return lstGoodsCID;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            // Doubles single quotes so the value can sit inside a '…' literal, for example a'b
            // becomes a''b. Null stays null and concatenates into SQL text as nothing.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
