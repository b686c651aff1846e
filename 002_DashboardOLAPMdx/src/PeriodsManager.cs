/*
 * Holds per-PeriodType lookup tables of date functions, display names and control names, used to
 * turn a user's chosen begin and end dates into ranges fit for MDX date queries.
 * InitDateRangeByPeriod is the entry point: it swaps a reversed end date for the begin date, then
 * runs the ChangeDatesFunc entry for the period, which widens the range to whole periods and, for
 * days, production weeks, months and production months, caps it near ColumnCountLimit periods.
 * PreviousDatesFunc builds the range just before a given one, of the same length, through the
 * day-count and month-count helpers or by a fixed shift. Each table is read with the indexer, so a
 * PeriodType missing from the table throws KeyNotFoundException; PeriodControlNames has no Year or
 * FourWeekPeriod entry.
 */
namespace Dashboard.OLAP.Mdx
{
    #region

    using System;
    using System.Collections.Generic;

    using Dashboard.OLAP.Mdx.Dates;

    using global::OLAP.Mdx.Common;

    using SystemExt;

    #endregion

    /// <summary>
    /// Класс, предоставляющий функции для работы с периодами
    /// </summary>
    public static class PeriodsManager
    {
        // максимальный размер столбца в MDX-запросе.
        private const int ColumnCountLimit = 65;

        /// <summary>
        /// Мэпинг периода к размеру в днях
        /// </summary>
        private static readonly Dictionary<PeriodType, Func<DateTime, int>> DaysInPeriod =
            new Dictionary<PeriodType, Func<DateTime, int>>
            {
                { PeriodType.Day, (d) => 1 },
                { PeriodType.ProductionWeek, (d) => 7 },
                { PeriodType.Month, (d) => DateTime.DaysInMonth(d.Year, d.Month) },
                { PeriodType.ProductionMonth, (d) => 28 },
                { PeriodType.Quarter, (d) => d.Month > 3 ? (d.Month > 6 ? 92 : 90) : DateTime.IsLeapYear(d.Year) ? 91 : 90 },
                { PeriodType.HalfYear, (d) => d.Month > 6 ? 184 : DateTime.IsLeapYear(d.Year) ? 181 : 180 },
                { PeriodType.Year, (d) => DateTime.IsLeapYear(d.Year) ? 366 : 365 },
                { PeriodType.FourWeekPeriod, (d) => 28 }
            };

        /// <summary>
        /// Мэппинг периода к функции расчета предыдущего периода
        /// </summary>
        public static readonly Dictionary<PeriodType, Func<DateTime, DateTime, DateRange>> PreviousDatesFunc =
            new Dictionary<PeriodType, Func<DateTime, DateTime, DateRange>>
                {
                    {
                        PeriodType.Day, (beginDate, endDate) => GetPreviousDateRangeByDaysCount(endDate, beginDate)
                    },
                    {
                        PeriodType.ProductionWeek, (beginDate, endDate) => GetPreviousDateRangeByDaysCount(endDate, beginDate)
                    },
                    {
                        PeriodType.Month, (beginDate, endDate) => GetPreviousDateRangeByMonthsCount(endDate, beginDate)
                    },
                    {
                        PeriodType.ProductionMonth, (beginDate, endDate) => GetPreviousDateRangeByDaysCount(endDate, beginDate)
                    },
                    {
                        PeriodType.Quarter, (beginDate, endDate) => GetPreviousDateRangeByMonthsCount(endDate, beginDate)
                    },
                    {
                        PeriodType.HalfYear, (beginDate, endDate) => GetPreviousDateRangeByMonthsCount(endDate, beginDate)
                    },
                    {
                        PeriodType.Year,
                        (beginDate, endDate) =>
                        {
                            // AddYears keeps month and day where it can, but a February 29 falls
                            // back to February 28, so 2024-02-29 becomes 2023-02-28.
                            beginDate = beginDate.AddYears(-1);
                            // The end date is shifted by the same year, so the range stays aligned
                            // with the same calendar dates one year earlier.
                            endDate = endDate.AddYears(-1);
                            // A new DateRange is returned; the caller's dates are only copied into
                            // the lambda parameters, so they are not changed.
                            return new DateRange(beginDate, endDate);
                        }
                    },
                    {
                        PeriodType.FourWeekPeriod,
                        (beginDate, endDate) =>
                            {
                                // Both ends move back exactly 28 days, so the length is kept;
                                // 2024-03-29..2024-04-25 becomes 2024-03-01..2024-03-28.
                                beginDate = beginDate.AddDays(-28);
                                // Shifting the end by the same 28 days as the begin keeps the span
                                // unchanged regardless of month lengths.
                                endDate = endDate.AddDays(-28);
                                // The caller receives a fresh range; no month or calendar
                                // alignment is applied here.
                                return new DateRange(beginDate, endDate);
                            }
                    }
                };

        /// <summary>
        /// Эти словари используется только для периодов, которые разрешено выбирить датапикерами (цепочка !!!ВАЖНО = YEAR+MONTH+DAY)
        /// вообще ключей тут должно быть на 1 меньше.
        /// </summary>
        public static readonly Dictionary<PeriodType, string> PeriodNames = new Dictionary<PeriodType, string>
                                                                            {
                                                                                {
                                                                                    PeriodType.Day, "День"
                                                                                },
                                                                                {
                                                                                    PeriodType.ProductionWeek,
                                                                                    "Производственная неделя"
                                                                                },
                                                                                {
                                                                                    PeriodType.Month,
                                                                                    "Календарный месяц"
                                                                                },
                                                                                {
                                                                                    PeriodType.ProductionMonth,
                                                                                    "Производственный месяц"
                                                                                },
                                                                                {
                                                                                    PeriodType.Quarter,
                                                                                    "Квартал"
                                                                                },
                                                                                {
                                                                                    PeriodType.HalfYear,
                                                                                    "Полугодие"
                                                                                },
                                                                                {
                                                                                    PeriodType.Year,
                                                                                    "Год"
                                                                                },
                                                                                {
                                                                                    PeriodType.FourWeekPeriod,
                                                                                    "4-х недельный период"
                                                                                }
                                                                            };

        /// <summary>
        /// Мэппинг периода к датакатроллу в html
        /// </summary>
        public static readonly Dictionary<PeriodType, string> PeriodControlNames =
            new Dictionary<PeriodType, string>
                {
                    {
                        PeriodType.Day, "DateValueDayCalendarPicker"
                    },
                    {
                        PeriodType.ProductionWeek,
                        "DateProductionWeekPickerContainer"
                    },
                    {
                        PeriodType.Month,
                        "DateValueMonthCalendarPickerContainer"
                    },
                    {
                        PeriodType.ProductionMonth,
                        "DateProductionMonthPickerContainer"
                    },
                    {
                        PeriodType.Quarter,
                        "DateQuaterCalendarPickerContainer"
                    },
                    {
                        PeriodType.HalfYear,
                        "HalfYearCalendarPickerContainer"
                    }
                };

        /// <summary>
        /// Мэппинг периода к функции расчета дат для сравнения
        /// </summary>
        private static readonly Dictionary<PeriodType, Func<DateTime, DateTime, DateRange>> ChangeDatesFunc =
            new Dictionary<PeriodType, Func<DateTime, DateTime, DateRange>>
                {
                    {
                        PeriodType.Day,
                        (beginDate, endDate) =>
                            {
                                // TotalDays counts fractions from the time of day, and a span of
                                // exactly 65 days is kept, so up to 66 day columns pass.
                                if ((endDate - beginDate).TotalDays > ColumnCountLimit)
                                {
                                    // Example: 2023-01-01..2023-04-30 spans 119 days, so the end
                                    // becomes 2023-01-01 plus 65 days, which is 2023-03-07.
                                    endDate = beginDate.AddDays(ColumnCountLimit);
                                }

                                // The begin date is never moved for days; only an over-long end is
                                // pulled back.
                                return new DateRange(beginDate, endDate);
                            }
                    },
                    {
                        PeriodType.ProductionWeek,
                        (beginDate, endDate) =>
                        {
                            // The range is first widened with BeginWeek and EndWeek, and the limit
                            // is then checked against the widened dates.
                            var dates = new DateRange(
                                beginDate.BeginWeek(),
                                endDate.EndWeek());
                            // The week count is the widened span in days divided by 7.0, so
                            // partial weeks count as fractions.
                            if ((dates.EndDate - dates.BeginDate).TotalDays / 7.0 > ColumnCountLimit)
                            {
                                // Begin plus 7 * 65 - 1 = 454 days gives an inclusive span of 455
                                // days, that is 65 weeks starting on the widened begin date.
                                dates.EndDate = dates.BeginDate.AddDays(7 * ColumnCountLimit - 1);
                            }

                            // Within the limit, the widened range is returned unchanged.
                            return dates;
                        }
                    },
                    {
                        PeriodType.Month,
                        (beginDate, endDate) =>
                            {
                                // Both ends are moved to the edges of their months before any
                                // limit check.
                                var dates = new DateRange(beginDate.BeginOfMonth(), endDate.EndOfMonth());
                                // The month difference uses the original dates, not the widened
                                // ones; January 2020 to December 2025 gives 5 * 12 + 12 - 1 = 71,
                                // which is over 65. A difference of exactly 65 passes, covering 66
                                // months.
                                if (((endDate.Year - beginDate.Year) * 12) + endDate.Month - beginDate.Month
                                    > ColumnCountLimit)
                                {
                                    // From the widened begin of January 2020, adding 65 months
                                    // lands in June 2025, and EndOfMonth moves the end to that
                                    // month's last day.
                                    dates.EndDate = dates.BeginDate.AddMonths(ColumnCountLimit).EndOfMonth();
                                }

                                // Only the end can be trimmed; the start month always stays the
                                // one the user chose.
                                return dates;
                            }
                    },
                    {
                        PeriodType.ProductionMonth,
                        (beginDate, endDate) =>
                            {
                                // BeginProductionMonth and EndProductionMonth widen the range
                                // before the limit is checked.
                                var dates =
                                    new DateRange(
                                        beginDate.BeginProductionMonth(),
                                        endDate.EndProductionMonth());
                                // Years are weighted by 12 and added to the ProductionMonthNumber
                                // difference of the original, unwidened dates; a result of exactly
                                // 65 is not trimmed.
                                if (((endDate.Year - beginDate.Year) * 12) + endDate.ProductionMonthNumber()
                                    - beginDate.ProductionMonthNumber() > ColumnCountLimit)
                                {
                                    // The cap moves the widened begin forward 28 * 65 = 1820 days,
                                    // then EndProductionMonth sets the new end.
                                    dates.EndDate = dates.BeginDate.AddDays(28 * ColumnCountLimit).EndProductionMonth();
                                }

                                // The result keeps the widened begin date in every case.
                                return dates;
                            }
                    },
                    {
                        PeriodType.Quarter,
                        (beginDate, endDate) => new DateRange(
                            beginDate.BeginQuarter(),
                            endDate.EndQuarter())
                    },
                    {
                        PeriodType.HalfYear,
                        (beginDate, endDate) => new DateRange(
                            beginDate.BeginHalfYear(),
                            endDate.EndHalfYear())
                    },
                    {
                        PeriodType.Year,
                        (beginDate, endDate) =>
                        {
                            // The year start is built from Year alone, so the time of day is
                            // dropped: 2021-06-15 becomes 2021-01-01.
                            beginDate = new DateTime(beginDate.Year, 1, 1);
                            // The end becomes December 31 of the end year at midnight; 2023-03-01
                            // becomes 2023-12-31. No column limit is applied to years.
                            endDate = new DateTime(endDate.Year, 12, 31);
                            // A new range spanning whole calendar years is returned.
                            return new DateRange(beginDate, endDate);
                        }
                    },
                    {
                        PeriodType.FourWeekPeriod,
                        (beginDate, endDate) => new DateRange(
                            beginDate.BeginFourWeekPeriodMonth(),
                            endDate.EndFourWeekPeriodMonth())
                    }
                };

        /// <summary>
        /// Получает предыдущий период по количеству месяцев.
        /// </summary>
        /// <param name="endDate">
        /// The end date.
        /// </param>
        /// <param name="beginDate">
        /// The begin date.
        /// </param>
        /// <returns>
        /// The <see cref="DateRange"/>.
        /// </returns>
        private static DateRange GetPreviousDateRangeByMonthsCount(DateTime endDate, DateTime beginDate)
        {
            // Counts calendar months between the two dates and ignores the day;
            // 2024-03-01..2024-05-31 gives 2. An end before the begin gives a negative count.
            var monthDiff = endDate.Month - beginDate.Month + ((endDate.Year - beginDate.Year) * 12);
            // The new end is the day before the begin's month starts: for begin 2024-03-01 this is
            // 2024-02-29.
            endDate = beginDate.BeginOfMonth().AddDays(-1);
            // From the start of the new end's month, step back monthDiff months: 2024-02-01 minus
            // 2 months is 2023-12-01, giving three whole months like the input.
            beginDate = endDate.BeginOfMonth().AddMonths(-monthDiff);
            // This overwrites the parameters and returns them as the earlier range; the
            // month-based tables use it for Month, Quarter and HalfYear.
            return new DateRange(beginDate, endDate);
        }

        /// <summary>
        /// Получает предыдущий период по количеству дней.
        /// </summary>
        /// <param name="endDate">
        /// The end date.
        /// </param>
        /// <param name="beginDate">
        /// The begin date.
        /// </param>
        /// <returns>
        /// The <see cref="DateRange"/>.
        /// </returns>
        private static DateRange GetPreviousDateRangeByDaysCount(DateTime endDate, DateTime beginDate)
        {
            // The gap is a double that includes time-of-day fractions; 2024-03-08..2024-03-14
            // gives 6.
            var dayDiff = (endDate - beginDate).TotalDays;
            // The earlier range ends the day before the current begin, here 2024-03-07.
            endDate = beginDate.AddDays(-1);
            // Stepping back the same gap gives 2024-03-01, so both ranges hold seven days.
            beginDate = endDate.AddDays(-dayDiff);
            // Used for Day, ProductionWeek and ProductionMonth, which are shifted purely by day
            // count.
            return new DateRange(beginDate, endDate);
        }

        /// <summary>
        /// Метод получения начальной и конечной даты для периода
        /// </summary>
        /// <param name="periodType">Тип периода</param>
        /// <param name="beginDate">Начальная дата</param>
        /// <param name="endDate">Конечмая дата</param>
        public static DateRange InitDateRangeByPeriod(PeriodType periodType, DateTime beginDate, DateTime endDate)
        {
            // An end earlier than the begin is replaced by the begin, so the period function
            // always receives end >= begin. A PeriodType missing from ChangeDatesFunc throws
            // KeyNotFoundException.
            return ChangeDatesFunc[periodType](beginDate, endDate < beginDate ? beginDate : endDate);
        }
    }
}
