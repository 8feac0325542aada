/*
 * Prints shipping waybills for a batch of order rows through a late-bound print COM object and
 * records in the database whether each order was printed. The public PrintBill first groups the
 * rows by logistics number. For each order it loads the bill through the supplied data service
 * into m_dctData and builds a dictionary of print fields, using GetFieldValue, GetDetailAddress
 * and GetCustomData, which all read the shared metadata in m_dctTableInfo and m_dctClassTypeEntry.
 * It then walks each group, initialises a print task, pushes every order's fields and flushes
 * batches through the private PrintBill overload, which calls UpdatePrintInfo to set the print
 * flags. Image directories filled while building fields are collected in m_vctPicturePath and
 * emptied in the finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Threading;
using System.IO;
using System.Collections;
using Kingdee.CaiNiaoCommon;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.Win32;
using KDBarCode;

namespace Kingdee.CaiNiaoAdapter
{
    public partial class CaiNiao
    {
        /// <summary>
        /// Bill data of the order currently being built, returned by LoadBill and indexed by "Page"
        /// plus a page number. GetFieldValue, GetDataFld, GetCustomData and GetDetailAddress all
        /// read it, so they only give meaningful results inside PrintBill's second loop, between
        /// LoadBill and the reset to null.
        /// </summary>
        dynamic m_dctData;// As Dictionary
        /// <summary>
        /// Field metadata taken from oDataSrv.TableInfo. Its "Map" entry turns a field key into a
        /// column key, and each column entry carries the FPage used to pick the page in m_dctData.
        /// It must be set before any field lookup runs.
        /// </summary>
        dynamic m_dctTableInfo;// As Dictionary
        dynamic m_dctClassType;// As Dictionary
        /// <summary>
        /// Per-page metadata from oDataSrv.ClassTypeEntry. GetDataFld checks the FEntryType of a
        /// page here to decide whether that page is read by entry row or as a single header record.
        /// </summary>
        dynamic m_dctClassTypeEntry;// As Dictionary
        private string m_PropsString;

        /// <summary>
        /// Sent together with each seller ID in the SET_PRINT_IDENTITY call.
        /// </summary>
        private string m_AppKey;
        /// <summary>
        /// Registry install path read in the constructor. Image directory names are appended to it
        /// with no separator, so the stored value decides where the temp folders end up. When the
        /// value is missing it is empty, and the folders become relative to the current directory.
        /// </summary>
        string m_K3RootPath;
        /// <summary>
        /// Cache of ID/name tables keyed by table name, created lazily by GetName. It is never
        /// cleared, so each table is read once per instance and rows added later are not seen by
        /// this instance.
        /// </summary>
        Dictionary<string, DataTable> m_dctBufferData;
        /// <summary>
        /// Directories that received generated barcode, QR or shop images. DeletePictureFile
        /// deletes the files inside each one and then clears the set.
        /// </summary>
        HashSet<string> m_vctPicturePath;
        /// <summary>
        /// Loaded from the FPreviewFirstOnly profile. While it is true, only the first preview
        /// batch of this instance is shown.
        /// </summary>
        bool m_PreviewFirstOnly;
        /// <summary>
        /// Becomes true after the first PREVIEW call when m_PreviewFirstOnly is set. It is only
        /// reset in the constructor, so a reused instance with that option skips every later
        /// preview.
        /// </summary>
        bool m_HasPreviewFirst;
        /// <summary>
        /// Filled by GetPriceChangeItem and never cleared, so entries from earlier calls on the
        /// same instance remain. GetCustomData skips entry rows whose item ID is listed here for
        /// the order's shop when it sums quantities or joins per-row values.
        /// </summary>
        Dictionary<string, HashSet<string>> m_dctPriceChange; // 平台ID对应的调价商品

        /// <summary>
        /// Print COM object created at the start of each public PrintBill call and set to null in
        /// its finally block. The private PrintBill overload and the print loop issue every call on
        /// it.
        /// </summary>
        dynamic m_CNPrint;
        /// <summary>
        /// Key names looked up in the field metadata dictionaries: FFLD and FDSP pick a value out
        /// of a field's data, and the other three are checked by CheckBOSMD, IsBOSQty, IsBOSAmount
        /// and GetFieldValue.
        /// </summary>
        private const string FFLD = "FFLD";
        private const string FDSP = "FDSP";
        private const string FCtlType = "FCtlType";
        private const string FSourceType = "FSourceType";
        private const string FKeyWord = "FKeyWord";
        string m_UserName;
        string m_UserID;

        public CaiNiao()
        {
            m_AppKey = "YOUR_APP_KEY";
            m_HasPreviewFirst = false;
            m_PreviewFirstOnly = false;
            m_vctPicturePath = new HashSet<string>();
            m_dctPriceChange = new Dictionary<string, HashSet<string>>();
            // Convert.ToString turns a null result, which occurs when the registry key is absent,
            // into an empty string. A missing Path value gives the supplied empty default.
            m_K3RootPath = Convert.ToString(Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\KINGDEE\KDPRODUCT\KEE", "Path", string.Empty));
        }

        /// <summary>
        /// 菜鸟打印
        /// </summary>
        /// <param name="sDsn">数据库连接字符串</param>
        /// <param name="oDataSrv">单据的DataSrv对象</param>
        /// <param name="vctPara">要打印的订单行集合</param>
        /// <param name="bPreview">false=打印，true=预览</param>
        /// <returns>错误描述，成功时返回空字符串</returns>
        public string PrintBill(string sDsn, object oDataSrv, object vctPara, bool bPreview)
        {
            // Both guards return an error text before any COM object is created or any database
            // call is made, so no order's print state is touched.
            if (vctPara == null)
            {
                return "打印或预览失败，未获取到打印单据信息！";
            }
            if (Conversions.ToInteger(((dynamic)vctPara).Size) == 0)
            {
                return "打印或预览失败，未获取到打印单据信息！";
            }

            string sReturn = string.Empty;//用于返回错误描述
            try
            {
                // vctOrder is reused three times. First it holds every order ID with an empty
                // value, so early failures can reset them all. It is then cleared and collects the
                // orders whose custom data failed. Finally it becomes the print batch, mapping ID
                // to order number.
                Dictionary<string, string> vctOrder = new Dictionary<string, string>();

                HashSet<string> FID = new HashSet<string>();//取要打印的单据ID
                HashSet<string> FItemID = new HashSet<string>();//订单的物流类型

                // The first pass only collects IDs. Name[1] of each row serves as the bill ID
                // throughout, and repeated IDs or logistics numbers collapse in the sets and in
                // the dictionary.
                foreach (dynamic dct in (IEnumerable)vctPara)//订单行
                {
                    vctOrder[Conversions.ToString(dct.Name[1])] = "";
                    FItemID.Add(Conversions.ToString(dct["FLogisticsNumber"]));
                    FID.Add(Conversions.ToString(dct.Name[1]));
                }
                m_PropsString = sDsn;
                // Runs before the first database access below (GetPriceChangeItem, GetProfile and
                // UpdatePrintInfo through MidData), all of which rely on the connection parsed
                // here.
                MidData.ParseConnectionString(sDsn);

                try
                {
                    // If the component cannot be created, every collected order is reset to not
                    // printed, a message box is shown and the download page is opened. The method
                    // then returns an empty string, which looks like success to the caller; the
                    // finally block still runs.
                    m_CNPrint = Interaction.CreateObject("CaiNiaoPrint.CaiNiaoPrintX", "");
                }
                catch (Exception ex)
                {
                    UpdatePrintInfo(vctOrder, false);
                    sReturn = string.Empty;
                    string strURL = "http://www.taobao.com/market/cainiao/eleprint.php";
                    Interaction.MsgBox("打印或预览失败，未安装菜鸟打印组件！" + "\r\n" + "请到 " + strURL + " 下载安装", MsgBoxStyle.Information, "金蝶提示");
                    Utility.OpenURL(strURL);
                    return sReturn;
                }

                // The order IDs are joined with commas and later filtered by GetSafeIDList inside
                // the query. Any error there is swallowed, so printing continues with no
                // price-change exclusions.
                GetPriceChangeItem(string.Join(",", FID)); //加载订单中调价的商品
                FID = null;
                // Print settings keyed by logistics number. Each later lookup
                // custonSetting[logistics number] depends on every number collected above being
                // present. A null result resets all orders and stops.
                var custonSetting = Utility.GetCustomSetting(FItemID.ToList());
                if (custonSetting == null)
                {
                    UpdatePrintInfo(vctOrder, false);
                    sReturn = "打印或预览失败，未获取到打印设置信息！";
                    return sReturn;
                }

                // From here vctOrder only collects orders whose custom data could not be built, so
                // that they can be reset after the loop.
                vctOrder.Clear();
                m_UserName = GetPropertyExt("UserName", false);
                m_UserID = GetPropertyExt("UserID", false);

                string vPropertyVal = string.Empty;
                // All three metadata dictionaries are captured once per call, before the first
                // GetFieldValue, and they serve every bill loaded below.
                m_dctTableInfo = ((dynamic)oDataSrv).TableInfo;
                m_dctClassType = ((dynamic)oDataSrv).ClassType;
                m_dctClassTypeEntry = ((dynamic)oDataSrv).ClassTypeEntry;
                //提示信息显示组件
                dynamic oDispBuiler = Interaction.CreateObject("K3Displayer.DispBuilder", "");
                oDispBuiler.Cols = 1;
                oDispBuiler.Row = 0;
                oDispBuiler.Titles = "提示信息|";
                oDispBuiler.SetColWidth((1), (7000));//设置1列的宽度

                //先遍历生成打印内容
                long iFailedCount = 0;
                // Groups built rows by logistics number; each value is a List of row dictionaries,
                // read back as vctData. dctNotePrint keeps the FNotePrintName of the first row
                // seen for each logistics number, and that name is later preferred as the printer.
                Dictionary<string, dynamic> dctPrinterSetting = new Dictionary<string, dynamic>();
                Dictionary<string, string> dctNotePrint = new Dictionary<string, string>();

                Dictionary<string, dynamic> dctRow;
                Dictionary<string, object> dctCustom;
                List<Dictionary<string, dynamic>> vctData;
                CustomSetting dctPrinterConfig;

                // Second pass: loads each bill and turns it into one dictionary of print fields.
                // Rows keep their input order within each group.
                foreach (dynamic itemData in (IEnumerable)vctPara)
                {
                    vPropertyVal = Conversions.ToString(itemData["FLogisticsNumber"]);
                    if (!dctNotePrint.ContainsKey(vPropertyVal))
                        dctNotePrint[vPropertyVal] = Conversions.ToString(itemData["FNotePrintName"]);
                    if (!dctPrinterSetting.ContainsKey(vPropertyVal))
                        dctPrinterSetting[vPropertyVal] = new List<Dictionary<string, dynamic>>();
                    vctData = dctPrinterSetting[vPropertyVal];
                    //获取主单数据
                    m_dctData = ((dynamic)oDataSrv).LoadBill(itemData.Name[1]);
                    //每一行单据内容
                    dctRow = new Dictionary<string, dynamic>();
                    //单据内码
                    dctRow["FID"] = itemData.Name[1];
                    //单据编码
                    dctRow["FOrderID"] = itemData["FOrderID"];
                    //卖家ID
                    dctRow["SellerID"] = GetFieldValue("FCNSellerID", 0, true);
                    //电子面单配置
                    dctRow["PrintConfig"] = GetFieldValue("FCNPrintConfig", 0, true);
                    // Settings of the row's logistics number. They decide the logo flags, the
                    // product name, ProgramData and the custom keys and images loaded below.
                    dctPrinterConfig = custonSetting[vPropertyVal];
                    //物流单LOGO在上 =0:打印，=1：不打印
                    dctRow["ali_waybill_cp_logo_up"] = System.Convert.ToInt32(dctPrinterConfig.PrintLogo ? 0 : 1);
                    //物流单LOGO在下 =0:打印，=1：不打印
                    dctRow["ali_waybill_cp_logo_down"] = System.Convert.ToInt32(dctPrinterConfig.PrintLogo ? 0 : 1);
                    //产品类型
                    dctRow["ali_waybill_product_type"] = dctPrinterConfig.ProductName;
                    //目的地
                    dctRow["ali_waybill_short_address"] = GetFieldValue("FShort_Address", 0, true);
                    //集包地
                    dctRow["ali_waybill_package_center_name"] = GetFieldValue("FPackage_center_name", 0, true);
                    //集包地代码
                    dctRow["ali_waybill_package_center_code"] = GetFieldValue("FPackage_center_code", 0, true);
                    //寄件人信息，姓名
                    dctRow["ali_waybill_send_name"] = GetFieldValue("FSender", 0, true);
                    //寄件人信息，电话
                    dctRow["ali_waybill_send_phone"] = GetFieldValue("FSenderTelphone", 0, true);
                    //寄件人信息，地址
                    dctRow["ali_waybill_shipping_address"] = GetDetailAddress("FSenderAddress");
                    //收件人信息，姓名
                    dctRow["ali_waybill_consignee_name"] = GetFieldValue("FConsignee", 0, true);
                    //收件人信息，电话
                    dctRow["ali_waybill_consignee_phone"] = GetFieldValue("FTelephone", 0, true) + "  " + GetFieldValue("FMobile", 0, true);
                    //收件人信息，地址
                    dctRow["ali_waybill_consignee_address"] = GetDetailAddress("FDeliveryProvince", "FDeliveryCity", "FDeliveryDistrict", "FDeliveryAddress");
                    //物流单号
                    dctRow["ali_waybill_waybill_code"] = GetFieldValue("FLogisticsOrder", 0, true);
                    //物流网点名称
                    dctRow["ali_waybill_shipping_branch_name"] = GetFieldValue("FShippingBranchName", 0, true);
                    //物流网点代码
                    dctRow["ali_waybill_shipping_branch_code"] = GetFieldValue("FShippingBranchCode", 0, true);
                    //订单寄件市,邮政特有的
                    if ((Strings.UCase(vPropertyVal) == "POST"))
                    {
                        dctRow["ali_waybill_shipping_address_city"] = GetFieldValue("FSendCity", 0, true);
                    }
                    // Custom area text and images are loaded only when ProgramData is set. The
                    // print loop checks the same condition before it pushes these values.
                    if (!string.IsNullOrEmpty(dctPrinterConfig.ProgramData))
                    {
                        //有打印请求参数时，增加到dctRow里面
                        dctRow["ProgramData"] = dctPrinterConfig.ProgramData;
                        //获取自定义区数据
                        string strCustomKey = string.Join(",", dctPrinterConfig.CustomKeys);
                        if (!string.IsNullOrEmpty(strCustomKey))
                        {
                            //有自定义区，就加载自定义区数据到dctRow
                            dctCustom = new Dictionary<string, object>();
                            dctRow["LogisticsCustomKey"] = dctCustom;
                            // On failure the order goes into the reset list, the error text from
                            // GetCustomData (returned through sReturn) is shown, and continue
                            // skips vctData.Add, so the order is never sent to the printer.
                            if (!GetCustomData(ref dctCustom, strCustomKey, dctPrinterConfig.BarCodeType, dctPrinterConfig.WebOrderBarCodeType, ref sReturn))
                            {
                                vctOrder.Add(Conversions.ToString(itemData.Name[1]), "");
                                iFailedCount += 1;
                                oDispBuiler.Add(string.Format("订单[{0}]加载自定义区数据失败，{1}|", dctRow["FOrderID"], sReturn));
                                continue;
                            }
                        }
                        //获取自定义区图片
                        strCustomKey = string.Join(",", dctPrinterConfig.CustomImages);
                        if (!string.IsNullOrEmpty(strCustomKey))
                        {
                            //有自定义区，就加载自定义区数据到dctRow
                            dctCustom = new Dictionary<string, object>();
                            dctRow["LogisticsCustomImage"] = dctCustom;
                            if (!GetCustomData(ref dctCustom, strCustomKey, dctPrinterConfig.BarCodeType, dctPrinterConfig.WebOrderBarCodeType, ref sReturn))
                            {
                                vctOrder.Add(Conversions.ToString(itemData.Name[1]), "");
                                iFailedCount += 1;
                                oDispBuiler.Add(string.Format("订单[{0}]加载自定义区数据失败，{1}|", dctRow["FOrderID"], sReturn));
                                continue;
                            }
                        }
                    }
                    // Cleared once the row is built. An order skipped by continue leaves it set
                    // until the next LoadBill replaces it.
                    m_dctData = null;
                    //加入打印队列
                    vctData.Add(dctRow);
                }
                // Orders that failed while their fields were built are reset to not printed in one
                // UpdatePrintInfo call.
                if (vctOrder.Count > 0)
                {
                    UpdatePrintInfo(vctOrder, false);
                }
                vctOrder.Clear();
                //根据缓存参数一次打印的订单数缺省为10
                vPropertyVal = GetProfile("CaiNiao", "FPrintPageCount");
                // Batch size, with a default of 10 when the profile is empty. A non-numeric value
                // throws and ends the whole call with the exception text. A value of 0 flushes
                // after every order, because the count check below is always met.
                long iPagCount = string.IsNullOrEmpty(vPropertyVal) ? 10 : Convert.ToInt32(vPropertyVal);
                vPropertyVal = string.Empty;
                //优先打印第一页
                vPropertyVal = string.Empty;
                vPropertyVal = GetProfile("CaiNiao", "FPreviewFirstOnly");
                //1打勾时优先打印第一页
                m_PreviewFirstOnly = System.Convert.ToBoolean(Interaction.IIf(string.IsNullOrEmpty(vPropertyVal), false, vPropertyVal == "1"));
                vPropertyVal = string.Empty;
                // dctPrinterItem is declared outside the group loop. A seller ID whose identity
                // has been sent is therefore not sent again, either for later groups or after a
                // flush re-initialises the task. dctPrinterJoined records whether a named printer
                // was selected for a group, and its negation becomes bShowPrinter.
                Dictionary<string, bool> dctPrinterItem = new Dictionary<string, bool>();
                Dictionary<string, bool> dctPrinterJoined = new Dictionary<string, bool>();
                foreach (var oVar in dctPrinterSetting)
                {
                    vPropertyVal = oVar.Key;
                    vctData = oVar.Value;
                    dctPrinterConfig = custonSetting[vPropertyVal];
                    PrinterSetting vPrinter = dctPrinterConfig.Printer;
                    // Each margin or size is the configured number followed by its unit, for
                    // example a Top of 5 with unit mm gives "5mm".
                    string sTop = string.Format("{0}{1}", vPrinter.Top, vPrinter.TopUnit);
                    string sLeft = string.Format("{0}{1}", vPrinter.Left, vPrinter.LeftUnit);
                    string sWidth = string.Format("{0}{1}", vPrinter.Width, vPrinter.WidthUnit);
                    string sHeight = string.Format("{0}{1}", vPrinter.Height, vPrinter.HeightUnit);
                    // The time of day down to milliseconds is appended, so that task names of
                    // successive groups and batches differ.
                    string sTaskName = string.Format("{0}{1}", "金蝶KIS菜鸟电子面单打印任务", DateTime.Now.ToString("HHmmssfff"));
                    m_CNPrint.PRINT_INITA(sTop, sLeft, sWidth, sHeight, sTaskName);
                    if (!dctPrinterJoined.ContainsKey(vPropertyVal))
                    {
                        dctPrinterJoined[vPropertyVal] = false;
                    }
                    // A printer is chosen only when printing. The group's note printer name is
                    // used first, then the configured printer name. A successful
                    // SET_PRINTER_INDEXA marks the group as joined, so batches print without the
                    // printer dialog.
                    if (!bPreview)
                    {
                        sReturn = dctNotePrint[vPropertyVal];
                        if (string.IsNullOrWhiteSpace(sReturn) & dctPrinterConfig.Printer != null)
                        {
                            sReturn = dctPrinterConfig.Printer.PrinterName;
                        }
                        if (!string.IsNullOrEmpty(sReturn))
                        {
                            //如果有配置打印机，则使用，设置成功后加入到打印机集合中
                            if (Conversions.ToBoolean(m_CNPrint.SET_PRINTER_INDEXA(sReturn))) dctPrinterJoined[vPropertyVal] = true;
                        }
                    }
                    // sReturn is cleared of the printer name and from here holds only the error
                    // text of each batch.
                    sReturn = string.Empty;
                    foreach (var itemData in vctData)
                    {
                        string sProgramData = string.Empty;
                        string sSellerID = Conversions.ToString(itemData["SellerID"]);
                        // The identity string combines m_AppKey with the seller ID and is sent the
                        // first time each seller ID appears in this call.
                        if (!dctPrinterItem.ContainsKey(sSellerID))
                        {
                            //一个卖家ID只设置一次身份
                            dctPrinterItem[sSellerID] = true;
                            m_CNPrint.SET_PRINT_IDENTITY("AppKey=" + m_AppKey + "&Seller_ID=" + sSellerID);
                        }
                        //设置打印模式：物流类型和电子面单配置
                        m_CNPrint.SET_PRINT_MODE("CAINIAOPRINT_MODE", String.Format("CP_CODE={0}&CONFIG={1}", vPropertyVal, itemData["PrintConfig"]));
                        //有ProgramData时加入打印数据
                        if (itemData.ContainsKey("ProgramData"))
                        {
                            sProgramData = Conversions.ToString(itemData["ProgramData"]);
                            m_CNPrint.ADD_PRINT_DATA("ProgramData", sProgramData);
                        }
                        // The 0 or 1 stored for the logo becomes the PreviewOnly style of the two
                        // logo items.
                        m_CNPrint.SET_PRINT_STYLEA("ali_waybill_cp_logo_up", "PreviewOnly", itemData["ali_waybill_cp_logo_up"]);
                        m_CNPrint.SET_PRINT_STYLEA("ali_waybill_cp_logo_down", "PreviewOnly", itemData["ali_waybill_cp_logo_down"]);
                        //产品类型
                        m_CNPrint.SET_PRINT_CONTENT("ali_waybill_product_type", itemData["ali_waybill_product_type"]);
                        //目的地
                        m_CNPrint.SET_PRINT_CONTENT("ali_waybill_short_address", itemData["ali_waybill_short_address"]);
                        //集包地
                        m_CNPrint.SET_PRINT_CONTENT("ali_waybill_package_center_name", itemData["ali_waybill_package_center_name"]);
                        //集包地代码
                        m_CNPrint.SET_PRINT_CONTENT("ali_waybill_package_center_code", itemData["ali_waybill_package_center_code"]);
                        //寄件人信息，姓名
                        m_CNPrint.SET_PRINT_CONTENT("ali_waybill_send_name", itemData["ali_waybill_send_name"]);
                        //寄件人信息，电话
                        m_CNPrint.SET_PRINT_CONTENT("ali_waybill_send_phone", itemData["ali_waybill_send_phone"]);
                        //寄件人信息，地址
                        m_CNPrint.SET_PRINT_CONTENT("ali_waybill_shipping_address", itemData["ali_waybill_shipping_address"]);
                        //收件人信息，姓名
                        m_CNPrint.SET_PRINT_CONTENT("ali_waybill_consignee_name", itemData["ali_waybill_consignee_name"]);
                        //收件人信息，电话
                        m_CNPrint.SET_PRINT_CONTENT("ali_waybill_consignee_phone", itemData["ali_waybill_consignee_phone"]);
                        //收件人信息，地址
                        m_CNPrint.SET_PRINT_CONTENT("ali_waybill_consignee_address", itemData["ali_waybill_consignee_address"]);
                        //物流单号
                        m_CNPrint.SET_PRINT_CONTENT("ali_waybill_waybill_code", itemData["ali_waybill_waybill_code"]);
                        //物流网点名称
                        m_CNPrint.SET_PRINT_CONTENT("ali_waybill_shipping_branch_name", itemData["ali_waybill_shipping_branch_name"]);
                        //物流网点代码
                        m_CNPrint.SET_PRINT_CONTENT("ali_waybill_shipping_branch_code", itemData["ali_waybill_shipping_branch_code"]);

                        //中通要求必须打印：ali_waybill_ext_send_date发货日期
                        if ((Strings.UCase(vPropertyVal) == "ZTO"))
                        {
                            // The send date is printed only for the ZTO logistics number (compared
                            // upper-cased) and is always today's date in yyyy-MM-dd form.
                            m_CNPrint.SET_PRINT_CONTENT("ali_waybill_ext_send_date", Strings.Format(DateTime.Now, "yyyy-MM-dd"));
                        }
                        //邮政打印寄件市
                        if ((Strings.UCase(vPropertyVal) == "POST"))
                        {
                            m_CNPrint.SET_PRINT_CONTENT("ali_waybill_shipping_address_city", itemData["ali_waybill_shipping_address_city"]);
                        }
                        //自定义区数据
                        if (!string.IsNullOrEmpty(sProgramData))
                        {
                            //自定义文本
                            if (itemData.ContainsKey("LogisticsCustomKey"))
                            {
                                var vctTemp = itemData["LogisticsCustomKey"];
                                if (!(vctTemp == null))
                                {
                                    // Each custom key is sent as an item name with its value. For
                                    // picture keys the value is a generated file path, or empty
                                    // when generation failed.
                                    foreach (dynamic oVal in vctTemp)
                                    {
                                        m_CNPrint.SET_PRINT_CONTENT(oVal.Key, oVal.Value);
                                    }
                                }
                            }
                            //自定义图片
                            if (itemData.ContainsKey("LogisticsCustomImage"))
                            {
                                var vctTemp = itemData["LogisticsCustomImage"];
                                if (!(vctTemp == null))
                                {
                                    foreach (dynamic oVal in vctTemp)
                                    {
                                        m_CNPrint.SET_PRINT_CONTENT(oVal.Key, oVal.Value);
                                    }
                                }
                            }
                        }

                        //记录发送过的单据，后续更新发送状态
                        vctOrder.Add(Conversions.ToString(itemData["FID"]), Conversions.ToString(itemData["FOrderID"]));
                        //打印队列数据超出缓存时一次性打印
                        if (vctOrder.Count >= iPagCount)
                        {
                            // A group with no joined printer gets the printer dialog (PRINTA);
                            // otherwise PRINT uses the selected printer.
                            sReturn = PrintBill(ref vctOrder, bPreview, !dctPrinterJoined[vPropertyVal]);
                            if (!string.IsNullOrEmpty(sReturn))
                            {
                                // Resets the batch to not printed. This matters when the component
                                // call threw before the overload reached its own UpdatePrintInfo.
                                UpdatePrintInfo(vctOrder, false);
                                iFailedCount += 1;
                                oDispBuiler.Add(sReturn + "|");
                            }
                            vctOrder.Clear();
                            //打印一次后重新初始化打印任务
                            sTaskName = String.Format("{0}{1}", "金蝶KIS菜鸟电子面单打印任务", DateTime.Now.ToString("HHmmssfff"));
                            // After a flush the task is rebuilt with the same geometry and the
                            // printer is selected again, because PRINT_INITA starts a new task.
                            // Seller identities are not re-sent here.
                            m_CNPrint.PRINT_INITA(sTop, sLeft, sWidth, sHeight, sTaskName);
                            if (!bPreview)
                            {
                                sReturn = dctNotePrint[vPropertyVal];
                                if (string.IsNullOrWhiteSpace(sReturn) & dctPrinterConfig.Printer != null)
                                {
                                    sReturn = dctPrinterConfig.Printer.PrinterName;
                                }
                                if (!string.IsNullOrEmpty(sReturn))
                                {
                                    //如果有配置打印机，则使用，设置成功后加入到打印机集合中
                                    if (Conversions.ToBoolean(m_CNPrint.SET_PRINTER_INDEXA(sReturn))) dctPrinterJoined[vPropertyVal] = true;
                                }
                            }
                        }
                        //每个订单换一页
                        if (vctData.Count > 1)
                        {
                            m_CNPrint.NEWPAGEA();
                        }
                    }

                    // Prints what remains of the group. An empty queue returns an empty string
                    // without touching the component or the database.
                    sReturn = PrintBill(ref vctOrder, bPreview, !dctPrinterJoined[vPropertyVal]);
                    if (!string.IsNullOrEmpty(sReturn))
                    {
                        UpdatePrintInfo(vctOrder, false);
                        iFailedCount += 1;
                        oDispBuiler.Add(sReturn + "|");
                    }
                    vctOrder.Clear();

                    //解决不能连续调用打印组件的报错问题
                    Thread.Sleep(10);
                    Application.DoEvents();
                }
                // Per-order failures are reported only through this grid; the method still returns
                // an empty string afterwards.
                if (iFailedCount > 0)
                {
                    oDispBuiler.Show(1);
                }
                sReturn = string.Empty;
            }
            catch (Exception ex)
            {
                // Any unexpected error ends the whole call. Batches already printed keep the state
                // written for them.
                sReturn = ex.Message;
            }
            finally
            {
                //删除图片
                DeletePictureFile();
                m_CNPrint = null;
            }
            return sReturn;
        }

        /// <summary>
        /// 批量打印
        /// </summary>
        /// <param name="dctOrder">订单头集合：ID和编码对应</param>
        /// <param name="bPreview">是否预览</param>
        /// <param name="bShowPrinter">是否弹出打印机选择</param>
        /// <returns>string:返回错误信息，如果成功则返回空字符串</returns>
        /// <remarks>dctOrder --> key:订单ID,value:订单编码</remarks>
        private string PrintBill(ref Dictionary<string, string> dctOrder, bool bPreview, bool bShowPrinter)
        {
            // Prints or previews the task already filled on m_CNPrint and then writes the outcome
            // of the batch to the database. Errors are returned as text that names the order
            // numbers, not thrown.
            string sReturn = string.Empty;
            string vMsg = string.Empty;

            int iResult = 0;
            try
            {
                // An empty batch returns an empty string without any component or database call.
                if (dctOrder.Count > 0)
                {
                    // Order numbers, such as "SO001,SO002", are joined here so that an error
                    // message can name the orders of the batch.
                    vMsg += string.Join(",", dctOrder.Values);
                    if (bPreview)//预览
                    {
                        // With first-page-only preview, only the first batch of this instance
                        // calls PREVIEW. Later batches keep an iResult of 0 and are therefore
                        // marked not printed.
                        if (m_PreviewFirstOnly)
                        {
                            if (!m_HasPreviewFirst)
                            {
                                iResult = Conversions.ToInteger(m_CNPrint.PREVIEW());
                                m_HasPreviewFirst = true;
                            }
                        }
                        else
                        {
                            iResult = Conversions.ToInteger(m_CNPrint.PREVIEW());
                        }
                    }
                    else//打印
                    {
                        bool bPrintOk = false;
                        // bShowPrinter is true when no named printer was selected. PRINTA is then
                        // used; otherwise PRINT goes to the selected printer.
                        if (bShowPrinter)
                        {
                            bPrintOk = Conversions.ToBoolean(m_CNPrint.PRINTA());
                        }
                        else
                        {
                            bPrintOk = Conversions.ToBoolean(m_CNPrint.PRINT());
                        }
                        iResult = Convert.ToInt32(Interaction.IIf(bPrintOk, 1, 0)); //是否打印成功
                    }
                    // A positive result marks the batch printed and increments its print count,
                    // and this also applies to a successful preview. Any other result resets the
                    // flag. An exception here is caught below and returned as text.
                    UpdatePrintInfo(dctOrder, iResult > 0);
                }
                sReturn = string.Empty;
            }
            catch (Exception ex)
            {
                sReturn = string.Format("订单[{0}]{1}失败，{2}", vMsg, Interaction.IIf(bPreview, "预览", "打印"), ex.Message);
            }
            return sReturn;

        }
        /// <summary>
        /// 修改订单是否已打印
        /// </summary>
        /// <param name="dctOrder">订单头集合：ID和编码对应</param>
        /// <param name="bPrinted">是否已打印</param>
        private void UpdatePrintInfo(Dictionary<string, string> dctOrder, bool bPrinted = true)
        {
            // Does nothing for null or empty input, so callers may pass a batch without checking
            // it.
            if (dctOrder == null)
            {
                return;
            }
            if (dctOrder.Count == 0)
            {
                return;
            }
            // The GUID in N format (32 hex digits, no hyphens) gives each call its own table name,
            // for example PrintOrderInfo followed by those digits.
            Guid guid = Guid.NewGuid();
            string TempName = "PrintOrderInfo{0}";
            DataTable dt = new DataTable(string.Format(TempName, guid.ToString("N")));
            // FID is typed Int32, so a non-numeric order ID key throws from Rows.Add before the
            // connection is opened, and the exception reaches the caller.
            dt.Columns.Add("FID", typeof(System.Int32));
            foreach (var key in dctOrder.Keys)
            {
                dt.Rows.Add(key);
            }
            SqlCommand cmd;
            //先建临时表，再把数据批量插入临时表，再做更新
            string sTmpTable = "IF OBJECT_ID(N'tempdb..#{0}', N'U') IS NOT NULL DROP TABLE #{0}\r\n";
            sTmpTable += "CREATE TABLE #{0} (FID INT)";

            //更新订单打印状态
            string sUpdate;
            // Printed orders get the flag set, the count increased by one, the user and the update
            // time. Unprinted orders only get the flag cleared and the time updated, and their
            // count stays the same.
            if (bPrinted)
            {
                sUpdate = "UPDATE t1 SET t1.FIsPrintExpress=1,t1.FPrintExpressCount=t1.FPrintExpressCount+1,\r\n";
                sUpdate += "FPrintExpressUserID=@UserID,FUpdateTime=GETDATE()" + "\r\n";
                sUpdate += "FROM IC_PrintOrderInfo t1 INNER JOIN #{0} t2 ON t1.FID=t2.FID";
            }
            else
            {
                sUpdate = "UPDATE t1 SET t1.FIsPrintExpress=0,FUpdateTime=GETDATE()\r\n";
                sUpdate += "FROM IC_PrintOrderInfo t1 INNER JOIN #{0} t2 ON t1.FID=t2.FID";
            }

            // The connection string comes from MidData. Disposing the connection at the end of the
            // using block also drops the temp table.
            using (SqlConnection cnn = new SqlConnection(MidData.GetSqlConnection()))
            {
                if (cnn.State == ConnectionState.Closed)
                {
                    cnn.Open();
                }

                using (SqlTransaction tran = cnn.BeginTransaction())
                {
                    try
                    {
                        cmd = new SqlCommand();
                        // The same command object runs both statements within the transaction and
                        // allows 120 seconds each.
                        cmd.CommandTimeout = 120;
                        cmd.Transaction = tran;
                        cmd.Connection = cnn;
                        cmd.CommandText = string.Format(sTmpTable, dt.TableName);
                        cmd.ExecuteNonQuery();
                        //批量插入数据
                        InsertData(cnn, tran, dt);

                        cmd.CommandText = string.Format(sUpdate, dt.TableName);
                        // Added only before the update. The unprinted SQL does not reference
                        // @UserID, and a null user ID is sent as an empty string.
                        cmd.Parameters.AddWithValue("@UserID", m_UserID ?? string.Empty);
                        cmd.ExecuteNonQuery();
                        cmd.Dispose();
                        dt.Dispose();
                        // Commits only after the temp table, the bulk copy and the update have all
                        // succeeded. Any failure rolls back and rethrows to the caller.
                        tran.Commit();
                    }
                    catch (Exception ex)
                    {
                        dt.Dispose();
                        dt = null;
                        cmd = null;
                        tran.Rollback();
                        throw ex;
                    }
                }
            }
        }
        /// <summary>
        /// 批量插入
        /// </summary>
        /// <param name="cnn">数据库连接</param>
        /// <param name="tran">事务对象</param>
        /// <param name="dt">数据集ID列表集合</param>
        /// <remarks></remarks>
        private void InsertData(SqlConnection cnn, SqlTransaction tran, DataTable dt)
        {
            // Copies the ID table into the temp table created by UpdatePrintInfo, which is why it
            // needs the same connection and transaction. The destination name adds "#" to the
            // DataTable name, and the copy allows 300 seconds.
            SqlBulkCopy sc = new SqlBulkCopy(cnn, SqlBulkCopyOptions.CheckConstraints, tran);
            sc.DestinationTableName = "#" + dt.TableName;
            sc.BulkCopyTimeout = 300;
            sc.NotifyAfter = 100;
            sc.WriteToServer(dt);
        }
        /// <summary>
        /// 获取订单涨价的商品编码
        /// </summary>
        /// <param name="strFID"></param>
        /// <remarks>把FID加到SQL中使用IN语句进行查询</remarks>
        private void GetPriceChangeItem(string strFID)
        {
            // Loads into m_dctPriceChange the items of the given orders that their shop's goods
            // mapping flags with FIsPriceChange = 1, matching items by number and by shop. READ
            // UNCOMMITTED keeps the read from waiting on locks.
            StringBuilder sb = new StringBuilder();
            try
            {
                string key;

                sb.AppendLine("SET NOCOUNT ON");
                sb.AppendLine("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
                sb.AppendLine("SELECT b.FWebShopID, a.FItemID ");
                sb.AppendLine("FROM    IC_Web2ErpOrdersEntry a");
                sb.AppendLine("        INNER JOIN IC_Web2ErpOrders b ON a.FID = b.FID");
                sb.AppendLine("        INNER JOIN t_ICItem c ON a.FItemID = c.FItemID");
                sb.AppendLine("        INNER JOIN IC_GoodsToMateriel d ON c.FNumber = d.FMaterielCode AND b.FWebShopID = d.FWebShopID");
                // The IDs are filtered by GetSafeIDList first. If none survive, the IN list is
                // empty, the query fails, and the empty catch leaves the map unchanged.
                sb.AppendFormat("WHERE   b.FID IN ({0}) AND d.FIsPriceChange = 1", GetSafeIDList(strFID)).AppendLine();
                sb.AppendLine("SET NOCOUNT OFF");
                DataTable vct = MidData.ExecuteDt(sb.ToString());
                // Results are grouped by shop ID, and the HashSet drops item IDs repeated across
                // orders or entry rows.
                foreach (DataRow dr in vct.Rows)
                {
                    key = Convert.ToString(dr["FWebShopID"]);
                    if (!m_dctPriceChange.ContainsKey(key))
                    {
                        m_dctPriceChange[key] = new HashSet<string>();
                    }
                    m_dctPriceChange[key].Add(Convert.ToString(dr["FItemID"]));
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// 只保留逗号分隔的ID列表中的数字ID
        /// </summary>
        /// <param name="strFID"></param>
        /// <returns></returns>
        private static string GetSafeIDList(string strFID)
        {
            // Keeps only entries that parse as long after trimming, rewritten in their parsed
            // form. For example " 12, x,0034" gives "12,34", and input with no numbers gives an
            // empty string.
            List<string> vctID = new List<string>();
            long lID;
            foreach (string sID in Strings.Split(strFID, ","))
            {
                if (long.TryParse(Strings.Trim(sID), out lID))
                {
                    vctID.Add(lID.ToString());
                }
            }
            return string.Join(",", vctID);
        }
        /// <summary>
        /// 删除生成的图片文件
        /// </summary>
        /// <remarks>GetQRCodePicture,GetNewBarCodePicture,GetWebshopPicture方法生成的图片，打印后需要删除</remarks>
        private void DeletePictureFile()
        {
            // Deletes every file directly inside each recorded directory, including files left
            // there by earlier runs for the same user. The directories themselves remain.
            foreach (var strDir in m_vctPicturePath)
            {
                string[] arAllFiles = Directory.GetFiles(strDir);
                for (int i = 0; i <= arAllFiles.Length - 1; i++)
                {
                    string strFile = arAllFiles[i];
                    File.Delete(strFile);
                }
            }
            m_vctPicturePath.Clear();
        }
        /// <summary>
        /// 获取平台二维码/LOGO图片
        /// </summary>
        /// <returns></returns>
        private string GetWebshopPicture(string sWebshopID, int iType)
        {
            // Type 2 selects the LOGO folder and type 1 the QR folder; any other type, or an empty
            // shop ID, returns an empty path. The folder is registered for cleanup before the
            // image is extracted, and any error returns an empty path.
            try
            {
                string sPath = string.Empty;

                //图片保存的目录
                if (Strings.Len(sWebshopID) > 0)
                {
                    if (iType == 2) { sPath = m_K3RootPath + "WebshopLOGO" + m_UserID + "\\"; }
                    else if (iType == 1) { sPath = m_K3RootPath + "WebshopQRCode" + m_UserID + "\\"; }

                    if (!string.IsNullOrEmpty(sPath))
                    {
                        m_vctPicturePath.Add(sPath);
                        sPath = GetWebshopPicture(sWebshopID, iType, sPath);
                    }
                }

                return sPath;
            }
            catch (Exception ex)
            {
                string sPath = string.Empty;
                return sPath;
            }
        }
        /// <summary>
        /// 根据平台ID读取数据库中的二维码/logo信息，然后生成到指定路径下，返回路径
        /// </summary>
        /// <param name="strWebShopID"></param>
        /// <param name="iType"></param>
        /// <param name="strTempPath"></param>
        /// <returns></returns>
        private string GetWebshopPicture(string strWebShopID, int iType, string strTempPath)
        {
            try
            {
                string strFileName = string.Empty;
                // Quotes in the shop ID are doubled for the literal. The stored blob is written to
                // its file name, unpacked to a "Tmp_" copy, and the packed file is deleted. Only
                // the first row is used, and no row gives an empty path.
                DataTable vct = MidData.ExecuteDt(string.Format("SELECT FFileName,FData FROM IC_WebShopAccessory WHERE FType = {0} AND FWebshopID = '{1}'", iType, Strings.Replace(strWebShopID, "'", "''")));
                if (!Directory.Exists(strTempPath))
                {
                    Directory.CreateDirectory(strTempPath);
                }
                if ((vct != null))
                {
                    if ((vct.Rows.Count > 0))
                    {
                        byte[] Pixel;
                        Pixel = (byte[])vct.Rows[0]["FData"];
                        string sName = Conversions.ToString(vct.Rows[0]["FFileName"]);
                        string strFullName = strTempPath + sName;
                        strFileName = strTempPath + "Tmp_" + sName;
                        using (FileStream fp = new FileStream(strFullName, FileMode.OpenOrCreate))
                        {
                            fp.Write(Pixel, 0, Pixel.Length);
                            // The stream is closed before DeCompress reads the file. The later
                            // Dispose from the using block has no further effect.
                            fp.Dispose();
                            //解压生成文件
                            dynamic Zip = Interaction.CreateObject("KDZIP.ZIP", "");
                            Zip.DeCompress(strFullName, strFileName);
                            File.Delete(strFullName);
                        }
                    }
                    vct.Dispose();
                }
                return strFileName;

            }
            catch (Exception ex)
            {
                string strFileName = string.Empty;
                return strFileName;
            }
        }
        /// <summary>
        /// 获取二维码图片
        /// </summary>
        /// <param name="sBarCode"></param>
        /// <param name="BarCodeType"></param>
        /// <returns></returns>
        private string GetQRCodePicture(string sBarCode, Enu_BarType BarCodeType)
        {
            // Each barcode kind has its own QR folder with the user ID appended, so a root R and
            // user ID 16 give R + "QROrderIDBarCode16". Kinds without a case, such as the
            // logistics kind, return an empty path, as does any exception.
            try
            {
                string sPath = string.Empty;

                //图片保存的目录
                switch (BarCodeType)
                {
                    case Enu_BarType.Enu_BarType_FUniqueCode:
                        sPath = m_K3RootPath + "QRUniqueCodeBarCode";
                        break;
                    case Enu_BarType.Enu_BarType_FOrderID:
                        sPath = m_K3RootPath + "QROrderIDBarCode";
                        break;
                    case Enu_BarType.Enu_BarType_FSiteOrderID:
                        sPath = m_K3RootPath + "QRSiteOrderIDBarCode";
                        break;
                    case Enu_BarType.Enu_BarType_Others:
                        sPath = m_K3RootPath + "QRBarCode";
                        break;
                }

                if (!string.IsNullOrEmpty(sPath))
                {
                    sPath += m_UserID;
                    m_vctPicturePath.Add(sPath);
                    var vQRCode = new CodeBar128();
                    string strResult = vQRCode.GetQRCODEBitmpPath(sBarCode, sPath, "", false);
                    vQRCode = null;
                    return strResult;
                }

                return string.Empty;
            }
            catch (Exception ex)
            {
                string sPath = string.Empty;
                return sPath;
            }

        }
        /// <summary>
        /// 获取条码存放路径
        /// </summary>
        /// <param name="sBarCode"></param>
        /// <param name="strBarCodeType">物流单条码类型</param>
        /// <param name="strWebOrderBarCodeType">订单条码类型</param>
        /// <param name="BarCodeType"></param>
        /// <returns></returns>
        private string GetNewBarCodePicture(string sBarCode, string strBarCodeType, string strWebOrderBarCodeType, Enu_BarType BarCodeType)
        {
            // Chooses a folder per barcode kind and a code set number passed to GetBitmpPath.
            // 128A, 128B and 128C (compared upper-cased) map to 1, 2 and 3, and blank or other
            // text maps to 2, so "128c" gives 3. The logistics kind reads strBarCodeType, the
            // three order kinds read strWebOrderBarCodeType, and Others is fixed at 2.
            long iBaseType = 0;
            CodeBar128 bar128;
            string strResult;
            try
            {
                strResult = string.Empty;
                string sPath = string.Empty;

                switch (BarCodeType)
                {
                    case Enu_BarType.Enu_BarType_FLogistics:
                        sPath = m_K3RootPath + "LogisticsBarCode";
                        if (string.IsNullOrWhiteSpace(strBarCodeType))
                        {
                            iBaseType = 2;
                        }
                        else
                        {
                            switch (Strings.UCase(strBarCodeType))
                            {
                                case "128A":
                                    iBaseType = 1;
                                    break;
                                case "128B":
                                    iBaseType = 2;
                                    break;
                                case "128C":
                                    iBaseType = 3;
                                    break;
                                default:
                                    iBaseType = 2;
                                    break;
                            }
                        }
                        break;
                    case Enu_BarType.Enu_BarType_FUniqueCode:
                        sPath = m_K3RootPath + "UniqueCodeBarCode";
                        if (string.IsNullOrWhiteSpace(strWebOrderBarCodeType))
                        {
                            iBaseType = 2;
                        }
                        else
                        {
                            switch (Strings.UCase(strWebOrderBarCodeType))
                            {
                                case "128A":
                                    iBaseType = 1;
                                    break;
                                case "128B":
                                    iBaseType = 2;
                                    break;
                                case "128C":
                                    iBaseType = 3;
                                    break;
                                default:
                                    iBaseType = 2;
                                    break;
                            }
                        }
                        break;
                    case Enu_BarType.Enu_BarType_FOrderID:
                        sPath = m_K3RootPath + "OrderIDBarCode";
                        if (string.IsNullOrWhiteSpace(strWebOrderBarCodeType))
                        {
                            iBaseType = 2;
                        }
                        else
                        {
                            switch (Strings.UCase(strWebOrderBarCodeType))
                            {
                                case "128A":
                                    iBaseType = 1;
                                    break;
                                case "128B":
                                    iBaseType = 2;
                                    break;
                                case "128C":
                                    iBaseType = 3;
                                    break;
                                default:
                                    iBaseType = 2;
                                    break;
                            }
                        }
                        break;
                    case Enu_BarType.Enu_BarType_FSiteOrderID:
                        sPath = m_K3RootPath + "SiteOrderIDBarCode";
                        if (string.IsNullOrWhiteSpace(strWebOrderBarCodeType))
                        {
                            iBaseType = 2;
                        }
                        else
                        {
                            switch (Strings.UCase(strWebOrderBarCodeType))
                            {
                                case "128A":
                                    iBaseType = 1;
                                    break;
                                case "128B":
                                    iBaseType = 2;
                                    break;
                                case "128C":
                                    iBaseType = 3;
                                    break;
                                default:
                                    iBaseType = 2;
                                    break;
                            }
                        }
                        break;
                    case Enu_BarType.Enu_BarType_Others:
                        sPath = m_K3RootPath + "BarCode";
                        iBaseType = 2;
                        break;
                }

                if (!string.IsNullOrEmpty(sPath))
                {
                    sPath += m_UserID;
                    m_vctPicturePath.Add(sPath);
                    bar128 = new CodeBar128();
                    strResult = bar128.GetBitmpPath(sBarCode, System.Convert.ToInt32(iBaseType), sPath, false);
                }
            }
            catch (Exception ex)
            {
                // Any failure yields an empty path, so the printed item gets empty content instead
                // of the order failing.
                strResult = string.Empty;
            }

            bar128 = null;
            return strResult;
        }
        /// <summary>
        /// 读取数据库取自定义区数据
        /// </summary>
        /// <param name="dctPrint"></param>
        /// <param name="strCustomKey"></param>
        /// <param name="strBarCodeType"></param>
        /// <param name="strWebOrderBarCodeType"></param>
        /// <param name="sReturn"></param>
        /// <returns></returns>
        private bool GetCustomData(ref Dictionary<string, object> dctPrint, string strCustomKey, string strBarCodeType, string strWebOrderBarCodeType, ref string sReturn)
        {
            Dictionary<string, string> dctItem;
            dynamic vVals;
            double dAmount, dFreight, dDiscountFee, dBillDiscountFee;
            int ii;
            int iSumQty;
            bool strResult = false;
            bool bIsDecimal;
            long iPage, iRow, vSize;
            string vValue = string.Empty;
            string sFieldValue;
            string[] vCustomKeys;
            string vKey, vUKey, vColumn, sItemKey;
            dynamic vPage;

            try
            {
                // Each comma-separated key is compared upper-cased, but its value is stored under
                // the key exactly as given. The first exception stops the loop, leaves dctPrint
                // partly filled and returns false with the message in sReturn.
                dctItem = new Dictionary<string, string>();
                vCustomKeys = Strings.Split(strCustomKey, ",");
                for (ii = 0; ii <= vCustomKeys.Length - 1; ii++)
                {
                    vKey = vCustomKeys[ii];
                    vUKey = Strings.UCase(vKey);
                    if (vUKey == Strings.UCase("FWebshopID"))
                    {
                        //订单商城信息
                        vColumn = Conversions.ToString(m_dctTableInfo["Map"][vKey]);
                        vVals = m_dctTableInfo[vColumn];
                        vVals = m_dctData["Page" + vVals["FPage"]][vColumn];
                        sFieldValue = Conversions.ToString(vVals[FFLD]);
                        vValue = GetName(sFieldValue, "IC_WebshopToStorage", "FWebshopID");
                    }
                    else if (vUKey == Strings.UCase("FFinallyAmount"))
                    {
                        //应收找回金额
                        vColumn = Conversions.ToString(m_dctTableInfo["Map"]["FAmount"]);
                        vVals = m_dctTableInfo[vColumn];
                        vVals = m_dctData["Page" + vVals["FPage"]][vColumn];
                        dAmount = Conversion.Val(vVals[FFLD]);
                        vColumn = Conversions.ToString(m_dctTableInfo["Map"]["FTotalFreight"]);
                        vVals = m_dctTableInfo[vColumn];
                        vVals = m_dctData["Page" + vVals["FPage"]][vColumn];
                        dFreight = Conversion.Val(vVals[FFLD]);
                        vColumn = Conversions.ToString(m_dctTableInfo["Map"]["FDiscountFee"]);
                        vVals = m_dctTableInfo[vColumn];
                        vVals = m_dctData["Page" + vVals["FPage"]][vColumn];
                        dDiscountFee = Conversion.Val(vVals[FFLD]);
                        vColumn = Conversions.ToString(m_dctTableInfo["Map"]["FBillDiscountFee"]);
                        vVals = m_dctTableInfo[vColumn];
                        vVals = m_dctData["Page" + vVals["FPage"]][vColumn];
                        dBillDiscountFee = Conversion.Val(vVals[FFLD]);
                        // Conversion.Val turns non-numeric text into 0. For example, an amount of
                        // 1200, freight of 50, discount of 10 and bill discount of 5 give
                        // "1,235.00".
                        vValue = string.Format("{0:#,##0.00}", dAmount + dFreight - dDiscountFee - dBillDiscountFee);
                    }
                    else if (vUKey == Strings.UCase("FUniqueCodePicture"))
                    {
                        //唯一码条码
                        vColumn = Conversions.ToString(m_dctTableInfo["Map"]["FUniqueCode"]);
                        vVals = m_dctTableInfo[vColumn];
                        vVals = m_dctData["Page" + vVals["FPage"]][vColumn];
                        sFieldValue = Conversions.ToString(vVals[FFLD]);
                        // The stored value is the path of the generated barcode image, or empty
                        // when generation failed.
                        vValue = GetNewBarCodePicture(sFieldValue, strBarCodeType, strWebOrderBarCodeType, Enu_BarType.Enu_BarType_FUniqueCode);
                    }
                    else if (vUKey == Strings.UCase("FSiteOrderID2Picture"))
                    {
                        //订单号2条码
                        vColumn = Conversions.ToString(m_dctTableInfo["Map"]["FSiteOrderID2"]);
                        vVals = m_dctTableInfo[vColumn];
                        vVals = m_dctData["Page" + vVals["FPage"]][vColumn];
                        sFieldValue = Conversions.ToString(vVals[FFLD]);
                        vValue = GetNewBarCodePicture(sFieldValue, strBarCodeType, strWebOrderBarCodeType, Enu_BarType.Enu_BarType_FSiteOrderID);
                    }
                    else if (vUKey == Strings.UCase("FOrderIDPicture"))
                    {
                        //单据号条码
                        vColumn = Conversions.ToString(m_dctTableInfo["Map"]["FOrderID"]);
                        vVals = m_dctTableInfo[vColumn];
                        vVals = m_dctData["Page" + vVals["FPage"]][vColumn];
                        sFieldValue = Conversions.ToString(vVals[FFLD]);
                        vValue = GetNewBarCodePicture(sFieldValue, strBarCodeType, strWebOrderBarCodeType, Enu_BarType.Enu_BarType_FOrderID);
                    }
                    else if (vUKey == Strings.UCase("FOrderIDQRPicture"))
                    {
                        //单据号二维码图片
                        vColumn = Conversions.ToString(m_dctTableInfo["Map"]["FOrderID"]);
                        vVals = m_dctTableInfo[vColumn];
                        vVals = m_dctData["Page" + vVals["FPage"]][vColumn];
                        sFieldValue = Conversions.ToString(vVals[FFLD]);
                        // Both order-number keys read the FOrderID field; this one draws a QR code
                        // instead of a linear barcode.
                        vValue = GetQRCodePicture(sFieldValue, Enu_BarType.Enu_BarType_FOrderID);
                    }
                    else if (vUKey == Strings.UCase("FUniqueCodeQRPicture"))
                    {
                        //唯一码二维码
                        vColumn = Conversions.ToString(m_dctTableInfo["Map"]["FUniqueCode"]);
                        vVals = m_dctTableInfo[vColumn];
                        vVals = m_dctData["Page" + vVals["FPage"]][vColumn];
                        sFieldValue = Conversions.ToString(vVals[FFLD]);
                        vValue = GetQRCodePicture(sFieldValue, Enu_BarType.Enu_BarType_FUniqueCode);
                    }
                    else if (vUKey == Strings.UCase("FSiteOrderID2QRPicture"))
                    {
                        //订单号2二维码图片
                        vColumn = Conversions.ToString(m_dctTableInfo["Map"]["FSiteOrderID2"]);
                        vVals = m_dctTableInfo[vColumn];
                        vVals = m_dctData["Page" + vVals["FPage"]][vColumn];
                        sFieldValue = Conversions.ToString(vVals[FFLD]);
                        vValue = GetQRCodePicture(sFieldValue, Enu_BarType.Enu_BarType_FSiteOrderID);
                    }
                    else if (vUKey == Strings.UCase("FWebshopIDLogoPicture"))
                    {
                        //平台LOGO图片
                        vColumn = Conversions.ToString(m_dctTableInfo["Map"]["FWebshopID"]);
                        vVals = m_dctTableInfo[vColumn];
                        vVals = m_dctData["Page" + vVals["FPage"]][vColumn];
                        sFieldValue = Conversions.ToString(vVals[FFLD]);
                        // Both shop picture keys read the FWebshopID field. Type 2 fetches the
                        // stored LOGO and type 1 the stored QR image.
                        vValue = GetWebshopPicture(sFieldValue, 2);
                    }
                    else if (vUKey == Strings.UCase("FWebshopIDQRPicture"))
                    {
                        //平台二维码
                        vColumn = Conversions.ToString(m_dctTableInfo["Map"]["FWebshopID"]);
                        vVals = m_dctTableInfo[vColumn];
                        vVals = m_dctData["Page" + vVals["FPage"]][vColumn];
                        sFieldValue = Conversions.ToString(vVals[FFLD]);
                        vValue = GetWebshopPicture(sFieldValue, 1);
                    }
                    else if (vUKey == Strings.UCase("CurrentDate"))
                    {
                        //运单打印日期
                        //如果是英文版则是英文格式：Nov 16,2017。如果是简体或繁体则是：2017-11-16
                        if (GetPropertyExt("Language", true) == "EN")
                        {
                            vValue = DateTime.Now.ToString("MMMM dd,yyyy");
                        }
                        else
                        {
                            vValue = DateTime.Now.ToString("yyyy-MM-dd");
                        }
                    }
                    else if (vUKey == Strings.UCase("FSumQuantity"))
                    {
                        //品数，需要剔除涨价的
                        vColumn = Conversions.ToString(m_dctTableInfo["Map"]["FWebshopID"]);
                        vVals = m_dctTableInfo[vColumn];
                        vVals = m_dctData["Page" + vVals["FPage"]][vColumn];
                        sFieldValue = Conversions.ToString(vVals[FFLD]);
                        vColumn = Conversions.ToString(m_dctTableInfo["Map"]["FQuantity"]);
                        iPage = Conversions.ToLong(m_dctTableInfo[vColumn]["FPage"]);
                        if (Conversions.ToBoolean(m_dctData.Lookup("Page" + Convert.ToString(iPage))))
                        {
                            iSumQty = 0;
                            vPage = m_dctData["Page" + Convert.ToString(iPage)];
                            vColumn = Conversions.ToString(m_dctTableInfo["Map"]["FItemID"]);
                            vSize = Conversions.ToLong(vPage.Size);
                            for (iRow = 1; iRow <= vSize; iRow++)
                            {
                                vValue = Conversions.ToString(vPage.Item(iRow)[vColumn][FFLD]);
                                if (m_dctPriceChange.ContainsKey(sFieldValue) && m_dctPriceChange[sFieldValue].Contains(vValue))
                                {
                                    continue;
                                }
                                vValue = this.GetFieldValue("FQuantity", Convert.ToInt32(iRow), false);
                                iSumQty += Convert.ToInt32(vValue);
                            }
                            vValue = iSumQty.ToString();
                        }
                    }
                    else
                    {
                        //其它
                        vColumn = Conversions.ToString(m_dctTableInfo["Map"]["FWebshopID"]);
                        vVals = m_dctTableInfo[vColumn];
                        vVals = m_dctData["Page" + vVals["FPage"]][vColumn];
                        sFieldValue = Conversions.ToString(vVals[FFLD]);
                        // Keys not handled above go through Utility.RevertItemString. FQuantityInt
                        // and FQuantityDecimal both read FQuantity and differ only in the decimal
                        // flag passed to GetFieldValue.
                        sItemKey = Utility.RevertItemString(vKey);
                        bIsDecimal = sItemKey == "FQuantityDecimal";
                        if (sItemKey == "FQuantityInt" | bIsDecimal)
                        {
                            //订单带小数的数量和订单不带小数的数量
                            sItemKey = "FQuantity";
                        }
                        vColumn = Conversions.ToString(m_dctTableInfo["Map"][sItemKey]);
                        iPage = Conversions.ToLong(m_dctTableInfo[vColumn]["FPage"]);
                        // Keys stored on a page above 1 are read per entry row, skip price-changed
                        // items, and are joined with CRLF, so rows "A", "B" and "C" with "B"
                        // price-changed give "A\r\nC". Page 1 keys are read once, by their
                        // original key.
                        if (iPage > 1)
                        {
                            if (Conversions.ToBoolean(m_dctData.Lookup("Page" + Convert.ToString(iPage))))
                            {
                                vPage = m_dctData["Page" + Convert.ToString(iPage)];
                                vColumn = Conversions.ToString(m_dctTableInfo["Map"]["FItemID"]);
                                vSize = Conversions.ToLong(vPage.Size);
                                for (iRow = 1; iRow <= vSize; iRow++)
                                {
                                    vValue = Conversions.ToString(vPage.Item(iRow)[vColumn][FFLD]);
                                    if (m_dctPriceChange.ContainsKey(sFieldValue) && m_dctPriceChange[sFieldValue].Contains(vValue))
                                    {
                                        continue;
                                    }
                                    vValue = this.GetFieldValue(sItemKey, Convert.ToInt32(iRow), bIsDecimal);
                                    if (!dctItem.ContainsKey(vKey))
                                    {
                                        dctItem[vKey] = vValue;
                                    }
                                    else
                                    {
                                        dctItem[vKey] = dctItem[vKey] + "\r\n" + vValue;
                                    }
                                }
                                // An empty string results when every row was skipped.
                                vValue = dctItem.ContainsKey(vKey) ? dctItem[vKey] : string.Empty;
                            }
                        }
                        else
                        {
                            vValue = this.GetFieldValue(vKey, 0, true);
                        }
                    }
                    dctPrint[vKey] = vValue;
                }

                vVals = null;
                vPage = null;
                dctItem = null;
                strResult = true;
            }
            catch (Exception ex)
            {
                vVals = null;
                vPage = null;
                dctItem = null;
                sReturn = ex.Message;
                strResult = false;
            }

            return strResult;
        }
        /// <summary>
        /// 获取字段值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="iEntryNo"></param>
        /// <param name="bQtyIsDecimal"></param>
        /// <returns></returns>
        private string GetFieldValue(string key, int iEntryNo = 0, bool bQtyIsDecimal = true)
        {
            dynamic dct;
            dynamic vSource;
            string vPKey = string.Empty;
            long vIndex = 0;
            string strResult;
            string sValue;

            // An unmapped key leaves the metadata null, and the member access below then throws to
            // the caller. The checks run in a fixed order: bit, lookup or combo, BOS quantity or
            // amount, FQuantity, and finally float.
            dct = GetFieldInfoByKey(key, ref vPKey, ref vIndex);
            vSource = GetDataFld(dct, iEntryNo);
            if (Operators.ConditionalCompareObjectEqual(dct[FSourceType], Enu_SoureType.Enu_SoureType_Bit, false))
            {
                // Bit fields print 是 for 1 and 否 for any other value.
                strResult = Conversions.ToString(Interaction.IIf(Operators.ConditionalCompareObjectEqual(vSource[FFLD], 1, false), "是", "否"));
            }
            else
            {
                if (Operators.ConditionalCompareObjectGreater(dct["FLookUpClassID"], 0, false) | Operators.ConditionalCompareObjectEqual(dct[FSourceType], Enu_SoureType.Enu_SoureType_Combox, false))
                {
                    // Fields with a lookup class, and combo fields, print their display text from
                    // FDSP instead of the stored value.
                    strResult = Conversions.ToString(vSource[FDSP]);
                }
                else if ((IsBOSQty(dct) | IsBOSAmount(dct)))
                {
                    // A BOS quantity or amount prints with two decimals and thousands separators
                    // when numeric, for example 1234.5 gives "1,234.50". bQtyIsDecimal therefore
                    // has no effect on a field recognised by this test.
                    sValue = Conversions.ToString(vSource[FFLD]);
                    if (Versioned.IsNumeric(sValue))
                    {
                        strResult = string.Format("{0:#,##0.00}", System.Convert.ToDecimal(sValue));
                    }
                    else
                    {
                        strResult = sValue;
                    }
                }
                else
                {
                    sValue = Conversions.ToString(vSource[FFLD]);
                    if (key == "FQuantity")
                    {
                        if (bQtyIsDecimal)
                        {
                            sValue = string.Format("{0:#,##0.00}", System.Convert.ToDecimal(sValue));
                        }
                        else
                        {
                            // The integer form goes through Conversions.ToInteger, so "3.0" gives
                            // "3".
                            sValue = Conversions.ToInteger(sValue).ToString();
                        }
                    }
                    else
                    {
                        if (Operators.ConditionalCompareObjectEqual(dct[FCtlType], Enu_ContrlType.Enu_ContrlType_Float, false) & Versioned.IsNumeric(sValue))
                        {
                            sValue = string.Format("{0:#,##0.00}", System.Convert.ToDecimal(sValue));
                        }
                    }
                    strResult = sValue;
                }
            }

            return strResult;
        }
        /// <summary>
        /// 根据字段信息获取m_dctData中这个字段的数据
        /// </summary>
        /// <param name="dct"></param>
        /// <param name="iEntryNo"></param>
        /// <returns></returns>
        private object GetDataFld(dynamic dct, int iEntryNo = -1)
        {
            string vKey;
            long iEntry;

            // Returns null when the field key is not in Map. Pages whose FEntryType is 1 are
            // indexed by entry number first; other pages are a single record, and iEntryNo is
            // ignored for them.
            if (Conversions.ToBoolean(m_dctTableInfo["Map"].Lookup(dct["Fkey"])))
            {
                vKey = Conversions.ToString(m_dctTableInfo["Map"][dct["Fkey"]]);
                if (Operators.ConditionalCompareObjectEqual(m_dctClassTypeEntry.Item(dct["FPage"])["FEntryType"], 1, false))
                {
                    iEntry = iEntryNo;
                    return m_dctData["Page" + dct["FPage"]][iEntry][vKey];
                }
                else
                {
                    return m_dctData["Page" + dct["FPage"]][vKey];
                }
            }
            return null;
        }
        /// <summary>
        /// 根据字段key获取到这个字段的信息
        /// </summary>
        /// <param name="sKey">字段key</param>
        /// <param name="sPKey">主键字段</param>
        /// <param name="lIndex">索引字段</param>
        /// <returns></returns>
        /// <remarks></remarks>
        private object GetFieldInfoByKey(string sKey, ref string sPKey, ref long lIndex)
        {
            dynamic dct = null;
            // Returns null for an empty or unmapped key, and sPKey and lIndex then keep their
            // incoming values. Otherwise sPKey receives the column key and lIndex the CtlIndex,
            // which defaults to 0.
            if (!string.IsNullOrEmpty(sKey))
            {
                if (Conversions.ToBoolean(m_dctTableInfo["Map"].Lookup(sKey)))
                {
                    sPKey = Conversions.ToString(m_dctTableInfo["Map"][sKey]);
                    dct = m_dctTableInfo[sPKey];
                    lIndex = Conversions.ToLong(dct.GetValue("CtlIndex", 0));
                }
            }
            return dct;
        }
        /// <summary>
        /// 判断当前字段是否为BOS金额字段
        /// </summary>
        /// <param name="dct"></param>
        /// <returns></returns>
        private bool IsBOSAmount(dynamic dct)
        {
            bool strResult = false;
            // True only when all three metadata keys exist, the control is a float, the keyword
            // trimmed and upper-cased is AMOUNT, and the source type is None.
            if ((Strings.Len(CheckBOSMD(dct)) == 0)) //满足检测条件
            {
                //满足系统预设名称
                if (Operators.ConditionalCompareObjectEqual(dct[FCtlType], Enu_ContrlType.Enu_ContrlType_Float, false)
                & (Strings.UCase(Strings.Trim(Conversions.ToString(dct[FKeyWord]))) == "AMOUNT")
                & Operators.ConditionalCompareObjectEqual(dct[FSourceType], Enu_SoureType.Enu_SoureType_None, false))
                {
                    strResult = true;
                }
            }
            return strResult;
        }
        /// <summary>
        /// 判断当前字段是否为BOS数量字段
        /// </summary>
        /// <param name="dct"></param>
        /// <returns></returns>
        private bool IsBOSQty(dynamic dct)
        {
            bool strResult = false;
            // Same test as IsBOSAmount, with the keyword QTY.
            if (string.IsNullOrEmpty(CheckBOSMD(dct)))
            {
                //满足系统预设名称
                if (Operators.ConditionalCompareObjectEqual(dct[FCtlType], Enu_ContrlType.Enu_ContrlType_Float, false)
                & (Strings.UCase(Strings.Trim(Conversions.ToString(dct[FKeyWord]))) == "QTY")
                & Operators.ConditionalCompareObjectEqual(dct[FSourceType], Enu_SoureType.Enu_SoureType_None, false))
                {
                    strResult = true;
                }
            }
            return strResult;
        }
        /// <summary>
        /// 数组字段格式检测
        /// </summary>
        /// <param name="dct"></param>
        /// <returns></returns>
        private string CheckBOSMD(dynamic dct)
        {
            string strResult;
            // Returns the first missing piece as a message (no metadata, then FCtlType, FKeyWord,
            // FSourceType). Callers only check whether the result is empty.
            if (dct == null)
            {
                strResult = "Para of modFunction.CheckBOSMD is Nothing";
            }
            else
            {
                if (Conversions.ToBoolean(Operators.NotObject(dct.Lookup(FCtlType))))
                {
                    strResult = "Missing FCtlType Field,Check The Reason Please.";
                }
                else
                {
                    if (Conversions.ToBoolean(Operators.NotObject(dct.Lookup(FKeyWord))))
                    {
                        strResult = "Missing FKeyWord Field,Check The Reason Please.";
                    }
                    else
                    {
                        if (Conversions.ToBoolean(Operators.NotObject(dct.Lookup(FSourceType))))
                        {
                            strResult = "Missing FSourceType Field,Check The Reason Please.";
                        }
                        else
                        {
                            strResult = string.Empty;
                        }
                    }
                }
            }
            return strResult;
        }
        /// <summary>
        /// 根据ID查询面显示的名称
        /// </summary>
        /// <param name="sID"></param>
        /// <param name="sTableName">数据库表格名称</param>
        /// <param name="Primarykey"></param>
        /// <returns></returns>
        private string GetName(string sID, string sTableName, string Primarykey)
        {
            // The first lookup against a table loads its whole ID/name list into the cache. Later
            // lookups filter that cached copy, so the language chosen on the first load stays in
            // effect for this instance.
            if (m_dctBufferData == null)
            {
                m_dctBufferData = new Dictionary<string, DataTable>();
            }
            DataRow[] arrDataRows;
            string strResult;
            DataTable vct;
            if (!m_dctBufferData.ContainsKey(sTableName))
            {
                var sLang = Strings.UCase(GetPropertyExt("LANGUAGE", true));
                string sfield;
                //根据简体/繁体/英文取 FName/FName_CHT/FName
                if ((Strings.UCase(sLang) == "CHS"))
                {
                    sfield = " FName AS FName  ";
                }
                else if ((Strings.UCase(sLang) == "CHT"))
                {
                    sfield = " FName_CHT AS FName ";
                }
                else
                {
                    sfield = " FName AS FName ";
                }

                if (sTableName == "IC_WebshopToStorage")
                {
                    sfield = "FWebshopName AS FName"; //读取的是平台名称
                }
                string sql = "SELECT " + Primarykey + "," + sfield + " FROM " + sTableName;
                vct = MidData.ExecuteDt(sql);
                m_dctBufferData[sTableName] = vct;
            }
            else
            {
                vct = m_dctBufferData[sTableName];
            }
            if ((vct != null))
            {
                if ((vct.Rows.Count > 0))
                {
                    // Shop IDs are matched as quoted text. Other tables match numerically through
                    // Conversion.Val, so "12abc" looks up 12 and an empty ID looks up 0. Only the
                    // first match is used.
                    if (sTableName == "IC_WebshopToStorage")
                    {
                        arrDataRows = vct.Select(Primarykey + " = '" + sID + "'");
                    }
                    else
                    {
                        arrDataRows = vct.Select(Primarykey + " = " + Conversions.ToString(Conversion.Val(sID)));
                    }
                    if ((arrDataRows.Length > 0))
                    {
                        strResult = Conversions.ToString(arrDataRows[0]["FName"]);
                    }
                    else
                    {
                        strResult = string.Empty;
                    }
                }
                else
                {
                    strResult = string.Empty;
                }
            }
            else
            {
                strResult = string.Empty;
            }
            return strResult;
        }
        /// <summary>
        /// 根据字段名称获取地址
        /// </summary>
        /// <param name="keys"></param>
        /// <returns></returns>
        private string GetDetailAddress(params object[] keys)
        {
            try
            {
                string strOut;
                string vResult = string.Empty;
                string vDetail = string.Empty;
                string sKey;
                string vKey;
                dynamic vVals;
                // Province, city and district keys are resolved to area names and concatenated in
                // argument order with no separator. The detail address is always appended last,
                // whatever its position among the arguments. Any error makes the whole address
                // empty.
                for (int i = 0; i <= keys.Length - 1; i++)
                {
                    vKey = Conversions.ToString(keys[i]);
                    if ((vKey == "FSenderAddress")//详细地址
                     | (vKey == "FDeliveryAddress"))
                    {
                        vDetail = this.GetFieldValue(vKey, 0, true);
                    }
                    else
                    {
                        //省市区，取地区名称
                        sKey = Conversions.ToString(m_dctTableInfo["Map"][vKey]);
                        vVals = m_dctTableInfo[sKey];
                        vVals = m_dctData["Page" + vVals["FPage"]][sKey];
                        strOut = Conversions.ToString(vVals[FFLD]);
                        vKey = GetName(strOut, "IC_Area", "FID");
                        vResult += vKey;
                    }
                }
                //地址中最后一部分是详细地址
                vResult += vDetail;
                return vResult;
            }
            catch (Exception ex)
            {
                string strResult = string.Empty;
                return strResult;
            }
        }
        /// <summary>
        /// 读取系统参数
        /// </summary>
        /// <param name="sCategory"></param>
        /// <param name="sKey"></param>
        /// <returns></returns>
        private string GetProfile(string sCategory, string sKey)
        {
            try
            {
                // A missing row gives null, which Convert.ToString turns into an empty string.
                // Empty or failing reads let callers fall back to their defaults, such as a batch
                // of 10 and first-page-only preview turned off.
                string strResult = Convert.ToString(MidData.ExecuteScalar(string.Format("SELECT FValue FROM t_SystemProfile WHERE FCategory = '{0}' AND FKey = '{1}'", sCategory, sKey)));
                if ((Information.IsDBNull(strResult) | (Information.IsNothing(strResult))))
                {
                    strResult = string.Empty;
                }
                return strResult;
            }
            catch (Exception ex)
            {
                string strResult = string.Empty;
                return strResult;
            }
        }

        /// <summary>
        /// Builds the same kind of input the caller supplies: one row per order that has a
        /// logistics ID, with an empty note printer, so the configured printer is used. It then
        /// runs the public PrintBill on a data service set to class type 1014301.
        /// </summary>
        public string Test(string sDsn, bool bPreview, string strFID)
        {
            MidData.ParseConnectionString(sDsn);
            dynamic vctTest;
            dynamic oDataSrv = Interaction.CreateObject("K3ClassTpl.DataSrv", "");
            oDataSrv.ClassTypeID = 1014301;
            string vSQL;
            vSQL = "select distinct t1.FID,FLogisticsID \r\n";
            vSQL += ",t1.FOrderID ,t1.FEMSorderType ,t2.FNumber,t1.FLogisticsOrder,t2.FNotePrint \r\n";
            vSQL += ",ISNull(t3.FLotNumber,'') as FLotNumber \r\n";
            vSQL += "from IC_Web2ERPOrders t1  \r\n";
            vSQL += "LEFT JOIN IC_Logistics t2 ON t2.FItemID=t1.FLogisticsID  \r\n";
            vSQL += "LEFT JOIN ic_web2erpordersex t3 ON t3.FID=t1.FID  \r\n";
            vSQL += string.Format("where t1.FID in ({0}) and isnull(FLogisticsID,0)<>0", GetSafeIDList(strFID));
            dynamic vctPara = Interaction.CreateObject("KFO.Vector", "");
            DataTable dt = MidData.ExecuteDt(vSQL);
            foreach (DataRow dr in dt.Rows)
            {
                // Each row also receives the order's FID as a key, with the class type ID as its
                // value. The public PrintBill reads the bill ID from Name[1] and the group from
                // FLogisticsNumber.
                vctTest = Interaction.CreateObject("KFO.Dictionary", "");
                vctTest["FLogisticsID"] = dr["FLogisticsID"];
                vctTest["FNotePrintName"] = string.Empty;
                vctTest["FPrintType"] = "EC_Shipped";
                vctTest[dr["FID"]] = 1014301;
                vctTest["FOrderID"] = Conversions.ToString(dr["FOrderID"]);
                vctTest["FEMSorderType"] = Conversions.ToLong(dr["FEMSorderType"]);
                vctTest["FLogisticsNumber"] = Conversions.ToString(dr["FNumber"]);
                vctTest["FLogisticsOrder"] = Conversions.ToString(dr["FLogisticsOrder"]);
                vctTest["FLotNumber"] = Conversions.ToString(dr["FLotNumber"]); //批号预警查询条件
                vctTest["FNotePrint"] = Conversions.ToString(dr["FNotePrint"]); //打印状态 
                vctPara.Add(vctTest);
            }

            return this.PrintBill(sDsn, oDataSrv, vctPara, bPreview);
        }

    }
}
