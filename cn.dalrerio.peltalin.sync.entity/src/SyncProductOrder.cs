/*
 * Holds only an order number string, as a data object derived from Entity. The property is not
 * virtual and stores any text or null.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncProductOrder : Entity
    {

        private string _orderNo ;

        public string orderNo
        {
            get { return _orderNo; }
            set { _orderNo = value; }
        }
    }

}
