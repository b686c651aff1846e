using NLog;
using System;
using System.Web;
using System.Web.Mvc;

namespace Dashboard.Controllers
{
    public class NotificationController : Reports.BaseController
    {
        /// <summary>Прячет нотификацию с указанным id</summary>
        /// <param name="id">id нотификации, которую нужно скрыть</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult DiscardShow(string id)
        {
            try
            {
                NotificationManager.DiscardShow(Session, id);
                return Json(new { success = true });
            }
            catch (Exception e)
            {
                logger.Error(String.Format("Не удалось выполнить операцию {0} - 'DiscardShow'. Ошибка: {1}", "Notification", e));
                return Json(new { success = false });
            }
        }


        /// <summary>
        /// Проверяет, нужно ли показывать нотификацию.
        /// </summary>
        /// <param name="id">Id сообщения, которое нужно проверять.</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult CheckNeedNotificationShow(string id)
        {
            try
            {
                // The session is read before the id check, so an unknown id is still looked up,
                // but its value is ignored.
                var isShowNeed = NotificationManager.GetIsShowNeed(Session, id);
                // Only this id can return true; any other id is answered with false whatever its
                // stored session value is.
                if (id == "IsCheckReportExcelNeed")
                {
                    return Json(new { success = isShowNeed });
                }
                else
                {
                    return Json(new { success = false });
                }
            }
            catch (Exception e)
            {
                logger.Error(String.Format("Не удалось выполнить операцию {0} - 'CheckNeedNotificationShow'. Ошибка: {1}", "Notification", e));
                return Json(new { success = false });
            }
        }
    }

    /// <summary>Менеджер для работы с нотификациями</summary>
    public static class NotificationManager
    {
        /// <summary>Id нотификатора о сохранении сообщения в Excel</summary>
        private static String[] _messageIds = new String[] { 
            "IsCheckReportExcelNeed"
        };

        /// <summary>
        /// Скрывает интресующее сообщение.
        /// </summary>
        /// <param name="Session">Сессия.</param>
        /// <param name="id">Id сообщения, которое нужно скрыть.</param>
        public static void DiscardShow(HttpSessionStateBase Session, string id)
        {
            // Ids outside the known list are ignored, so a client cannot write arbitrary keys into
            // the session.
            if (Array.IndexOf(NotificationManager._messageIds, id) < 0)
            {
                return;
            }
            // The flag lives only in the session, so the notice shows again once a new session
            // starts.
            Session[id] = false;
        }
        /// <summary>
        /// Включает отображение сообщения.
        /// </summary>
        /// <param name="Session">Сессия.</param>
        /// <param name="id">Id сообщения, которое нужно отображать.</param>
        public static void SetShow(HttpSessionStateBase Session, String id)
        {
            // Unlike DiscardShow, this writes any id without checking it against the known list.
            Session[id] = true;
        }
        /// <summary>
        /// Проверяет, что сообщение нужно показывать.
        /// </summary>
        /// <param name="Session">Сессия.</param>
        /// <param name="id">Id сообщения, которое надо проверить.</param>
        /// <returns></returns>
        public static bool GetIsShowNeed(HttpSessionStateBase Session, string id)
        {
            // Assumes that anything stored under the id is a bool; any other type makes the cast
            // below throw.
            var value = Session[id];

            //Если значение не определено, сообщение нужно показывать. Если определено, возвращается значение.
            return value == null || (bool)value;
        }

        /// <summary>
        /// Writes true for every known id, which turns all notices back on despite the name.
        /// </summary>
        public static void DiscardAll(HttpSessionStateBase Session)
        {
            for (int i = 0; i < NotificationManager._messageIds.Length; i++)
            {
                Session[NotificationManager._messageIds[i]] = true;
            }
        }
    }
}
