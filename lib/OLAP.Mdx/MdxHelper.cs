using System;
using System.Globalization;
using OLAP.Mdx.Common;
using OLAP.Mdx.MdxElements;
using SystemExt;

namespace OLAP.Mdx
{
    /// <summary>
    /// Диапазоны дней иерархии [Dates].[Date] (ключи "yyyy-MM-ddT00:00:00") и месяцев [Dates].[Cal Month].
    /// </summary>
    public static class MdxHelper
    {
        /// <summary>
        /// Дни с from по to.
        /// </summary>
        public static MdxRangeElement GetDatesDateRange(DateTime from, DateTime to)
        {
            return GetMdxDateRange("Date", new Range<DateTime>(from, to));
        }

        /// <summary>
        /// Календарные месяцы дат с from по to, даты - строки "yyyy-MM-dd" (DateToString).
        /// </summary>
        public static MdxRangeElement GetDatesFaceDateRange(string from, string to)
        {
            var months = new MdxHierarchy("[Dates].[Cal Month]");
            Func<string, string[]> key = date => DateMdxHelper.GetMdxDateValue[PeriodType.Month](DateTime.Parse(date, CultureInfo.InvariantCulture));
            return new MdxRangeElement(months.Value(key(from)), months.Value(key(to)));
        }

        /// <summary>
        /// Дни диапазона на иерархии [Dates].[level].
        /// </summary>
        public static MdxRangeElement GetMdxDateRange(string level, Range<DateTime> range)
        {
            var dates = new MdxHierarchy("[Dates]." + MdxElement.Bracket(level));
            return new MdxRangeElement(dates.Value(range.StartValue.DateToString() + "T00:00:00"), dates.Value(range.EndValue.DateToString() + "T00:00:00"));
        }

        /// <summary>
        /// Окно от текущего члена иерархии со сдвигом from до сдвига to: "[h].CurrentMember.Lag(from):[h].CurrentMember.Lag(to)".
        /// </summary>
        public static IMdxElement GetMonthOffset(string hierarchy, int from, int to)
        {
            var current = new MdxHierarchy(hierarchy).CurrentMember();
            return new MdxRangeElement(current.Lag(from), current.Lag(to));
        }

        /// <summary>
        /// Дни диапазона для среза.
        /// </summary>
        public static IMdxElement GetWhereDateRange(Range<DateTime> range)
        {
            return GetDatesDateRange(range.StartValue, range.EndValue);
        }

        /// <summary>
        /// Дни производственного месяца даты для среза.
        /// </summary>
        public static IMdxElement GetWhereDateRangeProductionMonth(DateTime month)
        {
            return GetDatesDateRange(month.BeginProductionMonth(), month.EndProductionMonth());
        }
    }
}
