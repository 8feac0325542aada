/*
 * Turns ERP documents (batches of sale orders, single purchase orders and single return orders)
 * into the request text that each third-party warehouse type expects. Every public method switches
 * on tplInfo.FWebtplType and either fills an inline template or hands off to a private per-type
 * builder. Unsupported types get an empty string, except in the three return-order methods, which
 * throw. Builders that need line items call back through the supplied getorderentry or func
 * delegate, so the caller supplies the data and this class formats and validates it. Batch
 * builders page through the header table by its FFID column, and the shared helpers DecimalValue
 * and IsDBNullOrEmpty normalise numbers and blank cells for all of them.
 */
using Kingdee.ECP.DataConverterInterface.TPL;
using Kingdee.ECP.Resources;
using System;
using System.Linq;
using System.Text;
using Kingdee.ECP.Model;
using System.Data;
using Kingdee.ECP.KException;

namespace Kingdee.ECP.KODataConverter
{
    /// <summary>
    /// Apart from the IsDBNullOrEmpty delegate field, the class holds no state, so repeated calls
    /// on one instance do not affect each other. The public interface methods are the only entry
    /// points into the private builders.
    /// </summary>
    public class KOTPLOrdersConverter : ITPLOrdersConverter
    {
        #region 实现接口ITPLOrdersConverter的公共方法
        /// <summary>
        /// For WEBTPL_SF this delegates to SFConvertCoodsToXml. Every other warehouse type falls
        /// through to the default and returns an empty string.
        /// </summary>
        public string ConvertSailOrderToXml(TaskInfo task, WebTPLInfo tplInfo, DataTable Items, int pagesize, int pageno)
        {
            string xml = string.Empty;
            switch (tplInfo.FWebtplType)
            {
                //顺丰
                case TPLType.WEBTPL_SF:
                    xml = SFConvertCoodsToXml(Items, pagesize, pageno);
                    break;
                default:
                    break;
            }
            return xml;
        }
        /// <summary>
        /// Entry point for batch sale orders. Items holds the order headers for all pages, pagesize
        /// and pageno pick which headers go into this one request, and getorderentry maps a
        /// header's FID to its line-item table. A builder may throw when a line lacks a barcode or
        /// required data is missing, and that exception reaches the caller unchanged, so no partial
        /// request is returned.
        /// </summary>
        public string ConvertBatchSailOrderToXml(TaskInfo task, WebTPLInfo tplInfo, DataTable Items, int pagesize, int pageno, Func<string, DataTable> getorderentry)
        {
            string xml = string.Empty;
            switch (tplInfo.FWebtplType)
            {
                //顺丰
                case TPLType.WEBTPL_SF:
                    xml = SFConvertBatchSailOrderToXml(Items, task, tplInfo, pagesize, pageno, getorderentry);
                    break;
                //毅龙
                case TPLType.WEBTPL_YILONG:
                    xml = YILONGConvertBatchSaleOrderToXml(Items, task, tplInfo, pagesize, pageno, getorderentry);
                    break;
                //发网
                case TPLType.WEBTPL_FINEEX:
                    xml = FINEEXConvertBatchSaleOrderToXml(Items, task, tplInfo, pagesize, pageno, getorderentry);
                    break;
                //佰诗堤
                case TPLType.WEBTPL_BEST:
                    xml = BESTConvertBatchSailOrderToXml(Items, task, tplInfo, pagesize, pageno, getorderentry);
                    break;
                //奇门
                case TPLType.WEBTPL_QIMEN:
                    xml = QIMENConvertBatchSailOrderToXml(Items, task, tplInfo, pagesize, pageno, getorderentry);
                    break;
                default:
                    break;
            }
            return xml;
        }

        /// <summary>
        /// Sends one purchase order. Items is the header row, and entrys is passed through,
        /// together with the header's FInterID, to getorderentry, which must return the line table.
        /// pagesize and pageno play no part on this path. Each of the five supported builders
        /// throws when the line table it gets back is null or has no rows.
        /// </summary>
        public string ConvertPurchaseOrderToXml(TaskInfo task, WebTPLInfo tplInfo, DataRow Items, string entrys, int pagesize, int pageno, Func<string, string, DataTable> getorderentry)
        {
            string xml = string.Empty;
            switch (tplInfo.FWebtplType)
            {
                //顺丰
                case TPLType.WEBTPL_SF:
                    xml = SFConvertPurchaseOrderToXml(Items, entrys, task, tplInfo, getorderentry);
                    break;

                //毅龙
                case TPLType.WEBTPL_YILONG:
                    xml = YILONGConvertPurchaseOrderToXml(Items, entrys, task, tplInfo, getorderentry);
                    break;
                //发网
                case TPLType.WEBTPL_FINEEX:
                    xml = FINEEXConvertPurchaseOrderToXml(Items, entrys, task, tplInfo, getorderentry);
                    break;
                //佰诗堤
                case TPLType.WEBTPL_BEST:
                    xml = BESTConvertPurchaseOrderToXml(Items, entrys, task, tplInfo, getorderentry);
                    break;
                //奇门
                case TPLType.WEBTPL_QIMEN:
                    xml = QIMENConvertPurchaseOrderToXml(Items, entrys, task, tplInfo, getorderentry);
                    break;
                default:
                    break;
            }
            return xml;
        }

        /// <summary>
        /// Only WEBTPL_SF is handled. It reuses the sale-order batch builder with the same FFID
        /// paging and passes null where the other callers pass a line-item lookup.
        /// </summary>
        public string ConvertBatchPurchaseOrderToXml(TaskInfo task, WebTPLInfo tplInfo, DataTable Items, int pagesize, int pageno)
        {
            string xml = string.Empty;
            switch (tplInfo.FWebtplType)
            {
                //顺丰
                case TPLType.WEBTPL_SF:
                    xml = SFConvertBatchSailOrderToXml(Items, task, tplInfo, pagesize, pageno, null);
                    break;
                default:
                    break;
            }
            return xml;
        }

        /// <summary>
        /// Builds the status query for one purchase order. SF and BEST wrap the ID in an XML
        /// template, while YILONG, FINEEX and QIMEN send the bare ID. All five builders return an
        /// empty string when orderID is null or empty.
        /// </summary>
        public string ConvertQueryPurchaseOrderToXml(TaskInfo task, WebTPLInfo tplInfo, string orderID, int pagesize, int pageno)
        {
            string xml = string.Empty;
            switch (tplInfo.FWebtplType)
            {
                //顺丰
                case TPLType.WEBTPL_SF:
                    xml = SFConvertQueryPurchaseOrderToXml(orderID, task, tplInfo, pagesize, pageno);
                    break;
                //毅龙
                case TPLType.WEBTPL_YILONG:
                    xml = YILONGConvertQueryPurchaseOrderToXml(orderID, task, tplInfo, pagesize, pageno);
                    break;
                //发网
                case TPLType.WEBTPL_FINEEX:
                    xml = FINEEXConvertQueryPurchaseOrderToXml(orderID, task, tplInfo, pagesize, pageno);
                    break;
                //佰诗堤
                case TPLType.WEBTPL_BEST:
                    xml = BESTConvertQueryPurchaseOrderToXml(orderID, task, tplInfo, pagesize, pageno);
                    break;
                //奇门
                case TPLType.WEBTPL_QIMEN:
                    xml = QIMENConvertQueryPurchaseOrderToXml(orderID, task, tplInfo, pagesize, pageno);
                    break;
                default:
                    break;
            }
            return xml;
        }

        /// <summary>
        /// Sale-order status queries are built inline rather than in private builders. Unlike the
        /// purchase-order query, there is no empty check: a null or empty orderID still fills the
        /// SF or BEST template with an empty ID element.
        /// </summary>
        public string ConvertQuerySailOrderToXml(TaskInfo task, WebTPLInfo tplInfo, string orderID, int pagesize, int pageno)
        {
            string xml = string.Empty;
            switch (tplInfo.FWebtplType)
            {
                //顺丰
                case TPLType.WEBTPL_SF:
                    xml = string.Format(@"<wmsSailOrderStatusQueryRequest>
                        <checkword></checkword>
                        <company></company>
                        <orderid>{0}</orderid>
                        </wmsSailOrderStatusQueryRequest>", orderID);
                    break;
                //毅龙
                case TPLType.WEBTPL_YILONG:
                    // YILONG, FINEEX and QIMEN send the order ID itself as the request, so a null
                    // orderID is returned as null here.
                    xml = orderID;
                    break;
                //发网  
                case TPLType.WEBTPL_FINEEX:
                    xml = orderID;
                    break;
                //佰诗堤
                case TPLType.WEBTPL_BEST:
                    // The space before '>' in the warehouseCode end tag is legal XML, so this
                    // template is still well-formed.
                    xml = string.Format(@"<GetSalesOrderStatus>
                            <customerCode></customerCode>
	                            <warehouseCode></warehouseCode >
	                            <orderCode>{0}</orderCode>
                            </GetSalesOrderStatus>
                            ", orderID);
                    break;
                //奇门 
                case TPLType.WEBTPL_QIMEN:
                    xml = orderID;
                    break;
                default:
                    break;
            }
            return xml;
        }

        /// <summary>
        /// Only SF has a detail-query request; every other type gets an empty string.
        /// </summary>
        public string ConvertDetailSailOrderToXml(TaskInfo task, WebTPLInfo tplInfo, string orderID, int pagesize, int pageno)
        {
            string xml = string.Empty;
            switch (tplInfo.FWebtplType)
            {
                case TPLType.WEBTPL_SF:
                    xml = string.Format(@"<wmsSailOrderQueryRequest>
                          <checkword></checkword>
                          <company></company>
                          <warehouse></warehouse>
                          <orderid>{0}</orderid>
                        </wmsSailOrderQueryRequest>", orderID);
                    break;
                default:
                    break;
            }
            return xml;
        }

        /// <summary>
        /// Only the QIMEN branch uses func, to look up the warehouse-side order ID. The other
        /// branches put orderID straight into their template. BEST has no case here, so cancelling
        /// for it yields an empty string.
        /// </summary>
        public string ConvertSailOrderCancelToXml(TaskInfo task, WebTPLInfo tplInfo, string orderID, int pagesize, int pageno, Func<string, DataTable> func)
        {
            string xml = string.Empty;
            switch (tplInfo.FWebtplType)
            {
                case TPLType.WEBTPL_SF:
                    xml = string.Format(@"<wmsCancelSailOrderRequest>
                                <checkword></checkword>
                                <company></company>
                                <orderid>{0}</orderid>
                                </wmsCancelSailOrderRequest>", orderID);
                    break;
                case TPLType.WEBTPL_YILONG:
                    xml = string.Format(@"<SHIPMENTData>
                                <SHIPMENTLIST>
                                <SHIPMENT>
                                <ShipmentNum>{0}</ShipmentNum>
                                </SHIPMENT>
                                </SHIPMENTLIST>
                                </SHIPMENTData>", orderID);
                    break;
                case TPLType.WEBTPL_FINEEX:
                    xml = string.Format(@"<CancelOrder><MemberNO></MemberNO><WareHouseCode></WareHouseCode><SaleOrderCode>{0}</SaleOrderCode>
                                <infoType>INSTRUCTION</infoType>
                                <infoContent>WITHDRAW</infoContent>
                                <remark></remark></CancelOrder>", orderID);
                    break;
                case TPLType.WEBTPL_QIMEN:
                    // func must return at least one row for orderID, because Rows[0] on an empty
                    // table throws IndexOutOfRangeException. Only FTPLorderID from that first row
                    // is read.
                    string ftplid = func.Invoke(orderID).Rows[0]["FTPLorderID"].ToString();
                    // In the template, {0} is the ERP order code and {1} the ID looked up above.
                    // JYCK is the same orderType that QIMENConvertBatchSailOrderToXml writes when
                    // the order is sent.
                    xml = string.Format(@"<request> 
	                            <warehouseCode></warehouseCode>  
	                            <ownerCode></ownerCode>  
	                            <orderCode>{0}</orderCode>  
                                <orderId>{1}</orderId>
	                            <orderType>JYCK</orderType>  
	                            <cancelReason></cancelReason>
                            </request> ", orderID, ftplid);
                    break;
                default:
                    break;
            }
            return xml;
        }

        /// <summary>
        /// Only QIMEN supports cancelling a purchase order. CGRK matches the orderType written by
        /// QIMENConvertPurchaseOrderToXml, and other types get an empty string.
        /// </summary>
        public string ConvertPurchaseOrderCancelToXml(TaskInfo task, WebTPLInfo tplInfo, string orderID, int pagesize, int pageno)
        {
            string xml = string.Empty;
            switch (tplInfo.FWebtplType)
            {
                case TPLType.WEBTPL_QIMEN:
                    xml = string.Format(@"<request> 
	                            <warehouseCode></warehouseCode>  
	                            <ownerCode></ownerCode>  
	                            <orderCode>{0}</orderCode>  
	                            <orderType>CGRK</orderType>  
	                            <cancelReason></cancelReason> 
                            </request> ", orderID);
                    break;
                default:
                    break;
            }
            return xml;
        }

        #region 退货单
        /// <summary>
        /// 发送退货订单
        /// </summary>
        public string ConvertReturnOrderToXml(TaskInfo task, WebTPLInfo tplInfo, DataRow Items, string entrys, int pagesize, int pageno, Func<string, string, DataTable> func)
        {
            // SF return orders reuse the purchase-order builder, so the return row needs the
            // columns that builder reads (FInterID, FBillNo, erp_order_type, FDate and others). An
            // erp_order_type of 20 adds the original_order_no element. Any type other than SF or
            // QIMEN throws instead of returning an empty request.
            string xml = string.Empty;
            switch (tplInfo.FWebtplType)
            {
                //顺丰
                case TPLType.WEBTPL_SF:
                    xml = SFConvertPurchaseOrderToXml(Items, entrys, task, tplInfo, func);
                    break;
                //奇门
                case TPLType.WEBTPL_QIMEN:
                    xml = QIMENConvertReturnOrderToXml(Items, entrys, task, tplInfo, func);
                    break;
                default:
                    throw new Exception("退货订单暂时不支持该第三方仓储！");
            }
            return xml;
        }

        /// <summary>
        /// 查询退货订单
        /// </summary>
        public string ConvertQueryReturnOrderToXml(TaskInfo task, WebTPLInfo tplInfo, string orderID, int pagesize, int pageno)
        {
            // SF return queries reuse the purchase-order query template, and QIMEN sends the bare
            // ID. Other types throw here, whereas the sale and purchase query methods return an
            // empty string.
            string xml = string.Empty;
            switch (tplInfo.FWebtplType)
            {
                //顺丰
                case TPLType.WEBTPL_SF:
                    xml = SFConvertQueryPurchaseOrderToXml(orderID, task, tplInfo, pagesize, pageno);
                    break;
                //奇门
                case TPLType.WEBTPL_QIMEN:
                    xml = QIMENConvertQueryReturnOrderToXml(orderID, task, tplInfo, pagesize, pageno);
                    break;
                default:
                    throw new Exception("退货订单暂时不支持该第三方仓储！");
            }
            return xml;
        }

        /// <summary>
        /// 取消退货订单
        /// </summary>
        public string ConvertReturnOrderCancelToXml(TaskInfo task, WebTPLInfo tplInfo, string orderID, int pagesize, int pageno, Func<string, DataTable> func)
        {
            // Only QIMEN can cancel a return order; every other type throws.
            string xml = string.Empty;
            switch (tplInfo.FWebtplType)
            {
                case TPLType.WEBTPL_QIMEN:
                    // func must return at least one row for orderID. Its FTplReturnOrderID fills
                    // orderId, and its FServiceType picks the order type through int.Parse, which
                    // throws FormatException on DBNull or on non-numeric text. For example,
                    // FServiceType 3 gives HHRK and 1 gives THRK, the same rule
                    // QIMENConvertReturnOrderToXml uses when the return is sent.
                    DataRow orderInfo = func.Invoke(orderID).Rows[0];
                    xml = string.Format(@"<request> 
	                            <warehouseCode></warehouseCode>  
	                            <ownerCode></ownerCode>  
	                            <orderCode>{0}</orderCode>  
                                <orderId>{1}</orderId>
	                            <orderType>{2}</orderType>  
	                            <cancelReason></cancelReason>
                            </request> ", orderID, 
                            orderInfo["FTplReturnOrderID"].ToString(), 
                            int.Parse(orderInfo["FServiceType"].ToString()) == 3 ? "HHRK" : "THRK");
                    break;
                default:
                    throw new Exception("取消退货订单暂时不支持该第三方仓储！");
            }
            return xml;
        }
        #endregion
        #endregion

        #region 转换成XML的具体实现（每加一个第三方物流，要在这里增加一个方法）
        /// <summary>
        /// 顺丰仓储
        /// </summary>
        private string SFConvertCoodsToXml(DataTable orders, int pagesize, int pageno)
        {
            string xml = string.Empty;
            if (orders == null)
                return xml;
            return xml;
        }
        /// <summary>
        /// Fills the SF purchase-order query template. The ID goes in as-is, without
        /// TPLConverterTools.XmlStrConvert escaping.
        /// </summary>
        private string SFConvertQueryPurchaseOrderToXml(string orderID, TaskInfo task, WebTPLInfo tplInfo, int pagesize, int pageno)
        {
            string xml = string.Empty;
            if (string.IsNullOrEmpty(orderID))
                return xml;
            string xmlformat = @"<wmsPurchaseOrderQueryRequest>
                <checkword></checkword>
                <company></company>
                <orderid>{0}</orderid>
                <warehouse></warehouse>
                </wmsPurchaseOrderQueryRequest>";
            xml = string.Format(xmlformat, orderID);
            return xml;
        }
        /// <summary>
        /// For FINEEX the query request is the order ID itself; null or empty becomes an empty
        /// string.
        /// </summary>
        private string FINEEXConvertQueryPurchaseOrderToXml(string orderID, TaskInfo task, WebTPLInfo tplInfo, int pagesize, int pageno)
        {
            if (string.IsNullOrEmpty(orderID))
                return string.Empty;
            return orderID;
        }
        /// <summary>
        /// Same pass-through rule as the FINEEX query: the bare ID, or an empty string for null or
        /// empty.
        /// </summary>
        private string YILONGConvertQueryPurchaseOrderToXml(string orderID, TaskInfo task, WebTPLInfo tplInfo, int pagesize, int pageno)
        {
            if (string.IsNullOrEmpty(orderID))
                return string.Empty;
            return orderID;
        }
        /// <summary>
        /// BEST purchase queries use an ASN status template, with the ID placed in asnCode and not
        /// escaped.
        /// </summary>
        private string BESTConvertQueryPurchaseOrderToXml(string orderID, TaskInfo task, WebTPLInfo tplInfo, int pagesize, int pageno)
        {
            string xml = string.Empty;
            if (string.IsNullOrEmpty(orderID))
                return xml;
            string xmlformat = @"<GetAsnStatus>
            <customerCode></customerCode>
	            <warehouseCode></warehouseCode>
	            <asnCode>{0}</asnCode>
            </GetAsnStatus>
            ";
            xml = string.Format(xmlformat, orderID);
            return xml;
        }
        /// <summary>
        /// QIMEN purchase queries are the bare ID, with null or empty mapped to an empty string.
        /// </summary>
        private string QIMENConvertQueryPurchaseOrderToXml(string orderID, TaskInfo task, WebTPLInfo tplInfo, int pagesize, int pageno)
        {
            if (string.IsNullOrEmpty(orderID))
                return string.Empty;
            return orderID;
        }
        /// <summary>
        /// 顺丰
        /// </summary>
        private string SFConvertBatchSailOrderToXml(DataTable Items, TaskInfo task, WebTPLInfo tplInfo, int pagesize, int pageno, Func<string, DataTable> getorderentry)
        {
            // Builds one SF batch request holding every header whose FFID falls in the page, each
            // with its own header and detailList. Order text fields pass through
            // TPLConverterTools.XmlStrConvert, but phone numbers, postal code, e-mail and the
            // order code are inserted unescaped. A null Items gives an empty string rather than an
            // empty orderList.
            string xml = string.Empty;
            if (Items == null)
                return xml;
            string xmlformat = @"<wmsSailOrderBatchRequest>
                    <checkword></checkword>
                    <company></company>
                    <orderList>
                    {0}
                    </orderList>
                    </wmsSailOrderBatchRequest>";

            StringBuilder itembuilder = new StringBuilder();
            // pageno counts from 1 and is turned into an inclusive FFID range. Example: pagesize
            // 20 and pageno 3 give beginIndex 41 and endIndex 60, so FFID 41 to 60 are selected,
            // and pageno 1 gives FFID 1 to 20.
            int beginIndex = pagesize * (pageno - 1) + 1;
            int endIndex = pagesize * pageno;
            // DataTable.Select filters on the FFID column, so Items must have that column or
            // Select throws. The same paging expression appears in every batch builder, so a
            // change to the paging rule has to be made in all of them.
            System.Data.DataRow[] rows = Items.Select("FFID>=" + beginIndex + "And FFID<=" + endIndex);
            foreach (System.Data.DataRow header in rows)
            {
                // Line items are fetched per header before any XML for that header is written. The
                // result is read through entrys.Rows below, so it has to be a table.
                DataTable entrys = getorderentry.Invoke(header["FID"].ToString());
                itembuilder.Append("<order>");

                //表头
                itembuilder.Append("<header>");
                // warehouse is the one header field taken from the warehouse settings
                // (tplInfo.FWebtplID) rather than from the order row.
                itembuilder.Append(string.Format("<warehouse>{0}</warehouse>", tplInfo.FWebtplID));
                itembuilder.Append(string.Format("<shop_name>{0}</shop_name>",
                    TPLConverterTools.XmlStrConvert(header["FWebshopName"].ToString())));
                itembuilder.Append(string.Format("<erp_order>{0}</erp_order>", header["FUniqueCode"].ToString()));
                // FOrderDate is parsed from its string form and written as yyyy-MM-dd HH:mm:ss. A
                // DBNull date becomes an empty string, and DateTime.Parse then throws
                // FormatException, aborting the batch.
                itembuilder.Append(string.Format("<order_date>{0}</order_date>",
                    DateTime.Parse(header["FOrderDate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss")));
                itembuilder.Append(string.Format("<ship_to_name>{0}</ship_to_name>",
                    TPLConverterTools.XmlStrConvert(header["FConsignee"].ToString())));

                itembuilder.Append(string.Format("<ship_from_attention_to>{0}</ship_from_attention_to>",
                    TPLConverterTools.XmlStrConvert(header["FSender"].ToString())));
                itembuilder.Append(string.Format("<ship_from_province>{0}</ship_from_province>",
                    TPLConverterTools.XmlStrConvert(header["FSendProvinceName"].ToString())));
                itembuilder.Append(string.Format("<ship_from_city>{0}</ship_from_city>",
                    TPLConverterTools.XmlStrConvert(header["FSendCityName"].ToString())));
                itembuilder.Append(string.Format("<ship_from_area>{0}</ship_from_area>",
                     TPLConverterTools.XmlStrConvert(header["FSendDistrictName"].ToString())));
                itembuilder.Append(string.Format("<ship_from_address>{0}</ship_from_address>",
                     TPLConverterTools.XmlStrConvert(header["FSendAddress"].ToString())));
                itembuilder.Append(string.Format("<ship_from_phone_num>{0}</ship_from_phone_num>",
                    header["FSenderTelphone"].ToString()));

                itembuilder.Append(string.Format("<ship_to_attention_to>{0}</ship_to_attention_to>",
                    TPLConverterTools.XmlStrConvert(header["FConsignee"].ToString())));
                itembuilder.Append(string.Format("<ship_to_province>{0}</ship_to_province>",
                    TPLConverterTools.XmlStrConvert(header["FProvinceName"].ToString())));
                itembuilder.Append(string.Format("<ship_to_city>{0}</ship_to_city>",
                    TPLConverterTools.XmlStrConvert(header["FCityName"].ToString())));
                itembuilder.Append(string.Format("<ship_to_area>{0}</ship_to_area>",
                     TPLConverterTools.XmlStrConvert(header["FDistrictName"].ToString())));
                // ship_to_address is province, city, district and street joined without separators
                // and escaped once as a whole. The separate province, city and area elements above
                // carry the same parts on their own.
                string fulladdress = header["FProvinceName"].ToString() + header["FCityName"].ToString() +
                    header["FDistrictName"].ToString() + header["FDeliveryAddress"].ToString();
                itembuilder.Append(string.Format("<ship_to_address>{0}</ship_to_address>",
                     TPLConverterTools.XmlStrConvert(fulladdress)));
                itembuilder.Append(string.Format("<ship_to_postal_code>{0}</ship_to_postal_code>",
                    header["FZipCode"].ToString()));
                itembuilder.Append(string.Format("<ship_to_phone_num>{0}</ship_to_phone_num>",
                    header["FMobile"].ToString()));
                itembuilder.Append(string.Format("<ship_to_tel_num>{0}</ship_to_tel_num>",
                    header["FTelephone"].ToString()));
                itembuilder.Append(string.Format("<ship_to_email_address>{0}</ship_to_email_address>",
                    header["FBuyerEMail"].ToString()));

                // carrier and the fixed carrier_service label are written only when FLogisticsName
                // is non-empty. A DBNull name turns into an empty string through ToString and so
                // skips both elements.
                string carrier = header["FLogisticsName"].ToString();
                if (!string.IsNullOrEmpty(carrier))
                {
                    itembuilder.Append(string.Format("<carrier>{0}</carrier>", carrier));
                    itembuilder.Append(string.Format("<carrier_service>标准快递</carrier_service>"));
                }
                // The string overload of DecimalValue formats to two decimals and passes
                // unparseable text through unchanged, so "8.5" becomes "8.50" and an empty freight
                // stays empty.
                itembuilder.Append(string.Format("<freight>{0}</freight>", DecimalValue(header["FTotalFreight"].ToString(), "2")));
                itembuilder.Append(string.Format("<cod>{0}</cod>", "N"));
                // A blank FInsuredValue, or a value of 0 or less, gives value_insured N. A
                // positive value gives Y plus declared_value. decimal.Parse throws on any other
                // non-numeric text, so "150" yields Y with 150, but "abc" aborts the whole batch.
                string insuredValue = header["FInsuredValue"].ToString();
                if (!string.IsNullOrWhiteSpace(insuredValue))
                {
                    decimal insureValue = decimal.Parse(insuredValue);
                    if (insureValue > 0)
                    {
                        itembuilder.Append(string.Format("<value_insured>{0}</value_insured>", "Y"));
                        itembuilder.Append(string.Format("<declared_value>{0}</declared_value>", insureValue));
                    }
                    else
                    {
                        itembuilder.Append(string.Format("<value_insured>{0}</value_insured>", "N"));
                    }
                }
                else
                {
                    itembuilder.Append(string.Format("<value_insured>{0}</value_insured>", "N"));
                }
                itembuilder.Append(string.Format("<return_receipt_service>{0}</return_receipt_service>", "N"));
                itembuilder.Append(string.Format("<order_note>{0}</order_note>", TPLConverterTools.XmlStrConvert(header["FBuyerMessage"].ToString())));
                itembuilder.Append(string.Format("<company_note>{0}</company_note>", TPLConverterTools.XmlStrConvert(header["FSellerMessage"].ToString())));

                //顺丰顺丰商城要求表头金额数据不能传
                if (header["TplIsSendPrice"].ToString() == "1")
                {
                    // Prices are sent only when TplIsSendPrice reads exactly "1". Any other value,
                    // including DBNull (which becomes an empty string), leaves out the totals here
                    // and item_price in the detail loop below.
                    itembuilder.Append(string.Format("<order_total_amount>{0}</order_total_amount>", DecimalValue(header["FTotalAmount"].ToString(), "2")));
                    itembuilder.Append(string.Format("<order_discount>{0}</order_discount>", DecimalValue(header["FDiscountFee"].ToString(), "2")));
                }
                itembuilder.Append(string.Format("<monthly_account></monthly_account>"));
                itembuilder.Append("</header>");

                //表体
                itembuilder.Append("<detailList>");
                int detailseq = 1;
                foreach (System.Data.DataRow detail in entrys.Rows)
                {
                    // The barcode check runs before the item element is opened. When it throws,
                    // the exception still discards everything built for the batch so far.
                    if (System.DBNull.Value.Equals(detail["FBarcode"]))
                    {
                        throw new Exception(string.Format("发往第三方仓储[SF]的商品必须有默认条码,销售订单{0}中的商品[{1}]没有默认条码！", header.Field<decimal?>("FUniqueCode"), detail.Field<string>("FName")));
                    }
                    itembuilder.Append("<item>");
                    itembuilder.Append(string.Format("<erp_order_line_num>{0}</erp_order_line_num>", detailseq));
                    // The column is read as "FBarCode" after being checked as "FBarcode". DataRow
                    // column lookup falls back to a case-insensitive match when no exact match
                    // exists, so both resolve to the same column.
                    itembuilder.Append(string.Format("<item>{0}</item>", detail["FBarCode"].ToString()));
                    itembuilder.Append(string.Format("<item_name>{0}</item_name>",
                        TPLConverterTools.XmlStrConvert(detail["FName"].ToString())));
                    itembuilder.Append(string.Format("<uom>{0}</uom>", TPLConverterTools.XmlStrConvert(detail["MeasureName"].ToString())));
                    itembuilder.Append(string.Format("<lot>{0}</lot>", TPLConverterTools.XmlStrConvert(detail["FBatchNo"].ToString())));


                    // Quantities go out with two decimals through the string overload, so 3
                    // becomes "3.00".
                    itembuilder.Append(string.Format("<qty>{0}</qty>", DecimalValue(detail["FQuantity"].ToString(), "2")));
                    //顺丰顺丰商城要求发送非货金额字段所需传信息
                    if (header["TplIsSendPrice"].ToString() == "1")
                    {
                        itembuilder.Append(string.Format("<item_price>{0}</item_price>", DecimalValue(detail["FPrice"].ToString(), "2")));
                    }
                    itembuilder.Append("</item>");
                    detailseq++;
                }
                itembuilder.Append("</detailList>");

                itembuilder.Append("</order>");
            }
            // The accumulated orders replace {0} in the template. string.Format parses only the
            // template, not the inserted text, so braces inside order data do not break this step.
            xml = string.Format(xmlformat, itembuilder.ToString());
            return xml;
        }
        /// <summary>
        /// 毅龙
        /// </summary>
        private string YILONGConvertBatchSaleOrderToXml(DataTable Items, TaskInfo task, WebTPLInfo tplInfo, int pagesize, int pageno, Func<string, DataTable> getorderentry)
        {
            // Builds one SHIPMENTData document with a SHIPMENT per header in the page. Unlike the
            // SF builder, it reads amounts with DataRow.Field<decimal>, so a DBNull FQuantity, or
            // a DBNull FTotalAmount, FOrderFee or FPrice when prices are sent, throws
            // InvalidCastException instead of formatting as empty.
            if (Items == null)
                return string.Empty;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            int beginIndex = pagesize * (pageno - 1) + 1;
            int endIndex = pagesize * pageno;
            System.Data.DataRow[] rows = Items.Select("FFID>=" + beginIndex + "And FFID<=" + endIndex);
            sb.Append(@"<SHIPMENTData><SHIPMENTLIST>");
            foreach (System.Data.DataRow row in rows)
            {
                sb.Append("<SHIPMENT>");
                // FUniqueCode is read as decimal?. A null value gives an empty ShipmentNum,
                // because AppendFormat writes null arguments as empty text.
                sb.AppendFormat("<ShipmentNum>{0}</ShipmentNum>", row.Field<decimal?>("FUniqueCode"));
                sb.Append(@"<PlatNum></PlatNum>");
                sb.Append(@"<ShipmentType>销售订单</ShipmentType>");
                sb.Append(@"<brand></brand>");
                sb.Append(@"<CID></CID>");
                sb.AppendFormat("<Address>{0}</Address>", TPLConverterTools.XmlStrConvert(row["FDeliveryAddress"].ToString()));
                // Province, city, district, phones and the seller message are written without
                // XmlStrConvert, unlike address, consignee and buyer message.
                sb.AppendFormat("<Province>{0}</Province>", row.Field<string>("FProvinceName"));
                sb.AppendFormat("<City>{0}</City>", row.Field<string>("FCityName"));
                sb.AppendFormat("<District>{0}</District>", row.Field<string>("FDistrictName"));
                sb.AppendFormat("<CName>{0}</CName>", TPLConverterTools.XmlStrConvert(row["FConsignee"].ToString()));
                sb.AppendFormat("<CPhone>{0}</CPhone>", row.Field<string>("FTelephone"));
                sb.AppendFormat("<CMobile>{0}</CMobile>", row.Field<string>("FMobile"));
                sb.Append(@"<Freight></Freight>");
                if (row["TplIsSendPrice"].ToString() == "1")
                {
                    // This uses the decimal? overload of DecimalValue, so 99.9 with 2 digits gives
                    // "99.90".
                    sb.AppendFormat("<Payment>{0}</Payment>", DecimalValue(row.Field<decimal>("FTotalAmount"), 2));
                    sb.AppendFormat("<OrderAmount>{0}</OrderAmount>", DecimalValue(row.Field<decimal>("FOrderFee"), 2));
                }
                sb.AppendFormat("<ShipType>{0}</ShipType>", row.Field<string>("FHelpCode"));
                sb.AppendFormat("<BNote>{0}</BNote>", row.Field<string>("FSellerMessage"));
                sb.AppendFormat("<CNote>{0}</CNote>", TPLConverterTools.XmlStrConvert(row["FBuyerMessage"].ToString()));
                sb.Append("<ShipDate></ShipDate>");
                //表体
                var entrys = getorderentry.Invoke(row["FID"].ToString());
                sb.Append("<ShipmentDetails>");
                foreach (System.Data.DataRow entry in entrys.Rows)
                {
                    sb.Append("<ShipmentDetail>");
                    // SKU is the numeric FItemID rather than a barcode, and this builder makes no
                    // barcode check on its lines.
                    sb.AppendFormat("<SKU>{0}</SKU>", entry.Field<int>("FItemID"));
                    sb.AppendFormat("<OrderQty>{0}</OrderQty>", DecimalValue(entry.Field<decimal>("FQuantity"), 2));
                    if (row["TplIsSendPrice"].ToString() == "1")
                    {
                        // Price precision comes from each line's FPriceDecimal, a short widened to
                        // int. For example, FPrice 12.5 with FPriceDecimal 3 gives "12.500".
                        sb.AppendFormat("<Price>{0}</Price>", DecimalValue(entry.Field<decimal>("FPrice"), entry.Field<short>("FPriceDecimal")));
                    }
                    sb.AppendFormat("<Description>{0}</Description>", entry.Field<string>("FName"));
                    sb.Append("</ShipmentDetail>");
                }
                sb.Append("</ShipmentDetails>");
                sb.Append("</SHIPMENT>");
            }
            sb.Append("</SHIPMENTLIST></SHIPMENTData>");
            return sb.ToString();
        }
        /// <summary>
        /// 发网
        /// </summary>
        private string FINEEXConvertBatchSaleOrderToXml(DataTable Items, TaskInfo task, WebTPLInfo tplInfo, int pagesize, int pageno, Func<string, DataTable> getorderentry)
        {
            // Builds one RequestOrders document. Each RequestOrder holds, in order, the receiver
            // block, the optional price fields, the item list, and then the remark, shop name and
            // site order ID.
            if (Items == null)
                return string.Empty;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            int beginIndex = pagesize * (pageno - 1) + 1;
            int endIndex = pagesize * pageno;
            System.Data.DataRow[] rows = Items.Select("FFID>=" + beginIndex + "And FFID<=" + endIndex);
            sb.Append(@"<RequestOrders>");
            foreach (System.Data.DataRow row in rows)
            {
                sb.Append(@"<RequestOrder><MemberNO></MemberNO><WareHouseCode></WareHouseCode>");
                // As in the YILONG builder, a null FUniqueCode gives an empty SaleOrderCode.
                sb.AppendFormat(@"<SaleOrderCode>{0}</SaleOrderCode>", row.Field<decimal?>("FUniqueCode"));
                sb.AppendFormat(@"<ExpressCode>{0}</ExpressCode>", row.Field<string>("FHelpCode"));
                sb.Append(@"<Receiver>");
                sb.AppendFormat(@"<Name>{0}</Name>", TPLConverterTools.XmlStrConvert(row["FConsignee"].ToString()));
                sb.AppendFormat(@"<PostCode>{0}</PostCode>", row.Field<string>("FZipCode"));
                sb.AppendFormat(@"<Phone>{0}</Phone>", row.Field<string>("FTelephone"));
                sb.AppendFormat(@"<MobilePhone>{0}</MobilePhone>", row.Field<string>("FMobile"));
                sb.AppendFormat(@"<Province>{0}</Province>", row.Field<string>("FProvinceName"));
                sb.AppendFormat(@"<city>{0}</city>", row.Field<string>("FCityName"));
                sb.AppendFormat(@"<County>{0}</County>", row.Field<string>("FDistrictName"));
                sb.AppendFormat(@"<Address>{0}</Address>", TPLConverterTools.XmlStrConvert(row["FDeliveryAddress"].ToString()));
                sb.Append("</Receiver>");
                //货价
                if (row["TplIsSendPrice"].ToString() == "1")
                {
                    // When prices are sent, Payment depends on fisCod: false writes 0, true writes
                    // FTotalAmount with two decimals. Field<bool> throws on DBNull, so fisCod has
                    // to be set whenever TplIsSendPrice is "1".
                    sb.AppendFormat(@"<ItemsValue>{0}</ItemsValue>", DecimalValue(row.Field<decimal>("FAmount"), 2));
                    sb.AppendFormat(@"<OrderAmount>{0}</OrderAmount>", DecimalValue(row.Field<decimal>("FOrderFee"), 2));
                    if (!row.Field<bool>("fisCod"))
                        sb.Append("<Payment>0</Payment>");
                    else
                        sb.AppendFormat(@"<Payment>{0}</Payment>", DecimalValue(row.Field<decimal>("FTotalAmount"), 2));
                }
                //表体
                var entrys = getorderentry.Invoke(row["FID"].ToString());
                sb.Append(@"<Items>");
                foreach (System.Data.DataRow entry in entrys.Rows)
                {
                    // A line without FBarcode throws before its Item element is opened, and the
                    // exception aborts the whole page. The message names the sale order and the
                    // product.
                    if (System.DBNull.Value.Equals(entry["FBarcode"]))
                    {
                        throw new Exception(string.Format("发往第三方仓储[发网]的商品必须有默认条码,销售订单{0}中的商品[{1}]没有默认条码！", row.Field<decimal?>("FUniqueCode"), entry.Field<string>("FName")));
                    }
                    sb.Append(@"<Item>");
                    sb.Append(@"<SendType>SEND</SendType>");
                    sb.AppendFormat(@"<SpuCode>{0}</SpuCode>", entry.Field<string>("FBarcode"));
                    sb.AppendFormat(@"<ItemName>{0}</ItemName>", entry.Field<string>("FName"));
                    // ItemCount uses zero decimals and rounds, so a quantity of 2.6 is sent as
                    // "3".
                    sb.AppendFormat(@"<ItemCount>{0}</ItemCount>", DecimalValue(entry.Field<decimal>("FQuantity"), 0));
                    if (row["TplIsSendPrice"].ToString() == "1")
                    {
                        sb.AppendFormat(@"<ItemValue>{0}</ItemValue>", DecimalValue(entry.Field<decimal>("FPrice"), entry.Field<short>("FPriceDecimal")));
                    }
                    sb.Append(@"</Item>");
                }
                sb.Append(@"</Items>");
                sb.AppendFormat(@"<Remark>{0}</Remark>", row.Field<string>("FSellerMessage"));
                sb.AppendFormat(@"<CustomOrderSource>{0}</CustomOrderSource>", row.Field<string>("FWebshopName"));
                sb.AppendFormat(@"<TradeId>{0}</TradeId>", row.Field<string>("FSiteOrderID"));
                sb.Append(@"</RequestOrder>");
            }
            sb.Append(@"</RequestOrders>");
            return sb.ToString();
        }
        /// <summary>
        /// 佰诗堤
        /// </summary>
        private string BESTConvertBatchSailOrderToXml(DataTable Items, TaskInfo task, WebTPLInfo tplInfo, int pagesize, int pageno, Func<string, DataTable> getorderentry)
        {
            // Builds one SyncSalesOrderInfo document. Each header's elements, from orderCode
            // through items, follow straight after the previous header's, with no wrapper element
            // around each order.
            string xml = string.Empty;
            if (Items == null)
                return xml;
            string xmlformat = @"<SyncSalesOrderInfo>
                   <customerCode></customerCode>
                  <warehouseCode></warehouseCode>
                    {0}
                    </SyncSalesOrderInfo>";

            StringBuilder itembuilder = new StringBuilder();
            int beginIndex = pagesize * (pageno - 1) + 1;
            int endIndex = pagesize * pageno;
            System.Data.DataRow[] rows = Items.Select("FFID>=" + beginIndex + "And FFID<=" + endIndex);
            // Maps FWebShopType to an orderSource code: ShopType.TMALL and ShopType.JM each get
            // their own fixed code, and every other value gets OTHER. A DBNull or non-numeric
            // value makes Convert.ToInt32 throw, which the catch also turns into OTHER, so this
            // lambda does not throw.
            Func<System.Data.DataRow, string> getshopType = (item) =>
            {
                string shoptype = string.Empty;
                try
                {
                    int type = Convert.ToInt32(item["FWebShopType"]);
                    if (type == (int)ShopType.TMALL)
                        return "TAOBAO";
                    else if (type == (int)ShopType.JM)
                        return "360BUY";
                    else
                        shoptype = "OTHER";
                }
                catch
                {
                    shoptype = "OTHER";
                }
                return shoptype;
            };
            // Orders whose FWebshopID, lower-cased, equals localerp_order get WDO; every other
            // shop ID, including DBNull (an empty string), gets NORMAL.
            Func<System.Data.DataRow, string> getorderType = (item) =>
            {
                string ordertype = string.Empty;
                if (item["FWebshopID"].ToString().ToLower() == "localerp_order")
                {
                    ordertype = "WDO";
                }
                else
                {
                    ordertype = "NORMAL";
                }
                return ordertype;
            };
            foreach (System.Data.DataRow header in rows)
            {
                // Line items are fetched first. Nothing below reads entrys until the items block,
                // but a null result would throw there.
                DataTable entrys = getorderentry.Invoke(header["FID"].ToString());
                itembuilder.Append(string.Format("<orderCode>{0}</orderCode>", header["FUniqueCode"].ToString()));
                itembuilder.Append(string.Format("<actionType>ADD</actionType>"));
                itembuilder.Append(string.Format("<extTradeId>{0}</extTradeId>",
                        header["FSiteOrderID"].ToString()));
                itembuilder.Append(string.Format("<orderType>{0}</orderType>", getorderType(header)));
                itembuilder.Append(string.Format("<orderSource>{0}</orderSource>",
                    getshopType(header)));
                itembuilder.Append(string.Format("<orderTime>{0}</orderTime>",
                    DateTime.Parse(header["FOrderDate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss")));
                if (header["TplIsSendPrice"].ToString() == "1")
                {
                    itembuilder.Append(string.Format("<totalAmount>{0}</totalAmount>",
                        DecimalValue(header["FTotalAmount"].ToString(), "2")));
                    itembuilder.Append(string.Format("<shippingAmount>{0}</shippingAmount>",
                        DecimalValue(header["FTotalFreight"].ToString(), "2")));
                    itembuilder.Append(string.Format("<discountAmount>{0}</discountAmount>",
                        DecimalValue(header["FDiscountFee"].ToString(), "2")));
                }
                // logisticsProviderCode comes from FLogisticsNumber and is escaped, while
                // tmsCompany takes FLogisticsName unescaped.
                itembuilder.Append(string.Format("<logisticsProviderCode>{0}</logisticsProviderCode>",
                   TPLConverterTools.XmlStrConvert(header["FLogisticsNumber"].ToString())));
                var logisticName = header["FLogisticsName"].ToString();
                itembuilder.Append(string.Format("<tmsCompany>{0}</tmsCompany>",
                          logisticName));
                itembuilder.Append(string.Format("<note>{0}</note>",
                   TPLConverterTools.XmlStrConvert(header["FSellerMessage"].ToString())));
                //收货地址
                itembuilder.Append("<recipient>");
                itembuilder.Append(string.Format("<name>{0}</name>",
                   TPLConverterTools.XmlStrConvert(header["FConsignee"].ToString())));
                itembuilder.Append(string.Format("<postalCode>{0}</postalCode>",
                   TPLConverterTools.XmlStrConvert(header["FZipCode"].ToString())));
                itembuilder.Append(string.Format("<phoneNumber>{0}</phoneNumber>",
                   TPLConverterTools.XmlStrConvert(header["FTelephone"].ToString())));
                itembuilder.Append(string.Format("<mobileNumber>{0}</mobileNumber>",
                   TPLConverterTools.XmlStrConvert(header["FMobile"].ToString())));
                itembuilder.Append(string.Format("<province>{0}</province>",
                   TPLConverterTools.XmlStrConvert(header["FProvinceName"].ToString())));
                itembuilder.Append(string.Format("<city>{0}</city>",
                   TPLConverterTools.XmlStrConvert(header["FCityName"].ToString())));
                itembuilder.Append(string.Format("<district>{0}</district>",
                   TPLConverterTools.XmlStrConvert(header["FDistrictName"].ToString())));
                itembuilder.Append(string.Format("<shippingAddress>{0}</shippingAddress>",
                   TPLConverterTools.XmlStrConvert(header["FDeliveryAddress"].ToString())));
                itembuilder.Append("</recipient>");
                //表体
                itembuilder.Append("<items>");
                // Lines use FItemID as the SKU and a zero-decimal quantity. itemNote reads
                // FBuyerMessage from the line row, so the table returned by getorderentry must
                // include that column.
                foreach (System.Data.DataRow detail in entrys.Rows)
                {
                    itembuilder.Append("<item>");
                    itembuilder.Append(string.Format("<itemSkuCode>{0}</itemSkuCode>",
                       detail["FItemID"].ToString()));
                    itembuilder.Append(string.Format("<itemName>{0}</itemName>",
                       TPLConverterTools.XmlStrConvert(detail["FName"].ToString())));
                    itembuilder.Append(string.Format("<itemQuantity>{0}</itemQuantity>",
                       DecimalValue(detail["FQuantity"].ToString(), "0")));
                    if (header["TplIsSendPrice"].ToString() == "1")
                    {
                        itembuilder.Append(string.Format("<itemUnitPrice>{0}</itemUnitPrice>",
                           DecimalValue(detail["FPrice"].ToString(), "2")));
                    }
                    itembuilder.Append(string.Format("<itemNote>{0}</itemNote>",
                       TPLConverterTools.XmlStrConvert(detail["FBuyerMessage"].ToString())));
                    itembuilder.Append("</item>");
                }
                itembuilder.Append("</items>");

            }
            // The joined orders fill {0}. As in the SF builder, braces in the inserted data are
            // not parsed as format items.
            xml = string.Format(xmlformat, itembuilder.ToString());
            return xml;
        }
        /// <summary>
        /// 奇门
        /// </summary>
        private string QIMENConvertBatchSailOrderToXml(DataTable Items, TaskInfo task, WebTPLInfo tplInfo, int pagesize, int pageno, Func<string, DataTable> getorderentry)
        {
            // Builds one QIMEN request with a deliveryOrder element followed by its orderLines
            // element for each header. Each header is validated before anything for it is
            // appended. Missing sender or receiver fields, a cancelled FTplStatus, FIsBad set to
            // 1, missing barcodes and mixed item classes all throw and abort the whole request.
            string xml = string.Empty;
            if (Items == null)
                return xml;
            StringBuilder itembuilder = new StringBuilder();
            int beginIndex = pagesize * (pageno - 1) + 1;
            int endIndex = pagesize * pageno;
            System.Data.DataRow[] rows = Items.Select("FFID>=" + beginIndex + "And FFID<=" + endIndex);
            // Twelve ShopType members map to fixed platform codes, and unlisted values or
            // conversion failures give OTHER. The code sent is not always the enum member's name,
            // so check this switch before adding or renaming a platform.
            Func<System.Data.DataRow, string> getshopType = (item) =>
            {
                string shoptype = string.Empty;
                try
                {
                    int type = Convert.ToInt32(item["FWebShopType"]);
                    switch ((ShopType)type)
                    {
                        case ShopType.TMALL:
                            shoptype = "TB";
                            break;
                        case ShopType.JM:
                            shoptype = "JD";
                            break;
                        case ShopType.DD:
                            shoptype = "DD";
                            break;
                        case ShopType.PP:
                            shoptype = "PP";
                            break;
                        case ShopType.EBAY:
                            shoptype = "ebay";
                            break;
                        case ShopType.AMAZON:
                            shoptype = "AMAZON";
                            break;
                        case ShopType.SN:
                            shoptype = "SN";
                            break;
                        case ShopType.GM:
                            shoptype = "GM";
                            break;
                        case ShopType.VIP:
                            shoptype = "WPH";
                            break;
                        case ShopType.MGJ:
                            shoptype = "MGJ";
                            break;
                        case ShopType.YHD:
                            shoptype = "YHD";
                            break;
                        case ShopType.C1688:
                            shoptype = "1688";
                            break;
                        default:
                            shoptype = "OTHER";
                            break;
                    }
                }
                catch
                {
                    shoptype = "OTHER";
                }
                return shoptype;
            };
            // Returns COD when the trimmed buyer message equals the fixed 货到付款 text, or when
            // FisCod parses as true; otherwise orderFlag is empty. The message test runs first and
            // short-circuits. When it fails, bool.Parse needs FisCod to read "True" or "False" in
            // any case, and a DBNull, which becomes an empty string, throws FormatException.
            Func<System.Data.DataRow, string> getsalestates = (item) =>
            {
                string salesstate = string.Empty;
                if (item["FBuyerMessage"].ToString().Trim() == "货到付款"
                        || bool.Parse(item["FisCod"].ToString()))
                {
                    salesstate = "COD";
                }
                else
                {
                    salesstate = "";
                }
                return salesstate;
            };
            // Parses FInsuredValue as a double and swallows any failure, so DBNull, blank or
            // non-numeric values all count as 0 and lead to insuranceFlag N.
            Func<System.Data.DataRow, double> getinsuminsurance = (item) =>
            {
                double cost = 0d;
                try
                {
                    cost = double.Parse(item["FInsuredValue"].ToString());
                }
                catch
                {

                }
                return cost;
            };
            // A local copy of the IsDBNullOrEmpty field with the same logic. Inside this method it
            // hides the field, so the checks below use this local.
            Func<object, bool> IsDBNullOrEmpty = (item) =>
            {
                if (System.DBNull.Value.Equals(item))
                    return true;
                if (string.IsNullOrEmpty(item.ToString()))
                    return true;
                return false;
            };
            itembuilder.Append("<request>");
            foreach (System.Data.DataRow header in rows)
            {
                #region 表头空信息描述
                // All ten required sender and receiver fields are checked before anything is
                // thrown, so one exception lists every gap. For example, a blank seller city and a
                // blank buyer mobile give "[卖家城市][买家移动电话]". District and zip code are not required
                // and are written empty when DBNull.
                string wrongMessage = string.Empty;
                if (IsDBNullOrEmpty(header["FSender"]))
                    wrongMessage += "[卖家名称]";
                if (IsDBNullOrEmpty(header["FSenderTelphone"]))
                    wrongMessage += "[卖家移动电话]";
                if (IsDBNullOrEmpty(header["FSendProvinceName"]))
                    wrongMessage += "[卖家省份]";
                if (IsDBNullOrEmpty(header["FSendCityName"]))
                    wrongMessage += "[卖家城市]";
                if (IsDBNullOrEmpty(header["FSendAddress"]))
                    wrongMessage += "[卖家详细地址]";
                if (IsDBNullOrEmpty(header["FConsignee"]))
                    wrongMessage += "[买家昵称]";
                if (IsDBNullOrEmpty(header["FMobile"]))
                    wrongMessage += "[买家移动电话]";
                if (IsDBNullOrEmpty(header["FProvinceName"]))
                    wrongMessage += "[买家省份]";
                if (IsDBNullOrEmpty(header["FCityName"]))
                    wrongMessage += "[买家城市]";
                if (IsDBNullOrEmpty(header["FDeliveryAddress"]))
                    wrongMessage += "[买家详细地址]";
                if (wrongMessage.Length > 0)
                {
                    throw new Exception("买家或卖家信息不完整，请检查" + wrongMessage);
                }

                // FTplStatus is formatted with zero decimals before the comparison, so 2, "2.0"
                // and 2.4 all count as cancelled, while a blank status skips the check.
                if (!IsDBNullOrEmpty(header["FTplStatus"]) && DecimalValue(header["FTplStatus"].ToString(), "0") == "2")
                {
                    throw new Exception("已取消的订单不允许发送到第三方仓储[奇门]");
                }

                // FIsBad is a warehouse setting rather than an order field. When it is 1, every
                // page with at least one header throws at the first one, and an empty page still
                // returns an empty request element.
                if (tplInfo.FIsBad == 1)
                {
                    throw new Exception("第三方仓储[奇门]不允许网上订单发出次品");
                }
                #endregion

                // isFood comes from the first line item, so getorderentry must return at least one
                // row or Rows[0] throws. Every later line must fall on the same side of the
                // FComTypeID "36471" test.
                DataTable entrys = getorderentry.Invoke(header["FID"].ToString());
                //判断①物料类别是否和第一条（主料）明细中物料类别一致，②如果不类别不一样，报错"发往[第三方物流]的售后订单中同时存在生鲜商品和普通商品，不允许发出"
                bool isFood = (entrys.Rows[0]["FComTypeID"].ToString() == "36471"); //生鲜
                // Each line is checked for a barcode and for its class. The first failing line
                // throws, with the sale order's FUniqueCode in the message.
                foreach (DataRow dr in entrys.Rows)
                {
                    if (System.DBNull.Value.Equals(dr["FBarcode"]))
                    {
                        throw new Exception(string.Format("发往第三方仓储[奇门]的商品必须有默认条码,销售订单{0}中的商品[{1}]没有默认条码！", header.Field<decimal?>("FUniqueCode"), dr.Field<string>("FName")));
                    }
                    // The negated equality throws whenever a line's class differs from the first
                    // line's. An order where all lines match the test, or none do, passes.
                    if (!(isFood == (dr["FComTypeID"].ToString() == "36471")))
                    {
                        throw new Exception(string.Format("发往第三方仓储[奇门]的销售订单{0}中同时存在生鲜商品和普通商品，请拆单后重新发送！", header.Field<decimal?>("FUniqueCode")));
                    }
                }

                #region 组装用户信息
                itembuilder.Append("<deliveryOrder>");
                itembuilder.AppendFormat(@"<deliveryOrderCode>{0}</deliveryOrderCode>", header["FUniqueCode"].ToString());
                itembuilder.Append("<orderType>JYCK</orderType>");
                itembuilder.Append("<warehouseCode></warehouseCode>");
                itembuilder.AppendFormat(@"<orderFlag>{0}</orderFlag>", getsalestates(header));
                itembuilder.AppendFormat(@"<sourcePlatformCode>{0}</sourcePlatformCode>", getshopType(header));
                itembuilder.AppendFormat(@"<createTime>{0}</createTime>", DateTime.Parse(header["FOrderDate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
                itembuilder.AppendFormat(@"<placeOrderTime>{0}</placeOrderTime>", DateTime.Parse(header["FOrderDate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
                // operateTime takes FChkDate and falls back to FOrderDate when FChkDate is DBNull.
                // Both are parsed from their string form, so an empty but non-DBNull check date
                // still throws.
                itembuilder.AppendFormat(@"<operateTime>{0}</operateTime>", DateTime.Parse((System.DBNull.Value.Equals(header["FChkDate"]) ? header["FOrderDate"] : header["FChkDate"]).ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
                itembuilder.AppendFormat(@"<shopNick>{0}</shopNick>", header["FWebShopName"].ToString());
                itembuilder.AppendFormat(@"<buyerNick>{0}</buyerNick>", header["FBuyerNick"].ToString());
                if (header["TplIsSendPrice"].ToString() == "1")
                {
                    itembuilder.AppendFormat(@"<totalAmount>{0}</totalAmount>", DecimalValue(header["FTotalAmount"].ToString(), "2"));
                    itembuilder.AppendFormat(@"<itemAmount>{0}</itemAmount>", DecimalValue(header["FAmount"].ToString(), "2"));
                    itembuilder.AppendFormat(@"<discountAmount>{0}</discountAmount>", DecimalValue(header["FDiscountFee"].ToString(), "2"));
                    itembuilder.AppendFormat(@"<freight>{0}</freight>", DecimalValue(header["FTotalFreight"].ToString(), "2"));
                }
                // When isFood is true, logisticsCode is OTHER and deliveryType below is LLPS.
                // Otherwise FLogisticsNumber is sent upper-cased and deliveryType is PTPS.
                itembuilder.AppendFormat(@"<logisticsCode>{0}</logisticsCode>", isFood ? "OTHER" : header["FLogisticsNumber"].ToString().ToUpper());
                itembuilder.AppendFormat(@"<logisticsName>{0}</logisticsName>", header["FLogisticsName"].ToString());
                itembuilder.Append("<deliveryRequirements>");
                if (isFood)
                    itembuilder.Append("<deliveryType>LLPS</deliveryType>");
                else
                    itembuilder.Append("<deliveryType>PTPS</deliveryType>");
                itembuilder.Append("</deliveryRequirements>");

                itembuilder.Append("<senderInfo>");
                itembuilder.AppendFormat(@"<name>{0}</name>", header["FSender"].ToString());
                itembuilder.AppendFormat(@"<mobile>{0}</mobile>", header["FSenderTelphone"].ToString());
                itembuilder.AppendFormat(@"<province>{0}</province>", header["FSendProvinceName"].ToString());
                itembuilder.AppendFormat(@"<city>{0}</city>", header["FSendCityName"].ToString());
                // District is optional, so DBNull becomes an empty area element. Sender name,
                // phone, province, city and address were already checked as non-blank above.
                itembuilder.AppendFormat(@"<area>{0}</area>", System.DBNull.Value.Equals(header["FSendDistrictName"]) ? "" : header["FSendDistrictName"].ToString());
                itembuilder.AppendFormat(@"<detailAddress>{0}</detailAddress>", header["FSendAddress"].ToString());
                itembuilder.Append("</senderInfo>");

                itembuilder.Append("<receiverInfo>");
                itembuilder.AppendFormat(@"<name>{0}</name>", TPLConverterTools.XmlStrConvert(header["FConsignee"].ToString()));
                itembuilder.AppendFormat(@"<zipCode>{0}</zipCode>", System.DBNull.Value.Equals(header["FZipCode"]) ? "" : header["FZipCode"].ToString());
                itembuilder.AppendFormat(@"<mobile>{0}</mobile>", header["FMobile"].ToString());
                itembuilder.AppendFormat(@"<province>{0}</province>", header["FProvinceName"].ToString());
                itembuilder.AppendFormat(@"<city>{0}</city>", header["FCityName"].ToString());
                itembuilder.AppendFormat(@"<area>{0}</area>", System.DBNull.Value.Equals(header["FDistrictName"]) ? "" : header["FDistrictName"].ToString());
                itembuilder.AppendFormat(@"<detailAddress>{0}</detailAddress>", TPLConverterTools.XmlStrConvert(header["FDeliveryAddress"].ToString()));
                itembuilder.Append("</receiverInfo>");

                itembuilder.Append(@"<isUrgency>N</isUrgency>");
                itembuilder.Append(@"<invoiceFlag>N</invoiceFlag>");
                itembuilder.Append(@"<invoices></invoices>");
                // The insured sum goes back through the string overload of DecimalValue, so 120 is
                // sent as "120.00". Values of 0 or less give insuranceFlag N and no insurance
                // block.
                double suminsurance = getinsuminsurance(header);
                if (suminsurance > 0)
                {
                    itembuilder.Append(@"<insuranceFlag>Y</insuranceFlag>");
                    itembuilder.Append(@"<insurance>");
                    itembuilder.AppendFormat(@"<amount>{0}</amount>", DecimalValue(suminsurance.ToString(), "2"));
                    itembuilder.Append(@"</insurance>");
                }
                else
                {
                    itembuilder.Append(@"<insuranceFlag>N</insuranceFlag>");
                }

                itembuilder.AppendFormat(@"<buyerMessage>{0}</buyerMessage>", TPLConverterTools.XmlStrConvert(header["FBuyerMessage"].ToString()));
                itembuilder.AppendFormat(@"<sellerMessage>{0}</sellerMessage>", TPLConverterTools.XmlStrConvert(header["FSellerMessage"].ToString()));
                // deliveryOrder is closed before orderLines opens, so the lines sit next to their
                // delivery order inside request, not within it. With several headers, request
                // holds alternating deliveryOrder and orderLines pairs.
                itembuilder.Append("</deliveryOrder>");
                #endregion

                #region 组装行信息
                itembuilder.Append("<orderLines>");

                foreach (System.Data.DataRow detail in entrys.Rows)
                {
                    itembuilder.Append("<orderLine>");
                    // orderLineNo is the line's FEntryID and itemId its FTplItemID. itemCode is
                    // the barcode already checked non-null above, and planQty is sent with zero
                    // decimals.
                    itembuilder.AppendFormat(@"<orderLineNo>{0}</orderLineNo>", detail["FEntryID"].ToString());
                    itembuilder.AppendFormat(@"<ownerCode></ownerCode>");
                    itembuilder.AppendFormat(@"<itemCode>{0}</itemCode>", detail.Field<string>("FBarcode"));
                    itembuilder.AppendFormat(@"<itemId>{0}</itemId>", detail["FTplItemID"].ToString());
                    itembuilder.AppendFormat(@"<itemName>{0}</itemName>", TPLConverterTools.XmlStrConvert(detail["FName"].ToString()));
                    itembuilder.AppendFormat(@"<planQty>{0}</planQty>", DecimalValue(detail["FQuantity"].ToString(), "0"));
                    if (header["TplIsSendPrice"].ToString() == "1")
                    {
                        itembuilder.AppendFormat(@"<actualPrice>{0}</actualPrice>", DecimalValue(detail["FPrice"].ToString(), "2"));
                    }
                    itembuilder.Append("</orderLine>");
                }
                itembuilder.Append("</orderLines>");
                #endregion
            }
            itembuilder.Append("</request>");
            xml = itembuilder.ToString();
            return xml;
        }
        /// <summary>
        /// 顺丰
        /// </summary>
        private string SFConvertPurchaseOrderToXml(DataRow Items, string entrys, TaskInfo task, WebTPLInfo tplInfo, Func<string, string, DataTable> getorderentry)
        {
            // Builds one SF inbound request from a single header row and its line table.
            // getorderentry receives the header's FInterID plus the caller's entrys string and
            // must return at least one row, or the method throws. ConvertReturnOrderToXml also
            // uses this builder for SF return orders.
            string xml = string.Empty;
            if (Items == null)
                return xml;
            string xmlformat = @"<wmsPurchaseOrderRequest>
                        <checkword>校验字段</checkword>
                        <header>{0}</header>
                        <detailList>
                        {1}
                        </detailList>
                  </wmsPurchaseOrderRequest>";

            StringBuilder header = new StringBuilder();
            StringBuilder detail = new StringBuilder();
            System.Data.DataRow row = Items;
            System.Data.DataTable entrytable = getorderentry.Invoke(row["FInterID"].ToString(), entrys);
            if (entrytable == null || entrytable.Rows.Count == 0)
            {
                throw new Exception("未找到表体！");
            }
            // erp_order_type 10 and 20 map to fixed labels for purchase receipt and return
            // receipt. Any other number is sent as its own text, so 30 becomes "30".
            // Convert.ToInt32 throws on DBNull or non-numeric values, and nothing here catches
            // that.
            Func<object, string> getOrderType = (dbObj) =>
            {
                int type = Convert.ToInt32(dbObj);
                switch (type)
                {
                    case 10:
                        return "采购入库";
                    case 20:
                        return "退货入库";
                    default:
                        return dbObj.ToString();
                }
            };
            header.Append(string.Format("<company></company>"));
            header.Append(string.Format("<warehouse></warehouse>"));
            header.Append(string.Format("<erp_order_num>{0}</erp_order_num>", row["FBillNo"].ToString()));
            header.Append(string.Format("<erp_order_type>{0}</erp_order_type>", getOrderType(row["erp_order_type"])));
            header.Append(string.Format("<order_date>{0}</order_date>",
                DateTime.Parse(row["FDate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss")));
            header.Append(string.Format("<buyer>{0}</buyer>", row["FEmpName"].ToString()));
            header.Append(string.Format("<buyer_phone>{0}</buyer_phone>", row["FMobilePhone"].ToString()));
            header.Append(string.Format("<source_id>{0}</source_id>", row["FSupplyID"].ToString()));
            // Only type 20 adds original_order_no, filled from FBillNo, the same value sent as
            // erp_order_num.
            if (row["erp_order_type"].ToString() == "20")
            {
                //退货入库需要上传原单号，FBillNO为退货入库单号
                header.Append(string.Format("<original_order_no>{0}</original_order_no>",
                    row["FBillNo"].ToString()));
            }
            // The scheduled receipt date is the latest FDate among the lines. Starting from
            // DateTime.MinValue, each later date replaces the running maximum, so lines dated T
            // and T plus two days yield T plus two days.
            DateTime maxdate = DateTime.MinValue;
            foreach (System.Data.DataRow dr in entrytable.Rows)
            {
                // A line without a barcode throws before its item element is written. The message
                // uses the header's FBillNo.
                if (System.DBNull.Value.Equals(dr["FBarcode"]))
                {
                    throw new Exception(string.Format("发往第三方仓储[SF]的商品必须有默认条码,采购订单{0}中的商品[{1}]没有默认条码！", row.Field<string>("FBillNo"), dr.Field<string>("FName")));
                }
                DateTime curdate = DateTime.Parse(dr["FDate"].ToString());
                if (maxdate < curdate)
                {
                    maxdate = curdate;
                }
                detail.Append("<item>");
                detail.Append(string.Format("<erp_order_line_num>{0}</erp_order_line_num>", dr["FEntryID"].ToString()));
                detail.Append(string.Format("<item>{0}</item>", dr["FBarcode"].ToString()));
                // total_qty is formatted to two decimals; lot comes from FBatchNo, unescaped.
                detail.Append(string.Format("<total_qty>{0}</total_qty>", DecimalValue(dr["FQty"].ToString(), "2")));
                detail.Append(string.Format("<lot>{0}</lot>", dr["FBatchNo"].ToString()));
                detail.Append("</item>");
            }
            // This is written after the loop because the maximum date is known only once every
            // line has been seen, which puts it last in the header.
            header.Append(string.Format("<scheduled_receipt_date>{0}</scheduled_receipt_date>", maxdate.ToString("yyyy-MM-dd HH:mm:ss")));
            xml = string.Format(xmlformat, header.ToString(), detail.ToString());
            return xml;
        }
        /// <summary>
        /// 毅龙
        /// </summary>
        private string YILONGConvertPurchaseOrderToXml(DataRow order, string entrys, TaskInfo task, WebTPLInfo tplInfo, Func<string, string, DataTable> getorderentry)
        {
            // Builds one ReceiptData document for a single purchase order. Like the other purchase
            // builders, it throws when the line lookup returns null or no rows.
            if (order == null)
                return string.Empty;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            var orderentry = getorderentry.Invoke(order["FInterID"].ToString(), entrys);
            if (orderentry == null || orderentry.Rows.Count == 0)
            {
                throw new Exception("该采购订单未找到表体！");
            }
            sb.Append("<ReceiptData><ReceiptList><Receipt>");
            sb.AppendFormat("<RecepitNum>{0}</RecepitNum>", order.Field<string>("FBillNo"));
            sb.Append("<ReceiptType>采购单</ReceiptType>");
            sb.AppendFormat("<VendorName>{0}</VendorName>", order.Field<string>("FSupplyName"));
            sb.AppendFormat("<VendorPhone>{0}</VendorPhone>", order.Field<string>("FSupplyPhone"));
            sb.Append("<brand></brand>");
            // ArrivedDate uses Field<DateTime>, so FDate must be a DateTime column, and only the
            // date part is sent.
            sb.AppendFormat("<ArrivedDate>{0}</ArrivedDate>",
                    order.Field<DateTime>("FDate").ToString("yyyy-MM-dd"));
            //表体
            sb.Append("<ReceiptDetails>");
            foreach (System.Data.DataRow dr in orderentry.Rows)
            {
                sb.Append("<ReceiptDetail>");
                sb.AppendFormat("<SKU>{0}</SKU>", dr.Field<int>("FItemID"));
                // Quantity and price precision come from each line's FQtyDecimal and
                // FPriceDecimal. For example, FQty 10 with FQtyDecimal 0 gives "10", and FPrice
                // 4.5 with FPriceDecimal 2 gives "4.50".
                sb.AppendFormat("<OrderQty>{0}</OrderQty>", DecimalValue(dr.Field<decimal>("FQty"), dr.Field<short>("FQtyDecimal")));
                sb.AppendFormat("<Price>{0}</Price>", DecimalValue(dr.Field<decimal>("FPrice"), dr.Field<short>("FPriceDecimal")));
                sb.Append("<Lot></Lot>");
                sb.Append("</ReceiptDetail>");
            }
            sb.Append("</ReceiptDetails>");
            sb.Append("</Receipt></ReceiptList></ReceiptData>");
            return sb.ToString();
        }
        /// <summary>
        /// 发网
        /// </summary>
        private string FINEEXConvertPurchaseOrderToXml(DataRow order, string entrys, TaskInfo task, WebTPLInfo tplInfo, Func<string, string, DataTable> getorderentry)
        {
            // Builds one RequestStocksInfo inbound request. The header carries only the bill
            // number as SyncId, and each line carries barcode, status and count.
            if (order == null)
                return string.Empty;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            var orderentry = getorderentry.Invoke(order["FInterID"].ToString(), entrys);
            if (orderentry == null || orderentry.Rows.Count == 0)
            {
                throw new Exception("该采购订单未找到表体！");
            }
            sb.Append(@"<RequestStocksInfo><MemberNO></MemberNO><WareHouseCode></WareHouseCode>");
            sb.AppendFormat(@"<SyncId>{0}</SyncId>", order.Field<string>("FBillNo"));
            // ActionType is IN and Remark is an empty element. Every product line below gets
            // status NORMAL.
            sb.AppendFormat("<ActionType>IN</ActionType>");
            sb.AppendFormat("<Remark />");
            sb.Append("<products>");
            foreach (System.Data.DataRow dr in orderentry.Rows)
            {
                if (System.DBNull.Value.Equals(dr["FBarcode"]))
                {
                    throw new Exception(string.Format("发往第三方仓储[发网]的商品必须有默认条码,采购订单{0}中的商品[{1}]没有默认条码！", dr.Field<string>("FBillNo"), dr.Field<string>("FName")));
                }
                sb.Append("<product>");
                sb.AppendFormat("<spuCode>{0}</spuCode>", dr.Field<string>("FBarcode"));
                sb.AppendFormat("<status>NORMAL</status>");
                // count is sent with zero decimals, so a quantity of 5.0 becomes "5".
                sb.AppendFormat("<count>{0}</count>", DecimalValue(dr.Field<decimal>("FQty"), 0));
                sb.Append("</product>");
            }
            sb.Append("</products>");
            sb.Append("</RequestStocksInfo>");
            return sb.ToString();
        }
        /// <summary>
        /// 佰诗堤
        /// </summary>
        private string BESTConvertPurchaseOrderToXml(DataRow Items, string entrys, TaskInfo task, WebTPLInfo tplInfo, Func<string, string, DataTable> getorderentry)
        {
            // Builds one SyncAsnInfo document. The order row supplies only FBillNo, used as both
            // asnCode and refOrderCode, and every other value comes from the line table.
            string xml = string.Empty;
            if (Items == null)
                return xml;
            StringBuilder header = new StringBuilder();
            StringBuilder detail = new StringBuilder();
            System.Data.DataRow row = Items;
            System.Data.DataTable entrytable = getorderentry.Invoke(row["FInterID"].ToString(), entrys);
            if (entrytable == null || entrytable.Rows.Count == 0)
            {
                throw new Exception("该采购订单未找到表体！");
            }
            header.Append(string.Format("<SyncAsnInfo>"));
            header.Append(string.Format("<customerCode></customerCode>"));
            header.Append(string.Format("<warehouseCode></warehouseCode>"));
            header.Append(string.Format("<asnCode>{0}</asnCode>", row["FBillNo"].ToString()));
            header.Append(string.Format("<actionType>ADD</actionType>"));
            header.Append(string.Format("<refOrderCode>{0}</refOrderCode>", row["FBillNo"].ToString()));
            // Both earliestArrivalTime and latestArrivalTime get the same value: the latest FDate
            // among the lines, found the same way as in the SF purchase builder.
            DateTime maxdate = DateTime.MinValue;
            detail.Append("<items>");
            foreach (System.Data.DataRow dr in entrytable.Rows)
            {
                DateTime curdate = DateTime.Parse(dr["FDate"].ToString());
                if (maxdate < curdate)
                {
                    maxdate = curdate;
                }
                detail.Append("<item>");
                detail.Append(string.Format("<itemSkuCode>{0}</itemSkuCode>", dr["FItemID"].ToString()));
                detail.Append(string.Format("<itemName>{0}</itemName>", dr["FName"].ToString()));
                detail.Append(string.Format("<itemQuantity>{0}</itemQuantity>", DecimalValue(dr["FQty"].ToString(), "0")));
                detail.Append("</item>");
            }
            detail.Append("</items>");
            header.Append(string.Format("<earliestArrivalTime>{0}</earliestArrivalTime>",
                maxdate.ToString("yyyy-MM-dd HH:mm:ss")));
            header.Append(string.Format("<latestArrivalTime>{0}</latestArrivalTime>",
                maxdate.ToString("yyyy-MM-dd HH:mm:ss")));
            // header is used as the format string at the end. {1} receives the item list, and {0}
            // receives the text "{0}" itself. Any brace coming from FBillNo would also be read as
            // part of the format string.
            header.Append("{0}");
            header.Append("{1}");
            header.Append(string.Format("</SyncAsnInfo>"));
            xml = string.Format(header.ToString(), "{0}", detail.ToString());
            return xml;
        }
        /// <summary>
        /// 奇门
        /// </summary>
        private string QIMENConvertPurchaseOrderToXml(DataRow order, string entrys, TaskInfo task, WebTPLInfo tplInfo, Func<string, string, DataTable> getorderentry)
        {
            // Builds one QIMEN inbound request for a single purchase order. A cancelled FTplStatus
            // is rejected before the line lookup runs.
            if (order == null)
                return string.Empty;
            // FTplStatus is formatted with zero decimals and compared with "2", as in the batch
            // sale builder, while a blank status skips the check.
            if (!IsDBNullOrEmpty(order["FTplStatus"]) && DecimalValue(order["FTplStatus"].ToString(), "0") == "2")
            {
                throw new Exception("已取消的订单不允许发送到第三方仓储[奇门]");
            }
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            var orderentry = getorderentry.Invoke(order["FInterID"].ToString(), entrys);
            if (orderentry == null || orderentry.Rows.Count == 0)
            {
                throw new Exception("该采购订单未找到表体！");
            }
            sb.Append("<request>");
            //采购订单数据
            sb.Append(@"<entryOrder>");
            sb.AppendFormat(@"<entryOrderCode>{0}</entryOrderCode>", order.Field<string>("FBillNo"));
            sb.AppendFormat(@"<purchaseOrderCode>{0}</purchaseOrderCode>", order.Field<string>("FBillNo"));
            sb.Append(@"<warehouseCode></warehouseCode>");
            sb.AppendFormat(@"<orderCreateTime>{0}</orderCreateTime>", DateTime.Parse(order["FDate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
            sb.AppendFormat(@"<orderType>CGRK</orderType>");
            sb.Append("<senderInfo>");
            // A blank supplier name is sent as the fixed 供应商 text, and a blank phone as empty. The
            // zip code is always empty, and the province, city, district and address below are
            // fixed literals that are the same for every supplier.
            sb.AppendFormat(@"<name>{0}</name>", IsDBNullOrEmpty(order["FSupplyName"]) ? "供应商" : order.Field<string>("FSupplyName").ToString());
            sb.AppendFormat(@"<zipCode>{0}</zipCode>", "");
            sb.AppendFormat(@"<mobile>{0}</mobile>", IsDBNullOrEmpty(order["FSupplyPhone"]) ? "" : order["FSupplyPhone"].ToString());
            sb.AppendFormat(@"<province>{0}</province>", "广东省");
            sb.AppendFormat(@"<city>{0}</city>", "深圳市");
            sb.AppendFormat(@"<area>{0}</area>", "宝安区");
            sb.AppendFormat(@"<detailAddress>{0}</detailAddress>", "未知");
            sb.Append("</senderInfo>");
            sb.Append("<receiverInfo/>");
            sb.Append("<remark/>");
            sb.Append(@"</entryOrder>");
            //采购订单行
            sb.Append(@"<orderLines>");
            foreach (System.Data.DataRow dr in orderentry.Rows)
            {
                if (System.DBNull.Value.Equals(dr["FBarcode"]))
                {
                    throw new Exception(string.Format("发往第三方仓储[奇门]的商品必须有默认条码,采购订单{0}中的商品[{1}]没有默认条码！", order.Field<string>("FBillNo"), dr.Field<string>("FName")));
                }
                sb.Append("<orderLine>");
                sb.AppendFormat(@"<orderLineNo>{0}</orderLineNo>", dr.Field<int>("FEntryID"));
                sb.Append(@"<ownerCode></ownerCode>");
                sb.AppendFormat(@"<itemCode>{0}</itemCode>", dr.Field<string>("FBarcode"));
                sb.AppendFormat(@"<itemId>{0}</itemId>", dr.Field<string>("FTplItemID"));
                sb.AppendFormat(@"<itemName>{0}</itemName>", dr.Field<string>("FName"));
                sb.AppendFormat(@"<planQty>{0}</planQty>", DecimalValue(dr.Field<decimal>("FQty"), 0));
                // inventoryType is ZP when FIsBad is 0 and CC for any other value. FIsBad set to 1
                // is allowed here, unlike in the sale-order batch.
                sb.AppendFormat(@"<inventoryType>{0}</inventoryType>", tplInfo.FIsBad == 0 ? "ZP" : "CC");
                sb.Append(@"</orderLine>");
            }
            sb.Append(@"</orderLines>");
            sb.Append("</request>");
            return sb.ToString();
        }
        #endregion

        #region
        /// <summary>
        /// 奇门
        /// </summary>
        private string QIMENConvertReturnOrderToXml(DataRow Items, string entrys, TaskInfo task, WebTPLInfo tplInfo, Func<string, string, DataTable> getorderentry)
        {
            // Builds one QIMEN return request. Items supplies only FInterID, FBillNo and
            // FTplOrderID. Every other header value is read from the first line row, so
            // getorderentry's table must carry those order-level columns.
            string xml = string.Empty;
            if (Items == null)
                return xml;
            Func<DataRow, string> letLogisticsCode = (item) =>
            {
                string logisticsCode = string.Empty;
                logisticsCode = item["FReturnLogisticsCompanyNumber"].ToString().ToUpper();
                return logisticsCode;
            };
            StringBuilder orderbuilder = new StringBuilder();
            var orderentry = getorderentry.Invoke(Items["FInterID"].ToString(), entrys);
            if (orderentry == null || orderentry.Rows.Count == 0)
            {
                throw new Exception("未找到表体！");
            }
            orderbuilder.Append("<request>");
            orderbuilder.Append("<returnOrder>");
            orderbuilder.AppendFormat(@"<returnOrderCode>{0}</returnOrderCode>", Items["FBillNo"].ToString());
            orderbuilder.Append(@"<warehouseCode></warehouseCode>");
            // The order type follows the first line's FServiceType: 3 gives HHRK, anything else
            // THRK. int.Parse throws on DBNull or on non-numeric text.
            if (int.Parse(orderentry.Rows[0]["FServiceType"].ToString()) == 3)
            {
                orderbuilder.Append(@"<orderType>HHRK</orderType>");
            }
            else
            {
                orderbuilder.Append(@"<orderType>THRK</orderType>");
            }
            orderbuilder.AppendFormat(@"<preDeliveryOrderCode>{0}</preDeliveryOrderCode>", orderentry.Rows[0]["FUniqueCode"].ToString());
            orderbuilder.AppendFormat(@"<preDeliveryOrderId>{0}</preDeliveryOrderId>", Items["FTplOrderID"].ToString());
            // A blank return logistics company number gives OTHER; otherwise letLogisticsCode
            // sends it upper-cased. The name, express code, reason and buyer nick below each fall
            // back to an empty string when blank.
            orderbuilder.AppendFormat(@"<logisticsCode>{0}</logisticsCode>", IsDBNullOrEmpty(orderentry.Rows[0]["FReturnLogisticsCompanyNumber"]) ? "OTHER" : letLogisticsCode(orderentry.Rows[0]));
            orderbuilder.AppendFormat(@"<logisticsName>{0}</logisticsName>", IsDBNullOrEmpty(orderentry.Rows[0]["FReturnLogisticsCompanyName"]) ? "" : orderentry.Rows[0]["FReturnLogisticsCompanyName"].ToString());
            orderbuilder.AppendFormat(@"<expressCode>{0}</expressCode>", IsDBNullOrEmpty(orderentry.Rows[0]["FReturnLogisticsOrder"]) ? "" : orderentry.Rows[0]["FReturnLogisticsOrder"].ToString());
            orderbuilder.AppendFormat(@"<returnReason>{0}</returnReason>", IsDBNullOrEmpty(orderentry.Rows[0]["FrefundReason"]) ? "" : orderentry.Rows[0]["FrefundReason"].ToString());
            orderbuilder.AppendFormat(@"<buyerNick>{0}</buyerNick>", IsDBNullOrEmpty(orderentry.Rows[0]["FBuyerNick"]) ? "" : orderentry.Rows[0]["FBuyerNick"].ToString());
            orderbuilder.Append("<senderInfo>");
            // senderInfo is filled from the consignee and delivery address of the first line row;
            // each blank part becomes an empty element.
            orderbuilder.AppendFormat(@"<name>{0}</name>", IsDBNullOrEmpty(orderentry.Rows[0]["FConsignee"]) ? "" : TPLConverterTools.XmlStrConvert(orderentry.Rows[0]["FConsignee"].ToString()));
            orderbuilder.AppendFormat(@"<zipCode>{0}</zipCode>", IsDBNullOrEmpty(orderentry.Rows[0]["FZipCode"]) ? "" : orderentry.Rows[0]["FZipCode"].ToString());
            orderbuilder.AppendFormat(@"<mobile>{0}</mobile>", IsDBNullOrEmpty(orderentry.Rows[0]["FMobile"]) ? "" : orderentry.Rows[0]["FMobile"].ToString());
            orderbuilder.AppendFormat(@"<province>{0}</province>", IsDBNullOrEmpty(orderentry.Rows[0]["FDeliveryProvinceName"]) ? "" : orderentry.Rows[0]["FDeliveryProvinceName"].ToString());
            orderbuilder.AppendFormat(@"<city>{0}</city>", IsDBNullOrEmpty(orderentry.Rows[0]["FDeliveryCityName"]) ? "" : orderentry.Rows[0]["FDeliveryCityName"].ToString());
            orderbuilder.AppendFormat(@"<area>{0}</area>", IsDBNullOrEmpty(orderentry.Rows[0]["FDeliveryDistrictName"]) ? "" : orderentry.Rows[0]["FDeliveryDistrictName"].ToString());
            orderbuilder.AppendFormat(@"<detailAddress>{0}</detailAddress>", IsDBNullOrEmpty(orderentry.Rows[0]["FDeliveryAddress"]) ? "" : TPLConverterTools.XmlStrConvert(orderentry.Rows[0]["FDeliveryAddress"].ToString()));
            orderbuilder.Append("</senderInfo>");
            orderbuilder.Append("</returnOrder>");
            orderbuilder.Append(@"<orderLines>");
            foreach (System.Data.DataRow dr in orderentry.Rows)
            {
                if (System.DBNull.Value.Equals(dr["FBarcode"]))
                {
                    throw new Exception(string.Format("发往第三方仓储[奇门]的商品必须有默认条码,退货订单{0}中的商品[{1}]没有默认条码！", Items["FBillNo"].ToString(), dr.Field<string>("FName")));
                }
                orderbuilder.Append("<orderLine>");
                orderbuilder.AppendFormat(@"<orderLineNo>{0}</orderLineNo>", dr["FEntryID"].ToString());
                orderbuilder.Append(@"<ownerCode></ownerCode>");
                orderbuilder.AppendFormat(@"<itemCode>{0}</itemCode>", dr.Field<string>("FBarcode"));
                orderbuilder.AppendFormat(@"<itemId>{0}</itemId>", dr["FTplItemID"].ToString());
                // planQty comes from FQty with zero decimals. No itemName is sent on return lines,
                // and inventoryType follows the same FIsBad rule as the purchase builder.
                orderbuilder.AppendFormat(@"<planQty>{0}</planQty>", DecimalValue(dr["FQty"].ToString(), "0"));
                orderbuilder.AppendFormat(@"<inventoryType>{0}</inventoryType>", tplInfo.FIsBad == 0 ? "ZP" : "CC");
                orderbuilder.Append(@"</orderLine>");
            }

            orderbuilder.Append("</orderLines>");
            orderbuilder.Append("</request>");
            xml = orderbuilder.ToString();
            return xml;
        }
        /// <summary>
        /// QIMEN return queries send the bare ID, with null or empty mapped to an empty string.
        /// </summary>
        private string QIMENConvertQueryReturnOrderToXml(string orderID, TaskInfo task, WebTPLInfo tplInfo, int pagesize, int pageno)
        {
            if (string.IsNullOrEmpty(orderID))
                return string.Empty;
            return orderID;
        }
        #endregion

        #region 公共的独立计算方法
        /// <summary>
        /// 转换金额格式
        /// </summary>
        /// <param name="oldValue">原始金额</param>
        /// <param name="Decimal">格式小数点个数</param>
        private string DecimalValue(string oldValue, string Decimal)
        {
            string value = oldValue;
            try
            {
                value = Convert.ToDouble(oldValue).ToString("f" + Decimal);
            }
            catch
            {

            }
            return value;
        }
        /// <summary>
        /// 转换金额格式
        /// </summary>
        /// <param name="value">原始金额</param>
        /// <param name="digit">格式小数点个数</param>
        private string DecimalValue(decimal? value, int digit)
        {
            // Null gives "0", unlike the string overload, which passes bad input through.
            // Otherwise the value is formatted with "f" plus digit, so 5 with 2 gives "5.00", and
            // any formatting failure also falls back to "0".
            if (!value.HasValue)
                return "0";
            string newValue = "0";
            try
            {
                newValue = Convert.ToDecimal(value).ToString(string.Format("f{0}", digit));
            }
            catch
            {

            }
            return newValue;
        }
        /// <summary>
        /// Treats DBNull, and any value whose ToString is empty, as blank; a value such as 0 or a
        /// space is not blank. The QIMEN purchase and return builders use this field, and the QIMEN
        /// batch builder declares its own local copy.
        /// </summary>
        Func<object, bool> IsDBNullOrEmpty = (item) =>
            {
                if (System.DBNull.Value.Equals(item))
                    return true;
                if (string.IsNullOrEmpty(item.ToString()))
                    return true;
                return false;
            };
        #endregion
    }
}
