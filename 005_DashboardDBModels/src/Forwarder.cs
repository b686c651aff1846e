/*
 * Forwarder row keyed by id, with a Guid and a name of at most 100 characters.
 */
namespace Dashboard.DB.Models
{
    using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
    
[Table("ent_Forwarders")]
public class Forwarder
{
    [Key]
    public int id { get; set; }

    public System.Guid guid { get; set; }

    [StringLength(100)]
    public string name { get; set; }

    private Nullable<System.DateTime> hst_datetime { get; set; }
}

}
