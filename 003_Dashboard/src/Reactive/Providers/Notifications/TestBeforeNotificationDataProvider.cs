/*
 * Returns fixed sample data: one group for the user admin, holding a single item dated 80 minutes
 * in the past, whatever names are passed.
 */
using System;
using System.Collections.Generic;
using Notifiers.Models;
using Notifiers.Providers;
using System.Linq;

namespace Reactive.Providers.Notifications
{
	public class TestBeforeNotificationDataProvider : INotificationDataProvider
    {
        public IEnumerable<NotificationGroup> GetData(IEnumerable<string> userNames)
        {
            // An empty name list yields an empty array rather than the sample group.
            if (!userNames.Any())
                return new NotificationGroup[0];
            return new[] {
            	new NotificationGroup {
        			UserName = "admin",
        			Notifications = new[] { new { BeforeNotificationMin = DateTime.Now.AddMinutes(-80), Id = -1, Theme = "Test" } }
        		}
        	};
        }
    }
}
