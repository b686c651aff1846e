using System;
using System.Web;
using NLog;

namespace Core.Web
{
    /// <summary>
    /// Запись ошибок веб-приложения в журнал NLog с адресом запроса и именем пользователя.
    /// </summary>
    public static class NLogExt
    {
        /// <summary>
        /// Пишет ошибку; в веб-запросе к сообщению добавляются адрес и пользователь.
        /// </summary>
        public static void WebError(this Logger logger, string message, Exception exception = null)
        {
            var context = HttpContext.Current;
            if (context != null)
            {
                message = string.Format("{0} [url: {1}, user: {2}]", message, context.Request.RawUrl,
                    context.User == null ? null : context.User.Identity.Name);
            }
            logger.Error(exception, message);
        }

        /// <summary>
        /// Пишет ошибку и ставит ответу код 500, чтобы скрипт страницы получил ошибку.
        /// </summary>
        public static void WebErrorWithStatusCode(this Logger logger, string message, Exception exception)
        {
            WebError(logger, message, exception);
            var context = HttpContext.Current;
            if (context != null)
            {
                context.Response.StatusCode = 500;
                context.Response.TrySkipIisCustomErrors = true;
            }
        }
    }
}
