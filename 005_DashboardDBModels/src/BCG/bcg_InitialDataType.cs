/*
 * Data-annotation mapping of a header table, bcg_InitialData, and its detail table,
 * bcg_InitialDataDetails. Each detail row points back to its header through initialData_id. The
 * two classes reach each other through virtual navigation properties: the header's
 * InitialDataDetails collection and each detail's InitialData.
 */
namespace Dashboard.DB.Models.BCG
{
    using Dashboard.DB.Models.ModelExt;
    using System;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Collections.Generic;

    [Table("bcg_InitialData")]
    public class bcg_InitialData
    {
        public bcg_InitialData()
        {
            // Starting with an empty set lets callers add details to a newly built header without
            // a null check.
            InitialDataDetails = new HashSet<bcg_InitialDataDetails>();
        }
        public int id { get; set; }
        /// <summary>
        /// Nullable, so a header may exist with no Indicator, while classification_id must always
        /// hold a value.
        /// </summary>
        public Nullable<int> indicator_id { get; set; }
        public int classification_id { get; set; }
        public DateTime BeginPeriodDate { get; set; }
        public DateTime EndPeriodDate { get; set; }
        public DateTime hst_datetime { get; set; }
        public decimal GrowthForMatrixThreshold { get; set; }
        public decimal PartForMatrixThreshold { get; set; }
        public string UserName { get; set; }
        public string DifficultChildrenComment { get; set; }
        public string StarsComment { get; set; }
        public string CowsComment { get; set; }
        public string DogsComment { get; set; }
        public virtual IndicatorsByPeriodRpt Indicator { get; set; }
        public virtual ICollection<bcg_InitialDataDetails> InitialDataDetails { get; set; }
    }

    [Table("bcg_InitialDataDetails")]
    public class bcg_InitialDataDetails
    {
        public int id { get; set; }
        public int initialData_id { get; set; }
        public int classificationType { get; set; }
        /// <summary>
        /// Absent figures are stored as null, not as zero.
        /// </summary>
        public Nullable<decimal> IndicatorValue { get; set; }
        public Nullable<decimal> GrowthTempo { get; set; }
        public Nullable<decimal> MarketVolume { get; set; }
        public Nullable<decimal> PartInSegment { get; set; }
        public Nullable<decimal> MainConcurentMarketPart { get; set; }
        public bool Checked { get; set; }
        public virtual bcg_InitialData InitialData { get; set; }
    }
}
