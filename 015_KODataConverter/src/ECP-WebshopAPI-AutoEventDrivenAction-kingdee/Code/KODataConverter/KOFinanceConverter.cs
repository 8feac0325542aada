/*
 * Maps finance responses from the order SDK (accounts, book bills, bills, account reports and the
 * balance) into the shop's own models, each stamped with the shop's FID, ID and type. Most public
 * methods cast the untyped response to the expected SDK type, log function begin and end, and on
 * success hand the list to a private static mapper. On an error flag they instead wrap the raw
 * body in an exception for the converter exception handler and return null. The paged methods also
 * pass the response's HasNext back through a ref flag, so the caller knows whether another page
 * exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.ECP.DataConverterInterface;
using Kingdee.ECP.Model;
using Kingdee.ECP.Model.Finance;
using Kingdee.Order100.SDK.Model;
using Kingdee.Order100.SDK.Response;
using Kingdee.ECP.ILogger;

namespace Kingdee.ECP.KODataConverter
{
    public class KOFinanceConverter: IFinanceConverter
    {
        /// <summary>
        /// 获取指定Http响应内容中的Account对象
        /// </summary>
        public List<WebAccount> ConvertAccount(TaskInfo task, WebShopInfo shopInfo, object responseBody)
        {
            string functionName = "ConvertAccount";
            // This starts as null, so both a null response and an error response return null,
            // unlike the area converter's empty list.
            List<WebAccount> items = null;

            if (responseBody == null)
            {
                return items;
            }

            // A response of any other type throws InvalidCastException before any logging, and
            // this method does not catch it.
            BillAccountsGetResponse resObj = (BillAccountsGetResponse)responseBody;

            LogProxy.Logger().FunctionBegin(task, shopInfo, functionName, LogType.ConvertData);
            if (!resObj.IsError)
            {
                // Null also comes back when the response holds no accounts, because the mapper
                // returns null for an empty list.
                items = ConvertWebAccountList(shopInfo, resObj.Accounts);
            }
            else
            {
                string strLog = string.Format("返回数据有误:{0}{1}", Environment.NewLine, resObj.Body);
                Exception errorExp = new Exception(strLog);
                KException.ExceptionProxy.DataConverterException(shopInfo, errorExp);
            }

            LogProxy.Logger().FunctionEnd(task, shopInfo, functionName, LogType.ConvertData);
            return items;
        }

        /// <summary>
        /// 获取指定Http响应内容中的BookBill对象
        /// </summary>
        public List<WebBookBill> ConvertBookBill(TaskInfo task, WebShopInfo shopInfo, object responseBody, ref bool hasNext)
        {
            string functionName = "ConvertBookBill";
            List<WebBookBill> items = null;

            // The flag is reset before any early return, so a true value already in the caller's
            // variable never survives a null or failed response.
            hasNext = false;

            if (responseBody == null)
            {
                return items;
            }

            try
            {
                // The cast is inside the try, so a wrong response type is swallowed by the catch
                // below instead of propagating.
                BillBookBillsGetResponse resObj = (BillBookBillsGetResponse)responseBody;

                LogProxy.Logger().FunctionBegin(task, shopInfo, functionName, LogType.ConvertData);
                if (!resObj.IsError)
                {
                    // HasNext is read before mapping, so if mapping throws, the catch sets it back
                    // to false and this page is reported as the last.
                    hasNext = resObj.HasNext;
                    items = ConvertWebBookBillList(shopInfo, resObj.Bills);
                }
                else
                {
                    string strLog = string.Format("返回数据有误:{0}{1}", Environment.NewLine, resObj.Body);
                    Exception errorExp = new Exception(strLog);
                    KException.ExceptionProxy.DataConverterException(shopInfo, errorExp);
                }
            }
            catch (Exception)
            {
                // Every exception in the try is swallowed without any report. Items stays null,
                // and FunctionEnd is still logged even when the cast failed before FunctionBegin
                // ran.
                hasNext = false;             
            }
           
            LogProxy.Logger().FunctionEnd(task, shopInfo, functionName, LogType.ConvertData);
            return items;
        }

        /// <summary>
        /// 获取指定Http响应内容中的Bill对象
        /// </summary>
        public List<WebBill> ConvertBill(TaskInfo task, WebShopInfo shopInfo, object responseBody, ref bool hasNext)
        {
            string functionName = "ConvertBill";
            List<WebBill> items = null;
            hasNext = false;

            if (responseBody == null)
            {
                return items;
            }

            try
            {
                // Here a wrong response type is caught and reported through the handler in the
                // catch below.
                BillBillsGetResponse resObj = (BillBillsGetResponse)responseBody;

                LogProxy.Logger().FunctionBegin(task, shopInfo, functionName, LogType.ConvertData);
                if (!resObj.IsError)
                {
                    // The page flag is passed back only from a successful response; an error
                    // response leaves it false.
                    hasNext = resObj.HasNext;
                    items = ConvertWebBillList(shopInfo, resObj.Bills);
                }
                else
                {
                    string strLog = string.Format("返回数据有误:{0}{1}", Environment.NewLine, resObj.Body);
                    Exception errorExp = new Exception(strLog);
                    KException.ExceptionProxy.DataConverterException(shopInfo, errorExp);
                }
            }
            catch (Exception ex)
            {
                // Unlike ConvertBookBill, failures here are reported: the message and stack trace
                // are wrapped in a new exception for the converter exception handler, and the
                // method then returns null with hasNext false.
                string strLog = string.Format("ConvertBill异常:{0}{1}", ex.Message, ex.StackTrace);
                Exception errorExp = new Exception(strLog);
                KException.ExceptionProxy.DataConverterException(shopInfo, errorExp);
                hasNext = false;
            }

            LogProxy.Logger().FunctionEnd(task, shopInfo, functionName, LogType.ConvertData);
            return items;
        }

        public List<AlipayTradeRecord> ConvertTradeRecord(TaskInfo task, WebShopInfo shopInfo, object responseBody)
        {
            return null;
        }

        /// <summary>
        /// Copies each SDK Account into a WebAccount and adds the shop identifiers. A null or empty
        /// source gives null rather than an empty list.
        /// </summary>
        private static List<WebAccount> ConvertWebAccountList(WebShopInfo storage,List<Account> lstSrc)
        {
            List<WebAccount> lstItemsTarget = new List<WebAccount>();
            try
            {
                if (lstSrc == null || lstSrc.Count <= 0)
                {
                    return null;
                }

                foreach (Account item in lstSrc)
                {
                    WebAccount itemTarget = new WebAccount();

                    itemTarget.AccountCode = item.AccountCode;
                    itemTarget.AccountId = item.AccountId;
                    itemTarget.AccountName = item.AccountName;
                    itemTarget.AccountType = item.AccountType;
                    itemTarget.GmtCreate = item.GmtCreate;
                    itemTarget.GmtModified = item.GmtModified;
                    itemTarget.RelatedOrder = item.RelatedOrder;
                    // The shop identifiers come from the WebShopInfo argument, so a null storage
                    // throws NullReferenceException on the first item, which the catch rethrows.
                    itemTarget.WebShopFID = storage.FID;
                    itemTarget.WebshopID = storage.WebshopID;
                    itemTarget.WebShopType = storage.WebShopType;

                    lstItemsTarget.Add(itemTarget);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return lstItemsTarget;
        }

        /// <summary>
        /// Bills follow the same pattern and also return null for a null or empty source.
        /// </summary>
        private static List<WebBill> ConvertWebBillList(WebShopInfo storage, List<Bill> lstSrc)
        {
            List<WebBill> lstItemsTarget = new List<WebBill>();
            try
            {
                if (lstSrc == null || lstSrc.Count <= 0)
                {
                    return null;
                }

                foreach (Bill item in lstSrc)
                {
                    WebBill itemTarget = new WebBill();

                    itemTarget.AccountId = item.AccountId;
                    itemTarget.AlipayId = item.AlipayId;
                    itemTarget.AlipayMail = item.AlipayMail;
                    itemTarget.AlipayNo = item.AlipayNo;
                    itemTarget.AlipayNotice = item.AlipayNotice;
                    itemTarget.AlipayOutno = item.AlipayOutno;
                    itemTarget.Amount = item.Amount;
                    // Bid is the only field here that is converted, to its string form, instead of
                    // being assigned directly.
                    itemTarget.Bid = item.Bid.ToString();
                    itemTarget.BizTime = item.BizTime;
                    itemTarget.BookTime = item.BookTime;
                    itemTarget.GmtCreate = item.GmtCreate;
                    itemTarget.GmtModified = item.GmtModified;
                    itemTarget.NumIid = item.NumIid;
                    itemTarget.ObjAlipayId = item.ObjAlipayId;
                    itemTarget.ObjAlipayMail = item.ObjAlipayMail;
                    itemTarget.OrderId = item.OrderId;
                    itemTarget.PayTime = item.PayTime;
                    itemTarget.Status = item.Status;
                    itemTarget.TotalAmount = item.TotalAmount;
                    itemTarget.TradeId = item.TradeId;
                    itemTarget.WebShopFID = storage.FID;
                    itemTarget.WebshopID = storage.WebshopID;
                    itemTarget.WebShopType = storage.WebShopType;

                    lstItemsTarget.Add(itemTarget);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return lstItemsTarget;
        }

        /// <summary>
        /// Book bills follow the same pattern, but here Bid is assigned as it is and not turned
        /// into a string.
        /// </summary>
        private static List<WebBookBill> ConvertWebBookBillList(WebShopInfo storage, List<BookBill> lstSrc)
        {
            List<WebBookBill> lstItemsTarget = new List<WebBookBill>();
            try
            {
                if (lstSrc == null || lstSrc.Count <= 0)
                {
                    return null;
                }

                foreach (BookBill item in lstSrc)
                {
                    WebBookBill itemTarget = new WebBookBill();

                    itemTarget.AccountId = item.AccountId;
                    itemTarget.Amount = item.Amount;
                    itemTarget.Bid = item.Bid;
                    itemTarget.BookTime = item.BookTime;
                    itemTarget.Description = item.Description;
                    itemTarget.GmtCreate = item.GmtCreate;
                    itemTarget.JournalType = item.JournalType;
                    itemTarget.OtherAlipayId = item.OtherAlipayId;
                    itemTarget.TaobaoAlipayId = item.TaobaoAlipayId;
                    itemTarget.WebShopFID = storage.FID;
                    itemTarget.WebshopID = storage.WebshopID;
                    itemTarget.WebShopType = storage.WebShopType;

                    lstItemsTarget.Add(itemTarget);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return lstItemsTarget;
        }

        /// <summary>
        /// Builds AlipayTradeBill rows from a list of AccountReport objects passed in as object. A
        /// null SrcObj casts to a null list and returns an empty list, while an object of any other
        /// type throws InvalidCastException. No logging or error reporting happens in this method.
        /// </summary>
        public List<AlipayTradeBill> ConvertAccountReport(WebShopInfo shopInfo, object SrcObj)
        {
            List<AlipayTradeBill> items = new List<AlipayTradeBill>();

            List<AccountReport> lstSrc = (List<AccountReport>)SrcObj;

            if (lstSrc == null || lstSrc.Count == 0)
            {
                return items;
            }

            foreach (AccountReport item in lstSrc)
            {
                AlipayTradeBill itemTarget = new AlipayTradeBill();

                itemTarget.AlipayOrderNo = item.Alipay_Order_No;
                if (!string.IsNullOrEmpty(item.Balance))
                {
                    itemTarget.Balance = Convert.ToDouble(item.Balance);
                }
                itemTarget.BusinessType = item.Business_Type;
                if (!string.IsNullOrEmpty(item.Create_Time))
                {
                    itemTarget.CreateTime = Convert.ToDateTime(item.Create_Time);
                }
                if (!string.IsNullOrEmpty(item.In_Amount))
                {
                    itemTarget.InAmount = Convert.ToDouble(item.In_Amount);
                }
                itemTarget.Memo = item.Memo;
                itemTarget.MerchantOrderNo = item.Merchant_Order_No;
                itemTarget.OptUserID = item.Opt_User_Id;
                if (!string.IsNullOrEmpty(item.Out_Amount))
                {
                    itemTarget.OutAmount = Convert.ToDouble(item.Out_Amount);
                }
                itemTarget.SelfUserID = item.Self_User_Id;
                itemTarget.Type = item.Type;
                itemTarget.WebShopFID = shopInfo.FID;
                itemTarget.WebshopID = shopInfo.WebshopID;
                itemTarget.WebShopType = shopInfo.WebShopType;

                // The output keeps the source order and holds one row per report, with no merging
                // of duplicates.
                items.Add(itemTarget);
            }

            return items;
        }

        public  AlipayBalance ConvertAlipayBalanceReport(TaskInfo task, WebShopInfo shopInfo, object responseBody)
        {
            string functionName = "ConvertAlipayBalanceReport";
            // This stays null for both a null response and an error response; only a successful
            // response builds a balance.
            AlipayBalance entity = null;

            if (responseBody == null)
            {
                return entity;
            }

            AlipayUserAccountGetResponse resObj = (AlipayUserAccountGetResponse)responseBody;

            LogProxy.Logger().FunctionBegin(task, shopInfo, functionName, LogType.ConvertData);
            if (!resObj.IsError)
            {
                entity = new AlipayBalance();

                // A successful response must carry AlipayAccount. A null one throws
                // NullReferenceException here, and this method does not catch it.
                entity.Alipay_user_id = resObj.AlipayAccount.AlipayUserId;
                entity.Alipay_freeze_amount = resObj.AlipayAccount.FreezeAmount;
                entity.Alipay_total_amount = resObj.AlipayAccount.TotalAmount;
                entity.Alipay_available_amount = resObj.AlipayAccount.AvailableAmount;

                entity.WebShopFID = shopInfo.FID;
                entity.WebshopID = shopInfo.WebshopID;
                entity.WebShopType = shopInfo.WebShopType;
            }
            else
            {
                string strLog = string.Format("返回数据有误:{0}{1}", Environment.NewLine, resObj.Body);
                Exception errorExp = new Exception(strLog);
                KException.ExceptionProxy.DataConverterException(shopInfo, errorExp);
            }

            LogProxy.Logger().FunctionEnd(task, shopInfo, functionName, LogType.ConvertData);
            return entity;
        }
    }
}
