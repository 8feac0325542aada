/*
 * Carries one order's upload data. FChildIDs is created in the constructor and has a private
 * setter, so it is never null. Callers add to it, and the HashSet silently drops duplicate child
 * IDs.
 */
using System.Collections.Generic;

namespace Kingdee.UploadOrderStatus
{
    public class UploadParam
    {
        public UploadParam()
        {
            this.FChildIDs = new HashSet<string>();
        }

        public string FTaskID { get; set; }
        public string FSiteOrderID { get; set; }
        public HashSet<string> FChildIDs { get; private set; }
        public bool FIsSplit { get; set; }
        public string FWebshopID { get; set; }
        public string FLogisticsNumber { get; set; }
        public string FLogisticsOrder { get; set; }
        public string FOrderID { get; set; }
        public int FID { get; set; }
        public string FIs_jzservice_order { get; set; }
        public int FUpStatus { get; set; }
        public string FError { get; set; }
    }
}
