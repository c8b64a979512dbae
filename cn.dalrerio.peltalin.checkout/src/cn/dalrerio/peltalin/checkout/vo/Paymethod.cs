/*
 * Pairs a payment method's integer code with the nullable amount paid by it, as two freely
 * settable values with no checks.
 */
namespace cn.dalrerio.peltalin.checkout.vo
{
    public class Paymethod
    {

        /**
         * 支付方式
         */
        private int code;


        /**
        * 支付金额 
        */
        private decimal? amount;

        public decimal? Amount
        {
            get { return amount; }
            set { amount = value; }
        }
        public int Code
        {
            get { return code; }
            set { code = value; }
        }
    }
}
