using System;
using System.Linq;
using DynamicPermissions.DynamicPermissions.Entity;

namespace DynamicPermissions.DynamicPermissions
{
    /// <summary>
    /// Проверка прав по набору Permissions. Модуль - имя контроллера; действие требует права по
    /// началу своего имени: Create/Add - создание, Edit/Update/Save/Set - изменение,
    /// Delete/Remove - удаление, остальные - чтение.
    /// </summary>
    public class PermissionManager : IPermissionManager
    {
        /// <summary>
        /// Роль, права которой есть у всех пользователей, в том числе не вошедших.
        /// </summary>
        public const string Anonymous = "Anonymous";

        private static readonly Tuple<string, Rights>[] ActionPrefixes =
        {
            Tuple.Create("Create", Rights.Create), Tuple.Create("Add", Rights.Create),
            Tuple.Create("Edit", Rights.Edit), Tuple.Create("Update", Rights.Edit),
            Tuple.Create("Save", Rights.Edit), Tuple.Create("Set", Rights.Edit),
            Tuple.Create("Delete", Rights.Delete), Tuple.Create("Remove", Rights.Delete)
        };

        private readonly Permissions _permissions;

        /// <summary>
        /// Менеджер по правам пользователя; null - прав нет.
        /// </summary>
        public PermissionManager(Permissions permissions)
        {
            _permissions = permissions;
        }

        /// <summary>
        /// Есть ли у модуля-контроллера право, которого требует действие.
        /// </summary>
        public bool HasAccess(string controller, string action)
        {
            return HasRight(controller, RightOfAction(action));
        }

        /// <summary>
        /// Есть ли право чтения модуля.
        /// </summary>
        public bool HasAccess(string module)
        {
            return HasRight(module, Rights.Read);
        }

        /// <summary>
        /// Право разрешено хотя бы одной записью и не запрещено ни одной.
        /// </summary>
        private bool HasRight(string module, Rights right)
        {
            return _permissions != null
                   && Contains(_permissions.AllowRights, module, right)
                   && !Contains(_permissions.DenyRights, module, right);
        }

        /// <summary>
        /// Право, которого требует действие.
        /// </summary>
        private static Rights RightOfAction(string action)
        {
            var prefix = ActionPrefixes.FirstOrDefault(el => (action ?? "").StartsWith(el.Item1, StringComparison.OrdinalIgnoreCase));
            return prefix == null ? Rights.Read : prefix.Item2;
        }

        private static bool Contains(ConcretePermission[] rights, string module, Rights right)
        {
            return rights != null && rights.Any(el => string.Equals(el.Module, module, StringComparison.OrdinalIgnoreCase)
                                                      && (el.maskRights & (int)right) != 0);
        }
    }
}
