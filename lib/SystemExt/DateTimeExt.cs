using System;

namespace SystemExt
{
    /// <summary>
    /// Расширения дат, в том числе производственного календаря.
    /// Производственная неделя - 7 дней с понедельника, производственный месяц - 4 недели (28 дней).
    /// Отсчёт идёт непрерывно от понедельника 01.01.2001; производственный год - это месяцы,
    /// начинающиеся в этом календарном году (13 или 14 месяцев).
    /// </summary>
    public static class DateTimeExt
    {
        private static readonly DateTime ProductionCalendarStart = new DateTime(2001, 1, 1);

        private const int DaysInProductionMonth = 28;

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
    }
}
