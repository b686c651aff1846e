using System;
using System.Collections.Generic;

namespace SystemExt
{
    /// <summary>
    /// Разбиение диапазона дат на месяцы.
    /// </summary>
    public static class DateTimeRangeExt
    {
        /// <summary>
        /// Календарные месяцы, которых касается диапазон: начало месяца -> (начало следующего месяца, дней в месяце).
        /// </summary>
        public static Dictionary<DateTime, Tuple<DateTime, int>> GetDatesByCalendersMonths(this Range<DateTime> dateRange)
        {
            var months = new Dictionary<DateTime, Tuple<DateTime, int>>();
            for (var month = dateRange.StartValue.BeginOfMonth(); month <= dateRange.EndValue; month = month.AddMonths(1))
            {
                months.Add(month, Tuple.Create(month.AddMonths(1), DateTime.DaysInMonth(month.Year, month.Month)));
            }
            return months;
        }

        /// <summary>
        /// Производственные месяцы, которых касается диапазон: начало месяца -> (начало следующего месяца, 28).
        /// </summary>
        public static Dictionary<DateTime, Tuple<DateTime, int>> GetDatesByProductionMonths(this Range<DateTime> dateRange)
        {
            var months = new Dictionary<DateTime, Tuple<DateTime, int>>();
            for (var month = dateRange.StartValue.BeginProductionMonth(); month <= dateRange.EndValue; month = month.NextProductionMonth())
            {
                var next = month.NextProductionMonth();
                months.Add(month, Tuple.Create(next, (next - month).Days));
            }
            return months;
        }
    }
}
