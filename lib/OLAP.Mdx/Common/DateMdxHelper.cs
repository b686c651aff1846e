using System;
using System.Collections.Generic;
using System.Globalization;
using SystemExt;

namespace OLAP.Mdx.Common
{
    /// <summary>
    /// Ключи членов иерархий дат и подписи периодов.
    /// Ключи (MdxHierarchy.Value): [Dates].[Date] - "yyyy-MM-ddT00:00:00"; [Pr Week] - {произв. год, номер недели};
    /// [Cal Month] - {год, месяц}; [Pr Month] и [Fw Month] - {произв. год, номер месяца}; [Quartal] - {год, квартал};
    /// [Half Year] - {год, полугодие}; [Year] - {год}. Числа без ведущих нулей.
    /// Подпись члена [Pr Week] - "год.неделя" (см. GetDateByWeekNumber).
    /// </summary>
    public static class DateMdxHelper
    {
        private static readonly CultureInfo Russian = CultureInfo.GetCultureInfo("ru-RU");

        /// <summary>
        /// Ключ члена иерархии дат для даты по типу периода.
        /// </summary>
        public static readonly Dictionary<PeriodType, Func<DateTime, string[]>> GetMdxDateValue =
            new Dictionary<PeriodType, Func<DateTime, string[]>>
            {
                { PeriodType.Day, d => new[] { d.DateToString() + "T00:00:00" } },
                { PeriodType.ProductionWeek, d => Key(d.ProductionYear(), d.ProductionWeekNumber()) },
                { PeriodType.Month, d => Key(d.Year, d.Month) },
                { PeriodType.ProductionMonth, d => Key(d.ProductionYear(), d.ProductionMonthNumber()) },
                { PeriodType.Quarter, d => Key(d.Year, d.GetQuarter()) },
                { PeriodType.HalfYear, d => Key(d.Year, d.GetHalfYear()) },
                { PeriodType.Year, d => new[] { d.Year.ToString() } },
                { PeriodType.FourWeekPeriod, d => Key(d.ProductionYear(), d.ProductionMonthNumber()) }
            };

        /// <summary>
        /// Подпись периода, начинающегося с даты, по типу периода.
        /// </summary>
        public static readonly Dictionary<PeriodType, Func<DateTime, string>> GetDateTitleByPeriod =
            new Dictionary<PeriodType, Func<DateTime, string>>
            {
                { PeriodType.Day, d => d.ToString("dd.MM.yyyy") },
                { PeriodType.Week, d => string.Format("{0} неделя {1}", d.ProductionWeekNumber(), d.ProductionYear()) },
                { PeriodType.CalendarMonth, d => d.ToString("MMMM yyyy", Russian) },
                { PeriodType.ProductionMonth, GetProductionMonthTitle },
                { PeriodType.Quarter, d => string.Format("{0} квартал {1}", d.GetQuarter(), d.Year) },
                { PeriodType.HalfYear, d => string.Format("{0} полугодие {1}", d.GetHalfYear(), d.Year) },
                { PeriodType.Year, d => d.Year.ToString() },
                { PeriodType.Single, d => d.ToString("dd.MM.yyyy") }
            };

        private static string[] Key(int year, int number)
        {
            return new[] { year.ToString(), number.ToString() };
        }

        /// <summary>
        /// Подпись производственного месяца: "3 производственный месяц 2024".
        /// </summary>
        public static string GetProductionMonthTitle(this DateTime date)
        {
            return string.Format("{0} производственный месяц {1}", date.ProductionMonthNumber(), date.ProductionYear());
        }

        /// <summary>
        /// Производственный месяц строкой "номер.год" (её разбирает DateTimeExt.ParseProductionMonth).
        /// </summary>
        public static string GetProductionMonthYearString(DateTime date)
        {
            return date.ProductionMonthNumber() + "." + date.ProductionYear();
        }

        /// <summary>
        /// Первый день производственной недели по подписи члена [Dates].[Pr Week] "год.неделя".
        /// </summary>
        public static DateTime GetDateByWeekNumber(string caption)
        {
            var parts = caption.Split('.');
            return ("1." + parts[0]).ParseProductionMonth().AddDays(7 * (int.Parse(parts[1]) - 1));
        }
    }
}
