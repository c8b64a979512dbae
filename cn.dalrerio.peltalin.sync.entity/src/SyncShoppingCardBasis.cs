/*
 * Holds one link between a shopping card rule and a category: a rule-owner id, its own uid, the
 * rule uid and the category uid. All four are non-nullable longs that read 0 until assigned, and
 * each virtual property reads and writes its field directly.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncShoppingCardBasis : Entity
    {
        /// <summary>
        /// This id is a long, unlike the int userId used in most other classes here.
        /// </summary>
        private long _shoppingCardRuleUserId;
        private long _uid;
        private long _shoppingCardRuleUid;
        private long _categoryUid;

        /// <summary>
        /// 账户序号
        /// </summary>
        public virtual long shoppingCardRuleUserId
        {
            get { return _shoppingCardRuleUserId; }
            set { _shoppingCardRuleUserId = value; }
        }

        /// <summary>
        /// 序号
        /// </summary>
        public virtual long uid
        {
            get { return _uid; }
            set { _uid = value; }
        }

        /// <summary>
        /// 购物卡规则编号
        /// </summary>
        public virtual long shoppingCardRuleUid
        {
            get { return _shoppingCardRuleUid; }
            set { _shoppingCardRuleUid = value; }
        }

        /// <summary>
        /// 分类编号
        /// </summary>
        public virtual long categoryUid
        {
            get { return _categoryUid; }
            set { _categoryUid = value; }
        }
    }
}
