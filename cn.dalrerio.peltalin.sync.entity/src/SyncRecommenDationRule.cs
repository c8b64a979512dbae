/*
 * Holds a recommendation rule carrying a userId: its uid, name and a ruleType code.
 */
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncRecommenDationRule : Entity
    {
        private int _userId;

        public virtual int userId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        private long _uid;

        public virtual long uid
        {
            get { return _uid; }
            set { _uid = value; }
        }

        private string _name;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// 0:智能推荐 1:人工推荐
        /// </summary>
        private int _ruleType;

        /// <summary>
        /// A plain int, so values other than the two documented on the field are stored without
        /// complaint; an unset rule reads as 0.
        /// </summary>
        public int ruleType
        {
            get { return _ruleType; }
            set { _ruleType = value; }
        }
    }
}
