/*
 * Task list helpers: filters on TaskViewModel queries, a delay test, a fixed catalog of named date
 * and state filters, and projection to grid rows with a status color. FilterByConfiguration is the
 * entry point for a TaskFilters object. It applies the optional sender and recipient filters, then
 * looks up a catalog entry by TaskStateFilter id and applies its date window and allowed states
 * through ByStateFilter. GetColor combines the state id with IsDelayed, and ToKendoGridTasks calls
 * GetColor for each row.
 */
namespace Dashboard.DB.Models.ModelExt
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using Dashboard.DB.Models.TaskPlanner;

    public static class TaskViewModelExt
    {
        public static IQueryable<TaskViewModel> ByEmployeeFrom(this IQueryable<TaskViewModel> taskViewModels, int employeeFrom_id)
        {
            return taskViewModels.Where(el => el.employeFrom_id == employeeFrom_id);
        }

        public static IQueryable<TaskViewModel> ByEmployeeTo(this IQueryable<TaskViewModel> taskViewModels, int employeeTo_id)
        {
            return taskViewModels.Where(el => el.employeeTo_id == employeeTo_id);
        }

        public static bool IsDelayed(this TaskViewModel task)
        {
            // A task is late when its planned date is before its done date, or before the current
            // time if it is not done. Example: planned at noon and done the next morning counts as
            // delayed, while planned for tomorrow and not yet done does not.
            return task.PlannedDate < (!task.DoneDate.HasValue ? DateTime.Now : task.DoneDate.Value);
        }

        public static IQueryable<TaskViewModel> FilterByConfiguration(this IQueryable<TaskViewModel> taskViewModels, TaskFilters filter)
        {
            // A null filter returns the query unchanged and skips even the state filter.
            if (filter == null)
            {
                return taskViewModels;
            }

            // An id of 0 means no sender filter; the recipient check below follows the same rule.
            if (filter.EmployeeFrom != 0)
            {
                taskViewModels = taskViewModels.ByEmployeeFrom(filter.EmployeeFrom);
            }

            if (filter.EmployeeTo != 0)
            {
                taskViewModels = taskViewModels.ByEmployeeTo(filter.EmployeeTo);
            }

            // The state filter is always applied, and an unknown TaskStateFilter id throws from
            // GetTaskStateFilter.
            return taskViewModels.ByStateFilter(GetTaskStateFilter(filter.TaskStateFilter));
        }

        public static IQueryable<TaskViewModel> ByStateId(this IQueryable<TaskViewModel> tasks, int state_id)
        {
            return tasks.Where(el => el.taskState_id == state_id);
        }

        public static IEnumerable<TaskKendoGrid> ToKendoGridTasks(this IEnumerable<TaskViewModel> taskViewModels)
        {
            // The projection is deferred and runs in memory, reading State, From and To for each
            // task. GetColor compares against the current time for each row, so colors reflect the
            // moment of enumeration.
            return taskViewModels.Select(el => new TaskKendoGrid
            {
                id = el.id,
                PlannedDate = el.PlannedDate,
                CreationDate = el.CreationDate,
                Theme = el.Theme,
                StateName = el.State.name,
                EmployeeFromName = el.From.surname + ' ' + el.From.name,
                EmployeeToName = el.To.surname + ' ' + el.To.name,
                Color = el.GetColor()
            });
        }

        public static TaskViewModel ById(this IQueryable<TaskViewModel> tasks, int id)
        {
            // A missing id raises an Exception that carries the id, instead of returning null.
            var task = tasks.FirstOrDefault(el => el.id == id);
            if (task == null)
                throw new Exception(string.Format("Не найдена задача по id: {0}", id));
            return task;
        }

        public static IQueryable<TaskViewModel> ByStateFilter(this IQueryable<TaskViewModel> taskViewModels, TaskStateFilter taskStateFilter)
        {
            // Begin is inclusive and End is exclusive. Example: filter 4 keeps planned dates from
            // midnight today up to, but not including, midnight tomorrow. The task's state id must
            // also be in TaskStates.
            return taskViewModels.Where(el =>
                el.PlannedDate >= taskStateFilter.Begin
                && el.PlannedDate < taskStateFilter.End
                && taskStateFilter.TaskStates.Contains(el.taskState_id));
        }

        public static TaskStateFilter GetTaskStateFilter(int filterId)
        {
            // The catalog is rebuilt on each call, so Now and Today are read at lookup time.
            var taskStateFilter = GetAllTaskStatesFilters().FirstOrDefault(el => el.id == filterId);
            if (taskStateFilter == null)
                throw new Exception(string.Format("Не удалось найти TaskStateFilter с id: {0};", filterId));
            return taskStateFilter;
        }

        public static TaskStateFilter[] GetAllTaskStatesFilters()
        {
            // Ids 1 to 12 are unique. Entries that run from MinValue to MaxValue filter only by
            // state. Filter 3 keeps Open and Delay tasks planned before the current moment.
            // Filters 4, 7 and 8 start at today's midnight and span one day, seven days and one
            // calendar month. Filters 5 and 6 are the single days one and two days later.
            return new[]
            {
                new TaskStateFilter
                {
                    id = 1,
                    Name = "Все задачи",
                    Begin = DateTime.MinValue,
                    End = DateTime.MaxValue,
                    TaskStates = TaskStateExt.GetAllStatesIds()
                },
                new TaskStateFilter
                {
                    id = 2,
                    Name = "Открытые задачи",
                    Begin = DateTime.MinValue,
                    End = DateTime.MaxValue,
                    TaskStates = new[] {(int)TaskStates.Open}
                },
                new TaskStateFilter
                {
                    id = 3,
                    Name = "Просроченные задачи",
                    Begin = DateTime.MinValue,
                    End = DateTime.Now,
                    TaskStates = new[] {(int)TaskStates.Open, (int)TaskStates.Delay}
                },
                new TaskStateFilter
                {
                    id = 4,
                    Name = "Назначенные на сегодня",
                    Begin = DateTime.Today.Date,
                    End = DateTime.Today.Date.AddDays(1),
                    TaskStates = TaskStateExt.GetAllStatesIds()
                },
                new TaskStateFilter
                {
                    id = 5,
                    Name = "Назначенные на завтра",
                    Begin = DateTime.Today.Date.AddDays(1),
                    End = DateTime.Today.Date.AddDays(2),
                    TaskStates = TaskStateExt.GetAllStatesIds()
                },
                new TaskStateFilter
                {
                    id = 6,
                    Name = "Назначенные на послезавтра",
                    Begin = DateTime.Today.Date.AddDays(2),
                    End = DateTime.Today.Date.AddDays(3),
                    TaskStates = TaskStateExt.GetAllStatesIds()
                },
                new TaskStateFilter
                {
                    id = 7,
                    Name = "Назначенные на неделю",
                    Begin = DateTime.Today.Date,
                    End = DateTime.Today.Date.AddDays(7),
                    TaskStates = TaskStateExt.GetAllStatesIds()
                },
                new TaskStateFilter
                {
                    id = 8,
                    Name = "Назначенные на месяц",
                    Begin = DateTime.Today.Date,
                    End = DateTime.Today.Date.AddMonths(1),
                    TaskStates = TaskStateExt.GetAllStatesIds()
                },

                new TaskStateFilter
                {
                    id = 9,
                    Name = "На удаление",
                    Begin = DateTime.MinValue,
                    End = DateTime.MaxValue,
                    TaskStates = new[] {(int)TaskStates.OnRemoval}
                },
                new TaskStateFilter
                {
                    id = 10,
                    Name = "На закрытие",
                    Begin = DateTime.Today.Date.AddYears(-200),
                    End = DateTime.Today.Date.AddYears(200),
                    TaskStates = new[] {(int)TaskStates.OnClosing}
                },
                new TaskStateFilter
                {
                    id = 11,
                    Name = "Закрытые",
                    Begin = DateTime.MinValue,
                    End = DateTime.MaxValue,
                    TaskStates = new[] {(int)TaskStates.Closed}
                },
                new TaskStateFilter
                {
                    id = 12,
                    Name = "Отложенные",
                    Begin = DateTime.MinValue,
                    End = DateTime.MaxValue,
                    TaskStates = new[] {(int)TaskStates.Delay}
                },
            };
        }

        public static string GetColor(this TaskViewModel task)
        {
            // Yellow is the fallback for any other state, and for a closed task that has no
            // DoneDate.
            var color = Color.Yellow;
            switch (task.taskState_id)
            {
                case (int)TaskStates.Open:
                case (int)TaskStates.Delay:
                    // An open or delayed task is red once it is past its planned date and white
                    // otherwise.
                    color = task.IsDelayed() ? Color.Red : Color.White;
                    break;
                case (int)TaskStates.Closed:
                    if (task.DoneDate.HasValue)
                    {
                        // A finished task is brown if it was done after its planned date and green
                        // if it was done on time.
                        color = task.IsDelayed() ? Color.Brown : Color.Green;
                    }
                    break;
            }
            // The chosen color is returned as an HTML color string rather than a Color value.
            return ColorTranslator.ToHtml(color);
        }
    }
}
