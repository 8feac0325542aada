/*
 * Carries out refund and return decisions for one online shop: it fetches refund records through
 * KORefund, refuses or agrees to them remotely, records the outcome in local SQL tables and queues
 * an order re-download. Batch task methods read a pipe-delimited TaskPara, map the selected FIDs
 * to refund IDs through TaoBaoDAL, fetch current state, skip refunds whose status has moved on,
 * and log each step and progress against the task. Single-refund and agree methods return a
 * message string instead. Each successful refuse or agree call is followed by UpdateRefundStatus,
 * then DownloadOrderByID, all using the koShop prepared in the constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using Kingdee.ECP.ILogger;
using Kingdee.ECP.LogFactory;
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using Kingdee.ECP.KOSDKFacade;
using Kingdee.ECP.KOSDKFacade.Detail;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.Order100.SDK;
using Kingdee.Order100.SDK.Model;
using Kingdee.Order100.SDK.Response;
using Kingdee.ECP.KISOpAdapter;

namespace Kingdee.ECP.Bussiness
{
    /// <summary>
    /// Bound to one shop: every SDK call passes the koShop built in the constructor, and every log
    /// entry and queued task is tagged with webShopInfo.
    /// </summary>
    public class RefundBLL
    {
        /// <summary>
        /// Client for the refund endpoints; every fetch, refuse and agree call goes through it
        /// together with koShop.
        /// </summary>
        private KORefund sdkClient;
        private WebShopInfo webShopInfo;
        /// <summary>
        /// Shop context handed to each sdkClient call; set up once in the constructor and not
        /// replaced afterwards.
        /// </summary>
        private KOShop koShop;

        /// <summary>
        /// The constructor initialises koShop from the given shop info, so an instance is ready for
        /// any method straight away; one instance serves one shop.
        /// </summary>
        public RefundBLL(WebShopInfo shopInfo)
        {
            webShopInfo = shopInfo;
            sdkClient = new KORefund();
            koShop = new KOShop();
            koShop.Init(webShopInfo, false);
        }

        /// <summary>
        /// 处理网上订单主要补换下载
        /// </summary>
        /// <param name="Tid"></param>
        public void DownloadOrderByID(string Tid)
        {
            // Blocks the calling thread for three seconds on every call; batch methods call this
            // once per successful refund, so ten successes add about thirty seconds.
            Thread.Sleep(3000);

            StringBuilder sb = new StringBuilder();
            // Instead of fetching the order here, queues a TaskFlow row (task type 1101, status 0)
            // naming the order Tid, with a fresh GUID as task ID, for whatever processes that
            // table.
            sb.AppendLine("Insert Into TaskFlow(FTaskID,FTaskType,FTaskName,FStatus,FWebshopID,FUserName)");
            sb.AppendLine(string.Format("Values('{0}',1101,'{1}',0,'{2}','administrator')", System.Guid.NewGuid().ToString(), EscapeSql(Tid), webShopInfo.WebshopID));
            MidData.ExecuteSql(sb.ToString());
        }

        /// <summary>
        /// 淘宝拒绝退款
        /// </summary>
        /// <param name="task"></param>
        public void TBRefundRefuse(TaskInfo task)
        {
            // TaskPara is message|reason|FIDs|operator; fewer than four fields throws
            // IndexOutOfRangeException before any work starts. The FID field is passed whole to
            // GetRefundIDByFID.
            string[] Header = task.TaskPara.Split('|');
            string reason = Header[1];
            string message = Header[0];
            string RefuseType = Header[2];
            string EmpID = Header[3];//操作人

            // Maps each selected FID (key) to its refund ID (value); the loop below casts keys to
            // string.
            Hashtable refundIDs = TaoBaoDAL.GetRefundIDByFID(RefuseType);
            TaskDAL.SetProgressStatus(task.TaskId, 10, "开始检查退款单信息...");
            int j = 0;
            // Fetches each refund once; FIDs whose fetch failed are absent here, so FirstOrDefault
            // below returns null and they are skipped without further logging.
            List<RefundGetResponse> Result_Refund = GetRefundByID(task, refundIDs);
            TaskDAL.SetProgressStatus(task.TaskId, 30, "正在处理请求,请稍后...");
            List<RefundGetResponse> lstRespond = new List<RefundGetResponse>();
            foreach (string sFID in refundIDs.Keys)//遍历选中的退款FID
            {
                RefundGetResponse result = Result_Refund.FirstOrDefault(rf => rf.Refund.RefundId.ToString() == refundIDs[sFID].ToString());//返回查询 退款信息的第一个详细记录
                // Two FIDs with the same refund ID resolve to the same response object, so this
                // guard makes each refund be acted on once.
                if (result != null && !lstRespond.Contains(result))
                {
                    lstRespond.Add(result);
                    // Only refunds awaiting seller agreement or buyer goods confirmation are
                    // refused; any other status is logged and skipped, and the skip does not
                    // advance j, so progress may stop short of 100.
                    if (result.Refund.Status != TAORefundStatus.WAIT_SELLER_AGREE.ToString() && result.Refund.Status != TAORefundStatus.WAIT_BUYER_CONFIRM_GOODS.ToString())
                    {//修改时间:2015-1-15 为解决退货退款导致强制关闭调用接口后会失败的BUG
                        LogManager.GetLogger().FlowRecord(task, webShopInfo, RecordType.Information, string.Empty, String.Format("网上订单【{1}】退款单号【{0}】退款状态已变更,请重新下载订单后处理.", result.Refund.RefundId, result.Refund.Tid));
                        continue;
                    }
                    // While the order still waits for the seller to ship, no remote refusal is
                    // made; only local status is written with lType 1 and refuse set, which the
                    // log reports as forced shipping.
                    if (result.Refund.OrderStatus == "WAIT_SELLER_SEND_GOODS")
                    {
                        try
                        {
                            UpdateRefundStatus(sFID, true, 1, true, reason, EmpID, result.Refund.RefundId);
                            LogManager.GetLogger().FlowRecord(task, webShopInfo, RecordType.Information, string.Empty, String.Format("网上订单【{1}】退款单号【{0}】已设置强制发货", result.Refund.RefundId, result.Refund.Tid));
                        }
                        catch (Exception er)
                        {
                            LogManager.GetLogger().FlowRecord(task, webShopInfo, RecordType.Information, string.Empty, String.Format("网上订单【{2}】退款单号【{0}】更新售后状态异常：[{1}]", result.Refund.RefundId, er.Message, result.Refund.Tid));
                        }
                    }
                    else
                    {
                        // No evidence file is sent in this batch path (last argument empty);
                        // RefundPhase and RefundVersion from the fresh fetch are passed so the
                        // call targets the refund's current state.
                        RefundRefuseResponse response = sdkClient.TBRefundRefuse(koShop, Convert.ToInt64(result.Refund.RefundId), message, result.Refund.RefundPhase, result.Refund.RefundVersion.ToString(), "");

                        if (!response.IsError)
                        {

                            try
                            {
                                string resMessage = "网上订单【{1}】退款单号【{0}】拒绝退款成功";
                                // Wording only: a goods-return refund still awaiting seller
                                // agreement is logged as a return refusal, anything else as a
                                // refund refusal.
                                if (result.Refund.HasGoodReturn && result.Refund.Status == TAORefundStatus.WAIT_SELLER_AGREE.ToString())
                                {
                                    resMessage = "网上订单【{1}】退款单号【{0}】拒绝退货成功";
                                }
                                LogManager.GetLogger().FlowRecord(task, webShopInfo, RecordType.Information, string.Empty, String.Format(resMessage, response.Refund.RefundId,result.Refund.Tid));
                                // lType is 2 for goods-return refunds, else 1; bIsDoRefund is true
                                // once a GoodReturnTime exists. With refuse set,
                                // UpdateRefundStatus picks the refuse service status and a manage
                                // type from these flags.
                                UpdateRefundStatus(sFID, true, result.Refund.HasGoodReturn ? 2 : 1, (string.IsNullOrEmpty(result.Refund.GoodReturnTime) ? false : true), reason, EmpID,result.Refund.RefundId);
                                DownloadOrderByID(result.Refund.Tid);
                            }
                            catch (Exception er)
                            {
                                // The remote refusal has already gone through here; a failure in
                                // the local update or task queueing is only logged, so local
                                // status stays behind the remote one until the order is downloaded
                                // again.
                                LogManager.GetLogger().FlowRecord(task, webShopInfo, RecordType.Information, string.Empty, String.Format("网上订单【{2}】退款单号【{0}】更新售后状态异常:[{1}]", result.Refund.RefundId, er.Message,result.Refund.Tid));

                            }
                        }
                        else
                        {
                            string resMessage = "网上订单【{2}】退款单号【{0}】拒绝退款失败:[{1}]";
                            if (result.Refund.HasGoodReturn && result.Refund.Status == TAORefundStatus.WAIT_SELLER_AGREE.ToString())
                            {
                                resMessage = "网上订单【{2}】退款单号【{0}】拒绝退货失败:[{1}]";
                            }
                            // SubErrMsg is preferred, falling back to ErrMsg when it is null.
                            LogManager.GetLogger().FlowRecord(task, webShopInfo, RecordType.Information, string.Empty, String.Format(resMessage, result.Refund.RefundId,response.SubErrMsg??response.ErrMsg,result.Refund.Tid));
                        }
                    }
                    j++;
                    // Integer progress from 30 to 100: with three FIDs, the first handled refund
                    // gives 30 + 1*70/3 = 53 and the third 30 + 210/3 = 100.
                    TaskDAL.SetProgressStatus(task.TaskId, 30 + j * 70 / refundIDs.Count, "正在处理请求,请稍后...");
                }
            }
        }

        /// <summary>
        /// 手动拒绝退款
        /// </summary>
        /// <param name="refundFid"></param>
        /// <param name="refundCode"></param>
        /// <param name="sRemark"></param>
        /// <returns></returns>
        public string RefuseSingle(string refundFid, string refundCode, string sRemark, string sMessage, string sFileName, string sEmpID, bool isReturn, bool isTM)
        {
            // Returns a message string rather than logging to a task; checks run in order: fetch,
            // buyer not yet returned, awaiting shipment, already final, evidence file, then the
            // remote refusal.
            RefundGetResponse refundResult = sdkClient.GetRefundByID(koShop, refundCode);
            if (refundResult.IsError)
            {
                return "获取退款单信息失败:" + (refundResult.SubErrMsg ?? refundResult.ErrMsg);
            }
            // A goods-return refund whose buyer has not shipped the goods back is rejected before
            // any remote call.
            if (refundResult.Refund.HasGoodReturn && refundResult.Refund.Status == TAORefundStatus.WAIT_BUYER_RETURN_GOODS.ToString())
            {
                return string.Format("网上订单【{0}】拒绝退款失败！买家未退货，无法拒绝退款", refundResult.Refund.Tid);
            }
            // Same awaiting-shipment short cut as the batch refusal: local update only, no remote
            // call.
            if (refundResult.Refund.OrderStatus == "WAIT_SELLER_SEND_GOODS")
            {
                try
                {
                    this.UpdateRefundStatus(refundFid, true, 1, true, sRemark, sEmpID, refundResult.Refund.RefundId);
                    return string.Format("网上订单【{1}】退款单号【{0}】已设置强制发货", refundResult.Refund.RefundId,refundResult.Refund.Tid);
                }
                catch (Exception er)
                {
                    return string.Format("网上订单【{2}】退款单号【{0}】更新售后状态异常：[{1}]", refundResult.Refund.RefundId, er.Message,refundResult.Refund.Tid);
                }
                
            }
            // Refunds already refused, closed or succeeded are reported as changed and left
            // untouched.
            if (refundResult.Refund.Status == TAORefundStatus.SELLER_REFUSE_BUYER.ToString() ||
                refundResult.Refund.Status == TAORefundStatus.CLOSED.ToString() ||
                refundResult.Refund.Status == TAORefundStatus.SUCCESS.ToString())
            {
                return string.Format("网上订单【{1}】退款单号【{0}】退款状态已变更,请重新下载订单后处理.", refundResult.Refund.RefundId,refundResult.Refund.Tid);
            }
            // GetFile is called outside the try blocks, so a failed file lookup throws out of
            // RefuseSingle rather than returning a message.
            if (!String.IsNullOrEmpty(sFileName))
            {
                sFileName = GetFile(sFileName);
            }
            else 
            {
              // With isTM set an evidence file is mandatory; without one the method returns before
              // contacting the remote side.
              if (isTM)
                return string.Format("网上订单【{0}】退款操作异常:{1}", refundResult.Refund.Tid, "天猫订单拒绝退款必须选择上传凭证！");
            }

            #region TB
            RefundRefuseResponse tbResult = sdkClient.TBRefundRefuse(koShop, Convert.ToInt64(refundResult.Refund.RefundId), sMessage, refundResult.Refund.RefundPhase, refundResult.Refund.RefundVersion.ToString(), sFileName);
            if (tbResult.IsError)
            {
                return string.Format("网上订单【{0}】退款操作异常:{1}", refundResult.Refund.Tid, tbResult.SubErrMsg??tbResult.ErrMsg);
            }
            try
            {
                
                // Same flag derivation as in TBRefundRefuse; isReturn below only chooses the
                // wording of the success text.
                UpdateRefundStatus(refundFid, true, refundResult.Refund.HasGoodReturn ? 2 : 1, (string.IsNullOrEmpty(refundResult.Refund.GoodReturnTime) ? false : true), sRemark, sEmpID,refundResult.Refund.RefundId);
                DownloadOrderByID(refundResult.Refund.Tid);
                if (isReturn)
                {
                    return String.Format("网上订单【{1}】退款单号【{0}】拒绝退货成功", tbResult.Refund.RefundId, refundResult.Refund.Tid);
                }
                return String.Format("网上订单【{1}】退款单号【{0}】拒绝退款成功", tbResult.Refund.RefundId, refundResult.Refund.Tid);
            }
            catch (Exception er)
            {
                 // As in the batch path, the remote refusal stands even when the local update
                 // throws.
                 return string.Format("网上订单【{2}】退款单号【{0}】更新售后状态异常:[{1}]", tbResult.Refund.RefundId, er.Message,refundResult.Refund.Tid);
            }
            #endregion
        }

        /// <summary>
        /// 淘宝同意退货
        /// </summary>
        /// <param name="task"></param>
        public void ReturngoodsAgree(TaskInfo task)
        {
            // TaskPara is store|phone|addrID|FIDs|shipNumber; all five fields are required.
            string[] Header = task.TaskPara.Split('|');
            string phone = Header[1];
            string store = Header[0];
            string addrID = Header[2];
            string shipNumber = Header[4];
            Hashtable htrefundIDs = TaoBaoDAL.GetRefundIDByFID(Header[3]);
            // The address ID is escaped and looked up in IC_SellerAddress; an empty result aborts
            // the whole task by throwing before any refund is fetched.
            string queryStr = string.Format("Select * From IC_SellerAddress Where FContactID = '{0}'",EscapeSql(addrID));
            DataTable addrTab = MidData.ExecuteDt(queryStr);
            if (addrTab == null || addrTab.Rows.Count < 1)
            {
                throw new Exception("操作失败，地址库信息获取异常！");
            }
            // Only the first converted address is used, even when several rows share the contact
            // ID.
            AddressResult addrResult = TaoBaoConverter.ConvertDtToAddress(addrTab)[0];
            string contactName = addrResult.ContactName;
            string addr = addrResult.Addr;
            string zipCode = addrResult.ZipCode;
            // Dashes are stripped from Phone and underscores from MobilePhone; the results are
            // passed on as mobilePhone and tel respectively.
            string mobilePhone = addrResult.Phone.Replace("-", "");
            string tel = addrResult.MobilePhone.Replace("_", "");//删除下划线“_”,避免提交不成功
            TaskDAL.SetProgressStatus(task.TaskId, 10, "正在检查退款状态,请稍后...");
            List<RefundGetResponse> Result_Refund = GetRefundByID(task, htrefundIDs);
            TaskDAL.SetProgressStatus(task.TaskId, 30, "正在处理请求,请稍后...");
            int j = 0;
            List<RefundGetResponse> lstRespond = new List<RefundGetResponse>();
            foreach (string sFID in htrefundIDs.Keys)//遍历选中的退款FID
            {
                RefundGetResponse result = Result_Refund.FirstOrDefault(rf => rf.Refund.RefundId.ToString() == htrefundIDs[sFID].ToString());//返回查询 退款信息的第一个详细记录
                if (result != null)
                {
                    // Duplicate FIDs for one refund are skipped here, and the skip does not
                    // advance progress.
                    if (lstRespond.Contains(result))
                    {
                        continue;
                    }
                    lstRespond.Add(result);
                // Only refunds awaiting seller agreement can be agreed; others are logged as
                // changed and skipped.
                if (result.Refund.Status != TAORefundStatus.WAIT_SELLER_AGREE.ToString())
                {
                    LogManager.GetLogger().FlowRecord(task, webShopInfo, RecordType.Information, string.Empty,String.Format("网上订单【{2}】退款单号【{0}】同意退货失败,失败原因:[{1}]",result.Refund.RefundId,"当前退款单状态已变更" ,result.Refund.Tid));
                    continue;
                } 
                string str_extendVersion = "";
                string str_extendPhase = "";
                // Phase and version are sent only for shops whose ShopCategory is 天猫商城; for others
                // both stay empty strings.
                if (koShop.WebShopInfo.ShopCategory == "天猫商城")
                {
                    str_extendPhase = result.Refund.RefundPhase;
                    str_extendVersion = result.Refund.RefundVersion.ToString();
                }
                RpReturngoodsAgreeResponse response = sdkClient.TBRpReturngoodsAgree(koShop, Convert.ToInt64(result.Refund.RefundId), contactName, addr, zipCode, mobilePhone, tel, store, str_extendPhase, str_extendVersion, addrID);
                if (response.IsError)
                {
                    LogManager.GetLogger().FlowRecord(task, webShopInfo, RecordType.Information, string.Empty, String.Format("网上订单【{2}】退款单号【{0}】同意退货失败,失败原因:[{1}]", result.Refund.RefundId, response.SubErrMsg ?? response.ErrMsg, result.Refund.Tid));
                }
                else
                {
                    LogManager.GetLogger().FlowRecord(task, webShopInfo, RecordType.Information, string.Empty,String.Format("网上订单【{1}】退款单号【{0}】同意退货成功",result.Refund.RefundId, result.Refund.Tid));
                    // Arguments map by position: phone becomes the remark and shipNumber the
                    // recorder written to IC_RefundRecord; lType 2 with bIsDoRefund false sets
                    // FRefundStatus to WAIT_BUYER_RETURN_GOODS.
                    UpdateRefundStatus(sFID, false, 2, false, phone, shipNumber, result.Refund.RefundId);
                    DownloadOrderByID(result.Refund.Tid);
                }
                // Post-increment means the first handled refund reports 30; with two fetched
                // refunds the reports are 30, then 30 + 1*70/2 = 65. Failed remote calls also
                // advance progress.
                TaskDAL.SetProgressStatus(task.TaskId, 30 + j++ * 70 / Result_Refund.Count, "调用接口同意退货");
                }
            }
        }

        /// <summary>
        /// 批量退款
        /// </summary>
        /// <param name="sFids">退款FIDS</param>
        /// <param name="sCode">验证码</param>
        /// <param name="sRemark">备注信息</param>
        /// <param name="sEmpID">操作人</param>
        /// <param name="isTM">是否天猫</param>
        /// <returns>操作结果信息</returns>
        public string RefundAgree(string sFids, string sCode, string sRemark, string sEmpID,bool isTM)
        {

            // Creates its own task (type 114, status 0) so the run can be followed through
            // FlowRecord; the ID comes back as "OK:"+taskId when the method reaches its end.
            string taskId = Guid.NewGuid().ToString();
            TaskDAL.InsertNewTask(taskId, koShop.WebShopInfo.WebshopID, "批量退款:" + sFids, 114, 0);
            TaskInfo task = new TaskInfo(taskId);

            LogManager.GetLogger().FlowRecord(task, webShopInfo, RecordType.Release, string.Empty, string.Format("开始处理批量退款:{0},Code={1}", sFids, sCode));

            Hashtable htrefundIDs = TaoBaoDAL.GetRefundIDByFID(sFids);
            StringBuilder sbRefundIDs = new StringBuilder();

            List<RefundGetResponse> listRefund = GetRefundByID(task, htrefundIDs);
            foreach (RefundGetResponse response in listRefund)
            {
                string _refund_version = GetTimeVersion(Convert.ToDateTime(response.Refund.Modified));
                // Fee goes to cents with truncation: "12.345" gives 1234.5, cast to 1234.
                int lRefundFee = (int)(Convert.ToDecimal(response.Refund.RefundFee) * 100);
                SaleStatus tradeStatus = response.Refund.OrderStatus.ToUpper() == "TRADE_FINISHED" ? SaleStatus.Finished : SaleStatus.NonFinished;

                // Builds a comma-separated list of id|fee|version entries, with the trade status
                // appended as a fourth field when isTM is set, e.g. "101|1250|3,102|800|1".
                if (sbRefundIDs.Length > 0){
                    sbRefundIDs.Append(",");
                }
                if (isTM)
                {
                    sbRefundIDs.Append(string.Format("{0}|{1}|{2}|{3}", response.Refund.RefundId, lRefundFee,response.Refund.RefundVersion,tradeStatus));
                }
                else
                { 
                    sbRefundIDs.Append(string.Format("{0}|{1}|{2}", response.Refund.RefundId, lRefundFee,response.Refund.RefundVersion));
                }
            }
            LogManager.GetLogger().FlowRecord(task, webShopInfo, RecordType.Release, string.Empty, string.Format("开始上传退款信息:{0},Code={1}", sbRefundIDs.ToString(), sCode));

            // One call serves both steps: with an empty sCode it asks for a verification code,
            // with a code it performs the refunds.
            RpRefundsAgreeResponse result = sdkClient.TBRpRefundsAgree(koShop, sbRefundIDs.ToString(), sCode);

            LogManager.GetLogger().FlowRecord(task, webShopInfo, RecordType.Release, string.Empty, string.Format("结束上传退款信息:{0}", result.Body));

            // Empty sCode: an empty string means the code was sent, otherwise the error text is
            // returned; the expected MsgCode differs by isTM. No task ID is returned on this path.
            if (string.IsNullOrEmpty(sCode))
            {
                if (isTM)
                {
                    return result.MsgCode == "10000" ? "" : result.SubErrMsg ?? result.Message;
                }
                else
                { 
                    return result.MsgCode == "SEND_CODE_SUCC" ? "" : result.SubErrMsg ?? result.Message;
                }
            }
            else
            {
                if (result.IsError)
                {
                    // An invalid verification code gets a fixed prompt; other errors return the
                    // remote message.
                    if (result.SubErrCode == "isv.invalid-parameter:code.invalid")
                    {
                        return "验证码错误,请确认后重新输入!";
                    }
                    else
                    {
                        return result.SubErrMsg ?? result.ErrMsg;
                    }
                }
                else
                {
                    bool flag = false;
                    // A non-error response still needs the expected MsgCode for its isTM kind;
                    // otherwise the failure is logged and the method still returns the task ID.
                    if (isTM)
                    {
                        flag = result.MsgCode == "40000";
                    }
                    else
                    { 
                        flag= result.MsgCode == "OP_SUCC";
                    }
                    if(!flag)
                    {
                        LogManager.GetLogger().FlowRecord(task, webShopInfo, RecordType.Release, string.Empty, string.Format("同意退款失败:{0}",result.Message));
                    
                    }
                    else
                    {
                        foreach (var _Result in result.Results)
                        {

                            // Each remote result is matched back to its fetched refund by RefundId
                            // and, below, to its FID by a linear scan of the hashtable; results
                            // with an empty RefundId are ignored.
                            RefundGetResponse _Respnse = listRefund.FirstOrDefault(r => r.Refund.RefundId == _Result.RefundId);
                            if (!string.IsNullOrEmpty(_Result.RefundId))
                            {
                                if (_Result.Succ)
                                {
                                    //成功，则调用退款调整服务表与退款日志表，并将退款状态置成1，表示已退款；
                                    LogManager.GetLogger().FlowRecord(task, webShopInfo, RecordType.Information, string.Empty, String.Format("网上订单【{1}】退款单号【{0}】退款操作成功", _Result.RefundId,_Respnse.Refund.Tid));
                                    string sRefundFID = "";
                                    foreach (string sFID in htrefundIDs.Keys)
                                    {
                                        if (_Respnse.Refund.RefundId.ToString() == htrefundIDs[sFID].ToString())
                                        {
                                            sRefundFID = sFID;
                                            break;//找到对应Refund_Id的FID就跳出循环i/j
                                        }
                                    }

                                    // lType follows HasGoodReturn and bIsDoRefund is true, so an
                                    // agreed refund always ends with FRefundStatus SUCCESS.
                                    UpdateRefundStatus(sRefundFID, false, _Respnse.Refund.HasGoodReturn ? 2 : 1, true, sRemark, sEmpID, _Respnse.Refund.RefundId);
                                    DownloadOrderByID(_Respnse.Refund.Tid);
                                }
                                else
                                {
                                    // Failures are only logged; local status is left as it was.
                                    LogManager.GetLogger().FlowRecord(task, webShopInfo, RecordType.Information, string.Empty, String.Format("网上订单【{2}】退款单号【{0}】退款操作失败:{1}", _Result.RefundId, _Result.Message,_Respnse.Refund.Tid));

                                }
                            }
                        }
                        // Counts every returned result, successful or not; failures are that count
                        // minus successes. With 5 results of which 3 succeed, the log reads 5, 3,
                        // 2.
                        int totalSucc = result.Results.Count();


                        // Amounts here are the decimal RefundFee values, not the cent values sent
                        // above; the success total sums only refunds having a successful result
                        // with the same ID.
                        decimal totalMoney = listRefund.Sum(rpp => Convert.ToDecimal(rpp.Refund.RefundFee));
                        decimal totalSuccMoney = listRefund.FindAll(rp => result.Results.Any(rs => rs.Succ && rs.RefundId == rp.Refund.RefundId)).Sum(rpp => Convert.ToDecimal(rpp.Refund.RefundFee));
                        int totalSuccNO = result.Results.Count(rp => rp.Succ);
                        LogManager.GetLogger().FlowRecord(task, webShopInfo, RecordType.Information, string.Empty, String.Format("退款总单数：{0},成功:{1},失败{2}", totalSucc, totalSuccNO, totalSucc - totalSuccNO));
                        LogManager.GetLogger().FlowRecord(task, webShopInfo, RecordType.Information, string.Empty, String.Format("退款总金额：{0:n2},成功:{1:n2},失败{2:n2}", totalMoney, totalSuccMoney, totalMoney - totalSuccMoney));
                    }
                }
            }
            return "OK:" + taskId;
        }

        /// <summary>
        /// Follows RefundAgree for the TM endpoints, but with no MsgCode check: any non-error
        /// response counts as done.
        /// </summary>
        public string TMRefundAgree(string sFids, string sCode, string sRemark, string sEmpID)
        {
            string taskId = Guid.NewGuid().ToString();
            TaskDAL.InsertNewTask(taskId, koShop.WebShopInfo.WebshopID, "批量退款:" + sFids, 114, 0);
            TaskInfo task = new TaskInfo(taskId);

            LogManager.GetLogger().FlowRecord(task, webShopInfo, RecordType.Release, string.Empty, string.Format("开始处理批量退款:{0},Code={1}", sFids, sCode));

            Hashtable htrefundIDs =TaoBaoDAL.GetRefundIDByFID(sFids);
            List<string> refundIDs =new List<string>();
            // Only the hashtable values, the refund IDs, are needed to fetch; FIDs are looked up
            // again after the call.
            foreach(string FID in htrefundIDs.Values)
            {
                refundIDs.Add(FID);
            }
            StringBuilder sbRefundIDs = new StringBuilder();

            // Refunds are fetched one at a time with SaleStatus.NonFinished; failed fetches are
            // left out of the upload list.
            List<TmallEaiOrderRefundGetResponse> listRefund = GetRefundTmall(task, refundIDs.ToArray(), SaleStatus.NonFinished);
            foreach (TmallEaiOrderRefundGetResponse response in listRefund)
            {
                long _refund_phase = response.RefundBill.RefundVersion;
                long lRefundFee = response.RefundBill.RefundFee;

                if (sbRefundIDs.Length > 0)
                {
                    sbRefundIDs.Append(",");
                }
                // Each entry is id|fee|version|phase; the fee is already an integer and is sent
                // unscaled, unlike RefundAgree.
                sbRefundIDs.Append(string.Format("{0}|{1}|{2}|{3}", response.RefundBill.RefundId, lRefundFee, _refund_phase, response.RefundBill.RefundPhase));

            }
            LogManager.GetLogger().FlowRecord(task, webShopInfo, RecordType.Release, string.Empty, string.Format("开始上传退款信息:{0},Code={1}", sbRefundIDs.ToString(), sCode));

            TmallEaiOrderRefundAgreeResponse result = sdkClient.TMAgreeRefundReturn(koShop, sbRefundIDs.ToString(), sCode);

            LogManager.GetLogger().FlowRecord(task, webShopInfo, RecordType.Release, string.Empty, string.Format("结束上传退款信息:{0}", result.Body));

            // Empty sCode requests the verification code: empty string on success, error text
            // otherwise.
            if (string.IsNullOrEmpty(sCode))
            {
                return result.IsError ? result.SubErrMsg ?? result.ErrMsg : "";
            }
            else
            {
                if (result.IsError)
                {
                   return result.SubErrMsg ?? result.ErrMsg;
                }
                else
                {
                    LogManager.GetLogger().FlowRecord(task, webShopInfo, RecordType.Release, string.Empty, string.Format("调用退款成功"));
                    foreach (var _Result in result.ResultList)
                    {

                        // Results are matched to fetched bills by text containment: the bill ID's
                        // text must occur within the result's RefundId text.
                        TmallEaiOrderRefundGetResponse _Respnse = listRefund.FirstOrDefault(r => _Result.RefundId.ToString().Contains(r.RefundBill.RefundId.ToString()));
                        if (_Result.IsSuccess == true)
                        {
                            //成功，则调用退款调整服务表与退款日志表，并将退款状态置成1，表示已退款；
                            LogManager.GetLogger().FlowRecord(task, webShopInfo, RecordType.Information, string.Empty, String.Format("网上订单【{1}】退款单号【{0}】退款操作成功", _Result.RefundId, _Respnse.RefundBill.Tid));
                            string sRefundFID = "";
                            foreach (string sFID in htrefundIDs.Keys)
                            {
                                long _refundID = _Respnse.RefundBill.RefundId;
                                if (_refundID.ToString() == htrefundIDs[sFID].ToString())
                                {
                                    sRefundFID = sFID;
                                    break;//找到对应Refund_Id的FID就跳出循环i/j
                                }
                            }

                            // RefundType "refund" gives lType 1, anything else 2.
                            UpdateRefundStatus(sRefundFID, false, _Respnse.RefundBill.RefundType=="refund" ? 1 : 2, true, sRemark, sEmpID, _Respnse.RefundBill.RefundId.ToString());
                            DownloadOrderByID(_Respnse.RefundBill.Tid.ToString());
                        }
                        else
                        {
                            // Failures are only logged; local status is left as it was.
                            LogManager.GetLogger().FlowRecord(task, webShopInfo, RecordType.Information, string.Empty, String.Format("网上订单【{2}】退款单号【{0}】退款操作失败:{1}", _Result.RefundId, _Result.Message, _Respnse.RefundBill.Tid));

                        }
                    }
                    int totalSucc = result.ResultList.Count();


                    decimal totalMoney = listRefund.Sum(rpp => Convert.ToDecimal(rpp.RefundBill.RefundFee));
                    decimal totalSuccMoney = listRefund.FindAll(rp => result.ResultList.Any(rs => rs.IsSuccess && rs.RefundId.ToString().Contains(rp.RefundBill.RefundId.ToString()))).Sum(rpp => Convert.ToDecimal(rpp.RefundBill.RefundFee));
                    int totalSuccNO = result.ResultList.Count(rp => rp.IsSuccess);
                    LogManager.GetLogger().FlowRecord(task, webShopInfo, RecordType.Information, string.Empty, String.Format("退款总单数：{0},成功:{1},失败{2}", totalSucc, totalSuccNO, totalSucc - totalSuccNO));
                    // RefundFee here is an integer amount, divided by 100 for display: a total of
                    // 1999 logs as 19.99.
                    LogManager.GetLogger().FlowRecord(task, webShopInfo, RecordType.Information, string.Empty, String.Format("退款总金额：{0:n2},成功:{1:n2},失败{2:n2}", totalMoney / 100, totalSuccMoney / 100, (totalMoney - totalSuccMoney)/100));
                }
            }
            return "OK:" + taskId;
        }
        /// <summary>
        /// 天猫同意退货
        /// </summary>
        /// <param name="task"></param>
        public void TMReturnGoodsAgree(TaskInfo task)
        {
            // addrID is parsed as a 64-bit integer; a non-numeric value throws FormatException
            // before any progress is set.
            string[] Header = task.TaskPara.Split('|');
            string phone = Header[1];//phone
            string store = Header[0];//store
            long addrID =Convert.ToInt64(Header[2]);//addrID
            string shipNumber = Header[4];
            Hashtable htrefundIDs = TaoBaoDAL.GetRefundIDByFID(Header[3]);
            TaskDAL.SetProgressStatus(task.TaskId, 0, "正在检查退款状态,请稍后...");
            // Hashtable values are cast to string for the fetch; a non-string value throws
            // InvalidCastException.
            List<TmallEaiOrderRefundGetResponse> tmRefund = GetRefundTmall(task, htrefundIDs.Values.Cast<string>().ToArray(), SaleStatus.NonFinished);
            TaskDAL.SetProgressStatus(task.TaskId, 20, "正在处理请求,请稍后");
            int j = 0;
            List<TmallEaiOrderRefundGetResponse> lstRespond = new List<TmallEaiOrderRefundGetResponse>();
            foreach (string sFID in htrefundIDs.Keys)
            {
                TmallEaiOrderRefundGetResponse result = tmRefund.FirstOrDefault(rf => rf.RefundBill.RefundId.ToString() == htrefundIDs[sFID].ToString());//返回查询 退款信息的第一个详细记录
                // Same dedup by shared response object as in the other batch methods.
                if (result != null && !lstRespond.Contains(result))
                {
                    lstRespond.Add(result);
                    // Status is compared upper-cased, so lower-case statuses from this endpoint
                    // still match.
                    if (result.RefundBill.Status.ToUpper() != TAORefundStatus.WAIT_SELLER_AGREE.ToString())
                    {
                        LogManager.GetLogger().FlowRecord(task, webShopInfo, RecordType.Information, string.Empty, String.Format("网上订单【{2}】退款单号【{0}】同意退货失败,失败原因:[{1}]", result.RefundBill.RefundId, "当前退款单状态已变更", result.RefundBill.Tid));
                        continue;
                    }

                    #region 天猫商城
                    // Trade status is reduced to Finished or NonFinished and sent with the refund
                    // version so the call targets the current state.
                    SaleStatus tradeStatus = result.RefundBill.TradeStatus.ToUpper() == "TRADE_FINISHED" ? SaleStatus.Finished : SaleStatus.NonFinished;
                    long refundVersion = result.RefundBill.RefundVersion;

                    PubResponse response = sdkClient.TMAgreeRefundReturnGoods(koShop, Convert.ToInt64(result.RefundBill.RefundId), tradeStatus, refundVersion, store, addrID);
                    if (response.IsError)
                    {
                        LogManager.GetLogger().FlowRecord(task, webShopInfo, RecordType.Information, string.Empty, String.Format("网上订单【{2}】退款单号【{0}】同意退货失败,失败原因:[{1}]", result.RefundBill.RefundId, response.SubErrMsg?? response.ErrMsg, result.RefundBill.Tid));
                    }
                    else
                    {
                        LogManager.GetLogger().FlowRecord(task, webShopInfo, RecordType.Information, string.Empty, String.Format("网上订单【{1}】退款单号【{0}】同意退货成功", result.RefundBill.RefundId, result.RefundBill.Tid));
                        UpdateRefundStatus(sFID, false, 2, false, phone, shipNumber, result.RefundBill.RefundId.ToString());
                        DownloadOrderByID(result.RefundBill.Tid.ToString());
                    }
                    #endregion
                    // Progress runs from 20 with post-increment: with four refunds the reports are
                    // 20, 40, 60, 80.
                    TaskDAL.SetProgressStatus(task.TaskId, 20 + j++ * 80 / tmRefund.Count, "调用接口同意退货");
                }
            }
        }

        /// <summary>
        /// 天猫拒绝退款
        /// </summary>
        /// <param name="refundFid"></param>
        /// <param name="refundCode"></param>
        /// <param name="sRemark"></param>
        /// <param name="sMessage"></param>
        /// <param name="sFileName"></param>
        /// <param name="sEmpID"></param>
        public string TMRefuseRefund(string refundFid,  string refundCode, string sRemark, string sMessage, string sFileName, string sEmpID)
        {
            // Fetches with SaleStatus.NonFinished; an error ends the method with the fetch
            // message.
            TmallEaiOrderRefundGetResponse refundResult = sdkClient.GetRefundTmall(koShop, refundCode, SaleStatus.NonFinished);
            if (refundResult.IsError)
            {
                return "获取退款单信息失败:" + (refundResult.SubErrMsg??refundResult.ErrMsg);
            }

            SaleStatus tradeStatus = refundResult.RefundBill.TradeStatus.ToUpper() == "TRADE_FINISHED" ? SaleStatus.Finished : SaleStatus.NonFinished;
            long refundVersion = refundResult.RefundBill.RefundVersion;
            // GetFile runs on every call: an empty name yields "", while a lookup failure throws
            // out of this method uncaught.
            string pathName = GetFile(sFileName);
            LogManager.GetLogger().FlowRecord(webShopInfo, RecordType.Release, string.Empty, string.Format("凭证文件:{0}",pathName));

            // An order whose TradeStatus is exactly "wait_send_good" gets only the local refuse
            // update with lType 1, like the forced-shipping short cut of the other refusal
            // methods.
            if(refundResult.RefundBill.TradeStatus=="wait_send_good")
            {
                try
                {
                    UpdateRefundStatus(refundFid, true, 1, true, sRemark, sEmpID, refundResult.RefundBill.RefundId.ToString());
                    return String.Format("网上订单【{1}】退款单号【{0}】已设置强制发货", refundResult.RefundBill.RefundId, refundResult.RefundBill.Tid);
                }
                catch (Exception er)
                {
                   return String.Format("网上订单【{0}】拒绝退款异常！",refundResult.RefundBill.Tid,er.Message);
                }
              
            }
            else
            {
                // The refusal carries trade status, refund version, the buyer message and the
                // evidence path.
                PubResponse result = sdkClient.TMRefuseRefund(koShop, refundResult.RefundBill.RefundId, tradeStatus, refundVersion, sMessage, pathName);
            
                if (result.IsError)
                {
                    return string.Format("网上订单【{0}】拒绝退款失败:{1}", refundResult.RefundBill.Tid, result.SubErrMsg ?? result.ErrMsg);
                }
                else
                {
                    // Unlike the TB paths, bIsDoRefund is always true here and lType comes from
                    // RefundType.
                    UpdateRefundStatus(refundFid, true, refundResult.RefundBill.RefundType == "refund" ? 1 : 2, true, sRemark, sEmpID,refundResult.RefundBill.RefundId.ToString());
                    DownloadOrderByID(refundResult.RefundBill.Tid.ToString());
                    return String.Format("网上订单【{0}】拒绝退款成功！", refundResult.RefundBill.Tid);
                }
            }
        }

        /// <summary>
        /// 天猫拒绝退货
        /// </summary>
        /// <param name="refundFid"></param>
        /// <param name="refundId"></param>
        /// <param name="sRemark"></param>
        /// <param name="message"></param>
        /// <param name="fileName"></param>
        /// <param name="sEmpID"></param>
        public string TMRefuseReturnGoods(string refundFid, string refundId, string sRemark,string message, string fileName, string sEmpID)
        {
            // Reads the refund through GetRefundByID; it must still be awaiting seller agreement.
            RefundGetResponse refundResult = sdkClient.GetRefundByID(koShop, refundId);
            if (refundResult.IsError)
            {
                return "获取退款单信息失败:" + (refundResult.SubErrMsg ?? refundResult.ErrMsg);
            }
            if (refundResult.Refund.Status != TAORefundStatus.WAIT_SELLER_AGREE.ToString())
            {
                return String.Format("网上订单【{0}】拒绝退货失败！当前退款单状态已改变", refundResult.Refund.Tid);
            }
            string sPhase = refundResult.Refund.RefundPhase;
            string sVersion = refundResult.Refund.RefundVersion.ToString();
            string pathName = GetFile(fileName);
            PubResponse tmResult = sdkClient.TMRefuseGoodsReturn(koShop, refundResult.Refund.RefundId, sPhase, sVersion, message, pathName);
            if (tmResult.IsError)
            {
                return string.Format("网上订单【{0}】拒绝退货失败:{1}", refundResult.Refund.Tid, tmResult.SubErrMsg ?? tmResult.ErrMsg);
            }
            // Both IsError and IsSuccess are checked: a response that is neither still returns a
            // failure message and writes nothing locally.
            if(tmResult.IsSuccess){
                // lType 2 with bIsDoRefund false and refuse set picks the third branch's refuse
                // codes and sets FRefundStatus to SELLER_REFUSE_BUYER.
                UpdateRefundStatus(refundFid, true, 2, false, sRemark, sEmpID, refundResult.Refund.RefundId);
                DownloadOrderByID(refundResult.Refund.Tid);
                return string.Format("网上订单【{0}】拒绝退货成功！", refundResult.Refund.Tid);
            }else{
            return string.Format("网上订单【{0}】拒绝退货失败！", refundResult.Refund.Tid);
            }
        }

        /// <summary>
        /// 检查SeesseionKey有效性
        /// </summary>
        /// <param name="strWebShopID"></param>
        /// <returns></returns>
        public string CheckRefundSession(string strWebShopID)
        {
            // An empty or null SubErrMsg counts as success, returning "OK:" followed by
            // result.result; otherwise SubErrMsg is returned alone.
            PubResponse result = sdkClient.CheckRefundSession(koShop);
            if (string.IsNullOrEmpty(result.SubErrMsg))
            {
                return "OK:"+result.result;
            }
            else
            {
                return result.SubErrMsg;
            }
        }

        /// <summary>
        /// 根据FIDS返回退款Response记录集合
        /// </summary>
        /// <param name="task"></param>
        /// <param name="Refunds"></param>
        /// <returns></returns>
        public List<RefundGetResponse> GetRefundByID(TaskInfo task, Hashtable Refunds)
        {
            // Fetches one refund per FID in hashtable order; several FIDs may share a refund ID,
            // and only the first successful fetch for each ID is kept and logged.
            List<RefundGetResponse> ListTMRefund = new List<RefundGetResponse>();
            foreach (string sFID in Refunds.Keys)
            {
                // Each FID costs a remote call even when its refund ID was already fetched.
                RefundGetResponse result = sdkClient.GetRefundByID(koShop, Refunds[sFID].ToString());
                if (!result.IsError)
                {
                    if (!ListTMRefund.Exists(rf => rf.Refund.RefundId.ToString() == Refunds[sFID].ToString()))
                    {
                        ListTMRefund.Add(result);
                        LogManager.GetLogger().FlowRecord(task, webShopInfo, RecordType.Information, string.Empty, string.Format("退款单号【{0}】下载成功", Refunds[sFID].ToString()));
                    }
                }
                else LogManager.GetLogger().FlowRecord(task, webShopInfo, RecordType.Information, string.Empty, string.Format("退款单号【{0}】下载失败:[{1}]", Refunds[sFID].ToString(), result.SubErrMsg??result.ErrMsg));
            }
            return ListTMRefund;
        }

        /// <summary>
        /// 调用客户端根据单据唯一ID和状态返回退款单
        /// </summary>
        /// <param name="task"></param>
        /// <param name="Refund_ids"></param>
        /// <returns>退款实体List</returns>
        public List<Refund> GetRefundBatch(TaskInfo task, List<string> Refund_ids)
        {
            string thisBatch = string.Empty;

            List<Refund> listRefund = new List<Refund>();

            // Consumes the caller's list, which is empty on return. 250 IDs are sent as batches of
            // 100, 100 and 50.
            while (Refund_ids.Count > 0)
            {
                //一次下载100张单据，由于退款单可能实现N+1退款（一单与多个退款单对应），所以判断最后的数据有无重复
                if (Refund_ids.Count > 100)
                {
                    thisBatch = string.Join(",", Refund_ids.Take(100)); //拆分100个
                    Refund_ids.RemoveRange(0, 100);
                }
                else
                {
                    thisBatch = string.Join(",", Refund_ids);
                    Refund_ids.Clear();
                }

                RefundsGetResponse result = sdkClient.GetRefundBatch(koShop, thisBatch);
                if (!result.IsError)
                {
                    if (result.Refunds != null)
                    {
                        foreach (Refund item in result.Refunds)
                        {
                            // Refunds seen in an earlier batch are not added twice, keyed by
                            // RefundId.
                            if (!listRefund.Exists(p => p.RefundId == item.RefundId))
                            {
                                listRefund.Add(item);
                            }
                        }
                    }
                    // Logs the running total after each batch, not that batch's own size.
                    LogManager.GetLogger().FlowRecord(task, webShopInfo, RecordType.Information, string.Empty, string.Format("批量下载退款单GetRefundBatch成功，共{0}张",listRefund.Count));
                }
                else
                {
                    // A failed batch is logged and its IDs dropped; later batches still run.
                    LogManager.GetLogger().FlowRecord(task, webShopInfo, RecordType.Information, string.Empty, string.Format("批量下载退款单GetRefundBatch失败，原因{0}，{1}", result.ErrMsg,result.SubErrMsg));
                }
            }

            return listRefund;
        }

        /// <summary>
        /// 天猫商城遍历退款FIDS集合返回退款EaiOrderResponse实体集合
        /// </summary>
        /// <param name="task"></param>
        /// <param name="RefundID"></param>
        /// <param name="status">订单的成功或者不成功状态</param>
        /// <returns>退款List</returns>
        public List<TmallEaiOrderRefundGetResponse> GetRefundTmall(TaskInfo task, string[] RefundID, SaleStatus status)
        {
            // No deduplication: a refund ID listed twice is fetched and added twice.
            List<TmallEaiOrderRefundGetResponse> ListTMRefund = new List<TmallEaiOrderRefundGetResponse>();
            foreach (string RefundId in RefundID)
            {
                TmallEaiOrderRefundGetResponse result = sdkClient.GetRefundTmall(koShop, RefundId, status);
                if (!result.IsError)
                {
                        ListTMRefund.Add(result);
                        LogManager.GetLogger().FlowRecord(task, webShopInfo, RecordType.Information, string.Empty, string.Format("退款单号【{0}】下载成功", RefundId));
                }else {
                    LogManager.GetLogger().FlowRecord(task, webShopInfo, RecordType.Information, string.Empty, string.Format("退款单号【{0}】下载失败:[{1}]", RefundId,result.SubErrMsg??result.ErrMsg));
                }
            }
            return ListTMRefund;
        }

        /// <summary>
        /// 修改时间：时间戳
        /// </summary>
        /// <param name="modified"></param>
        /// <returns>string</returns>
        public string GetTimeVersion(DateTime modified)
        {
            // Returns milliseconds since 1970-01-01 of the UTC time as text: 1970-01-01 00:00:01
            // UTC gives "1000". A value not marked UTC is treated as local time and converted
            // first.
            DateTime d1 = new DateTime(1970, 1, 1);
            double fENum = 0;
            fENum = (double)(modified.ToUniversalTime() - d1).TotalMilliseconds;
            return fENum.ToString();
        }

        /// <summary>
        /// 获取文件路径
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns>string</returns>
        public string GetFile(string fileName)
        {
            // A null or empty name returns "" without touching the file system, so callers can
            // pass optional file names.
            if (string.IsNullOrEmpty(fileName))
            {
                return "";
            }
            try
            {
                // Files go in a KDtempPath folder under the machine-level TEMP variable, created
                // on first use.
                string savePath = Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.Machine) + "\\KDtempPath\\";
                if (!System.IO.Directory.Exists(savePath))
                {
                    System.IO.Directory.CreateDirectory(savePath);
                }
                K3MOLSetting k3MOLSetting = new K3MOLSetting();
                // A false return becomes an exception; on success the path is savePath followed
                // directly by fileName.
                if (!k3MOLSetting.GetFilePathByFileName(MidData.PropString, savePath, fileName))
                {
                    throw new Exception("获取待上传文件异常!");
                }
                return savePath + fileName;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 更新退货退款状态
        /// </summary>
        /// <param name="sRefundFID">退款分录Id</param>
        /// <param name="bIsRefuse">拒绝或者同意的状态</param>
        /// <param name="bIsDoRefund">是退款还是退货</param>
        /// <param name="sRemark">备注</param>
        /// <param name="lType">同意退货的退款分录更新退货服务状态</param>
        public void UpdateRefundStatus(string sRefundFID, bool bIsRefuse, int lType, bool bIsDoRefund, string sRemark, string sEmpID,string lRefundCode)
        {
            // All statements are gathered into one batch and run by a single ExecuteSql call.
            StringBuilder sbUpdateREFFStatus = new StringBuilder();
            string sServiceStatus = "";//服务状态
            string sManageType = "";
            // lType 1, and otherwise bIsDoRefund true, pick the same codes; only lType other than
            // 1 with bIsDoRefund false uses the third pair, whose manage types differ. Refusal
            // always yields service status 38436.
            if (1 == lType)
            {
                if (bIsRefuse)
                {
                    sServiceStatus = "38436";//拒绝退货
                    sManageType = "38453";
                }
                else
                {
                    sServiceStatus = "38435";//退货退款
                    sManageType = "38452";
                }
            }
            else if (bIsDoRefund)
            {
                if (bIsRefuse)
                {
                    sServiceStatus = "38436";//拒绝退货
                    sManageType = "38453";
                }
                else
                {
                    sServiceStatus = "38435";//退款退货
                    sManageType = "38452";
                }
            }
            else
            {
                if (bIsRefuse)
                {
                    sServiceStatus = "38436";//拒绝退货
                    sManageType = "38455";
                }
                else
                {
                    sServiceStatus = "38433";//仅退货
                    sManageType = "38454";
                }
            }
            // Order entries linked to any IC_RefundInfo row with this refund code get the new
            // service status.
            sbUpdateREFFStatus.AppendLine(string.Format("Update IC_Web2ERPOrdersEntry Set FServiceStatus = {0} Where",sServiceStatus));
            sbUpdateREFFStatus.AppendLine(string.Format("FRefundFID in (Select FID From IC_RefundInfo Where FRefundCode = '{0}')",EscapeSql(lRefundCode)));
            // Copies one history row per IC_RefundInfo line with this code whose FIsRefuse is
            // still 0, with FType fixed at 0, the chosen manage type, the operator and the remark.
            sbUpdateREFFStatus.AppendLine("Insert into IC_RefundRecord(");
            sbUpdateREFFStatus.AppendLine("FRecordDate");
            sbUpdateREFFStatus.AppendLine(",FRecorder");
            sbUpdateREFFStatus.AppendLine(",FSource");
            sbUpdateREFFStatus.AppendLine(",FType");
            sbUpdateREFFStatus.AppendLine(",FManageType");
            sbUpdateREFFStatus.AppendLine(",FServiceType");
            sbUpdateREFFStatus.AppendLine(",FRefundAmount");
            sbUpdateREFFStatus.AppendLine(",FQty");
            sbUpdateREFFStatus.AppendLine(",FRemark");
            sbUpdateREFFStatus.AppendLine(",FEntryID");
            sbUpdateREFFStatus.AppendLine(",FItemID");
            sbUpdateREFFStatus.AppendLine(")");
            sbUpdateREFFStatus.AppendLine("Select ");
            sbUpdateREFFStatus.AppendLine("GetDate()");
            sbUpdateREFFStatus.AppendLine(",'" + EscapeSql(sEmpID) + "'");
            sbUpdateREFFStatus.AppendLine(",FServiceSource");
            sbUpdateREFFStatus.AppendLine(",FServiceType");
            sbUpdateREFFStatus.AppendLine("," + sManageType);
            sbUpdateREFFStatus.AppendLine(",0");
            sbUpdateREFFStatus.AppendLine(",FRefundAmount");
            sbUpdateREFFStatus.AppendLine(",FNum");
            sbUpdateREFFStatus.AppendLine(",'" + EscapeSql(sRemark) + "'");
            sbUpdateREFFStatus.AppendLine(",FEntryID");
            sbUpdateREFFStatus.AppendLine(",FItemID");
            sbUpdateREFFStatus.AppendLine("From IC_RefundInfo Where FIsRefuse = 0 And FRefundCode = '" + EscapeSql(lRefundCode) + "'");

            // Must run after the insert: setting FIsRefuse to 1 first would leave the insert's
            // FIsRefuse = 0 filter matching nothing, so a refusal would record no history.
            sbUpdateREFFStatus.AppendLine(string.Format("Update IC_RefundInfo Set FServiceStatus = {0},FIsRefuse = {1} Where FRefundCode = '{2}'", sServiceStatus, bIsRefuse ? 1 : 0, EscapeSql(lRefundCode)));
            // Final status: refusal gives SELLER_REFUSE_BUYER; agreement gives
            // WAIT_BUYER_RETURN_GOODS only for lType 2 without bIsDoRefund, SUCCESS otherwise.
            if (bIsRefuse)
            {
                sbUpdateREFFStatus.AppendLine(string.Format("Update IC_RefundInfo Set FRefundStatus = 'SELLER_REFUSE_BUYER' Where FRefundCode = '{0}'", EscapeSql(lRefundCode)));
            }
            else
            {
                if (2 == lType)
                {
                    if (bIsDoRefund)
                    {
                        sbUpdateREFFStatus.AppendLine(string.Format("Update IC_RefundInfo Set FRefundStatus = 'SUCCESS' Where FRefundCode = '{0}'", EscapeSql(lRefundCode)));
                    }
                    else
                    {
                        sbUpdateREFFStatus.AppendLine(string.Format("Update IC_RefundInfo Set FRefundStatus = 'WAIT_BUYER_RETURN_GOODS' Where FRefundCode = '{0}'", EscapeSql(lRefundCode)));
                    }
                }
                else
                {
                    sbUpdateREFFStatus.AppendLine(string.Format("Update IC_RefundInfo Set FRefundStatus = 'SUCCESS' Where FRefundCode = '{0}'", EscapeSql(lRefundCode)));
                }
            }
            MidData.ExecuteSql(sbUpdateREFFStatus.ToString());
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal: it's becomes
        /// it''s. Null stays null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }


    }
}
