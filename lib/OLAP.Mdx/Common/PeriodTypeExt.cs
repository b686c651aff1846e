/*
 * Each period type maps to a pair of functions: one gives the start of the period containing a
 * date, the other steps from one period start to the next. SplitByPeriodType starts at the period
 * containing the range start and steps forward while the date is still within the range end.
 * Synonym enum values share these keys, so Week also serves ProductionWeek. YearToMonth (Single)
 * has no entry in either dictionary.
 */
using System;
using System.Collections.Generic;
using SystemExt;

namespace OLAP.Mdx.Common
{
    /// <summary>
    /// Правила типов периодов.
    /// </summary>
    public static class PeriodTypeExt
    {
        /// <summary>
        /// Начало периода, содержащего дату, и начало следующего периода.
        /// </summary>
        private static readonly Dictionary<PeriodType, Tuple<Func<DateTime, DateTime>, Func<DateTime, DateTime>>> Periods =
            new Dictionary<PeriodType, Tuple<Func<DateTime, DateTime>, Func<DateTime, DateTime>>>
            {
                { PeriodType.Day, Period(d => d.Date, d => d.AddDays(1)) },
                { PeriodType.Week, Period(d => d.BeginWeek(), d => d.AddDays(7)) },
                { PeriodType.CalendarMonth, Period(d => d.BeginOfMonth(), d => d.AddMonths(1)) },
                { PeriodType.ProductionMonth, Period(d => d.BeginProductionMonth(), d => d.NextProductionMonth()) },
                { PeriodType.Quarter, Period(d => d.BeginQuarter(), d => d.AddMonths(3)) },
                { PeriodType.HalfYear, Period(d => d.BeginHalfYear(), d => d.AddMonths(6)) },
                { PeriodType.Year, Period(d => d.BeginYear(), d => d.AddYears(1)) },
                { PeriodType.FourWeekPeriod, Period(d => d.BeginFourWeekPeriodMonth(), d => d.NextProductionMonth()) }
            };

        /// <summary>
        /// Item1 is the start function and Item2 is the step; SplitByPeriodType reads them by these
        /// positions.
        /// </summary>
        private static Tuple<Func<DateTime, DateTime>, Func<DateTime, DateTime>> Period(Func<DateTime, DateTime> begin, Func<DateTime, DateTime> next)
        {
            return Tuple.Create(begin, next);
        }

        /// <summary>
        /// Число дней периода (для приведения среднедневного значения к периоду).
        /// </summary>
        private static readonly Dictionary<PeriodType, int> Days = new Dictionary<PeriodType, int>
            {
                { PeriodType.Day, 1 },
                { PeriodType.Week, 7 },
                { PeriodType.CalendarMonth, 30 },
                { PeriodType.ProductionMonth, 28 },
                { PeriodType.Quarter, 91 },
                { PeriodType.HalfYear, 182 },
                { PeriodType.Year, 365 },
                { PeriodType.FourWeekPeriod, 28 }
            };

        /// <summary>
        /// Число дней периода.
        /// </summary>
        public static int DaysCount(this PeriodType periodType)
        {
            // YearToMonth and its synonyms throw KeyNotFoundException here.
            return Days[periodType];
        }

        /// <summary>
        /// Начала периодов, которых касается диапазон; для Single - одно начало диапазона.
        /// </summary>
        public static DateTime[] SplitByPeriodType(this Range<DateTime> dateRange, PeriodType periodType)
        {
            // Single has no entry in Periods, so it is handled before the lookup and yields only
            // StartValue, however long the range is.
            if (periodType == PeriodType.Single)
            {
                return new[] { dateRange.StartValue };
            }
            var period = Periods[periodType];
            var dates = new List<DateTime>();
            // The first date can fall before StartValue. For Day with a range from 1 Mar 18:00 to
            // 3 Mar 00:00, the loop yields 1 Mar, 2 Mar and 3 Mar, because 3 Mar 00:00 is not
            // later than EndValue.
            for (var date = period.Item1(dateRange.StartValue); date <= dateRange.EndValue; date = period.Item2(date))
            {
                dates.Add(date);
            }
            return dates.ToArray();
        }
    }
}
