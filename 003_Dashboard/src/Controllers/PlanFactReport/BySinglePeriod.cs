/*
 * Collapses all elementary pieces into a single plan row dated at the range start, with dateIndex
 * "0"; its month end is worked out the same way as for calendar months.
 */
using System;
using System.Collections.Generic;
using DashboardModels.Models.KPI;
using OLAP.Mdx.Common;
using SystemExt;

namespace Dashboard.Controllers.PlanFactReport
{
    public class BySinglePeriod : DividedByPeriods
    {
        protected override DateTime GetEndPeriod(DateTime date)
        {
            date = date.AddMonths(1);
            return new DateTime(date.Year, date.Month, 1).AddDays(-1);
        }

        public override List<PlanFactDataInfo> ByPeriods(Range<DateTime> dateRange, int dataId, IEnumerable<ElementaryPlan> memoryPeriod)
        {
            var res = new List<PlanFactDataInfo>();
            var plan = new PlanFactDataInfo
            {
                id = dataId,
                date = dateRange.StartValue,
                value = 0,
                dateIndex = "0"
            };
            foreach (var period in memoryPeriod)
            {
                // Each piece adds its daily rate times its days; a piece of 22 days at 100 adds
                // 2200, and the total is rounded later by CalcEmployeePlans.
                plan.value += period.PlanByDay*period.CountDayInThisPeriod;
            }
            res.Add(plan);
            return res;
        }
    }
}
