/*
 * Holds per-cashier limits: a user id and cashier uid, plus an optional lowest discount, lowest
 * discount price and a day limit for cancelling tickets. The two ids are non-nullable, so an unset
 * instance reports 0 for both. The three limits are nullable and stay null until assigned.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncCashierExt : Entity
    {
        private int _userId;
        private long _cashierUid;
        private int? _lowestDiscount;
        private decimal? _lowestDiscountPrice;
        private int? _cancelTicketDaysLimit;

        public virtual int userId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        public virtual long cashierUid
        {
            get { return _cashierUid; }
            set { _cashierUid = value; }
        }

        /// <summary>
        /// The int discount and the decimal price are separate values; nothing here links or
        /// converts one into the other.
        /// </summary>
        public virtual int? lowestDiscount
        {
            get { return _lowestDiscount; }
            set { _lowestDiscount = value; }
        }
       
        public virtual decimal? lowestDiscountPrice
        {
            get { return _lowestDiscountPrice; }
            set { _lowestDiscountPrice = value; }
        }

        public virtual int? cancelTicketDaysLimit
        {
            get { return _cancelTicketDaysLimit; }
            set { _cancelTicketDaysLimit = value; }
        }
    }
}
