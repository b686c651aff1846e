/*
 * Maps the kpi_ApproveHistory table: one approval decision on a monthly KPI variant assignment,
 * with timestamp, employee, status, approve flag and comment.
 */
using System;
using System.Data.Entity;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dashboard.DB.Models.KPI
{
    [Table("kpi_ApproveHistory")]
    public class KpiApproveHistory
    {
        public int id { get; set; }
        public System.DateTime hst_datetime { get; set; }
        public int employee_id { get; set; }
        public int employeeVariantsByMonth_id { get; set; }
        public int approvalStatus_id { get; set; }
        public bool approve { get; set; }
        public string comment { get; set; }
        /// <summary>
        /// Nullable, unlike employee_id, so a row may have no requesting employee.
        /// </summary>
        public int ? requestEmployee_id { get; set; }

        public virtual Employee Employee { get; set; }
        public virtual KpiEmployeeVariantsByMonth EmployeeVariantsByMonth { get; set; }
        public virtual KpiApprovalStatus ApprovalStatus { get; set; }
    }
}
