/*
 * Tracks how a discount applies to one basket item. It also defines an insertion-ordered keyed
 * list and two shopping-card value holders. A DiscountComposite joins its group's list and its
 * basket item's list only when bind is called. mergeByQuantity folds another composite into this
 * one: it snapshots net amounts, adds quantities, rereads credential amounts from the source item,
 * moves the other group's contents here, then rederives the discount for the calculate type.
 * splitByQuantity goes the other way. It carves off a new composite sized by quantity ratio and
 * leaves the remainder on this one. In both, the snapshot must come before the base step because
 * that step overwrites the credential values.
 */
using System;
using System.Collections.Generic;
using System.Text;
using cn.dalrerio.peltalin.checkout.vo;
using cn.dalrerio.peltalin.checkout.domain;
using cn.dalrerio.peltalin.checkout.util;
namespace cn.dalrerio.peltalin.checkout.vo
{
    /// <summary>
    /// Keeps values in both an insertion-ordered list and a key lookup. With a duplicate key, the
    /// list holds both values but the lookup returns only the later one.
    /// </summary>
    public class SortData<K, T>
    {
        private IList<T> dataList = new List<T>();

        private IDictionary<K, T> dataMap = new Dictionary<K, T>();

        public void addData(K key, T data) 
        {
            dataList.Add(data);
            // The indexer assignment overwrites an existing key where Dictionary.Add would throw.
            dataMap[key] = data;        
        }

        public IList<T> getDatas()
        {
            return dataList;
        }

        /// <summary>
        /// Returns default(T) when the key is absent, which is null for reference types, because
        /// the TryGetValue result is ignored.
        /// </summary>
        public T getData(K key)
        {
            T t;

            dataMap.TryGetValue(key, out t);

            return t;
        }
    }

    public class ShoppingCardBasis
    {
        private long uid;

        private long categoryUid;

        public virtual long Uid
        {
            get { return this.uid; }
            set { this.uid = value; }
        }

        public virtual long CategoryUid
        {
            get { return this.categoryUid; }
            set { this.categoryUid = value; }
        }

    }

    public class ShoppingCard
    {
        private long uid;

        /// <summary>
        /// Starts empty and grows through addShoppingCardBasis; the setter can replace the whole
        /// list.
        /// </summary>
        private IList<ShoppingCardBasis> shoppingCardBasiss = new List<ShoppingCardBasis>();

        private long shoppingCardRuleUid;

        private decimal? balance;

        private decimal? useAmount;

        private decimal? canUseAmount;

        private decimal? realUseAmount;

        private ShoppingCardProductSelectionRule selectionRule;

        //关联属性
        private ShoppingCardRule shoppingCardRule;

        public virtual long Uid
        {
            get { return this.uid; }
            set { this.uid = value; }
        }

        public virtual IList<ShoppingCardBasis> ShoppingCardBasiss
        {
            get { return this.shoppingCardBasiss; }
            set { this.shoppingCardBasiss = value; }
        }

        public virtual long ShoppingCardRuleUid
        {
            get { return this.shoppingCardRuleUid; }
            set { this.shoppingCardRuleUid = value; }
        }

        public virtual decimal? Balance
        {
            get { return this.balance; }
            set { this.balance = value; }
        }

        public virtual decimal? UseAmount
        {
            get { return this.useAmount; }
            set { this.useAmount = value; }
        }

        public virtual decimal? CanUseAmount
        {
            get { return this.canUseAmount; }
            set { this.canUseAmount = value; }
        }

        public virtual decimal? RealUseAmount
        {
            get { return this.realUseAmount; }
            set { this.realUseAmount = value; }
        }

        public virtual ShoppingCardRule ShoppingCardRule
        {
            get { return this.shoppingCardRule; }
            set { this.shoppingCardRule = value; }
        }

        public virtual ShoppingCardProductSelectionRule SelectionRule
        {
            get { return selectionRule; }
            set { selectionRule = value; }
        }

        /// <summary>
        /// 添加储值品类
        /// </summary>
        /// <param name="shoppingCardBasis"></param>
        public virtual void addShoppingCardBasis(ShoppingCardBasis shoppingCardBasis)
        {
            shoppingCardBasiss.Add(shoppingCardBasis);
        }

    }

    [Serializable]
    public class DiscountComposite:ICloneable
    {

        private DiscountCompositeGroup discountCompositeGroup;

        private BasketItem basketItem;

        /// <summary>
        /// Cache for getMatchKey, built on first request; splits copy it so both halves share the
        /// same key.
        /// </summary>
        private string matchKey;

        private DiscountType discountType;

        private CalculateType calculateType;

        private DiscountMode? discountMode;

        private SubjectType? subjectType;

        /// <summary>
        /// The amount fields are nullable and start at zero; lifted decimal arithmetic turns any
        /// sum or difference with a null operand into null.
        /// </summary>
        private decimal? quantity = 0.0M;

        /**
     * 整项凭证金额
     */
        private decimal? credentialMoney = 0.0M;

        /**
         * 整项凭证单价
         */
        private decimal? credentialPrice = 0.0M;

        /**
         * 折扣
         */
        private decimal? discount = 0.0M;

        /**
         * 折扣金额
         */
        private decimal? discountMoney = 0.0M;

        /**
         * 折扣单价
         */
        private decimal? discountPrice = 0.0M;

        /**
         * 平台抽成开关
         */
        private bool isOpenIncome = false;

        /**
         * 平台折扣
         */
        private decimal? busiDiscount = 0.0M;

        /**
         * 平台抽成金额
         */
        private decimal? busiDiscountMoney=0.0M;

        /**
         * 平台抽成单价
         */
        private decimal? busiDiscountPrice = 0.0M;

        /**
         * 应用客户积分数
         */
        private decimal? customerPoint = 0.0M;

        /**
         * 客户积分抵消金额（应用客户积分数所对应的金额
         */
        private decimal? moneyFromCustomerPoint = 0.0M;

        /// <summary>
        /// Construction does not register the composite in either list; call bind for that.
        /// </summary>
        public DiscountComposite(DiscountCompositeGroup discountCompositeGroup, BasketItem basketItem)
        {

            this.discountCompositeGroup = discountCompositeGroup;
            this.basketItem = basketItem;
        }

        public virtual BasketItem BasketItem
        {
            get { return this.basketItem; }
            set { this.basketItem = value; }
        }

        public virtual DiscountMode? DiscountMode
        {
            get { return this.discountMode; }
            set { this.discountMode = value; }
        }

        public virtual SubjectType? SubjectType
        {
            get { return this.subjectType; }
            set { this.subjectType = value; }
        }

        public virtual CalculateType CalculateType
        {
            get { return this.calculateType; }
            set { this.calculateType = value; }
        }

        public virtual DiscountType DiscountType
        {
            get { return this.discountType; }
            set { this.discountType = value; }
        }

        public virtual decimal? Quantity
        {
            get { return this.quantity; }
            set { this.quantity = value; }
        }

        public virtual decimal? CredentialPrice
        {
            get { return this.credentialPrice; }
            set { this.credentialPrice = value; }
        }

        public virtual decimal? CredentialMoney
        {
            get { return this.credentialMoney; }
            set { this.credentialMoney = value; }
        }

        public virtual decimal? Discount
        {
            get { return this.discount; }
            set { this.discount = value; }
        }

        public virtual decimal? DiscountPrice
        {
            get { return this.discountPrice; }
            set { this.discountPrice = value; }
        }

        public virtual decimal? DiscountMoney
        {
            get { return this.discountMoney; }
            set { this.discountMoney = value; }
        }

        public virtual bool IsOpenIncome
        {
            get { return this.isOpenIncome; }
            set { this.isOpenIncome = value; }
        }

        public virtual decimal? BusiDiscount
        {
            get { return this.busiDiscount; }
            set { this.busiDiscount = value; }
        }

        public virtual decimal? BusiDiscountPrice
        {
            get { return this.busiDiscountPrice; }
            set { this.busiDiscountPrice = value; }
        }

        public virtual decimal? BusiDiscountMoney
        {
            get { return this.busiDiscountMoney; }
            set { this.busiDiscountMoney = value; }
        }

        public virtual decimal? CustomerPoint
        {
            get { return this.customerPoint; }
            set { this.customerPoint = value; }
        }

        public virtual decimal? MoneyFromCustomerPoint
        {
            get { return this.moneyFromCustomerPoint; }
            set { this.moneyFromCustomerPoint = value; }
        }

        public virtual DiscountCompositeGroup DiscountCompositeGroup
        {
            get { return this.discountCompositeGroup; }
            set { this.discountCompositeGroup = value; }
        }

        /// <summary>
        /// Adds this to the group's list and the basket item's list, skipping a list that already
        /// contains it, so repeated calls add nothing twice.
        /// </summary>
        public void bind()
        {
            IList<DiscountComposite> compositeList = discountCompositeGroup.DiscountComposites;

            if (!compositeList.Contains(this))
            {
                compositeList.Add(this);
            }

            IList<DiscountComposite> discountCompositeList = basketItem.DiscountComposites;

            if (!discountCompositeList.Contains(this))
            {
                discountCompositeList.Add(this);
            }
        }

        /// <summary>
        /// List.Remove returns false rather than throwing when this is absent, so unbinding twice
        /// is harmless.
        /// </summary>
        public void unbind()
        {
            discountCompositeGroup.DiscountComposites.Remove(this);
            basketItem.DiscountComposites.Remove(this);
        }

        /**
     * 合并规则使用次数
     */
        private void mergeGroup(DiscountComposite mergeComposite)
        {
            // Merging a group into itself would double its use count and clear its own lists, so
            // the same reference returns early.
            if (this.DiscountCompositeGroup == mergeComposite.DiscountCompositeGroup)
            {//一样的不需要合并
                return;
            }

            DiscountCompositeGroup group = mergeComposite.DiscountCompositeGroup;
            // The other group's use count moves here and is zeroed, so the combined total is
            // counted once.
            this.DiscountCompositeGroup.addUseCount(group.UseCount);
            group.UseCount = 0;

            // Each composite of the other group, mergeComposite included, is repointed to this
            // group; the source list is cleared only after the loop so iteration is not disturbed.
            foreach (DiscountComposite composite in group.DiscountComposites)
            {
                composite.DiscountCompositeGroup = this.DiscountCompositeGroup;
                this.DiscountCompositeGroup.addDiscountComposite(composite);
            }
            group.DiscountComposites.Clear();

            foreach (ExpectedMatchedRuleItem expectedRuleItem in group.ExpectedRuleItems)
            {
                this.DiscountCompositeGroup.addExpectedRuleItem(expectedRuleItem);
            }
            group.ExpectedRuleItems.Clear();
        }

        /// <summary>
        /// Credential money and price are reread from srcBasketItem rather than summed, so they
        /// reflect whatever that item holds at call time.
        /// </summary>
        public virtual void mergeBaseByQuantity(BasketItem srcBasketItem, DiscountComposite mergeComposite)
        {
            //数量加上
            Quantity = Quantity + mergeComposite.Quantity;

            // Goods subjects use the item's post-discount sell amounts; other subjects use
            // additional amounts filtered by this composite's DiscountMode.
            if (subjectType == checkout.vo.SubjectType.Goods)
            {
                CredentialMoney = srcBasketItem.getSellMoneyAfterDiscount();
                CredentialPrice = srcBasketItem.getSellPriceAfterDiscount();
            }
            else
            {
                CredentialMoney = srcBasketItem.getTotalAdditionalMoney(this.DiscountMode, null);
                CredentialPrice = srcBasketItem.getTotalAdditionalPrice(this.DiscountMode, null);
            }

            mergeGroup(mergeComposite);
        }


        /// <summary>
        /// The snapshot must be taken first: mergeBaseByQuantity overwrites CredentialMoney and
        /// CredentialPrice, which the snapshot reads.
        /// </summary>
        public virtual void mergeByQuantity(BasketItem srcBasketItem, DiscountComposite mergeComposite)
        {
            //记录合并前的状态
            BeforeState beforeState = getBeforeStateOfMerge(srcBasketItem, mergeComposite);

            //1处理基本信息
            mergeBaseByQuantity(srcBasketItem, mergeComposite);

            //处理平台折扣
            mergeBusiByQuantity(srcBasketItem, mergeComposite, beforeState);
            // Points and their money are plain sums; no rounding is needed when merging.
            CustomerPoint = CustomerPoint + mergeComposite.CustomerPoint;
            MoneyFromCustomerPoint = MoneyFromCustomerPoint + mergeComposite.MoneyFromCustomerPoint;
        }

        /**
         * 获取合并时要用到的合并前的一些状态
         * @param srcBasketItem
         * @param mergeComposite
         */
        private BeforeState getBeforeStateOfMerge(BasketItem srcBasketItem, DiscountComposite mergeComposite)
        {
            BeforeState beforeState = new BeforeState();
            // The price snapshot uses this composite alone, since the per-unit net price is meant
            // to survive the merge.
            beforeState.discountedPrice = CredentialPrice - DiscountPrice;
            // Adds both composites' net money. Example: this 100 credential minus 20 discount,
            // plus the other's 50 minus 10, gives 120.
            beforeState.discountedMoney = CredentialMoney - DiscountMoney + (mergeComposite.CredentialMoney - mergeComposite.DiscountMoney);
            return beforeState;
        }

        /// <summary>
        /// Rederives the discount after the base merge, according to calculateType.
        /// </summary>
        private void mergeBusiByQuantity(BasketItem srcBasketItem, DiscountComposite mergeComposite, BeforeState beforeState)
        {
            if (calculateType == checkout.vo.CalculateType.Money)
            {
                // Money type: discount amounts simply add, and calByMoney handles the rest.
                this.DiscountMoney = this.DiscountMoney + mergeComposite.DiscountMoney;

                BasketItemUtil.calByMoney(this);
            }
            else if (calculateType == checkout.vo.CalculateType.MoneyAfter)
            {
                // MoneyAfter type: keeps the combined net amount fixed. Example: new credential
                // 150 minus snapshot 120 gives a discount of 30.
                this.DiscountMoney = CredentialMoney - beforeState.discountedMoney;

                BasketItemUtil.calByMoney(this);
            }
            else if (calculateType == checkout.vo.CalculateType.Price)
            {
                // Price type: keeps the per-unit net price the same after the credential price
                // changes.
                this.DiscountPrice = CredentialPrice - beforeState.discountedPrice;

                BasketItemUtil.calByPrice(this);
            }
            else
            {
                // Any other type recomputes from the existing Discount rate.
                BasketItemUtil.calByDiscount(this);
            }
        }

        /**
         * 按数量拆分（主要用于拆分后更新本项）
         * @param splitBasketItem
         * @param srcBasketItem
         */
        private DiscountComposite splitBaseByQuantity(BasketItem splitBasketItem, BasketItem srcBasketItem)
        {
            // The split composite shares this group but is not bound to any list; the caller must
            // bind it.
            DiscountComposite splitComposite = new DiscountComposite(DiscountCompositeGroup, splitBasketItem);

            splitComposite.matchKey = matchKey;
            splitComposite.DiscountType = DiscountType;
            splitComposite.DiscountMode = DiscountMode;
            splitComposite.SubjectType = SubjectType;
            splitComposite.CalculateType = CalculateType;
            splitComposite.Quantity = splitBasketItem.Quantity;
            // After this line Quantity holds only the remainder; splitByQuantity depends on that
            // when it builds the rate.
            this.Quantity = this.Quantity - splitComposite.Quantity;

            if (subjectType == checkout.vo.SubjectType.Goods)
            {
                splitComposite.CredentialMoney = splitBasketItem.getSellMoneyAfterDiscount();
                splitComposite.CredentialPrice = splitBasketItem.getSellPriceAfterDiscount();

                // This composite's credentials are reread from srcBasketItem, which holds the
                // remaining part after the split.
                CredentialMoney = srcBasketItem.getSellMoneyAfterDiscount();
                CredentialPrice = srcBasketItem.getSellPriceAfterDiscount();
            }
            else
            {//FinaFoodPrivilege、TotalFoodPrivilege、金额、服务费),都背重新计算出来了
                splitComposite.CredentialMoney = splitBasketItem.getTotalAdditionalMoney(splitComposite.DiscountMode, null);
                splitComposite.CredentialPrice = splitBasketItem.getTotalAdditionalPrice(splitComposite.DiscountMode, null);

                CredentialMoney = srcBasketItem.getTotalAdditionalMoney(this.DiscountMode, null);
                CredentialPrice = srcBasketItem.getTotalAdditionalPrice(this.DiscountMode, null);
            }

            return splitComposite;
        }

        /**
         * 获取折扣/折让/支付/服务费
         */
        private BeforeState getBeforeStateOfSplit(BasketItem srcBasketItem)
        {
            // Net price and net money of this composite alone, taken before splitBaseByQuantity
            // changes the credentials.
            BeforeState beforeState = new BeforeState();
            beforeState.discountedPrice = CredentialPrice - DiscountPrice;
            beforeState.discountedMoney = CredentialMoney - DiscountMoney;

            return beforeState;
        }

        public virtual DiscountComposite splitByQuantity(BasketItem splitBasketItem, BasketItem srcBasketItem)
        {
            //记录拆分前的状态
            BeforeState beforeState = getBeforeStateOfSplit(srcBasketItem);

            //1处理基本信息(只有数量和制造凭证金额和单价，需要拆分数量在
            DiscountComposite splitComposite = splitBaseByQuantity(splitBasketItem, srcBasketItem);

            //拆分出来的比例
            decimal? splitRate = splitBasketItem.Quantity / (Quantity + splitBasketItem.Quantity);

            //处理平台折扣
            splitBusiByQuantity(splitBasketItem, srcBasketItem, splitComposite, beforeState, splitRate);

            // The split side gets the rounded share and this keeps the difference, so the two
            // together still equal the original points and money. Example: 10 points at rate 0.4
            // gives 4 split and 6 remaining.
            splitComposite.CustomerPoint = NumberUtil.getPointAfterRound(CustomerPoint * splitRate);//客户积分按照数量拆分的比例 只保留整数
            splitComposite.MoneyFromCustomerPoint = NumberUtil.getMoneyAfterRound(MoneyFromCustomerPoint * splitRate);
            CustomerPoint = CustomerPoint - splitComposite.CustomerPoint;
            MoneyFromCustomerPoint = MoneyFromCustomerPoint - splitComposite.MoneyFromCustomerPoint;
            return splitComposite;

        }

        /// <summary>
        /// Divides the discount between the split composite and this one by calculateType. In each
        /// branch the split side is computed first, then this side is recomputed.
        /// </summary>
        private void splitBusiByQuantity(BasketItem splitBasketItem, BasketItem srcBasketItem, DiscountComposite composite,
            BeforeState beforeState, decimal? rate)
        {
            if (calculateType == checkout.vo.CalculateType.Money)
            {

                // Money type: only the split share is rounded, and this keeps the exact remainder.
                // Example: discount 10 at rate 0.4 gives 4 split, 6 left.
                composite.DiscountMoney = NumberUtil.getMoneyAfterRound(DiscountMoney * rate);

                BasketItemUtil.calByMoney(composite);

                this.DiscountMoney = this.DiscountMoney - composite.DiscountMoney;

                BasketItemUtil.calByMoney(this);
            }
            else if (calculateType == checkout.vo.CalculateType.MoneyAfter)
            {

                // MoneyAfter type: divides the snapshot net money by rate, then sets each side's
                // discount to its own credential minus its net share. Example: net 120 at rate 0.4
                // gives 48. A split credential of 60 yields a discount of 12, and this side's 90
                // credential minus 72 yields 18.
                decimal? splitDiscountedMoney = NumberUtil.getMoneyAfterRound(beforeState.discountedMoney * rate);

                composite.DiscountMoney = composite.CredentialMoney - splitDiscountedMoney;
                BasketItemUtil.calByMoney(composite);


                this.DiscountMoney = CredentialMoney - (beforeState.discountedMoney - splitDiscountedMoney);
                BasketItemUtil.calByMoney(this);
            }
            else if (calculateType == checkout.vo.CalculateType.Price)
            {

                // Price type: both sides keep the same per-unit net price that held before the
                // split.
                composite.DiscountPrice = composite.CredentialPrice - beforeState.discountedPrice;
                BasketItemUtil.calByPrice(composite);

                this.DiscountPrice = CredentialPrice - beforeState.discountedPrice;
                BasketItemUtil.calByPrice(this);
            }
            else
            {
                // Rate-based types copy the Discount rate to the split side and recompute both
                // sides from it.
                composite.Discount = Discount;
                BasketItemUtil.calByDiscount(composite);

                BasketItemUtil.calByDiscount(this);
            }
        }

        /**
         * 克隆
         */
        public object Clone()
        {

            // The clone is shallow: it shares the group and basket item references, and it sits in
            // neither list unless bound.
            return this.MemberwiseClone();
        }

        /**
       * 是否有相关的折扣模式（服务费，折扣,支付
       * @param discountMode
       * @param subjectType
       * @return
       */
        public virtual bool match(DiscountMode? discountMode, SubjectType? subjectType)
        {
            // A null argument matches anything. A non-null argument must equal the stored value,
            // so a stored null never matches a non-null argument.
            if (discountMode != null && !discountMode.Equals(this.discountMode))
            {
                return false;
            }

            if (subjectType != null && !subjectType.Equals(this.subjectType))
            {
                return false;
            }

            return true;
        }

        public string getMatchKey()
        {
            // Built once and then cached. Changing discountType, calculateType, discountMode or
            // subjectType afterwards does not change the returned key.
            if (this.matchKey == null)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(this.discountType).Append(";");
                sb.Append(this.calculateType).Append(";");
                // A null mode or subject appends nothing, leaving an empty segment between
                // semicolons.
                sb.Append(this.discountMode).Append(";");
                sb.Append(this.subjectType).Append(";");
                matchKey = sb.ToString();
            }
            return matchKey;
        }

        /**
   * 弃用，【客户折】得到的是负数。
   * 最终的差额（对客主体）
   */
        public virtual decimal? getFinaOffsetMoney()
        {
            // The result is null if either amount is null.
            return busiDiscountMoney - discountMoney;
        }


        /**
         * 客户整单优惠券id
         */
        public virtual long? CustomerPrivilegeCardItemId
        {
            // This and the following identifiers walk the group's model chain, so a null group,
            // model, configuration, rule or card throws NullReferenceException.
            get { return this.discountCompositeGroup.DiscountModel.PromotionRuleConfiguration.CustomerPrivilegeCardItem.id; }
        }

        /**
         * 促销规则Id
         */
        public virtual long? PromotionRuleUid
        {
            get { return discountCompositeGroup.DiscountModel.PromotionRuleConfiguration.PromotionRule.Uid; }
        }

        /**
                 * 促销活动所属用户
                 */
        public virtual long? PromotionRuleUserId
        {
            get { return discountCompositeGroup.DiscountModel.PromotionRuleConfiguration.PromotionRule.UserId; }
        }

        /**
         * 兑换规则Id
         */
        public virtual long? PointExchangeRuleUid
        {
            get { return discountCompositeGroup.DiscountModel.PromotionRuleConfiguration.CustomerPointExchangeRule.Uid; }
        }

        /**
         * 计算已经合并次数后的实际消耗多少积分
         */
        public virtual decimal? AppliedCustomerPoint
        {
            // Merges add both points and quantity, so this division gives the per-unit figure.
            // Example: 30 points over quantity 3 is 10. Zero quantity throws
            // DivideByZeroException.
            get { return customerPoint / quantity; }
        }

        /**
         * 计算已经合并次数后的实际抵扣多少金额
         */
        public virtual decimal? AppliedMoneyFromCustomerPoint
        {
            // Per-unit money from points, on the same basis as AppliedCustomerPoint.
            get { return moneyFromCustomerPoint / quantity; }
        }

        /// <summary>
        /// Net price and net money captured before a merge or split overwrites the credential
        /// values.
        /// </summary>
        private class BeforeState
        {
            public decimal? discountedPrice { get; set; }

            public decimal? discountedMoney { get; set; }
        }

    }
}
