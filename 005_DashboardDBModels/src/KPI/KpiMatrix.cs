/*
 * Maps the kpi_Matrix table: one decimal value for an indicator under a KPI variant in a given
 * month.
 */
using System;
using System.Data.Entity;
using System.Diagnostics;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dashboard.DB.Models.KPI
{
    [Table("kpi_Matrix")]
    [DebuggerDisplay("ind_id={indicator_id}, month={month}, var_id={variant_id}, value={value}")]
    public class KpiMatrix
    {
        public int id { get; set; }
        public System.DateTime month { get; set; }
        public int indicator_id { get; set; }
        public int variant_id { get; set; }
        public decimal value { get; set; }

        public virtual IndicatorsByPeriodRpt Indicator { get; set; }
        public virtual KpiVariant Variant { get; set; }
    }
}
