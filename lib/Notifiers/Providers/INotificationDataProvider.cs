using System.Collections.Generic;
using Notifiers.Models;

namespace Notifiers.Providers
{
    /// <summary>
    /// Источник уведомлений для пользователей.
    /// </summary>
    public interface INotificationDataProvider
    {
        /// <summary>
        /// Уведомления для указанных пользователей; пользователи без уведомлений не попадают.
        /// </summary>
        IEnumerable<NotificationGroup> GetData(IEnumerable<string> userNames);
    }
}
