namespace Kingdee.CaiNiaoCommon
{
    /// <summary>
    /// 菜鸟打印的数据库访问：即Kingdee.SyncStock.Common.MidData（同一连接串）
    /// </summary>
    public class MidData : Kingdee.SyncStock.Common.MidData
    {
    }
}
