/*
 * Exposes a COM-callable object to a VB6 client, and each method returns a string or a flag that
 * the caller checks. Almost every operation first calls CheckInitConn. That check makes sure a
 * connection string has been set up, either earlier through InitConn or on demand once a named
 * sync process is found running. The work is then handed to the order, refund, logistics-partner
 * and VIP business classes. A non-empty string from the guard is returned at once as the error
 * text, so a failed setup never reaches the business call. The class also holds Win32 helpers that
 * find a window by its title and post it a WM_COPYDATA notice.
 */
using System;
using System.Text;
using System.Data;
using System.Runtime.InteropServices;                    //用于调用系统的API 
using System.Diagnostics;                                //用于查找现有对象
using System.Security.Cryptography;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.ECP.Model;
using Kingdee.ECP.Bussiness;
using Kingdee.ECP.Bussiness.Tmc;
using Kingdee.ECP.Bussiness.TPL;
namespace Kingdee.ECP.InterOpFromVB
{
    /// <summary>
    /// ComVisible(true) overrides the assembly-wide ComVisible(false) for this class only. AutoDual
    /// builds a dual interface from the public methods in declaration order, so early-bound VB6
    /// clients depend on that order. Reordering, inserting or changing public methods means the
    /// client must be rebuilt against the new type library.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual)]
    public class InterOp
    {
        #region 发送消息

        //构造一个传输的数据结构
        public struct COPYDATASTRUCT
        {
            /// <summary>
            /// Caller-defined tag that the receiving window can use to tell message kinds apart.
            /// SendMessageToMainform sets it to 100.
            /// </summary>
            public IntPtr dwData;             //数据值
            /// <summary>
            /// Byte length of the text that lpData points to, including the terminating null. The
            /// receiver uses it to know how much memory to copy across the process boundary.
            /// </summary>
            public int    cbData;             //数据长度
            /// <summary>
            /// LPStr marshals the managed string as a null-terminated ANSI buffer, so the receiver
            /// reads single- or multi-byte system code-page text, not UTF-16. The field order must
            /// match the Win32 COPYDATASTRUCT layout.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;             //数据指针
        }

        /// <summary>
        /// Win32 message id for WM_COPYDATA. Windows copies the data block into the receiving
        /// process for the length of the call.
        /// </summary>
        const int WM_COPYDATA = 0x004A;
        const string APIUrl = "http://gw.api.taobao.com/router/rest";
        /// <summary>
        /// SendMessage is synchronous. It returns only after the target window's procedure has
        /// handled the message, so the struct must stay valid until then.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(int hWnd, int Msg, int wParam, ref COPYDATASTRUCT lParam);

        //查找接收窗口
        [DllImport("User32.dll", EntryPoint = "FindWindow")]
        private static extern int FindWindow(string lpClassName, string lpWindowName);
        #endregion

        #region 指定一个数据源连接

        /// <summary>
        /// 初始化连接字符串
        /// </summary>
        /// <param name="strConnection">连接字符串</param>
        public string InitConn(string strConnection)
        {
            // The account check runs before anything is stored. A bad connection string never
            // becomes the global or cached value.
            if (TaoBaoDAL.CheckConnectAccount(strConnection))
            {
                // Both stores are written only on success. MidData.PropString is the value
                // CheckInitConn tests, so once it is non-empty later calls skip the process check
                // and the reconnection.
                TaoBaoConverter.SetGlobalConnectString(strConnection);
                MidData.PropString = strConnection;
                return "";
            }
            else
            {
                // Failure is reported as text rather than an exception. The cached connection
                // stays as it was, and the VB6 side treats any non-empty return as an error.
                return "数据库服务器连接错误!";
            }
        }
        #endregion

        #region 测试网店连接

        /// <summary>
        /// VB测试网店连接
        /// </summary>
        public string TestConnect(string strWebShopID, string strAppKey, string strAppSecret, string strSessionKey)
        {
            // The connection guard's message, if any, wins over the login result. The login test
            // is keyed by the shop ID alone.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            if (!AccountBLL.IsLoginToWebshopByID(strWebShopID))
            {
                // An empty result means the login succeeded, and this text means it failed.
                result = "登录失败";
            }
            return result;
        }
        #endregion

        #region 查询物流信息

        /// <summary>
        /// VB查询物流信息
        /// </summary>
        public string GetExpressTraceInfo(string strWebShopID, string strAppKey,
          string strAppSecret, string strSessionKey, string strTradeID, string strSellerNick)
        {
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            // Whatever OrderBLL returns, trace data or an error text, goes straight back to the
            // caller, so an empty string here cannot be told apart from a successful empty trace.
            result = OrderBLL.GetExpressTraceInfo(strWebShopID,strTradeID,strSellerNick);
            return result;
        }

        #endregion

        #region 通过VB启动订单上传相关业务

        /// <summary>
        ///  通过VB启动订单上传相关业务
        /// </summary>
        public string StartSyncFromVB()
        {
            // The flag turns true if at least one other process has the expected process name.
            // Returning an empty string means the service was found.
            bool bStart = false;
            string retMsg = string.Empty;
            //获取当前进程
            Process mCurrentProcess;
            // The current process id is needed so this host is never counted as the service, even
            // if it ran under the same name.
            mCurrentProcess = Process.GetCurrentProcess();
            //查询获取各进程信息
            Process[] pros = Process.GetProcesses();
            
            // The loop does not stop at the first match. The result is the same, since the flag is
            // only ever set to true.
            foreach (Process pro in pros)
            {
                if (pro.Id != mCurrentProcess.Id)
                {
                    // ProcessName has no ".exe" extension, so the comparison is against the bare
                    // image name and is case-sensitive.
                    if (pro.ProcessName == "Kingdee.SynchDataSrv.UI")
                    {
                        bStart = true;
                    }
                }
            }
        
            // With no matching process, the message is returned. CheckInitConn then returns it
            // too, so connection set-up is never tried while the service is down.
            if (!bStart)
            {
                retMsg = "订单100服务没有启用！";                
            }
            return retMsg;
        }
        #endregion

        #region 更新网店订单状态为满足条件

        /// <summary>
        /// 更新网店订单状态为满足条件
        /// </summary>
        public string UpdateWebOrderStatus(string strWebShopID, string strWebOrderID, string strExpressCompanyNumber, string strExpressNO,
            bool isSplit,string childOrderIDs,int lFID,string strJZ)
        {
            // After a successful guard, result is empty and is passed by ref. OrderBLL writes its
            // message into it, and that message, not the bool, is what the caller receives.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            bool ressult = OrderBLL.UpdateWebOrderStatus(strWebShopID, strWebOrderID, strExpressCompanyNumber, strExpressNO,isSplit,childOrderIDs,lFID,strJZ, ref result);

            return result;
        }

        #endregion

        #region 线下发货，更新网店订单状态

        public string UpdateWebOrderOfflineStatus(string strWebShopID, string strWebOrderID, string strExpressCompanyNumber, string strExpressNO, bool isSplit, string childOrderIDs, int lFID, string strJZ)
        {
            // Same flow as UpdateWebOrderStatus but for offline shipping. The text OrderBLL writes
            // through the ref parameter is the only outcome returned.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            bool ressult = OrderBLL.UpdateWebOrderOfflineStatus(strWebShopID, strWebOrderID, strExpressCompanyNumber, strExpressNO, isSplit, childOrderIDs, lFID, strJZ, ref result);

            return result;
        }

        #endregion
        #region 交易单据补打信息
        public string PrintTrade(string ordIDs,string bigNo)

        {
            // When the guard passes, the text from PrintTrades is returned unchanged, so an empty
            // string can mean success or no output.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            return OrderBLL.PrintTrades(ordIDs, bigNo);
        }
        #endregion

        #region  检查订单下载条件
        /// <summary>
        /// 检查订单下载条件
        /// </summary>
        private string CheckInitConn()
        {
            // The lazy-initialisation guard shared by nearly every public method. It returns an
            // empty string when work may proceed and error text otherwise.
            string result = string.Empty;

            // Set-up is only attempted while no connection string is cached. Once InitConn has
            // stored one, this guard does nothing and returns an empty string.
            if (string.IsNullOrEmpty(MidData.PropString))
            {
                // The sync-process check comes first, and its message short-circuits set-up.
                // Example: with the service stopped, the caller gets the "not enabled" text and
                // InitConnectionStr is never called.
                result = StartSyncFromVB();
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }
                // AccountBLL builds the connection itself here. A false return becomes the fixed
                // database-error message.
                if (!AccountBLL.InitConnectionStr())
                {
                    result = "数据库连接错误";
                    return result;
                    
                }
            }
            return result;
        }
        #endregion
        #region 向订单100主程序发送消息通知数据库有更新

        #region   //向订单100服务发送消息通知数据库有更新
        //向订单100服务发送消息通知数据库有更新

        private bool SendMessageToMainform(string strMsg)
        {
            //查找接收窗口
            int hwnd;
            // A null class name lets FindWindow match any top-level window whose title equals the
            // given text exactly. It returns 0 when none exists.
            hwnd = FindWindow(null, "订单100服务");
            if (hwnd == 0) //未找到窗口
            {
                // The missing window is reported only through the false return. No message is sent
                // and nothing is logged.
                return false;
            }
            else //存在窗口
            {
                // Encoding.Default is the system ANSI code page, the same encoding LPStr
                // marshaling uses. So the byte count matches the buffer the receiver sees, even
                // for multi-byte characters.
                byte[] sarr = System.Text.Encoding.Default.GetBytes(strMsg);
                int    len = sarr.Length;
                COPYDATASTRUCT cs;
                cs.dwData    = new IntPtr(100);
                cs.lpData    = strMsg;
                // One byte is added for the null terminator that LPStr marshaling appends.
                // Example: "abc" gives 3 bytes, so cbData is 4.
                cs.cbData    = len + 1;
                // The receiver's reply value is ignored. The true return only means a window was
                // found, not that the message was handled.
                SendMessage(hwnd, WM_COPYDATA, 0, ref cs);
                return true;
            }
        }

        #endregion
        #endregion
        #region  获取几种配送公司

        public string Getjzservice(string fids)
        {
            // Passes the id list to OrderBLL once the guard succeeds, and returns its text
            // unchanged.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            return OrderBLL.Getjzservice(fids);
        }

        public bool UpdateWebOrderStatus(string strWebShopID, string strOrderID, string strExpressCompanyID, string strExpressNo, bool isSplit,string childOrderIDs,int lFID,string strJZ,ref string errorMsg)
        {

            // COM cannot carry overloads, so this second UpdateWebOrderStatus is exported under a
            // decorated name such as UpdateWebOrderStatus_2. It reports through a bool and a ref
            // message instead.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                // On a guard failure only false is returned. The guard's text is not copied into
                // errorMsg, so errorMsg keeps whatever the caller passed in.
                return false;
            }
            return OrderBLL.UpdateWebOrderStatus(strWebShopID,strOrderID,strExpressCompanyID,strExpressNo,isSplit,childOrderIDs,lFID,strJZ,ref errorMsg);
           
        }
        #endregion
        #region 实时获取物流订单信息
        /// <summary>
        /// 实时获取物流订单信息
        /// </summary>
        public string WayBillGet(string ordIDs) {
            // Same guard pattern, then the waybill text from OrderBLL for the given order ids.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            return OrderBLL.WayBillGet(ordIDs);
        }
        #endregion

        #region 平台上直接获取京东商城物流面单
        /// <summary>
        /// 平台上直接获取京东商城物流面单
        /// </summary>
        public string EtmsWayBillCodeGet(string fids, string customerCode)
        {

            // Once the connection is in place, both the id list and the customer code are handed
            // to OrderBLL, and its text is returned.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            return OrderBLL.EtmsWayBillCodeGet(fids,customerCode);
        }
        #endregion

        #region  下载京东热敏面单地区级地址库
        /// <summary>
        ///  下载京东热敏面单地区级地址库
        /// </summary>
        public string JOSGetEtmsArea()
        {
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            // The area library is only downloaded when the print-type setting is on. Otherwise the
            // fixed "not enabled" text comes back without calling OrderBLL.
            if(JingDongDAL.GetEtmsPrintType())
                return OrderBLL.DownLoadJOSArea();
            return "没有开启热敏打印!";
        }

        #endregion

        #region 更新会员积分信息
        public string updateCrmPointChange(string context)
        {
            // Passes the raw context string to TmcMessageBLL and returns its reply.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
           return  TmcMessageBLL.SaveTmallCrmTest(context);
        }
        #endregion

        #region 测试获取二联打印物流

        /// <summary>
        /// 测试淘宝二联打印物流面单
        /// </summary>
        public string NewWayBillSearch(string websopid, string cp_code)
        {
            // Named NewWayBillSearch but takes a shop id and a carrier code. It shares its name
            // with the later one-argument overload, so COM exposes one of the two under a
            // decorated name.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
           return   OrderBLL.TestWayBillSearch(websopid, cp_code);
        }

        #endregion

        #region 注册小微商户云会员管理系统4. VIP——导入证书+注册生成DLL
        /// <summary>
        /// VIP——导入证书+注册生成DLL
        /// </summary>
        public string GetCrmRegsister()
        {
            // When the guard passes, an empty string is returned whatever ExecCrmTaskInfo did,
            // unless it throws, in which case the exception reaches the COM caller as an error.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            // A new CloundVIPBLL is built for each call, so no VIP state is kept on this object
            // between calls.
            CloundVIPBLL vip = new CloundVIPBLL();
            vip.ExecCrmTaskInfo();
            return "";
        }
        #endregion

        #region 该系统将生成更新VIP系统的VBS文件
        /// <summary>
        /// 该系统将生成更新VIP系统的VBS文件
        /// </summary>
        public string UpdateICVIP()
        {
            // Same shape as GetCrmRegsister: the guard, a fresh CloundVIPBLL, then an empty string
            // whatever UpdateICVIP did.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            CloundVIPBLL vip = new CloundVIPBLL();
            vip.UpdateICVIP();
            return "";

        }
        #endregion
        #region 上传成功后用户需使用BaseInfoSend工具下载基础信息到VIP系统
        /// <summary>
        /// 上传成功后用户需使用BaseInfoSend工具下载基础信息到VIP系统
        /// </summary>
        public string uploadCrmBase()
        {
            // Unlike the two VIP methods above, this one returns the text from UpdateCrmBaseInfo,
            // so errors from the upload reach the caller.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            CloundVIPBLL vip = new CloundVIPBLL();
            return vip.UpdateCrmBaseInfo();
        }
        #endregion
        #region 更新物流订单
        /// <summary>
        /// 更新物流订单
        /// </summary>
        public string WayBillUpdate(string ordIDs)
        {
            // Guard, then the update text from OrderBLL for the order id list.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            return OrderBLL.WayBillUpdate(ordIDs);
        }
        #endregion

        #region 物流短信订阅
        public string WayBillSearch(string strWebShopID,string cpcode) {
            // Guard, then the subscription request for one shop and carrier code, returned
            // unchanged.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            return OrderBLL.WayBillSearch(strWebShopID,cpcode);
        }
        #endregion

        #region 计算可达性
        public string AddressReachable(string strWebShopID, string partner_ids, string area_code, string address, string source_area_code)
        {
            // All five address arguments go to OrderBLL unchanged. No checks are made here, so
            // empty values reach the business layer.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            return OrderBLL.AddressReachable(strWebShopID, partner_ids, area_code, address, source_area_code);
        }

        public string IsAddressReachable(string ordIDs)
        {
            // Per-order reachability check keyed only by the order ids, as opposed to the
            // explicit-address form above.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            return OrderBLL.IsAddressReachable(ordIDs);
        }
        #endregion

        #region 更新交易备注
        public string UpdateTradeMemo(string ordIDs)
        {
            // Guard, then the memo update result for the given orders.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            return OrderBLL.UpdateTradeMemo(ordIDs);
        }
        #endregion

        #region EMS物流订阅推送

        /// <summary>
        /// EMS物流订阅推送
        /// </summary>
        public string GetSfexpressLogisticsOrder(string orderIds)
        {
            // Guard, then OrderBLL's text for the given order ids.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            return OrderBLL.GetSfexpressLogisticsOrder(orderIds);
        }

        /// <summary>
        /// 获取物流的订阅人信息，以及添加物流的路由跟踪
        /// </summary>
        public string GetLogisticsTraceInfo(string strFIDs)
        {
            // Guard, then subscriber and route-tracking info for the given ids.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            return OrderBLL.GetLogisticsTraceInfo(strFIDs);
        }
        #endregion

        /// <summary>
        /// 下载物流公司
        /// </summary>
        /// <param name="webshopID">网店</param>
        /// <returns>错误信息</returns>
        public string DownLogisticsCompany(string webshopID)
        {
            // Guard, then the download result for one shop, where an error text or empty string is
            // expected.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            return OrderBLL.DownloadLogisticsComm(webshopID);
        }

        #region 物流订单操作

        /// <summary>
        /// 生成物流订单
        /// </summary>
        public string NewWayBillGet(string ordIDs)
        {
            // Each waybill method below repeats the guard-then-delegate pattern, and none catches
            // exceptions. A failure inside OrderBLL reaches VB6 as a COM error, not as text.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            return OrderBLL.NewWayBillGet(ordIDs);
        }

        /// <summary>
        /// 物流订单撤销
        /// </summary>
        public string NewWayBillCancel(string ordIDs)
        {
            // Cancels the waybills for the given order ids.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            return OrderBLL.NewWayBillCancel(ordIDs);
        }

        /// <summary>
        /// 物流订单打印
        /// </summary>
        public string NewWayBillPrint(string ordIDs)
        {
            // Print request for the given orders. Whatever text OrderBLL produces is returned.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            return OrderBLL.NewWayBillPrint(ordIDs);
        }

        /// <summary>
        /// 查询物流订单
        /// </summary>
        public string NewWayBillQuerydetail(string ordIDs)
        {
            // Detail query for the given orders.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            return OrderBLL.NewWayBillQuerydetail(ordIDs);
        }


        /// <summary>
        /// 更新物流订单
        /// </summary>
        public string NewWayBillUpdate(string ordIDs)
        {
            // Update request for the given orders, returned unchanged.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            return OrderBLL.NewWayBillUpdate(ordIDs);
        }

        /// <summary>
        /// 判断该包裹是否已被取件
        /// </summary>
        public string NewWayBillProduct(string ordIDs)
        {
            // Asks OrderBLL whether the parcels have been picked up.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            return OrderBLL.NewWayBillProduct(ordIDs);
        }

        /// <summary>
        /// 物流订单跟踪
        /// </summary>
        public string NewWayBillSearch(string ordIDs)
        {
            // A one-argument overload of the two-argument NewWayBillSearch above, so COM exposes
            // one of them under a decorated name.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            return OrderBLL.NewWayBillSearch(ordIDs);
        }
        #endregion

        #region 更新门店数据

        /// <summary>
        /// 更新门店数据
        /// </summary>
        public string BranchDataUpdate(string companyID)
        {
            // Guard, then the store-data update for one company id.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            return OrderBLL.BranchDataUpdate(companyID);
        }

        #endregion

        #region 查询退换货消息

        public string CheckRefundSession(string strWebShopID)
        {
            string result = string.Empty;

            // The try wraps the guard as well. This method, DoRefund and DoRefundSingle are the
            // only ones that turn exceptions into returned text.
            try
            {
                result = CheckInitConn();
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }

                // The shop record is loaded first and handed to the RefundBLL constructor. The
                // same shop id is then passed again to the session check.
                result = new RefundBLL(TaoBaoDAL.GetWebshopToStorages(strWebShopID)).CheckRefundSession(strWebShopID);
            }
            catch (Exception err)
            {
                // Only the exception message is kept. The caller sees it as an ordinary non-empty
                // error string.
                result = err.Message;
            }
            return result;
        }

        #endregion


        #region 淘宝退换货信息处理

        public string DoRefund(string strWebShopID, string strFids,string sCode, string sRemark, string sEmpID)
        {
            string result = string.Empty;

            try
            {
                result = CheckInitConn();
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }

                // The shop record decides which refund flavour runs. If the lookup yields null,
                // reading ShopCategory throws and the catch returns that message.
                WebShopInfo shopinfo = TaoBaoDAL.GetWebshopToStorages(strWebShopID);
                RefundBLL blls = new RefundBLL(shopinfo);
                // The category is compared as an exact string. Each of the two known values calls
                // RefundAgree, differing only in the last flag (false, then true), and any other
                // value gets the "re-download the shop" text.
                if (shopinfo.ShopCategory == "淘宝")
                    result = blls.RefundAgree(strFids, sCode, sRemark, sEmpID,false);
                else if (shopinfo.ShopCategory == "天猫商城")
                    result = blls.RefundAgree(strFids, sCode, sRemark, sEmpID,true);
                else
                    result = "网店信息异常，请重新下载网店！";
 
                 
            }
            catch (Exception err)
            {
                // Returned without a prefix, unlike DoRefundSingle.
                result = err.Message;
            }
            return result;
             
        }

        public string DoRefundSingle(string strWebShopID, string refundFID, string refundCode, string sRemark, string sMessage, string sFileName, string sEmpID, bool isReturn)
        {
            string result = string.Empty;

            try
            {
                result = CheckInitConn();
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }

                // The shop record and RefundBLL are built per call, as in DoRefund, before the
                // category switch.
                WebShopInfo shopinfo = TaoBaoDAL.GetWebshopToStorages(strWebShopID);
                RefundBLL blls = new RefundBLL(shopinfo);
                // For the first category, isReturn is passed straight to RefuseSingle with the
                // last flag false. For the second, isReturn chooses between TMRefuseReturnGoods
                // and RefuseSingle with isReturn forced false and the last flag true.
                if (shopinfo.ShopCategory == "淘宝")
                    result = blls.RefuseSingle(refundFID, refundCode, sRemark, sMessage, sFileName, sEmpID, isReturn,false);
                else if (shopinfo.ShopCategory == "天猫商城")
                {
                    // In this branch, a return-goods refusal is a separate call and gets no
                    // isReturn argument.
                    if(isReturn)
                        result = blls.TMRefuseReturnGoods(refundFID, refundCode, sRemark, sMessage, sFileName, sEmpID);
                    else
                        result = blls.RefuseSingle(refundFID, refundCode, sRemark, sMessage, sFileName, sEmpID, false, true);
                }
                    
                else
                    result = "网店信息异常，请重新下载网店！";
            }
            catch (Exception err)
            {
                // The "操作异常:" prefix marks caught exceptions, so the caller can tell them apart
                // from business messages.
                result = "操作异常:" + err.Message;
            }
            return result;
        }
        #endregion

        #region 发起订单撤销

        /// <summary>
        /// 发起订单撤销
        /// </summary>
        public string TPLSailOrderCancel(string strOrdIDs, int tplType)
        {
            // Guard, then the cancel request for the id list with the caller's type code.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            return TPLOrdersBLL.TPLSailOrderCancel(strOrdIDs, tplType);
        }

        #endregion

        #region 发起采购退回单撤销

        /// <summary>
        /// 发起采购退回单撤销
        /// </summary>
        public string CancelSiltPurOrder(string strOrdIDs, int tplType = 5)
        {
            // C# default values are exported to COM as optional parameters with a default. A VB6
            // caller that omits tplType gets 5.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            return TPLOrdersBLL.TPLPurchaseOrderCancel(strOrdIDs, tplType);
        }

        public string CancelSiltReturnOrder(string strOrdIDs)
        {
            // Unlike the purchase cancel above, no type code is passed here.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            return TPLOrdersBLL.TPLReturnOrderCancel(strOrdIDs);
        }

        #endregion

        #region 发起销售出库单撤销

        /// <summary>
        /// 发起销售出库单撤销
        /// </summary>
        public string CancelSiltStockOutOrder(string strOrdIDs, int tplType = 5)
        {
            // Defaults tplType to 5 like CancelSiltPurOrder, then hands it to the stock-out
            // cancel.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            return TPLStockBLL.TPLStockOutCancel(strOrdIDs, tplType);
        }

        #endregion

        #region 发起卖家转寄订单
        public string TPLUploadTransferOrder(string strOrdIDs, int tplType = 1)
        {
            // The default type code here is 1, not 5.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            return TPLStockBLL.UploadTransfer(strOrdIDs, tplType);
        }
        #endregion

        #region 查询生鲜物流订单

        /// <summary>
        /// 查询生鲜物流订单
        /// </summary>
        public string GetShengXianLogisticsOrder(string ordIDs)
        {
            // Guard, then the query for the given orders.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            return OrderBLL.GetShengXianLogisticsOrder(ordIDs);
        }

        #endregion

        #region 生成生鲜物流订单

        public string CreateShengXianLogisticsOrder(string ordIDs)
        {
            // Guard, then creation of the logistics orders for the given ids.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            return OrderBLL.CreateShengXianLogisticsOrder(ordIDs);
        }

        #endregion

        #region 更新电话换取积分数据

        public string UpdateVIPPoints(string mobiles)
        {
            // The mobile numbers are passed through as one string. Splitting them is left to
            // OrderBLL.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            return OrderBLL.UpdateVIPPoints(mobiles);
        }
        #endregion

        #region 查询中通物流单标志

        public string GetZTOOrderMarke(string ordIDs)
        {
            // Guard, then the order-mark lookup for the given ids.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            return OrderBLL.GetZTOOrderMarke(ordIDs);
        }

        #endregion
        #region 下载科捷物流公司产品
        /// <summary>
        /// 下载科捷物流公司产品
        /// </summary>
        public string DownloadLogisticsProduct()
        {
            // Takes no arguments and only runs after the connection guard has passed. Its text is
            // returned unchanged.
            string result = string.Empty;
            result = CheckInitConn();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            return OrderBLL.DownloadLogisticsProduct();
            
        }
        #endregion
    }

}
