/*
 * Month filters for SalesPlans. ByMonth is an exact-match query, while ByRange runs in memory and
 * returns an array of the plans whose span overlaps the range.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dashboard.DB.Models.ModelExt
{
    using SystemExt;

    public static class SalesPlansExt
    {
        public static IQueryable<SalesPlans> ByMonth(this IQueryable<SalesPlans> salesPlans, System.DateTime month)
        {
            return salesPlans.Where(el => el.month == month);
        }

        public static SalesPlans[] ByRange(this IEnumerable<SalesPlans> salesPlans, Range<System.DateTime> dateRange)
        {
            // A plan spans from month to month.EndProductionMonth(). It is kept when its start or
            // its end falls inside the inclusive range, or when it covers the whole range.
            return salesPlans.Where(el =>
                el.month >= dateRange.StartValue && el.month <= dateRange.EndValue
                ||
                el.month.EndProductionMonth() >= dateRange.StartValue && el.month.EndProductionMonth() <= dateRange.EndValue
                ||
                el.month <= dateRange.StartValue && el.month.EndProductionMonth() >= dateRange.EndValue
                ).ToArray();
        }
    }
}
