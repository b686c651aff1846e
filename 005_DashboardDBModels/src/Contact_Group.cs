/*
 * Contact group row with length limits on its text fields, a plain bool isDeleted, and a nullable
 * parent_id alongside treeKey.
 */
namespace Dashboard.DB.Models
{
using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
[Table("ent_ContactGroups")]
public class Contact_Group
{
    [Key]
    public int id { get; set; }

    [StringLength(20)]
    public string key { get; set; }

    public System.Guid guid { get; set; }

    [StringLength(100)]
    public string name { get; set; }

    public System.DateTime hst_datetime { get; set; }

    [StringLength(50)]
    public string user1c { get; set; }

    /// <summary>
    /// A plain bool here, unlike the nullable flag on brands, so it is never null.
    /// </summary>
    public bool isDeleted { get; set; }

    [StringLength(100)]
    public string treeKey { get; set; }

    public Nullable<int> parent_id { get; set; }
}

}
