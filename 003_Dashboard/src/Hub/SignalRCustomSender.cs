using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNet.SignalR;
using Notifiers.Core;
using Notifiers.Models;
using ServicesExt;

namespace Dashboard.Hub
{
    /// <summary>
    /// Link shown inside a notification. addPath is appended to the site's base URL.
    /// </summary>
    public class NotifyLinc
    {
        /// <summary>
        /// Адрес ссылки который добавиться в url
        /// </summary>
        public string addPath;
        /// <summary>
        /// Заголовок ссылки
        /// </summary>
        public string title;
    }

    /// <summary>
    /// Sends notifications over SignalR through the notification manager from the injection
    /// container.
    /// </summary>
    public class SignalRCustomSender
    {
        private IHubContext hubContext;
        /// <summary>
        /// Отправитель сообщений
        /// </summary>
        private INotificationManager notificationManager;
        public SignalRCustomSender()
        {
            notificationManager = InjectionHelper.Resolve<INotificationManager>();
        }

        /// <summary>
        /// Отправка сообщений
        /// </summary>
        /// <param name="notificationOptions"></param>
        public void Send(params CustomSignalRNotificationOptions[] notificationOptions)
        {
            // A null array sends nothing.
            if (notificationOptions == null)
            {
                return;
            }
            foreach (var notificationOption in notificationOptions)
            {
                // Sends one message per notification type, each grouped under the options' user
                // name, and all to the client method "showNotification".
                foreach (var notif in notificationOption.notifDict)
                {
                    var notificationGroups = new List<NotificationGroup>{
                           new NotificationGroup
                           {
                               Notifications = notif.Value,
                               UserName = notificationOption.UserName
                           }};
                    notificationManager.ConnectionManager.Send(hubContext, "showNotification", notificationGroups);
                }
            }
        }
    }

    /// <summary>
    /// Оповещения
    /// </summary>
    public class CustomSignalRNotification
    {
        /// <summary>
        /// тип уведомления
        /// </summary>
        public SignalRNotificationType typeNotif { get; set; }

        /// <summary>
        /// тип уведомления строкой
        /// </summary>
        public string type
        {
            get
            {
                return typeNotif.ToString();
            }
        }

        /// <summary>
        /// Заголовок
        /// </summary>
        public string title { get; set; }

        /// <summary>
        /// Сообщение в теле уведомления
        /// </summary>
        public string text { get; set; }

        /// <summary>
        /// Список ссылок
        /// </summary>
        public List<NotifyLinc> lincs;
    }

    /// <summary>
    /// Опцуии для уведомления
    /// </summary>
    public class CustomSignalRNotificationOptions
    {

        public string UserName { get; private set; }

        /// <summary>
        /// Формируем уведомления
        /// </summary>
        /// <param name="userName"></param>
        public CustomSignalRNotificationOptions(string userName)
        {
            UserName = userName;
        }


        /// <summary>
        /// Словарь в котором ключ типа уведомления, а значение - уведомления вида открытого класса CustomSignalRNotification
        /// </summary>
        public Dictionary<SignalRNotificationType, List<CustomSignalRNotification>> notifDict =
            new Dictionary<SignalRNotificationType, List<CustomSignalRNotification>>();


        /// <summary>
        /// Добавляем уведомление в словарь
        /// </summary>
        public void AddNotification(params CustomSignalRNotification[] notifications)
        {
            // A null or empty list leaves the dictionary unchanged.
            if (notifications == null || !notifications.Any())
            {
                return;
            }

            foreach (var notification in notifications)
            {
                // Notifications of the same type are kept together in one list, in the order they
                // were added.
                if (notifDict.ContainsKey(notification.typeNotif))
                {
                    notifDict[notification.typeNotif].Add(notification);
                }
                else
                {
                    notifDict.Add(notification.typeNotif, new List<CustomSignalRNotification> { notification });
                }
            }
        }
    }
}
