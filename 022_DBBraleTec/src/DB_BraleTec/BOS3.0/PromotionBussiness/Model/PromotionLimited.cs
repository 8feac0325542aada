/*
 * Holds three plain integers, FEachLimited, FAllLimited and FRule, for a promotion rule, with
 * plain get/set; each starts at 0 and nothing checks its range.
 */
using System;
using Kingdee.Store.PromotionBussiness;

namespace Kingdee.Store.PromotionBussiness.Model
{
    /// <summary>
    /// 促销活动细则其他信息
    /// </summary>
    [Serializable]
    public class PromotionLimited
    {
        public int FEachLimited
        {
            get { return _feachLimited; }
            set { _feachLimited = value; }
        }
        public int FAllLimited
        {
            get { return _fallLimited; }
            set { _fallLimited = value; }
        }
        public int FRule
        {
            get { return _frule; }
            set { _frule = value; }
        }

        private int _feachLimited;
        private int _fallLimited;
        private int _frule;
    }
}
