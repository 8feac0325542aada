/*
 * Defines the logging contract: plain, shop, task and third-party warehouse (TPL) Write overloads,
 * begin/end markers and flow records. It also defines the enums these overloads take. LogManager
 * hands out one shared DBLogger created when the type is initialized, and LoggerExtensions adds a
 * module-tagged overload on top of the interface.
 */
using System;
using System.Xml;
using Kingdee.ECP.Model;

namespace Kingdee.ECP.ILogger
{
    /// <summary>
    /// 日志接口（实现：Kingdee.ECP.Logger.DBLogger）
    /// </summary>
    public interface ILogger
    {
        void Write(string strError);
        void Write(WebShopInfo shopInfo, string strMess);
        void Write(TaskInfo task, WebShopInfo shopInfo, string strMess, LogType messType);
        void Write(TaskInfo task, WebShopInfo shopInfo, string strMess, string strTID);
        void Write(TaskInfo task, WebShopInfo shopInfo, string strMess, LogType messType, int logLevel);
        void Write(TaskInfo task, WebShopInfo shopInfo, string strMess, string strTID, LogType messType, int logLevel);
        void Write(TaskInfo task, WebShopInfo shopInfo, string strTID, string strObject, string code);
        void Write(WebShopInfo shopInfo, string code, XmlNode sub_msg);
        void Write(WebShopInfo shopInfo, string code, XmlNode sub_msg, ref string strErrorMsg);
        void Write(WebShopInfo shopInfo, string strNumIID, string strErrorSKU, int iErrorType);
        void Write(WebShopInfo shopInfo, string strFID, string strNumIID, string code, XmlNode sub_msg);
        void Write(WebShopInfo shopInfo, string strTID, string code, XmlNode sub_msg);
        void FunctionBegin(TaskInfo task, WebShopInfo shopInfo, string functionName, LogType messType);
        void FunctionEnd(TaskInfo task, WebShopInfo shopInfo, string functionName, LogType messType);
        void FlowRecord(TaskInfo task, WebShopInfo shopInfo, RecordType recordType, string strOrderId, string strMess);
        void FlowRecord(WebShopInfo shopInfo, RecordType recordType, string strOrderId, string strMess);
        void FlowTPLRecord(TaskInfo task, WebTPLInfo tplInfo, RecordType recordType, string strOrderId, string strMess);
        void FlowTPLRecord(WebTPLInfo tplInfo, RecordType recordType, string strOrderId, string strMess);
        void TPLWrite(string strError);
        void TPLWrite(WebTPLInfo tplInfo, string strMess);
        void TPLWrite(TaskInfo task, WebTPLInfo tplInfo, string strMess, LogType messType);
        void TPLWrite(TaskInfo task, WebTPLInfo tplInfo, string strMess, string strTID, LogType messType, int logLevel);
        void WriteTPLLogFile(TaskInfo task, WebTPLInfo tplInfo, RecordType recordType, string strOrderId, string strMess);
    }

    /// <summary>
    /// 日志类别
    /// </summary>
    public enum LogType
    {
        /// <summary>
        /// No values are given explicitly, so they run 0 to 15 in declaration order (业务 = 15);
        /// inserting a member shifts every later value.
        /// </summary>
        Product, Debug, Error, Warn, Process, Task, RUN, Body, BaseType, BizDetail, ApplicationError, COMMON_PARSE, ConvertData,
        ERR_LOG, KoSyncFinance, 业务,
    }

    /// <summary>
    /// 日志记录类型（存于日志表的FRecordType）
    /// </summary>
    public enum RecordType
    {
        /// <summary>
        /// Several names share each value. ToString on such a value returns one of its names
        /// without a guaranteed choice, so (RecordType)3 may print ERROR, Exception, FAIL or
        /// 业务执行错误.
        /// </summary>
        Normal = 0, NORMAL = 0, NormalType = 0,
        Info = 1, INFO = 1, Information = 1, LogInformational = 1, MESSAGE = 1,
        WARN = 2, WarningType = 2,
        ERROR = 3, Exception = 3, FAIL = 3, 业务执行错误 = 3,
        Order = 4,
        Flow = 5, FlowLog = 5, RunFlow = 5, RUN = 5, Progress = 5, Start = 5, TaskStart = 5, ExecMsg = 5,
        /// <summary>
        /// These numbers are stored in FRecordType, so existing values must not be renumbered.
        /// </summary>
        TradeFail = 6, PackagedGoodsFail = 7, TidConvert = 8, SUCCESS_MSG = 9, AnalysisResult = 10, Complicated = 11,
        Log = 12, LogicOp = 13, Plugin = 14, Release = 15, Txt = 16,
    }

    /// <summary>
    /// 模块
    /// </summary>
    public enum ModuleID
    {
        下载 = 1,
    }
}

namespace Kingdee.ECP.LogFactory
{
    /// <summary>
    /// 取共用的日志对象
    /// </summary>
    public static class LogManager
    {
        /// <summary>
        /// Created once at type initialization; every GetLogger call returns this same instance, so
        /// callers on different threads share it.
        /// </summary>
        private static readonly ILogger.ILogger logger = new Kingdee.ECP.Logger.DBLogger();


        public static ILogger.ILogger GetLogger()
        {
            return logger;
        }
    }
}

namespace Kingdee.ECP
{
    public static class LoggerExtensions
    {
        /// <summary>
        /// 按模块写日志
        /// </summary>
        public static void Write(this ILogger.ILogger logger, TaskInfo task, WebShopInfo shopInfo, string strMess, ILogger.LogType messType, ILogger.ModuleID module)
        {
            // Delegates to the four-argument Write overload of the interface.
            logger.Write(task, shopInfo, strMess, messType);
        }
    }
}
