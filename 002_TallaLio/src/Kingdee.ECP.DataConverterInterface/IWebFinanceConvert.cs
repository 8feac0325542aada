#region

using System.Collections.Generic;
using Kingdee.ECP.Model;
using Kingdee.ECP.Model.Finance;
using Kingdee.ECP.Resources;

#endregion

namespace Kingdee.ECP.DataConverterInterface
{
    /// <summary>
    /// 结算信息解析接口
    /// </summary>
    public interface IFinanceConverter
    {
        #region  上游(屏蔽底层商城差异)核心信息解析接口

        /// <summary>
        /// 转换账户信息
        /// </summary>
        /// <param name="task">同步任务信息</param>
        /// <param name="shopInfo">当前店铺信息</param>
        /// <param name="responseBody">商城响应</param>
        /// <returns>核心对象集合</returns>
        List<WebAccount> ConvertAccount(TaskInfo task, WebShopInfo shopInfo, object responseBody);

        /// <summary>
        /// 转换账务流水信息
        /// </summary>
        /// <param name="task">同步任务信息</param>
        /// <param name="shopInfo">当前店铺信息</param>
        /// <param name="responseBody">商城响应</param>
        /// <param name="hasNext">是否还要下载</param>
        /// <returns>核心对象集合</returns>
        List<WebBookBill> ConvertBookBill(TaskInfo task, WebShopInfo shopInfo, object responseBody, ref bool hasNext);

        /// <summary>
        /// 转换账单信息
        /// </summary>
        /// <param name="task">同步任务信息</param>
        /// <param name="shopInfo">当前店铺信息</param>
        /// <param name="responseBody">商城响应</param>
        /// <param name="hasNext">是否还需下载账单信息</param>
        /// <returns>核心对象集合</returns>
        List<WebBill> ConvertBill(TaskInfo task, WebShopInfo shopInfo, object responseBody, ref bool hasNext);

        #endregion

        #region  下游(最大化底层商城差异)核心信息解析接口

        /// <summary>
        /// 解析支付宝交易收支明细并做一步处理
        /// </summary>
        /// <param name="task">任务对象</param>
        /// <param name="shopInfo">店铺对象</param>
        /// <param name="responseBody">响应体</param>
        /// <returns>解析后的交易收支明细集合</returns>
        List<AlipayTradeRecord> ConvertTradeRecord(TaskInfo task, WebShopInfo shopInfo, object responseBody);

        /// <summary>
        /// 转换对账文件
        /// </summary>
        /// <param name="shopInfo">当前店铺信息</param>
        /// <param name="responseBody">商城响应</param>
        /// <returns>核心对象集合</returns>
        List<AlipayTradeBill> ConvertAccountReport(WebShopInfo shopInfo, object responseBody);

        /// <summary>
        /// 转换支付宝商户账户余额报表
        /// </summary>
        /// <param name="task">任务对象</param>
        /// <param name="shopInfo">店铺信息</param>
        /// <param name="responseBody">响应体</param>
        /// <returns>支付宝账户余额对象</returns>
        AlipayBalance ConvertAlipayBalanceReport(TaskInfo task, WebShopInfo shopInfo, object responseBody);

        #endregion
    }
}
