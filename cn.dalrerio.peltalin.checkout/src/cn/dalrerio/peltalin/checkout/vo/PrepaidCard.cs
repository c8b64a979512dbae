/*
 * Holds a prepaid card's identity, its rule and its money amounts as plain settable properties,
 * with no logic or checks of its own.
 */
using System;
using cn.dalrerio.peltalin.checkout.data;
using cn.dalrerio.peltalin.checkout.domain;

namespace cn.dalrerio.peltalin.checkout.vo
{
    /// <summary>
    /// Prepaid card credential. All the money fields are nullable and start null.
    /// </summary>
    public class PrepaidCard
    {

        /// <summary>
        /// Both ids are plain longs, so a card whose ids were never set reads 0 rather than null.
        /// </summary>
        private long uid;

        /// <summary>
        /// Nothing in this class ties this id to the PrepaidCardRule object; the two are set
        /// separately and can disagree.
        /// </summary>
        private long ruleUid;

        /// <summary>
        /// Balance stays null until it is assigned, so callers reading it must handle null, for
        /// example with GetValueOrDefault, which gives 0.
        /// </summary>
        private Decimal? balance;

        private Decimal? useAmount;

        private PrepaidCardRule prepaidCardRule;

        /// <summary>
        /// CanUseAmount, UseAmount and RealUseAmount are separate values, and nothing here keeps
        /// them consistent with each other.
        /// </summary>
        private Decimal? canUseAmount;

        private Decimal? realUseAmount;

        public virtual long Uid
        {
            get { return this.uid; }
            set { this.uid = value; }
        }
        public virtual long RuleUid
        {
            get { return this.ruleUid; }
            set { this.ruleUid = value; }
        }

        public virtual Decimal? Balance
        {
            get { return this.balance; }
            set { this.balance = value; }
        }
        /// <summary>
        /// The setter stores the value as given, so a negative amount or one above Balance is
        /// accepted.
        /// </summary>
        public virtual Decimal? UseAmount
        {
            get { return this.useAmount; }
            set { this.useAmount = value; }
        }

        public virtual PrepaidCardRule PrepaidCardRule
        {
            get { return this.prepaidCardRule; }
            set { this.prepaidCardRule = value; }
        }
        public virtual Decimal? CanUseAmount
        {
            get { return this.canUseAmount; }
            set { this.canUseAmount = value; }
        }
        public virtual Decimal? RealUseAmount
        {
            get { return this.realUseAmount; }
            set { this.realUseAmount = value; }
        }
    }
}
