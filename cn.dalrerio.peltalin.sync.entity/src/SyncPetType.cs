/*
 * Holds one pet type row: an int id, an int parentId that refers to another id, and a typeName.
 */
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncPetType : Entity
    {
        private int _id;

        public virtual int id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Non-nullable, so an unset parent reads as 0; nothing here checks it against any existing
        /// id.
        /// </summary>
        private int _parentId;

        public virtual int parentId
        {
            get { return _parentId; }
            set { _parentId = value; }
        }

        private string _typeName;

        public virtual string typeName
        {
            get { return _typeName; }
            set { _typeName = value; }
        }
    }
}
