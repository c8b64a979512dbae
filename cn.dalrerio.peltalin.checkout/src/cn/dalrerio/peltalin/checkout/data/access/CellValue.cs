/*
 * Wraps one raw query cell object and converts it on request to string, int, long, decimal or
 * DateTime; every conversion returns null when the cell holds null.
 */
using System;

namespace cn.dalrerio.peltalin.checkout.data.access
{
    public class CellValue
    {
        private object value;

        public CellValue(object value)
        {
            this.value = value;
        }

        public virtual string convertToString()
        {
            if (value == null)
            {
                return null;
            }
            return value.ToString();
        }

        public virtual int? convertToInteger()
        {
            if (value == null)
            {
                return null;
            }
            // A boxed int passes this test and is unboxed directly; anything else goes through its
            // string form, so a long 42 becomes "42" and then 42, and text that is not a whole
            // number in range throws.
            if (value is int?)
            {
                return (int?)value;
            }
            return Convert.ToInt32(convertToString());
        }

        public virtual long? convertToLong()
        {
            if (value == null)
            {
                return null;
            }
            if (value is long?)
            {
                return (long?)value;
            }
            return Convert.ToInt64(convertToString());
        }

        public virtual decimal? convertToDecimal()
        {
            if (value == null)
            {
                return null;
            }
            return decimal.Parse(convertToString());
        }

        public virtual DateTime? convertToDateTime()
        {
            if (value == null)
            {
                return null;
            }
            return Convert.ToDateTime(value);
        }

    }
}
