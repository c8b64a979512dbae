/*
 * Carries text attributes for a product (material, STC, performStandard, originalPlace) and an
 * optional tagPrice. It is keyed by userId and an optional productUid, and each property is a
 * virtual wrapper over a private field.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    //[SYS_ADD_ENTITY|2019-10-14 09:46:58]
    [System.SerializableAttribute()]
    public class SyncProductAttributeForClothing : Entity
    {
        #region Properties
        //ORG PROP|MODIFY|2019-10-14 12:09:00|int userId|userId
        //ORG PROP|MODIFY|2019-10-14 12:09:00|long? productUid|productUid
        //ORG PROP|MODIFY|2019-10-14 12:09:00|string material|material
        //ORG PROP|MODIFY|2019-10-14 12:09:00|string STC|sTC
        //ORG PROP|MODIFY|2019-10-14 12:09:00|string performStandard|performStandard
        //ORG PROP|MODIFY|2019-10-14 12:09:00|string originalPlace|originalPlace
        //ORG PROP|MODIFY|2019-10-14 12:09:00|decimal? tagPrice|tagPrice

        private int _userId;

        /// <summary>
        /// Nullable, so an instance can exist with no product uid; readers should check HasValue
        /// first.
        /// </summary>
        private Nullable<Int64> _productUid;

        private String _material;

        private String _STC;

        private String _performStandard;

        private String _originalPlace;

        /// <summary>
        /// Null means no tag price was stored, which differs from a price of 0.
        /// </summary>
        private Nullable<Decimal> _tagPrice;
        public virtual Int32 userId {
            get { return _userId; }
            set { _userId = value; }
        }
        public virtual Nullable<Int64> productUid {
            get { return _productUid; }
            set { _productUid = value; }
        }
        public virtual String material {
            get { return _material; }
            set { _material = value; }
        }
        public virtual String STC {
            get { return _STC; }
            set { _STC = value; }
        }
        public virtual String performStandard {
            get { return _performStandard; }
            set { _performStandard = value; }
        }
        public virtual String originalPlace {
            get { return _originalPlace; }
            set { _originalPlace = value; }
        }
        public virtual Nullable<Decimal> tagPrice {
            get { return _tagPrice; }
            set { _tagPrice = value; }
        }
        #endregion
    }
}
