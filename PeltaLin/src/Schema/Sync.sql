-- The synced tables the checkout's data providers read (Sync.db). Dates are text 'yyyy-MM-dd HH:mm:ss',
-- times of day text 'HH:mm:ss'.
create table if not exists promotionrule (uid INTEGER PRIMARY KEY, userId INTEGER, type TEXT, enable INTEGER, name TEXT,
  startDatetime DATETIME, endDatetime DATETIME, promotionCouponUid INTEGER, forCustomer INTEGER,
  enjoyCustomerDiscount INTEGER, cronExpression TEXT, excludeDateTime TEXT, maxDiscountableQuantity NUMERIC,
  discountHighPriceProductFirst INTEGER, useType INTEGER, shoppingCardRuleUid INTEGER, paymethods TEXT,
  modes TEXT, customerLimitTimes INTEGER);
create table if not exists promotioncashback (uid INTEGER PRIMARY KEY, userId INTEGER, promotionRuleUid INTEGER, requireAmount NUMERIC,
  backAmount NUMERIC, promotionProductSelectionRuleUid INTEGER, stackableQuantity INTEGER);
create table if not exists promotioncombogroup (uid INTEGER PRIMARY KEY, userId INTEGER, promotionRuleUid INTEGER, comboPrice NUMERIC,
  comboName TEXT, thirdPartySkuCode TEXT, couponUsageNum INTEGER);
create table if not exists promotioncombo (uid INTEGER PRIMARY KEY, userId INTEGER, promotionRuleUid INTEGER, promotionComboGroupUid INTEGER,
  productUid INTEGER, productQuantity NUMERIC, additionMoney NUMERIC, promotionOptionPackageUid INTEGER);
create table if not exists promotionoptionpackage (uid INTEGER PRIMARY KEY, optionQuantity NUMERIC, packageOrder INTEGER);
create table if not exists promotioncoupon (uid INTEGER PRIMARY KEY, userId INTEGER, name TEXT, codeLength INTEGER,
  startDate DATETIME, endDate DATETIME, avaliableBeginTime TEXT, avaliableEndTime TEXT, description TEXT,
  avaliableQuantity INTEGER, couponTemplate TEXT, canUseJustInTime INTEGER, printingRequireAmount INTEGER,
  requiredAmount NUMERIC, printable INTEGER, enable INTEGER, printingRequireCustomer INTEGER,
  usageLimitAmountType INTEGER, usageLimitAmount NUMERIC, countAmountInUse INTEGER, couponIncomeValue NUMERIC);
create table if not exists promotiongift (uid INTEGER PRIMARY KEY, userId INTEGER, promotionRuleUid INTEGER, giftProductsAndCount TEXT,
  basketProductsAndCount TEXT, basketProductOptionQuantity NUMERIC, giftProductOptionQuantity NUMERIC,
  basketSelectionAndCount TEXT, giftSelectionAndCount TEXT, limitTimes INTEGER);
create table if not exists promotiongradientdiscount (uid INTEGER PRIMARY KEY, userId INTEGER, promotionRuleUid INTEGER,
  promotionProductSelectionRuleUid INTEGER, discountType INTEGER, preferentialType INTEGER, limitSameProduct INTEGER);
create table if not exists promotiongradientdiscountitem (uid INTEGER PRIMARY KEY, userId INTEGER, promotionGradientDiscountUid INTEGER,
  requireQuantity NUMERIC, discount NUMERIC, deductAmount NUMERIC, specialAmount NUMERIC);
create table if not exists promotionproductdiscount (uid INTEGER PRIMARY KEY, userId INTEGER, promotionRuleUid INTEGER, productUid INTEGER,
  discount NUMERIC, discountPrice NUMERIC, discountType INTEGER, promotionProductSelectionRuleUid INTEGER);
create table if not exists promotionproductredemption (uid INTEGER PRIMARY KEY, userId INTEGER, promotionRuleUid INTEGER,
  requireTotalAmount NUMERIC, redemptionPrice NUMERIC, redemptionProductsAndCount TEXT);
create table if not exists promotionproductredemptiongroup (uid INTEGER PRIMARY KEY, userId INTEGER, promotionRuleUid INTEGER,
  requireTotalAmount NUMERIC, redemptionPrice NUMERIC, promotionProductSelectionRuleUid INTEGER, limitTimes INTEGER,
  isWholeMulti INTEGER);
create table if not exists promotionproductredemptionnew (uid INTEGER PRIMARY KEY, userId INTEGER, promotionRuleUid INTEGER,
  promotionProductRedemptionGroupUid INTEGER, productUid INTEGER, promotionOptionPackageUid INTEGER);
create table if not exists promotionsecondproducthalfpricegroup (uid INTEGER PRIMARY KEY, userId INTEGER, promotionRuleUid INTEGER,
  secondProductDiscount NUMERIC, limitSameProduct INTEGER, promotionProductSelectionRuleUid INTEGER);
create table if not exists promotionsecondproducthalfprice (uid INTEGER PRIMARY KEY, userId INTEGER, promotionRuleUid INTEGER,
  productUid INTEGER, groupUid INTEGER);
create table if not exists promotionproductselectionrule (uid INTEGER PRIMARY KEY, userId INTEGER, isIncludeAll INTEGER);
create table if not exists promotionproductselectionruleitem (uid INTEGER PRIMARY KEY, userId INTEGER, productSelectionRuleUid INTEGER,
  entityType TEXT, entityKey INTEGER, includeType INTEGER, "group" INTEGER);
create table if not exists promotionrulecustomercategory (uid INTEGER PRIMARY KEY, ruleUserId INTEGER, ruleUid INTEGER,
  customerUserId INTEGER, customerCategoryUid INTEGER);
create table if not exists promotionstackablerule (uid INTEGER PRIMARY KEY, userId INTEGER, name TEXT);
create table if not exists promotionstackableruleitem (userId INTEGER, stackableRuleUid INTEGER, promotionRuleUid INTEGER);
create table if not exists scenemarketingrule (uid INTEGER PRIMARY KEY, userId INTEGER, enable INTEGER, startDatetime DATETIME,
  endDatetime DATETIME, cronExpression TEXT, excludeDateTime TEXT, isIncludeAll INTEGER, couponNotAllow INTEGER,
  payMethodCode TEXT);
create table if not exists scenemarketingproductselectionruleitem (uid INTEGER PRIMARY KEY, ruleUserId INTEGER, ruleUid INTEGER,
  entityType TEXT, entityKey INTEGER, includeType INTEGER);
create table if not exists settlementrule (uid INTEGER PRIMARY KEY, discountName TEXT, discountType TEXT);
create table if not exists settlementruleselect (uid INTEGER PRIMARY KEY, userId INTEGER, settlementRuleUid INTEGER, priority INTEGER,
  discountName TEXT, discountType TEXT, promotionRuleName TEXT, promotionRuleUid INTEGER);
create table if not exists shoppingcardrule (uid INTEGER PRIMARY KEY, userId INTEGER, name TEXT, durationInDays INTEGER, enable INTEGER,
  payLimit NUMERIC);
create table if not exists cashcouponrule (uid INTEGER PRIMARY KEY, name TEXT, startDatetime DATETIME, endDatetime DATETIME,
  avaliableBeginTime TEXT, avaliableEndTime TEXT, description TEXT, stackableQuantity INTEGER,
  promotionProductSelectionRuleUid INTEGER, enable INTEGER, cashAmount NUMERIC);
create table if not exists customercategoryfestivalpointrule (uid INTEGER PRIMARY KEY, userId INTEGER, categoryUid INTEGER,
  multiple NUMERIC, beginDate DATETIME, endDate DATETIME);
create table if not exists customercategorypointrule (uid INTEGER PRIMARY KEY, userId INTEGER, categoryUid INTEGER,
  nomalMultiple NUMERIC, birthdayMultiple NUMERIC, dayRange INTEGER);
create table if not exists customermanagement (userId INTEGER PRIMARY KEY, customerDay INTEGER, customerDayPointMultiple NUMERIC,
  customerDayType INTEGER, customerDays TEXT);
create table if not exists customerpointrule (uid INTEGER PRIMARY KEY, userId INTEGER, amountExchangePoint NUMERIC,
  enablePointExchange INTEGER, enablePointReward INTEGER, pointExchangeAmount NUMERIC, pointExchangeOneProduct NUMERIC,
  pointExchangeType INTEGER, pointRewardRequiredAmount NUMERIC, pointRewardType INTEGER, barcodeProductPoint INTEGER,
  amountToExchange NUMERIC, discountNoPoint INTEGER, shortfallExchangeable INTEGER, amountExchangeMode INTEGER,
  maxPercentage NUMERIC, vipPriceNotPoint INTEGER, maxExchangePointOnce NUMERIC, calculateRule INTEGER);
create table if not exists customerpointexchangeproduct (userId INTEGER, productUid INTEGER, pointExchangeOneProduct NUMERIC);
create table if not exists categorypointrule (userId INTEGER, categoryUid INTEGER, ruleType INTEGER, fixedPoint NUMERIC,
  sellPricePercent NUMERIC);
create table if not exists customerpointexchangeamount (uid INTEGER PRIMARY KEY, userId INTEGER, pointExchangeAmount NUMERIC,
  amountToExchange NUMERIC, amountExchangeMode INTEGER, maxPercentage NUMERIC);
create table if not exists passproduct (uid INTEGER PRIMARY KEY, userId INTEGER, description TEXT, enable INTEGER, price NUMERIC,
  productUid INTEGER, times INTEGER, usageLimitType INTEGER, promotionRuleUid INTEGER, timeLimitType INTEGER,
  limitBeginDateTime DATETIME, limitEndDateTime DATETIME, durationInDays INTEGER);
create table if not exists customerpassproduct (uid INTEGER PRIMARY KEY, userId INTEGER, customerUid INTEGER, passProductUid INTEGER,
  availableTimes INTEGER, buyDate DATETIME, buyPrice NUMERIC, buyAvailableTimes INTEGER,
  expireDate DATETIME, validStartTime DATETIME);
create table if not exists customerpassproductitem (uid INTEGER PRIMARY KEY, customerPassProductUid INTEGER, productUid INTEGER,
  buyAvailableTimes INTEGER, availableTimes INTEGER);
create table if not exists userview (userId INTEGER PRIMARY KEY, parentUserId INTEGER);
