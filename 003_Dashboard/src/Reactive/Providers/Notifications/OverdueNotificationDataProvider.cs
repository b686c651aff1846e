/*
 * Picks task posts already past their planned date and reports, per user, how many there are plus
 * details of the two latest.
 */
using Dashboard.DB;
using Dashboard.DB.Models.TaskPlanner;
using Notifiers.Models;
using System;
using System.Linq;

namespace Reactive.Providers.Notifications
{
	public sealed class OverdueNotificationDataProvider : TaskNotificationDataProvider
	{
		protected override IQueryable<TaskPost> FilterTaskPosts(IQueryable<TaskPost> taskPosts)
		{
			DateTime now = DateTime.Now;

			return base.FilterTaskPosts(taskPosts).Where(x=>x.PlannedDate < now);
		}

		protected override object GetNotifications(IGrouping<string, NotifyDB> group)
		{
			// all counts the whole group, while resultCollection keeps only the two newest by
			// date.
			return new
			{
				all = group.Count(),
				resultCollection = group.OrderByDescending(x=>x.date).Take(2).Select(el => new { Theme = el.Theme, id = el.id, Date = el.date.ToString("dd MMMM yyyy в HH:mm") })
			};
		}
	}
}
