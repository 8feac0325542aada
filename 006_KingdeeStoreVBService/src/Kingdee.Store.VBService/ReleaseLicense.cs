namespace Kingdee.Store.VBService
{
    /// <summary>
    /// 释放站点许可（与智能选仓的 KISLicenseManager 相同：GetTerminalIP 后 ReleaseLicense(子系统号)）
    /// </summary>
    public class ReleaseLicense : Kingdee.SyncStock.VBAdapter.KISLicenseManager
    {
    }
}
