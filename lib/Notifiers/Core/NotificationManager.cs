using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Notifiers.Providers;

namespace Notifiers.Core
{
    /// <summary>
    /// Отправитель уведомлений с общими для приложения подключениями; периодически опрашивает
    /// источники уведомлений для подключённых пользователей.
    /// </summary>
    public class NotificationManager : INotificationManager
    {
        internal static readonly ConnectionManager Connections = new ConnectionManager();
        private static readonly List<Timer> Timers = new List<Timer>();

        /// <summary>
        /// Подключения пользователей и отправка им уведомлений.
        /// </summary>
        public ConnectionManager ConnectionManager
        {
            get { return Connections; }
        }

        /// <summary>
        /// Раз в period отправляет подключённым пользователям уведомления источника методом
        /// clientMethod.
        /// </summary>
        public static void Subscribe(INotificationDataProvider provider, string clientMethod, TimeSpan period)
        {
            lock (Timers)
            {
                Timers.Add(new Timer(_ => Notify(provider, clientMethod), null, period, period));
            }
        }

        /// <summary>
        /// Отправляет подключённым пользователям уведомления источника; ошибка пишется в трассировку.
        /// </summary>
        private static void Notify(INotificationDataProvider provider, string clientMethod)
        {
            try
            {
                var userNames = Connections.UserNames.ToArray();
                if (userNames.Length > 0)
                {
                    Connections.Send(null, clientMethod, provider.GetData(userNames).ToArray());
                }
            }
            catch (Exception e)
            {
                Trace.TraceError("Ошибка отправки уведомлений {0}: {1}", clientMethod, e);
            }
        }
    }
}
