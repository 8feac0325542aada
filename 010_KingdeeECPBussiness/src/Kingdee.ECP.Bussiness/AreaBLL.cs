/*
 * Downloads area data with KOArea, saves it through TaoBaoDAL and resets the DataBuffer copy. When
 * JingDongDAL.GetEtmsPrintType is true, it also runs OrderBLL.DownLoadJOSArea. Errors are logged,
 * not thrown.
 */
using System;
using Kingdee.ECP.SQLServerDAL;
using Kingdee.ECP.Model;
using Kingdee.ECP.KOSDKFacade;
namespace Kingdee.ECP.Bussiness
{
    public class AreaBLL
    {
        public static void DownloadArea(TaskInfo task)
        {
            try
            {
                KOArea koarea = new KOArea();
                var result = koarea.GetArea(task);

                if (!result.IsError)
                {
                    TaoBaoDAL.SaveArea(task, result.Areas);
                    DataBuffer.ReSetAreaData();
                }
                else
                    LogFactory.LogManager.GetLogger().Write("下载地址信息异常:" + result.SubErrMsg);

                // The JD download runs whether or not the first download reported an error. Only
                // an exception skips it.
                if (JingDongDAL.GetEtmsPrintType())
                {
                    string strRet = OrderBLL.DownLoadJOSArea();
                    if (!string.IsNullOrEmpty(strRet))
                    {
                        LogFactory.LogManager.GetLogger().Write("下载京东地址信息异常:" + strRet);
                    }
                }
            }
            catch (Exception exp)
            {
                LogFactory.LogManager.GetLogger().Write("下载地址信息异常:" + exp.Message);
            }
        }

    }
}
