/*
 * Plain data holder for a customer category's points settings: a normal multiple, a birthday
 * multiple and a nullable day range, all read and written as given. No multiple is applied here.
 */
namespace cn.dalrerio.peltalin.checkout.domain
{
    public class CustomerCategoryPointRule
    {
        private long categoryUid;

        private decimal? nomalMultiple;

        private decimal? birthdayMultiple;

        private int? dayRange;

        public virtual long CategoryUid { get { return categoryUid; } set { categoryUid = value; } }

        public virtual decimal? NomalMultiple { get { return nomalMultiple; } set { nomalMultiple = value; } }

        public virtual decimal? BirthdayMultiple { get { return birthdayMultiple; } set { birthdayMultiple = value; } }

        public virtual int? DayRange { get { return dayRange; } set { dayRange = value; } }
    }
}
