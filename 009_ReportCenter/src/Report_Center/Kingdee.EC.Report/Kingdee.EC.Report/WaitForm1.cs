using System;

namespace Kingdee.EC.Report
{
    /// <summary>
    /// 等待窗体（加载数据时 SplashScreenManager 显示）
    /// </summary>
    public partial class WaitForm1 : DevExpress.XtraWaitForm.WaitForm
    {
    }
}
