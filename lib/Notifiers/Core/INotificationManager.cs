namespace Notifiers.Core
{
    /// <summary>
    /// Отправитель уведомлений пользователям.
    /// </summary>
    public interface INotificationManager
    {
        /// <summary>
        /// Подключения пользователей и отправка им уведомлений.
        /// </summary>
        ConnectionManager ConnectionManager { get; }
    }
}
