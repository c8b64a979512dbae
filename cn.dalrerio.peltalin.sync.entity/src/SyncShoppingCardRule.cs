/*
 * Holds a shopping card rule: owner id, uid, name, optional validity in days, enable flag,
 * optional product selection rule uid, a sell restriction flag and an optional pay limit.
 * Field-backed members are virtual except shoppingCardProductSelectionRuleUid. allowSell and
 * payLimit are non-virtual auto-properties.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncShoppingCardRule : Entity
    {
        private long _userId;
        private long _uid;
        private string _name;
        /// <summary>
        /// durationInDays is a long?, so null stays distinct from 0 days; nothing here turns it
        /// into an expiry date.
        /// </summary>
        private long? _durationInDays;
        private int _enable;
        private long?  _shoppingCardProductSelectionRuleUid;

        public long? shoppingCardProductSelectionRuleUid
        {
          get { return _shoppingCardProductSelectionRuleUid; }
          set { _shoppingCardProductSelectionRuleUid = value; }
        }

        /// <summary>
        /// 账户序号
        /// </summary>
        public virtual long userId
        {
            get { return _userId; }
            set { _userId = value; }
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
        /// 购物卡售价分类名称
        /// </summary>
        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// 有效期（天）
        /// </summary>
        public virtual long? durationInDays
        {
            get { return _durationInDays; }
            set { _durationInDays = value; }
        }

        /// <summary>
        /// 是否启用
        /// </summary>
        public virtual int enable
        {
            get { return _enable; }
            set { _enable = value; }
        }
        /// <summary>
        /// 0不限制购买 1限制购买
        /// </summary>
        public short allowSell
        {
            get;
            set;
        }

        /// <summary>
        /// Decimal? is System.Decimal, the same type as decimal?, available here through the using
        /// System directive.
        /// </summary>
        public Decimal? payLimit
        { 
            get; 
            set; 
        }
    }
}
