/*
 * Main manager row in ent_MainManagers holding only an id and a name.
 */
namespace Dashboard.DB.Models
{
    using System.ComponentModel.DataAnnotations.Schema;


[Table("ent_MainManagers")]
public class MainManager
{

    public int id { get; set; }

    public string name { get; set; }
}
}
