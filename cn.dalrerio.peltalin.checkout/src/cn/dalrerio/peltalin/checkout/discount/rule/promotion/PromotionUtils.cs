/*
 * Decides whether a promotion rule may be used at a given moment. A blacklist of dates is checked
 * first. Then an optional cron-like expression with six space-separated fields (second, minute,
 * hour, day, month, weekday) is parsed into a ConExpression. Each field is matched against the
 * matching part of the DateTime. An optional '|n' suffix on the expression switches the hour field
 * to half-hour slots. All methods are static and keep no state between calls.
 */
using System;

namespace cn.dalrerio.peltalin.checkout.discount.rule.promotion {

	using StringHelperClass = cn.dalrerio.peltalin.checkout.util.StringHelperClass;

	public class PromotionUtils {

		/// <summary>
		/// Fields of an expression are separated by this single space.
		/// </summary>
		private const string SPLIT_CHAR = " ";
		private const string EVERY = "*";
		private const string IGNORE = "?";
		
		/// <summary>
		/// 用指定的时间判断规则是否能使用 </summary>
		/// <param name="useDateTime"> </param>
		/// <param name="canUseTimeConExpression"> </param>
		/// <param name="cantUseDays"> </param>
		/// <returns> </returns>
		public static bool canUseRuleAtTheTime(DateTime useDateTime, string canUseTimeConExpression, string cantUseDays) {
			//是否在排除日期范围,也就是用于定义日期黑名单的
			if (isDateInExcludeDateTime(useDateTime, cantUseDays)) {
				// The blacklist wins: a listed date rejects the rule even when the expression
				// would match.
				return false;
			}
			
			//没有设置日期条件则默认可以
			if (canUseTimeConExpression == null || "".Equals(canUseTimeConExpression.Trim())) {
				// A null or blank expression means there is no time restriction.
				return true;
			}
			
			return isDateConformToExpression(useDateTime, canUseTimeConExpression.Trim());
		}

		/// <summary>
		/// 日期是否在给定的排除日期中 </summary>
		/// <param name="dateTime"> </param>
		/// <param name="excludeDateTime"> </param>
		/// <returns> </returns>
		public static bool isDateNotInExcludeDateTime(DateTime dateTime, string excludeDateTime) {
			return !isDateInExcludeDateTime(dateTime, excludeDateTime);
		}

		/// <summary>
		/// 日期是否在给定的排除日期中 </summary>
		/// <param name="dateTime"> </param>
		/// <param name="excludeDateTime"> </param>
		/// <returns> </returns>
		public static bool isDateInExcludeDateTime(DateTime dateTime, string excludeDateTime) {
			//是否在排除日期范围,也就是用于定义日期黑名单的
			if (excludeDateTime == null) {
				return false;
			}

			excludeDateTime = excludeDateTime.Trim();
			if ("".Equals(excludeDateTime)) {
				return false;
			}

			// Only the calendar date is compared and the time of day is dropped, so list entries
			// must be written in this zero-padded year-month-day form to match.
			string dateStr = string.Format("{0:yyyy-MM-dd}", dateTime);

			string[] excludeDatess = StringHelperClass.Split(excludeDateTime, ",", true);
			foreach (string s in excludeDatess) {
				if (s == null) {
					continue;
				}
				// Entries are trimmed, so spaces after commas are allowed, and the first exact
				// match returns at once.
				if (dateStr.Equals(s.Trim())) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		///  命名规则如下
		/// 
		///  * 每 ?忽略
		///  秒 分 时 日 月 年 (有7个部分,现在缩减成6个部分 ,去除最后的年,年和半年都太久远,不管了,先拿足半年中常用的部分)
		///  0	59				23		31	12	7 // range
		///  0	59				48		31	12	7 // max
		///  0	59				23		28	12	7 // min
		/// 
		///  12,05,26  0秒 59分钟 23小时 31日 12月 7星期,这个写法不正确(兼容我自己,呵呵呵)
		///  
		///  也就是说要规范一点 00 59,59 16,1,25, 这样
		/// 前3个比较容易搞定,后边的日期则有可能会有遗漏,主要是月份日期
		/// 年不管了
		/// @param dateTime
		/// @param timeConExpression
		/// @return
		/// </summary>
		public static bool isDateConformToExpression(DateTime dateTime, string conExpression) {
			// Unlike canUseRuleAtTheTime, a null or blank expression here is an error rather than
			// a match.
			if (conExpression == null) {
				throw new System.ArgumentException("argumet conExpression is null");
			}
			conExpression = conExpression.Trim();
			if ("".Equals(conExpression)) {
				throw new System.ArgumentException("argumet conExpression is empty");
			}
			ConExpression ce = parseToConExpression(conExpression);
			return isDateConformToExpression(dateTime,ce);
		}

		/// <summary>
		/// Fields are checked in the order second, minute, hour, day, month, weekday, and the first
		/// mismatch returns false, so every field must match. Seconds are compared too, so a
		/// seconds field of 0 matches only in the first second of each minute.
		/// </summary>
		private static bool isDateConformToExpression(DateTime dateTime, ConExpression ce) {
			if (!ce.isSeondAccordTo(dateTime.Second)) {
				return false;
			}
			if (!ce.isMinuteAccordTo(dateTime.Minute)) {
				return false;
			}
            int hour = dateTime.Hour;
            // With revision 1 the hour field holds half-hour slot numbers 0 to 47. For example,
            // 13:45 is 825 minutes, and 825/30 = 27.5, which is truncated to slot 27.
            if (ce.revision == 1) hour = (int)(dateTime.TimeOfDay.TotalMinutes / 30);
            if (!ce.isHourAccordTo(hour)) {
				return false;
			}
			if (!ce.isDayAccordTo(dateTime.Day)) {
				return false;
			}

            if (!ce.isMonthAccordTo(dateTime.Month))
            {
				return false;
			}
            // DayOfWeek numbers Sunday as 0, so adding 1 makes the weekday field run from 1
            // (Sunday) to 7 (Saturday).
            if (!ce.isWeekAccordTo(1+(int)dateTime.DayOfWeek))
            {
                return false;
            }
            return true;

		}


		/// <summary>
		///  命名规则如下
		/// 
		///  * 每 ?忽略
		///  秒 分 时 日 月 年 (这个年和半年都太久远,不管了,先拿足半年中常用的部分)
		///  0	59				23		31	12	7 // range
		///  0	59				48		31	12	7 // max
		///  0	59				23		28	12	7 // min
		/// 
		///  12,05,26  0秒 59分钟 23小时 31日 12月 7星期,这个写法不正确
		///  
		///  也就是说要规范一点 00 59,59 16,1,25, 这样
		/// 前3个比较容易搞定,后边的日期则有可能会有遗漏,主要是月份日期
		/// 参考优先先用6位写快速点,7位的这个年可以不写
		/// @param fullCronExpresion
		/// @return
		/// @throws ErrorConExpressionException
		/// </summary>
		private static ConExpression parseToConExpression(string fullCronExpression) {
			int revision = 0;
			string fce = fullCronExpression;
			// An optional '|n' suffix sets the revision. If the text after the first '|' is not an
			// integer, revision stays 0, because TryParse yields 0 on failure.
			if (!fullCronExpression.Contains("|")) {
                revision = 0;
            } else {
				int foundIndex = fullCronExpression.IndexOf('|');
				string revisionStr = fullCronExpression.Substring(foundIndex+1);
				int.TryParse(revisionStr, out revision);
				fce = fullCronExpression.Substring(0, foundIndex);
			}
			string[] timeUnitArr = StringHelperClass.Split(fce, SPLIT_CHAR, true);
			// Fewer than six fields are rejected, and any fields past the sixth, such as a year,
			// are ignored.
			if (timeUnitArr.Length < 6) {
				throw new ErrorConExpressionException("时间表达式有误 :" + fce);
			}
			ConExpression conExpression = new ConExpression();
			conExpression.revision = revision;
			conExpression.seconds = timeUnitArr[0];
			conExpression.minutes = timeUnitArr[1];
			conExpression.hours = timeUnitArr[2];
			conExpression.days = timeUnitArr[3];
			conExpression.months = timeUnitArr[4];
			conExpression.weeks = timeUnitArr[5];
			return conExpression;
		}

		private class ConExpression {
			internal string seconds = null;
			internal string minutes = null;
			internal string hours = null;
			internal string days = null;
			internal string months = null;
			internal string weeks = null;
            internal int revision = 0;//修正值，0为正时，1为将小时修整为30分钟一档
			protected internal virtual bool isSeondAccordTo(int second) {
				return isAccordTo(second, seconds);
			}

			protected internal virtual bool isMinuteAccordTo(int minute) {
				return isAccordTo(minute, minutes);
			}

			protected internal virtual bool isHourAccordTo(int hour) {
				return isAccordTo(hour, hours);
			}

			protected internal virtual bool isDayAccordTo(int day) {
				return isAccordTo(day, days);
			}

			protected internal virtual bool isMonthAccordTo(int month) {
				return isAccordTo(month, months);
			}

			protected internal virtual bool isWeekAccordTo(int week) {
				return isAccordTo(week, weeks);
			}

			/// <summary>
			/// '?' and '*' both accept any value. Otherwise the field is a comma list of exact
			/// integers, so '1,25' matches 1 or 25. An entry that is not a number makes
			/// Convert.ToInt32 throw FormatException.
			/// </summary>
			protected internal virtual bool isAccordTo(int compareValue, string exp) {
				if (IGNORE.Equals(exp)) {
					return true;
				}
				if (EVERY.Equals(exp)) {
					return true;
				}

				string[] aimValues = StringHelperClass.Split(exp, ",", true);
				foreach (string aimS in aimValues) {
					if (compareValue == System.Convert.ToInt32(aimS)) {
						return true;
					}
				}
				return false;
			}

		}

		/// <summary>
		/// Thrown by parseToConExpression when there are too few fields. Because it is private,
		/// callers outside this class can only catch it as Exception.
		/// </summary>
		private class ErrorConExpressionException : Exception {

			internal const long serialVersionUID = 4931769980672027319L;

			public ErrorConExpressionException(string message) : base(message) {
			}

		}
	}
}
