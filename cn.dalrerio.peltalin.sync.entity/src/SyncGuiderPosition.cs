/*
 * Holds a named guider position with an optional orderIndex. The first four properties wrap
 * private fields and bookable is an auto-property, so all five behave alike to callers.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    [System.SerializableAttribute()]
    public class SyncGuiderPosition : Entity
    {
        #region Properties
        //ORG PROP|MODIFY|2018-06-23 20:36:42|int userId|userId
        //ORG PROP|MODIFY|2018-06-23 20:36:42|long uid|uid
        //ORG PROP|MODIFY|2018-06-23 20:36:42|string name|name
        //ORG PROP|MODIFY|2018-06-23 20:36:42|int? orderIndex|orderIndex

        private int _userId;
        private Int64 _uid;
        private String _name;
        private Nullable<int> _orderIndex;
        public Int64 uid {
            get { return _uid; }
            set { _uid = value; }
        }
        public String name {
            get { return _name; }
            set { _name = value; }
        }
        public Nullable<int> orderIndex {
            get { return _orderIndex; }
            set { _orderIndex = value; }
        }
        public int userId {
            get { return _userId; }
            set { _userId = value; }
        }
        /// <summary>
        /// A nullable Int16 rather than a bool; null means no value was stored, which differs from
        /// 0.
        /// </summary>
        public Nullable<Int16> bookable { get; set; }
        #endregion
    }
}
