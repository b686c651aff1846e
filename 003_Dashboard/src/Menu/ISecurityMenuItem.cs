/*
 * Describes a menu entry guarded by access rights. Its Items form a tree of the same interface,
 * and its Enabled flag can be switched.
 */
using System;
using System.Web;
using Logging;

namespace Dashboard.Menu {
    /// <summary> Меню, защищенное правами доступа
    /// </summary>
    public interface ISecurityMenuItem {
        string ID {
            get;
            set;
        }
        string Name {
            get;
            set;
        }
        /// <summary>
        /// Type and Items are read-only here, while ID, Name and Enabled are settable.
        /// </summary>
        MenuItemType Type {
            get;
        }
        ISecurityMenuItem[] Items {
            get;
        }
        bool Enabled {
            get;
            set;
        }
    }
}
