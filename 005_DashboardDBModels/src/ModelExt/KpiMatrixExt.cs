/*
 * Two stackable filters for KpiMatrix queries: an exact month match, and a variant_id that must
 * appear in the given array. An empty array matches no rows.
 */
using System;
using System.Linq;
using Dashboard.DB.Models.KPI;

namespace Dashboard.DB.Models.ModelExt
{
    public static class KpiMatrixExt
    {
        public static IQueryable<KpiMatrix> ByMonth(this IQueryable<KpiMatrix> kpiMatrix, DateTime month)
        {
            return kpiMatrix.Where(el => el.month == month);
        }

        public static IQueryable<KpiMatrix> ByVariantsIds(this IQueryable<KpiMatrix> kpiMatrix, int[] variantsIds)
        {
            return kpiMatrix.Where(el => variantsIds.Contains(el.variant_id));
        }
    }
}
