/*
 * Filters for MdxFilter queries by a single user name, by a set of user names or by hierarchy id.
 * Each returns the narrowed query without running it, so the calls can be chained.
 */
using System.Linq;

namespace Dashboard.DB.Models.ModelExt
{
    public static class MdxFilterExt
    {
        public static IQueryable<MdxFilter> ByUserName(this IQueryable<MdxFilter> mdxFilters, string userName)
        {
            return mdxFilters.Where(el => el.userName == userName);
        }

        public static IQueryable<MdxFilter> ByUserNames(this IQueryable<MdxFilter> mdxFilters, string[] userNames)
        {
            return mdxFilters.Where(el => userNames.Contains(el.userName));
        }

        public static IQueryable<MdxFilter> ByHierarchy(this IQueryable<MdxFilter> userFilters, int hierarchy)
        {
            return userFilters.Where(f => f.hierarchyId == hierarchy);
        }
    }
}
