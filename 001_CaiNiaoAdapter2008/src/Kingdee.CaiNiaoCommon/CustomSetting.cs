/*
 * Plain data holders for one logistics company's electronic waybill print setup.
 * Utility.GetCustomSetting builds one CustomSetting per settings row, with the key lists split
 * from comma-separated text and a nested PrinterSetting for the printer and the print position.
 */
using System.Collections.Generic;

namespace Kingdee.CaiNiaoCommon
{
    /// <summary>
    /// 物流公司的菜鸟电子面单打印设置（IC_LogisticsSetElectronic）
    /// </summary>
    public class CustomSetting
    {
        /// <summary>物流单条码类型：128A/128B/128C</summary>
        public string BarCodeType { get; set; }
        /// <summary>订单条码类型：128A/128B/128C</summary>
        public string WebOrderBarCodeType { get; set; }
        /// <summary>自定义区图片字段</summary>
        public List<string> CustomImages { get; set; }
        /// <summary>自定义区文本字段</summary>
        public List<string> CustomKeys { get; set; }
        /// <summary>打印机与纸张设置</summary>
        public PrinterSetting Printer { get; set; }
        /// <summary>是否打印物流公司LOGO</summary>
        public bool PrintLogo { get; set; }
        /// <summary>产品类型</summary>
        public string ProductName { get; set; }
        /// <summary>自定义区模板（打印请求参数）</summary>
        public string ProgramData { get; set; }
    }

    /// <summary>
    /// 打印机与打印位置设置
    /// </summary>
    public class PrinterSetting
    {
        public string PrinterName { get; set; }
        /// <summary>
        /// Each offset or size is a raw number whose unit is kept as text in the paired *Unit
        /// property. Nothing here converts between units, and a database null is loaded as 0.
        /// </summary>
        public decimal Top { get; set; }
        public string TopUnit { get; set; }
        public decimal Left { get; set; }
        public string LeftUnit { get; set; }
        public decimal Width { get; set; }
        public string WidthUnit { get; set; }
        public decimal Height { get; set; }
        public string HeightUnit { get; set; }
    }
}
