/*
 * Report dimension row with a name, a value, an olapDimension string and flags, belonging to one
 * DimensionCategory that is also stored as dimensionCategory_id.
 */
namespace Dashboard.DB.Models
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
[Table("rpt_Dimension")]
[MetadataType(typeof(ModelsMetaData.DimensionMetaData))]
public class Dimension
{

    public int id { get; set; }

    public string name { get; set; }

    public string value { get; set; }

    public bool isLarge { get; set; }

    /// <summary>
    /// A plain int, so every dimension must carry a category id.
    /// </summary>
    public int dimensionCategory_id { get; set; }

    public bool isTransferNameToServer { get; set; }

    public string olapDimension { get; set; }

    public virtual DimensionCategory DimensionCategory { get; set; }

    public bool isGroup { get; set; }
}

}
