/*
 * Declares plain data holders for restaurant tables, suppliers, users, user options, nutrients,
 * printers and operation reasons, each deriving from Entity and carrying no behavior beyond
 * storing values. It also sets up the sync configuration. A process-wide singleton container holds
 * the SQL dialect, SQL executor, exception logger, parameter converter, an ordered consumer list
 * and a MappingCollection that groups Mapping objects by entity name. Callers fill the container
 * through setters that return it, so calls chain, and later look mappings up by entity name; a
 * name with no registered mapping yields null. The remaining interfaces fix the shapes of query
 * steps and the contracts for consumers, SQL execution, exception logging and parameter
 * conversion.
 */
namespace cn.dalrerio.peltalin.sync.entity
{
	using System;
	using System.Collections.Generic;
	using DalreRio.Ood.Kernel;
	
	/// <summary>
	/// Every value is nullable, so a column never assigned reads back as null rather than a type
	/// default. Each accessor reads or writes its backing field with no validation or conversion.
	/// All properties are virtual except seatingFee.
	/// </summary>
	public class SyncRestaurantTable : Entity
	{
		
		
		/// <summary>
		/// userId is a 32-bit int?, while uid and restaurantAreaUid below are 64-bit long?.
		/// </summary>
		private System.Nullable<int> _userId;
		
		private String _number;
		
		private String _name;
		
		private System.Nullable<int> _enable;
		
		private System.Nullable<System.DateTime> _createdDatetime;
		
		private System.Nullable<System.DateTime> _updatedDatetime;
		
		/// <summary>
		/// uid and restaurantAreaUid are long?, so copying them into an int-typed userId elsewhere
		/// would need an explicit narrowing cast.
		/// </summary>
		private System.Nullable<long> _uid;
		
		private System.Nullable<long> _restaurantAreaUid;
		
		private System.Nullable<int> _tableOrder;
		
		private System.Nullable<int> _seatingQuantity;
		
		/// <summary>
		/// tableType is short? and enable is int?; no set of allowed values is enforced here, so
		/// any number in range is stored.
		/// </summary>
		private System.Nullable<short> _tableType;
		
		/// <summary>
		/// Fee values use decimal, so amounts such as 0.10 are held exactly rather than as binary
		/// fractions; null and negative values are accepted as they are.
		/// </summary>
		private System.Nullable<decimal> _seatingMinFeeLimit;
		
		private System.Nullable<decimal> _seatingFee;
		public virtual System.Nullable<int> userId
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
		
		public virtual String number
		{
			get
			{
				return this._number;
			}
			set
			{
				this._number = value;
			}
		}
		
		public virtual String name
		{
			get
			{
				return this._name;
			}
			set
			{
				this._name = value;
			}
		}
		
		public virtual System.Nullable<int> enable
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
		
		public virtual System.Nullable<System.DateTime> createdDatetime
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
		
		public virtual System.Nullable<System.DateTime> updatedDatetime
		{
			get
			{
				return this._updatedDatetime;
			}
			set
			{
				this._updatedDatetime = value;
			}
		}
		
		public virtual System.Nullable<long> uid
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
		
		public virtual System.Nullable<long> restaurantAreaUid
		{
			get
			{
				return this._restaurantAreaUid;
			}
			set
			{
				this._restaurantAreaUid = value;
			}
		}
		
		public virtual System.Nullable<int> tableOrder
		{
			get
			{
				return this._tableOrder;
			}
			set
			{
				this._tableOrder = value;
			}
		}
		
		public virtual System.Nullable<int> seatingQuantity
		{
			get
			{
				return this._seatingQuantity;
			}
			set
			{
				this._seatingQuantity = value;
			}
		}
		
		public virtual System.Nullable<short> tableType
		{
			get
			{
				return this._tableType;
			}
			set
			{
				this._tableType = value;
			}
		}
		
		public System.Nullable<decimal> seatingFee
		{
			get
			{
				return this._seatingFee;
			}
			set
			{
				this._seatingFee = value;
			}
		}
		
		public virtual System.Nullable<decimal> seatingMinFeeLimit
		{
			get
			{
				return this._seatingMinFeeLimit;
			}
			set
			{
				this._seatingMinFeeLimit = value;
			}
		}
	}
}
namespace cn.dalrerio.peltalin.sync.entity
{
	using System;
	using System.Collections.Generic;
	using DalreRio.Ood.Kernel;
	
	/// <summary>
	/// Uses auto-properties instead of explicit fields. uid, userId and enable are non-nullable, so
	/// an unassigned instance reports 0 for them rather than null; only the two timestamps are
	/// nullable. None of these properties is virtual.
	/// </summary>
	public class SyncSupplier : Entity
	{
		
		public long uid
		{
			get;
			set;
		}
		
		public string number
		{
			get;
			set;
		}
		
		/// <summary>
		/// userId is a long here, unlike the int or int? userId on the other entities in this
		/// namespace.
		/// </summary>
		public long userId
		{
			get;
			set;
		}
		
		public string name
		{
			get;
			set;
		}
		
		public string linkman
		{
			get;
			set;
		}
		
		public string gender
		{
			get;
			set;
		}
		
		public string tel
		{
			get;
			set;
		}
		
		public string email
		{
			get;
			set;
		}
		
		public string address
		{
			get;
			set;
		}
		
		public string remarks
		{
			get;
			set;
		}
		
		/// <summary>
		/// enable is a plain int, so "not set" and 0 cannot be told apart.
		/// </summary>
		public int enable
		{
			get;
			set;
		}
		
		public Nullable<DateTime> createdDatetime
		{
			get;
			set;
		}
		
		public Nullable<DateTime> updatedDatetime
		{
			get;
			set;
		}
	}
}
namespace cn.dalrerio.peltalin.sync.entity
{
	using System;
	using System.Collections.Generic;
	using DalreRio.Ood.Kernel;
	
	/// <summary>
	/// Every value is a string and starts as null. This type declares no uid or userId of its own,
	/// so any identifier must come from the Entity base.
	/// </summary>
	public class SyncUser : Entity
	{
		
		private string _account;
		
		private string _email;
		
		private string _address;
		
		private string _tel;
		
		private string _company;
		
		private string _industry;
		
		private string _secondIndustry;
		
		private string _password;
		public virtual string account
		{
			get
			{
				return this._account;
			}
			set
			{
				this._account = value;
			}
		}
		
		public virtual string email
		{
			get
			{
				return this._email;
			}
			set
			{
				this._email = value;
			}
		}
		
		public virtual string address
		{
			get
			{
				return this._address;
			}
			set
			{
				this._address = value;
			}
		}
		
		public virtual string tel
		{
			get
			{
				return this._tel;
			}
			set
			{
				this._tel = value;
			}
		}
		
		public virtual string company
		{
			get
			{
				return this._company;
			}
			set
			{
				this._company = value;
			}
		}
		
		public virtual string industry
		{
			get
			{
				return this._industry;
			}
			set
			{
				this._industry = value;
			}
		}
		
		public virtual string secondIndustry
		{
			get
			{
				return this._secondIndustry;
			}
			set
			{
				this._secondIndustry = value;
			}
		}
		
		public virtual string password
		{
			get
			{
				return this._password;
			}
			set
			{
				this._password = value;
			}
		}
	}
}
namespace cn.dalrerio.peltalin.sync.entity
{
	using System;
	using System.Collections.Generic;
	using DalreRio.Ood.Kernel;
	
	/// <summary>
	/// Mixes nullable and non-nullable members. The plain int flags such as stockBelowZero and the
	/// balance settings read 0 when never assigned, while the nullable ones read null, so a
	/// consumer checking for "unset" has to treat the two groups differently.
	/// </summary>
	public class SyncUserOption : Entity
	{
		
		
		private Nullable<int> _userId;
		
		private Nullable<decimal> _amountExchangePoint;
		
		private Nullable<decimal> _pointExchangeAmount;
		
		/// <summary>
		/// populateFromStore is a signed byte, so only values from -128 to 127 fit.
		/// </summary>
		private Nullable<sbyte> _populateFromStore;
		
		private Nullable<decimal> _weeklySalesTarget;
		
		/// <summary>
		/// Ticket templates come as three strings, kitchen and chit templates as two each, and each
		/// group has a separate int? selector; this class does not link a selector value to any of
		/// the strings.
		/// </summary>
		private string _ticketPrinterTemplate;
		
		private string _ticketPrinterTemplate80;
		
		private string _ticketPrinterTemplate110;
		
		private Nullable<int> _selectedTicketPrinterTemplate;
		
		private string _kitchenPrinterTemplate;
		
		private string _kitchenPrinterTemplate80;
		
		private Nullable<int> _selectedKitchenPrinterTemplate;
		
		private string _chitPrinterTemplate;
		
		private string _chitPrinterTemplate80;
		
		private Nullable<int> _selectedChitPrinterTemplate;
		
		/// <summary>
		/// From here to balanceRoundingFen the settings are non-nullable ints whose default is 0.
		/// </summary>
		private int _barcodeProductPoint;
		
		private int _stockBelowZero;
		
		private int _balanceKeepWindow;
		
		private int _balanceWipeZeroJiao;
		
		private int _balanceWipeZeroFen;
		
		private int _balanceRoundingYuan;
		
		private int _balanceRoundingJiao;
		
		private int _balanceRoundingFen;
		
		private string _ticketReceiptMessage;
		
		private int _webOrderRewarning;
		
		private int _customerPayAuth;
		
		private int _customerPaidSendSms;
		
		private string _labelMessage;
		
		private Nullable<int> _shareCustomer;
		
		/// <summary>
		/// Rates are stored as given: null, 0, negative or values above 1 all pass through without
		/// checks.
		/// </summary>
		private Nullable<decimal> _taxFeeRate;
		
		private Nullable<decimal> _serviceFeeRate;
		
		/// <summary>
		/// customerRechargeToHeadquarter and showCustomerSecretInfoAtTerminal are int?, so null
		/// stays distinct from 0.
		/// </summary>
		private Nullable<int> _customerRechargeToHeadquarter;
		
		private Nullable<int> _showCustomerSecretInfoAtTerminal;
		
		/// <summary>
		/// Held as one raw string; any list format inside it is left to whoever writes and reads
		/// it, and no parsing happens here.
		/// </summary>
		private string _balanceWipeLimitPayMethods;
		public virtual Nullable<int> userId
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
		
		public virtual Nullable<decimal> amountExchangePoint
		{
			get
			{
				return this._amountExchangePoint;
			}
			set
			{
				this._amountExchangePoint = value;
			}
		}
		
		public virtual Nullable<decimal> pointExchangeAmount
		{
			get
			{
				return this._pointExchangeAmount;
			}
			set
			{
				this._pointExchangeAmount = value;
			}
		}
		
		public virtual Nullable<sbyte> populateFromStore
		{
			get
			{
				return this._populateFromStore;
			}
			set
			{
				this._populateFromStore = value;
			}
		}
		
		public virtual Nullable<decimal> weeklySalesTarget
		{
			get
			{
				return this._weeklySalesTarget;
			}
			set
			{
				this._weeklySalesTarget = value;
			}
		}
		
		public virtual string ticketPrinterTemplate
		{
			get
			{
				return this._ticketPrinterTemplate;
			}
			set
			{
				this._ticketPrinterTemplate = value;
			}
		}
		
		public virtual string ticketPrinterTemplate80
		{
			get
			{
				return this._ticketPrinterTemplate80;
			}
			set
			{
				this._ticketPrinterTemplate80 = value;
			}
		}
		
		public virtual string ticketPrinterTemplate110
		{
			get
			{
				return this._ticketPrinterTemplate110;
			}
			set
			{
				this._ticketPrinterTemplate110 = value;
			}
		}
		
		public virtual Nullable<int> selectedTicketPrinterTemplate
		{
			get
			{
				return this._selectedTicketPrinterTemplate;
			}
			set
			{
				this._selectedTicketPrinterTemplate = value;
			}
		}
		
		public virtual string kitchenPrinterTemplate
		{
			get
			{
				return this._kitchenPrinterTemplate;
			}
			set
			{
				this._kitchenPrinterTemplate = value;
			}
		}
		
		public virtual string kitchenPrinterTemplate80
		{
			get
			{
				return this._kitchenPrinterTemplate80;
			}
			set
			{
				this._kitchenPrinterTemplate80 = value;
			}
		}
		
		public virtual Nullable<int> selectedKitchenPrinterTemplate
		{
			get
			{
				return this._selectedKitchenPrinterTemplate;
			}
			set
			{
				this._selectedKitchenPrinterTemplate = value;
			}
		}
		
		public virtual string chitPrinterTemplate
		{
			get
			{
				return this._chitPrinterTemplate;
			}
			set
			{
				this._chitPrinterTemplate = value;
			}
		}
		
		public virtual string chitPrinterTemplate80
		{
			get
			{
				return this._chitPrinterTemplate80;
			}
			set
			{
				this._chitPrinterTemplate80 = value;
			}
		}
		
		public virtual Nullable<int> selectedChitPrinterTemplate
		{
			get
			{
				return this._selectedChitPrinterTemplate;
			}
			set
			{
				this._selectedChitPrinterTemplate = value;
			}
		}
		
		public virtual int barcodeProductPoint
		{
			get
			{
				return this._barcodeProductPoint;
			}
			set
			{
				this._barcodeProductPoint = value;
			}
		}
		
		public virtual int stockBelowZero
		{
			get
			{
				return this._stockBelowZero;
			}
			set
			{
				this._stockBelowZero = value;
			}
		}
		
		public virtual int balanceKeepWindow
		{
			get
			{
				return this._balanceKeepWindow;
			}
			set
			{
				this._balanceKeepWindow = value;
			}
		}
		
		public virtual int balanceWipeZeroJiao
		{
			get
			{
				return this._balanceWipeZeroJiao;
			}
			set
			{
				this._balanceWipeZeroJiao = value;
			}
		}
		
		public virtual int balanceWipeZeroFen
		{
			get
			{
				return this._balanceWipeZeroFen;
			}
			set
			{
				this._balanceWipeZeroFen = value;
			}
		}
		
		public virtual int balanceRoundingYuan
		{
			get
			{
				return this._balanceRoundingYuan;
			}
			set
			{
				this._balanceRoundingYuan = value;
			}
		}
		
		public virtual int balanceRoundingJiao
		{
			get
			{
				return this._balanceRoundingJiao;
			}
			set
			{
				this._balanceRoundingJiao = value;
			}
		}
		
		public virtual int balanceRoundingFen
		{
			get
			{
				return this._balanceRoundingFen;
			}
			set
			{
				this._balanceRoundingFen = value;
			}
		}
		
		public virtual string ticketReceiptMessage
		{
			get
			{
				return this._ticketReceiptMessage;
			}
			set
			{
				this._ticketReceiptMessage = value;
			}
		}
		
		public virtual int webOrderRewarning
		{
			get
			{
				return this._webOrderRewarning;
			}
			set
			{
				this._webOrderRewarning = value;
			}
		}
		
		public virtual int customerPayAuth
		{
			get
			{
				return this._customerPayAuth;
			}
			set
			{
				this._customerPayAuth = value;
			}
		}
		
		public virtual int customerPaidSendSms
		{
			get
			{
				return this._customerPaidSendSms;
			}
			set
			{
				this._customerPaidSendSms = value;
			}
		}
		
		public virtual string labelMessage
		{
			get
			{
				return this._labelMessage;
			}
			set
			{
				this._labelMessage = value;
			}
		}
		
		public virtual Nullable<int> shareCustomer
		{
			get
			{
				return this._shareCustomer;
			}
			set
			{
				this._shareCustomer = value;
			}
		}
		
		public virtual Nullable<decimal> taxFeeRate
		{
			get
			{
				return this._taxFeeRate;
			}
			set
			{
				this._taxFeeRate = value;
			}
		}
		
		public virtual Nullable<decimal> serviceFeeRate
		{
			get
			{
				return this._serviceFeeRate;
			}
			set
			{
				this._serviceFeeRate = value;
			}
		}
		
		public virtual Nullable<int> customerRechargeToHeadquarter
		{
			get
			{
				return this._customerRechargeToHeadquarter;
			}
			set
			{
				this._customerRechargeToHeadquarter = value;
			}
		}
		
		public virtual Nullable<int> showCustomerSecretInfoAtTerminal
		{
			get
			{
				return this._showCustomerSecretInfoAtTerminal;
			}
			set
			{
				this._showCustomerSecretInfoAtTerminal = value;
			}
		}
		
		public virtual string balanceWipeLimitPayMethods
		{
			get
			{
				return this._balanceWipeLimitPayMethods;
			}
			set
			{
				this._balanceWipeLimitPayMethods = value;
			}
		}
	}
}
namespace cn.dalrerio.peltalin.sync.entity
{
	using System;
	using System.Collections.Generic;
	using DalreRio.Ood.Kernel;
	
	/// <summary>
	/// uid and userId are non-nullable and default to 0; standardQuantity is the only nullable
	/// value, so an unset quantity stays null instead of 0.
	/// </summary>
	public class SyncNutrient : Entity
	{
		
		
		private int _userId;
		
		private long _uid;
		
		private string _name;
		
		private string _unitName;
		
		private Nullable<decimal> _standardQuantity;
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
		
		public virtual long uid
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
		
		public virtual string name
		{
			get
			{
				return this._name;
			}
			set
			{
				this._name = value;
			}
		}
		
		public virtual string unitName
		{
			get
			{
				return this._unitName;
			}
			set
			{
				this._unitName = value;
			}
		}
		
		public virtual Nullable<decimal> standardQuantity
		{
			get
			{
				return this._standardQuantity;
			}
			set
			{
				this._standardQuantity = value;
			}
		}
	}
}
namespace cn.dalrerio.peltalin.sync.entity
{
	using System;
	using System.Collections.Generic;
	using DalreRio.Ood.Kernel;
	
	/// <summary>
	/// printType is a plain int with default 0. restaurantArea and orderPrintTypeRule are stored as
	/// raw strings and, unlike the other members, are not virtual.
	/// </summary>
	public class SyncUserPrinter : Entity
	{
		
		
		private int _userId;
		
		private long _uid;
		
		private string _name;
		
		private int _printType;
		
		private string _restaurantArea;
		
		private string _orderPrintTypeRule;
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
		
		public virtual long uid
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
		
		public virtual string name
		{
			get
			{
				return this._name;
			}
			set
			{
				this._name = value;
			}
		}
		
		public virtual int printType
		{
			get
			{
				return this._printType;
			}
			set
			{
				this._printType = value;
			}
		}
		
		public string restaurantArea
		{
			get
			{
				return this._restaurantArea;
			}
			set
			{
				this._restaurantArea = value;
			}
		}
		
		public string orderPrintTypeRule
		{
			get
			{
				return this._orderPrintTypeRule;
			}
			set
			{
				this._orderPrintTypeRule = value;
			}
		}
	}
}
namespace cn.dalrerio.peltalin.sync.entity
{
	using System;
	using System.Collections.Generic;
	using DalreRio.Ood.Kernel;
	
	/// <summary>
	/// enable, type and updateDatetime keep their values in private auto-properties rather than
	/// fields, and the public properties below wrap them. updateDatetime is a non-nullable
	/// DateTime, so an unassigned instance reads DateTime.MinValue rather than null.
	/// </summary>
	public class SyncUserOperationReason : Entity
	{
		
		private int _userId;
		
		private long _uid;
		
		private string _detail;
		
		/// <summary>
		/// Private auto-property that serves as the storage behind the public enable property.
		/// </summary>
		private short _enable
		{
			get;
			set;
		}
		
		private short _type
		{
			get;
			set;
		}
		
		/// <summary>
		/// Non-nullable, so it cannot express a missing timestamp.
		/// </summary>
		private DateTime _updateDatetime
		{
			get;
			set;
		}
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
		
		public virtual long uid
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
		
		/// <summary>
		/// detail, enable, type and updateDatetime are not virtual, unlike userId and uid.
		/// </summary>
		public string detail
		{
			get
			{
				return this._detail;
			}
			set
			{
				this._detail = value;
			}
		}
		
		public short enable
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
		
		public short type
		{
			get
			{
				return this._type;
			}
			set
			{
				this._type = value;
			}
		}
		
		public DateTime updateDatetime
		{
			get
			{
				return this._updateDatetime;
			}
			set
			{
				this._updateDatetime = value;
			}
		}
	}
}
namespace cn.dalrerio.peltalin.sync.configuration
{
	using System;
	using System.Collections.Generic;
	using cn.dalrerio.peltalin.sync.mapping;
	using cn.dalrerio.peltalin.sync.sqlbuilder;
	using cn.dalrerio.peltalin.sync.subscription;


	/// <summary>
	/// Groups Mapping objects by their entityName, keeping each name's mappings in insertion order.
	/// One entity name can carry several mappings.
	/// </summary>
	public class MappingCollection
	{
		/// <summary>
		/// Keys use the default string comparer, which is case-sensitive, so "Order" and "order"
		/// are separate entries.
		/// </summary>
		private IDictionary<string, IList<Mapping>> entityNameAndMapping = new Dictionary<string, IList<Mapping>>();

		/// <summary>
		/// Returns the stored list itself rather than a copy, so a caller that modifies it changes
		/// the collection. An unknown name gives null, not an empty list, and a null name throws
		/// from ContainsKey.
		/// </summary>
		public virtual IList<Mapping> get(string entityName)
		{
			if(!entityNameAndMapping.ContainsKey(entityName)) return null;
			return entityNameAndMapping[entityName];
		}

		/// <summary>
		/// Creates the list when a name first appears, then appends. Duplicates are not checked:
		/// adding mapping A for "order" twice, then B, makes get("order") return [A, A, B]. Returns
		/// this so calls chain.
		/// </summary>
		public virtual MappingCollection add(Mapping mapping)
		{
			if(!entityNameAndMapping.ContainsKey(mapping.entityName))
			{
				entityNameAndMapping[mapping.entityName] = new List<Mapping>();
			}

			entityNameAndMapping[mapping.entityName].Add(mapping);
			
			return this;
		}		

		/// <summary>
		/// With isClear set, every entity's list is dropped before adding, including names that are
		/// absent from mappings. The default false appends to the existing lists. Enumeration is
		/// lazy, so a failure partway leaves earlier mappings added.
		/// </summary>
		public virtual void addRange(IEnumerable<Mapping> mappings, bool isClear = false)
		{
			if(isClear)
			{
				entityNameAndMapping.Clear();
			}

			foreach(Mapping mapping in mappings)
			{
				add(mapping);
			}
		}
	}

	/// <summary>
	/// Single shared instance built once when the type is initialized; the private constructor
	/// stops any other instance from being made. Every setter assigns directly and returns the
	/// container, so configuration can chain, for example
	/// instance.setDialect(d).setSqlExecutor(e).add(m).
	/// </summary>
	public class SyncConfigurationContainer
	{
		private static SyncConfigurationContainer ourInstance = new SyncConfigurationContainer();
		public static SyncConfigurationContainer instance
		{
			get
			{
				return ourInstance;
			}
		}

		private SyncConfigurationContainer()
		{
		}

		/// <summary>
		/// Null until setDialect is called; a later call replaces the earlier value.
		/// </summary>
		private Dialect _dialect;

		public virtual Dialect dialect
		{
			get
			{
				return _dialect;
			}
		}

		/// <summary>
		/// Accepts null, which clears the dialect.
		/// </summary>
		public virtual SyncConfigurationContainer setDialect(Dialect dialect)
		{
			_dialect = dialect;

			return this;
		}

		/// <summary>
		/// Created together with the container and never replaced. add and get delegate to it, and
		/// the mappingCollection property exposes it so addRange can reload mappings in bulk.
		/// </summary>
		private MappingCollection _mappingCollection = new MappingCollection();
		

		public virtual SyncConfigurationContainer add(Mapping mapping)
		{
			_mappingCollection.add(mapping);

			return this;
		}

		/// <summary>
		/// Same result as MappingCollection.get, including null for a name with no mappings and the
		/// live list for a known one.
		/// </summary>
		public virtual IList<Mapping> get(string entityName)
		{
			return _mappingCollection.get(entityName);
		}

		/// <summary>
		/// Null until setSqlExecutor is called, so anything reading sqlExecutor before
		/// configuration gets null.
		/// </summary>
		private SQLExecutor _sqlExecutor;

		public virtual SQLExecutor sqlExecutor
		{
			get
			{
				return _sqlExecutor;
			}
		}

		public virtual SyncConfigurationContainer setSqlExecutor(SQLExecutor sqlExecutor)
		{
			_sqlExecutor = sqlExecutor;

			return this;
		}

		/// <summary>
		/// Null until setExceptionLogger runs.
		/// </summary>
		private ExceptionLogger _exceptionLogger;

		public virtual ExceptionLogger exceptionLogger
		{
			get
			{
				return _exceptionLogger;
			}
		}

		public virtual SyncConfigurationContainer setExceptionLogger(ExceptionLogger exceptionLogger)
		{
			_exceptionLogger = exceptionLogger;

			return this;
		}

		/// <summary>
		/// Consumers are kept in the order they are added, duplicates included. The consumers
		/// property returns this same list, so adding to it bypasses addConsumer.
		/// </summary>
		private IList<Consumer> _consumers = new List<Consumer>();

		public virtual SyncConfigurationContainer addConsumer(Consumer consumer)
		{
			_consumers.Add(consumer);

			return this;
		}

		public virtual IList<Consumer> consumers
		{
			get
			{
				return _consumers;
			}
		}

		public virtual MappingCollection mappingCollection
		{
			get
			{
				return _mappingCollection;
			}
		}

		/// <summary>
		/// Null until setParameterConverter is called.
		/// </summary>
		private ParameterConverter _parameterConverter;

		public virtual ParameterConverter parameterConverter
		{
			get
			{
				return _parameterConverter;
			}
		}

		public virtual SyncConfigurationContainer setParameterConverter(ParameterConverter parameterConverter)
		{
			_parameterConverter = parameterConverter;

			return this;
		}
	}
}
namespace cn.dalrerio.peltalin.sync
{
	using System;

	/// <summary>
	/// One-method contract for reporting an exception; the parameter carries the exception instance
	/// itself.
	/// </summary>
	public interface ExceptionLogger
	{
		void logError(Exception expression);
	}
}
namespace cn.dalrerio.peltalin.sync.configuration
{
	using System;

	/// <summary>
	/// convertToString turns a parameter into text. convertToObject receives a type code alongside
	/// that text so an implementation can choose the target type.
	/// </summary>
	public interface ParameterConverter
	{
		string convertToString(object parameter);
		object convertToObject(string value, string typeCode);
	}
}
namespace cn.dalrerio.peltalin.sync.query
{
	using System.Collections.Generic;

	/// <summary>
	/// Exposes a single read-only parameter typed as object.
	/// </summary>
	public interface ParameterFunction
	{
		object parameter
		{
			get;
		}
	}

	/// <summary>
	/// Names the action and the target entity, and both can be reassigned.
	/// </summary>
	public interface ActionStep
	{
		string actionName
		{
			get;
			set;
		}

		string entityName
		{
			get;
			set;
		}
	}

	/// <summary>
	/// Each step points to the one before it through prev, so a built query is a chain that is
	/// walked backward from its last step.
	/// </summary>
	public interface QueryStep
	{
		QueryStep prev
		{
			get;
		}
	}

	/// <summary>
	/// Update, insert and select steps each expose their expressions as a list; the order of that
	/// list is whatever the implementation supplies.
	/// </summary>
	public interface UpdateFieldStep
	{
		IList<Expression> expressions
		{
			get;
		}
	}

	public interface ConditionStep
	{
		Condition condition
		{
			get;
		}
	}

	public interface InsertFieldStep
	{
		IList<Expression> expressions
		{
			get;
		}
	}

	/// <summary>
	/// limitSize and limitStart are nullable, so a select step can leave either unset.
	/// </summary>
	public interface SelectFieldStep
	{
		IList<Expression> expressions
		{
			get;
		}

		int? limitSize
		{
			get;
		}

		int? limitStart
		{
			get;
		}
	}
}
namespace cn.dalrerio.peltalin.sync.subscription
{
	using System.Collections.Generic;
	using cn.dalrerio.peltalin.sync.query;
	using SQLParameter = cn.dalrerio.peltalin.checkout.data.access.SqlParameter;
	using RowResult = cn.dalrerio.peltalin.checkout.data.access.Row;

	/// <summary>
	/// Called with a SyncDefinition together with a ConsumptionResult and returns nothing, so any
	/// outcome has to be recorded through the result object.
	/// </summary>
	public interface Consumer
	{
		void consume(SyncDefinition syncDefinition, ConsumptionResult consumptionResult);		
	}

	public static class Consumer_Fields
	{
		/// <summary>
		/// The value of this constant is identical to its name.
		/// </summary>
		public const string EXCEPTION_ON_SYNC_DEFINITION_ITEM = "EXCEPTION_ON_SYNC_DEFINITION_ITEM";
	}

	/// <summary>
	/// executeSQL runs a statement and returns nothing. query returns rows as a list. Both take
	/// parameters as the checkout data-access SqlParameter type, which is aliased above.
	/// </summary>
	public interface SQLExecutor
	{
		void executeSQL(string sql, IList<SQLParameter>  sqlParameters);
		IList<RowResult> query(string sql, IList<SQLParameter> sqlParameters);
	}
}
