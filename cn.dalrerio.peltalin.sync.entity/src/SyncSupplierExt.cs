/*
 * Holds extra supplier data, covering bank, tax and settlement values, keyed by supplierUid, in
 * public auto-properties with no logic.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
	public class SyncSupplierExt : Entity
	{
		public long userId
		{
			get;
			set;
		}

		public long supplierUid
		{
			get;
			set;
		}

		public string bankAccountName
		{
			get;
			set;
		}

		public string bankName
		{
			get;
			set;
		}

		public string bankAccount
		{
			get;
			set;
		}

		public string taxpayerRegisterNumber
		{
			get;
			set;
		}

		public string invoiceTitle
		{
			get;
			set;
		}

		/// <summary>
		/// settlementType is nullable but settlementValue is a plain int, so a supplier with no
		/// type set still reports a value of 0.
		/// </summary>
		public short? settlementType
		{
			get;
			set;
		}

		public int settlementValue
		{
			get;
			set;
		}

		public DateTime? createdDatetime
		{
			get;
			set;
		}

		public DateTime? updatedDatetime
		{
			get;
			set;
		}

		public SyncSupplierExt()
		{
		}
	}
}
