/*
 * Holds the SQL, as composite format strings, for writing a third-party-warehouse stock bill into
 * ICStockBill/ICStockBillEntry and for the steps that follow it, plus the routine that turns one
 * warehouse receipt line into entry INSERT text. Values are spliced in with string.Format, so
 * quoted text arguments go through EscapeSql and numbers are written with the invariant culture.
 * The order write-back groups depend on their internal order: the statement that adds the bill's
 * FQty into FStockQty must run before the unit conversion, line closing and header closing, which
 * all read that accumulated FStockQty. Running an accumulation statement twice for one bill
 * therefore adds the quantity twice. up_ICInventory_sql sums the bill's entries per
 * item/batch/stock/place/shelf-life key, adds each sum into the matching ICInventory row, and
 * inserts only the keys with no row; for example, two outbound entries of 5 and 3 on one key
 * become a single −8 adjustment.
 */
using System;
using System.Data;
using System.Globalization;
using Kingdee.Order100.SDK.Model;

namespace Kingdee.ECP.SQLServerDAL
{
    /// <summary>
    /// 第三方仓储生成出入库单用到的SQL（外购入库/销售出库/其他入库共用）。
    /// 调用处：WebTPL/TPLDAL.cs（CreatePurchaseReceipt）、DeveloperW2.0（CreateSalesDeliverySQL）、
    /// Kingdee.BOS.SOA（CreateOthersInStock），以及 010 SynchBLL（Search_UPSTOCKWHENSAVE_Sql）。
    /// </summary>
    public partial class TPLDAL
    {
        /// <summary>系统参数：保存时更新库存（"1"/"0"），参数不存在时返回"0"，总是一行。</summary>
        public const string Search_UPSTOCKWHENSAVE_Sql = @"SELECT ISNULL((SELECT TOP 1 RTRIM(FValue) FROM t_SystemProfile WHERE FCategory='IC' AND FKey='UPSTOCKWHENSAVE'),'0') AS FValue";

        /// <summary>
        /// 出入库单表头，18个参数：
        /// {0}FPOStyle（外购入库=采购方式，其余传0）{1}FSupplyID {2}FDate {3}FSettleDate {4}FInterID {5}FBillNo
        /// {6}FSManagerID {7}FFManagerID（WebTPL/BOS传的是0）{8}FBillerID {9}FDeptID {10}FEmpID
        /// {11}FTranType（1外购入库/21销售出库/10其他入库）{12}FStatus（都传0；BOS叫FBillTypeID）{13}不用（BOS传表头仓库，其余0）
        /// {14}FROB {15}FExplanation {16}FSaleStyle 或 "NULL" {17}FSelTranType（源单类型）。
        /// 从数据库读出的ID可能为空串，用 COALESCE(NULLIF('x',''),0) 兜底。
        /// </summary>
        private const string Insert_ICStockBill_Sql = @"INSERT INTO ICStockBill(FBrNo,FInterID,FBillNo,FTranType,FROB,FStatus,FDate,FSettleDate,
    FSupplyID,FDeptID,FEmpID,FSManagerID,FFManagerID,FBillerID,FPOStyle,FSaleStyle,FSelTranType,FExplanation)
VALUES('0',{4},'{5}',{11},{14},{12},DATEADD(DAY,DATEDIFF(DAY,0,'{2}'),0),'{3}',
    COALESCE(NULLIF('{1}',''),0),COALESCE(NULLIF('{9}',''),0),COALESCE(NULLIF('{10}',''),0),COALESCE(NULLIF('{6}',''),0),COALESCE(NULLIF('{7}',''),0),{8},COALESCE(NULLIF('{0}',''),0),{16},{17},N'{15}')";

        /// <summary>
        /// 出入库单分录，16个参数：
        /// {0}FInterID {1}FQty（红字为负）{2}FItemID {3}FEntryID {4}FDCStockID {5}FSourceBillNo {6}FSourceTranType
        /// {7}FSourceInterId {8}FSourceEntryID {9}FDCSPID {10}FAuxQtyMust {11}FBatchNo
        /// {12}FKFDate {13}FPeriodDate（都是带引号的 'yyyy-MM-dd'，'' 表示无）
        /// {14}成本单价 FPrice（BOS传计划价，DeveloperW2.0传0）{15}销售单价 FConsignPrice（DeveloperW2.0传订单价，BOS传0）。
        /// 计量单位、保质期天数由 UpdateBillRelateData_Sql 补齐。
        /// </summary>
        private const string Insert_ICStockBillEntry_Sql = @"INSERT INTO ICStockBillEntry(FBrNo,FInterID,FEntryID,FItemID,FQty,FAuxQty,FQtyMust,FAuxQtyMust,
    FDCStockID,FDCSPID,FBatchNo,FKFDate,FPeriodDate,FPrice,FAuxPrice,FAmount,FConsignPrice,FConsignAmount,
    FSourceBillNo,FSourceTranType,FSourceInterId,FSourceEntryID)
VALUES('0',{0},{3},{2},{1},{1},{10},{10},
    {4},{9},'{11}',NULLIF({12},''),NULLIF({13},''),{14},{14},({14})*({1}),{15},({15})*({1}),
    '{5}',{6},{7},{8})";

        /// <summary>
        /// {0}=ICStockBill.FInterID。补分录关联数据：基本计量单位；保质期天数=有效期-生产日期，为0时清空两个日期
        /// （与 CheckedICInventoryAction 的库存检查一致）；源单是采购订单(71)/销售订单(81)时写关联订单。
        /// </summary>
        private const string UpdateBillRelateData_Sql = @"UPDATE e SET e.FUnitID=i.FUnitID,
    e.FKFPeriod=ISNULL(DATEDIFF(DAY,e.FKFDate,e.FPeriodDate),0),
    e.FKFDate=CASE WHEN DATEDIFF(DAY,e.FKFDate,e.FPeriodDate)>0 THEN e.FKFDate END,
    e.FPeriodDate=CASE WHEN DATEDIFF(DAY,e.FKFDate,e.FPeriodDate)>0 THEN e.FPeriodDate END,
    e.FOrderBillNo=CASE WHEN e.FSourceTranType IN (71,81) THEN e.FSourceBillNo ELSE e.FOrderBillNo END,
    e.FOrderInterID=CASE WHEN e.FSourceTranType IN (71,81) THEN e.FSourceInterId ELSE e.FOrderInterID END,
    e.FOrderEntryID=CASE WHEN e.FSourceTranType IN (71,81) THEN e.FSourceEntryID ELSE e.FOrderEntryID END
FROM ICStockBillEntry e INNER JOIN t_ICItem i ON i.FItemID=e.FItemID
WHERE e.FInterID={0}";

        /// <summary>
        /// 更新即时库存。{0}=ICStockBill.FInterID，{1}=方向：入库 1，出库 -1（红字单的 FQty 本身为负）。
        /// </summary>
        private const string up_ICInventory_sql = @"CREATE TABLE #TempBill(FItemID INT NOT NULL,FBatchNo NVARCHAR(255) NOT NULL,FMTONo NVARCHAR(255) NOT NULL,
    FAuxPropID INT NOT NULL,FStockID INT NOT NULL,FStockPlaceID INT NOT NULL,FKFPeriod INT NOT NULL,FKFDate VARCHAR(20) NOT NULL,
    FQty DECIMAL(28,10) NOT NULL,FSecQty DECIMAL(28,10) NOT NULL)
INSERT INTO #TempBill
SELECT FItemID,FBatchNo,FMTONo,FAuxPropID,FStockID,FStockPlaceID,FKFPeriod,FKFDate,SUM(FQty),SUM(FSecQty)
FROM (SELECT u1.FItemID,ISNULL(u1.FBatchNo,'') AS FBatchNo,ISNULL(u1.FMTONo,'') AS FMTONo,ISNULL(u1.FAuxPropID,0) AS FAuxPropID,
        ISNULL(u1.FDCStockID,0) AS FStockID,ISNULL(u1.FDCSPID,0) AS FStockPlaceID,ISNULL(u1.FKFPeriod,0) AS FKFPeriod,
        LEFT(ISNULL(CONVERT(VARCHAR(20),u1.FKFDate,120),''),10) AS FKFDate,
        ({1})*u1.FQty AS FQty,({1})*ISNULL(u1.FSecQty,0) AS FSecQty
    FROM ICStockBillEntry u1 WHERE u1.FInterID={0}) u
GROUP BY FItemID,FBatchNo,FMTONo,FAuxPropID,FStockID,FStockPlaceID,FKFPeriod,FKFDate

UPDATE t1 SET t1.FQty=t1.FQty+u1.FQty,t1.FSecQty=t1.FSecQty+u1.FSecQty
FROM ICInventory t1 INNER JOIN #TempBill u1 ON t1.FItemID=u1.FItemID AND t1.FBatchNo=u1.FBatchNo AND t1.FMTONo=u1.FMTONo
    AND t1.FAuxPropID=u1.FAuxPropID AND t1.FStockID=u1.FStockID AND t1.FStockPlaceID=u1.FStockPlaceID
    AND t1.FKFPeriod=u1.FKFPeriod AND t1.FKFDate=u1.FKFDate
DELETE u1 FROM #TempBill u1 INNER JOIN ICInventory t1 ON t1.FItemID=u1.FItemID AND t1.FBatchNo=u1.FBatchNo AND t1.FMTONo=u1.FMTONo
    AND t1.FAuxPropID=u1.FAuxPropID AND t1.FStockID=u1.FStockID AND t1.FStockPlaceID=u1.FStockPlaceID
    AND t1.FKFPeriod=u1.FKFPeriod AND t1.FKFDate=u1.FKFDate
INSERT INTO ICInventory(FBrNo,FItemID,FBatchNo,FMTONo,FAuxPropID,FStockID,FStockPlaceID,FKFPeriod,FKFDate,FQty,FSecQty)
SELECT '',FItemID,FBatchNo,FMTONo,FAuxPropID,FStockID,FStockPlaceID,FKFPeriod,FKFDate,FQty,FSecQty FROM #TempBill
DROP TABLE #TempBill";

        /// <summary>审核。{0}=ICStockBill.FInterID，{1}=审核人 FCheckerID（16394）。</summary>
        private const string Approve_Sql = @"UPDATE ICStockBill SET FCheckerID={1},FStatus=1,FCheckDate=GETDATE() WHERE FInterID={0}
IF EXISTS(SELECT 1 FROM syscolumns WHERE name='FMultiCheckStatus' AND id=OBJECT_ID('ICStockBill'))
    EXEC('UPDATE ICStockBill SET FMultiCheckStatus=0 WHERE FInterID={0}')";

        #region 外购入库反写采购订单（{0}=外购入库单 FInterID，Update_POOrder_Status 除外）

        /// <summary>采购订单分录入库数量（基本单位）累加本单数量。</summary>
        private const string Update_POOrder_Info4 = @"UPDATE t SET t.FStockQty=ISNULL(t.FStockQty,0)+u.FQty
FROM POOrderEntry t INNER JOIN (SELECT FSourceInterId,FSourceEntryID,SUM(FQty) AS FQty FROM ICStockBillEntry
    WHERE FInterID={0} AND FSourceTranType=71 GROUP BY FSourceInterId,FSourceEntryID) u
    ON t.FInterID=u.FSourceInterId AND t.FEntryID=u.FSourceEntryID";

        /// <summary>{0}=采购订单 FInterID：各行都已入足（或行已关闭）时订单状态置为关闭(3)。</summary>
        private const string Update_POOrder_Status = @"UPDATE POOrder SET FStatus=3 WHERE FInterID={0} AND FStatus>0
    AND NOT EXISTS(SELECT 1 FROM POOrderEntry WHERE FInterID={0} AND ISNULL(FMrpClosed,0)=0 AND ISNULL(FStockQty,0)<FQty)";

        /// <summary>采购订单分录入库数量（订单单位）按基本单位入库数量折算。</summary>
        private const string Update_POOrder_Info6 = @"UPDATE t SET t.FAuxStockQty=CASE WHEN t.FQty=0 THEN t.FStockQty ELSE t.FStockQty*t.FAuxQty/t.FQty END
FROM POOrderEntry t WHERE EXISTS(SELECT 1 FROM ICStockBillEntry e WHERE e.FInterID={0} AND e.FSourceTranType=71
    AND e.FSourceInterId=t.FInterID AND e.FSourceEntryID=t.FEntryID)";

        /// <summary>入足的采购订单分录行关闭。</summary>
        private const string Update_POOrder_Info7 = @"UPDATE t SET t.FMrpClosed=1
FROM POOrderEntry t WHERE t.FStockQty>=t.FQty AND EXISTS(SELECT 1 FROM ICStockBillEntry e WHERE e.FInterID={0} AND e.FSourceTranType=71
    AND e.FSourceInterId=t.FInterID AND e.FSourceEntryID=t.FEntryID)";

        /// <summary>所有行都已关闭的采购订单表头关闭。</summary>
        private const string Update_POOrder_Info8 = @"UPDATE o SET o.FClosed=1
FROM POOrder o WHERE o.FInterID IN (SELECT FSourceInterId FROM ICStockBillEntry WHERE FInterID={0} AND FSourceTranType=71)
    AND NOT EXISTS(SELECT 1 FROM POOrderEntry t WHERE t.FInterID=o.FInterID AND ISNULL(t.FMrpClosed,0)=0)";

        /// <summary>外购入库单表头记下采购订单号。</summary>
        private const string UP_POOrder_Other_sql = @"UPDATE ICStockBill SET FPOOrdBillNo=ISNULL((SELECT TOP 1 FSourceBillNo FROM ICStockBillEntry
    WHERE FInterID={0} AND FSourceTranType=71),'') WHERE FInterID={0}";

        #endregion

        #region 销售出库反写销售订单（{0}=销售出库单 FInterID）

        /// <summary>销售订单分录出库数量（基本单位）累加本单数量。</summary>
        private const string Sale_Update_SEOrder_Sql1 = @"UPDATE t SET t.FStockQty=ISNULL(t.FStockQty,0)+u.FQty
FROM SEOrderEntry t INNER JOIN (SELECT FSourceInterId,FSourceEntryID,SUM(FQty) AS FQty FROM ICStockBillEntry
    WHERE FInterID={0} AND FSourceTranType=81 GROUP BY FSourceInterId,FSourceEntryID) u
    ON t.FInterID=u.FSourceInterId AND t.FEntryID=u.FSourceEntryID";

        /// <summary>销售订单分录出库数量（订单单位）按基本单位出库数量折算。</summary>
        private const string Sale_Update_SEOrder_Sql2 = @"UPDATE t SET t.FAuxStockQty=CASE WHEN t.FQty=0 THEN t.FStockQty ELSE t.FStockQty*t.FAuxQty/t.FQty END
FROM SEOrderEntry t WHERE EXISTS(SELECT 1 FROM ICStockBillEntry e WHERE e.FInterID={0} AND e.FSourceTranType=81
    AND e.FSourceInterId=t.FInterID AND e.FSourceEntryID=t.FEntryID)";

        /// <summary>出足的销售订单分录行关闭。</summary>
        private const string Sale_Update_SEOrder_Sql3 = @"UPDATE t SET t.FMrpClosed=1
FROM SEOrderEntry t WHERE t.FStockQty>=t.FQty AND EXISTS(SELECT 1 FROM ICStockBillEntry e WHERE e.FInterID={0} AND e.FSourceTranType=81
    AND e.FSourceInterId=t.FInterID AND e.FSourceEntryID=t.FEntryID)";

        /// <summary>所有行都已关闭的销售订单表头关闭。</summary>
        private const string Sale_Update_SEOrder_Sql4 = @"UPDATE o SET o.FStatus=3,o.FClosed=1
FROM SEOrder o WHERE o.FInterID IN (SELECT FSourceInterId FROM ICStockBillEntry WHERE FInterID={0} AND FSourceTranType=81)
    AND NOT EXISTS(SELECT 1 FROM SEOrderEntry t WHERE t.FInterID=o.FInterID AND ISNULL(t.FMrpClosed,0)=0)";

        #endregion

        /// <summary>
        /// 仓储返回的一行收货明细 → 外购入库单分录（追加到 scope.sb）。
        /// 按订单行号（没有行号时按物料）找采购订单分录；良品数量入良品仓，
        /// 有不良品仓（C4PL）时不良品数量另起一行入不良品仓。数量为0的不生成。
        /// </summary>
        private static void AddPurchaseReceiptEntry(PurchaseReceiptEntryScope scope, TPLQueryPurchaseOrder detail)
        {
            // Stays null unless a condition row matches. The loop breaks on the first match, so
            // earlier rows win when several match.
            DataRow row = null;
            foreach (DataRow r in scope.conditions.Rows)
            {
                // Without an order line number, the row's FItemID text is compared with Sku_no;
                // otherwise its FEntryID text is compared with the line number. Both are exact,
                // case-sensitive string comparisons of the cell's ToString().
                bool hit = string.IsNullOrEmpty(detail.Erp_order_line_num)
                    ? r["FItemID"].ToString() == detail.Sku_no
                    : r["FEntryID"].ToString() == detail.Erp_order_line_num;
                if (hit) { row = r; break; }
            }
            // A receipt line with no matching order row is dropped silently. It adds no SQL and
            // leaves every scope counter untouched.
            if (row == null) return;

            // 一个数量生成一行分录（外购入库，源单=采购订单 71）
            void AddEntry(decimal qty, string stockID)
            {
                // Zero or negative quantities produce no entry. A line with Qty 0 and
                // Defective_Qty 4 therefore yields only the defective-stock entry.
                if (qty <= 0) return;
                // Reached only when there is a positive quantity to place. The missing-warehouse
                // error is thrown only then, not for lines that place nothing.
                if (string.IsNullOrEmpty(stockID))
                {
                    throw new Exception("没有找到第三方仓储对应的仓库。");
                }
                // A DBNull price or order quantity becomes "0". The invariant culture keeps "12.5"
                // rather than "12,5", which would break the SQL text under comma-decimal cultures.
                string price = row["FPrice"] == DBNull.Value ? "0" : Convert.ToDecimal(row["FPrice"]).ToString(CultureInfo.InvariantCulture);
                // The order line's FQty fills FQtyMust/FAuxQtyMust ({10}), the quantity due, while
                // the received quantity fills FQty/FAuxQty ({1}).
                string qtyMust = row["FQty"] == DBNull.Value ? "0" : Convert.ToDecimal(row["FQty"]).ToString(CultureInfo.InvariantCulture);

                // scope.i is the running FEntryID of the bill. It is incremented before
                // formatting, so the good and defective entries from one receipt line get
                // consecutive IDs.
                scope.i++;
                // FAmount is computed in SQL as price × quantity, e.g. 2.5 × 4 = 10. FDCSPID and
                // FConsignPrice are 0. The dates go in quoted, so an empty one arrives as '' and
                // NULLIF turns it into NULL. UpdateBillRelateData_Sql later sets FKFPeriod to the
                // days between them, e.g. 365 apart gives 365, and clears both when the gap isn't
                // positive.
                scope.sb.Append(string.Format(Insert_ICStockBillEntry_Sql + "\r\n", scope.fnewInterID, qty.ToString(CultureInfo.InvariantCulture),
                    row["FItemID"], scope.i, stockID, EscapeSql(row["FBillNo"]), 71, row["FInterID"], row["FEntryID"], 0, qtyMust,
                    EscapeSql(detail.Lot), "'" + EscapeSql(detail.ProductDate) + "'", "'" + EscapeSql(detail.Expiration_date) + "'", price, 0));

                // Overwritten by each entry, so after several receipt lines it holds the order of
                // the last entry added.
                scope.FOrderInterID = row["FInterID"].ToString();
                scope.FOrderTranType = "71";
                scope.sEntrys += row["FEntryID"] + ",";
            }

            // The good quantity always targets the normal stock.
            AddEntry(DecimalParse(detail.Qty), scope.fNormalStockID);
            // Without a scrap stock, the defective quantity is ignored entirely rather than added
            // to the normal stock.
            if (!string.IsNullOrEmpty(scope.fScrapStockID))
            {
                AddEntry(DecimalParse(detail.Defective_Qty), scope.fScrapStockID);
            }
        }
    }
}
