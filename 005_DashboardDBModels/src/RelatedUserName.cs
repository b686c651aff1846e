/*
 * Links a second user name and its stored password hash to a main user name; both user names are
 * limited to 256 characters.
 */
namespace Dashboard.DB.Models
{
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


[Table("dsh_RelatedUserNames")]
public class RelatedUserName
{
    [Key]
    public int id { get; set; }

    [Required]
    [StringLength(256)]
    public string UserName { get; set; }

    [Required]
    public string PasswordHash { get; set; }

    [StringLength(256)]
    public string MainUserName { get; set; }
}

}
