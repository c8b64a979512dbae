/*
 * Keeps per-product options for the display channels. Most values are nullable properties backed
 * by private fields, but two are exposed through get/set method pairs instead of properties.
 * Nothing here applies the fallbacks its comments describe; a null is simply returned as stored.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncProductOption:Entity
    {
		/// <summary>
		/// Auto-property with no private field of its own, and not virtual unlike the rest.
		/// </summary>
		public short? crossBorderProduct { get; set; }
		private int _userId;
		/// <summary>
		/// No property wraps this field: it is reached only through geteShopDisplayName and
		/// seteShopDisplayName, so property syntax cannot use it and reflection over properties
		/// does not list it.
		/// </summary>
		private string eShopDisplayName;
		private int? _productOrder;
		private int? _hideFromEShop;
		private Decimal? eShopSellPrice;
		private long? _productUid;
		private short? _hideFromSelfService;
		/// <summary>
		/// Kept separately from _hideFromEShop; setting one never changes the other, so the two can
		/// disagree.
		/// </summary>
		private int? _newHideFromEShop;

        public virtual int userId
        {
            set { _userId = value; }
            get { return _userId; }
        }
		/// <summary>
        /// 电商网站上用于显示的商品名称，若为空则显示商品在收银系统中的名称
        /// </summary>
        public virtual string geteShopDisplayName()
        {
            return this.eShopDisplayName;
        }
        public virtual void seteShopDisplayName(string eShopDisplayName)
        {
            this.eShopDisplayName = eShopDisplayName;
        }
        /// <summary>
        /// 商品在电商网站上的排序
        /// </summary>
		public virtual int? productOrder
        {
            set { _productOrder = value; }
            get { return _productOrder; }
        }
		/// <summary>
        /// 是否在电商网站隐藏商品，1-隐藏 0-存在商品清单中
        /// </summary>
		public virtual int? hideFromEShop
        {
            set { _hideFromEShop = value; }
            get { return _hideFromEShop; }
        }
		/// <summary>
        /// 电商网站显示售价，若为空则显示商品在收银系统中的售价
        /// </summary>
        public virtual Decimal? geteShopSellPrice()
        {
            return this.eShopSellPrice;
        }
        /// <summary>
        /// Stores null as given; the setter never substitutes another price.
        /// </summary>
        public virtual void seteShopSellPrice(Decimal? eShopSellPrice)
        {
            this.eShopSellPrice = eShopSellPrice;
        }
        /// <summary>
        /// 关联商品
        /// </summary>
		public virtual long? productUid
        {
            set { _productUid = value; }
            get { return _productUid; }
        }
		/// <summary>
        /// 是否从自助点餐中隐藏商品 1 - 隐藏 0 - 存在
        /// </summary>
		public virtual short? hideFromSelfService
        {
            set { _hideFromSelfService = value; }
            get { return _hideFromSelfService; }
        }
		/// <summary>
        /// 是否在电商网站隐藏商品，1-隐藏 0-存在商品清单中 与hideFromEShop的区别在于，枚举字段为（1-显示）覆盖 （'显示','隐藏'，'仅通过内部链接可访问'）
        /// </summary>
		public virtual int? newHideFromEShop
        {
            set { _newHideFromEShop = value; }
            get { return _newHideFromEShop; }
        }
    }


}
