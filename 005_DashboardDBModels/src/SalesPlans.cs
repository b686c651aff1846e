using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace Dashboard.DB.Models
{
#if DEBUG
    [DebuggerDisplay(
          "id = {id}, "
        + "month = {month}, "
        + "plan = {plan}, "
        + "emp_id = {employee_id}, "
        + "ind_id = {indicator_id}"
    )]
#endif
    [Table("ent_SalesPlans")]
    [SuppressMessage("ReSharper", "ClassWithVirtualMembersNeverInherited.Global")]
    [SuppressMessage("ReSharper", "RedundantJustificationAttribute")]
    [SuppressMessage("ReSharper", "NonReadonlyMemberInGetHashCode")]
    // ReSharper disable MemberCanBePrivate.Global
    public class SalesPlans
    {
        public int id { get; set; }  // int NOT NULL,
        public int indicator_id { get; set; }  // int NOT NULL,
        public int employee_id { get; set; }  // int NOT NULL,
        public DateTime month { get; set; }  // datetime NOT NULL,
        public decimal plan { get; set; }  // decimal (15,2) NOT NULL,

        public virtual IndicatorsByPeriodRpt Indicator { get; set; }
        public virtual Employee Employee { get; set; }
    }
}
