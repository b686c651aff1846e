using System.Linq;
using Dashboard.DB.Models.TaskPlanner;

namespace Dashboard.DB.Models.ModelExt
{
    /// <summary>
    /// Класс расширения для сущности TaskState
    /// </summary>
    public static class TaskStateExt
    {
        /// <summary>
        /// Метод определяет имеет ли статус задачи планируемую дату.
        /// true - имеет
        /// false - статус "Закрыта" или "Закрывается"
        /// </summary>
        /// <param name="state">Статус задачи</param>
        /// <returns>Флаг наличия планируемой даты</returns>
        public static bool HasPlannedDate(this TaskState state)
        {
            // Both Closed and Closing states carry no planned date; every other state does.
            return state.id != (int) TaskStates.Closed && state.id != (int) TaskStates.Closing; 
        }

        public static bool NotClosed(this TaskState state)
        {
            return state.id != (int) TaskStates.Closed;
        }

        /// <summary>
        /// Метод выдаёт перечень статусов, для отображения в комбобоксе 
        /// </summary>
        /// <param name="taskStates"></param>
        /// <returns></returns>
        public static IQueryable<TaskState> ForSelectedList(this IQueryable<TaskState> taskStates)
        {
            // Closed is left out because tasks are closed through CloseTask, not by choosing the
            // state in the list.
            return taskStates.Where(el => el.id != (int)TaskStates.Closed);
        }

        public static int[] GetAllStatesIds()
        {
            // Lists every TaskStates value by hand; a new enum member must be added here too.
            return new[]
            {
                (int)TaskStates.Template,
                (int)TaskStates.Active,
                (int)TaskStates.Closed,
                (int)TaskStates.NotReady,
                (int)TaskStates.Closing,
                (int)TaskStates.ReadyToClose
            };
        }
    }
}
