/*
 * Registers MVC's HandleErrorAttribute globally, so it applies to every controller action.
 */
using System.Web;
using System.Web.Mvc;

namespace Dashboard
{
    public class FilterConfig
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new HandleErrorAttribute());
        }
    }
}
