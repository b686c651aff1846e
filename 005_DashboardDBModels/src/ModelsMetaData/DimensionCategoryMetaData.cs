/*
 * Metadata for dimension categories: labelled key, required name, and the dimensions that belong
 * to the category.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Dashboard.DB.Models.ModelsMetaData
{
    /// <summary>
    /// The class-level DisplayName gives the type its own caption.
    /// </summary>
    [DisplayName("Категория")]
    public class DimensionCategoryMetaData
    {
        [DisplayName("ID")]
        [Key]
        public int id { get; set; }

        [DisplayName("Наименование")]
        [Required]
        public string Name { get; set; }

        public virtual ICollection<Dimension> Dimensions { get; set; }
    }
}
