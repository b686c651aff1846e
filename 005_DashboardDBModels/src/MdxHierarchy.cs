/*
 * MDX hierarchy row with a display name, an MDX name, an optional group and flags, optionally tied
 * to a Position.
 */
namespace Dashboard.DB.Models
{
    using System;
using System.ComponentModel.DataAnnotations.Schema;

[Table("mdxHierarchy")]
public class MdxHierarchy
{
    public int id { get; set; }

    public string name { get; set; }

    public string mdxName { get; set; }

    public Nullable<int> group_id { get; set; }

    public bool isUniqueInGroup { get; set; }

    public bool isEmployeeHierarhy { get; set; }

    /// <summary>
    /// ForeignKey links this nullable id to Position, so the position is optional.
    /// </summary>
    [ForeignKey("Position")]
    public int? position_id { get; set; }
    public bool isFilter { get; set; }

    public bool isRegion { get; set; }

    public Position Position { get; set; }
}

}
