/*
 * Queries, classifies and changes task posts. Boolean helpers map the post's taskState_id to the
 * Closing, ReadyToClose and Closed states, and TaskExt uses them to choose planned and done dates.
 * SetLastPenultimatePost moves the IsLastPost flag back by creation date. The two text converters
 * change each post's Body in place inside a deferred Select, so nothing changes until the result
 * is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dashboard.DB.Models.TaskPlanner;

namespace Dashboard.DB.Models.ModelExt
{
    /// <summary>
    /// Класс расширения для сущности TaskPost
    /// </summary>
    public static class TaskPostExt
    {
        /// <summary>
        /// Метод выдаёт перечень TaskPosts по id
        /// </summary>
        /// <param name="taskPosts">Перечень TaskPosts, в котором нужно выполнить поиск</param>
        /// <param name="task_id">Id задачи, которую нужно найти</param>
        /// <returns></returns>
        public static IQueryable<TaskPost> ByTaskId(this IQueryable<TaskPost> taskPosts, int task_id)
        {
            return taskPosts.Where(el => el.task_id == task_id);
        }

        public static TaskPost GetLastPost(this IEnumerable<TaskPost> taskPosts)
        {
            // Returns null when no post carries the flag. When several posts do, the first one in
            // sequence order is returned.
            return taskPosts.FirstOrDefault(el => el.IsLastPost);
        }

        public static TaskPost GetById(this IQueryable<TaskPost> taskPosts, int taskPost_id)
        {
            var taskPost = taskPosts.FirstOrDefault(el => el.id == taskPost_id);
            if (taskPost == null)
            {
                throw new Exception($"Не удалось найти TaskPost c id: {taskPost_id}");
            }
            return taskPost;
        }

        public static bool OnClosing(this TaskPost taskPost)
        {
            return taskPost.taskState_id == (int)TaskStates.Closing;
        }

        public static bool OnRemoval(this TaskPost taskPost)
        {
            return taskPost.taskState_id == (int)TaskStates.ReadyToClose;
        }

        public static bool Closed(this TaskPost taskPost)
        {
            return taskPost.taskState_id == (int)TaskStates.Closed;
        }

        public static bool ContainsSigleDefaultPost(this IEnumerable<TaskPost> taskPosts)
        {
            // This is true for exactly one post, whatever that post contains.
            return taskPosts.Count() == 1;
        }

        /// <summary>
        /// Метод присваивает предпоследний пост как последний (на основе даты создания). У старого последнего поста - флаг IsLastPost сбрасывается
        /// </summary>
        /// <param name="taskPosts"></param>
        public static void SetLastPenultimatePost(this IEnumerable<TaskPost> taskPosts)
        {
            var lastpost = taskPosts.GetLastPost();
            // The previous post is flagged before the old last post is cleared, so the old last
            // post is not among the candidates. Example: for posts at times t1 < t2 < t3 with t3
            // last, the post at t2 gets the flag. If there is only one post, First throws
            // InvalidOperationException.
            taskPosts.Where(el => !el.IsLastPost).OrderBy(el => el.CreationDate).Reverse().First().IsLastPost = true;
            lastpost.IsLastPost = false;
        }


        /// <summary>
        /// Метод создаёт пост закрытия Задачи
        /// </summary>
        /// <param name="taskId">Задача, к которой нужно создать пост</param>
        /// <param name="employeFrom_id">Id сотрудника, который</param>
        /// <returns></returns>
        public static TaskPost CreateClosingPost(int taskId, int employeFrom_id)
        {
            // PlannedDate and IsLastPost are left at their defaults. AddNewPost sets both.
            var post = new TaskPost()
            {
                task_id = taskId,
                CreationDate = DateTime.Now,
                Body = "",
                employeFrom_id = employeFrom_id,
                taskState_id = (int)TaskStates.Closed
            };
            return post;
        }

        public static IEnumerable<TaskPost> ConvertSqlMultilineToHtmlMultiline(this IEnumerable<TaskPost> taskPosts)
        {
            // The conversion is deferred and changes the posts themselves, and each enumeration
            // applies it again.
            return taskPosts.Select(ConvertSqlMultilineToHtmlMultiline);
        }

        private static TaskPost ConvertSqlMultilineToHtmlMultiline(TaskPost taskPost)
        {
            // Only '\n' is split on. For example, "a\r\nb" becomes "a\r<br>b".
            var lines = taskPost.Body.Split('\n');
            taskPost.Body = string.Join("<br>", lines);
            return taskPost;
        }

        /// <summary>
        /// Метод устанавливает запланированную дату в соответствии с состоянием новой задачи
        /// </summary>
        /// <param name="newLastPost"></param>
        /// <param name="oldLastPost"></param>
        public static void SetPlannedDate(this TaskPost newLastPost, TaskPost oldLastPost)
        {
            // Closing, ReadyToClose and Closed posts take the previous planned date. Posts in any
            // other state keep the date they already have.
            if (newLastPost.OnClosing() || newLastPost.OnRemoval() || newLastPost.Closed())
            {
                newLastPost.PlannedDate = oldLastPost.PlannedDate;
            }
        }

        public static IEnumerable<TaskPost> ReplaceUrl(this IEnumerable<TaskPost> taskPosts, string appBasePath)
        {
            return taskPosts.Select(el => el.ReplaceUrl(appBasePath));
        }

        public static TaskPost ReplaceUrl(this TaskPost taskPost, string appBasePath)
        {
            // Every "~/" is replaced. With the base path "/app/", "~/img.png" becomes
            // "/app/img.png", so the base path has to supply its own trailing slash.
            taskPost.Body = taskPost.Body.Replace("~/", appBasePath);
            return taskPost;
        }

        public static IQueryable<TaskPost> ByLastPost(this IQueryable<TaskPost> taskPosts)
        {
            return taskPosts.Where(x => x.IsLastPost);
        }

        public static IQueryable<TaskPost> ByTaskState(this IQueryable<TaskPost> taskPosts, params TaskStates[] taskStates)
        {
            // The stored id is cast to TaskStates for the comparison. Calling this with no states
            // matches no row.
            return taskPosts.Where(x => taskStates.Contains((TaskStates)x.taskState_id));
        }
    }
}
