/*
 * Builds permissions from the "permissions" configuration section. It picks the configured roles
 * that apply to the user, then flattens each role's allow and deny lists. Within each list, it ORs
 * the named rights into one mask per module.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using DynamicPermissions.DynamicPermissions;
using System.Security.Principal;
using System.Collections;
using DynamicPermissions.DynamicPermissions.Entity;

namespace Dashboard.PermissionsConfiguration
{
    public class WebConfigPermissionRightsByUserGetter : IPermissionRightsByUserGetter
    {
        public Permissions GetAllPermissions(IPrincipal user) 
        {
            // If no section is registered under "permissions", GetSection returns null and the
            // next access to RolesConfiguration throws.
            PermissionControlConfiguration webConfig = (PermissionControlConfiguration)ConfigurationManager.GetSection("permissions");
            // Authenticated users match Anonymous plus every role they belong to, while
            // unauthenticated users match only Anonymous. The cast on the second lambda gives the
            // conditional operator a common type.
            Func<RoleConfigurationElement, bool> roleFilter = user.Identity.IsAuthenticated ?
                (role => user.IsInRole(role.Name) || role.Name == PermissionManager.Anonymous) :
                (Func<RoleConfigurationElement, bool>)(role => role.Name == PermissionManager.Anonymous);
            IEnumerable<RoleConfigurationElement> userRoles = webConfig.RolesConfiguration
                .Cast<RoleConfigurationElement>()
                .Where(roleFilter);
            // Returns null when no configured role applies.
            if (!userRoles.Any())
            {
                return null; //No permissions
            }
            // Masks are merged per module only within one role's list, so the same module can
            // appear once for each matching role.
            IEnumerable<ConcretePermission> allowRights = userRoles
                .SelectMany(el => GetRights(el.AllowRightsConfiguration));
            
            IEnumerable<ConcretePermission> denyRights = userRoles
                .SelectMany(el => GetRights(el.DenyRightsConfiguration));
            return new Permissions()
            {
                AllowRights = allowRights.ToArray(),
                DenyRights = denyRights.ToArray()
            };
            
        }

        /// <summary>
        /// Groups one collection's entries by module and ORs every parsed right name into the mask.
        /// Enum.Parse is case-sensitive and throws on a name that RightTypes lacks. The query is
        /// lazy until the caller's ToArray.
        /// </summary>
        private static IEnumerable<ConcretePermission> GetRights(RightsConfigurationCollections rightsCollection)
        {
            return
                rightsCollection
                    .Cast<ModuleConfigurationElement>()
                    .GroupBy(el => el.Module)
                    .Select(gr => new ConcretePermission()
                    {
                        Module = gr.Key,
                        maskRights = gr
                            .SelectMany(el => el.Rights.Split(','))
                            .Select(r => r.Trim())
                            .Select(el => Enum.Parse(typeof(RightTypes), el))
                            .Aggregate(0, (current, right) => current | (int)right)
                    });
        }
    }
}
