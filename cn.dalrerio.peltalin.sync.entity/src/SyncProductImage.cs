/*
 * Carries one product image record. Every field is nullable, so an instance created with new
 * starts with all of them null, and nothing in the class fills defaults or checks values. The
 * accessors are virtual pass-throughs to private fields.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncProductImage:Entity
    {
        private int? _userId;
		private long? _uid;
		private string _productName;
		private string _barcode;
		private int? _isReview;
		/// <summary>
		/// sbyte? here while isReview is int?; both keep exactly what the setter receives, so code
		/// testing them must handle null as well as the numeric values.
		/// </summary>
		private sbyte? _isCover;
		private string _path;
		/// <summary>
		/// No setter touches these timestamps; they change only when assigned from outside.
		/// </summary>
		private DateTime? _createdDatetime;
		private DateTime? _updatedDatetime;
		private long? _productUid;

        #region Property
        public virtual int? userId
        {
            set { _userId = value; }
            get { return _userId; }
        }
		public virtual long? uid
        {
            set { _uid = value; }
            get { return _uid; }
        }
		public virtual string productName
        {
            set { _productName = value; }
            get { return _productName; }
        }
		public virtual string barcode
        {
            set { _barcode = value; }
            get { return _barcode; }
        }
		public virtual int? isReview
        {
            set { _isReview = value; }
            get { return _isReview; }
        }
		public virtual sbyte? isCover
        {
            set { _isCover = value; }
            get { return _isCover; }
        }
		public virtual string path
        {
            set { _path = value; }
            get { return _path; }
        }
		public virtual DateTime? createdDatetime
        {
            set { _createdDatetime = value; }
            get { return _createdDatetime; }
        }
		public virtual DateTime? updatedDatetime
        {
            set { _updatedDatetime = value; }
            get { return _updatedDatetime; }
        }
		public virtual long? productUid
        {
            set { _productUid = value; }
            get { return _productUid; }
        }
        #endregion
    }


}
