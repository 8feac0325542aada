/*
 * Wraps the client-side service objects used by the promotion screens for permission checks, a
 * per-activity network lock, operation logging and help. Failures become AccessException when a
 * permission is missing and NetControlException when the lock is held elsewhere, so callers can
 * catch them separately. The lock and the log share a function id built from the activity type.
 * Every call except help passes SQLConnection.PropsString.
 */
using System;
using Kingdee.Store.PromotionBussiness;
using Kingdee.Store.PromotionBussiness.DAL;
using Kingdee.Store.VBService;

namespace Kingdee.Store.SalePromotion
{
    /// <summary>
    /// 没有操作权限
    /// </summary>
    public class AccessException : Exception
    {
        public AccessException(string message) : base(message) { }
    }

    /// <summary>
    /// 网络互斥：记录正被其他用户操作
    /// </summary>
    public class NetControlException : Exception
    {
        public NetControlException(string message) : base(message) { }
    }

    /// <summary>
    /// 促销界面调用 K/3 客户端服务（权限、网络互斥、上机日志、帮助）
    /// </summary>
    public static class VBServiceHelper
    {
        /// <summary>
        /// 促销的 K/3 权限对象类型；对象ID为活动类型
        /// </summary>
        public const int ObjectType = 5112;

        /// <summary>
        /// 活动类型对应的功能号（网络互斥、上机日志）
        /// </summary>
        private static string FuncID(Enum_FActivityType type)
        {
            // Prefixes the numeric activity type, so a type with value 11 gives "EC11".
            return "EC" + ((int)type).ToString();
        }

        /// <summary>
        /// 权限检查，无权限时抛出 AccessException
        /// </summary>
        public static void CheckAccess(Enum_FActivityType type, Enum_Operation operation)
        {
            // The operation's numeric value is passed as the right being checked. A false result
            // throws, and a true one returns without doing anything else.
            if (!new kdEBCGLView().CheckAccess(SQLConnection.PropsString, ObjectType, (int)type, (int)operation))
            {
                throw new AccessException("您没有" + ActivityDal.TransferActivityType(type) + "的此项操作权限，请与系统管理员联系！");
            }
        }

        /// <summary>
        /// 对活动加网络互斥，已被其他用户占用时抛出 NetControlException
        /// </summary>
        public static void SetNetControl(NetControl netControl, Enum_FActivityType type, int activityId)
        {
            // Any exception from SetControl is rethrown as NetControlException with the original
            // message appended, so callers only need to catch that one type.
            try
            {
                netControl.SetControl(FuncID(type), activityId, SQLConnection.PropsString);
            }
            catch (Exception ex)
            {
                throw new NetControlException("该活动正在被其他用户操作，请稍后再试！" + ex.Message);
            }
        }

        /// <summary>
        /// 释放网络互斥（未加互斥时不做处理）
        /// </summary>
        public static void ReleaseNetControl(NetControl netControl)
        {
            // Accepts null, so callers can release unconditionally even when no lock object was
            // created.
            if (netControl != null)
            {
                netControl.ReleaseControl(SQLConnection.PropsString);
            }
        }

        /// <summary>
        /// 写上机日志
        /// </summary>
        public static void WriteLog(Enum_FActivityType type, string description, string machineName, string ipAddress)
        {
            // Uses the same function id as the lock for this activity type.
            new kdEBCGLView().Writelog(SQLConnection.PropsString, FuncID(type), 5, description, machineName, ipAddress);
        }

        /// <summary>
        /// 显示帮助
        /// </summary>
        public static void ShowHELP(Enum_FActivityType type)
        {
            // Passes the activity type's numeric value, widened to long.
            new HelpDocCalling().ShowHelp((long)type);
        }
    }
}
