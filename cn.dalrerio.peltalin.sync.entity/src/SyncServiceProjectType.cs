/*
 * Describes a service project type with an id, a userId, a uid, an enable integer, a typeName and
 * an order position. Every field except typeName is a non-nullable integer starting at zero;
 * typeName starts as null.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncServiceProjectType : Entity
    {

        private int _id = new int();
        public virtual int id
        {
            get { return this._id; }
            set { this._id = value; }
        }

        private int _userId = new int();
        public virtual int userId
        {
            get { return this._userId; }
            set { this._userId = value; }
        }

        private long _uid = new long();
        public virtual long uid
        {
            get { return this._uid; }
            set { this._uid = value; }
        }


        /// <summary>
        /// An int, not a bool, so values other than 0 and 1 are accepted.
        /// </summary>
        private int _enable = new int();
        public virtual int enable
        {
            get { return this._enable; }
            set { this._enable = value; }
        }

        private string _typeName = null;
        public virtual string typeName
        {
            get { return this._typeName; }
            set { this._typeName = value; }
        }

        /// <summary>
        /// Non-nullable, so an unset position reads 0; nothing here sorts by it.
        /// </summary>
        private int _order = new int();
        public virtual int order
        {
            get { return this._order; }
            set { this._order = value; }
        }


    }

}
