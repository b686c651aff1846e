namespace DynamicPermissions.DynamicPermissions
{
    /// <summary>
    /// Проверка прав одного пользователя.
    /// </summary>
    public interface IPermissionManager
    {
        /// <summary>
        /// Есть ли доступ к действию контроллера.
        /// </summary>
        bool HasAccess(string controller, string action);

        /// <summary>
        /// Есть ли право чтения модуля (именованного права).
        /// </summary>
        bool HasAccess(string module);
    }

    /// <summary>
    /// Выдаёт менеджер прав текущего пользователя.
    /// </summary>
    public interface IPermissionsManagersFactory
    {
        /// <summary>
        /// Менеджер прав текущего пользователя.
        /// </summary>
        IPermissionManager GetManager();
    }
}
