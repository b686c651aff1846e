/*
 * Builds per-user notification groups. A subclass narrows the task posts, GetData joins them to
 * the users' tasks as NotifyDB rows and groups them by user name, and each group goes to the
 * subclass's GetNotifications for shaping.
 */
using System;
using System.Collections.Generic;
using Dashboard.DB;
using Notifiers.Models;
using Notifiers.Providers;
using System.Linq;
using Dashboard.DB.Models.ModelExt;
using Dashboard.DB.Models.TaskPlanner;

namespace Reactive.Providers.Notifications
{
	public class NotifyDB
	{
		public string UserName { get; set; }
		public int id { get; set; }
		public string Theme { get; set; }
		public DateTime date { get; set; }
	}

	public abstract class TaskNotificationDataProvider : INotificationDataProvider
	{
		public IEnumerable<NotificationGroup> GetData(IEnumerable<string> userNames)
		{
			using (DashboardDB db = DashboardDB.Create())
			{
				// The filter runs once per GetData call, so a subclass reading the clock there
				// uses the time of that call.
				var taskPosts = FilterTaskPosts(db.TaskPosts).OrderBy(el => el.PlannedDate);

				// ToArray ends the database query, before the context is released; grouping by user
				// then runs in memory. Users with no matching posts produce no group at all.
				return db.Tasks.ByUserName(userNames).Join(taskPosts, t => t.id, p => p.task_id, (t, p) => new NotifyDB {
                    UserName = t.To.userName,
                    id = t.id,
                    Theme = t.Theme,
                    date = p.PlannedDate
                }).ToArray().GroupBy(el => el.UserName).Select(x => new NotificationGroup {
					UserName = x.Key,
					Notifications = GetNotifications(x)
				});
			}
	   }

		/// <summary>
		/// Both subclasses call this first, so their time windows apply only to posts left after
		/// ByLastPost and the New or InWork state check.
		/// </summary>
		protected virtual IQueryable<TaskPost> FilterTaskPosts(IQueryable<TaskPost> taskPosts)
		{
			return TaskPostExt.ByTaskState(taskPosts.ByLastPost(), TaskStates.New, TaskStates.InWork);
		}
		
		/// <summary>
		/// The returned object becomes the group's Notifications payload unchanged.
		/// </summary>
		protected abstract object GetNotifications(IGrouping<string, NotifyDB> group);
	}
}
