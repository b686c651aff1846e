/*
 * A type of basic material price with names, an update interval and a color, grouping the prices
 * recorded under it.
 */
namespace Dashboard.DB.Models
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
[MetadataType(typeof(ModelsMetaData.BasicMaterialPriceTypeMetaData))]
[Table("ent_BasicMaterialPriceType")]
public class BasicMaterialPriceType
{
    public BasicMaterialPriceType()
    {

        // Starts empty so prices can be added without a null check.
        this.BasicMaterialPrices = new HashSet<BasicMaterialPrice>();

    }

    public int id { get; set; }

    public string Name { get; set; }

    public string ShortName { get; set; }

    public string UpdateInterval { get; set; }

    public string Color { get; set; }

    public virtual ICollection<BasicMaterialPrice> BasicMaterialPrices { get; set; }
}

}
