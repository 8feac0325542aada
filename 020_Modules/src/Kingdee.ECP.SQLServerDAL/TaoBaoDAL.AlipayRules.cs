/*
 * Applies a set of post-processing rules to Alipay trade bill rows of one webshop whose creation
 * time falls in a window given as text and converted with style 120 (yyyy-mm-dd hh:mi:ss). Each
 * rule builds T-SQL with values quoted through EscapeSqlLiteral and runs it through MidData. Most
 * rules touch only rows with fActivity = 0. The rules rewrite site order ids, reassign or clear
 * account codes, reset rows to unmatched, fill reference and storage data, and write count lines
 * to IC_SynchLog. They share no C# state, only the database tables. Two public helpers queue an
 * auto-check task and run a stored-procedure order check.
 */
#region
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Kingdee.ECP.ILogger;
using Kingdee.ECP.LogFactory;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Kingdee.Order100.SDK;
using Kingdee.K3.EIS.Common;
using Kingdee.Utilities;
using Kingdee.ECP.Resources;
using Kingdee.ECP.Model;
using System.Data;
using Kingdee.ECP.KException;
#endregion

namespace Kingdee.ECP.SQLServerDAL
{
    public partial class TaoBaoDAL
    {
        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' T-SQL literal, e.g.
        /// O'Neil becomes O''Neil; null yields an empty string, so the literal becomes ''.
        /// </summary>
        private static string EscapeSqlLiteral(object value)
        {
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Replaces a bill's site order id, which holds a child order id, with the parent order id
        /// taken from IC_Web2ERPOrdersentry, using a buffer table as the staging step.
        /// </summary>
        private static void SaveAlipayRule8(TaskInfo task, WebShopInfo webshop, string sBeginDate, string sEndDate, bool bTime)
        {
            // Cheap existence probe with the same join and filters as the insert below, so the
            // three-statement batch is sent only when at least one bill in range matches a child
            // order entry.
            string sCheck = string.Format(
@" SELECT 1
       
 FROM   IC_Web2ERPOrdersentry t2
        INNER JOIN IC_AlipayTradeBill t1 ON t2.FChildOrderID = t1.fsiteorderid
 WHERE   t1.FWebshopID = '{0}'
        AND t1.FStatus = 1
        AND t1.FActivity = 0
        AND t1.FcreateTime BETWEEN CONVERT(DATETIME, '{2}', 120)
                           AND     CONVERT(DATETIME, '{3}', 120) ", EscapeSqlLiteral(webshop.WebshopID), EscapeSqlLiteral(task.TaskId), EscapeSqlLiteral(sBeginDate), EscapeSqlLiteral(sEndDate));
            DataTable dt = MidData.ExecuteDt(sCheck);
            if (dt != null && dt.Rows.Count > 0)
            {
                // Worked case: a bill with fsiteorderid C1 joins an entry with FChildOrderID C1
                // and fsiteorderid T1. The buffer gets (fid, task, C1, T1) and the UPDATE sets the
                // bill's fsiteorderid to T1. On a rerun the bill holds T1, so the join on FOID no
                // longer matches it.
                string CommonSql = string.Format(
@"  INSERT  INTO IC_AlipayTradeBill_Middle_Buffer_jx
                ( FID ,
                  FTaskId ,
                  FOID ,
                  FTradeID
                )
                SELECT DISTINCT
                        t1.fid ,
                        '{1}' AS FTaskId ,
                        t2.FChildOrderID AS FOID ,
                        t2.fsiteorderid as FTradeID
                FROM   IC_Web2ERPOrdersentry t2
               INNER JOIN IC_AlipayTradeBill t1 ON t2.FChildOrderID = t1.fsiteorderid
                                                              
                WHERE    t1.FWebshopID = '{0}'
                        AND t1.FStatus = 1
                        AND t1.FActivity = 0
                        AND t1.FcreateTime BETWEEN CONVERT(DATETIME, '{2}', 120)
                                           AND     CONVERT(DATETIME, '{3}', 120)
            
        UPDATE  t1
        SET     t1.fsiteorderid = t3.FTradeID
        FROM    IC_AlipayTradeBill t1
                INNER JOIN IC_AlipayTradeBill_Middle_Buffer_jx t3 ON t1.fid = t3.fid
                                                              AND t1.FSiteorderID = t3.FOID
            
        DELETE  FROM IC_AlipayTradeBill_Middle_Buffer_jx
        WHERE   FTaskId = '{1}'
    ", EscapeSqlLiteral(webshop.WebshopID), EscapeSqlLiteral(task.TaskId), EscapeSqlLiteral(sBeginDate), EscapeSqlLiteral(sEndDate));

                // Insert, update and delete go out as one batch, so the buffer rows for this task
                // are staged, used and removed in a single round trip.
                MidData.ExecuteSqlByZero(CommonSql);
            }

        }

        /// <summary>
        /// Derives site order ids from notice text for one fixed account code, then re-labels bills
        /// whose merchant order number has the T...P... form.
        /// </summary>
        private static void SaveAlipayRule9(TaskInfo task, WebShopInfo webshop, string sBeginDate, string sEndDate, bool bTime)
        {
            // Takes the text after the first '{' up to the next '}'. Appending '}' guarantees a
            // closing brace is found. Example: "ab{123}x" becomes "ab{123}x}"; the start is 3+1=4;
            // SUBSTRING(...,4,40) gives "123}x}"; CHARINDEX('}') is 4; SUBSTRING(...,0,4) yields
            // the first 3 chars, "123". Without '{' the start is 1, so the text runs up to the
            // first '}'. If no '}' falls in the first 30 chars, the length is 0 and the result is
            // empty.
            string CommonSql = @"UPDATE  t1
        SET     t1.FSiteOrderID = LTRIM(RTRIM(SUBSTRING(SUBSTRING(t1.FAlipayNotice
                                                              + '}',
                                                              CHARINDEX('{',
                                                              t1.FAlipayNotice
                                                              + '}') + LEN('{'),
                                                              40), 0,
                                                        CHARINDEX('}',
                                                              SUBSTRING(t1.FAlipayNotice
                                                              + '}',
                                                              CHARINDEX('{',
                                                              t1.FAlipayNotice
                                                              + '}') + LEN('{'),
                                                              30)))))
        FROM    IC_AlipayTradeBill t1 ";
            // Only short site order ids qualify. LEN of NULL is NULL, so rows with a NULL
            // FSiteOrderID fail this test and are left alone.
            CommonSql += string.Format(
@"
        WHERE   t1.fstatus = 1
                AND t1.FAccountID = '3200036031'
                AND LEN(t1.FSiteOrderID) < 15 
              and      t1.FWebshopID='{0}' and t1.fActivity = 0 AND  t1.FcreateTime BETWEEN CONVERT(DATETIME,'{1}',120) AND CONVERT(DATETIME,'{2}',120)", EscapeSqlLiteral(webshop.WebshopID), EscapeSqlLiteral(sBeginDate), EscapeSqlLiteral(sEndDate));
            MidData.ExecuteSqlByZero(CommonSql);

            // Takes the site order id from the text after the first 'P' in FmerchantOrderNO. For
            // example, T123P456 gives CHARINDEX 5, start 6, and the result 456. The LIKE 'T%P%'
            // guard ensures a P exists. Matching rows also get a fixed account code and status 1.
            CommonSql = string.Format(
@"   UPDATE  IC_AlipayTradeBill
        SET     faccountid = 'K000000033' ,
                FSiteOrderID = LTRIM(RTRIM(SUBSTRING(FmerchantOrderNO,
                                                     CHARINDEX('P',
                                                              FmerchantOrderNO)
                                                     + 1,
                                                     LEN(FmerchantOrderNO)))) ,
                fstatus = 1
        WHERE   FAlipayNotice LIKE '%红包%'
                and FmerchantOrderNO like 'T%P%'
                and FWebshopID='{0}' and fActivity = 0 AND  FcreateTime BETWEEN CONVERT(DATETIME,'{1}',120) AND CONVERT(DATETIME,'{2}',120)", EscapeSqlLiteral(webshop.WebshopID), EscapeSqlLiteral(sBeginDate), EscapeSqlLiteral(sEndDate));
            MidData.ExecuteSqlByZero(CommonSql);
        }

        /// <summary>
        /// Remaps four fixed account codes through dbo.fn_FrefundAccountID, then resets rows
        /// carrying one fixed code back to the unmatched state.
        /// </summary>
        private static void SaveAlipayRule10(TaskInfo task, WebShopInfo webshop, string sBeginDate, string sEndDate, bool bTime)
        {
            // The function receives the site order id, the current code and the literal
            // 'INAMOUNT'. Only rows with FRecordStatus = 0 are touched here, and this statement
            // has no fActivity filter.
            string CommonSql = string.Format(
@" UPDATE  IC_AlipayTradeBill
                                         SET     FAccountID = dbo.fn_FrefundAccountID(fsiteorderid, FAccountID,
                                                     'INAMOUNT')
                                         WHERE   FAccountID IN ( 'K000000015', 'K000000019', 'K000000031',
                                             'K000000032' )
                                         AND FRecordStatus = 0
            and FWebshopID='{0}' AND  FcreateTime BETWEEN CONVERT(DATETIME,'{1}',120) AND CONVERT(DATETIME,'{2}',120)", EscapeSqlLiteral(webshop.WebshopID), EscapeSqlLiteral(sBeginDate), EscapeSqlLiteral(sEndDate));
            MidData.ExecuteSqlByZero(CommonSql);

            // Reset means account, site order id and status are cleared together, so later rules
            // that test FStatus = 1 skip these rows.
            CommonSql = string.Format(
@" UPDATE  IC_AlipayTradeBill
                 SET     FAccountID = NULL ,
                 Fsiteorderid = NULL ,
                 FStatus = 0
                 WHERE   FAccountID = '0000000000'  
                and FWebshopID='{0}' and fActivity = 0 AND  FcreateTime BETWEEN CONVERT(DATETIME,'{1}',120) AND CONVERT(DATETIME,'{2}',120)", EscapeSqlLiteral(webshop.WebshopID), EscapeSqlLiteral(sBeginDate), EscapeSqlLiteral(sEndDate));
            MidData.ExecuteSqlByZero(CommonSql);
        }

        /// <summary>
        /// Returns bills to the unmatched state when their account is not tied to orders, or when
        /// they have no account at all.
        /// </summary>
        private static void SaveAlipayRuleA(TaskInfo task, WebShopInfo webshop, string sBeginDate, string sEndDate, bool bTime)
        {
            // Joins the account template. Accounts whose frelatedorder is 0 lose the site order
            // link and the account code, and get status 0.
            string CommonSql = string.Format(
@" UPDATE  t
        SET     fsiteorderid = NULL ,
                faccountid = NULL ,
                fstatus = 0
        FROM    ic_alipaytradebill t
                INNER JOIN IC_WebAccountTemplate s ON t.faccountid = s.faccountid
                                                      AND s.frelatedorder = 0 
       where t.FWebshopID='{0}' and t.fActivity = 0 AND  t.FcreateTime BETWEEN CONVERT(DATETIME,'{1}',120) AND CONVERT(DATETIME,'{2}',120)", EscapeSqlLiteral(webshop.WebshopID), EscapeSqlLiteral(sBeginDate), EscapeSqlLiteral(sEndDate));

            MidData.ExecuteSqlByZero(CommonSql);


            // Runs after the previous reset, so rows just cleared there are caught here as well.
            // ISNULL(x,'') = '' covers NULL and empty values, and under SQL Server padding rules
            // it also covers all-blank values.
            CommonSql = string.Format(
@"   UPDATE  t
                     SET     fsiteorderid = NULL ,
                       fstatus = 0
                     FROM    ic_alipaytradebill t
             WHERE   ISNULL(faccountid, '') = ''   
             and  t.FWebshopID='{0}' and t.fActivity = 0 AND  t.FcreateTime BETWEEN CONVERT(DATETIME,'{1}',120) AND CONVERT(DATETIME,'{2}',120)", EscapeSqlLiteral(webshop.WebshopID), EscapeSqlLiteral(sBeginDate), EscapeSqlLiteral(sEndDate));

            MidData.ExecuteSqlByZero(CommonSql);
        }

        /// <summary>
        /// Seeds t_Account_Reference with template accounts that are in use, then logs how many
        /// were added.
        /// </summary>
        private static void SaveAlipayRuleB(TaskInfo task, WebShopInfo webshop, string sBeginDate, string sEndDate, bool bTime)
        {
            // Candidates are one fixed code plus every account code found in any trade bill, with
            // no webshop or date filter. NOT EXISTS skips accounts already referenced, so repeated
            // runs add only new ones.
            string CommonSql =
@" INSERT  INTO t_Account_Reference
                ( froof ,
                  FRAccountID ,
                  FRAccount ,
                  FAccount  
                )
                SELECT  N'淘宝' ,
                        iwat.FAccountID ,
                        iwat.FAccountName ,
                        0
                FROM    IC_WebAccountTemplate iwat
                WHERE   iwat.FAccountID IN ( SELECT faccountid
                                             FROM   IC_WebAccountTemplate
                                             WHERE  faccountid = 'K000000020'
                                             UNION
                                             SELECT DISTINCT
                                                    faccountid
                                             FROM   IC_AlipayTradeBill t1 (NOLOCK) )
                        AND NOT EXISTS ( SELECT 1
                                         FROM   t_Account_Reference t2
                                         WHERE  t2.FRAccountID = iwat.FAccountID )
                   ";

            // The returned count is written into the log line below as a number.
            int insertCount = MidData.ExecuteSqlByZero(CommonSql);

            // insertCount is an int formatted straight into the SQL, so it needs no quoting, while
            // the shop and task ids are escaped.
            CommonSql = string.Format(
@" INSERT  INTO IC_SynchLog
                ( FCreateTime ,
                  FWebshopID ,
                  FLogDesc ,
                  FTaskId ,
                  FRecordType  
                )
        VALUES  ( GETDATE() ,
                  '{0}' ,
                  N'预制科目：' + CONVERT(NVARCHAR(10), {1}) + N'笔' ,
                  '{2}' ,
                  1  
                 )  ", EscapeSqlLiteral(webshop.WebshopID), insertCount, EscapeSqlLiteral(task.TaskId));
            MidData.ExecuteSqlByZero(CommonSql);
        }

        /// <summary>
        /// Copies a payer id from trade bills into webshop storage rows that have none yet, then
        /// logs the count.
        /// </summary>
        private static void SaveAlipayRuleC(TaskInfo task, WebShopInfo webshop, string sBeginDate, string sEndDate, bool bTime)
        {
            // Not limited to this webshop or date range. When several bills of a shop match,
            // UPDATE ... FROM takes the value from one of them, and which one is not defined.
            string CommonSql =
@"   UPDATE  s1
                                         SET     s1.FAlipayID = s2.FSelfUserID
                                         FROM    IC_WebshopToStorage s1
                                 INNER JOIN IC_AlipayTradeBill s2 ON s1.FWebshopID = s2.FWebShopID
                                                    AND LTRIM(RTRIM(s2.FSelfUserID)) IS NOT NULL
                                                    AND s1.FAlipayID IS NULL  ";
            // Rows that already have FAlipayID are excluded by the IS NULL test, so a second run
            // updates nothing for them.
            int schronized = MidData.ExecuteSql(CommonSql);

            CommonSql = string.Format(
   @" INSERT  INTO IC_SynchLog
                ( FCreateTime ,
                  FWebshopID ,
                  FLogDesc ,
                  FTaskId ,
                  FRecordType  
                )
        VALUES  ( GETDATE() ,
                  '{0}' ,
                  N'网店支付宝ID：' + CONVERT(NVARCHAR(10), {1}) + N'笔' ,
                  '{2}' ,
                  1  
                 )  ", EscapeSqlLiteral(webshop.WebshopID), schronized, EscapeSqlLiteral(task.TaskId));
            MidData.ExecuteSqlByZero(CommonSql);

        }

        /// <summary>
        /// Writes per-account summary counts to the sync log, then one log line per unmatched bill
        /// whose notice fits a configurable rule.
        /// </summary>
        private static void SaveAlipayRuleD(TaskInfo task, WebShopInfo webshop, string sBeginDate, string sEndDate, bool bTime)
        {
            // One log row per account code among status-1 bills in range. The label depends on the
            // code's first letter: 'I', 'K' or any other. With the default null-concatenation
            // setting, a missing template name makes the 'K' and other labels NULL.
            string CommonSql = string.Format(
@" INSERT  INTO IC_SynchLog
                    ( FCreateTime ,
                      FWebshopID ,
                      FLogDesc ,
                      FTaskId ,
                      FRecordType  
                    )
                    SELECT  GETDATE() ,
                            '{0}' ,
                            CASE SUBSTRING(t.FAccountID, 1, 1)
                              WHEN 'I' THEN N'订单应收:'
                              WHEN 'K'
                              THEN N'支付宝费用科目[' + s.FAccountName + ']:'
                              ELSE N'淘宝费用科目[' + s.FAccountName + ']:'
                            END + CONVERT(NVARCHAR(10), COUNT(t.FAccountID))
                            + N'笔' ,
                            '{3}' ,
                            1
                    FROM    IC_AlipayTradeBill t (NOLOCK)
                            LEFT  JOIN IC_WebAccountTemplate s ON t.FAccountID = s.FAccountID
                    WHERE   t.fstatus = 1
                            and t.FWebshopID='{0}' 
                            AND t.FcreateTime BETWEEN CONVERT(DATETIME, '{1}', 120)
                                              AND     CONVERT(DATETIME, '{2}', 120)
                            AND t.FAccountID IS NOT  NULL
                    GROUP BY t.FAccountID ,
                            s.FAccountName
                    ORDER BY t.FAccountID ", EscapeSqlLiteral(webshop.WebshopID), EscapeSqlLiteral(sBeginDate), EscapeSqlLiteral(sEndDate), EscapeSqlLiteral(task.TaskId));
            MidData.ExecuteSqlByZero(CommonSql);

              // Builds a batch that assembles and runs dynamic SQL. The filter fragment comes from
              // a stored procedure, so it can only be spliced in as text.
              StringBuilder sCommonSql=new StringBuilder();
              sCommonSql.AppendLine("DECLARE @strAlipayNoticeRule NVARCHAR(4000),");
              sCommonSql.AppendLine("        @strSql VARCHAR(8000),");
              sCommonSql.AppendLine("        @strTaskID NVARCHAR(510),");
              sCommonSql.AppendLine("        @strWebShopID NVARCHAR(100),");
              sCommonSql.AppendLine("        @sBdate NVARCHAR(40),");
              sCommonSql.AppendLine("        @sEdate NVARCHAR(40)");
              sCommonSql.AppendLine("begin");
              // Values are escaped for the outer literal here. Inside the inner statement,
              // QUOTENAME(x, '''') re-quotes them. QUOTENAME returns NULL for input over 128
              // characters, which would make @strSql NULL.
              sCommonSql.AppendFormat("   set @strTaskID='{0}'", EscapeSqlLiteral(task.TaskId));
              sCommonSql.AppendFormat("   set @strWebShopID='{0}'", EscapeSqlLiteral(webshop.WebshopID));
              sCommonSql.AppendFormat("   set @sBdate='{0}'", EscapeSqlLiteral(sBeginDate));
              sCommonSql.AppendFormat("   set @sEdate='{0}'", EscapeSqlLiteral(sEndDate));
              // The fragment returned in @strAlipayNoticeRule is appended verbatim after the
              // length test, so it has to begin with a connective such as AND.
              sCommonSql.AppendLine("     EXEC getstrAlipayNoticeRule @strAlipayNoticeRule OUTPUT  ");
              sCommonSql.AppendLine("     SET @strSql = 'INSERT INTO IC_SynchLog(FCreateTime,FWebshopID,FLogDesc,FTaskId,FRecordType) ' ");
              sCommonSql.AppendLine("     SET @strSql = @strSql+ 'SELECT GETDATE() AS  FCreateTime, t1.FWebshopID,  ' ");
              sCommonSql.AppendLine("     SET @strSql = @strSql + '''请检查该费用是否与网上订单有关，如果相关请联系金蝶：''' + '+' + 't1.FAlipayNotice as FLogDesc,  ' ");
              // Each matching bill gets a log row whose description is a fixed prompt text
              // followed by the bill's notice.
              sCommonSql.AppendLine("     SET @strSql = @strSql + QUOTENAME(@strTaskID, '''')    + ' as FTaskId , 1 as FRecordType FROM   IC_AlipayTradeBill t1 (NOLOCK) '    ");
              sCommonSql.AppendLine("     SET @strSql = @strSql  + 'WHERE   t1.FStatus = 0  AND len(t1.FAlipayNotice)>0   '   + @strAlipayNoticeRule   ");
              // Limits the dynamic query to this shop, inactive rows and the date window, with
              // each value wrapped in quotes by QUOTENAME.
              sCommonSql.AppendLine("     SET @strSql = @strSql  + ' and    t1.FWebshopID='+ QUOTENAME(@strWebShopID, '''') +' and t1.fActivity = 0  AND t1.FcreateTime BETWEEN CONVERT(DATETIME,'+ QUOTENAME(@sBdate, '''')+', 120)  AND  CONVERT(DATETIME,'+ QUOTENAME( @sEdate, '''')+', 120)'");
              sCommonSql.AppendLine("     EXEC(@strSql);");
              sCommonSql.AppendLine("end ");


              CommonSql = sCommonSql.ToString();
            MidData.ExecuteSqlByZero(CommonSql);

        }

        /// <summary>
        /// Activates inactive status-1 bills in range whose site order id also appears on an active
        /// INAMOUNT bill in the same shop and range.
        /// </summary>
        private static void SaveAlipayRuleE(TaskInfo task, WebShopInfo webshop, string sBeginDate, string sEndDate, bool bTime)
        {

            // The subquery and the outer filter use the same shop and date window. Only rows with
            // fActivity = 0 flip to 1, so repeated runs are idempotent.
            string CommonSql = string.Format(
@"  UPDATE  t
                            SET     t.fActivity = 1
                        FROM    ic_alipaytradebill t
        WHERE   t.FSiteorderID IN (
        SELECT  FSiteorderID
        FROM    ic_alipaytradebill (NOLOCK)
        WHERE   faccountid = 'INAMOUNT'
                AND FWebshopID = '{0}'
                AND fActivity = 1
                AND FStatus = 1
                AND FcreateTime BETWEEN CONVERT(DATETIME, '{1}', 120)
                                AND     CONVERT(DATETIME, '{2}', 120) )
        AND t.FStatus = 1
        AND t.FWebshopID = '{0}'
        AND t.fActivity = 0
        AND t.FcreateTime BETWEEN CONVERT(DATETIME, '{1}', 120)
                          AND     CONVERT(DATETIME, '{2}', 120)", EscapeSqlLiteral(webshop.WebshopID), EscapeSqlLiteral(sBeginDate), EscapeSqlLiteral(sEndDate));
            MidData.ExecuteSqlByZero(CommonSql);
        }

        /// <summary>
        /// Queues an auto-check task row with a fresh GUID as its id, status 0 and the current
        /// time.
        /// </summary>
        public static void InsertSyncCheckTask(string Fids, string WebshopID)
        {
            StringBuilder sCommonSql = new StringBuilder();
            sCommonSql.AppendLine("insert into IC_AutoCheckTask (FTaskId,FTaskName,FStatus,FRefreshTime,FWebShopID)");
            // The id string is stored as FTaskName after quote escaping, and the GUID is generated
            // per call, so each call creates a new row.
            sCommonSql.AppendLine(string.Format("values ('{0}','{1}',0,GETDATE(),'{2}')", Guid.NewGuid().ToString(), EscapeSqlLiteral(string.Join(",", new string[] { Fids })), EscapeSqlLiteral(WebshopID)));
            MidData.ExecuteSql(sCommonSql.ToString());
        }

        /// <summary>
        /// Runs p_CheckWebOrder for the given ids and user and returns the FID column of its result
        /// as strings.
        /// </summary>
        public static List<string> CheckWebOrders(string Fids, int UsrId)
        {
            string CommonSql = string.Format(@"exec p_CheckWebOrder '{0}',{1}", EscapeSqlLiteral(Fids), UsrId);

            DataTable table = MidData.ExecuteDt(CommonSql);

            // Field<Int32> throws on DBNull, so every returned row must carry a non-null integer
            // FID. An empty result gives an empty list.
            return table.AsEnumerable().Select(r => r.Field<Int32>("FID").ToString()).ToList();
        }

        private static Parser parser = new Parser();
        private static object obj = new object();
        /// <summary>
        /// Captures a brace-enclosed run of one or more non-'}' characters. For example, "a{xy}b"
        /// yields "{xy}", and "{}" does not match.
        /// </summary>
        private static Regex logisticsRegex = new Regex("(\\{[^\\}]+\\})");

    }
}
