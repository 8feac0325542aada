/*
 * Uploads one supplier's pending record to a third-party warehousing platform and records the
 * outcome. It resolves the supplier code, gets the platform's SDK service and data converter from
 * tplInfo, reads the pending rows through TPLDAL, and converts them to an XML message. It then
 * sends the message and reads the typed response. Each outcome is saved with
 * TPLDAL.SaveUploadVendorResult, except when no pending rows are found. The method returns true on
 * success, and also when the platform reports that the supplier already exists; msg carries the
 * reason otherwise.
 */
using Kingdee.ECP.DataConverterFactory;
using Kingdee.ECP.DataConverterInterface.TPL;
using Kingdee.ECP.LogFactory;
using Kingdee.ECP.Model;
using Kingdee.ECP.SDKInterface;
using Kingdee.ECP.SDKInterface.TPL;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.Order100.SDK.Response;
using System;
using System.Data;

namespace Kingdee.ECP.DataDispatcher.TPL
{
    public class TPLVendorDispatcher
    {
	    /// <summary>
	    /// 上传供应商信息（一张一张上传）
	    /// </summary>
		public static bool VendorUploadSelectWebtpl(TaskInfo task, WebTPLInfo tplInfo, out string msg,string vendor="")
        {
	        // A null or empty vendor falls back to the task's parameter, so a caller can name one
	        // supplier explicitly or let the task carry it.
	        if(string.IsNullOrEmpty(vendor))
	        {
				 vendor = task.TaskPara;
			}

            Kingdee.ECP.LogFactory.LogManager.GetLogger().FlowTPLRecord(task,
                                                              tplInfo,
                                                              ILogger.RecordType.INFO,
                                                              string.Empty,
                                                              string.Format("开始上传供应商{0}信息到第三方平台", vendor));

			bool flag = false;
			object obj = null;
			msg = string.Empty;

            //获取第三方SDK服务端
            IWebTPL selectWebTPLServer = SDKDispatcher.GetWebTPL(tplInfo);
            //获取第三方数据转换器接口
            ITPLDataConverter selectWebTPLConverter = DataConverterManager.GetTPLDataConverter(tplInfo);
            //供应商运营服务(第三方SDK)
            ITPLVendorOperator tplVendorServer = selectWebTPLServer.GetTPLVendorOperator();
            //供应商数据转换器(通用SDK)
            ITPLVendorConverter tplVendorConverter = selectWebTPLConverter.GetTPLVendorConverter();

            Kingdee.ECP.LogFactory.LogManager.GetLogger().FlowTPLRecord(task,
                                                              tplInfo,
                                                              ILogger.RecordType.INFO,
                                                              string.Empty,
                                                              string.Format("开始获取待上传供应商{0}信息", vendor));
            DataTable dt = TPLDAL.GetWaitVendorUploadInfo(vendor);

            // With no pending rows the method returns false with a prompt message and neither
            // uploads nor saves a result.
            if (dt == null || dt.Rows.Count == 0)
            {
                flag = false;
                msg = "供应商信息未找到，请添加并上传供应商信息！";
                return flag;
            }
			try
			{
                Kingdee.ECP.LogFactory.LogManager.GetLogger().FlowTPLRecord(task,
                                                                  tplInfo,
                                                                  ILogger.RecordType.INFO,
                                                                  string.Empty,
                                                                  string.Format("获取待上传供应商{0}信息成功，开始执行上传任务...", vendor));
                string sendXml = tplVendorConverter.ConvertVendorUploadToXml(task, tplInfo, dt, 0, 0);

                // Full XML payloads go to WriteTPLLogFile, while step-by-step progress goes to
                // FlowTPLRecord.
                Kingdee.ECP.LogFactory.LogManager.GetLogger().WriteTPLLogFile(task, tplInfo,
                                                                   ILogger.RecordType.INFO,
                                                                   string.Empty,
                                                                   string.Format("开始上传供应商{0}信息,报文：{1}", vendor,sendXml));

                obj = tplVendorServer.VendorUpload(task, selectWebTPLServer, sendXml);
                // If the returned object is not a TplVendorUploadResponse, the cast yields null
                // and reading Body throws; the catch below then records a failed upload.
                TplVendorUploadResponse selectWebOwnerResponse = obj as TplVendorUploadResponse;

                Kingdee.ECP.LogFactory.LogManager.GetLogger().WriteTPLLogFile(task, tplInfo,
                                                                    ILogger.RecordType.INFO,
                                                                    string.Empty,
                                                                    string.Format("上传供应商{0}信息完成,返回报文：{1}", vendor, selectWebOwnerResponse.Body));

                // Throwing routes platform errors into the catch, so msg becomes the combined text
                // of ErrMsg and SubErrMsg and a failure is saved.
                if (selectWebOwnerResponse.IsError)
                {
                    throw new Exception("调用第三方仓储上传供应商服务异常！" + selectWebOwnerResponse.ErrMsg + selectWebOwnerResponse.SubErrMsg);
                }
                else if (selectWebOwnerResponse.Result == "1")
                {
                    // A Result of "1" is success; msg stays empty here and the saved result has an
                    // empty message.
                    flag = true;
                    Kingdee.ECP.LogFactory.LogManager.GetLogger().FlowTPLRecord(task,
                                      tplInfo,
                                      ILogger.RecordType.INFO,
                                      string.Empty,
                                      string.Format("执行上传供应商{0}信息成功，开始保存成功信息...", vendor));
                    TPLDAL.SaveUploadVendorResult(tplInfo, (string)vendor, true,"");
                    Kingdee.ECP.LogFactory.LogManager.GetLogger().FlowTPLRecord(task,
                                      tplInfo,
                                      ILogger.RecordType.INFO,
                                      string.Empty,
                                      string.Format("供应商{0}信息保存成功。", vendor));
                }
                else
                {
                    flag = false;
                    msg = selectWebOwnerResponse.Remark;

                    // A remark saying the supplier already exists counts as success, so the method
                    // returns true while msg still holds that remark.
                    if (msg == "该供应商信息已存在，不能发送新增命令")
                    {
                        flag = true;
                    }
                    // The same remark is saved together with the chosen flag, so an existing
                    // supplier is stored as uploaded.
                    TPLDAL.SaveUploadVendorResult(tplInfo, (string)vendor, flag, msg);
                    Kingdee.ECP.LogFactory.LogManager.GetLogger().FlowTPLRecord(task,
                                      tplInfo,
                                      ILogger.RecordType.INFO,
                                      string.Empty,
                                      string.Format("执行上传供应商{0}信息失败，原因:{1}", vendor, selectWebOwnerResponse.Remark));
                }
            }
            catch (Exception ex)
            {
                Kingdee.ECP.LogFactory.LogManager.GetLogger().FlowTPLRecord(task,
                                  tplInfo,
                                  ILogger.RecordType.INFO,
                                  string.Empty,
                                  string.Format("上传供应商{0}信息出错。{1}", vendor, ex.ToString()));
                // The caller receives only the exception's message, while the full exception text
                // goes to the flow log.
                msg = ex.Message;
                // This save is outside any try, so an exception from it propagates to the caller.
                TPLDAL.SaveUploadVendorResult(tplInfo, (string)vendor, false, msg);
                // Resetting the flag matters because the success branch sets it true before
                // saving; if that save throws, the method still returns false.
                flag = false;
            }
			return flag;
		}
    }
}
