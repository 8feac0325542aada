namespace Kingdee.StockTactics.Properties
{
    /// <summary>
    /// 项目资源（frmMain 只引用本命名空间；窗体图片在 frmMain.resx 中）
    /// </summary>
    internal class Resources
    {
    }
}
