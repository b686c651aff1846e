using System.Security.Principal;
using System.Web;
using ServicesExt;

namespace DynamicPermissions.DynamicPermissions
{
    /// <summary>
    /// Менеджер прав пользователя текущего запроса; права берёт у зарегистрированного в
    /// InjectionHelper IPermissionRightsByUserGetter.
    /// </summary>
    public class PermissionsManagersFactory : IPermissionsManagersFactory
    {
        /// <summary>
        /// Менеджер прав текущего пользователя; вне запроса - как для не вошедшего.
        /// </summary>
        public IPermissionManager GetManager()
        {
            var context = HttpContext.Current;
            var user = context == null || context.User == null
                ? new GenericPrincipal(new GenericIdentity(""), new string[0])
                : context.User;
            return new PermissionManager(InjectionHelper.Resolve<IPermissionRightsByUserGetter>().GetAllPermissions(user));
        }
    }
}
