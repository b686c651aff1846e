/*
 * Row granting an indicator id to a role, with the role guid stored as a string.
 */
namespace Dashboard.DB.Models
{
    using System.ComponentModel.DataAnnotations.Schema;
    
[Table("RoleIndicator")]
public class RoleIndicator
{

    public int id { get; set; }

    public int indicator_id { get; set; }

    public string roleGuid { get; set; }
}

}
