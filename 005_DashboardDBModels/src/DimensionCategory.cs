/*
 * Category grouping report dimensions, holding a name and the dimensions that reference it.
 */
namespace Dashboard.DB.Models
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
[Table("rpt_DimensionCategory")]
[MetadataType(typeof(ModelsMetaData.DimensionCategoryMetaData))]
public class DimensionCategory
{
    public DimensionCategory()
    {

        // Empty set so dimensions can be added to a new category without a null check.
        this.Dimensions = new HashSet<Dimension>();

    }

    public int id { get; set; }

    public string Name { get; set; }

    public virtual ICollection<Dimension> Dimensions { get; set; }
}

}
