/*
 * Holds one discard reason row as a data object derived from Entity: a user id, a uid, the reason
 * text and an enable value. Every value except the string is non-nullable, so unset numbers read
 * as 0, and an unsaved reason cannot be told apart from one with id 0.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// 作废原因
    /// </summary>
    public class SyncDiscardReason : Entity
    {
        private int _userId;

        private long _uid;

        private string _detail;

        /// <summary>
        /// This is a private auto-property rather than a field. The public enable wrapper reads and
        /// writes it just as it would a field.
        /// </summary>
        private int _enable { get; set; }

        public virtual int userId
        {
            get
            {
                return this._userId;
            }
            set
            {
                this._userId = value;
            }
        }


        public virtual long uid
        {
            get
            {
                return this._uid;
            }
            set
            {
                this._uid = value;
            }
        }


        /// <summary>
        /// Unlike userId and uid, detail and enable are not virtual, so a derived type cannot
        /// override them.
        /// </summary>
        public string detail
        {
            get
            {
                return this._detail;
            }
            set
            {
                this._detail = value;
            }
        }


        public int enable
        {
            get
            {
                return this._enable;
            }
            set
            {
                this._enable = value;
            }
        }
    }
}
