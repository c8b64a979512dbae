/*
 * Holds a coupon alliance setting as a data object derived from Entity: a commission uid, an
 * enable int and a template string. Unlike most entities here, it has no userId or uid, and its
 * non-string values read as 0 until set.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity {
	public class SyncPromotionCouponAlliance : Entity
	{
		private long _promotionCouponCommissionUid;

		private int _enable;

		private string _template;

		public virtual long promotionCouponCommissionUid
		{
			get
			{
				return this._promotionCouponCommissionUid;
			}
			set
			{
				this._promotionCouponCommissionUid = value;
			}
		}


		public virtual int enable
		{
			get
			{
				return this._enable;
			}
			set
			{
				this._enable = value;
			}
		}


		public virtual string template
		{
			get
			{
				return this._template;
			}
			set
			{
				this._template = value;
			}
		}
	}
}
