/*
 * Uploads a third-party warehouse's vendor information through TPLVendorDispatcher, logging the
 * task start and any failure.
 */
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using Kingdee.ECP.LogFactory;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.ECP.DataDispatcher.TPL;

namespace Kingdee.ECP.Bussiness.TPL
{
    public class TPLVendorBLL : TPLBLL
    {
        public static void VendorUpload(TaskInfo task, WebTPLInfo tplInfo)
        {
            LogManager.GetLogger().FlowTPLRecord(task, tplInfo, ILogger.RecordType.TaskStart, string.Empty, "开始上传第三方仓储供应商信息");
            string retMessage;

            // On a false result, the returned message and TaskPara are written as an INFO flow
            // record.
            if (!TPLVendorDispatcher.VendorUploadSelectWebtpl(task, tplInfo, out retMessage, ""))
                LogManager.GetLogger().FlowTPLRecord(task, tplInfo, ILogger.RecordType.INFO, string.Empty, string.Format("上传供应商{0}信息失败：{1}", task.TaskPara, retMessage));
        }
    }
}
