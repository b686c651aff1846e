/*
 * Maps the kpi_EmployeeVariantsByMonth table: which KPI variant an employee has for a given month,
 * plus that assignment's approval history.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dashboard.DB.Models.KPI
{
    [Table("kpi_EmployeeVariantsByMonth")]
    public class KpiEmployeeVariantsByMonth
    {
        public KpiEmployeeVariantsByMonth()
        {
            // Created empty so history rows can be added to a new assignment before it is saved.
            this.ApproveHistories = new HashSet<KpiApproveHistory>();
        }

        public int id { get; set; }
        public int employee_id { get; set; }
        public System.DateTime month { get; set; }
        public int variant_id { get; set; }

        public virtual Employee Employee { get; set; }
        public virtual KpiVariant Variant { get; set; }
        public virtual ICollection<KpiApproveHistory> ApproveHistories { get; set; }
    }
}
