/*
 * Describes one prepaid card rule: its card value, deposit and selling price, an optional validity
 * window, shop and transfer switches, and an optional link to a shopping card rule by user id and
 * uid.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncPrepaidCardRule : Entity
    {
        /// <summary>
        /// A long here, while shoppingCardRuleUserId below is int?, so a value in one does not
        /// always fit the other.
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

        private string _name;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }


        private int? _prepaidCardType;

        public virtual int? prepaidCardType
        {
            get { return _prepaidCardType; }
            set { _prepaidCardType = value; }
        }

        /// <summary>
        /// cardAmount, depositAmount and sellPrice are independent decimals. Nothing here makes
        /// sellPrice equal cardAmount or adds the deposit, and all three default to 0.
        /// </summary>
        private decimal _cardAmount;

        public virtual decimal cardAmount
        {
            get { return _cardAmount; }
            set { _cardAmount = value; }
        }

        /// <summary>
        /// 储值卡押金金额
        /// </summary>
        private decimal _depositAmount;

        public virtual decimal depositAmount
        {
            get { return _depositAmount; }
            set { _depositAmount = value; }
        }

        private decimal _sellPrice;

        public virtual decimal sellPrice
        {
            get { return _sellPrice; }
            set { _sellPrice = value; }
        }

        /// <summary>
        /// Both ends are nullable, so a rule can be open-ended on either side; no check makes
        /// beginDateTime come before endDateTime.
        /// </summary>
        private DateTime? _beginDateTime;

        public virtual DateTime? beginDateTime
        {
            get { return _beginDateTime; }
            set { _beginDateTime = value; }
        }

        private DateTime? _endDateTime;

        public virtual DateTime? endDateTime
        {
            get { return _endDateTime; }
            set { _endDateTime = value; }
        }

        private int _enable;

        public virtual int enable
        {
            get { return _enable; }
            set { _enable = value; }
        }

        private int? _shoppingCardRuleUserId;

        public virtual int? shoppingCardRuleUserId
        {
            get { return _shoppingCardRuleUserId; }
            set { _shoppingCardRuleUserId = value; }
        }

        /// <summary>
        /// Paired with shoppingCardRuleUserId; either may be null alone, since the class does not
        /// require both or neither.
        /// </summary>
        private long? _shoppingCardRuleUid;

        public virtual long? shoppingCardRuleUid
        {
            get { return _shoppingCardRuleUid; }
            set { _shoppingCardRuleUid = value; }
        }

        /// <summary>
        /// These short and short? flags are plain auto-properties. sellInRShop and sellInEShop are
        /// non-nullable and default to 0, while the others may be null.
        /// </summary>
        public short? editCardAmount { get; set; }
        public short sellInRShop { get; set; }
        public short sellInEShop { get; set; }

        public short? allowTransfer { get; set; }

        /// <summary>
        /// 储值卡图片
        /// </summary>
        public string cardImgUrl { get; set; }

        public string remarks { get; set; }
        public short? allowTransferForRshop { get; set; }
    }
}
