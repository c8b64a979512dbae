/*
 * Flat record of a shopping card used on a product order: the card uid, the amount paid, the
 * balance after, an optional use time, a state and a comment. It has auto-properties only and no
 * logic.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncProductOrderShoppingCard : Entity
    {

        public long id { get; set; }

        public long userId { get; set; }

        public String orderNo { get; set; }

        public long shoppingcardUid { get; set; }

        public decimal amount { get; set; }

        public decimal afterPayBalance { get; set; }

        public DateTime? usedTime { get; set; }

        public short state { get; set; }

        public String comment { get; set; }

        public long productOrderId { get; set; }




    }

}
