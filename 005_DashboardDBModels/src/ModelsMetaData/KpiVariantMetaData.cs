/*
 * Metadata linked from KpiVariant through MetadataType: key, required name, optional description
 * and required position, each labelled.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Dashboard.DB.Models.KPI;

namespace Dashboard.DB.Models.ModelsMetaData
{
    [DisplayName("Сотрудник")]
    class KpiVariantMetaData
    {
        [DisplayName("ID")]
        [Key]
		public int id { get; set; }

		/// <summary>
		/// Rejects null, empty or whitespace-only names.
		/// </summary>
		[Required()]
		[DisplayName("Наименование")]
		public string name { get; set; }

		[DisplayName("Описание")]
		public string description { get; set; }

		[DisplayName("Должность")]
        [Required()]
		public int position_id { get; set; }

		[DisplayName("Должность")]
		public virtual Position Position { get; set; }
    }
}
