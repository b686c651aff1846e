using System.Security.Principal;
using DynamicPermissions.DynamicPermissions.Entity;

namespace DynamicPermissions.DynamicPermissions
{
    /// <summary>
    /// Источник прав пользователя (база или конфигурация).
    /// </summary>
    public interface IPermissionRightsByUserGetter
    {
        /// <summary>
        /// Права пользователя; null - прав нет.
        /// </summary>
        Permissions GetAllPermissions(IPrincipal user);
    }
}
