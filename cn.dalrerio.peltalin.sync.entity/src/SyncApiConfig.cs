/*
 * Carries one API configuration record keyed by an int userId and an int typeNumber, with its
 * settings kept as raw JSON text.
 */
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncApiConfig : Entity
    {
        private int _userId;

        public virtual int userId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        private int _typeNumber;

        public virtual int typeNumber
        {
            get { return _typeNumber; }
            set { _typeNumber = value; }
        }

        /// <summary>
        /// Never parsed here; null or malformed text is stored as given.
        /// </summary>
        private string _customJson;

        public virtual string customJson
        {
            get { return _customJson; }
            set { _customJson = value; }
        }
    }
}
