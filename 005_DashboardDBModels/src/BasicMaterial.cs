/*
 * Entity for a basic material in ent_BasicMaterial, linked one-to-many to its price records.
 */
namespace Dashboard.DB.Models
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
[MetadataType(typeof(ModelsMetaData.BasicMaterialMetaData))]
[Table("ent_BasicMaterial")]
public class BasicMaterial
{
    public BasicMaterial()
    {

        // Starting with an empty set lets callers add prices to a new material without a null
        // check.
        this.BasicMaterialPrices = new HashSet<BasicMaterialPrice>();

    }
    public int id { get; set; }

    public string Name { get; set; }

    public int IndexNumber { get; set; }

    public virtual ICollection<BasicMaterialPrice> BasicMaterialPrices { get; set; }
}

}
