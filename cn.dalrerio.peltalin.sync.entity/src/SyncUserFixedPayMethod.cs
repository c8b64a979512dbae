/*
 * Describes one fixed payment method: a code and name, client-visibility and recharge switches, an
 * optional surcharge and sort order, an enable value, an optional timestamp, three optional rate
 * settings and a pass product switch.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncUserFixedPayMethod : Entity
    {
        private long _uid;

        public virtual long uid
        {
            get { return _uid; }
            set { _uid = value; }
        }

        private int _code;

        public virtual int code
        {
            get { return _code; }
            set { _code = value; }
        }

        private string _name;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Stored as int, not bool, so any integer is accepted for this and the other switch
        /// fields.
        /// </summary>
        private int _showInClient;

        public virtual int showInClient
        {
            get { return _showInClient; }
            set { _showInClient = value; }
        }

        private int _useForRecharge;

        public virtual int useForRecharge
        {
            get { return _useForRecharge; }
            set { _useForRecharge = value; }
        }

        /// <summary>
        /// Null means no surcharge was set, distinct from 0; the class does not say whether it is
        /// an amount or a rate.
        /// </summary>
        private decimal? _surcharge;

        public virtual decimal? surcharge
        {
            get { return _surcharge; }
            set { _surcharge = value; }
        }

        private int? _orderNum;

        public virtual int? orderNum
        {
            get { return _orderNum; }
            set { _orderNum = value; }
        }

        private int _enable;

        public virtual int enable
        {
            get { return _enable; }
            set { _enable = value; }
        }

        private DateTime? _datetime;

        public virtual DateTime? datetime
        {
            get { return _datetime; }
            set { _datetime = value; }
        }

        /// <summary>
        /// Three separate int? values; the class relates them to nothing and checks no range.
        /// </summary>
        public virtual int? rateSetting3 { get; set; }
        public virtual int? rateSetting6 { get; set; }
        public virtual int? rateSetting12 { get; set; }

        public int useBuyPassproduct { get; set; }
    }
}
