/*
 * Holds a single qrCodeUrl string, null until set, with no other state.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncWxCardConfig : Entity
    {

        private string _qrCodeUrl = null;
        public virtual string qrCodeUrl
        {
            get { return this._qrCodeUrl; }
            set { this._qrCodeUrl = value; }
        }


    }

}
