/*
 * Holds a named tag group with an optional orderIndex and an Int16 groupType code, exposed through
 * virtual properties over private fields.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    [System.SerializableAttribute()]
    public class SyncGuiderTagGroup : Entity
    {
        #region Properties
        //ORG PROP|MODIFY|2018-06-24 12:47:08|int userId|userId
        //ORG PROP|MODIFY|2018-06-24 12:47:08|long uid|uid
        //ORG PROP|MODIFY|2018-06-24 12:47:08|string name|name
        //ORG PROP|MODIFY|2018-06-24 12:47:08|int? orderIndex|orderIndex
        //ORG PROP|MODIFY|2018-06-24 12:47:08|short groupType|groupType

        private int _userId;

        private Int64 _uid;

        private String _name;

        private Nullable<int> _orderIndex;

        /// <summary>
        /// Declared as short and exposed as Int16; these are the same type, so the property does no
        /// conversion.
        /// </summary>
        private short _groupType;
        public virtual Int32 userId
        {
            get { return _userId; }
            set { _userId = value; }
        }
        public virtual Int64 uid
        {
            get { return _uid; }
            set { _uid = value; }
        }
        public virtual String name
        {
            get { return _name; }
            set { _name = value; }
        }
        /// <summary>
        /// Null means no order was stored; any code that sorts these entries has to decide where
        /// null entries go.
        /// </summary>
        public virtual Nullable<int> orderIndex
        {
            get { return _orderIndex; }
            set { _orderIndex = value; }
        }
        public virtual Int16 groupType
        {
            get { return _groupType; }
            set { _groupType = value; }
        }
        #endregion
    }
}
