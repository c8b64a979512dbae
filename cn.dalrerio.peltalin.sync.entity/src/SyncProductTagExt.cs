/*
 * Adds an optional tax percentage to a product tag identified by productTagUid.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncProductTagExt : Entity
    {
        private long _productTagUid;

        public virtual long productTagUid
        {
            get { return _productTagUid; }
            set { _productTagUid = value; }
        }

        /// <summary>
        /// Null means no percentage is set, distinct from 0.
        /// </summary>
        private decimal? _taxPercent;

        public virtual decimal? taxPercent
        {
            get { return _taxPercent; }
            set { _taxPercent = value; }
        }
    }
}
