using System.Linq;
using System.Security.Principal;
using System.Web;

namespace Core.Web.Security.Principal
{
    /// <summary>
    /// Проверки ролей и имя текущего пользователя.
    /// </summary>
    public static class IPrincipalExt
    {
        /// <summary>
        /// True, если пользователь состоит хотя бы в одной из ролей.
        /// </summary>
        public static bool IsInRoles(this IPrincipal principal, params string[] roles)
        {
            return principal != null && roles.Any(principal.IsInRole);
        }

        /// <summary>
        /// Имя пользователя текущего запроса; вне запроса или без входа - null.
        /// </summary>
        public static string GetUserName()
        {
            var context = HttpContext.Current;
            return context == null || context.User == null ? null : context.User.Identity.Name;
        }
    }
}
