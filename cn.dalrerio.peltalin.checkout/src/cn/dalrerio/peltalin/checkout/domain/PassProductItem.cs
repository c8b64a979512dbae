/*
 * Flat record that links a customer pass product, one of its item rows and a product, with usage
 * counts for each product of a package. Nothing here computes or checks the counts; callers set
 * each one.
 */
namespace cn.dalrerio.peltalin.checkout.domain
{
    /**
     * 跟 PassProductItemVO/CustomerPassProductItem 的区别在于。
     * 
     * PassProductItem = CustomerPassProductItem + product
     * 
     * UI 效果如下：
     * 产品套餐: {
     *          产品A（已扣次数/总次数）型号，单价
     *          产品B（已扣次数/总次数）型号，单价
     *          产品C（已扣次数/总次数）型号，单价
     *          产品D（已扣次数/总次数）型号，单价
     * }
     * 
     * 这样的话，单个套餐的列表顺序下来更好看   ==
     */
    public class PassProductItem
    {
        private long _customerPassProductUid;

        private long _customerPassProductItemUid;
        private long _productUid;

        /// <summary>
        /// No member relates Times to AvailableTimes or TotalAvailableTimes; callers must keep the
        /// three consistent themselves.
        /// </summary>
        private int _times;

        private int _totalAvailableTimes;


        public virtual long CustomerPassProductUid
        {
            get { return _customerPassProductUid; }
            set { _customerPassProductUid = value; }
        }
        public virtual long CustomerPassProductItemUid
        {
            get { return _customerPassProductItemUid; }
            set { _customerPassProductItemUid = value; }
        }

        public virtual long ProductUid
        {
            get { return _productUid; }
            set { _productUid = value; }
        }

        public virtual int Times
        {
            get { return _times; }
            set { _times = value; }
        }

        /**
         * 可用次数，已扣次数
         */
        private int _availableTimes;

        /**
         * 可用次数, 可用次数+已扣次数
         */
        public virtual int AvailableTimes
        {
            get { return _availableTimes; }
            set { _availableTimes = value; }
        }

        /// <summary>
        /// Set independently of AvailableTimes; the getter returns the stored value and adds no
        /// used count to it.
        /// </summary>
        public virtual int TotalAvailableTimes
        {
            get { return _totalAvailableTimes; }
            set { _totalAvailableTimes = value; }
        }
    }
}
