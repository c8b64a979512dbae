/*
 * Marks whether a charge is on goods or is an additional fee.
 */
using System;

namespace cn.dalrerio.peltalin.checkout.vo
{

    [Serializable]
    public enum SubjectType
    {
        Goods, // 商品计费
        Additional // 附加费
    }
}
