namespace Kingdee.ECP.SDKInterface
{
    public interface ICloundVIPOperator
    {
        /// <summary>
        /// 上传线下积分/等级信息
        /// </summary>
        /// <param name="sessionKey">授权码</param>
        /// <param name="reqXml">上传xml字符串</param>
        /// <returns></returns>
        object UploadInfo(string sessionKey, string reqXml);
        /// <summary>
        /// Takes the same session key and XML request string as UploadInfo.
        /// </summary>
        object UpdatePoints(string sessionKey, string reqXml);
    }
}
