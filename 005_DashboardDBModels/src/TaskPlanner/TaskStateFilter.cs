/*
 * Describes a named task filter: a Begin to End date range plus an array of task state ids.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Dashboard.DB.Models.TaskPlanner
{
    public class TaskStateFilter
    {
        public int id { get; set; }

        public string Name { get; set; }

        public DateTime Begin { get; set; }

        public DateTime End { get; set; }

        public int[] TaskStates { get; set; }
    }
}
