/*
 * Turns one page of goods rows from a DataTable into the request body for one of five third-party
 * warehouse formats, chosen by the warehouse type on tplInfo. ConvertGoodsToXml hands the table to
 * one private builder per format. Each builder returns an empty string for a null table, selects
 * the page's rows by their FID value, and appends fixed tags with escaped text from
 * TPLConverterTools.XmlStrConvert and numbers formatted by a DecimalValue overload. The SF and
 * BEST builders use the string overload of DecimalValue, and the YILONG, FINEEX and QIMEN builders
 * use the nullable-decimal one. The FINEEX and QIMEN builders throw when no row on the page has a
 * barcode.
 */
using System;
using System.Linq;
using System.Text;
using Kingdee.ECP.DataConverterInterface.TPL;
using System.Data;
using Kingdee.ECP.Model;

namespace Kingdee.ECP.KODataConverter
{
    /// <summary>
    /// 物料资料 转入第三方仓储报文
    /// </summary>
    public class KOTPLGoodsConverter : ITPLGoodsConverter
    {
        /// <summary>
        /// 物料资料 转入第三方仓储报文
        /// </summary>
        /// <param name="task"></param>
        /// <param name="tplInfo"></param>
        /// <param name="Items">需要填充的数据集</param>
        /// <param name="pagesize">一页容纳最多条数</param>
        /// <param name="pageno">当前页码</param>
        /// <returns></returns>
        public string ConvertGoodsToXml(TaskInfo task, WebTPLInfo tplInfo, DataTable Items, int pagesize, int pageno)
        {
            string xml = string.Empty;
            // A warehouse type that matches no case leaves xml empty, so the caller gets an empty
            // string rather than an exception.
            switch (tplInfo.FWebtplType)
            {
                case Resources.TPLType.SF:
                    xml = SFConvertGoodsToXml(Items, pagesize, pageno);
                    break;
                case Resources.TPLType.YILONG:
                    xml = YILONGConvertGoodsToXml(Items, pagesize, pageno);
                    break;
                case Resources.TPLType.FINEEX:
                    xml = FINEEXConvertGoodsToXml(Items, pagesize, pageno);
                    break;
                case Resources.TPLType.BEST:
                    xml = BESTConvertGoodsToXml(Items, pagesize, pageno);
                    break;
                case Resources.TPLType.QIMEN:
                    // Only the QIMEN builder also takes tplInfo, which it reads for the item type.
                    xml = QIMENConvertGoodsToXml(Items, pagesize, pageno, tplInfo);
                    break;
            }
            return xml;
        }

        /// <summary>
        /// 物料资料转顺丰报文
        /// </summary>
        /// <param name="Items"></param>
        /// <param name="pagesize"></param>
        /// <param name="pageno"></param>
        /// <returns></returns>
        private string SFConvertGoodsToXml(DataTable Items, int pagesize, int pageno)
        {
            string xml = string.Empty;
            // A null table yields an empty string before any template is filled.
            if (Items == null)
            {
                return xml;
            }
            // Verbatim template with two placeholders: {0} takes the interface action code and {1}
            // takes the concatenated item elements.
            xml = @"<wmsMerchantCatalogBatchRequest>
                                        <checkword></checkword>
                                        <company></company>
                                        <interface_action_code>{0}</interface_action_code>
                                        <itemlist>
                                            {1}
                                        </itemlist>
                                        </wmsMerchantCatalogBatchRequest>";
            StringBuilder content = new StringBuilder();

            // Pages are 1-based and are matched against FID as a running row number. With pagesize
            // 50 and pageno 2 the window is FID 51 to 100 inclusive, and with pageno 1 it is 1 to
            // 50.
            int startIndex = pagesize * (pageno - 1) + 1;
            int endIndex = pagesize * pageno;
            // Rows come back filtered only by the FID window. A page past the end of the data
            // gives an empty array and so an empty itemlist.
            DataRow[] rows = Items.Select("FID>=" + startIndex + "And FID<=" + endIndex);
            foreach (DataRow r in rows)
            {
                // Each row is wrapped in an outer item element, and inside it the barcode is
                // written as a nested item element.
                content.Append("<item>");
                content.Append(string.Format("<item>{0}</item>", r["FBarCode"].ToString()));
                content.Append(string.Format("<description>{0}</description>", TPLConverterTools.XmlStrConvert(r["FName"].ToString())));
                content.Append(string.Format("<division>{0}</division>", TPLConverterTools.XmlStrConvert(r["FModel"].ToString())));
                // Dimensions are formatted to FLenDecimal places and weight to FWeightDecimal
                // places through the string overload. An empty or non-numeric cell passes through
                // unchanged.
                content.Append(string.Format("<item_size>{0}</item_size>", DecimalValue(r["FSize"].ToString(), r["FLenDecimal"].ToString())));
                content.Append(string.Format("<storage_template>{0}</storage_template>", TPLConverterTools.XmlStrConvert(r["MeasureName"].ToString())));
                content.Append(string.Format("<x_ref_item_1>{0}</x_ref_item_1>", TPLConverterTools.XmlStrConvert(r["FBarcode"].ToString())));
                content.Append(string.Format("<height_1>{0}</height_1>", DecimalValue(r["FHeight"].ToString(), r["FLenDecimal"].ToString())));
                content.Append(string.Format("<width_1>{0}</width_1>", DecimalValue(r["FWidth"].ToString(), r["FLenDecimal"].ToString())));
                content.Append(string.Format("<length_1>{0}</length_1>", DecimalValue(r["FLength"].ToString(), r["FLenDecimal"].ToString())));
                content.Append(string.Format("<weight_1>{0}</weight_1>", DecimalValue(r["FGrossWeight"].ToString(), r["FWeightDecimal"].ToString())));
                // MeasureName is escaped for storage_template but written raw here.
                content.Append(string.Format("<quantity_um_1>{0}</quantity_um_1>", r["MeasureName"].ToString()));
                // Units are constant for every row: weight in KG and dimensions in CM.
                content.Append(string.Format("<weight_um_1>KG</weight_um_1>"));
                content.Append(string.Format("<dimension_um_1>CM</dimension_um_1>"));
                // Convert.ToBoolean on a string accepts only True or False in any case. Another
                // text such as 1, or an empty DBNull cell, throws FormatException out of this
                // method.
                if (Convert.ToBoolean(r["FBatchManager"].ToString())) //是否启用批次管理
                {
                    content.Append(string.Format("<lot_controlled>Y</lot_controlled>"));
                    content.Append(string.Format("<lot_template>STANDARD</lot_template>"));
                }
                if (Convert.ToBoolean(r["FISKFPeriod"].ToString())) //是否启用保质期管理
                {
                    // The shelf-life day count from FKFPeriod is sent as an integer in item_style,
                    // and only when FISKFPeriod is true.
                    content.Append(string.Format("<item_style>{0}</item_style>", Convert.ToInt32(r["FKFPeriod"]).ToString())); //保质期天数
                }
                // Any FSerialOutbound value other than 1 becomes N.
                content.Append(string.Format("<serial_num_track_outbound>{0}</serial_num_track_outbound>", Convert.ToInt32(r["FSerialOutbound"]) == 1 ? "Y" : "N")); //强制序列号外发环节：0：否；1：是；

                content.Append("</item>");
            }

            // The action code SAVE fills {0} and the built items fill {1}.
            xml = string.Format(xml, "SAVE", content.ToString()); //商品保存接口传“SAVE”
            return xml;
        }

        /// <summary>
        /// 转换小数点位数
        /// </summary>
        /// <param name="oldValue"></param>
        /// <param name="Decimal"></param>
        /// <returns></returns>
        private string DecimalValue(string oldValue, string Decimal)
        {
            // Starts from the input, so a value that cannot be parsed or formatted is returned as
            // it came in.
            string newValue = oldValue;

            try
            {
                // Parses as double and formats with the f specifier plus the digit text. For
                // example, 12.5 with 2 gives 12.50. An empty cell, which is what DBNull.ToString
                // gives, or a bad digit text throws here and is returned unchanged.
                newValue = Convert.ToDouble(oldValue).ToString("f" + Decimal);
            }
            catch
            {

            }
            return newValue;
        }

        /// <summary>
        /// 转换小数点位数
        /// </summary>
        /// <returns></returns>
        private string DecimalValue(decimal? value, int digit)
        {
            // A null value, which is how Field<decimal?> reads a DBNull cell, is sent as 0 rather
            // than as an empty element.
            if (!value.HasValue)
            {
                return "0";
            }
            string result = "0";
            try
            {
                // Formats with digit decimal places, so 3.5 with digit 2 gives 3.50. If formatting
                // throws, the result stays 0.
                result = Convert.ToDecimal(value).ToString(string.Format("f{0}", digit));
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// 物料资料转易狼报文
        /// </summary>
        /// <param name="Items"></param>
        /// <param name="pagesize"></param>
        /// <param name="pageno"></param>
        /// <returns></returns>
        private string YILONGConvertGoodsToXml(DataTable Items, int pagesize, int pageno)
        {
            if (Items == null)
            {
                return string.Empty;
            }
            StringBuilder result = new StringBuilder();

            // Uses the same 1-based FID window as the other builders: pagesize*(pageno-1)+1
            // through pagesize*pageno.
            int startIndex = pagesize * (pageno - 1) + 1;
            int endIndex = pagesize * pageno;
            DataRow[] rows = Items.Select("FID>=" + startIndex + "And FID<=" + endIndex);
            result.Append("<ItemData><ItemList>");
            string description = null;
            foreach (DataRow row in rows)
            {
                result.Append("<Item>");
                result.Append("<brand></brand>");
                result.Append("<brand_name></brand_name>");
                // Field<T> needs each column's stored type to match exactly. Here that means
                // FItemID, FLenDecimal and FWeightDecimal as int, and FPriceDecimal and
                // FQtyDecimal as short. A DBNull read through a non-nullable Field<T> throws.
                result.AppendFormat("<SKU>{0}</SKU>", row.Field<int>("FItemID"));
                result.Append("<UPC></UPC>");
                description = row.Field<string>("FName");
                // Names longer than 30 characters keep only their first 30, so a 45-character name
                // loses its last 15. Escaping happens afterwards, so the escaped text can be
                // longer than 30. FName must not be null, because its Length is read.
                description = (description.Length) <= 30 ? description : description.Substring(0, 30);
                result.AppendFormat("<Description>{0}</Description>", TPLConverterTools.XmlStrConvert(description));
                result.AppendFormat("<Size>{0}</Size>", DecimalValue(row.Field<decimal?>("FSize"), row.Field<int>("FLenDecimal")));
                result.AppendFormat("<Style>{0}</Style>", TPLConverterTools.XmlStrConvert(row["FModel"].ToString()));
                result.Append("<Color></Color>");
                result.Append("<Cube></Cube>");
                result.AppendFormat("<Weight>{0}</Weight>", DecimalValue(row.Field<decimal?>("FGrossWeight"), row.Field<int>("FWeightDecimal")));
                // The sale price is rounded to FPriceDecimal places; the short is widened to int
                // for DecimalValue.
                result.AppendFormat("<Price>{0}</Price>", DecimalValue(row.Field<decimal?>("FSalePrice"), row.Field<short>("FPriceDecimal")));
                // Lot_Managed is copied as it is, without escaping or mapping.
                result.AppendFormat("<LOTED>{0}</LOTED>", row.Field<string>("Lot_Managed"));
                result.Append("<BoxRule></BoxRule>");
                // The safety inventory comes from FQtyMin, rounded to FQtyDecimal places.
                result.AppendFormat("<SafeInv>{0}</SafeInv>", DecimalValue(row.Field<decimal?>("FQtyMin"), row.Field<short>("FQtyDecimal")));
                result.Append("</Item>");
            }
            result.Append("</ItemList></ItemData>");
            return result.ToString();
        }

        /// <summary>
        /// 物料资料转发网报文
        /// </summary>
        /// <param name="Items"></param>
        /// <param name="pagesize"></param>
        /// <param name="pageno"></param>
        /// <returns></returns>
        private string FINEEXConvertGoodsToXml(DataTable Items, int pagesize, int pageno)
        {
            if (Items == null)
            {
                return string.Empty;
            }
            StringBuilder result = new StringBuilder();

            int startIndex = pagesize * (pageno - 1) + 1;
            int endIndex = pagesize * pageno;
            // Uses the same FID page window as the other builders.
            DataRow[] rows = Items.Select("FID>=" + startIndex + "And FID<=" + endIndex);
            result.Append("<RequestProductInfo><MemberNO></MemberNO><WareHouseCode></WareHouseCode><Products>");
            bool flag = true;
            // Counts only the rows actually written. The check after the loop therefore fails both
            // for an empty page and for a page whose rows all lack a barcode.
            int barcodeCount = 0;
            foreach (DataRow row in rows)
            {
                // Rows whose FBarcode is DBNull are skipped entirely, and for the others the
                // barcode becomes spuCode.
                if (!DBNull.Value.Equals(row["FBarcode"]))
                {
                    barcodeCount++;
                    result.Append("<product>");
                    result.AppendFormat("<spuCode>{0}</spuCode>", row.Field<string>("FBarcode"));
                    result.Append("<newspuCode></newspuCode>");
                    result.Append("<category></category>");
                    // FHasSync false gives ADD and true gives MODIFY. A DBNull FHasSync throws
                    // inside Field<bool>, and the initial true in flag is always overwritten
                    // before it is read.
                    flag = row.Field<bool>("FHasSync");
                    if (flag == false)
                    {
                        result.AppendFormat("<actionType>ADD</actionType>");
                    }
                    else
                    {
                        result.AppendFormat("<actionType>MODIFY</actionType>");
                    }
                    result.AppendFormat("<name>{0}</name>", TPLConverterTools.XmlStrConvert(row["FName"].ToString()));
                    result.Append("<property/>");
                    result.AppendFormat("<volume>{0}</volume>", DecimalValue(row.Field<decimal?>("FSize"), row.Field<int>("FLenDecimal")));
                    result.AppendFormat("<weight>{0}</weight>", DecimalValue(row.Field<decimal?>("FGrossWeight"), row.Field<int>("FWeightDecimal")));
                    // The unit and the barcode are written without XmlStrConvert, unlike the name.
                    result.AppendFormat("<unit>{0}</unit>", row.Field<string>("MeasureName"));
                    result.AppendFormat("<alterStorageAmount>{0}</alterStorageAmount>", DecimalValue(row.Field<decimal?>("FQtyMin"), row.Field<short>("FQtyDecimal")));
                    result.Append("<packageSpec/>");
                    result.Append("<ISBanAviation>0</ISBanAviation>");
                    result.Append("<LogCodeFlag>N</LogCodeFlag>");
                    result.Append("</product>");
                }
            }

            result.Append("</Products></RequestProductInfo>");
            // The closing tags are already appended at this point, but the built text is discarded
            // when the exception is thrown.
            if (barcodeCount == 0)
            {
                throw new Exception("发往第三方仓储[发网]的商品必须有默认条码！");
            }
            return result.ToString();
        }

        /// <summary>
        /// 物料资料转百世汇通报文
        /// </summary>
        /// <param name="Items"></param>
        /// <param name="pagesize"></param>
        /// <param name="pageno"></param>
        /// <returns></returns>
        private string BESTConvertGoodsToXml(DataTable Items, int pagesize, int pageno)
        {
            string xml = string.Empty;
            if (Items == null)
            {
                return xml;
            }
            // The single placeholder {0} receives the concatenated product elements.
            xml = @"<SyncProductInfo>
                                     <customerCode></customerCode>  
                                        <products>
                                            {0}
                                        </products>
                                        </SyncProductInfo>";
            StringBuilder content = new StringBuilder();

            int startIndex = pagesize * (pageno - 1) + 1;
            int endIndex = pagesize * pageno;
            DataRow[] rows = Items.Select("FID>=" + startIndex + "And FID<=" + endIndex);
            foreach (DataRow r in rows)
            {
                content.Append("<product>");
                // skuCode carries FItemID and barCode carries the escaped FBarcode. The actionType
                // is the constant OW for every row.
                content.Append(string.Format("<skuCode>{0}</skuCode>", r["FItemID"].ToString()));
                content.Append(string.Format("<actionType>{0}</actionType>", "OW"));
                content.Append(string.Format("<name>{0}</name>", TPLConverterTools.XmlStrConvert(r["FName"].ToString())));
                content.Append(string.Format("<category>{0}</category>", TPLConverterTools.XmlStrConvert(r["FModel"].ToString())));
                content.Append(string.Format("<barCode>{0}</barCode>", TPLConverterTools.XmlStrConvert(r["FBarcode"].ToString())));
                // Length, width and height use FLenDecimal places and weight uses FWeightDecimal
                // places, through the string overload.
                content.Append(string.Format("<length>{0}</length>", DecimalValue(r["FLength"].ToString(), r["FLenDecimal"].ToString())));
                content.Append(string.Format("<width>{0}</width>", DecimalValue(r["FWidth"].ToString(), r["FLenDecimal"].ToString())));
                content.Append(string.Format("<height>{0}</height>", DecimalValue(r["FHeight"].ToString(), r["FLenDecimal"].ToString())));
                content.Append(string.Format("<weight>{0}</weight>", DecimalValue(r["FGrossWeight"].ToString(), r["FWeightDecimal"].ToString())));
                content.Append(string.Format("<unit>{0}</unit>", r["MeasureName"].ToString()));
                content.Append("</product>");
            }
            xml = string.Format(xml, content.ToString());
            return xml;
        }

        /// <summary>
        /// 物料资料转奇门报文
        /// </summary>
        /// <param name="Items"></param>
        /// <param name="pagesize"></param>
        /// <param name="pageno"></param>
        /// <returns></returns>
        private string QIMENConvertGoodsToXml(DataTable Items, int pagesize, int pageno, WebTPLInfo tplInfo)
        {
            if (Items == null)
            {
                return string.Empty;
            }
            StringBuilder result = new StringBuilder();

            int startIndex = pagesize * (pageno - 1) + 1;
            int endIndex = pagesize * pageno;
            // Uses the same FID page window as the other builders.
            DataRow[] rows = Items.Select("FID>=" + startIndex + "And FID<=" + endIndex);
            int barcodeCount = 0;
            foreach (DataRow row in rows)
            {
                // Rows with a DBNull FBarcode are skipped, as in the FINEEX builder.
                if (!DBNull.Value.Equals(row["FBarcode"]))
                {
                    barcodeCount++;
                    result.Append("<request>");
                    // FHasSync false gives add and true gives update, both in lower case for this
                    // format.
                    bool flag = row.Field<bool>("FHasSync");
                    if (flag == false)
                    {
                        result.AppendFormat("<actionType>add</actionType>");
                    }
                    else
                    {
                        result.AppendFormat("<actionType>update</actionType>");
                    }
                    result.Append("<warehouseCode></warehouseCode>");
                    result.Append("<ownerCode></ownerCode>");

                    result.Append("<supplierCode></supplierCode>");
                    result.Append("<supplierName></supplierName>");
                    result.Append("<item>");
                    // itemCode and barCode both carry the barcode, and itemId takes FTplItemID. A
                    // DBNull FTplItemID reads as null through Field<string> and is written as an
                    // empty element.
                    result.AppendFormat("<itemCode>{0}</itemCode>", row.Field<string>("FBarcode"));
                    result.AppendFormat("<itemId>{0}</itemId>", row.Field<string>("FTplItemID"));
                    result.AppendFormat("<itemName>{0}</itemName>", TPLConverterTools.XmlStrConvert(row["FName"].ToString()));
                    result.AppendFormat("<shortName>{0}</shortName>", TPLConverterTools.XmlStrConvert(row["FName"].ToString()));
                    result.AppendFormat("<barCode>{0}</barCode>", row.Field<string>("FBarCode"));
                    result.AppendFormat("<skuProperty>{0}</skuProperty>", TPLConverterTools.XmlStrConvert(row["FModel"].ToString()));
                    result.AppendFormat("<stockUnit>{0}</stockUnit>", row.Field<string>("MeasureName"));
                    result.AppendFormat("<volume>{0}</volume>", DecimalValue(row.Field<decimal?>("FSize"), row.Field<int>("FLenDecimal")));
                    result.AppendFormat("<grossWeight>{0}</grossWeight>", DecimalValue(row.Field<decimal?>("FGrossWeight"), row.Field<int>("FWeightDecimal")));
                    // Safety stock reads FSecInv, not the FQtyMin used by the YILONG and FINEEX
                    // builders, and is always formatted with zero decimals.
                    result.AppendFormat("<safetyStock>{0}</safetyStock>", DecimalValue(row.Field<decimal?>("FSecInv"), 0));
                    // The item type comes from the warehouse settings, not from the row: FIsBad 0
                    // gives ZC and any other value gives CC.
                    result.AppendFormat("<itemType>{0}</itemType>", (tplInfo.FIsBad == 0 ? "ZC" : "CC"));
                    // FIsSnManage must convert to a number, or a DBNull throws
                    // InvalidCastException. 0 gives N and any other value gives Y.
                    result.AppendFormat("<isSNMgmt>{0}</isSNMgmt>", (Convert.ToInt16(row["FIsSnManage"]) == 0 ? "N" : "Y"));
                    // Both shelf-life tags are written only when FISKFPeriod equals 1, and any
                    // other value leaves them out.
                    if (Convert.ToInt16(row["FISKFPeriod"]) == 1)
                    {
                        result.Append("<isShelfLifeMgmt>Y</isShelfLifeMgmt>");
                        // FKFPeriod is multiplied by 24 before the Int16 conversion, so 30 gives
                        // 720 and a DBNull period gives 0. A product above 32767, that is a period
                        // above about 1365, throws OverflowException.
                        result.AppendFormat("<shelfLife>{0}</shelfLife>", (!DBNull.Value.Equals(row["FKFPeriod"]) ? (Convert.ToInt16(row.Field<decimal?>("FKFPeriod") * 24)).ToString() : "0"));
                    }
                    // Batch management follows the same rule: 0 gives N and any other number gives
                    // Y.
                    result.AppendFormat("<isBatchMgmt>{0}</isBatchMgmt>", (Convert.ToInt16(row["FBatchManager"]) == 0 ? "N" : "Y"));
                    result.Append("</item>");
                    result.Append("</request>");
                    // The loop stops at the first row that has a barcode. The result is therefore
                    // a single request element for that row, even when the page holds more.
                    break;
                }
            }
            // Thrown when no row on the page has a barcode, which includes an empty page.
            if (barcodeCount == 0)
            {
                throw new Exception("发往第三方仓储[奇门]的商品必须有默认条码！");
            }
            return result.ToString();
        }
    }
}
