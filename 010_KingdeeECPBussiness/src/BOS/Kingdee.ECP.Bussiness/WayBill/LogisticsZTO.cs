/*
 * Looks up courier routing marks for a list of orders and stores one mark per order. GetOrderMarke
 * loads the address rows and checks each one. It then calls the private GetMarke, which posts the
 * addresses as JSON and reads print_mark from the reply. CreateOrderMarkeSQL turns each mark into
 * an insert-or-update statement, and these statements go into a batch that runs whenever it passes
 * 1000 characters and once more at the end. Problems are collected per order as '|'-separated
 * text. A public GetMarke overload sends the same request from plain strings and returns the raw
 * reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.Utilities;
using System.Collections.Specialized;
using System.Data;
using Kingdee.ECP.SQLServerDAL;
using Newtonsoft.Json;
using System.Web;
using System.IO;
using Newtonsoft.Json.Linq;
using System.Runtime.Serialization;
using System.Net;
using Kingdee.ECP.LogFactory;

namespace Kingdee.ECP.Bussiness.WayBill
{
    public class LogisticsZTO
    {
        /// <summary>
        /// 接口API
        /// </summary>
        private static string APIURL { get { string url = TaoBaoDAL.GetValueFromSystemProfile("EC", "ZTOURL"); return string.IsNullOrEmpty(url) ? @"http://japi.zto.cn/zto/api_utf8/mark?" : url; } }

        /// <summary>
        /// 获取中通大头笔编码
        /// </summary>
        public string GetOrderMarke(List<string> orderIDs)
        {
            //1、获取所有订单地址
            DataTable dt = SendGoodDAL.GetOrderAddressInfo(orderIDs);
            // When nothing is found, the returned message keeps its trailing '|'.
            if (dt == null || dt.Rows.Count == 0)
                return "未取得对应的订单信息!|";

            LogManager.GetLogger().Write(string.Format("开始订单中通大头笔标记，共{0}个订单", dt.Rows.Count));
            StringBuilder sb = new StringBuilder();
            StringBuilder sql = new StringBuilder();
            // Each order runs in its own try block, so a failed request or SQL batch is recorded
            // against that order and the loop continues.
            foreach (DataRow dr in dt.Rows)
            {
                string orderID = Convert.ToString(dr["FOrderID"]);
                try
                {
                    //2、验证订单
                    if (Convert.ToInt32(dr["FLogisticsID"])==0 || string.IsNullOrEmpty(dr["FLogisticsName"].ToString()))
                    {
                        sb.AppendFormat("{0}，未设置物流公司!|", orderID);
                        continue;
                    }
                    // The code is upper-cased before the compare, so 'zto' passes as well as
                    // 'ZTO'.
                    if (dr["FLogisticsNumber"].ToString().ToUpper() != "ZTO")
                    {
                        sb.AppendFormat("{0}，不是使用中通快递!|", orderID);
                        continue;
                    }
                    // Districts and the sender's detailed address are not checked, so they are
                    // sent as they are, possibly empty.
                    if (string.IsNullOrEmpty(dr["FRecipientProvince"].ToString()) || string.IsNullOrEmpty(dr["FRecipientCity"].ToString()))
                    {
                        sb.AppendFormat("{0}，收件人省市不完整!|", orderID);
                        continue;
                    }
                    if (string.IsNullOrEmpty(dr["FRecipientAddress"].ToString()))
                    {
                        sb.AppendFormat("{0}，收件人详细地址不能为空!|", orderID);
                        continue;
                    }
                    if (string.IsNullOrEmpty(dr["FSendProvince"].ToString()) || string.IsNullOrEmpty(dr["FSendCity"].ToString()))
                    {
                        sb.AppendFormat("{0}，寄件人省市不完整!|", orderID);
                        continue;
                    }

                    //3、获取订单大头笔编码
                    string orderMarke = GetMarke(dr);

                    //4、保存数据到：IC_LogisticsExpressOrder
                    Dictionary<string, string> dict = new Dictionary<string, string>();
                    // Values go through ToString, so a DBNull site order ID becomes an empty
                    // string.
                    dict.Add("FID", dr["FID"].ToString());
                    dict.Add("FOrderID", dr["FOrderID"].ToString());
                    dict.Add("FSiteOrderID", dr["FSiteOrderID"].ToString());
                    dict.Add("FLogisticsID", dr["FLogisticsID"].ToString());
                    dict.Add("FOrderMarke", orderMarke);
                    sql.Append(CreateOrderMarkeSQL(dict));
                    
                    // A failure here is reported against the current order, even though the batch
                    // can hold statements of earlier orders. The batch is not cleared on failure,
                    // so its statements are sent again with the next flush.
                    if (sql.Length > 1000)
                    {
                        MidData.ExecuteSql(sql.ToString());
                        sql.Clear();
                    }
                }
                catch (Exception ex)
                {
                    sb.AppendFormat("{0},{1}|", orderID, ex.Message);
                }
            }
            dt.Dispose();
            // The remaining statements run outside any try block, so an error here reaches the
            // caller instead of the message list.
            if (sql.Length > 0)
            {
                MidData.ExecuteSql(sql.ToString());
                sql.Clear();
            }

            // The trailing '|' is removed, as in the tracking query.
            if (sb.Length > 0)
                sb.Remove(sb.Length - 1, 1);

            LogManager.GetLogger().Write("获取中通大头笔标记完成");
            return sb.ToString();
        }
        
        /// <summary>
        /// 获取大头笔标记
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        private string GetMarke(DataRow dr)
        {
            // Builds one JSON object holding the four sender and four recipient address fields, in
            // the shape that the public overload also uses.
            StringWriter strWriter = new StringWriter();
            JsonWriter writer = new JsonTextWriter(strWriter);
            writer.WriteStartObject();
            writer.WritePropertyName("send_province");
            writer.WriteValue(string.Format("{0}", dr["FSendProvince"].ToString()));
            writer.WritePropertyName("send_city");
            writer.WriteValue(string.Format("{0}", dr["FSendCity"].ToString()));
            writer.WritePropertyName("send_district");
            writer.WriteValue(string.Format("{0}", dr["FSendDistrict"].ToString()));
            writer.WritePropertyName("sendaddress");
            writer.WriteValue(string.Format("{0}", dr["FSendAddress"].ToString()));

            writer.WritePropertyName("receive_province");
            writer.WriteValue(string.Format("{0}", dr["FRecipientProvince"].ToString()));
            writer.WritePropertyName("receive_city");
            writer.WriteValue(string.Format("{0}", dr["FRecipientCity"].ToString()));
            writer.WritePropertyName("receive_district");
            writer.WriteValue(string.Format("{0}", dr["FRecipientDistrict"].ToString()));
            writer.WritePropertyName("receive_address");
            writer.WriteValue(string.Format("{0}", dr["FRecipientAddress"].ToString()));
            
            writer.WriteEndObject();
            writer.Flush();

            // Sent as form fields: msg_type is fixed to GETMARK, and data holds the JSON text.
            WebClient wc = new WebClient();
            NameValueCollection nvc = new NameValueCollection();
            nvc.Add("msg_type", "GETMARK");
            nvc.Add("data", strWriter.GetStringBuilder().ToString());
            // APIURL reads the system profile on every access and falls back to its built-in
            // address when the setting is empty.
            byte[] result = wc.UploadValues(APIURL, nvc);
            string responeData = Encoding.UTF8.GetString(result);
            MarkeMode markeMode;
            try
            {
                // A reply that cannot be parsed is rethrown with the raw reply appended, so the
                // order's message shows what came back.
                markeMode = JsonOperation<MarkeMode>.JsonDeserializeOperation(responeData);
            }
            catch (Exception ex)
            {
                throw new System.Exception(ex.Message + "\r\n" + responeData);
            }
            if (!markeMode.status)
            {
                // A message supplied by the service is kept as it is. Only when it is empty is a
                // message chosen from statusCode, and a code not listed in the switch leaves it
                // empty.
                if (string.IsNullOrEmpty(markeMode.message))
                {
                    switch (markeMode.statusCode.ToUpper())
                    {
                        case "S01":
                            // For S01 the message also includes the JSON that was sent.
                            markeMode.message = "非法的JSON格式：" + strWriter.GetStringBuilder().ToString();
                            break;
                        case "S02":
                            markeMode.message = "非法的数字签名";
                            break;
                        case "S03":
                            markeMode.message = "非法的物流公司";
                            break;
                        case "S04":
                            markeMode.message = "非法的通知类型";
                            break;
                        case "S05":
                            markeMode.message = "非法的通知内容";
                            break;
                        case "S07":
                            markeMode.message = "系统异常,请重试";
                            break;
                        case "S08":
                            markeMode.message = "非法的电商平台";
                            break;
                    }
                }
                // The thrown text becomes this order's entry in GetOrderMarke's message list.
                throw new System.Exception("中通快递接口返回错误：" + markeMode.message);
            }
            
            // print_mark is the value that gets stored as FOrderMarke.
            return markeMode.result.print_mark;
        }

        /// <summary>
        /// 生成插入或更新SQL
        /// </summary>
        /// <param name="dict">字段值</param>
        /// <returns></returns>
        private static string CreateOrderMarkeSQL(Dictionary<string,string> dict)
        {
            // Produces one IF NOT EXISTS … INSERT … ELSE UPDATE statement keyed by FID, so a
            // repeat run updates the existing row instead of adding another.
            StringBuilder sb = new StringBuilder();
            sb.Append(@"if Not Exists(select 1 from [IC_LogisticsExpressOrder] where FID={0})
");
            sb.Append(@"INSERT INTO [IC_LogisticsExpressOrder]
");
            sb.Append(@"([FID],[FOrderID],[FSiteOrderID],[FLogisticsID],[FOrderMarke])
");
            sb.Append(@"VALUES ");
            sb.Append(@"({0},'{1}','{2}',{3},'{4}')
");
            sb.Append(@"else
");
            sb.Append(@"update [IC_LogisticsExpressOrder] 
");
            sb.Append(@"set [FOrderID]='{1}',[FSiteOrderID]='{2}',[FLogisticsID]={3},[FOrderMarke]='{4}'
");
            sb.Append(@"where FID={0}");
            // FID and FLogisticsID are placed unquoted as numbers, and the three text values are
            // quoted after SqlEscape. Example: a site order ID O'1 appears as 'O''1' in the SQL.
            return string.Format(sb.ToString()
                , dict["FID"]
                , SqlEscape(dict["FOrderID"])
                , SqlEscape(dict["FSiteOrderID"])
                , dict["FLogisticsID"]
                , SqlEscape(dict["FOrderMarke"]));
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlEscape(string value)
        {
            // Doubling each quote keeps it literal inside a T-SQL string. A null stays null, which
            // string.Format renders as empty text.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 快递中通打大头笔
        /// </summary>
        /// <param name="send_province"></param>
        /// <param name="send_city"></param>
        /// <param name="send_district"></param>
        /// <param name="sendaddress"></param>
        /// <param name="receive_province"></param>
        /// <param name="receive_city"></param>
        /// <param name="receive_district"></param>
        /// <param name="receive_address"></param>
        public string GetMarke(string send_province, string send_city, string send_district, string sendaddress,
            string receive_province, string receive_city, string receive_district, string receive_address)
        {
            // Sends the same request body as the DataRow overload, but returns the reply unparsed
            // without checking its status.
            StringWriter strWriter = new StringWriter();
            JsonWriter writer = new JsonTextWriter(strWriter);
            writer.WriteStartObject();
            writer.WritePropertyName("send_province");
            writer.WriteValue(string.Format("{0}", send_province));
            writer.WritePropertyName("send_city");
            writer.WriteValue(string.Format("{0}", send_city));
            writer.WritePropertyName("send_district");
            writer.WriteValue(string.Format("{0}", send_district));
            writer.WritePropertyName("sendaddress");
            writer.WriteValue(string.Format("{0}", sendaddress));

            writer.WritePropertyName("receive_province");
            writer.WriteValue(string.Format("{0}", receive_province));
            writer.WritePropertyName("receive_city");
            writer.WriteValue(string.Format("{0}", receive_city));
            writer.WritePropertyName("receive_district");
            writer.WriteValue(string.Format("{0}", receive_district));
            writer.WritePropertyName("receive_address");
            writer.WriteValue(string.Format("{0}", receive_address));

            writer.WriteEndObject();
            writer.Flush();

            WebClient wc = new WebClient();
            NameValueCollection nvc = new NameValueCollection();
            nvc.Add("msg_type", "GETMARK");
            nvc.Add("data", strWriter.GetStringBuilder().ToString());
            byte[] result = wc.UploadValues(APIURL, nvc);
            string responeData = Encoding.UTF8.GetString(result);
            return responeData;
        }

        #region 中通返回值结构
        /// <summary>
        /// Shape of the service reply. The DataMember attributes carry no names, so each property
        /// binds to the JSON key of the same name.
        /// </summary>
        [DataContract(Name = "MarkeMode", Namespace = "Kingdee.ECP.Bussiness.WayBill")]
        private class MarkeMode
        {
            [DataMember]
            public Marke result { get; set; }
            /// <summary>
            /// When status is false, the call failed, and statusCode and message describe why.
            /// </summary>
            [DataMember]
            public bool status { get; set; }
            [DataMember]
            public string statusCode { get; set; }
            [DataMember]
            public string message { get; set; }

            /// <summary>
            /// Payload of a successful reply, whose print_mark feeds FOrderMarke.
            /// </summary>
            [DataContract]
            public class Marke
            {
                [DataMember]
                public string mark { get; set; }
                [DataMember]
                public string print_mark { get; set; }
            }
        }
        #endregion

    }
}
