/*
 * Requests courier waybill numbers for a batch of local orders and saves what comes back. The
 * constructor sets up two in-memory tables that share one random name suffix, and loads sender
 * data once. GetLogisticsOrder then calls DealWithRequest for each trade: it builds one
 * OrderService XML request, with the helper methods appending parts to a single StringBuilder, and
 * posts it with an MD5/Base64 verify code. If the reply is empty it falls back to an
 * OrderSearchService query. Parsed replies become in-memory rows, which SaveLogisticsOrder bulk
 * copies into temp tables inside one transaction before updating existing rows and inserting new
 * ones. Per-order failures come back as "orderID，message|" segments joined into one string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.ECP.SQLServerDAL;
using System.Xml.Linq;
using Kingdee.ECP.LogFactory;
using System.Data.SqlClient;
using System.Data;
using Kingdee.ECP.Model;

namespace Kingdee.ECP.Bussiness.WayBill
{
    /// <summary>
    /// 顺风获取物流单号接口
    /// </summary>
    public class SfexpressWayBill
    {
        /// <summary>
        /// 订单下单接口服务代码
        /// </summary>
        private const string OrderService = "OrderService";
        /// <summary>
        /// 订单查询接口服务代码
        /// </summary>
        private const string OrderSearchService = "OrderSearchService";

        /// <summary>
        /// 接口请求地址
        /// </summary>
        private string serviceURL;

        #region 创建临时表和插入记录的语句
        /// <summary>
        /// 创建临时表语句
        /// </summary>
        private const string CreateSQL = @"---创建临时表
IF OBJECT_ID(N'tempdb..#{0}', N'U') IS NOT NULL
    DROP TABLE #{0}

CREATE TABLE #{0}
(
	FID INT NOT NULL PRIMARY KEY,
	FOrderID NVARCHAR(50) NOT NULL,
    FNewOrderID NVARCHAR(100) NOT NULL,
    FLogisticsOrder NVARCHAR(40) NOT NULL,
	FMailNo NVARCHAR(4000) NOT NULL,
	FOriginCode NVARCHAR(20) NOT NULL,
	FDestCode NVARCHAR(20) NOT NULL,
	FReturnTrackingNo NVARCHAR(60) NULL,
	FAgentMailNo NVARCHAR(4000) NULL,
	FFilterResult NVARCHAR(10) NULL,
	FRemark NVARCHAR(100) NULL,
	FPayMethod INT NOT NULL,
	FCustID NVARCHAR(255) NOT NULL,
	FExpressType INT NOT NULL,
	FThirdArea NVARCHAR(50) NOT NULL,
    FInsuredValue DECIMAL(28,10),        
    FInsuredPremium DECIMAL(28,10),
    FParcelQuantity INT
)

IF OBJECT_ID(N'tempdb..#{1}', N'U') IS NOT NULL
    DROP TABLE #{1}

CREATE TABLE #{1}
(
	FID INT NOT NULL PRIMARY KEY,
	FCollectionMoney DECIMAL(23,10) NOT NULL,
	FCODMark NVARCHAR(10) NOT NULL DEFAULT '',   --货到付款标识：COD
    FCODCustID NVARCHAR(255) NOT NULL DEFAULT ''
)";
        /// <summary>
        /// 插入记录语句
        /// </summary>
        private const string InsertSQL = @"---新增顺丰电子面单获取的数据
INSERT INTO IC_SfexpressLogisticsOrder(FID,FOrderID,FNewOrderID,FLogisticsOrder,FMailNo,FOriginCode,FDestCode,FReturnTrackingNo,FAgentMailNo,FFilterResult,FRemark,FPayMethod,FCustID,FExpressType,FThirdArea,FInsuredValue,FInsuredPremium,FParcelQuantity)
SELECT FID,FOrderID,FNewOrderID,FLogisticsOrder,FMailNo,FOriginCode,FDestCode,FReturnTrackingNo,FAgentMailNo,FFilterResult,FRemark,FPayMethod,FCustID,FExpressType,FThirdArea,FInsuredValue,FInsuredPremium,FParcelQuantity
FROM #{0} t1 WHERE NOT EXISTS (SELECT 1 FROM IC_SfexpressLogisticsOrder WHERE FID = t1.FID)

---插入货到付款金额和标识
INSERT INTO IC_LogisticsAddService(FID,FCollectionMoney,FCODMark,FCODCustID)
SELECT FID,FCollectionMoney,FCODMark,FCODCustID
FROM #{1} t1 WHERE NOT EXISTS (SELECT 1 FROM IC_LogisticsAddService WHERE FID = t1.FID)

---删除临时表
DROP TABLE #{0}
DROP TABLE #{1}";
        /// <summary>
        /// 更新表数据
        /// </summary>
        private const string UpdateSQL = @"---更新顺丰电子面单获取的数据
UPDATE t1
SET t1.FOrderID = t2.FOrderID,t1.FNewOrderID = t2.FNewOrderID,t1.FLogisticsOrder = t2.FLogisticsOrder,t1.FMailNo = t2.FMailNo,
t1.FOriginCode = t2.FOriginCode,t1.FDestCode = t2.FDestCode,t1.FReturnTrackingNo = t2.FReturnTrackingNo,
t1.FAgentMailNo = t2.FAgentMailNo,t1.FFilterResult = t2.FFilterResult,t1.FRemark = t2.FRemark,
t1.FPayMethod = t2.FPayMethod,t1.FCustID = t2.FCustID,t1.FExpressType = t2.FExpressType,t1.FThirdArea = t2.FThirdArea,
t1.FInsuredValue = t2.FInsuredValue,t1.FInsuredPremium = t2.FInsuredPremium,t1.FParcelQuantity = t2.FParcelQuantity
FROM IC_SfexpressLogisticsOrder t1 INNER JOIN #{0} t2 ON t1.FID = t2.FID

---更新订单的物流单号
UPDATE t1 SET t1.FLogisticsOrder = t2.FLogisticsOrder 
FROM IC_Web2ERPOrders t1 INNER JOIN #{0} t2 ON t1.FID = t2.FID

---更新货到付款标识和金额
UPDATE t1 SET t1.FCollectionMoney = t2.FCollectionMoney,t1.FCODMark = t2.FCODMark,t1.FCODCustID = t2.FCODCustID
FROM IC_LogisticsAddService t1 INNER JOIN #{1} t2 ON t1.FID = t2.FID";
        #endregion

        /// <summary>
        /// Both names share one GUID suffix from CreateTempTable and are also the DataTable names,
        /// so InsertData's "#" + TableName targets exactly the temp tables that CreateSQL creates
        /// from these same values.
        /// </summary>
        private string logisticsTableName;
        private string serviceTableName;

        /// <summary>
        /// 订单商品信息
        /// </summary>
        private DataTable dtWebOrderItems;
        /// <summary>
        /// 发货地址信息
        /// </summary>
        private DataTable sendAddrInfo;
        /// <summary>
        /// 网店信息
        /// </summary>
        private DataTable webshopListdt;
        /// <summary>
        /// 订单物流信息
        /// </summary>
        private DataTable dtLogisticsOrder;
        /// <summary>
        /// 订单增值服务信息
        /// </summary>
        private DataTable dtAddService;

        /// <summary>
        /// 构造函数
        /// </summary>
        public SfexpressWayBill()
        {
            // Must run first: it creates dtLogisticsOrder and dtAddService, which DealWithResponse
            // adds rows to and SaveLogisticsOrder reads.
            CreateTempTable();
            // Loaded once per instance and searched by SetSendInfo for every order, so changes
            // made after construction are not seen.
            sendAddrInfo = SendGoodDAL.GetSendAddrInfo();
            webshopListdt = SendGoodDAL.GetWebShopListForSfexpress();
        }

        /// <summary>
        /// 获取顺风物流单号
        /// </summary>
        /// <param name="localTid"></param>
        /// <returns></returns>
        public string GetLogisticsOrder(List<string> localTid)
        {
            //获取交易订单信息
            DataTable dt = SendGoodDAL.GetSfexpressTrades(localTid);
            // Returns early with a single message; early returns here keep their trailing "|"
            // because they skip the trimming step further down.
            if (dt == null || dt.Rows.Count == 0)
            {
                return "未取得对应的订单信息!|";
            }
            LogManager.GetLogger().Write(string.Format("开始获取顺风运单号，共{0}个订单", dt.Rows.Count));


            // Each per-order message already ends in "|", so appending them in sequence yields a
            // "|"-separated list.
            StringBuilder strError = new StringBuilder();

            //顺丰电子面单是否需要转换订单重量
            bool isTransferWeight = GetWhetherTransferWeight();
            // Stays null when weight transfer is off; DealWithRequest checks for null before
            // looking anything up.
            Dictionary<string, decimal> dctWeight = null;
            if (isTransferWeight)
            {
                dctWeight = SendGoodDAL.GetTradesWeight(localTid);
            }

            //获取顺丰接口请求地址参数
            serviceURL = SendGoodDAL.GetECSystemProfileValue("SFExpressURL");
            // serviceURL is an instance field that Do reads later, so it must be set before any
            // order is processed.
            if (string.IsNullOrEmpty(serviceURL))
            {
                return "接口请求地址为空!|";
            }
            //获取订单商品信息
            dtWebOrderItems = SendGoodDAL.GetWebOrderItems(localTid);
            // All items for every requested order are loaded in one query; SetItemInfo later
            // filters them by FOrderID.
            if (dtWebOrderItems == null || dtWebOrderItems.Rows.Count == 0)
            {
                return "未取得订单商品信息！|";
            }

            //处理每个订单
            foreach (DataRow row in dt.Rows)
            {
                // A failing order does not stop the loop; a null or empty result means a row was
                // added to dtLogisticsOrder.
                string result = DealWithRequest(row, isTransferWeight, dctWeight);

                if (!string.IsNullOrEmpty(result))
                {
                    strError.Append(result);
                }
            }
            dt.Dispose();

            //保存物流单号和打印快递单的数据
            if (dtLogisticsOrder.Rows.Count > 0)
            {
                // The database is skipped when no order succeeded; COD rows are only added
                // together with a logistics row, so checking this one table is enough.
                SaveLogisticsOrder();
            }

            //去掉最后一个“|”
            if (strError.Length > 0)
            {
                // Example: "A，x|B，y|" becomes "A，x|B，y".
                strError.Remove(strError.Length - 1, 1);
            }


            LogManager.GetLogger().Write("获取顺风运单号完成");

            // An empty string means every order got a waybill number and the save completed.
            return strError.ToString();
        }

        /// <summary>
        /// 处理顺风物流单号
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        private string DealWithRequest(DataRow row, bool isTransferWeight, Dictionary<string, decimal> dctWeight)
        {
            // Used as the prefix of every message, as the key into dctWeight and as the filter
            // value in SetItemInfo.
            string orderID = Convert.ToString(row["FOrderID"]);

            // Any exception below, including a reply that fails to parse or lacks an expected
            // element, is turned into this order's message by the catch block.
            try
            {
                //验证
                if (Convert.ToInt32(row["FLogisticsID"]) == 0)
                {
                    return string.Format("{0}，未设置物流公司!|", orderID);
                }
                if (string.IsNullOrEmpty(Convert.ToString(row["FDeliveryAddress"])))
                {
                    return string.Format("{0}，未取得发货地址信息!|", orderID);
                }

                // Trimmed so that values made only of whitespace count as missing in the checks
                // below.
                string clientCode = Convert.ToString(row["FClientCode"]).Trim();
                string checkword = Convert.ToString(row["FCheckword"]).Trim();
                string custID = Convert.ToString(row["FCustid"]).Trim();
                int payMethod = Convert.ToInt32(row["FPayMethod"]);
                int expressType = Convert.ToInt32(row["FExpressType"]);
                string CODCustID = Convert.ToString(row["FCODCustID"]).Trim();

                if (string.IsNullOrEmpty(clientCode))
                {
                    return string.Format("{0}，未设置顾客编码，请到物流设置中设置!|", orderID);
                }
                if (string.IsNullOrEmpty(checkword))
                {
                    return string.Format("{0}，未设置生产环境校验字段，请到物流设置中设置!|", orderID);
                }
                // Only pay methods 1, 2 and 3 are accepted; 0, negative values and values of 4 or
                // more are rejected.
                if (payMethod <= 0 || payMethod > 3)
                {
                    return string.Format("{0}，未设置付款方式，请到物流设置中设置!|", orderID);
                }
                if (expressType <= 0)
                {
                    return string.Format("{0}，未设置快件类型，请到物流设置中设置!|", orderID);
                }
                if (payMethod == 3 && string.IsNullOrEmpty(custID))
                {
                    return string.Format("{0}，付款方式为第三方付时必须设置月结帐号，请到物流设置中设置!|", orderID);
                }

                StringBuilder sb = new StringBuilder();
                // A fresh id is made on every call, "WD" plus 32 hex digits; the search fallback
                // reuses it, and it is stored as FNewOrderID.
                string newOrderID = "WD" + Guid.NewGuid().ToString("N");  
                // The Order start tag stays open across several steps: attributes are appended
                // here, then by SetSendInfo, then by SetReviInfo, which closes it with ">" so that
                // the Cargo and AddedService children can follow.
                sb.AppendFormat("<Request service=\"{0}\" lang=\"zh-CN\">", OrderService).AppendLine();
                sb.AppendFormat("<Head>{0}</Head>", clientCode).AppendLine();
                sb.AppendLine("<Body>");
                //订单信息
                sb.AppendFormat("<Order orderid=\"{0}\" " +
                    "express_type=\"{1}\" " +   //快件产品类别：1-顺丰特惠、2-顺丰标快、6-电商特惠
                    "pay_method=\"{2}\"", newOrderID, expressType, payMethod); //1：寄方付、2：收方付，3：第三方付
                // The custid attribute is left out entirely when no account is set.
                if (!string.IsNullOrEmpty(custID))
                {
                    sb.AppendFormat(" custid=\"{0}\"", custID);
                }
                int parcelQuantity = Convert.ToInt32(row["FParcelQuantity"]);
                sb.AppendFormat(" parcel_quantity=\"{0}\"", parcelQuantity);  //包裹数，值大于1时，每个子单号+（1，2，3...）

                //订单重量为0时，使用获取的订单重量
                decimal tradeWeight = Convert.ToDecimal(row["FWeight"]);
                // The row weight wins unless it is zero. Example: FWeight 0 and dctWeight[orderID]
                // = 1.5 gives 1.5; a non-zero FWeight is kept as it is.
                if (tradeWeight == 0 && dctWeight != null && dctWeight.ContainsKey(orderID))
                {
                    tradeWeight = dctWeight[orderID];
                }
                // The weight is sent only when transfer is switched on and the resulting weight is
                // positive.
                if (isTransferWeight && tradeWeight > 0)
                {
                    sb.AppendFormat(" cargo_total_weight=\"{0}\"", tradeWeight);   //总物品重量，单位kg
                }

                decimal codAmount = 0;
                // Must run before SetReviInfo, because SetReviInfo writes the ">" that ends the
                // Order attributes.
                string resultInfo = SetSendInfo(sb, row, orderID);
                if (!string.IsNullOrEmpty(resultInfo))
                {
                    return resultInfo;
                }
                SetReviInfo(sb, row);

                resultInfo = SetItemInfo(sb, row, orderID);
                if (!string.IsNullOrEmpty(resultInfo))
                {
                    return resultInfo;
                }

                // COD is allowed only with pay methods 1 and 3; pay method 2 is rejected further
                // down.
                bool isCod = Convert.ToBoolean(row["FIsCod"]);
                if (isCod)
                {
                    if (payMethod == 1 || payMethod == 3)
                    {
                        if (string.IsNullOrEmpty(CODCustID))
                        {
                            return string.Format("{0}，货到付款订单且代收货款卡号为空，请到物流设置中设置！|", orderID);
                        }

                        // Example: amount 100 + freight 10 − discount 5 − bill discount 5 = 100.
                        // Only exactly zero is rejected.
                        codAmount = Convert.ToDecimal(row["FAmount"]) + Convert.ToDecimal(row["FTotalFreight"])
                            - Convert.ToDecimal(row["FDiscountFee"]) - Convert.ToDecimal(row["FBillDiscountFee"]);      //实收金额
                        if (codAmount == 0)
                        {
                            return string.Format("{0}，货到付款订单且实收金额为零！|", orderID);
                        }
                        sb.AppendFormat("<AddedService name=\"COD\" value=\"{0}\" value1=\"{1}\" />", codAmount, CODCustID);//代收货款            
                        sb.AppendLine();
                    }
                    else
                    {
                        return string.Format("{0}，到付的付款方式不支持货到付款订单！|", orderID);
                    }
                }

                decimal insuredPremium = 0;    //保价费
                // The premium is value × rate, e.g. 200 × 0.005 = 1.000. It is stored with the row
                // but not sent; only the insured value goes out, with three decimals.
                decimal insuredValue = Convert.ToDecimal(row["FInsuredValue"]);    //保价金额
                if (insuredValue > 0)
                {
                    insuredPremium = insuredValue * Convert.ToDecimal(row["FInsureRate"]);

                    sb.AppendFormat("<AddedService name=\"INSURE\" value=\"{0:0.000}\" />", insuredValue);  //保价
                }
                sb.AppendLine("</Order>");

                sb.AppendLine("</Body>");
                sb.AppendLine("</Request>");

                // "sfexpressService" is passed as the "method" form field; the XML and its verify
                // code travel alongside it.
                string result = Do("sfexpressService", sb.ToString(), checkword);

                //如果返回结果为空，则查询订单获取订单信息
                if (string.IsNullOrEmpty(result))
                {
                    // On an empty reply, the order is looked up by the newOrderID just sent, using
                    // the same credentials; only if that is also empty does the order fail.
                    result = DealWithSeach(newOrderID, clientCode, checkword);
                    if (string.IsNullOrEmpty(result))
                    {
                        return string.Format("{0}，接口调用无响应或响应为空！|", orderID);
                    }
                }

                // Order and search replies are parsed the same way. Only a Head of "ERR"
                // (case-insensitive) is treated as failure; any other Head value moves on to
                // DealWithResponse.
                XElement element = XElement.Parse(result);
                string backResult = element.Element("Head").Value;

                if (backResult.ToUpper() == "ERR")
                {
                    return string.Format("{0}，{1}|", orderID, element.Element("ERROR").Value);
                }

                return DealWithResponse(row, newOrderID, element, payMethod, expressType, custID, isCod, codAmount, CODCustID, insuredValue, insuredPremium, parcelQuantity);
            }
            catch (Exception ex)
            {
                // The exception text is reported together with a hint about the shop's e-waybill
                // service.
                return string.Format("{0}，{1}|", orderID, ex.Message + "或者网店未开通所选物流公司的电子面单服务！");
            }
        }

        /// <summary>
        /// 处理返回结果
        /// </summary>
        /// <param name="drOrder"></param>
        /// <param name="newOrderID"></param>
        /// <param name="element"></param>
        /// <param name="payMethod"></param>
        /// <param name="expressType"></param>
        /// <param name="custID"></param>
        /// <param name="isCod"></param>
        /// <param name="codAmount"></param>
        /// <param name="CODCustID"></param>
        /// <param name="insuredValue"></param>
        /// <param name="insuredPremium"></param>
        /// <param name="parcelQuantity"></param>
        /// <returns></returns>
        private string DealWithResponse(DataRow drOrder, string newOrderID, XElement element, int payMethod, int expressType, string custID, bool isCod, decimal codAmount, string CODCustID, decimal insuredValue, decimal insuredPremium, int parcelQuantity)
        {
            //从返回结果里取物流单号等信息
            IEnumerable<XAttribute> attrs = element.Element("Body").Element("OrderResponse").Attributes();
            // The new row is only added to the table further down, so an early return leaves
            // nothing behind for this order.
            DataRow dr = dtLogisticsOrder.NewRow();

            dr["FID"] = drOrder["FID"];
            dr["FOrderID"] = drOrder["FOrderID"];
            dr["FNewOrderID"] = newOrderID;

            XAttribute attr = attrs.FirstOrDefault((p) => { return p.Name == "mailno"; });
            if (attr == null)
            {
                return string.Format("{0}，接口返回结果不完整：未返回运单号，请稍后再试！|", drOrder["FOrderID"]);
            }
            dr["FMailNo"] = attr.Value;
            // mailno can hold several comma-separated numbers; all of them are kept in FMailNo and
            // the first becomes the order's number. Example: "111,222" gives "111". A value that
            // is empty or only commas leaves nos empty, and the exception that follows is reported
            // by DealWithRequest.
            string[] nos = attr.Value.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            dr["FLogisticsOrder"] = nos[0];    //取第一个物流单作为订单的物流单号

            attr = attrs.FirstOrDefault((p) => { return p.Name == "origincode"; });
            // Missing optional attributes are stored as "" because the temp table declares these
            // columns NOT NULL; FAgentMailNo is never set and stays DBNull, which its nullable
            // column allows.
            dr["FOriginCode"] = attr == null ? "" : attr.Value;

            attr = attrs.FirstOrDefault((p) => { return p.Name == "destcode"; });
            dr["FDestCode"] = attr == null ? "" : attr.Value;

            attr = attrs.FirstOrDefault((p) => { return p.Name == "filter_result"; });
            dr["FFilterResult"] = attr == null ? "" : attr.Value;

            attr = attrs.FirstOrDefault((p) => { return p.Name == "remark"; });
            dr["FRemark"] = attr == null ? "" : attr.Value;

            attr = attrs.FirstOrDefault((p) => { return p.Name == "return_tracking_no"; });
            dr["FReturnTrackingNo"] = attr == null ? "" : attr.Value;


            dr["FPayMethod"] = payMethod;
            // For pay method 2 the account is stored as empty, even if one was configured.
            dr["FCustID"] = payMethod != 2 ? custID : "";//到付（收方付款），月结帐号设为空
            dr["FExpressType"] = expressType;
            //第三方付时需要传入第三方地区
            dr["FThirdArea"] = payMethod == 3 ? drOrder["FThirdArea"] : "";
            dr["FInsuredValue"] = insuredValue;
            dr["FInsuredPremium"] = insuredPremium;
            dr["FParcelQuantity"] = parcelQuantity;

            dtLogisticsOrder.Rows.Add(dr);


            // A COD row shares its FID with the logistics row just added and carries the amount
            // computed in DealWithRequest.
            if (isCod)
            {
                dr = dtAddService.NewRow();
                dr["FID"] = drOrder["FID"];
                dr["FCollectionMoney"] = codAmount;
                dr["FCODMark"] = "COD";
                dr["FCODCustID"] = CODCustID;
                dtAddService.Rows.Add(dr);
            }

            // null tells GetLogisticsOrder that this order succeeded.
            return null;
        }

        /// <summary>
        /// 处理订单查询
        /// </summary>
        /// <param name="orderID"></param>
        /// <returns></returns>
        private string DealWithSeach(string orderID, string clientCode, string checkword)
        {
            // The query sends the generated newOrderID, not the local order id, and is signed with
            // the same checkword through Do.
            string xml = string.Format("<Request service=\"{0}\" lang=\"zh-CN\">\r\n", OrderSearchService);
            xml += string.Format("<Head>{0}</Head>\r\n", clientCode);
            xml += "<Body>\r\n";
            xml += string.Format("<OrderSearch orderid=\"{0}\" />\r\n", orderID);
            xml += "</Body>\r\n";
            xml += "</Request>";

            return Do("sfexpressService", xml, checkword);
        }

        /// <summary>
        /// 顺丰物流是否转换订单重量
        /// </summary>
        /// <returns></returns>
        private bool GetWhetherTransferWeight()
        {
            // An unset value gives false; "1" gives true and any other number false. Text that is
            // not a number throws from Convert.ToInt32 and reaches the caller of
            // GetLogisticsOrder.
            string result = SendGoodDAL.GetECSystemProfileValue("WhetherTransferWeightForSF");
            if (result == null) //未设置参数时默认不转换重量
            {
                return false;
            }

            return Convert.ToInt32(result) == 1;//1转换订单重量，0不转换订单重量
        }

        /// <summary>
        /// 获取校验码
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="checkWord"></param>
        /// <returns></returns>
        private string GetVerifyCode(String xml, String checkWord)
        {
            // verifyCode = Base64(MD5(UTF-8 bytes of xml + checkWord)); the 16-byte hash always
            // gives a 24-character string. The xml must be the exact string that is posted, which
            // Do ensures by hashing the same value it sends.
            String md5Str = xml + checkWord;
            byte[] inputBye;
            byte[] outputBye;

            System.Security.Cryptography.MD5 md5 =
                 new System.Security.Cryptography.MD5CryptoServiceProvider();
            inputBye = System.Text.Encoding.UTF8.GetBytes(md5Str);
            outputBye = md5.ComputeHash(inputBye);
            return Convert.ToBase64String(outputBye);
        }

        /// <summary>
        /// 提交数据
        /// </summary>
        /// <returns></returns>
        private string Do(string mthodName, string xmlStr, string checkWord)
        {
            String verifyCode = GetVerifyCode(xmlStr, checkWord);
            Dictionary<String, String> parameters = new Dictionary<String, String>();

            parameters.Add("method", mthodName);
            parameters.Add("xml", xmlStr);
            parameters.Add("verifyCode", verifyCode);

            // serviceURL must already be set by GetLogisticsOrder; an empty return value triggers
            // the search fallback in DealWithRequest.
            return Kingdee.Order100.SDK.Unit.WebUtils.DoPost(serviceURL.Trim(), parameters);
        }

        /// <summary>
        /// 设置收件人信息
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="dr"></param>
        private void SetReviInfo(StringBuilder sb, DataRow dr)
        {
            // Recipient values are escaped with SecurityElement.Escape because they sit inside
            // double-quoted attribute values.
            sb.AppendFormat(" d_contact=\"{0}\"", System.Security.SecurityElement.Escape(Convert.ToString(dr["FConsignee"])));
            sb.AppendFormat(" d_tel=\"{0}\"", System.Security.SecurityElement.Escape(Convert.ToString(dr["FTelephone"])));
            sb.AppendFormat(" d_mobile=\"{0}\"", System.Security.SecurityElement.Escape(Convert.ToString(dr["FMobile"])));
            string province = System.Security.SecurityElement.Escape(Convert.ToString(dr["Province"]));
            string city = System.Security.SecurityElement.Escape(Convert.ToString(dr["City"]));
            sb.AppendFormat(" d_province=\"{0}\"", province);
            sb.AppendFormat(" d_city=\"{0}\"", city);
            // Province, city, district and street are joined without separators, and the trailing
            // ">" closes the Order start tag, so no attribute may be appended after this call.
            sb.AppendFormat(" d_address=\"{0}{1}{2}{3}\">",
                province, city, System.Security.SecurityElement.Escape(Convert.ToString(dr["District"])), System.Security.SecurityElement.Escape(Convert.ToString(dr["FDeliveryAddress"])));
            sb.AppendLine();
        }

        /// <summary>
        /// 设置寄件人信息
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="tradedr"></param>
        /// <returns></returns>
        private string SetSendInfo(StringBuilder sb, DataRow tradedr, string orderID)
        {
            // flagPhone marks an empty shop phone and flagPhone1 an empty company phone; the error
            // at the end fires only when both are set.
            bool flagPhone = false;
            bool flagPhone1 = false;

            // The shop is matched by FWebshopID compared as strings. With no matching shop, no
            // j_contact/j_tel/j_province/j_city/j_address is written and none of the province,
            // city or address checks run.
            DataRow dr = webshopListdt.AsEnumerable().FirstOrDefault(row => row.Field<string>("FWebshopID") == Convert.ToString(tradedr["FWebshopID"]));
            if (dr != null)
            {
                sb.AppendFormat(" j_contact=\"{0}\"", Convert.ToString(dr["FSender"]));
                string mobile = Convert.ToString(dr["FSenderTelphone"]);
                if (string.IsNullOrEmpty(mobile))
                {
                    flagPhone = true;
                }
                else
                {
                    sb.AppendFormat(" j_tel=\"{0}\"", mobile);
                }

                // Province, city and street address are each required once a shop row exists; the
                // first one missing ends the method with its message.
                string province = Convert.ToString(dr["Province"]);
                if (string.IsNullOrEmpty(province))
                {
                    return string.Format("{0}，寄件方所属省为空，请到网店设置中设置！", orderID);
                }
                sb.AppendFormat(" j_province=\"{0}\"", province);
                string city = Convert.ToString(dr["City"]);
                if (string.IsNullOrEmpty(city))
                {
                    return string.Format("{0}，寄件方所属市为空，请到网店设置中设置！", orderID);
                }
                sb.AppendFormat(" j_city=\"{0}\"", city);

                string sendAddress = Convert.ToString(dr["FSendAddress"]);
                if (string.IsNullOrEmpty(sendAddress))
                {
                    return string.Format("{0}，寄件方详细地址为空，请到网店设置中设置！|", orderID);
                }
                // Built the same way as d_address: province, city, district and street joined with
                // no separator.
                sb.AppendFormat(" j_address=\"{0}{1}{2}{3}\"", province, city, Convert.ToString(dr["District"]), sendAddress);

            }

            // sendAddrInfo holds FKey/FValue pairs; j_company is written only when a CompanyName
            // pair exists.
            dr = sendAddrInfo.AsEnumerable().FirstOrDefault(item => item.Field<string>("FKey") == "CompanyName");
            if (dr != null)
            {
                sb.AppendFormat(" j_company=\"{0}\"", Convert.ToString(dr["FValue"]));
            }


            dr = sendAddrInfo.AsEnumerable().FirstOrDefault(item => item.Field<string>("FKey") == "CompanyPhone");
            if (dr != null)
            {
                string mobile = Convert.ToString(dr["FValue"]);
                if (string.IsNullOrEmpty(mobile))
                {
                    flagPhone1 = true;
                }
                else
                {
                    sb.AppendFormat(" j_mobile=\"{0}\"", mobile);
                }
            }

            // Examples: shop phone empty and company phone empty gives an error; either one
            // present passes; no matching shop or no CompanyPhone pair leaves its flag false, so
            // the check passes.
            if (flagPhone)
            {
                if (flagPhone1)
                {
                    return string.Format("{0}，寄件方联系电话为空，请到网店设置中设置！|", orderID);
                }
            }

            return null;
        }

        /// <summary>
        /// 填充订单商品信息
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="tradedr"></param>
        /// <param name="orderID"></param>
        /// <returns></returns>
        private string SetItemInfo(StringBuilder sb, DataRow tradedr, string orderID)
        {
            // Single quotes are doubled for the DataTable.Select filter, e.g. O'1 becomes 'O''1'.
            DataRow[] ldata = dtWebOrderItems.Select(string.Format("FOrderID = '{0}'", orderID == null ? orderID : orderID.Replace("'", "''")));

            if (ldata == null || ldata.Length == 0)
            {
                return string.Format("{0}，未取得订单商品信息！|", orderID);
            }

            string sendQty;
            string itemName;
            foreach (DataRow dr in ldata)
            {
                // Whole quantities lose their decimals, e.g. 3 gives "3.00" and then "3"; 2.5
                // stays "2.50", since only ".00" is removed.
                sendQty = Convert.ToDouble(dr["FQuantity"]).ToString("0.00").Replace(".00", "");
                // These characters are removed rather than escaped, so item names can differ from
                // the originals in the request.
                itemName = Convert.ToString(dr["itemName"]).Replace("<", "").Replace(">", "").Replace("&", "");//商品中“<”会导致报错
                itemName = itemName.Replace("'", "").Replace("\"", "");

                // All Cargo elements go on one line; a single line break follows the last one.
                sb.AppendFormat("<Cargo name=\"{0}\" count=\"{1}\"></Cargo>", itemName, sendQty);
            }
            sb.AppendLine();
            return null;
        }

        /// <summary>
        /// 创建临时表
        /// </summary>
        private void CreateTempTable()
        {
            // The 32-hex-digit suffix makes the temp table names unique for each instance.
            string tempTableName = Guid.NewGuid().ToString().Replace("-", "");

            logisticsTableName = "IC_SfexpressLogisticsOrder" + tempTableName;
            // Columns are added in the same order as the first temp table in CreateSQL;
            // SqlBulkCopy with no column mappings matches columns by position, so this order must
            // stay in step with the SQL.
            dtLogisticsOrder = new DataTable(logisticsTableName);
            dtLogisticsOrder.Columns.Add("FID", typeof(int));
            dtLogisticsOrder.Columns.Add("FOrderID", typeof(string));
            dtLogisticsOrder.Columns.Add("FNewOrderID", typeof(string));
            dtLogisticsOrder.Columns.Add("FLogisticsOrder", typeof(string));
            dtLogisticsOrder.Columns.Add("FMailNo", typeof(string));
            dtLogisticsOrder.Columns.Add("FOriginCode", typeof(string));
            dtLogisticsOrder.Columns.Add("FDestCode", typeof(string));
            dtLogisticsOrder.Columns.Add("FReturnTrackingNo", typeof(string));
            dtLogisticsOrder.Columns.Add("FAgentMailNo", typeof(string));
            dtLogisticsOrder.Columns.Add("FFilterResult", typeof(string));
            dtLogisticsOrder.Columns.Add("FRemark", typeof(string));
            dtLogisticsOrder.Columns.Add("FPayMethod", typeof(int));
            dtLogisticsOrder.Columns.Add("FCustID", typeof(string));
            dtLogisticsOrder.Columns.Add("FExpressType", typeof(int));
            dtLogisticsOrder.Columns.Add("FThirdArea", typeof(string));
            dtLogisticsOrder.Columns.Add("FInsuredValue", typeof(decimal));
            dtLogisticsOrder.Columns.Add("FInsuredPremium", typeof(decimal));
            dtLogisticsOrder.Columns.Add("FParcelQuantity", typeof(int));


            serviceTableName = "IC_LogisticsAddService" + tempTableName;
            // Mirrors the second temp table in CreateSQL column for column; every row added sets
            // FCODMark, so the SQL default is not relied on.
            dtAddService = new DataTable(serviceTableName);
            dtAddService.Columns.Add("FID", typeof(int));
            dtAddService.Columns.Add("FCollectionMoney", typeof(decimal));
            dtAddService.Columns.Add("FCODMark", typeof(string));
            dtAddService.Columns.Add("FCODCustID", typeof(string));
        }

        /// <summary>
        /// 保存物流单号和打印快递单的数据
        /// </summary>
        private void SaveLogisticsOrder()
        {
            using (SqlConnection cnn = new SqlConnection(MidData.GetSqlConnection()))
            {
                if (cnn.State == ConnectionState.Closed)
                    cnn.Open();

                // Creating the temp tables, bulk copying, updating and inserting all share one
                // transaction, so a failure at any step rolls the whole batch back.
                using (SqlTransaction tran = cnn.BeginTransaction())
                {
                    SqlCommand cmd = cnn.CreateCommand();
                    cmd.CommandTimeout = 180;
                    cmd.Transaction = tran;

                    try
                    {
                        //创建临时表
                        cmd.CommandText = string.Format(CreateSQL, logisticsTableName, serviceTableName);
                        // CreateSQL first drops any temp table with the same name on this session,
                        // then creates both tables.
                        cmd.ExecuteNonQuery();

                        // Temp tables are visible only to their session, so the bulk copy must use
                        // the same connection and transaction that ran CreateSQL.
                        InsertData(cnn, tran, dtLogisticsOrder);
                        InsertData(cnn, tran, dtAddService);

                        // The update runs before the insert: UpdateSQL rewrites rows whose FID
                        // already exists and sets the order's FLogisticsOrder, while InsertSQL
                        // adds only missing FIDs and then drops both temp tables, so it must come
                        // last.
                        MoveData(cmd);
                        tran.Commit();

                        dtLogisticsOrder.Dispose();
                        dtAddService.Dispose();
                    }
                    catch (Exception ex)
                    {
                        // After rollback and logging the exception leaves GetLogisticsOrder, so
                        // the collected per-order messages are not returned.
                        tran.Rollback();
                        LogManager.GetLogger().Write("SfexpressWayBill.SaveLogisticsOrder 异常：" + ex.Message);
                        throw ex;
                    }
                }
            }
        }

        private void InsertData(SqlConnection cnn, SqlTransaction tran, DataTable dt)
        {
            // CheckConstraints enforces the FID primary key during the copy, so two rows with the
            // same FID in one batch make the copy fail and the transaction roll back.
            SqlBulkCopy bulkCopy = new SqlBulkCopy(cnn, SqlBulkCopyOptions.CheckConstraints, tran);
            bulkCopy.DestinationTableName = "#" + dt.TableName;
            bulkCopy.BulkCopyTimeout = 300;   //批量执行超时设置300秒
            bulkCopy.NotifyAfter = 100;
            bulkCopy.WriteToServer(dt);
        }

        private void MoveData(SqlCommand cmd)
        {
            // Runs first so that only rows already present in the permanent tables are updated
            // from the temp tables.
            cmd.CommandText = string.Format(UpdateSQL, logisticsTableName, serviceTableName);
            cmd.ExecuteNonQuery();

            // Inserts the FIDs not yet present in each permanent table, then drops both temp
            // tables in the same batch.
            cmd.CommandText = string.Format(InsertSQL, logisticsTableName, serviceTableName);
            cmd.ExecuteNonQuery();
        }
    }
}
