/*
 * Models a gift promotion rule whose required items, gift items and selection rules arrive as
 * delimited strings through plain setters and are read back as typed values. RequireItems and
 * GiftItems hand their strings to BasketItemUtil.parseProductAndCount. The two selection pairs are
 * filled by a pair of private parsers that share one format, and the minimum-quantity properties
 * scan the parsed dictionaries. Each derived property keeps its result in its own private field,
 * so the string setters should be called before any typed property is read. couponToTimes turns
 * LimitTimes into a usage count for the base configuration.
 */
using System;
using System.Collections.Generic;
using cn.dalrerio.peltalin.checkout.util;

namespace cn.dalrerio.peltalin.checkout.domain
{
    /// <summary>
    /// Rule data arrives as delimited strings. The typed views built from them are parsed lazily on
    /// first read and cached, so changing the string setters afterwards does not refresh a view
    /// that has already been built.
    /// </summary>
    public class PromotionGift : PromotionRuleConfiguration
    {
        private string basketProductsAndCount;

        private string giftProductsAndCount;

        /// <summary>
        /// Held as given; unlike the product and selection strings it has no parsed view.
        /// </summary>
        private decimal? requireItemsQuorumQuantity;

        private decimal? giftItemsQuorumQuantity;

        private string basketSelectionAndCount;

        private string giftSelectionAndCount;

        private int? limitTimes;

        /// <summary>
        /// Cache behind RequireItems, mapping long keys to decimal quantities as returned by the
        /// parser; it stays null until the property is first read.
        /// </summary>
        private IDictionary<long, decimal> requireItems;

        private IDictionary<long, decimal> giftItems;

        /// <summary>
        /// Cache behind MinRequireQuantity; it is written on every computation, even when the
        /// result is null.
        /// </summary>
        private decimal? minRequireQuantity;

        private decimal? minGiftQuantity;

        /// <summary>
        /// Set only by initBasketSelectionAndCount, together with requireSelectionQuantity, from
        /// the first segment of basketSelectionAndCount.
        /// </summary>
        private long? requireSelectionRuleUid;

        private decimal? requireSelectionQuantity;

        /// <summary>
        /// Set only by initGiftSelectionAndCount, together with giftSelectionQuantity.
        /// </summary>
        private long? giftSelectionRuleUid;

        private decimal? giftSelectionQuantity;

        /// <summary>
        /// If the string is missing or malformed, the field stays null and parsing is tried again
        /// on every read.
        /// </summary>
        public virtual long? GiftSelectionRuleUid
        {
            get
            {
                if (giftSelectionRuleUid == null)
                {
                    initGiftSelectionAndCount();
                }
                return giftSelectionRuleUid;
            }
        }

        public virtual decimal? GiftSelectionQuantity
        {
            get
            {
                // One parse fills both gift selection fields, so after GiftSelectionRuleUid has
                // been read this check usually finds a value; if the quantity is still null the
                // whole string is parsed again.
                if (giftSelectionQuantity == null)
                {
                    initGiftSelectionAndCount();
                }
                return giftSelectionQuantity;
            }
        }

        public virtual long? RequireSelectionRuleUid
        {
            get
            {
                // Both require selection fields come from basketSelectionAndCount, not from
                // basketProductsAndCount.
                if (requireSelectionRuleUid == null)
                {
                    initBasketSelectionAndCount();
                }
                return requireSelectionRuleUid;
            }
        }

        public virtual decimal? RequireSelectionQuantity
        {
            get
            {
                if (requireSelectionQuantity == null)
                {
                    initBasketSelectionAndCount();
                }
                return requireSelectionQuantity;
            }
        }

        /// <summary>
        /// Only the first "|" segment is used, read as "uid:quantity"; any later segments are
        /// ignored. A segment without ":" leaves both fields null. Non-numeric parts throw
        /// FormatException.
        /// </summary>
        private void initGiftSelectionAndCount()
        {
            if (giftSelectionAndCount == null)
            {
                return;
            }
            string[] segments = StringHelperClass.Split(giftSelectionAndCount, "|", true);
            if (segments.Length == 0)
            {
                return;
            }
            string[] uidAndQuantity = StringHelperClass.Split(segments[0], ":", true);
            // At least two parts are needed, so "12" alone returns with nothing set, while
            // "12:2:9" still uses only 12 and 2.
            if (uidAndQuantity.Length <= 1)
            {
                return;
            }
            // The uid is assigned before the quantity is parsed, so if decimal.Parse throws, the
            // uid stays set while the quantity stays null. decimal.Parse follows the current
            // culture's number format.
            this.giftSelectionRuleUid = Convert.ToInt64(uidAndQuantity[0]);
            this.giftSelectionQuantity = decimal.Parse(uidAndQuantity[1]);
        }

        /// <summary>
        /// Same format as initGiftSelectionAndCount, applied to basketSelectionAndCount: for
        /// "7:3|9:1" it sets requireSelectionRuleUid to 7 and requireSelectionQuantity to 3 and
        /// ignores "9:1".
        /// </summary>
        private void initBasketSelectionAndCount()
        {
            if (basketSelectionAndCount == null)
            {
                return;
            }
            string[] segments = StringHelperClass.Split(basketSelectionAndCount, "|", true);
            if (segments.Length == 0)
            {
                return;
            }
            string[] uidAndQuantity = StringHelperClass.Split(segments[0], ":", true);
            if (uidAndQuantity.Length <= 1)
            {
                return;
            }
            // As with the gift parser, a failing quantity parse leaves this uid already assigned.
            this.requireSelectionRuleUid = Convert.ToInt64(uidAndQuantity[0]);
            this.requireSelectionQuantity = decimal.Parse(uidAndQuantity[1]);
        }

        public virtual IDictionary<long, decimal> RequireItems
        {
            get
            {
                // The null check is the only cache test, so if the parser ever returns null the
                // string is parsed again on the next read.
                if (requireItems == null)
                {
                    requireItems = BasketItemUtil.parseProductAndCount(basketProductsAndCount);
                }
                return requireItems;
            }
        }

        public virtual IDictionary<long, decimal> GiftItems
        {
            get
            {
                if (giftItems == null)
                {
                    giftItems = BasketItemUtil.parseProductAndCount(giftProductsAndCount);
                }
                return giftItems;
            }
        }

        /// <summary>
        /// The smallest required quantity across RequireItems, cached after the first computation.
        /// It is null when there are no items, and in that case it is recomputed on every read.
        /// </summary>
        public decimal? MinRequireQuantity
        {
            get
            {
                if (minRequireQuantity != null)
                {
                    return minRequireQuantity;
                }
                decimal? minQuantity;
                minQuantity = null;

                // Reading RequireItems here triggers its parse if needed. For quantities 3, 1 and
                // 2, the first value seeds minQuantity at 3, then 1 replaces it and 2 does not,
                // giving 1.
                foreach (decimal quantity in RequireItems.Values)
                {

                    if (minQuantity == null)
                    {
                        minQuantity = quantity;
                    }
                    else if (quantity.CompareTo(minQuantity) < 0)
                    {
                        minQuantity = quantity;
                    }
                }

                minRequireQuantity = minQuantity;
                return minRequireQuantity;
            }
        }

        /// <summary>
        /// The same logic as MinRequireQuantity, applied to GiftItems.
        /// </summary>
        public decimal? MinGiftQuantity
        {
            get
            {
                if (minGiftQuantity != null)
                {
                    return minGiftQuantity;
                }


                decimal? minQuantity;
                minQuantity = null;

                // Same scan over GiftItems; equal values leave the current minimum unchanged
                // because the comparison is strict.
                foreach (decimal quantity in GiftItems.Values)
                {

                    if (minQuantity == null)
                    {
                        minQuantity = quantity;
                    }
                    else if (quantity.CompareTo(minQuantity) < 0)
                    {
                        minQuantity = quantity;
                    }
                }
                minGiftQuantity = minQuantity;

                return minGiftQuantity;
            }
        }

        public virtual string BasketProductsAndCount
        {
            get
            {
                return basketProductsAndCount;
            }
            set { basketProductsAndCount = value; }
        }

        public virtual string GiftProductsAndCount
        {
            get
            {
                return giftProductsAndCount;
            }
            set { giftProductsAndCount = value; }
        }

        public virtual decimal? RequireItemsQuorumQuantity
        {
            get
            {
                return requireItemsQuorumQuantity;
            }
            set { requireItemsQuorumQuantity = value; }
        }

        public virtual decimal? GiftItemsQuorumQuantity
        {
            get
            {
                return giftItemsQuorumQuantity;
            }
            set { giftItemsQuorumQuantity = value; }
        }

        public virtual string BasketSelectionAndCount
        {
            get
            {
                return basketSelectionAndCount;
            }
            set { basketSelectionAndCount = value; }
        }

        public virtual string GiftSelectionAndCount
        {
            get
            {
                return giftSelectionAndCount;
            }
            set { giftSelectionAndCount = value; }
        }

        public virtual int? LimitTimes
        {
            get
            {
                return limitTimes;
            }
            set { limitTimes = value; }
        }

        /// <summary>
        /// A null LimitTimes means unlimited, returned as int.MaxValue.
        /// </summary>
        public override int couponToTimes()
        {
            // A value of 0 or a negative number is returned unchanged, not treated as unlimited.
            return limitTimes ?? int.MaxValue;
        }
    }
}
