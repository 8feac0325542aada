using System;
using System.Collections.Generic;
using Kingdee.ECP.Model;

namespace Kingdee.ECP.SDKInterface
{
    /// <summary>
    /// Results are returned as object, so callers must know each implementation's concrete return
    /// type before casting.
    /// </summary>
    public interface IGoodsOperator
    {
        /// <param name="task"></param>
        /// <param name="_webshop"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        object GetGoodsNumIIdList(TaskInfo task, IWebShop _webshop, DateTime? startTime = null, DateTime? endTime = null);
        
        /// <param name="task"></param>
        /// <param name="_webshop"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageNo"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        object GetGoodsSummaryList(TaskInfo task, IWebShop _webshop, int pageSize, int pageNo, int Inv, DateTime? startTime = null, DateTime? endTime = null);
        
        /// <param name="task"></param>
        /// <param name="_webshop"></param>
        /// <param name="numIId"></param>
        /// <returns></returns>
        object GetGoodsDetails(TaskInfo task, IWebShop _webshop, string numIId);

        /// <summary>
        /// 商品类目搜索
        /// </summary>
        /// <param name="task"></param>
        /// <param name="_webshop"></param>
        /// <param name="parentCid"></param>
        /// <param name="cid"></param>
        /// <returns></returns>
        object GetItemCats(TaskInfo task, IWebShop _webshop, long parentCid, string cid);

        /// <summary>
        /// 商品类目的属性
        /// </summary>
        /// <param name="task"></param>
        /// <param name="_webshop"></param>
        /// <param name="cid"></param>
        /// <returns></returns>
        object GetItemProps(TaskInfo task, IWebShop _webshop, long cid);

        /// <summary>
        /// 返回NULL按自然时间拉取
        /// </summary>
        /// <param name="task"></param>
        /// <param name="_webshop"></param>
        /// <param name="cid"></param>
        /// <param name="pvs"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        object GetItemPropValues(TaskInfo task, IWebShop _webshop, string cid, string pvs, DateTime time);

        /// <summary>
        /// numiids is passed as one string, so any list of ids must be encoded into it.
        /// </summary>
        object GetSkus(TaskInfo task, IWebShop _webshop, string numiids);

        /// <summary>
        /// Unlike the other members, this takes no TaskInfo and returns a typed list rather than
        /// object.
        /// </summary>
        List<string> GetPropValueList(string lstpvs, IWebShop webShop);

        /// <summary>
        /// Unlike GetGoodsSummaryList, both time bounds here are non-nullable and required, and
        /// there is no Inv argument; pageSize still comes before pageNo.
        /// </summary>
        object GetInventoryGoodsSummaryList(TaskInfo task, IWebShop _webshop, int pageSize, int pageNo, DateTime startTime, DateTime endTime);

        /// <summary>
        /// 拉取商品总数
        /// </summary>
        /// <param name="task"></param>
        /// <param name="_webshop"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        object GetInventoryGoodsCount(TaskInfo task, IWebShop _webshop, DateTime startTime, DateTime endTime);
    }
}
