/*
 * Chainable filters narrow a KSPlan query by exact month, by an inclusive month range, by
 * indicator id or by region id. Each filter returns a new deferred query without running it, so
 * the filters can be combined in any order before the final read.
 */
using System;
using System.Linq;
using SystemExt;

namespace Dashboard.DB.Models.ModelExt
{
    /// <summary>
    /// Класс расширения для сущности KSPlan
    /// </summary>
    public static class KSPlansExt
    {
        /// <summary>
        /// Метод выдаёт план по месяцу
        /// </summary>
        /// <param name="ksPlans">Запрашиваемый перечень планов</param>
        /// <param name="month">Месяц</param>
        /// <returns></returns>
        public static IQueryable<KSPlan> ByMonth(this IQueryable<KSPlan> ksPlans, DateTime month)
        {
            return ksPlans.Where(el => el.month == month);
        }

        public static IQueryable<KSPlan> ByRange(this IQueryable<KSPlan> ksPlans, Range<DateTime> dateRange)
        {
            // Both bounds are inclusive, so a plan whose month equals StartValue or EndValue is
            // kept.
            return ksPlans.Where(el => el.month >= dateRange.StartValue && el.month <= dateRange.EndValue);
        }

        public static IQueryable<KSPlan> ByIndicator(this IQueryable<KSPlan> ksPlans, int indicator)
        {
            return ksPlans.Where(el => el.indicator_id == indicator);
        }

        public static IQueryable<KSPlan> ByRegion(this IQueryable<KSPlan> ksPlans, int? regionId)
        {
            return ksPlans.Where(el => el.region_id == regionId);
        }
    }
}
