/*
 * Maps a planner task with its sender, its recipient and the posts that discuss it. The ForeignKey
 * attributes tie employeeFrom_id to From and employeeTo_id to To, which keeps the two Employee
 * references apart. Both keys are nullable, so a task may lack either person.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Dashboard.DB.Models.ModelsMetaData;
using System.Diagnostics.CodeAnalysis;
using Dashboard.DB.Models.EntityMetaData;

namespace Dashboard.DB.Models.TaskPlanner
{
    [Table("dsh_Task")]
    [MetadataType(typeof(TaskMetaData))]
    public class Task
    {
        [SuppressMessage("ReSharper", "VirtualMemberCallInContructor")]
        public Task()
        {
            // Created eagerly so posts can be added to a new task before it is saved.
            TaskPosts = new HashSet<TaskPost>();
        }

        [Key]
        public int id { get; set; }

        public DateTime CreationDate { get; set; }

        public DateTime? DoneDate { get; set; }

        public string Theme { get; set; }

        public int? target_id { get; set; }

        /// <summary>
        /// id сотрудника с какого поступление задачи 
        /// </summary>
        [ForeignKey("From")]
        public int? employeeFrom_id { get; set; }

        /// <summary>
        /// Not virtual, so it is not lazily loaded and stays null unless it is included in the
        /// query.
        /// </summary>
        public Employee From { get; set; }

        /// <summary>
        /// id сотрудник к кому поступила задача 
        /// </summary>
        [ForeignKey("To")]
        public int? employeeTo_id { get; set; }

        public Employee To { get; set; }


        /// <summary>
        /// Virtual, unlike From and To, so the posts can load on first access.
        /// </summary>
        public virtual ICollection<TaskPost> TaskPosts { get; set; }
    }
}
