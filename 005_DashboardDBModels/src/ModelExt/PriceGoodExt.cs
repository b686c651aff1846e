/*
 * Keeps price rows whose isDeleted is false; a null isDeleted excludes the row, the same as true.
 */
using System.Data.Entity;
using System.Linq;

namespace Dashboard.DB.Models.ModelExt
{
    public static class PriceGoodExt
    {
        public static IQueryable<PriceGood> IsNotDeleted(this IQueryable<PriceGood> priceGoods)
        {
            return priceGoods.Where(priceGood => priceGood.isDeleted != null && !priceGood.isDeleted.Value);
        }
    }
}
