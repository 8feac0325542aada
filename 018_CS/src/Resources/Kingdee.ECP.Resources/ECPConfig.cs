/*
 * Holds process-wide settings as public static fields. ECPConfig carries tunable defaults and
 * Config carries the current task's run parameters. Any code can change them at any time, and
 * nothing here synchronizes that.
 */
using System;
using System.IO;

namespace Kingdee.ECP.Resources
{
    /// <summary>
    /// 运行配置：默认值，启动时由AccountBLL.InitConfigurationSetting按app.config改写
    /// </summary>
    public static class ECPConfig
    {
        public static int LogLevel = 5;
        public static int LogInfoMaxLen = 2000;
        public static int DownloadDataTimeOut = 30;
        /// <summary>
        /// Derived on each read, so changing DownloadDataTimeOut takes effect at once: 30 minutes
        /// gives 1800 seconds.
        /// </summary>
        public static int DownloadDataTimeOutSecond { get { return DownloadDataTimeOut * 60; } }
        public static int ThreadNum = 5;
        public static int OrderMaxNum = 100;
        public static int GoodsMaxNum = 100;
        public static bool IsDEBUG = false;
        public static string GetTokenUrl = string.Empty;
        /// <summary>
        /// Resolved once, next to the application's base directory.
        /// </summary>
        public static string DataConverterConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DataConverter.config");
        public static DateTime _PROPSDATE = new DateTime(1990, 1, 1);
    }

    /// <summary>
    /// 当前任务的运行参数
    /// </summary>
    public static class Config
    {
        /// <summary>
        /// Unassigned fields start at the language defaults: 0 and false.
        /// </summary>
        public static int mode;
        public static bool AssignTime;
        /// <summary>
        /// 第一次下载订单期初FID
        /// </summary>
        public static int FirstFID;
        public static int AdminID = 16394;
    }
}
namespace Kingdee.ECP.Resources.TPL
{
    public enum ReturnResult
    {
        /// <summary>
        /// Success is 1, so default(ReturnResult), which is 0, matches neither member.
        /// </summary>
        Success = 1,
        Error = 2,
    }
}
