/*
 * Maps ent_GoodsInGroup, whose rows pair one good_id with one goodGroup_id as plain integers, with
 * no navigation properties.
 */
namespace Dashboard.DB.Hack
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("ent_GoodsInGroup")]
    public class HackGoodsInGroup
    {
        [Key]
        public int id { get; set; }
        public int good_id { get; set; }
        public int goodGroup_id { get; set; }
    }
}
