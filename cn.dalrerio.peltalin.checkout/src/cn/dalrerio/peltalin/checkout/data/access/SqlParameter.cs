/*
 * Mutable name and value pair for one SQL statement parameter; neither property checks its input,
 * so a null name or value is stored as given.
 */
namespace cn.dalrerio.peltalin.checkout.data.access
{
    /// <summary>
    /// SQL语句参数.
    /// </summary>
    public class SqlParameter
    {

        private string name;

        private object value;

        public virtual string Name
        {
            get
            {
                return name;
            }
            set
            {
                this.name = value;
            }
        }


        public virtual object Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
            }
        }


    }
}
