namespace Kingdee.CaiNiaoCommon
{
    /// <summary>
    /// 条码类型：生成条码/二维码图片时区分图片目录与编码方式
    /// </summary>
    public enum Enu_BarType
    {
        /// <summary>物流单号</summary>
        Enu_BarType_FLogistics = 1,
        /// <summary>单据号</summary>
        Enu_BarType_FOrderID = 2,
        /// <summary>订单号2</summary>
        Enu_BarType_FSiteOrderID = 3,
        /// <summary>唯一码</summary>
        Enu_BarType_FUniqueCode = 4,
        /// <summary>其它</summary>
        Enu_BarType_Others = 5
    }

    /// <summary>
    /// BOS单据模板字段的控件类型（FCtlType）
    /// </summary>
    public enum Enu_ContrlType
    {
        /// <summary>数值（带小数）</summary>
        Enu_ContrlType_Float = 2
    }

    /// <summary>
    /// BOS单据模板字段的数据来源类型（FSourceType）
    /// </summary>
    public enum Enu_SoureType
    {
        /// <summary>无来源</summary>
        Enu_SoureType_None = 0,
        /// <summary>是/否</summary>
        Enu_SoureType_Bit = 1,
        /// <summary>下拉列表</summary>
        Enu_SoureType_Combox = 2
    }
}
