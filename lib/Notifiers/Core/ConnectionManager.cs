using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using Notifiers.Models;

namespace Notifiers.Core
{
    /// <summary>
    /// Подключения пользователей к NotificationHub и отправка уведомлений их страницам.
    /// </summary>
    public class ConnectionManager
    {
        private readonly ConcurrentDictionary<string, string> _userNames = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Пользователи, у которых открыто хотя бы одно подключение.
        /// </summary>
        internal IEnumerable<string> UserNames
        {
            get { return _userNames.Values.Where(el => !string.IsNullOrEmpty(el)).Distinct().ToArray(); }
        }

        /// <summary>
        /// Подключение пользователя открыто.
        /// </summary>
        internal void Connect(string connectionId, string userName)
        {
            _userNames[connectionId] = userName;
        }

        /// <summary>
        /// Подключение закрыто.
        /// </summary>
        internal void Disconnect(string connectionId)
        {
            string userName;
            _userNames.TryRemove(connectionId, out userName);
        }

        /// <summary>
        /// Вызывает у страниц каждого пользователя группы метод clientMethod с его уведомлениями.
        /// Без hubContext отправляет через NotificationHub.
        /// </summary>
        public void Send(IHubContext hubContext, string clientMethod, IEnumerable<NotificationGroup> groups)
        {
            var context = hubContext ?? GlobalHost.ConnectionManager.GetHubContext<NotificationHub>();
            foreach (var group in groups)
            {
                IClientProxy client = context.Clients.User(group.UserName);
                client.Invoke(clientMethod, group.Notifications);
            }
        }
    }
}
