/*
 * Filters KPI variants to one position, composed into the query rather than run immediately.
 */
using System.Linq;
using System.Linq.Expressions;
using Dashboard.DB.Models.KPI;

namespace Dashboard.DB.Models.ModelExt
{
    public static class KpiVariantExt
    {
        public static IQueryable<KpiVariant> ByPosition(this IQueryable<KpiVariant> kpiVariants, int position_id)
        {
            return kpiVariants.Where(el => el.position_id == position_id);
        }
    }
}
