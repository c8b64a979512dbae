/*
 * One line of a price schedule, linking via ruleUserId and ruleUid to a rule and pairing a
 * productUid with its oldSellPrice and presetPrice. Only id is non-nullable and starts at zero;
 * the other fields start as null.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncProductPriceScheduleDetail : Entity
    {
        private int? _ruleUserId = null;
        public virtual int? ruleUserId
        {
            get { return this._ruleUserId; }
            set { this._ruleUserId = value; }
        }

        private long? _ruleUid = null;
        public virtual long? ruleUid
        {
            get { return this._ruleUid; }
            set { this._ruleUid = value; }
        }

        private int _id = new int();
        public virtual int id
        {
            get { return this._id; }
            set { this._id = value; }
        }

        private long? _productUid = null;
        public virtual long? productUid
        {
            get { return this._productUid; }
            set { this._productUid = value; }
        }
        /// <summary>
        /// Kept beside presetPrice so both values are on hand; no price change is applied in this
        /// class.
        /// </summary>
        private decimal? _oldSellPrice = null;
        public virtual decimal? oldSellPrice
        {
            get { return this._oldSellPrice; }
            set { this._oldSellPrice = value; }
        }

        private decimal? _presetPrice = null;
        public virtual decimal? presetPrice
        {
            get { return this._presetPrice; }
            set { this._presetPrice = value; }
        }


    }

}
