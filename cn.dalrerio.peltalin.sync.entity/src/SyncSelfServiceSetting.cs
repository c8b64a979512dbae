/*
 * Holds self-service settings under one uid: order, pay and service modes, a seats price, pay
 * method options as JSON text, an origin order number, switches for service bell, customer login,
 * self append, ordering, desk pay and cashier pay, an auto-reply title, content, image and media
 * id, plus qrCodeMode and paySequence. Only uid and serviceMode are non-nullable and start at
 * zero; every other field starts as null.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncSelfServiceSetting : Entity
    {
        private long _uid = new long();
        public virtual long uid
        {
            get { return this._uid; }
            set { this._uid = value; }
        }

        /// <summary>
        /// Short mode codes with no range check; their values are not interpreted in this class.
        /// </summary>
        private Int16? _orderMode = null;
        public virtual Int16? orderMode
        {
            get { return this._orderMode; }
            set { this._orderMode = value; }
        }

        private Int16? _payMode = null;
        public virtual Int16? payMode
        {
            get { return this._payMode; }
            set { this._payMode = value; }
        }

        /// <summary>
        /// Nullable decimal, so an unset price stays null, apart from a zero price.
        /// </summary>
        private decimal? _seatsPrice = null;
        public virtual decimal? seatsPrice
        {
            get { return this._seatsPrice; }
            set { this._seatsPrice = value; }
        }

        /// <summary>
        /// Unlike orderMode and payMode, this mode is non-nullable, so an unset value reads 0.
        /// </summary>
        private Int16 _serviceMode = new Int16();
        public virtual Int16 serviceMode
        {
            get { return this._serviceMode; }
            set { this._serviceMode = value; }
        }

        /// <summary>
        /// JSON kept as a raw string; nothing here parses or validates it.
        /// </summary>
        private string _payMethodOptionJson = null;
        public virtual string payMethodOptionJson
        {
            get { return this._payMethodOptionJson; }
            set { this._payMethodOptionJson = value; }
        }

        private Int32? _originOrderNumber = null;
        public virtual Int32? originOrderNumber
        {
            get { return this._originOrderNumber; }
            set { this._originOrderNumber = value; }
        }

        /// <summary>
        /// Nullable Int16 switches rather than bools, so any short value and null are accepted.
        /// </summary>
        private Int16? _serviceBell = null;
        public virtual Int16? serviceBell
        {
            get { return this._serviceBell; }
            set { this._serviceBell = value; }
        }

        private Int16? _requireCustomerLogin = null;
        public virtual Int16? requireCustomerLogin
        {
            get { return this._requireCustomerLogin; }
            set { this._requireCustomerLogin = value; }
        }

        private Int16? _selfAppend = null;
        public virtual Int16? selfAppend
        {
            get { return this._selfAppend; }
            set { this._selfAppend = value; }
        }

        private Int16? _enableOrder = null;
        public virtual Int16? enableOrder
        {
            get { return this._enableOrder; }
            set { this._enableOrder = value; }
        }

        /// <summary>
        /// enableDeskPay and enableCashierPay are separate, so both can be on at once; paySequence
        /// below is stored alongside them.
        /// </summary>
        private Int16? _enableDeskPay = null;
        public virtual Int16? enableDeskPay
        {
            get { return this._enableDeskPay; }
            set { this._enableDeskPay = value; }
        }

        private Int16? _enableCashierPay = null;
        public virtual Int16? enableCashierPay
        {
            get { return this._enableCashierPay; }
            set { this._enableCashierPay = value; }
        }

        private string _autoReplyTitle = null;
        public virtual string autoReplyTitle
        {
            get { return this._autoReplyTitle; }
            set { this._autoReplyTitle = value; }
        }

        private string _autoReplyContent = null;
        public virtual string autoReplyContent
        {
            get { return this._autoReplyContent; }
            set { this._autoReplyContent = value; }
        }

        private string _autoReplyImage = null;
        public virtual string autoReplyImage
        {
            get { return this._autoReplyImage; }
            set { this._autoReplyImage = value; }
        }

        /// <summary>
        /// These three are auto-properties and not virtual, unlike the members above.
        /// </summary>
        public Int16? qrCodeMode { get; set; }

        public String autoReplyMediaId { get; set; }

        public Int16? paySequence { get; set; }




    }

}
