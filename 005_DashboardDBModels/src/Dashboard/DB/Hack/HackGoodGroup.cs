/*
 * Maps ent_GoodGroup through just two columns, the id key and Name, with no navigation properties.
 */
namespace Dashboard.DB.Hack
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("ent_GoodGroup")]
    public class HackGoodGroup
    {
        [Key]
        public int id { get; set; }
        public string Name { get; set; }
    }
}
