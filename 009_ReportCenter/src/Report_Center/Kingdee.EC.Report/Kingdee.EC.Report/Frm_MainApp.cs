using System;
using System.IO;
using System.Text;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Drawing;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.Data;

using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraSplashScreen;

using Kingdee.ECP.KISOpAdapter;
using Kingdee.ECP.SQLServerDAL;

using KFO;
using System.Collections.Generic;

namespace Kingdee.EC.Report
{
    public partial class Frm_MainApp : DevExpress.XtraEditors.XtraForm
    {
        private const string strHead = @"  SELECT distinct
                                            fid,
                                            Fstatus,
                                            FWebshopName,
                                            FLogisticsCompany,
                                            FSiteOrderDate,
                                            FSiteOrderID,
                                            FOrderID,
                                            FArea,
                                            FLogisticsOrder,
                                            FWeight,
                                            FLogisticsCost,
                                            FotherWeight,
                                            FotherCost,
                                            FDiffAmount,
                                            FtypeName,
                                            Fnotice,
                                            FLogisticsbalance,
                                            Ftype,
                                            FlogisticsToOrder FROM vw_WeborderLogisticsFeeBalance  ";

        private const string strTemptable = @" SELECT   cast(0 as int ) as fid,  cast( 0 as bit) as Fstatus,CAST ('' AS NVARCHAR(100)) FWebshopName,t15.fname AS FLogisticsCompany,  CAST(NULL AS DATETIME) FSiteOrderDate,
                                                CAST('' AS NVARCHAR(80)) FSiteOrderID,CAST('' AS NVARCHAR(80)) FOrderID,
                                                CAST ('' AS NVARCHAR(300)) AS FArea,
                                                t15.FLogisticsOrder,CAST(0.00 AS DECIMAL(23,10)) FWeight,
                                                CAST(0.00 AS DECIMAL(23,10)) FLogisticsCost,t15.FWeight AS FotherWeight,
                                                t15.FCost AS  FotherCost,t15.FCost AS FDiffAmount,'系统无此物流单' AS FtypeName ,
                                                t15.Fnotice AS Fnotice, CAST ('' AS NVARCHAR(1)) as  FLogisticsbalance, CAST ('' AS NVARCHAR(80)) as Ftype, CAST ('' AS NVARCHAR(1)) as FlogisticsToOrder  into #Q
                                        FROM  IC_LogisticsFeeBalance t15 where 1=0 
                                       ";
        private const string strModify = @"         UPDATE te SET te.Fnotice=ve.Fnotice,te.FWeight=ve.FotherWeight,te.FCost=ve.FotherCost
                                            FROM   IC_LogisticsFeeBalance te INNER JOIN
                                            #Q ve ON te.fname=ve.FLogisticsCompany AND te.FLogisticsOrder=ve.FLogisticsOrder";

        private const string strDelete = @" DELETE te
                                    FROM   IC_LogisticsFeeBalance te INNER JOIN
                                    #Q ve ON te.fname=ve.FLogisticsCompany AND te.FLogisticsOrder=ve.FLogisticsOrder ";
        private const string strBalance = @"  UPDATE te SET te.FLogisticsbalance=1
                                      FROM   IC_LogisticsFeeBalance te INNER JOIN
                                      #Q ve ON te.FLogisticsOrder=ve.FLogisticsOrder and te.fname=ve.FLogisticsCompany and te.FLogisticsbalance=0";
        private const string strUnBalance = @"  UPDATE te SET te.FLogisticsbalance=0
                                      FROM   IC_LogisticsFeeBalance te INNER JOIN
                                      #Q ve ON te.FLogisticsOrder=ve.FLogisticsOrder and te.fname=ve.FLogisticsCompany and te.FLogisticsbalance=1";
        private const string strTableName = "#Q";
        private const string strData = @"
                                 INSERT INTO IC_LogisticsFeeBalance
                                            (    FLogisticsID ,
                                                 Fdate ,
                                                 Fname ,
                                                 FLogisticsOrder ,
                                                 FWeight ,
                                                 FCost ,
                                                 Flogisticsbalance,   
                                                 Fnotice
                                              
                                                )
                                    SELECT t1.FLogisticsID, GETDATE() AS Fdate,
                                     t2.FLogisticsCompany,t2.FLogisticsOrder,t2.FotherWeight,t2.FotherCost,0 as  Flogisticsbalance,t2.Fnotice
                                     FROM dbo.IC_Web2ERPOrders t1 INNER JOIN 
                                     #Q t2 ON t1.FOrderID=t2.FOrderID AND  t1.FSiteOrderID=t2.FSiteOrderID
                                     AND t1.FLogisticsOrder=t2.FLogisticsOrder and ISNULL(t2.FLogisticsCompany,'') <> '' and  ISNULL(t2.FLogisticsOrder,'') <> ''
                                     WHERE    
                                      NOT EXISTS (SELECT 1 FROM IC_LogisticsFeeBalance te WHERE 
                                     te.fname=t2.FLogisticsCompany AND te.FLogisticsOrder=t2.FLogisticsOrder)
                                ";

        StringBuilder sql = new StringBuilder();
        string strinit = @"  SELECT distinct
                                            fid,
                                            Fstatus,
                                            FWebshopName,
                                            FLogisticsCompany,
                                            FSiteOrderDate,
                                            FSiteOrderID,
                                            FOrderID,
                                            FArea,
                                            FLogisticsOrder,
                                            FWeight,
                                            FLogisticsCost,
                                            FotherWeight,
                                            FotherCost,
                                            FDiffAmount,
                                            FtypeName,
                                            Fnotice,
                                            FLogisticsbalance,
                                            Ftype,
                                            FlogisticsToOrder FROM vw_WeborderLogisticsFeeBalance   where 1=0";
        string strZero = " DELETE  FROM IC_LogisticsFeeBalance WHERE FLogisticsID=0 ";


        private int iUserid = 0;
        string sIP = string.Empty;
        string sMachineName = string.Empty;
        private DataTable dtorder;
        private KFO.Vector _Vector;
        private kdEBCGLView _NetControl = new kdEBCGLView();

        NetControlPro _NetControlPro = new NetControlPro();

        public enum CommandStatus
        {

            Modified = 1,
            Deleted = 2,
            Balanced = 3,
            Updated = 4,

        };
        private string PropsString = string.Empty;

        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraBars.BarManager barManager;
        private DevExpress.XtraBars.Bar bar2;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarButtonItem barButtonItem2;
        private DevExpress.XtraBars.BarButtonItem iOpen;
        private DevExpress.XtraBars.BarButtonItem iClose;
        private DevExpress.XtraBars.BarButtonItem iNew;
        private DevExpress.XtraBars.BarButtonItem iSave;
        private DevExpress.XtraBars.BarButtonItem iSaveAs;
        private DevExpress.XtraBars.BarButtonItem iExit;
        private DevExpress.XtraBars.BarButtonItem iAbout;
        private DevExpress.XtraGrid.GridControl gridControl;
        private DevExpress.XtraGrid.Views.Grid.GridView MyGridView;
        private DevExpress.XtraBars.BarLargeButtonItem blbiModify;
        private DevExpress.XtraBars.BarLargeButtonItem blbiSave;
        private DevExpress.XtraBars.BarLargeButtonItem blbiDelete;
        private DevExpress.XtraBars.BarLargeButtonItem blbiBalance;
        private DevExpress.XtraBars.BarLargeButtonItem bblbiLoad;
        private DevExpress.XtraBars.BarLargeButtonItem blbiImport;
        private DevExpress.XtraBars.BarLargeButtonItem blbiExport;
        private DevExpress.XtraBars.Docking.DockManager dockManager;
        private DevExpress.XtraBars.Docking.DockPanel dockPanel2;
        private DevExpress.XtraBars.Docking.ControlContainer dockPanel2_Container;
        private DevExpress.XtraEditors.SimpleButton cmdQ;
        private DevExpress.XtraEditors.DateEdit deDateTo;
        private DevExpress.XtraEditors.DateEdit dedateFrom;
        private DevExpress.XtraEditors.ComboBoxEdit cboType;
        private DevExpress.XtraEditors.ComboBoxEdit cboCompany;
        private DevExpress.XtraEditors.LabelControl lblType;
        private DevExpress.XtraEditors.LabelControl lblDateTo;
        private DevExpress.XtraEditors.LabelControl lblDateFrom;
        private DevExpress.XtraEditors.LabelControl lblCompany;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn1;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn2;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn4;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn5;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn6;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn16;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn7;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn10;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn8;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn11;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn9;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn12;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn13;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn17;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn15;
        private DevExpress.XtraEditors.TextEdit txtOrder;
        private DevExpress.XtraEditors.LabelControl lblOrder;
        private DevExpress.XtraEditors.ComboBoxEdit cboGroup;
        private DevExpress.XtraEditors.ComboBoxEdit cboDiff;
        private DevExpress.XtraEditors.LabelControl lblGroup;
        private DevExpress.XtraEditors.ComboBoxEdit cboBalance;
        private DevExpress.XtraEditors.ComboBoxEdit cboShop;
        private DevExpress.XtraEditors.LabelControl lblDiff;
        private DevExpress.XtraEditors.LabelControl lblBalance;
        private DevExpress.XtraEditors.LabelControl lblShop;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn3;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit2;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit3;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit4;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit repositoryItemSpinEdit2;
        private DevExpress.XtraBars.Docking.DockPanel dockPanel1;
        private DevExpress.XtraBars.Docking.DockPanel panelContainer1;
        private DevExpress.XtraBars.Docking.ControlContainer dockPanel1_Container;
        private DevExpress.XtraBars.Docking.DockPanel dockPanel3;
        private DevExpress.XtraBars.Docking.ControlContainer dockPanel3_Container;
        private DevExpress.XtraEditors.SimpleButton cmbupdate;
        private DevExpress.XtraEditors.ComboBoxEdit cboTypeDo;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn14;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraBars.BarLargeButtonItem blbiout;
        private DevExpress.XtraBars.BarLargeButtonItem blbColSet;
        private DevExpress.XtraEditors.CheckEdit chksel;
        private DevExpress.LookAndFeel.DefaultLookAndFeel defaultLookAndFeel;
        private DevExpress.XtraEditors.DateEdit dePayDateTo;
        private DevExpress.XtraEditors.DateEdit dePayDateFrom;
        private DevExpress.XtraEditors.LabelControl labelControl3;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private System.Windows.Forms.CheckBox cbPayDate;
        private System.Windows.Forms.CheckBox chkSendDate;
        private DevExpress.XtraEditors.DateEdit deSendDateTo;
        private DevExpress.XtraEditors.DateEdit deSendDateFrom;
        private DevExpress.XtraEditors.LabelControl labelControl4;
        private DevExpress.XtraEditors.LabelControl labelControl5;

        public Frm_MainApp(string cnn)
        {

            DevExpress.Skins.SkinManager.EnableFormSkins();
            DevExpress.UserSkins.BonusSkins.Register();
            DevExpress.LookAndFeel.UserLookAndFeel.Default.SetSkinStyle("DevExpress Style");


            PropsString = cnn;
            iUserid = Convert.ToInt32(getPropertybycnn(cnn, "UserID"));
            sIP = getPropertybycnn(cnn, "IP");
            sMachineName = getPropertybycnn(cnn, "MachineName");
            SetGlobalConnectString(cnn);
            InitializeComponent();
            initFillcbo();


            MyGridView.IndicatorWidth = 60;
            //初始化物流费对账
            InitGridZ(strinit);
            getProfile();
        }

        private void InitGrid(string strsql)
        {

            SplashScreenManager.ShowForm(this, typeof(WaitForm1), true, true, false);
            MidData.ExecuteSql(strZero);

            SplashScreenManager.Default.SetWaitFormDescription("10%");
            SplashScreenManager.Default.SetWaitFormCaption("正在加载数据，请稍等...");
            //初始化物流费对账
            try
            {

                DataTable dt = MidData.ExecuteDt(strsql);
                SplashScreenManager.Default.SetWaitFormDescription("30%");
                gridColumn3.Summary.Clear();
                gridColumn2.Summary.Clear();
                MyGridView.GroupSummary.Clear();
                MyGridView.ClearSorting();

                SplashScreenManager.Default.SetWaitFormDescription("50%");
                gridControl.DataSource = dt;
                SplashScreenManager.Default.SetWaitFormDescription("70%");
                gridColumn11.OptionsColumn.AllowEdit = false;
                gridColumn9.OptionsColumn.AllowEdit = false;
                gridColumn17.OptionsColumn.AllowEdit = false;
                SplashScreenManager.Default.SetWaitFormDescription("90%");
                groupType(cboGroup.Text);
                SplashScreenManager.Default.SetWaitFormDescription("99%");
                chksel.EditValue = false;
                SplashScreenManager.CloseForm(true, 0, this);
            }
            catch (Exception ex)
            {
                chksel.EditValue = false;
                SplashScreenManager.CloseForm(true, 0, this);
                XtraMessageBox.Show("加载数据失败！\n错误描述：" + ex.Message, "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// 初始化物流费对账
        /// </summary>
        /// <param name="strsql"></param>
        private void InitGridZ(string strsql)
        {
            MidData.ExecuteSql(strZero);

            //初始化物流费对账
            try
            {
                DataTable dt = MidData.ExecuteDt(strsql);
                gridControl.DataSource = dt;
                gridColumn11.OptionsColumn.AllowEdit = false;
                gridColumn9.OptionsColumn.AllowEdit = false;
                gridColumn17.OptionsColumn.AllowEdit = false;
                groupType(cboGroup.Text);
                chksel.EditValue = false;
            }
            catch (Exception ex)
            {
                chksel.EditValue = false;
                XtraMessageBox.Show("加载数据失败！\n错误描述：" + ex.Message, "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }





        private void gridControl_Click(object sender, EventArgs e)
        {

        }


        public void SetGlobalConnectString(string strConn)
        {
            //从字符串中获取配置信息
            string connectString = Regex.Match(strConn, @"(?<={)[^}]+", RegexOptions.IgnoreCase).Value;
            int n = connectString.IndexOf("Provider");
            if (n >= 0)
            {
                int m = connectString.IndexOf("User");

                if (m < 0)
                {
                    m = connectString.IndexOf("Integrated Security");
                }
                MidData.strConnection = connectString.Remove(n, m - n);
            }
            else
            {
                MidData.strConnection = connectString;
            }
        }


        private void cmdQ_Click(object sender, EventArgs e)
        {
            string strsql = string.Empty;
            if (blbiSave.Enabled)
            {
                XtraMessageBox.Show("当前界面处于修改状态,请先保存修改后再试！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            if (string.IsNullOrWhiteSpace(dedateFrom.Text))
            {
                XtraMessageBox.Show("订单开始日期不能为空！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                dedateFrom.Focus();
                return;
            }

            if (string.IsNullOrWhiteSpace(deDateTo.Text))
            {
                XtraMessageBox.Show("订单结束日期不能为空！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                deDateTo.Focus();
                return;
            }
            if (DateTime.Compare(Convert.ToDateTime(dedateFrom.Text), Convert.ToDateTime(deDateTo.Text)) > 0)
            {
                XtraMessageBox.Show("订单开始时间比结束时间大，操作终止!", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            if (cbPayDate.Checked)
            {
                if (string.IsNullOrWhiteSpace(dePayDateFrom.Text))
                {
                    XtraMessageBox.Show("付款开始日期不能为空！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    dePayDateFrom.Focus();
                    return;
                }

                if (string.IsNullOrWhiteSpace(dePayDateTo.Text))
                {
                    XtraMessageBox.Show("付款结束日期不能为空！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    dePayDateTo.Focus();
                    return;
                }
                if (DateTime.Compare(Convert.ToDateTime(dePayDateFrom.Text), Convert.ToDateTime(dePayDateTo.Text)) > 0)
                {
                    XtraMessageBox.Show("付款开始时间比结束时间大，操作终止!", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
            }

            if (chkSendDate.Checked)
            {
                if (string.IsNullOrWhiteSpace(deSendDateFrom.Text))
                {
                    XtraMessageBox.Show("出库开始日期不能为空！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    deSendDateFrom.Focus();
                    return;
                }

                if (string.IsNullOrWhiteSpace(deSendDateTo.Text))
                {
                    XtraMessageBox.Show("出库结束日期不能为空！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    deSendDateTo.Focus();
                    return;
                }
                if (DateTime.Compare(Convert.ToDateTime(deSendDateFrom.Text), Convert.ToDateTime(deSendDateTo.Text)) > 0)
                {
                    XtraMessageBox.Show("出库开始时间比结束时间大，操作终止!", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
            }
            strsql = @" where ((FSiteOrderDate>='{0}' and FSiteOrderDate <= '{1}') or  FSiteOrderDate is null)";

            strsql = string.Format(strsql, System.DateTime.Parse(dedateFrom.Text), System.DateTime.Parse(deDateTo.Text));
            if (cbPayDate.Checked)
            {
                strsql += string.Format(@" and (FSitePayDate>='{0}' and FSitePayDate<='{1}')", System.DateTime.Parse(dePayDateFrom.Text), System.DateTime.Parse(dePayDateTo.Text));
            }
            if (chkSendDate.Checked)
            {
                strsql += string.Format(@" AND (FSendDate >= '{0:yyyy-MM-dd HH:mm:ss}' AND FSendDate <= '{1:yyyy-MM-dd HH:mm:ss}')", DateTime.Parse(deSendDateFrom.Text), DateTime.Parse(deSendDateTo.Text));
            }
            if (!cboCompany.Text.Equals("全部"))
            {
                strsql += string.Format(@" and FLogisticsCompany='{0}'", cboCompany.Text.Replace("'", "''"));
            }
            if (!cboShop.Text.Equals("全部"))
            {
                strsql += string.Format(@" and FWebshopName='{0}'", cboShop.Text.Replace("'", "''"));
            }

            if (!cboDiff.Text.Equals("全部"))
            {
                if (!cboDiff.Text.Equals("否"))
                {
                    strsql += @" and FDiffAmount != 0 ";
                }
                else 
                {
                    strsql += @" and FDiffAmount = 0 ";
                }
                

            }
            if (!cboType.Text.Equals("全部") && cboType.Enabled)
            {
                strsql += string.Format(@" and FtypeName='{0}'", cboType.Text.Replace("'", "''"));
            }
            if (!cboBalance.Text.Equals("全部"))
            {
                if (!cboBalance.Text.Equals("是"))
                    strsql += @" and FLogisticsbalance='' ";
                else
                    strsql += @" and FLogisticsbalance ='Y' ";
            }


            sql.Clear();
            sql.Append(strHead);
            sql.Append(strsql);

            strinit = sql.ToString();
            if (dtorder != null)
                dtorder = null;
            InitGrid(strinit);


        }

        private void initFillcbo()
        {
            string qlsql = string.Empty;
            qlsql = @" SELECT 0 fitemid,'全部' fname
                        UNION ALL
                        SELECT FItemID,fname FROM IC_Logistics WHERE EXISTS (SELECT DISTINCT FLogisticsID FROM IC_Web2ERPOrders
                        WHERE FLogisticsID=IC_Logistics.FItemID ) AND FUnUsed=0";



            DataTable qldt = MidData.ExecuteDt(qlsql);
            for (int i = 0; i < qldt.Rows.Count; i++)
            {
                cboCompany.Properties.Items.Add(qldt.Rows[i]["Fname"].ToString());
            }
            cboCompany.Text = "全部".ToString();

            cboType.Properties.Items.Add("全部".ToString());
            cboType.Properties.Items.Add("物流公司金额大".ToString());
            cboType.Properties.Items.Add("物流公司金额小".ToString());
            cboType.Properties.Items.Add("系统无此物流单".ToString());
            cboType.Text = "全部".ToString();


            qlsql = @" SELECT '全部' FWebshopName
                        UNION ALL
                        SELECT DISTINCT FWebshopName  FROM dbo.IC_WebshopToStorage";
            qldt = MidData.ExecuteDt(qlsql);
            for (int i = 0; i < qldt.Rows.Count; i++)
            {
                cboShop.Properties.Items.Add(qldt.Rows[i]["FWebshopName"].ToString());
            }
            cboShop.Text = "全部".ToString();

            cboDiff.Properties.Items.Add("全部".ToString());
            cboDiff.Properties.Items.Add("是".ToString());
            cboDiff.Properties.Items.Add("否".ToString());
            cboDiff.Text = "全部".ToString();


            cboBalance.Properties.Items.Add("全部".ToString());
            cboBalance.Properties.Items.Add("是".ToString());
            cboBalance.Properties.Items.Add("否".ToString());
            cboBalance.Text = "全部".ToString();

            cboGroup.Properties.Items.Add("物流公司".ToString());
            cboGroup.Properties.Items.Add("网店名称".ToString());
            cboGroup.Text = "物流公司".ToString();

            cboTypeDo.Properties.Items.Add("系统金额为准".ToString());
            cboTypeDo.Properties.Items.Add("物流公司金额为准".ToString());
            cboTypeDo.Text = string.Empty;


            dedateFrom.Properties.DisplayFormat.FormatString = "yyyy-MM-dd HH:mm:ss";
            dedateFrom.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            dedateFrom.Properties.EditFormat.FormatString = "yyyy-MM-dd HH:mm:ss";
            dedateFrom.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            dedateFrom.Properties.Mask.EditMask = "yyyy-MM-dd HH:mm:ss";
            dedateFrom.Properties.VistaDisplayMode = DefaultBoolean.True;
            dedateFrom.Properties.VistaEditTime = DefaultBoolean.True;

            dedateFrom.DateTime = DateTime.Parse(System.DateTime.Now.ToString("yyyy-MM-dd") + " 00:00:00");


            deDateTo.Properties.DisplayFormat.FormatString = "yyyy-MM-dd HH:mm:ss";
            deDateTo.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            deDateTo.Properties.EditFormat.FormatString = "yyyy-MM-dd HH:mm:ss";
            deDateTo.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            deDateTo.Properties.Mask.EditMask = "yyyy-MM-dd HH:mm:ss";
            deDateTo.Properties.VistaDisplayMode = DefaultBoolean.True;
            deDateTo.Properties.VistaEditTime = DefaultBoolean.True;
            deDateTo.DateTime = DateTime.Parse(System.DateTime.Now.ToString("yyyy-MM-dd") + " 23:59:59");


            dePayDateFrom.Properties.DisplayFormat.FormatString = "yyyy-MM-dd HH:mm:ss";
            dePayDateFrom.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            dePayDateFrom.Properties.EditFormat.FormatString = "yyyy-MM-dd HH:mm:ss";
            dePayDateFrom.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            dePayDateFrom.Properties.Mask.EditMask = "yyyy-MM-dd HH:mm:ss";
            dePayDateFrom.Properties.VistaDisplayMode = DefaultBoolean.True;
            dePayDateFrom.Properties.VistaEditTime = DefaultBoolean.True;

            dePayDateFrom.DateTime = DateTime.Parse(System.DateTime.Now.ToString("yyyy-MM-dd") + " 00:00:00");


            dePayDateTo.Properties.DisplayFormat.FormatString = "yyyy-MM-dd HH:mm:ss";
            dePayDateTo.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            dePayDateTo.Properties.EditFormat.FormatString = "yyyy-MM-dd HH:mm:ss";
            dePayDateTo.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            dePayDateTo.Properties.Mask.EditMask = "yyyy-MM-dd HH:mm:ss";
            dePayDateTo.Properties.VistaDisplayMode = DefaultBoolean.True;
            dePayDateTo.Properties.VistaEditTime = DefaultBoolean.True;
            dePayDateTo.DateTime = DateTime.Parse(System.DateTime.Now.ToString("yyyy-MM-dd") + " 23:59:59");

            deSendDateFrom.Properties.DisplayFormat.FormatString = "yyyy-MM-dd HH:mm:ss";
            deSendDateFrom.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            deSendDateFrom.Properties.EditFormat.FormatString = "yyyy-MM-dd HH:mm:ss";
            deSendDateFrom.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            deSendDateFrom.Properties.Mask.EditMask = "yyyy-MM-dd HH:mm:ss";
            deSendDateFrom.Properties.VistaDisplayMode = DefaultBoolean.True;
            deSendDateFrom.Properties.VistaEditTime = DefaultBoolean.True;

            deSendDateFrom.DateTime = DateTime.Parse(System.DateTime.Now.ToString("yyyy-MM-dd") + " 00:00:00");


            deSendDateTo.Properties.DisplayFormat.FormatString = "yyyy-MM-dd HH:mm:ss";
            deSendDateTo.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            deSendDateTo.Properties.EditFormat.FormatString = "yyyy-MM-dd HH:mm:ss";
            deSendDateTo.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            deSendDateTo.Properties.Mask.EditMask = "yyyy-MM-dd HH:mm:ss";
            deSendDateTo.Properties.VistaDisplayMode = DefaultBoolean.True;
            deSendDateTo.Properties.VistaEditTime = DefaultBoolean.True;
            deSendDateTo.DateTime = DateTime.Parse(System.DateTime.Now.ToString("yyyy-MM-dd") + " 23:59:59");
        }

        private void blbiExit_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            Application.Exit();
        }
        //导出
        private void blbiExport_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            string FInterID = string.Empty;
            FInterID = "物流费用对账报表";

            if (blbiSave.Enabled)
            {
                XtraMessageBox.Show("当前界面处于修改状态,请先保存修改后再试！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }



            kdEBCGLView _NetControl = new kdEBCGLView();

            bool flag = false;
            int fd;
            //权限控制 查看、打印、审核、导出
            flag = _NetControl.CheckAccess(this.PropsString, 5111, 6, 256);
            if (flag == false)
            {
                XtraMessageBox.Show("对不起，您没有权限！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            ExcelData ExcelA = new ExcelData();

            string filename = ExcelA.getFileName(FInterID, true);

            DataTable dt0 = (DataTable)gridControl.DataSource;
            if (dt0.Rows.Count == 0)
            {
                XtraMessageBox.Show("无数据可导出！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }




            DataTable dt = dt0.Copy();
            //转换列名
            for (fd = 0; fd < MyGridView.Columns.Count; fd++)
            {
                dt.Columns[MyGridView.Columns[fd].FieldName].ColumnName = MyGridView.Columns[fd].Caption;
            }
            dt.Columns.Remove("序号");
            dt.Columns.Remove("FlogisticsToOrder");
            if (string.Empty == filename)
            {
                return;
            }
            if (File.Exists(filename))
            {
                try
                {
                    File.Delete(filename);
                }
                catch (Exception et)
                {
                    XtraMessageBox.Show("引出失败！\n错误描述：[" + filename + "]文件被占用！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
            }
            ExcelA.DataTabletoExcel(dt, filename);
        }

        private void blbiImport_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            string filename = string.Empty;
            string strsql = string.Empty;
            string PreTemp = @" TRUNCATE TABLE IC_LogisticsFeeBuffer ";

            string PreTemp1 = @" 
                                  INSERT INTO IC_LogisticsFeeBalance (FLogisticsID,Fdate,Fname,FLogisticsOrder,FWeight,FCost)
                                  SELECT IC1.FItemID, GETDATE() Fdate ,IC1.fname,ic2.FLogisticsOrder, ic2.FWeight,ic2.FCost
                                  FROM  IC_Logistics IC1 INNER JOIN IC_LogisticsFeeBuffer IC2
                                  ON  IC1.FName=ic2.Fname
                                  WHERE NOT EXISTS (SELECT 1 FROM IC_LogisticsFeeBalance IC3 WHERE ic3.FLogisticsID=ic1.FItemID AND ic3.FLogisticsOrder=ic2.FLogisticsOrder )
                                ";
            string PreTemp2 = @"    UPDATE  T SET T.Fdate=v.Fdate,
                                             t.FWeight=v.FWeight,T.FCost=v.FCost
                                     FROM   IC_LogisticsFeeBalance T INNER JOIN 
                                      (SELECT  IC1.FItemID ,
                                             GETDATE() Fdate ,
                                             IC1.fname ,
                                             ic2.FLogisticsOrder ,
                                             ic2.FWeight ,
                                             ic2.FCost
                                       FROM    IC_Logistics IC1
                                       INNER JOIN IC_LogisticsFeeBuffer IC2 ON IC1.FName = ic2.Fname
                                       WHERE    EXISTS ( SELECT 1
                                       FROM   IC_LogisticsFeeBalance IC3
                                       WHERE  ic3.Flogisticsbalance=0
                                       AND ic3.FLogisticsOrder = ic2.FLogisticsOrder and ic3.FLogisticsID=ic1.FItemID
                                   ) )v
                                  ON t.FLogisticsOrder = v.FLogisticsOrder and  t.FLogisticsID=v.FItemID";
            string strtable = @"IC_LogisticsFeeBuffer";

            if (blbiSave.Enabled)
            {
                XtraMessageBox.Show("当前界面处于修改状态,请先保存修改后再试！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            int p = 0;

            kdEBCGLView _NetControl = new kdEBCGLView();

            bool flag = false;
            //权限控制 查看、打印、审核、导出
            flag = _NetControl.CheckAccess(this.PropsString, 5111, 6, 65536);
            if (flag == false)
            {
                XtraMessageBox.Show("对不起，您没有权限！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            ExcelData ExcelA = new ExcelData();

            filename = ExcelA.getFileName(filename, false);
            if (string.Empty == filename)
            {
                return;
            }
            string tablename = ExcelA.GetExcelFirstTableName(filename);
            string mystr = "SELECT  * FROM [" + tablename + "]";
            DataTable dt = ExcelA.ExcelToDataSet(filename, mystr).Tables[0];
            if (dt == null || dt.Rows.Count == 0)
            {
                XtraMessageBox.Show("模板没有可导入的数据，操作终止！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            if (!(dt.Columns.Count == 4) | (!dt.Columns.Contains("物流公司")) | (!dt.Columns.Contains("物流单号")) | (!dt.Columns.Contains("重量")) | (!dt.Columns.Contains("金额")))
            {
                XtraMessageBox.Show("模板不正确，操作终止！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            DataTable newdt = ChaneExcelData(dt);
            if (newdt == null) return;
            //过滤掉物流单号为空的数据
            newdt.DefaultView.RowFilter = " ISNULL([物流单号],'') <> '' ";
            DataTable ndt = newdt.DefaultView.ToTable();
            if (ndt == null || ndt.Rows.Count == 0)
            {
                XtraMessageBox.Show("模板没有可导入的数据，操作终止！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            if (dtorder != null)
                dtorder = null;

            DataTable dtCopy = ndt.Clone();
            foreach (DataRow r in ndt.Rows)
            {
                dtCopy.Rows.Add(r.ItemArray);
                if (dtCopy.Rows.Count == 5000)
                {

                    ExcelA.SqlCopySave(dtCopy, PreTemp, PreTemp1, strtable, ac => { });

                    dtCopy.Clear();

                    PreTemp = "select 1";
                }
            }
            if (dtCopy.Rows.Count > 0)
            {
                ExcelA.SqlCopySave(dtCopy, PreTemp, PreTemp1, strtable, ac => { });
            }
            ///验证物流商是否正确
            strsql = @" SELECT IC1.FItemID, GETDATE() Fdate ,IC1.fname,ic2.FLogisticsOrder, ic2.FWeight,ic2.FCost
                                           FROM  IC_Logistics IC1 INNER JOIN IC_LogisticsFeeBuffer IC2
                                           ON  IC1.FName=ic2.Fname";
            DataTable login = MidData.ExecuteDt(strsql);
            if (login == null || login.Rows.Count == 0)
            {
                XtraMessageBox.Show("系统无此物流公司！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            p = MidData.ExecuteSql(PreTemp2);
            if (p > 0)
            {
                XtraMessageBox.Show("导入成功", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.None);
            }
            else
            {

                XtraMessageBox.Show("引入的物流单号已经对账不允许修改", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.None);

                return;
            }
            strinit = @"  SELECT distinct
                                            fid,
                                            Fstatus,
                                            FWebshopName,
                                            FLogisticsCompany,
                                            FSiteOrderDate,
                                            FSiteOrderID,
                                            FOrderID,
                                            FArea,
                                            FLogisticsOrder,
                                            FWeight,
                                            FLogisticsCost,
                                            FotherWeight,
                                            FotherCost,
                                            FDiffAmount,
                                            FtypeName,
                                            Fnotice,
                                            FLogisticsbalance,
                                            Ftype,
                                            FlogisticsToOrder FROM vw_WeborderLogisticsFeeBalance   
                         WHERE   EXISTS ( SELECT 1
                         FROM   IC_LogisticsFeeBuffer sc
                                INNER JOIN IC_LogisticsFeeBalance sl ON sc.Fname = sl.Fname
                                AND sc.FLogisticsOrder = sl.FLogisticsOrder
                                AND sl.Flogisticsbalance = 0
                         WHERE  sc.FLogisticsOrder = vw_WeborderLogisticsFeeBalance.FLogisticsOrder ) 
                         AND  ISNULL(FLogisticsCompany,'') <> '' and  ISNULL(FLogisticsOrder,'') <> '' ";
            InitGrid(strinit);
        }

        private void dockPanel2_Click(object sender, EventArgs e)
        {

        }

        private void bblbiLoad_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            string FInterID = string.Empty;
            if (blbiSave.Enabled)
            {
                XtraMessageBox.Show("当前界面处于修改状态,请先保存修改后再试！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            DataTable dt = new DataTable("t_Fee");
            dt.Columns.Add("物流公司", System.Type.GetType("System.String"));
            dt.Columns.Add("物流单号", System.Type.GetType("System.String"));
            dt.Columns.Add("重量", System.Type.GetType("System.String"));
            dt.Columns.Add("金额", System.Type.GetType("System.String"));

            for (int k = 0; k < 50; k++)
            {
                DataRow dr = dt.NewRow();
                dr["物流公司"] = string.Empty;
                dr["物流单号"] = string.Empty;
                dr["重量"] = string.Empty;
                dr["金额"] = string.Empty;

                dt.Rows.Add(dr);
            }
            FInterID = "物流公司对账单模板";
            ExcelData ExcelA = new ExcelData();

            string filename = ExcelA.getFileName(FInterID, true);

            if (string.Empty == filename)
            {
                return;
            }

            if (File.Exists(filename))
            {
                try
                {
                    File.Delete(filename);
                }
                catch (Exception et)
                {
                    XtraMessageBox.Show("引出失败！\n错误描述：[" + filename + "]文件被占用！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
            }

            ExcelA.DoExcelExport(dt, filename);
        }



        private void cboDiff_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cboDiff.Text.Equals("是"))
            {
                cboType.Enabled = true;
            }
            else
            {
                cboType.Enabled = false;
            }
        }
 
        private void gridView1_RowCellStyle(object sender, DevExpress.XtraGrid.Views.Grid.RowCellStyleEventArgs e)
        {
            #region  MyRegion
            string FotherWeight = Convert.ToString(MyGridView.GetRowCellValue(e.RowHandle, "FotherWeight")).Trim();
            if (FotherWeight == string.Empty)
            {
                MyGridView.SetRowCellValue(e.RowHandle, MyGridView.Columns["FotherWeight"], "0");
                FotherWeight = "0";
            }
            string FotherCost = Convert.ToString(MyGridView.GetRowCellValue(e.RowHandle, "FotherCost")).Trim();
            if (FotherCost == string.Empty)
            {
                MyGridView.SetRowCellValue(e.RowHandle, MyGridView.Columns["FotherCost"], "0");
                FotherCost = "0";
            }
            string FWeight = MyGridView.GetRowCellValue(e.RowHandle, "FWeight").ToString().Trim();

            string FLogisticsCost = MyGridView.GetRowCellValue(e.RowHandle, "FLogisticsCost").ToString().Trim();
            if ((e.Column.FieldName == "FLogisticsCost" || e.Column.FieldName == "FotherCost"))
            {
                if (Convert.ToDouble(FLogisticsCost) != Convert.ToDouble(FotherCost))
                {
                    e.Appearance.ForeColor = Color.Red; //单元格文字颜色
                }
            }
            if ((e.Column.FieldName == "FWeight" || e.Column.FieldName == "FotherWeight"))
            {
                if (Convert.ToDouble(FWeight) != Convert.ToDouble(FotherWeight))
                {
                    e.Appearance.ForeColor = Color.Red; //单元格文字颜色
                }
            }


            #endregion
        }

        private void blbiDelete_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            kdEBCGLView _NetControl = new kdEBCGLView();
            bool flag = false;

            if (blbiSave.Enabled)
            {
                XtraMessageBox.Show("当前界面处于修改状态,请先保存修改后再试！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            flag = _NetControl.CheckAccess(this.PropsString, 5111, 6, 32768);
            if (flag == false)
            {
                XtraMessageBox.Show("对不起，您没有权限！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            dockPanel2.Focus();
            MyGridView.PostEditor();
            DataTable dtt = (DataTable)gridControl.DataSource;
            DataTable dt = dtt.GetChanges();
            if (dt != null)
                dt.DefaultView.RowFilter = "Fstatus=1   ";
            else
            {
                XtraMessageBox.Show("请先选中一行或多行,再操作！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            DataTable t = (DataTable)dt.DefaultView.ToTable();
            if (t == null || t.Rows.Count == 0)
            {
                XtraMessageBox.Show("请先选中一行或多行,再操作！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            dt.DefaultView.RowFilter = "Fstatus=1  and  FSiteOrderDate is null and ISNULL(FArea,'')='' and  ISNULL(FOrderID,'')='' and ISNULL(FSiteOrderID,'')='' and FlogisticsToOrder='' and  FLogisticsbalance='' ";
            DataTable t1 = (DataTable)dt.DefaultView.ToTable();
            if (t1 == null || t1.Rows.Count == 0)
            {
                XtraMessageBox.Show("只能删除未匹配且未对账的记录！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            if (XtraMessageBox.Show("确定删除吗？", "系统提示", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk)
                        == DialogResult.Yes)
            {
                ExcelData ExcelA = new ExcelData();
                DataTable dtCopy = t1.Clone();
                foreach (DataRow r in t1.Rows)
                {
                    dtCopy.Rows.Add(r.ItemArray);
                    if (dtCopy.Rows.Count == 5000)
                    {
                        ExcelA.SqlCopySave(dtCopy, strTemptable, strDelete, strTableName, ac => { });
                        dtCopy.Clear();
                    }
                }
                if (dtCopy.Rows.Count > 0)
                {
                    ExcelA.SqlCopySave(dtCopy, strTemptable, strDelete, strTableName, ac => { });
                }
                XtraMessageBox.Show(" 删除成功！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.None);
            }

            Init2Grid();

        }

        private void groupType(string strGroup)
        {

            gridColumn3.Summary.Clear();
            gridColumn2.Summary.Clear();
            MyGridView.GroupSummary.Clear();
            switch (strGroup.Trim())
            {


                case "物流公司":
                    gridColumn3.GroupIndex = -1;//设置不分组
                    gridColumn2.GroupIndex = 0;

                    this.gridColumn2.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
                                        new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Count, "FLogisticsCompany", "总计：物流公司（{0}）")});

                    this.MyGridView.GroupSummary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
                                        new DevExpress.XtraGrid.GridGroupSummaryItem(DevExpress.Data.SummaryItemType.Count, "FLogisticsCompany", null, "({0})"),
                                        new DevExpress.XtraGrid.GridGroupSummaryItem(DevExpress.Data.SummaryItemType.Sum, "FWeight", this.gridColumn10, "{0:f3}"),
                                         new DevExpress.XtraGrid.GridGroupSummaryItem(DevExpress.Data.SummaryItemType.Sum, "FLogisticsCost", this.gridColumn8, "{0:c2}"),
                                        new DevExpress.XtraGrid.GridGroupSummaryItem(DevExpress.Data.SummaryItemType.Sum, "FotherWeight", this.gridColumn11, "{0:f3}"),
                                        new DevExpress.XtraGrid.GridGroupSummaryItem(DevExpress.Data.SummaryItemType.Sum, "FotherCost", this.gridColumn9, "{0:c2}"),
                                        new DevExpress.XtraGrid.GridGroupSummaryItem(DevExpress.Data.SummaryItemType.Sum, "FDiffAmount", this.gridColumn12, "{0:c2}")
                                        });

                    break;
                case "网店名称":
                    gridColumn3.GroupIndex = 0;
                    gridColumn2.GroupIndex = 1;

                    this.gridColumn3.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
                                       new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Count, "FWebshopName", "总计：网店名称（{0}）")});
                    this.MyGridView.GroupSummary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
                                        new DevExpress.XtraGrid.GridGroupSummaryItem(DevExpress.Data.SummaryItemType.Count, "FWebshopName", null, "({0})"),
                                        new DevExpress.XtraGrid.GridGroupSummaryItem(DevExpress.Data.SummaryItemType.Sum, "FWeight", this.gridColumn10, "{0:f3}"),
                                         new DevExpress.XtraGrid.GridGroupSummaryItem(DevExpress.Data.SummaryItemType.Sum, "FLogisticsCost", this.gridColumn8, "{0:c2}"),
                                        new DevExpress.XtraGrid.GridGroupSummaryItem(DevExpress.Data.SummaryItemType.Sum, "FotherWeight", this.gridColumn11, "{0:f3}"),
                                        new DevExpress.XtraGrid.GridGroupSummaryItem(DevExpress.Data.SummaryItemType.Sum, "FotherCost", this.gridColumn9, "{0:c2}"),
                                        new DevExpress.XtraGrid.GridGroupSummaryItem(DevExpress.Data.SummaryItemType.Sum, "FDiffAmount", this.gridColumn12, "{0:c2}")
                                        });

                    break;
                default:
                    break;

            }

            MyGridView.OptionsView.GroupFooterShowMode = GroupFooterShowMode.VisibleAlways;
        }

        private void cmbYes_Click(object sender, EventArgs e)
        {

            gridColumn3.Summary.Clear();
            gridColumn2.Summary.Clear();
            MyGridView.GroupSummary.Clear();
            MyGridView.ClearSorting();
            for (int i = 0; i < MyGridView.DataRowCount; i++)
            {
                MyGridView.SetRowCellValue(i, MyGridView.Columns["Fstatus"], true);
            }
            groupType(cboGroup.Text);
        }

        private void cmdNo_Click(object sender, EventArgs e)
        {
            gridColumn3.Summary.Clear();
            gridColumn2.Summary.Clear();
            MyGridView.GroupSummary.Clear();
            MyGridView.ClearSorting();
            for (int i = 0; i < MyGridView.DataRowCount; i++)
            {
                MyGridView.SetRowCellValue(i, MyGridView.Columns["Fstatus"], false);
            }
            groupType(cboGroup.Text);
        }

        private void txtOrder_GotFocus(object sender, EventArgs e)
        {
            txtOrder.SelectAll();
        }

        private void txtOrder_KeyDown(object sender, KeyEventArgs e)
        {
            StringBuilder strorder = new StringBuilder();
            string strexe = string.Empty;

            if (blbiSave.Enabled)
            {
                XtraMessageBox.Show("当前界面处于修改状态,请先保存修改后再试！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            if (dtorder == null)
            {
                initdtorder();
            }

            if (e.KeyCode == Keys.Return & txtOrder.Text.ToString().Trim() != string.Empty)
            {

                strexe = string.Format(@"  SELECT * FROM  vw_WeborderLogisticsFeeBalance WHERE FLogisticsOrder='{0}'
      IF EXISTS (SELECT 1 FROM IC_Web2ERPOrders WHERE FLogisticsOrder='{0}' ) 
         AND NOT EXISTS (SELECT 1 FROM IC_LogisticsFeeBalance WHERE FLogisticsOrder='{0}' )
      BEGIN                  
      INSERT INTO dbo.IC_LogisticsFeeBalance
                       ( FLogisticsID ,
                         Fdate ,
                         Fname ,
                         FLogisticsOrder ,
                         FWeight ,
                         FCost ,
                         Flogisticsbalance ,
                         Fuser ,
                         Fnotice
                       )                   
     SELECT FLogisticsID,getdate(),t14.FName,FLogisticsOrder,0,0,0,0,'' FROM IC_Web2ERPOrders t1
     inner JOIN IC_Logistics t14 ON t14.FItemID=t1.FLogisticsID 
     WHERE  t1.FLogisticsOrder='{0}'
     AND NOT EXISTS (SELECT 1 FROM dbo.IC_LogisticsFeeBalance WHERE FLogisticsOrder=t1.FLogisticsOrder)
     END", txtOrder.Text.ToString().Trim().Replace("'", "''"));

                DataTable dt = MidData.ExecuteDt(strexe);
                if (dt == null || dt.Rows.Count == 0)
                {
                    XtraMessageBox.Show("系统无此物流单", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.None);
                    txtOrder.Focus();

                    return;

                }
                dtorder.Merge(dt);

                strorder.Clear();

                strorder.Append("  where  FLogisticsOrder in (");
                foreach (DataRow dr in dtorder.Rows)
                {
                    strorder.Append("'" + dr["FLogisticsOrder"].ToString().Replace("'", "''") + "',");
                }
                strorder.Append("'@#$%^&*!@~!' )");

                strinit = strHead + strorder.ToString();
                InitGrid(strinit);
                txtOrder.Focus();


            }
        }

        private void initdtorder()
        {
            string strexe = @"  SELECT distinct
                                            fid,
                                            Fstatus,
                                            FWebshopName,
                                            FLogisticsCompany,
                                            FSiteOrderDate,
                                            FSiteOrderID,
                                            FOrderID,
                                            FArea,
                                            FLogisticsOrder,
                                            FWeight,
                                            FLogisticsCost,
                                            FotherWeight,
                                            FotherCost,
                                            FDiffAmount,
                                            FtypeName,
                                            Fnotice,
                                            FLogisticsbalance,
                                            Ftype,
                                            FlogisticsToOrder FROM vw_WeborderLogisticsFeeBalance   where 1=0";
            dtorder = MidData.ExecuteDt(strexe);


        }

        private void cboGroup_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// 判断参数是否为数字类型
        /// </summary>
        /// <param name="number">传入的参数</param>
        /// <returns>数字类型 true；非数字类型 false</returns>
        private bool isNumeric(object number)
        {
            try
            {
                double.Parse(number.ToString());
                return true;
            }
            catch
            {
                return false;
            }
        }



        private void MyGridView_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
        {
            string strstatus = string.Empty;
            strstatus = MyGridView.GetRowCellValue(MyGridView.FocusedRowHandle, "Fstatus").ToString().Trim();

            switch (MyGridView.FocusedColumn.AbsoluteIndex)
            {
                case 0:
                    //所有的行都可以编辑
                    if (blbiSave.Enabled) { e.Cancel = true; }
                    else { e.Cancel = false; }
                    break;
                case 8:
                    #region 物流重量修改
                    if (strstatus == "True")
                    {
                        e.Cancel = false;
                    }
                    else
                    {
                        e.Cancel = true;

                    }
                    #endregion
                    break;
                case 10:
                    #region  物流金额
                    if (strstatus == "True")
                    {
                        e.Cancel = false;
                    }
                    else
                    {
                        e.Cancel = true;

                    }
                    #endregion
                    break;

                case 16:
                    #region  备注
                    if (strstatus == "True")
                    {
                        e.Cancel = false;
                    }
                    else
                    {
                        e.Cancel = true;

                    }
                    #endregion
                    break;
                default:
                    e.Cancel = true;//不允许编辑
                    break;
            }
        }


        private string getPropertybycnn(string cnn, string sname)
        {
            int n, m;
            string ret = string.Empty;
            string semicolon = ";";
            string sValue = cnn;
            ret = sValue.Substring(sValue.Length - 1).Equals(semicolon) ? sValue : sValue + semicolon;
            sname = sname + "=";
            // 获取连接字符串中的配置属性 并处理出首尾空格
            n = ret.IndexOf(sname);
            if (n >= 0)
            {
                ret = ret.Remove(0, n);
                m = ret.IndexOf(semicolon);
                if (m != 0)
                {
                    ret = ret.Substring(0, m);
                    return ret.Remove(0, sname.Length);
                }
            }
            return "0";
        }

        /// <summary>
        /// 判断重量,金额 数据是否为数字类型
        /// </summary>
        /// <param name="dt">传入的dt</param>
        /// <returns>新dt,为数字类型dt</returns>
        private DataTable ChaneExcelData(DataTable dt)
        {
            DataTable dtNew = new DataTable("t_FeeExce");
            dtNew.Columns.Add("物流公司", System.Type.GetType("System.String"));
            dtNew.Columns.Add("物流单号", System.Type.GetType("System.String"));
            dtNew.Columns.Add("重量", Type.GetType("System.Double"));
            dtNew.Columns.Add("金额", Type.GetType("System.Double"));
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dr = dtNew.NewRow();
                if (dt.Rows[i]["物流公司"] is System.DBNull)
                {
                    dr["物流公司"] = "";
                }
                else
                {
                    dr["物流公司"] = dt.Rows[i]["物流公司"].ToString();
                }
                if (dt.Rows[i]["物流单号"] is System.DBNull)
                {
                    dr["物流单号"] = "";
                }
                else
                {
                    dr["物流单号"] = dt.Rows[i]["物流单号"].ToString();
                }
                if (dt.Rows[i]["重量"] is System.DBNull)
                {
                    dr["重量"] = 0;
                }
                else
                {
                    if (string.Empty != dt.Rows[i]["重量"].ToString().Trim())
                    {
                        if (isNumeric(dt.Rows[i]["重量"]))
                        {
                            dr["重量"] = Convert.ToDouble(dt.Rows[i]["重量"]);
                        }
                        else
                        {
                            XtraMessageBox.Show("重量,金额的数据类型不匹配！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            dtNew = null;
                            return dtNew;
                        }
                    }
                    else
                    {
                        dr["重量"] = 0;
                    }
                }
                if (dt.Rows[i]["金额"] is System.DBNull)
                {
                    dr["金额"] = 0;
                }
                else
                {
                    if (string.Empty != dt.Rows[i]["金额"].ToString().Trim())
                    {
                        if (isNumeric(dt.Rows[i]["金额"]))
                        {
                            dr["金额"] = Convert.ToDouble(dt.Rows[i]["金额"]);
                        }
                        else
                        {
                            XtraMessageBox.Show("重量,金额的数据类型不匹配！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            dtNew = null;
                            return dtNew;
                        }
                    }
                    else
                    {
                        dr["金额"] = 0;
                    }
                }

                dtNew.Rows.Add(dr);

            }

            return dtNew;


        }
        private void Init2Grid()
        {
            string strsql1 = @"   SELECT 
                                        fid,
                                         CAST(0 AS BIT) as  Fstatus ,
                                        FWebshopName ,
                                        FLogisticsCompany ,
                                        FSiteOrderDate ,
                                        FSiteOrderID ,
                                        FOrderID ,
                                        FArea ,
                                        FLogisticsOrder ,
                                        FWeight ,
                                        FLogisticsCost ,
                                        CAST(0.00 AS DECIMAL) FotherWeight ,
                                        CAST(0.00 AS DECIMAL) FotherCost ,
                                        FDiffAmount ,
                                        FtypeName ,
                                        Fnotice ,
                                        FLogisticsbalance ,
                                        Ftype ,
                                        FlogisticsToOrder 
                                FROM IC_LogisticsFeeBalanceTempBuffer 
                                where   ISNULL(FLogisticsCompany,'') = '' and  ISNULL(FLogisticsOrder,'') = '' 
                                UNION all
                                SELECT DISTINCT
                                        vw.fid,
                                         CAST(0 AS BIT) as  Fstatus ,
                                        vw.FWebshopName ,
                                        vw.FLogisticsCompany ,
                                        vw.FSiteOrderDate ,
                                        vw.FSiteOrderID ,
                                        vw.FOrderID ,
                                        vw.FArea ,
                                        vw.FLogisticsOrder ,
                                        vw.FWeight ,
                                        vw.FLogisticsCost ,
                                        vw.FotherWeight ,
                                        vw.FotherCost ,
                                        vw.FDiffAmount ,
                                        vw.FtypeName ,
                                        vw.Fnotice ,
                                        vw.FLogisticsbalance ,
                                        vw.Ftype ,
                                        vw.FlogisticsToOrder
                                 FROM   vw_WeborderLogisticsFeeBalance vw
                                        INNER JOIN IC_LogisticsFeeBalanceTempBuffer tp ON vw.FLogisticsCompany = tp.FLogisticsCompany
                                        AND vw.FLogisticsOrder = tp.FLogisticsOrder
                                        AND vw.FOrderID = tp.FOrderID ";

            string tablename = @"IC_LogisticsFeeBalanceTempBuffer";
            string delexe = @" TRUNCATE TABLE IC_LogisticsFeeBalanceTempBuffer ";

            string strCopy = @" select * from IC_LogisticsFeeBalanceTempBuffer where 1=0";

            //弹出等待界面
            SplashScreenManager.ShowForm(this, typeof(WaitForm1), true, true, false);
            //清空空的数据
            MidData.ExecuteSql(strZero);
            SplashScreenManager.Default.SetWaitFormDescription("10%");
            SplashScreenManager.Default.SetWaitFormCaption("正在加载数据，请稍等...");


            DataTable odt = (DataTable)gridControl.DataSource;
            if (odt == null || odt.Rows.Count == 0)
            {
                SplashScreenManager.Default.SetWaitFormDescription("0%");
                SplashScreenManager.CloseForm(true, 0, this);
                return;
            }
            odt.DefaultView.Sort = "FLogisticsCompany";
            odt = odt.DefaultView.ToTable();
            SplashScreenManager.Default.SetWaitFormDescription("30%");
            ExcelData ExcelA = new ExcelData();
            //将订单数据插入临时表
            ExcelA.SqlCopySave(odt, delexe, strCopy, tablename, rows => { });
            SplashScreenManager.Default.SetWaitFormDescription("50%");
            try
            {
                DataTable dt = MidData.ExecuteDt(strsql1);
                SplashScreenManager.Default.SetWaitFormDescription("70%");
                gridColumn3.Summary.Clear();
                gridColumn2.Summary.Clear();
                MyGridView.GroupSummary.Clear();
                MyGridView.ClearSorting();
                gridControl.DataSource = dt;
                SplashScreenManager.Default.SetWaitFormDescription("90%");
                gridColumn11.OptionsColumn.AllowEdit = false;
                gridColumn9.OptionsColumn.AllowEdit = false;
                gridColumn17.OptionsColumn.AllowEdit = false;
                groupType(cboGroup.Text);
                SplashScreenManager.Default.SetWaitFormDescription("99%");
                chksel.EditValue = false;
                SplashScreenManager.CloseForm(true, 0, this);
            }
            catch (Exception er)
            {
                chksel.EditValue = false;
                SplashScreenManager.CloseForm(true, 0, this);
            }
        }

        //列设置
        private void blbColSet_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (blbiSave.Enabled)
            {
                XtraMessageBox.Show("当前界面处于修改状态,请先保存修改后再试！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            FrmSetCol frm = new FrmSetCol(MyGridView, iUserid);
            frm.ShowDialog();


        }

        private void getProfile()
        {
            getViewProfile();
            string strSql = string.Format(
                    @"
                 SELECT  FRptID ,
                         FUserID ,
                         FPlan ,
                         FKey ,
                         FValue ,
                         FStatus
                         FROM    ICReportProfile
                        WHERE   FRptID='930202' AND FUserID={0} and FPlan='默认方案' ", iUserid);
            DataTable dt = MidData.ExecuteDt(strSql);
            if (dt == null || dt.Rows.Count == 0)
                return;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (dt.Rows[i]["FKey"].ToString().Equals("cboCompany"))
                {
                    cboCompany.Text = dt.Rows[i]["FValue"].ToString();
                }
                else
                if (dt.Rows[i]["FKey"].ToString().Equals("cboType"))
                {
                    cboType.Text = dt.Rows[i]["FValue"].ToString();
                }
                else
                if (dt.Rows[i]["FKey"].ToString().Equals("cboShop"))
                {
                    cboShop.Text = dt.Rows[i]["FValue"].ToString();
                }
                else
                if (dt.Rows[i]["FKey"].ToString().Equals("cboDiff"))
                {
                    cboDiff.Text = dt.Rows[i]["FValue"].ToString();
                }
                else
                if (dt.Rows[i]["FKey"].ToString().Equals("cboBalance"))
                {
                    cboBalance.Text = dt.Rows[i]["FValue"].ToString();
                }
                else
                if (dt.Rows[i]["FKey"].ToString().Equals("cboGroup"))
                {
                    cboGroup.Text = dt.Rows[i]["FValue"].ToString();
                }
                else
                if (dt.Rows[i]["FKey"].ToString().Equals("cboTypeDo"))
                {
                    cboTypeDo.Text = dt.Rows[i]["FValue"].ToString();
                }
                else
                if (dt.Rows[i]["FKey"].ToString().Equals("dedateFrom"))
                {
                    dedateFrom.Text = dt.Rows[i]["FValue"].ToString();
                }
                else
                if (dt.Rows[i]["FKey"].ToString().Equals("deDateTo"))
                {
                    deDateTo.Text = dt.Rows[i]["FValue"].ToString();
                }
                else
                if (dt.Rows[i]["FKey"].ToString().Equals("dePayDateFrom"))
                {
                    dePayDateFrom.Text = dt.Rows[i]["FValue"].ToString();
                }
                else
                if (dt.Rows[i]["FKey"].ToString().Equals("dePayDateTo"))
                {
                    dePayDateTo.Text = dt.Rows[i]["FValue"].ToString();
                }
                else
                if (dt.Rows[i]["FKey"].ToString().Equals("cbPayDate"))
                {
                    cbPayDate.Checked = dt.Rows[i]["FValue"].ToString() == "1";
                }
                else
                if (dt.Rows[i]["FKey"].ToString().Equals("GridHeight"))
                {
                    MyGridView.RowHeight = Convert.ToInt32(dt.Rows[i]["FValue"].ToString());
                }
                else
                if (dt.Rows[i]["FKey"].ToString().Equals("deSendDateFrom"))
                {
                    DateTime sendfrom;
                    DateTime.TryParse(dt.Rows[i]["FValue"].ToString(), out sendfrom);
                    if (sendfrom.Equals(DateTime.MinValue))
                    {
                        deSendDateFrom.Text = DateTime.Now.Date.ToString("yyyy-MM-dd 00:00:00");
                    }
                    else
                    {
                        deSendDateFrom.Text = sendfrom.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                }
                else
                if (dt.Rows[i]["FKey"].ToString().Equals("deSendDateTo"))
                {
                    DateTime sendto;
                    DateTime.TryParse(dt.Rows[i]["FValue"].ToString(), out sendto);
                    if (sendto.Equals(DateTime.MinValue))
                    {
                        deSendDateTo.Text = DateTime.Now.Date.ToString("yyyy-MM-dd 00:00:00");
                    }
                    else
                    {
                        deSendDateTo.Text = sendto.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                }
                else
                if (dt.Rows[i]["FKey"].ToString().Equals("chkSendDate"))
                {
                    chkSendDate.Checked = dt.Rows[i]["FValue"].ToString() == "1";
                }
            }
        }

        private void getViewProfile()
        {
            string strSql = string.Format(
                    @"
                 SELECT  FRptID ,
                         FUserID ,
                         FPlan ,
                         FKey ,
                         FWidth ,
                         FHAlignment,
                         FFieldDisplayOrder
                         FROM    t_UserNetReportProfile
                        WHERE   FRptID='930202' AND FUserID={0} and FPlan='默认方案' order by FFieldDisplayOrder ", iUserid);
            DataTable dt = MidData.ExecuteDt(strSql);
            if (dt == null || dt.Rows.Count == 0)
                return;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string FieldName = dt.Rows[i]["FKey"].ToString();
                GridColumn col = MyGridView.Columns.ColumnByFieldName(FieldName);
                if (col != null)
                {
                    col.VisibleIndex = -1;//先将原来的列索引乱了
                    col.VisibleIndex = Convert.ToInt32(dt.Rows[i]["FFieldDisplayOrder"].ToString());
                    col.AppearanceCell.TextOptions.HAlignment = getHorzAlignment(dt.Rows[i]["FHAlignment"].ToString());
                    col.Width = Convert.ToInt32(dt.Rows[i]["FWidth"].ToString());
                }
            }
        }

        private HorzAlignment getHorzAlignment(string Alignment)
        {
            switch (Alignment)
            {
                case "靠左":
                    return HorzAlignment.Near;
                case "靠右":
                    return HorzAlignment.Far;
                case "居中":
                    return HorzAlignment.Center;
                default:
                    return HorzAlignment.Default;

            }

        }
        private void saveProfile()
        {
            string strKey = string.Empty;
            string StrValue = string.Empty;

            DataTable ndt = new DataTable("LogisticsFeeRpt");
            ndt.Columns.Add("FRptID", Type.GetType("System.String"));
            ndt.Columns.Add("FUserID", Type.GetType("System.Int32"));
            ndt.Columns.Add("FPlan", Type.GetType("System.String"));
            ndt.Columns.Add("FKey", Type.GetType("System.String"));
            ndt.Columns.Add("FValue", Type.GetType("System.String"));
            ndt.Columns.Add("FStatus", Type.GetType("System.Int32"));

            strKey = "cboCompany";
            StrValue = cboCompany.Text;
            setProfileRow(ndt, strKey, StrValue);

            strKey = "cboType";
            StrValue = cboType.Text;
            setProfileRow(ndt, strKey, StrValue);

            strKey = "cboShop";
            StrValue = cboShop.Text;
            setProfileRow(ndt, strKey, StrValue);

            strKey = "cboDiff";
            StrValue = cboDiff.Text;
            setProfileRow(ndt, strKey, StrValue);

            strKey = "cboBalance";
            StrValue = cboBalance.Text;
            setProfileRow(ndt, strKey, StrValue);

            strKey = "cboGroup";
            StrValue = cboGroup.Text;
            setProfileRow(ndt, strKey, StrValue);

            strKey = "cboTypeDo";
            StrValue = cboTypeDo.Text;
            setProfileRow(ndt, strKey, StrValue);

            strKey = "dedateFrom";
            StrValue = dedateFrom.Text;
            setProfileRow(ndt, strKey, StrValue);

            strKey = "deDateTo";
            StrValue = deDateTo.Text;
            setProfileRow(ndt, strKey, StrValue);
            strKey = "dePayDateFrom";
            StrValue = dePayDateFrom.Text;
            setProfileRow(ndt, strKey, StrValue);

            strKey = "dePayDateTo";
            StrValue = dePayDateTo.Text;
            setProfileRow(ndt, strKey, StrValue);

            strKey = "cbPayDate";
            StrValue = cbPayDate.Checked ? "1" : "0";
            setProfileRow(ndt, strKey, StrValue);


            strKey = "deSendDateFrom";
            StrValue = deSendDateFrom.Text;
            setProfileRow(ndt, strKey, StrValue);

            strKey = "deSendDateTo";
            StrValue = deSendDateTo.Text;
            setProfileRow(ndt, strKey, StrValue);

            strKey = "chkSendDate";
            StrValue = chkSendDate.Checked ? "1" : "0";
            setProfileRow(ndt, strKey, StrValue);

            strKey = "GridHeight";
            StrValue = MyGridView.RowHeight.ToString();
            setProfileRow(ndt, strKey, StrValue);

            strKey = @"
                    SELECT    FRptID ,
                              FUserID ,
                              FPlan ,
                              FKey ,
                              FValue ,
                             FStatus INTO #Rpt
                    FROM  ICReportProfile WHERE 1=0 ";

            StrValue = @"#Rpt";

            string strRpt = @"
                            DELETE  t
                            FROM    ICReportProfile t
                                    INNER JOIN #Rpt s ON T.FRptID = s.FRptID
                                                      AND t.FUserID = s.FUserID
                                                      AND t.FPlan = s.FPlan
                                                      AND t.FKey = s.FKey
                             
                            INSERT  INTO ICReportProfile
                                        ( FRptID ,
                                          FUserID ,
                                          FPlan ,
                                           FKey ,
                                           FValue ,
                                           FStatus
                             )
                             SELECT  FRptID ,
                                     FUserID ,
                                     FPlan ,
                                     FKey ,
                                     FValue ,
                                     FStatus
                             FROM    #Rpt";

            ExcelData exceldata = new ExcelData();
            exceldata.SqlCopySave(ndt, strKey, strRpt, StrValue, rows => { });
        }

        private void setProfileRow(DataTable dt, string sname, string stext)
        {
            DataRow dr = dt.NewRow();
            dr["FRptID"] = "930202";
            dr["FUserID"] = iUserid;
            dr["FPlan"] = "默认方案";
            dr["FKey"] = sname;
            dr["FValue"] = stext;
            dr["FStatus"] = 0;

            dt.Rows.Add(dr);
        }
        private void setProfileCol(DataTable dt)
        {

            //获取系统表中的列表属性表
            string strSql = string.Format(@"
                 SELECT  '930202' as FRptID ,{0} as FUserID, '默认方案' as FPlan,name as  FKey, '1' as FValue,0 as FStatus
                 FROM    SYSCOLUMNS
                 WHERE   id = OBJECT_ID('vw_WeborderLogisticsFeeBalance')
                 AND name NOT IN ('Fid','Fstatus', 'FlogisticsToOrder' )  ", iUserid);

            try
            {
                DataTable sdt = MidData.ExecuteDt(strSql);
                for (int i = 0; i < sdt.Rows.Count; i++)
                {
                    for (int j = 1; j < MyGridView.Columns.Count; j++)
                    {
                        if (sdt.Rows[i]["FKey"].ToString().Equals(MyGridView.Columns[j].FieldName))
                        {
                            sdt.Rows[i]["FStatus"] = MyGridView.Columns[sdt.Rows[i]["FKey"].ToString()].VisibleIndex;
                            break;
                        }
                    }
                }
                //获取列的宽度，列的顺序
                dt.Merge(sdt);
            }
            catch (Exception ex1)
            {

                XtraMessageBox.Show(ex1.ToString());
            }
        }


        private void Frm_MainApp_Load(object sender, EventArgs e)
        {
            _NetControl.AcquireLicense();
        }

        private void chksel_CheckedChanged(object sender, EventArgs e)
        {
            if (MyGridView.DataRowCount == 0)
            {
                if (chksel.EditValue.ToString().Equals("True"))
                {
                    XtraMessageBox.Show("没有数据！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    chksel.EditValue = false;
                }
                return;
            }

            gridColumn3.Summary.Clear();
            gridColumn2.Summary.Clear();
            MyGridView.GroupSummary.Clear();
            MyGridView.ClearSorting();
            for (int i = 0; i < MyGridView.DataRowCount; i++)
            {
                MyGridView.SetRowCellValue(i, MyGridView.Columns["Fstatus"], chksel.EditValue);
            }
            groupType(cboGroup.Text);
        }

        private void Frm_MainApp_KeyDown(object sender, KeyEventArgs e)
        {
            kdEBCGLView kv = new kdEBCGLView();
            if (e.KeyCode == Keys.F1)
            {
                kv.showHelp(0x70, 3110113);
            }
        }

        // 设置序列号的值
        private void MyGridView_CustomDrawRowIndicator(object sender, RowIndicatorCustomDrawEventArgs e)
        {
            e.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            if (e.Info.IsTopMost)
            {
                e.Info.DisplayText = "";
            }
            // 设置序列号的值
            if (e.Info.IsRowIndicator && e.RowHandle >= 0)
            {
                e.Info.DisplayText = Convert.ToString(e.RowHandle + 1);
            }
        }


        //操作选中行
        private void updateMyGridView(CommandStatus status, int BabanceType, string sValues)
        {
            kdEBCGLView kv = new kdEBCGLView();
            gridColumn3.Summary.Clear();

            gridColumn2.Summary.Clear();


            MyGridView.GroupSummary.Clear();



            MyGridView.ClearSorting();
            for (int i = 0; i < MyGridView.DataRowCount; i++)
            {
                if ("True" == MyGridView.GetRowCellValue(i, "Fstatus").ToString().Trim())
                {
                    MyGridView.SetRowCellValue(i, MyGridView.Columns["Fstatus"], "False");
                    switch (status)
                    {
                        case CommandStatus.Modified:
                            double FotherCost = Convert.ToDouble(MyGridView.GetRowCellValue(i, "FotherCost").ToString().Trim());
                            double FLogisticsCost = Convert.ToDouble(MyGridView.GetRowCellValue(i, "FLogisticsCost").ToString().Trim());
                            double Amount = FLogisticsCost - FotherCost;
                            string strAmount = Convert.ToString(Amount);
                            MyGridView.SetRowCellValue(i, MyGridView.Columns["FDiffAmount"], strAmount);
                            break;
                        case CommandStatus.Updated:
                            MyGridView.SetRowCellValue(i, MyGridView.Columns["Ftype"], sValues);


                            break;
                        default:
                            break;
                    }
                }
            }
            dockPanel2.Focus();
            MyGridView.PostEditor();
            groupType(cboGroup.Text);


        }

        private void gridControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.C)
            {
                Clipboard.SetDataObject(MyGridView.GetFocusedRowCellValue(MyGridView.FocusedColumn));
                e.Handled = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Frm_MainApp));
            this.gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn2 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn4 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn5 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn6 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn16 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn7 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn10 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn8 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn11 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemSpinEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.gridColumn9 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn12 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn13 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn17 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn15 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn3 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn14 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.bar2 = new DevExpress.XtraBars.Bar();
            this.blbiModify = new DevExpress.XtraBars.BarLargeButtonItem();
            this.blbiSave = new DevExpress.XtraBars.BarLargeButtonItem();
            this.blbiDelete = new DevExpress.XtraBars.BarLargeButtonItem();
            this.blbiBalance = new DevExpress.XtraBars.BarLargeButtonItem();
            this.bblbiLoad = new DevExpress.XtraBars.BarLargeButtonItem();
            this.blbiImport = new DevExpress.XtraBars.BarLargeButtonItem();
            this.blbiExport = new DevExpress.XtraBars.BarLargeButtonItem();
            this.blbColSet = new DevExpress.XtraBars.BarLargeButtonItem();
            this.blbiout = new DevExpress.XtraBars.BarLargeButtonItem();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.dockManager = new DevExpress.XtraBars.Docking.DockManager(this.components);
            this.dockPanel2 = new DevExpress.XtraBars.Docking.DockPanel();
            this.dockPanel2_Container = new DevExpress.XtraBars.Docking.ControlContainer();
            this.chkSendDate = new System.Windows.Forms.CheckBox();
            this.cbPayDate = new System.Windows.Forms.CheckBox();
            this.cboGroup = new DevExpress.XtraEditors.ComboBoxEdit();
            this.cboDiff = new DevExpress.XtraEditors.ComboBoxEdit();
            this.lblGroup = new DevExpress.XtraEditors.LabelControl();
            this.txtOrder = new DevExpress.XtraEditors.TextEdit();
            this.cmdQ = new DevExpress.XtraEditors.SimpleButton();
            this.lblOrder = new DevExpress.XtraEditors.LabelControl();
            this.deSendDateTo = new DevExpress.XtraEditors.DateEdit();
            this.dePayDateTo = new DevExpress.XtraEditors.DateEdit();
            this.deSendDateFrom = new DevExpress.XtraEditors.DateEdit();
            this.dePayDateFrom = new DevExpress.XtraEditors.DateEdit();
            this.deDateTo = new DevExpress.XtraEditors.DateEdit();
            this.dedateFrom = new DevExpress.XtraEditors.DateEdit();
            this.cboBalance = new DevExpress.XtraEditors.ComboBoxEdit();
            this.cboType = new DevExpress.XtraEditors.ComboBoxEdit();
            this.cboShop = new DevExpress.XtraEditors.ComboBoxEdit();
            this.cboCompany = new DevExpress.XtraEditors.ComboBoxEdit();
            this.lblDiff = new DevExpress.XtraEditors.LabelControl();
            this.lblBalance = new DevExpress.XtraEditors.LabelControl();
            this.labelControl4 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
            this.lblType = new DevExpress.XtraEditors.LabelControl();
            this.lblDateTo = new DevExpress.XtraEditors.LabelControl();
            this.labelControl5 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.lblShop = new DevExpress.XtraEditors.LabelControl();
            this.lblDateFrom = new DevExpress.XtraEditors.LabelControl();
            this.lblCompany = new DevExpress.XtraEditors.LabelControl();
            this.dockPanel3 = new DevExpress.XtraBars.Docking.DockPanel();
            this.dockPanel3_Container = new DevExpress.XtraBars.Docking.ControlContainer();
            this.chksel = new DevExpress.XtraEditors.CheckEdit();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.cboTypeDo = new DevExpress.XtraEditors.ComboBoxEdit();
            this.cmbupdate = new DevExpress.XtraEditors.SimpleButton();
            this.barButtonItem2 = new DevExpress.XtraBars.BarButtonItem();
            this.iOpen = new DevExpress.XtraBars.BarButtonItem();
            this.iClose = new DevExpress.XtraBars.BarButtonItem();
            this.iNew = new DevExpress.XtraBars.BarButtonItem();
            this.iSave = new DevExpress.XtraBars.BarButtonItem();
            this.iSaveAs = new DevExpress.XtraBars.BarButtonItem();
            this.iExit = new DevExpress.XtraBars.BarButtonItem();
            this.iAbout = new DevExpress.XtraBars.BarButtonItem();
            this.gridControl = new DevExpress.XtraGrid.GridControl();
            this.MyGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.repositoryItemCheckEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.repositoryItemCheckEdit3 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.repositoryItemCheckEdit4 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.dockPanel1 = new DevExpress.XtraBars.Docking.DockPanel();
            this.panelContainer1 = new DevExpress.XtraBars.Docking.DockPanel();
            this.dockPanel1_Container = new DevExpress.XtraBars.Docking.ControlContainer();
            this.defaultLookAndFeel = new DevExpress.LookAndFeel.DefaultLookAndFeel(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dockManager)).BeginInit();
            this.dockPanel2.SuspendLayout();
            this.dockPanel2_Container.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cboGroup.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboDiff.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtOrder.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.deSendDateTo.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.deSendDateTo.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dePayDateTo.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dePayDateTo.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.deSendDateFrom.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.deSendDateFrom.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dePayDateFrom.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dePayDateFrom.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.deDateTo.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.deDateTo.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dedateFrom.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dedateFrom.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboBalance.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboShop.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboCompany.Properties)).BeginInit();
            this.dockPanel3.SuspendLayout();
            this.dockPanel3_Container.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chksel.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboTypeDo.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.MyGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit4)).BeginInit();
            this.SuspendLayout();
            // 
            // gridColumn1
            // 
            this.gridColumn1.AppearanceHeader.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gridColumn1.AppearanceHeader.Options.UseFont = true;
            this.gridColumn1.AppearanceHeader.Options.UseTextOptions = true;
            this.gridColumn1.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumn1.Caption = "序号";
            this.gridColumn1.FieldName = "Fstatus";
            this.gridColumn1.Fixed = DevExpress.XtraGrid.Columns.FixedStyle.Left;
            this.gridColumn1.Name = "gridColumn1";
            this.gridColumn1.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
            this.gridColumn1.OptionsColumn.AllowSize = false;
            this.gridColumn1.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.gridColumn1.OptionsColumn.FixedWidth = true;
            this.gridColumn1.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowOnlyInEditor;
            this.gridColumn1.Visible = true;
            this.gridColumn1.VisibleIndex = 0;
            this.gridColumn1.Width = 62;
            // 
            // gridColumn2
            // 
            this.gridColumn2.AppearanceHeader.Options.UseTextOptions = true;
            this.gridColumn2.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumn2.Caption = "物流公司";
            this.gridColumn2.FieldName = "FLogisticsCompany";
            this.gridColumn2.Name = "gridColumn2";
            this.gridColumn2.OptionsColumn.AllowEdit = false;
            this.gridColumn2.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Count, "FLogisticsCompany", "总计：物流公司（数量={0}）")});
            this.gridColumn2.Visible = true;
            this.gridColumn2.VisibleIndex = 2;
            this.gridColumn2.Width = 150;
            // 
            // gridColumn4
            // 
            this.gridColumn4.AppearanceHeader.Options.UseTextOptions = true;
            this.gridColumn4.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumn4.Caption = "订单日期";
            this.gridColumn4.DisplayFormat.FormatString = "yyyy-MM-dd HH:mm:ss";
            this.gridColumn4.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.gridColumn4.FieldName = "FSiteOrderDate";
            this.gridColumn4.Name = "gridColumn4";
            this.gridColumn4.OptionsColumn.AllowEdit = false;
            this.gridColumn4.Visible = true;
            this.gridColumn4.VisibleIndex = 3;
            this.gridColumn4.Width = 150;
            // 
            // gridColumn5
            // 
            this.gridColumn5.AppearanceHeader.Options.UseTextOptions = true;
            this.gridColumn5.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumn5.Caption = "网上订单号";
            this.gridColumn5.FieldName = "FSiteOrderID";
            this.gridColumn5.Name = "gridColumn5";
            this.gridColumn5.OptionsColumn.AllowEdit = false;
            this.gridColumn5.Visible = true;
            this.gridColumn5.VisibleIndex = 4;
            this.gridColumn5.Width = 130;
            // 
            // gridColumn6
            // 
            this.gridColumn6.AppearanceHeader.Options.UseTextOptions = true;
            this.gridColumn6.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumn6.Caption = "本地订单号";
            this.gridColumn6.FieldName = "FOrderID";
            this.gridColumn6.Name = "gridColumn6";
            this.gridColumn6.OptionsColumn.AllowEdit = false;
            this.gridColumn6.Visible = true;
            this.gridColumn6.VisibleIndex = 5;
            this.gridColumn6.Width = 100;
            // 
            // gridColumn16
            // 
            this.gridColumn16.AppearanceHeader.Options.UseTextOptions = true;
            this.gridColumn16.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumn16.Caption = "收货地址";
            this.gridColumn16.FieldName = "FArea";
            this.gridColumn16.Name = "gridColumn16";
            this.gridColumn16.OptionsColumn.AllowEdit = false;
            this.gridColumn16.Visible = true;
            this.gridColumn16.VisibleIndex = 16;
            this.gridColumn16.Width = 100;
            // 
            // gridColumn7
            // 
            this.gridColumn7.AppearanceHeader.Options.UseTextOptions = true;
            this.gridColumn7.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumn7.Caption = "物流单号";
            this.gridColumn7.FieldName = "FLogisticsOrder";
            this.gridColumn7.Name = "gridColumn7";
            this.gridColumn7.OptionsColumn.AllowEdit = false;
            this.gridColumn7.Visible = true;
            this.gridColumn7.VisibleIndex = 6;
            this.gridColumn7.Width = 100;
            // 
            // gridColumn10
            // 
            this.gridColumn10.AppearanceHeader.Options.UseTextOptions = true;
            this.gridColumn10.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumn10.Caption = "系统重量";
            this.gridColumn10.DisplayFormat.FormatString = "f3";
            this.gridColumn10.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.gridColumn10.FieldName = "FWeight";
            this.gridColumn10.Name = "gridColumn10";
            this.gridColumn10.OptionsColumn.AllowEdit = false;
            this.gridColumn10.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "FWeight", "{0:f3}")});
            this.gridColumn10.Visible = true;
            this.gridColumn10.VisibleIndex = 9;
            this.gridColumn10.Width = 100;
            // 
            // gridColumn8
            // 
            this.gridColumn8.AppearanceHeader.Options.UseTextOptions = true;
            this.gridColumn8.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumn8.Caption = "系统金额";
            this.gridColumn8.DisplayFormat.FormatString = "f2";
            this.gridColumn8.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.gridColumn8.FieldName = "FLogisticsCost";
            this.gridColumn8.Name = "gridColumn8";
            this.gridColumn8.OptionsColumn.AllowEdit = false;
            this.gridColumn8.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "FLogisticsCost", "{0:c2}")});
            this.gridColumn8.Visible = true;
            this.gridColumn8.VisibleIndex = 7;
            this.gridColumn8.Width = 100;
            // 
            // gridColumn11
            // 
            this.gridColumn11.AppearanceHeader.Options.UseTextOptions = true;
            this.gridColumn11.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumn11.Caption = "物流公司重量";
            this.gridColumn11.ColumnEdit = this.repositoryItemSpinEdit2;
            this.gridColumn11.DisplayFormat.FormatString = "f3";
            this.gridColumn11.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.gridColumn11.FieldName = "FotherWeight";
            this.gridColumn11.Name = "gridColumn11";
            this.gridColumn11.OptionsColumn.AllowEdit = false;
            this.gridColumn11.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "FotherWeight", "{0:f3}")});
            this.gridColumn11.Visible = true;
            this.gridColumn11.VisibleIndex = 10;
            this.gridColumn11.Width = 100;
            // 
            // repositoryItemSpinEdit2
            // 
            this.repositoryItemSpinEdit2.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemSpinEdit2.Name = "repositoryItemSpinEdit2";
            // 
            // gridColumn9
            // 
            this.gridColumn9.AppearanceHeader.Options.UseTextOptions = true;
            this.gridColumn9.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumn9.Caption = "物流公司金额";
            this.gridColumn9.ColumnEdit = this.repositoryItemSpinEdit2;
            this.gridColumn9.DisplayFormat.FormatString = "f2";
            this.gridColumn9.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.gridColumn9.FieldName = "FotherCost";
            this.gridColumn9.Name = "gridColumn9";
            this.gridColumn9.OptionsColumn.AllowEdit = false;
            this.gridColumn9.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "FotherCost", "{0:c2}")});
            this.gridColumn9.Visible = true;
            this.gridColumn9.VisibleIndex = 8;
            this.gridColumn9.Width = 100;
            // 
            // gridColumn12
            // 
            this.gridColumn12.AppearanceHeader.Options.UseTextOptions = true;
            this.gridColumn12.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumn12.Caption = "差异";
            this.gridColumn12.DisplayFormat.FormatString = "f2";
            this.gridColumn12.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.gridColumn12.FieldName = "FDiffAmount";
            this.gridColumn12.Name = "gridColumn12";
            this.gridColumn12.OptionsColumn.AllowEdit = false;
            this.gridColumn12.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "FDiffAmount", "{0:c2}")});
            this.gridColumn12.Visible = true;
            this.gridColumn12.VisibleIndex = 11;
            this.gridColumn12.Width = 100;
            // 
            // gridColumn13
            // 
            this.gridColumn13.AppearanceHeader.Options.UseTextOptions = true;
            this.gridColumn13.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumn13.Caption = "差异类型";
            this.gridColumn13.FieldName = "FtypeName";
            this.gridColumn13.Name = "gridColumn13";
            this.gridColumn13.OptionsColumn.AllowEdit = false;
            this.gridColumn13.Visible = true;
            this.gridColumn13.VisibleIndex = 12;
            this.gridColumn13.Width = 100;
            // 
            // gridColumn17
            // 
            this.gridColumn17.AppearanceHeader.Options.UseTextOptions = true;
            this.gridColumn17.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumn17.Caption = "备注";
            this.gridColumn17.FieldName = "Fnotice";
            this.gridColumn17.Name = "gridColumn17";
            this.gridColumn17.OptionsColumn.AllowEdit = false;
            this.gridColumn17.Visible = true;
            this.gridColumn17.VisibleIndex = 14;
            this.gridColumn17.Width = 100;
            // 
            // gridColumn15
            // 
            this.gridColumn15.AppearanceHeader.Options.UseTextOptions = true;
            this.gridColumn15.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumn15.Caption = "对账";
            this.gridColumn15.FieldName = "FLogisticsbalance";
            this.gridColumn15.Name = "gridColumn15";
            this.gridColumn15.OptionsColumn.AllowEdit = false;
            this.gridColumn15.Visible = true;
            this.gridColumn15.VisibleIndex = 15;
            this.gridColumn15.Width = 100;
            // 
            // gridColumn3
            // 
            this.gridColumn3.AppearanceHeader.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gridColumn3.AppearanceHeader.Options.UseFont = true;
            this.gridColumn3.AppearanceHeader.Options.UseTextOptions = true;
            this.gridColumn3.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumn3.Caption = "网店名称";
            this.gridColumn3.FieldName = "FWebshopName";
            this.gridColumn3.Name = "gridColumn3";
            this.gridColumn3.OptionsColumn.AllowEdit = false;
            this.gridColumn3.Visible = true;
            this.gridColumn3.VisibleIndex = 1;
            this.gridColumn3.Width = 150;
            // 
            // gridColumn14
            // 
            this.gridColumn14.AppearanceHeader.Options.UseTextOptions = true;
            this.gridColumn14.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumn14.Caption = "差异处理标准";
            this.gridColumn14.FieldName = "Ftype";
            this.gridColumn14.Name = "gridColumn14";
            this.gridColumn14.OptionsColumn.AllowEdit = false;
            this.gridColumn14.Visible = true;
            this.gridColumn14.VisibleIndex = 13;
            this.gridColumn14.Width = 100;
            // 
            // barManager
            // 
            this.barManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.bar2});
            this.barManager.DockControls.Add(this.barDockControlTop);
            this.barManager.DockControls.Add(this.barDockControlBottom);
            this.barManager.DockControls.Add(this.barDockControlLeft);
            this.barManager.DockControls.Add(this.barDockControlRight);
            this.barManager.DockManager = this.dockManager;
            this.barManager.Form = this;
            this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.barButtonItem2,
            this.iOpen,
            this.iClose,
            this.iNew,
            this.iSave,
            this.iSaveAs,
            this.iExit,
            this.iAbout,
            this.blbiModify,
            this.blbiSave,
            this.blbiDelete,
            this.blbiBalance,
            this.bblbiLoad,
            this.blbiImport,
            this.blbiExport,
            this.blbiout,
            this.blbColSet});
            this.barManager.MainMenu = this.bar2;
            this.barManager.MaxItemId = 22;
            // 
            // bar2
            // 
            this.bar2.BarName = "Main menu";
            this.bar2.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Top;
            this.bar2.DockCol = 0;
            this.bar2.DockRow = 0;
            this.bar2.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar2.FloatLocation = new System.Drawing.Point(340, 143);
            this.bar2.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.blbiModify, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.blbiSave, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.blbiDelete, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.blbiBalance, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph),
            new DevExpress.XtraBars.LinkPersistInfo(this.bblbiLoad),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.blbiImport, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.blbiExport, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.blbColSet, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.blbiout, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph)});
            this.bar2.OptionsBar.AllowQuickCustomization = false;
            this.bar2.OptionsBar.DrawBorder = false;
            this.bar2.OptionsBar.DrawDragBorder = false;
            this.bar2.OptionsBar.MultiLine = true;
            this.bar2.OptionsBar.UseWholeRow = true;
            this.bar2.Text = "Main menu";
            // 
            // blbiModify
            // 
            this.blbiModify.Caption = "修改";
            this.blbiModify.Glyph = ((System.Drawing.Image)(resources.GetObject("blbiModify.Glyph")));
            this.blbiModify.Id = 12;
            this.blbiModify.Name = "blbiModify";
            this.blbiModify.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.blbiModify_ItemClick);
            // 
            // blbiSave
            // 
            this.blbiSave.Caption = "保存";
            this.blbiSave.Enabled = false;
            this.blbiSave.Glyph = ((System.Drawing.Image)(resources.GetObject("blbiSave.Glyph")));
            this.blbiSave.Id = 13;
            this.blbiSave.Name = "blbiSave";
            this.blbiSave.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.blbiSave_ItemClick);
            // 
            // blbiDelete
            // 
            this.blbiDelete.Caption = "删除";
            this.blbiDelete.Glyph = ((System.Drawing.Image)(resources.GetObject("blbiDelete.Glyph")));
            this.blbiDelete.Id = 14;
            this.blbiDelete.Name = "blbiDelete";
            this.blbiDelete.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.blbiDelete_ItemClick);
            // 
            // blbiBalance
            // 
            this.blbiBalance.Caption = "对账";
            this.blbiBalance.Glyph = ((System.Drawing.Image)(resources.GetObject("blbiBalance.Glyph")));
            this.blbiBalance.Id = 15;
            this.blbiBalance.Name = "blbiBalance";
            this.blbiBalance.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.blbiBalance_ItemClick);
            // 
            // bblbiLoad
            // 
            this.bblbiLoad.Caption = "模板下载";
            this.bblbiLoad.Glyph = ((System.Drawing.Image)(resources.GetObject("bblbiLoad.Glyph")));
            this.bblbiLoad.Id = 16;
            this.bblbiLoad.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("bblbiLoad.LargeGlyph")));
            this.bblbiLoad.Name = "bblbiLoad";
            this.bblbiLoad.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bblbiLoad_ItemClick);
            // 
            // blbiImport
            // 
            this.blbiImport.Caption = "导入";
            this.blbiImport.Glyph = ((System.Drawing.Image)(resources.GetObject("blbiImport.Glyph")));
            this.blbiImport.Id = 17;
            this.blbiImport.Name = "blbiImport";
            this.blbiImport.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.blbiImport_ItemClick);
            // 
            // blbiExport
            // 
            this.blbiExport.Caption = "导出";
            this.blbiExport.Glyph = ((System.Drawing.Image)(resources.GetObject("blbiExport.Glyph")));
            this.blbiExport.Id = 18;
            this.blbiExport.Name = "blbiExport";
            this.blbiExport.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.blbiExport_ItemClick);
            // 
            // blbColSet
            // 
            this.blbColSet.Caption = "列设置";
            this.blbColSet.Glyph = ((System.Drawing.Image)(resources.GetObject("blbColSet.Glyph")));
            this.blbColSet.Id = 21;
            this.blbColSet.Name = "blbColSet";
            this.blbColSet.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.blbColSet_ItemClick);
            // 
            // blbiout
            // 
            this.blbiout.Caption = "退出";
            this.blbiout.Glyph = ((System.Drawing.Image)(resources.GetObject("blbiout.Glyph")));
            this.blbiout.Id = 20;
            this.blbiout.Name = "blbiout";
            this.blbiout.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.blbiout_ItemClick);
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Size = new System.Drawing.Size(940, 44);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 591);
            this.barDockControlBottom.Size = new System.Drawing.Size(940, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 44);
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 547);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(940, 44);
            this.barDockControlRight.Size = new System.Drawing.Size(0, 547);
            // 
            // dockManager
            // 
            this.dockManager.Form = this;
            this.dockManager.MenuManager = this.barManager;
            this.dockManager.RootPanels.AddRange(new DevExpress.XtraBars.Docking.DockPanel[] {
            this.dockPanel2,
            this.dockPanel3});
            this.dockManager.TopZIndexControls.AddRange(new string[] {
            "DevExpress.XtraBars.BarDockControl",
            "DevExpress.XtraBars.StandaloneBarDockControl",
            "System.Windows.Forms.StatusBar",
            "System.Windows.Forms.MenuStrip",
            "System.Windows.Forms.StatusStrip",
            "DevExpress.XtraBars.Ribbon.RibbonStatusBar",
            "DevExpress.XtraBars.Ribbon.RibbonControl"});
            // 
            // dockPanel2
            // 
            this.dockPanel2.Controls.Add(this.dockPanel2_Container);
            this.dockPanel2.Dock = DevExpress.XtraBars.Docking.DockingStyle.Top;
            this.dockPanel2.FloatSize = new System.Drawing.Size(284, 262);
            this.dockPanel2.FloatVertical = true;
            this.dockPanel2.ID = new System.Guid("ffc6494b-bcb8-4a8f-b6ef-54e176ed8104");
            this.dockPanel2.Location = new System.Drawing.Point(0, 44);
            this.dockPanel2.Name = "dockPanel2";
            this.dockPanel2.Options.AllowDockBottom = false;
            this.dockPanel2.Options.AllowDockFill = false;
            this.dockPanel2.Options.AllowDockLeft = false;
            this.dockPanel2.Options.AllowDockRight = false;
            this.dockPanel2.Options.AllowFloating = false;
            this.dockPanel2.Options.FloatOnDblClick = false;
            this.dockPanel2.Options.ShowAutoHideButton = false;
            this.dockPanel2.Options.ShowCloseButton = false;
            this.dockPanel2.Options.ShowMaximizeButton = false;
            this.dockPanel2.OriginalSize = new System.Drawing.Size(379, 153);
            this.dockPanel2.Size = new System.Drawing.Size(940, 153);
            this.dockPanel2.Click += new System.EventHandler(this.dockPanel2_Click);
            // 
            // dockPanel2_Container
            // 
            this.dockPanel2_Container.Controls.Add(this.chkSendDate);
            this.dockPanel2_Container.Controls.Add(this.cbPayDate);
            this.dockPanel2_Container.Controls.Add(this.cboGroup);
            this.dockPanel2_Container.Controls.Add(this.cboDiff);
            this.dockPanel2_Container.Controls.Add(this.lblGroup);
            this.dockPanel2_Container.Controls.Add(this.txtOrder);
            this.dockPanel2_Container.Controls.Add(this.cmdQ);
            this.dockPanel2_Container.Controls.Add(this.lblOrder);
            this.dockPanel2_Container.Controls.Add(this.deSendDateTo);
            this.dockPanel2_Container.Controls.Add(this.dePayDateTo);
            this.dockPanel2_Container.Controls.Add(this.deSendDateFrom);
            this.dockPanel2_Container.Controls.Add(this.dePayDateFrom);
            this.dockPanel2_Container.Controls.Add(this.deDateTo);
            this.dockPanel2_Container.Controls.Add(this.dedateFrom);
            this.dockPanel2_Container.Controls.Add(this.cboBalance);
            this.dockPanel2_Container.Controls.Add(this.cboType);
            this.dockPanel2_Container.Controls.Add(this.cboShop);
            this.dockPanel2_Container.Controls.Add(this.cboCompany);
            this.dockPanel2_Container.Controls.Add(this.lblDiff);
            this.dockPanel2_Container.Controls.Add(this.lblBalance);
            this.dockPanel2_Container.Controls.Add(this.labelControl4);
            this.dockPanel2_Container.Controls.Add(this.labelControl3);
            this.dockPanel2_Container.Controls.Add(this.lblType);
            this.dockPanel2_Container.Controls.Add(this.lblDateTo);
            this.dockPanel2_Container.Controls.Add(this.labelControl5);
            this.dockPanel2_Container.Controls.Add(this.labelControl2);
            this.dockPanel2_Container.Controls.Add(this.lblShop);
            this.dockPanel2_Container.Controls.Add(this.lblDateFrom);
            this.dockPanel2_Container.Controls.Add(this.lblCompany);
            this.dockPanel2_Container.Location = new System.Drawing.Point(4, 25);
            this.dockPanel2_Container.Name = "dockPanel2_Container";
            this.dockPanel2_Container.Size = new System.Drawing.Size(932, 124);
            this.dockPanel2_Container.TabIndex = 0;
            // 
            // chkSendDate
            // 
            this.chkSendDate.AutoSize = true;
            this.chkSendDate.Location = new System.Drawing.Point(16, 66);
            this.chkSendDate.Name = "chkSendDate";
            this.chkSendDate.Size = new System.Drawing.Size(15, 14);
            this.chkSendDate.TabIndex = 15;
            this.chkSendDate.UseVisualStyleBackColor = true;
            // 
            // cbPayDate
            // 
            this.cbPayDate.AutoSize = true;
            this.cbPayDate.BackColor = System.Drawing.Color.Transparent;
            this.cbPayDate.Location = new System.Drawing.Point(16, 34);
            this.cbPayDate.Name = "cbPayDate";
            this.cbPayDate.Size = new System.Drawing.Size(15, 14);
            this.cbPayDate.TabIndex = 7;
            this.cbPayDate.UseVisualStyleBackColor = false;
            // 
            // cboGroup
            // 
            this.cboGroup.Location = new System.Drawing.Point(688, 32);
            this.cboGroup.Name = "cboGroup";
            this.cboGroup.Properties.Appearance.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboGroup.Properties.Appearance.Options.UseFont = true;
            this.cboGroup.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboGroup.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cboGroup.Size = new System.Drawing.Size(115, 18);
            this.cboGroup.TabIndex = 14;
            this.cboGroup.SelectedIndexChanged += new System.EventHandler(this.cboGroup_SelectedIndexChanged);
            // 
            // cboDiff
            // 
            this.cboDiff.Location = new System.Drawing.Point(688, 66);
            this.cboDiff.Name = "cboDiff";
            this.cboDiff.Properties.Appearance.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboDiff.Properties.Appearance.Options.UseFont = true;
            this.cboDiff.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboDiff.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cboDiff.Size = new System.Drawing.Size(115, 18);
            this.cboDiff.TabIndex = 22;
            this.cboDiff.SelectedIndexChanged += new System.EventHandler(this.cboDiff_SelectedIndexChanged);
            // 
            // lblGroup
            // 
            this.lblGroup.Appearance.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblGroup.Location = new System.Drawing.Point(626, 35);
            this.lblGroup.Name = "lblGroup";
            this.lblGroup.Size = new System.Drawing.Size(48, 12);
            this.lblGroup.TabIndex = 13;
            this.lblGroup.Text = "汇总方式";
            // 
            // txtOrder
            // 
            this.txtOrder.Location = new System.Drawing.Point(94, 94);
            this.txtOrder.MenuManager = this.barManager;
            this.txtOrder.Name = "txtOrder";
            this.txtOrder.Properties.Appearance.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtOrder.Properties.Appearance.Options.UseFont = true;
            this.txtOrder.Size = new System.Drawing.Size(146, 18);
            this.txtOrder.TabIndex = 24;
            this.txtOrder.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtOrder_KeyDown);
            // 
            // cmdQ
            // 
            this.cmdQ.Appearance.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdQ.Appearance.Options.UseFont = true;
            this.cmdQ.Location = new System.Drawing.Point(265, 94);
            this.cmdQ.Name = "cmdQ";
            this.cmdQ.Size = new System.Drawing.Size(68, 18);
            this.cmdQ.TabIndex = 25;
            this.cmdQ.Text = "查询";
            this.cmdQ.Click += new System.EventHandler(this.cmdQ_Click);
            // 
            // lblOrder
            // 
            this.lblOrder.Appearance.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblOrder.Location = new System.Drawing.Point(8, 97);
            this.lblOrder.Name = "lblOrder";
            this.lblOrder.Size = new System.Drawing.Size(72, 12);
            this.lblOrder.TabIndex = 23;
            this.lblOrder.Text = "扫描物流单号";
            // 
            // deSendDateTo
            // 
            this.deSendDateTo.EditValue = new System.DateTime(0L);
            this.deSendDateTo.Location = new System.Drawing.Point(265, 64);
            this.deSendDateTo.Name = "deSendDateTo";
            this.deSendDateTo.Properties.Appearance.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.deSendDateTo.Properties.Appearance.Options.UseFont = true;
            this.deSendDateTo.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.deSendDateTo.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.deSendDateTo.Properties.CalendarTimeProperties.CloseUpKey = new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.F4);
            this.deSendDateTo.Properties.CalendarTimeProperties.PopupBorderStyle = DevExpress.XtraEditors.Controls.PopupBorderStyles.Default;
            this.deSendDateTo.Size = new System.Drawing.Size(137, 18);
            this.deSendDateTo.TabIndex = 18;
            // 
            // dePayDateTo
            // 
            this.dePayDateTo.EditValue = new System.DateTime(0L);
            this.dePayDateTo.Location = new System.Drawing.Point(265, 32);
            this.dePayDateTo.Name = "dePayDateTo";
            this.dePayDateTo.Properties.Appearance.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dePayDateTo.Properties.Appearance.Options.UseFont = true;
            this.dePayDateTo.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dePayDateTo.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dePayDateTo.Properties.CalendarTimeProperties.CloseUpKey = new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.F4);
            this.dePayDateTo.Properties.CalendarTimeProperties.PopupBorderStyle = DevExpress.XtraEditors.Controls.PopupBorderStyles.Default;
            this.dePayDateTo.Size = new System.Drawing.Size(137, 18);
            this.dePayDateTo.TabIndex = 10;
            // 
            // deSendDateFrom
            // 
            this.deSendDateFrom.EditValue = new System.DateTime(0L);
            this.deSendDateFrom.Location = new System.Drawing.Point(94, 64);
            this.deSendDateFrom.Name = "deSendDateFrom";
            this.deSendDateFrom.Properties.Appearance.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.deSendDateFrom.Properties.Appearance.Options.UseFont = true;
            this.deSendDateFrom.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.deSendDateFrom.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.deSendDateFrom.Properties.CalendarTimeProperties.CloseUpKey = new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.F4);
            this.deSendDateFrom.Properties.CalendarTimeProperties.PopupBorderStyle = DevExpress.XtraEditors.Controls.PopupBorderStyles.Default;
            this.deSendDateFrom.Size = new System.Drawing.Size(146, 18);
            this.deSendDateFrom.TabIndex = 17;
            // 
            // dePayDateFrom
            // 
            this.dePayDateFrom.EditValue = new System.DateTime(0L);
            this.dePayDateFrom.Location = new System.Drawing.Point(94, 32);
            this.dePayDateFrom.Name = "dePayDateFrom";
            this.dePayDateFrom.Properties.Appearance.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dePayDateFrom.Properties.Appearance.Options.UseFont = true;
            this.dePayDateFrom.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dePayDateFrom.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dePayDateFrom.Properties.CalendarTimeProperties.CloseUpKey = new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.F4);
            this.dePayDateFrom.Properties.CalendarTimeProperties.PopupBorderStyle = DevExpress.XtraEditors.Controls.PopupBorderStyles.Default;
            this.dePayDateFrom.Size = new System.Drawing.Size(146, 18);
            this.dePayDateFrom.TabIndex = 9;
            // 
            // deDateTo
            // 
            this.deDateTo.EditValue = new System.DateTime(0L);
            this.deDateTo.Location = new System.Drawing.Point(265, 3);
            this.deDateTo.Name = "deDateTo";
            this.deDateTo.Properties.Appearance.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.deDateTo.Properties.Appearance.Options.UseFont = true;
            this.deDateTo.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.deDateTo.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.deDateTo.Properties.CalendarTimeProperties.CloseUpKey = new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.F4);
            this.deDateTo.Properties.CalendarTimeProperties.PopupBorderStyle = DevExpress.XtraEditors.Controls.PopupBorderStyles.Default;
            this.deDateTo.Size = new System.Drawing.Size(137, 18);
            this.deDateTo.TabIndex = 2;
            // 
            // dedateFrom
            // 
            this.dedateFrom.EditValue = new System.DateTime(0L);
            this.dedateFrom.Location = new System.Drawing.Point(94, 3);
            this.dedateFrom.MenuManager = this.barManager;
            this.dedateFrom.Name = "dedateFrom";
            this.dedateFrom.Properties.Appearance.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dedateFrom.Properties.Appearance.Options.UseFont = true;
            this.dedateFrom.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dedateFrom.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dedateFrom.Properties.CalendarTimeProperties.CloseUpKey = new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.F4);
            this.dedateFrom.Properties.CalendarTimeProperties.PopupBorderStyle = DevExpress.XtraEditors.Controls.PopupBorderStyles.Default;
            this.dedateFrom.Size = new System.Drawing.Size(146, 18);
            this.dedateFrom.TabIndex = 1;
            // 
            // cboBalance
            // 
            this.cboBalance.Location = new System.Drawing.Point(491, 66);
            this.cboBalance.Name = "cboBalance";
            this.cboBalance.Properties.Appearance.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboBalance.Properties.Appearance.Options.UseFont = true;
            this.cboBalance.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboBalance.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cboBalance.Size = new System.Drawing.Size(115, 18);
            this.cboBalance.TabIndex = 20;
            // 
            // cboType
            // 
            this.cboType.Enabled = false;
            this.cboType.Location = new System.Drawing.Point(491, 32);
            this.cboType.Name = "cboType";
            this.cboType.Properties.Appearance.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboType.Properties.Appearance.Options.UseFont = true;
            this.cboType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboType.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cboType.Size = new System.Drawing.Size(115, 18);
            this.cboType.TabIndex = 12;
            // 
            // cboShop
            // 
            this.cboShop.Location = new System.Drawing.Point(688, 0);
            this.cboShop.Name = "cboShop";
            this.cboShop.Properties.Appearance.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboShop.Properties.Appearance.Options.UseFont = true;
            this.cboShop.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboShop.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cboShop.Size = new System.Drawing.Size(115, 18);
            this.cboShop.TabIndex = 6;
            // 
            // cboCompany
            // 
            this.cboCompany.Location = new System.Drawing.Point(491, 0);
            this.cboCompany.MenuManager = this.barManager;
            this.cboCompany.Name = "cboCompany";
            this.cboCompany.Properties.Appearance.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboCompany.Properties.Appearance.Options.UseFont = true;
            this.cboCompany.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboCompany.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cboCompany.Size = new System.Drawing.Size(115, 18);
            this.cboCompany.TabIndex = 4;
            // 
            // lblDiff
            // 
            this.lblDiff.Appearance.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDiff.Location = new System.Drawing.Point(626, 69);
            this.lblDiff.Name = "lblDiff";
            this.lblDiff.Size = new System.Drawing.Size(48, 12);
            this.lblDiff.TabIndex = 21;
            this.lblDiff.Text = "是否差异";
            // 
            // lblBalance
            // 
            this.lblBalance.Appearance.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblBalance.Location = new System.Drawing.Point(429, 69);
            this.lblBalance.Name = "lblBalance";
            this.lblBalance.Size = new System.Drawing.Size(48, 12);
            this.lblBalance.TabIndex = 19;
            this.lblBalance.Text = "是否对账";
            // 
            // labelControl4
            // 
            this.labelControl4.Appearance.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelControl4.Location = new System.Drawing.Point(246, 67);
            this.labelControl4.Name = "labelControl4";
            this.labelControl4.Size = new System.Drawing.Size(12, 12);
            this.labelControl4.TabIndex = 0;
            this.labelControl4.Text = "至";
            // 
            // labelControl3
            // 
            this.labelControl3.Appearance.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelControl3.Location = new System.Drawing.Point(246, 35);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Size = new System.Drawing.Size(12, 12);
            this.labelControl3.TabIndex = 0;
            this.labelControl3.Text = "至";
            // 
            // lblType
            // 
            this.lblType.Appearance.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblType.Location = new System.Drawing.Point(429, 35);
            this.lblType.Name = "lblType";
            this.lblType.Size = new System.Drawing.Size(48, 12);
            this.lblType.TabIndex = 11;
            this.lblType.Text = "差异类型";
            // 
            // lblDateTo
            // 
            this.lblDateTo.Appearance.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDateTo.Location = new System.Drawing.Point(246, 6);
            this.lblDateTo.Name = "lblDateTo";
            this.lblDateTo.Size = new System.Drawing.Size(12, 12);
            this.lblDateTo.TabIndex = 0;
            this.lblDateTo.Text = "至";
            // 
            // labelControl5
            // 
            this.labelControl5.Appearance.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelControl5.Location = new System.Drawing.Point(32, 66);
            this.labelControl5.Name = "labelControl5";
            this.labelControl5.Size = new System.Drawing.Size(48, 12);
            this.labelControl5.TabIndex = 16;
            this.labelControl5.Text = "出库日期";
            // 
            // labelControl2
            // 
            this.labelControl2.Appearance.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelControl2.Location = new System.Drawing.Point(32, 35);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(48, 12);
            this.labelControl2.TabIndex = 8;
            this.labelControl2.Text = "付款日期";
            // 
            // lblShop
            // 
            this.lblShop.Appearance.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblShop.Location = new System.Drawing.Point(626, 3);
            this.lblShop.Name = "lblShop";
            this.lblShop.Size = new System.Drawing.Size(48, 12);
            this.lblShop.TabIndex = 5;
            this.lblShop.Text = "网店名称";
            // 
            // lblDateFrom
            // 
            this.lblDateFrom.Appearance.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDateFrom.Location = new System.Drawing.Point(32, 6);
            this.lblDateFrom.Name = "lblDateFrom";
            this.lblDateFrom.Size = new System.Drawing.Size(48, 12);
            this.lblDateFrom.TabIndex = 0;
            this.lblDateFrom.Text = "订单日期";
            // 
            // lblCompany
            // 
            this.lblCompany.Appearance.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCompany.Location = new System.Drawing.Point(429, 3);
            this.lblCompany.Name = "lblCompany";
            this.lblCompany.Size = new System.Drawing.Size(48, 12);
            this.lblCompany.TabIndex = 3;
            this.lblCompany.Text = "物流公司";
            // 
            // dockPanel3
            // 
            this.dockPanel3.Controls.Add(this.dockPanel3_Container);
            this.dockPanel3.Dock = DevExpress.XtraBars.Docking.DockingStyle.Top;
            this.dockPanel3.FloatSize = new System.Drawing.Size(284, 262);
            this.dockPanel3.FloatVertical = true;
            this.dockPanel3.ID = new System.Guid("a6e4fa23-7e3b-40e8-aac1-659f154ecf9c");
            this.dockPanel3.Location = new System.Drawing.Point(0, 197);
            this.dockPanel3.Name = "dockPanel3";
            this.dockPanel3.Options.AllowDockAsTabbedDocument = false;
            this.dockPanel3.Options.AllowDockBottom = false;
            this.dockPanel3.Options.AllowDockFill = false;
            this.dockPanel3.Options.AllowDockLeft = false;
            this.dockPanel3.Options.AllowDockRight = false;
            this.dockPanel3.Options.AllowFloating = false;
            this.dockPanel3.Options.FloatOnDblClick = false;
            this.dockPanel3.Options.ShowAutoHideButton = false;
            this.dockPanel3.Options.ShowCloseButton = false;
            this.dockPanel3.Options.ShowMaximizeButton = false;
            this.dockPanel3.OriginalSize = new System.Drawing.Size(226, 64);
            this.dockPanel3.Size = new System.Drawing.Size(940, 64);
            // 
            // dockPanel3_Container
            // 
            this.dockPanel3_Container.Controls.Add(this.chksel);
            this.dockPanel3_Container.Controls.Add(this.labelControl1);
            this.dockPanel3_Container.Controls.Add(this.cboTypeDo);
            this.dockPanel3_Container.Controls.Add(this.cmbupdate);
            this.dockPanel3_Container.Location = new System.Drawing.Point(4, 25);
            this.dockPanel3_Container.Name = "dockPanel3_Container";
            this.dockPanel3_Container.Size = new System.Drawing.Size(932, 35);
            this.dockPanel3_Container.TabIndex = 0;
            // 
            // chksel
            // 
            this.chksel.Location = new System.Drawing.Point(14, 1);
            this.chksel.MenuManager = this.barManager;
            this.chksel.Name = "chksel";
            this.chksel.Properties.Caption = "全选";
            this.chksel.Size = new System.Drawing.Size(75, 19);
            this.chksel.TabIndex = 0;
            this.chksel.CheckedChanged += new System.EventHandler(this.chksel_CheckedChanged);
            // 
            // labelControl1
            // 
            this.labelControl1.Appearance.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelControl1.Location = new System.Drawing.Point(410, 7);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(72, 12);
            this.labelControl1.TabIndex = 1;
            this.labelControl1.Text = "差异处理标准";
            // 
            // cboTypeDo
            // 
            this.cboTypeDo.Location = new System.Drawing.Point(488, 4);
            this.cboTypeDo.Name = "cboTypeDo";
            this.cboTypeDo.Properties.Appearance.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboTypeDo.Properties.Appearance.Options.UseFont = true;
            this.cboTypeDo.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboTypeDo.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cboTypeDo.Size = new System.Drawing.Size(118, 18);
            this.cboTypeDo.TabIndex = 2;
            // 
            // cmbupdate
            // 
            this.cmbupdate.Appearance.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmbupdate.Appearance.Options.UseFont = true;
            this.cmbupdate.Location = new System.Drawing.Point(650, 4);
            this.cmbupdate.Name = "cmbupdate";
            this.cmbupdate.Size = new System.Drawing.Size(70, 18);
            this.cmbupdate.TabIndex = 3;
            this.cmbupdate.Text = "更新";
            this.cmbupdate.Click += new System.EventHandler(this.cmbupdate_Click);
            // 
            // barButtonItem2
            // 
            this.barButtonItem2.Caption = "Open";
            this.barButtonItem2.Id = 2;
            this.barButtonItem2.Name = "barButtonItem2";
            // 
            // iOpen
            // 
            this.iOpen.Caption = "&Open";
            this.iOpen.Id = 4;
            this.iOpen.Name = "iOpen";
            // 
            // iClose
            // 
            this.iClose.Caption = "&Close";
            this.iClose.Id = 5;
            this.iClose.Name = "iClose";
            // 
            // iNew
            // 
            this.iNew.Caption = "&New";
            this.iNew.Id = 6;
            this.iNew.Name = "iNew";
            // 
            // iSave
            // 
            this.iSave.Caption = "&Save";
            this.iSave.Id = 7;
            this.iSave.Name = "iSave";
            // 
            // iSaveAs
            // 
            this.iSaveAs.Caption = "Save &As";
            this.iSaveAs.Id = 8;
            this.iSaveAs.Name = "iSaveAs";
            // 
            // iExit
            // 
            this.iExit.Caption = "E&xit";
            this.iExit.Id = 9;
            this.iExit.Name = "iExit";
            // 
            // iAbout
            // 
            this.iAbout.Caption = "&About";
            this.iAbout.Id = 11;
            this.iAbout.Name = "iAbout";
            // 
            // gridControl
            // 
            this.gridControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControl.Location = new System.Drawing.Point(0, 261);
            this.gridControl.MainView = this.MyGridView;
            this.gridControl.Name = "gridControl";
            this.gridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemCheckEdit1,
            this.repositoryItemCheckEdit2,
            this.repositoryItemCheckEdit3,
            this.repositoryItemCheckEdit4});
            this.gridControl.Size = new System.Drawing.Size(940, 330);
            this.gridControl.TabIndex = 0;
            this.gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.MyGridView});
            this.gridControl.Click += new System.EventHandler(this.gridControl_Click);
            this.gridControl.KeyDown += new System.Windows.Forms.KeyEventHandler(this.gridControl_KeyDown);
            // 
            // MyGridView
            // 
            this.MyGridView.Appearance.EvenRow.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MyGridView.Appearance.EvenRow.Options.UseFont = true;
            this.MyGridView.Appearance.FixedLine.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MyGridView.Appearance.FixedLine.Options.UseFont = true;
            this.MyGridView.Appearance.FocusedCell.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MyGridView.Appearance.FocusedCell.Options.UseFont = true;
            this.MyGridView.Appearance.GroupButton.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MyGridView.Appearance.GroupButton.Options.UseFont = true;
            this.MyGridView.Appearance.GroupFooter.BackColor = System.Drawing.Color.FromArgb(255, 255, 192);
            this.MyGridView.Appearance.GroupFooter.BackColor2 = System.Drawing.Color.FromArgb(255, 255, 192);
            this.MyGridView.Appearance.GroupFooter.BorderColor = System.Drawing.Color.FromArgb(255, 255, 128);
            this.MyGridView.Appearance.GroupFooter.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MyGridView.Appearance.GroupFooter.ForeColor = System.Drawing.Color.Black;
            this.MyGridView.Appearance.GroupFooter.Options.UseBackColor = true;
            this.MyGridView.Appearance.GroupFooter.Options.UseBorderColor = true;
            this.MyGridView.Appearance.GroupFooter.Options.UseFont = true;
            this.MyGridView.Appearance.GroupFooter.Options.UseForeColor = true;
            this.MyGridView.Appearance.GroupRow.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MyGridView.Appearance.GroupRow.Options.UseFont = true;
            this.MyGridView.Appearance.Row.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MyGridView.Appearance.Row.Options.UseFont = true;
            this.MyGridView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.MyGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumn1,
            this.gridColumn2,
            this.gridColumn3,
            this.gridColumn4,
            this.gridColumn5,
            this.gridColumn6,
            this.gridColumn7,
            this.gridColumn8,
            this.gridColumn9,
            this.gridColumn10,
            this.gridColumn11,
            this.gridColumn12,
            this.gridColumn13,
            this.gridColumn14,
            this.gridColumn15,
            this.gridColumn16,
            this.gridColumn17});
            this.MyGridView.DetailHeight = 650;
            this.MyGridView.FixedLineWidth = 1;
            this.MyGridView.GridControl = this.gridControl;
            this.MyGridView.Name = "MyGridView";
            this.MyGridView.OptionsBehavior.AutoExpandAllGroups = true;
            this.MyGridView.OptionsBehavior.CopyToClipboardWithColumnHeaders = false;
            this.MyGridView.OptionsView.ColumnAutoWidth = false;
            this.MyGridView.OptionsView.ShowFooter = true;
            this.MyGridView.OptionsView.ShowGroupedColumns = true;
            this.MyGridView.OptionsView.ShowGroupPanel = false;
            this.MyGridView.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.gridColumn2, DevExpress.Data.ColumnSortOrder.Ascending)});
            this.MyGridView.CustomDrawRowIndicator += new DevExpress.XtraGrid.Views.Grid.RowIndicatorCustomDrawEventHandler(this.MyGridView_CustomDrawRowIndicator);
            this.MyGridView.RowCellStyle += new DevExpress.XtraGrid.Views.Grid.RowCellStyleEventHandler(this.gridView1_RowCellStyle);
            this.MyGridView.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.MyGridView_ShowingEditor);
            // 
            // repositoryItemCheckEdit1
            // 
            this.repositoryItemCheckEdit1.Caption = "Check";
            this.repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
            // 
            // repositoryItemCheckEdit2
            // 
            this.repositoryItemCheckEdit2.Caption = "Check";
            this.repositoryItemCheckEdit2.Name = "repositoryItemCheckEdit2";
            // 
            // repositoryItemCheckEdit3
            // 
            this.repositoryItemCheckEdit3.Caption = "Check";
            this.repositoryItemCheckEdit3.Name = "repositoryItemCheckEdit3";
            // 
            // repositoryItemCheckEdit4
            // 
            this.repositoryItemCheckEdit4.Caption = "Check";
            this.repositoryItemCheckEdit4.Name = "repositoryItemCheckEdit4";
            // 
            // dockPanel1
            // 
            this.dockPanel1.Dock = DevExpress.XtraBars.Docking.DockingStyle.Fill;
            this.dockPanel1.FloatSize = new System.Drawing.Size(284, 262);
            this.dockPanel1.FloatVertical = true;
            this.dockPanel1.ID = new System.Guid("fe7f4843-f847-4fd3-b618-7ee85708f5da");
            this.dockPanel1.Location = new System.Drawing.Point(2, 25);
            this.dockPanel1.Name = "dockPanel1";
            this.dockPanel1.OriginalSize = new System.Drawing.Size(244, 125);
            this.dockPanel1.SavedDock = DevExpress.XtraBars.Docking.DockingStyle.Fill;
            this.dockPanel1.Size = new System.Drawing.Size(1016, 97);
            this.dockPanel1.Visibility = DevExpress.XtraBars.Docking.DockVisibility.Hidden;
            // 
            // panelContainer1
            // 
            this.panelContainer1.Dock = DevExpress.XtraBars.Docking.DockingStyle.Fill;
            this.panelContainer1.FloatVertical = true;
            this.panelContainer1.ID = new System.Guid("d319659c-05fb-4ecb-b936-b0cc5a4af789");
            this.panelContainer1.Location = new System.Drawing.Point(0, 63);
            this.panelContainer1.Name = "panelContainer1";
            this.panelContainer1.OriginalSize = new System.Drawing.Size(379, 153);
            this.panelContainer1.Size = new System.Drawing.Size(1020, 153);
            // 
            // dockPanel1_Container
            // 
            this.dockPanel1_Container.Location = new System.Drawing.Point(0, 0);
            this.dockPanel1_Container.Name = "dockPanel1_Container";
            this.dockPanel1_Container.Size = new System.Drawing.Size(1016, 97);
            this.dockPanel1_Container.TabIndex = 0;
            // 
            // defaultLookAndFeel
            // 
            this.defaultLookAndFeel.LookAndFeel.SkinName = "Office 2010 Blue";
            // 
            // Frm_MainApp
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(940, 591);
            this.Controls.Add(this.gridControl);
            this.Controls.Add(this.dockPanel3);
            this.Controls.Add(this.dockPanel2);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "Frm_MainApp";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "物流费用对账表";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Frm_MainApp_FormClosing);
            this.Load += new System.EventHandler(this.Frm_MainApp_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Frm_MainApp_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dockManager)).EndInit();
            this.dockPanel2.ResumeLayout(false);
            this.dockPanel2_Container.ResumeLayout(false);
            this.dockPanel2_Container.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cboGroup.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboDiff.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtOrder.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.deSendDateTo.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.deSendDateTo.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dePayDateTo.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dePayDateTo.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.deSendDateFrom.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.deSendDateFrom.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dePayDateFrom.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dePayDateFrom.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.deDateTo.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.deDateTo.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dedateFrom.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dedateFrom.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboBalance.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboShop.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboCompany.Properties)).EndInit();
            this.dockPanel3.ResumeLayout(false);
            this.dockPanel3_Container.ResumeLayout(false);
            this.dockPanel3_Container.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chksel.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboTypeDo.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.MyGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit4)).EndInit();
            this.ResumeLayout(false);
        }

    }
}
