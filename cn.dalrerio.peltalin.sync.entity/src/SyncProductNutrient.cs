/*
 * Links one product uid to one nutrient uid with a decimal quantity, under its own uid and a
 * userId.
 */
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// 商品营养成分
    /// </summary>
    public class SyncProductNutrient : Entity
    {
        private int _userId;

        public virtual int userId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        private long _uid;

        public virtual long uid
        {
            get { return _uid; }
            set { _uid = value; }
        }

        private long _productUid;

        public virtual long productUid
        {
            get { return _productUid; }
            set { _productUid = value; }
        }

        private long _nutrientUid;

        public virtual long nutrientUid
        {
            get { return _nutrientUid; }
            set { _nutrientUid = value; }
        }

        /// <summary>
        /// Non-nullable decimal, so an unset amount reads as 0 and cannot be told apart from a
        /// stored zero; fractions are kept exactly.
        /// </summary>
        private decimal _quantity;

        public virtual decimal quantity
        {
            get { return _quantity; }
            set { _quantity = value; }
        }
    }
}
