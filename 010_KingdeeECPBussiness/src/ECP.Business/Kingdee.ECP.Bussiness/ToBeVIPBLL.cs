/*
 * Sends member marketing text messages at set daytime hours on a background task. Do uses the same
 * minute gating as the storage timer: it skips while a run is active, clears the record sets
 * between 01:00 and 01:04, and starts at most one run per minute. The run reads the marketing
 * configuration, and when the timed birthday campaign is on and has not been sent today, it calls
 * SendMarkingMessage, which goes through K3MWebOrder and logs the outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.ECP.LogFactory;
using Kingdee.ECP.KISOpAdapter;
using System.Threading.Tasks;
using System.Data;

namespace Kingdee.ECP.Bussiness
{
    public class ToBeVIPBLL
    {
        /// <summary>
        /// Minutes of the day already started; with SPITETIME 1, every minute passes the interval
        /// test, so this set alone stops repeat runs within a minute.
        /// </summary>
        readonly HashSet<int> optMinute;

        /// <summary>
        /// Hours in which a send was started; an hour is added only after SendMarkingMessage
        /// returns.
        /// </summary>
        readonly HashSet<int> optHour;

        readonly HashSet<int> optToHour;

        /// <summary>
        /// 线程是否在执行
        /// </summary>
        volatile bool isDoing;
        /// <summary>
        /// 每分钟计数1,2,3...
        /// </summary>

        readonly int SPITETIME = 1;

        readonly int fixHour;

        readonly int fixMiniute;

        /// <summary>
        /// Hours 9 to 11 and 14 to 19, the only hours in which sending is attempted.
        /// </summary>
        readonly HashSet<int> fixTime;

        readonly bool bAutoToVIP;

        public ToBeVIPBLL()
        {
            optMinute = new HashSet<int>();
            optHour = new HashSet<int>();
            optToHour = new HashSet<int>();
            ///定义需要发送短信通知的时间点
            fixTime = new HashSet<int>() { 9, 10, 11, 14, 15, 16, 17, 18, 19 };
            ///是否自动转VIP

            bAutoToVIP = TaoBaoDAL.GetAutoToVIP() == "1";
        }

        public void Do()
        {
            ///正在执行，就不要重复进入
            if (isDoing)
            {
                return;
            }
            ///当前时间
            DateTime dtNow = DateTime.Now;
            dtNow = new DateTime(dtNow.Year, dtNow.Month, dtNow.Day, dtNow.Hour, dtNow.Minute, 0);
            ///凌晨时执行，清空集合数据
            if (dtNow.Hour == 1 && dtNow.Minute < 5)
            {
                optMinute.Clear();
                optToHour.Clear();
                optHour.Clear();
                return;
            }

            ///总分钟数0,1,2,3...
            int totalMinutes = Convert.ToInt32((dtNow - DateTime.Today).TotalMinutes);
            ///执行频率
            if (totalMinutes % SPITETIME != 0)
            {
                return;
            }
            ///还在字典中，说明还没到下一分钟
            if (optMinute.Contains(totalMinutes))
            {
                return;
            }
            ///添加到字典中
            optMinute.Add(totalMinutes);
            ///开始做事
            isDoing = true;
            ///开始运行线程
            Task.Factory.StartNew(() =>
            {
                try
                {
                    ///指定时间发送短信
                    if (fixTime.Contains(dtNow.Hour)
                         && dtNow.Minute > 1
                        )
                    {
                        // An hour is marked only after a send, so when the configuration check
                        // fails the check is repeated on every later minute of that hour.
                        if (!optHour.Contains(dtNow.Hour))
                        {
                            ///会员营销配置
                            DataTable dt = TaoBaoDAL.GetMarketingConfig();

                            #region 生日前3、7天营销变更为每小时1次，一直发送，直到定时营销关闭后，则停止发送
                            int iCount = dt.Rows.Count;
                            // The send needs FIsStart to read exactly True after trimming, and the
                            // last send date, formatted as yyyyMMdd, must differ from today's date
                            // in the same format.
                            string sToday = DateTime.Now.ToString("yyyyMMdd");
                            string sLastDate = "";
                            // Row index 1 holds the timed birthday campaign; fewer than two rows
                            // or a null FSendUpdateDate leaves the last-send date empty, which
                            // never equals today.
                            if (iCount < 2 || dt.Rows[1].IsNull("FSendUpdateDate"))//着1行是 生前3天7天的短信，为"" 
                            {
                                sLastDate = "";
                            }
                            else
                            {
                                sLastDate = dt.Rows[1].Field<DateTime>("FSendUpdateDate").ToString("yyyyMMdd");
                            }
                            ///只有有营销配置且定时短信已开启时进入
                            if (iCount > 1 && dt.Rows[1]["FIsStart"].ToString().Trim() == "True"
                                && sLastDate != sToday)
                            {
                                ///发短信
                                SendMarkingMessage("2");

                                ///添加已运行会员营销标识
                                optHour.Add(dtNow.Hour);
                            }
                            #endregion

                        }
                    }
                }
                catch (Exception ex)
                {
                    //记录日志
                    LogManager.GetLogger().Write("发送生日关怀短信出错:" + ex.Message);
                }
                ///下一分钟可以再运行了
                isDoing = false;
            }
       );
        }


        /// <summary>
        /// Passes the message type through to K3MWebOrder, where an empty result means success; any
        /// exception is logged rather than thrown, so Do marks the hour as done even when sending
        /// fails.
        /// </summary>
        private void SendMarkingMessage(string sType)
        {

            try
            {
                ///记录日志 
                LogManager.GetLogger().Write("开始执行会员营销发送短信");

                K3MWebOrder orderBLL = new K3MWebOrder();
                string result = orderBLL.SendVIPMarkingMessage(MidData.PropString, sType);

                ///有错误
                if (!string.IsNullOrEmpty(result))
                {
                    ///记录日志
                    LogManager.GetLogger().Write("会员营销发送短信出错：" + result);
                }
                else
                {
                    ///记录日志
                    LogManager.GetLogger().Write("会员营销发送短信完成");
                }
            }
            catch (Exception ex)
            {
                //记录日志
                LogManager.GetLogger().Write("会员营销发送短信异常：" + ex.ToString());
            }
        }
    }
}
