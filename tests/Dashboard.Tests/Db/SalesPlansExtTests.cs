/*
 * Checks that ByRange returns, from an array of sales plans, the plans whose production month
 * overlaps a date range. The plan months here are spaced in steps of 28 days, one production month
 * each, around the month that holds 2026-01-26.
 */
using System;
using Dashboard.DB.Models;
using Dashboard.DB.Models.ModelExt;
using SystemExt;
using Xunit;

namespace Dashboard.Tests.Db
{
    public class SalesPlansExtTests
    {
        [Fact]
        public void ByRange_KeepsPlansWhoseProductionMonthTouchesTheRange()
        {
            var month = new DateTime(2026, 1, 26).BeginProductionMonth();
            var plans = new[]
            {
                new SalesPlans { id = 1, month = month },
                new SalesPlans { id = 2, month = month.AddDays(-28) },
                new SalesPlans { id = 3, month = month.AddDays(-56) },
                new SalesPlans { id = 4, month = month.AddDays(56) }
            };

            // Диапазон начинается в середине месяца плана 2 и кончается внутри месяца плана 1
            var range = new Range<DateTime>(month.AddDays(-10), month.AddDays(5));
            var found = plans.ByRange(range);

            // The range runs from 10 days before plan 1's month to 5 days into it. It reaches the
            // tail of plan 2's month, 28 days earlier, and misses plans 3 and 4, which lie 56 days
            // away.
            Assert.Equal(new[] { 1, 2 }, Array.ConvertAll(found, el => el.id));
            // Диапазон целиком внутри месяца плана 1
            Assert.Equal(1, plans.ByRange(new Range<DateTime>(month.AddDays(3), month.AddDays(4)))[0].id);
        }
    }
}
