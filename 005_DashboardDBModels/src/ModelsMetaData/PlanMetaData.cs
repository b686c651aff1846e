/*
 * Validation rules for plan figures: when present, sum, weight, profit and margin must each lie
 * between 1 and their upper bound, inclusive; region_id is an optional labelled id.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Dashboard.DB.Models.ModelsMetaData
{
    public class PlanMetaData
    {
        [DisplayName("Сумма")]
        [Range(typeof(decimal), "1", "1000000000000000" )]
        public decimal? sum { get; set; }

        [DisplayName("Вес")]
        [Range(typeof(decimal), "1", "1000000000")]
        public decimal? weight { get; set; }

        [DisplayName("Валовая прибыль")]
        [Range(typeof(decimal), "1", "1000000000")]
        public decimal? profit { get; set; }

        [DisplayName("Наценка")]
        [Range(typeof(decimal), "1", "1000000000")]
        public decimal? margin { get; set; }

        [DisplayName("Регион")]
        public int ? region_id { get; set; }
    }
}
