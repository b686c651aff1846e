/*
 * User settings group row holding only an id and a name.
 */
namespace Dashboard.DB.Models
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
[Table("dsh_UserSettingsGroup")]
public class UserSettingsGroup
{

    public int id { get; set; }

    public string Name { get; set; }
}

}
