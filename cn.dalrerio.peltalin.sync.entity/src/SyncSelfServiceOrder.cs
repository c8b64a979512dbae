/*
 * Holds a self-service order header: order number, customer number, phone and name, party size,
 * area and table names, a comment, creation time, an optional guider uid, status, seating fee,
 * main order number, payment status, amount and method code, and a numeric id. All members are
 * auto-properties, with no backing fields or validation.
 */
using System;
using DalreRio.Ood.Kernel;

namespace cn.dalrerio.peltalin.sync.entity
{
    public class SyncSelfServiceOrder : Entity
    {
        /// <summary>
        /// orderNo is a plain string, with no format or uniqueness checks here.
        /// </summary>
        public string orderNo
        {
            set;
            get;
        }
        public string customerNumber
        {
            set;
            get;
        }
        public string customerTel
        {
            set;
            get;
        }
        public string customerName
        {
            set;
            get;
        }
        /// <summary>
        /// peopleNum is an int?, so null stays distinct from a party of 0.
        /// </summary>
        public int? peopleNum
        {
            set;
            get;
        }
        public string restaurantAreaName
        {
            set;
            get;
        }
        /// <summary>
        /// 餐桌名称
        /// </summary>
        public string restaurantTableName
        {
            set;
            get;
        }
        public string comment
        {
            set;
            get;
        }
        /// <summary>
        /// CreateTime is a non-nullable DateTime, so it reads DateTime.MinValue until assigned,
        /// unlike the nullable numeric members.
        /// </summary>
        public DateTime CreateTime
        {
            set;
            get;
        }
        /// <summary>
        /// 导购作业账号ID，不为空则要提醒对应导购作业账号
        /// </summary>
        public long? GuiderUid
        {
            set;
            get;
        }
        /// <summary>
        /// 单据状态：0未完成，1已完成，2已取消
        /// </summary>
        public int? Status
        {
            set;
            get;
        }
        /// <summary>
        /// 餐位费，公共购物车使用，只有mainOrderNo与orderNo相等时才有效
        /// </summary>
        public decimal? seatingFee
        {
            set;
            get;
        }
        /// <summary>
        /// 主单据号，公共购物车中多人点餐时，会产生多张单，其中一张为主单
        /// </summary>
        public string mainOrderNo
        {
            set;
            get;
        }
        /// <summary>
        /// 0未支付，1已支付
        /// </summary>
        public short? payStatus
        {
            set;
            get;
        }
        /// <summary>
        /// 支付金额
        /// </summary>
        public decimal? payAmount
        {
            set;
            get;
        }
        public int? payMethodCode
        {
            set;
            get;
        }
        /// <summary>
        /// Id是为了方便从服务端将数据同步给客户端
        /// </summary>
        public long id
        {
            set;
            get;
        }
    }
}
