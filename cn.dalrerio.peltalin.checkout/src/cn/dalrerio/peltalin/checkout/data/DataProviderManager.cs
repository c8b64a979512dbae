/*
 * Keeps one process-wide DataProvider in a static field; it starts null, so a provider must be
 * assigned before the getter is read.
 */
namespace cn.dalrerio.peltalin.checkout.data
{
    using cn.dalrerio.peltalin.checkout.data;

    /// <summary>
    /// 数据提供者管理器
    /// </summary>
    public class DataProviderManager
    {
        /// <summary>
        /// 设置数据的提供者
        /// </summary>
        private static DataProvider dataProvider = null;

        /// <summary>
        /// 获取数据提供者
        /// </summary>
        public static DataProvider DataProvider
        {
            get
            {
                return DataProviderManager.dataProvider;
            }

            set
            {
                // Assigning replaces the provider for every caller, with no locking.
                DataProviderManager.dataProvider = value;
            }
        }
    }
}
