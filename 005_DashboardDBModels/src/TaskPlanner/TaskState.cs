/*
 * Maps task states, each holding its Tasks and TaskPosts collections, which the constructor starts
 * empty.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Dashboard.DB.Models.ModelsMetaData;
using System.Diagnostics.CodeAnalysis;
using Dashboard.DB.Models.EntityMetaData;

namespace Dashboard.DB.Models.TaskPlanner
{
    [Table("dsh_TaskState")]
    [MetadataType(typeof(TaskStateMetaData))]
    public class TaskState
    {
        [SuppressMessage("ReSharper", "VirtualMemberCallInContructor")]
        public TaskState()
        {
            // Both sets are created eagerly so a new state never exposes null collections.
            Tasks = new HashSet<Task>();
            TaskPosts = new HashSet<TaskPost>();
        }

        public int id { get; set; }

        public string name { get; set; }

        public virtual ICollection<Task> Tasks { get; set; }

        /// <summary>
        /// Inverse of TaskPost.State, linked through TaskPost.taskState_id.
        /// </summary>
        public virtual ICollection<TaskPost> TaskPosts { get; set; }
    }
}
