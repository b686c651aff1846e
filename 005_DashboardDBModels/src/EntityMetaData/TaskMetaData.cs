/*
 * Data-annotation metadata for a task: key, required planned date and theme, labels and date
 * formats, optional sender and recipient employee ids with their navigation properties, the task's
 * posts and an optional contact id. Validation and display code reads these attributes by property
 * name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Dashboard.DB.Models.TaskPlanner;

namespace Dashboard.DB.Models.EntityMetaData
{
    public class TaskMetaData
    {
        [Key]
        public int id { get; set; }
        
        [Required]
        [DisplayFormat( DataFormatString = "{0:dd.MM.yyyy HH:mm}")]
        [DisplayName("Планируемая дата")]
        public DateTime CreationDate { get; set; }
        
        [DisplayName("Дата выполнения")]
        [DisplayFormat( DataFormatString = "{0:dd.MM.yyyy HH:mm}")]
        public DateTime ? DoneDate { get; set; }
        
        /// <summary>
        /// Validation rejects a missing theme or one longer than 500 characters.
        /// </summary>
        [Required]
        [StringLength(500)]
        [DisplayName("Тема")]
        public string Theme { get; set; }
        
        [DisplayName("От")]
        public int ? employeeFrom_id { get; set; }
        
        [DisplayName("От")]
        public Employee From { get; set; }
        
        [DisplayName("Кому")]
        public int ? employeeTo_id { get; set; }
        
        [DisplayName("Кому")]
        public Employee To { get; set; }
        
        public virtual ICollection<TaskPost> TaskPosts { get; set; }
        
        
        [DisplayName("Контакт")]
        public int ? target_id { get; set; }
    }
}
