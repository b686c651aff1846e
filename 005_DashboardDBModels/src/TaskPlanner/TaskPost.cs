using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Dashboard.DB.Models.ModelsMetaData;
using System.Diagnostics.CodeAnalysis;
using Dashboard.DB.Models.EntityMetaData;

namespace Dashboard.DB.Models.TaskPlanner
{
    /// <summary>
    /// Row of dsh_TaskPost; each post belongs to one task and sets its state.
    /// </summary>
    [Table("dsh_TaskPost")]
    [MetadataType(typeof(TaskPostMetaData))]
    public class TaskPost
    {
        [SuppressMessage("ReSharper", "VirtualMemberCallInContructor")]
        public TaskPost()
        {
            // Starts empty so files can be attached before saving.
            AttachedFiles = new HashSet<TaskFile>();
        }
        /// <summary>
        /// id поста
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// Each post carries its own planned date.
        /// </summary>
        public DateTime PlannedDate { get; set; }

        /// <summary>
        /// Дата создания задачи
        /// </summary>
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// Обсуждения задачи
        /// </summary>
        public string Body { get; set; }

        /// <summary>
        /// id отправителя поста
        /// </summary>
        [ForeignKey("From")]
        public int? employeFrom_id { get; set; }

        /// <summary>
        /// id состояния таска 
        /// </summary>
        [ForeignKey("State")]
        public int taskState_id { get; set; }

        /// <summary>
        /// id задачи
        /// </summary>
        [ForeignKey("Task")]
        public int task_id { get; set; }

        /// <summary>
        /// Последний пост в задаче 
        /// </summary>
        public bool IsLastPost { get; set; }

        /// <summary>
        /// Virtual, so lazy loading works here, unlike From, which must be included.
        /// </summary>
        public virtual Task Task { get; set; }

        public Employee From { get; set; }

        public virtual TaskState State { get; set; }

        public virtual ICollection<TaskFile> AttachedFiles { get; set; }
    }
}
