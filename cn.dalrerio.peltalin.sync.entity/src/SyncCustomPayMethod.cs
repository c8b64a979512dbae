/*
 * Holds a custom payment method: owner user id, uid, numeric code, name, recharge flag, optional
 * surcharge, optional order number, enable flag, optional timestamp and a client display flag. For
 * code, useForRecharge, enable and showInClient, the non-nullable types default to 0, so an
 * unassigned value cannot be told apart from an explicit 0. surcharge, orderNum and datetime stay
 * null until set.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncCustomPayMethod : Entity
    {
        private int _userId;
        private long _uid;
        private int _code;
        private string _name;
        private int _useForRecharge;
        private decimal? _surcharge;
        private int? _orderNum;
        private int _enable;
        private DateTime? _datetime;
        private short _showInClient;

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

        public virtual int code
        {
            get { return _code; }
            set { _code = value; }
        }

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public virtual int useForRecharge
        {
            get { return _useForRecharge; }
            set { _useForRecharge = value; }
        }

        /// <summary>
        /// Because surcharge is a decimal?, a missing surcharge (null) stays distinct from a
        /// surcharge of 0.
        /// </summary>
        public virtual decimal? surcharge
        {
            get { return _surcharge; }
            set { _surcharge = value; }
        }

        public virtual int? orderNum
        {
            get { return _orderNum; }
            set { _orderNum = value; }
        }

        public virtual int enable
        {
            get { return _enable; }
            set { _enable = value; }
        }

        public virtual DateTime? datetime
        {
            get { return _datetime; }
            set { _datetime = value; }
        }

        public virtual short showInClient
        {
            get { return _showInClient; }
            set { _showInClient = value; }
        }
    }
}
