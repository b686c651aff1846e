using ServicesExt;

namespace DynamicPermissions.DynamicPermissions
{
    /// <summary>
    /// Проверки прав текущего пользователя.
    /// </summary>
    public static class PermissionHelper
    {
        /// <summary>
        /// Есть ли доступ к действию контроллера.
        /// </summary>
        public static bool HasAccess(string controller, string action)
        {
            return InjectionHelper.Resolve<IPermissionsManagersFactory>().GetManager().HasAccess(controller, action);
        }

        /// <summary>
        /// Есть ли право чтения модуля (именованного права).
        /// </summary>
        public static bool HasAccess(string module)
        {
            return InjectionHelper.Resolve<IPermissionsManagersFactory>().GetManager().HasAccess(module);
        }
    }
}
