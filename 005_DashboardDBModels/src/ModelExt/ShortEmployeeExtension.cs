/*
 * Joins the names with commas and no spaces, in sequence order; an empty sequence gives an empty
 * string.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dashboard.DB.Models.ModelExt
{
    public static class ShortEmployeeExtension
    {
        public static string ToFiosString(this IEnumerable<ShortEmployee> shortEmployees)
        {
            return string.Join(",", shortEmployees.Select(c => c.name));
        }
    }
}
