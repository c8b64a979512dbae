/*
 * Carries whether a pass product may be used, why not, its usage limits and counted uses, with no
 * logic of its own.
 */
using System;

namespace cn.dalrerio.peltalin.checkout.vo
{
    public class CustomerPassProductUsage
    {
        public int canUse { get; set; }

        public string canNotUseReason { get; set; }

        public int usageLimitType { get; set; }

        public int usageLimitTimes { get; set; }

        public int availableTimes { get; set; }

        public DateTime countStartTime {get;set;}

        public int useTimesFromCountStartTime { get; set; }

        public long customerPassproductUid { get; set; }
    }
}
