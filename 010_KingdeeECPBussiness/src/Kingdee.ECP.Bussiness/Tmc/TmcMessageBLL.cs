/*
 * Handles pushed platform messages for one shop. Trade messages are stored once per message id.
 * Refund messages trigger a refund lookup whose details are written onto the matching order lines.
 * CRM point-change messages are applied to a member's points and the outcome is reported back
 * through a callback API. Each public handler parses the message's JSON content, catches every
 * exception and logs it instead of throwing. Refund and CRM handling each hold their own static
 * lock, so concurrent calls of the same kind run one at a time, and the CRM steps leave a trail of
 * rows in IC_SynchCRMLog through WriteCrmLog.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using Kingdee.ECP.Model;
using Top.Tmc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.ECP.LogFactory;
using Kingdee.ECP.KOSDKFacade;
using Kingdee.ECP.KODataConverter;
using Kingdee.Order100.SDK.Response;
using Kingdee.Order100.SDK.Model;
using Kingdee.Order100.SDK.Request;
using Message = Top.Tmc.Message;

namespace Kingdee.ECP.Bussiness.Tmc
{
    public class TmcMessageBLL
    {
        /// <summary>
        /// Static, so SaveRefund is serialized across all threads of the process and only one
        /// refund lookup and update runs at a time.
        /// </summary>
        private static object lockRefund = new object();
        /// <summary>
        /// Shared by SaveTmallCrm and SaveTmallCrmTest. The mobile lookup, status check, insert,
        /// point update and callback for one record therefore run as a unit and never interleave
        /// with another record's handling in this process.
        /// </summary>
        private static object lockTmallCrm = new object();


        /// <summary>
        /// Stores one trade message row, with tid and ftype taken from the JSON content. A missing
        /// key yields an empty string, because Convert.ToString returns empty for a null object.
        /// Failures are only logged, so the caller gets no signal.
        /// </summary>
        public static void SaveTradeMsg(Message msg, WebShopInfo shopinfo)
        {
            try
            {
                // The cast throws InvalidCastException when the content is a JSON array or scalar,
                // and that lands in the catch below.
                var content = (JObject)JsonConvert.DeserializeObject(msg.Content);
                string tid = Convert.ToString(content["tid"]);
                string ftype = Convert.ToString(content["ftype"]);

                // The NOT EXISTS guard makes a redelivered message with the same fMsgID a no-op.
                // The receive time comes from the database clock through getdate(), while the
                // publish time is the message's own, formatted as yyyy-MM-dd HH:mm:ss.
                string sql = @"if not exists(select * from IC_TmcMsgList where fMsgID=@fMsgID) insert IC_TmcMsgList(fMsgID,fUserNick,fMsgName,fmsgContent,fPubTime,fmsgRevTime,ftid,ftype,fshopfid)values(@fMsgID,@fUserNick,@fMsgName,@fmsgContent,@fPubTime,getdate(),@ftid,@ftype,@fshopfid)";

                // Null text fields are replaced with empty strings because ADO.NET treats a
                // parameter whose Value is null as not supplied, and the command then fails. A
                // null FID is sent as DBNull instead, which stores SQL NULL.
                SqlParameter[] pars = new SqlParameter[]{
                    new SqlParameter("@fMsgID",msg.Id),
                    new SqlParameter("@fUserNick",msg.UserNick ?? ""),
                    new SqlParameter("@fMsgName",msg.Topic ?? ""),
                    new SqlParameter("@fmsgContent",msg.Content ?? ""),
                    new SqlParameter("@fPubTime",msg.PubTime.ToString("yyyy-MM-dd HH:mm:ss")),
                    new SqlParameter("@ftid",tid),
                    new SqlParameter("@ftype",ftype),
                    new SqlParameter("@fshopfid",(object)shopinfo.FID ?? DBNull.Value)
                };

                MidData.ExecuteSql(sql, pars);
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Write("消息保存出错：" + ex.Message);
            }
        }


        /// <summary>
        /// Fetches the full refund named by refund_id from the platform and copies its quantity,
        /// creation time, buyer nick, reason and amount onto the order entry whose site order id
        /// and child order id match the refund's tid and oid. If the lookup returns null or an
        /// error, the method returns without logging anything. If no entry matches, the update
        /// changes nothing, but the success line is still written.
        /// </summary>
        public static void SaveRefund(Message msg, WebShopInfo shopinfo)
        {
            try
            {
                // The lock is held across the remote call and the update, so a slow lookup blocks
                // every other refund message waiting here.
                lock (lockRefund)
                {

                    var content = (JObject)JsonConvert.DeserializeObject(msg.Content);
                    string refundid = Convert.ToString(content["refund_id"]);

                    RefundGetResponse response = null;

                    response = KOOrder.GetRefundInfoByID(shopinfo, refundid);

                    if (response == null || response.IsError)
                    {
                        return;
                    }

                    var refund = response.Refund;


                    // Every value except the refund id comes from the fetched refund rather than
                    // the message body; the refund id is the one read from the message.
                    SqlParameter[] pars = new SqlParameter[]{
                        new SqlParameter("@tid",refund.Tid),
                        new SqlParameter("@oid",refund.Oid),
                        new SqlParameter("@FRefundID",refundid),
                        new SqlParameter("@FRefusedQuantity",refund.Num),
                        new SqlParameter("@FRefuseddate",refund.Created),
                        new SqlParameter("@FBackMan",refund.BuyerNick),
                        new SqlParameter("@FRefuseRem",refund.Reason),
                        new SqlParameter("@FRefundAmount",refund.RefundFee)
                    };

                    string sql = @"update IC_Web2ERPOrdersEntry set FRefundID=@FRefundID,FRefusedQuantity=@FRefusedQuantity,FRefuseddate=@FRefuseddate,FBackMan=@FBackMan,FRefuseRem=@FRefuseRem,FRefundAmount=@FRefundAmount where  FSiteOrderID=@tid and FChildOrderID=@oid ";

                    MidData.ExecuteSql(sql, pars);

                    LogManager.GetLogger().Write(string.Format("更新退款订单号：{0} 子订单号：{1} 退款单号:{2}", refund.Tid, refund.Oid, refundid));

                }
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Write("更新退款信息出错:" + ex.Message);
            }
        }

        /// <summary>
        /// Returns true when the change was applied and the callback succeeded, when a status
        /// already exists for the record, or when the callback answers isp.isv.invalid-record.
        /// Returns false on a parse failure, an unknown member after registration, no callback
        /// response or any other callback error. The order matters: resolve the mobile, check for
        /// an existing status before inserting, insert with FStatus 1, update points, set FStatus 2
        /// only on success, then call back.
        /// </summary>
        public static bool SaveTmallCrm(Message msg, WebShopInfo shopinfo, string msgType)
        {
            try
            {
                lock (lockTmallCrm)
                {
                    KOCloundVIP kocrm = new KOCloundVIP();
                    TmallMeiCrmCallBackPointChangeResponse pointChangeresponse = null;
                    // The request is filled in stages: mix_mobile, ext_info and record_id are set
                    // first, and error_code and result are set in whichever branch decides the
                    // outcome.
                    TmallMeiCrmCallBackPointChangeRequest request = new TmallMeiCrmCallBackPointChangeRequest();

                    var content = (JObject)JsonConvert.DeserializeObject(msg.Content);

                    //消息体内容为此次变更的记录信息，变更发生时会发该消息
                    pointChange pointChange = new pointChange();
                    pointChange.mix_mobile = Convert.ToString(content["mix_mobile"]);
                    pointChange.seller_name = Convert.ToString(content["seller_name"]);
                    // Parsed as int and then widened to long, so "120" becomes 120L. A missing
                    // point key gives an empty string, for which Convert.ToInt32 throws
                    // FormatException. A value outside the int range throws OverflowException.
                    // Both end in the catch with a false return.
                    pointChange.point = (long)Convert.ToInt32(Convert.ToString(content["point"]));
                    pointChange.biz_type = Convert.ToString(content["biz_type"]);
                    pointChange.type = Convert.ToInt32(Convert.ToString(content["type"]));
                    pointChange.ext_info = Convert.ToString(content["ext_info"]);
                    pointChange.record_id = Convert.ToString(content["record_id"]);

                    // The raw message is logged before any lookup, so every processed message
                    // leaves a row even if a later step fails.
                    WriteCrmLog(msg.Content);
                    
                    // An empty result means no member mobile is known yet for this mix_mobile.
                    pointChange.mobile = TaoBaoDAL.GetCrmMobileByMixMoblie(pointChange.mix_mobile);

                    request.mix_mobile = pointChange.mix_mobile;
                    request.ext_info = pointChange.ext_info;
                    request.record_id = pointChange.record_id;
                    // Looked up by seller name before any branch because both callback points send
                    // with these shop settings.
                    var shop_Crm = CommDAL.GetCrmWebshopToStorages(pointChange.seller_name);

                    // When no member is found, CloundVIPBLL.ExecCrmTaskInfo is run synchronously
                    // inside the lock, logged as member registration, and then the lookup is
                    // repeated. A second empty result logs the mix_mobile and ends with false.
                    if (pointChange.mobile == "")
                    {
                        
                        try
                        {
                            WriteCrmLog(msg.Content + ":处理消息时，注册会员开始:");
                            new CloundVIPBLL().ExecCrmTaskInfo();
                            WriteCrmLog(msg.Content + ":处理消息时，注册会员结束:");
                        }
                        catch (Exception syex)
                        {
                            WriteCrmLog(msg.Content + ":处理消息时，注册会员出错:" + syex.Message);

                            // A registration failure returns before any callback, so no result is
                            // reported for this record.
                            return false;
                        }

                        pointChange.mobile = TaoBaoDAL.GetCrmMobileByMixMoblie(pointChange.mix_mobile);

                        if (pointChange.mobile == "")
                        {
                            WriteCrmLog(msg.Content + ":" + pointChange.mix_mobile);
                            return false;

                        }
                        
                    }

                    // A non-empty status means this mobile and record id were handled before.
                    // Points are not changed again; the callback only reports result 0 with an
                    // empty error code.
                    string grstatus = TaoBaoDAL.GetCrmPointChangeStatus(pointChange.mobile, pointChange.record_id);

                    if (grstatus != "")
                    {
                        request.error_code = "";
                        request.result = "0";

                        pointChangeresponse = kocrm.UpdateCrmPointChange(shop_Crm, request) as TmallMeiCrmCallBackPointChangeResponse;

                        if (pointChangeresponse == null)
                        {

                            WriteCrmLog(msg.Content + ":积分变更调用API无响应");

                            return false;
                        }
                        if (pointChangeresponse.IsError)
                        {
                            // isp.isv.invalid-record is treated as settled and returns true. Any
                            // other error returns false after logging both error codes and both
                            // messages.
                            if (pointChangeresponse.SubErrCode != "isp.isv.invalid-record")
                            {
                                WriteCrmLog("Err:" + msg.Content + "SubErrCode:" + pointChangeresponse.SubErrCode + "ErrCode:" + pointChangeresponse.ErrCode + ":" + pointChangeresponse.SubErrMsg + pointChangeresponse.ErrMsg);

                                return false;

                            }
                            else
                            {
                                WriteCrmLog("Err,无效兑换记录处理:" + msg.Content + "SubErrCode:" + pointChangeresponse.SubErrCode + "ErrCode:" + pointChangeresponse.ErrCode + ":" + pointChangeresponse.SubErrMsg + pointChangeresponse.ErrMsg);
                                return true;

                            }

                        }
                        return true;
                    }

                    // Inserted with FStatus 1 only when no row exists for this mix_mobile and
                    // record id. FUpdateTime is sent as DateTime.Now.ToString(), so its text
                    // follows the current culture.
                    string inssql = @"if NOT EXISTS (select 1 from IC_CrmPointChangeInfo where FMix_mobile=@FMix_mobile AND FRecodeID=@FRecodeID)
                    begin 
                    INSERT INTO IC_CrmPointChangeInfo(FMix_mobile,FMobile,FSellerName,FPoint,FType,FRecodeID,FBizType,FExtInfo,FStatus,FUpdateTime)
     VALUES(@FMix_mobile,@FMobile,@FSellerName,@FPoint,@FType,@FRecodeID,@FBizType,@FExtInfo,@FStatus,@FUpdateTime)
end";

                    SqlParameter[] inspars = new SqlParameter[]{
                        new SqlParameter("@FMix_mobile",pointChange.mix_mobile),
                        new SqlParameter("@FMobile",(object)pointChange.mobile ?? ""),
                        new SqlParameter("@FSellerName",pointChange.seller_name),
                        new SqlParameter("@FPoint",pointChange.point),
                        new SqlParameter("@FType",pointChange.type),
                        new SqlParameter("@FRecodeID",pointChange.record_id),
                        new SqlParameter("@FBizType",pointChange.biz_type),
                        new SqlParameter("@FExtInfo",pointChange.ext_info),
                        new SqlParameter("@FStatus",1),
                        new SqlParameter("@FUpdateTime",DateTime.Now.ToString())
                    };

                    MidData.ExecuteSql(inssql, inspars);

                    // An empty string means the points were changed. "1", "2" and "3" map to the
                    // error codes for insufficient points, no such member and other failures, each
                    // with result 1. Any other non-empty value leaves error_code and result unset
                    // on the request.
                    string result = TaoBaoDAL.UpdateCrmPointChangByMobileAndTYpe(pointChange.mobile, pointChange.type, pointChange.point);

                    if (result != "")
                    {
                        if (result == "1")
                        {
                            request.error_code = "deduct-fail:point-no-enough";
                            request.result = "1";


                        }
                        else if (result == "2")
                        {
                            request.error_code = "no-exsit-member";
                            request.result = "1";
                        }
                        else if (result == "3")
                        {
                            request.error_code = "deduct-fail:other";
                            request.result = "1";
                        }
                    }
                    else
                    {
                        // Only a successful update moves the row from FStatus 1 to 2. A failed
                        // update leaves it at 1, recording the attempt without marking it applied.
                        inssql = "update IC_CrmPointChangeInfo set FStatus=2 where FMobile=@FMobile AND FRecodeID=@FRecodeID";
                        MidData.ExecuteSql(inssql, new SqlParameter[]{
                            new SqlParameter("@FMobile",(object)pointChange.mobile ?? ""),
                            new SqlParameter("@FRecodeID",pointChange.record_id)
                        });
                        request.error_code = "";
                        request.result = "0";
                    }

                    // The callback reports whatever outcome was set above. With result 1 and
                    // deduct-fail:point-no-enough, the method still returns true unless the call
                    // itself errors.
                    pointChangeresponse = kocrm.UpdateCrmPointChange(shop_Crm, request) as TmallMeiCrmCallBackPointChangeResponse;

                    if (pointChangeresponse == null)
                    {
                        WriteCrmLog(msg.Content + ":积分变更调用API无响应");

                        return false;
                    }
                    if (pointChangeresponse.IsError)
                    {
                        if (pointChangeresponse.SubErrCode != "isp.isv.invalid-record")
                        {
                            WriteCrmLog("Err:" + msg.Content + "SubErrCode:" + pointChangeresponse.SubErrCode + "ErrCode:" + pointChangeresponse.ErrCode + ":" + pointChangeresponse.SubErrMsg + pointChangeresponse.ErrMsg);


                            return false;

                        }
                        else
                        {
                            WriteCrmLog("Err,无效兑换记录处理:" + msg.Content + "SubErrCode:" + pointChangeresponse.SubErrCode + "ErrCode:" + pointChangeresponse.ErrCode + ":" + pointChangeresponse.SubErrMsg + pointChangeresponse.ErrMsg);


                            return true;
                        }
                    }

                }
            }
            catch (Exception ex)
            {

                // Exceptions are logged both to the general logger and to the CRM log table. If
                // writing the CRM log throws here, that exception leaves the method.
                LogManager.GetLogger().Write("处理CRM消息:" + ex.Message);
                WriteCrmLog("Err:" + msg.Content + ":" + ex.Message);

                return false;

            }
            return true;
        }

        /// <summary>
        /// Runs the point-change steps on a raw JSON string instead of a Message, and every return
        /// yields an empty string, so outcomes show only in the CRM log table and the callback. It
        /// neither logs the incoming message nor runs registration. An unknown mobile is reported
        /// straight to the callback as no-exsit-member with result 1.
        /// </summary>
        public static string SaveTmallCrmTest(string msg)
        {
            try
            {
                lock (lockTmallCrm)
                {
                    KOCloundVIP kocrm = new KOCloundVIP();
                    TmallMeiCrmCallBackPointChangeResponse pointChangeresponse = null;
                    TmallMeiCrmCallBackPointChangeRequest request = new TmallMeiCrmCallBackPointChangeRequest();

                    var content = (JObject)JsonConvert.DeserializeObject(msg);

                    //消息体内容为此次变更的记录信息，变更发生时会发该消息
                    pointChange pointChange = new pointChange();
                    pointChange.mix_mobile = Convert.ToString(content["mix_mobile"]);
                    pointChange.seller_name = Convert.ToString(content["seller_name"]);
                    pointChange.point = (long)Convert.ToInt32(Convert.ToString(content["point"]));
                    pointChange.biz_type = Convert.ToString(content["biz_type"]);
                    pointChange.type = Convert.ToInt32(Convert.ToString(content["type"]));
                    pointChange.ext_info = Convert.ToString(content["ext_info"]);
                    pointChange.record_id = Convert.ToString(content["record_id"]);



                    pointChange.mobile = TaoBaoDAL.GetCrmMobileByMixMoblie(pointChange.mix_mobile);

                    request.mix_mobile = pointChange.mix_mobile;
                    request.ext_info = pointChange.ext_info;
                    request.record_id = pointChange.record_id;
                    var shop_Crm = CommDAL.GetCrmWebshopToStorages(pointChange.seller_name);


                    if (pointChange.mobile == "")
                    {
                        request.error_code = "no-exsit-member";
                        request.result = "1";

                        pointChangeresponse = kocrm.UpdateCrmPointChange(shop_Crm, request) as TmallMeiCrmCallBackPointChangeResponse;
                        var r = pointChangeresponse.IsError;

                        return "";
                    }

                    string grstatus = TaoBaoDAL.GetCrmPointChangeStatus(pointChange.mobile, pointChange.record_id);

                    // An existing status skips the point update and reports result 0 to the
                    // callback, as SaveTmallCrm does.
                    if (grstatus != "")
                    {
                        request.error_code = "";
                        request.result = "0";

                        pointChangeresponse = kocrm.UpdateCrmPointChange(shop_Crm, request) as TmallMeiCrmCallBackPointChangeResponse;
                        var r = pointChangeresponse.IsError;

                        return "";
                    }

                    string inssql = @"if NOT EXISTS (select 1 from IC_CrmPointChangeInfo where FMix_mobile=@FMix_mobile AND FRecodeID=@FRecodeID)
                    begin 
                    INSERT INTO IC_CrmPointChangeInfo(FMix_mobile,FMobile,FSellerName,FPoint,FType,FRecodeID,FBizType,FExtInfo,FStatus,FUpdateTime)
     VALUES(@FMix_mobile,@FMobile,@FSellerName,@FPoint,@FType,@FRecodeID,@FBizType,@FExtInfo,@FStatus,@FUpdateTime)
end";

                    SqlParameter[] inspars = new SqlParameter[]{
                        new SqlParameter("@FMix_mobile",pointChange.mix_mobile),
                        new SqlParameter("@FMobile",(object)pointChange.mobile ?? ""),
                        new SqlParameter("@FSellerName",pointChange.seller_name),
                        new SqlParameter("@FPoint",pointChange.point),
                        new SqlParameter("@FType",pointChange.type),
                        new SqlParameter("@FRecodeID",pointChange.record_id),
                        new SqlParameter("@FBizType",pointChange.biz_type),
                        new SqlParameter("@FExtInfo",pointChange.ext_info),
                        new SqlParameter("@FStatus",1),
                        new SqlParameter("@FUpdateTime",DateTime.Now.ToString())
                    };

                    MidData.ExecuteSql(inssql, inspars);

                    string result = TaoBaoDAL.UpdateCrmPointChangByMobileAndTYpe(pointChange.mobile, pointChange.type, pointChange.point);

                    // Maps the update outcome onto error_code using the same codes as
                    // SaveTmallCrm.
                    if (result != "")
                    {
                        if (result == "1")
                        {
                            request.error_code = "deduct-fail:point-no-enough";
                            request.result = "0";


                        }
                        else if (result == "2")
                        {
                            request.error_code = "no-exsit-member";
                            request.result = "0";
                        }
                        else if (result == "3")
                        {
                            request.error_code = "deduct-fail:other";
                            request.result = "0";
                        }
                    }
                    else
                    {
                        inssql = "update IC_CrmPointChangeInfo set FStatus=2 where FMobile=@FMobile AND FRecodeID=@FRecodeID";
                        MidData.ExecuteSql(inssql, new SqlParameter[]{
                            new SqlParameter("@FMobile",(object)pointChange.mobile ?? ""),
                            new SqlParameter("@FRecodeID",pointChange.record_id)
                        });
                        request.error_code = "";
                        request.result = "1";
                    }

                    pointChangeresponse = kocrm.UpdateCrmPointChange(shop_Crm, request) as TmallMeiCrmCallBackPointChangeResponse;

                    if (pointChangeresponse == null)
                    {
                        WriteCrmLog(msg + "积分变更调用API无响应");

                        return "";
                    }
                    // Every callback error, including isp.isv.invalid-record, is logged the same
                    // way here.
                    if (pointChangeresponse.IsError)
                    {
                        WriteCrmLog("Err:" + msg + ":" + pointChangeresponse.SubErrCode + pointChangeresponse.ErrCode + pointChangeresponse.SubErrMsg + pointChangeresponse.ErrMsg);

                        return "";
                    }

                }
            }
            catch (Exception ex)
            {

                // After logging, the method falls through to the empty-string return.
                LogManager.GetLogger().Write("处理CRM消息:" + ex.Message);

                WriteCrmLog("Err:" + msg + ":" + ex.Message);
            }
            return "";
        }

        /// <summary>
        /// Appends one row to IC_SynchCRMLog with type code 1 and a local timestamp formatted
        /// yyyy-MM-dd HH:mm:ss. It has no try block, so a failed insert throws to the caller, whose
        /// own catch then decides the result.
        /// </summary>
        private static void WriteCrmLog(string desc)
        {
            SqlParameter[] pars = new SqlParameter[]{
                new SqlParameter("@FCreateTime",DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")),
                new SqlParameter("@FLogTypeCode",1),
                new SqlParameter("@FLogDesc",desc)
            };

            MidData.ExecuteSql("insert IC_SynchCRMLog(FCreateTime,FLogTypeCode,FLogDesc) Values(@FCreateTime,@FLogTypeCode,@FLogDesc)", pars);
        }
    }
}
