/*
 * Uploads a company's sales data as JSON messages through the SDK's kingdee.producemsg call, at
 * most once a day during the 02:00 hour. Do gates each run by the clock and the last run time.
 * StartSend then loads the merchant record and the web shop table into fields that every later
 * send step reads, so those steps depend on StartSend running first. The steps run in a fixed
 * order: merchant, shops, trades, after-sale services, purchases, then items. Each message goes
 * through SendData, which waits one second and throws on an error response, and most steps catch
 * and log per record so that one bad row does not stop the rest.
 */
using Kingdee.ECP.ILogger;
using Kingdee.ECP.KOSDKFacade;
using Kingdee.ECP.LogFactory;
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.Order100.SDK;
using Kingdee.Order100.SDK.Response;
using Kingdee.Order100.SDK.Unit;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;

namespace Kingdee.ECP.Bussiness.XiaoDai
{

    /// <summary>
    /// 消贷客户端
    /// </summary>
    public class AlipayXiaodaiHost
    {
        //总公司信息
        MerchantInfo minfo;
        //公司名称
        string comName;
        //网店列表
        DataTable netShopList;
        //上次运行时间
        DateTime preTime;

        /// <summary>
        /// Starting ten days back lets the first qualifying call to Do pass the one-day check.
        /// </summary>
        public AlipayXiaodaiHost()
        {
            this.preTime = DateTime.Today.AddDays(-10);
        }


        /// <summary>
        /// 消贷数据上传
        /// </summary>
        public void Do(Dictionary<string, WebShopInfo> shopList)
        {
            DateTime currTime = DateTime.Now;
            // A run starts only from 02:11 to 02:59, and only when at least a full day has passed
            // since preTime.
            if (currTime.Hour == 2)
            {
                if (DateTime.Now.Minute > 10)
                {
                    // preTime holds the exact start time, so the window drifts: after a run at
                    // 02:15, the next day's calls before 02:15 are under one day apart and return.
                    if ((DateTime.Now - this.preTime).TotalDays < 1)
                    {
                        return;
                    }
                    // preTime is updated before sending, so a run that fails part way is not
                    // repeated that day.
                    this.preTime = DateTime.Now;

                    this.StartSend();

                }
            }
        }

        //开始上传
        public void StartSend()
        {
            // Stops without sending anything when there is no merchant record or it has no company
            // name, since every message carries comName.
            MerchantInfoBLL minfoBLL = new MerchantInfoBLL();
            //1 第一部分：总公司信息，只有总公司才发送
            minfo = minfoBLL.GetMerchantInfo();
            if (minfo == null)
                return;

            comName = minfo.company_name;
            if (string.IsNullOrEmpty(comName))
                return;

            //获取该用户下的网店
            this.netShopList = AliPayDAL.GetShopList();

            //2 发送总公司消息
            SendMerchantInfo();

            //3 发送子公司信息,总公司的所有网店
            SendShop();

            //4 发送交易资料
            SendTradeData();

            //5 发送商品客服信息
            Service();

            //6 发送进货信息
            PurchaseOrder();

            //7SKU信息
            ShopItem();
        }


        //发送数据
        private void SendData(string topic, string data)
        {
            // The one-second pause before each post spaces out the messages; an upload of N
            // records takes at least N seconds.
            System.Threading.Thread.Sleep(1000);

            //构造业务实体
            KisDictionary msgParams = new KisDictionary();
            msgParams.Add("topic", topic);
            msgParams.Add("content", data);

            //获取远程服务引用
            AutoRetryClient sdk = KOShop.GetClient();
            sdk.SetFormat("json");
            //doPost是泛型方法，参数是某业务实体的响应类，通常是XXResponse类，该类位于Kingdee.Order100.SDK.Response命名空间下，根据实际的调用业务确定。
            PubResponse rsp = sdk.DoPost<PubResponse>("kingdee.producemsg", CommDAL.GetToken(), msgParams);
            // An error response is turned into an exception carrying SubErrMsg, which the calling
            // step catches and logs.
            if (rsp.IsError)
            {
                throw new Exception(rsp.SubErrMsg);
            }
        }

        //1.发送总公司信息
        private void SendMerchantInfo()
        {
            //如果不是总公司，不发送信息
            if (string.IsNullOrEmpty(minfo.loan_lifetime))
                return;

            //回流时间
            minfo.reflow_date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            // Reached only when loan_lifetime is set; reflow_date is stamped on minfo just before
            // the whole object is serialized.
            string jsonData = JsonConvert.SerializeObject(minfo);
            //发送消息
            try
            {
                SendData("alipay_xiaodai_MerchantInfo", jsonData);
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Write("发送总公司信息出错：" + ex.ToString());
            }
        }

        //2.发送网店信息
        private void SendShop()
        {
            // A single try wraps the whole loop, so the first failed shop message also skips the
            // remaining shops.
            try
            {
                StringBuilder sb;
                foreach (DataRow dr in netShopList.Rows)
                {
                    sb = new StringBuilder();
                    sb.Append("{");
                    sb.AppendFormat("\"seller_company\":\"{0}\",", comName);
                    sb.AppendFormat("\"seller_nick\":\"{0}\",", dr["FSellerAccount"].ToString());
                    sb.AppendFormat("\"sale_platform\":\"{0}\",", dr["FShopCategory"].ToString());
                    sb.AppendFormat("\"corp_shop_relation\":\"{0}\",", "商家直营");
                    sb.AppendFormat("\"reflow_date\":\"{0}\"", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    sb.Append("}");


                    SendData("alipay_xiaodai_CorpShop", sb.ToString());
                }
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Write("发送交易资料出错：" + ex.ToString());
            }
        }

        //3.发送交易资料
        private void SendTradeData()
        {
            // For each shop row, the DAL gets the shop id and fid and passes trade rows to the
            // delegate. A failure converting fid is outside any try here, so it propagates out of
            // StartSend and the later steps do not run.
            foreach (DataRow dr in netShopList.Rows)
            {
                //获取网店的交易资料
                string webId = dr["fwebshopid"].ToString();
                int fid = Convert.ToInt32(dr["fid"]);

                AliPayDAL.GetTrade(webId, fid, delegate(DataTable tradeDT)
                {
                    StringBuilder sb;
                    foreach (DataRow dr1 in tradeDT.Rows)
                    {
                        // Only rows with a site order id and a non-empty shipment order id are
                        // sent.
                        if (dr1["FSiteOrderID"] != DBNull.Value && dr1["FOrderID"] != DBNull.Value && !string.IsNullOrEmpty(dr1["FOrderID"].ToString()))
                        {
                            // A missing pick date falls back to the site modify date, written into
                            // the row itself so the formatting below reads a single column.
                            if (dr1["FPickDate"] == DBNull.Value || dr1["FPickDate"] == null)
                            {
                                dr1["FPickDate"] = dr1["FSiteModifydate"];
                            }

                            try
                            {
                                sb = new StringBuilder();
                                sb.Append("{");

                                //买家取货时间
                                sb.AppendFormat("\"consign_time\":\"{0}\",", Convert.ToDateTime(dr1["FPickDate"]).ToString("yyyy-MM-dd HH:mm:ss"));
                                //数量
                                sb.AppendFormat("\"num\":{0},", Convert.ToInt32(dr1["FQuantity"]).ToString());
                                //商品Id
                                sb.AppendFormat("\"num_iid\":\"{0}\",", dr1["FItemID"].ToString());
                                //买家的支付时间
                                if (dr1["FSitePayDate"] != DBNull.Value && dr1["FSitePayDate"] != null)
                                {
                                    // pay_time is left out of the JSON when the row has no payment
                                    // date.
                                    sb.AppendFormat("\"pay_time\":\"{0}\",", Convert.ToDateTime(dr1["FSitePayDate"]).ToString("yyyy-MM-dd HH:mm:ss"));
                                }
                                //原价
                                sb.AppendFormat("\"price\":\"{0}\",", Convert.ToDecimal(dr1["FPrice"]).ToString("0.00"));

                                //订单id
                                sb.AppendFormat("\"tid\":\"{0}\",", dr1["FSiteOrderID"].ToString());
                                //出货单id
                                sb.AppendFormat("\"shipment_id\":\"{0}\",", dr1["FOrderID"].ToString());
                                //经营渠道主体id=卖家nick
                                sb.AppendFormat("\"seller_nick\":\"{0}\",", (dr["FSellerAccount"]).ToString());
                                //销售平台=卖家类型
                                sb.AppendFormat("\"sale_platform\":\"{0}\",", dr["FShopCategory"].ToString());
                                //卖家公司=总公司的名称
                                sb.AppendFormat("\"seller_company\":\"{0}\",", comName);

                                //交易类型 = direct_sales  线上直营 default_sales=线上代理  online_sales = 加盟网店代销     online_sales_discount=代销折扣单（经销） 
                                sb.AppendFormat("\"type\":\"{0}\",", "direct_sales");
                                //回流时间
                                sb.AppendFormat("\"reflow_date\":\"{0}\"", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                                sb.Append("}");

                                // Each trade row is its own message; a failure is logged and the
                                // loop moves on to the next row.
                                SendData("alipay_xiaodai_Order", sb.ToString());

                            }
                            catch (Exception ex)
                            {
                                LogManager.GetLogger().Write("发送交易资料出错：" + ex.ToString());
                            }

                        }
                    }
                });

            }

        }

        //4.发送商品客服信息
        private void Service()
        {
            foreach (DataRow dr in netShopList.Rows)
            {
                //获取网店的交易资料
                string webId = dr["fwebshopid"].ToString();
                int fid = Convert.ToInt32(dr["fid"]);

                // Follows the same per-shop pattern as SendTradeData but reads after-sale service
                // rows. Here, unlike the shop and trade messages, sale_platform has the substring
                // 商城 removed from the shop category.
                AliPayDAL.GetXiaodaiService(webId, fid, delegate(DataTable ServiceDT)
                {
                    StringBuilder sb;
                    foreach (DataRow dr1 in ServiceDT.Rows)
                    {

                        try
                        {
                            sb = new StringBuilder();
                            sb.Append("{");

                            //卖家公司
                            sb.AppendFormat("\"seller_company\":\"{0}\",", comName);
                            //销售平台
                            sb.AppendFormat("\"sale_platform\":\"{0}\",", dr["FShopCategory"].ToString().Replace("商城", ""));
                            //卖家nick
                            sb.AppendFormat("\"seller_nick\":\"{0}\",", dr["FSellerAccount"].ToString());
                            //订单id
                            sb.AppendFormat("\"tid\":\"{0}\",", Convert.ToString(dr1["FSiteOrderID"]));
                            //商品id
                            sb.AppendFormat("\"num_iid\":\"{0}\",", Convert.ToString(dr1["FItemID"]));
                            //申请时间
                            sb.AppendFormat("\"apply_time\":\"{0}\",", Convert.ToDateTime(dr1["FCreateDate"]).ToString("yyyy-MM-dd HH:mm:ss"));
                            //退换方案
                            sb.AppendFormat("\"solution\":\"{0}\",", "退货不重新发货");
                            //退款金额
                            sb.AppendFormat("\"refund_amount\":\"{0}\",", Convert.ToDecimal(dr1["FRefundAmount"]).ToString("0.00"));
                            //回流时间
                            sb.AppendFormat("\"reflow_date\":\"{0}\"", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                            sb.Append("}");

                            SendData("alipay_xiaodai_Service", sb.ToString());


                        }
                        catch (Exception ex)
                        {
                            LogManager.GetLogger().Write("发送商品退换货数据出错：" + ex.ToString());
                        }
                    }
                });
            }
        }

        //5.发送进货信息
        private void PurchaseOrder()
        {
            foreach (DataRow dr in netShopList.Rows)
            {
                //获取网店的交易资料
                string webId = dr["fwebshopid"].ToString();
                int fid = Convert.ToInt32(dr["fid"]);

                // Purchase rows also arrive per shop. The num field uses the "0" format, which
                // rounds the decimal quantity to a whole number, e.g. 12.6 becomes 13.
                AliPayDAL.PurchaseOrder(webId, fid, delegate(DataTable ServiceDT)
                {
                    StringBuilder sb;
                    foreach (DataRow dr1 in ServiceDT.Rows)
                    {
                        // The builder is created outside the try so the catch can log the partly
                        // built JSON together with the error message.
                        sb = new StringBuilder();
                        try
                        {
                            sb.Append("{");
                            //卖家公司
                            sb.AppendFormat("\"seller_company\":\"{0}\",", comName);
                            //数量
                            sb.AppendFormat("\"num\":{0},", Convert.ToDecimal(dr1["FQty"]).ToString("0"));
                            //商品Id
                            sb.AppendFormat("\"num_iid\":\"{0}\",", Convert.ToString(dr1["FItemID"]));
                            //进货时间
                            sb.AppendFormat("\"purchase_date\":\"{0}\",", Convert.ToDateTime(dr1["FDate"]).ToString("yyyy-MM-dd HH:mm:ss"));
                            //进货单id
                            sb.AppendFormat("\"purchase_id\":\"{0}\",", Convert.ToString(dr1["FBillNo"]));
                            //进货价格
                            sb.AppendFormat("\"purchase_price\":\"{0}\",", Convert.ToDecimal(dr1["FPrice"]).ToString("0.00"));

                            //回流时间
                            sb.AppendFormat("\"reflow_date\":\"{0}\"", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                            sb.Append("}");

                            SendData("alipay_xiaodai_PurchaseOrder", sb.ToString());
                        }
                        catch (Exception ex)
                        {
                            LogManager.GetLogger().Write(string.Format("发送采购单数据出错：{0} error:{1}", sb.ToString(), ex.Message));
                        }
                    }
                });
            }

        }

        //6.发送总商品信息
        private void ShopItem()
        {
            // Items are fetched once for the whole company rather than per shop. The quantity is
            // converted with ToInt64, item_date is the send time, and all four prices are sent as
            // the fixed text 0.00.
            AliPayDAL.XiaodaiItem(delegate(DataTable itemVerDT)
            {
                StringBuilder sb;
                foreach (DataRow dr in itemVerDT.Rows)
                {
                    sb = new StringBuilder();
                    try
                    {
                        sb.Append("{");
                        //卖家公司
                        sb.AppendFormat("\"seller_company\":\"{0}\",", comName);
                        //数量
                        sb.AppendFormat("\"num\":{0},", Convert.ToInt64(dr["FQty"]));
                        //商品Id
                        sb.AppendFormat("\"num_iid\":\"{0}\",", Convert.ToString(dr["FNumber"]));
                        //商品名称
                        sb.AppendFormat("\"name\":\"{0}\",", Convert.ToString(dr["FName"]));
                        //创建时间
                        sb.AppendFormat("\"item_date\":\"{0}\",", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        //成本价格
                        sb.AppendFormat("\"cost_price\":\"{0}\",", "0.00");
                        //供货价
                        sb.AppendFormat("\"fenxiao_price\":\"{0}\",", "0.00");
                        //零售价
                        sb.AppendFormat("\"online_price\":\"{0}\",", "0.00");
                        //吊牌价
                        sb.AppendFormat("\"tag_price\":\"{0}\",", "0.00");
                        //回流时间
                        sb.AppendFormat("\"reflow_date\":\"{0}\"", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

                        sb.Append("}");
                        SendData("alipay_xiaodai_Item", sb.ToString());

                    }
                    catch (Exception ex)
                    {
                        // A row whose conversion or send fails is logged with its partial JSON and
                        // skipped.
                        LogManager.GetLogger().Write(string.Format("发送商品数据出错：{0} error:{1}", sb.ToString(), ex.Message));
                    }
                }
            });

        }

    }
}
