using System.Web.Mvc;
using System.Web.Routing;
using DynamicPermissions.DynamicPermissions;

namespace DynamicPermissions
{
    /// <summary>
    /// Фильтр прав на действие контроллера. Вошедший пользователь без права переходит на страницу
    /// Shared/AccessDenyPage; в остальных случаях (не вошёл, запрос скрипта) бросается
    /// DynamicPermissionException, его обрабатывает контроллер.
    /// </summary>
    public class DynamicPermissionAttribute : FilterAttribute, IAuthorizationFilter
    {
        /// <summary>
        /// Проверка права перед действием.
        /// </summary>
        public void OnAuthorization(AuthorizationContext filterContext)
        {
            var controller = filterContext.ActionDescriptor.ControllerDescriptor.ControllerName;
            var action = filterContext.ActionDescriptor.ActionName;
            if (PermissionHelper.HasAccess(controller, action))
            {
                return;
            }

            var user = filterContext.HttpContext.User;
            if (user != null && user.Identity.IsAuthenticated && !filterContext.HttpContext.Request.IsAjaxRequest())
            {
                filterContext.Result = new RedirectToRouteResult(new RouteValueDictionary
                {
                    { "controller", "Shared" },
                    { "action", "AccessDenyPage" }
                });
                return;
            }
            throw new DynamicPermissionException(string.Format("Нет прав на {0}/{1}", controller, action));
        }
    }
}
