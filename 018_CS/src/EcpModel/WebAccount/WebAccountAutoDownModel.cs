using System;

namespace Kingdee.ECP.Model
{
    /// <summary>
    /// Plain settings holder with no validation. Nothing enforces that DownType is 0 or 1, that
    /// DownDay is positive, or that AutoTime parses as a time.
    /// </summary>
    public class WebAccountAutoDownModel
    {
        /// <summary>
        /// 自动下载订单
        /// </summary>
        public Boolean AutoDown { get; set; }
        /// <summary>
        /// 定时执行时间
        /// </summary>
        public String AutoTime { get; set; }
        /// <summary>
        /// 下载截至类型：0.下载到统一截止日期的订单 1.下载迭代执行的订单(下一次执行时间为当前执行时间加一天) 
        /// </summary>
        public int DownType { get; set; }
        /// <summary>
        /// 订单下载天数
        /// </summary>
        public int DownDay { get; set; }

        /// <summary>
        /// 订单截至下载日期（只用于截至下载类型为0）
        /// </summary>
        public DateTime FAutoEndModifyTime { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime FCreateTime { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime FModifyTime { get; set; }
    }
}
