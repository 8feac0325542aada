using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList;
using Kingdee.SyncStock.Common.Thrift;
using Kingdee.SyncStock.Common;

namespace Kingdee.StockTactics
{
    /// <summary>
    /// 网店同步库存策略配置界面
    /// </summary>
    public partial class frmMain : Form
    {
        #region 私有成员

        #region 界面操作
        /// <summary>
        /// 界面上可执行的操作类型
        /// </summary>
        private enum OperationType
        {
            /// <summary>
            /// 无动作
            /// </summary>
            None,
            /// <summary>
            /// 新增
            /// </summary>
            Add,
            /// <summary>
            /// 删除
            /// </summary>
            Delete,
            /// <summary>
            /// 编辑
            /// </summary>
            Edit,
            /// <summary>
            /// 保存
            /// </summary>
            Save
        }

        /// <summary>
        /// 界面控件可用参数
        /// </summary>
        private class ControlArgs
        {
            /// <summary>
            /// 保存是否可用
            /// </summary>
            public bool SaveEnabled { get; set; }
            /// <summary>
            /// 添加候补项是否可用
            /// </summary>
            public bool AddEnabled { get; set; }
            /// <summary>
            /// 编辑候补项是否可用
            /// </summary>
            public bool EditEnabled { get; set; }
            /// <summary>
            /// 删除候补项是否可用
            /// </summary>
            public bool DeleteEnabled { get; set; }
            /// <summary>
            /// 判断界面是否处于编辑状态
            /// </summary>
            public bool IsEdit { get; set; }
        }
        #endregion

        #endregion

    }
}
