/*
 * Holds one chosen attribute of a self-service order item as group, name and value text, together
 * with the product attribute uid, and is keyed by its own id.
 */
using DalreRio.Ood.Kernel;
namespace cn.dalrerio.peltalin.sync.entity
{
    /// <summary>
    /// Attribute attached to a self-service order item through productOrderItemId, which matches
    /// SyncSelfServiceOrderItem.id.
    /// </summary>
    public  class SyncSelfServiceOrderItemAttribute : Entity
    {
        public long id
        {
            set;
            get;
        }
        /// <summary>
        /// A non-nullable long, so an attribute that is not attached to any item reads 0, not null.
        /// </summary>
        public long productOrderItemId
        {
            set;
            get;
        }
        public long productAttributeUid
        {
            set;
            get;
        }
        public string attributeGroup
        {
            set;
            get;
        }
        public string attributeName
        {
            set;
            get;
        }
        public string attributeValue
        {
            set;
            get;
        }

    }
}
