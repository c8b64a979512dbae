/*
 * Links one product to a recommendation rule: ruleUid matches the rule's uid, productUid names the
 * product, and uid identifies this link row itself.
 */
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// A product attached to a recommendation rule by ruleUid.
    /// </summary>
    public class SyncRecommenDationProduct : Entity
    {
        private long _uid;

        public virtual long uid
        {
            get { return _uid; }
            set { _uid = value; }
        }

        private long _ruleUid;

        public virtual long ruleUid
        {
            get { return _ruleUid; }
            set { _ruleUid = value; }
        }

        /// <summary>
        /// Nothing here stops the same productUid from appearing twice under one ruleUid.
        /// </summary>
        private long _productUid;

        public virtual long productUid
        {
            get { return _productUid; }
            set { _productUid = value; }
        }
    }
}
