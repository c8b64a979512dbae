/*
 * Holds only a numeric key; PromotionRuleConfiguration counts a key above zero as an opened pass
 * product and copies this object through Clone.
 */
namespace cn.dalrerio.peltalin.checkout.domain
{
    public class CustomerPassProduct
    {
        private long uid;

        public virtual long Uid
        {
            get
            {
                return uid;
            }
            set
            {
                this.uid = value;
            }
        }

        public CustomerPassProduct Clone()
        {
            return (CustomerPassProduct)MemberwiseClone();
        }
    }
}
