using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace Dashboard.DB.Models
{
    /// <summary>
    /// Row of tst_CalculateData: one calculated indicator value per period and source, with
    /// checkDate as the calculation time.
    /// </summary>
    [Table("tst_CalculateData")]
    [SuppressMessage("ReSharper", "ClassWithVirtualMembersNeverInherited.Global")]
    [SuppressMessage("ReSharper", "RedundantJustificationAttribute")]
    [SuppressMessage("ReSharper", "NonReadonlyMemberInGetHashCode")]
    // ReSharper disable MemberCanBePrivate.Global
    public class CalculateData
    {
        /// <summary>
        /// id
        /// </summary>
        public int        id { get; set; }

        /// <summary>
        /// Дата расчета
        /// </summary>
        public DateTime    checkDate { get; set; }

        /// <summary>
        /// Месяц;День
        /// </summary>
        [Column(TypeName = "date")]
        public DateTime period { get; set; }

        /// <summary>
        /// id показателя
        /// </summary>
        public int indicator_id { get; set; }

        /// <summary>
        /// id источника
        /// </summary>
        public int source_id  { get; set; }

        /// <summary>
        /// Значение
        /// </summary>
        public decimal value       { get; set; }

        /// <summary>
        /// Источник
        /// </summary>
        public virtual Source Source { get; set; }

        /// <summary>
        /// Показатель
        /// </summary>
        public virtual IndicatorsByPeriodRpt Indicators { get; set; }
    }
}
