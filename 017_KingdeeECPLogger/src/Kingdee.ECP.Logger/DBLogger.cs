/*
 * Records sync log entries in ERP log tables, or appends them to a rolling local text file.
 * Shop-side overloads fill a KLogInfo and third-party-warehouse overloads fill a KTPLLogInfo with
 * order ID, description, type code and an optional task ID, then pass it to TaoBaoDAL or TPLDAL
 * InsertSynchLogIntoERP. Many short overloads forward to a central level-gated Write or TPLWrite,
 * or to FlowRecord or FlowTPLRecord. Error-code overloads build localized text through
 * ResManager.LoadKDString, and GetErrorInfo prefers the remote sub_msg text when one is given.
 * WriteTPLLogFile writes to a dated file that rolls over at 10 MB, and if file handling throws it
 * stores the error in the database instead.
 */
using System;
using System.IO;
using System.Xml;
using Kingdee.ECP.Model;
using Kingdee.ECP.ILogger;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.ECP.Resources;
using Kingdee.K3;

namespace Kingdee.ECP.Logger
{
    /// <summary>
    /// Has no fields, so its methods can be called in any order; shop-side methods write through
    /// TaoBaoDAL and warehouse-side methods through TPLDAL.
    /// </summary>
    public class DBLogger : ILogger.ILogger
    {
        /// <summary>
        /// 写入日志信息
        /// </summary>
        public void Write(TaskInfo task, WebShopInfo shopInfo, string strMess, LogType messType)
        {
            // Uses an empty order ID and level 4, so with the gate in the six-argument overload
            // this message is stored only when ECPConfig.LogLevel is 5 or higher.
            Write(task, shopInfo, strMess, string.Empty, messType, 4);
        }

        public void Write(TaskInfo task, WebShopInfo shopInfo, string strMess, string strTID)
        {
            // Keeps the caller's order ID and uses LogType.Product with level 4, so the same
            // LogLevel-above-4 rule applies.
            Write(task, shopInfo, strMess, strTID, LogType.Product, 4);
        }

        public void Write(TaskInfo task, WebShopInfo shopInfo, string strMess, LogType messType, int logLevel)
        {
            Write(task, shopInfo, strMess, string.Empty, messType, logLevel);
        }

        public void Write(TaskInfo task, WebShopInfo shopInfo, string strMess, string strTID, LogType messType, int logLevel)
        {
            // A record is written only when the configured level is strictly greater than
            // logLevel: with logLevel 4, a configured 4 returns here and a configured 5 writes.
            if (ECPConfig.LogLevel <= logLevel)
            {
                return;
            }

            KLogInfo log = new KLogInfo(shopInfo);
            // TypeCode -1 is the value every plain-message overload uses; the error overloads use
            // 0, 1, 3 or a value from the caller.
            log.TypeCode = -1;
            // shopInfo is dereferenced here, so it must not be null on this path.
            log.WebshopID = shopInfo.WebshopID;
            log.OrderID = strTID;
            log.Desc = strMess;
            // The task is optional; when it is null, TaskId keeps whatever KLogInfo gives it by
            // default.
            if (task != null)
            {
                log.TaskId = task.TaskId;
            }
            TaoBaoDAL.InsertSynchLogIntoERP(log);
        }

        /// <summary>
        /// 不能执行导单的日志
        /// </summary>
        public void Write(TaskInfo task, WebShopInfo shopInfo, string strTID, string strObject, string code)
        {
            KLogInfo log = new KLogInfo(shopInfo);
            string errorInfo = string.Empty;

            // Only codes "-1" to "-4" produce text; any other code leaves errorInfo empty, and a
            // record with that empty description is still written.
            switch (code)
            {
                case "-1":
                    // Placeholders are, in order: shop name, order ID, and the field or object
                    // named by strObject.
                    errorInfo = string.Format(ResManager.LoadKDString("网店[{0}]--订单[{1}]导入失败，[{2}]为必录字段，请到“网上销售订单对应设置”中设置字段对应关系或默认值！", "201105310000",SubSystemType.SCM), shopInfo.WebshopName, strTID, strObject);
                    break;
                case "-2":
                    errorInfo = string.Format(ResManager.LoadKDString("网店[{0}]--订单[{1}]导入失败，[{2}]未设置对应的货品信息，请在“网店商品对应设置”中设置！", "201105310000", SubSystemType.SCM), shopInfo.WebshopName, strTID, strObject);
                    break;
                case "-3":
                    errorInfo = string.Format(ResManager.LoadKDString("网店[{0}]--订单[{1}]导入失败，[{2}]未设置对应的辅助属性信息，请在“辅助属性对应设置”中设置！", "201105310000", SubSystemType.SCM), shopInfo.WebshopName, strTID, strObject);
                    break;
                case "-4":
                    errorInfo = string.Format(ResManager.LoadKDString("网店[{0}]--订单[{1}]导入失败，[{2}]转换的信息验证不通过，请在“网上销售订单字段对应设置”中设置！", "201105310000", SubSystemType.SCM), shopInfo.WebshopName, strTID, strObject);
                    break;
            }

            // Goes through FlowRecord with RecordType.Order, so the entry gets a record type and
            // CreateTime and is not subject to the LogLevel gate.
            FlowRecord(task, shopInfo, RecordType.Order, strTID, errorInfo);
        }

        /// <summary>
        /// 记录函数开始结束日志信息
        /// </summary>
        public void FunctionBegin(TaskInfo task, WebShopInfo shopInfo, string functionName, LogType messType)
        {
            // Begin markers are written only when ECPConfig.LogLevel is 8 or higher, a separate
            // threshold from the Write gate.
            if (ECPConfig.LogLevel > 7)
            {
                KLogInfo log = new KLogInfo(shopInfo);
                log.TypeCode = -1;
                log.WebshopID = shopInfo.WebshopID;
                log.OrderID = "";
                log.Desc = string.Format("操作{0} --开始", functionName);
                if (task != null)
                {
                    log.TaskId = task.TaskId;
                }
                TaoBaoDAL.InsertSynchLogIntoERP(log);
            }
        }

        /// <summary>
        /// 记录函数开始结束日志信息
        /// </summary>
        public void FunctionEnd(TaskInfo task, WebShopInfo shopInfo, string functionName, LogType messType)
        {
            // Same threshold and fields as FunctionBegin; only the description suffix differs, so
            // begin and end entries can be paired by functionName.
            if (ECPConfig.LogLevel > 7)
            {
                KLogInfo log = new KLogInfo(shopInfo);
                log.TypeCode = -1;
                log.WebshopID = shopInfo.WebshopID;
                log.OrderID = "";
                log.Desc = string.Format("操作{0} --结束", functionName);
                if (task != null)
                {
                    log.TaskId = task.TaskId;
                }
                TaoBaoDAL.InsertSynchLogIntoERP(log);
            }
        }

        /// <summary>
        /// 写入订单执行流程的日志信息
        /// </summary>
        public void FlowRecord(TaskInfo task, WebShopInfo shopInfo, RecordType recordType, string strOrderId, string strMess)
        {
            // Unlike Write, this sets RecordType and CreateTime and leaves TypeCode and WebshopID
            // as the KLogInfo constructor sets them; no level gate applies.
            KLogInfo log = new KLogInfo(shopInfo);
            log.OrderID = strOrderId;
            log.Desc = strMess;
            log.RecordType = (int)recordType;
            // The local clock is used, not UTC.
            log.CreateTime = DateTime.Now;
            if (task != null)
            {
                log.TaskId = task.TaskId;
            }
            TaoBaoDAL.InsertSynchLogIntoERP(log);
        }

        /// <summary>
        /// 写入订单执行流程的日志信息（第三方仓库）
        /// 
        /// </summary>
        public void FlowTPLRecord(TaskInfo task, WebTPLInfo tplInfo, RecordType recordType, string strOrderId, string strMess)
        {
            // Same as the shop-side FlowRecord, but for a third-party warehouse, and stored
            // through TPLDAL.
            KTPLLogInfo log = new KTPLLogInfo(tplInfo);
            log.OrderID = strOrderId;
            log.Desc = strMess;
            log.RecordType = (int)recordType;
            log.CreateTime = DateTime.Now;
            if (task != null)
            {
                log.TaskId = task.TaskId;
            }
            TPLDAL.InsertSynchLogIntoERP(log);
        }

        /// <summary>
        /// 写入订单执行流程的日志信息（第三方仓库）
        /// </summary>
        public void FlowTPLRecord(WebTPLInfo tplInfo, RecordType recordType, string strOrderId, string strMess)
        {
            // Passes a null task, so TaskId keeps its default.
            FlowTPLRecord(null, tplInfo, recordType, strOrderId, strMess);
        }

        /// <summary>
        /// 记载第三方仓库执行的日志
        /// </summary>
        public void TPLWrite(WebTPLInfo tplInfo, string strMess)
        {
            // Has no task, order or level gate; the message is always stored with TypeCode -1.
            KTPLLogInfo log = new KTPLLogInfo(tplInfo);
            log.TypeCode = -1;
            log.OrderID = "";
            log.Desc = strMess;
            TPLDAL.InsertSynchLogIntoERP(log);
        }

        /// <summary>
        /// 写入网店执行流程的日志信息
        /// </summary>
        public void TPLWrite(String strError)
        {
            // Uses the parameterless constructor because no warehouse is known, and sets WebTPLID
            // to empty explicitly.
            KTPLLogInfo log = new KTPLLogInfo();
            log.TypeCode = -1;
            log.WebTPLID = "";
            log.OrderID = "";
            log.Desc = strError;
            TPLDAL.InsertSynchLogIntoERP(log);
        }

        /// <summary>
        /// 导入出库单日志
        /// </summary>
        public void TPLWrite(TaskInfo task, WebTPLInfo tplInfo, string strMess, LogType messType)
        {
            // Uses the same level-4 default as the shop-side Write, so this is stored only when
            // LogLevel is above 4.
            TPLWrite(task, tplInfo, strMess, string.Empty, messType, 4);
        }

        public void TPLWrite(TaskInfo task, WebTPLInfo tplInfo, string strMess, string strTID, LogType messType, int logLevel)
        {
            // Same strict-greater-than gate as the shop-side Write.
            if (ECPConfig.LogLevel <= logLevel)
            {
                return;
            }

            KTPLLogInfo log = new KTPLLogInfo(tplInfo);
            log.TypeCode = -1;
            // tplInfo is dereferenced here, so it must not be null on this path.
            log.WebTPLID = tplInfo.FWebtplID;
            log.OrderID = strTID;
            log.Desc = strMess;
            if (task != null)
            {
                log.TaskId = task.TaskId;
            }
            TPLDAL.InsertSynchLogIntoERP(log);
        }

        /// <summary>
        /// 写入订单执行流程的日志信息
        /// </summary>
        public void FlowRecord(WebShopInfo shopInfo, RecordType recordType, string strOrderId, string strMess)
        {
            FlowRecord(null, shopInfo, recordType, strOrderId, strMess);
        }

        /// <summary>
        /// 写入网店执行流程的日志信息
        /// </summary>
        public void Write(WebShopInfo shopInfo, string strMess)
        {
            // No level gate and no task: every call stores one TypeCode -1 record.
            KLogInfo log = new KLogInfo(shopInfo);
            log.TypeCode = -1;
            log.OrderID = "";
            log.Desc = strMess;
            TaoBaoDAL.InsertSynchLogIntoERP(log);
        }

        /// <summary>
        /// 授权认证失败
        /// </summary>
        public void Write(WebShopInfo shopInfo, string code, XmlNode sub_msg)
        {
            KLogInfo log = new KLogInfo(shopInfo);
            string error_Info = string.Empty;
            // Network failure ("-1") and login failure ("0") get TypeCode 0, and every other code
            // gets 1; for example, code "27" is stored as 1.
            int iLogType = 1;
            // The shop ID falls back to empty when shopInfo is null.
            string strWebShopID = shopInfo == null ? "" : shopInfo.WebshopID;
            if (code.Equals("-1") || code.Equals("0"))
                iLogType = 0;
            error_Info = GetErrorInfo(shopInfo, code, sub_msg);
            log.TypeCode = iLogType;
            log.WebshopID = strWebShopID;
            log.OrderID = "";
            log.Desc = error_Info;
            TaoBaoDAL.InsertSynchLogIntoERP(log);
        }

        /// <summary>
        /// 授权认证失败
        /// </summary>
        public void Write(WebShopInfo shopInfo, string code, XmlNode sub_msg, ref string strErrorMsg)
        {
            KLogInfo log = new KLogInfo(shopInfo);
            string error_Info = string.Empty;
            int iLogType = 1;
            string strWebShopID = shopInfo == null ? "" : shopInfo.WebshopID;
            if (code.Equals("-1") || code.Equals("0"))
                iLogType = 0;
            error_Info = GetErrorInfo(shopInfo, code, sub_msg);
            log.TypeCode = iLogType;
            log.WebshopID = strWebShopID;
            log.OrderID = "";
            log.Desc = error_Info;
            // The message is handed back through strErrorMsg before the insert, so the caller gets
            // it even if the insert throws.
            strErrorMsg = error_Info;
            TaoBaoDAL.InsertSynchLogIntoERP(log);
        }

        /// <summary>
        /// 发货异常
        /// </summary>
        public void Write(WebShopInfo shopInfo, string strNumIID, string strErrorSKU, int iErrorType)
        {
            KLogInfo log = new KLogInfo(shopInfo);
            string errorInfo = string.Empty;
            // Placeholders are shop name, item ID and SKU text.
            errorInfo = string.Format(ResManager.LoadKDString("网店[{0}]--商品[{1}]--SKU属性[{2}]反写库存失败！", "201105310000",SubSystemType.SCM), shopInfo.WebshopName, strNumIID, strErrorSKU);
            // Unlike the other error overloads, the caller decides the TypeCode.
            log.TypeCode = iErrorType;
            log.WebshopID = shopInfo.WebshopID;
            log.OrderID = "";
            log.Desc = errorInfo;
            TaoBaoDAL.InsertSynchLogIntoERP(log);
        }

        public void Write(WebShopInfo shopInfo, string strFID, string strNumIID, string code, XmlNode sub_msg)
        {
            KLogInfo log = new KLogInfo(shopInfo);
            string errorInfo = string.Empty;
            // Stock write-back failures are stored as TypeCode 3, and the OrderID column holds
            // strFID, not an order number.
            int iLogType = 3;
            errorInfo = GetErrorInfo(shopInfo, code, sub_msg);
            // The GetErrorInfo text becomes the third placeholder; for a code with no text, the
            // message ends right after the comma.
            errorInfo = string.Format(ResManager.LoadKDString("网店[{0}]--商品[{1}]反写库存失败，{2}", "201105310000",SubSystemType.SCM), shopInfo.WebshopName, strNumIID, errorInfo);
            log.TypeCode = iLogType;
            log.WebshopID = shopInfo.WebshopID;
            log.OrderID = strFID;
            log.Desc = errorInfo;
            TaoBaoDAL.InsertSynchLogIntoERP(log);             
        }

        public void Write(WebShopInfo shopInfo, string strTID, string code, XmlNode sub_msg)
        {
            KLogInfo log = new KLogInfo(shopInfo);
            string errorInfo = string.Empty;
            // Order write-back failures also use TypeCode 3, with the order ID stored in OrderID.
            int iLogType = 3;
            errorInfo = GetErrorInfo(shopInfo, code, sub_msg);
            errorInfo = string.Format(ResManager.LoadKDString("网店[{0}]--订单[{1}]反写失败，{2}", "201105310000", SubSystemType.SCM), shopInfo.WebshopName, strTID, errorInfo);
            log.TypeCode = iLogType;
            log.WebshopID = shopInfo.WebshopID;
            log.OrderID = strTID;
            log.Desc = errorInfo;
            TaoBaoDAL.InsertSynchLogIntoERP(log); 
        }

        /// <summary>
        /// 根据内部错误码返回错误信息
        /// </summary>
        private string GetErrorInfo(WebShopInfo storage, string code, XmlNode sub_msg)
        {
            string error = string.Empty;
            try
            {
                // For codes 10 to 43, the remote sub_msg text wins whenever sub_msg is not null;
                // "-1" and "0" always use local text; a code not listed returns an empty string.
                switch (code)
                {
                    case "-1":
                        error = ResManager.LoadKDString("网络连接失败，请检测网络环境！", "201105310000",SubSystemType.SCM);
                        break;
                    case "0":
                        // Only this case reads storage, so storage must not be null when the code
                        // is "0".
                        error = string.Format(ResManager.LoadKDString("网店登录失败，请检查“网店对应仓库设置”中的[{0}]的网店地址、用户名、密码信息！", "201105310000", SubSystemType.SCM), storage.WebshopName);
                        break;
                    case "10":
                        error = sub_msg != null ? sub_msg.InnerText : ResManager.LoadKDString("服务不可用！", "201105310000", SubSystemType.SCM);
                        break;
                    case "12":
                        error = sub_msg != null ? sub_msg.InnerText : ResManager.LoadKDString("用户权限不足，应用没有权限调用中级或高级权限的接口，可在合作伙伴后台提交权限申请！", "201105310000", SubSystemType.SCM);
                        break;
                    case "15":
                        error = sub_msg != null ? sub_msg.InnerText : ResManager.LoadKDString("远程服务出错，API调用后端服务出错，首先查看自己的参数是否合法，如果参数没有问题请过一段时间再尝试 ！", "201105310000", SubSystemType.SCM);
                        break;
                    case "22":
                        error = sub_msg != null ? sub_msg.InnerText : ResManager.LoadKDString("传入的method字段必需是你所调用的API的名称，并且该API是确实存在的 ！", "201105310000", SubSystemType.SCM);
                        break;
                    // Codes "24" and "25" share one fallback message.
                    case "24":
                    case "25":
                        error = sub_msg != null ? sub_msg.InnerText : ResManager.LoadKDString("缺少签名参数，传入的参数中必需包含有效sign字段 ！", "201105310000", SubSystemType.SCM);
                        break;
                    case "26":
                        error = sub_msg != null ? sub_msg.InnerText : ResManager.LoadKDString("缺少SessionKey参数,传入的参数中必需包含session字段！", "201105310000", SubSystemType.SCM);
                        break;
                    case "27":
                        error = sub_msg != null ? sub_msg.InnerText : ResManager.LoadKDString("无效的SessionKey参数，传入的session必需是用户绑定session拿到的，如果报session不合法可能是用户没有绑定session或session过期造成的，用户需要重新绑定一下然后传入新的sessionKey ！", "201105310000", SubSystemType.SCM);
                        break;
                    case "28":
                        error = sub_msg != null ? sub_msg.InnerText : ResManager.LoadKDString("缺少AppKey参数，传入的参数必需包含app_key字段 ！", "201105310000", SubSystemType.SCM);
                        break;
                    case "29":
                        error = sub_msg != null ? sub_msg.InnerText : ResManager.LoadKDString("无效的AppKey参数，应用所处的环境跟选择的环境不一致！", "201105310000", SubSystemType.SCM);
                        break;
                    case "40":
                        error = sub_msg != null ? sub_msg.InnerText : ResManager.LoadKDString("API文档中设置为必选的参数是必传的！", "201105310000", SubSystemType.SCM);
                        break;
                    case "43":
                        error = sub_msg != null ? sub_msg.InnerText : ResManager.LoadKDString("参数错误，一般是用户传入参数非法引起的，请仔细检查入参格式、范围是否一一对应！", "201105310000", SubSystemType.SCM);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return error;
        }

        /// <summary>
        /// 写入网店执行流程的日志信息
        /// </summary>
        public void Write(String strError)
        {
            // No shop context, so WebshopID is set to empty and the parameterless constructor is
            // used.
            KLogInfo log = new KLogInfo();
            log.TypeCode = -1;
            log.WebshopID = "";
            log.OrderID = "";
            log.Desc = strError;
            TaoBaoDAL.InsertSynchLogIntoERP(log);
        }

        /// <summary>
        /// Appends one entry to a dated file under the application base directory; if any file
        /// operation throws, the error is stored through FlowTPLRecord instead.
        /// </summary>
        public void WriteTPLLogFile(TaskInfo task, WebTPLInfo tplInfo, RecordType recordType, string strOrderId, string strMess)
        {
            try
            {
                // Clearing old logs runs only when the dated file is first found missing, and not
                // again after a rollover in the same call.
                bool bDelete = true;
                // 生成日志文件
                string logPath = AppDomain.CurrentDomain.BaseDirectory + "Order100Log";

                // 文件目录不存在则生成
                if (!Directory.Exists(logPath))
                {
                    Directory.CreateDirectory(logPath);
                    // 有隐藏文件属性不能写入
                    DirectoryInfo dirInfo = new DirectoryInfo(logPath);
                    dirInfo.Attributes = 0;
                    dirInfo = null;
                }

                // 查看日志是否存在
                string datePath = logPath + @"\" + DateTime.Now.ToString("yyyy-MM-dd") + ".log";

                // 日志是否超过10M
                FileInfo logFileInfo;

                // Ends once the dated file exists and is no larger than 10 MB; a larger file is
                // renamed and the next pass creates a new, empty one.
                while (true)
                {
                    // 写入日志信息
                    logFileInfo = new FileInfo(datePath);

                    // 判断日志是否存在
                    if (!logFileInfo.Exists)
                    {
                        // 按日期删除历史日志
                        if (bDelete)
                        {
                            DirectoryInfo dirInfo = new DirectoryInfo(logPath);
                            FileInfo[] files = dirInfo.GetFiles();  // 文件目录相信信息
                            foreach (FileInfo file in files)
                            {
                                // 非日志文件不操作
                                if (file.Name.Length >= 10)
                                {
                                    try
                                    {
                                        // Names shorter than 10 characters are skipped (a dated
                                        // name such as yyyy-MM-dd.log has 14). Files created more
                                        // than a month ago are deleted, and a failure on one file
                                        // is ignored so the scan goes on.
                                        if (file.CreationTime < DateTime.Now.AddMonths(-1))
                                        {
                                            file.Delete();
                                        }
                                    }
                                    catch
                                    { }
                                }
                            }
                            dirInfo = null;
                        }

                        // The empty file is created and its handle closed before OpenWrite opens
                        // it again.
                        FileStream temp = File.Create(datePath);
                        temp.Close();
                        temp = null;
                        // A new FileInfo is made so that Length describes the file just created.
                        logFileInfo = new FileInfo(datePath);
                    }

                    // 日志小于10M则写入
                    if (logFileInfo.Length <= 10485760)
                    {
                        // 10485760 is 10 × 1024 × 1024 bytes; a file of exactly that size is still
                        // written to.
                        break;
                    }

                    // 超过10m则备份
                    logFileInfo.MoveTo(logPath + @"\" + DateTime.Now.ToString("yyyy-MM-dd hh-mm-ss") + ".log");
                    // The rename uses a stamp down to the second, and it stops later passes from
                    // clearing old logs again.
                    bDelete = false;
                }

                // OpenWrite starts at position 0, so the seek below is needed to append rather
                // than overwrite existing text.
                using (FileStream fs = logFileInfo.OpenWrite())
                {
                    StreamWriter sw = new StreamWriter(fs);
                    sw.BaseStream.Seek(0, SeekOrigin.End);
                    sw.Write(Environment.NewLine);
                    sw.Write("时间 : ");
                    sw.Write("{0} {1} ", DateTime.Now.ToLongDateString(), DateTime.Now.ToLongTimeString());
                    sw.Write(Environment.NewLine);
                    // The warehouse header line is written only when tplInfo is given; the message
                    // and separator are always written.
                    if (tplInfo != null)
                    {
                        sw.Write("第三方仓储类型:[{0}] 内码FID:[{1}]  仓库ID:[{2}]  仓库名称：[{3}]    单据号:[{4}] ",
                            tplInfo.FWebtplType, tplInfo.FID, tplInfo.FWebtplID, tplInfo.FWebtplName, strOrderId);
                        sw.Write(Environment.NewLine);
                    }
                    sw.Write(strMess);
                    sw.Write(Environment.NewLine);
                    sw.Write("------------------------------------");
                    sw.Write(Environment.NewLine);
                    sw.Flush();
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                // The database entry keeps the caller's task, warehouse, record type and order ID,
                // with the exception text prefixed.
                FlowTPLRecord(task, tplInfo, recordType, strOrderId, "写入本地日志失败：" + ex.Message);
            }
        }
    }
}
