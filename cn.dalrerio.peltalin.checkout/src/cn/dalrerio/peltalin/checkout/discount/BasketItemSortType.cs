namespace cn.dalrerio.peltalin.checkout.discount
{
    /// <seealso cref="BasketItemSortCalculator"/>
    public enum BasketItemSortType
    {
        /// <summary>
        /// 标识升序
        /// </summary>
        ASC,
        /// <summary>
        /// 标识降序
        /// </summary>
        DESC
    }
}
