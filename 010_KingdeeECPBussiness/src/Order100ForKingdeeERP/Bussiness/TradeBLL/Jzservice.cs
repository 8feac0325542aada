/*
 * Handles service-partner data for orders that carry a service flag, through the Order100 SDK.
 * Getjzservice loads the orders for an FID, asks the platform for each order's partners, and
 * stores them. Install partners go to IC_OrderJzserviceInfo, and logistics-type partners go to
 * IC_OrderJzserviceLogInfo, registering unknown codes in IC_Logistics. ConfrimLogisticsOrder reads
 * the stored partner and logistics data for an order and builds three JSON strings from it. It
 * then sends the consignment through OrderJzwithinsConsign and returns either "0" for not
 * applicable, an error text, or "OK:". Both methods reassign the shared m_WebShopInfo from the
 * order row's FWebshopID before calling the SDK.
 */
using Kingdee.ECP.KODataConverter;

namespace Kingdee.ECP.Bussiness
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Kingdee.ECP.Model;
    using Kingdee.ECP.ILogger;
    using System.Data;
    using Kingdee.ECP.LogFactory;
    using Kingdee.ECP.SDKInterface;
    using Kingdee.ECP.SQLServerDAL;
    using Kingdee.ECP.KOSDKFacade;
    using Kingdee.Order100.SDK.Client;
    using Kingdee.Order100.SDK;
    using Kingdee.Order100.SDK.Response;
    public class Jzservice
    {
        /// <summary>
        /// Collects the failures of the last Getjzservice run as repeated "tid-message|" entries.
        /// It is overwritten at the end of every run, and left empty when all orders succeed.
        /// </summary>
        private string jzserviceWayBillMsg = "";
        /// <summary>
        /// Reassigned for each order and each confirmation. It only holds the shop of the most
        /// recent SDK call.
        /// </summary>
        private WebShopInfo m_WebShopInfo;
        /// <summary>
        /// One SDK client is created per instance and reused for every call.
        /// </summary>
        private readonly KOOrder _sdkClient;
        public string JzserviceWayBillMsg
        {
            get { return jzserviceWayBillMsg; }
            set { jzserviceWayBillMsg = value; }
        }

        public Jzservice()
        {
            _sdkClient = new KOOrder();
        }

        private static string SqlText(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// 获取家装服务商
        /// </summary>
        /// <param name="fid"></param>
        public void Getjzservice(string fid)
        {
            // Only orders with a non-empty FSiteOrderID are processed. The logistics table is
            // loaded once and filtered in memory for each partner.
            DataTable jzsdt = JzserviceDAL.GetJzserviceInfobyFID(fid);
            DataTable dtLogs = JzserviceDAL.GetLogistics();
            if (jzsdt.Rows.Count == 0)
            {
                return;
            }
            StringBuilder errorInfo = new StringBuilder();
            StringBuilder strSQL = new StringBuilder();
            OrderJZpartnerQueryResponse response;
            DataTable dt=null;
            string sTid = "";
            string orderFID = "";
            foreach (DataRow dr in jzsdt.Rows)
            {
                if (Convert.ToString(dr["FSiteOrderID"].ToString()) != "")
                { 
                    sTid = Convert.ToString(dr["FSiteOrderID"].ToString());
                    orderFID = Convert.ToString(dr["FID"].ToString());
                    // Clears the batch per order, so each order's statements are executed on their
                    // own. A failure on one order does not discard another order's writes.
                    strSQL.Remove(0, strSQL.Length);
                    m_WebShopInfo = TaoBaoDAL.GetWebshopToStorages(Convert.ToString(dr["FWebshopID"].ToString()));
                    try
                    {
                        response = _sdkClient.OrderJZpartner(m_WebShopInfo, sTid, "");
                        // Three outcomes: IsError records SubErrMsg, an IsSuccess of the string
                        // "True" stores the partners, and anything else records ResultInfo.
                        if (response.IsError)
                        {
                            errorInfo.AppendFormat("{0}-{1}|", sTid, response.SubErrMsg);
                        }
                        else if (response.IsSuccess == "True")
                        {
                            foreach (var item in response.InstallList)
                            {
                                strSQL.AppendLine();
                              // Delete-then-insert on FID and FTpCode means that rerunning an
                              // order replaces its partner rows rather than duplicating them.
                              strSQL.AppendFormat(" DELETE IC_OrderJzserviceInfo where FID ={0} and FTpCode='{1}'", orderFID, SqlText(item.TpCode));
                                strSQL.Append(" insert IC_OrderJzserviceInfo (FID,FTpCode ,FTpName ,FIsVirtualTp ,FServiceType  )");
                                // IsVirtualTp is compared with the text "True". Any other value is
                                // stored as 0.
                                if (item.IsVirtualTp == "True")
                                {
                                    strSQL.AppendFormat(" values({0},'{1}','{2}',{3},{4})", orderFID, SqlText(item.TpCode), SqlText(item.TpName), 1, item.ServiceType);
                                }
                                else
                                {
                                    strSQL.AppendFormat(" values({0},'{1}','{2}',{3},{4})", orderFID, SqlText(item.TpCode), SqlText(item.TpName), 0, item.ServiceType);
                                }
                            }
                            foreach (var item in response.ServerList)
                            {
                                strSQL.AppendLine();
                                // A code with a ';' after its first character is split, and its
                                // first segment is looked up as a logistics number. For example,
                                // "ABC;77" looks up FNumber 'ABC'. A code starting with ';' has
                                // IndexOf 0 and takes the plain branch.
                                if (item.TpCode.IndexOf(";") > 0)
                                {
                                    string[] tmp = item.TpCode.Split(';');
                                    // Doubling quotes also suits the DataView filter syntax, which
                                    // escapes quotes the same way.
                                    dtLogs.DefaultView.RowFilter = string.Format("FNumber='{0}'", SqlText(tmp[0]));
                                    dt = dtLogs.DefaultView.ToTable();
                                    // The first segment is unknown locally. The full code is
                                    // registered in IC_Logistics if the database lacks it, and the
                                    // full code is stored as both FTpCode and FJZNumber.
                                    if (dt.Rows.Count == 0)
                                    {
                                        strSQL.AppendFormat(" if not  EXISTS (select 1 from IC_Logistics where FNumber ='{0}')", SqlText(item.TpCode));
                                        strSQL.Append("BEGIN");
                                        strSQL.Append("      insert IC_Logistics(FNumber,FName,FName_Cht,FName_En,FHelpCode,FWebShopType)");
                                        strSQL.AppendFormat("      values ('{0}','{1}','{2}','{3}','{4}',1)", SqlText(item.TpCode), SqlText(item.TpName), SqlText(item.TpName), "", SqlText(item.TpCode));
                                        strSQL.Append("END");
                                        strSQL.AppendFormat(" DELETE IC_OrderJzserviceLogInfo where FID ={0} and FTpCode='{1}'", orderFID, SqlText(item.TpCode));
                                        strSQL.Append(" insert IC_OrderJzserviceLogInfo (FID,FTpCode ,FTpName ,FIsVirtualTp ,FServiceType,FJZNumber )");
                                        if (item.IsVirtualTp == "True")
                                        {
                                            strSQL.AppendFormat(" values({0},'{1}','{2}',{3},{4},'{5}')", orderFID, SqlText(item.TpCode), SqlText(item.TpName), 1, item.ServiceType, SqlText(item.TpCode));
                                        }
                                        else
                                        {
                                            strSQL.AppendFormat(" values({0},'{1}','{2}',{3},{4},'{5}')", orderFID, SqlText(item.TpCode), SqlText(item.TpName), 0, item.ServiceType, SqlText(item.TpCode));
                                        }
                                    }
                                    else
                                    {                                       
                                        // The first segment is a known company. It becomes
                                        // FTpCode, while FJZNumber keeps the full code.
                                        // ConfrimLogisticsOrder later prefers FJZNumber as
                                        // tp_code.
                                        strSQL.AppendFormat(" DELETE IC_OrderJzserviceLogInfo where FID ={0} and FTpCode='{1}'", orderFID, SqlText(tmp[0]));

                                        strSQL.Append(" insert IC_OrderJzserviceLogInfo (FID,FTpCode ,FTpName ,FIsVirtualTp ,FServiceType,FJZNumber )");
                                        if (item.IsVirtualTp == "True")
                                        {
                                            strSQL.AppendFormat(" values({0},'{1}','{2}',{3},{4},'{5}')", orderFID, SqlText(tmp[0]), SqlText(item.TpName), 1, item.ServiceType, SqlText(item.TpCode));
                                        }
                                        else
                                        {
                                            strSQL.AppendFormat(" values({0},'{1}','{2}',{3},{4},'{5}')", orderFID, SqlText(tmp[0]), SqlText(item.TpName), 0, item.ServiceType, SqlText(item.TpCode));
                                        }
                                    }
                                }
                                else
                                {                                   
                                    // For a code without a separator, the code is stored unchanged
                                    // and registered in IC_Logistics when no row with that FNumber
                                    // exists.
                                    strSQL.AppendFormat(" DELETE IC_OrderJzserviceLogInfo where FID ={0} and FTpCode='{1}'",orderFID, SqlText(item.TpCode));

                                    strSQL.Append(" insert IC_OrderJzserviceLogInfo (FID,FTpCode ,FTpName ,FIsVirtualTp ,FServiceType,FJZNumber)");
                                    if (item.IsVirtualTp == "True")
                                    {
                                        strSQL.AppendFormat(" values({0},'{1}','{2}',{3},{4},'{5}')", orderFID, SqlText(item.TpCode), SqlText(item.TpName), 1, item.ServiceType, SqlText(item.TpCode));
                                    }
                                    else
                                    { strSQL.AppendFormat(" values({0},'{1}','{2}',{3},{4},'{5}')", orderFID, SqlText(item.TpCode), SqlText(item.TpName), 0, item.ServiceType, SqlText(item.TpCode)); }
                                    strSQL.AppendFormat(" if not  EXISTS (select 1 from IC_Logistics where FNumber ='{0}')", SqlText(item.TpCode));
                                    strSQL.Append("BEGIN");
                                    strSQL.Append("      insert IC_Logistics(FNumber,FName,FName_Cht,FName_En,FHelpCode,FWebShopType)");
                                    strSQL.AppendFormat("      values ('{0}','{1}','{2}','{3}','{4}',1)", SqlText(item.TpCode), SqlText(item.TpName), SqlText(item.TpName), "", SqlText(item.TpCode));
                                    strSQL.Append("END");
                                }
                            }
                            // Each partner item adds a line break, so any returned item triggers
                            // execution. Two empty lists run nothing.
                            if (strSQL.ToString().Length>0)
                            { MidData.ExecuteSql(strSQL.ToString()); }
                        }
                        else
                        {
                            errorInfo.AppendFormat("{0}-{1}|", sTid, response.ResultInfo);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from the SDK call or the SQL are recorded against this tid,
                        // and the loop moves on to the next order.
                        errorInfo.AppendFormat("{0}-获取家装服务商列表出错，原因可能为：{1}|", sTid, ex.Message);
                    }
                }        
            }
            jzserviceWayBillMsg = errorInfo.ToString();
        }

        /// <summary>
        /// Returns "0" without calling the platform when strOrderID is empty, strJZ is not "Y", no
        /// row is found, or the row is not flagged "Y". Other failures come back as message text.
        /// Only the first row of entryTable is used.
        /// </summary>
        public string ConfrimLogisticsOrder(TaskInfo task, bool isSplit, String childOrderIDs, String strWebshopID, String strOrderID, String strExpressCompanyID, String strExpressNo, int lFID, string strJZ="")
        {
            if (strOrderID == "" || strJZ != "Y")
            {
                return "0";
            }
            string returnMsg = "0";
            DataTable entryTable = JzserviceDAL.GetOrderJzwithinsConsig(lFID);
            if (entryTable == null || entryTable.Rows.Count == 0)
            { return returnMsg; }
            DataRow dr = entryTable.Rows[0];
            var FID = Convert.ToInt32(dr["FID"]);
            string SWEBSHOPID = Convert.ToString(dr["FWebshopID"]);
            string IS_JZSERVICE_ORDER = Convert.ToString(dr["FIs_jzservice_order"]);
            //服务商物流信息******************************
            string TP_CODE = Convert.ToString(dr["FTpCode"]);
            string TP_NAME = Convert.ToString(dr["FTpName"]);
            string FSERVICE_TYPE_FWZ = Convert.ToString(dr["FServiceType"]);
            Boolean F_IS_VIRTUALTP_FWZ = Convert.ToBoolean(dr["FIsVirtualTp"]);
            //服务商物流信息******************************
            //物流公司*****************************************
            string FTpLogCode = Convert.ToString(dr["FJZNumber"]);
            // The stored FJZNumber (the full partner code) takes priority. FTpLogCode is the
            // fallback when it is empty.
            if(FTpLogCode==""){FTpLogCode = Convert.ToString(dr["FTpLogCode"]);}
            string FTpLogName = Convert.ToString(dr["FTpLogName"]);
            string SERVICE_TYPE_WLGS = Convert.ToString(dr["FServiceTypeLog"]);
            Boolean IS_VIRTUALTP_WLFS = Convert.ToBoolean(dr["FIsVirtualTpLog"]);            
            //物流公司*****************************************

            string COMPANY_NAME_WLGS = Convert.ToString(dr["FCompanyName"]);
            string TELEPHONE_WLGS = Convert.ToString(dr["FTelephone"]);
            string MOBILE_WLGS = Convert.ToString(dr["FMobile"]);
            // The consign time is the local clock at call time, in yyyy-MM-dd HH:mm:ss format.
            string JZ_CONSIGN_TIME = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            if (IS_JZSERVICE_ORDER!="Y")
            { return returnMsg; }
            // Both checks run before any JSON is built, so a missing logistics ID or waybill
            // number returns a message without calling the SDK.
            if (Convert.ToInt32(dr["FLogisticsID"])==0)
            {
                return "未填写物流公司!";
            }
            if (String.IsNullOrEmpty(strExpressNo))
            {
                return "物流单号为空!";
            }
            var sb = new StringBuilder();
            


            string tmsPartner = "";
            string insPartner = "";
            string jzConsignArgs = "";

            Boolean hask = false;
            string companyid = FTpLogCode;

            // The logistics partner JSON has the form
            // {"tp_code":"ABC","tp_name":"X","service_type":1,"is_virtual_tp":true}. service_type
            // is written unquoted, and is_virtual_tp is the stored boolean text in lower case,
            // e.g. True becomes true.
            sb.Append("{");
            sb.AppendFormat("\"tp_code\":\"{0}\",", companyid);
            sb.AppendFormat("\"tp_name\":\"{0}\",", FTpLogName);
            sb.AppendFormat("\"service_type\":{0},", SERVICE_TYPE_WLGS);
            sb.AppendFormat("\"is_virtual_tp\":{0}", Convert.ToString(dr["FIsVirtualTpLog"]).ToLower());
            sb.Append("}");
            tmsPartner = sb.ToString();
            sb.Remove(0, sb.Length);
            // When there is no install partner, insPartner stays empty. The builder still opens
            // the consign-argument object, so both branches continue with the same "{" prefix.
            if (Convert.ToString(dr["FTpCode"])=="")
            { insPartner = ""; sb.Append("{"); }
            else
            {
                sb.Append("{");
                sb.AppendFormat("\"tp_code\":\"{0}\",", TP_CODE);
                sb.AppendFormat("\"tp_name\":\"{0}\",", TP_NAME);
                sb.AppendFormat("\"service_type\":{0},", FSERVICE_TYPE_FWZ);
                sb.AppendFormat("\"is_virtual_tp\":{0}", Convert.ToString(dr["FIsVirtualTp"]).ToLower());
                sb.Append("}");
                insPartner = sb.ToString();
                sb.Remove(0, sb.Length);
                sb.Append("{");
            }
            sb.AppendFormat("\"mail_no\":\"{0}\"", strExpressNo);
            // hask is always true at this point, so the comma before the zy_ fields is always
            // written.
            hask = true;
            // A virtual logistics partner also gets zy_ fields for the self-delivered shipment.
            // The telephone is preferred over the mobile number, and having neither returns a
            // message before the SDK call. Example:
            // {"mail_no":"123","zy_mail_no":"123","zy_company":"X","zy_phone_number":"555","zy_consign_time":"…"}.
            if (IS_VIRTUALTP_WLFS)
            {
                if (hask) { sb.Append(","); }
                sb.AppendFormat("\"zy_mail_no\":\"{0}\",", strExpressNo);
                sb.AppendFormat("\"zy_company\":\"{0}\",", FTpLogName);
                if (TELEPHONE_WLGS == "" && MOBILE_WLGS == "")
                { return "物流公司电话为空!"; }
                if (TELEPHONE_WLGS != "")
                { sb.AppendFormat("\"zy_phone_number\":\"{0}\",", TELEPHONE_WLGS); }
                else
                { sb.AppendFormat("\"zy_phone_number\":\"{0}\",", MOBILE_WLGS); }
                sb.AppendFormat("\"zy_consign_time\":\"{0}\"", JZ_CONSIGN_TIME);
            }
            sb.Append("}");
            jzConsignArgs = sb.ToString();

            // The shop comes from the order row's FWebshopID, not from the strWebshopID parameter.
            m_WebShopInfo = TaoBaoDAL.GetWebshopToStorages(Convert.ToString(dr["FWebshopID"].ToString()));

            // The request is logged before the call, so its arguments are recorded even if the
            // call throws.
            LogManager.GetLogger().FlowRecord(task, m_WebShopInfo, RecordType.Normal, string.Empty,
                  string.Format("家装服务订单：开始上传OrderJzwithinsConsign:strOrderID={0},strExpressCompanyID={1},strExpressNo={2},TmsPartner={3},InsPartner={4},JZConsignArgs={5}",
                  strOrderID, strExpressCompanyID, strExpressNo, tmsPartner, insPartner, jzConsignArgs));

            try
            {
                LogisticsOfflineSendResponse output = _sdkClient.OrderJzwithinsConsign(m_WebShopInfo, strOrderID, tmsPartner, insPartner, jzConsignArgs);
                // A null response is reported as text instead of being dereferenced.
                if (output == null)
                {
                    returnMsg = "家装发货无响应";
                    return returnMsg;
                }
                string error = string.Empty;
                if (!output.IsError)
                {
                    LogManager.GetLogger().FlowRecord(task, m_WebShopInfo, RecordType.Normal, string.Empty,
                        string.Format("家装服务订单：完成上传SendOffline:strOrderID={0},strExpressCompanyID={1},strExpressNo={2},TmsPartner={3},InsPartner={4},body={5}",
                        strOrderID, strExpressCompanyID, strExpressNo, tmsPartner, insPartner, ""));
                    // Callers receive "OK:" on success. On failure they get ErrMsg and SubErrMsg
                    // wrapped in a message.
                    error = "OK:";
                }
                else
                {
                    error = string.Format("家装发货失败，{0}！", (output.ErrMsg + ": " + output.SubErrMsg));
                }
                returnMsg = error;
            }
            catch (Exception ex)
            {
                // An exception's message becomes the return value, so callers see exceptions as
                // text instead of having them thrown.
                returnMsg = ex.Message;
            }
            finally
            {
                // Runs after the SDK call on every outcome, including the returns inside the try.
                entryTable.Dispose();
            }
            return returnMsg;
        }
    }
}
