/*
 * Row tying a user name to one hierarchy id and one hierarchy value id.
 */
namespace Dashboard.DB.Models
{
using System.ComponentModel.DataAnnotations.Schema;
    
[Table("mdxFilter")]
public class MdxFilter
{

    public int id { get; set; }

    public string userName { get; set; }

    public int hierarchyValueId { get; set; }

    public int hierarchyId { get; set; }

}

}
