/*
 * Maps one monthly salary record for an employee. The fixed part, bonus parts, fines, rewards and
 * amount are stored as separate decimal columns, beside the fines and indicator parameters that
 * belong to the record. The constructor starts both child sets empty.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dashboard.DB.Models
{
    [Table("dsh_Salary")]
    public class Salary
    {
        [SuppressMessage("ReSharper", "VirtualMemberCallInContructor")]
        public Salary()
        {
            // Both sets are created eagerly so fines and parameters can be added to a new salary
            // before it is saved.
            SalaryFines = new HashSet<SalaryFines>();
            SalaryIndicatorParametrs = new HashSet<SalaryIndicatorParametrs>();
        }

        public int id { get; set; }

        /// <summary>
        /// Non-nullable, so each salary row must belong to an employee.
        /// </summary>
        public int employee_id { get; set; }

        public DateTime month { get; set; }

        public decimal staticPart { get; set; }

        public decimal bonusPart { get; set; }

        public decimal bonusPartCalculates { get; set; }

        public decimal finesAndRewardSum { get; set; }

        public decimal finesSum { get; set; }

        public decimal rewardSum { get; set; }

        public decimal amount { get; set; }

        public virtual Employee Employee { get; set; }

        public virtual ICollection<SalaryIndicatorParametrs> SalaryIndicatorParametrs { get; set; }

        public virtual ICollection<SalaryFines> SalaryFines { get; set; }
    }
}
