/*
 * Holds one flattened task row for a grid. Dates, theme, contact, state and employee names arrive
 * as ready-made values rather than navigations. Display attributes supply the captions and a
 * dd.MM.yyyy HH:mm format for both dates.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace Dashboard.DB.Models.TaskPlanner
{
    [SuppressMessage("ReSharper", "ClassWithVirtualMembersNeverInherited.Global")]
    [SuppressMessage("ReSharper", "RedundantJustificationAttribute")]
    [SuppressMessage("ReSharper", "NonReadonlyMemberInGetHashCode")]
    [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
    public class TaskKendoGrid
    {
        /// <summary>
        /// id таска
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// Uses the same format as CreationDate, so both date columns show minutes but no seconds.
        /// </summary>
        [DisplayName("Планируемая дата")]
        [DisplayFormat(DataFormatString = "{0:dd.MM.yyyy HH:mm}")]
        public DateTime PlannedDate { get; set; }

        /// <summary>
        /// Дата создания задачи
        /// </summary>
        [DisplayName("Дата создания")]
        [DisplayFormat(DataFormatString = "{0:dd.MM.yyyy HH:mm}")]
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// Тема
        /// </summary>
        [DisplayName("Тема")]
        [StringLength(500)]
        public string Theme { get; set; }

        /// <summary>
        /// Клиент
        /// </summary>
        [DisplayName("Контакт")]
        public string ContactFullName { get; set; }

        /// <summary>
        /// Состояние
        /// </summary>
        [DisplayName("Статус")]
        public string StateName { get; set; }

        /// <summary>
        /// От сотрудника
        /// </summary>
        [DisplayName("От")]
        public string EmployeeFromName { get; set; }

        /// <summary>
        /// К сотруднику
        /// </summary>
        [DisplayName("Кому")]
        public string EmployeeToName { get; set; }

        /// <summary>
        /// Plain string with no caption; its content is whatever the code filling the row puts in.
        /// </summary>
        public string Color { get; set; }

        /// <summary>
        /// Nullable and uncaptioned, kept beside ContactFullName so a row can refer to its contact
        /// by id.
        /// </summary>
        public int? contact_id { get; set; }
    }
}
