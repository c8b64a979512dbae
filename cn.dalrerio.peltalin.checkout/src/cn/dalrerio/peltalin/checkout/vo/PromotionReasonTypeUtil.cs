/*
 * Maps each PromotionReasonType to a fixed Chinese description string, through a switch with one
 * case per type. The lookup is what PromotionReason uses for its default text.
 */
using System;

namespace cn.dalrerio.peltalin.checkout.vo
{
    public class PromotionReasonTypeUtil
    {
        public static String getTypeReason(PromotionReasonType type)
        {
            switch (type)
            {
                case PromotionReasonType.DateTime:
                    return "未在生效时间内";
                case PromotionReasonType.ForCustomer:
                    return "会员专享不满足";
                case PromotionReasonType.Paymethod:
                    return "支付方式不满足";
                case PromotionReasonType.Mode:
                    return "促销模式不满足";
                case PromotionReasonType.Mutex:
                    return "不可叠加使用";
                case PromotionReasonType.BasketItem:
                    return "消费商品不满足";
                case PromotionReasonType.MoneyRequire:
                    return "消费金额未达到";
                case PromotionReasonType.CountLimit:
                    return "超出使用次数限制";
                // Eight types have a text. Any other value, such as a new enum member, gets null,
                // so callers that show the reason have to handle a missing description.
                default:
                    return null;
            }
        }
    }
}
