/*
 * Per-good, per-region sales figures: weight and its average, shares of total weight and sum,
 * profit, plan sum, sum, optional profit sum, average sum, MMLSum and delivery count.
 */
using Dashboard.DB.Models.ModelsMetaData;
using System;

namespace Dashboard.DB.Models.Reports
{
    public class SalesIndicatorsNomenclatureView
    {
        
        public int good_id { get; set; }
        public int region_id { get; set; }
        public decimal Weight { get; set; }
        public decimal AvgWeight { get; set; }
        public decimal ShareInTotalWeight { get; set; }
        public decimal ShareInTotalSum { get; set; }
        public decimal Profit { get; set; }
        public decimal PlanSum { get; set; }
        public decimal Sum { get; set; }
        public Decimal? ProfitSum { get; set; }
        public decimal AvgSum { get; set; }
        public decimal MMLSum { get; set; }
        public int DeliveryCount { get; set; }

    }
}
