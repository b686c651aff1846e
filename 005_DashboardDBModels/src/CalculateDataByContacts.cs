using System;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace Dashboard.DB.Models
{
    /// <summary>
    /// Row of tst_CalculateDataByContacts: a calculated indicator value per period, contact and
    /// source, with the same shape as CalculateData plus contact_id.
    /// </summary>
    [Table("tst_CalculateDataByContacts")]
    [SuppressMessage("ReSharper", "ClassWithVirtualMembersNeverInherited.Global")]
    [SuppressMessage("ReSharper", "RedundantJustificationAttribute")]
    [SuppressMessage("ReSharper", "NonReadonlyMemberInGetHashCode")]
    // ReSharper disable MemberCanBePrivate.Global
    public class CalculateDataByContacts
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
        /// id контакта
        /// </summary>
        public int contact_id {get;set;}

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
