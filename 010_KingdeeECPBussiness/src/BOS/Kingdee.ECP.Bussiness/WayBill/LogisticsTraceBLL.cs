/*
 * Fetches courier tracking for a set of web sales orders and stores it in the database.
 * GetLogisticsTraceInfo reads the secret key, the request URL and the order rows, checks each
 * order, and calls DoRequest. DoRequest posts to the tracking service and appends rows to two
 * in-memory tables held as fields. SaveTraceInfo then copies both tables into temp tables on one
 * connection and, in a single transaction, replaces the trace lines and upserts one state row per
 * order. The constructor must build those tables first, because their names also become the temp
 * table names. The result is a '|'-separated list of per-order problems, and it is empty when
 * every order succeeded.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using Kingdee.ECP.SQLServerDAL;
using Newtonsoft.Json;
using System.Web;
using Newtonsoft.Json.Linq;
using Kingdee.Utilities;
using Kingdee.ECP.LogFactory;
using Kingdee.Order100.SDK.Unit;

namespace Kingdee.ECP.Bussiness.WayBill
{
    /// <summary>
    /// 物流流转跟踪
    /// </summary>
    public class LogisticsTraceBLL
    {
        #region 变量
        /// <summary>
        /// Both names end in the same per-instance suffix, and SaveTraceInfo turns them into temp
        /// table names by prefixing '#'.
        /// </summary>
        private string traceTableName;
        private string orderTableName;
        /// <summary>
        /// 查询URL
        /// </summary>
        private string requestURL;
        #region 创建临时表
        /// <summary>
        /// {0} and {1} take traceTableName and orderTableName. Each table is dropped first if it
        /// already exists in this session, so running the script again on one connection does not
        /// fail. The column order must match the DataTables built in CreateDataTable, because the
        /// bulk copy maps columns by position.
        /// </summary>
        private const string CreateSQL = @"---创建临时表
IF OBJECT_ID(N'tempdb..#{0}', N'U') IS NOT NULL
    DROP TABLE #{0}

CREATE TABLE #{0}
(
	FID INT NOT NULL,
	FTraceTime DATETIME NOT NULL,
	FContext NVARCHAR(500) NOT NULL    
)

IF OBJECT_ID(N'tempdb..#{1}', N'U') IS NOT NULL
    DROP TABLE #{1}

CREATE TABLE #{1}
(
	FID INT NOT NULL PRIMARY KEY,
	FOrderID NVARCHAR(40) NOT NULL,
	FCreateDate DATETIME NOT NULL,
    FLogisticsState INT NOT NULL
)";
        #endregion
        #region 更新语句
        /// <summary>
        /// Runs after both temp tables are filled. Existing trace lines of every FID in the batch
        /// are deleted first, so the NOT EXISTS filter then passes every temp row, and each order
        /// in the batch keeps only the lines of its latest reply. State rows are upserted: matching
        /// FIDs get the new state, and the others are inserted with empty lot and serial numbers.
        /// </summary>
        private const string UpdateSQL = @"---删除快递100跟踪信息
DELETE t1
FROM IC_LogisticsTraceInfo t1
INNER JOIN #{0} t2 ON t1.FID = t2.FID

---新增快递100跟踪信息
INSERT INTO IC_LogisticsTraceInfo(FID,FTraceTime,FContext)
SELECT FID,FTraceTime,FContext
FROM #{0} t1 WHERE NOT EXISTS (SELECT 1 FROM IC_LogisticsTraceInfo WHERE FID = t1.FID)

UPDATE t1
SET t1.FLogisticsState = t2.FLogisticsState
FROM IC_Web2ERPOrdersEx t1
INNER JOIN #{1} t2 ON t1.FID = t2.FID

---新增状态信息
INSERT INTO IC_Web2ERPOrdersEx(FID,FOrderID,FLotNumber,FSerialNumber,FCreateDate,FLogisticsState)
SELECT FID,FOrderID,'','',FCreateDate,FLogisticsState
FROM #{1} t1 WHERE NOT EXISTS (SELECT 1 FROM IC_Web2ERPOrdersEx WHERE FID = t1.FID)

---删除临时表
DROP TABLE #{0}
DROP TABLE #{1}";
        #endregion
        #endregion
        #region 构造函数
        public LogisticsTraceBLL()
        {
            // Must run before any request, since DoRequest and SaveTraceInfo rely on both tables
            // and their names.
            this.CreateDataTable();
        }
        #endregion
        #region 获取快递100物流流转信息
        /// <summary>
        /// 获取物流流转信息
        /// </summary>
        /// <param name="lstFID">Web销售订单内码集合</param>
        /// <returns>查询返回值</returns>
        public string GetLogisticsTraceInfo(List<string> lstFID)
        {
            // Early returns keep their trailing '|', unlike the assembled result at the end.
            if (lstFID == null || lstFID.Count == 0)
                return "未取得对应的订单信息！|";
            //1、获取调用秘钥
            string key = SendGoodDAL.GetECSystemProfileValue("Kuaidi100SecretKey");
            if (string.IsNullOrEmpty(key))
                return "未设置快递查询接口秘钥！|";

            DataTable dtOrder = SendGoodDAL.GetWebOrderForQueryLogistics(lstFID);
            if (dtOrder == null || dtOrder.Rows.Count == 0)
                return "未取得对应的订单信息！|";

            //2、验证物流数据
            StringBuilder sb = new StringBuilder();
            LogManager.GetLogger().Write("开始获取物流流转信息");
            // Kept in a field because DoRequest reads it for every order.
            requestURL = SendGoodDAL.GetECSystemProfileValue("Kuaidi100URL");
            if (string.IsNullOrEmpty(requestURL)) return "查询接口请求地址为空！|";

            // An order that fails a check is skipped with a message, and the rest are queried one
            // at a time.
            foreach (DataRow dr in dtOrder.Rows)
            {
                string orderId = Convert.ToString(dr["FOrderID"]);
                int logisticsID = Convert.ToInt32(dr["FLogisticsID"]);
                // A courier ID of 0 counts as no courier set.
                if (logisticsID == 0)
                {
                    sb.AppendFormat("{0}，未填写物流公司！|", orderId);
                    continue;
                }

                string logisticsOrder = Convert.ToString(dr["FLogisticsOrder"]);
                if (string.IsNullOrEmpty(logisticsOrder))
                {
                    sb.AppendFormat("{0}，物流单号为空！|", orderId);
                    continue;
                }

                // FKDNumber is the courier code sent to the service, and an empty value means the
                // courier has no code there.
                string com = Convert.ToString(dr["FKDNumber"]);
                if (string.IsNullOrEmpty(com))
                {
                    sb.AppendFormat("{0}，暂不支持物流公司【{1}】！|", orderId,dr["FName"]);
                    continue;
                }

                //3、进行物流请求
                string msg = DoRequest(Convert.ToInt32(dr["FID"]), orderId, key, com, logisticsOrder);
                // DoRequest returns null on success and otherwise the reason.
                if (!string.IsNullOrEmpty(msg))
                    sb.AppendFormat("{0}，获取快递单状态失败：{1}！|", orderId, msg);
            }
            // Saving happens only when at least one trace line was collected, so state rows
            // gathered without any trace line are not written in that case.
            dtOrder.Dispose();

            //4、保存数据
            if (dtLogistics.Rows.Count > 0)
                SaveTraceInfo();
            
            //5、返回查询结果
            if (sb.Length > 0)
                sb.Remove(sb.Length - 1, 1);

            LogManager.GetLogger().Write("获取物流流转信息完成");
            // Example: failures for orders A and B give "A，…！|B，…！", because the last '|' has been
            // removed.
            return sb.ToString();
        }
        /// <summary>
        /// 执行物流查询处理
        /// </summary>
        /// <param name="FID">销售订单内码</param>
        /// <param name="orderID">Web销售订单号</param>
        /// <param name="key">秘钥</param>
        /// <param name="com">物流公司编码</param>
        /// <param name="nu">物流单号</param>
        /// <returns>查询返回值</returns>
        private string DoRequest(int FID,string orderID,string key,string com,string nu)
        {
            //3、执行物流流转信息
            try
            {
                // Form fields: id carries the key, com the courier code and nu the waybill number,
                // while show, muti and order are sent as fixed values.
                Dictionary<string, string> reqParas = new Dictionary<string, string>();
                reqParas.Add("id", key);
                reqParas.Add("com", com);
                reqParas.Add("nu", nu);
                reqParas.Add("show", "0");
                reqParas.Add("muti", "1");
                reqParas.Add("order", "asc");
                string resultJson = WebUtils.DoPost(requestURL, reqParas);
                
                //4、解析JSON返回值
                JObject jsonObj = JsonConvert.DeserializeObject<JObject>(resultJson);
                // Status 0 and status 2 are reported as text, and any other status is treated as
                // success and parsed.
                string status = Convert.ToString(jsonObj["status"]);
                if (status == "0") return "物流单暂无结果";
                if (status == "2") return "接口出现异常";

                //5、添加物流状态记录
                DataRow drState = dtWebOrderEx.NewRow();
                drState["FID"] = FID;
                drState["FOrderID"] = orderID;
                drState["FCreateDate"] = DateTime.Now;
                // The state text is converted to the int column on assignment, so a non-numeric
                // value throws and ends in the catch.
                drState["FLogisticsState"]= Convert.ToString(jsonObj["state"]);
                dtWebOrderEx.Rows.Add(drState);

                //6、添加物流跟踪记录
                JArray dataArr = jsonObj["data"] as JArray;
                foreach (JToken jt in dataArr)
                {
                    // The time text is parsed with the current culture's date rules.
                    DateTime traceTime = Convert.ToDateTime(Convert.ToString(jt["time"]));
                    string context = Convert.ToString(jt["context"]);
                    DataRow dr = dtLogistics.NewRow();
                    dr["FID"] = FID;
                    dr["FTraceTime"] = traceTime;
                    dr["FContext"] = context;
                    dtLogistics.Rows.Add(dr);
                }

                return null;
            }
            catch (Exception ex)
            {
                // Any exception, whether from the post, the JSON parse or a missing data array, is
                // returned as text so the caller's loop moves on to the next order.
                return ex.Message;
            }
        }
        #endregion
        #region 变量表结构
        /// <summary>
        /// 创建数据表
        /// </summary>
        private void CreateDataTable()
        {
            // Removing the dashes leaves 32 hex digits, giving both table names a shared suffix
            // that works inside an unquoted temp table name.
            string tmpKey = Guid.NewGuid().ToString().Replace("-", "");
            traceTableName = "IC_LogisticsTraceInfo" + tmpKey;
            dtLogistics = new DataTable(traceTableName);
            dtLogistics.Columns.Add("FID", typeof(int));
            dtLogistics.Columns.Add("FTraceTime", typeof(DateTime));
            dtLogistics.Columns.Add("FContext", typeof(string));

            orderTableName = "IC_Web2ERPOrdersEx" + tmpKey;
            dtWebOrderEx = new DataTable(orderTableName);
            dtWebOrderEx.Columns.Add("FID", typeof(int));
            dtWebOrderEx.Columns.Add("FOrderID", typeof(string));
            dtWebOrderEx.Columns.Add("FCreateDate", typeof(DateTime));
            dtWebOrderEx.Columns.Add("FLogisticsState", typeof(int));
        }
        #endregion
        /// <summary>
        /// 物流流转跟踪
        /// </summary>
        private DataTable dtLogistics;
        /// <summary>
        /// 物流状态数据
        /// </summary>
        private DataTable dtWebOrderEx;
        /// <summary>
        /// 保存数据
        /// </summary>
        private void SaveTraceInfo()
        {
            // Temp tables exist only on the connection that made them, so creation, bulk copy and
            // the merge script all run on this connection within one transaction.
            using (SqlConnection cnn = new SqlConnection(MidData.GetSqlConnection()))
            {
                if (cnn.State == System.Data.ConnectionState.Closed)
                    cnn.Open();
                using (SqlTransaction tran = cnn.BeginTransaction())
                {
                    SqlCommand cmd = cnn.CreateCommand();
                    cmd.CommandTimeout = 180;
                    cmd.Transaction = tran;
                    try
                    {
                        //1.创建临时表SQL
                        cmd.CommandText = string.Format(CreateSQL, traceTableName, orderTableName);
                        cmd.ExecuteNonQuery();

                        //2.插入临时表数据                    
                        InsertData(cnn, tran, dtLogistics);
                        InsertData(cnn, tran, dtWebOrderEx);

                        //3.执行merge语句
                        cmd.CommandText = string.Format(UpdateSQL, traceTableName, orderTableName);
                        cmd.ExecuteNonQuery();

                        // The tables are disposed only after a successful commit.
                        tran.Commit();
                        dtLogistics.Dispose();
                        dtWebOrderEx.Dispose();
                    }
                    catch (Exception ex)
                    {
                        // On any failure every step is rolled back, and the error is logged and
                        // rethrown to the caller of GetLogisticsTraceInfo.
                        tran.Rollback();
                        LogManager.GetLogger().Write("KuaidiTraceBLL.SaveTraceInfo 异常：" + ex.Message);
                        throw ex;
                    }
                }
            }
        }
        /// <summary>
        /// 把数据写入到临时表
        /// </summary>
        /// <param name="cnn">数据库链接</param>
        /// <param name="tran">事务</param>
        /// <param name="dt">数据表</param>
        private void InsertData(SqlConnection cnn, SqlTransaction tran, DataTable dt)
        {
            //3、以bulk插入批量数据
            SqlBulkCopy bulkCopy = new SqlBulkCopy(cnn,
                SqlBulkCopyOptions.CheckConstraints,
                tran);
           
            // The destination is the session temp table made by CreateSQL, and with no
            // ColumnMappings the columns are matched by position.
            bulkCopy.DestinationTableName = "#" + dt.TableName;
            bulkCopy.BulkCopyTimeout = 300;
            bulkCopy.NotifyAfter = 100;
            // A duplicate FID in dtWebOrderEx breaks the temp table's primary key and fails the
            // whole save.
            bulkCopy.WriteToServer(dt);
        }
    }
}
