/*
 * Metadata for price types: a labelled key plus labels for full name, short name and update
 * interval, the last one held as text.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Dashboard.DB.Models.ModelsMetaData
{
    public class BasicMaterialPriceTypeMetaData
    {
        [DisplayName("ID")]
        [Key]
			public int id { get; set; }

        [DisplayName("Тип цены")]
        public string Name { get; set; }

        [DisplayName("Сокращенное")]
        public string ShortName { get; set; }

        [DisplayName("Интервал обновления")]
        public string UpdateInterval { get; set; }
    }
}
