/*
 * Log entry for a web shop task, holding shop identity, task, order, type codes, text and creation
 * time. The parameterless constructor fills the strings it sets with empty text and the numbers
 * with zero, and the shop constructor runs it first and then copies identity from a WebShopInfo.
 */
using System;

namespace Kingdee.ECP.Model
{
    public class KLogInfo
    {
        /// <summary>
        /// The -1 start value never survives construction, since both constructors run the
        /// parameterless one, which sets TypeCode to 0.
        /// </summary>
        private int _logTypeCode = -1;

        public KLogInfo()
        {
            this.WebShopType = default(int);
            this.WebshopID = "";
            this.WebShopFID = default(int);
            this.WebshopName = "";
            this.TaskId = "";
            this.RecordType = default(int);
            this.OrderID = "";
            this.WebshopName = "";
            // Local time at construction, taken from DateTime.Now rather than UTC.
            this.CreateTime = DateTime.Now;
            this.TypeCode = 0;
            this.Desc = "";
        }
        /// <summary>
        /// A null shopInfo leaves all defaults from the chained constructor in place.
        /// </summary>
        public KLogInfo(WebShopInfo shopInfo)
            : this()
        {
            if (shopInfo != null)
            {
                // The shop type enum is stored as its integer value.
                this.WebShopType = (int)shopInfo.WebShopType;
                this.WebshopID = shopInfo.WebshopID;
                this.WebShopFID = shopInfo.FID;
                this.WebshopName = shopInfo.WebshopName;
            }
        }

        /// <summary>
		/// 电商类型
		/// </summary>
		public int WebShopType
        {
            get;

            set;
        }

        /// <summary>
        /// 电商FID
        /// </summary>
        public int WebShopFID
        {
            get;

            set;
        }


        /// <summary>
        /// 店铺ID
        /// </summary>
        public string WebshopID
        {
            get;

            set;
        }

        /// <summary>
        /// 任务ID
        /// </summary>
        public string TaskId
        {
            get;

            set;
        }

        /// <summary>
        /// 记录类型编码
        /// </summary>
        public int RecordType
        {
            get;

            set;
        }


        /// <summary>
        /// 记录类型编码
        /// </summary>
        public int TypeCode
        {
            // Plain read of the backing field; unlike the auto-properties here, it has its own
            // initial value.
            get
            {
                return _logTypeCode;
            }
            set
            {
                _logTypeCode = value;
            }
        }

        /// <summary>
        /// 关联订单编号
        /// </summary>
        public string OrderID
        {
            get;

            set;
        }

        /// <summary>
        /// 店铺名称
        /// </summary>
        public string WebshopName
        {
            get;
            set;
        }

        /// <summary>
        /// 内码
        /// </summary>
        public long Id
        {
            // Not set by either constructor, so it stays 0 until assigned.
            get;
            set;
        }

        /// <summary>
        /// 日志创建时间
        /// </summary>
        public DateTime CreateTime
        {
            get;
            set;
        }

        /// <summary>
        /// 描述
        /// </summary>
        public string Desc
        {
            get;
            set;
        }

    }
}
