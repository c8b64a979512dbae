/*
 * Stores one case-product item as seven nullable values: a user id, its own uid, a case product
 * uid and unit uid, an item product uid and unit uid, and a decimal quantity. Each property reads
 * and writes its backing field directly, with no checks. Every property is virtual, so a subclass
 * can override it.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncCaseProductItem : Entity
    {
        private int? _userId;
        private long? _uid;
        private long? _caseProductUid;
        private long? _caseProductUnitUid;
        private long? _caseItemProductUid;
        private long? _caseItemProductUnitUid;
        /// <summary>
        /// Decimal keeps fractional quantities exact, so 0.5 stays 0.5 rather than becoming a
        /// rounded binary value. Like every field here, it stays null until assigned.
        /// </summary>
        private decimal? _caseItemProductQuantity;

        public virtual int? userId
        {
            get { return _userId; }
            set { _userId = value; }
        }
        public virtual long? uid
        {
            get { return _uid; }
            set { _uid = value; }
        }
        public virtual long? caseProductUid
        {
            get { return _caseProductUid; }
            set { _caseProductUid = value; }
        }
        public virtual long? caseProductUnitUid
        {
            get { return _caseProductUnitUid; }
            set { _caseProductUnitUid = value; }
        }
        public virtual long? caseItemProductUid
        {
            get { return _caseItemProductUid; }
            set { _caseItemProductUid = value; }
        }
        public virtual long? caseItemProductUnitUid
        {
            get { return _caseItemProductUnitUid; }
            set { _caseItemProductUnitUid = value; }
        }
        public virtual decimal? caseItemProductQuantity
        {
            get { return _caseItemProductQuantity; }
            set { _caseItemProductQuantity = value; }
        }
    }
}
