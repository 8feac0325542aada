using System;

namespace Kingdee.Store.PromotionBussiness.Model
{
    /// <summary>
    /// 过滤条件类
    /// </summary>
    [Serializable]
    public class ActivityFilterModel
    {
        /// <summary>
        /// The four status flags are separate bools, so any mix of them can be set at once.
        /// </summary>
        public ActivityFilterModel()
        {
        }

        /// <summary>
        /// 是否还未开始
        /// </summary>
        public bool bBefore
        {
            get;
            set;
        }

        /// <summary>
        /// 是否进行中
        /// </summary>
        public bool bIn
        {
            get;
            set;
        }

        /// <summary>
        /// 是否已完成
        /// </summary>
        public bool bDone
        {
            get;
            set;
        }

        /// <summary>
        /// 是否提前终止
        /// </summary>
        public bool bAdvanceStop
        {
            get;
            set;
        }

        /// <summary>
        /// 活动名称
        /// </summary>
        public string sActivityName
        {
            get;
            set;
        }

        /// <summary>
        // 开始时间Beg
        /// </summary>
        public DateTime? dStartBeg
        {
            // The date bounds are nullable, so each one can be left without a value.
            get;
            set;
        }

        /// <summary>
        // 开始时间End
        /// </summary>
        public DateTime? dStartEnd
        {
            get;
            set;
        }

        /// <summary>
        // 结束时间Beg
        /// </summary>
        public DateTime? dEndBeg
        {
            get;
            set;
        }

        /// <summary>
        // 结束时间End
        /// </summary>
        public DateTime? dEndEnd
        {
            get;
            set;
        }
    }
}
