using DevExpress.XtraWaitForm;

namespace Kingdee.StockTactics
{
    /// <summary>
    /// 等待窗体（frmMain 的 splashMain 加载数据时显示“正在加载数据，请稍候......”）
    /// </summary>
    public class WaitForm1 : WaitForm
    {
    }
}
