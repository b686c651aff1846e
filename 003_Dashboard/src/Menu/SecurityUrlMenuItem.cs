/*
 * Link-type menu item holding a URL. The access walk gives link items no access of their own.
 */
namespace Dashboard.Menu
{
    public class SecurityUrlMenuItem : SecurityMenuItem
    {
        public SecurityUrlMenuItem(string name, string url)
        {
            Name = name;
            Url = url;
        }

        public string Url { get; set; }

        public override MenuItemType Type
        {
            get{ return MenuItemType.Link;}
        }
    }
}
