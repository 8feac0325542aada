/*
 * Schedules automatic order downloads: each polled call to Do checks the stored settings and, at
 * the configured minute, queues one TaskFlow row of type 205 per web shop on a background task.
 * The settings and shop list are read once in the constructor, so this instance does not see later
 * changes to them. Two flags coordinate runs: isDoing blocks overlapping runs while the task
 * works, and bAuto marks that the day's run finished until it is cleared at 01:05.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Kingdee.ECP.Model;
using Kingdee.ECP.SQLServerDAL;

namespace Kingdee.ECP.Bussiness
{
    public class WebAccountAutoDownBLL
    {
        /// <summary>
        /// Set before the background task starts and cleared when it ends, on success or failure,
        /// so calls arriving meanwhile return at once.
        /// </summary>
        private volatile bool isDoing = false;
        /// <summary>
        /// Becomes true once every shop's row is inserted and stays set until a call at 01:05
        /// clears it, so the matching minute queues only once a day. After an exception it stays
        /// false, so a later call in the same minute can retry.
        /// </summary>
        private bool bAuto = false;

        private WebAccountAutoDownModel accountSetting;
        private List<WebAccountShopModel> webshoplist;

        public WebAccountAutoDownBLL()
        {
            accountSetting = WebAccountAutoDownDAL.GetSettingInfo();
            webshoplist = WebAccountAutoDownDAL.GetWebShopInfo();
        }

        public void Do()
        {
            if (isDoing)
                return;

            if (accountSetting.AutoDown == false)
                return;

            string sRtime = DateTime.Now.ToString("HH:mm");

            DateTime dNow = DateTime.Now;

            dNow = new DateTime(dNow.Year, dNow.Month, dNow.Day, dNow.Hour, dNow.Minute, 0);
            // The reset only happens if Do is called during 01:05 and has passed the two checks
            // above.
            if (dNow.Hour == 1 && dNow.Minute == 05)
            {
                bAuto = false;
            }

            // AutoTime is compared as text, so it must be stored in the same "HH:mm" form, e.g.
            // "09:30".
            if (sRtime != accountSetting.AutoTime || bAuto == true)
                return;

            // DownType 2 means weekly; DownDay uses GetWeek's numbering, so DownDay 7 runs only on
            // Sunday.
            if (accountSetting.DownType == 2 && accountSetting.DownDay != GetWeek())
                return;

            isDoing = true;
            string strsql = string.Empty;
            string sStartDate = string.Empty;
            string sEndDate = string.Empty;
            string sGuid = string.Empty;
            Task.Factory.StartNew(() =>
                                {
                                    try
                                    {
                                        for (int i = 0; i < webshoplist.Count; i++)
                                        {
                                            sGuid = Guid.NewGuid().ToString();
                                            sEndDate = DateTime.Now.ToString();
                                            // A date of 1990-01-01 marks a shop with no previous
                                            // download end time, so the window goes back one day
                                            // for DownType 1 and seven days otherwise.
                                            if (webshoplist[i].AutoEndModifyTime.ToString("yyyy-MM-dd") == "1990-01-01")
                                            {

                                                if (accountSetting.DownType == 1)
                                                {
                                                    sStartDate = DateTime.Now.AddDays(-1).ToString();
                                                }
                                                else
                                                {
                                                    sStartDate = DateTime.Now.AddDays(-7).ToString();
                                                }

                                                strsql = "Insert into TaskFlow(FTaskID,FTaskType,FTaskName,FStatus,FRefreshTime,FWebShopID,FProgressPer,FUserName) ";
                                                // The task name carries the window as "start,end" in
                                                // the current culture's default DateTime format.
                                                strsql += "Values('" + sGuid + "',205,'" + sStartDate + "," + sEndDate + "',0,GetDate(),'" + ToSqlText(webshoplist[i].WebShopID) + "',0,'administrator')";
                                                MidData.ExecuteSql(strsql);
                                            }
                                            else
                                            {

                                                // The start is one hour before the last recorded
                                                // end, so consecutive windows overlap by an hour;
                                                // e.g. a last end of 10:00 gives a start of 09:00.
                                                sStartDate = webshoplist[i].AutoEndModifyTime.AddHours(-1).ToString();

                                                strsql = "Insert into TaskFlow(FTaskID,FTaskType,FTaskName,FStatus,FRefreshTime,FWebShopID,FProgressPer,FUserName) ";
                                                strsql += "Values('" + sGuid + "',205,'" + sStartDate + "," + sEndDate + "',0,GetDate(),'" + ToSqlText(webshoplist[i].WebShopID) + "',0,'administrator')";
                                                MidData.ExecuteSql(strsql);
                                            }
                                        }

                                        bAuto = true;
                                    }
                                    catch (Exception ex)
                                    {
                                        WebAccountAutoDownDAL.InsertLog("", 2, ex.ToString());
                                    }

                                    isDoing = false;

                                });
        }

        /// <summary>
        /// Doubles each single quote for use inside a SQL literal, e.g. O'Neil becomes O''Neil; a
        /// null value becomes an empty string.
        /// </summary>
        private static string ToSqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// Maps today's weekday to 1 for Monday through 7 for Sunday, unlike DayOfWeek, where
        /// Sunday is 0.
        /// </summary>
        private int GetWeek()
        {
            int val = 0;
            string week = DateTime.Today.DayOfWeek.ToString();
            switch (week)
            {
                case "Monday":
                    val = 1;
                    break;
                case "Tuesday":
                    val = 2;
                    break;
                case "Wednesday":
                    val = 3;
                    break;
                case "Thursday":
                    val = 4;
                    break;
                case "Friday":
                    val = 5;
                    break;
                case "Saturday":
                    val = 6;
                    break;
                case "Sunday":
                    val = 7;
                    break;
            }

            return val;
        }


    }
}
