/*
 * Column metadata holding only a name; the virtual Name property reads and writes its backing
 * field with no checks.
 */
namespace cn.dalrerio.peltalin.checkout.data.access
{
    /// <summary>
    /// 列元数据.
    /// </summary>
    public class Column
    {
        private string name;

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
    }
}
