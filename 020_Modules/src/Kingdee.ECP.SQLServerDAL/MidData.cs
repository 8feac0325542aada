namespace Kingdee.ECP.SQLServerDAL
{
    /// <summary>
    /// 数据库访问：即Kingdee.SyncStock.Common.MidData（同一连接串）
    /// </summary>
    public class MidData : Kingdee.SyncStock.Common.MidData
    {
    }
}
