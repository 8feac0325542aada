/*
 * Holds one third-party e-commerce sales order header as a serializable, mutable record that other
 * code fills and reads. Nearly every member is a property that stores and returns its own private
 * field unchanged, so no setter validates, converts or touches another field, and the object keeps
 * no rule linking amounts, statuses or dates. Field initializers set a new instance's starting
 * state: empty strings instead of null, 1 for the transaction and order status, a preset class
 * type id, and a creation time read from the clock. Nullable ints and dates let a caller tell an
 * unset person or time apart from 0 or DateTime.MinValue.
 */
using System;
using Kingdee.ECP.Resources;

namespace Kingdee.ECP.Model
{
    ///<summary>
    ///	销售第三方电商订单：该实体对应分销商ERP中电商订单表 IC_WEBPLATFORMORDER
    ///</summary>
    [System.Serializable]
    public class WebSaleOrder : IDataSource
    {
        #region Model

        /// <summary>
        /// Integer key of the record; it stays 0 until assigned, and nothing in this class
        /// generates or checks it.
        /// </summary>
        private int _fid;
        /// <summary>
        /// Non-nullable, so an order date that is never assigned reads as DateTime.MinValue rather
        /// than null, unlike the nullable site dates further down.
        /// </summary>
        private DateTime _forderdate;
        /// <summary>
        /// Preset class type id; every new instance carries this value unless FClassTypeID is set,
        /// so an order built without touching it still has a non-zero type.
        /// </summary>
        private int _fclasstypeid = 1014300;
        /// <summary>
        /// String fields start as empty strings, so getters on a fresh object return "" rather than
        /// null; the setters still accept null and will then return it.
        /// </summary>
        private string _fwebshopid = "";
        private string _fsiteorderid = "";
        private string _forderid = "";
        private int _funiquecode;
        private int _fordertype;
        /// <summary>
        /// Decimal amounts start at 0m, and the class never derives one amount from another, so
        /// FAmount, FDiscountFee, FBalanceAmount and the rest stay independent until a caller sets
        /// each one.
        /// </summary>
        private decimal _famount;
        private string _fbuyernick = "";
        private string _fbuyername = "";
        private string _fconsignee = "";
        private string _ftelephone = "";
        private string _fzipcode = "";
        private string _fdeliveryaddress = "";
        private int _flogisticsid;
        private string _flogisticscomp = "";
        private string _flogisticsorder = "";
        private decimal _flogisticscost;
        private decimal _fweight;
        private decimal _ftotalfreight;
        private string _fmergeorder = "";
        private int _fmergestatus;
        /// <summary>
        /// Starts at 1 rather than 0, so a freshly built order already has transaction status 1 and
        /// a test for 0 will not match it.
        /// </summary>
        private int _ftransactionstatus = 1;
        private string _freasonsforfailure = "";
        private int _fappraisalstatus;
        /// <summary>
        /// Order status likewise starts at 1 on every new instance.
        /// </summary>
        private int _forderstatus = 1;
        /// <summary>
        /// Boolean flags default to false; the check, lock and print flags are plain values with no
        /// link to the matching dates, people or counters.
        /// </summary>
        private bool _fcheckstatus;
        private bool _flockstatus;
        private string _flockrem = "";
        private bool _fisprintexpress;
        private bool _fisprintsend;
        private int _finvoicestatus;
        private int _finnerinvoice;
        /// <summary>
        /// Person references are nullable ints, so null means no one is assigned, as opposed to an
        /// id of 0; FPickMan, FShippingMan, FBiller, FLockMan and the later signatory and receipt
        /// biller work the same way.
        /// </summary>
        private int? _fchkman;
        private int? _fpickman;
        private int? _fshippingman;
        private string _fpickrem = "";
        private string _forderrem = "";
        private string _fshippingrem = "";
        /// <summary>
        /// Initialized from DateTime.Now when the object is constructed, so each new instance
        /// records its local creation time until FCreatedate overwrites it.
        /// </summary>
        private DateTime _fcreatedate = DateTime.Now;
        /// <summary>
        /// Stays null until a caller sets it; nothing in this class updates it when other
        /// properties change.
        /// </summary>
        private DateTime? _fmodifydate;
        private string _ftransclosereason = "";
        private int _fstockid;
        private int _forderflag;
        private bool _fisbuyerappraisal;
        private bool _fissellerappraisal;
        private bool _fisprintpick;
        private DateTime? _flogisticsdate;
        private string _fdeliveryprovince = "";
        private string _fdeliverycity = "";
        private string _fdeliverydistrict = "";
        private DateTime? _fsiteorderdate;
        private DateTime? _fsiteenddate;
        private DateTime? _fsitepaydate;
        private decimal _famountold;
        private decimal _fbuyerfreightold;
        private string _fmobile = "";
        private string _ftransactiontype = "";
        private int _fshippingtype;
        private DateTime? _fsitemodifydate;
        private decimal _fbuyercodfee;
        private bool _fweightstatus;
        /// <summary>
        /// Print counters are separate from the print flags above, so setting a flag does not
        /// change a count, or the reverse.
        /// </summary>
        private int _fprintexpresscount;
        private int _fprintsendcount;
        private string _ffeebillno = "";
        private string _fchkrem = "";
        private string _foutstockbillno = "";
        private decimal _fbalanceamount;
        private string _fbuyermessage = "";
        private string _fsellermessage = "";
        private string _fpreorderrem = "";
        private string _fprebuyermessage = "";
        private int _fsendtype;
        private decimal _fdiscountfee;
        private int _fdelayday;
        /// <summary>
        /// Backing field for FOnlineSendDate, spelled with a capital F unlike its neighbours.
        /// </summary>
        private DateTime? _FOnlineSendDate;
        private string _fserverno = "";
        private bool _fisclaim;
        private string _fsrcno = "";
        private decimal _fprebuyercodfee;
        private decimal _fprediscountfee;

        private int? _fbiller;
        private DateTime? _fpickdate;
        private int _fisexport;
        private int? _flockman;
        private int _fshippingid;
        private bool _fisassignedexpress;
        private string _fbuyeremail = "";
        private DateTime? _fchkdate;
        private int _fvoidstatus;
        private string _freceiptid = "";
        private string _fretrunnote = "";
        private string _finvoicename = "";

        /// <summary>
        /// Shop type, shop key and WebshopID are auto-properties outside the private-field pattern
        /// with no initializer, so WebshopID starts as null rather than "" and the shop type starts
        /// at the enum's zero value.
        /// </summary>
        public Kingdee.ECP.Resources.ShopType WebShopType { get; set; }
        /// <summary>
        /// Stored as a long, while FID and the other ids in this class are int.
        /// </summary>
        public long WebShopFID { get; set; }
        /// <summary>
        /// 对电商来说就是客户的昵称:平台：卖家昵称
        ///由电商程序回填，此直供组织引用
        /// </summary>
        public string WebshopID { get; set; }
        /// <summary>
        /// 实付金额OrderPayment
        /// </summary>
        public decimal FBillDiscountFee
        {
            // Reads _fbilldiscount, which is declared near the end of the class beside
            // _falipayAmount and starts at 0m.
            get { return _fbilldiscount; }
            set { _fbilldiscount = value; }
        }
        /// <summary>
        /// 支付宝支付的金额（限天猫）
        /// </summary>
        public decimal FalipayAmount
        {
            // Backed by _falipayAmount, declared later in the class and starting at 0m.
            get { return _falipayAmount; }
            set { _falipayAmount = value; }
        }

        public int FID
        {
            set { _fid = value; }
            get { return _fid; }
        }

        /// <summary>
        /// Overwrites the preset class type id with any value, including 0.
        /// </summary>
        public int FClassTypeID
        {
            set { _fclasstypeid = value; }
            get { return _fclasstypeid; }
        }

        public DateTime FOrderDate
        {
            set { _forderdate = value; }
            get { return _forderdate; }
        }

        /// <summary>
        /// Has its own storage, separate from the WebshopID auto-property above; writing one leaves
        /// the other unchanged, and this one starts as "" while WebshopID starts as null.
        /// </summary>
        public string FWebshopID
        {
            set { _fwebshopid = value; }
            get { return _fwebshopid; }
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

        public int FUniqueCode
        {
            set { _funiquecode = value; }
            get { return _funiquecode; }
        }

        public int FOrderType
        {
            set { _fordertype = value; }
            get { return _fordertype; }
        }

        /// <summary>
        /// Plain decimal with no link to the entry lines or to FDiscountFee; nothing here sums or
        /// rounds it.
        /// </summary>
        public decimal FAmount
        {
            set { _famount = value; }
            get { return _famount; }
        }



        /// <summary>
        /// 买家汇款人,买家姓名
        /// </summary>
        public string FBuyerNick
        {
            set { _fbuyernick = value; }
            get { return _fbuyernick; }
        }

        public string FBuyerName
        {
            set { _fbuyername = value; }
            get { return _fbuyername; }
        }

        public string FConsignee
        {
            set { _fconsignee = value; }
            get { return _fconsignee; }
        }

        public string FTelephone
        {
            set { _ftelephone = value; }
            get { return _ftelephone; }
        }

        public string FZipCode
        {
            set { _fzipcode = value; }
            get { return _fzipcode; }
        }

        public string FDeliveryAddress
        {
            set { _fdeliveryaddress = value; }
            get { return _fdeliveryaddress; }
        }

        public int FLogisticsID
        {
            set { _flogisticsid = value; }
            get { return _flogisticsid; }
        }

        public string FLogisticsComp
        {
            set { _flogisticscomp = value; }
            get { return _flogisticscomp; }
        }

        public string FLogisticsOrder
        {
            set { _flogisticsorder = value; }
            get { return _flogisticsorder; }
        }

        public decimal FLogisticsCost
        {
            set { _flogisticscost = value; }
            get { return _flogisticscost; }
        }

        public decimal FWeight
        {
            set { _fweight = value; }
            get { return _fweight; }
        }

        public decimal FTotalFreight
        {
            set { _ftotalfreight = value; }
            get { return _ftotalfreight; }
        }

        public string FMergeOrder
        {
            set { _fmergeorder = value; }
            get { return _fmergeorder; }
        }

        public int FMergeStatus
        {
            set { _fmergestatus = value; }
            get { return _fmergestatus; }
        }

        public int FTransactionStatus
        {
            set { _ftransactionstatus = value; }
            get { return _ftransactionstatus; }
        }

        public string FReasonsForFailure
        {
            set { _freasonsforfailure = value; }
            get { return _freasonsforfailure; }
        }

        public int FAppraisalStatus
        {
            set { _fappraisalstatus = value; }
            get { return _fappraisalstatus; }
        }

        public int FOrderStatus
        {
            set { _forderstatus = value; }
            get { return _forderstatus; }
        }

        public bool FCheckStatus
        {
            set { _fcheckstatus = value; }
            get { return _fcheckstatus; }
        }

        public bool FLockStatus
        {
            set { _flockstatus = value; }
            get { return _flockstatus; }
        }

        public string FLockRem
        {
            set { _flockrem = value; }
            get { return _flockrem; }
        }

        public bool FIsPrintExpress
        {
            set { _fisprintexpress = value; }
            get { return _fisprintexpress; }
        }

        public bool FIsPrintSend
        {
            set { _fisprintsend = value; }
            get { return _fisprintsend; }
        }

        public int FInvoiceStatus
        {
            set { _finvoicestatus = value; }
            get { return _finvoicestatus; }
        }

        public int FInnerInvoice
        {
            set { _finnerinvoice = value; }
            get { return _finnerinvoice; }
        }

        public int? FChkMan
        {
            set { _fchkman = value; }
            get { return _fchkman; }
        }

        public int? FPickMan
        {
            set { _fpickman = value; }
            get { return _fpickman; }
        }

        public int? FShippingMan
        {
            set { _fshippingman = value; }
            get { return _fshippingman; }
        }

        public string FPickRem
        {
            set { _fpickrem = value; }
            get { return _fpickrem; }
        }

        public string FOrderRem
        {
            set { _forderrem = value; }
            get { return _forderrem; }
        }

        public string FShippingRem
        {
            set { _fshippingrem = value; }
            get { return _fshippingrem; }
        }

        /// <summary>
        /// The setter replaces the construction-time stamp, so a caller can carry an earlier
        /// creation time over to this instance.
        /// </summary>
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

        public string FTransCloseReason
        {
            set { _ftransclosereason = value; }
            get { return _ftransclosereason; }
        }

        public int FStockID
        {
            set { _fstockid = value; }
            get { return _fstockid; }
        }

        public int FOrderFlag
        {
            set { _forderflag = value; }
            get { return _forderflag; }
        }

        public bool FIsBuyerAppraisal
        {
            set { _fisbuyerappraisal = value; }
            get { return _fisbuyerappraisal; }
        }

        public bool FIsSellerAppraisal
        {
            set { _fissellerappraisal = value; }
            get { return _fissellerappraisal; }
        }

        public bool FIsPrintPick
        {
            set { _fisprintpick = value; }
            get { return _fisprintpick; }
        }

        public DateTime? FLogisticsDate
        {
            set { _flogisticsdate = value; }
            get { return _flogisticsdate; }
        }

        public string FDeliveryProvince
        {
            set { _fdeliveryprovince = value; }
            get { return _fdeliveryprovince; }
        }

        public string FDeliveryCity
        {
            set { _fdeliverycity = value; }
            get { return _fdeliverycity; }
        }

        public string FDeliveryDistrict
        {
            set { _fdeliverydistrict = value; }
            get { return _fdeliverydistrict; }
        }

        /// <summary>
        /// Site order, end, pay and modify dates are nullable, unlike FOrderDate, so an order can
        /// lack any of them.
        /// </summary>
        public DateTime? FSiteOrderDate
        {
            set { _fsiteorderdate = value; }
            get { return _fsiteorderdate; }
        }

        public DateTime? FSiteEndDate
        {
            set { _fsiteenddate = value; }
            get { return _fsiteenddate; }
        }

        public DateTime? FSitePayDate
        {
            set { _fsitepaydate = value; }
            get { return _fsitepaydate; }
        }

        /// <summary>
        /// Independent of FAmount and FTotalFreight; no setter copies the current amount or freight
        /// into these older values.
        /// </summary>
        public decimal FAmountOld
        {
            set { _famountold = value; }
            get { return _famountold; }
        }

        public decimal FBuyerFreightOld
        {
            set { _fbuyerfreightold = value; }
            get { return _fbuyerfreightold; }
        }

        public string FMobile
        {
            set { _fmobile = value; }
            get { return _fmobile; }
        }

        public string FTransactionType
        {
            set { _ftransactiontype = value; }
            get { return _ftransactiontype; }
        }

        public int FShippingType
        {
            set { _fshippingtype = value; }
            get { return _fshippingtype; }
        }

        public DateTime? FSiteModifydate
        {
            set { _fsitemodifydate = value; }
            get { return _fsitemodifydate; }
        }

        /// <summary>
        /// 买家款到发货金额
        /// </summary>
        public decimal FBuyerCodfee
        {
            set { _fbuyercodfee = value; }
            get { return _fbuyercodfee; }
        }

        public bool FWeightStatus
        {
            set { _fweightstatus = value; }
            get { return _fweightstatus; }
        }

        public int FPrintExpressCount
        {
            set { _fprintexpresscount = value; }
            get { return _fprintexpresscount; }
        }

        public int FPrintSendCount
        {
            set { _fprintsendcount = value; }
            get { return _fprintsendcount; }
        }

        public string FFeeBillNO
        {
            set { _ffeebillno = value; }
            get { return _ffeebillno; }
        }

        public string FChkRem
        {
            set { _fchkrem = value; }
            get { return _fchkrem; }
        }

        public string FOutStockBillNO
        {
            set { _foutstockbillno = value; }
            get { return _foutstockbillno; }
        }

        public decimal FBalanceAmount
        {
            set { _fbalanceamount = value; }
            get { return _fbalanceamount; }
        }

        public string FBuyerMessage
        {
            set { _fbuyermessage = value; }
            get { return _fbuyermessage; }
        }

        public string FSellerMessage
        {
            set { _fsellermessage = value; }
            get { return _fsellermessage; }
        }

        public string FPreOrderRem
        {
            set { _fpreorderrem = value; }
            get { return _fpreorderrem; }
        }

        public string FPreBuyerMessage
        {
            set { _fprebuyermessage = value; }
            get { return _fprebuyermessage; }
        }

        public int FSendType
        {
            set { _fsendtype = value; }
            get { return _fsendtype; }
        }

        public decimal FDiscountFee
        {
            set { _fdiscountfee = value; }
            get { return _fdiscountfee; }
        }

        public int FDelayDay
        {
            set { _fdelayday = value; }
            get { return _fdelayday; }
        }

        public DateTime? FOnlineSendDate
        {
            set { _FOnlineSendDate = value; }
            get { return _FOnlineSendDate; }
        }

        public string FServerNO
        {
            set { _fserverno = value; }
            get { return _fserverno; }
        }

        public bool FIsClaim
        {
            set { _fisclaim = value; }
            get { return _fisclaim; }
        }

        public string FSrcNo
        {
            set { _fsrcno = value; }
            get { return _fsrcno; }
        }

        /// <summary>
        /// The Pre-prefixed values are plain fields; nothing here copies FBuyerCodfee or
        /// FDiscountFee into them.
        /// </summary>
        public decimal FPreBuyerCodfee
        {
            set { _fprebuyercodfee = value; }
            get { return _fprebuyercodfee; }
        }

        public decimal FPreDiscountFee
        {
            set { _fprediscountfee = value; }
            get { return _fprediscountfee; }
        }

        public int? FBiller
        {
            set { _fbiller = value; }
            get { return _fbiller; }
        }

        public DateTime? FPickDate
        {
            set { _fpickdate = value; }
            get { return _fpickdate; }
        }

        public int FIsExport
        {
            set { _fisexport = value; }
            get { return _fisexport; }
        }

        public int? FLockMan
        {
            set { _flockman = value; }
            get { return _flockman; }
        }

        public int FShippingID
        {
            set { _fshippingid = value; }
            get { return _fshippingid; }
        }

        public bool FIsAssignedExpress
        {
            set { _fisassignedexpress = value; }
            get { return _fisassignedexpress; }
        }

        public string FBuyerEMail
        {
            set { _fbuyeremail = value; }
            get { return _fbuyeremail; }
        }

        public DateTime? FChkDate
        {
            set { _fchkdate = value; }
            get { return _fchkdate; }
        }

        public int FVoidStatus
        {
            set { _fvoidstatus = value; }
            get { return _fvoidstatus; }
        }

        public string FReceiptID
        {
            set { _freceiptid = value; }
            get { return _freceiptid; }
        }

        public string FRetrunNote
        {
            set { _fretrunnote = value; }
            get { return _fretrunnote; }
        }

        /// <summary>
        /// Declared next to its property rather than in the block above, but it works the same way
        /// and is still part of the serialized state.
        /// </summary>
        private int? _fsignatory;

        public int? FSignatory
        {
            set { _fsignatory = value; }
            get { return _fsignatory; }
        }

        /// <summary>
        /// Nullable, so a dispose type of null is kept distinct from 0, as are the return-in and
        /// exchange-in statuses below.
        /// </summary>
        private int? _fdisposetype;

        public int? FDisposeType
        {
            set { _fdisposetype = value; }
            get { return _fdisposetype; }
        }

        private int? _fretruninstatus;

        public int? FRetrunInStatus
        {
            set { _fretruninstatus = value; }
            get { return _fretruninstatus; }
        }

        private int? _fexchangeinstatus;

        public int? FExchangeInStatus
        {
            set { _fexchangeinstatus = value; }
            get { return _fexchangeinstatus; }
        }

        private int? _freceiptbiller;

        public int? FReceiptBiller
        {
            set { _freceiptbiller = value; }
            get { return _freceiptbiller; }
        }

        /// <summary>
        /// Upload status is a non-nullable int that starts at 0.
        /// </summary>
        private int _fuploadstatus;

        public int FUpLoadStatus
        {
            set { _fuploadstatus = value; }
            get { return _fuploadstatus; }
        }

        /// <summary>
        /// Backing fields for FalipayAmount and FBillDiscountFee near the top of the class; both
        /// start at 0m.
        /// </summary>
        private decimal _falipayAmount;
        private decimal _fbilldiscount;

        /// <summary>
        /// Reads and writes _finvoicename, which starts as "".
        /// </summary>
        public string FInvoiceName
        {
            set { _finvoicename = value; }
            get { return _finvoicename; }
        }

        #endregion Model

        /// <summary>
        /// Auto-property outside the Model region with no private field or initializer, so it
        /// starts at 0.
        /// </summary>
        public int FEmpID { get; set; }
    }
}
