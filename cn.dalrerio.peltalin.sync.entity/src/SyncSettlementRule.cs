/*
 * Holds a uid with a discountName and a discountType, each a virtual property over a private
 * field.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    [System.SerializableAttribute()]
    public class SyncSettlementRule : Entity
    {
        #region Properties
        //ORG PROP|MODIFY|2019-01-12 12:12:27|long uid|uid
        private Int64 _uid;
        public virtual Int64 uid
        {
            get { return _uid; }
            set { _uid = value; }
        }

        //ORG PROP|MODIFY|2019-01-12 12:12:27|string discountName|discountName
        private String _discountName;
        public virtual String discountName
        {
            get { return _discountName; }
            set { _discountName = value; }
        }

        //ORG PROP|MODIFY|2019-01-12 12:12:27|string discountType|discountType
        private String _discountType;
        /// <summary>
        /// A string rather than a numeric code, so any comparison is by text, and default string
        /// equality is case-sensitive.
        /// </summary>
        public virtual String discountType
        {
            get { return _discountType; }
            set { _discountType = value; }
        }
        #endregion
    }
}
