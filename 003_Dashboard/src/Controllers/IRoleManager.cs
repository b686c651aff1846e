using System.Collections.Generic;

namespace Dashboard.Controllers
{
    /// <summary>
    /// Gives the role of the current user or of a named user.
    /// </summary>
    public interface IRoleManager
    {
        /// <summary>
        /// Получение текущей роли
        /// </summary>
        /// <returns></returns>
        string GetRoleName();

        /// <summary>
        /// Role name for the given user instead of the current one.
        /// </summary>
        string GetRoleName(string userName);

        /// <summary>
        /// Получение текущего id роли
        /// </summary>
        /// <returns></returns>
        string GetRoleId();

        /// <summary>
        /// Role id for the given user instead of the current one.
        /// </summary>
        string GetRoleId(string userName);

        /// <summary>
        /// Result is a dictionary keyed by string, so each key can appear at most once.
        /// </summary>
        Dictionary<string,string> GetUserRolesMap(string[] userNames);
    }
}
