namespace Notifiers.Models
{
    /// <summary>
    /// Уведомления одного пользователя.
    /// </summary>
    public class NotificationGroup
    {
        /// <summary>
        /// Имя пользователя.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Уведомления (объект, который получит скрипт страницы).
        /// </summary>
        public object Notifications { get; set; }
    }
}
