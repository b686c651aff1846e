/*
 * Goods type row keyed by id, with a name of at most 250 characters.
 */
namespace Dashboard.DB.Models
{
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
    
[Table("ent_GoodsType")]
public class GoodsType
{
    [Key]
    public int id { get; set; }

    [StringLength(250)]
    public string name { get; set; }
}

}
