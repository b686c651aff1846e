using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics.CodeAnalysis;

namespace Dashboard.DB.Models.Reports
{
    /// <summary>
    /// Таблица для хранения данных отклонения
    /// </summary>
    [Table("ent_CorrectData")]
    [SuppressMessage("ReSharper", "ClassWithVirtualMembersNeverInherited.Global")]
    [SuppressMessage("ReSharper", "RedundantJustificationAttribute")]
    [SuppressMessage("ReSharper", "NonReadonlyMemberInGetHashCode")]
    [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
    public class CorrectData
    {
        /// <summary>
        /// Id
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// Дата обнаружения
        /// </summary>
        public DateTime DetectionDate { get; set; }

        /// <summary>
        /// Id типа отклонения
        /// </summary>
        [Display(Name = "Категория")]
        [Column("type_id")]
        [ForeignKey("Type")]
        public int type_id { get; set; }

        /// <summary>
        /// Тип отклонения
        /// </summary>
        public CorrectDataType Type { get; set; }

        /// <summary>
        /// Комментарий
        /// </summary>
        [Display(Name = "Комментарий")]
        public string Comment { get; set; }
    }
}
