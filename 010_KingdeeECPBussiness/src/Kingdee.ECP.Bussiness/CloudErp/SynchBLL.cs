/*
 * Turns cloud ERP JSON into rows in the local ledger database through MidData. CreateItem creates
 * goods: for each array element it checks the uuid and number against t_item, resolves the unit
 * code and creates the item with K3MWDGoodsSettings. It then writes the stock, place, weights,
 * model and uuid back. CreateICStockBill builds one SQL batch (bill head, one entry per line,
 * approval and inventory deduction) and runs it only after every line's item, unit, warehouse and
 * place have resolved. Both methods use code-to-ID maps for units, warehouses and places, held in
 * static Hashtables that load on first use.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Kingdee.ECP.KISOpAdapter;
using Newtonsoft.Json.Linq;
using Kingdee.ECP.SQLServerDAL;
using System.Text;
using Kingdee.K3;
using System.Linq;
using Kingdee.ECP.Model;
using Kingdee.ECP.Resources;
using System.Collections;

namespace Kingdee.ECP.Bussiness.CloudErp
{
    /// <summary>
    /// Instances have no fields of their own. All shared state is in the static caches below, so
    /// every instance sees the same maps.
    /// </summary>
    public class SynchBLL
    {
        #region 添加物料相关

        /// <summary>
        /// Maps each unit number (FNumber) to the string "FItemID,FParentID". For example, a row
        /// with FItemID 5, FParentID 3 and FNumber "01" becomes "01" → "5,3". Callers split on the
        /// comma: index 0 is the unit's own ID and index 1 is its parent.
        /// </summary>
        private static Hashtable mUnitList;
        private static Hashtable UnitList
        {
            get
            {
                // Loaded only on first access and never reloaded, so units added to t_MeasureUnit
                // later are not seen until the process restarts. Hashtable.Add throws if two rows
                // share an FNumber.
                if (mUnitList == null)
                {
                    mUnitList = new Hashtable();
                    DataTable tb = MidData.ExecuteDt("select FItemID,FParentID,FNumber from t_MeasureUnit where fitemID > 0");
                    foreach (DataRow row in tb.Rows)
                    {
                        mUnitList.Add(row["FNumber"], string.Format("{0},{1}", row["FItemID"], row["FParentID"]));
                    }
                }
                return mUnitList;
            }
        }

        /// <summary>
        /// Maps each warehouse number to its FItemID and loads once, like UnitList. Callers treat a
        /// number that is not found as "0".
        /// </summary>
        private static Hashtable mStockList;
        private static Hashtable StockList
        {
            get
            {
                if (mStockList == null)
                {
                    mStockList = new Hashtable();
                    DataTable tb = MidData.ExecuteDt("select FItemID,FNumber from t_Stock");
                    foreach (DataRow row in tb.Rows)
                    {
                        mStockList.Add(row["FNumber"], row["FItemID"]);
                    }
                }
                return mStockList;
            }
        }

        /// <summary>
        /// Maps each stock place number to its FSPID, leaving out rows with FSPID ≤ 0. It loads
        /// once, like the other caches.
        /// </summary>
        private static Hashtable mSPList;
        private static Hashtable SPList
        {
            get
            {
                if (mSPList == null)
                {
                    mSPList = new Hashtable();
                    DataTable tb = MidData.ExecuteDt("select FSPID,FNumber from t_StockPlace where FSPID > 0");
                    foreach (DataRow row in tb.Rows)
                    {
                        mSPList.Add(row["FNumber"], row["FSPID"]);
                    }
                }
                return mSPList;
            }
        }

        private static string mAcctID;
        private static string AcctID
        {
            get
            {
                mAcctID = "0";
                if (string.IsNullOrEmpty(mAcctID))
                {
                    object info = MidData.ExecuteScalar("SELECT TOP 1 FAccountID FROM t_Account WHERE FGroupID = 101");
                    if (info != null)
                    {
                        mAcctID = info.ToString();
                    }
                }
                return mAcctID;
            }
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a '...' literal in the concatenated SQL:
        /// O'Neil becomes O''Neil. Null stays null, and string.Format renders it as an empty
        /// string.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns the input text unchanged if it parses as an invariant-culture decimal (for
        /// example "1.1" or "1e2"). Otherwise it returns the literal NULL, so an empty or bad
        /// number writes SQL NULL instead of breaking the statement. The result is the original
        /// text, not a reformatted number.
        /// </summary>
        private static string SqlNumber(string value)
        {
            decimal number;
            return decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? value : "NULL";
        }

        /// <summary>
        /// Takes a JSON array of item objects and returns a JSON object keyed by uuid. Each value
        /// is either an error text or the result of CreateItemByVB, where "" means success.
        /// </summary>
        public string CreateItem(string json)
        {
            #region  test data
            // An empty string is replaced by a built-in sample array with one element.
            if (json == "")
            {
                json = @"
                             [
                                {
                                   'uuid':'76723b6a-e70c-11e4-a48f-14feb5e7d0ae', 
                                   'number': '01_02_TEST',
                                   'name': '衣服',
                                   'model': '10ML',            
                                   'unitID': '01',          
                                   'stockID': '01',           
                                   'stockPlaceID': '01',      
                                   'netWeight': 1.1,          
                                   'grossWeight': 1.2       
                               }
                            ]
            ";
            }
            #endregion
            JObject result = new JObject();

            var items = JArray.Parse(json).ToList();
            // JObject.Add throws when the key is already present. A uuid repeated in one array
            // therefore ends the call with an exception at its second occurrence, after the
            // earlier elements have been written.
            foreach (var itemInfo in items)
            {
                // Each field is read with an indexer and then ToString. An element missing uuid,
                // number, name, unitID, stockID, stockPlaceID, netWeight, grossWeight or model
                // throws and ends the whole call.
                var uuid = itemInfo["uuid"].ToString();

                //是否已经存在该uuid的物料
                if (CheckItemUuidExists(uuid) != "")
                {
                    result.Add(uuid, "uuid已存在");
                    result.ToString();
                    continue;
                }

                // Underscores become dots before the lookup and the creation, so "01_02_TEST" is
                // stored as "01.02.TEST". CheckItemNumberExists and UpdateNewItem match on this
                // dotted form.
                var number = itemInfo["number"].ToString().Replace('_', '.');

                if (CheckItemNumberExists(number))
                {
                    result.Add(uuid, "number已存在");
                    result.ToString();
                    continue;
                }

                var name = itemInfo["name"].ToString();

                var unitID = itemInfo["unitID"].ToString();

                // The unit must exist locally. The warehouse and place below are optional and fall
                // back to "0".
                var unit = UnitList.ContainsKey(unitID) ? UnitList[unitID] : null;

                if (unit == null)
                {
                    result.Add(uuid, "单位不存在");
                    result.ToString();
                    continue;
                }

                else
                {
                    // With a cached value of "5,3", the parent "3" is passed as the group unit and
                    // "5" as the unit.
                    var val = CreateItemByVB(number, name, unit.ToString().Split(',')[1], unit.ToString().Split(',')[0]);
                    // The result records the text from CreateItemByVB, but the update below runs
                    // whether creation succeeded or not. It changes only rows whose FNumber
                    // already exists.
                    result.Add(uuid, val);

                    var stockID = itemInfo["stockID"].ToString();
                    // An unknown warehouse or place number is not rejected here. It is written to
                    // t_ICItem as ID 0.
                    var stock = StockList.ContainsKey(stockID) ? StockList[stockID].ToString() : "0";

                    var spID = itemInfo["stockPlaceID"].ToString();


                    var sp = SPList.ContainsKey(spID) ? SPList[spID].ToString() : "0";

                    var net = itemInfo["netWeight"].ToString();
                    var gross = itemInfo["grossWeight"].ToString();
                    var model = itemInfo["model"].ToString();
                    UpdateNewItem(uuid, number, stock, sp, net, gross, model);
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Returns "" when AutoCreateItem reports success, "添加物料失败" when it returns false and
        /// "error" when it throws. Failures are logged only when ECPConfig.LogLevel is above 3, but
        /// the finally block logs completion every time.
        /// </summary>
        private string CreateItemByVB(string sFNumber, string sItemName, string sGroupUnitID, string sUnitID)
        {
            try
            {
                var ConnStr = MidData.PropString;
                var nAcctId = AcctID;
                K3MWDGoodsSettings mwdGoodsSettings = new K3MWDGoodsSettings();

                if (!mwdGoodsSettings.AutoCreateItem(ConnStr, sFNumber, sItemName, sGroupUnitID, sUnitID, nAcctId))
                {
                    if (ECPConfig.LogLevel > 3)
                    {
                        LogFactory.LogManager.GetLogger().Write(string.Format("自动添加物料信息失败!物流编码[{0}],物料名称[{1}]", sFNumber, sItemName));
                    }

                    return "添加物料失败";
                }
                return "";
            }
            catch (Exception exp)
            {
                if (ECPConfig.LogLevel > 3)
                {
                    LogFactory.LogManager.GetLogger().Write("自动添加物料信息异常：" + exp.Message);
                }
            }
            finally
            {
                LogFactory.LogManager.GetLogger().Write("完成自动添加物料信息:AutoMatchGoods");
            }
            return "error";
        }

        /// <summary>
        /// Must run after the item exists. The first statement fills the default warehouse, place,
        /// weights and model in t_ICItem. The second writes the uuid onto the t_item row with
        /// FItemClassID 4 and FDetail 1, the same filter CheckItemUuidExists uses, which is how
        /// later calls map a uuid back to an FItemID.
        /// </summary>
        private void UpdateNewItem(string uuid, string number, string stockID, string spID, string net, string gross, string model)
        {
            // stockID and spID come from the caches, or are "0", and go in unquoted. Weights pass
            // through SqlNumber, so "1.1" stays 1.1 and an empty weight becomes NULL.
            MidData.ExecuteSql(string.Format(
                "update t_ICItem set FDefaultLoc={0},FSPID = {1},FNetWeight={2},FGrossWeight = {3},FModel ='{4}' where FNumber = '{5}'",
                stockID, spID, SqlNumber(net), SqlNumber(gross), SqlText(model), SqlText(number)));

            MidData.ExecuteSql(string.Format(
                "update t_item set UUID = '{0}' where  FItemClassID = 4 and FDetail = 1 and FNumber = '{1}'",
                SqlText(uuid), SqlText(number)));
        }

        /// <summary>
        /// Returns the item's FitemID as text, or "" when no goods row carries the uuid.
        /// CreateICStockBill puts this ID straight into the entry SQL.
        /// </summary>
        private string CheckItemUuidExists(string uuid)
        {
            DataTable tb = MidData.ExecuteDt(
                "select FitemID from t_item where FItemClassID = 4 and FDetail = 1 and UUID = '" + SqlText(uuid) + "'");
            if (tb.Rows.Count > 0)
            {
                return tb.Rows[0]["FitemID"].ToString();
            }
            return "";
        }

        /// <summary>
        /// True when a goods row (FItemClassID 4, FDetail 1) already has this number. CreateItem
        /// passes the dotted form of the number.
        /// </summary>
        private bool CheckItemNumberExists(string number)
        {
            DataTable tb = MidData.ExecuteDt(
                "select 1 from t_item where FItemClassID = 4 and FDetail = 1 and fnumber = '" + SqlText(number) + "'");
            if (tb.Rows.Count > 0)
            {
                return true;
            }
            return false;
        }

        #endregion


        #region 订单出库单相关

        /// <summary>
        /// Returns "" on success or when there is nothing to do, and a message otherwise. All SQL
        /// is collected in one StringBuilder and run by a single ExecuteSql at the end. A
        /// validation failure on any line therefore returns before any bill SQL is run.
        /// </summary>
        public string CreateICStockBill(string json)
        {
            #region  test data

            // An empty string is replaced by a sample payload with two lines.
            if (json == "")
            {
                json = @"
{
'totalOrder':129,
'hasNext':true,
'size':30,
'synchUuid':'1305844e-8aff-4e48-baa1-359c21933008',
'items':[
{'amount':380,'itemUuid':'9251371C-D297-4017-B1DE-461395485EEE','stockNumber':'01','unitNumber':'01','spNumber':'','freight':2,'qty':5,'discountAmount':188.58,'price':76},
{'amount':113.4,'itemUuid':'8D983940-4710-4CD0-A473-F5E785BB4139','stockNumber':'01','unitNumber':'01','spNumber':'','freight':0.6,'qty':3,'discountAmount':50.41,'price':37.8}
]
}              ";
            }
            #endregion
            JObject json1 = JObject.Parse(json);
            // synchUuid also goes into the bill's FExplanation text.
            var synchUuid = json1["synchUuid"].ToString();

            if (CheckSynchUuidExists(synchUuid))
            {
                return "";
            }

            // int.Parse throws on a missing or non-integer totalOrder. A count of zero returns ""
            // without creating a bill, even when items is not empty.
            var totalOrder = int.Parse(json1["totalOrder"].ToString());

            if (totalOrder == 0)
            {
                return "";
            }

            var sb = new System.Text.StringBuilder();
            // CreateBillHead fills both through ref. fnewInterID ties every entry, the approval
            // and the inventory statement to the same bill. FBillerID becomes the checker in
            // Approve_Sql.
            string fnewInterID = "0";
            string FBillerID = "";

            string msg = CreateBillHead(sb, synchUuid, ref fnewInterID, ref FBillerID);

            if (msg != "")
            {
                return msg;
            }

            var items = JArray.FromObject(json1["items"]);

            var itemList = items.ToList();

            // n is the 1-based FEntryID of each line, in array order.
            var n = 0;
            foreach (var item in itemList)
            {
                n++;

                #region 参数获取
                var itemUuid = item["itemUuid"].ToString();

                // A missing goods uuid, unit, warehouse or non-empty place number stops the whole
                // bill and returns a message naming the code.
                var FItemID = CheckItemUuidExists(itemUuid);
                if (FItemID == "")
                {
                    msg = string.Format("库存商品[{0}]不存在，请同步库存商品后重试！", itemUuid);
                    return msg;
                }

                var unitNumber = item["unitNumber"].ToString();

                var FUnitID = UnitList.ContainsKey(unitNumber) ? UnitList[unitNumber].ToString() : "";

                if (FUnitID == "")
                {
                    msg = string.Format("库存商品计量单位[{0}]不存在，请同步计量单位后重试！", unitNumber);
                    return msg;
                }

                // Only the unit's own FItemID, index 0 of "FItemID,FParentID", goes on the entry.
                FUnitID = FUnitID.Split(',')[0];

                var stockNumber = item["stockNumber"].ToString();

                var stock = StockList.ContainsKey(stockNumber) ? StockList[stockNumber].ToString() : "0";

                // Unlike in CreateItem, an unknown warehouse is an error here, because "0" is the
                // value for not found.
                if (stock == "0")
                {
                    msg = string.Format("仓库[{0}]不存在，请仓库后重试！", stockNumber);
                    return msg;
                }

                // An empty spNumber means no place and keeps ID 0. A non-empty unknown place is
                // rejected.
                var sp = "0";
                var spNumber = item["spNumber"].ToString();

                if (spNumber != "")
                {
                    sp = SPList.ContainsKey(spNumber) ? SPList[spNumber].ToString() : "0";

                    if (sp == "0")
                    {
                        msg = string.Format("仓位[{0}]不存在，请仓位后重试！", spNumber);
                        return msg;
                    }
                }

                var qty = item["qty"].ToString();
                var amount = item["amount"].ToString();

                var discount = item["discountAmount"].ToString();

                var freight = item["freight"].ToString();

                var price = item["price"].ToString();

                var fm = TaoBaoDAL.GetValueFromSystemProfile("EC", "MergeFreightToAmount");

                if (fm == "1" && Convert.ToDecimal(freight) > 0)
                {
                    discount = (Convert.ToDecimal(discount) - Convert.ToDecimal(freight)).ToString("0.00");
                    freight = "0";
                }

                // The discount as a fraction of the line amount, with a zero amount giving 0
                // instead of dividing by zero. This is 186.58 / 380 ≈ 0.491 after the merge and
                // 188.58 / 380 ≈ 0.496 without it.
                var FDiscountRate = Convert.ToDecimal(amount) == 0 ? 0 : Convert.ToDecimal(discount) / Convert.ToDecimal(amount);

                #endregion
                CreateBillEntry(sb, FItemID, FUnitID, qty, price, amount, discount, freight, stock, sp,
                                fnewInterID, n, FDiscountRate);
            }

            // Approval uses today's date as FCheckDate. The inventory SQL goes last because it
            // reads back the entry rows just inserted for this FInterID.
            sb.Append(string.Format(Approve_Sql + "\r\n", fnewInterID, FBillerID, DateTime.Now.ToString("yyyy-MM-dd")));
            sb.Append(string.Format(up_ICInventory_sql + "\r\n", fnewInterID));

            string sql = sb.ToString();

            try
            {
                // Any exception from the batch is returned as "同步失败:" plus its message instead of
                // being thrown.
                MidData.ExecuteSql(sql);
            }
            catch (Exception exp)
            {
                msg = "同步失败:" + exp.Message;
                return msg;

            }
            return "";
        }

        /// <summary>
        /// Entry template. {0} is the bill FInterID, {1} the entry number, {2} FItemID, {3} the
        /// batch number ("" from CreateBillEntry), {4} the quantity written to all four quantity
        /// columns and {5} the unit. {8} is the warehouse, {9} the place, {10} the freight, and
        /// {11}–{14} the consign amount, consign price, discount amount and discount rate.
        /// FAuxPrice and Famount are fixed at 0 and FPlanMode at 14036.
        /// </summary>
        static readonly string Insert_ICStockBillEntry_Sql = @"
                                                    INSERT INTO ICStockBillEntry(
                                                    FInterID,FEntryID,FItemID,FAuxPropID,FBatchNo
                                                    --------------------------------
                                                    ,FQtyMust
                                                    ,FQty --基本单位实收数量
                                                    ,FUnitID --单位
                                                    ,FAuxQtyMust --应收数量
                                                    ,FAuxQty --实收数量 (采购订单可取)
                                                    ----------------------------
                                                    ,FSecCoefficient --换算率
                                                    ,FSecQty --辅助数量
                                                    ,FAuxPrice --单价
                                                    ,Famount --金额(采购需计算)
                                                    ,FNote --备注
                                                    --------------------------------
                                                    ,FKFDate --生产/采购日期
                                                    ,FKFPeriod  --保质期(天)
                                                    ,FPeriodDate --有效期至
                                                    ,FDCStockID --仓库
                                                    ,FDCSPID --仓位 
                                                    --------------------------------------
                                                    ,FPlanMode --计划模式
                                                    ,FBuyerFreight --运费
                                                    --------------------------------------
                                                    ,FBrNo,FConsignAmount,FConsignPrice,FDiscountAmount,FDiscountRate
                                                    )
                                                    VALUES(
                                                    {0},{1},{2},0,'{3}',
                                                    {4},{4},{5},{4},{4},
                                                    0,0,0,0,'云ERP同步出库单',
                                                    null,0,null,{8},{9},
                                                    14036,{10},
                                                    '',{11},{12},{13},{14}
                                                    )
                                                    ";


        /// <summary>
        /// Head template for FTranType 21. {0} is FInterID, also used by the trailing UPDATE that
        /// gives the bill a new FUUID. {1} is the bill number, {2} FUpStockWhenSave, {3} FROB, {4}
        /// the date, {5} the supplier, {6} both FFManagerID and FSManagerID, and {7} the biller.
        /// {8} is FSaleStyle, {9} the explanation, {10} the department, {11} FEmpID, {12}
        /// FSettleDate and {13} FMarketingStyle. FManagerID itself is written as 0.
        /// </summary>
        static readonly string Insert_ICStockBill_Sql = @"INSERT INTO ICStockBill(
                                                    FInterID,FBillNo,FBrNo,FTranType,FCancellation,
                                                    --------------------------------
                                                    FStatus,FUpStockWhenSave,FVchInterID,FROB,FHookStatus,
                                                    --------------------------------
                                                    Fdate,FSupplyID,FCheckDate ,FFManagerID ,FSManagerID,
                                                    --------------------------------
                                                    FBillerID,FSaleStyle,FMultiCheckDate1,FMultiCheckDate2,FMultiCheckDate3,
                                                    --------------------------------
                                                    FMultiCheckDate4,FMultiCheckDate5,FMultiCheckDate6,FRelateBrID,FPOOrdBillNo,
                                                    --------------------------------
                                                    FOrgBillInterID,FSelTranType,FBrID,FExplanation,FDeptID,
                                                    --------------------------------
                                                    FManagerID,FEmpID,FCussentAcctID,FManageType,FSettleDate,
                                                    --------------------------------
                                                    FPrintCount,FMarketingStyle
                                                    ) 
                                                    VALUES (
                                                    {0},'{1}','0',21,0,
                                                    --------------------------------
                                                    0,{2},0,{3},0,
                                                    --------------------------------
                                                    '{4}',{5},Null,{6},{6},
                                                    --------------------------------
                                                    {7},{8},Null,Null,NULL,
                                                    --------------------------------
                                                    Null,Null,Null,0,'',
                                                    --------------------------------
                                                    0,0,0,'{9}',{10},
                                                    --------------------------------
                                                    0,{11},0,0,'{12}',0,{13})
                 UPDATE ICStockBill SET FUUID=NEWID() WHERE FInterID={0}";

        /// <summary>
        /// Inventory deduction for bill {0}. It copies the bill's entries into #TempBill, then
        /// subtracts summed quantities from ICInventory rows that match on item, batch, FMTONo,
        /// FAuxPropID, warehouse, place, FKFPeriod and FKFDate. It deletes the matched temp rows
        /// and inserts the rest as new rows with negative quantities. For example, qty 5 against an
        /// existing 20 leaves 15, and with no matching row a row of −5 is added.
        /// </summary>
        static readonly string up_ICInventory_sql = @"CREATE TABLE #TempBill  (FID INT IDENTITY (1,1),FBrNo VARCHAR(10) NOT NULL DEFAULT(''),   FInterID INT NOT NULL DEFAULT(0),   FEntryID INT NOT NULL DEFAULT(0),   FTranType INT NOT NULL DEFAULT(0),   FItemID INT NOT NULL DEFAULT(0),   FBatchNo NVARCHAR(255) NOT NULL DEFAULT(''),   FMTONo NVARCHAR(255) NOT NULL DEFAULT(''),   FAuxPropID INT NOT NULL DEFAULT(0),   FStockID INT NOT NULL DEFAULT(0),   FStockPlaceID INT NOT NULL DEFAULT(0),   FKFPeriod INT NOT NULL DEFAULT(0),   FKFDate VARCHAR(20) NOT NULL DEFAULT(''),   FQty DECIMAL(28,10) NOT NULL DEFAULT(0),   FSecQty DECIMAL(28,10) NOT NULL DEFAULT(0)  )  
 
                                                 INSERT INTO #TempBill(FBrNo,FInterID,FEntryID,FTranType,FItemID,FBatchNo,FMTONo,FAuxPropID,FStockID,FStockPlaceID,FKFPeriod,FKFDate,FQty,FSecQty)  SELECT '',u1.FInterID,u1.FEntryID,1 AS FTranType,u1.FItemID,ISNULL(u1.FBatchNo,'') AS FBatchNo,ISNULL(u1.FMTONo,'') AS FMTONo,         u1.FAuxPropID,ISNULL(u1.FDCStockID,0) AS FDCStockID,ISNULL(u1.FDCSPID,0) AS FDCSPID,ISNULL(u1.FKFPeriod,0) AS FKFPeriod,         LEFT(ISNULL(CONVERT(VARCHAR(20),u1.FKFdate ,120),''),10) AS FKFDate,  1*u1.FQty AS FQty,1*u1.FSecQty AS FSecQty  FROM ICStockBillEntry u1   WHERE u1.FInterID={0}   order by  u1.FEntryID
 
                                                 UPDATE t1  SET t1.FQty=t1.FQty-(u1.FQty),  t1.FSecQty=t1.FSecQty-(u1.FSecQty)  
                                                 FROM ICInventory t1 INNER JOIN  (SELECT FItemID,FBatchNo,FMTONo,FAuxPropID,FStockID,FStockPlaceID,FKFPeriod,FKFDate          ,SUM(FQty) AS FQty,SUM(FSecQty) AS FSecQty   FROM #TempBill   GROUP BY FItemID,FBatchNo,FMTONo,FAuxPropID,FStockID,FStockPlaceID,FKFPeriod,FKFDate  ) u1  ON t1.FItemID=u1.FItemID AND t1.FBatchNo=u1.FBatchNo AND t1.FMTONo=u1.FMTONo AND t1.FAuxPropID=u1.FAuxPropID     AND t1.FStockID=u1.FStockID AND t1.FStockPlaceID=u1.FStockPlaceID      AND t1.FKFPeriod=u1.FKFPeriod AND t1.FKFDate=u1.FKFDate   
                                                  DELETE u1  FROM ICInventory t1 
                                                 INNER JOIN #TempBill u1  ON t1.FItemID=u1.FItemID AND t1.FBatchNo=u1.FBatchNo AND t1.FMTONo=u1.FMTONo AND t1.FAuxPropID=u1.FAuxPropID     AND t1.FStockID=u1.FStockID AND t1.FStockPlaceID=u1.FStockPlaceID      AND t1.FKFPeriod=u1.FKFPeriod AND t1.FKFDate=u1.FKFDate    
 
                                                 INSERT INTO ICInventory(FBrNo,FItemID,FBatchNo,FMTONo,FAuxPropID,FStockID,FStockPlaceID,FKFPeriod,FKFDate,FQty,FSecQty)  SELECT '',FItemID,FBatchNo,FMTONo,FAuxPropID,FStockID,FStockPlaceID,FKFPeriod,FKFDate,         -SUM(FQty) AS FQty,-SUM(FSecQty) AS FSecQty  FROM #TempBill  
                                                 GROUP BY FItemID,FBatchNo,FMTONo,FAuxPropID,FStockID,FStockPlaceID,FKFPeriod,FKFDate    
 
 
                                                 --SELECT * FROM ICInventory WHERE FItemID=15015
 
                                                 DROP TABLE #TempBill";

        /// <summary>
        /// Approval template: {0} is FInterID, {1} the checker and {2} the check date, and it sets
        /// FStatus to 1. The FMultiCheckStatus update runs through Exec so the batch still compiles
        /// when ICStockBill has no such column.
        /// </summary>
        static readonly string Approve_Sql = @"  
                    Update ICStockBill Set FCheckerID={1},FStatus=1,FCheckDate='{2}' WHERE FInterID={0}  
                      IF  Exists(Select 1 From Syscolumns Where name='FMultiCheckStatus'  AND id=object_id('ICStockBill'))  
                      Exec ('UPDATE ICStockBill SET  FMultiCheckStatus=0     WHERE FInterID={0} ')  ";


        /// <summary>
        /// Appends the head INSERT to sb and returns "" on success. On any error it returns a
        /// message and appends nothing. Through ref it returns the new FInterID and the biller ID.
        /// </summary>
        private string CreateBillHead(StringBuilder sb, string synchUuid, ref string fnewInterID, ref string FBillerID)
        {
            string msg;
            try
            {
                // The new bill number is requested for bill type 21 and the current date.
                var dicInfo = new Dictionary();
                dicInfo.Add("FBillType", "21");
                dicInfo.Add("FDate", DateTime.Now);
                //单据编号
                string fnewBillNo = TPLDAL.GetNewBillID(dicInfo, true, "");
                //单据分录ID
                int fentryID = 1;

                //供应商
                string FSupplyID = TaoBaoDAL.GetValueFromSystemProfile("EC", "Purchase");
                // Only the exact value "0" counts as unset. Any other value is used as the ID.
                if (FSupplyID == "0")
                {
                    msg = "同步失败,未设置默认购货单位!";
                    return msg;
                }

                //部门
                string FDeptID = TaoBaoDAL.GetValueFromSystemProfile("EC", "Department");
                if (FDeptID == "0")
                {
                    msg = "同步失败,未设置默认部门!";
                    return msg;
                }
                //业务员
                string FEmpID = TaoBaoDAL.GetValueFromSystemProfile("EC", "Staff");
                if (FEmpID == "0")
                {
                    msg = "同步失败,未设置默认业务员!";
                    return msg;
                }

                //采购主管
                string FManagerID = FEmpID;
                // A fixed user ID. The same number is passed to GetICMaxNum below, and Approve_Sql
                // later writes it as the checker.
                FBillerID = "16394";

                string FCheckDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                string FDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                string FExplanation = string.Format(@"由云ERP订单出库生成[{0}]", synchUuid);

                //单据主表ID
                DataTable tb1 = MidData.ExecuteDt(@"declare @p2 int
                                                        set @p2=0
                                                        exec GetICMaxNum 'ICStockBill',@p2 output,1,16394
                                                        select @p2");
                // GetICMaxNum returns the next ICStockBill FInterID in its output parameter. The
                // head, every entry, the approval and the inventory SQL all use this value.
                fnewInterID = tb1.Rows[0][0].ToString();
                // This value (100) goes into FSaleStyle. The bill's own FTranType is the literal
                // 21 in the template, and fselTranType fills FMarketingStyle.
                int FTranType = 100;
                string FUpStockWhenSave = MidData.ExecuteDt(TPLDAL.Search_UPSTOCKWHENSAVE_Sql).Rows[0][0].ToString();
                int fselTranType = 12530;

                // fentryID (1) fills FROB, and FCheckDate fills FSettleDate.
                sb.Append(string.Format(Insert_ICStockBill_Sql + "\r\n", fnewInterID, fnewBillNo, FUpStockWhenSave,
                 fentryID, FDate, FSupplyID, FManagerID, FBillerID, FTranType, SqlText(FExplanation), FDeptID, FEmpID, FCheckDate, fselTranType));
                return "";

            }
            catch (Exception exp)
            {
                msg = "同步失败:" + exp.Message;
                return msg;
            }
        }

        /// <summary>
        /// Appends one entry INSERT. Numeric strings pass through SqlNumber, so values that cannot
        /// be parsed become NULL. IDs and the decimal rate are formatted as given.
        /// </summary>
        private void CreateBillEntry(StringBuilder sb, string FItemID, string FUintID, string Fqty, string FConsignPrice, string FConsignAmount, string FDiscountAmount, string FBuyerFreight, string stockID, string spID, string interID, int entryID, decimal FDiscountRate)
        {
            sb.Append(string.Format(Insert_ICStockBillEntry_Sql + "\r\n", interID, entryID, FItemID, "", SqlNumber(Fqty), FUintID, SqlNumber(FConsignPrice), SqlNumber(FConsignAmount), stockID, spID, SqlNumber(FBuyerFreight), SqlNumber(FConsignAmount), SqlNumber(FConsignPrice), SqlNumber(FDiscountAmount), FDiscountRate));
        }

        private bool CheckSynchUuidExists(string synchUuid)
        {
            return false;
        }

        #endregion
    }
}
