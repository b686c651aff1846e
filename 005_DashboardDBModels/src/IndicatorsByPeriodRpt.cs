/*
 * Maps report indicators, the hub that calculated values, per-contact calculated values, sales
 * plans and salary parameters point to through their own indicator navigations. Each indicator
 * also belongs to one Kategory. The constructor fills all six collections with empty HashSets, so
 * navigation adds work on a fresh instance before anything is loaded.
 */
using Dashboard.DB.Models.BCG;
using Dashboard.DB.Models.KPI;
using Dashboard.DB.Models.ModelsMetaData;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dashboard.DB.Models
{
    /// <summary>
    /// MetadataType pulls validation and display attributes from IndicatorsByPeriodRptMetaData onto
    /// these properties without declaring them here.
    /// </summary>
    [Table("rpt_ByPeriods_Indicators")]
    [MetadataType(typeof(IndicatorsByPeriodRptMetaData))]
    public class IndicatorsByPeriodRpt
    {
        public IndicatorsByPeriodRpt()
        {
            InitialDatas = new HashSet<bcg_InitialData>();
            SalesPlans = new HashSet<SalesPlans>();
            KpiMatrix = new HashSet<KpiMatrix>();
            SalaryIndicatorParametrs = new HashSet<SalaryIndicatorParametrs>();
            CalculateData = new HashSet<CalculateData>();
            CalculateDataByContacts = new HashSet<CalculateDataByContacts>();
        }


        public int      id                     { get; set; }
        public string   name                   { get; set; }
        public string   aggregateType          { get; set; }
        public string   measureName            { get; set; }
        public string   measureNameFromPlans   { get; set; }
        public string   description            { get; set; }
        public string   bkgName                { get; set; }
        public bool     isTestReport           { get; set; }
        /// <summary>
        /// Non-nullable, so every indicator must name a category.
        /// </summary>
        public int      kategory_id            { get; set; }
        /// <summary>
        /// Nullable, so an indicator may have no goods type; null is distinct from any id.
        /// </summary>
        public int?     goodsType_id           { get; set; }
        /// <summary>
        /// Nullable flag, so null stays distinct from false.
        /// </summary>
        public bool?    isOnlyReport           { get; set; }

        public virtual Kategory                   Kategory               { get; set; }
        public virtual ICollection<bcg_InitialData> InitialDatas           { get; set; }
        public virtual ICollection<SalesPlans>      SalesPlans              { get; set; }
        public virtual ICollection<KpiMatrix>       KpiMatrix              { get; set; }
        
        /// <summary>
        /// Показатели для зарплаты
        /// </summary>
        public virtual ICollection<SalaryIndicatorParametrs> SalaryIndicatorParametrs {get;set;}
        
        /// <summary>
        /// Rows whose Indicators navigation points back at this indicator.
        /// </summary>
        public virtual ICollection<CalculateData> CalculateData {get;set;}
        
        /// <summary>
        /// Per-contact rows whose Indicators navigation points back at this indicator, kept apart
        /// from the plain CalculateData set.
        /// </summary>
        public virtual ICollection<CalculateDataByContacts> CalculateDataByContacts {get;set;}        
    }
}
