/*
 * Describes one label printer carrying a userId: its uid, name, a printType code and two text
 * settings for restaurant area and order print rule.
 */
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncUserLabelPrinter : Entity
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

        private string _name;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        private int _printType;

        public virtual int printType
        {
            get { return _printType; }
            set { _printType = value; }
        }

        /// <summary>
        /// Both this and orderPrintTypeRule are raw strings; their format is not parsed or checked
        /// here, so any text or null is stored.
        /// </summary>
        private string _restaurantArea;

        public virtual string restaurantArea
        {
            get { return _restaurantArea; }
            set { _restaurantArea = value; }
        }

        private string _orderPrintTypeRule;

        public virtual string orderPrintTypeRule
        {
            get { return _orderPrintTypeRule; }
            set { _orderPrintTypeRule = value; }
        }
    }

}
