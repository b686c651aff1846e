namespace DynamicPermissions.DynamicPermissions.Entity
{
    /// <summary>
    /// Права пользователя: разрешённые и запрещённые права по модулям. Запрет сильнее разрешения.
    /// </summary>
    public class Permissions
    {
        /// <summary>
        /// Разрешённые права.
        /// </summary>
        public ConcretePermission[] AllowRights { get; set; }

        /// <summary>
        /// Запрещённые права.
        /// </summary>
        public ConcretePermission[] DenyRights { get; set; }
    }

    /// <summary>
    /// Маска прав (Rights) на модуль; модуль - имя контроллера или именованное право.
    /// </summary>
    public class ConcretePermission
    {
        /// <summary>
        /// Имя модуля.
        /// </summary>
        public string Module { get; set; }

        /// <summary>
        /// Маска прав.
        /// </summary>
        public int maskRights { get; set; }
    }

    /// <summary>
    /// Права на модуль из базы: с id модуля и его родителя.
    /// </summary>
    public class DbConcretePermission : ConcretePermission
    {
        /// <summary>
        /// Id модуля.
        /// </summary>
        public int module_id { get; set; }

        /// <summary>
        /// Id родительского модуля.
        /// </summary>
        public int? parent_id { get; set; }
    }
}
