/*
 * Converts shop-platform API responses into ECP model records. XML strings are checked for an
 * error_response root, read into a DataTable, or walked as XElement trees into Trade records with
 * their WebOrder lines. SDK lists of areas, logistics companies, categories, attribute values,
 * SKUs and items are copied field by field into Web* records, each stamped with the WebShopType,
 * WebshopID and FID of the WebShopInfo passed in. The trade path runs XMLToTradeList or XMLToTrade
 * into ItemXmlToTrade, which fills the header first and then calls ConvertOrdersToList, so order
 * lines can copy type, creation time and tid from the trade. Nullable, date and numeric XML values
 * go through one shared Parser, and the caller's callbacks decide which listed trades are new,
 * existing or skipped.
 */
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using Kingdee.Order100.SDK.Model;
using Kingdee.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Kingdee.ECP.KODataConverter
{
	/// <summary>
	/// Holds only static members; its one piece of state is the parser below, shared by every call.
	/// </summary>
	public class KOUtil
	{
		/// <summary>
		/// Single Parser instance used by all conversions below to read dates, numbers, flags and
		/// strings from SDK fields and XML elements.
		/// </summary>
		private static Parser parser = new Parser();

		/// <summary>
		/// 判断xml分析后是否存在错误
		/// </summary>
		public static bool XmlError(string xmlStr, WebShopInfo storage)
		{
			XmlDocument xmlDocument = new XmlDocument();
			// With no resolver set, DTDs or external entities referenced by the response are not
			// fetched while loading.
			xmlDocument.XmlResolver = null;
			bool noError = true;
			// LoadXml throws XmlException on malformed or empty input; it is not caught here and
			// reaches the caller.
			xmlDocument.LoadXml(xmlStr);
			// The XPath is relative to the document node, so it matches only when the root element
			// is error_response; any other root leaves noError true and the method returns true,
			// meaning the response holds no error.
			if (xmlDocument.SelectNodes("error_response").Count != 0)
			{
				// An error response without an args node also counts as an error and returns false
				// early.
				if (xmlDocument.SelectSingleNode("error_response/args") == null)
				{
					return false;
				}
				if (xmlDocument.SelectSingleNode("error_response/args").InnerXml.Contains("taobao.logistics.online.confirm"))
				{
					XmlNodeList elementsByTagName = xmlDocument.GetElementsByTagName("arg");
					int i;
					for (i = 0; i < elementsByTagName.Count; i++)
					{
						if (elementsByTagName[i].FirstChild.InnerText.Equals("tid", StringComparison.OrdinalIgnoreCase))
						{
							break;
						}
					}
				}
				if (xmlDocument.SelectSingleNode("error_response/args").InnerXml.Contains("taobao.item.update") || xmlDocument.SelectSingleNode("error_response/args").InnerXml.Contains("taobao.item.sku.update"))
				{
					XmlNodeList elementsByTagName = xmlDocument.GetElementsByTagName("arg");
					int i;
					for (i = 0; i < elementsByTagName.Count; i++)
					{
						if (elementsByTagName[i].FirstChild.InnerText.Equals("num_iid", StringComparison.OrdinalIgnoreCase))
						{
							break;
						}
					}
				}
				// Whatever the args contain, an error_response root ends with false.
				noError = false;
			}
			return noError;
		}

		/// <summary>
		/// 将XML字符串转化为具体的DataTable对象
		/// </summary>
		public static DataTable CXmlToDataSet(string xmlStr, string tableName)
		{
			TextReader textReader = null;
			XmlTextReader xmlTextReader = null;
			// Null or empty input returns null without creating any reader.
			if (!string.IsNullOrEmpty(xmlStr))
			{
				try
				{
					DataSet dataSet = new DataSet();
					textReader = new StringReader(xmlStr);
					xmlTextReader = new XmlTextReader(textReader);
					xmlTextReader.XmlResolver = null;
					// ReadXml infers tables from the element structure; when no inferred table is
					// called tableName, the name indexer yields null, which is then returned.
					dataSet.ReadXml(xmlTextReader);
					return dataSet.Tables[tableName];
				}
				catch (Exception ex)
				{
					// Parse failures are swallowed: they are logged only when ECPConfig.LogLevel
					// exceeds 3, and control falls through to return null, so callers cannot tell
					// bad XML from a missing table.
					if (ECPConfig.LogLevel > 3)
					{
						LogProxy.Logger().Write("CXmlToDataSet 异常：" + ex.Message);
					}
				}
				finally
				{
					// Both readers are closed only when the XmlTextReader was created, and it is
					// created only after the StringReader, so textReader is non-null here.
					if (xmlTextReader != null)
					{
						xmlTextReader.Close();
						textReader.Close();
						textReader.Dispose();
					}
				}
				return null;
			}
			return null;
		}

		/// <summary>
		/// Copies each SDK Area into a WebArea stamped with the shop's identity. A null or empty
		/// input yields null rather than an empty list, so callers must null-check; storage must be
		/// non-null or the loop throws NullReferenceException.
		/// </summary>
		public static List<WebArea> WebAreaToList(WebShopInfo storage, List<Area> lstItem)
		{
			List<WebArea> list = new List<WebArea>();
			try
			{
				if (lstItem == null || lstItem.Count <= 0)
				{
					return null;
				}
				WebArea webArea;
				foreach (Area item in lstItem)
				{
					webArea = new WebArea();
					webArea.WebShopType = storage.WebShopType;
					webArea.WebshopID = storage.WebshopID;
					webArea.WebShopFID = storage.FID;
					webArea.Id = item.Id;
					webArea.Name = item.Name;
					webArea.ParentId = item.ParentId;
					webArea.Type = item.Type;
					webArea.Zip = item.Zip;
					list.Add(webArea);
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return list;
		}

		/// <summary>
		/// Same mapping for logistics companies: null or empty input gives null, otherwise one
		/// WebLogisticsCompany per entry in input order, carrying Id, Name, RegMailNo and Code.
		/// </summary>
		public static List<WebLogisticsCompany> WebLogisticsToList(WebShopInfo storage, List<LogisticsCompany> lstItem)
		{
			List<WebLogisticsCompany> list = new List<WebLogisticsCompany>();
			try
			{
				if (lstItem == null || lstItem.Count <= 0)
				{
					return null;
				}
				WebLogisticsCompany webLogisticsCompany;
				foreach (LogisticsCompany item in lstItem)
				{
					webLogisticsCompany = new WebLogisticsCompany();
					webLogisticsCompany.WebShopType = storage.WebShopType;
					webLogisticsCompany.WebshopID = storage.WebshopID;
					webLogisticsCompany.WebShopFID = storage.FID;
					webLogisticsCompany.Id = item.Id;
					webLogisticsCompany.Name = item.Name;
					webLogisticsCompany.RegMailNo = item.RegMailNo;
					webLogisticsCompany.Code = item.Code;
					list.Add(webLogisticsCompany);
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return list;
		}

		/// <summary>
		/// Builds catalog rows from platform item categories, with ItemCat.Name stored as Cat_name;
		/// null or empty input returns null.
		/// </summary>
		public static List<WebshopGoodsCatalog> WebshopGoodsCatalogToList(WebShopInfo storage, List<ItemCat> lstItemCat)
		{
			List<WebshopGoodsCatalog> list = new List<WebshopGoodsCatalog>();
			try
			{
				if (lstItemCat == null || lstItemCat.Count <= 0)
				{
					return null;
				}
				foreach (ItemCat item in lstItemCat)
				{
					WebshopGoodsCatalog webshopGoodsCatalog = new WebshopGoodsCatalog();
					webshopGoodsCatalog.WebShopType = storage.WebShopType;
					webshopGoodsCatalog.WebshopID = storage.WebshopID;
					webshopGoodsCatalog.WebShopFID = storage.FID;
					webshopGoodsCatalog.Cid = item.Cid;
					webshopGoodsCatalog.Cat_name = item.Name;
					if (webshopGoodsCatalog != null)
					{
						list.Add(webshopGoodsCatalog);
					}
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return list;
		}

		/// <summary>
		/// Overload for ShopCat entries that yields the same WebshopGoodsCatalog shape as the
		/// ItemCat version, so both kinds of category land in one record type; a null or empty list
		/// also returns null.
		/// </summary>
		public static List<WebshopGoodsCatalog> WebshopGoodsCatalogToList(WebShopInfo storage, List<ShopCat> lstShopCat)
		{
			if (lstShopCat == null || lstShopCat.Count <= 0)
			{
				return null;
			}
			List<WebshopGoodsCatalog> list = new List<WebshopGoodsCatalog>();
			foreach (ShopCat item in lstShopCat)
			{
				WebshopGoodsCatalog webshopGoodsCatalog = new WebshopGoodsCatalog();
				webshopGoodsCatalog.WebShopType = storage.WebShopType;
				webshopGoodsCatalog.WebshopID = storage.WebshopID;
				webshopGoodsCatalog.WebShopFID = storage.FID;
				webshopGoodsCatalog.Cid = item.Cid;
				webshopGoodsCatalog.Cat_name = item.Name;
				list.Add(webshopGoodsCatalog);
			}
			return list;
		}

		/// <summary>
		/// Reads attribute names from the DataTable by column position, not by name: column 0 is
		/// the property name and column 1 the numeric pid, so the table must have that column
		/// order. Null or empty tables return null.
		/// </summary>
		public static List<WebAttrName> WebAttrNameToList(WebShopInfo storage, long cid, DataTable dt)
		{
			if (dt == null || dt.Rows.Count <= 0)
			{
				return null;
			}
			List<WebAttrName> list = new List<WebAttrName>();
			DataRowCollection rows = dt.Rows;
			foreach (DataRow item in rows)
			{
				WebAttrName webAttrName = new WebAttrName();
				webAttrName.WebShopType = storage.WebShopType;
				webAttrName.WebshopID = storage.WebshopID;
				webAttrName.WebShopFID = storage.FID;
				// The long cid goes through its string form into int, so a cid above 2147483647
				// throws OverflowException; e.g. cid 50010850 becomes "50010850" and then
				// 50010850.
				webAttrName.Cid = int.Parse(cid.ToString());
				// int.Parse throws if column 1 holds DBNull (whose text is empty) or a
				// non-integer, which aborts the whole conversion.
				webAttrName.Pid = int.Parse(item.ItemArray[1].ToString());
				webAttrName.Prop_name = item.ItemArray[0].ToString();
				list.Add(webAttrName);
			}
			return list;
		}

		/// <summary>
		/// Copies every property-value field one to one for each entry; null or empty input returns
		/// null.
		/// </summary>
		public static List<WebAttrValue> WebAttrValueToList(WebShopInfo storage, List<PropValue> lstPropValues)
		{
			List<WebAttrValue> list = new List<WebAttrValue>();
			try
			{
				if (lstPropValues == null || lstPropValues.Count <= 0)
				{
					return null;
				}
				WebAttrValue webAttrValue;
				foreach (PropValue lstPropValue in lstPropValues)
				{
					webAttrValue = new WebAttrValue();
					webAttrValue.WebShopType = storage.WebShopType;
					webAttrValue.WebshopID = storage.WebshopID;
					webAttrValue.WebShopFID = storage.FID;
					webAttrValue.Cid = lstPropValue.Cid;
					webAttrValue.IsParent = lstPropValue.IsParent;
					webAttrValue.ModifiedTime = lstPropValue.ModifiedTime;
					webAttrValue.ModifiedType = lstPropValue.ModifiedType;
					webAttrValue.Name = lstPropValue.Name;
					webAttrValue.NameAlias = lstPropValue.NameAlias;
					webAttrValue.Pid = lstPropValue.Pid;
					webAttrValue.PropName = lstPropValue.PropName;
					webAttrValue.SortOrder = lstPropValue.SortOrder;
					webAttrValue.Status = lstPropValue.Status;
					webAttrValue.Vid = lstPropValue.Vid;
					list.Add(webAttrValue);
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return list;
		}

		/// <summary>
		/// Copies SKU fields, including Price and Quantity, unchanged from each SDK Sku; null or
		/// empty input returns null.
		/// </summary>
		public static List<WebSKU> WebSkusToList(WebShopInfo storage, List<Sku> lstSkus)
		{
			List<WebSKU> list = new List<WebSKU>();
			try
			{
				if (lstSkus == null || lstSkus.Count <= 0)
				{
					return null;
				}
				WebSKU webSKU;
				foreach (Sku lstSku in lstSkus)
				{
					webSKU = new WebSKU();
					webSKU.WebShopType = storage.WebShopType;
					webSKU.WebshopID = storage.WebshopID;
					webSKU.WebShopFID = storage.FID;
					webSKU.Created = lstSku.Created;
					webSKU.Iid = lstSku.Iid;
					webSKU.Modified = lstSku.Modified;
					webSKU.NumIid = lstSku.NumIid;
					webSKU.OuterId = lstSku.OuterId;
					webSKU.Price = lstSku.Price;
					webSKU.Properties = lstSku.Properties;
					webSKU.PropertiesName = lstSku.PropertiesName;
					webSKU.Quantity = lstSku.Quantity;
					webSKU.SkuId = lstSku.SkuId;
					webSKU.Status = lstSku.Status;
					list.Add(webSKU);
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return list;
		}

		/// <summary>
		/// Appends goods built from the item list to the caller's lstWebshopGoods and returns that
		/// same list, so several pages can accumulate in one list; the list must already exist. A
		/// null or empty item list returns null and leaves the caller's list unchanged.
		/// </summary>
		public static List<WebshopGoods> OnsaleWebshopGoodsToList(WebShopInfo storage, List<Item> lstItem, ref List<WebshopGoods> lstWebshopGoods)
		{
			if (lstItem == null || lstItem.Count <= 0)
			{
				return null;
			}
			foreach (Item item in lstItem)
			{
				WebshopGoods webshopGoods = new WebshopGoods();
				webshopGoods.WebShopType = storage.WebShopType;
				webshopGoods.WebshopID = storage.WebshopID;
				webshopGoods.WebShopFID = storage.FID;
				webshopGoods.Numiid = item.NumIid;
				webshopGoods.Title = item.Title;
				webshopGoods.Nick = item.Nick;
				webshopGoods.CID2 = item.Cid;
				webshopGoods.ApproveStatus = item.ApproveStatus;
				// Dates go through the shared parser, whereas Num and Price below are converted
				// directly.
				webshopGoods.DelistTime = parser.NullColumnDate(item.DelistTime);
				webshopGoods.HasDiscount = item.HasDiscount;
				webshopGoods.HasInvoice = item.HasInvoice;
				webshopGoods.HasShowCase = item.HasShowcase;
				webshopGoods.HasWarranty = item.HasWarranty;
				webshopGoods.IsEx = item.IsEx;
				webshopGoods.IsTaobao = item.IsTaobao;
				webshopGoods.IsVirtual = item.IsVirtual;
				webshopGoods.ListTime = parser.NullColumnDate(item.ListTime);
				webshopGoods.ModifiedTime = parser.NullColumnDate(item.Modified);
				webshopGoods.Num = Convert.ToDouble(item.Num);
				webshopGoods.OuterID = item.OuterId;
				webshopGoods.PostageID = item.PostageId;
				// double.Parse uses the current culture and throws on a null or non-numeric price;
				// e.g. "12.50" gives 12.5 where the decimal separator is a dot. One bad item stops
				// the loop, but goods already appended stay in the list.
				webshopGoods.Price = double.Parse(item.Price);
				webshopGoods.Props = item.Props;
				webshopGoods.SellerCIDs = item.SellerCids;
				webshopGoods.Type = item.Type;
				webshopGoods.Validthru = item.ValidThru;
				lstWebshopGoods.Add(webshopGoods);
			}
			return lstWebshopGoods;
		}

		/// <summary>
		/// Fills detail fields of an existing WebshopGoods from a full Item, alongside the summary
		/// fields set by OnsaleWebshopGoodsToList; a null item leaves the target untouched, while a
		/// null target throws.
		/// </summary>
		public static void OnSaleWebshopGoodsToList(Item item, WebshopGoods webshopGoods)
		{
			if (item == null)
			{
				return;
			}
			try
			{
				webshopGoods.AuctionPoint = item.AuctionPoint;
				webshopGoods.DelistTime = parser.NullColumnDate(item.DelistTime);
				webshopGoods.Desc = item.Desc;
				webshopGoods.DetailURL = item.DetailUrl;
				// Each fee string is parsed with double.Parse, so a missing or non-numeric fee
				// throws and the fields after it stay unset.
				webshopGoods.EmsFee = double.Parse(item.EmsFee);
				webshopGoods.ExpressFee = double.Parse(item.ExpressFee);
				webshopGoods.FreightPayer = item.FreightPayer;
				webshopGoods.Increment = item.Increment;
				webshopGoods.InputPIDs = item.InputPids;
				webshopGoods.InputStr = item.InputStr;
				webshopGoods.PostFee = double.Parse(item.PostFee);
				webshopGoods.ProductID = item.ProductId;
				webshopGoods.PropertyAlias = item.PropertyAlias;
				webshopGoods.StuffStatus = item.StuffStatus;
				// IsHasSKU is true only when Skus exists and has at least one entry; both null and
				// empty mean no SKU.
				if (item.Skus != null && item.Skus.Count > 0)
				{
					webshopGoods.IsHasSKU = true;
				}
				else
				{
					webshopGoods.IsHasSKU = false;
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Collects trades from a list response into lstTrades and returns the same list.
		/// CheckHaveToSave(tid, modified) decides each trade: a negative result skips it, 0 marks
		/// it as new, and a positive value is the id of the stored trade. CheckIsUpdateAmount(tid)
		/// is asked only for stored trades.
		/// </summary>
		public static List<Kingdee.ECP.Model.Trade> XMLToTradeList(WebShopInfo storage, string xmlStr, List<string> lstState, ref List<Kingdee.ECP.Model.Trade> lstTrades, Func<string, DateTime, int> CheckHaveToSave, Func<string, bool> CheckIsUpdateAmount)
		{
			XElement xElement = XElement.Parse(xmlStr);
			// A response without a trades element returns the caller's list unchanged.
			if (xElement.Element("trades") == null)
			{
				return lstTrades;
			}
			int num = xElement.Elements().Count();
			if (num > 0)
			{
				List<XElement> trades = (from r in xElement.Element("trades").Elements()
					select r).ToList();
				if (trades != null && trades.Count > 0)
				{
					foreach (XElement trade in trades)
					{
						// Trades without any order element are skipped before any callback runs.
						if (trade.Element("orders") != null && trade.Element("orders").Elements().Count() >= 1)
						{
							// Both tid and modified must be present: a missing one throws
							// NullReferenceException, and Convert.ToDateTime throws
							// FormatException on an unparseable time.
							int existingTradeId = CheckHaveToSave(trade.Element("tid").Value.ToString(), Convert.ToDateTime(trade.Element("modified").Value.ToString()));
							List<XElement> orders = (from r in trade.Element("orders").Elements()
								select r).ToList();
							if (existingTradeId < 0)
							{
								foreach (XElement order in orders)
								{
									// When the trade was rejected, each order with a non-empty
									// refund_id asks again, passing the far-future time below in
									// place of the real modified time; with several refund orders
									// the call repeats and the last answer wins.
									if (order.Elements("refund_id").Count() > 0 && !string.IsNullOrEmpty(order.Element("refund_id").Value))
									{
										existingTradeId = CheckHaveToSave(trade.Element("tid").Value.ToString(), new DateTime(3099, 1, 1));
									}
								}
							}
							if (existingTradeId < 0)
							{
								continue;
							}
							// The trade is built before the status filter, so its XML is parsed
							// even when it is then dropped.
							Kingdee.ECP.Model.Trade tradeInfo = ItemXmlToTrade(storage, trade, existingTradeId == 0);
							if (existingTradeId == 0)
							{
								// Only new trades are filtered by status: unless lstState holds
								// TRADE_ALL, their status must be listed, and a missing status
								// drops them. E.g. with lstState {WAIT_SELLER_SEND_GOODS}, a new
								// TRADE_FINISHED trade is dropped, while the same trade with
								// stored id 42 is kept with Id 42.
								if (!lstState.Contains("TRADE_ALL") && (trade.Element("status") == null || !lstState.Contains(trade.Element("status").Value.ToString())))
								{
									continue;
								}
								// New trades are marked as inserts and never flagged for an amount
								// update.
								tradeInfo.IsNewInsert = true;
								tradeInfo.IsUpdateAmount = false;
							}
							else
							{
								tradeInfo.IsNewInsert = false;
								tradeInfo.Id = existingTradeId;
								// For a stored trade the caller decides, by tid, whether its
								// amounts are to be refreshed.
								tradeInfo.IsUpdateAmount = CheckIsUpdateAmount(trade.Element("tid").Value.ToString());
							}
							lstTrades.Add(tradeInfo);
						}
					}
				}
			}
			return lstTrades;
		}

		/// <summary>
		/// Converts a single-trade response; the root must have a trade child, otherwise
		/// ItemXmlToTrade receives null and throws NullReferenceException.
		/// </summary>
		public static Kingdee.ECP.Model.Trade XMLToTrade(WebShopInfo storage, string xmlStr, bool isNewInsert)
		{
			XElement xElement = XElement.Parse(xmlStr);
			XElement item = xElement.Element("trade");
			return ItemXmlToTrade(storage, item, isNewInsert);
		}

		/// <summary>
		/// Builds one Trade from a trade element, reading each field by child name through the
		/// shared parser; an absent child reaches the parser as null, and a null iscod falls back
		/// to false. isNewInsert only decides whether logistics company and invoice number are
		/// taken from the orders.
		/// </summary>
		private static Kingdee.ECP.Model.Trade ItemXmlToTrade(WebShopInfo storage, XElement item, bool isNewInsert)
		{
			Kingdee.ECP.Model.Trade trade = new Kingdee.ECP.Model.Trade();
			trade.WebShopType = storage.WebShopType;
			trade.WebshopID = storage.WebshopID;
			trade.WebShopFID = storage.FID;
			trade.NeedWriteBackState = 0;
			trade.EndTime = parser.NullColumnDate(item.Element("end_time"));
			trade.BuyerCodFee = parser.NullColumnDouble(item.Element("buyer_cod_fee"));
			trade.SellerCodFee = parser.NullColumnDouble(item.Element("seller_cod_fee"));
			trade.ExpressAgency = parser.NullColumnDouble(item.Element("express_agency_fee"));
			trade.SellerNick = parser.NullColumnString(item.Element("seller_nick"));
			trade.BuyerNick = parser.NullColumnString(item.Element("buyer_nick"));
			trade.Title = parser.NullColumnString(item.Element("title"));
			trade.Type = parser.NullColumnString(item.Element("type"));
			trade.CreatedTime = parser.NullColumnDate(item.Element("created"));
			trade.Price = parser.NullColumnDouble(item.Element("price"));
			trade.Num = parser.NullColumnInt(item.Element("num"));
			trade.TId = parser.NullColumnString(item.Element("tid"));
			trade.ShippingType = parser.NullColumnString(item.Element("shipping_type"));
			trade.AlipayNo = parser.NullColumnString(item.Element("alipay_no"));
			trade.Payment = parser.NullColumnDouble(item.Element("payment"));
			trade.Payment_org = parser.NullColumnDouble(item.Element("payment_org"));
			trade.Is_jzservice_order = parser.NullColumnString(item.Element("is_jzservice_order"));
			trade.DiscountFee = parser.NullColumnDouble(item.Element("discount_fee"));
			trade.AdjustFee = parser.NullColumnDouble(item.Element("adjust_fee"));
			trade.Status = parser.NullColumnString(item.Element("status"));
			trade.IsSellerRate = parser.NullColumnBool(item.Element("seller_rate"));
			trade.IsBuyerRate = parser.NullColumnBool(item.Element("buyer_rate"));
			trade.TradeMemo = parser.NullColumnString(item.Element("trade_memo"));
			trade.PayTime = parser.NullColumnDate(item.Element("pay_time"));
			trade.ModifyTime = parser.NullColumnDate(item.Element("modified"));
			trade.TotalFee = parser.NullColumnDouble(item.Element("total_fee"));
			trade.PostFee = parser.NullColumnDouble(item.Element("post_fee"));
			trade.BuyerAlipayNo = parser.NullColumnString(item.Element("buyer_alipay_no"));
			trade.ReceiverName = parser.NullColumnString(item.Element("receiver_name"));
			trade.ReceiverCountry = parser.NullColumnString(item.Element("receiver_country"));
			trade.ReceiverState = parser.NullColumnString(item.Element("receiver_state"));
			trade.ReceiverCity = parser.NullColumnString(item.Element("receiver_city"));
			trade.ReceiverDistrict = parser.NullColumnString(item.Element("receiver_district"));
			trade.ReceiverAddress = parser.NullColumnString(item.Element("receiver_address"));
			trade.ReceiverZip = parser.NullColumnString(item.Element("receiver_zip"));
			trade.ReceiverMobile = parser.NullColumnString(item.Element("receiver_mobile"));
			trade.ReceiverPhone = parser.NullColumnString(item.Element("receiver_phone"));
			trade.ConsignTime = parser.NullColumnDate(item.Element("consign_time"));
			trade.BuyerEmail = parser.NullColumnString(item.Element("buyer_email"));
			trade.CommissionFee = parser.NullColumnDouble(item.Element("commission_fee"));
			trade.SellerAlipayNo = parser.NullColumnString(item.Element("seller_alipay_no"));
			trade.SellerMobile = parser.NullColumnString(item.Element("seller_mobile"));
			trade.SellerPhone = parser.NullColumnString(item.Element("seller_phone"));
			trade.SellerName = parser.NullColumnString(item.Element("seller_name"));
			trade.SellerEmail = parser.NullColumnString(item.Element("seller_email"));
			trade.AvailableConfirmFee = parser.NullColumnDouble(item.Element("available_confirm_fee"));
			trade.HasPostFee = parser.NullColumnBool(item.Element("has_post_fee"));
			trade.ReceivedPayment = parser.NullColumnDouble(item.Element("received_payment"));
			trade.CodFee = parser.NullColumnDouble(item.Element("cod_fee"));
			trade.CodStatus = parser.NullColumnString(item.Element("cod_status"));
			trade.TimeoutActionTime = parser.NullColumnDate(item.Element("timeout_action_time"));
			trade.BuyerFlag = parser.NullColumnInt(item.Element("buyer_flag"));
			trade.SellerFlag = parser.NullColumnInt(item.Element("seller_flag"));
			trade.NumiId = parser.NullColumnLong(item.Element("num_iid"));
			trade.Promotion = parser.NullColumnString(item.Element("promotion"));
			trade.InvoiceName = parser.NullColumnString(item.Element("invoice_name"));
			trade.TradeFrom = parser.NullColumnString(item.Element("trade_from"));
			trade.AlipayURL = parser.NullColumnString(item.Element("alipay_url"));
			trade.Buyer_message = parser.NullColumnString(item.Element("buyer_message"));
			trade.Seller_Memo = parser.NullColumnString(item.Element("seller_memo"));
			trade.BuyerEmail = parser.NullColumnString(item.Element("buyer_email"));
			trade.IsCod = (parser.NullColumnBool(item.Element("iscod")) ?? false);
			trade.BuyerPayMode = parser.NullColumnString(item.Element("buyer_paymode"));
			trade.SendID = parser.NullColumnString(item.Element("send_id"));
			trade.DeliveryTime = parser.NullColumnString(item.Element("delivery_type"));
			// A trade element without an orders child returns here, so orders, LogisticsCompany,
			// InvoiceNo and PaymentCurrency stay unset.
			if (item.Element("orders") == null)
			{
				return trade;
			}
			List<XElement> lstXElement = (from r in item.Element("orders").Elements()
				select r).ToList();
			// Orders are converted only after the header fields are set, because each WebOrder
			// copies Type, CreatedTime and TId from this trade.
			List<WebOrder> orders = (trade.orders = ConvertOrdersToList(lstXElement, trade));
			// For new trades only, logistics company and invoice number come from the first order
			// element; the other orders' values are not read.
			if (isNewInsert && lstXElement.Count > 0)
			{
				XElement xElement = lstXElement[0];
				trade.LogisticsCompany = parser.NullColumnString(xElement.Element("logistics_company"));
				trade.InvoiceNo = parser.NullColumnString(xElement.Element("invoice_no"));
			}
			trade.PaymentCurrency = parser.NullColumnString(item.Element("paymentcurrency"));
			return trade;
		}

		/// <summary>
		/// Maps each order element to a WebOrder in input order; an empty list yields an empty
		/// list. The trade must already hold Type, CreatedTime and TId, which every order inherits.
		/// </summary>
		public static List<WebOrder> ConvertOrdersToList(List<XElement> lstXElement, Kingdee.ECP.Model.Trade trade)
		{
			List<WebOrder> list = new List<WebOrder>();
			foreach (XElement item in lstXElement)
			{
				WebOrder webOrder = new WebOrder();
				// Each field is looked up by child element name; Element returns null for an
				// absent child, which the parser then receives.
				webOrder.IsGift = parser.NullColumnBool(item.Element("is_gift"));
				webOrder.NumIId = parser.NullColumnString(item.Element("num_iid"));
				webOrder.OuterIID = parser.NullColumnString(item.Element("outer_iid"));
				webOrder.CId = parser.NullColumnInt(item.Element("cid"));
				webOrder.TotalFee = parser.NullColumnDouble(item.Element("total_fee"));
				webOrder.DiscountFee = parser.NullColumnDouble(item.Element("discount_fee"));
				webOrder.AdjustFee = parser.NullColumnDouble(item.Element("adjust_fee"));
				webOrder.Payment = parser.NullColumnDouble(item.Element("payment"));
				webOrder.SkuId = parser.NullColumnString(item.Element("sku_id"));
				webOrder.OuterSkuId = parser.NullColumnString(item.Element("outer_sku_id"));
				webOrder.SkuProperties = parser.NullColumnString(item.Element("sku_properties_name"));
				webOrder.ItemMealName = parser.NullColumnString(item.Element("item_meal_name"));
				webOrder.Num = parser.NullColumnDouble(item.Element("num"));
				webOrder.Title = parser.NullColumnString(item.Element("title"));
				webOrder.Price = parser.NullColumnDouble(item.Element("price"));
				webOrder.SellerNick = parser.NullColumnString(item.Element("seller_nick"));
				webOrder.BuyerNick = parser.NullColumnString(item.Element("buyer_nick"));
				webOrder.SellerType = parser.NullColumnString(item.Element("seller_type"));
				webOrder.Type = trade.Type;
				webOrder.CreatedTime = trade.CreatedTime;
				webOrder.RefundStatus = parser.NullColumnString(item.Element("refund_status"));
				webOrder.RefundID = parser.NullColumnLong(item.Element("refund_id"));
				webOrder.OID = parser.NullColumnString(item.Element("oid"));
				webOrder.Status = parser.NullColumnString(item.Element("status"));
				webOrder.TimeoutAction = parser.NullColumnDate(item.Element("timeout_action_time"));
				webOrder.IsBuyerRate = parser.NullColumnBool(item.Element("buyer_rate"));
				webOrder.IsSellerRate = parser.NullColumnBool(item.Element("seller_rate"));
				webOrder.ModifyTime = parser.NullColumnDate(item.Element("modified"));
				webOrder.OverSold = parser.NullColumnBool(item.Element("is_oversold"));
				webOrder.TradeId = trade.TId;
				webOrder.MealId = parser.NullColumnString(item.Element("item_meal_id"));
				webOrder.OrderFrom = parser.NullColumnString(item.Element("order_from"));
				// IsShShip defaults to false, and Shipper and StoreCode to empty strings, when the
				// parser yields null, so these three fields are never null in the result.
				webOrder.IsShShip = parser.NullColumnBool(item.Element("is_sh_ship")) ?? false;
				webOrder.Shipper = (parser.NullColumnString(item.Element("shipper")) ?? "");
				webOrder.StoreCode = (parser.NullColumnString(item.Element("store_code")) ?? "");
				list.Add(webOrder);
			}
			return list;
		}
	}
}
