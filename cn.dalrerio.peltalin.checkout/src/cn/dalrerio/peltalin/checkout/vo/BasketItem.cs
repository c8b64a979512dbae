/*
 * Models one checkout basket line and keeps its discounted sell price and money in step with the
 * discount composites applied to it. The undiscounted state comes from sellPrice, quantity and the
 * additional price items. initDiscounted resets to that state and replays every composite through
 * shareDiscount, which lowers either the sell figures or the matching additional items' figures.
 * addDiscountComposite splits a composite that has no subject between the goods and the additional
 * charges by their money share. mergeByQuantity and splitByQuantity rebuild the composites after a
 * quantity change. The total, tax, discount and key methods read these discounted fields, so
 * initDiscounted has to run before the discounted totals are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using cn.dalrerio.peltalin.checkout.domain;
using cn.dalrerio.peltalin.checkout.util;

namespace cn.dalrerio.peltalin.checkout.vo
{

    /// <summary>
    /// Clone uses MemberwiseClone, so the copy shares the same lists, property bag and composite
    /// objects as its source. splitByQuantity is the path that builds a new item and clones each
    /// additional price item one by one.
    /// </summary>
    [Serializable]
    public class BasketItem : ICloneable
    {

        private long productUid;
        private string name;
        private string barcode;
        private long? batchUid;
        /// <summary>
        /// Nullable: while it is null, lifted decimal arithmetic makes every money value computed
        /// from it null, including discountedSellMoney after initDiscounted.
        /// </summary>
        private decimal? quantity;
        private long categoryUid;
        /// <summary>
        /// Only written into the match key and copied on split; no method here reads its value to
        /// decide anything.
        /// </summary>
        private int disableMergeAndSplit;
        private int isPoint;
        private bool isGift;
        /// <summary>
        /// A percentage: 13 means 13%, and each tax formula divides it by 100. A null rate makes
        /// every tax method return zero and makes needCollectTax false.
        /// </summary>
        private decimal? taxFeeRate;
        private decimal? retailPrice;
        /// <summary>
        /// A percent where 100 means no change; isOpenCustomerDiscount reports it as open only when
        /// it is set and differs from 100.
        /// </summary>
        private decimal? customerDiscount;
        private decimal? customerPrice;
        private decimal? manualDiscount;
        private decimal? manualPrice;
        private decimal? rewardPointType;
        private decimal? rewardPoint;

        /// <summary>
        /// Cache for the part of getMatchKey built from the item's own fields. It is filled on the
        /// first call and never cleared, and splitByQuantity copies it to the new item.
        /// </summary>
        private string matchKey;
        /// <summary>
        /// Contributes its own match key to getMatchKey. splitByQuantity assigns the same reference
        /// to the split item.
        /// </summary>
        private PropertyBag propertyBag = new PropertyBag();
        private IList<long?> productTagUids = new List<long?>();
        private IList<long?> productBrandUids = new List<long?>();
        /// <summary>
        /// These three price flags, like the others copied in splitByQuantity, are used in this
        /// class only as match-key parts and split copies.
        /// </summary>
        private bool fixPrice = false;
        private bool manualRecoveryPrice = false;
        private bool virtualFixPrice = false;
        /// <summary>
        /// True means sellPrice and the additional prices already include tax at taxFeeRate, so tax
        /// is extracted from them. False means tax is added on top of them.
        /// </summary>
        private bool sellPriceContainsTaxFee = false;

        /// <summary>
        /// Starts at zero, but the five-argument constructor and the SellPrice setter can set it to
        /// null.
        /// </summary>
        private decimal? sellPrice = decimal.Zero;
        /// <summary>
        /// Money (price times quantity) and per-unit price after every shared discount on the
        /// goods. Both stay null until initDiscounted first runs. After that, only
        /// shareSellDiscount changes them, by subtracting in place.
        /// </summary>
        private decimal? discountedSellMoney;
        private decimal? discountedSellPrice;
        /// <summary>
        /// Extra charges on top of the sell price, each with its own key, price and discount flag.
        /// The discounted totals only include their discounted figures after initDiscounted has
        /// run.
        /// </summary>
        private IList<AdditionalPriceItem> additionalPriceItems = new List<AdditionalPriceItem>();
        /// <summary>
        /// Applied discounts in order. The list order matters to removeDiscountComposites and to
        /// getMasterDiscountCompositeGroup, which both walk it by position.
        /// </summary>
        private IList<DiscountComposite> discountComposites = new List<DiscountComposite>();


        /// <summary>
        /// Leaves the quantity and the discounted figures null; callers set the fields and call
        /// initDiscounted before reading discounted totals.
        /// </summary>
        public BasketItem()
        {

        }

        /// <summary>
        /// Stores the five values only. discountedSellMoney and discountedSellPrice stay null until
        /// initDiscounted is called.
        /// </summary>
        public BasketItem(long productUid, decimal? quantity, decimal? sellPrice, decimal? customerDiscount, decimal? manualDiscount)
        {
            this.productUid = productUid;
            this.quantity = quantity;
            this.sellPrice = sellPrice;
            this.customerDiscount = customerDiscount;
            this.manualDiscount = manualDiscount;
        }


        public virtual decimal? CustomerDiscount
        {
            get
            {
                return customerDiscount;
            }
            set
            {
                this.customerDiscount = value;
            }
        }


        public virtual decimal? CustomerPrice
        {
            get
            {
                return customerPrice;
            }
            set
            {
                this.customerPrice = value;
            }
        }


        public virtual long ProductUid
        {
            get
            {
                return productUid;
            }
            set
            {
                this.productUid = value;
            }
        }


        /// <summary>
        /// Setting the quantity does not recompute the discounted figures. mergeByQuantity and
        /// splitByQuantity change quantity and then call initDiscounted themselves.
        /// </summary>
        public virtual decimal? Quantity
        {
            get
            {
                return quantity;
            }
            set
            {
                this.quantity = value;
            }
        }


        /// <summary>
        /// Changing the sell price leaves discountedSellPrice and the cached matchKey as they were
        /// until initDiscounted runs or a new item is built.
        /// </summary>
        public virtual decimal? SellPrice
        {
            get
            {
                return sellPrice;
            }
            set
            {
                this.sellPrice = value;
            }
        }

        /// <summary>
        /// Replacing the bag after getMatchKey has run does not change the cached part of the match
        /// key.
        /// </summary>
        public virtual PropertyBag PropertyBag
        {
            get
            {
                return propertyBag;
            }
            set
            {
                this.propertyBag = value;
            }
        }


        public virtual decimal? RewardPoint
        {
            get
            {
                return rewardPoint;
            }
            set
            {
                this.rewardPoint = value;
            }
        }

        public virtual string Barcode
        {
            get
            {
                return barcode;
            }
            set
            {
                this.barcode = value;
            }
        }


        public virtual int IsPoint
        {
            get
            {
                return isPoint;
            }
            set
            {
                this.isPoint = value;
            }
        }


        public virtual int DisableMergeAndSplit
        {
            get
            {
                return disableMergeAndSplit;
            }
            set
            {
                this.disableMergeAndSplit = value;
            }
        }

        public virtual bool IsGift
        {
            get
            {
                return isGift;
            }
            set
            {
                this.isGift = value;
            }
        }


        public virtual long CategoryUid
        {
            get
            {
                return categoryUid;
            }
            set
            {
                this.categoryUid = value;
            }
        }

        public virtual decimal? ManualDiscount
        {
            get
            {
                return manualDiscount;
            }
            set
            {
                this.manualDiscount = value;
            }
        }

        public virtual decimal? ManualPrice
        {
            get
            {
                return manualPrice;
            }
            set
            {
                this.manualPrice = value;
            }
        }



        /// <summary>
        /// Appends a charge and returns this so that calls can be chained. Discounted totals are
        /// not touched. initDiscounted is the step in this class that prepares each additional item
        /// for the current quantity, so it has to run again before the new charge counts in the
        /// discounted sums.
        /// </summary>
        public virtual BasketItem addAdditionalPriceItems(String additionalPriceKey, decimal? price, bool enjoyDiscount)
        {
            AdditionalPriceItem additionalPriceItem = new AdditionalPriceItem();
            additionalPriceItem.Price = price;
            additionalPriceItem.EnjoyDiscount = enjoyDiscount;
            additionalPriceItem.Key = additionalPriceKey;
            this.additionalPriceItems.Add(additionalPriceItem);
            return this;
        }


        /// <summary>
        /// The setter swaps the whole list. Composites already shared onto the old items are not
        /// moved to the new list.
        /// </summary>
        public virtual IList<AdditionalPriceItem> AdditionalPriceItems
        {
            get
            {
                return additionalPriceItems;
            }
            set
            {
                this.additionalPriceItems = value;
            }
        }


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


        /// <summary>
        /// A split item receives this same list reference, so adding a tag through either item
        /// changes both.
        /// </summary>
        public virtual IList<long?> ProductTagUids
        {
            get
            {
                return productTagUids;
            }
            set
            {
                this.productTagUids = value;
            }
        }


        public virtual IList<long?> ProductBrandUids
        {
            get
            {
                return productBrandUids;
            }
            set
            {
                this.productBrandUids = value;
            }
        }


        public virtual bool SellPriceContainsTaxFee
        {
            get
            {
                return sellPriceContainsTaxFee;
            }
            set
            {
                this.sellPriceContainsTaxFee = value;
            }
        }


        public virtual decimal? TaxFeeRate
        {
            get
            {
                return taxFeeRate;
            }
            set
            {
                this.taxFeeRate = value;
            }
        }


        public virtual decimal? RetailPrice
        {
            get
            {
                return retailPrice;
            }
            set
            {
                this.retailPrice = value;
            }
        }


        public virtual decimal? RewardPointType
        {
            get
            {
                return rewardPointType;
            }
            set
            {
                this.rewardPointType = value;
            }
        }


        public virtual bool FixPrice
        {
            get
            {
                return fixPrice;
            }
            set
            {
                this.fixPrice = value;
            }
        }


        public virtual bool ManualRecoveryPrice
        {
            get
            {
                return manualRecoveryPrice;
            }
            set
            {
                this.manualRecoveryPrice = value;
            }
        }


        public virtual bool VirtualFixPrice
        {
            get
            {
                return virtualFixPrice;
            }
            set
            {
                this.virtualFixPrice = value;
            }
        }


        public virtual long? BatchUid
        {
            get
            {
                return batchUid;
            }
            set
            {
                this.batchUid = value;
            }
        }


        /// <summary>
        /// Open when a customer price is set and differs from sellPrice. The compare boxes
        /// sellPrice, so a null sellPrice counts as different and the price is treated as open.
        /// </summary>
        public virtual bool isOpenCustomerPrice()
        {
            return customerPrice != null && customerPrice.Value.CompareTo(sellPrice) != 0;
        }

        /// <summary>
        /// Open only when a discount is set and is not 100. For example, 95 is open, while 100 or
        /// null is not.
        /// </summary>
        public virtual bool isOpenCustomerDiscount()
        {
            return customerDiscount != null && customerDiscount.Value.CompareTo(new decimal(100)) != 0;
        }

        /// <summary>
        /// Same rule as isOpenCustomerPrice, but applied to the manual price.
        /// </summary>
        public virtual bool isOpenManualPrice()
        {
            return manualPrice != null && manualPrice.Value.CompareTo(sellPrice) != 0;
        }

        /// <summary>
        /// Same rule as isOpenCustomerDiscount, but applied to the manual discount.
        /// </summary>
        public virtual bool isOpenManualDiscount()
        {
            return manualDiscount != null && manualDiscount.Value.CompareTo(new decimal(100)) != 0;
        }

        /// <summary>
        /// Rebuilds the discounted state from scratch: it resets to the undiscounted figures, then
        /// subtracts every stored composite again in list order. Composites with a null SubjectType
        /// fall through shareDiscount without effect.
        /// </summary>
        public virtual void initDiscounted()
        {
            this.discountedSellPrice = this.sellPrice;
            // For example, sell price 12.5 and quantity 3 give a discounted money of 37.5 before
            // any composite is applied; rounding follows NumberUtil's money rule.
            this.discountedSellMoney = NumberUtil.getMoneyAfterRound(this.sellPrice * this.quantity);
            foreach (AdditionalPriceItem additionalPriceItem in additionalPriceItems)
            {
                // Each additional item resets its own discounted money and price for the current
                // quantity before the replay below subtracts from them.
                additionalPriceItem.initDiscounted(quantity);
            }

            foreach (DiscountComposite dc in discountComposites)
            {
                // Replays use the values already stored on each composite; nothing here recomputes
                // them against the new base.
                shareDiscount(dc.DiscountMode, dc.SubjectType, dc.DiscountMoney, dc.DiscountPrice);
            }
        }

        /// <summary>
        /// Runs addDiscountComposite once per entry, in the order given. Because each goods share
        /// lowers discountedSellMoney, later entries get a goods share based on the
        /// already-discounted money.
        /// </summary>
        public virtual void addDiscountComposites(IList<DiscountComposite> discountComposites)
        {
            foreach (DiscountComposite discountComposite in discountComposites)
            {
                addDiscountComposite(discountComposite);
            }
        }

        /// <summary>
        /// A composite with a subject is applied as it is. One without a subject is split into a
        /// goods part and an additional part, and only those clones are bound.
        /// </summary>
        public virtual void addDiscountComposite(DiscountComposite discountComposite)
        {
            if (discountComposite.SubjectType == null)
            {
                // This is read before the goods share is subtracted, so the rate in
                // addSellDiscountComposite uses the pre-discount split of sell money and
                // additional money.
                decimal? totalMoney = getTotalMoney(discountComposite.DiscountMode);
                DiscountComposite sellDc = addSellDiscountComposite(discountComposite, totalMoney);
                // The additional part gets whatever the goods part did not take, so the two parts
                // add up to the original discount money, price and points.
                addAdditionalDiscountComposite(discountComposite, sellDc);
            }
            else
            {
                // bind is called before sharing; the amounts subtracted are the ones the composite
                // holds after bind.
                discountComposite.bind();
                shareDiscount(discountComposite.DiscountMode, discountComposite.SubjectType, discountComposite.DiscountMoney, discountComposite.DiscountPrice);
            }
        }

        /// <summary>
        /// Builds the share of a subject-less discount that falls on the additional charges
        /// matching its mode. It returns null, and binds nothing, when those charges carry no
        /// discounted money.
        /// </summary>
        private DiscountComposite addAdditionalDiscountComposite(DiscountComposite dc, DiscountComposite sdc)
        {
            decimal? credentialMoney = getTotalAdditionalMoney(dc.DiscountMode, null);
            // A null or zero sum is treated as nothing to discount, so charges with zero price
            // never get a composite.
            if (credentialMoney.GetValueOrDefault().CompareTo(decimal.Zero) == 0)
            {
                return null;
            }
            // The clone is given the charges' own base (credential money and price) before its
            // amounts are derived from the remainder.
            DiscountComposite ndc = (DiscountComposite)dc.Clone();
            ndc.SubjectType = SubjectType.Additional;
            ndc.CredentialMoney = credentialMoney;
            ndc.CredentialPrice = getTotalAdditionalPrice(dc.DiscountMode, null);
            handleAdditionalBusiDiscount(dc, sdc, ndc);
            // Points are split by remainder: with 10 points and a goods share of 8, the additional
            // part gets 2. Without a goods part it takes all 10.
            ndc.MoneyFromCustomerPoint = sdc != null ? dc.MoneyFromCustomerPoint - sdc.MoneyFromCustomerPoint : dc.MoneyFromCustomerPoint;
            ndc.CustomerPoint = sdc != null ? dc.CustomerPoint - sdc.CustomerPoint : dc.CustomerPoint;
            ndc.bind();
            shareDiscount(ndc.DiscountMode, ndc.SubjectType, ndc.DiscountMoney, ndc.DiscountPrice);
            return ndc;
        }

        /// <summary>
        /// For money-based and price-based types, the additional part takes the original amount
        /// minus the goods part, then the matching BasketItemUtil method derives the other fields.
        /// For any other type, calByDiscount derives everything from the clone as it stands.
        /// </summary>
        private void handleAdditionalBusiDiscount(DiscountComposite dc, DiscountComposite sdc, DiscountComposite ndc)
        {
            if (dc.CalculateType == CalculateType.Money)
            {
                ndc.DiscountMoney = sdc != null ? dc.DiscountMoney - sdc.DiscountMoney : dc.DiscountMoney;
                BasketItemUtil.calByMoney(ndc);
            }
            else if (dc.CalculateType == CalculateType.MoneyAfter)
            {
                ndc.DiscountMoney = sdc != null ? dc.DiscountMoney - sdc.DiscountMoney : dc.DiscountMoney;
                BasketItemUtil.calByMoney(ndc);
            }
            else if (dc.CalculateType == CalculateType.Price)
            {
                ndc.DiscountPrice = sdc != null ? dc.DiscountPrice - sdc.DiscountPrice : dc.DiscountPrice;
                BasketItemUtil.calByPrice(ndc);
            }
            else
            {
                BasketItemUtil.calByDiscount(ndc);
            }
        }

        /// <summary>
        /// Only a discount in Enjoy_Promotion mode has a goods part; any other mode returns null,
        /// and the additional part then takes the whole discount.
        /// </summary>
        private DiscountComposite addSellDiscountComposite(DiscountComposite dc, decimal? totalMoney)
        {
            if (dc.DiscountMode != DiscountMode.Enjoy_Promotion)
            {
                return null;
            }
            DiscountComposite ndc = (DiscountComposite)dc.Clone();
            ndc.SubjectType = SubjectType.Goods;
            // The base is the sell money and price as discounted so far, read before this share is
            // subtracted below.
            ndc.CredentialMoney = getSellMoneyAfterDiscount();
            ndc.CredentialPrice = getSellPriceAfterDiscount();
            // rate is the goods' share of the total money. For example, with discounted sell money
            // 80 and additional money 20, the rate is 80 / 100 = 0.8. A zero or null total keeps
            // the rate at 1, which gives the whole discount to the goods.
            decimal? rate = decimal.One;
            if (totalMoney.GetValueOrDefault().CompareTo(decimal.Zero) != 0)
            {
                rate = ndc.CredentialMoney / totalMoney;
            }
            handleSellBusiDiscount(dc, ndc, rate);
            // With rate 0.8, a discount paid with 10 money from customer points gives 8 to the
            // goods part. The points are prorated the same way using point rounding.
            ndc.MoneyFromCustomerPoint = NumberUtil.getMoneyAfterRound(dc.MoneyFromCustomerPoint * rate);
            ndc.CustomerPoint = NumberUtil.getPointAfterRound(dc.CustomerPoint * rate);
            ndc.bind();
            shareDiscount(ndc.DiscountMode, ndc.SubjectType, ndc.DiscountMoney, ndc.DiscountPrice);
            return ndc;
        }

        /// <summary>
        /// Money-based and price-based types scale the original amount by rate, using money or
        /// price rounding. For example, a money discount of 10 at rate 0.8 becomes 8. Any other
        /// type lets calByDiscount derive the values from the clone's base.
        /// </summary>
        private void handleSellBusiDiscount(DiscountComposite dc, DiscountComposite ndc, decimal? rate)
        {
            if (dc.CalculateType == CalculateType.Money)
            {
                ndc.DiscountMoney = NumberUtil.getMoneyAfterRound(dc.DiscountMoney * rate);
                BasketItemUtil.calByMoney(ndc);
            }
            else if (dc.CalculateType == CalculateType.MoneyAfter)
            {
                ndc.DiscountMoney = NumberUtil.getMoneyAfterRound(dc.DiscountMoney * rate);
                BasketItemUtil.calByMoney(ndc);
            }
            else if (dc.CalculateType == CalculateType.Price)
            {
                ndc.DiscountPrice = NumberUtil.getPriceAfterRound(dc.DiscountPrice * rate);
                BasketItemUtil.calByPrice(ndc);
            }
            else
            {
                BasketItemUtil.calByDiscount(ndc);
            }
        }


        /// <summary>
        /// Subtracts an already computed discount from the goods or from the additional charges,
        /// depending on subjectType. A null subjectType, or any subject other than Goods and
        /// Additional, changes nothing.
        /// </summary>
        public void shareDiscount(DiscountMode? discountMode, SubjectType? subjectType, decimal? discountMoney, decimal? discountPrice)
        {
            // A null or zero discount money returns early even if discountPrice is non-zero, so
            // the price part is skipped too.
            if (discountMoney.GetValueOrDefault().CompareTo(decimal.Zero) == 0)
            {
                return;
            }

            if (subjectType == SubjectType.Goods)
            {
                shareSellDiscount(discountMoney, discountPrice);
            }
            else if (subjectType == SubjectType.Additional)
            {
                shareAdditionalDiscount(discountMode, discountMoney, discountPrice);
            }
        }

        /// <summary>
        /// A null discountedSellMoney, meaning initDiscounted has not run, stays null after the
        /// subtraction.
        /// </summary>
        private void shareSellDiscount(decimal? discountMoney, decimal? discountPrice)
        {
            this.discountedSellMoney = discountedSellMoney - discountMoney;
            this.discountedSellPrice = discountedSellPrice - discountPrice;
        }

        /// <summary>
        /// Spreads the discount over the non-zero-priced charges that match the mode, in proportion
        /// to each charge's original price. The loop runs from the last item to the first. The
        /// charge that brings the running sum up to the total takes whatever is left, so rounding
        /// never leaves part of the discount unassigned.
        /// </summary>
        private void shareAdditionalDiscount(DiscountMode? discountMode, decimal? discountMoney, decimal? discountPrice)
        {
            decimal? total = getTotalOriginalAdditionalPrice(discountMode, null);
            decimal? priceSum = new decimal(0);
            decimal? dmLeft = discountMoney;
            decimal? dpLeft = discountPrice;
            // Example with exact rounding: prices [4, 6], total 10, discount money 3. The item
            // priced 6 is reached first: the sum is 6, not yet 10, so it takes 3*6/10 = 1.8 and
            // 1.2 is left. The item priced 4 then brings the sum to 10 and takes the remaining
            // 1.2.
            for (int i = additionalPriceItems.Count - 1; i >= 0; i--)
            {
                AdditionalPriceItem additionalPriceItem = additionalPriceItems[i];
                if (additionalPriceItem.Price.GetValueOrDefault().CompareTo(decimal.Zero) == 0)
                {
                    continue;
                }
                if (!matchAdditionalItem(additionalPriceItem, discountMode, null))
                {
                    continue;
                }
                priceSum += additionalPriceItem.Price;
                // The sum only reaches the total on the last matching item met, because every
                // matching price, including zero ones, went into the total.
                if (priceSum.GetValueOrDefault().CompareTo(total.GetValueOrDefault()) == 0)
                {
                    additionalPriceItem.DiscountedMoney = additionalPriceItem.DiscountedMoney - dmLeft;
                    additionalPriceItem.DiscountedPrice = additionalPriceItem.DiscountedPrice - dpLeft;
                    break;
                }
                decimal? dm = NumberUtil.getMoneyAfterRound(discountMoney * additionalPriceItem.Price / total);
                decimal? dp = NumberUtil.getPriceAfterRound(discountPrice * additionalPriceItem.Price / total);
                additionalPriceItem.DiscountedMoney = additionalPriceItem.DiscountedMoney - dm;
                additionalPriceItem.DiscountedPrice = additionalPriceItem.DiscountedPrice - dp;
                dmLeft = dmLeft - dm;
                dpLeft = dpLeft - dp;
            }
        }

        /// <summary>
        /// Removes the trailing run of composites that match the model, together with any
        /// non-matching ones after it, then recomputes the discounts. For example, with [A, M, M,
        /// B] where M matches, B, M and M are unbound and the walk stops at A.
        /// </summary>
        public virtual void removeDiscountComposites(DiscountModel discountModel)
        {
            int srcMatchType = discountModel.MatchType;
            // The caller's match type is swapped for MODEL_IS_MATCH for the duration of the walk
            // and put back at the end, even when nothing matches.
            discountModel.MatchType = DiscountModel.MODEL_IS_MATCH;
            if (hasDiscountModel(discountModel))
            {
                bool pushStop = false;
                int startPos = -1;
                for (int i = discountComposites.Count - 1; i >= 0; i--)
                {
                    DiscountComposite discountComposite = discountComposites[i];
                    if (discountComposite.DiscountCompositeGroup.DiscountModel.isMatch(discountModel))
                    {
                        startPos = i;
                    }
                    else
                    {
                        // A non-matching composite ends the walk only after at least one match has
                        // been seen; before that, non-matching ones are unbound as well.
                        if (startPos != -1)
                        {
                            pushStop = true;
                        }
                    }
                    if (pushStop)
                    {
                        break;
                    }
                    discountComposite.unbind();
                }
                // Recomputes the discounted figures from whatever the list holds after the
                // unbinds.
                initDiscounted();
            }
            discountModel.MatchType = srcMatchType;
        }


        public virtual IList<DiscountComposite> DiscountComposites
        {
            get
            {
                return discountComposites;
            }
            set
            {
                this.discountComposites = value;
            }
        }


        /// <summary>
        /// Adds the other item's quantity to this one, then re-applies each of this item's
        /// composites. A composite whose match key equals one on the other item is merged with it
        /// first, and the other item's composite is unbound. Composites that find no partner are
        /// re-added unchanged.
        /// </summary>
        public virtual void mergeByQuantity(BasketItem mergeBasketItem)
        {
            this.quantity = quantity + mergeBasketItem.quantity;
            // Swapping in an empty list before initDiscounted keeps that call from replaying the
            // old composites against the new quantity; they are fed back one by one below.
            IList<DiscountComposite> oldDiscountComposites = discountComposites;
            discountComposites = new List<DiscountComposite>();
            initDiscounted();
            foreach (DiscountComposite discountComposite in oldDiscountComposites)
            {
                foreach (DiscountComposite mergedDiscountComposite in mergeBasketItem.discountComposites)
                {
                    if (discountComposite.getMatchKey() == mergedDiscountComposite.getMatchKey())
                    {
                        // A composite with DiscountType.NONE is merged by the base merge; every
                        // other type uses the full merge. Both receive this item after its
                        // quantity has already been increased.
                        if (discountComposite.DiscountType == DiscountType.NONE)
                        {
                            discountComposite.mergeBaseByQuantity(this, mergedDiscountComposite);
                        }
                        else
                        {
                            discountComposite.mergeByQuantity(this, mergedDiscountComposite);
                        }
                        mergedDiscountComposite.unbind();
                        // Only the first partner with an equal key is merged; further partners
                        // with the same key on the other item are left alone.
                        break;
                    }
                }
                this.addDiscountComposite(discountComposite);
            }
        }

        /// <summary>
        /// Moves the given quantity into a new item and keeps the rest here. For example, splitting
        /// 2 from a quantity of 5 leaves 3 here and 2 in the returned item. Each old composite is
        /// split between the two items and re-applied to both.
        /// </summary>
        public virtual BasketItem splitByQuantity(decimal? quantity)
        {
            BasketItem splitBasketItem = new BasketItem();
            // Copying the cached key means the split item reuses this item's field-based key part
            // instead of building its own.
            splitBasketItem.matchKey = matchKey;
            splitBasketItem.customerDiscount = customerDiscount;
            splitBasketItem.customerPrice = customerPrice;
            splitBasketItem.manualDiscount = manualDiscount;
            splitBasketItem.manualPrice = manualPrice;
            splitBasketItem.rewardPoint = rewardPoint;
            // The property bag and the tag and brand lists are assigned by reference, so both
            // items share them. Additional price items are cloned below.
            splitBasketItem.propertyBag = propertyBag;
            splitBasketItem.barcode = barcode;
            splitBasketItem.isPoint = isPoint;
            splitBasketItem.disableMergeAndSplit = disableMergeAndSplit;
            splitBasketItem.isGift = isGift;
            splitBasketItem.categoryUid = categoryUid;
            splitBasketItem.name = name;
            splitBasketItem.productTagUids = productTagUids;
            splitBasketItem.productBrandUids = productBrandUids;
            splitBasketItem.sellPriceContainsTaxFee = sellPriceContainsTaxFee;
            splitBasketItem.taxFeeRate = taxFeeRate;
            splitBasketItem.retailPrice = retailPrice;
            splitBasketItem.rewardPointType = rewardPointType;
            splitBasketItem.fixPrice = fixPrice;
            splitBasketItem.manualRecoveryPrice = manualRecoveryPrice;
            splitBasketItem.virtualFixPrice = virtualFixPrice;
            splitBasketItem.productUid = productUid;
            splitBasketItem.sellPrice = sellPrice;
            splitBasketItem.batchUid = batchUid;

            foreach (AdditionalPriceItem additionalPriceItem in additionalPriceItems)
            {
                AdditionalPriceItem splitAdditionalPriceItem = (AdditionalPriceItem)additionalPriceItem.Clone();
                splitBasketItem.additionalPriceItems.Add(splitAdditionalPriceItem);
            }

            // No range check is made: a larger quantity than this item holds leaves this item with
            // a negative quantity.
            splitBasketItem.quantity = quantity;
            this.quantity = this.quantity - quantity;
            // Both items are reset to their new quantity with no composites replayed, and then get
            // the split composites through addDiscountComposite.
            IList<DiscountComposite> oldDiscountComposites = discountComposites;
            discountComposites = new List<DiscountComposite>();
            splitBasketItem.initDiscounted();
            this.initDiscounted();
            foreach (DiscountComposite discountComposite in oldDiscountComposites)
            {
                // The split is made before either half is re-added, and it receives both items, so
                // it can see their reset figures.
                DiscountComposite splitDiscountComposite = discountComposite.splitByQuantity(splitBasketItem, this);
                this.addDiscountComposite(discountComposite);
                splitBasketItem.addDiscountComposite(splitDiscountComposite);
            }
            return splitBasketItem;
        }


        /// <summary>
        /// Picks the group that names this line by priority: first any group whose rule has
        /// customer pass product open, then any PROMOTION_COMBO group, then the first open
        /// promotion rule that is not cash back, then an open cash-back group. It returns null when
        /// none of these applies.
        /// </summary>
        public DiscountCompositeGroup getMasterDiscountCompositeGroup()
        {

            foreach (DiscountComposite discountComposite in discountComposites)
            {
                DiscountCompositeGroup discountCompositeGroup = discountComposite.DiscountCompositeGroup;
                DiscountModel discountModel = discountCompositeGroup.DiscountModel;
                PromotionRuleConfiguration promotionRuleConfiguration = discountModel.PromotionRuleConfiguration;
                if (promotionRuleConfiguration.isOpenCustomerPassProduct())
                {
                    return discountCompositeGroup;
                }
            }

            foreach (DiscountComposite discountComposite in discountComposites)
            {
                DiscountCompositeGroup discountCompositeGroup = discountComposite.DiscountCompositeGroup;
                DiscountModel discountModel = discountCompositeGroup.DiscountModel;
                if (discountModel.isMatch(new DiscountModel(DiscountModelType.PROMOTION_COMBO)))
                {
                    return discountCompositeGroup;
                }
            }

            // The cash-back group is only a fallback: any later open non-cash-back group is
            // returned first. When several cash-back groups exist, the last one in the list wins.
            DiscountCompositeGroup cashBack = null;
            foreach (DiscountComposite discountComposite in discountComposites)
            {
                DiscountCompositeGroup discountCompositeGroup = discountComposite.DiscountCompositeGroup;
                DiscountModel discountModel = discountCompositeGroup.DiscountModel;
                PromotionRuleConfiguration promotionRuleConfiguration = discountModel.PromotionRuleConfiguration;
                if (!promotionRuleConfiguration.isOpenPromotionRule())
                {
                    continue;
                }
                if (!discountModel.isMatch(new DiscountModel(DiscountModelType.PROMOTION_CASH_BACK)))
                {
                    return discountCompositeGroup;
                }
                cashBack = discountCompositeGroup;
            }
            if (cashBack != null)
            {
                return cashBack;
            }
            return null;
        }

        /// <summary>
        /// Builds summary composites, one per distinct combination of group, DiscountType and
        /// CalculateType, in order of first appearance, and adds the credential, discount and point
        /// amounts of each member into it. Quantity and Discount come from the first member of each
        /// combination only.
        /// </summary>
        public virtual IList<DiscountComposite> groupDiscountComposites()
        {
            IList<DiscountComposite> groupDiscountComposites = new List<DiscountComposite>();
            foreach (DiscountComposite discountComposite in discountComposites)
            {
                DiscountComposite existDc = null;
                foreach (DiscountComposite dc in groupDiscountComposites)
                {
                    // Groups are compared with the != operator, not by key.
                    if (dc.DiscountCompositeGroup != discountComposite.DiscountCompositeGroup)
                    {
                        continue;
                    }
                    if (dc.DiscountType != discountComposite.DiscountType)
                    {
                        continue;
                    }
                    if (dc.CalculateType != discountComposite.CalculateType)
                    {
                        continue;
                    }
                    existDc = dc;
                }
                if (existDc == null)
                {
                    // The summaries are new objects owned by this item and are not bound, so they
                    // do not change the discounted figures.
                    existDc = new DiscountComposite(discountComposite.DiscountCompositeGroup, this);
                    existDc.BasketItem = this;
                    existDc.DiscountType = discountComposite.DiscountType;
                    existDc.CalculateType = discountComposite.CalculateType;
                    existDc.Quantity = discountComposite.Quantity;
                    existDc.Discount = discountComposite.Discount;
                    groupDiscountComposites.Add(existDc);
                }
                existDc.CredentialMoney = existDc.CredentialMoney + discountComposite.CredentialMoney;
                existDc.CredentialPrice = existDc.CredentialPrice + discountComposite.CredentialPrice;
                existDc.DiscountMoney = existDc.DiscountMoney + discountComposite.DiscountMoney;
                existDc.DiscountPrice = existDc.DiscountPrice + discountComposite.DiscountPrice;
                existDc.CustomerPoint = existDc.CustomerPoint + discountComposite.CustomerPoint;
                existDc.MoneyFromCustomerPoint = existDc.MoneyFromCustomerPoint + discountComposite.MoneyFromCustomerPoint;
            }
            return groupDiscountComposites;
        }


        /// <summary>
        /// Adds tax only when needCollectTax is true, meaning the prices exclude tax. For example,
        /// money 100 at rate 13 becomes 100 + 13 = 113.
        /// </summary>
        public virtual decimal? getTotalMoneyWithTax(DiscountMode? discountMode)
        {
            decimal? money = getTotalMoney(discountMode);
            if (needCollectTax())
            {
                decimal? taxMoney = NumberUtil.getMoneyAfterRound(money * taxFeeRate.GetValueOrDefault() / new decimal(100));
                money = money + taxMoney;
            }
            return money;
        }

        /// <summary>
        /// Removes tax only when the prices include it. The amount removed is the per-unit tax
        /// times quantity from getTotalTaxMoney, rounded, not tax computed directly on the money.
        /// </summary>
        public virtual decimal? getTotalMoneyWithoutTax(DiscountMode? discountMode)
        {
            decimal? money = getTotalMoney(discountMode);
            if (taxFeeRate != null && sellPriceContainsTaxFee)
            {
                money = money - getTotalTaxMoney(discountMode);
            }
            return money;
        }

        /// <summary>
        /// Per-unit form of getTotalMoneyWithTax, using price rounding instead of money rounding.
        /// </summary>
        public virtual decimal? getTotalPriceWithTax(DiscountMode? discountMode)
        {
            decimal? price = getTotalPrice(discountMode);
            if (needCollectTax())
            {
                decimal? taxPrice = NumberUtil.getPriceAfterRound(price * taxFeeRate.GetValueOrDefault() / new decimal(100));
                price = price + taxPrice;
            }
            return price;
        }

        /// <summary>
        /// Per-unit form of getTotalMoneyWithoutTax; the tax removed comes from getTotalTaxPrice.
        /// </summary>
        public virtual decimal? getTotalPriceWithoutTax(DiscountMode? discountMode)
        {
            decimal? price = getTotalPrice(discountMode);
            if (taxFeeRate != null && sellPriceContainsTaxFee)
            {
                price = price - getTotalTaxPrice(discountMode);
            }
            return price;
        }


        /// <summary>
        /// A null mode and Enjoy_Promotion both give the discounted sell money plus the matching
        /// additional money. No_Enjoy_Promotion gives only the charges that do not take discounts.
        /// Any other mode gives 0.
        /// </summary>
        public virtual decimal? getTotalMoney(DiscountMode? discountMode)
        {
            if (discountMode == null)
            {
                return discountedSellMoney + getTotalAdditionalMoney(discountMode, null);
            }
            if (discountMode == DiscountMode.Enjoy_Promotion)
            {
                return discountedSellMoney + getTotalAdditionalMoney(discountMode, null);
            }
            else if (discountMode == DiscountMode.No_Enjoy_Promotion)
            {
                return getTotalAdditionalMoney(discountMode, null);
            }
            return new decimal(0);
        }

        /// <summary>
        /// Per-unit version of getTotalMoney, following the same mode rules, built from
        /// discountedSellPrice and the charges' discounted prices.
        /// </summary>
        public virtual decimal? getTotalPrice(DiscountMode? discountMode)
        {
            if (discountMode == null)
            {
                return discountedSellPrice + getTotalAdditionalPrice(discountMode, null);
            }
            if (discountMode == DiscountMode.Enjoy_Promotion)
            {
                return discountedSellPrice + getTotalAdditionalPrice(discountMode, null);
            }
            else if (discountMode == DiscountMode.No_Enjoy_Promotion)
            {
                return getTotalAdditionalPrice(discountMode, null);
            }
            return new decimal(0);
        }

        /// <summary>
        /// Like getTotalMoneyWithTax, but based on the undiscounted original money.
        /// </summary>
        public virtual decimal? getTotalOriginalMoneyWithTax(DiscountMode? discountMode)
        {
            decimal? money = getTotalOriginalMoney(discountMode);
            if (needCollectTax())
            {
                decimal? taxMoney = NumberUtil.getMoneyAfterRound(money * taxFeeRate.GetValueOrDefault() / new decimal(100));
                money = money + taxMoney;
            }
            return money;
        }

        /// <summary>
        /// Subtracts the tax extracted from the undiscounted price, multiplied by quantity.
        /// </summary>
        public virtual decimal? getTotalOriginalMoneyWithoutTax(DiscountMode? discountMode)
        {
            decimal? money = getTotalOriginalMoney(discountMode);
            if (taxFeeRate != null && sellPriceContainsTaxFee)
            {
                money = money - getTotalOriginalTaxMoney(discountMode);
            }
            return money;
        }

        /// <summary>
        /// Adds tax to the undiscounted per-unit price when the prices exclude it.
        /// </summary>
        public virtual decimal? getTotalOriginalPriceWithTax(DiscountMode? discountMode)
        {
            decimal? price = getTotalOriginalPrice(discountMode);
            if (needCollectTax())
            {
                decimal? taxPrice = NumberUtil.getPriceAfterRound(price * taxFeeRate.GetValueOrDefault() / new decimal(100));
                price = price + taxPrice;
            }
            return price;
        }

        /// <summary>
        /// Subtracts the tax extracted from the undiscounted per-unit price when the prices include
        /// it.
        /// </summary>
        public virtual decimal? getTotalOriginalPriceWithoutTax(DiscountMode? discountMode)
        {
            decimal? price = getTotalOriginalPrice(discountMode);
            if (taxFeeRate != null && sellPriceContainsTaxFee)
            {
                price = price - getTotalOriginalTaxPrice(discountMode);
            }
            return price;
        }

        /// <summary>
        /// Computes the undiscounted per-unit price times quantity, so it does not depend on
        /// initDiscounted and stays correct before any discount is shared.
        /// </summary>
        public virtual decimal? getTotalOriginalMoney(DiscountMode? discountMode)
        {
            decimal? total = NumberUtil.getMoneyAfterRound(getTotalOriginalPrice(discountMode) * quantity);
            return NumberUtil.getMoneyAfterRound(total);
        }

        /// <summary>
        /// Uses the same mode rules as getTotalPrice, but with sellPrice and the charges' original
        /// prices.
        /// </summary>
        public virtual decimal? getTotalOriginalPrice(DiscountMode? discountMode)
        {
            if (discountMode == null)
            {
                return sellPrice + getTotalOriginalAdditionalPrice(discountMode, null);
            }

            if (discountMode == DiscountMode.Enjoy_Promotion)
            {
                return sellPrice + getTotalOriginalAdditionalPrice(discountMode, null);
            }
            else if (discountMode == DiscountMode.No_Enjoy_Promotion)
            {
                return getTotalOriginalAdditionalPrice(discountMode, null);
            }
            return new decimal(0);
        }

        /// <summary>
        /// Tax per unit of the discounted price times quantity, then rounded. This can differ by
        /// rounding from tax computed on the total money.
        /// </summary>
        public virtual decimal? getTotalTaxMoney(DiscountMode? discountMode)
        {
            decimal? total = NumberUtil.getMoneyAfterRound(getTotalTaxPrice(discountMode) * quantity);
            return total;

        }

        /// <summary>
        /// Undiscounted version of getTotalTaxMoney.
        /// </summary>
        public virtual decimal? getTotalOriginalTaxMoney(DiscountMode? discountMode)
        {
            decimal? total = NumberUtil.getMoneyAfterRound(getTotalOriginalTaxPrice(discountMode) * quantity);
            return NumberUtil.getMoneyAfterRound(total);
        }

        /// <summary>
        /// When the prices include tax, the tax is extracted: at rate 13 a price of 113 gives 113 /
        /// 1.13 = 100, so the tax is 13. When they exclude tax, the tax is added on top: 100 * 13 /
        /// 100 = 13. Both results use price rounding.
        /// </summary>
        public virtual decimal? getTotalTaxPrice(DiscountMode? discountMode)
        {
            if (taxFeeRate == null)
            {
                return new decimal(0);
            }
            decimal? taxPrice;
            if (sellPriceContainsTaxFee)
            {
                decimal? totalPriceWithTax = getTotalPrice(discountMode);
                decimal? rate = (taxFeeRate / new decimal(100)) + decimal.One;
                decimal? priceWithoutTax = totalPriceWithTax / rate;
                taxPrice = totalPriceWithTax - priceWithoutTax;
                taxPrice = NumberUtil.getPriceAfterRound(taxPrice);
            }
            else
            {
                decimal? price = getTotalPrice(discountMode);
                taxPrice = price * taxFeeRate / new decimal(100);
                taxPrice = NumberUtil.getPriceAfterRound(taxPrice);
            }
            return taxPrice;
        }

        /// <summary>
        /// Same two formulas as getTotalTaxPrice, applied to the undiscounted price from
        /// getTotalOriginalPrice.
        /// </summary>
        public virtual decimal? getTotalOriginalTaxPrice(DiscountMode? discountMode)
        {
            if (taxFeeRate == null)
            {
                return new decimal(0);
            }
            decimal? taxPrice;
            if (sellPriceContainsTaxFee)
            {
                decimal? totalPriceWithTax = getTotalOriginalPrice(discountMode);
                decimal? rate = (taxFeeRate / new decimal(100)) + decimal.One;
                decimal? priceWithoutTax = totalPriceWithTax / rate;
                taxPrice = totalPriceWithTax - priceWithoutTax;
                taxPrice = NumberUtil.getPriceAfterRound(taxPrice);
            }
            else
            {
                decimal? price = getTotalOriginalPrice(discountMode);
                taxPrice = price * taxFeeRate / new decimal(100);
                taxPrice = NumberUtil.getPriceAfterRound(taxPrice);
            }
            return taxPrice;
        }

        /// <summary>
        /// Adds tax to the matching charges' discounted money when the prices exclude it. A null
        /// key takes every charge allowed by the mode.
        /// </summary>
        public virtual decimal? getTotalAdditionalMoneyWithTax(DiscountMode? discountMode, String additionalPriceKey)
        {
            decimal? money = getTotalAdditionalMoney(discountMode, additionalPriceKey);
            if (needCollectTax())
            {
                decimal? taxMoney = NumberUtil.getMoneyAfterRound(money * taxFeeRate.GetValueOrDefault() / new decimal(100));
                money = money + taxMoney;
            }
            return money;
        }

        /// <summary>
        /// Per-unit form of getTotalAdditionalMoneyWithTax.
        /// </summary>
        public virtual decimal? getTotalAdditionalPriceWithTax(DiscountMode? discountMode, String additionalPriceKey)
        {
            decimal? price = getTotalAdditionalPrice(discountMode, additionalPriceKey);
            if (needCollectTax())
            {
                decimal? taxPrice = NumberUtil.getPriceAfterRound(price * taxFeeRate.GetValueOrDefault() / new decimal(100));
                price = price + taxPrice;
            }
            return price;
        }

        /// <summary>
        /// Sums the discounted money of the charges that pass matchAdditionalItem. With no charges,
        /// or no match, the result is 0.
        /// </summary>
        public virtual decimal? getTotalAdditionalMoney(DiscountMode? discountMode, String additionalPriceKey)
        {
            decimal? money = new decimal(0);
            foreach (AdditionalPriceItem additionalPriceItem in additionalPriceItems)
            {
                if (matchAdditionalItem(additionalPriceItem, discountMode, additionalPriceKey))
                {
                    money = money + additionalPriceItem.DiscountedMoney;
                }
            }
            return money;
        }

        /// <summary>
        /// Per-unit form of getTotalAdditionalMoney, summing each matching charge's discounted
        /// price.
        /// </summary>
        public virtual decimal? getTotalAdditionalPrice(DiscountMode? discountMode, String additionalPriceKey)
        {
            decimal? price = new decimal(0);
            foreach (AdditionalPriceItem additionalPriceItem in additionalPriceItems)
            {
                if (matchAdditionalItem(additionalPriceItem, discountMode, additionalPriceKey))
                {
                    price = price + additionalPriceItem.DiscountedPrice;
                }
            }
            return price;
        }

        /// <summary>
        /// Sums the original prices of the matching charges, then multiplies by quantity and
        /// applies money rounding.
        /// </summary>
        public virtual decimal? getTotalOriginalAdditionalMoney(DiscountMode? discountMode, String additionalPriceKey)
        {
            decimal? total = getTotalOriginalAdditionalPrice(discountMode, additionalPriceKey);
            total = total * quantity;
            total = NumberUtil.getMoneyAfterRound(total);
            return NumberUtil.getMoneyAfterRound(total);
        }

        /// <summary>
        /// Sums the original, undiscounted prices of the matching charges. shareAdditionalDiscount
        /// uses this as the base for its proportions.
        /// </summary>
        public virtual decimal? getTotalOriginalAdditionalPrice(DiscountMode? discountMode, String additionalPriceKey)
        {
            decimal? price = new decimal(0);
            foreach (AdditionalPriceItem additionalPriceItem in additionalPriceItems)
            {
                if (matchAdditionalItem(additionalPriceItem, discountMode, additionalPriceKey))
                {
                    price = price + additionalPriceItem.Price;
                }
            }
            return price;
        }

        /// <summary>
        /// A non-null key must equal the charge's Key. A null mode then accepts every charge,
        /// Enjoy_Promotion accepts only charges that take discounts, No_Enjoy_Promotion accepts
        /// only those that do not, and any other mode accepts none.
        /// </summary>
        private Boolean matchAdditionalItem(AdditionalPriceItem additionalPriceItem, DiscountMode? discountMode, String additionalPriceKey)
        {
            if (additionalPriceKey != null)
            {
                if (additionalPriceKey != additionalPriceItem.Key)
                {
                    return false;
                }
            }
            if (discountMode == null)
            {
                return true;
            }
            if (discountMode == DiscountMode.Enjoy_Promotion)
            {
                if (additionalPriceItem.EnjoyDiscount)
                {
                    return true;
                }
            }
            else if (discountMode == DiscountMode.No_Enjoy_Promotion)
            {
                if (!additionalPriceItem.EnjoyDiscount)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Per-unit tax on the matching charges times quantity, with money rounding.
        /// </summary>
        public virtual decimal? getTotalAdditionalTaxMoney(DiscountMode? discountMode, String additionalPriceKey)
        {
            decimal? total = getTotalAdditionalTaxPrice(discountMode, additionalPriceKey);
            total = total * quantity;
            return NumberUtil.getMoneyAfterRound(total);

        }

        /// <summary>
        /// Same extract-or-add tax formulas as getTotalTaxPrice, limited to the matching charges'
        /// discounted prices.
        /// </summary>
        public virtual decimal? getTotalAdditionalTaxPrice(DiscountMode? discountMode, String additionalPriceKey)
        {
            if (taxFeeRate == null)
            {
                return new decimal(0);
            }
            decimal? taxPrice;
            if (sellPriceContainsTaxFee)
            {
                decimal? totalPriceWithTax = getTotalAdditionalPrice(discountMode, additionalPriceKey);
                decimal? rate = (taxFeeRate / new decimal(100)) + decimal.One;
                decimal? priceWithoutTax = totalPriceWithTax / rate;
                taxPrice = totalPriceWithTax - priceWithoutTax;
                taxPrice = NumberUtil.getPriceAfterRound(taxPrice);
            }
            else
            {
                decimal? price = getTotalAdditionalPrice(discountMode, additionalPriceKey);
                taxPrice = price * taxFeeRate / new decimal(100);
                taxPrice = NumberUtil.getPriceAfterRound(taxPrice);
            }
            return taxPrice;
        }



        /// <summary>
        /// Undiscounted sell money with tax added on top when the prices exclude it; the additional
        /// charges are not included.
        /// </summary>
        public virtual decimal? getSellMoneyWithTax()
        {
            decimal? money = getSellMoney();
            if (needCollectTax())
            {
                decimal? taxMoney = NumberUtil.getMoneyAfterRound(money * taxFeeRate.GetValueOrDefault() / new decimal(100));
                money = money + taxMoney;
            }
            return money;
        }

        /// <summary>
        /// Discounted sell money only, without charges, with tax added on top when the prices
        /// exclude it.
        /// </summary>
        public virtual decimal? getSellMoneyAfterDiscountWithTax()
        {
            decimal? money = discountedSellMoney;
            if (needCollectTax())
            {
                decimal? taxMoney = NumberUtil.getMoneyAfterRound(money * taxFeeRate.GetValueOrDefault() / new decimal(100));
                money = money + taxMoney;
            }
            return money;
        }

        /// <summary>
        /// Per-unit form of getSellMoneyAfterDiscountWithTax.
        /// </summary>
        public virtual decimal? getSellPriceAfterDiscountWithTax()
        {
            decimal? price = discountedSellPrice;
            if (needCollectTax())
            {
                decimal? taxPrice = NumberUtil.getPriceAfterRound(price * taxFeeRate.GetValueOrDefault() / new decimal(100));
                price = price + taxPrice;
            }
            return price;
        }

        public virtual decimal? getSellPriceAfterDiscount()
        {
            return discountedSellPrice;
        }

        public virtual decimal? getSellMoneyAfterDiscount()
        {
            return discountedSellMoney;
        }

        /// <summary>
        /// Undiscounted goods money: sellPrice times quantity with money rounding; the additional
        /// charges are not included.
        /// </summary>
        public virtual decimal? getSellMoney()
        {
            decimal? total = NumberUtil.getMoneyAfterRound(sellPrice * quantity);
            return NumberUtil.getMoneyAfterRound(total);
        }

        /// <summary>
        /// Tax per unit of the discounted sell price times quantity.
        /// </summary>
        public virtual decimal? getSellTaxMoney()
        {
            decimal? total = NumberUtil.getMoneyAfterRound(getSellTaxPrice() * quantity);
            return NumberUtil.getMoneyAfterRound(total);
        }

        /// <summary>
        /// Same formulas as getTotalTaxPrice, applied to the discounted sell price alone, without
        /// the charges.
        /// </summary>
        public virtual decimal? getSellTaxPrice()
        {
            if (taxFeeRate == null)
            {
                return new decimal(0);
            }
            decimal? taxPrice;
            if (sellPriceContainsTaxFee)
            {
                decimal? discountPrice = discountedSellPrice;
                decimal? totalPriceWithTax = discountPrice;
                decimal? rate = (taxFeeRate / new decimal(100)) + decimal.One;
                decimal? priceWithoutTax = totalPriceWithTax / rate;
                taxPrice = totalPriceWithTax - priceWithoutTax;
                taxPrice = NumberUtil.getPriceAfterRound(taxPrice);
            }
            else
            {
                decimal? priceWithoutTax = discountedSellPrice;
                taxPrice = priceWithoutTax * taxFeeRate / new decimal(100);
                taxPrice = NumberUtil.getPriceAfterRound(taxPrice);
            }
            return taxPrice;
        }

        /// <summary>
        /// Tax is collected on top only when a rate is set and the prices exclude tax. When the
        /// prices include tax, the WithTax methods return the amount unchanged.
        /// </summary>
        public virtual Boolean needCollectTax()
        {
            if (taxFeeRate == null)
            {
                return false;
            }
            if (sellPriceContainsTaxFee)
            {
                return false;
            }
            return true;
        }




        /// <summary>
        /// The tax subtracted here is extracted from the undiscounted sell price, rounded per unit.
        /// </summary>
        public virtual decimal? SellPriceWithoutTax
        {
            get
            {
                if (taxFeeRate != null && sellPriceContainsTaxFee)
                {
                    // For example, at rate 13 a sell price of 113 gives tax 113 - 100 = 13, and
                    // the property returns 100.
                    decimal? rate = (taxFeeRate / new decimal(100)) + decimal.One;
                    decimal? taxPrice = NumberUtil.getPriceAfterRound(sellPrice - sellPrice / rate);
                    return sellPrice - taxPrice;
                }
                else
                {
                    return sellPrice;
                }
            }
        }


        /// <summary>
        /// Total discounted tax money across the goods and every charge, because a null mode
        /// matches all of them.
        /// </summary>
        public virtual decimal? TaxFee
        {
            get
            {
                return getTotalTaxMoney(null);
            }
        }


        /// <summary>
        /// Sums the discount money of the composites whose match accepts the given mode and
        /// subject.
        /// </summary>
        public virtual decimal? getTotalDiscountMoney(DiscountMode? discountMode, SubjectType? subjectType)
        {
            decimal? discountMoney = new decimal(0);
            foreach (DiscountComposite discountComposite in discountComposites)
            {
                if (discountComposite.match(discountMode, subjectType))
                {
                    discountMoney = discountMoney + discountComposite.DiscountMoney;
                }
            }
            return discountMoney;

        }

        /// <summary>
        /// Per-unit form of getTotalDiscountMoney.
        /// </summary>
        public virtual decimal? getTotalDiscountPrice(DiscountMode? discountMode, SubjectType? subjectType)
        {
            decimal? price = new decimal(0);
            foreach (DiscountComposite discountComposite in discountComposites)
            {
                if (discountComposite.match(discountMode, subjectType))
                {
                    price = price + discountComposite.DiscountPrice;
                }
            }
            return price;
        }

        /// <summary>
        /// Only composites with IsOpenIncome add their offset money; with none of them, the result
        /// is 0.
        /// </summary>
        public virtual decimal? getTotalFinaOffsetMoney()
        {
            decimal? total = new decimal(0);
            foreach (DiscountComposite discountComposite in discountComposites)
            {
                if (discountComposite.IsOpenIncome)
                {
                    total = total + discountComposite.getFinaOffsetMoney();
                }
            }
            return total;
        }


        /// <summary>
        /// Distinct model types in order of first appearance in the composite list.
        /// </summary>
        public virtual IList<DiscountModelType> getDiscountModelTypes()
        {
            IList<DiscountModelType> discountModelTypes = new List<DiscountModelType>();
            foreach (DiscountComposite discountComposite in discountComposites)
            {
                DiscountModelType discountModelType = discountComposite.DiscountCompositeGroup.DiscountModel.DiscountModelType;
                if (!discountModelTypes.Contains(discountModelType))
                {
                    discountModelTypes.Add(discountModelType);
                }
            }
            return discountModelTypes;
        }

        /// <summary>
        /// Uses the model's isMatch with whatever MatchType the caller has set;
        /// removeDiscountComposites sets it to MODEL_IS_MATCH before calling.
        /// </summary>
        public virtual Boolean hasDiscountModel(DiscountModel discountModel)
        {
            foreach (DiscountComposite discountComposite in discountComposites)
            {
                if (discountComposite.DiscountCompositeGroup.DiscountModel.isMatch(discountModel))
                {
                    return true;
                }
            }
            return false;
        }

        public virtual Boolean hasAnyDiscountModel()
        {
            return discountComposites.Count > 0;
        }

        /// <summary>
        /// Compares the discount type with == across all composites and returns on the first hit.
        /// </summary>
        public virtual Boolean hasDiscountType(DiscountType discountType)
        {
            foreach (DiscountComposite discountComposite in discountComposites)
            {
                if (discountComposite.DiscountType == discountType)
                {
                    return true;
                }
            }
            return false;
        }




        /// <summary>
        /// Shallow copy: the lists, the property bag and the cached matchKey are shared with the
        /// source.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Key made of the cached field part plus every current composite's key, each followed by
        /// ";". The composite part is rebuilt on each call, while the field part is cached and
        /// keeps old values after later field changes.
        /// </summary>
        public string getMatchKey()
        {
            var sb = new StringBuilder();
            if (matchKey == null)
            {
                sb.Append(productUid).Append(";");
                sb.Append(sellPrice).Append(";");
                sb.Append(retailPrice).Append(";");
                sb.Append(customerDiscount).Append(";");
                sb.Append(customerPrice).Append(";");
                sb.Append(manualDiscount).Append(";");
                sb.Append(manualPrice).Append(";");
                sb.Append(fixPrice).Append(";");
                sb.Append(manualRecoveryPrice).Append(";");
                sb.Append(virtualFixPrice).Append(";");
                sb.Append(disableMergeAndSplit).Append(";");
                sb.Append(barcode).Append(";");
                sb.Append(categoryUid).Append(";");
                sb.Append(propertyBag.getMatchKey()).Append(";");
                foreach (AdditionalPriceItem additionalPriceItem in additionalPriceItems)
                {
                    sb.Append(additionalPriceItem.getMatchKey()).Append(";");
                }
                matchKey = sb.ToString();
            }
            else
            {
                sb.Append(matchKey);
            }
            // Composite keys are appended in list order, so the same discounts in a different
            // order give a different key.
            foreach (DiscountComposite discountComposite in discountComposites)
            {
                sb.Append(discountComposite.getMatchKey()).Append(";");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Prefixes "0_" when no master group exists. Otherwise it prefixes "1_" plus the master
        /// model's key; all three branches below build this same string.
        /// </summary>
        public string getGroupKey()
        {

            DiscountCompositeGroup discountCompositeGroup = getMasterDiscountCompositeGroup();
            if (discountCompositeGroup == null)
            {
                return "0_" + getMatchKey();
            }
            else if (discountCompositeGroup.DiscountModel.DiscountModelType == DiscountModelType.PROMOTION_PRODUCT_DISCOUNT)
            {
                return "1_" + discountCompositeGroup.DiscountModel.getModelKey() + getMatchKey();
            }
            else if (discountCompositeGroup.DiscountModel.DiscountModelType ==
                 DiscountModelType.PROMOTION_GRADIENT_DISCOUNT)
            {
                return "1_" + discountCompositeGroup.DiscountModel.getModelKey() + getMatchKey();
            }
            return "1_" + discountCompositeGroup.DiscountModel.getModelKey() + getMatchKey();
        }


        /// <summary>
        /// Returns the first group whose rule has customer pass product open, or null. This is the
        /// same test as the first priority step of getMasterDiscountCompositeGroup.
        /// </summary>
        public virtual DiscountCompositeGroup AppliedCustomerPassProductGroup
        {
            get
            {
                foreach (DiscountComposite discountComposite in discountComposites)
                {
                    PromotionRuleConfiguration promotionRuleConfiguration = discountComposite.DiscountCompositeGroup.DiscountModel.PromotionRuleConfiguration;
                    if (promotionRuleConfiguration.isOpenCustomerPassProduct())
                    {
                        return discountComposite.DiscountCompositeGroup;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Percent of the sell money left after discount, using rate rounding. For example, sell
        /// money 200 discounted to 150 gives 75. A zero or null sell money gives 100.
        /// </summary>
        public virtual decimal? Discount
        {
            get
            {
                decimal? sellMoney = getSellMoney();
                if (sellMoney.GetValueOrDefault().CompareTo(decimal.Zero) == 0)
                {
                    return new decimal(100);
                }
                decimal? sellMoneyAfterDiscount = getSellMoneyAfterDiscount();
                // Charges are left out: both the discounted money and the base are goods-only.
                decimal? discount = (sellMoneyAfterDiscount / sellMoney) * new decimal(100);
                return NumberUtil.getRateAfterRound(discount);
            }
        }

    }

}
