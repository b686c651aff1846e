namespace Dashboard.DB.Models
{
using System.ComponentModel.DataAnnotations.Schema;
    
/// <summary>
/// First level reference
/// </summary>
[Table("ent_FirstLevels")]
public class FirstLevel
{

    public int id { get; set; }

    public string name { get; set; }

}

}
