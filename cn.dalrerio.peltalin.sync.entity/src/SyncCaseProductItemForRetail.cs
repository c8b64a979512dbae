/*
 * Records one line of a case product: which item product it contains and in what quantity, with
 * each side optionally tied to a unit.
 */
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncCaseProductItemForRetail : Entity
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

        private long _caseProductUid;

        public virtual long caseProductUid
        {
            get { return _caseProductUid; }
            set { _caseProductUid = value; }
        }

        /// <summary>
        /// Nullable, so a case can be recorded without naming a unit; null is distinct from any
        /// unit uid.
        /// </summary>
        private long? _caseProductUnitUid;

        public virtual long? caseProductUnitUid
        {
            get { return _caseProductUnitUid; }
            set { _caseProductUnitUid = value; }
        }

        /// <summary>
        /// Non-nullable, so an unset item reads as 0 rather than null.
        /// </summary>
        private long _caseItemProductUid;

        public virtual long caseItemProductUid
        {
            get { return _caseItemProductUid; }
            set { _caseItemProductUid = value; }
        }

        private long? _caseItemProductUnitUid;

        public virtual long? caseItemProductUnitUid
        {
            get { return _caseItemProductUnitUid; }
            set { _caseItemProductUnitUid = value; }
        }

        /// <summary>
        /// A decimal, so fractional quantities such as 0.5 are kept exactly; zero or negative
        /// values are not rejected.
        /// </summary>
        private decimal _caseItemProductQuantity;

        public virtual decimal caseItemProductQuantity
        {
            get { return _caseItemProductQuantity; }
            set { _caseItemProductQuantity = value; }
        }
    }
}
