/*
 * Service-layer classes that push ERP data to the online platform through the SDK wrappers: seller
 * memos built from logistics data, CRM member tasks, shop info and points, and internal messages,
 * plus merchant settings read from the system profile. Most SDK failures become text, SubErrMsg
 * when present and otherwise ErrMsg, which is collected or returned instead of thrown, so callers
 * decide whether to show or log it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.ECP.KOSDKFacade;
using Kingdee.ECP.LogFactory;
using Kingdee.ECP.Model;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.Order100.SDK;

namespace Kingdee.ECP.Bussiness
{
    /// <summary>
    /// 上传卖家备注：把ERP订单的物流公司和物流单号写到网上订单的卖家备注
    /// </summary>
    public class TradeAddMemoBLL
    {
        public string TradeAddMemoMsg { get; private set; }

        public void UpdateTradeMemo(List<string> fids)
        {
            StringBuilder err = new StringBuilder();
            KOOrder sdk = new KOOrder();
            DataTable dt = TradeAddMemoDAL.GetTradeInfo(fids);
            // Rows are grouped by site order id so each online order gets one memo; e.g. rows
            // 'X:1', 'X:1', 'Y:2' give the memo 'X:1;Y:2'.
            foreach (var tid in dt.AsEnumerable().GroupBy(r => r["FSiteOrderID"].ToString()))
            {
                // The first row's shop is used for the whole order.
                DataRow first = tid.First();
                string memo = string.Join(";", tid.Select(r => r["FLogisticsName"] + ":" + r["FLogisticsOrder"]).Distinct());
                try
                {
                    // A failure is appended as 'tid:message|' and does not stop later orders.
                    var rsp = sdk.UpdateTradeMomo(TaoBaoDAL.GetWebshopToStorages(first["FWebshopID"].ToString()), memo, tid.Key, null);
                    if (rsp.IsError)
                        err.AppendFormat("{0}:{1}|", tid.Key, string.IsNullOrEmpty(rsp.SubErrMsg) ? rsp.ErrMsg : rsp.SubErrMsg);
                }
                catch (Exception ex)
                {
                    err.AppendFormat("{0}:{1}|", tid.Key, ex.Message);
                }
            }
            // An empty message means no order failed.
            TradeAddMemoMsg = err.ToString();
        }
    }

    /// <summary>
    /// 云会员（CRM）：会员注册任务、会员资料、店铺基本信息、积分同步
    /// </summary>
    public class CloundVIPBLL
    {
        private readonly KOCloundVIP sdk = new KOCloundVIP();

        /// <summary>
        /// A null or non-KisResponse gives '没有返回', and success gives an empty string, which callers
        /// compare against to detect success.
        /// </summary>
        private static string Err(object rsp)
        {
            KisResponse r = rsp as KisResponse;
            return r == null ? "没有返回" : r.IsError ? (string.IsNullOrEmpty(r.SubErrMsg) ? r.ErrMsg : r.SubErrMsg) : string.Empty;
        }

        /// <summary>取各CRM网店的会员注册任务并回写处理结果</summary>
        public void ExecCrmTaskInfo()
        {
            foreach (WebShopInfo shop in TaoBaoDAL.GetCrmWebshopToStorages())
            {
                // The task body from the first call is passed back to UpdateCrmTaskInfo, and that
                // second call runs only when the first succeeded.
                KisResponse rsp = sdk.GetCrmTaskInfo(shop.SessionKey, "1") as KisResponse;
                string err = Err(rsp);
                if (err == string.Empty)
                    err = Err(sdk.UpdateCrmTaskInfo(shop.SessionKey, rsp.Body));
                // Errors are logged for each shop and the loop goes on to the next one.
                if (err != string.Empty)
                    LogManager.GetLogger().Write(shop, "会员注册任务出错：" + err);
            }
        }

        /// <summary>刷新会员积分（p_UpdateVIPPoints）</summary>
        public void UpdateICVIP()
        {
            CloundVIPDAL.UpdatePoints();
        }

        /// <summary>上传店铺基本信息（公司名称）</summary>
        public string UpdateCrmBaseInfo()
        {
            // SecurityElement.Escape escapes XML special characters so that a name with & or <
            // still produces well-formed XML.
            string reqXml = string.Format("<shop><company_name>{0}</company_name></shop>", System.Security.SecurityElement.Escape(AliPayDAL.GetCompanyName()));
            return Err(sdk.UploadCrmBaseInfo(CommDAL.GetToken(), reqXml));
        }

        /// <summary>同步指定手机号会员的积分，返回错误信息</summary>
        public string UpdatePoints(string mobiles)
        {
            // Refreshes points locally before the upload.
            CloundVIPDAL.UpdatePoints();
            // Commas at either end are trimmed before splitting, e.g. ",a,b," yields
            // <mobile>a</mobile><mobile>b</mobile>; an empty middle entry still yields an empty
            // element.
            string reqXml = "<members>" + string.Concat(mobiles.Trim(',').Split(',').Select(m => "<mobile>" + System.Security.SecurityElement.Escape(m) + "</mobile>")) + "</members>";
            return Err(sdk.UpdatePoints(CommDAL.GetToken(), reqXml));
        }
    }

    /// <summary>
    /// 商户（总公司）信息：小贷数据推送用，取t_SystemProfile中XiaoDai类的同名设置，公司名称缺省取账套公司名称
    /// </summary>
    public class MerchantInfoBLL
    {
        public MerchantInfo GetMerchantInfo()
        {
            MerchantInfo info = new MerchantInfo();
            // Each public property of MerchantInfo is filled through reflection from the XiaoDai
            // setting of the same name, so a new property brings a new lookup.
            foreach (var p in typeof(MerchantInfo).GetProperties())
            {
                // 没有设置的项取出为"0"
                string value = TaoBaoDAL.GetValueFromSystemProfile("XiaoDai", p.Name);
                p.SetValue(info, value == "0" ? null : value, null);
            }
            if (string.IsNullOrEmpty(info.company_name))
                info.company_name = AliPayDAL.GetCompanyName();
            return info;
        }
    }

    public partial class MessageBLL
    {
        /// <summary>
        /// 把订单100服务器的消息发给K3用户（按角色、用户组）
        /// </summary>
        private bool SendMsg(string title, string content, string roleId, string groupId)
        {
            // cmd is not created here; without it nothing is sent and false is returned.
            if (cmd == null)
                return false;
            try
            {
                // Exceptions are logged and reported as false rather than thrown.
                return cmd.SendMessage(MidData.PropString, title, content, roleId, groupId);
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Write("发送消息出错：" + ex.Message);
                return false;
            }
        }
    }
}
