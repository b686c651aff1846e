/*
 * Category metadata: labelled key, required Name, and the indicators that belong to the category.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Dashboard.DB.Models.ModelsMetaData
{
    [DisplayName("Категория")]
    class KategoryMetaData
    {
        [DisplayName("ID")]
        [Key]
        public int id { get; set; }

        [DisplayName("Наименование")]
        [Required]
        public string Name { get; set; }

        public virtual ICollection<IndicatorsByPeriodRpt> Indicators { get; set; }
	
    }
}
