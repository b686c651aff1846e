/*
 * Maps a file attached to a task post, keeping its bytes, name and type in the row itself.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics.CodeAnalysis;

namespace Dashboard.DB.Models.TaskPlanner
{
    [Table("dsh_TaskFile")]
    public class TaskFile
    {
        public int id { get; set; }

        /// <summary>
        /// Required and linked by ForeignKey to TaskPost, so every file must belong to a post.
        /// </summary>
        [Required]
        [ForeignKey("TaskPost")]
        public int taskPost_id { get; set; }

        public byte[] FileContent { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public virtual TaskPost TaskPost { get; set; }
    }
}
