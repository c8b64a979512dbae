/*
 * Holds per-user print template options. Each option is kept either in a private field behind a
 * virtual property or in a plain auto-property. Each template kind pairs a nullable int selection
 * with one or more template strings. Nothing here ties the selection to the strings, so changing
 * one leaves the others as they were.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
	public class SyncUserOptionExt : Entity
	{
		private int? _userId;

		/// <summary>
		/// Nullable selections start as null, which callers can tell apart from a selection of 0.
		/// </summary>
		private int? _selectedPreTicketPrinterTemplate;

		private string _preTicketPrinterTemplate;

		/// <summary>
		/// Template strings are stored as given, and no parsing or size check happens here.
		/// </summary>
		private string _preTicketPrinterTemplate80;

		private int? _selectedDeliveryPrinterTemplate;

		private string _deliveryPrinterTemplate;

		private string _deliveryPrinterTemplate80;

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

		public virtual int? selectedPreTicketPrinterTemplate
		{
			get
			{
				return this._selectedPreTicketPrinterTemplate;
			}
			set
			{
				this._selectedPreTicketPrinterTemplate = value;
			}
		}

		public virtual string preTicketPrinterTemplate
		{
			get
			{
				return this._preTicketPrinterTemplate;
			}
			set
			{
				this._preTicketPrinterTemplate = value;
			}
		}

		public virtual string preTicketPrinterTemplate80
		{
			get
			{
				return this._preTicketPrinterTemplate80;
			}
			set
			{
				this._preTicketPrinterTemplate80 = value;
			}
		}

		public virtual int? selectedDeliveryPrinterTemplate
		{
			get
			{
				return this._selectedDeliveryPrinterTemplate;
			}
			set
			{
				this._selectedDeliveryPrinterTemplate = value;
			}
		}

		public virtual string deliveryPrinterTemplate
		{
			get
			{
				return this._deliveryPrinterTemplate;
			}
			set
			{
				this._deliveryPrinterTemplate = value;
			}
		}

		public virtual string deliveryPrinterTemplate80
		{
			get
			{
				return this._deliveryPrinterTemplate80;
			}
			set
			{
				this._deliveryPrinterTemplate80 = value;
			}
		}

		/// <summary>
		/// The reserve template values are non-virtual auto-properties, unlike the field-backed
		/// ones above, so subclasses cannot override them; this kind also carries a 110 string that
		/// the other two kinds lack here.
		/// </summary>
		public int? selectedReservePrinterTemplate
		{
			get;
			set;
		}

		public string reservePrinterTemplate
		{
			get;
			set;
		}

		public string reservePrinterTemplate80
		{
			get;
			set;
		}

		public string reservePrinterTemplate110
		{
			get;
			set;
		}

		public SyncUserOptionExt()
		{
		}
	}
}
