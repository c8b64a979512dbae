/*
 * Holds one pay method switch row as a data object derived from Entity: the user, the method name,
 * its numeric code, an enable value, a display name and a channel string. None of the properties
 * is virtual, and nothing checks that payMethod and payMethodCode agree.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// 支付方式开关表
    /// </summary>
	public class SyncPayMethodSwitch : Entity
	{
		private int? _userId;

		private string _payMethod;

		/// <summary>
		/// This is a non-nullable int, so an unset code reads as 0.
		/// </summary>
		private int _payMethodCode;

		private int? _enable;


		public int? userId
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


		public string payMethod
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


		public int payMethodCode
		{
			get
			{
				return this._payMethodCode;
			}
			set
			{
				this._payMethodCode = value;
			}
		}


		public int? enable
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

        /// <summary>
        ///自定义支付方式中文名称
        ///</summary>
        public string showName { get; set; }
        
        /// <summary>
        ///第三方支付通道
        ///</summary>
        public string payChannel { get; set; }
	}
}
