/*
 * Record of one hierarchy value (id, name, owning hierarchy id), with a LINQ extension that
 * composes an equality filter on hierarchyId into a queryable sequence.
 */
using System.Linq;

namespace Dashboard.OLAP.DAL.Security
{
    public class MdxHierarchyValueView
    {
        public int id { get; set; }

        public string name { get; set; }

        public int hierarchyId { get; set; }
    }

    public static class MdxHierarchyValueViewExt
    {
        public static IQueryable<MdxHierarchyValueView> ByHierarchyId(this IQueryable<MdxHierarchyValueView> mdxHierarchyValues, int hierarchyId)
        {
            return mdxHierarchyValues.Where(el => el.hierarchyId == hierarchyId);
        }
    }
}
