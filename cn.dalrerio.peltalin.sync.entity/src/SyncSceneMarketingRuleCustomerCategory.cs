/*
 * Links a scene marketing rule, named by ruleUserId and ruleUid, to a customer category, named by
 * customerUserId and customerCategoryUid, under its own uid. All five members are non-nullable
 * longs starting at zero.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncSceneMarketingRuleCustomerCategory : Entity
    {

        private long _uid = new long();
        public virtual long uid
        {
            get { return this._uid; }
            set { this._uid = value; }
        }

        private long _ruleUserId = new long();
        public virtual long ruleUserId
        {
            get { return this._ruleUserId; }
            set { this._ruleUserId = value; }
        }

        /// <summary>
        /// Together with ruleUserId this forms the rule reference; nothing here checks that the
        /// rule exists.
        /// </summary>
        private long _ruleUid = new long();
        public virtual long ruleUid
        {
            get { return this._ruleUid; }
            set { this._ruleUid = value; }
        }

        private long _customerUserId = new long();
        public virtual long customerUserId
        {
            get { return this._customerUserId; }
            set { this._customerUserId = value; }
        }

        private long _customerCategoryUid = new long();
        public virtual long customerCategoryUid
        {
            get { return this._customerCategoryUid; }
            set { this._customerCategoryUid = value; }
        }




    }

}
