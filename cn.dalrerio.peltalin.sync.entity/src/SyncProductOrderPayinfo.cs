/*
 * Flat record of one payment on a product order, carrying the order ids, the pay method code and
 * name, the amount and the balance after payment, optional links to a shopping card, a pass
 * product or a prepaid card, a state code and a comment. Every member is an auto-property with no
 * logic.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncProductOrderPayinfo : Entity
    {

        public long id { get; set; }

        public long userId { get; set; }

        public long productOrderId { get; set; }

        public String orderNo { get; set; }

        public DateTime datetime { get; set; }

        public int payMethodCode { get; set; }

        public String payMethodName { get; set; }

        public decimal payAmount { get; set; }

        public decimal? afterPayBalance { get; set; }

        public long? shoppingCardUserId { get; set; }

        public decimal? shoppingCardUid { get; set; }

        public long? customerPassProductUserId { get; set; }

        public decimal? customerPassProductUid { get; set; }

        public long? useCustomerPassProductTimes { get; set; }

        public long? prePayCardUserId { get; set; }

        public decimal? prePayCardUid { get; set; }

        public String extendOrderNo { get; set; }

        public short state { get; set; }

        public String comment { get; set; }




    }

}
