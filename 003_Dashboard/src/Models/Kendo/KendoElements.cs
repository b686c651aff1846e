/*
 * Plain carriers for a grouping (field and direction) and a group filter (field, value and
 * optional id).
 */
namespace Dashboard.Models.Kendo
{
    public class KendoGroup
    {
        public string field { get; set; }
        public string dir { get; set; }
    }

    public class KendoGroupFilter
    {
        public string field { get; set; }
        public string value { get; set; }
        public int? id { get; set; }
    }
}
