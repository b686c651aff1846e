/*
 * Contact category row whose guid, name and hst_datetime are required, with an optional key of at
 * most 20 characters.
 */
namespace Dashboard.DB.Models
{
    using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
    
[Table("ent_ContactCategory")]
public class ContactCategory
{
    public int id { get; set; }

    [Required]
    public System.Guid guid { get; set; }

    [Required]
    public string name { get; set; }

    [StringLength(20)]
    public string key { get; set; }

    [Required]
    public System.DateTime hst_datetime { get; set; }

    public string user1c { get; set; }

    /// <summary>
    /// Nullable: null is a third state besides true and false.
    /// </summary>
    public Nullable<bool> isDeleted { get; set; }
}

}
