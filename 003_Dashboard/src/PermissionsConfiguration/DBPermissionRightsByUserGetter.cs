/*
 * Builds a user's permissions from the database. It first gathers role names: the user's Identity
 * roles, the user name itself and the Anonymous role. It then loads module rights for those names
 * and ORs them into one mask per module. The allow set is those masks, and the deny set is each
 * mask's complement within the low four bits.
 */
using Dashboard.DB;
using Dashboard.Models;
using DynamicPermissions.DynamicPermissions;
using DynamicPermissions.DynamicPermissions.Entity;
using Microsoft.AspNet.Identity.EntityFramework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;

namespace Dashboard.PermissionsConfiguration
{
    public class DBPermissionRightsByUserGetter : IPermissionRightsByUserGetter
    {
        /// <summary>
        /// Deny masks are ~mask &amp; 15, so a module with allow mask 5 (0101) gets deny mask 10
        /// (1010): each of the four low bits that is not granted is denied. Deny entries set only
        /// Module, leaving module_id and parent_id at their defaults.
        /// </summary>
        public Permissions GetAllPermissions(IPrincipal user)
        {
            var rights = GetRights(user);

            // When nothing matches, the result is null, not an empty Permissions.
            if (!rights.Any())
            {
                return null;
            }

            //Deny
            var denyRights = rights
                .Select(el => new DbConcretePermission()
                {
                    Module = el.Module,
                    maskRights = ~el.maskRights & 15
                })
                .ToArray();

            //allow
            var allowRights = rights;

            return new Permissions()
            {
                AllowRights = allowRights,
                DenyRights = denyRights
            };
        }

        public static DbConcretePermission[] GetRights(IPrincipal user)
        {
            // An unauthenticated user passes null, so only the Anonymous role applies.
            return GetConcretePermissions(GetPermissionRolesForUser(user.Identity.IsAuthenticated ? user.Identity.Name : null));
        }

        public static string[] GetPermissionRolesForUser(string username)
        {
            var roleNames = new List<string>();
            if (!string.IsNullOrEmpty(username))
            {
                using (var ctx = ApplicationDbContext.Create())
                {
                    // Joins the user's role links to the Roles table to turn role ids into role
                    // names.
                    var users = ctx.Users.Where(el => el.UserName == username).SelectMany(el => el.Roles);
                    var roles = from ur in users join r in ctx.Roles on ur.RoleId equals r.Id select r.Name;
                    roleNames.AddRange(roles);
                }
                // The user name is added as a role name of its own, so rights stored under it
                // apply to that user directly.
                roleNames.Add(username);
            }

            // Anonymous is added for every caller, authenticated or not, so anonymous rights are
            // always included.
            roleNames.Add(PermissionManager.Anonymous);
            return roleNames.ToArray();
        }


        public static DbConcretePermission[] GetConcretePermissions(string[] userRoles)
        {
            using (DashboardDB context = new DashboardDB())
            {
                var moduleRights = context.ModulesRights.Where(el => userRoles.Contains(el.role));
                // ToArray materialises the rows, so grouping and OR-ing run in memory. A module
                // granted 1 by one role and 4 by another ends with mask 5.
                return moduleRights.Select(el => new { el.module_id, el.Module.name, el.Module.parent_id, el.right })
                    .ToArray()
                    .GroupBy(el => new { module_id = el.module_id, Module = el.name, parent_id = el.parent_id})
                    .Select(gr => new DbConcretePermission()
                    {
                        module_id = gr.Key.module_id,
                        Module = gr.Key.Module,
                        parent_id = gr.Key.parent_id,
                        maskRights = gr.Aggregate(0, (c, r) => c | r.right)
                    })
                    .ToArray();
            }
        }
    }
}
