/*
 * Selects task posts planned within a fixed-width window ahead of the current time and formats
 * each matching task as an id, theme and date.
 */
using System;
using System.Linq;
using System.Web;
using Dashboard.DB;
using Dashboard.DB.Models.ModelExt;
using Notifiers.Models;
using Dashboard.DB.Models.TaskPlanner;

namespace Reactive.Providers.Notifications
{
	public sealed class BeforeNotificationDataProvider : TaskNotificationDataProvider
	{
		private readonly int _beforeNotificationMin;
		private readonly int _frequencyDisplayMin;

		public BeforeNotificationDataProvider(int beforeNotificationMin, int frequencyDisplayMin)
		{
			_beforeNotificationMin = beforeNotificationMin;
			_frequencyDisplayMin = frequencyDisplayMin;
		}

		protected override IQueryable<TaskPost> FilterTaskPosts(IQueryable<TaskPost> taskPosts)
		{
            DateTime dtNow = DateTime.Now;
            // The window is half-open, [now + before − frequency, now + before). For example, with
            // before 30 and frequency 5 at 12:00, posts planned from 12:25 up to but not including
            // 12:30 are kept.
            DateTime dtBegin = dtNow.AddMinutes(_beforeNotificationMin - _frequencyDisplayMin);
            DateTime dtEnd = dtNow.AddMinutes(_beforeNotificationMin);

            return base.FilterTaskPosts(taskPosts).Where(x => dtBegin <= x.PlannedDate && x.PlannedDate < dtEnd);
		}

        protected override object GetNotifications(IGrouping<string, NotifyDB> group)
        {
            return group.Select(el => new { Id = el.id, Theme = el.Theme, Date = el.date.ToString("dd MMMM yyyy в HH:mm") });
        }
    }
}
