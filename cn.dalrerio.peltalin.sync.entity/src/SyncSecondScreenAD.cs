/*
 * Holds one secondary-screen advertisement: owner user id, uid, title, ad type code, file URL,
 * optional order index, enabled flag, creation time, optional start and end times and a range
 * type. Each property stores and returns its field unchanged. Non-nullable members read 0 or
 * DateTime.MinValue until assigned, while orderIndex, startDateTime and endDateTime stay null.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// 收银机端副屏广告实体类
    /// </summary>
    public class SyncSecondScreenAD : Entity
    {
        private int _userId;
        private long _uid;
        private string _title;
        /// <summary>
        /// The type code is an int with no range check, so values outside the documented codes pass
        /// through unchanged.
        /// </summary>
        private int _adType;
        private string _fileUrl;
        private int? _orderIndex;
        private int _enabled;
        private DateTime _createdDateTime;
        private DateTime? _startDateTime;
        private DateTime? _endDateTime;
        /// <summary>
        /// Because rangeType is a short, it holds at most 32767, unlike the int members.
        /// </summary>
        private short _rangeType;

        public virtual int userId
        {
            get { return _userId; }
            set { _userId = value; }
        }
     
        public virtual long uid
        {
            get { return _uid; }
            set { _uid = value; }
        }
     
        public virtual string title
        {
            get { return _title; }
            set { _title = value; }
        }
     
        /// <summary>
        /// 广告类型[0:图片][1:视频]
        /// </summary>
        public virtual int adType
        {
            get { return _adType; }
            set { _adType = value; }
        }
     
        /// <summary>
        /// 视频或者是图片地址路径
        /// </summary>
        public virtual string fileUrl
        {
            get { return _fileUrl; }
            set { _fileUrl = value; }
        }
     
        public virtual int? orderIndex
        {
            get { return _orderIndex; }
            set { _orderIndex = value; }
        }

        public virtual int enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public virtual DateTime createdDateTime
        {
            get { return _createdDateTime; }
            set { _createdDateTime = value; }
        }

        /// <summary>
        /// Start and end are independent nullable values; nothing here checks that start comes
        /// before end.
        /// </summary>
        public virtual DateTime? startDateTime
        {
            get { return _startDateTime; }
            set { _startDateTime = value; }
        }

        public virtual DateTime? endDateTime
        {
            get { return _endDateTime; }
            set { _endDateTime = value; }
        }

        public virtual short rangeType
        {
            get { return _rangeType; }
            set { _rangeType = value; }
        }
    }
}
