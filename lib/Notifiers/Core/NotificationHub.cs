using System.Threading.Tasks;
using Microsoft.AspNet.SignalR;

namespace Notifiers.Core
{
    /// <summary>
    /// Хаб, к которому подключаются страницы, чтобы получать уведомления.
    /// </summary>
    [Authorize]
    public class NotificationHub : Hub
    {
        /// <summary>
        /// Запоминает подключение пользователя.
        /// </summary>
        public override Task OnConnected()
        {
            NotificationManager.Connections.Connect(Context.ConnectionId, Context.User.Identity.Name);
            return base.OnConnected();
        }

        /// <summary>
        /// Забывает подключение.
        /// </summary>
        public override Task OnDisconnected(bool stopCalled)
        {
            NotificationManager.Connections.Disconnect(Context.ConnectionId);
            return base.OnDisconnected(stopCalled);
        }
    }
}
