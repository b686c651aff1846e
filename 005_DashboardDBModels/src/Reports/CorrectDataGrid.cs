/*
 * Holds one display row of detected data deviations for a grid. Its fields mirror the date and
 * comment of CorrectData and the name, system, place and description of CorrectDataType as plain
 * values. Display attributes supply the column captions and a dd.MM.yyyy date format.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace Dashboard.DB.Models.Reports
{
    [SuppressMessage("ReSharper", "ClassWithVirtualMembersNeverInherited.Global")]
    [SuppressMessage("ReSharper", "RedundantJustificationAttribute")]
    [SuppressMessage("ReSharper", "NonReadonlyMemberInGetHashCode")]
    [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
    // ReSharper disable AssignNullToNotNullAttribute
    public class CorrectDataGrid
    {
        /// <summary>
        /// id отклонения
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// Дата обнаружения
        /// </summary>
        [DisplayName("Дата обнаружения")]
        [DisplayFormat(DataFormatString = "{0:dd.MM.yyyy}")]
        public DateTime DetectedDate { get; set; }

        /// <summary>
        /// Тип отклонения
        /// </summary>
        [DisplayName("Тип отклонения")]
        [StringLength(500)]
        public string TypeName { get; set; }

        /// <summary>
        /// Система
        /// </summary>
        [Display(Name = "Система")] public string System { get; set; }

        /// <summary>
        /// Назначение
        /// </summary>
        [Display(Name = "Место")] public string Destination { get; set; }

        /// <summary>
        /// Описание
        /// </summary>
        [DisplayName("Описание")]
        public string Description { get; set; }

        /// <summary>
        /// Caption only, with no length limit, unlike TypeName, which is capped at 500 characters.
        /// </summary>
        [DisplayName("Комментарии")]
        public string Comment { get; set; }
    }
}
