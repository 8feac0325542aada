/*
 * Holds one promotion activity and its list of rules, and records edits in three flags: content,
 * date-time and description. Most setters store a value only when it differs from the current one,
 * then raise one flag. Creator, modifier, type, stop date, audit dates, the deleted marker and
 * Operation are stored without touching any flag. Promotions checks the incoming list with
 * PromotionEqual, which also reads each rule's own HasChanged. Clone rebuilds the object through
 * these setters and copies the flags last, so the copy reports the same edits as the source.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Kingdee.Store.PromotionBussiness.Model
{
    /// <summary>
    /// 促销活动
    /// </summary>
    [Serializable]
    public class ActivityModel
    {
        
        /// <summary>
        /// Equal values are ignored, so the flag marks only real edits: setting 5 from 0 raises
        /// HasContentChanged, and setting 5 again leaves the flag as it is, even if it was cleared
        /// in between.
        /// </summary>
        public int FRuleBuy
        {
            get { return _frulebuy; }
            set {
                if (value != _frulebuy)
                {
                    this._hasContentChanged = true;
                    _frulebuy = value;
                }
            }
        }

        public int FRuleReach
        {
            get { return _frulereach; }
            set 
            {
                if (value != _frulereach)
                {
                    this._hasContentChanged = true;
                    _frulereach = value;
                }
            }
        }
        public int FActivityID
        {
            get { return _factivityid; }
            set {
                if (value != _factivityid)
                {
                    this._hasContentChanged = true;
                    this._factivityid = value;
                }
            }
        }

        /// <summary>
        /// Unlike the other rule fields, a change here raises no flag.
        /// </summary>
        public int FActivityType
        {
            get { return _factivitytype; }
            set {
                if (value != _factivitytype)
                {
                    _factivitytype = value;
                }
            }
        }

        /// <summary>
        /// Reads back "" when null was stored; a change raises the description flag, not the
        /// content flag.
        /// </summary>
        public string FActivityName
        {
            get { return this._factivityname == null ? "" : this._factivityname; }
            set 
            {
            if (value != _factivityname)
                {
                    this._hasDescChanged = true;
                    this._factivityname = value;
                }
        
            }
        }

        /// <summary>
        /// Nullable values are compared with lifted !=, so null to a date or a date to null counts
        /// as a change; the start and end times share the date-time flag, while the limit-time pair
        /// below raises the content flag instead.
        /// </summary>
        public DateTime? FStartTime
        {
            get { return _fstarttime; }
            set {
                if (value != _fstarttime)
                {
                    this._hasDateTimeChanged = true;
                    this._fstarttime = value;
                }
            }
        }

        public DateTime? FEndTime
        {
            get { return _fendtime; }
            set
            {
            if (value != _fendtime)
                {
                    this._hasDateTimeChanged = true;
                    this._fendtime = value;
                }
             }
        }

        public string FEffictiveRangeByWeekDay
        {
            get { return this._feffictiverangebyweekday == null ? "" : this._feffictiverangebyweekday; }
            set {
                if (value != _feffictiverangebyweekday)
                {
                    this._hasContentChanged = true;
                    this._feffictiverangebyweekday = value;
                }
                
            }
        }

        public string FEffictiveRangeByMonthDay
        {
            get { return this._feffictiverangebymonthday == null ? "" : this._feffictiverangebymonthday; }
            set {
                if (value != _feffictiverangebymonthday)
                {
                    this._hasContentChanged = true;
                    this._feffictiverangebymonthday = value;
                }
            }
        }

        public string FWebShopInActivity
        {
            get { return this._fwebshopinactivity == null ? "" : this._fwebshopinactivity; }
            set {
                if (value != _fwebshopinactivity)
                {
                    this._hasContentChanged = true;
                    this._fwebshopinactivity = value;
                }
            }
        }

        /// <summary>
        /// A change here raises the description flag, as the name and description setters do.
        /// </summary>
        public string FStoreInActivity
        {
            get { return this._fstoreinactivity == null ? "" : this._fstoreinactivity; }
            set {
            if (value != _fstoreinactivity)
                {
                    this._hasDescChanged = true;
                    this._fstoreinactivity = value;
                }
            }
        }

        public string FDescription
        {
            get { return this._fdescription == null ? "" : this._fdescription; }
            set {
                if (value != _fdescription)
                {
                    this._hasDescChanged = true;
                    this._fdescription = value;
                }
            
            }
        }

        public int FAdvanceStop
        {
            get { return _fadvancestop; }
            set {
                if (value != _fadvancestop)
                {
                    this._hasContentChanged = true;
                    this._fadvancestop = value;
                }
            }
        }

        /// <summary>
        /// Plain assignment: this and the following audit fields never raise a flag.
        /// </summary>
        public DateTime? FAdvaceStopDate
        {
            get { return _fadvacestopdate; }
            set { _fadvacestopdate = value; }
        }

        public DateTime? FCretedDate
        {
            get { return _fcreteddate; }
            set { _fcreteddate = value; }
        }

        public DateTime? FModifyDate
        {
            get { return _fmodifydate; }
            set { _fmodifydate = value; }
        }

        public DateTime? FDeleteDate
        {
            get { return _FDeleteDate; }
            set { _FDeleteDate = value; }
        }

        public Enum_Operation Operation { get; set; }

        /// <summary>
        /// Reads back 0 when null was stored, so callers never see null here; the field also starts
        /// at 0.
        /// </summary>
        public int? FDeleted
        {
            get { return _fdeleted == null ? 0 : _fdeleted; }
            set { _fdeleted = value; }
        }

        public DateTime? FLimitTimeStart
        {
            get { return _fLimitTimeStart; }
            set {
            if (value != _fLimitTimeStart)
                {
                    this._hasContentChanged = true;
                    this._fLimitTimeStart = value;
                }
             }
        }

        public DateTime? FLimitTimeEnd
        {
            get { return _fLimitTimeEnd; }
            set {
            if (value != _fLimitTimeEnd)
                {
                    this._hasContentChanged = true;
                    this._fLimitTimeEnd = value;
                }
            }
        }

        public string FVIPLevels
        {
            get { return this._fVIPLevels == null ? "" : this._fVIPLevels; }
            set
            {
                if (value != _fVIPLevels)
                {
                    this._hasContentChanged = true;
                    this._fVIPLevels = value;
                }
            }
        }

        /// <summary>
        /// 促销细则表
        /// </summary>
        public List<PromotionModel> Promotions
        {
            // Creates and stores an empty list on first read, so the getter never returns null and
            // the list it hands out is the one kept here.
            get
            {
                if (this._promotions == null)
                {
                    _promotions = new List<PromotionModel>();
                }
                return this._promotions;
            }
            set
            {
                // Compares against the field, not the getter; when PromotionEqual finds no change,
                // the incoming list is dropped and the old one kept. With the field null, setting
                // null or an empty list stores nothing, while a non-empty list is stored and
                // raises the content flag.
                if (!PromotionEqual(value, this._promotions))
                {
                    this._hasContentChanged = true;
                    this._promotions = value;
                }
            }
        }

        /// <summary>
        /// Plain flags with public setters, so callers can clear them; the property setters above
        /// only ever set them to true.
        /// </summary>
        public bool HasContentChanged { get { return this._hasContentChanged; } set { this._hasContentChanged = value; } }
        public bool HasDateTimeChanged { get { return this._hasDateTimeChanged; } set { this._hasDateTimeChanged = value; } }
        public bool HasDescChanged { get { return this._hasDescChanged; } set { this._hasDescChanged = value; } }

        public Int32 FModifierID
        {
            get { return this._fmodifierid; }
            set {_fmodifierid = value; }
        }

        public int FCreaterID
        {
            get { return this._fcreaterid; }
            set {this._fcreaterid = value; }
        }
        /// <summary>
        /// 深度克隆
        /// </summary>
        /// <returns></returns>
        public ActivityModel Clone()
        {
            // Each assignment below goes through the new object's setter, which raises flags
            // whenever a source value differs from the defaults; the flag copies at the end
            // overwrite these and must stay after every other assignment.
            ActivityModel mod = new ActivityModel();
            mod.FActivityID = _factivityid;
            mod.FActivityName = _factivityname;
            mod.FActivityType = _factivitytype;
            mod.FAdvaceStopDate = _fadvacestopdate;
            mod.FAdvanceStop = _fadvancestop;
            mod.FCretedDate = _fcreteddate;
            mod.FDeleteDate = _FDeleteDate;
            mod.FDeleted = _fdeleted;
            mod.FDescription = _fdescription;
            mod.FEffictiveRangeByMonthDay = _feffictiverangebymonthday;
            mod.FEffictiveRangeByWeekDay = _feffictiverangebyweekday;
            mod.FEndTime = _fendtime;
            mod.FLimitTimeEnd = _fLimitTimeEnd;
            mod.FLimitTimeStart = _fLimitTimeStart;
            mod.FModifyDate = _fmodifydate;
            mod.FStartTime = _fstarttime;
            mod.FStoreInActivity = _fstoreinactivity;
            mod.FVIPLevels = _fVIPLevels;
            mod.FWebShopInActivity = _fwebshopinactivity;
            mod.FCreaterID = _fcreaterid;
            mod.FModifierID = _fmodifierid;
            mod.FRuleBuy = _frulebuy;
            mod.FRuleReach = _frulereach;
            // With a null source list, the copy keeps a null field and its getter creates an empty
            // list on first read.
            if (_promotions != null)
            {
                List<PromotionModel> lstPromotions = new List<PromotionModel>();
                foreach (PromotionModel promotion in _promotions)
                {
                    // Each rule is cloned in turn, so edits on the copy do not reach the source's
                    // rules.
                    lstPromotions.Add(promotion.Clone());
                }
                // The copy's field is null here, so PromotionEqual stores a non-empty list and
                // raises the content flag, which the flag copy below overwrites; an empty list is
                // not stored.
                mod.Promotions = lstPromotions;
            }
            mod.Operation = this.Operation;
            mod.HasContentChanged = this._hasContentChanged;
            mod.HasDateTimeChanged = this._hasDateTimeChanged;
            mod.HasDescChanged = this._hasDescChanged;
            return mod;
        }

        /// <summary>
        /// 判断两个集合的对象内容是否变更
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        private bool PromotionEqual(List<PromotionModel> x, List<PromotionModel> y)
        {
            // Null and an empty list count as equal, in either order; null against a non-empty
            // list does not.
            if (x == null && y == null) return true;
            if (x == null && y != null && y.Count == 0) return true;
            if (y == null && x != null && x.Count == 0) return true;
            if (x == null || y == null) return false;

            if (x.Count() != y.Count()) return false;
            for (int i = 0; i < x.Count; i++)
            {
                // Lists match only if they hold the same instances in the same order and none of
                // them reports HasChanged, so a rule edited in place makes the whole list count as
                // changed. For [a, b] against [a, b] with b.HasChanged true, the loop returns
                // false at index 1.
                if (x[i].HasChanged || !ReferenceEquals(x[i], y[i]))
                {
                    return false;
                }
            }
            return true;
        }

        private int _factivityid;
        /// <summary>
        /// String fields start as "" and their getters also map null to "", so they read back empty
        /// rather than null.
        /// </summary>
        private string _factivityname = "";
        private int _factivitytype;
        private DateTime? _fstarttime;
        private DateTime? _fendtime;
        private string _feffictiverangebyweekday = "";
        private string _feffictiverangebymonthday = "";
        private string _fwebshopinactivity = "";
        private string _fstoreinactivity = "";
        private string _fdescription = "";
        private int _fadvancestop;
        private DateTime? _fadvacestopdate;
        private DateTime? _fcreteddate;
        private DateTime? _fmodifydate;
        private DateTime? _FDeleteDate;
        private int? _fdeleted = 0;
        private DateTime? _fLimitTimeStart;
        private DateTime? _fLimitTimeEnd;
        private string _fVIPLevels = "";

        private int _fcreaterid;
        private int _fmodifierid;

        List<PromotionModel> _promotions;

        private int _frulebuy;
        private int _frulereach;

        /// <summary>
        /// Every flag starts false; only the setters and Clone raise them.
        /// </summary>
        private bool _hasContentChanged = false;
        private bool _hasDateTimeChanged = false;
        private bool _hasDescChanged = false;
    }
}
