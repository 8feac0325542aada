/*
 * Turns an area-query response from the order SDK into a list of WebArea records, each stamped
 * with the shop's type, ID and FID. ConvertArea casts the response, logs function begin and end,
 * and either hands the areas to WebAreaToList or wraps the raw error body in an exception for the
 * converter exception handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.ECP.DataConverterInterface;
using Kingdee.ECP.Model;
using Kingdee.Order100.SDK.Response;
using Kingdee.Order100.SDK.Model;
using Kingdee.ECP.ILogger;

namespace Kingdee.ECP.KODataConverter
{
    public class KOAreaConverter : IAreaConverter
    {
        /// <summary>
        /// 获取指定Http响应内容中的Object对象
        /// </summary>
        public List<WebArea> ConvertArea(TaskInfo task, WebShopInfo shopInfo, object responseBody)
        {
            string functionName = "ConvertArea";
            List<WebArea> items = new List<WebArea>();

            // A null response returns an empty list before any begin or end logging happens.
            if (responseBody == null)
            {
                return items;
            }

            AreasGetResponse resObj = (AreasGetResponse)responseBody;

            LogProxy.Logger().FunctionBegin(task, shopInfo, functionName, LogType.ConvertData);
            if (!resObj.IsError)
            {
                // This can still be null, because WebAreaToList returns null when the area list is
                // missing or empty.
                items = WebAreaToList(shopInfo,resObj.Areas );
            }
            else
            {
                // On an error response the list stays empty; the raw body is wrapped in an
                // exception and passed to the converter exception handler.
                string strLog = string.Format("返回数据有误:{0}{1}",Environment.NewLine,resObj.Body);
                Exception errorExp = new Exception(strLog);
                KException.ExceptionProxy.DataConverterException(shopInfo, errorExp);
            }

            LogProxy.Logger().FunctionEnd(task, shopInfo, functionName, LogType.ConvertData);
            return items;
        }

        /// <summary>
        /// Copies each SDK Area field by field into a WebArea. Returns null, not an empty list,
        /// when the input is null or empty, so callers must handle both.
        /// </summary>
        public static List<WebArea> WebAreaToList(WebShopInfo storage, List<Area> lstItem)
        {
            List<WebArea> lstItemsTarget = new List<WebArea>();
            try
            {
                if (lstItem == null || lstItem.Count <= 0)
                {
                    return null;
                }

                foreach (Area item in lstItem)
                {
                    WebArea itemTarget = new WebArea();

                    itemTarget.WebShopType = storage.WebShopType;
                    itemTarget.WebshopID = storage.WebshopID;
                    itemTarget.WebShopFID = storage.FID;

                    itemTarget.Id = item.Id;
                    itemTarget.Name = item.Name;
                    itemTarget.ParentId = item.ParentId;
                    itemTarget.Type = item.Type;
                    itemTarget.Zip = item.Zip;

                    lstItemsTarget.Add(itemTarget);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return lstItemsTarget;
        }
    }
}
