/*
 * Holds the points settings of one promotion rule: a kind code, a calculation-mode code, an
 * optional delay in days and a deleted marker, with plain get/set and no logic of its own.
 */
using System;
using Kingdee.Store.PromotionBussiness;

namespace Kingdee.Store.PromotionBussiness.Model
{
    /// <summary>
    /// 积分促销活动-积分规则
    /// </summary>
    [Serializable]
    public class IntegralRuleModel
    {
        /// <summary>
        /// 促销细则ID
        /// </summary>
        public int FPromotionID
        {
            get { return _fpromotionid; }
            set { _fpromotionid = value; }
        }
        /// <summary>
        /// 积分类型（消费送 or 积分加倍）
        /// </summary>
        public int FIntegralType
        {
            get { return _fintegraltype; }
            set { _fintegraltype = value; }
        }
        /// <summary>
        /// 积分计算方式（固定送 or 按比例送）
        /// </summary>
        public int FIntegralMode
        {
            get { return _fintegralmode; }
            set { _fintegralmode = value; }
        }
        /// <summary>
        /// 积分延迟天数
        /// </summary>
        public int? FDelayDay
        {
            get { return _fdelayday; }
            set { _fdelayday = value; }
        }
        /// <summary>
        /// 删除
        /// </summary>
        public int? FDeleted
        {
            get { return _fdeleted; }
            set { _fdeleted = value; }
        }

        private int _fpromotionid;
        private int _fintegraltype;
        private int _fintegralmode;
        /// <summary>
        /// Both nullable fields lack an initializer, so a new instance reads null for the delay and
        /// for the deleted marker, not 0; code reading them has to allow for null.
        /// </summary>
        private int? _fdelayday;
        private int? _fdeleted;
    }
}
