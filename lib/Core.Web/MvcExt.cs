using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace Core.Web
{
    /// <summary>
    /// Помощники MVC для обработки исключений в контроллерах.
    /// </summary>
    public static class MvcExt
    {
        /// <summary>
        /// True для запроса скрипта страницы (заголовок X-Requested-With: XMLHttpRequest).
        /// </summary>
        public static bool IsAjax(this HttpContextBase context)
        {
            return context.Request.IsAjaxRequest();
        }

        /// <summary>
        /// Ответ на исключение: JSON {success: false}.
        /// </summary>
        public static void SendNotSuccessJson(this ExceptionContext filterContext)
        {
            filterContext.Result = new JsonResult
            {
                Data = new { success = false },
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }

        /// <summary>
        /// Ответ на исключение: переход на действие контроллера.
        /// </summary>
        public static void RedirectTo(this ExceptionContext filterContext, string controller, string action)
        {
            filterContext.Result = new RedirectToRouteResult(new RouteValueDictionary
            {
                { "controller", controller },
                { "action", action }
            });
        }
    }
}
