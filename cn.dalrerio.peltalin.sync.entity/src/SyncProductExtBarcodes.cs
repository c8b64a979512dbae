/*
 * Associates an extra barcode string with a product uid and keeps both, along with userId, uid and
 * a creation time, in private fields behind virtual properties.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
	public class SyncProductExtBarcodes : Entity
	{
		private int _userId;

		/// <summary>
		/// _uid is nullable while _productUid is not, so a new record can lack its own uid yet
		/// still report productUid 0.
		/// </summary>
		private long? _uid;

		private long _productUid;

		/// <summary>
		/// Stored as given: no trimming, format check or uniqueness check happens here.
		/// </summary>
		private string _extBarcode;

		private DateTime? _createdDatetime;

		public virtual int userId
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

		public virtual long productUid
		{
			get
			{
				return this._productUid;
			}
			set
			{
				this._productUid = value;
			}
		}

		public virtual string extBarcode
		{
			get
			{
				return this._extBarcode;
			}
			set
			{
				this._extBarcode = value;
			}
		}

		public virtual DateTime? createdDatetime
		{
			get
			{
				return this._createdDatetime;
			}
			set
			{
				this._createdDatetime = value;
			}
		}

		public SyncProductExtBarcodes()
		{
		}
	}
}
