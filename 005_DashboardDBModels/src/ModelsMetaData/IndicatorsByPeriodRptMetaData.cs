/*
 * Indicator metadata: labels for name, aggregate type, measure, bkgName, a test-report flag and
 * category, plus collections of calculated data, per-contact calculated data and initial data.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Dashboard.DB.Models.BCG;

namespace Dashboard.DB.Models.ModelsMetaData
{
    [DisplayName("Показатель")]
	class IndicatorsByPeriodRptMetaData
    {
		public int id { get; set; }

		[DisplayName("Наименование")]
		public string name { get; set; }

		[DisplayName("Тип агрегата")]
		public string aggregateType { get; set; }

		[DisplayName("Мера")]
		public string measureName { get; set; }

		[DisplayName("Название для БКГ")]
		public string bkgName { get; set; }

		[DisplayName("Отчет по отклонениям данных")]
		public bool isTestReport { get; set; }

		/// <summary>
		/// kategory_id and the Kategory navigation share one label, so either binding shows the
		/// same caption.
		/// </summary>
		[DisplayName("Категория")]
		public int kategory_id { get; set; }

		[DisplayName("Категория")]
		public virtual Kategory Kategory { get; set; }

		public virtual ICollection<CalculateData> CalculateData { get; set; }

		public virtual ICollection<CalculateDataByContacts> CalculateDataByContacts { get; set; }

		public virtual ICollection<bcg_InitialData> InitialDatas { get; set; }
    }
}
