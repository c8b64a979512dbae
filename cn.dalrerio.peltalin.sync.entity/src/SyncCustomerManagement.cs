/*
 * Holds member-management settings for one user: a customer day, its point multiple and type, a
 * default category uid for the client, and a customerDays string. userId defaults to 0 and every
 * other member to null. Properties pass values through unchanged.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// 前台会员管理设置
    /// </summary>
    public class SyncCustomerManagement : Entity
    {
        private int _userId;
        private int? _customerDay;
        private decimal? _customerDayPointMultiple;
        private int? _customerDayType;
        private long? _defaultCategoryUidForClient;
        /// <summary>
        /// customerDay is a single int?, while customerDays is a string, so several days can only
        /// be carried as text. Any format for that text is set by code outside this class.
        /// </summary>
        private string _customerDays;

        public virtual int userId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        public virtual int? customerDay
        {
            get { return _customerDay; }
            set { _customerDay = value; }
        }

        /// <summary>
        /// decimal? keeps fractional multiples such as 1.5 exact.
        /// </summary>
        public virtual decimal? customerDayPointMultiple
        {
            get { return _customerDayPointMultiple; }
            set { _customerDayPointMultiple = value; }
        }

        public virtual int? customerDayType
        {
            get { return _customerDayType; }
            set { _customerDayType = value; }
        }

        public virtual long? defaultCategoryUidForClient
        {
            get { return _defaultCategoryUidForClient; }
            set { _defaultCategoryUidForClient = value; }
        }

        public virtual string customerDays
        {
            get { return _customerDays; }
            set { _customerDays = value; }
        }
    }
}
