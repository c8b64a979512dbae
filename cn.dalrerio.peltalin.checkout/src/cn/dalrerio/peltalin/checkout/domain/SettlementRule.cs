/*
 * Settlement rule record whose DiscountModelType is derived from the DiscountType string through
 * DiscountModelTypeUtil on its first read.
 */
using cn.dalrerio.peltalin.checkout.vo;
using System;

namespace cn.dalrerio.peltalin.checkout.domain
{
	/**
	 * 结算规则<br>
	 * Hibernate mapping for settlement_rule
	 */
	public class SettlementRule
	{
		private long uid;

		private String discountName;

		private String discountType;

		/// <summary>
		/// Nullable, so a rule can exist with no user set.
		/// </summary>
		private Int32? forUserId;

        /// <summary>
        /// Null marks the derived value as not yet computed.
        /// </summary>
        private DiscountModelType? discountModelType = null;

		/**
		 * @return the uid
		 */
		public virtual long Uid {
			get {
				return uid;
			}
			set {
				uid = value;
			}
		}

		/**
		 * @return the discountName
		 */
		public virtual String DiscountName {
			get {
				return discountName;
			}
			set {
				discountName = value;
			}
		}

		/**
		 * @return the discountType
		 */
		public virtual String DiscountType {
			get {
				return discountType;
			}
			set {
				discountType = value;
			}
		}

		/**
		 * @return the forUserId
		 */
		public virtual Int32? ForUserId {
			get {
				return forUserId;
			}
			set {
				forUserId = value;
			}
		}

        /// <summary>
        /// Read-only and cached: after the first read, changing DiscountType does not change this
        /// value, so DiscountType must be set before this property is read.
        /// </summary>
        public virtual DiscountModelType DiscountModelType
        {
            get
            {
                if (discountModelType != null)
                {
                    return discountModelType.Value;
                }
                discountModelType = DiscountModelTypeUtil.getDiscountModelType(discountType);
                return discountModelType.Value;
            }
        }
    }
}
