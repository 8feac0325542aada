/*
 * Lists promotion activities of one type in a four-level grid (activities, their promotions, and
 * two kinds of gift detail) and runs the toolbar actions on the focused activity: add, edit, copy,
 * delete, filter, early stop and gift refresh. The constructor fixes the connection string and
 * activity type. Load and every later RefreshData go through BindDataToGridControl, which reloads
 * the DataSet from MainAppDal and may narrow it by buyids/giftids. It then links the tables by
 * relations and builds the nested views. Bar_Click reads the focused row and checks access through
 * VBServiceHelper. For row-bound actions it also registers a NetControl before calling
 * frm_Activity or ActivityDal. gridView_Click keeps the master row focused when a detail row is
 * clicked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Skins;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraSplashScreen;
using Kingdee.Store.PromotionBussiness;
using Kingdee.Store.PromotionBussiness.DAL;
using Kingdee.Store.PromotionBussiness.Model;
using Kingdee.Store.VBService;
using System.Data;
using System.Drawing;
using System.Windows.Forms;


namespace Kingdee.Store.SalePromotion
{
    public partial class frm_MainApp : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Holds the latest edit dialog; a new instance replaces it on each add, modify or copy.
        /// </summary>
        private frm_Activity f_Activity = null;
        /// <summary>
        /// Set once from the constructor's int argument. It selects which activities MainAppDal
        /// loads, which rights VBServiceHelper checks, what gets logged, and which columns are
        /// hidden.
        /// </summary>
        private Enum_FActivityType _type;
        /// <summary>
        /// DataSet from the last bind. The filter dialog receives it, and gridView_Click searches
        /// its "Activities" table, so both see the data as of the last RefreshData.
        /// </summary>
        private DataSet ds;
        private ActivityFilterModel _activefilter;
        /// <summary>
        /// Assigning the property, not the private field, triggers a full reload.
        /// BindDataToGridControl turns the stored value into a filter string through MainAppDal.
        /// </summary>
        public ActivityFilterModel ActiveFilter
        {
            get { return _activefilter; }
            set { _activefilter = value; RefreshData(); }
        }

        /// <summary>
        /// Item ids that narrow the next bind only. FilterByBuysGifts clears both lists after using
        /// them, so a selection does not carry into later refreshes.
        /// </summary>
        public List<int> buyids = new List<int>();
        public List<int> giftids = new List<int>();
        /// <summary>
        /// Used at load to call GetTerminalIP and at close to release the license.
        /// </summary>
        private ReleaseLicense _releaseLicense;


        /// <summary>
        /// The int is cast to Enum_FActivityType without a range check. The connection string is
        /// set before any data access, and skins are enabled before the controls are created.
        /// </summary>
        public frm_MainApp(int type, string propsString)
        {
            SkinManager.EnableFormSkins();
            InitializeComponent();
            SQLConnection.SetConectionStr(propsString);
            _type = (Enum_FActivityType)type;
            _releaseLicense = new ReleaseLicense();
            // Gift refresh is hidden for the 买就送 and 会员日 types. Its handler checks only that a row
            // is focused, not the type.
            if (_type == Enum_FActivityType.买就送 || _type == Enum_FActivityType.会员日)
            {
                buttonItem_FreshGift.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            }
        }

        

        #region 事件

        //工具条上按钮事件
        private void Bar_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // A fresh NetControl per click. Only row-bound actions register it with SetNetControl;
            // add, filter and exit leave it untouched.
            NetControl netControl = new NetControl();

            string message = string.Empty;
            int activityId = 0;
            string activityName = string.Empty;
            string startTime = string.Empty;
            // A negative handle means no data row is focused, for example when the grid is empty.
            // activityId then stays 0 and every row-bound case does nothing. The direct int cast
            // needs FActivityID to be an integer column.
            if (gridView1.FocusedRowHandle >= 0)
            {
                int handle = gridView1.FocusedRowHandle;
                DataRow row = gridView1.GetDataRow(handle);
                activityId = (int)row["FActivityID"];
                activityName = row["FActivityName"].ToString();
                startTime = row["FStartTime"].ToString();
            }
            try
            {
                // Dispatch is on the caption text, so these strings must match the designer's
                // button captions exactly. A caption changed in only one place falls through to
                // default and the button does nothing.
                switch (e.Item.Caption)
                {
                    case "新增":

                        // CheckAccess is expected to throw AccessException when the right is
                        // missing; the matching catch shows it as a warning.
                        VBServiceHelper.CheckAccess(_type, Enum_Operation.Add);

                        // A new activity has no existing record, so no NetControl is passed.
                        // ShowDialog blocks until the dialog closes.
                        f_Activity = new frm_Activity(_type, this, null, Enum_Operation.Add);
                        f_Activity.ShowDialog();

                        break;

                    case "修改":

                        if (activityId > 0)
                        {
                            // Access is checked before SetNetControl, so a refused user never
                            // registers the NetControl. In this case it is handed to the dialog
                            // and not released here.
                            VBServiceHelper.CheckAccess(_type, Enum_Operation.Edit);

                            VBServiceHelper.SetNetControl(netControl, _type, activityId);

                            f_Activity = new frm_Activity(_type, this, netControl, Enum_Operation.Edit);
                            f_Activity.LoadData(activityId, true);

                        }
                        break;

                    case "删除":

                        if (activityId > 0)
                        {
                            VBServiceHelper.CheckAccess(_type, Enum_Operation.Del);

                            VBServiceHelper.SetNetControl(netControl, _type, activityId);

                            // ReleaseNetControl below runs whether or not the user confirms, so
                            // declining also frees the registration.
                            if (XtraMessageBox.Show("确定要删除这个活动吗？", "系统提示",
                                MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                            {
                                ActivityDal.DeleteList(activityId.ToString());
                                // Single quotes in the name become full-width ＇ in the log text,
                                // e.g. "Tom's sale" becomes "Tom＇s sale".
                                VBServiceHelper.WriteLog(_type, "对促销活动[名称：" + activityName.Replace("'", "＇") + ";编号："
                                    + activityId.ToString() + "]执行操作[" + e.Item.Caption + "]成功！", "", "");
                                RefreshData();
                            }

                            VBServiceHelper.ReleaseNetControl(netControl);
                        }

                        break;

                    case "复制":

                        if (activityId > 0)
                        {
                            VBServiceHelper.CheckAccess(_type, Enum_Operation.Copy);

                            VBServiceHelper.SetNetControl(netControl, _type, activityId);

                            f_Activity = new frm_Activity(_type, this, netControl, Enum_Operation.Copy);
                            f_Activity.LoadData(activityId, true);

                        }
                        break;

                    case "过滤":

                        // The filter dialog gets the current DataSet, this form and the current
                        // filter. The grid reloads only when ActiveFilter is assigned.
                        frm_Filter f = new frm_Filter(ds, this, _activefilter);
                        f.ShowDialog();

                        break;

                    case "提前结束":

                        if (activityId > 0)
                        {
                            VBServiceHelper.CheckAccess(_type, Enum_Operation.Stop);

                            VBServiceHelper.SetNetControl(netControl, _type, activityId);

                            // BeforeAdvanceStop returns false with an explanatory message when the
                            // activity cannot be stopped early; the message is only shown.
                            if (!ActivityDal.BeforeAdvanceStop(activityId.ToString(), out message))
                            {
                                XtraMessageBox.Show(message, "系统提示", MessageBoxButtons.OK,
                                    MessageBoxIcon.Information);
                            }
                            else
                            {
                                string n = string.Empty;
                                // The current time from ActivityDal becomes the new end of the
                                // window in the prompt. The prompt reads that only orders paid
                                // between the start time and that moment keep the promotion.
                                n = ActivityDal.GetNowTime().ToString();
                                if ( XtraMessageBox.Show(string.Format("提前结束后，只会对在[{0}]到[{1}]内付款的订单适用该方案。确定要提前结束这个活动吗？", startTime,
                                    n), "系统提示", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                                {
                                    if (ActivityDal.AdvanceStopList(activityId.ToString()))
                                    {
                                        VBServiceHelper.ReleaseNetControl(netControl);

                                        VBServiceHelper.WriteLog(_type, "对促销活动[名称：" + activityName.Replace("'", "＇") + ";编号："
                                            + activityId.ToString() + "]执行操作[" + e.Item.Caption + "]成功！", "", "");

                                        RefreshData();
                                    }
                                }
                            }

                            VBServiceHelper.ReleaseNetControl(netControl);
                        }

                        break;
                    // Closing raises FormClosed, which releases the license and disposes the form.
                    case "退出":
                        Close();
                        break;
                    case "刷新赠品":
                        if (activityId > 0)
                        {
                            VBServiceHelper.CheckAccess(_type, Enum_Operation.Refresh);
                            // The wait form covers only the model load. It is closed before the
                            // gift calls, which receive this form as their owner.
                            SplashScreenManager.ShowForm(this, typeof(frm_Waiter), true, true, false);
                            SplashScreenManager.Default.SetWaitFormCaption("正在刷新赠品,请稍候...");
                            ActivityModel activitymodel = ActivityDal.GetModel(activityId);
                            SplashScreenManager.CloseForm(false, 0, this);
                            // Existing gifts for the activity are cancelled before
                            // AddGiftForWebShop adds them again from the same model.
                            PromotionServerHelper.CancelGift(activitymodel, this);
                            PromotionServerHelper.AddGiftForWebShop(activitymodel, this);
                            VBServiceHelper.WriteLog(_type, "对促销活动[名称：" + activitymodel.FActivityName.Replace("'", "＇") + ";编号："
                                    + activitymodel.FActivityID.ToString() + "]执行操作[刷新赠品]成功！", "", "");
                            XtraMessageBox.Show("赠品已刷新！", "系统提示", MessageBoxButtons.OK,
                                    MessageBoxIcon.Information);
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (NetControlException Net)
            {
                // Network-control and access refusals are shown as warnings without logging or
                // releasing, since they are raised before or during registration.
                XtraMessageBox.Show(Net.Message, "系统提示", MessageBoxButtons.OK,
                     MessageBoxIcon.Warning);
            }
            catch (AccessException Ac)
            {
                XtraMessageBox.Show(Ac.Message, "系统提示", MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
            catch (Exception ex)
            {
                // Any other failure is shown as an error, releases the NetControl and logs the
                // failed action with the activity name and id.
                XtraMessageBox.Show(ex.Message, "系统提示", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                VBServiceHelper.ReleaseNetControl(netControl);
                VBServiceHelper.WriteLog(_type, "对促销活动[名称：" + activityName + ";编号："
                    + activityId.ToString() + "]执行操作[" + e.Item.Caption + "]时出现异常：" + ex.Message, "", "");
            }
        }

        //绑定数据
        public void BindDataToGridControl()
        {
            // Rebuilds everything from scratch. It loads a DataSet with the tables Activities,
            // Promotions, BuyGiftDt and OtherGiftDt for the current type and filter.
            string filterstring = MainAppDal.GetActivityFilterString(_activefilter);
            ds = MainAppDal.GetMasterAndDetailRelationShipDataset(_type, filterstring);

            // Narrowing by items runs only when at least one id list is non-empty.
            if (buyids.Count > 0 || giftids.Count > 0)
            {
                FilterByBuysGifts(ds);
            }
            // The data source is set and initialised before PopulateColumns. The named columns
            // used below must then exist in the query result, otherwise Columns[...] yields
            // nothing to configure.
            gridControl1.DataSource = ds.Tables["Activities"];
            gridControl1.ForceInitialize();
            gridView1.PopulateColumns(ds.Tables["Activities"]);
            gridView1.Click += gridView_Click;

            DataColumn activityIdColumn = ds.Tables["Activities"].Columns["FActivityID"];
            DataColumn promotionIdColumn = ds.Tables["Promotions"].Columns["FPromotionID"];
            DataColumn promotionActivityIdColumn = ds.Tables["Promotions"].Columns["FActivityID"];
            DataColumn buyGiftPromotionIdColumn = ds.Tables["BuyGiftDt"].Columns["FPromotionID"];
            DataColumn otherGiftPromotionIdColumn = ds.Tables["OtherGiftDt"].Columns["FPromotionID"];

            // Activities link to Promotions by FActivityID, and Promotions link to both gift
            // tables by FPromotionID. The relation names must equal the level-node names below,
            // which is how the grid pairs each detail view with its relation.
            ds.Relations.Add("活动明细", activityIdColumn, promotionActivityIdColumn);
            ds.Relations.Add("买就送明细", promotionIdColumn, buyGiftPromotionIdColumn);
            ds.Relations.Add("满就送明细", promotionIdColumn, otherGiftPromotionIdColumn);
            // Each detail view forwards clicks to gridView_Click, so clicking a nested row focuses
            // its owning activity in gridView1.
            GridView promotionView = new GridView(gridControl1);
            GridView buyGiftDetailView = new GridView(gridControl1);
            GridView otherGiftDetailView = new GridView(gridControl1);
            promotionView.Name = "promotion";
            buyGiftDetailView.Name = "buyGiftDetail";
            otherGiftDetailView.Name = "otherGiftDetail";
            promotionView.Click += gridView_Click;
            buyGiftDetailView.Click += gridView_Click;
            otherGiftDetailView.Click += gridView_Click;


            GridLevelNode promotionNode = gridControl1.LevelTree.Nodes.Add("活动明细", promotionView);
            promotionNode.Nodes.Add("买就送明细", buyGiftDetailView);
            promotionNode.Nodes.Add("满就送明细", otherGiftDetailView);
            promotionView.PopulateColumns(ds.Tables["Promotions"]);
            buyGiftDetailView.PopulateColumns(ds.Tables["BuyGiftDt"]);
            otherGiftDetailView.PopulateColumns(ds.Tables["OtherGiftDt"]);
           
            gridView1.OptionsView.ShowColumnHeaders = false;
            buyGiftDetailView.OptionsView.ShowColumnHeaders = false;
            otherGiftDetailView.OptionsView.ShowColumnHeaders = false;


            // N2 shows two decimals with group separators, e.g. 1234.5 as "1,234.50".
            promotionView.Columns["FAmount"].DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            promotionView.Columns["FAmount"].DisplayFormat.FormatString = "N2";

            gridView1.RowHeight = 40;
            promotionView.RowHeight = 30;
            buyGiftDetailView.RowHeight = 30;
            otherGiftDetailView.RowHeight = 30;
            gridView1.OptionsSelection.EnableAppearanceFocusedCell = false;
            promotionView.OptionsSelection.EnableAppearanceFocusedCell = false;
            buyGiftDetailView.OptionsSelection.EnableAppearanceFocusedCell = false;
            otherGiftDetailView.OptionsSelection.EnableAppearanceFocusedCell = false;
            Font objFont = new Font("宋体", 10, FontStyle.Bold);
            Font objFont2 = new Font("宋体", 10, FontStyle.Bold);
            gridView1.Columns["FActivityName"].AppearanceCell.Font = objFont;
            gridView1.Columns["FActivityState"].AppearanceCell.Font = objFont2;

            gridView1.Columns["FActivityName"].BestFit();
            gridView1.Columns["FActivityState"].BestFit();
            gridView1.Columns["datetimerange"].BestFit();
            gridView1.Columns["datetimerange"].AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            gridView1.Columns["FActivityState"].AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            gridView1.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;

            gridView1.Columns["FActivityName"].OptionsColumn.AllowEdit = false;
            gridView1.Columns["datetimerange"].OptionsColumn.AllowEdit = false;
            gridView1.Columns["FActivityState"].OptionsColumn.AllowEdit = false;

            // A VisibleIndex of -1 hides a column but keeps its data, so Bar_Click can still read
            // FActivityID and FStartTime from the focused row.
            gridView1.Columns["FActivityID"].VisibleIndex = -1;
            gridView1.Columns["FActivityType"].VisibleIndex = -1;
            gridView1.Columns["limittimerange"].VisibleIndex = -1;
            gridView1.Columns["FVIPLevels"].VisibleIndex = -1;
            gridView1.Columns["FStartTime"].VisibleIndex = -1;
            gridView1.Columns["FEndTime"].VisibleIndex = -1;
            promotionView.Columns["FActivityID"].VisibleIndex = -1;
            promotionView.Columns["FPromotionID"].VisibleIndex = -1;
            promotionView.Columns["FGiftDouble"].VisibleIndex = -1;
            promotionView.Columns["FGiftModeID"].VisibleIndex = -1;
            promotionView.Columns["FGiftTypeID"].VisibleIndex = -1;
            promotionView.Columns["FGiftPackage"].VisibleIndex = -1;
            promotionView.Columns["FBuyTypeCount"].VisibleIndex = -1;
            buyGiftDetailView.Columns["FItemID"].VisibleIndex = -1;
            // For the 买就送 type the double and package columns of promotions are hidden as well.
            if (_type == Enum_FActivityType.买就送)
            {
                promotionView.Columns["FGiftDoubleCH"].VisibleIndex = -1;
                promotionView.Columns["FGiftPackageCH"].VisibleIndex = -1;
            }

            otherGiftDetailView.Columns["FActivityID"].VisibleIndex = -1;
            buyGiftDetailView.Columns["FActivityID"].VisibleIndex = -1;

            otherGiftDetailView.Columns["FPromotionID"].VisibleIndex = -1;
            buyGiftDetailView.Columns["FPromotionID"].VisibleIndex = -1;

            gridView1.Columns["FActivityName"].Width = 400;
            gridView1.Columns["datetimerange"].Width = 330;
            gridView1.Columns["FActivityState"].Width = 60;

            promotionView.Columns["FGiftPackageCH"].Width = 40;
            promotionView.Columns["FGiftDoubleCH"].Width = 40;
            promotionView.Columns["FGiftTypeCH"].Width = 50;
            promotionView.Columns["FAmount"].Width = 50;
            promotionView.Columns["FDescription"].Width = 200;
            promotionView.Columns["FGiftModeCH"].Width = 60;

            buyGiftDetailView.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;
            otherGiftDetailView.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;
            buyGiftDetailView.OptionsView.ShowHorizontalLines = DevExpress.Utils.DefaultBoolean.False;
            otherGiftDetailView.OptionsView.ShowHorizontalLines = DevExpress.Utils.DefaultBoolean.False;
            promotionView.OptionsView.ShowGroupPanel = false;
            buyGiftDetailView.OptionsView.ShowGroupPanel = false;
            otherGiftDetailView.OptionsView.ShowGroupPanel = false;
            promotionView.OptionsView.ShowIndicator = false;
            buyGiftDetailView.OptionsView.ShowIndicator = false;
            otherGiftDetailView.OptionsView.ShowIndicator = false;
            gridView1.LevelIndent = 0;
            gridView1.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
            gridView1.OptionsDetail.ShowDetailTabs = false;
            promotionView.OptionsDetail.ShowDetailTabs = false;
            gridView1.OptionsBehavior.Editable = false;
            promotionView.OptionsBehavior.Editable = false;
            buyGiftDetailView.OptionsBehavior.Editable = false;
            otherGiftDetailView.OptionsBehavior.Editable = false;
        }

        //按勾选项过滤所有活动
        private void FilterByBuysGifts(DataSet ds)
        {
            // actid1s holds activities containing any given buy item; actid2s holds those
            // containing any given gift item.
            List<int> actid1s = new List<int>();
            List<int> actid2s = new List<int>();
            List<int> actids = new List<int>();

            if (buyids.Count > 0)
            {
                actid1s = MainAppDal.GetActivitiesByBuyItemID(buyids);
            }
            if (giftids.Count > 0)
            {
                actid2s = MainAppDal.GetActivitiesByGiftItemID(giftids);
            }
            // With both lists given the result is the intersection, otherwise the union of
            // whichever is filled. Example: buy ids give {1,2,3} and gift ids give {2,5}, so the
            // result is {2}; with gift ids only, it is {2,5}.
            if (buyids.Count > 0 && giftids.Count > 0)
            {
                actid1s.ForEach(a => { if (actid2s.Contains(a))
                {
                    actids.Add(a); }});
            }
            else
            {
                actids.AddRange(actid1s);
                actids.AddRange(actid2s);
            }


            // Iterating backwards keeps RemoveAt from shifting rows not yet visited. The ids are
            // parsed from their text, so each must be numeric.
            for (int i = ds.Tables["Activities"].Rows.Count - 1; i >= 0; i--)
            {
                if (!actids.Contains(int.Parse(ds.Tables["Activities"].Rows[i]["FActivityID"].ToString())))
                {
                    ds.Tables["Activities"].Rows.RemoveAt(i);
                }
            }

            // Surviving promotions are those whose activity survived. Their ids are collected to
            // prune the two gift tables next.
            List<int> promids = new List<int>();
            for (int i = ds.Tables["Promotions"].Rows.Count - 1; i >= 0; i--)
            {
                if (!actids.Contains(int.Parse(ds.Tables["Promotions"].Rows[i]["FActivityID"].ToString())))
                {
                    ds.Tables["Promotions"].Rows.RemoveAt(i);
                }
                else
                {
                    promids.Add(int.Parse(ds.Tables["Promotions"].Rows[i]["FPromotionID"].ToString()));
                }
            }

            // Removing detail rows whose promotion was dropped keeps every child row matched to a
            // parent. The relations added later in BindDataToGridControl create constraints that
            // require this by default.
            for (int i = ds.Tables["BuyGiftDt"].Rows.Count - 1; i >= 0; i--)
            {
                if (!promids.Contains(int.Parse(ds.Tables["BuyGiftDt"].Rows[i]["FPromotionID"].ToString())))
                {
                    ds.Tables["BuyGiftDt"].Rows.RemoveAt(i);
                }
            }

            for (int i = ds.Tables["OtherGiftDt"].Rows.Count - 1; i >= 0; i--)
            {
                if (!promids.Contains(int.Parse(ds.Tables["OtherGiftDt"].Rows[i]["FPromotionID"].ToString())))
                {
                    ds.Tables["OtherGiftDt"].Rows.RemoveAt(i);
                }
            }

            // Clearing both lists makes the item filter apply to a single refresh only.
            buyids.Clear();
            giftids.Clear();
        }

        //窗体加载事件
        private void frm_MainApp_Load(object sender, EventArgs e)
        {
            try
            {

                // KeyPreview lets the form see F1 in KeyDown even while the grid has focus.
                this.KeyPreview = true;
                _releaseLicense.GetTerminalIP();
                RefreshData();
                // The title comes from the activity type and replaces the designer's caption.
                this.Text = ActivityDal.TransferActivityType(_type);
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show(ex.Message, "系统提示", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }
        #endregion

        private void frm_MainApp_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                // Releases the license with a fixed key, then disposes the form. Any failure is
                // shown with the full exception text.
                _releaseLicense.ReleaseLicense("qwyx");
                Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// 主界面快捷键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void frm_MainApp_KeyDown(object sender, KeyEventArgs e)
        {
            // F1 opens help chosen by the current activity type.
            if (e.KeyCode == Keys.F1)
            {
                // 加载帮助信息
                VBServiceHelper.ShowHELP(_type);
            }
        }
        /// <summary>
        /// 刷新数据,将数据重绑
        /// </summary>
        public void RefreshData()
        {
            // Used after delete, early stop and filter changes. It re-queries the database and
            // rebuilds every view rather than patching rows.
            BindDataToGridControl();
        }

        private void gridView1_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            GridView view = sender as GridView;
            // Only the state column is coloured, matched on its display text: not started (未开始) is
            // red, running (进行中) is green, and any other state keeps the default.
            if (e.Column.FieldName == "FActivityState")
            {
                string stateText = view.GetRowCellDisplayText(e.RowHandle, view.Columns["FActivityState"]);

                if (stateText == "未开始")
                    e.Appearance.ForeColor = Color.Red;
                else if (stateText == "进行中")
                    e.Appearance.ForeColor = Color.Green;

            }
        }


        private void gridView_Click(object sender, EventArgs e)
        {
            // The sender may be gridView1 or any of the three detail views; every one of their
            // tables carries FActivityID.
            GridView view = sender as GridView;
            int rowHandle = view.FocusedRowHandle;
            DataRow row = view.GetDataRow(rowHandle);
            DataTable dt = ds.Tables["Activities"];
            if (row != null && dt.Rows.Count > 0)
            {
                // Finds the clicked row's activity in the Activities table and turns its data
                // index into a grid handle. Example: FActivityID 7 sits at index 2, so the handle
                // for index 2 is selected and focused. Toolbar actions then act on that activity.
                int index = dt.Rows.IndexOf(dt.Select("FActivityID" + "=" + row["FActivityID"])[0]);
                index = gridView1.GetRowHandle(index);
                gridView1.SelectRow(index);
                gridView1.FocusedRowHandle = index;
            }

        }
    }
}
