using Kingdee.ECP.Model;


namespace Kingdee.ECP.SDKInterface
{
  public  interface IStockOperator
    {
      /// <summary>
      /// 单SKU库存更新
      /// </summary>
      /// <param name="task"></param>
      /// <param name="_webshop"></param>
      /// <param name="numIid"></param>
      /// <param name="sku_id"></param>
      /// <param name="quantify"></param>
      /// <param name="trade_no"></param>
      /// <returns></returns>
     object UpdateStock(TaskInfo task,IWebShop _webshop,string numIid,string sku_id, long quantify, string trade_no);

     /// <param name="task"></param>
     /// <param name="_webshop"></param>
     /// <param name="numIid"></param>
     /// <param name="skuid_quantities"></param>
     /// <returns></returns>
     object UpdateSkuStock(TaskInfo task, IWebShop _webshop, string numIid, string skuid_quantities);

     /// <summary>
     /// Takes WebShopInfo rather than IWebShop, plus pageSize/pageNo paging and a useHasNext flag,
     /// unlike the task-plus-IWebShop shape of the other members.
     /// </summary>
     object GetTradePayItem(TaskInfo task,WebShopInfo webShop,int pageSize,int pageNo,bool useHasNext);  //分销采购单
    }
}
