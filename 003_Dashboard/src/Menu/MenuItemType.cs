/*
 * Lists the two kinds a menu entry can report: Action or Link.
 */
using System;
using System.Web;


namespace Dashboard.Menu {
    public enum MenuItemType {
        Action, Link
    }
}
