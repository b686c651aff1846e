using System;
using System.Globalization;

namespace SystemExt
{
    /// <summary>
    /// Расширения дат, в том числе производственного календаря.
    /// Производственная неделя - 7 дней с понедельника, производственный месяц - 4 недели (28 дней).
    /// Отсчёт идёт непрерывно от понедельника 01.01.2001; производственный год - это месяцы,
    /// начинающиеся в этом календарном году (13 или 14 месяцев).
    /// Недели производственного года нумеруются с его первого месяца, поэтому месяц n состоит из недель 4n-3 ... 4n.
    /// </summary>
    public static class DateTimeExt
    {
        private static readonly DateTime ProductionCalendarStart = new DateTime(2001, 1, 1);

        private const int DaysInProductionMonth = 28;

        private static readonly CultureInfo Russian = CultureInfo.GetCultureInfo("ru-RU");

        /// <summary>
        /// Первый день производственного месяца, в который попадает дата.
        /// </summary>
        public static DateTime BeginProductionMonth(this DateTime date)
        {
            var days = (int)Math.Floor((date.Date - ProductionCalendarStart).TotalDays / DaysInProductionMonth);
            return ProductionCalendarStart.AddDays(days * DaysInProductionMonth);
        }

        /// <summary>
        /// Последний день производственного месяца, в который попадает дата.
        /// </summary>
        public static DateTime EndProductionMonth(this DateTime date)
        {
            return date.BeginProductionMonth().AddDays(DaysInProductionMonth - 1);
        }

        /// <summary>
        /// Первый день следующего производственного месяца.
        /// </summary>
        public static DateTime NextProductionMonth(this DateTime date)
        {
            return date.BeginProductionMonth().AddDays(DaysInProductionMonth);
        }

        /// <summary>
        /// Первый день предыдущего производственного месяца.
        /// </summary>
        public static DateTime PrevProductionMonth(this DateTime date)
        {
            return date.BeginProductionMonth().AddDays(-DaysInProductionMonth);
        }

        /// <summary>
        /// Производственный год: календарный год, в котором начинается производственный месяц даты.
        /// </summary>
        public static int ProductionYear(this DateTime date)
        {
            return date.BeginProductionMonth().Year;
        }

        /// <summary>
        /// Номер производственного месяца в производственном году (с 1).
        /// </summary>
        public static int ProductionMonthNumber(this DateTime date)
        {
            return (date.BeginProductionMonth() - FirstProductionMonth(date.ProductionYear())).Days / DaysInProductionMonth + 1;
        }

        /// <summary>
        /// Номер производственной недели в производственном году (с 1).
        /// </summary>
        public static int ProductionWeekNumber(this DateTime date)
        {
            return (date.Date - FirstProductionMonth(date.ProductionYear())).Days / 7 + 1;
        }

        /// <summary>
        /// Количество производственных месяцев, начинающихся в году (13 или 14).
        /// </summary>
        public static int CountOfProductionMonthsInYear(this int year)
        {
            return (FirstProductionMonth(year + 1) - FirstProductionMonth(year)).Days / DaysInProductionMonth;
        }

        /// <summary>
        /// Первый день производственного месяца по строке "номер.год" (см. DateMdxHelper.GetProductionMonthYearString)
        /// или по дате любого дня месяца ("dd.MM.yyyy", "yyyy-MM-dd").
        /// </summary>
        public static DateTime ParseProductionMonth(this string value)
        {
            var parts = value.Split('.');
            if (parts.Length == 2)
            {
                return FirstProductionMonth(int.Parse(parts[1])).AddDays(DaysInProductionMonth * (int.Parse(parts[0]) - 1));
            }
            return DateTime.Parse(value, Russian).BeginProductionMonth();
        }

        /// <summary>
        /// Первый день первого производственного месяца года.
        /// </summary>
        private static DateTime FirstProductionMonth(int year)
        {
            var begin = new DateTime(year, 1, 1).BeginProductionMonth();
            return begin.Year == year ? begin : begin.AddDays(DaysInProductionMonth);
        }

        /// <summary>
        /// Четырёхнедельный период совпадает с производственным месяцем (28 дней от 01.01.2001).
        /// </summary>
        public static DateTime BeginFourWeekPeriodMonth(this DateTime date)
        {
            return date.BeginProductionMonth();
        }

        /// <summary>
        /// Последний день четырёхнедельного периода.
        /// </summary>
        public static DateTime EndFourWeekPeriodMonth(this DateTime date)
        {
            return date.EndProductionMonth();
        }

        /// <summary>
        /// Понедельник недели даты.
        /// </summary>
        public static DateTime BeginWeek(this DateTime date)
        {
            return date.Date.AddDays(-(((int)date.DayOfWeek + 6) % 7));
        }

        /// <summary>
        /// Последний миг недели (воскресенье 23:59:59.999).
        /// </summary>
        public static DateTime EndWeek(this DateTime date)
        {
            return date.BeginWeek().AddDays(7).AddMilliseconds(-1);
        }

        /// <summary>
        /// Первый день календарного месяца.
        /// </summary>
        public static DateTime BeginOfMonth(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }

        /// <summary>
        /// Последний миг календарного месяца (23:59:59.999 последнего дня).
        /// </summary>
        public static DateTime EndOfMonth(this DateTime date)
        {
            return date.BeginOfMonth().AddMonths(1).AddMilliseconds(-1);
        }

        /// <summary>
        /// Дата относится к предыдущему календарному месяцу относительно текущего.
        /// </summary>
        public static bool IsPrevMonth(this DateTime date)
        {
            return date.BeginOfMonth() == DateTime.Now.BeginOfMonth().AddMonths(-1);
        }

        /// <summary>
        /// Номер квартала (1-4).
        /// </summary>
        public static int GetQuarter(this DateTime date)
        {
            return (date.Month - 1) / 3 + 1;
        }

        /// <summary>
        /// Первый день квартала.
        /// </summary>
        public static DateTime BeginQuarter(this DateTime date)
        {
            return new DateTime(date.Year, date.GetQuarter() * 3 - 2, 1);
        }

        /// <summary>
        /// Последний день квартала.
        /// </summary>
        public static DateTime EndQuarter(this DateTime date)
        {
            return date.BeginQuarter().AddMonths(3).AddDays(-1);
        }

        /// <summary>
        /// Первый день квартала.
        /// </summary>
        public static DateTime GetFirstDayOfQuarter(this DateTime date)
        {
            return date.BeginQuarter();
        }

        /// <summary>
        /// Последний день квартала.
        /// </summary>
        public static DateTime GetLastDayOfQuarter(this DateTime date)
        {
            return date.EndQuarter();
        }

        /// <summary>
        /// Номер полугодия (1-2).
        /// </summary>
        public static int GetHalfYear(this DateTime date)
        {
            return date.Month > 6 ? 2 : 1;
        }

        /// <summary>
        /// Первый день полугодия.
        /// </summary>
        public static DateTime BeginHalfYear(this DateTime date)
        {
            return new DateTime(date.Year, date.GetHalfYear() * 6 - 5, 1);
        }

        /// <summary>
        /// Последний день полугодия.
        /// </summary>
        public static DateTime EndHalfYear(this DateTime date)
        {
            return date.BeginHalfYear().AddMonths(6).AddDays(-1);
        }

        /// <summary>
        /// Первый день года.
        /// </summary>
        public static DateTime BeginYear(this DateTime date)
        {
            return new DateTime(date.Year, 1, 1);
        }

        /// <summary>
        /// Последний день года.
        /// </summary>
        public static DateTime EndYear(this DateTime date)
        {
            return new DateTime(date.Year, 12, 31);
        }

        /// <summary>
        /// Номер недели (с понедельника) внутри календарного месяца, с 1.
        /// </summary>
        public static int GetWeekOfMonth(this DateTime date)
        {
            return (date.Day + ((int)date.BeginOfMonth().DayOfWeek + 6) % 7 - 1) / 7 + 1;
        }

        /// <summary>
        /// Номер недели года (ISO 8601: недели с понедельника).
        /// </summary>
        public static int GetWeekOfYear(this DateTime date)
        {
            return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(date, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
        }

        /// <summary>
        /// Начало дня.
        /// </summary>
        public static DateTime StartOfDay(this DateTime date)
        {
            return date.Date;
        }

        /// <summary>
        /// Последний миг дня (23:59:59.999).
        /// </summary>
        public static DateTime EndDay(this DateTime date)
        {
            return date.Date.AddDays(1).AddMilliseconds(-1);
        }

        /// <summary>
        /// Дата как "yyyy-MM-dd" (для параметров SQL и ключей дат).
        /// </summary>
        public static string DateToString(this DateTime date)
        {
            return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Дата и время как "yyyy-MM-ddTHH:mm:ss" - формат ключей членов [Dates].[Date].
        /// </summary>
        public static string ToUtcString(this DateTime date)
        {
            return date.ToString("s", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Разбор даты, пришедшей из браузера: ISO 8601 (Date.toISOString, "yyyy-MM-dd")
        /// или Date.toString ("Fri Mar 15 2024 00:00:00 GMT+0300 (...)").
        /// </summary>
        public static DateTime ParseJS(this string value)
        {
            var gmt = value.IndexOf(" GMT", StringComparison.Ordinal);
            if (gmt > 0)
            {
                return DateTime.ParseExact(value.Substring(0, gmt), "ddd MMM dd yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            }
            return DateTime.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
