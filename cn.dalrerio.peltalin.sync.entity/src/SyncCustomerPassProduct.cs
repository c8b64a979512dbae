/*
 * Holds one record linking a customer to a pass product, as a data object derived from Entity with
 * plain get/set properties and no validation. customerUid and passProductUid are long? keys,
 * availableTimes is a nullable count and buyDate is a DateTime?. Every value reads as null until
 * it is set.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// 实体类
    /// </summary>
	public class SyncCustomerPassProduct : Entity
	{

		private long? _uid;

		/// <summary>
		/// userId and chargeUserId are separate int? values, and nothing here requires them to
		/// match.
		/// </summary>
		private int? _userId;

		private int? _chargeUserId;

		private long? _customerUid;

		private long? _passProductUid;

		/// <summary>
		/// availableTimes is stored as given. Nothing here decrements it or stops it from going
		/// negative.
		/// </summary>
		private int? _availableTimes;

		private DateTime? _buyDate;

		/// <summary>
		/// This is free text with no check here against any list of methods.
		/// </summary>
		private string _payMethod;

		private long? _cashierUid;


		public virtual long? uid
		{
			get
			{
				return this._uid;
			}
			set
			{
				this._uid = value;
			}
		}


		public virtual int? userId
		{
			get
			{
				return this._userId;
			}
			set
			{
				this._userId = value;
			}
		}


		public virtual int? chargeUserId
		{
			get
			{
				return this._chargeUserId;
			}
			set
			{
				this._chargeUserId = value;
			}
		}


		public virtual long? customerUid
		{
			get
			{
				return this._customerUid;
			}
			set
			{
				this._customerUid = value;
			}
		}


		public virtual long? passProductUid
		{
			get
			{
				return this._passProductUid;
			}
			set
			{
				this._passProductUid = value;
			}
		}


		public virtual int? availableTimes
		{
			get
			{
				return this._availableTimes;
			}
			set
			{
				this._availableTimes = value;
			}
		}


		public virtual DateTime? buyDate
		{
			get
			{
				return this._buyDate;
			}
			set
			{
				this._buyDate = value;
			}
		}


		public virtual string payMethod
		{
			get
			{
				return this._payMethod;
			}
			set
			{
				this._payMethod = value;
			}
		}


		public virtual long? cashierUid
		{
			get
			{
				return this._cashierUid;
			}
			set
			{
				this._cashierUid = value;
			}
		}
	}
}
