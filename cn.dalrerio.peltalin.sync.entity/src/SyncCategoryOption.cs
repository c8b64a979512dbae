/*
 * Holds display and sale options for one product category: a discount, an e-shop display name and
 * image URL, hide flags for the e-shop, client and app buyer, an ordering index, the category uid,
 * and an unsaleable time window. Most members are virtual properties over private fields. The
 * e-shop display name is reached only through a get/set method pair, and the last four properties
 * are not virtual.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// ProductCategoryOption Entity
    /// </summary>
    public class SyncCategoryOption : Entity
    {
        private int _userId;
        private decimal? _discount;
        /// <summary>
        /// Unlike the other fields, this one has no leading underscore, which is why its setter has
        /// to qualify it with this.
        /// </summary>
        private string eShopDisplayName;
        /// <summary>
        /// This hide flag is a bool?, while hideFromClient and hideFromAppbuyer are int?, so the
        /// same kind of setting uses two encodings in this class.
        /// </summary>
        private bool? _hideFromEShop;
        private int? _hideFromClient;
        private int? _hideFromAppbuyer;
        private int? _categoryOrder;
        private long? _categoryUid;
        
        private string _eShopCategoryImageUrl;
        private int? _unSaleableTimeBegin;
        private int? _unSaleableTimeEnd;

        public virtual int userId
        {
            get { return _userId; }
            set { _userId = value; }
        }
       
        /// <summary>
        /// 折扣比例(百分比)
        /// </summary>
        public virtual decimal? discount
        {
            get { return _discount; }
            set { _discount = value; }
        }

        public virtual string geteShopDisplayName()
        {
            return eShopDisplayName;
        }

        public virtual void seteShopDisplayName(string eShopDisplayName)
        {
            // The parameter has the same name as the field, so this. is required. Without it, the
            // parameter would be assigned to itself and the field would keep its old value.
            this.eShopDisplayName = eShopDisplayName;
        }

        /// <summary>
        /// 是否在电子店铺隐藏( false显示 true隐藏)
        /// </summary>
        public virtual bool? hideFromEShop
        {
            get { return _hideFromEShop; }
            set { _hideFromEShop = value; }
        }

        /// <summary>
        /// 是否在收银机隐藏( 0(false)显示 1(true)隐藏)
        /// ps：合并客户端和微信订餐两个字段
        /// </summary>
        public virtual int? hideFromAppbuyer
        {
            get { return _hideFromAppbuyer; }
            set { _hideFromAppbuyer = value; }
        }

        /// <summary>
        /// 排序
        /// </summary>
        public virtual int? categoryOrder
        {
            get { return _categoryOrder; }
            set { _categoryOrder = value; }
        }

        public virtual long? categoryUid
        {
            get { return _categoryUid; }
            set { _categoryUid = value; }
        }

        public int? hideFromClient
        {
            get { return _hideFromClient; }
            set { _hideFromClient = value; }
        }

        public string eShopCategoryImageUrl
        {
            get { return _eShopCategoryImageUrl; }
            set { _eShopCategoryImageUrl = value; }
        }

        /// <summary>
        /// Begin and end are independent int? values; nothing here checks that begin comes before
        /// end.
        /// </summary>
        public int? unSaleableTimeBegin
        {
            get { return _unSaleableTimeBegin; }
            set { _unSaleableTimeBegin = value; }
        }

        public int? unSaleableTimeEnd
        {
            get { return _unSaleableTimeEnd; }
            set { _unSaleableTimeEnd = value; }
        }
    }
}
