using System;

namespace DynamicPermissions.DynamicPermissions
{
    /// <summary>
    /// Нет прав на действие.
    /// </summary>
    public class DynamicPermissionException : Exception
    {
        /// <summary>
        /// Нет прав на действие.
        /// </summary>
        public DynamicPermissionException(string message) : base(message)
        {
        }
    }
}
