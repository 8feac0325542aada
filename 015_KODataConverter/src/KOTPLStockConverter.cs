/*
 * Builds request XML strings for third-party warehouse interfaces, with the format chosen by
 * tplInfo.FWebtplType. Inventory queries read a page of rows from an items DataTable by its FID
 * column, so callers must number rows from 1 and pass pagesize and a 1-based pageno. Every value
 * taken from a row goes through TPLConverterTools.XmlStrConvert before it is placed between tags.
 * Outbound orders, order queries and order cancellation are built only for the QIMEN type, and the
 * outbound order fetches its entry rows through a function the caller supplies. For unsupported
 * types the inventory and cancel paths return an empty string, while the outbound-order and
 * order-query paths throw.
 */
using System;
using System.Linq;
using System.Text;
using Kingdee.ECP.DataConverterInterface.TPL;
using System.Data;
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using System.Security.Cryptography;
using Newtonsoft.Json;


namespace Kingdee.ECP.KODataConverter
{
    /// <summary>
    /// 第三方仓储接口解析类
    /// </summary>
    public class KOTPLStockConverter : ITPLStockConverter
    {
        /// <summary>
        /// 将查询库存XML
        /// </summary>
        /// <param name="Items">第三方仓储接口参数类</param>
        /// <param name="pagesize">第三方仓储接口参数类</param>
        /// <param name="pageno">第三方仓储接口参数类</param>
        /// <returns></returns>
        public string ConvertInventoryQueryItemToXml(TaskInfo task, WebTPLInfo tplInfo, DataTable Items, int pagesize, int pageno)
        {
            // Stays empty when the warehouse type has no case below, so callers get "" rather than
            // an exception for an unsupported type.
            string strXml = string.Empty;
            switch (tplInfo.FWebtplType)
            {
                case TPLType.SF:
                    strXml = SFConvertInventoryQueryItemToXml(Items, pagesize, pageno);
                    break;
                case TPLType.YILONG:
                    strXml = YILONGConvertInventoryQueryItemToXml(Items, pagesize, pageno);
                    break;
                case TPLType.FINEEX:
                    strXml = FINEEXConvertInventoryQueryItemToXml(Items, pagesize, pageno);
                    break;
                case TPLType.BEST:
                    strXml = BESTConvertInventoryQueryItemToXml(Items, pagesize, pageno);
                    break;
                case TPLType.QIMEN:
                    // Only QIMEN also receives tplInfo, because its FIsBad flag sets the inventory
                    // type written into each criterion.
                    strXml = QIMENConvertInventoryQueryItemToXml(Items, pagesize, pageno, tplInfo);
                    break;
                default:
                    break;
            }
            return strXml;
        }

        /// <summary>
        /// 将查询库存XML
        /// </summary>
        /// <param name="item">第三方仓储接口参数类</param>
        /// <param name="pagesize">第三方仓储接口参数类</param>
        /// <param name="pageno">第三方仓储接口参数类</param>
        /// <returns></returns>
        public string ConvertInventoryPageQueryItemToXml(TaskInfo task, WebTPLInfo tplInfo, string item, int pagesize, int pageno)
        {
            string strXml = string.Empty;
            switch (tplInfo.FWebtplType)
            {
                case TPLType.SF:
                    // Only SF has a paged balance query. The single item is escaped and wrapped in
                    // an item tag, or left out entirely when null or empty. pagesize is not
                    // written; pageno becomes page_index.
                    strXml = string.Format(@"<wmsInventoryBalancePageQueryRequest>
                            <checkword></checkword>
                            <company></company>
                            {0}
                            <warehouse></warehouse>
                            <inventory_sts></inventory_sts>
                            <page_index>{1}</page_index>
                            </wmsInventoryBalancePageQueryRequest>", string.IsNullOrEmpty(item) ? "" : "<item>" + TPLConverterTools.XmlStrConvert(item) + "</item>", pageno);
                    break;
                default:
                    break;
            }
            return strXml;
        }

        /// <summary>
        /// 单据转XML
        /// </summary>
        public string ConvertStockOutToXml(TaskInfo task, WebTPLInfo tplInfo, DataRow Items, string entrys, int pagesize, int pageno, Func<string, string, DataTable> func)
        {
            string strXml = string.Empty;
            switch (tplInfo.FWebtplType)
            {
                case TPLType.QIMEN:
                    strXml = QIMENConvertStockOutToXml(Items, entrys, task, tplInfo, func);
                    break;
                default:
                    // Unlike the inventory dispatchers, an unsupported type throws here instead of
                    // returning an empty string.
                    throw new Exception("只有第三方仓储[奇门]支持");
            }
            return strXml;
        }

        /// <summary>
        /// 查询单据XML
        /// </summary>
        /// <param name="task">任务类</param>
        /// <param name="orderID">单据编号</param>
        /// <returns></returns>
        public string ConvertQueryStockOutToXml(TaskInfo task, WebTPLInfo tplInfo, string orderID, int pagesize, int pageno)
        {
            string strXml = string.Empty;
            switch (tplInfo.FWebtplType)
            {
                case TPLType.QIMEN:
                    // For QIMEN the query payload is the order ID itself rather than an XML
                    // document.
                    strXml = QIMENConvertQueryPurchaseOrderToXml(orderID, task, tplInfo, pagesize, pageno);
                    break;
                default:
                    throw new Exception("只有第三方仓储[奇门]支持");
            }
            return strXml;
        }

        /// <summary>
        /// 取消单据XML
        /// </summary>
        public string ConvertStockOutCancelToXml(TaskInfo task, WebTPLInfo tplInfo, string orderID, int pagesize, int pageno)
        {
            string strXml = string.Empty;
            switch (tplInfo.FWebtplType)
            {
                case TPLType.QIMEN:
                    // The order type is fixed to PTCK and the order ID is escaped, while
                    // warehouse, owner and reason stay empty. Other types fall through and return
                    // "".
                    strXml = string.Format(@"<request> 
	                            <warehouseCode></warehouseCode>  
	                            <ownerCode></ownerCode>  
	                            <orderCode>{0}</orderCode>  
	                            <orderType>PTCK</orderType>  
	                            <cancelReason></cancelReason> 
                            </request> ", TPLConverterTools.XmlStrConvert(orderID));
                    break;
                default:
                    break;
            }
            return strXml;
        }
        #region 私有方法
        /// <summary>
        /// 将查询库存XML
        /// </summary>
        /// <param name="items">第三方仓储接口参数类</param>
        /// <param name="pagesize">第三方仓储接口参数类</param>
        /// <param name="pageno">第三方仓储接口参数类</param>
        /// <returns></returns>
        private string SFConvertInventoryQueryItemToXml(DataTable items, int pagesize, int pageno)
        {
            string strXml = string.Empty;
            // A null table gives an empty request instead of a template with no items.
            if (items == null)
                return strXml;

            strXml = @"<wmsRealTimeInventoryBalanceQueryRequest>
                    <checkword></checkword>
                    <company></company>
                    <itemlist>
                        {0}
                    </itemlist>
                    <warehouse></warehouse>
                    <inventory_sts>10</inventory_sts>
                    </wmsRealTimeInventoryBalanceQueryRequest>";


            StringBuilder sb = new StringBuilder();
            // The page window covers 1-based FID values. For example, pagesize 50 and pageno 2
            // give start 51 and end 100, so rows with FID 51 through 100 are selected. With pageno
            // 1 the window is 1 through pagesize.
            int start = pagesize * (pageno - 1) + 1;
            int end = pagesize * pageno;
            // DataTable.Select evaluates this filter expression, so the items table must have a
            // numeric FID column. Rows come back in the order Select returns them.
            DataRow[] rows = items.Select("FID>=" + start + "And FID<=" + end);
            foreach (DataRow row in rows)
            {
                // Writes one item element per selected row, holding the escaped FBarCode text. A
                // DBNull barcode becomes an empty item.
                sb.Append(string.Format("<item>{0}</item>", TPLConverterTools.XmlStrConvert(row["FBarCode"].ToString())));
            }
            // The template's only brace pair is {0}, so string.Format fills it with the joined
            // items. Any literal brace added to the template would have to be doubled.
            strXml = string.Format(strXml, sb.ToString());
            return strXml;
        }

        /// <summary>
        /// Treats DBNull, and any value whose text is empty, as missing. The QIMEN order builder
        /// uses it to pick address defaults and to decide whether to check the status.
        /// </summary>
        Func<object, bool> IsDBNullOrEmpty =
                                new Func<object, bool>(item =>
                                {
                                    if (DBNull.Value.Equals(item)) return true;
                                    if (string.IsNullOrEmpty(item.ToString())) return true;
                                    return false;
                                });

        /// <summary>
        /// Uses the same FID page window as SF. Each selected row must have an FBarcode, and a
        /// single DBNull barcode aborts the whole request.
        /// </summary>
        private string FINEEXConvertInventoryQueryItemToXml(DataTable items, int pagesize, int pageno)
        {
            if (items == null)
                return string.Empty;
            StringBuilder strXml = new StringBuilder();

            int start = pagesize * (pageno - 1) + 1;
            int end = pagesize * pageno;

            strXml.Append("<RequestRemainAmount><MemberNO></MemberNO><WareHouseCode></WareHouseCode><products>");
            DataRow[] rows = items.Select("FID>=" + start + "And FID<=" + end);
            foreach (DataRow row in rows)
            {
                strXml.Append("<product>");
                // The exception is raised after "<product>" has been appended, but the builder is
                // then discarded, so no partial XML is returned.
                if (DBNull.Value.Equals(row["FBarcode"]))
                {
                    throw new Exception("发往第三方仓储[发网]的商品必须有默认条码！");
                }
                strXml.AppendFormat("<spuCode>{0}</spuCode>", TPLConverterTools.XmlStrConvert(row.Field<string>("FBarcode")));
                strXml.Append("</product>");
            }
            strXml.Append("</products></RequestRemainAmount>");

            return strXml.ToString();
        }

        /// <summary>
        /// 将查询库存XML
        /// </summary>
        /// <param name="items">第三方仓储接口参数类</param>
        /// <param name="pagesize">第三方仓储接口参数类</param>
        /// <param name="pageno">第三方仓储接口参数类</param>
        /// <returns></returns>
        private string YILONGConvertInventoryQueryItemToXml(DataTable items, int pagesize, int pageno)
        {
            if (items == null)
                return string.Empty;

            // For any non-null table this returns this fixed template with every field empty.
            // Items, pagesize and pageno are not read.
            string strXml = @"<InventoryQuery>
  <Warehouse></Warehouse>
  <SKU></SKU>
  <LocationType></LocationType>
  <Lot></Lot>
  <IsSafeInv></IsSafeInv>
</InventoryQuery>";
            return strXml;
        }
        /// <summary>
        /// 将查询库存XML
        /// </summary>
        /// <param name="items">第三方仓储接口参数类</param>
        /// <param name="pagesize">第三方仓储接口参数类</param>
        /// <param name="pageno">第三方仓储接口参数类</param>
        /// <returns></returns>
        private string BESTConvertInventoryQueryItemToXml(DataTable items, int pagesize, int pageno)
        {
            string strXml = string.Empty;
            if (items == null)
                return strXml;

            strXml = @"<GetProductInventory>
                    <customerCode></customerCode>
                    <warehouseCode></warehouseCode>
                    <products>
                        {0}
                    </products>
                    </GetProductInventory>";


            StringBuilder sb = new StringBuilder();
            int start = pagesize * (pageno - 1) + 1;
            int end = pagesize * pageno;
            // Same page window as the SF builder: rows whose FID lies between start and end
            // inclusive.
            DataRow[] rows = items.Select("FID>=" + start + "And FID<=" + end);
            foreach (DataRow row in rows)
            {
                // BEST identifies products by FitemID rather than by barcode, and a DBNull value
                // becomes an empty skuCode.
                sb.Append(string.Format("<product><skuCode>{0}</skuCode></product>", TPLConverterTools.XmlStrConvert(row["FitemID"].ToString())));
            }
            strXml = string.Format(strXml, sb.ToString());
            return strXml;
        }

        /// <summary>
        /// 将查询库存XML
        /// </summary>
        /// <param name="items">第三方仓储接口参数类</param>
        /// <param name="pagesize">第三方仓储接口参数类</param>
        /// <param name="pageno">第三方仓储接口参数类</param>
        /// <returns></returns>
        private string QIMENConvertInventoryQueryItemToXml(DataTable items, int pagesize, int pageno, WebTPLInfo tplInfo)
        {
            string strXml = string.Empty;
            if (items == null)
                return strXml;

            strXml = @"<request>
                    <criteriaList>
                    {0}
                    </criteriaList>
                    </request>";

            StringBuilder sb = new StringBuilder();
            int start = pagesize * (pageno - 1) + 1;
            int end = pagesize * pageno;
            DataRow[] rows = items.Select("FID>=" + start + "And FID<=" + end);
            foreach (DataRow row in rows)
            {
                // A missing barcode throws before any part of that row's criterion is written.
                if (DBNull.Value.Equals(row["FBarcode"]))
                {
                    throw new Exception("发往第三方仓储[奇门]的商品必须有默认条码！");
                }
                sb.Append("<criteria>");
                sb.Append("<warehouseCode></warehouseCode>");
                sb.Append("<ownerCode></ownerCode>");
                sb.AppendFormat("<itemCode>{0}</itemCode>", TPLConverterTools.XmlStrConvert(row["FBarcode"].ToString()));
                sb.AppendFormat("<itemId>{0}</itemId>", TPLConverterTools.XmlStrConvert(row["FTplitemID"].ToString()));
                // FIsBad 0 maps to ZP and any other value maps to CC. The outbound order lines use
                // the same mapping.
                sb.AppendFormat("<inventoryType>{0}</inventoryType>", tplInfo.FIsBad == 0 ? "ZP" : "CC");
                sb.Append("</criteria>");
            }
            strXml = string.Format(strXml, sb.ToString());

            return strXml;
        }

        private string QIMENConvertStockOutToXml(DataRow order, string entrys, TaskInfo task, WebTPLInfo tplInfo, Func<string, string, DataTable> getorderentry)
        {
            // A null order yields an empty string instead of an exception.
            if (order == null) { return string.Empty; }

            // FTplStatus is formatted with zero decimals, so "2" and "2.0" both match and the
            // order is rejected. Non-numeric text is compared unchanged, and an empty or DBNull
            // status skips the check.
            if (!IsDBNullOrEmpty(order["FTplStatus"]) && DecimalValue(order["FTplStatus"].ToString(), "0") == "2")

            { throw new Exception("已取消的订单不允许发送到第三方仓储[奇门]"); }

            StringBuilder strXml = new StringBuilder();
            //表体
            DataTable orderenrey = getorderentry(order["FInterID"].ToString(), entrys);
            // Entry rows come from the caller's function, keyed by the FInterID text and the
            // entrys argument. A null or empty result aborts the build before any XML is written.
            if (orderenrey == null || orderenrey.Rows.Count == 0)
            {
                throw new Exception("该单据未找到表体！");
            }

            strXml.Append("<request>");
            strXml.Append("<deliveryOrder>");
            //单据编号
            strXml.AppendFormat("<deliveryOrderCode>{0}</deliveryOrderCode>", TPLConverterTools.XmlStrConvert(order.Field<string>("FBillNo")));
            //单据类型
            strXml.AppendFormat("<orderType>{0}</orderType>", TPLConverterTools.XmlStrConvert(order.Field<string>("FOrderType")));
            strXml.Append("<warehouseCode></warehouseCode>");
            // FDate is parsed with DateTime.Parse under the current culture and rewritten in
            // 24-hour yyyy-MM-dd HH:mm:ss form. Text that cannot be parsed throws.
            strXml.AppendFormat("<createTime>{0}</createTime>", DateTime.Parse(order["FDate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));

            // Name and mobile are escaped as given, and the zip code is always empty. Empty or
            // DBNull province, city, district and address fall back to 广东省, 深圳市, 宝安区 and 未知.
            strXml.Append("<receiverInfo>");
            //收件人名称
            strXml.AppendFormat("<name>{0}</name>", TPLConverterTools.XmlStrConvert(order["FReceiverName"].ToString()));
            //邮编
            strXml.AppendFormat("<zipCode>{0}</zipCode>", "");
            //手机号码
            strXml.AppendFormat("<mobile>{0}</mobile>", TPLConverterTools.XmlStrConvert(order["FMobile"].ToString()));
            //省份
            strXml.AppendFormat("<province>{0}</province>", TPLConverterTools.XmlStrConvert(IsDBNullOrEmpty(order["FDeliveryProvinceName"]) ? "广东省" : order["FDeliveryProvinceName"].ToString()));
            //市
            strXml.AppendFormat("<city>{0}</city>", TPLConverterTools.XmlStrConvert(IsDBNullOrEmpty(order["FDeliveryCityName"]) ? "深圳市" : order["FDeliveryCityName"].ToString()));
            //区
            strXml.AppendFormat("<area>{0}</area>", TPLConverterTools.XmlStrConvert(IsDBNullOrEmpty(order["FDeliveryDistrictName"]) ? "宝安区" : order["FDeliveryDistrictName"].ToString()));
            //详细地址
            strXml.AppendFormat("<detailAddress>{0}</detailAddress>", TPLConverterTools.XmlStrConvert(IsDBNullOrEmpty(order["FDeliveryAddress"]) ? "未知" : order["FDeliveryAddress"].ToString()));
            strXml.Append("</receiverInfo>");

            strXml.Append("<remark/>");
            strXml.Append("</deliveryOrder>");

            #region orderline
            // Writes one orderLine per entry row, in table order. A DBNull barcode on any row
            // throws and discards the lines already built.
            strXml.Append("<orderLines>");
            foreach (DataRow row in orderenrey.Rows)
            {
                if (DBNull.Value.Equals(row["FBarcode"]))
                {
                    throw new Exception("发往第三方仓储[奇门]的商品必须有默认条码！");
                }
                strXml.Append("<orderLine>");
                // Field<int> needs FEntryID to be a non-null int column, or the cast throws.
                strXml.AppendFormat("<orderLineNo>{0}</orderLineNo>", row.Field<int>("FEntryID"));
                strXml.Append("<ownerCode></ownerCode>");
                strXml.AppendFormat("<itemCode>{0}</itemCode>", TPLConverterTools.XmlStrConvert(row.Field<string>("FBarcode")));
                strXml.AppendFormat("<itemId>{0}</itemId>", TPLConverterTools.XmlStrConvert(row.Field<string>("FTplItemID")));
                strXml.AppendFormat("<itemName>{0}</itemName>", TPLConverterTools.XmlStrConvert(row.Field<string>("FName")));
                // The same FIsBad rule applies as for inventory criteria. In the planQty written
                // next, FQty is formatted with zero decimals, so 5.000 becomes "5". A DBNull FQty
                // makes Field<decimal> throw.
                strXml.AppendFormat("<inventoryType>{0}</inventoryType>", tplInfo.FIsBad == 0 ? "ZP" : "CC");

                // 应收数量
                strXml.AppendFormat("<planQty>{0}</planQty>", DecimalValue(row.Field<decimal>("FQty"), 0));
                // 批次号
                strXml.AppendFormat("<batchCode>{0}</batchCode>", "");
                //生产日期
                strXml.AppendFormat("<productDate>{0}</productDate>", "");
                //效期
                strXml.AppendFormat("<expireDate>{0}</expireDate>", "");

                strXml.Append("</orderLine>");
            }
            strXml.Append("</orderLines>");
            #endregion
            strXml.Append("</request>");
            return strXml.ToString();
        }

        /// <summary>
        /// 查询指定单据xml
        /// </summary>
        /// <param name="orderID"></param>
        /// <param name="task"></param>
        /// <param name="tplInfo"></param>
        /// <returns></returns>
        private string QIMENConvertQueryPurchaseOrderToXml(string orderID, TaskInfo task, WebTPLInfo tplInfo, int pagesize, int pageno)
        {
            // Returns "" for a null or empty ID and otherwise the ID unchanged. Task, tplInfo,
            // pagesize and pageno are not used.
            if (string.IsNullOrEmpty(orderID))
                return string.Empty;

            return orderID;
        }

        /// <summary>
        /// Parses the text as a double and formats it with the given number of decimals through the
        /// "f" format, so ("2.0", "0") gives "2". Any parse or format failure is swallowed and the
        /// input is returned unchanged.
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

        /// <summary>
        /// A null value gives "0", and a failed format also leaves "0". Otherwise the value is
        /// formatted with digit decimals, so (5.000, 0) gives "5".
        /// </summary>
        private string DecimalValue(decimal? value, int digit)
        {
            if (!value.HasValue)
            {
                return "0";
            }
            string result = "0";
            try
            {
                result = Convert.ToDecimal(value).ToString(string.Format("f{0}", digit));
            }
            catch { }
            return result;
        }
        #endregion
    }
}
