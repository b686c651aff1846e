/*
 * Role name constants for authorization checks, plus a list that combines them with the permission
 * library's anonymous role.
 */
using DynamicPermissions.DynamicPermissions;

namespace Dashboard.Models
{
    public class DashboardRoles
    {
        /// <summary>
        /// Администратор
        /// </summary>
        public const string Administrator = "Administrator";

        /// <summary>
        /// Директор
        /// </summary>
        public const string Director = "Director";

        /// <summary>
        /// Менеджер
        /// </summary>
        public const string Manager = "manager";

        /// <summary>
        /// Сотрудники 1-го уровня иерарчии 
        /// </summary>
        public const string FirstHierarchyLevel = "FirstHierarchyLevel";

        public const string SmallAdmin = "SmallAdmin";
        
        /// <summary>
        /// Бухгалтер
        /// </summary>
        public const string Accountant = "Accountant";

        /// <summary>
        /// Финансист
        /// </summary>
        public const string Financier = "Financier";

        /// <summary>
        /// A new array is built on every read, so callers may change it. It holds
        /// PermissionManager.Anonymous and six of the constants; Manager is not among them.
        /// </summary>
        public static string[] AllRoles
        {
            get
            {
                return new []
                {
                    PermissionManager.Anonymous,
                    Administrator,
                    Director,
                    FirstHierarchyLevel,
                    SmallAdmin,
                    Accountant,
                    Financier
                };
            }
        }

    }
}
