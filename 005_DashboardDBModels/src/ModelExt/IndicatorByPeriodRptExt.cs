/*
 * Query helpers for IndicatorsByPeriodRpt that narrow a queryable by id, measure name, plan use,
 * name suffix, aggregate type or the current role. The filters stack a condition on the incoming
 * query. ById runs the query at once and throws when nothing matches, and CheckIndicatorForAverage
 * relies on ById for its lookup.
 */
using Dashboard.DB;
using Dashboard.DB.Models;

namespace Dashboard.DB.Models.ModelExt
{
    using System;
    using System.Linq;
    using Dashboard.DB.Models;

    public static class IndicatorByPeriodRptExt
    {
        public static IndicatorsByPeriodRpt ById(
            this IQueryable<IndicatorsByPeriodRpt> indicators, int id)
        {
            var res = indicators.FirstOrDefault(el => el.id == id);
            // A missing id raises a plain Exception that carries the id, so callers never receive
            // null.
            if (res == null)
                throw new Exception($"Не найден показатель с id: {id}");
            return res;
        }

        public static IQueryable<IndicatorsByPeriodRpt> OnlyWithMeasureName(
            this IQueryable<IndicatorsByPeriodRpt> indicators)
        {
            return indicators.Where(el => el.measureName != null);
        }

        public static IQueryable<IndicatorsByPeriodRpt> ForPlans(this IQueryable<IndicatorsByPeriodRpt> indicators)
        {
            // isOnlyReport is nullable; rows where it is null are dropped along with true, and
            // only an explicit false passes.
            return indicators.Where(i => i.isOnlyReport != null && !(bool) i.isOnlyReport);
        }

        public static IQueryable<IndicatorsByPeriodRpt> WithoutIncrement(
            this IQueryable<IndicatorsByPeriodRpt> indicators)
        {
            // The name is lowercased before the suffix test, so the match ignores letter case.
            return indicators.Where(el => !el.name.ToLower().EndsWith("прирост"));
        }
        public static IQueryable<IndicatorsByPeriodRpt> GetCurrentRoleIndicators(
            this IQueryable<IndicatorsByPeriodRpt> indicators, string currentRoleId)
        {
            // A separate context is opened here. The role ids are loaded first so the final query
            // only uses a local array.
            using (var db = DashboardDB.Create())
            {
                var roleIndicatorIds = db.RoleIndicators
                    .Where(ri => ri.roleGuid == currentRoleId)
                    .Select(ri => ri.indicator_id)
                    .ToArray();
                // If the role has no linked indicators the array is empty and the query matches no
                // rows.
                return indicators.Where(i => roleIndicatorIds.Contains(i.id));
            }
        }

        public static bool CheckIndicatorForAverage(
            this IQueryable<IndicatorsByPeriodRpt> indicators, int id)
        {
            // ById throws when the id is missing, so this method never returns false for an
            // unknown indicator.
            var aggregateType = indicators.ById(id).aggregateType;
            var averageTypes = new[] {"average", "percent", "growth" };
            // Example: an aggregateType of "percent" returns true, while "sum" or null returns
            // false. The comparison runs against the local array and is exact and case-sensitive.
            if ((aggregateType != null) && averageTypes.Contains(aggregateType))
                return true;
            return false;
        }

        public static IQueryable<IndicatorsByPeriodRpt> WithoutGrowthIndicators(
            this IQueryable<IndicatorsByPeriodRpt> indicators)
        {
            return indicators.Where(i => i.aggregateType != "growth");
        }
    }
}
