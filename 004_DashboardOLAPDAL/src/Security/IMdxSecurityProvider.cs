/*
 * Declares how MDX security filters are obtained: for one user name or several, as hierarchy-value
 * views read from the database (all of them or those of one hierarchy id), and as extra
 * where-elements built from given filters.
 */
using Dashboard.DB;
using Dashboard.DB.Models;
using OLAP.Mdx.MdxElements;
using System.Collections.Generic;
using System.Linq;

namespace Dashboard.OLAP.DAL.Security
{
    public interface IMdxSecurityProvider
    {
        IEnumerable<MdxValueElement> GetSecurityFilters(string username);
        IEnumerable<MdxValueElement> GetSecurityFilters(IEnumerable<string> usernames);
        IEnumerable<MdxHierarchyValueView> GetMdxSecuriryValue(DashboardDB db);
        IEnumerable<MdxValueElement> AdditionalWhere(DashboardDB db, IEnumerable<MdxFilter> mdxFilters);
        IQueryable<MdxHierarchyValueView> GetMdxSecuriryValueByHierarchyId(DashboardDB db, int hierarchyId);
    }
}
