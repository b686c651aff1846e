/*
 * A goods row in ent_Goods keyed by id_good rather than id. It carries a tree position (parentId,
 * treeKey, isGroup), a price, and nullable ids for several classifiers, of which only GroupNMK has
 * a navigation property.
 */
namespace Dashboard.DB.Models
{
    using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
    
[Table("ent_Goods")]
public class Good
{
    /// <summary>
    /// [Key] is needed because the name id_good does not follow the Entity Framework key
    /// convention.
    /// </summary>
    [Key]
    public int id_good { get; set; }

    public Nullable<System.Guid> guid { get; set; }

    [StringLength(20)]
    public string goodKey { get; set; }

    public Nullable<int> parentId { get; set; }

    [StringLength(100)]
    public string name { get; set; }

    [StringLength(250)]
    public string fullName { get; set; }

    public System.DateTime hst_datetime { get; set; }

    [StringLength(500)]
    public string comment { get; set; }

    public bool isGroup { get; set; }

    [StringLength(50)]
    public string user1c { get; set; }

    public decimal Price { get; set; }

    public Nullable<bool> isDeleted { get; set; }

    [StringLength(100)]
    public string treeKey { get; set; }

    public Nullable<int> BKG_id { get; set; }

    public Nullable<int> groupNMK_id { get; set; }

    public Nullable<int> subgroupNMK_id { get; set; }

    public Nullable<int> brend_id { get; set; }

    public Nullable<int> kindPacking_id { get; set; }

    /// <summary>
    /// Kept beside the nullable guid; nothing here ties the two values together.
    /// </summary>
    public byte[] binaryGuid { get; set; }

    public virtual GroupNMK GroupNMK { get; set; }
}

}
