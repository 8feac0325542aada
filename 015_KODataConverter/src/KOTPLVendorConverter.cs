/*
 * Builds vendor-upload request XML for a third-party warehouse, chosen by tplInfo.FWebtplType. SF
 * and BEST each have their own format, and any other type gets an empty string. Both builders read
 * only the first row of Items, ignore the paging arguments and escape each row value with
 * TPLConverterTools.XmlStrConvert. Both also replace an empty province, city or address with a
 * fixed default.
 */
using System;
using System.Text;
using Kingdee.ECP.DataConverterInterface.TPL;
using System.Data;
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;

namespace Kingdee.ECP.KODataConverter
{
    public class KOTPLVendorConverter : ITPLVendorConverter
    {
        /// <summary>
        /// conver供应商上传转XML
        /// </summary>
        public string ConvertVendorUploadToXml(TaskInfo task, WebTPLInfo tplInfo, DataTable Items, int pagesize, int pageno)
        {
            // Stays empty for warehouse types without a case, so no exception reaches the caller.
            string strXml = string.Empty;
            switch (tplInfo.FWebtplType)
            {
                case TPLType.SF:
                    strXml = SFConvertVendorUploadToXml(Items, pagesize, pageno);
                    break;
                case TPLType.BEST:
                    strXml = BESTConvertVendorUploadToXml(Items, pagesize, pageno);
                    break;
                default:
                    break;
            }
            return strXml;
        }

        /// <summary>
        /// 转换成[顺丰]只支持
        /// </summary>
        /// <param name="Items"></param>
        /// <param name="pagesize"></param>
        /// <param name="pageno"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        private string SFConvertVendorUploadToXml(DataTable Items, int pagesize, int pageno, string action = "NEW")
        {
            string strXml = string.Empty;
            // A null table gives an empty string. A table with no rows is not caught here and
            // throws at Rows[0].
            if (Items == null)
                return strXml;


            // Only the first row is read; any further vendors in the table are not sent.
            DataRow row = Items.Rows[0];
            // A non-empty upload flag that converts to true switches the action code from NEW to
            // SAVE. Text that Convert.ToBoolean cannot read throws.
            if (!string.IsNullOrEmpty(row["FIsUpload"].ToString()) && Convert.ToBoolean(row["FIsUpload"]))
            {
                action = "SAVE";
            }
            StringBuilder strResult = new StringBuilder();
            strResult.Append("<wmsVendorRequest>");
            strResult.Append(string.Format("<checkword></checkword>"));
            strResult.Append(string.Format("<company></company>"));
            strResult.Append(string.Format("<vendor>{0}</vendor>", TPLConverterTools.XmlStrConvert(row["FVendorID"].ToString())));
            strResult.Append(string.Format("<vendor_name>{0}</vendor_name>", TPLConverterTools.XmlStrConvert(row["FVendorName"].ToString())));
            strResult.Append(string.Format("<attention_to>{0}</attention_to>", TPLConverterTools.XmlStrConvert(row["FContact"].ToString())));
            // FPhone takes priority over FMobilePhone. When both are empty, phone_num is left out
            // entirely.
            if (!string.IsNullOrEmpty(row["FPhone"].ToString()))
            {
                strResult.Append(string.Format("<phone_num>{0}</phone_num>", TPLConverterTools.XmlStrConvert(row["FPhone"].ToString())));
            }
            else if (!string.IsNullOrEmpty(row["FMobilePhone"].ToString()))
            {
                strResult.Append(string.Format("<phone_num>{0}</phone_num>", TPLConverterTools.XmlStrConvert(row["FMobilePhone"].ToString())));
            }

            string address = row["FAddress"].ToString();
            if (string.IsNullOrEmpty(address))
            {
                address = "未知";
            }
            strResult.Append(string.Format("<address>{0}</address>", TPLConverterTools.XmlStrConvert(address)));
            strResult.Append(string.Format("<postal_code>{0}</postal_code>", TPLConverterTools.XmlStrConvert(row["FPostalCode"].ToString())));
            // fax_num is omitted when empty rather than sent blank.
            if (!string.IsNullOrEmpty(row["FFax"].ToString()))
            {
                strResult.Append(string.Format("<fax_num>{0}</fax_num>", TPLConverterTools.XmlStrConvert(row["FFax"].ToString())));
            }
            // An empty province, city or country falls back to 广东省, 深圳市 or 中国 respectively.
            string province = row["FProvince"].ToString();
            if (string.IsNullOrEmpty(province))
            {
                province = "广东省";
            }
            strResult.Append(string.Format("<state>{0}</state>", TPLConverterTools.XmlStrConvert(province)));

            string city = row["FCity"].ToString();
            if (string.IsNullOrEmpty(city))
            {
                city = "深圳市";
            }
            strResult.Append(string.Format("<city>{0}</city>", TPLConverterTools.XmlStrConvert(city)));

            string country = row["FCountry"].ToString();
            if (string.IsNullOrEmpty(country))
            {
                country = "中国";
            }
            strResult.Append(string.Format("<country>{0}</country>", TPLConverterTools.XmlStrConvert(country)));
            strResult.Append(string.Format("<email_address>{0}</email_address>", TPLConverterTools.XmlStrConvert(row["FEmail"].ToString())));
            // The action is NEW unless it was switched to SAVE above. It is written without
            // escaping.
            strResult.Append(string.Format("<interface_action_code>{0}</interface_action_code>", action));
            strResult.Append("</wmsVendorRequest>");

            strXml = strResult.ToString();

            return strXml;
        }

        /// <summary>
        /// Builds a bare sender block with no request wrapper and no action code. Both phone
        /// numbers are always written, even when empty, and the same first-row rule as SF applies.
        /// </summary>
        private string BESTConvertVendorUploadToXml(DataTable Items, int pagesize, int pageno)
        {
            string strXml = string.Empty;
            if (Items == null)
                return strXml;

            DataRow row = Items.Rows[0];
            StringBuilder strResult = new StringBuilder();
            strResult.Append("<sender>");
            strResult.Append(string.Format("<name>{0}</name>", TPLConverterTools.XmlStrConvert(row["FVendorName"].ToString())));
            strResult.Append(string.Format("<postalCode>{0}</postalCode>", TPLConverterTools.XmlStrConvert(row["FPostalCode"].ToString())));
            strResult.Append(string.Format("<phoneNumber>{0}</phoneNumber>", TPLConverterTools.XmlStrConvert(row["FPhone"].ToString())));
            strResult.Append(string.Format("<mobileNumber>{0}</mobileNumber>", TPLConverterTools.XmlStrConvert(row["FMobilePhone"].ToString())));

            string province = row["FProvince"].ToString();
            if (string.IsNullOrEmpty(province))
            {
                province = "广东省";
            }
            strResult.Append(string.Format("<province>{0}</province>", TPLConverterTools.XmlStrConvert(province)));

            string city = row["FCity"].ToString();
            if (string.IsNullOrEmpty(city))
            {
                city = "深圳市";
            }
            strResult.Append(string.Format("<city>{0}</city>", TPLConverterTools.XmlStrConvert(city)));

            string address = row["FAddress"].ToString();
            if (string.IsNullOrEmpty(address))
            {
                address = "未知";
            }
            strResult.Append(string.Format("<shippingAddress>{0}</shippingAddress>", TPLConverterTools.XmlStrConvert(address)));
            strResult.Append(string.Format("<email>{0}</email>", TPLConverterTools.XmlStrConvert(row["FEmail"].ToString())));
            strResult.Append("</sender>");

            strXml = strResult.ToString();

            return strXml;
        }
        /// <summary>
        /// Formats numeric text with the given number of decimals using the "f" format. If
        /// conversion fails, the input text is returned unchanged.
        /// </summary>
        private string DecimalValue(string oldValue, string Decimal)
        {
            string result = oldValue;
            try
            {
                result = Convert.ToDouble(oldValue).ToString("f" + Decimal);
            }
            catch { }
            return result;
        }
    }
}
