/*
 * Lightweight employee projection: id, user name, display names, position, optional parent_id and
 * a tree key.
 */
namespace Dashboard.DB.Models.ModelExt
{
    public class ShortEmployee
    {
        public int id { get; set; }
        public string userName { get; set; }
        public string name { get; set; }
        public string nameWithPosition { get; set; }
        public int position_id { get; set; }
        public int ? parent_id { get; set; }
        public string treeKey { get; set; }
    }
}
