/*
 * Holds one upload task as plain data: row numbers, task ID, submitter and time, order count,
 * progress, IP, type and status codes, account, end date, two table names and a rewrite value. No
 * setter validates its value. On construction, numbers are 0, strings are null, SubmitTime is
 * DateTime.MinValue, and EndDate, the only nullable member, is null.
 */
using System;

namespace Kingdee.UploadOrderStatus
{
    public class UploadTask
    {
        public int RowNo
        {
            get;
            set;
        }

        public int RowID
        {
            get;
            set;
        }

        public string TaskID
        {
            get;
            set;
        }

        public string Submitor
        {
            get;
            set;
        }

        public DateTime SubmitTime
        {
            get;
            set;
        }

        public int OrderCount
        {
            get;
            set;
        }

        public int Progress
        {
            get;
            set;
        }

        public string IP
        {
            get;
            set;
        }

        public int UpType
        {
            get;
            set;
        }

        public int UpStatus
        {
            get;
            set;
        }

        public string AcctName
        {
            get;
            set;
        }

        public DateTime? EndDate
        {
            get;
            set;
        }

        public string FidTabName
        {
            get;
            set;
        }

        public string FpaTabName
        {
            get;
            set;
        }

        public int Rewrite
        {
            get;
            set;
        }
    }
}
