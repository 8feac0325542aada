/*
 * Carries purchase order parameters: the order's FInterID and FBillNo, plus an array of entry IDs
 * so several lines can be handled in one call.
 */
using System;

namespace Kingdee.ECP.Model.TPL
{
    public class POOrderParaInfo
    {
        //数据来自于智储云
        // 采购单的FInterID,为必填
        public String FInterID
        {
            get;
            set;
        }

        //单据FBillNo属性
        public String FBillNo
        {
            get;
            set;
        }


        //单据FEntryID的集合，可批量操作
        public String[] FEntryIDS
        {
            get;
            set;
        }
        
    }
}
