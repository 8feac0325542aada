/*
 * Holds one line of a third-party e-commerce sales order as a serializable record: item, unit,
 * quantity, price and amount, plus refund, return, exchange, appraisal and package fields.
 * Properties store and return their private fields unchanged, and no line value such as FAmount is
 * computed here from FQuantity and FPrice. There are two ways to copy a line: Clone makes a
 * shallow copy without running a constructor, while the copy constructor first runs the field
 * initializers and then copies every public property value through reflection. Either way the copy
 * shares any object held in RefundObj with the original.
 */
using System;

namespace Kingdee.ECP.Model
{
    ///<summary>
    ///	销售第三方电商订单分录：该实体对应分销商ERP中电商订单表 IC_WEBPLATFORMORDERENTRY
    ///</summary>
    [System.Serializable]
    public class WebSaleOrderEntry
    {
        #region Model

        /// <summary>
        /// FID, FEntryID and FIndex are plain ints that this class neither checks nor derives from
        /// each other.
        /// </summary>
        private int _fid;
        private int _fentryid;
        private int _findex;
        /// <summary>
        /// Both order ids default to empty strings, so a fresh line reads "" for them, not null.
        /// </summary>
        private string _fsiteorderid = "";
        private string _forderid = "";
        private int _fitemid;
        private int _funitid;
        private decimal _fquantity;
        /// <summary>
        /// Has no initializer, so FAttrType starts as null while most string fields start as ""; on
        /// a fresh line a comparison with "" returns false.
        /// </summary>
        private string _fattrtype;
        /// <summary>
        /// Nullable, so a line with no attribute code holds null rather than 0.
        /// </summary>
        private int? _fattrcode;
        /// <summary>
        /// Price, quantity and amount are independent decimals: setting FQuantity to 2 and FPrice
        /// to 5 leaves FAmount at 0 until a caller sets it to 10.
        /// </summary>
        private decimal _fprice;
        private decimal _famount;
        private int _fstockid;
        private string _fbuyermessage = "";
        private string _fsellermessage = "";
        private string _fstatus = "";
        private decimal _frealstock;
        private decimal _favailstock;
        /// <summary>
        /// Set from DateTime.Now whenever a constructor runs; Clone runs none, so a clone keeps the
        /// original's stamp, and the copy constructor replaces the fresh stamp with the original's
        /// through FCreatedate.
        /// </summary>
        private DateTime _fcreatedate = DateTime.Now;
        private DateTime? _fmodifydate;
        private string _fbuyerappraisal = "";
        private string _fbuyerappraisaltext = "";
        private string _fsellerappraisal = "";
        private string _fsellerappraisaltext = "";
        private string _fchildorderid = "";
        private int _fpreparentid;
        private int _frefundstatus;
        private string _frefundid = "";
        private decimal _frefusedquantity;
        private DateTime? _frefuseddate;
        private int _fbackwarehouse;
        private string _fbackman = "";
        private string _fnumid = "";
        /// <summary>
        /// Starts as the string "0", not empty, so a test for an empty SKU id on a fresh line
        /// fails.
        /// </summary>
        private string _fskuid = "0";
        private decimal _fbackchangequantity;
        /// <summary>
        /// A string rather than a bool, starting as ""; this class gives it no fixed set of values.
        /// </summary>
        private string _fisfree = "";
        private decimal _fdiscountfee;
        private bool _fisproductmeal;
        private int _fmealid;
        private string _fmealname = "";
        private string _frefuserem = "";
        private string _fchangerem = "";
        private int _fsalestatus;
        private DateTime? _fapplydate;
        private string _fapplyrem = "";
        private int _fratestatus;
        private decimal _fcheckedquantity;
        private decimal _fbuyerfreight;
        private string _fbarcode = "";
        private string _freturnbillno = "";
        private string _fbackbillno = "";
        private decimal _freturnqty;
        private decimal _fexchangeqty;
        private string _fexchangeorderno = "";
        private int _fsignstatus;
        private DateTime? _freceiptdate;
        private DateTime? _fretrundate;
        private DateTime? _fexchangedate;
        private bool _fisrowclose;
        private decimal _frefundamount;
        private decimal _fafterdiscountamount;
        private DateTime? _frefundmodify;
        /// <summary>
        /// A decimal, read and written without conversion.
        /// </summary>
        private decimal _frefundstatusdetails;
        private decimal _fentrybilldiscountfee;
        private string _finvoicename = "";
        /// <summary>
        /// Auto-property with no initializer, so it starts as null; it and FAttrType are the only
        /// string properties here that do not start as "" or "0".
        /// </summary>
        public string FItemName { get; set; }

        /// <summary>
        /// Nullable refund modification time, kept apart from FModifydate.
        /// </summary>
        public DateTime? FRefundModify
        {
            set { _frefundmodify = value; }
            get { return _frefundmodify; }
        }

        public decimal FRefundStatusDetails
        {
            set { _frefundstatusdetails = value; }
            get { return _frefundstatusdetails; }
        }

        public decimal FAfterDiscountAmount
        {
            set { _fafterdiscountamount = value; }
            get { return _fafterdiscountamount; }
        }

        public decimal FRefundAmount
        {
            set { _frefundamount = value; }
            get { return _frefundamount; }
        }

        public int FID
        {
            set { _fid = value; }
            get { return _fid; }
        }

        public int FEntryID
        {
            set { _fentryid = value; }
            get { return _fentryid; }
        }

        public int FIndex
        {
            set { _findex = value; }
            get { return _findex; }
        }

        public string FSiteOrderID
        {
            set { _fsiteorderid = value; }
            get { return _fsiteorderid; }
        }

        public string FOrderID
        {
            set { _forderid = value; }
            get { return _forderid; }
        }

        public int FItemID
        {
            set { _fitemid = value; }
            get { return _fitemid; }
        }

        public int FUnitID
        {
            set { _funitid = value; }
            get { return _funitid; }
        }

        public decimal FQuantity
        {
            set { _fquantity = value; }
            get { return _fquantity; }
        }

        public string FAttrType
        {
            set { _fattrtype = value; }
            get { return _fattrtype; }
        }

        public int? FAttrCode
        {
            set { _fattrcode = value; }
            get { return _fattrcode; }
        }

        public decimal FPrice
        {
            set { _fprice = value; }
            get { return _fprice; }
        }

        public decimal FAmount
        {
            set { _famount = value; }
            get { return _famount; }
        }

        public int FStockID
        {
            set { _fstockid = value; }
            get { return _fstockid; }
        }

        /// <summary>
        /// 买家留言
        /// </summary>
        public string FBuyerMessage
        {
            set { _fbuyermessage = value; }
            get { return _fbuyermessage; }
        }

        /// <summary>
        /// 卖家留言
        /// </summary>
        public string FSellerMessage
        {
            set { _fsellermessage = value; }
            get { return _fsellermessage; }
        }

        public string FStatus
        {
            set { _fstatus = value; }
            get { return _fstatus; }
        }

        /// <summary>
        /// 实际库存
        /// </summary>
        public decimal FRealStock
        {
            set { _frealstock = value; }
            get { return _frealstock; }
        }

        /// <summary>
        /// 可用库存
        /// </summary>
        public decimal FAvailStock
        {
            set { _favailstock = value; }
            get { return _favailstock; }
        }

        public DateTime FCreatedate
        {
            set { _fcreatedate = value; }
            get { return _fcreatedate; }
        }

        public DateTime? FModifydate
        {
            set { _fmodifydate = value; }
            get { return _fmodifydate; }
        }

        public string FBuyerAppraisal
        {
            set { _fbuyerappraisal = value; }
            get { return _fbuyerappraisal; }
        }

        public string FBuyerAppraisalText
        {
            set { _fbuyerappraisaltext = value; }
            get { return _fbuyerappraisaltext; }
        }

        public string FSellerAppraisal
        {
            set { _fsellerappraisal = value; }
            get { return _fsellerappraisal; }
        }

        public string FSellerAppraisalText
        {
            set { _fsellerappraisaltext = value; }
            get { return _fsellerappraisaltext; }
        }

        public string FChildOrderID
        {
            set { _fchildorderid = value; }
            get { return _fchildorderid; }
        }

        /// <summary>
        /// 父身体物品内码
        /// </summary>
        public int FPreParentID
        {
            set { _fpreparentid = value; }
            get { return _fpreparentid; }
        }

        public int FRefundStatus
        {
            set { _frefundstatus = value; }
            get { return _frefundstatus; }
        }

        public string FRefundID
        {
            set { _frefundid = value; }
            get { return _frefundid; }
        }

        public decimal FRefusedQuantity
        {
            set { _frefusedquantity = value; }
            get { return _frefusedquantity; }
        }

        public DateTime? FRefuseddate
        {
            set { _frefuseddate = value; }
            get { return _frefuseddate; }
        }

        /// <summary>
        /// 标记销售退货出库，退货入库的等
        /// 退货的入库仓库
        /// </summary>
        public int FBackWarehouse
        {
            set { _fbackwarehouse = value; }
            get { return _fbackwarehouse; }
        }

        public string FBackMan
        {
            set { _fbackman = value; }
            get { return _fbackman; }
        }

        public string FNumID
        {
            set { _fnumid = value; }
            get { return _fnumid; }
        }

        public string FSKUID
        {
            set { _fskuid = value; }
            get { return _fskuid; }
        }

        public decimal FBackChangeQuantity
        {
            set { _fbackchangequantity = value; }
            get { return _fbackchangequantity; }
        }

        /// <summary>
        /// 是否是赠品，赠品只有一个单位对应
        /// </summary>
        public string FIsFree
        {
            set { _fisfree = value; }
            get { return _fisfree; }
        }

        /// <summary>
        /// 购买费阔，
        /// </summary>
        public decimal FDiscountFee
        {
            set { _fdiscountfee = value; }
            get { return _fdiscountfee; }
        }

        public bool FIsProductMeal
        {
            set { _fisproductmeal = value; }
            get { return _fisproductmeal; }
        }

        public int FMealID
        {
            set { _fmealid = value; }
            get { return _fmealid; }
        }

        public string FMealName
        {
            set { _fmealname = value; }
            get { return _fmealname; }
        }

        public string FRefuseRem
        {
            set { _frefuserem = value; }
            get { return _frefuserem; }
        }

        public string FChangeRem
        {
            set { _fchangerem = value; }
            get { return _fchangerem; }
        }

        public int FSaleStatus
        {
            set { _fsalestatus = value; }
            get { return _fsalestatus; }
        }

        public DateTime? FApplyDate
        {
            set { _fapplydate = value; }
            get { return _fapplydate; }
        }

        public string FApplyRem
        {
            set { _fapplyrem = value; }
            get { return _fapplyrem; }
        }

        public int FRateStatus
        {
            set { _fratestatus = value; }
            get { return _fratestatus; }
        }

        public decimal FCheckedQuantity
        {
            set { _fcheckedquantity = value; }
            get { return _fcheckedquantity; }
        }

        public decimal FBuyerFreight
        {
            set { _fbuyerfreight = value; }
            get { return _fbuyerfreight; }
        }

        public string FBarCode
        {
            set { _fbarcode = value; }
            get { return _fbarcode; }
        }

        public string FReturnBillNO
        {
            set { _freturnbillno = value; }
            get { return _freturnbillno; }
        }

        public string FBackBillNO
        {
            set { _fbackbillno = value; }
            get { return _fbackbillno; }
        }

        public decimal FReturnQty
        {
            set { _freturnqty = value; }
            get { return _freturnqty; }
        }

        public decimal FExchangeQty
        {
            set { _fexchangeqty = value; }
            get { return _fexchangeqty; }
        }

        public string FExchangeOrderNO
        {
            set { _fexchangeorderno = value; }
            get { return _fexchangeorderno; }
        }

        public int FSignStatus
        {
            set { _fsignstatus = value; }
            get { return _fsignstatus; }
        }

        public DateTime? FReceiptDate
        {
            set { _freceiptdate = value; }
            get { return _freceiptdate; }
        }

        public DateTime? FRetrunDate
        {
            set { _fretrundate = value; }
            get { return _fretrundate; }
        }

        public DateTime? FExchangeDate
        {
            set { _fexchangedate = value; }
            get { return _fexchangedate; }
        }

        public bool FIsRowClose
        {
            set { _fisrowclose = value; }
            get { return _fisrowclose; }
        }

        /// <summary>
        /// Package fields are declared beside their properties and start at 0; like every other
        /// field, both Clone and the copy constructor copy them.
        /// </summary>
        private int _FPackagedGoods;
        private int _FPackagedGoodsFIndex;

        public int FPackagedGoods
        {
            set { _FPackagedGoods = value; }
            get { return _FPackagedGoods; }
        }

        public int FPackagedGoodsFIndex
        {
            set { _FPackagedGoodsFIndex = value; }
            get { return _FPackagedGoodsFIndex; }
        }

        #endregion Model

        /// <summary>
        /// Returns a shallow copy typed as object, so callers cast it back. Fields are copied as
        /// they are without running a constructor, and a reference member such as RefundObj points
        /// to the same object in both instances; strings are immutable, so they cannot be changed
        /// through either instance.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public string FInvoiceName
        {
            set { _finvoicename = value; }
            get { return _finvoicename; }
        }

        /// <summary>
        /// Gets and sets _fentrybilldiscountfee, which starts at 0m.
        /// </summary>
        public decimal FEntryBillDiscountFee
        {
            get
            {
                return _fentrybilldiscountfee;
            }
            set
            {
                _fentrybilldiscountfee = value;
            }
        }
        /// <summary>
        /// Typed as object and holds whatever a caller stores; both copy paths pass the same
        /// reference along, so a change to that object shows through every copy.
        /// </summary>
        public object RefundObj { get; set; }

        /// <summary>
        /// Runs only the field initializers, leaving defaults such as "" strings, "0" for FSKUID
        /// and the current time for FCreatedate.
        /// </summary>
        public WebSaleOrderEntry()
        {
        }

        /// <summary>
        /// Field initializers run before this body, and then each public property value of
        /// originalObj is copied onto this instance; a null argument throws NullReferenceException
        /// at the first GetType call.
        /// </summary>
        public WebSaleOrderEntry(WebSaleOrderEntry originalObj)
        {
            // GetProperties with no flags returns the public properties, and here each of them has
            // a getter and a setter, so each one can be read and written back. The order they come
            // back in does not matter, because each setter assigns only its own field.
            System.Reflection.PropertyInfo[] pInfo = originalObj.GetType().GetProperties();
            foreach (System.Reflection.PropertyInfo p in pInfo)
            {
                // Reads the property by name from the source; value types come back boxed and
                // reference types as the same reference.
                System.Object obj = originalObj.GetType().InvokeMember(
                    p.Name,
                    System.Reflection.BindingFlags.GetProperty,
                    null,
                    originalObj,
                    null
                    );

                // Writes the value to the same-named property on this instance, so FCreatedate and
                // FSKUID end up with the source's values rather than the fresh defaults.
                originalObj.GetType().InvokeMember(p.Name,
                System.Reflection.BindingFlags.SetProperty,
                    null,
                    this,
                new object[] { obj }
                );
            }
        }
    }
}
