/*
 * Records one printer image carrying a userId and uid, with its name, a path string and a
 * timestamp.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncPrinterImage : Entity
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

        private string _imageName;

        public virtual string imageName
        {
            get { return _imageName; }
            set { _imageName = value; }
        }

        /// <summary>
        /// A plain string; the class does not check that the path exists or resolve it.
        /// </summary>
        private string _imagePath;

        public virtual string imagePath
        {
            get { return _imagePath; }
            set { _imagePath = value; }
        }

        /// <summary>
        /// Non-nullable, so an unset time reads as DateTime.MinValue.
        /// </summary>
        private DateTime _datetime;

        public virtual DateTime datetime
        {
            get { return _datetime; }
            set { _datetime = value; }
        }
    }

}
