/*
 * Minimal employee row in ent_Employe holding only an id and a name.
 */
namespace Dashboard.DB.Models
{
using System.ComponentModel.DataAnnotations.Schema;


[Table("ent_Employe")]
public class Ent_Employee
{

    public int id { get; set; }

    public string name { get; set; }
}

}
