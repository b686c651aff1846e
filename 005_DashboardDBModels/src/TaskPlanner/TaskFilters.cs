/*
 * Carries four integer filter choices for the task list: sender, recipient, task state filter and
 * contact.
 */
using System.Diagnostics.CodeAnalysis;

namespace Dashboard.DB.Models.TaskPlanner
{
    [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
    public class TaskFilters
    {
        public int EmployeeFrom { get; set; }

        public int EmployeeTo { get; set; }

        public int TaskStateFilter { get; set; }

        public int Contact { get; set; }
    }
}
