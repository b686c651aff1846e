/*
 * Carries one access-right record: a user name paired with an MDX hierarchy and a value within it.
 */
using System.Web;

namespace Dashboard.Models
{
    public class AccessRightsInfo
    {
        public int id { get; set; }
        public string userName { get; set; }
        public string mdxHierarchy { get; set; }
        public string mdxHierarchyValue { get; set; }
    }
}
