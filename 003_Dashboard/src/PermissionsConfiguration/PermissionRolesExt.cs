namespace Dashboard.PermissionsConfiguration
{
    public static class PermissionRolesExt
    {
        /// <summary>
        /// Роли, по которым ищутся права: роли пользователя, его имя и анонимная роль
        /// (DBPermissionRightsByUserGetter.GetPermissionRolesForUser).
        /// </summary>
        public static string[] GetPermissionRolesForUser(this string username)
        {
            return DBPermissionRightsByUserGetter.GetPermissionRolesForUser(username);
        }
    }
}
