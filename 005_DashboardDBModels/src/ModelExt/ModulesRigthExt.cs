/*
 * Narrows ModulesRight rows to those whose role equals the given string, without running the
 * query.
 */
using System.Linq;
using Dashboard.DB.Models;

namespace Dashboard.DB.Models.ModelExt
{
    public static class ModulesRigthExt
    {
        public static IQueryable<ModulesRight> ByRole(this IQueryable<ModulesRight> modulesRights, string role)
        {
            return modulesRights.Where(el => el.role == role);
        }
    }
}
