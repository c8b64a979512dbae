/*
 * Tracks a selected PassProduct together with how many times it has been used. The count starts at
 * 0 and is raised through addUseTimes.
 */
using cn.dalrerio.peltalin.checkout.domain;

namespace cn.dalrerio.peltalin.checkout.vo
{
    public class SelectPassProduct
    {

        private PassProduct passProduct;

        private int useTimes = 0;

        public SelectPassProduct(PassProduct passProduct)
        {
            this.passProduct = passProduct;
        }

        public PassProduct PassProduct
        {
            get
            {
                return passProduct;
            }

            set
            {
                passProduct = value;
            }
        }

        public int UseTimes
        {
            get
            {
                return useTimes;
            }

            set
            {
                useTimes = value;
            }
        }

        /// <summary>
        /// Adds to the running count instead of replacing it. There is no upper or lower bound, so
        /// a negative argument lowers the count.
        /// </summary>
        public void addUseTimes(int useTimes)
        {
            this.useTimes += useTimes;
        }
    }
}
