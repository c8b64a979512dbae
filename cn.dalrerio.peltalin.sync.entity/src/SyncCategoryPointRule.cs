/*
 * Holds a per-category points rule: a ruleType code plus two optional amounts, a fixed point value
 * and a sell-price percentage.
 */
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncCategoryPointRule : Entity
    {
        private int _userId;

        public virtual int userId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        private long _categoryUid;

        public virtual long categoryUid
        {
            get { return _categoryUid; }
            set { _categoryUid = value; }
        }

        /// <summary>
        /// The class does not tie ruleType to which of fixedPoint or sellPricePercent is filled;
        /// both, one or neither may be null.
        /// </summary>
        private int _ruleType;

        public virtual int ruleType
        {
            get { return _ruleType; }
            set { _ruleType = value; }
        }

        private decimal? _fixedPoint;

        public virtual decimal? fixedPoint 
        {
            get { return _fixedPoint; }
            set { _fixedPoint = value; }
        }

        private decimal? _sellPricePercent;

        public virtual decimal? sellPricePercent
        {
            get { return _sellPricePercent; }
            set { _sellPricePercent = value; }
        }
    }
}
