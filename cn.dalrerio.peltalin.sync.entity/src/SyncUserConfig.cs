/*
 * Holds one configuration entry for a user as a numeric type key and a string value. userId and
 * configTypeNumber read 0 until assigned, and configValue is kept as raw text that callers must
 * interpret.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncUserConfig : Entity
    {

        private int _userId;
        private int _configTypeNumber;
        private string _configValue;

        public virtual int userId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        public virtual int configTypeNumber
        {
            get { return _configTypeNumber; }
            set { _configTypeNumber = value; }
        }

        public virtual string configValue
        {
            get { return _configValue; }
            set { _configValue = value; }
        }
    }
}
