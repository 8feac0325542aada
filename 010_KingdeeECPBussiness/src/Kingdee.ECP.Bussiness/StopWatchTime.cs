/*
 * Offers timing hooks (start, record a named step with a count, output a shop total) whose bodies
 * are all empty, so calls do nothing.
 */
using Kingdee.ECP.Model;
using Kingdee.ECP.LogFactory;
using Kingdee.ECP.SQLServerDAL;

namespace Kingdee.ECP.Bussiness
{
    public class StopWatchTime
    {
        public StopWatchTime()
        {
        }

        public void StartTime()
        {
        }

        public void StopRecord(string funName, int num, WebShopInfo shopInfo)
        {
        }

        public void OutPutTime(WebShopInfo shopInfo, int sumNum)
        {
        }
    }
}
