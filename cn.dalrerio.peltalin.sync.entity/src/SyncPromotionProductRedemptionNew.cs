/*
 * Maps one product into a redemption group under a promotion rule and also carries an option
 * package uid; the properties are plain get/set with no checks.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// Puts one product into a redemption group of a promotion rule. All fields are non-nullable,
    /// so an unset key reads as 0.
    /// </summary>
    public class SyncPromotionProductRedemptionNew : Entity
    {
        /// <summary>
        /// An int, while every key below it is a long.
        /// </summary>
        private int _userId;
        private long _uid;
        /// <summary>
        /// Repeats the rule key that the group row also carries; nothing here checks that the two
        /// agree.
        /// </summary>
        private long _promotionRuleUid;
        private long _promotionProductRedemptionGroupUid;
        private long _productUid;
        /// <summary>
        /// A non-nullable long, so a row with no option package reads 0 rather than null, and an
        /// unset value cannot be told apart from an explicit 0.
        /// </summary>
        private long _promotionOptionPackageUid;

        public virtual int userId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        public virtual long uid
        {
            get { return _uid; }
            set { _uid = value; }
        }

        public virtual long promotionRuleUid
        {
            get { return _promotionRuleUid; }
            set { _promotionRuleUid = value; }
        }
     
        /// <summary>
        /// Matches SyncPromotionProductRedemptionGroup.uid.
        /// </summary>
        public virtual long promotionProductRedemptionGroupUid
        {
            get { return _promotionProductRedemptionGroupUid; }
            set { _promotionProductRedemptionGroupUid = value; }
        }
     
        public virtual long productUid
        {
            get { return _productUid; }
            set { _productUid = value; }
        }

        public virtual long promotionOptionPackageUid
        {
            get { return _promotionOptionPackageUid; }
            set { _promotionOptionPackageUid = value; }
        }
    }
}
