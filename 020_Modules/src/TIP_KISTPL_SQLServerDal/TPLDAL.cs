/*
 * Data access for third-party logistics warehouses, run through MidData against the ERP database.
 * SaveWebTPL first marks every mapping of types 2 to 5 as unused. It then creates or renames the
 * ERP group item, warehouse item and stock for each warehouse it receives, and upserts the
 * IC_WebtplToStorage mapping with FUnUsed = 0, so GetWebTplToStorages returns only warehouses from
 * the latest save. The other methods serve the sync jobs: they read items waiting to upload,
 * record upload and inventory results in IC_WebtplGoods and IC_WEBTPLStockInventory, write sync
 * logs, and find order lines whose items have no binding. Most SQL is assembled with String.Format
 * and text values pass through EscapeSql. Read failures usually end in null or an empty result,
 * and logging depends on ECPConfig.LogLevel.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using Kingdee.ECP.KException;
using Kingdee.ECP.KISOpAdapter;
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using Kingdee.Order100.SDK.Model;
using Kingdee.Utilities;

namespace Kingdee.ECP.SQLServerDAL
{
    public partial class TPLDAL
    {
        private static Dictionary<String, String> specialLogi;

        /// <summary>
        /// 获取是否下载仓库开关及Token
        /// </summary>
        /// <param name="token">Token</param>
        /// <returns>Token不允许为Null，使用前要判断</returns>
        public static Int32 GetDownloadWebTplsFlag(ref String token)
        {
            // Label handed to ExceptionProxy together with the caught exception.
            String METHODNAME = "GetDownloadWebShopsFlag";

            // Stays 0 unless the DownloadWebTpls setting row exists and converts to a number.
            Int32 hasDownload = 0;

            DataTable dt = new DataTable();
            try
            {
                String sql = String.Empty;

                // isnull turns a NULL FTaskId into '', so reading it later gives an empty string
                // rather than DBNull.
                sql = @"SELECT FSettingValue, isnull(FTaskId,'') as FTaskId FROM   IC_SynchSetting WHERE FSettingName='{0}'";
                sql = String.Format(sql, "DownloadWebTpls");
                dt = MidData.ExecuteDt(sql);
                if (dt != null && dt.Rows.Count > 0)
                {

                    // Convert.ToInt32 throws on a non-numeric setting value; that ends in the
                    // catch block and the method returns 0.
                    hasDownload = Convert.ToInt32(dt.Rows[0]["FSettingValue"]);
                    sql = @"SELECT FSettingValue, isnull(FTaskId,'') as FTaskId FROM   IC_SynchSetting WHERE FSettingName='{0}'";
                    // The token is taken from the FTaskId column of the GetToken row, not from its
                    // FSettingValue.
                    sql = String.Format(sql, "GetToken");
                    dt = MidData.ExecuteDt(sql);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // token is assigned only when a GetToken row exists; otherwise the
                        // caller's value passes back unchanged.
                        token = dt.Rows[0]["FTaskId"].ToString();
                    }
                    // The flag is returned even when no GetToken row was found.
                    return hasDownload;
                }
            }
            catch (Exception ex)
            {
                // If the proxy call returns, control falls through to the final return 0.
                ExceptionProxy.BLLExcepiton(ex, METHODNAME);
            }
            dt = null;
            // A missing DownloadWebTpls row is treated the same as a flag of 0.
            return 0;
        }
        /// <summary>
        ///  保存仓库
        /// </summary>
        /// <param name="tpls">仓库信息集合</param>
        public static void SaveWebTPL(List<WebTPLInfo> tpls, String token)
        {
            //更新其余仓库为不可用
            String updateSql = @"UPDATE IC_WebtplToStorage SET FUnUsed = 1 where FWebtplType in(2,3,4,5)";
            // Runs before the loop. Each warehouse in tpls is turned back on by the mapping SQL
            // (FUnUsed = 0), so mappings of these types that are absent from tpls stay unused.
            MidData.ExecuteSql(updateSql);


            // Number prefix and group name picked by the switch below. They are declared outside
            // the loop, so a type matching no case reuses the previous warehouse's values, or null
            // for the first warehouse.
            String sfNumberSQL = null;
            String bindERPStorageName = null;

            foreach (var tpl in tpls)
            {
                // Collects the group-item batch together with the first stock batch so that both
                // go out in one ExecuteScalar call.
                String sql = "";

                #region 海外仓
                // Creates the level-1, non-detail group item in t_Item class 5 only when its
                // number is not there yet. {0} is a fresh UUID, {1} the group name, {2} the prefix
                // used as number, short number and full number.
                String increaseItemClassSQL = @"IF(NOT EXISTS(SELECT 1 FROM t_Item where FItemClassID=5 AND FNumber='{2}'))
                                    BEGIN
                                        exec sp_executesql N'INSERT INTO t_Item (FItemClassID,FParentID,FLevel,FName,FNumber,FShortNumber,FFullNumber,FDetail,UUID,FDeleted) VALUES (@P1,@P2,@P3,@P4,@P5,@P6,@P7,@P8,@P9,@P10)',
                                        N'@P1 int,@P2 int,@P3 smallint,@P4 varchar(80),@P5 varchar(80),@P6 varchar(80),@P7 varchar(80),@P8 bit,@P9 varchar(38),@P10 smallint',
                                        5,0,1,'{1}','{2}','{2}','{2}',0,'{0}',0
                                    END 
                                    ";

                // Placeholders: {0} name, {1} full number, {2} short number, {3} UUID, {4} the
                // group number. When new, it inserts a level-2 detail item under the group, then a
                // t_Stock row with the same FItemID, and sets FChkUserID if empty. When the number
                // already exists, only the names in t_Item and t_Stock are updated.
                String increaseStockSQL = @"
                            IF ( NOT EXISTS ( SELECT    1 FROM      t_Item   WHERE     FItemClassID = 5 AND FNumber = '{1}' )  ) 
                                BEGIN
                                    DECLARE @FParentID INT

                                    SELECT  @FParentID = FItemID
                                    FROM    t_Item
                                    WHERE   FItemClassID = 5
                                            AND FNumber = '{4}'

                                    EXEC sp_executesql N'INSERT INTO t_Item (FItemClassID,FParentID,FLevel,FName,FNumber,FShortNumber,FFullNumber,FDetail,UUID,FDeleted) VALUES (@P1,@P2,@P3,@P4,@P5,@P6,@P7,@P8,@P9,@P10)',
                                        N'@P1 int,@P2 int,@P3 smallint,@P4 varchar(80),@P5 varchar(80),@P6 varchar(80),@P7 varchar(80),@P8 bit,@P9 varchar(38),@P10 smallint',
                                        5, @FParentID, 2, '{0}', '{1}', '{2}', '{1}', 1, '{3}', 0
                               DECLARE @FItemID INT
                                      SELECT @FItemID=FItemID FROM dbo.t_Item WHERE FItemClassID=5 AND FNumber = '{1}'
                                    EXEC sp_executesql N'INSERT INTO t_Stock (FEmpID,FAddress,FPhone,FProperty,FTypeID,FUnderStock,FMRPAvail,FIsStockMgr,FSPGroupID,FShortNumber,FNumber,FName,FParentID,FItemID) VALUES (@P1,@P2,@P3,@P4,@P5,@P6,@P7,@P8,@P9,@P10,@P11,@P12,@P13,@P14)',
                                        N'@P1 int,@P2 varchar(255),@P3 varchar(30),@P4 int,@P5 int,@P6 bit,@P7 bit,@P8 bit,@P9 int,@P10 varchar(80),@P11 varchar(80),@P12 varchar(80),@P13 int,@P14 int',
                                        0, NULL, NULL, 0, 500, 0, 1, 0, 0, '{2}', '{1}', '{0}',
                                        @FParentID, @FItemID
                                        Update t_Item set FChkUserID= 16394 Where Isnull(FChkUserID,'')='' And FItemID=@FItemID
                                END
                            ELSE 
                                BEGIN
                                    UPDATE  t_Item
                                    SET     FName = '{0}'
                                    WHERE   FItemClassID = 5
                                            AND FNumber = '{1}'
                                    UPDATE  t_Stock
                                    SET     FName = '{0}'
                                    WHERE   FNumber = '{1}'
                                END
                            ";

                #endregion

                // Each TPLType case maps to a fixed number prefix and a fixed ERP group name.
                switch (tpl.FWebtplType)
                {
                    case TPLType.SF:
                        sfNumberSQL = "SF";
                        bindERPStorageName = "顺丰仓库";

                        break;
                    case TPLType.YiLong:
                        sfNumberSQL = "YILONG";
                        bindERPStorageName = "易龙仓库";
                        break;
                    case TPLType.FineEx:
                        sfNumberSQL = "FINEEX";
                        bindERPStorageName = "发网仓库";
                        break;
                    case TPLType.Best:
                        sfNumberSQL = "BEST";
                        bindERPStorageName = "百世汇通仓库";
                        break;
                    case TPLType.Qimen:
                        sfNumberSQL = "QIMEN";
                        bindERPStorageName = "奇门仓库";
                        break;
                }

                // Prefix and group name are constants from the switch and go in without EscapeSql.
                sql += String.Format(increaseItemClassSQL, System.Guid.NewGuid(), bindERPStorageName, sfNumberSQL);

                //包装海外仓实体新增的逻辑
                if (tpl.FWebtplType == TPLType.Qimen)
                {
                    //奇门默认多一个正品仓，一个次品仓，存库ERP库房
                    //1.生成正品库房
                    sql += String.Format(increaseStockSQL, EscapeSql(tpl.FWebtplName + "正品仓"), EscapeSql(sfNumberSQL + "." + tpl.FWebtplID + "01"), EscapeSql(tpl.FWebtplID + "01"), System.Guid.NewGuid(), sfNumberSQL);
                    // Runs the group batch together with the good-stock batch. For a prefix P and
                    // warehouse ID W1, the good stock gets number P.W101 and short number W101.
                    MidData.ExecuteScalar(sql);
                    // Assigns rather than appends, so the group batch already run is not sent
                    // again; the defective stock becomes P.W102.
                    sql = String.Format(increaseStockSQL, EscapeSql(tpl.FWebtplName + "次品仓"), EscapeSql(sfNumberSQL + "." + tpl.FWebtplID + "02"), EscapeSql(tpl.FWebtplID + "02"), System.Guid.NewGuid(), sfNumberSQL);
                    MidData.ExecuteScalar(sql);
                    //2.存储与仓储类型的映射关系
                    sql = BuildUpdateWebtplToStorageSQL(tpl, token, sfNumberSQL + "." + tpl.FWebtplID + "01", false);
                    MidData.ExecuteScalar(sql);
                    sql = BuildUpdateWebtplToStorageSQL(tpl, token, sfNumberSQL + "." + tpl.FWebtplID + "02", true);
                    MidData.ExecuteScalar(sql);
                }
                else
                {
                    // Other types get a single stock: with prefix P and ID W1, number P.W1 and
                    // short number W1.
                    sql += String.Format(increaseStockSQL, EscapeSql(tpl.FWebtplName), EscapeSql(sfNumberSQL + "." + tpl.FWebtplID), EscapeSql(tpl.FWebtplID), System.Guid.NewGuid(), sfNumberSQL);
                    MidData.ExecuteScalar(sql);
                    // Return values from ExecuteScalar, including any identity from an insert, are
                    // discarded.
                    sql = BuildUpdateWebtplToStorageSQL(tpl, token, sfNumberSQL + "." + tpl.FWebtplID);
                    MidData.ExecuteScalar(sql);
                }


            }


        }

        /// <summary>
        /// 获取更新海外仓sql
        /// </summary>
        /// <param name="tpl"></param>
        /// <param name="token"></param>
        /// <param name="sFwebtplNumber">关联库房编码</param>
        /// <returns></returns>
        private static String BuildUpdateWebtplToStorageSQL(WebTPLInfo tpl, String token, String sFwebtplNumber)
        {
            // Holds exactly one of four statements. Finding the row costs up to three COUNT
            // queries before any SQL is returned.
            String sql = String.Empty;
            // The enum's numeric value is spliced into the SQL as a number.
            Int16 FWebtplType = Convert.ToInt16(tpl.FWebtplType);
            // Matching cascade: first by warehouse ID and type, then by login name alone, then by
            // warehouse name and type, otherwise insert. Each test needs a count of exactly 1, so
            // zero or several matches move on to the next test. For example, two rows sharing a
            // login fall through to the name test.
            if (Convert.ToInt32(MidData.ExecuteScalar("select COUNT(*) from IC_WebtplToStorage where FWebtplID='" + EscapeSql(tpl.FWebtplID) + "' and FWebtplType=" + FWebtplType)) == 1)
            {
                // @FStockItemID stays NULL when no t_Stock row has number {7}, and FStockID is
                // then written as NULL. This branch and the two below also reset FIsBad to 0.
                sql += String.Format(@"     
                    declare @FStockItemID int
                     SELECT @FStockItemID=FItemID FROM t_Stock WHERE FNumber='{7}'              
                    UPDATE IC_WebtplToStorage SET FWebtplName='{0}',FSessionKey ='{3}',FLoginName='{4}',FtplCategory='{5}',FUnUsed = 0,FtplStatus = '{6}',FStockID=@FStockItemID,FIsBad=0 WHERE FWebtplID= '{2}' and FWebtplType={1}", EscapeSql(tpl.FWebtplName)
                                                                                                                                                                                                                     , FWebtplType, EscapeSql(tpl.FWebtplID), EscapeSql(token), EscapeSql(tpl.FLoginName), EscapeSql(tpl.FtplCategory), EscapeSql(tpl.FtplStatus), EscapeSql(sFwebtplNumber));

            }
            else if (Convert.ToInt32(MidData.ExecuteScalar("select COUNT(*) from IC_WebtplToStorage where FLoginName='" + EscapeSql(tpl.FLoginName) + "'")) == 1)
            {
                // Matched by login: the row is rebound to this warehouse's ID, name and type.
                sql += String.Format(@"
                     declare @FStockItemID int
                     SELECT @FStockItemID=FItemID FROM t_Stock WHERE FNumber='{7}'
                     UPDATE IC_WebtplToStorage SET FWebtplID='{1}', FWebtplName = '{2}',FWebtplType = {3},FSessionKey ='{4}',FtplCategory='{5}',FUnUsed = 0,FtplStatus = '{6}',FStockID=@FStockItemID,FIsBad=0 WHERE FLoginName = '{0}' ", EscapeSql(tpl.FLoginName), EscapeSql(tpl.FWebtplID)
                                                                                                                                                                                                  , EscapeSql(tpl.FWebtplName), FWebtplType, EscapeSql(token), EscapeSql(tpl.FtplCategory), EscapeSql(tpl.FtplStatus), EscapeSql(sFwebtplNumber));
            }
            else if (Convert.ToInt32(MidData.ExecuteScalar("select COUNT(*) from IC_WebtplToStorage where FWebtplName='" + EscapeSql(tpl.FWebtplName) + "' and FWebtplType=" + FWebtplType)) == 1)
            {
                // Matched by name within the type: the ID and login are rewritten.
                sql += String.Format(@"     
                    declare @FStockItemID int
                     SELECT @FStockItemID=FItemID FROM t_Stock WHERE FNumber='{7}'              
                    UPDATE IC_WebtplToStorage SET FWebtplID='{2}',FSessionKey ='{3}',FLoginName='{4}',FtplCategory='{5}',FUnUsed = 0,FtplStatus = '{6}',FStockID=@FStockItemID,FIsBad=0 WHERE FWebtplName= '{0}' and FWebtplType={1}", EscapeSql(tpl.FWebtplName), FWebtplType, EscapeSql(tpl.FWebtplID)
                                                                                                                                                                                                                       , EscapeSql(token), EscapeSql(tpl.FLoginName), EscapeSql(tpl.FtplCategory), EscapeSql(tpl.FtplStatus), EscapeSql(sFwebtplNumber));
            }
            else
            {
                // The trailing select @@IDENTITY makes ExecuteScalar return the new row's
                // identity. FWebtplType is written as a quoted literal here.
                sql += String.Format(@"declare @FStockItemID int
                 SELECT @FStockItemID=FItemID FROM t_Stock WHERE FNumber='{7}'
                 INSERT INTO IC_WebtplToStorage(FWebtplID,FWebtplName,FWebtplType,FSessionKey,FtplCategory,FUnUsed,FtplStatus,FLoginName,FStockID,FIsbad)
                 VALUES ('{0}','{1}','{2}','{3}','{4}',0,'{5}','{6}',@FStockItemID,0);select @@IDENTITY "
                                                                                                                         , EscapeSql(tpl.FWebtplID), EscapeSql(tpl.FWebtplName), FWebtplType, EscapeSql(token), EscapeSql(tpl.FtplCategory), EscapeSql(tpl.FtplStatus), EscapeSql(tpl.FLoginName), EscapeSql(sFwebtplNumber));
            }
            return sql;
        }

        /// <summary>
        /// 获取更新海外仓sql
        /// </summary>
        /// <param name="tpl"></param>
        /// <param name="token"></param>
        /// <param name="sFwebtplNumber">关联库房编码</param>
        /// <param name="bIsBad">是否次品仓</param>
        /// <returns></returns>
        private static String BuildUpdateWebtplToStorageSQL(WebTPLInfo tpl, String token, String sFwebtplNumber, Boolean bIsBad)
        {
            String sql = String.Empty;
            // FIsBad separates the good-stock and defective-stock mappings of the same warehouse;
            // each of the COUNT tests below is restricted to it.
            int nIsBad = bIsBad ? 1 : 0;
            // For example, a name "N" with bIsBad true gives "N次品仓", and the ID W1 gives W102.
            String sWebTplName = tpl.FWebtplName + (bIsBad ? "次品仓" : "正品仓");
            String sWebtplID = tpl.FWebtplID + (bIsBad ? "02" : "01");
            Int16 FWebtplType = Convert.ToInt16(tpl.FWebtplType);
            // Same cascade as the three-argument overload, with every test also filtering on
            // FIsBad. Like that overload, the login test does not filter on type.
            if (Convert.ToInt32(MidData.ExecuteScalar("select COUNT(*) from IC_WebtplToStorage \r\n            where FWebtplID='" + EscapeSql(sWebtplID) + "' and FWebtplType=" + FWebtplType + @" And FIsBad = " + nIsBad)) == 1)
            {
                // FIsBad is part of the WHERE clause and is not rewritten, so a good-stock row is
                // never turned into a defective one.
                sql = String.Format(@"     
                    declare @FStockItemID int
                     SELECT @FStockItemID=FItemID FROM t_Stock WHERE FNumber='{7}'              
                    UPDATE IC_WebtplToStorage SET FWebtplName='{0}',FSessionKey ='{3}',FLoginName='{4}',FtplCategory='{5}',
                    FUnUsed = 0,FtplStatus = '{6}',FStockID=@FStockItemID
                    WHERE FWebtplID= '{2}' and FWebtplType={1} and FIsBad={8}", EscapeSql(sWebTplName)
                                                                                                                               , FWebtplType, EscapeSql(sWebtplID), EscapeSql(token), EscapeSql(tpl.FLoginName), EscapeSql(tpl.FtplCategory), EscapeSql(tpl.FtplStatus), EscapeSql(sFwebtplNumber), nIsBad);

            }
            else if (Convert.ToInt32(MidData.ExecuteScalar("select COUNT(*) from IC_WebtplToStorage where FLoginName='" + EscapeSql(tpl.FLoginName) + "' And FIsBad = " + nIsBad)) == 1)
            {
                // Matched by login within the same FIsBad: the ID, name and type are moved to the
                // suffixed values.
                sql += String.Format(@"
                     declare @FStockItemID int
                     SELECT @FStockItemID=FItemID FROM t_Stock WHERE FNumber='{7}'
                     UPDATE IC_WebtplToStorage SET FWebtplID='{1}', FWebtplName = '{2}',FWebtplType = {3},FSessionKey ='{4}',FtplCategory='{5}',
                    FUnUsed = 0,FtplStatus = '{6}',FStockID=@FStockItemID
                    WHERE FLoginName = '{0}' and FIsBad={8}", EscapeSql(tpl.FLoginName), EscapeSql(sWebtplID)
                                                                                   , EscapeSql(sWebTplName), FWebtplType, EscapeSql(token), EscapeSql(tpl.FtplCategory), EscapeSql(tpl.FtplStatus), EscapeSql(sFwebtplNumber), nIsBad);
            }
            else if (Convert.ToInt32(MidData.ExecuteScalar("select COUNT(*) from IC_WebtplToStorage where FWebtplName='" + EscapeSql(sWebTplName) + "' and FWebtplType=" + FWebtplType + " And FIsBad = " + nIsBad)) == 1)
            {
                // Matched by suffixed name, type and FIsBad.
                sql = String.Format(@"     
                    declare @FStockItemID int
                     SELECT @FStockItemID=FItemID FROM t_Stock WHERE FNumber='{7}'              
                    UPDATE IC_WebtplToStorage SET FWebtplID='{2}',FSessionKey ='{3}',FLoginName='{4}',FtplCategory='{5}',
                    FUnUsed = 0,FtplStatus = '{6}',FStockID=@FStockItemID
                    WHERE FWebtplName= '{0}' and FWebtplType={1} and FIsBad={8}", EscapeSql(sWebTplName), FWebtplType, EscapeSql(sWebtplID)
                                                                                                                               , EscapeSql(token), EscapeSql(tpl.FLoginName), EscapeSql(tpl.FtplCategory), EscapeSql(tpl.FtplStatus), EscapeSql(sFwebtplNumber), nIsBad);
            }
            else
            {
                // Inserts the mapping with FIsbad taken from {8} and returns the identity.
                sql += String.Format(@"declare @FStockItemID int
                 SELECT @FStockItemID=FItemID FROM t_Stock WHERE FNumber='{7}'
                 INSERT INTO IC_WebtplToStorage(FWebtplID,FWebtplName,FWebtplType,FSessionKey,FtplCategory,FUnUsed,FtplStatus,FLoginName,FStockID,FIsbad)
                 VALUES ('{0}','{1}','{2}','{3}','{4}',0,'{5}','{6}',@FStockItemID,{8});select @@IDENTITY "
                                                                                                                         , EscapeSql(sWebtplID), EscapeSql(sWebTplName), FWebtplType, EscapeSql(token), EscapeSql(tpl.FtplCategory), EscapeSql(tpl.FtplStatus), EscapeSql(tpl.FLoginName), EscapeSql(sFwebtplNumber), nIsBad);
            }
            return sql;
        }

        /// <summary>
        /// 获取已经同步的发网仓库
        /// </summary>
        /// <returns></returns>
        public static List<WebTPLInfo> GetWebTplToStorages()
        {
            // FUnUsed = 0 limits the result to mappings re-enabled by the latest SaveWebTPL.
            String sql = "SELECT * FROM IC_WebtplToStorage WHERE FUnUsed=0";

            // Created up front so that a failed query or conversion returns an empty list rather
            // than null.
            List<WebTPLInfo> list = new List<WebTPLInfo>();
            try
            {
                DataTable dt = MidData.ExecuteDt(sql);
                list = TPLConverter.ConvertTPLStorageToList(dt);
            }
            catch (Exception ex)
            {
                // Failures are logged only above log level 3 and are otherwise silent.
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().TPLWrite("GetWebTplToStorages 异常：" + ex.Message);

                }
            }
            return list;
        }

        /// <summary>
        /// 根据条码查询货品在金蝶中的内码FItemID
        /// </summary>
        /// <param name="sBarCodes">sBarCodes以逗号分隔的条码字符</param>
        /// <returns></returns>
        public static DataTable GetFItemIDByBarCode(String sBarCodes)
        {
            // Null or empty input returns null without querying.
            if (String.IsNullOrEmpty(sBarCodes))
                return null;
            // sBarCodes goes into the IN list as given, so the caller must pass quoted,
            // comma-separated literals such as '111','222'.
            String sql = String.Format(@"select FItemID,FBarCode from t_Barcode where FBarcode in ({0})", sBarCodes);
            try
            {
                DataTable dt = MidData.ExecuteDt(sql);
                return dt;
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().TPLWrite("GetFItemIDByBarCode 异常：" + ex.Message);
                }
            }
            // null is returned on failure, the same as for empty input.
            return null;
        }

        /// <summary>
        /// 保存执行日志到第三方物流表 IC_SynchTPLLog 中
        /// </summary>
        /// <param name="logInfo">日志，由第三方物流同步程序记录下来</param>
        public static void InsertSynchLogIntoERP(KTPLLogInfo logInfo)
        {
            try
            {
                // The only statement here that uses SqlParameter values instead of formatted text.
                String sql = @"
INSERT INTO IC_SynchTPLLog
(FWebTPLType,FWebTPLFID,FWebTPLID,FCreateTime ,FTaskId,FRecordType ,FLogTypeCode,FWebOrderID,FLogDesc)
VALUES( @FWebTPLType,@FWebTPLFID,@FWebTPLID,@FCreateTime ,@FTaskId,@FRecordType ,@FLogTypeCode,@FWebOrderID,@FLogDesc)";
                List<SqlParameter> sqlParas = new List<SqlParameter>();
                // The Int parameters get an explicit SqlDbType; the ones built from a value take
                // their type from that value.
                SqlParameter para1 = new SqlParameter("@FWebTPLType", SqlDbType.Int);
                para1.Value = logInfo.WebTPLType;
                sqlParas.Add(para1);
                SqlParameter para2 = new SqlParameter("@FWebTPLFID", SqlDbType.Int);
                para2.Value = logInfo.WebTPLFID;
                sqlParas.Add(para2);
                sqlParas.Add(new SqlParameter("@FWebTPLID", logInfo.WebTPLID));
                sqlParas.Add(new SqlParameter("@FTaskId", logInfo.TaskId));
                SqlParameter para5 = new SqlParameter("@FRecordType", SqlDbType.Int);
                para5.Value = logInfo.RecordType;
                sqlParas.Add(para5);
                SqlParameter para6 = new SqlParameter("@FLogTypeCode", SqlDbType.Int);
                para6.Value = logInfo.TypeCode;
                sqlParas.Add(para6);
                sqlParas.Add(new SqlParameter("@FWebOrderID", logInfo.OrderID));

                // Long descriptions are cut to ECPConfig.LogInfoMaxLen. With a limit of 500, a
                // 620-character text keeps its first 500 characters. A null Desc throws here and
                // reaches the catch block.
                if (logInfo.Desc.Length > ECPConfig.LogInfoMaxLen)
                {
                    sqlParas.Add(new SqlParameter("@FLogDesc", logInfo.Desc.Substring(0, ECPConfig.LogInfoMaxLen)));

                }
                else
                {
                    sqlParas.Add(new SqlParameter("@FLogDesc", logInfo.Desc));
                }
                SqlParameter para8 = new SqlParameter("@FCreateTime", SqlDbType.DateTime);
                // The creation time is the local clock at insert, not a time carried in logInfo.
                para8.Value = System.DateTime.Now;
                sqlParas.Add(para8);
                MidData.ExecuteSql(sql, sqlParas.ToArray());
            }
            catch (Exception ex)
            {
                // Errors are rethrown only above log level 3; otherwise the log entry is silently
                // lost.
                if (ECPConfig.LogLevel > 3)
                {
                    throw ex;
                }
            }

        }
        /// <summary>
        /// 根据发网仓库编码查找对应的金蝶ErpStock
        /// </summary>
        /// <param name="fstockNumber"></param>
        /// <returns></returns>
        public static String GetStockIDbyFStockNumber(String fstockNumber)
        {
            // Looks up a t_Stock row by its number, such as P.W1 built in SaveWebTPL.
            String sql = String.Format(@"select FItemID from t_Stock where FNumber ='{0}'", EscapeSql(fstockNumber));
            try
            {
                DataTable dt = MidData.ExecuteDt(sql);
                // Returns the FItemID of the first row as text. No match throws on Rows[0] and
                // ends as String.Empty.
                return dt.Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().TPLWrite("GetStockIDbyFStockNumber 异常：" + ex.Message);

                }
            }
            // Empty means either no matching stock or a failed query.
            return String.Empty;
        }

        /// <summary>
        /// 获取待上传的货品数据
        /// </summary>
        /// <param name="tplInfo">第三方物流仓库信息</param>
        /// <param name="task">第三方物流当前任务，通过任务中携带的参数判断需要查询的商品</param>
        /// <returns>需上传的货品数据</returns>
        public static DataTable GetWaitUploadItems(WebTPLInfo tplInfo, TaskInfo task)
        {
            // TaskPara must hold comma-separated item IDs; it is placed in the IN list without
            // escaping. Empty input returns null.
            if (String.IsNullOrEmpty(task.TaskPara))
                return null;

            // FID numbers the rows by item name. The LEFT JOIN keeps items without a unit, with a
            // null MeasureName. The INNER JOIN keeps only items bound in IC_WebtplGoods for this
            // type. The CASE filter treats a binding with an empty FWebtplID as belonging to every
            // warehouse of the type: a row with '' matches warehouse W1, while a row with W2 does
            // not.
            String sql = String.Format(@"SELECT row_number() OVER(ORDER BY a.FName) AS FID,a.FItemID,a.FName,FFullName
            ,isnull(FModel,'') FModel,FLength,FWidth,FHeight,FBarcode,b.FName AS MeasureName,a.FQtyDecimal,a.FPriceDecimal,a.FLenDecimal,a.FWeightDecimal,FSalePrice
            ,a.FGrossWeight,a.FNetWeight,c.FHasSync,c.FSyncStatus,a.FSize,a.FBatchManager,a.FLowLimit as FQtyMin,a.FHighLimit as FQtyMax,a.FSecInv
            ,a.FCubageDecimal,a.FCubicMeasure
            ,case when a.FBatchManager=0 then '0' else '1' end as Lot_Managed  
            ,FIsSnManage ,FISKFPeriod,FKFPeriod,c.FTplItemID,c.FSerialOutbound

             FROM dbo.t_ICItem a LEFT JOIN dbo.t_MeasureUnit b ON a.FUnitID=b.FItemID
             INNER JOIN dbo.IC_WebtplGoods c  ON a.FItemID=c.FItemID
            and  c.FWebTplType ={0} {2}
             AND c.FItemID IN ({1})
            ", Convert.ToInt32(tplInfo.FWebtplType), task.TaskPara,String.Format("and (case c.FWebtplID  when '' then '{0}' else c.FWebtplID end )='{0}'",EscapeSql(tplInfo.FWebtplID)));
            try
            {
                DataTable dt = MidData.ExecuteDt(sql);
                return dt;
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().TPLWrite("GetWaitUploadItems 异常：" + ex.Message);

                }
            }
            return null;
        }

        /// <summary>
        /// 保存上传货品结果到金蝶物流表
        /// </summary>
        /// <param name="tplInfo">第三方物流仓库信息</param>
        /// <param name="sucessUploadItems"></param>
        /// <param name="failureUploadItems"></param>
        public static void SaveWebOnUploadtplGoodsResult(WebTPLInfo tplInfo, List<TPLUploadItem> sucessUploadItems, List<TPLUploadItem> failureUploadItems)
        {
            try
            {
                String sql = String.Empty;
                if (sucessUploadItems != null && sucessUploadItems.Count > 0)
                {
                    foreach (TPLUploadItem item in sucessUploadItems)
                    {
                        // Success sets status 2 and FHasSync 1, clears the old error and stores
                        // the logistics-side item ID from item.ID. GetInventoryQueryItems later
                        // selects rows by that FHasSync value.
                        sql += String.Format(@"update IC_WebtplGoods set FSyncStatus=2,FHasSync=1,FSyncResult='',FTplItemID='{2}' 
                                where FWebTplType={0} and FItemID='{1}' {3} ",
                                           Convert.ToInt32(tplInfo.FWebtplType),
                                           EscapeSql(item.ItemID) ,
                                           EscapeSql(item.ID),String.Format("and (case FWebtplID  when '' then '{0}' else FWebtplID end )='{0}'",EscapeSql(tplInfo.FWebtplID))
                        );
                    }
                }
                if (failureUploadItems != null && failureUploadItems.Count > 0)
                {
                    foreach (TPLUploadItem item in failureUploadItems)
                    {
                        // Failure sets status 3 and FHasSync 0. Single quotes in the remark are
                        // doubled, for example it's becomes it''s, and at most 400 characters are
                        // kept.
                        sql = sql + String.Format(@"update IC_WebtplGoods set FSyncStatus=3,FHasSync=0,FSyncResult='{2}' 
                        where FWebTplType={0} and FItemID={1} {3}",
                                            Convert.ToInt32(tplInfo.FWebtplType),
                                       "'" + EscapeSql(item.ItemID) + "'",
                                            item.Remark.Replace("'","''").Substring(0, item.Remark.Length > 400 ? 400 : item.Remark.Length),
                                             String.Format("and (case FWebtplID  when '' then '{0}' else FWebtplID end )='{0}'",EscapeSql(tplInfo.FWebtplID))
                                ) + " \r\n";
                    }
                }
                // All updates go in one batch. Nothing runs when both lists are null or empty.
                if (!String.IsNullOrEmpty(sql))
                {
                    MidData.ExecuteSql(sql);
                }

            }
            catch (Exception ex)
            {
                // Logged at every log level, unlike the read methods.
                LogProxy.Logger().TPLWrite("SaveWebOnUploadtplGoodsResult 异常：" + ex.Message);
            }

        }


        /// <summary>
        ///  查询第三方物流已同步的货品
        /// </summary>
        /// <param name="tplInfo"></param>
        /// <returns></returns>
        public static DataTable GetInventoryQueryItems(WebTPLInfo tplInfo)
        {
            // Only bindings with FHasSync = 1, written on a successful upload, are returned. Rows
            // are numbered by FItemID, and the same empty-ID wildcard as GetWaitUploadItems
            // applies.
            String sql = String.Format(@"select row_number() OVER(ORDER BY a.FItemID) AS FID, a.FItemID,a.ftplitemid ,b.FBarcode  
                        from IC_WebtplGoods a
                        inner join t_ICItem b on a.FItemID =b.FItemID  WHERE a.FWebTplType={0} {1} AND FHasSync=1", Convert.ToInt32(tplInfo.FWebtplType),
                       String.Format("and (case a.FWebtplID  when '' then '{0}' else a.FWebtplID end )='{0}'",EscapeSql(tplInfo.FWebtplID)));
            try
            {
                DataTable dt = MidData.ExecuteDt(sql);
                return dt;
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().TPLWrite("GetInventoryQueryItems 异常：" + ex.Message);

                }
            }
            return null;
        }

        /// <summary>
        /// 保存第三方物流库存同步结果
        /// </summary>
        /// <param name="tplInfo"></param>
        /// <param name="items"></param>
        public static void SaveInventoryQueryResult(WebTPLInfo tplInfo, List<TPLInventoryQueryItem> items)
        {
            try
            {
                String sql = String.Empty;

                // A null items list throws and is logged by the catch block.
                foreach (TPLInventoryQueryItem item in items)
                {
                    // Upsert keyed on SKU, type and warehouse ID. Unlike the goods queries, the
                    // warehouse ID is compared directly, with no empty-ID wildcard. The INSERT
                    // lists no columns, so its VALUES must follow the table's column order.
                    sql +=
                        String.Format(@"IF(EXISTS(SELECT 1 FROM IC_WEBTPLStockInventory WHERE FItemID='{0}' AND FWebTplType={1} AND FWebtplID='{2}'))
                                    BEGIN
                                     UPDATE IC_WEBTPLStockInventory SET FStockNum={3},on_hand_qty='{4}',expiration_date={5},inventory_sts='{6}',FRefreshTime=GETDATE() WHERE  FItemID='{0}' AND FWebTplType={1} AND FWebtplID='{2}'
                                    END
                                    ELSE
                                    BEGIN
                                     INSERT IC_WEBTPLStockInventory VALUES ('{0}',{1},'{2}',{3},GETDATE(),'{4}',{5},'{6}')
                                    END
                                    ",
                            EscapeSql(item.Sku_No),
                            Convert.ToInt32(tplInfo.FWebtplType),EscapeSql(tplInfo.FWebtplID),
                       string.IsNullOrEmpty(item.Total_Stock)?"0":"'" + EscapeSql(item.Total_Stock) + "'", Convert.ToDouble((tplInfo.FWebtplType!=TPLType.Qimen || string.IsNullOrEmpty(item.Inventory_Sts))?
                        item.On_hand_Stock:(item.Inventory_Sts.ToUpper()=="NORMAL"?item.On_hand_Stock:item.Defective_Qty)).ToString("f0"),
                        String.IsNullOrEmpty(item.Expiration_Date) ? "NULL" : "'" + EscapeSql(item.Expiration_Date) + "'", EscapeSql(item.Inventory_Sts)) + "\r\n";
                }


                // Every item's upsert is sent in one batch.
                MidData.ExecuteSql(sql);
            }
            catch (Exception ex)
            {
                LogProxy.Logger().TPLWrite("SaveInventoryQueryResult 异常：" + ex.Message);
            }

        }


        /// <summary>
        /// 获取订单中未上传货品
        /// </summary>
        /// <param name="tplInfo"></param>
        /// <param name="orders"></param>
        /// <param name="entrys"></param>
        /// <returns></returns>
        public static DataTable GetNotExistUploadItemForWebOrder(WebTPLInfo tplInfo, String orders, String entrys)
        {
            // orders is spliced in as a single FID and entrys as a comma-separated list of entry
            // IDs; empty orders returns null.
            if (String.IsNullOrEmpty(orders))
                return null;
            //如果仓库存在指定商品的绑定数据，且已同步成功，则判断为可下单
            String sql = String.Format(@"
                        SELECT t1.FItemID,t2.FName,t2.FNumber FROM dbo.IC_web2erpordersEntry t1 with (nolock)
            LEFT JOIN dbo.t_ICItem t2 ON t1.FItemID=t2.FItemID
            WHERE FID={0} AND FEntryID IN ({1})

            AND NOT EXISTS(
            SELECT 1 FROM  IC_WebtplGoods t3 WHERE t1.FItemID=t3.FItemID 
            and  t3.FWebTplType ={2} {3}
            )", orders,
               entrys, Convert.ToInt32(tplInfo.FWebtplType),String.Format("and (case t3.FWebtplID  when '' then '{0}' else t3.FWebtplID end )='{0}'",EscapeSql(tplInfo.FWebtplID))
            );
            try
            {
                DataTable dt = MidData.ExecuteDt(sql);
                return dt;
            }
            catch (Exception ex)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogProxy.Logger().TPLWrite("GetNotExistUploadItemForWebOrder 异常：" + ex.Message);
                }
            }
            // null also covers a query failure, so callers cannot tell it apart from empty input.
            return null;
        }
    }
}
