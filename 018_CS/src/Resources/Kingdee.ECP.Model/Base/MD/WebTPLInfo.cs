/*
 * Describes one stored e-commerce platform account: platform id, name and site, login, session and
 * refresh tokens, platform type, linked stock and status flags. Each property carries a KField
 * string that can differ from the property name, as FUnUsed does from IsUnUsed, so renaming a
 * property leaves that string unchanged.
 */
using System;
using Kingdee.ECP.Resources;

namespace Kingdee.ECP.Model
{
    ///<summary>
    ///分销商ERP第三方电商平台：该实体用于存储电商平台的登录账号
    ///</summary>
    [KTable("IC_WebtplToStorage")]
    public class WebTPLInfo
    {
        [KField("FID")]
        public int FID { get; set; }

        [KField("FWebtplID")]
        public string FWebtplID { get; set; }

        [KField("FWebtplName")]
        public string FWebtplName { get; set; }

        [KField("FWebtplWebsite")]
        public string FWebtplWebsite { get; set; }

        [KField("FLoginName")]
        public string FLoginName { get; set; }

        [KField("FPwd")]
        public string FPwd { get; set; }

        /// <summary>
        /// The bool IsUnUsed is tagged with the name FUnUsed.
        /// </summary>
        [KField("FUnUsed")]
        public bool IsUnUsed { get; set; }

        /// <summary>
        ///是否测试连接
        /// </summary>
        [KField("FIsTested")]
        public bool IsTested { get; set; }

        /// <summary>
        ///得到验证后的key
        /// </summary>
        [KField("FSessionKey")]
        public string SessionKey { get; set; }

        /// <summary>
        ///电商平台API接口类型
        /// FWebPlatForm=0表示淘宝；=1表示京东
        /// </summary>
        [KField("FWebtplType")]
        public TPLType FWebtplType { get; set; }

        /// <summary>
        ///关联仓库类型一对一存储
        /// </summary>
        [KField("FStorage", FFieldDSPName = "FStockID", FSRCFieldName = "FNumber", FSRCTableName = "t_Stock", FSRCTableNameAs = "t_Stock1", FDSPFieldName = "FItemID")]
        public int StockID { get; set; }

        /// <summary>
        ///是否入测试沙箱
        ///0:不是1：是
        /// </summary>
        [KField("FIsSandBox")]
        public int FIsSandBox { get; set; }

        [KField("FRefreshToken")]
        public string RefreshToken { get; set; }

        /// <summary>
        /// Starts at DateTime.MaxValue instead of DateTime.MinValue, so an instance whose refresh
        /// time is never assigned reports the latest possible time.
        /// </summary>
        private DateTime refreshTime = DateTime.MaxValue;

        [KField("FRefreshTime")]
        public DateTime RefreshTime
        {
            get { return refreshTime; }
            set { refreshTime = value; }
        }

        [KField("FtplCategory")]
        public string FtplCategory { get; set; }

        [KField("FtplStatus")]
        public string FtplStatus { get; set; }


        /// <summary>
        /// An int flag, while IsUnUsed and IsTested are bools.
        /// </summary>
        [KField("FIsBad")]
        public int FIsBad { get; set; }
    }
}
