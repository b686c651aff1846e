/*
 * Maps the kpi_ApprovalStatus table: a named approval status and the history rows that reference
 * it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dashboard.DB.Models.KPI
{
    [Table("kpi_ApprovalStatus")]
    public class KpiApprovalStatus
    {
        public KpiApprovalStatus()
        {
            // A new instance starts with an empty, non-null set.
            this.ApprovalHistories = new HashSet<KpiApproveHistory>();
        }

        public int id { get; set; }
        public string name { get; set; }

        public virtual ICollection<KpiApproveHistory> ApprovalHistories { get; set; }
    }
}
