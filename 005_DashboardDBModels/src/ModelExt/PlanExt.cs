/*
 * Month lookups for Plan: ByMonth finds one plan by exact month, ByRange keeps plans whose month
 * lies within the range with both ends included, and GetPlanByMonth wraps ByMonth.
 */
using System;
using System.Linq;

using SystemExt;

namespace Dashboard.DB.Models.ModelExt
{
    public static class PlanExt
    {
        public static Plan ByMonth(this IQueryable<Plan> plans, DateTime month)
        {
            return plans.FirstOrDefault(el => el.month == month);
        }

        public static IQueryable<Plan> ByRange(this IQueryable<Plan> salesPlans, Range<DateTime> dateRange)
        {
            return salesPlans.Where(el =>
                el.month >= dateRange.StartValue && el.month <= dateRange.EndValue);
        }

        public static Plan GetPlanByMonth(this IQueryable<Plan> plans, DateTime month)
        {
            var plan = ByMonth(plans, month);
            // When no plan matches, a new Plan with only month set is returned; it is not added to
            // any context here.
            if (plan == null)
            {
                plan = new Plan()
                {
                    month = month
                };
            }
            return plan;
        }
    }
}
