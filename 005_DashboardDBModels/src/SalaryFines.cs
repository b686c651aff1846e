/*
 * Maps one named fine line owned by a Salary through salary_id, with the Salary navigation
 * pointing back to that row.
 */
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace Dashboard.DB.Models
{
    [Table("dsh_SalaryFines")]
    [SuppressMessage("ReSharper", "ClassWithVirtualMembersNeverInherited.Global")]
    [SuppressMessage("ReSharper", "RedundantJustificationAttribute")]
    [SuppressMessage("ReSharper", "NonReadonlyMemberInGetHashCode")]
    public class SalaryFines
    {
        public int id { get; set; }

        /// <summary>
        /// Non-nullable, so a fine cannot exist without its salary.
        /// </summary>
        public int salary_id { get; set; }

        public string fineName { get; set; }

        public decimal fineValue { get; set; }

        public virtual Salary Salary { get; set; }
    }
}
