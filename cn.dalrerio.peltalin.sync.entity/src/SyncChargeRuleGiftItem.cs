/*
 * Holds one gift entry of a charge rule, linked back through chargeRuleUid, as a plain entity
 * where every member is a virtual property over a private backing field. Every gift value is
 * nullable, so a row can leave the gift kinds it does not use as null. Which value is read is
 * decided by giftType, whose values are not defined in this class.
 */
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// One gift item of a top-up rule; userId is long here.
    /// </summary>
    public class SyncChargeRuleGiftItem : Entity
    {
        /// <summary>
        /// This is long here while several sibling sync entities use an int userId, so code that
        /// compares user ids across these entities must convert between the two.
        /// </summary>
        private long _userId;

        public virtual long userId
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

        /// <summary>
        /// This matches the uid of the owning charge rule. Nothing here stops several gift rows
        /// from sharing one chargeRuleUid.
        /// </summary>
        private long _chargeRuleUid;

        public virtual long chargeRuleUid
        {
            get { return _chargeRuleUid; }
            set { _chargeRuleUid = value; }
        }

        /// <summary>
        /// Amount, points, coupon, shopping card and pass product gifts are all optional; giftType
        /// indicates which applies.
        /// </summary>
        private decimal? _giftAmount;

        public virtual decimal? giftAmount
        {
            get { return _giftAmount; }
            set { _giftAmount = value; }
        }

        private decimal? _giftPoint;

        public virtual decimal? giftPoint
        {
            get { return _giftPoint; }
            set { _giftPoint = value; }
        }

        /// <summary>
        /// Coupon, shopping card rule and pass product gifts are held as uid references, not as
        /// embedded data; null means no gift of that kind.
        /// </summary>
        private long? _giftCouponUid;

        public virtual long? giftCouponUid
        {
            get { return _giftCouponUid; }
            set { _giftCouponUid = value; }
        }

        /// <summary>
        /// A null giftType leaves the kind of gift undetermined, so callers need their own default
        /// for it.
        /// </summary>
        private int? _giftType;

        public virtual int? giftType
        {
            get { return _giftType; }
            set { _giftType = value; }
        }

        /// <summary>
        /// rewardType, rewardTimes and rewardCycle together describe repeated rewards; their values
        /// are not defined here.
        /// </summary>
        private int? _rewardType;

        public virtual int? rewardType
        {
            get { return _rewardType; }
            set { _rewardType = value; }
        }

        private int? _rewardTimes;

        public virtual int? rewardTimes
        {
            get { return _rewardTimes; }
            set { _rewardTimes = value; }
        }

        private int? _rewardCycle;

        public virtual int? rewardCycle
        {
            get { return _rewardCycle; }
            set { _rewardCycle = value; }
        }

        private long? _giftShoppingCardRuleUid;

        public virtual long? giftShoppingCardRuleUid
        {
            get { return _giftShoppingCardRuleUid; }
            set { _giftShoppingCardRuleUid = value; }
        }

        private long? _giftPassProductUid;

        public virtual long? giftPassProductUid
        {
            get { return _giftPassProductUid; }
            set { _giftPassProductUid = value; }
        }
    }

}
