/*
 * Action-type menu item that is either a leaf naming a controller and action, or a group of child
 * items with no controller.
 */
namespace Dashboard.Menu
{
    public class SecurityActionMenuItem : SecurityMenuItem
    {
        /// <summary>
        /// Chains to the full constructor with an empty ID.
        /// </summary>
        public SecurityActionMenuItem(string name, string action, string controller) : this("", name, action, controller)
        {
        }

        public SecurityActionMenuItem(string id, string name, string action, string controller)
        {
            Name = name;
            Controller = controller;
            
            Action = action;
            ID = id;
        }

        /// <summary>
        /// With no controller, the access walk gives this group its parent's access. It is also
        /// enabled when any child is.
        /// </summary>
        public SecurityActionMenuItem(string id, string name, params ISecurityMenuItem[] items)
        {
            Name = name;
            Items = items;
            ID = id;
        }



        public override MenuItemType Type
        {
            get { return MenuItemType.Action;}
        }

        public string Controller{get;set;}


        public string Action { get; set; }

    }
}
