namespace cn.dalrerio.peltalin.checkout.vo
{
    /// <summary>
    /// Values are implicit, 0 to 3 in declaration order, so inserting a member renumbers the ones
    /// after it.
    /// </summary>
    public enum ExpectedMatchingBindType
    {
        /// <summary>
        /// 无绑定
        /// </summary>
        None,
        /// <summary>
        /// 绑定到某模式
        /// </summary>
        ModelType,
        /// <summary>
        /// 绑定到某规则
        /// </summary>
        RuleType,
        /// <summary>
        /// 绑定到某规则某条小票
        /// </summary>
        RuleAndBasketType
    }
}
