/*
 * Maps the link between a Salary and an indicator, holding a payedMax limit and a toLower flag for
 * that pair.
 */
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace Dashboard.DB.Models
{
    [Table("dsh_SalaryIndicatorParametrs")]
    public class SalaryIndicatorParametrs
    {
        public int id { get; set; }

        /// <summary>
        /// Both keys are non-nullable, so each row needs an indicator and a salary.
        /// </summary>
        public int indicator_id { get; set; }

        public int salary_id { get; set; }

        public decimal payedMax { get; set; }

        public virtual IndicatorsByPeriodRpt Indicator { get; set; }

        public virtual Salary Salary { get;set;   }
        
        public bool toLower { get; set; }
    }
}
