/*
 * A name paired with a hierarchy id and a hierarchy value id.
 */
namespace Dashboard.Models
{
    public class NameFilter
    {
        public string name { get; set; }
        public int hierarchyValueId { get; set; }
        public int hierarchyId { get; set; }
    }
}
