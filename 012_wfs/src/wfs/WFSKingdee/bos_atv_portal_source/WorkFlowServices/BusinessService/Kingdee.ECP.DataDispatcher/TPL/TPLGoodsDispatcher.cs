/*
 * Uploads goods that are waiting for a third-party warehouse, one page at a time. It loads the
 * pending rows through TPLDAL and picks a page size by warehouse type. For each page, the
 * warehouse's goods converter builds the XML, the goods operator sends it, the reply is sorted
 * into success and failure lists, and task progress is written. Barcode-keyed warehouse types
 * answer with barcodes, which are mapped back to FItemID through the loaded table. Finally both
 * lists go to TPLDAL and the counts go to the task progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.ECP.DataConverterFactory;
using Kingdee.ECP.DataConverterInterface.TPL;
using Kingdee.ECP.SDKInterface.TPL;
using Kingdee.ECP.Model;
using Kingdee.Order100.SDK.Model;
using Kingdee.Order100.SDK.Response;
using System.Data;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.ECP.LogFactory;
using Kingdee.ECP.ILogger;
using Kingdee.ECP.Resources;

namespace Kingdee.ECP.DataDispatcher.TPL
{
    public class TPLGoodsDispatcher
    {
        /// <summary>
        /// 上传选中商品菜单
        /// </summary>
        /// <param name="task"></param>
        /// <param name="tplInfo"></param>
        public void UploadOnSelectWebtplGoods(TaskInfo task, WebTPLInfo tplInfo)
        {

            object resultobj = null;
            Kingdee.ECP.SDKInterface.IWebTPL tplshop = SDKDispatcher.GetWebTPL(tplInfo);
            ITPLDataConverter tplconverter = DataConverterManager.GetTPLDataConverter(tplInfo);
            ITPLGoodsOperator tplgoodsoperator = tplshop.GetTPLGoodsOperator();
            ITPLGoodsConverter tplgoodsconverter = tplconverter.GetTPLGoodsConverter();

            DataTable dt = TPLDAL.GetWaitUploadItems(tplInfo, task);
            // Types outside the switch, QIMEN among them, keep one item per page.
            int perpagenum = 1;//每页显示的数量
            TPLType tpltype = tplInfo.FWebtplType;
            switch (tpltype)
            {
                case TPLType.CAINIAO:
                    perpagenum = 20;
                    break;
                case TPLType.JD:
                    perpagenum = 50;
                    break;
                case TPLType.P360BUY:
                    perpagenum = 100;
                    break;
                case TPLType.RUSUN:
                    perpagenum = 2;
                    break;
                case TPLType.YOUSUU:
                    perpagenum = 1;
                    break;
            }
            // Example: 45 rows for CAINIAO at 20 per page give ceil(2.25) = 3 pages. No rows give
            // 0 pages, so the loop is skipped, empty lists are saved and progress is set to 100.
            int pagecount = (int)Math.Ceiling((float)dt.Rows.Count / (float)perpagenum);//得到总页数
            LogManager.GetLogger().FlowTPLRecord(
                task,
                tplInfo,
                RecordType.RUN,
                "",
                string.Format("预计上传{0}个商品,共{1}页", dt.Rows.Count, pagecount)
            );
            //上传成功的商品编码集合
            List<TPLUploadItem> sucessItems = new List<TPLUploadItem>();
            List<TPLUploadItem> errItems = new List<TPLUploadItem>();

            for (int pageindex = 1; pageindex <= pagecount; pageindex++)
            {
                string remark = string.Empty;
                // Pages are selected by FID range, so FID is expected to number the rows from 1.
                // Page 2 at 20 per page selects FID 21 to 40.
                int curFirst = perpagenum * (pageindex - 1) + 1;
                int curLast = perpagenum * (pageindex);
                // These rows are used only for failure bookkeeping. The converter gets the whole
                // table along with the page size and index and picks its own page.
                DataRow[] rows = dt.Select("FID>=" + curFirst + "And FID<=" + curLast);
                try
                {
                    //执行上传
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.RUN, "", string.Format("正在执行上传{0}页", pageindex));
                    string xml = tplgoodsconverter.ConvertGoodsToXml(task, tplInfo, dt, perpagenum, pageindex);
                    // Logging failures are swallowed so they cannot abort the page upload.
                    try
                    {
                        LogManager.GetLogger().WriteTPLLogFile(task, tplInfo, ILogger.RecordType.RUN, "", string.Format("上传{0}页,报文{1}", pageindex, xml));
                        LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.RUN, "", string.Format("上传{0}页,报文{1}", pageindex, xml));
                    }
                    catch
                    {
                    }
                    resultobj = tplgoodsoperator.UploadOnSaleItems(task, tplshop, xml);
                    TplItemsUploadResponse tplrsp = resultobj as TplItemsUploadResponse;
                    // If the reply isn't a TplItemsUploadResponse, tplrsp is null and this line
                    // throws, and the catch then sends every row of the page to the failure list.
                    LogManager.GetLogger().WriteTPLLogFile(task, tplInfo, ILogger.RecordType.RUN, "", string.Format("上传{0}页,返回报文{1}", pageindex, tplrsp.Body));
                    LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.RUN, "", string.Format("上传{0}页,返回报文{1}", pageindex, tplrsp.Body));

                    // An error reply becomes an exception carrying SubErrMsg, so it goes through
                    // the same catch. After this point, Result values other than 1 and 2 leave
                    // both lists unchanged for the page.
                    if (tplrsp.IsError)
                    {
                        throw new Exception(tplrsp.SubErrMsg);
                    }
                    //处理结果
                    if (tplrsp.Result == 1)
                    {
                        //完全成功
                        remark = string.IsNullOrEmpty(tplrsp.Remark) ? "" : tplrsp.Remark;
                        //京东返回的记录中，没有备注的算上传成功，有备注的算上传失败
                        if (tpltype == TPLType.JD)
                        {
                            // JD replies list every item, and any item with a remark counts as
                            // failed.
                            foreach (TPLUploadItem uploaditem in tplrsp.UploadItems)
                            {
                                if (string.IsNullOrEmpty(uploaditem.Remark))
                                {
                                    sucessItems.Add(uploaditem);
                                }
                                else
                                {
                                    errItems.Add(uploaditem);
                                }
                            }
                        }
                        else if (tpltype == TPLType.CAINIAO || tpltype == TPLType.YOUSUU || tpltype == TPLType.RUSUN || tpltype == TPLType.QIMEN)
                        {
                            foreach (TPLUploadItem uploaditem in tplrsp.UploadItems)
                            {
                                // For barcode-keyed types the reply's ItemID is a barcode. It is
                                // swapped for the row's FItemID so that results are stored by item
                                // ID.
                                DataRow[] drs = dt.Select("FBarCode='" + uploaditem.ItemID + "'");
                                uploaditem.ItemID = drs[0]["FItemID"].ToString();
                                sucessItems.Add(uploaditem);
                            }
                            // Rows of this page that are not found among the successes are
                            // recorded as failed for lacking a default barcode. The check runs
                            // against all successes gathered so far, not only this page's.
                            foreach (DataRow row in rows)
                            {
                                if (!sucessItems.Exists(a => a.ItemID == row["FItemID"].ToString()))
                                {
                                    TPLUploadItem item = new TPLUploadItem();
                                    item.ItemID = row["FItemID"].ToString();
                                    item.Remark = string.Format("发往第三方仓储[{0}]的商品必须有默认条码！", tplInfo.FWebtplType.ToString());
                                    errItems.Add(item);
                                }
                            }
                        }
                        else
                        {
                            //其他将全部返回的记录作为成功上传的
                            sucessItems.AddRange(tplrsp.UploadItems);
                        }
                        LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.RUN, "", string.Format("上传{0}成功！{1}", pageindex, remark));
                    }
                    else if (tplrsp.Result == 2)
                    {
                        //部分上传失败
                        remark = string.IsNullOrEmpty(tplrsp.Remark) ? "" : tplrsp.Remark;
                        // In a partial result, rows the reply didn't mention fail with the reply's
                        // remark. The returned items are the failed ones and are added after
                        // mapping.
                        LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.RUN, "", string.Format("上传{0}页失败！{1}", pageindex, remark));
                        foreach (DataRow row in rows)
                        {
                            //添加本次没有返回信息的记录到失败里
                            string fitemid = string.Empty;
                            // Barcode-keyed types are matched on FBarCode and the others on
                            // FItemID, but the failure record always carries FItemID.
                            if (tpltype == TPLType.CAINIAO|| tpltype == TPLType.YOUSUU|| tpltype == TPLType.RUSUN|| tpltype == TPLType.QIMEN)
                            {
                                fitemid = row["FBarCode"].ToString();
                            }
                            else
                            {
                                fitemid = row["FItemID"].ToString();
                            }
                            if (!tplrsp.UploadItems.Exists(it => it.ItemID == fitemid))
                            {
                                TPLUploadItem item = new TPLUploadItem();
                                item.ItemID = row["FItemID"].ToString();
                                item.Remark = remark;
                                errItems.Add(item);
                            }
                        }
                        //添加返回的失败记录到失败里
                        if (tpltype == TPLType.CAINIAO || tpltype == TPLType.YOUSUU || tpltype == TPLType.RUSUN || tpltype == TPLType.QIMEN)
                        {
                            foreach (TPLUploadItem uploaditem in tplrsp.UploadItems)
                            {
                                DataRow[] drs = dt.Select("FBarCode='" + uploaditem.ItemID + "'");
                                // A returned barcode with no matching row keeps the barcode as its
                                // ItemID.
                                if (drs.Length > 0)
                                {
                                    uploaditem.ItemID = drs[0]["FItemID"].ToString();
                                }
                            }
                        }
                        errItems.AddRange(tplrsp.UploadItems);
                    }
                }
                catch (Exception ex)
                {
                    //添加本次没有返回信息的记录到失败里
                    foreach (DataRow row in rows)
                    {
                        // Any exception in the page marks all of its selected rows as failed with
                        // the exception message. Items already added to the success list earlier
                        // in the same page stay there.
                        TPLUploadItem item = new TPLUploadItem();
                        item.ItemID = row["FItemID"].ToString();
                        item.Remark = ex.Message;
                        errItems.Add(item);
                    }
                    LogProxy.Logger().TPLWrite(task, tplInfo, "第三方仓储同步商品失败，失败原因：" + ex.Message, LogType.RUN);
                }
                // Progress is written after every page, failed or not. The remark stays empty
                // unless the reply carried one.
                TaskDAL.SetTPLProgressStatus(task.TaskId, pageindex, pagecount, remark);
            }
            //数据处理完毕 保存结果到数据库
            try
            {
                // A failure while saving or reporting is only logged, and the method returns
                // normally.
                TPLDAL.SaveWebOnUploadtplGoodsResult(tplInfo, sucessItems, errItems);
                TaskDAL.SetTPLProgressStatus(task.TaskId, 100, "成功：" + sucessItems.Count + " 失败：" + errItems.Count);
                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.RUN, "", string.Format("上传成功{0}个商品。", sucessItems.Count));
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, RecordType.RUN, "", string.Format("同步商品失败:{0}", ex.Message));
            }
        }
    }
}
