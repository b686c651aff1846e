/*
 * Walks a menu tree depth-first and sets each item's Enabled flag. An item is on when its own
 * access allows it or when any descendant is on. Access granted to an item passes down to its
 * children. For example, a controllerless group under a disabled root, with child A permitted and
 * child B not, ends up with A on, B off and the group on.
 */
using System;
using System.Collections.Generic;
using DynamicPermissions.DynamicPermissions;

namespace Dashboard.Menu
{
    public static class SecurityMenuItemExt
    {


        static bool  SetAccess(ISecurityMenuItem item,
            IPermissionManager accessInfo,
            bool enabled)
        {

            // Children inherit this item's own flag; the item then ends up enabled if either it or
            // a child is.
            var childEnabled = SetAccess(item.Items, accessInfo, enabled);

            item.Enabled = enabled || childEnabled;
            return item.Enabled;
        }
        public static bool SetAccess(
            this IEnumerable<ISecurityMenuItem> securityMenuItems,
            IPermissionManager permissionManager, bool enabled = false)
        {
            var hasChildEnabled = false;
            if (securityMenuItems != null)
                foreach (var securityMenuItem in securityMenuItems)
                {
                    var childenabled = ChildEnabled(permissionManager, enabled, securityMenuItem);

                    // The recursive call comes before ||, so every item is processed even after
                    // one is already enabled.
                    hasChildEnabled = SetAccess(securityMenuItem, permissionManager, childenabled) || hasChildEnabled;
                }
            return hasChildEnabled;
        }

        private static bool ChildEnabled(IPermissionManager permissionmanager, bool enabled, ISecurityMenuItem childItem)
        {
            switch (childItem.Type)
            {
                case MenuItemType.Action:
                {
                    // Any item reporting the Action type must be a SecurityActionMenuItem, or this
                    // cast throws.
                    var action = (SecurityActionMenuItem)childItem;
                    // An action item without a controller only inherits its parent's flag.
                    if (string.IsNullOrEmpty(action.Controller))
                        return enabled;
                    return (permissionmanager.HasAccess(action.Controller, action.Action))
                           || enabled;
                }
                    
            }
            // Other types, such as links, get no access of their own and are enabled only through
            // a child.
            return false;
        }
    }
}
