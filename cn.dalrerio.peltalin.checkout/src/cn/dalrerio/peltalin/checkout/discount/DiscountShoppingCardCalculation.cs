/*
 * Splits shopping card money across basket items and records how much each card and each item
 * take. calculateBind covers an item with cards of the rule named by its first
 * shopping-card-enabled discount composite, writing into the PayFeeContext dictionaries.
 * calculateDefault goes through cards in credential order. For each card it first sets
 * CanUseAmount from scratch dictionaries, then sets RealUseAmount by writing into the shared
 * PayFeeContext, so earlier cards use up item money before later ones. An item's remaining money
 * is its tax-inclusive total minus what is already used plus its ext amount. A card's spendable
 * money is capped by its rule's PayLimit percentage of the eligible items' total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cn.dalrerio.peltalin.checkout.vo;
using cn.dalrerio.peltalin.checkout.domain;
using cn.dalrerio.peltalin.checkout.util;


namespace cn.dalrerio.peltalin.checkout.discount
{
    /// <summary>
    /// Holds the context and result passed in at construction; each helper reads the credentials
    /// and basket items from them.
    /// </summary>
    public class DiscountShoppingCardCalculation
    {
        private DiscountContext context;

        private DiscountResult result;

        public DiscountShoppingCardCalculation(DiscountContext context, DiscountResult result)
        {
            this.context = context;
            this.result = result;
        }

        /// <summary>
        /// A fresh PayFeeContext is built from result's basket items, so the returned item amounts
        /// come from binding alone.
        /// </summary>
        public virtual IDictionary<BasketItem, decimal?> getShoppingCardBasketItemBindUseMoney()
        {
            PayFeeContext payFeeContext = new PayFeeContext(result.DiscountBasketItems);

            calculateBind(payFeeContext);

            return payFeeContext.BasketItemAmount;
        }

        public void calculateBind(PayFeeContext payFeeContext)
        {
            // With no shopping cards the PayFeeContext is left untouched.
            if (context.DiscountCredential.ShoppingCards.Count <= 0)
            {
                return;
            }

            foreach (BasketItem basketItem in payFeeContext.BasketItems)
            {
                decimal? basketItemRemainMoney = getBasketItemRemainMoney(payFeeContext.BasketItemExt, payFeeContext.BasketItemAmount, basketItem);
                if (!(basketItemRemainMoney > decimal.Zero))
                {
                    continue;
                }

                // Items with no shopping-card-enabled composite, or whose rule uid is 0, are not
                // bound to any card.
                long? shoppingCardRuleUid = getShoppingCardRuleUid(basketItem );
                if (shoppingCardRuleUid == null || shoppingCardRuleUid==0)
                {
                    continue;
                }
                foreach (ShoppingCard shoppingCard in context.DiscountCredential.ShoppingCards)
                {
                    // Only cards whose rule uid equals the item's bound rule uid are used.
                    if (shoppingCard.ShoppingCardRuleUid != shoppingCardRuleUid)
                    {
                        continue;
                    }
                    decimal? shoppingCardRemainMoney = getShoppingCardRemainMoney(payFeeContext, shoppingCard);
                    if (!(shoppingCardRemainMoney > decimal.Zero))
                    {
                        continue;
                    }
                    decimal? useMoney = 0;
                    // The amount used is the smaller of the two remainders. For example, card 30
                    // and item 50 uses 30 and leaves 20 for the next card; card 80 and item 50
                    // uses 50 and the loop stops.
                    if (shoppingCardRemainMoney > basketItemRemainMoney)
                    {
                        useMoney = basketItemRemainMoney;
                    }
                    else
                    {
                        useMoney = shoppingCardRemainMoney;
                    }
                    addBasketItemUseMoney(payFeeContext.BasketItemAmount, basketItem, useMoney);
                    addShoppingCardUseMoney(payFeeContext.ShoppingCardAmount, shoppingCard, useMoney);
                    basketItemRemainMoney -= useMoney;
                    // This decrement is local only; the next item recomputes the card's remainder
                    // from ShoppingCardAmount.
                    shoppingCardRemainMoney -= useMoney;
                    if (basketItemRemainMoney <= decimal.Zero)
                    {
                        break;
                    }
                }
            }
        }


        /// <summary>
        /// Returns the rule uid from the first composite whose configuration has shopping card
        /// open, or null when none does.
        /// </summary>
        private long? getShoppingCardRuleUid(BasketItem basketItem)
        {
            foreach (DiscountComposite discountComposite in basketItem.DiscountComposites)
            {
                PromotionRuleConfiguration promotionRuleConfiguration = discountComposite.DiscountCompositeGroup.DiscountModel.PromotionRuleConfiguration;
                if (!promotionRuleConfiguration.isOpenShoppingCard())
                {
                    continue;
                }
                return promotionRuleConfiguration.ShoppingCardRule.Uid;
            }
            return null;
        }

        /// <summary>
        /// Order matters. A card's CanUseAmount ignores other cards' usage. Its RealUseAmount is
        /// reduced by what earlier cards in the list have already written into ShoppingCardAmount.
        /// </summary>
        public void calculateDefault(PayFeeContext payFeeContext)
        {
            if (context.DiscountCredential.ShoppingCards.Count <= 0)
            {
                return;
            }
            foreach (ShoppingCard shoppingCard in context.DiscountCredential.ShoppingCards)
            {
                calculateCanUseAmount(payFeeContext, shoppingCard);

                calculateUseAmount(payFeeContext, shoppingCard);
            }
        }

        private void calculateUseAmount(PayFeeContext payFeeContext, ShoppingCard shoppingCard)
        {
            decimal? shoppingCardEnableMoney = getShoppingCardRemainMoney(payFeeContext, shoppingCard);
            if (shoppingCardEnableMoney > decimal.Zero)
            {
                // Writes into the shared PayFeeContext dictionaries, reducing what later cards and
                // items can use.
                calculateBasketItems(payFeeContext, payFeeContext.ShoppingCardAmount, payFeeContext.BasketItemAmount, shoppingCard, shoppingCardEnableMoney);
            }

            decimal? realUseAmount = default(decimal?);
            // RealUseAmount is the card's total in ShoppingCardAmount, including any amount
            // recorded there before this call, or zero when the card has none.
            if (!payFeeContext.ShoppingCardAmount.TryGetValue(shoppingCard, out realUseAmount))
            {
                realUseAmount = decimal.Zero;
            }

            shoppingCard.RealUseAmount=(realUseAmount);
        }

        private void calculateCanUseAmount(PayFeeContext payFeeContext, ShoppingCard shoppingCard)
        {
            decimal? shoppingCardEnableMoney = getShoppingCardEnableMaxMoney(payFeeContext, shoppingCard);
            if (!(shoppingCardEnableMoney > decimal.Zero))
            {
                shoppingCard.CanUseAmount=(new decimal?(decimal.Zero));
            }
            else
            {
                // Scratch dictionaries keep this estimate from changing the PayFeeContext, so
                // CanUseAmount is what the card could cover on its own.
                IDictionary<ShoppingCard, decimal?> shoppingCardUses = new Dictionary<ShoppingCard, decimal?>();
                IDictionary<BasketItem, decimal?> basketItemUses = new Dictionary<BasketItem, decimal?>();

                calculateBasketItems(payFeeContext, shoppingCardUses, basketItemUses, shoppingCard, shoppingCardEnableMoney);

                decimal? canUseAmount = null;
                if (!shoppingCardUses.TryGetValue(shoppingCard, out canUseAmount))
                {
                    canUseAmount = decimal.Zero;
                }
                shoppingCard.CanUseAmount=(canUseAmount);
            }
        }

        private void calculateBasketItems(PayFeeContext payFeeContext, IDictionary<ShoppingCard, decimal?> shoppingCardUses, IDictionary<BasketItem, decimal?> basketItemUses, ShoppingCard shoppingCard, decimal? shoppingCardRemainMoney)
        {
            // Only basket items that filterByShoppingCard accepts for this card are considered.
            IList<BasketItem> basketItems = BasketItemUtil.filterByShoppingCard(payFeeContext.BasketItems, shoppingCard);

            foreach (BasketItem basketItem in basketItems)
            {
                // When the switch is on for this user, items lacking a SHOPPING_CARD discount
                // model are skipped.
                if (DiscountSwitch.shoppingCardUnsuperPromotion(context.UserId) && !basketItem.hasDiscountModel(new DiscountModel(DiscountModelType.SHOPPING_CARD)))
                {
                    continue;
                }
                decimal? basketItemRemainMoney = getBasketItemRemainMoney(payFeeContext.BasketItemExt, basketItemUses, basketItem);
                if (!(basketItemRemainMoney > decimal.Zero))
                {
                    continue;
                }

                decimal? useMoney = 0;
                if (shoppingCardRemainMoney > basketItemRemainMoney)
                {
                    useMoney = basketItemRemainMoney;
                }
                else
                {
                    useMoney = shoppingCardRemainMoney;
                }

                addBasketItemUseMoney(basketItemUses, basketItem, useMoney);
                addShoppingCardUseMoney(shoppingCardUses, shoppingCard, useMoney);

                basketItemRemainMoney -= useMoney;
                shoppingCardRemainMoney -= useMoney;
                // Stops at the first point where the card has nothing left; a null remainder also
                // ends the loop.
                if (!(shoppingCardRemainMoney > decimal.Zero))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Adds money to the item's running total, starting from zero; a null money makes the
        /// stored sum null under lifted decimal arithmetic.
        /// </summary>
        private void addBasketItemUseMoney(IDictionary<BasketItem, decimal?> basketItemUses, BasketItem basketItem, decimal? money)
        {
            decimal? originalUseMoney = default(decimal?);
            if (!basketItemUses.TryGetValue(basketItem, out originalUseMoney))
            {
                originalUseMoney = decimal.Zero;
            }
            basketItemUses[basketItem] = originalUseMoney + money;
        }

        private void addShoppingCardUseMoney(IDictionary<ShoppingCard, decimal?> shoppingCardUses, ShoppingCard shoppingCard, decimal? money)
        {
            decimal? originalUseMoney = default(decimal?);
            if (!shoppingCardUses.TryGetValue(shoppingCard, out originalUseMoney))
            {
                originalUseMoney = decimal.Zero;
            }
            shoppingCardUses[shoppingCard] = originalUseMoney + money;
        }

        /// <summary>
        /// The card's spendable amount minus what ShoppingCardAmount already records for it.
        /// </summary>
        private decimal? getShoppingCardRemainMoney(PayFeeContext payFeeContext, ShoppingCard shoppingCard)
        {
            decimal? currentUseMoney = default(decimal?);
            if (!payFeeContext.ShoppingCardAmount.TryGetValue(shoppingCard, out currentUseMoney))
            {
                currentUseMoney = decimal.Zero;
            }

            decimal? currentEnableMoney = getShoppingCardEnableMoney(payFeeContext, shoppingCard);

            return currentEnableMoney - currentUseMoney;
        }

        /// <summary>
        /// Starts from UseAmount when it is positive, otherwise Balance. PayLimit is read as a
        /// percentage. For example, eligible total 200 and PayLimit 20 give 4000/100 = 40 after
        /// rounding; if another card of the same rule already used 15, the share is 25; with
        /// balance 100 the result is 25.
        /// </summary>
        private decimal? getShoppingCardEnableMoney(PayFeeContext payFeeContext, ShoppingCard shoppingCard)
        {
            int ratio = 100; // 金额换算比例
            decimal? shoppingCardEnableMoney = (shoppingCard.UseAmount > 0) ? shoppingCard.UseAmount : shoppingCard.Balance;

            //使用限制，例如会员卡仅支持会员日使用20%
            if (shoppingCard.ShoppingCardRule != null && shoppingCard.ShoppingCardRule.PayLimit != null)
            {
                IList<BasketItem> basketItems = BasketItemUtil.filterByShoppingCard(payFeeContext.BasketItems, shoppingCard);
                decimal? totalMoney = BasketItemUtil.totalMoneyWithTax((DiscountMode?)null, basketItems);   //折扣前金额
                decimal? allowPayMoney = totalMoney * shoppingCard.ShoppingCardRule.PayLimit;
                decimal? sharePayMoney = NumberUtil.getMoneyAfterRound(allowPayMoney / ratio);  //卡券限制可支付金额

                foreach (KeyValuePair<ShoppingCard, decimal?> entry in payFeeContext.ShoppingCardAmount)
                {
                    if (!entry.Key.ShoppingCardRuleUid.Equals(shoppingCard.ShoppingCardRuleUid))
                    {
                        continue;
                    }
                    // The card's own usage is not subtracted here, because
                    // getShoppingCardRemainMoney subtracts it afterwards.
                    if (entry.Key.Uid.Equals(shoppingCard.Uid))
                    {
                        continue;
                    }
                    sharePayMoney -= entry.Value;
                }

                //任何一个卡券达到使用限制，均表示该订单会员卡全部使用完成
                if (sharePayMoney!=null && shoppingCardEnableMoney!=null && sharePayMoney < shoppingCardEnableMoney)
                {
                    shoppingCardEnableMoney = sharePayMoney;
                }
            }
            return shoppingCardEnableMoney;
        }

        /// <summary>
        /// Unlike getShoppingCardEnableMoney, this always starts from Balance and does not subtract
        /// other cards' usage. A null comparison is false, so a null share leaves the balance as it
        /// is.
        /// </summary>
        private decimal? getShoppingCardEnableMaxMoney(PayFeeContext payFeeContext, ShoppingCard shoppingCard)
        {
            int ratio = 100; // 金额换算比例

            decimal? shoppingCardEnableMoney = shoppingCard.Balance;

            //使用限制，例如会员卡仅支持会员日使用20%
            if (shoppingCard.ShoppingCardRule != null && shoppingCard.ShoppingCardRule.PayLimit != null)
            {
                IList<BasketItem> basketItems = BasketItemUtil.filterByShoppingCard(payFeeContext.BasketItems, shoppingCard);
                decimal? totalMoney = BasketItemUtil.totalMoneyWithTax((DiscountMode?)null, basketItems);   //折扣前金额
                decimal? allowPayMoney = totalMoney * shoppingCard.ShoppingCardRule.PayLimit;
                decimal? sharePayMoney = NumberUtil.getMoneyAfterRound(allowPayMoney / ratio);  //卡券限制可支付金额

                //任何一个卡券达到使用限制，均表示该订单会员卡全部使用完成
                if (sharePayMoney < shoppingCardEnableMoney)
                {
                    shoppingCardEnableMoney = sharePayMoney;
                }
            }
            return shoppingCardEnableMoney;
        }

        /// <summary>
        /// Tax-inclusive total before any discount mode, minus money already used, plus the ext
        /// amount; for example 100 - 30 + 5 = 75.
        /// </summary>
        private decimal? getBasketItemRemainMoney(IDictionary<BasketItem, decimal?> basketItemExt, IDictionary<BasketItem, decimal?> basketItemUses, BasketItem basketItem)
        {
            decimal? useMoney = default(decimal?);
            if (!basketItemUses.TryGetValue(basketItem, out useMoney))
            {
                useMoney = decimal.Zero;
            }
            decimal? extMoney = default(decimal?);
            if (!basketItemExt.TryGetValue(basketItem, out extMoney))
            {
                extMoney = decimal.Zero;
            }
            return basketItem.getTotalMoneyWithTax((DiscountMode?)null) - useMoney + extMoney;
        }

    }
}
