/*
 * Data-annotation metadata for one post in a task thread: planned and creation dates, message
 * text, author, status, owning task, a last-post flag and attached files.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Dashboard.DB.Models.TaskPlanner;

namespace Dashboard.DB.Models.EntityMetaData
{
    public class TaskPostMetaData
    {
        [Key]
        public int id { get; set; }

        [Required]
        [DisplayName("Планируемая дата")]
        [DisplayFormat(DataFormatString = "{0:dd.MM.yyyy  HH:mm}")]
        public DateTime PlannedDate { get; set; }

        [Required]
        [DisplayName("Дата создания")]
        public DateTime CreationDate { get; set; }

        [StringLength(800)]
        [DisplayName("Сообщение")]
        public string Body { get; set; }

        [DisplayName("Назначил")]
        public int ? employeFrom_id { get; set; }
        public Employee From { get; set; }

        [DisplayName("Статус")]
        public int taskState_id { get; set; }
        public virtual TaskState State { get; set; }

        /// <summary>
        /// Non-nullable, so every post must reference a task.
        /// </summary>
        public int task_id { get; set; }
        public virtual Task Task { get; set; }

        public bool IsLastPost { get; set; }

        [DisplayName("Прикреплённый Файл")]
        public virtual ICollection<TaskFile> AttachedFiles { get; set; }
    }
}
