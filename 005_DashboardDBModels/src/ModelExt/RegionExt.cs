using System.Linq;

namespace Dashboard.DB.Models.ModelExt
{
    /// <summary>
    /// Метод расширения для перечней регионов
    /// </summary>
    public static class RegionExt
    {
        public static Region ByName(this Region[] regions, string name)
        {
            // Returns null when no region has exactly this name; the comparison is case-sensitive
            // in memory.
            return regions.FirstOrDefault(el => el.name == name);
        }
    }
}
