using DevExpress.XtraWaitForm;

namespace Kingdee.Store.SalePromotion
{
    /// <summary>
    /// 等待窗体（SplashScreenManager.ShowForm(this, typeof(frm_Waiter), …) 显示，标题由 SetWaitFormCaption 设置）
    /// </summary>
    public class frm_Waiter : WaitForm
    {
    }
}
