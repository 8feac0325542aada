using Kingdee.ECP.Model;
using System;


namespace Kingdee.ECP.SDKInterface
{
   public interface IFinanceOperator
    {
       /// <summary>
       /// 拉取账户接口
       /// </summary>
       /// <param name="task"></param>
       /// <param name="_webshop"></param>
       /// <returns></returns>
        object GetWebAccounts(TaskInfo task,IWebShop _webshop);

        /// <summary>
        /// Paged by pageNO and pageSize; both times are nullable, so callers may omit either bound.
        /// </summary>
        object GetWebBillsSummary(TaskInfo task, IWebShop _webshop, int pageNO, int pageSize, DateTime? startTime, DateTime? endTime);

        /// <summary>
        /// Same paging and time range as GetWebBillsSummary, narrowed to one account by accountID.
        /// </summary>
        object GetWebBookBillsSummary(TaskInfo task, IWebShop _webshop, int pageNO, int pageSize, DateTime? startTime, DateTime ? endTime, long accountID);

        /// <summary>
        /// 获得账单报表
        /// </summary>
        /// <param name="task"></param>
        /// <param name="_webshop"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        object GetAlipayAccountReport(TaskInfo task, IWebShop _webshop, DateTime? startTime,DateTime? endTime);

        /// <summary>
        /// 获得账单报表
        /// </summary>
        /// <param name="task"></param>
        /// <param name="_webshop"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        object GetAlipayAccountReport(TaskInfo task, IWebShop _webshop, int pageNO, int pageSize, DateTime? startTime, DateTime? endTime);

        /// <summary>
        /// Takes no date range or paging, unlike the other report methods.
        /// </summary>
        object GetAlipayBalanceReport(TaskInfo task, IWebShop _webshop);
    
    }
}
