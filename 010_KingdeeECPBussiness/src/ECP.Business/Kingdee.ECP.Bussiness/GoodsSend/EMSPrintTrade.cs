/*
 * Sends batches of local orders to the EMS big-account print service as XML, then looks up the
 * courier numbers it assigns and saves them against the orders. Print splits the order ids into
 * chunks. Print2 turns each chunk into one request with a printData element per trade row, filled
 * by SetSendInfo, SetReviInfo and SetItem. QtyByTime fetches assigned numbers by time range and
 * QryByID by a single order id, and both save them through SendGoodDAL. Every request goes through
 * Do, which wraps the XML in base64 and posts it to EMSURL. init must run first because it creates
 * the error buffer and loads the tables the other methods read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;

using System.Xml.Linq;

using System.Data;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.ECP.LogFactory;
using Kingdee.Order100.SDK.Unit;

namespace Kingdee.ECP.Bussiness.GoodsSend
{
    public class EMSPrintTrade
    {
        /// <summary>
        /// Reads the service address from the system profile on every access and falls back to a
        /// built-in default address when the setting is null or empty.
        /// </summary>
        static string EMSURL { get { string url = TaoBaoDAL.GetValueFromSystemProfile("EC", "EMSURL"); return string.IsNullOrEmpty(url) ? "http://os.ems.com.cn:8081/zkweb/bigaccount/getBigAccountDataAction.do" : url; } }
        /// <summary>
        /// Shop rows loaded by init; SetSendInfo looks up the sender name, phone and address here
        /// by FWebshopID.
        /// </summary>
        DataTable webshopListdt;
        /// <summary>
        /// Only checked for emptiness: when it has no rows, SetSendInfo writes no sender elements
        /// at all.
        /// </summary>
        DataTable sendAddrInfo;
        /// <summary>
        /// Collects error text through the ErrorMsg setter; it stays null until init runs.
        /// </summary>
        StringBuilder resultSB;
        /// <summary>
        /// Copied from Print's argument so Print2 knows whether to add the goods list to each
        /// printData.
        /// </summary>
        bool isShowItems;

        
        /// <summary>
        /// Must be called before Print, QtyByTime or QryByID because it creates the error buffer
        /// and loads both tables; it always returns true.
        /// </summary>
        public bool init()
        {
            resultSB = new StringBuilder();
            //送件方信息
            sendAddrInfo = SendGoodDAL.GetSendAddrInfo();
            //店铺列表
            webshopListdt = SendGoodDAL.GetWebShopListForSfexpress();
            return true;
        }

        public string ErrorMsg
        {
            get
            {
                return resultSB.ToString();
            }
            // Setting appends rather than replaces: each assignment adds the text followed by ';'
            // and a line break, so the getter returns every message recorded since init.
            private set
            {
                resultSB.Append(value);
                resultSB.AppendLine(";");
            }
        }

        /// <summary>
        /// 打印面单
        /// </summary>
        /// <param name="SysAccount"></param>
        /// <param name="pwd"></param>
        /// <param name="deliveryMsg"></param>
        /// <param name="localTid"></param>
        /// <param name="isShowItem"></param>
        public void Print(string SysAccount, string pwd, string deliveryMsg, List<string> localTid, bool isShowItem)
        {
            this.isShowItems = isShowItem;
            //大于30条时，一次最多打印30条。要不然数据比较多
            while (localTid.Count>0)
            {
                // Sends at most 30 ids per request and removes them from the caller's list, so the
                // list is empty when Print returns; for example, 65 ids go out as 30, 30 and 5.
                if (localTid.Count>30)
                {
                    List<string> nextList = new List<string>();
                   
                    nextList.AddRange(localTid.Take(30));
                    // A copy of the first 30 is passed because the originals are removed from
                    // localTid right after the call.
                    Print2(SysAccount, pwd, deliveryMsg, nextList);
                    localTid.RemoveRange(0,30);
                }else
                {
                    Print2(SysAccount, pwd, deliveryMsg, localTid);
                    localTid.Clear();
                }
            }
         }

        /// <summary>
        /// 打印面单
        /// </summary>
        /// <param name="SysAccount"></param>
        /// <param name="pwd"></param>
        /// <param name="deliveryMsg"></param>
        /// <param name="localTid"></param>
        private void Print2(string SysAccount, string pwd, string deliveryMsg, List<string> localTid)
        {
            DateTime nowDate = DateTime.Now;
            string now = nowDate.ToString("yyyy-MM-dd HH:mm:ss");
            string buyerMsg = "";
            //tid列表
            DataTable tradeListdt = SendGoodDAL.GetTrades(localTid);
            StringBuilder msgSB = new StringBuilder();
            msgSB.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?><XMLInfo>");
            msgSB.AppendFormat("<sysAccount>{0}</sysAccount>", XmlText(SysAccount));
            msgSB.AppendFormat("<passWord>{0}</passWord>", XmlText(pwd));
            msgSB.AppendFormat("<printKind>{0}</printKind>", 2);//2为EMS标准快递单
            msgSB.Append("<printDatas>");

            foreach (DataRow dr in tradeListdt.Rows)
            {
                buyerMsg = dr["FSellerMessage"].ToString();
                
                msgSB.Append("<printData>");
                //电商类型 业务通用 Y N
                msgSB.Append("<businessType>4</businessType>");
                msgSB.Append("<dateType>2</dateType>");
                msgSB.AppendFormat("<procdate>{0}</procdate>", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                SetSendInfo(msgSB, dr);
                SetReviInfo(msgSB, dr);
                if (isShowItems)
                {
                    SetItem(msgSB, dr);
                }
                msgSB.AppendFormat("<weight>{0}</weight>", XmlText(dr["FWeight"].ToString()));
                msgSB.AppendFormat("<deliveryclaim>{0}</deliveryclaim>", XmlText(deliveryMsg));//物流备注
                // bigAccountDataId carries the local order id, which QtyByTime and QryByID read
                // back to match a returned number to its order.
                msgSB.AppendFormat("<bigAccountDataId>{0}</bigAccountDataId>", XmlText(dr["FOrderID"].ToString()));//订单号
                msgSB.AppendFormat("<customerDn>{0}</customerDn>", XmlText(dr["FSiteOrderID"].ToString()));//站点订单号
                msgSB.AppendFormat("<remark>{0}</remark>", XmlText(buyerMsg));
                msgSB.Append("</printData>");
            }
            msgSB.Append("</printDatas></XMLInfo>");
            // The decoded reply is XML whose result element is "0" when the upload failed.
            string resultstr = Do("getPrintDatas", msgSB.ToString());
            XElement rsXML = XElement.Parse(resultstr);
            if (rsXML.Element("result").Value == "0")
            {
                // errorDesc holds ';'-separated entries; the first entry is skipped, as is any
                // entry starting with the unique-identifier prefix, and each remaining entry is
                // added to ErrorMsg.
                string[] arr = rsXML.Element("errorDesc").Value.Split(';');
                for (int i = 1; i < arr.Length; i++)
                {
                    if (!arr[i].StartsWith("唯一标识"))
                    {
                        ErrorMsg = arr[i];
                    }
                }
                // The full errorDesc is logged even though only part of it reaches ErrorMsg.
                LogManager.GetLogger().Write("上传打印信息出错：" + rsXML.Element("errorDesc").Value);
                return;
            }
            LogManager.GetLogger().Write("上传打印信息完成：订单号：" + string.Join(",", localTid));
        }

        /// <summary>
        /// 按时间查物流单
        /// </summary>
        /// <param name="bigNo"></param>
        /// <param name="beginTine"></param>
        /// <param name="endTime"></param>
        /// <param name="pageIndex"></param>
        public void QtyByTime(string bigNo, string beginTine, string endTime, int pageIndex,List<string> localTid)
        {
            // Asks for page pageIndex with 100 records per page; the same begin and end values
            // bound both the print-time range and the insert-time range.
            string msg = @"<?xml version=""1.0"" encoding=""UTF-8""?>" +
            string.Format(
            "<XMLInfo>\r\n<sysAccount>{0}</sysAccount>\r\n<page>{1}</page>\r\n<row>100</row>\r\n<startPrintTime>{2}</startPrintTime>\r\n<endPrintTime>{3}</endPrintTime>\r\n<startInsertTime>{2}</startInsertTime>\r\n<endInsertTime>{3}</endInsertTime>\r\n</XMLInfo>"
            , XmlText(bigNo), pageIndex, XmlText(beginTine), XmlText(endTime));

            string resultstr = Do("queryPrintDatasByCon", msg);
            XElement rsXML = XElement.Parse(resultstr);
            // Only a result of "1" is handled; any other reply saves nothing and leaves localTid
            // untouched.
            if (rsXML.Element("result").Value == "1")
            {
                IEnumerable<XElement> printDatas = rsXML.Element("printDatas").Elements("printData");
                string orderID;
                string expressID;
                foreach (XElement xe in printDatas)
                {
                    // A record's bigAccountDataId is the order id that Print2 sent, and its
                    // customerDn is saved as that order's express number.
                    orderID= xe.Element("bigAccountDataId").Value;
                    expressID = xe.Element("customerDn").Value;
                    SendGoodDAL.SaveExpressID(orderID, expressID);
                    ///从未获取物流订单号的集合中删除
                    if (localTid.Contains(orderID))
                    {
                        // Removing matched ids leaves localTid holding only the orders still
                        // without a number once all pages are read.
                        localTid.Remove(orderID);
                    }
                }

                // Recurses to the next page while the reported total exceeds the records covered
                // so far; with pageIndex starting at 1 and a count of 250, it reads pages 1, 2 and
                // 3, then stops because 250 is not above 300.
                if (System.Convert.ToInt32(rsXML.Element("count").Value) > pageIndex * 100)
                {
                    QtyByTime(bigNo, beginTine, endTime, pageIndex + 1,localTid);
                }
            }
        }

        /// <summary>
        /// Looks up one order by its id and saves the returned number; an empty number or any
        /// exception is recorded in ErrorMsg instead of being thrown, and a result other than "1"
        /// records nothing.
        /// </summary>
        public void QryByID(string bigNo,string ordID)
        {
            try
            {
                string msg = @"<?xml version=""1.0"" encoding=""UTF-8""?>" +
                 string.Format("<XMLInfo>\r\n<sysAccount>{0}</sysAccount>\r\n<bigAccountDataId>{1}</bigAccountDataId>\r\n</XMLInfo>"
                ,XmlText(bigNo), XmlText(ordID));
                string resultstr = Do("qryPrintDataById", msg);
                XElement rsXML = XElement.Parse(resultstr);
                if (rsXML.Element("result").Value == "1")
                {
                    string expressID = rsXML.Element("qryData").Element("customerDn").Value;

                    if (!string.IsNullOrEmpty(expressID))
                    {
                        SendGoodDAL.SaveExpressID(ordID, expressID);
                    }
                    else
                    {
                        LogManager.GetLogger().Write(string.Format("订单：{0}， 没有获取到物流单号", ordID));
                        ErrorMsg = string.Format("订单：{0}， 没有获取到物流单号", ordID);
                    }
                }
            }
            catch (Exception exx)
            {
                ErrorMsg = string.Format("订单：{0}， 获取物流单号保存出错：{1}", ordID, exx.Message);
            }
        }

        /// <summary>
        /// Encodes the XML as UTF-8 and then base64, posts it as the form fields method and xml,
        /// and decodes the base64 reply back to UTF-8 text; a reply that is not valid base64 makes
        /// FromBase64String throw.
        /// </summary>
        private string Do(string mthodName,string xmlStr)
        {
            Byte[] bytes = Encoding.UTF8.GetBytes(xmlStr);
            string xmlBase64Str = Convert.ToBase64String(bytes);


            Dictionary<string, string> textParams = new Dictionary<string, string>();
            textParams.Add("method", mthodName);
            textParams.Add("xml", xmlBase64Str);
            
            string xmlRes = WebUtils.DoPost(EMSURL, textParams);
            Byte[] resBytes = Convert.FromBase64String(xmlRes);
            return Encoding.UTF8.GetString(resBytes);
        }

        /// <summary>
        /// Escapes &lt;, &gt;, &amp;, quotes and apostrophes for element text, and turns null into
        /// an empty string.
        /// </summary>
        private static string XmlText(string value)
        {
            return SecurityElement.Escape(value ?? string.Empty);
        }

        /// <summary>
        /// Stops a value from ending its CDATA section early by splitting each ]]&gt; across two
        /// sections; "a]]&gt;b" becomes "a]]]]&gt;&lt;![CDATA[&gt;b", which reads back as the
        /// original text.
        /// </summary>
        private static string CDataText(string value)
        {
            return (value ?? string.Empty).Replace("]]>", "]]]]><![CDATA[>");
        }

        /// <summary>
        /// Writes the receiver elements; the name and full address go in CDATA so they need no
        /// escaping, and the full address is province, city, district and street joined with no
        /// separator.
        /// </summary>
        private void SetReviInfo(StringBuilder sb, DataRow dr)
        {
            sb.AppendFormat("<tcontactor><![CDATA[{0}]]></tcontactor>", CDataText(Convert.ToString(dr["FConsignee"])));
            sb.AppendFormat("<tcustMobile>{0}</tcustMobile>", XmlText(Convert.ToString(dr["FMobile"])));
            sb.AppendFormat("<tcustTelplus>{0}</tcustTelplus>", XmlText(Convert.ToString(dr["FTelephone"])));
            sb.AppendFormat("<tcustPost>{0}</tcustPost >", XmlText(Convert.ToString(dr["FZipCode"])));
            sb.AppendFormat("<tcustAddr><![CDATA[{0}]]></tcustAddr>", CDataText(Convert.ToString(dr["Province"])
                + Convert.ToString(dr["City"]) + Convert.ToString(dr["District"]) + Convert.ToString(dr["FDeliveryAddress"])));
            sb.AppendFormat("<tcustProvince>{0}</tcustProvince>", XmlText(Convert.ToString(dr["Province"])));
            sb.AppendFormat("<tcustCity>{0}</tcustCity>", XmlText(Convert.ToString(dr["City"])));
            sb.AppendFormat("<tcustCounty>{0}</tcustCounty>", XmlText(Convert.ToString(dr["District"])));
        }

        /// <summary>
        /// 发件人信息
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="tradedr"></param>
        private void SetSendInfo(StringBuilder sb, DataRow tradedr)
        {
            // Without any sender address rows, no sender elements are written even when the shop
            // list has a match.
            if (sendAddrInfo==null || sendAddrInfo.Rows.Count<1)
            {
                return;
            }
            //找到店铺对应的发件人
            var shopRow = webshopListdt.AsEnumerable().FirstOrDefault(row => row.Field<string>("FWebshopID") == Convert.ToString(tradedr["FWebshopID"]));
            // A trade whose shop id is not in the shop list also gets no sender elements; the
            // postcode element is always written empty.
            if (shopRow != null)
            {
                sb.AppendFormat("<scontactor>{0}</scontactor>", XmlText(Convert.ToString(shopRow["FSender"])));
                sb.AppendFormat("<scustMobile>{0}</scustMobile>", XmlText(Convert.ToString(shopRow["FSenderTelphone"])));
                sb.AppendFormat("<scustPost>{0}</scustPost >", "");
                sb.AppendFormat("<scustAddr>{0}</scustAddr>", XmlText(Convert.ToString(shopRow["Province"])
                    + Convert.ToString(shopRow["City"]) + Convert.ToString(shopRow["District"])+Convert.ToString(shopRow["FSendAddress"])) );
                sb.AppendFormat("<scustComp>{0}</scustComp>", XmlText(Convert.ToString(shopRow["FWebshopName"])));
            }
        }

        /// <summary>
        /// 调用物品列表
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="tradedr"></param>
        private void SetItem(StringBuilder sb, DataRow tradedr)
        {
            // Item rows are queried separately for every trade, so a batch of 30 trades makes 30
            // extra queries.
            string orderID = Convert.ToString(tradedr["FOrderID"]);
            //查询订单分录
            DataTable dt = SendGoodDAL.GetOrderItems(orderID);
            sb.Append("<cargoType>物品</cargoType>");
            sb.Append("<cargoDesc>");
            foreach (DataRow dr in dt.Rows)
            {
                // Formats the quantity with two decimals and strips ".00", so 3 becomes "3" while
                // 2.5 stays "2.50".
                string txt = Convert.ToDouble(dr["FQuantity"]).ToString("0.00").Replace(".00", "");
                // Each item ends with ';' and a newline character reference, which is appended
                // unescaped so the receiving XML parser turns it into a line break.
                sb.AppendFormat("{0} 数量：{1};&#x000A;", XmlText(Convert.ToString(dr["itemName"])), txt);
            }
            sb.Append("</cargoDesc>");
        }
    }
}
