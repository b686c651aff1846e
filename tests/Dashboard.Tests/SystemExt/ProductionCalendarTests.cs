/*
 * Pins down the production calendar extensions on DateTime, int and string, the helpers that parse
 * month and week strings, and the three-month accounting range. All cases use dates around the
 * 2024 and 2025 production years.
 */
using System;
using Dashboard.OLAP.DAL.FaceInRoleData;
using OLAP.Mdx.Common;
using SystemExt;
using Xunit;

namespace Dashboard.Tests.SystemExt
{
    /// <summary>
    /// 2024-01-01 - начало производственного месяца (8400 дней от 2001-01-01); в 2024 году 14 месяцев,
    /// 14-й начинается 2024-12-30, первый месяц 2025 года - 2025-01-27.
    /// </summary>
    public class ProductionCalendarTests
    {
        [Fact]
        public void MonthBounds_AreFourWeeksCountedFrom2001()
        {
            // 2024-01-01 plus two 28-day months is 2024-02-26. So 2024-03-10 at 15:00 falls in
            // month 3, which ends 27 days after its start, on 2024-03-24.
            var date = new DateTime(2024, 3, 10, 15, 0, 0);
            Assert.Equal(new DateTime(2024, 2, 26), date.BeginProductionMonth());
            Assert.Equal(new DateTime(2024, 3, 24), date.EndProductionMonth());
            // The first day of a month maps to itself.
            Assert.Equal(new DateTime(2024, 3, 25), new DateTime(2024, 3, 25).BeginProductionMonth());
            Assert.Equal(3, date.ProductionMonthNumber());
            Assert.Equal(14, 2024.CountOfProductionMonthsInYear());
            Assert.Equal(13, 2025.CountOfProductionMonthsInYear());
        }

        [Fact]
        public void NeighbourMonth_StartsTheAdjacentMonthAcrossTheProductionYear()
        {
            var date = new DateTime(2025, 2, 10);
            Assert.Equal(new DateTime(2025, 2, 24), date.NextProductionMonth());
            var prev = date.PrevProductionMonth();
            // From 2025-02-10, in month 1 of 2025 that began 2025-01-27, the next month starts 28
            // days later. The previous month is month 14 of production year 2024.
            Assert.Equal(new DateTime(2024, 12, 30), prev);
            Assert.Equal(2024, prev.ProductionYear());
            Assert.Equal(14, prev.ProductionMonthNumber());
            Assert.Equal(new DateTime(2025, 1, 27), "1.2025".ParseProductionMonth());
            // The month-year string of a day inside month 14 parses back to that month's start.
            Assert.Equal(prev, DateMdxHelper.GetProductionMonthYearString(prev.AddDays(20)).ParseProductionMonth());
            // A day.month.year string parses to the start of the production month that holds that
            // day.
            Assert.Equal(new DateTime(2024, 12, 30), "05.01.2025".ParseProductionMonth());
        }

        [Fact]
        public void WeekNumber_CountsFromTheProductionYearSoTheMonthsLastWeekIsFourTimesItsNumber()
        {
            Assert.Equal(1, new DateTime(2025, 1, 27).ProductionWeekNumber());
            var lastDayOf2024 = new DateTime(2025, 1, 26);
            // 2025-01-26 closes month 14 of 2024, so its week number is 14 × 4 = 56.
            Assert.Equal(56, lastDayOf2024.ProductionWeekNumber());
            Assert.Equal(lastDayOf2024.ProductionMonthNumber(), lastDayOf2024.ProductionWeekNumber() / 4);
            // Week 2024.56 starts 2025-01-20, six days before that last day.
            Assert.Equal(new DateTime(2025, 1, 20), DateMdxHelper.GetDateByWeekNumber("2024.56"));
        }

        [Fact]
        public void ProductionAccountingRange_CoversThreeMonthsAndReachesBackFromItsFirstMonth()
        {
            // 2024-03-10 is in month 3, which gives a range over months 1 to 3, from 2024-01-01 to
            // 2024-03-24.
            var inThirdMonth = new ProdutionMonthAccounting(null, new DateTime(2024, 3, 10));
            Assert.Equal(new DateTime(2024, 1, 1), inThirdMonth.FirstDayOfMonthRange);
            Assert.Equal(new DateTime(2024, 3, 24), inThirdMonth.LastDayOfMonthRange);

            var inFourthMonth = new ProdutionMonthAccounting(null, new DateTime(2024, 3, 30));
            Assert.Equal(new DateTime(2024, 1, 1), inFourthMonth.FirstDayOfMonthRange);
            // 2024-03-30 is in month 4, starting 2024-03-25. The range end moves to the end of
            // month 6, 2024-06-16, while the first day stays 2024-01-01.
            Assert.Equal(new DateTime(2024, 6, 16), inFourthMonth.LastDayOfMonthRange);
        }
    }
}
