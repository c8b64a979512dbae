/*
 * Holds a named rate. The rate is an optional decimal that stays null until it is set, and neither
 * property checks its value.
 */
using System;

namespace cn.dalrerio.peltalin.checkout.vo
{
    public class AdditionalRatePriceItem
    {

        private String name;

        private Decimal? rate;


        public virtual Decimal? Rate
        {
            get { return this.rate; }
            set { this.rate = value; }
        }
        public virtual String Name
        {
            get { return this.name; }
            set { this.name = value; }
        }
    }
}
