/*
 * Exceptions that carry log text; the KLogInfo constructor rewrites the entry's description into a
 * report of reason, creating method and stack, and stamps its time.
 */
using Kingdee.ECP.Model;
using System;
using System.Text;

namespace Kingdee.ECP.KException
{
    /// <summary>
    /// 流程中断异常(可预期的异常)
    /// </summary>
    public class DetailLogException : Exception
    {
        /// <summary>
        /// Hidden so that no instance can be made without a message.
        /// </summary>
        private DetailLogException() { }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="strException"></param>
        public DetailLogException(string strException)
            : base(strException)
        {
            KLogInfo logInfo = new KLogInfo();
            logInfo.Desc = (TargetSite != null ? TargetSite.Name : string.Empty) + " 发现预期外的异常： "+strException;
            logInfo.CreateTime = DateTime.Now;
        }

        public DetailLogException(KLogInfo log)
            : base(log.Desc)
        {
            //尚未抛出，位置和堆栈取自构造处
            System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace(1);
            StringBuilder sb = new StringBuilder();
            sb.Append("原因 ：").Append(this.Message).AppendLine();
            // StackTrace(1) skipped this constructor, so frame 0 is the method that created the
            // exception; with no frames the location is left empty.
            sb.Append("位置 ：").Append(trace.FrameCount > 0 ? trace.GetFrame(0).GetMethod().Name : string.Empty).AppendLine();
            sb.Append("堆栈 ：").Append(trace.ToString()).AppendLine();

            // Message was already set from the original Desc by the base call, so only the log
            // entry gets the expanded text.
            log.Desc = sb.ToString();
            log.CreateTime = DateTime.Now;
        }
    }
}
