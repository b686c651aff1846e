/*
 * Returns the regions the current web user may see, sorted by name. When the role check on
 * Administrator, Director, SmallAdmin and Accountant passes, all regions are returned; otherwise
 * only regions whose ids appear in the user's region-hierarchy filters.
 */
using System.Linq;
using Dashboard.DAL;
using Dashboard.DB;
using Dashboard.DB.Models;
using Core.Web.Security.Principal;
using System.Web;

namespace Dashboard.Helpers
{
    public class RegionMngr
    {
        private DashboardDB _db;

        public RegionMngr(DashboardDB db)
        {
            _db = db;
        }

        public IQueryable<Region> GetUserRegions()
        {
            // HttpContext.Current is only set while a request is being handled.
            var user = HttpContext.Current.User;

            IQueryable<Region> regions;

            if (user.IsInRoles("Administrator", "Director", "SmallAdmin", "Accountant"))
            {
                regions = _db.Regions;
            }
            else
            {
                var regionHierarchyId = (int)MdxHierarchies.Contact_Region;
                // The query is only composed here; it runs together with the region query when the
                // caller enumerates the result.
                var regionIds = _db.mdxFilters.Where(f => f.userName == user.Identity.Name && f.hierarchyId == regionHierarchyId).Select(f => f.hierarchyValueId);

                regions = _db.Regions.Where(r => regionIds.Contains(r.id));
            }

            return regions.OrderBy(el => el.name);
        }
    }
}
