/*
 * Kind of packing row keyed by id, with an optional Guid and a name of up to 50 characters.
 */
namespace Dashboard.DB.Models
{
    using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
    
[Table("ent_KindPacking")]
public class KindPacking
{
    [Key]
    public int id { get; set; }

    public Nullable<System.Guid> guid { get; set; }

    [StringLength(50)]
    public string name { get; set; }
}

}
