/*
 * Metadata for a task status: key, required name, and the tasks and posts that carry this status
 * as navigation collections.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Dashboard.DB.Models.TaskPlanner;

namespace Dashboard.DB.Models.EntityMetaData
{
    public class TaskStateMetaData
    {
        [Key]
        public int id { get; set; }

        [Required]
        [DisplayName("Наименование")]
        public string name { get; set; }

        public virtual ICollection<Task> Tasks { get; set; }
        public virtual ICollection<TaskPost> TaskPosts { get; set; }
    }
}
