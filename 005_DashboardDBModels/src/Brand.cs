/*
 * Brand row with an int id, a Guid, a short key, a change time and user1c.
 */
namespace Dashboard.DB.Models
{
using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
/// <summary>
/// Брэнды
/// </summary>
[Table("ent_Brends")]
public class Brand
{

    public int id { get; set; }

    public System.Guid guid { get; set; }

    public string key { get; set; }

    public string name { get; set; }

    public System.DateTime hst_datetime { get; set; }

    public string user1c { get; set; }

    /// <summary>
    /// Nullable: null is a third state besides true and false.
    /// </summary>
    public Nullable<bool> isDeleted { get; set; }
}

}
