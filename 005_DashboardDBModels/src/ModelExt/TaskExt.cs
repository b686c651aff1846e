/*
 * Builds, queries and changes tasks and their chain of posts, where exactly one post per task is
 * expected to carry IsLastPost. New posts go through AddNewPost, which moves the IsLastPost flag,
 * copies the planned date through SetPlannedDate and updates the task's DoneDate from the new
 * post's state. DeletePost moves the flag back to the previous post and recomputes DoneDate the
 * same way. ToViewModel reads the planned date and state from the last post and every other field
 * from the task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dashboard.DB.Models.TaskPlanner;

namespace Dashboard.DB.Models.ModelExt
{
    /// <summary>
    /// Класс расширения для сущности Task
    /// </summary>
    public static class TaskExt
    {
        /// <summary>
        /// Метод выдаёт Задачу по id
        /// </summary>
        /// <param name="tasks">Перечнь задач, в котором нужно выполнить поиск</param>
        /// <param name="id">Задачи, которую нужно найти</param>
        /// <returns></returns>
        public static Task ById(this IQueryable<Task> tasks, int id)
        {
            // TaskPosts is passed to IncludeExt before the lookup so that later post operations
            // such as AddNewPost find the collection filled.
            Task task = tasks.IncludeExt(el => el.TaskPosts)
                                      .FirstOrDefault(el => el.id == id);
            if (task == null)
            {
                // A missing id raises a plain Exception rather than returning null.
                throw new Exception($"Не найдена задача по id: {id}");
            }
            return task;
        }

        /// <summary>
        /// Метод создаёт задачу
        /// </summary>
        /// <param name="taskViewModel">Входная модель представления, из которой нужно преобразовать сущность задачи</param>
        /// <returns>Созданная задача</returns>
        public static Task CreateTask(this TaskViewModel taskViewModel)
        {
            // Only the creation date, theme and both employee ids are copied. Posts, state and
            // DoneDate are left at their defaults, and CreateDefaultPost supplies the first post.
            return new Task()
            {
                CreationDate = taskViewModel.CreationDate,
                Theme = taskViewModel.Theme,
                employeeFrom_id = taskViewModel.employeFrom_id,
                employeeTo_id = taskViewModel.employeeTo_id,
                
            };
        }

        /// <summary>
        /// Метод выдаёт отфильтрованные задачи по кому назначена задача
        /// </summary>
        /// <param name="tasks">Перечнь задач, с которым нужно выполнить фильтрацию</param>
        /// <param name="employee_id">Id сотрудника, которому должна быть назначена задача</param>
        /// <returns></returns>
        public static IQueryable<Task> ByEmployeeTo(this IQueryable<Task> tasks, int employee_id)
        {
            // The null check keeps tasks with no assignee out before the nullable id is compared.
            return tasks.Where(el => el.employeeTo_id != null && (int)el.employeeTo_id == employee_id);
        }

        /// <summary>
        /// Метод создаёт дефолтный пост задачи
        /// </summary>
        /// <param name="task">Задача</param>
        /// <param name="plannedDate">Запланированная дата в новом посте</param>
        /// <returns></returns>
        public static TaskPost CreateDefaultPost(this Task task, DateTime plannedDate)
        {
            // The task's theme becomes the body of the first post, its state is Open and it
            // carries the last-post flag.
            var taskPost = new TaskPost()
            {
                Task = task,
                taskState_id = (int)TaskStates.Open,
                CreationDate = task.CreationDate,
                PlannedDate = plannedDate,
                Body = task.Theme,
                employeFrom_id = task.employeeFrom_id,
                IsLastPost = true
            };
            task.TaskPosts.Add(taskPost);
            return taskPost;
        }

        public static TaskPost CreateDefaultPost(this Task task, DateTime plannedDate, TaskFile attachedTaskFile )
        {
            // This overload differs from the other one: the post is not added to task.TaskPosts.
            // The file is attached only when its Name is not null; otherwise the post gets an
            // empty array.
            var taskPost = new TaskPost()
            {
                Task = task,
                taskState_id = (int)TaskStates.Open,
                CreationDate = task.CreationDate,
                PlannedDate = plannedDate,
                Body = task.Theme,
                employeFrom_id = task.employeeFrom_id,
                IsLastPost = true,
                AttachedFiles = attachedTaskFile.Name !=null ? new[]{attachedTaskFile} : new TaskFile[]{}
            };
            return taskPost;
        }

        /// <summary>
        /// Метод преобразует перечень тасков и постов в ViewModel
        /// </summary>
        /// <param name="tasks"></param>
        /// <param name="taskPosts"></param>
        /// <returns>Перечень ViewModel</returns>
        public static IQueryable<TaskViewModel> ToViewModel(this IQueryable<Task> tasks, IQueryable<TaskPost> taskPosts, IQueryable<Contact> contacts)
        {
            var lastTaskPosts = taskPosts.Where(el => el.IsLastPost);
            // GroupJoin followed by FirstOrDefault pairs each task with at most one contact
            // matched on target_id. A task with no matching contact is kept, with a null contact.
            var tasksWithContact = tasks.GroupJoin(contacts, task => task.target_id, contact => contact.id,
                                                 (task, contact) => new { task, contact = contact.FirstOrDefault() });
            // This is an inner join, so a task with no IsLastPost post is dropped, and a task with
            // two flagged posts appears twice.
            var jointasks = lastTaskPosts.Join(tasksWithContact, taskPost => taskPost.task_id, task => task.task.id,
                                               (taskPost, task) => new TaskViewModel()
                                               {
                                                   id = task.task.id,
                                                   PlannedDate = taskPost.PlannedDate,
                                                   CreationDate = task.task.CreationDate,
                                                   DoneDate = task.task.DoneDate,
                                                   Theme = task.task.Theme,
                                                   taskState_id = taskPost.taskState_id,
                                                   State = taskPost.State,
                                                   employeFrom_id = task.task.employeeFrom_id,
                                                   From = task.task.From,
                                                   employeeTo_id = task.task.employeeTo_id,
                                                   To = task.task.To
                                               });
            return jointasks;
        }

        public static TaskPost CloseTask(this Task task, int closingEmployeeId)
        {
            // CreateClosingPost gives the post the Closed state. AddNewPost then moves the
            // last-post flag to it and copies the old planned date into it.
            TaskPost newpost = TaskPostExt.CreateClosingPost(task.id, closingEmployeeId);
            task.AddNewPost(newpost);
            return newpost;
        }

        public static void AddNewPost(this Task task, TaskPost newTaskPost)
        {
            // TaskPosts must already be loaded, as ById does.
            if (task.TaskPosts == null)
            {
                throw new ArgumentException($"Задача с id: {task.id}, имеет TaskPosts == null");
            }

            // If no post carries the flag, GetLastPost returns null and the next line throws.
            var oldLastPost = task.TaskPosts.GetLastPost();
            oldLastPost.IsLastPost = false;
            newTaskPost.IsLastPost = true;
            newTaskPost.CreationDate = DateTime.Now;
            // The planned date must be copied from the old last post before DoneDate is recomputed
            // from the new post. The new post is not added to task.TaskPosts here.
            newTaskPost.SetPlannedDate(oldLastPost);
            task.SetDoneDate(newTaskPost);
            newTaskPost.task_id = oldLastPost.task_id;
        }

        /// <summary>
        /// Метод удаляет последний пост (он же последний пост по дате). Предпоследний пост в перечни присваивается последним
        /// </summary>
        /// <param name="task"></param>
        /// <param name="taskPost"></param>
        public static void DeletePost(this Task task, TaskPost taskPost)
        {
            // The order matters: the flag must move back to the previous post before DoneDate is
            // recomputed from that post.
            task.TaskPosts.SetLastPenultimatePost();
            var lastpost = task.TaskPosts.GetLastPost();
            task.SetDoneDate(lastpost);
        }

        private static void SetDoneDate(this Task task, TaskPost lastPost)
        {
            // Closing stamps DoneDate with the current time. ReadyToClose and Closed leave
            // DoneDate unchanged. Any other state clears it.
            if (lastPost.OnClosing())
            {
                task.DoneDate = DateTime.Now;
            }
            else if (!lastPost.OnRemoval() && !lastPost.Closed())
            {
                task.DoneDate = null;
            }
        }

        public static IQueryable<Task> ByUserName(this IQueryable<Task> tasks, IEnumerable<string> userNames)
        {
            // The match is on the assignee's userName. An empty list matches no task.
            return tasks.Where(x => userNames.Contains(x.To.userName));
        }
    }
}
