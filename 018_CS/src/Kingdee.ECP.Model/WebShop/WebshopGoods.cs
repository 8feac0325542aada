using System;
using System.Collections.Generic;

using Kingdee.ECP.Resources;

namespace Kingdee.ECP.Model
{
    /// <summary>
    /// Implements IDataSource. Id is an int, while Numiid holds the shop's numeric id as a string,
    /// so keep the two apart when matching goods.
    /// </summary>
    public class WebshopGoods : IDataSource
    {
        /// <summary>
        /// 商城类型
        /// </summary>
        public ShopType WebShopType { set; get; }
        /// <summary>
        /// 商城FID
        /// </summary>
        public long WebShopFID { set; get; }
        /// <summary>
        /// 商城ID
        /// </summary>
        public string WebshopID { set; get; }
        /// <summary>
        /// 商品编号
        /// </summary>
        public int Id { set; get; }
        /// <summary>
        /// 商品详情部分URL
        /// </summary>
        public string DetailURL { set; get; }
        ///<summary>
        ///商品数字ID
        ///</summary>
        public string Numiid { set; get; }
        ///<summary>
        ///商品标题
        ///</summary>
        public string Title { set; get; }
        ///<summary>
        ///店铺名
        ///</summary>
        public string Nick { set; get; }
        ///<summary>
        ///商品类型（fixed：一口价；auction:拍卖）
        ///</summary>
        public string Type { set; get; }
        ///<summary>
        ///属性名称组合
        ///</summary>
        public string PropsName { set; get; }
        ///<summary>
        ///消费者保障服务
        ///</summary>
        public string PromotedService { set; get; }
        ///<summary>
        ///叶子类目ID
        ///</summary>
        public long CID2 { set; get; }
        ///<summary>
        ///卖家店铺内版面展示
        ///</summary>
        public string SellerCIDs { set; get; }
        ///<summary>
        ///商品属性
        ///</summary>
        public string Props { set; get; }
        ///<summary>
        ///用户输入型属性的PID,序列化
        ///</summary>
        public string InputPIDs { set; get; }
        ///<summary>
        ///用户输入型属性名称和属性值
        ///</summary>
        public string InputStr { set; get; }
        /// <summary>
        /// No default, so Desc stays null until filled.
        /// </summary>
        public string Desc { set; get; }
        ///<summary>
        ///商品数量
        ///</summary>
        public double Num { set; get; }
        /// <summary>
        /// 有效期
        /// </summary>
        public long Validthru { set; get; }
        /// <summary>
        /// 上架时间
        /// </summary>
        public DateTime? ListTime { set; get; }
        /// <summary>
        /// 下架时间
        /// </summary>
        public DateTime? DelistTime { set; get; }
        ///<summary>
        ///新旧程度
        ///</summary>
        public string StuffStatus { set; get; }
        ///<summary>
        ///商品价格
        ///</summary>
        public double Price { set; get; }
        ///<summary>
        ///平邮费用
        ///</summary>
        public double PostFee { set; get; }
        ///<summary>
        ///快递费用
        ///</summary>
        public double ExpressFee { set; get; }
        ///<summary>
        ///EMS费用
        ///</summary>
        public double EmsFee { set; get; }
        /// <summary>
        /// 是否有会员折扣
        /// </summary>
        public bool HasDiscount { set; get; }
        ///<summary>
        ///运费承担方
        ///</summary>
        public string FreightPayer { set; get; }
        /// <summary>
        /// 是否有发票
        /// </summary>
        public bool HasInvoice { set; get; }
        ///<summary>
        ///保修
        ///</summary>
        public bool HasWarranty { set; get; }
        ///<summary>
        ///橱窗推荐
        ///</summary>
        public bool HasShowCase { set; get; }
        ///<summary>
        ///商品图片
        ///</summary>
        public String PicUrl { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime? ModifiedTime { set; get; }
        /// <summary>
        /// 递增参数
        /// </summary>
        public string Increment { set; get; }
        /// <summary>
        /// 审核状态
        /// </summary>
        public string ApproveStatus { set; get; }
        /// <summary>
        /// 邮费模板ID
        /// </summary>
        public long PostageID { set; get; }
        /// <summary>
        /// 关联的产品ID
        /// </summary>
        public long ProductID { set; get; }
        /// <summary>
        /// 自己实物入口
        /// </summary>
        public long AuctionPoint { set; get; }
        /// <summary>
        /// 扩展属性
        /// </summary>
        public string PropertyAlias { set; get; }
        /// <summary>
        /// 商家编码
        /// </summary>
        public string OuterID { set; get; }
        /// <summary>
        /// 虚拟商品
        /// </summary>
        public bool IsVirtual { set; get; }
        /// <summary>
        /// 天猫专属
        /// </summary>
        public bool IsTaobao { set; get; }
        /// <summary>
        /// 外部专属
        /// </summary>
        public bool IsEx { set; get; }
        /// <summary>
        /// 定时上架
        /// </summary>
        public bool IsTiming { set; get; }
        /// <summary>
        /// 3D
        /// </summary>
        public bool Is_3d { set; get; }
        /// <summary>
        /// 店铺积分
        /// </summary>
        public int Score { set; get; }
        /// <summary>
        /// Volume, Score and the long ids default to 0, the flags to false and the strings to null
        /// when the source leaves them out.
        /// </summary>
        public int Volume { set; get; }
        public bool OneStation { set; get; }
        public string SecondKill { set; get; }
        public string Auto_fill { set; get; }
        public bool Violation { set; get; }
        public DateTime? CreatedTime { set; get; }
        public bool IsPrepay { set; get; }
        public string WapDesc { set; get; }

        public string WapDetailURL { set; get; }
        public long CodPostageID { set; get; }
        public bool SellPromise { set; get; }
        /// <summary>
        /// 是否多SKU商品
        /// </summary>
        public bool IsHasSKU { set; get; }

        // 商品对应的智储云SKU信息
        public List<WebSKU> Skus { set; get; }

        /// <summary>
        /// Leaves every property at its type default, including Skus as null.
        /// </summary>
        public WebshopGoods()
        {
        }
    }
}
