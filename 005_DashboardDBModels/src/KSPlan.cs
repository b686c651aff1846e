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
        + "region_id = {region_id}, "
        + "good_id = {good_id}, "
        + "ind_id = {indicator_id}"
    )]
#endif
    [Table("pln_KSPlans")]
    [SuppressMessage("ReSharper", "ClassWithVirtualMembersNeverInherited.Global")]
    [SuppressMessage("ReSharper", "RedundantJustificationAttribute")]
    [SuppressMessage("ReSharper", "NonReadonlyMemberInGetHashCode")]
    // ReSharper disable MemberCanBePrivate.Global
    public class KSPlan
    {
        public int id                             { get; set; }
        public int indicator_id              { get; set; }
        public int good_id                { get; set; }
        public int region_id                { get; set; }
        public DateTime month               { get; set; }
        public DateTime hst_datetime              { get; set; }
        public decimal plan                { get; set; }
        public string     userName { get; set; }
    }
}
