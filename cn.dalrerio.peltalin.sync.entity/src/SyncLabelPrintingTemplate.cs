/*
 * Holds one label template carrying a userId: type codes, the template body in two text forms,
 * print settings as JSON, a title and a text value for the spec type.
 */
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncLabelPrintingTemplate : Entity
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

        /// <summary>
        /// A short, so only values from -32768 to 32767 fit; no allowed codes are defined here.
        /// </summary>
        private short _labelType;

        public virtual short labelType
        {
            get { return _labelType; }
            set { _labelType = value; }
        }

        private short _specType;

        public virtual short specType
        {
            get { return _specType; }
            set { _specType = value; }
        }

        /// <summary>
        /// Kept alongside templateJson as a separate string; the class does not derive either from
        /// the other or keep them in step.
        /// </summary>
        private string _template;

        public virtual string template
        {
            get { return _template; }
            set { _template = value; }
        }

        private string _templateJson;

        public virtual string templateJson
        {
            get { return _templateJson; }
            set { _templateJson = value; }
        }

        /// <summary>
        /// Raw JSON text, not parsed or checked here.
        /// </summary>
        private string _printSettingJson;

        public string printSettingJson
        {
            get { return _printSettingJson; }
            set { _printSettingJson = value; }
        }

        private string _title;

        public virtual string title
        {
            get { return _title; }
            set { _title = value; }
        }

        /// <summary>
        /// A string companion to the short specType; nothing here keeps the two consistent.
        /// </summary>
        private string _specTypeValue;

        public virtual string specTypeValue
        {
            get { return _specTypeValue; }
            set { _specTypeValue = value; }
        }
    }
}
