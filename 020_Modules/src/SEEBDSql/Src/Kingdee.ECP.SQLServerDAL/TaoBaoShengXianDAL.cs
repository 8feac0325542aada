/*
 * Reads and writes the order data behind fresh-produce shipping. It loads order,
 * shipping-confirmation and address rows, stores confirmation results and a shop's address list,
 * and saves batch shipping results. Every statement goes through MidData except SaveFreshResult.
 * SaveFreshResult runs on its own connection and transaction: it creates a session temp table
 * named after the DataTable, bulk-copies the rows into it, then upserts IC_TaobaoFreshWebOrder
 * from it. String values are placed in SQL text only after EscapeSql or JoinIds quoting.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Kingdee.ECP.LogFactory;
using Kingdee.Order100.SDK.Model;

namespace Kingdee.ECP.SQLServerDAL
{
    /// <summary>
    /// 淘宝生鲜DAL
    /// </summary>
    public class TaoBaoShengXianDAL
    {
        #region 查询

        /// <summary>
        /// 获取订单数据
        /// </summary>
        /// <param name="orderIds"></param>
        /// <returns></returns>
        public static DataTable GetOrderData(List<string> orderIds)
        {
            // Left joins keep orders that have no area, shop or logistics row, and ISNULL turns
            // those gaps into '' or 0. Single quotes in the consignee, address and phone fields
            // become a full-width quote, and double quotes are removed. Rows are sorted by shop,
            // then carrier help code, then province, city and district, so orders for the same
            // shop and carrier come out next to each other. orderIds needs at least one entry,
            // because an empty list leaves the IN clause as "IN ()", which SQL Server does not
            // accept.
            string sql = string.Format(@"SELECT a.FID,a.FOrderID,a.FDiscountFee,a.FAmount,a.FBillDiscountFee,a.FTotalFreight,a.FSiteOrderID,
replace(replace(a.FConsignee,'''','‘'),'""','') as FConsignee,ISNULL(are_a.FName,'') as Province,ISNULL(are_b.FName,'') as City,ISNULL(are_c.FName,'') as District, 
replace(replace(a.FDeliveryAddress,'''','‘'),'""','') as FDeliveryAddress,a.fwebshopfid,d.FWebshopID,ISNULL(a.FIsCod,'0') AS FIsCod,
replace(replace(a.FMobile,'''','‘'),'""','') as FMobile,replace(replace(a.FTelephone,'''','‘'),'""','') as FTelephone,a.FZipCode,
ISNULL(d.FWebShopType,0) AS FWebShopType,ISNULL(d.FShopCategory,'') AS FShopCategory,
ISNULL(e.FItemID,0) AS Flogisticsid,ISNULL(e.FNumber,'') AS FNumber,
ISNULL(d.FFreshAuthWebshopID,'') AS FFreshAuthWebshopID,ISNULL(d.FWangwangID,'') AS FWangwangID
FROM  IC_Web2ERPOrders as a  
left join IC_Area as are_a on a.FDeliveryProvince = are_a.FID
left join IC_Area as are_b on a.FDeliveryCity = are_b.FID 
left join IC_Area as are_c on a.FDeliveryDistrict = are_c.FID 
left join IC_WebshopToStorage d on a.FWebshopID=d.FWebshopID 
left join IC_Logistics e on a.Flogisticsid=e.FItemID
where a.FID in ({0}) 
order by d.FStartElectronicWebShopID,d.FWebshopID,e.FHelpCode,are_a.FName,are_b.FName,are_c.FName ", JoinIds(orderIds));
            return MidData.ExecuteDt(sql);
        }

        /// <summary>
        /// 获取要确认发货的数据
        /// </summary>
        /// <param name="orderIds"></param>
        /// <returns></returns>
        public static DataTable GetConfirmOrder(List<string> orderIds)
        {
            // Reads the fields needed to confirm shipment for the given order IDs. An order with
            // no IC_TaobaoFreshWebOrder row still appears, with an empty FSellerID and FTradeId.
            string sql = string.Format(@"SELECT t1.FID,t1.FOrderID,t1.FLogisticsID,t1.FLogisticsOrder,t1.FIsCod,ISNULL(t2.FSellerID,'') AS FSellerID,ISNULL(t2.FTradeId,'') AS FTradeId,ISNULL(t3.FNumber,'') AS FNumber,ISNULL(t4.FFreshAuthWebshopID,'') AS FFreshAuthWebshopID
FROM IC_Web2ERPOrders t1
LEFT JOIN IC_TaobaoFreshWebOrder t2 ON t1.FID = t2.FID
LEFT JOIN IC_Logistics t3 ON t1.FLogisticsID = t3.FItemID
left join IC_WebshopToStorage t4 on t1.FWebshopID=t4.FWebshopID 
WHERE t1.FID IN ({0})", JoinIds(orderIds));
            return MidData.ExecuteDt(sql);
        }

        /// <summary>
        /// 根据订单编码、店铺ID、物流单号获取确认订单数据
        /// </summary>
        /// <param name="siteOrderIds"></param>
        /// <param name="webshopID"></param>
        /// <param name="logisticsNumber"></param>
        /// <returns></returns>
        public static DataTable GetConfirmOrder(string siteOrderIds, string webshopID, string logisticsNumber)
        {
            // Selects the same columns as the list overload, but matches on site order ID, shop ID
            // and waybill number together. All three must be equal for a row to be returned. A
            // null argument is escaped to '' and so only matches empty values.
            string sql = string.Format(@"SELECT t1.FID,t1.FOrderID,t1.FLogisticsID,t1.FLogisticsOrder,t1.FIsCod,ISNULL(t2.FSellerID,'') AS FSellerID,ISNULL(t2.FTradeId,'') AS FTradeId,ISNULL(t3.FNumber,'') AS FNumber,ISNULL(t4.FFreshAuthWebshopID,'') AS FFreshAuthWebshopID
FROM IC_Web2ERPOrders t1
LEFT JOIN IC_TaobaoFreshWebOrder t2 ON t1.FID = t2.FID
LEFT JOIN IC_Logistics t3 ON t1.FLogisticsID = t3.FItemID
left join IC_WebshopToStorage t4 on t1.FWebshopID=t4.FWebshopID 
WHERE t1.FSiteOrderID = '{0}' AND t1.FWebshopID='{1}' AND t1.FLogisticsOrder='{2}'", EscapeSql(siteOrderIds), EscapeSql(webshopID), EscapeSql(logisticsNumber));
            return MidData.ExecuteDt(sql);
        }

        /// <summary>
        /// 保存确认发货后的获取结果
        /// </summary>
        /// <param name="FID"></param>
        /// <param name="wayBill"></param>
        /// <param name="result"></param>
        public static void SaveConfirmResult(int FID, TaobaoShipFreshWayBill wayBill, string result)
        {
            // Upserts one confirmation row per FID: it inserts when no row exists and updates
            // otherwise. Both branches stamp FModifyTime with the server clock.
            string sql = @"IF NOT EXISTS (SELECT 1 FROM IC_TaobaoFreshConfirmOrder WHERE FID = @FID)
BEGIN
	INSERT INTO IC_TaobaoFreshConfirmOrder(FID,FDeliveryName,FTel,FWangwangId,FSendAddr,FResult,FModifyTime)
	VALUES(@FID,@FDeliveryName,@FTel,@FWangwangId,@FSendAddr,@FResult,GETDATE())
END
ELSE
BEGIN
    UPDATE IC_TaobaoFreshConfirmOrder SET FDeliveryName=@FDeliveryName,FTel=@FTel,FWangwangId=@FWangwangId,
    FSendAddr=@FSendAddr,FResult=@FResult,FModifyTime=GETDATE()
    WHERE FID = @FID
END";
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@FID", FID));
            // The SQL refers to all four waybill parameters, so when wayBill is null they are
            // still added, as empty strings.
            if (wayBill != null)
            {
                parameters.Add(new SqlParameter("@FDeliveryName", wayBill.DeliveryName));
                parameters.Add(new SqlParameter("@FTel", wayBill.Tel));
                parameters.Add(new SqlParameter("@FWangwangId", wayBill.WangwangId));
                parameters.Add(new SqlParameter("@FSendAddr", wayBill.SendAddr));
            }
            else
            {
                parameters.Add(new SqlParameter("@FDeliveryName", ""));
                parameters.Add(new SqlParameter("@FTel", ""));
                parameters.Add(new SqlParameter("@FWangwangId", ""));
                parameters.Add(new SqlParameter("@FSendAddr", ""));
            }
            // A null result is stored as an empty string.
            parameters.Add(new SqlParameter("@FResult", result ?? ""));
            MidData.ExecuteSql(sql, parameters.ToArray());
        }
        #endregion

        #region 自己发货下单

        /// <summary>
        /// 获取系统设置中的自己发货的下单类型
        /// </summary>
        /// <returns></returns>
        public static string GetLogisticsSendType()
        {
            // No matching row makes ExecuteScalar return null, and that gives "ONLINE". Only a
            // stored value of exactly "1" gives "OFFLINE"; for example "0", "2" or " 1" all give
            // "ONLINE".
            object obj = MidData.ExecuteScalar(
                "SELECT FValue FROM t_SystemProfile WHERE FCategory = 'EC' AND FKey = 'LogisticsSendType'");
            if (obj == null)
            {
                return "ONLINE";
            }
            if (obj.ToString() == "1")
            {
                return "OFFLINE";
            }
            return "ONLINE";
        }

        /// <summary>
        /// 保存地址信息
        /// </summary>
        /// <param name="addrs"></param>
        /// <param name="webshopID"></param>
        public static void SaveAddress(List<AddressResult> addrs, string webshopID)
        {
            // Builds one batch that first deletes every stored address of the shop and then
            // inserts one row per entry in addrs, so the stored list is replaced by the new one.
            // An empty addrs leaves only the DELETE, which clears the shop's addresses.
            StringBuilder sbDel = new StringBuilder();
            sbDel.AppendLine(string.Format("Delete From IC_TaobaoFreshAddress Where FWebShopID = '{0}'", EscapeSql(webshopID)));
            foreach (AddressResult addr in addrs)
            {
                string strFields = "fwebshopid";
                string strValue = string.Format("'{0}'", EscapeSql(webshopID));
                // Convert.ToString followed by EscapeSql turns a null value into an empty string.
                strFields += ",fcontactid"; strValue += string.Format(",'{0}'", EscapeSql(Convert.ToString(addr.ContactId)));
                strFields += ",fcontactname"; strValue += string.Format(",'{0}'", EscapeSql(Convert.ToString(addr.ContactName)));
                strFields += ",fcity"; strValue += string.Format(",'{0}'", EscapeSql(addr.City == null ? "" : addr.City));
                // addr.Country is stored in the fdistrict column.
                strFields += ",fdistrict"; strValue += string.Format(",'{0}'", EscapeSql(addr.Country == null ? "" : addr.Country));
                strFields += ",fprovince"; strValue += string.Format(",'{0}'", EscapeSql(addr.Province == null ? "" : addr.Province));
                strFields += ",faddress"; strValue += string.Format(",'{0}'", EscapeSql(addr.Addr == null ? "" : addr.Addr));
                strFields += ",fzipcode"; strValue += string.Format(",'{0}'", EscapeSql(addr.ZipCode == null ? "" : addr.ZipCode));
                strFields += ",fphone"; strValue += string.Format(",'{0}'", EscapeSql(addr.Phone == null ? "" : addr.Phone));
                strFields += ",fmobilephone"; strValue += string.Format(",'{0}'", EscapeSql(addr.MobilePhone == null ? "" : addr.MobilePhone));
                strFields += ",fcompany"; strValue += string.Format(",'{0}'", EscapeSql(addr.SellerCompany == null ? "" : addr.SellerCompany));
                strFields += ",fmemo"; strValue += string.Format(",'{0}'", EscapeSql(addr.Memo == null ? "" : addr.Memo));
                // The three default flags are written unquoted as 1 or 0.
                strFields += ",fdefaultsend"; strValue += string.Format(",{0}", addr.SendDef ? 1 : 0);
                strFields += ",fdefaultreturn"; strValue += string.Format(",{0}", addr.GetDef ? 1 : 0);
                strFields += ",fdefaultcancel"; strValue += string.Format(",{0}", addr.CancelDef ? 1 : 0);
                sbDel.AppendLine("Insert Into IC_TaobaoFreshAddress(");
                sbDel.Append(strFields);
                sbDel.AppendLine(")Values(");
                sbDel.Append(strValue);
                sbDel.AppendLine(")");
            }
            MidData.ExecuteSql(sbDel.ToString());
        }

        #endregion

        #region 自己发货
        /// <summary>
        /// {0} is the DataTable's TableName, used for both the temp table and its index name.
        /// Dropping an existing temp table of that name first lets the method run more than once on
        /// the same session. SqlBulkCopy without column mappings maps columns by position, so the
        /// source DataTable must list its columns in this order. Every column except FBizCode is
        /// NOT NULL, so a null in any other column makes the copy fail.
        /// </summary>
        private const string CreateSQL = @"---创建临时表
IF OBJECT_ID(N'tempdb..#{0}', N'U') IS NOT NULL
    DROP TABLE #{0}

CREATE TABLE #{0}
(
	FID INT NOT NULL,							--订单内码ID
	FTradeId NVARCHAR(100) NOT NULL,			--交易ID
	FLogisType NVARCHAR(50) NOT NULL,			--发货方式：ONLINE(在线下单)、OFFLINE(自己联系)
	FDeliveryType NVARCHAR(50) NOT NULL,		--冷链：602，常温：502
	FWaybillCode NVARCHAR(100) NOT NULL,		--面单号
	FShortAddress NVARCHAR(500) NOT NULL,		--大头笔
	FAlias NVARCHAR(500) NOT NULL,				--简称
	FTime NVARCHAR(500) NOT NULL,				--预计到达时间
	FSenderAddress NVARCHAR(1000) NOT NULL,		--发货地址
	FSenderName	NVARCHAR(500) NOT NULL,			--发货人
	FSenderPhone NVARCHAR(100) NOT NULL,		--发货人电话
	FSenderMobilePhone NVARCHAR(100) NOT NULL,	--发货人手机号码
	FIsElectronic BIT NOT NULL,		            --是否电子面单
    FSellerID NVARCHAR(500) NOT NULL,			--地址库ID
    FBizCode NVARCHAR(100) NULL				--业务编码
)

CREATE INDEX IDX_{0}_ID ON #{0}(FID)";

        /// <summary>
        /// The UPDATE overwrites existing rows by FID but keeps the stored FBizCode when the
        /// incoming one is NULL. The INSERT then adds only FIDs that are not yet present. Taken
        /// together, each FID in the temp table ends with one row holding the new values.
        /// </summary>
        private const string UpdateSQL = @"--更新数据
UPDATE t1
SET t1.FBizCode = ISNULL(t2.FBizCode,t1.FBizCode),t1.FTradeId = t2.FTradeId,t1.FLogisType = t2.FLogisType,
t1.FDeliveryType = t2.FDeliveryType,t1.FWaybillCode = t2.FWaybillCode,t1.FShortAddress = t2.FShortAddress,
t1.FAlias = t2.FAlias,t1.FTime = t2.FTime,t1.FSenderAddress = t2.FSenderAddress,
t1.FSenderName = t2.FSenderName,t1.FSenderPhone = t2.FSenderPhone,
t1.FSenderMobilePhone = t2.FSenderMobilePhone,t1.FIsElectronic = t2.FIsElectronic, t1.FSellerID = t2.FSellerID
FROM IC_TaobaoFreshWebOrder t1 INNER JOIN #{0} t2 ON t1.FID = t2.FID

--插入数据
INSERT INTO IC_TaobaoFreshWebOrder(FID,FBizCode,FTradeId,FLogisType,FDeliveryType,FWaybillCode,FShortAddress,FAlias,FTime,FSenderAddress,FSenderName,FSenderPhone,FSenderMobilePhone,FIsElectronic,FSellerID)
SELECT FID,FBizCode,FTradeId,FLogisType,FDeliveryType,FWaybillCode,FShortAddress,FAlias,FTime,FSenderAddress,FSenderName,FSenderPhone,FSenderMobilePhone,FIsElectronic,FSellerID
FROM #{0} t1 WHERE NOT EXISTS (SELECT 1 FROM IC_TaobaoFreshWebOrder WHERE FID = t1.FID)";


        /// <summary>
        /// Copies each waybill code into the order's logistics number. SaveFreshResult appends this
        /// only for electronic waybills.
        /// </summary>
        private const string UpdateWebOrderSQL = @"---更新订单的物流单号
UPDATE t1 SET t1.FLogisticsOrder = t2.FWaybillCode 
FROM IC_Web2ERPOrders t1 INNER JOIN #{0} t2 ON t1.FID = t2.FID";

        /// <summary>
        /// The temp table exists only on this connection's session, so creating it, bulk copying
        /// and the update must all share this connection and transaction. A failure at any step
        /// rolls back everything the method did.
        /// </summary>
        public static void SaveFreshResult(DataTable dtFresh,bool isElectronic)
        {
            using (SqlConnection cnn = new SqlConnection(MidData.GetSqlConnection()))
            {
                // A newly constructed SqlConnection is closed, so this always opens it.
                if (cnn.State == ConnectionState.Closed)
                {
                    cnn.Open();
                }
                using (SqlTransaction tran = cnn.BeginTransaction())
                {
                    // The command must carry the transaction, because SqlClient rejects commands
                    // on a connection that has a pending local transaction unless the command is
                    // enlisted.
                    SqlCommand cmd = cnn.CreateCommand();
                    cmd.CommandTimeout = 180;
                    cmd.Transaction = tran;
                    try
                    {
                        // TableName must be non-empty and usable as a temp-table identifier,
                        // because it is spliced into the SQL unescaped.
                        string tableName = dtFresh.TableName;
                        #region 创建临时表
                        cmd.CommandText = string.Format(CreateSQL, tableName);
                        cmd.ExecuteNonQuery();
                        #endregion

                        #region 插入数据
                        InsertData(cnn, tran, dtFresh);
                        #endregion

                        #region 更新表数据

                        // The update and the optional order-number update run as one batch after
                        // the bulk copy has filled the temp table.
                        StringBuilder sbSQL = new StringBuilder();
                        sbSQL.AppendFormat(UpdateSQL, tableName).AppendLine();
                        if (isElectronic)
                        {
                            sbSQL.AppendFormat(UpdateWebOrderSQL, tableName);
                        }
                        cmd.CommandText = sbSQL.ToString();
                        cmd.ExecuteNonQuery();
                        #endregion

                        tran.Commit();
                    }
                    catch (Exception ex)
                    {
                        // The rollback undoes the temp-table creation and all writes. The message
                        // is logged and the exception is then passed back to the caller.
                        tran.Rollback();
                        LogManager.GetLogger().Write("TaoBaoShengXianDAL.SaveFreshResult 异常：" + ex.Message);
                        throw ex;
                    }
                }
            }
        }
        #endregion


        /// <summary>
        /// 使用SqlBulkCopy插入大量数据
        /// </summary>
        /// <param name="cnn">数据库连接对象</param>
        /// <param name="tran">数据库事务</param>
        /// <param name="dt">数据集</param>
        private static void InsertData(SqlConnection cnn, SqlTransaction tran, DataTable dt)
        {
            // Runs inside the caller's transaction, so a rollback also removes the copied rows.
            // CheckConstraints makes the server enforce constraints during the copy.
            SqlBulkCopy bulkCopy = new SqlBulkCopy(cnn, SqlBulkCopyOptions.CheckConstraints, tran);
            bulkCopy.DestinationTableName = "#" + dt.TableName;                 //目标表名
            bulkCopy.BulkCopyTimeout = 300;                                     //超时时间
            bulkCopy.NotifyAfter = 100;
            bulkCopy.WriteToServer(dt);
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, for example
        /// O'Neil becomes O''Neil. A null becomes an empty string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return (value ?? string.Empty).Replace("'", "''");
        }

        private static string JoinIds(List<string> ids)
        {
            // Quotes and escapes each ID and joins them with commas, for example ["12","a'b"]
            // becomes '12','a''b'.
            return string.Join(",", ids.Select(id => "'" + EscapeSql(id) + "'"));
        }
    }
}
