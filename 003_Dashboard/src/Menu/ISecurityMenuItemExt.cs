/*
 * Sets permission-based Enabled flags across a menu tree, using the permission manager resolved
 * through InjectionHelper. The same sequence is then returned with its items changed in place.
 */
using System.Collections.Generic;
using System.Security.Principal;
using DynamicPermissions.DynamicPermissions;
using ServicesExt;

namespace Dashboard.Menu
{
    public static class ISecurityMenuItemExt
    {
        public static IEnumerable<ISecurityMenuItem> SetAccessFromConfig(
            this IEnumerable<ISecurityMenuItem> securityMenuItems, IPrincipal user)
        {
            var permissionsManagersFactory = InjectionHelper.Resolve<IPermissionsManagersFactory>();
            var manager = permissionsManagersFactory.GetManager();

            securityMenuItems.SetAccess(manager);
            return securityMenuItems;
        }
    }
}
