/*
 * Carries a task for editing and display, combining the task fields with its state, sender and
 * recipient. Each of these is offered both as an id and as an object under the same caption. The
 * constructor starts TaskPosts empty, and HasAttachedFile is a plain flag set by whatever fills
 * the model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace Dashboard.DB.Models.TaskPlanner
{
    [SuppressMessage("ReSharper", "PropertyCanBeMadeInitOnly.Global")]
    [SuppressMessage("ReSharper", "MemberCanBeProtected.Global")]
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
    [SuppressMessage("ReSharper", "ClassWithVirtualMembersNeverInherited.Global")]
    [SuppressMessage("ReSharper", "RedundantJustificationAttribute")]
    [SuppressMessage("ReSharper", "NonReadonlyMemberInGetHashCode")]
    [SuppressMessage("ReSharper", "VirtualMemberCallInContructor")]
    public class TaskViewModel
    {
        public TaskViewModel()
        {
            TaskPosts = new HashSet<TaskPost>();
        }
        public int id { get; set; }

        [DisplayName("Планируемая дата")]
        [DisplayFormat(DataFormatString = "{0:dd.MM.yyyy HH:mm}")]
        public DateTime PlannedDate { get; set; }

        [DisplayName("Дата создания")]
        [DisplayFormat(DataFormatString = "{0:dd.MM.yyyy HH:mm}")]
        public DateTime CreationDate { get; set; }

        public DateTime? DoneDate { get; set; }

        [DisplayName("Тема")]
        [StringLength(500)]
        public string Theme { get; set; }

        /// <summary>
        /// Non-nullable, so a state id is always present and defaults to 0 when unset.
        /// </summary>
        [DisplayName("Статус")]
        public int taskState_id { get; set; }

        /// <summary>
        /// Shares its caption with taskState_id; change both together to keep forms consistent.
        /// </summary>
        [DisplayName("Статус")]
        public virtual TaskState State { get; set; }

        /// <summary>
        /// Spelled employeFrom_id as in TaskPost, not employeeFrom_id as in Task, so mapping
        /// between those types must match the spelling.
        /// </summary>
        [DisplayName("От")]
        public int? employeFrom_id { get; set; }

        [DisplayName("От")]
        public Employee From { get; set; }

        [DisplayName("Кому")]
        public int? employeeTo_id { get; set; }

        [DisplayName("Кому")]
        public Employee To { get; set; }

        public virtual ICollection<TaskPost> TaskPosts { get; set; }

        /// <summary>
        /// Not computed here; nothing in this class derives it from the posts' attached files.
        /// </summary>
        public bool HasAttachedFile { get; set; }
    }
}
