/*
 * Holds one line of a self-service order: its id, the order number it belongs to, product uid,
 * name, quantity, unit and comment, package number, uid, count and group uid, and two discount
 * fields. All members are auto-properties without validation.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
    public  class SyncSelfServiceOrderItem :Entity
    {


        public long id
        {
            set;
            get;
        }
        /// <summary>
        /// The item carries the order number only as a string; it holds no reference to an order
        /// object.
        /// </summary>
        public string orderNo
        {
            set;
            get;
        }
        public long productUid
        {
            set;
            get;
        }
        public string productName
        {
            set;
            get;
        }
        public decimal productQuantity
        {
            set;
            get;
        }
        public string comment
        {
            set;
            get;
        }
        public string unit
        {
            set;
            get;
        }
        public string packageNo
        {
            set;
            get;
        }
        /// <summary>
        /// Package uid, count and group uid are non-nullable and read 0 until assigned.
        /// </summary>
        public long packageUid
        {
            set;
            get;
        }
        public int packageCount
        {
            set;
            get;
        }
        public long packageGroupUid
        {
            set;
            get;
        }
        /// <summary>
        /// 前端使用的公共购物车用
        /// </summary>
        public string discountTypes
        {
            set;
            get;
        }
        /// <summary>
        /// 前端使用的公共购物车用
        /// </summary>
        public decimal? discountPrice
        {
            set;
            get;
        }
    }
}
