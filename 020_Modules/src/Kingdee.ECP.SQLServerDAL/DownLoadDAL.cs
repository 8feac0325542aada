using Kingdee.Utilities;

namespace Kingdee.ECP.SQLServerDAL
{
    /// <summary>
    /// 订单下载时的数据转换与取数
    /// </summary>
    public static class DownLoadDAL
    {
        public static Parser parser = new Parser();
    }
}
