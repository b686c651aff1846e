/*
 * Keeps goods whose isDeleted is false; a null isDeleted drops the row too.
 */
using System.Linq;

namespace Dashboard.DB.Models.ModelExt
{
    public static class GoodExt
    {
        public static IQueryable<Good> IsNotDeleted(this IQueryable<Good> goods)
        {
            return goods.Where(good => good.isDeleted != null && !( good.isDeleted.Value ));
        }
    }
}
