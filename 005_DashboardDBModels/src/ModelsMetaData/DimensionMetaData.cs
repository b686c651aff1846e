/*
 * Metadata for a dimension: key, name, value, category link, an isLarge flag and the dimension's
 * name in the OLAP cube, each with a display label.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Dashboard.DB.Models.ModelsMetaData
{
    [DisplayName("Измерение")]
    public class DimensionMetaData
    {
        [DisplayName("ID")]
        [Key]
        public int id { get; set; }

        [DisplayName("Наименование")]
        public string name { get; set; }

        [DisplayName("Значение")]
        public string value { get; set; }

        /// <summary>
        /// Shares its label with the DimensionCategory navigation, so the id and the object show
        /// the same caption.
        /// </summary>
        [DisplayName("Категория")]
        public int dimensionCategory_id { get; set; }

        [DisplayName("Размер измерения")]
        public bool isLarge { get; set; }

        [DisplayName("Наименование измерения в кубе")]
        public string olapDimension { get; set; }

        [DisplayName("Категория")]
        public virtual DimensionCategory DimensionCategory { get; set; }
    }
}
