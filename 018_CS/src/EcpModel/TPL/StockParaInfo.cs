/*
 * Carries stock document parameters: FInterID, FBillNo and the array of entry IDs.
 */
using System;

namespace Kingdee.ECP.Model.TPL
{
    public class StockParaInfo
    {
        //以下属性由智储云填充
        // 完全码的单位
        public String FInterID { get; set; }
        public String FBillNo { get; set; }
        public string[] FEntryIDS { get; set; }
    }
}
