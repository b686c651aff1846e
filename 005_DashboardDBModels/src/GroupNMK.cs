/*
 * A GroupNMK row with an optional Guid and a name, holding the goods that belong to it.
 */
namespace Dashboard.DB.Models
{
using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
[Table("ent_GroupNMK")]
public class GroupNMK
{
    public GroupNMK()
    {

        // Empty so goods can be added without a null check.
        this.Goods = new HashSet<Good>();

    }

    public int id { get; set; }

    public Nullable<System.Guid> guid { get; set; }

    public string name { get; set; }

    public virtual ICollection<Good> Goods { get; set; }
}

}
